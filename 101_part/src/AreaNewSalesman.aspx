<%@ Page Language="C#" AutoEventWireup="true" Inherits="AreaNewSalesman" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area New Salesman</title>
    <script type="text/javascript">
        // Ticks or clears every box of the grid (boxId) as the grid's "All" box (allId) is.
        function checkAllBoxes(grid, allId, boxId) {
            var all = document.getElementById(allId);
            var boxes = grid.getElementsByTagName("input");
            for (var i = 0; i < boxes.length; i++) {
                if (boxes[i].type == "checkbox" && boxes[i].id.match(new RegExp("_" + boxId + "(_\\d+)?$"))) boxes[i].checked = all.checked;
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:CheckBox ID="chkAllCustomer" runat="server" />
        <asp:GridView ID="grdCustomer" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtCustomer" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstCustomer" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:CheckBox ID="chkAllDivision" runat="server" />
        <asp:GridView ID="grdDivision" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxDivision" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtDivision" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstDivision" runat="server" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:CheckBox ID="chAllArea" runat="server" />
        <asp:GridView ID="grdArea" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxArea" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtArea" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstArea" runat="server" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:CheckBox ID="chkAllBranch" runat="server" />
        <asp:GridView ID="grdBranch" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxBranch" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtBranch" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstBranch" runat="server" />
        <asp:Label ID="lblLicense" runat="server" />
        <asp:CheckBox ID="chkAllLICType" runat="server" />
        <asp:GridView ID="grdLicense" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxLicense" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtLicense" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstLicense" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:CheckBox ID="chkAllSalesman" runat="server" />
        <asp:GridView ID="grdSalesman" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxSalesman" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtSalesman" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtLstSalesman" runat="server" />
        <asp:Label ID="lblOctrizone" runat="server" />
        <asp:CheckBox ID="chkAllOctroi" runat="server" />
        <asp:GridView ID="grdOctroi" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxOctroi" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtOctroi" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtOctroiZone" runat="server" />
        <asp:Label ID="lblCustomerClass" runat="server" />
        <asp:CheckBox ID="chkAllCustClass" runat="server" />
        <asp:GridView ID="grdCustomerClass" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxCustomerClass" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtCustClass" runat="server" Text='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:TextBox ID="txtCustomerClass" runat="server" />
        <asp:Button ID="btnGetSelected" runat="server" Text="Get Selected" OnClick="btnGetSelected_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblNewSalesman" runat="server" />
        <asp:DropDownList ID="ddlNewSalesman" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
