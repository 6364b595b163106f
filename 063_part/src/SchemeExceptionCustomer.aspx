<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeExceptionCustomer" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Scheme Exception Customer</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:RadioButtonList ID="rbtlExceptionOption" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="rbtlExceptionOption_SelectedIndexChanged">
            <asp:ListItem Value="1" />
            <asp:ListItem Value="2" />
        </asp:RadioButtonList>
        <asp:Label ID="lblSchemeArea" runat="server" Text="Scheme Area" Visible="false" />
        <asp:DropDownList ID="ddlSchemeArea" runat="server" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddlSchemeArea_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlScheme" runat="server" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddlScheme_SelectedIndexChanged" />
        <asp:Label ID="Label1" runat="server" Text="Customer Classification" />
        <asp:DropDownList ID="ddlCustGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCustGroup_SelectedIndexChanged" />
        <div id="DivCustomer" runat="server">
            <asp:TextBox ID="txt_customer" runat="server" OnTextChanged="txt_customer_TextChanged" />
            <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_customer" ServicePath="Customer_history.asmx" ServiceMethod="GetCust_name" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
            <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_customer" />
        </div>
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <input type="hidden" id="txtHidden" runat="server" />
        <asp:CheckBoxList ID="chkGroup" runat="server" Visible="false" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowDeleteButton="true" />
                <asp:TemplateField HeaderText="Sr No"><ItemTemplate><%# Container.DataItemIndex + 1 %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Party" />
                <asp:BoundField DataField="ID" HeaderText="Id" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
