<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAdditionalDetailsUpdate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Additional Details Update</title>
    <script type="text/javascript">
        // Opens a voucher's details in 087's popup, which clicks btnHidden here after its update.
        function openUpdate(url) { window.open(url, 'SalesAdditionalDetailsUpdatePopup', 'width=800,height=500,scrollbars=yes,resizable=yes'); return false; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblFrom" runat="server" Text="From" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="d-MMM-yyyy" />
        <asp:Label ID="lblTo" runat="server" Text="To" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="d-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <div id="dvGrid" runat="server">
                    <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="gdv_PageIndexChanging">
                        <Columns>
                            <asp:TemplateField HeaderText="Voucher">
                                <ItemTemplate>
                                    <a href="#" onclick="<%# "return openUpdate('SalesAdditionalDetailsUpdatePopup.aspx?ID=" + HttpUtility.UrlEncode(Eval("VoucherNumber").ToString()) + "&DistributorId=" + HttpUtility.UrlEncode(Eval("DistributorId").ToString()) + "&CustomerId=" + HttpUtility.UrlEncode(Eval("HospitalId").ToString()) + "&CustomerCode=" + HttpUtility.UrlEncode(Eval("HospitalCode").ToString()) + "&HospitalId=" + HttpUtility.UrlEncode(Eval("HospitalId").ToString()) + "&SurgeonId=" + HttpUtility.UrlEncode(Eval("SurgeonId").ToString()) + "&SalesRepId=" + HttpUtility.UrlEncode(Eval("SalesRepId").ToString()) + "&Remark=" + HttpUtility.UrlEncode(Eval("Remark").ToString()) + "');" %>"><%# Eval("VoucherNumber") %></a>
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:BoundField DataField="VoucherDate" HeaderText="Voucher Date" />
                            <asp:BoundField DataField="Distributor" HeaderText="Distributor" />
                            <asp:BoundField DataField="Hospital" HeaderText="Hospital" />
                            <asp:BoundField DataField="Surgeon" HeaderText="Surgeon" />
                            <asp:BoundField DataField="SalesRepresentative" HeaderText="Sales Representative" />
                            <asp:BoundField DataField="Remark" HeaderText="Remark" />
                        </Columns>
                    </asp:GridView>
                </div>
                <div id="Div1" runat="server" style="display:none">
                    <asp:Button ID="btnHidden" runat="server" OnClick="btnHidden_Click" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
