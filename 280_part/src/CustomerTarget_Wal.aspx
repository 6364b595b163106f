<%@ Page Language="C#" AutoEventWireup="false" Inherits="CustomerTarget_Wal" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head><title>Customer Target</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="Label1" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" /> <asp:DropDownList ID="ddlSalesMan" runat="server" />
        <asp:Label ID="lblFinancialYear" runat="server" Text="Financial Year" /> <asp:DropDownList ID="cmbYear" runat="server" AutoPostBack="true" />
        <asp:Label ID="lblCompany" runat="server" /> <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDivision_SelectedIndexChanged" />
        <asp:Label ID="lblLicenceType" runat="server" /> <asp:DropDownList ID="ddlLicType" runat="server" />
        <asp:Label ID="lblBrands" runat="server" /> <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblCustomerClass" runat="server" /> <asp:DropDownList ID="ddlCustClass" runat="server" />
        <asp:Label ID="lblArea" runat="server" /> <asp:TextBox ID="txtAreaName" runat="server" /> <asp:Button ID="btnGetTree" runat="server" Text="..." UseSubmitBehavior="false" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Button ID="btGetTarget" runat="server" Text="Get Target" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <table id="tblBrandTitle" runat="server" visible="false"><tr><td><asp:Label ID="lblBrand" runat="server" /></td></tr></table>
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCustomerTarget" />
            <asp:DataGrid ID="dgCustomerTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="Code" HeaderText="Code" />
                    <asp:TemplateColumn>
                        <ItemTemplate><asp:LinkButton ID="lnkCustomer" runat="server" CommandName="Edit" CommandArgument='<%# Eval("CustomerId") %>' Text='<%# Eval("Name") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:TemplateColumn>
                        <ItemTemplate><asp:LinkButton ID="Linkbutton1" runat="server" CommandArgument='<%# Eval("BrandId") %>' Text='<%# Eval("Brand") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Month01" />
                    <asp:BoundColumn DataField="Month02" />
                    <asp:BoundColumn DataField="Month03" />
                    <asp:BoundColumn DataField="Month04" />
                    <asp:BoundColumn DataField="Month05" />
                    <asp:BoundColumn DataField="Month06" />
                    <asp:BoundColumn DataField="Month07" />
                    <asp:BoundColumn DataField="Month08" />
                    <asp:BoundColumn DataField="Month09" />
                    <asp:BoundColumn DataField="Month10" />
                    <asp:BoundColumn DataField="Month11" />
                    <asp:BoundColumn DataField="Month12" />
                    <asp:BoundColumn DataField="Total" HeaderText="Total" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCustomerTarget" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCustomerTarget" />
        </div>
    </form>
</body>
</html>
