<%@ Page Language="C#" AutoEventWireup="true" Inherits="ApprovalImportBlankFiles" %>
<!DOCTYPE html>
<html>
<head>
    <title>Approval Import Blank Files</title>
</head>
<body>
    <form id="form1" runat="server">
        Reject Type <asp:ListBox ID="lstRejectType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="gvBlankFileDetails" runat="server" AutoGenerateColumns="false" OnRowCreated="gvAssetInfo_RowCreated" OnSelectedIndexChanged="gvAssetInfo_SelectedIndexChanged" OnPageIndexChanging="gvAssetInfo_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Sr No">
                    <ItemTemplate><asp:Label ID="lblSrNo" runat="server" Text='<%# Eval("SrNo") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="FileName" HeaderText="File Name" />
                <asp:BoundField DataField="DistributorName" HeaderText="Distributor" />
                <asp:BoundField DataField="ERPCode" HeaderText="ERP Code" />
                <asp:BoundField DataField="FileType" HeaderText="File Type" />
                <asp:BoundField DataField="FileDate" HeaderText="File Date" />
                <asp:BoundField DataField="DateRange" HeaderText="Date Range" />
                <asp:TemplateField HeaderText="Action">
                    <ItemTemplate>
                        <asp:RadioButton ID="rdbApproved" runat="server" GroupName="MyRadioButton" Text="Approve" AutoPostBack="true" OnCheckedChanged="rdbApproved_CheckedChanged" />
                        <asp:RadioButton ID="rdbDelete" runat="server" GroupName="MyRadioButton" Text="Delete" AutoPostBack="true" OnCheckedChanged="rdbDelete_CheckedChanged" />
                        <asp:RadioButton ID="rdbNoAction" runat="server" GroupName="MyRadioButton" Text="No Action" AutoPostBack="true" OnCheckedChanged="rdbNoAction_CheckedChanged" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnProcess" runat="server" Text="Process" OnClick="btnImport_Click" />
    </form>
</body>
</html>
