<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorAllocation" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Distributor Allocation</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblCondition" runat="server" Text="Condition" Visible="false" />
        <asp:DropDownList ID="ddlCondition" runat="server" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddlCondition_SelectedIndexChanged" />
        <asp:Button ID="btSave" runat="server" Text="Save" Visible="false" OnClick="btSave_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Visible="false" OnClick="btnDelete_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:TextBox ID="txtWhereClause" runat="server" TextMode="MultiLine" Visible="false" />
        <div id="CriteriaEngine" runat="server">
            <table id="PeriodTable" runat="server">
                <tr><td>
                    <div id="dateSelect" runat="server">
                        <asp:RadioButton ID="ChkOn" runat="server" GroupName="Licence" Text="On" />
                        <asp:RadioButton ID="ChkOff" runat="server" GroupName="Licence" Text="Off" />
                        <asp:RadioButton ID="ChkBoth" runat="server" GroupName="Licence" Text="Both" />
                    </div>
                </td></tr>
            </table>
            <div id="divArea" runat="server">
                <asp:DataGrid ID="dgOctroiZone" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateColumn HeaderText="Octroi Zone">
                            <ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' /></ItemTemplate>
                        </asp:TemplateColumn>
                    </Columns>
                </asp:DataGrid>
            </div>
            <div id="divBrand" runat="server">
                <asp:DataGrid ID="dgBrand" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateColumn HeaderText="Brand">
                            <ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Alias") %>' /></ItemTemplate>
                        </asp:TemplateColumn>
                    </Columns>
                </asp:DataGrid>
            </div>
        </div>
    </form>
</body>
</html>
