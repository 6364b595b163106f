<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixTemplate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Selsalix Template</title>
    <script type="text/javascript">
        // The form that the code-behind draws in lblDiv: one tab a TabName, one field a template column (its id the ColumnName).
        function openTab(evt, name) {
            var tabs = document.getElementsByClassName('tabcontent');
            for (var i = 0; i < tabs.length; i++) tabs[i].style.display = 'none';
            document.getElementById(name).style.display = 'block';
        }
        function isNumberKeyDecimal(evt, el) { var c = evt.which || evt.keyCode; return c == 46 || c < 32 || (c >= 48 && c <= 57); }
        function ResetForm() { document.getElementById('form1').reset(); }
        // Save (insert) and Update post the fields as one row, with the template's id, to the page's web methods.
        function sendRow(method) {
            var row = { TemplateMasterId: document.getElementById('ddlTemplate').value };
            var fields = document.getElementById('lblDiv').querySelectorAll('input[id], select[id], textarea[id]');
            for (var i = 0; i < fields.length; i++) {
                var f = fields[i];
                if (f.type == 'button') continue;
                var v = f.multiple ? Array.prototype.filter.call(f.options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join('|') : (f.type == 'checkbox' ? (f.checked ? '1' : '0') : f.value);
                row[f.id] = v;
            }
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'SelsalixTemplate.aspx/' + method);
            xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
            xhr.onload = function () { alert(JSON.parse(xhr.responseText).d); };
            xhr.send(JSON.stringify({ JData: JSON.stringify([row]) }));
        }
        function Sumbmit() { sendRow('TemplateData'); }
        function UpdateTemplate() { sendRow('TemplateUpdateData'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblTemplate" runat="server" Text="Template" />
        <asp:DropDownList ID="ddlTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTemplate_SelectedIndexChanged" />
        <asp:Label ID="lblDiv" runat="server" />
    </form>
    <script type="text/javascript"><%= strOPenTab %> <%= strCheckList %></script>
</body>
</html>
