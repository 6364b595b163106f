<%@ Page Language="C#" AutoEventWireup="false" Inherits="ReportCriterias11" %>
<!DOCTYPE html>
<html>
<head>
    <title>Report Criterias</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
