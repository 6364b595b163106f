<%@ Page Language="C#" AutoEventWireup="true" Inherits="PODDetails" %>
<%@ Register Assembly="MultipleFileUpload" Namespace="MultipleFileUpload" TagPrefix="m" %>
<!DOCTYPE html>
<html>
<head>
    <title>POD Details</title>
    <script type="text/javascript">
        // The page's message, in the activity line.
        function myFunction(msg) { document.getElementById('myActivity').innerHTML = msg; }
        // After an upload: the document's types are asked for, then Save.
        function myFunction1(msg) { document.getElementById('docType').style.display = ''; }
        // An existing PO's document, offered to be linked to this invoice.
        function myFunction2(name, url, ext) { document.getElementById('poModal').style.display = ''; }
        function closeModal() { document.getElementById('poModal').style.display = 'none'; }
        function OtherClicked(c) { document.getElementById('txtOther1').style.display = c.checked ? '' : 'none'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblCustomer" runat="server" /> <asp:Label ID="lblInvoice" runat="server" /> <asp:Label ID="lblInvoiceDate" runat="server" />
        <asp:Label ID="myActivity" runat="server" />
        <m:FileUpload ID="fuPODImage" runat="server" AllowMultiple="true" />
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
        <div id="docType" style="display:none">
            <asp:CheckBox ID="chkInvoice" runat="server" Text="Invoice" />
            <asp:CheckBox ID="ChkPOD" runat="server" Text="POD" />
            <asp:CheckBox ID="ChkOther" runat="server" Text="Other" onclick="OtherClicked(this)" />
            <input type="text" id="txtOther1" runat="server" />
            <asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="SaveButton_Click" />
        </div>
        <asp:GridView ID="dgInvoice" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Document">
                    <ItemTemplate>
                        <asp:Label ID="lblPODId" runat="server" Text='<%# Eval("Id") %>' Visible="false" />
                        <asp:Label ID="lblPODMasterId" runat="server" Text='<%# Eval("PODMasterId") %>' Visible="false" />
                        <asp:Label ID="LinkProducts" runat="server" Text='<%# Eval("Image") %>' />
                        <asp:ImageButton ID="ImgBtnSearch" runat="server" AlternateText="View" OnClick="ImgBtnSearch_Click" />
                        <asp:Button ID="btnDeletePOD" runat="server" Text="Delete" OnClick="btnDeletePOD_Click" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Invoice" HeaderText="Invoice" />
                <asp:BoundField DataField="POD" HeaderText="POD" />
                <asp:BoundField DataField="Other" HeaderText="Other" />
                <asp:BoundField DataField="Remarks" HeaderText="Remarks" />
            </Columns>
        </asp:GridView>
        <asp:Image ID="podImage" runat="server" />
        <div id="divImage" runat="server"></div>
        <asp:TextBox ID="txtPONumber" runat="server" />
        <asp:Button ID="btnPONumber" runat="server" Text="Add PO Number" OnClick="btnPONumber_Click" />
        <m:FileUpload ID="FileUploadPO" runat="server" AllowMultiple="true" />
        <asp:Button ID="btnUploadPO" runat="server" Text="Upload PO" OnClick="btnUploadPO_Click" />
        <asp:GridView ID="dgPO" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="PO Document">
                    <ItemTemplate>
                        <asp:Label ID="lblPOId" runat="server" Text='<%# Eval("Id") %>' Visible="false" />
                        <asp:Label ID="poLinkProducts" runat="server" Text='<%# Eval("Image") %>' />
                        <asp:ImageButton ID="ImgBtnSearchPO" runat="server" AlternateText="View" OnClick="ImgBtnSearchPO_Click" />
                        <asp:Button ID="btnDeletePO" runat="server" Text="Delete" OnClick="btnDeletePO_Click" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="PONumber" HeaderText="PO Number" />
            </Columns>
        </asp:GridView>
        <asp:Image ID="poImage" runat="server" />
        <div id="divPoImage" runat="server"></div>
        <div id="poModal" style="display:none">
            <asp:Label ID="lblConfirmation" runat="server" /> <asp:Label ID="lblPOImageName" runat="server" />
            <asp:Image ID="ImgExistingPO" runat="server" Visible="false" />
            <asp:Button ID="CloseButton" runat="server" Text="Close" OnClick="CloseButton_Click" />
        </div>
        <asp:HiddenField ID="hdnFileName" runat="server" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete File" OnClick="btnDelete_Click" />
        <asp:Button ID="btnPageClose" runat="server" Text="Close" OnClick="btnPageClose_Click" />
    </form>
</body>
</html>
