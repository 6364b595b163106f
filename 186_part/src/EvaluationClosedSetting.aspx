<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvaluationClosedSetting" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Evaluation Closed Setting</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblCurrentSetting" runat="server" />
        <asp:Label ID="lblMonth" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:RequiredFieldValidator ID="rfvMonth" runat="server" ControlToValidate="ddlMonth" InitialValue="Select Month" EnableClientScript="false" ErrorMessage="Please select Month" />
        <asp:Label ID="lblYear" runat="server" Text="Year" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:RequiredFieldValidator ID="rfvYear" runat="server" ControlToValidate="ddlYear" InitialValue="Select Year" EnableClientScript="false" ErrorMessage="Please select Year" />
        <asp:Button ID="btSave" runat="server" Text="Save" OnClick="btSave_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblInfoMessage" runat="server" />
    </form>
</body>
</html>
