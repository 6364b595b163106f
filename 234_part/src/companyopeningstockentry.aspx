<%@ Page Language="C#" AutoEventWireup="true" Inherits="CompanyOpeningStockEntry" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Company Opening Stock Entry</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblQuarter" runat="server" Text="Date" />
        <asp:TextBox ID="txtOpeningDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderO" runat="server" TargetControlID="txtOpeningDate" Format="dd-MMM-yyyy" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
                <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
                <asp:Label ID="lblSaveMessage" runat="server" />
                <asp:DataGrid ID="dgDistItemOpeningStock" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundColumn DataField="Item" HeaderText="Item" />
                        <asp:BoundColumn DataField="ERPCode" HeaderText="Code" />
                        <asp:TemplateColumn HeaderText="BPC">
                            <ItemTemplate><asp:Label ID="lblBPC" runat="server" Text='<%# Eval("BPC") %>' /></ItemTemplate>
                        </asp:TemplateColumn>
                        <asp:TemplateColumn HeaderText="Stock">
                            <ItemTemplate>
                                <asp:TextBox ID="txtID" runat="server" Text='<%# Eval("ItemId") %>' />
                                <asp:TextBox ID="txtOldStock" runat="server" Text='<%# Eval("Stock") %>' />
                            </ItemTemplate>
                        </asp:TemplateColumn>
                        <asp:TemplateColumn HeaderText="Cases">
                            <ItemTemplate><asp:TextBox ID="txtCases" runat="server" /></ItemTemplate>
                        </asp:TemplateColumn>
                        <asp:TemplateColumn HeaderText="Bottles">
                            <ItemTemplate><asp:TextBox ID="txtBottles" runat="server" /></ItemTemplate>
                        </asp:TemplateColumn>
                    </Columns>
                </asp:DataGrid>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
