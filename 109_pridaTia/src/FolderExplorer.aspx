<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.FolderExplorer" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Folder Explorer</title>
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistributor0" runat="server" Text="Folder" />
        <asp:DropDownList ID="ddlFolderPath" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFolderPath_SelectedIndexChanged" />
        <asp:TextBox ID="txtFolderPath" runat="server" />
        <asp:Label ID="lblDistributor1" runat="server" Text="Search" />
        <asp:TextBox ID="txtSearchKey" runat="server" />
        <asp:ImageButton ID="ImgBtnSearch" runat="server" AlternateText="Search" OnClick="ImgBtnSearch_Click" />
        <asp:Label ID="lblDistributor2" runat="server" Text="File" />
        <input id="File1" type="file" runat="server" />
        <asp:ImageButton ID="ImgBtnUpload" runat="server" AlternateText="Upload" Enabled="false" OnClick="ImgBtnUpload_Click" />
        <asp:ImageButton ID="ImgBtnView" runat="server" AlternateText="View" OnClick="ImgBtnView_Click" />
        <asp:ImageButton ID="ImgBtnDownload" runat="server" AlternateText="Download" Enabled="false" OnClick="ImgBtnDownload_Click" />
        <asp:ImageButton ID="ImgBtnDelete" runat="server" AlternateText="Delete" Enabled="false" OnClick="ImgBtnDelete_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblFileExist" runat="server" />
        <asp:Label ID="lblErrorMessge" runat="server" />
        <asp:DataGrid ID="grdFiles" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="File">
                    <ItemTemplate><asp:CheckBox ID="chkboxFileName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Size">
                    <ItemTemplate><asp:Label ID="lblLength" runat="server" Text='<%# Eval("Length") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="CreationTime" HeaderText="Modified" />
            </Columns>
        </asp:DataGrid>
        <asp:TextBox ID="txtFileDisplay" runat="server" TextMode="MultiLine" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
