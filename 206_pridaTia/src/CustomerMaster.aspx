<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.CustomerMaster" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Customer Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblLicenceNo" runat="server" />
        <asp:TextBox ID="txtLicenceNo" runat="server" />
        <asp:Label ID="lblCustomerClass" runat="server" />
        <asp:DropDownList ID="ddlCustClass" runat="server" />
        <asp:Label ID="lblCustomerClass2" runat="server" />
        <asp:DropDownList ID="ddlCustClass2" runat="server" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblFirmName" runat="server" />
        <asp:DropDownList ID="ddlFirmList" runat="server" />
        <asp:Label ID="lblLicenceType" runat="server" />
        <asp:DropDownList ID="ddlLicType" runat="server" />
        <asp:Label ID="lblOctroiZone" runat="server" />
        <asp:DropDownList ID="ddlOctroiZone" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:Label ID="lblCustomerGroup" runat="server" />
        <asp:TextBox ID="txtCustomerGroup" runat="server" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblSelsalixId" runat="server" Text="Selsalix Id :" />
        <asp:TextBox ID="txtSelsalixId" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <a id="AddNewIds" runat="server" href="#" onclick="window.open('CustomerDetails.aspx?ID=','OpenPop','width=1020,height=500,left=0,top=0,resizable=no,scrollbars=no');">Add New</a>
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="dgCustomer" runat="server" AutoGenerateColumns="true" OnRowDataBound="dgCustomer_RowDataBound" OnPageIndexChanging="dgCustomer_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Sr No"><ItemTemplate><%# Container.DataItemIndex + 1 %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:ImageButton ID="firstBtnImg" runat="server" AlternateText="First" OnClick="firstBtnImg_Click" />
        <asp:ImageButton ID="PrevBtnImg" runat="server" AlternateText="Previous" OnClick="PrevBtnImg_Click" />
        <asp:ImageButton ID="nextBtnImg" runat="server" AlternateText="Next" OnClick="nextBtnImg_Click" />
        <asp:ImageButton ID="lastBtnImg" runat="server" AlternateText="Last" OnClick="lastBtnImg_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
