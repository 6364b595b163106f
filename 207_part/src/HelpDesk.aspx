<%@ Page Language="C#" AutoEventWireup="true" Inherits="HelpDesk" %>
<!DOCTYPE html>
<html>
<head>
    <title>Help Desk</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="ClientName" runat="server" Text="Client :" />
        <asp:Label ID="lblClient" runat="server" />
        <asp:Label ID="ActivityName" runat="server" Text="Task Name :" />
        <asp:DropDownList ID="ddlActivityName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlActivityName_SelectedIndexChanged" />
        <asp:Button ID="btnFetchVariable" runat="server" Text="Fetch Variables" Visible="false" OnClick="btnFetchVariable_Click" />
        <asp:GridView ID="grdReport" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Variable Name">
                    <ItemTemplate>
                        <asp:Label ID="lblVariableName" runat="server" Text='<%# Eval("VariableName") %>' />
                        <asp:Label ID="lblTaskForExecution" runat="server" Text='<%# Eval("TaskForExecution") %>' Visible="false" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Variable Value">
                    <ItemTemplate><asp:TextBox ID="txtVariableValue" runat="server" Text='<%# Eval("VariableValue") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Data Values">
                    <ItemTemplate><asp:DropDownList ID="ddlDataValues" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="dropdown_SelectedIndexChanged" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" />
        <asp:Button ID="btnSave" runat="server" Text="Save" Visible="false" OnClick="btnSave_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
