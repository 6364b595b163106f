<%@ Page Language="C#" AutoEventWireup="false" Inherits="DefaultDistributor" %>
<!DOCTYPE html>
<html>
<head>
    <title>Default Distributor</title>
    <script type="text/javascript">
        // Checks or clears every box of the grid named boxId as the header box allId is.
        function checkAllBoxes(grid, allId, boxId) {
            var all = document.getElementById(allId);
            var boxes = document.querySelectorAll("input[id$='_" + boxId + "']");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all.checked;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        From Date <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFromDt" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:DropDownList ID="ddlCustomerCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCustomerCriteria_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCustomerValue" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
        <asp:Button ID="btnCustomerAddCriteria" runat="server" Text="Add" OnClick="btnCustomerAddCriteria_Click" />
        <asp:Button ID="btnCustomerRemoveCriteria" runat="server" Text="Remove" OnClick="btnCustomerRemoveCriteria_Click" />
        <asp:ListBox ID="lstCustomerCriteria" runat="server" />
        <asp:Button ID="btnCustomerGo" runat="server" Text="Go" OnClick="btnCustomerGo_Click" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:DropDownList ID="ddlItemCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlItemCriteria_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlItemValue" runat="server" />
        <asp:Button ID="btnItemAddCriteria" runat="server" Text="Add" OnClick="btnItemAddCriteria_Click" />
        <asp:Button ID="btnItemRemoveCriteria" runat="server" Text="Remove" OnClick="btnItemRemoveCriteria_Click" />
        <asp:ListBox ID="lstItemCriteria" runat="server" />
        <asp:Button ID="btnItemGo" runat="server" Text="Go" OnClick="btnItemGo_Click" />
        <table id="tblReport" runat="server" style="display:none">
            <tr>
                <td>
                    <asp:CheckBox ID="chkAllCustomer" runat="server" Text="All" />
                    <asp:GridView ID="grdCustomer" runat="server" AutoGenerateColumns="false" DataKeyNames="CustomerId">
                        <Columns>
                            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkBoxCustomer" runat="server" /></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="Party" HeaderText="Party" />
                            <asp:BoundField DataField="Area" HeaderText="Area" />
                            <asp:BoundField DataField="LicenceType" HeaderText="Licence Type" />
                            <asp:BoundField DataField="LicenceNo" HeaderText="Licence No" />
                        </Columns>
                    </asp:GridView>
                </td>
                <td>
                    <asp:CheckBox ID="chkAllItem" runat="server" Text="All" />
                    <asp:GridView ID="grdItem" runat="server" AutoGenerateColumns="false" DataKeyNames="ItemId">
                        <Columns>
                            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkBoxItem" runat="server" /></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="Item" HeaderText="Item" />
                        </Columns>
                    </asp:GridView>
                </td>
            </tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
