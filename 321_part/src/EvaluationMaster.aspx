<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvaluationMaster" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Evaluation Master</title>
</head>
<body>
    <form id="form1" runat="server">

    </form>
</body>
</html>
