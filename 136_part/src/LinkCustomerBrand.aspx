<%@ Page Language="C#" AutoEventWireup="true" Inherits="LinkCustomerBrand" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Link Customer Brand</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblCity" runat="server" />
        <asp:CheckBox ID="chkAllcities" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllcities_CheckedChanged" />
        <asp:GridView ID="grdSubzone" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxSubzone" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxSubzone_CheckedChanged" />
                        <asp:TextBox ID="txtSubzone" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblArea" runat="server" />
        <asp:CheckBox ID="chAllArea" runat="server" AutoPostBack="true" OnCheckedChanged="chAllArea_CheckedChanged" />
        <asp:GridView ID="grdArea" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxArea" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxArea_CheckedChanged" />
                        <asp:TextBox ID="txtArea" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblLicense" runat="server" />
        <asp:CheckBox ID="chkAllLICType" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllLICType_CheckedChanged" />
        <asp:GridView ID="grdLicense" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxLicense" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxLicense_CheckedChanged" />
                        <asp:TextBox ID="txtLicense" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblOctriZone" runat="server" />
        <asp:CheckBox ID="chkAllOctroi" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllOctroi_CheckedChanged" />
        <asp:GridView ID="grdOctroi" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxOctroi" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxOctroi_CheckedChanged" />
                        <asp:TextBox ID="txtOctroi" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblCustomerClass" runat="server" />
        <asp:CheckBox ID="chkAllCustClass" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllCustClass_CheckedChanged" />
        <asp:GridView ID="grdCustomerClass" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxCustomerClass" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxCustomerClass_CheckedChanged" />
                        <asp:TextBox ID="txtCustClass" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblCustomerGroup" runat="server" />
        <asp:CheckBox ID="chkAllCustGroup" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllCustGroup_CheckedChanged" />
        <asp:GridView ID="grdCustomerGroup" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxCustomerGroup" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxCustomerGroup_CheckedChanged" />
                        <asp:TextBox ID="txtCustGroup" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:CheckBox ID="chkAllCustomer" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllCustomer_CheckedChanged" />
        <asp:GridView ID="grdCustomer" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtCustomer" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblDivision" runat="server" />
        <asp:CheckBox ID="chkAllDivision" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllDivision_CheckedChanged" />
        <asp:GridView ID="grdDivision" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxDivision" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxDivision_CheckedChanged" />
                        <asp:TextBox ID="txtDivision" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblBrand" runat="server" />
        <asp:CheckBox ID="chkAllBrand" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllBrand_CheckedChanged" />
        <asp:GridView ID="grdBrand" runat="server" AutoGenerateColumns="false" ShowHeader="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxBrand" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:TextBox ID="txtBrand" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnGetSelected" runat="server" Text="Get Selected" OnClick="btnGetSelected_Click" />
        <asp:TextBox ID="txtLstCustomer" runat="server" />
        <asp:TextBox ID="txtLstBrand" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
