<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAdditionalDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Additional Details</title>
    <script type="text/javascript">
        // A row's choice goes into the hidden field beside it, which the save reads.
        function choose(list, field) { list.form[list.name.replace(/[^$]*$/, field)].value = list.value; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        Voucher Number <asp:TextBox ID="txtVoucherNumber" runat="server" />
        Records <asp:TextBox ID="txtNoOfRecordtoFetch" runat="server" />
        <asp:CheckBox ID="chkExistingrecord" runat="server" Text="Existing records" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export to Excel" OnClick="btnExportExcel_Click" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import Excel" OnClick="btnImportExcel_Click1" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" OnRowDataBound="gdv_RowDataBound" OnPageIndexChanging="gdv_PageIndexChanging1">
            <Columns>
                <asp:TemplateField HeaderText="Voucher Number">
                    <ItemTemplate><asp:Label ID="lblVoucherNumber" runat="server" Text='<%# Eval("VoucherNumber") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="voucherdate" HeaderText="Voucher Date" />
                <asp:TemplateField HeaderText="Party Code">
                    <ItemTemplate><asp:Label ID="lblCustomerCode" runat="server" Text='<%# Eval("code") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Party Name">
                    <ItemTemplate><asp:Label ID="lblName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Hospital">
                    <ItemTemplate>
                        <%# Eval("CustomerName") %>
                        <asp:DropDownList ID="ddlHospital" runat="server" AppendDataBoundItems="true" DataSource='<%# Session["dsHospital"] %>' DataValueField="ID" DataTextField="party" onchange="choose(this, 'hdfCustomerid')"><asp:ListItem Value="">Select Hospital</asp:ListItem></asp:DropDownList>
                        <asp:HiddenField ID="hdfCustomerid" runat="server" Value='<%# Eval("HospitalId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Surgeon">
                    <ItemTemplate>
                        <%# Eval("SurgeonName") %>
                        <asp:DropDownList ID="ddlSurgeon" runat="server" AppendDataBoundItems="true" DataSource='<%# GetSurgonname() %>' DataValueField="Id" DataTextField="Name" onchange="choose(this, 'hdfSurgeonId')"><asp:ListItem Value="">Select Surgeon</asp:ListItem></asp:DropDownList>
                        <asp:HiddenField ID="hdfSurgeonId" runat="server" Value='<%# Eval("SurgeonId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Sales Representative">
                    <ItemTemplate>
                        <%# Eval("SalesRepName") %>
                        <asp:DropDownList ID="ddlSalesRepName" runat="server" AppendDataBoundItems="true" DataSource='<%# Session["dsSalesRep"] %>' DataValueField="Id" DataTextField="Name" onchange="choose(this, 'hdfSalesRepId')"><asp:ListItem Value="">Select Sales Representative</asp:ListItem></asp:DropDownList>
                        <asp:HiddenField ID="hdfSalesRepId" runat="server" Value='<%# Eval("SalesRepId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Surgery Date">
                    <ItemTemplate><asp:TextBox ID="txtSurgeryDate" runat="server" Text='<%# Eval("DateOfSurgery") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Remark">
                    <ItemTemplate><asp:TextBox ID="txtRemark" runat="server" Text='<%# Eval("Remark") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Batch">
                    <ItemTemplate><a href="#" onclick="window.open('SalesAdditionalBatchDetails.aspx?vouchernumber=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("VoucherNumber"))) %>&amp;distributorid=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("ID"))) %>'); return false;">Batch Numbers</a></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSaveAdditionalDetails" runat="server" Text="Save" OnClick="btnSaveAdditionalDetails_Click" />
        <asp:Button ID="btnUpdateRecord" runat="server" Text="Update" OnClick="btnUpdateRecord_Click" />
    </form>
</body>
</html>
