<%@ Page Language="C#" AutoEventWireup="true" Inherits="NonObjectionCertificateOfDistributor" %>
<!DOCTYPE html>
<html>
<head>
    <title>No Objection Certificate</title>
    <script type="text/javascript">
        function showAlert(message) { alert(message); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblErrorNOCStatus" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <table>
            <tr><td><asp:Label ID="lblNameofChannelPartner" runat="server" Text="Name of Channel Partner" /></td><td><asp:Label ID="lblNamechannelPartner" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblECCCode" runat="server" Text="ECC code" /></td><td><asp:Label ID="lblECC" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblRegion" runat="server" Text="Region" /></td><td><asp:Label ID="lblReg" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblNameofASM" runat="server" Text="Name of ASM" /></td><td><asp:Label ID="lblNameASM" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblNameofBM" runat="server" Text="Name of BM" /></td><td><asp:Label ID="lblNameBM" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblNameOfRCM" runat="server" Text="Name of RCM" /></td><td><asp:Label ID="lblNameRCm" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblNOCqtr" runat="server" Text="NOC QTR" /></td><td><asp:Label ID="lblNOC" runat="server" /> <asp:Label ID="lblNocStat" runat="server" /></td></tr>
        </table>
        <asp:GridView ID="dgvNoc" runat="server" AutoGenerateColumns="false" ShowFooter="true"
            OnRowDataBound="dgvNoc_RowDataBound1" OnRowEditing="dgvNoc_RowEditing" OnRowDeleting="dgvNoc_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="true" />
                <asp:CommandField ShowDeleteButton="true" />
                <asp:TemplateField HeaderText="Date of NOC Submission"><ItemTemplate><asp:TextBox ID="txtDateofNOCSubmission" runat="server" Enabled="false" Text='<%# Eval("Date of NOC Submission") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Business unit"><ItemTemplate><asp:DropDownList ID="ddlBusinessvalues" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBusinessvalues_SelectedIndexChanged" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Claim status"><ItemTemplate>
                    <asp:DropDownList ID="ddlClaimStatus" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClaimStatus_SelectedIndexChanged">
                        <asp:ListItem>--Select Claim status--</asp:ListItem>
                        <asp:ListItem>I have pending claims</asp:ListItem>
                        <asp:ListItem>I do not have pending claims</asp:ListItem>
                    </asp:DropDownList></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Claim Month"><ItemTemplate><asp:DropDownList ID="ddlClaimMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClaimMonth_SelectedIndexChanged" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Claim Year"><ItemTemplate><asp:DropDownList ID="ddlClaimYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClaimyear_SelectedIndexChanged" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Claim Type"><ItemTemplate><asp:DropDownList ID="ddlClaimtype" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClaimtype_SelectedIndexChanged" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Name of the End customer"><ItemTemplate><asp:TextBox ID="txtNameofEndcustomer" runat="server" Text='<%# Eval("Name of the End customer") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Amount">
                    <ItemTemplate><asp:TextBox ID="txtAmount" runat="server" AutoPostBack="true" OnTextChanged="txtAmount_TextChanged" Text='<%# Eval("Amount") %>' /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbltotalAmount" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Remarks"><ItemTemplate><asp:TextBox ID="txtRemarks" runat="server" RowIndex='<%# Container.DataItemIndex %>' Text='<%# Eval("Remarks") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Claim ageing"><ItemTemplate><asp:TextBox ID="txtClaimAging" runat="server" Text='<%# Eval("Claim ageing") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Quality of NOC"><ItemTemplate><asp:TextBox ID="txtQualityofNoc" runat="server" Text='<%# Eval("Quality of noc") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Date of reply"><ItemTemplate><asp:TextBox ID="txtDateOfReply" runat="server" Text='<%# Eval("Date of reply") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="CN No"><ItemTemplate><asp:TextBox ID="txtCNNo" runat="server" Text='<%# Eval("CN No") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="CN date"><ItemTemplate><asp:TextBox ID="txtCNdate" runat="server" Text='<%# Eval("CN date") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="CN amount">
                    <ItemTemplate><asp:TextBox ID="txtAmountnoc" runat="server" AutoPostBack="true" OnTextChanged="txtAmountnoc_TextChanged" Text='<%# Eval("CN amount") %>' /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbltotalAmountnoc" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Deduction amount">
                    <ItemTemplate><asp:TextBox ID="txtDeductionAmount" runat="server" AutoPostBack="true" OnTextChanged="txtDeductionAmount_TextChanged" Text='<%# Eval("Deduction amount") %>' /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbltotalDeductionAmount" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Pending">
                    <ItemTemplate><asp:TextBox ID="txtPending" runat="server" AutoPostBack="true" OnTextChanged="txtPending_TextChanged" Text='<%# Eval("Pending") %>' /></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbltotalPending" runat="server" /></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Remarks by BD"><ItemTemplate><asp:TextBox ID="txtRemarksReasonfordeduction" runat="server" Text='<%# Eval("Remarks by BD") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblReport" runat="server" />
        <asp:Label ID="lblerror" runat="server" />
        <asp:CheckBox ID="chkInformation" runat="server" AutoPostBack="true" OnCheckedChanged="chkInformation_CheckedChanged" Text="I have no pending claims" />
        <asp:CheckBox ID="chkWRTInformation" runat="server" AutoPostBack="true" OnCheckedChanged="chkWRTInformation_CheckedChanged" Text="The information given is correct" />
        <asp:HyperLink ID="lnkTerms" runat="server" Text="Terms and conditions" />
        <asp:Button ID="btnAddnewrow" runat="server" Text="Add New Row" OnClick="btnAddnewrow_Click" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" Visible="false" OnClick="btnExport_Click" />
    </form>
</body>
</html>
