<%@ Page Language="C#" AutoEventWireup="true" CodeFile="OutletClassification.aspx.cs" Inherits="OutletClassification" EnableSessionState="True" %>

<%@ Register Assembly="prjGridNavigator" Namespace="Smile.net" TagPrefix="cc1" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Quavilor</title>
</head>
<body>

    <form id="Form1" runat="server">
        <div>
            <asp:Label ID="lblName" runat="server" CssClass="label" Text="Name"></asp:Label>
            <asp:TextBox ID="txtName" runat="server" CssClass="txtField"></asp:TextBox>
            <asp:Label ID="lblAlias" runat="server" CssClass="label" Text="Alias"></asp:Label>
            &nbsp;<asp:TextBox ID="txtAlias" runat="server" CssClass="txtField"></asp:TextBox>
            <asp:Button ID="btnSearch" runat="server" CssClass="button" Text="Search" OnClick="btnSearch_Click" />
            <asp:Button ID="btnReset" runat="server" CssClass="button" Text="Reset" OnClick="btnReset_Click" />
            <asp:Button ID="btnSelectedRecord" runat="server" CssClass="button" Text="Selected Record" Visible="False" OnClick="btnSelectedRecord_Click" />
            <asp:Button ID="Export" runat="server" CssClass="button" Text="Export" Enabled="False" />
            <asp:Button ID="Text" runat="server" CssClass="button" Text="Generate Text" Enabled="False" />
        </div>
        <div>
            <asp:DataGrid ID="grdOutletClass" runat="server" AutoGenerateColumns="False" CssClass="GridStyle" AllowPaging="True" OnItemCommand="grdOutletClass_ItemCommand">
                <Columns>
                    <asp:BoundColumn DataField="Name" HeaderText="Outlet Class"></asp:BoundColumn>
                    <asp:BoundColumn DataField="Alias" HeaderText="Alias"></asp:BoundColumn>

                    <asp:ButtonColumn CommandName="select" Text="&lt;IMG  alt='' src='images/edit_view_icon.png' border=0&gt;">
                        <HeaderStyle HorizontalAlign="Center" Width="5%" CssClass="HeaderCss" />
                        <ItemStyle HorizontalAlign="center" Width="5%" />
                    </asp:ButtonColumn>
                    <asp:TemplateColumn HeaderText="Edit">
                        <ItemTemplate>
                            <asp:LinkButton ID="LinkButtonGrid" runat="server" 
                                CommandArgument='<%#DataBinder.Eval(Container.DataItem, "Name")%>'>
                                <img class="imgDel" src="images/Toggle_Action_icon.png" alt="Modify/View" border="2px ridge green" />
                            </asp:LinkButton>
                        </ItemTemplate>
                        <ItemStyle HorizontalAlign="center" Width="4%" />
                    </asp:TemplateColumn>
                </Columns>
                <PagerStyle Font-Size="X-Small" HorizontalAlign="right" />
            </asp:DataGrid>&nbsp;&nbsp;&nbsp;
            <div id="DIV1" class="divPageNavigation" runat="server">
                Page:
                <cc1:DataGridNavigator ID="dgLeftNav" runat="server" QFWC="" ShowFF="False" ShowLast="False" EnableTheming="True" EnableViewState="True"></cc1:DataGridNavigator>
                <cc1:DataGridNavigator ID="dgCenterNav" runat="server" QFWC="" ShowFirst="False" ShowLast="False" EnableTheming="True" EnableViewState="True"></cc1:DataGridNavigator>
                <cc1:DataGridNavigator ID="dgRightNav" runat="server" QFWC="" ShowFirst="False" ShowPN="False" EnableTheming="True" EnableViewState="True"></cc1:DataGridNavigator>
            </div>
        </div>
        <div>
            <asp:ListBox ID="lbNodes" runat="server" Visible="False"></asp:ListBox>
        </div>
    </form>
</body>
</html>
