<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewWelcomeFavourite" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Favourites Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <div style="display:none">
            <asp:TextBox ID="TextBox1" runat="server" /><asp:TextBox ID="TextBox2" runat="server" /><asp:TextBox ID="TextBox3" runat="server" />
            <asp:TextBox ID="TextBox4" runat="server" /><asp:TextBox ID="TextBox5" runat="server" /><asp:TextBox ID="TextBox6" runat="server" />
            <asp:TextBox ID="TextBox7" runat="server" />
        </div>
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblDateMessage" runat="server" />
        <asp:Image ID="ImageGraph" runat="server" Visible="false" />
        <asp:Panel ID="panelCriteria" runat="server" Visible="false">
            <table id="PeriodTable" runat="server">
                <tr id="rowCalendar" runat="server">
                    <td runat="server">
                        <asp:Label ID="lblPeriod" runat="server" Text="Period" />
                        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                            <asp:ListItem>Current Month To Date</asp:ListItem>
                            <asp:ListItem>Current Financial Year To Date</asp:ListItem>
                            <asp:ListItem>Previous Month</asp:ListItem>
                            <asp:ListItem>Previous Financial Year</asp:ListItem>
                            <asp:ListItem>Last N Days</asp:ListItem>
                            <asp:ListItem>Current Week</asp:ListItem>
                            <asp:ListItem>Last Week</asp:ListItem>
                            <asp:ListItem>Date Wise</asp:ListItem>
                            <asp:ListItem>From Date - To Date</asp:ListItem>
                        </asp:DropDownList>
                        <asp:Label ID="lblNDays" runat="server" Visible="false" />
                        <asp:TextBox ID="txtNDays" runat="server" Visible="false" AutoPostBack="true" OnTextChanged="txtNDays_TextChanged" />
                        <asp:UpdatePanel ID="Upl1date" runat="server">
                            <ContentTemplate>
                                <div id="dateSelect" runat="server">
                                    <asp:Label ID="lblFrom" runat="server" Text="From" />
                                    <asp:TextBox ID="lblFromDt" runat="server" OnTextChanged="lblFromDt_TextChanged" />
                                    <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" Format="dd-MMM-yyyy" TargetControlID="lblFromDt" />
                                    <asp:Label ID="lblTo" runat="server" Text="To" />
                                    <asp:TextBox ID="lblToDt" runat="server" OnTextChanged="lblToDt_TextChanged" />
                                    <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" Format="dd-MMM-yyyy" TargetControlID="lblToDt" />
                                </div>
                            </ContentTemplate>
                        </asp:UpdatePanel>
                        <div id="MonthYear" runat="server">
                            <asp:Label ID="lblMonth" runat="server" Text="Month" />
                            <asp:DropDownList ID="ddlMonth" runat="server">
                                <asp:ListItem Value="1">Jan</asp:ListItem><asp:ListItem Value="2">Feb</asp:ListItem><asp:ListItem Value="3">Mar</asp:ListItem>
                                <asp:ListItem Value="4">Apr</asp:ListItem><asp:ListItem Value="5">May</asp:ListItem><asp:ListItem Value="6">Jun</asp:ListItem>
                                <asp:ListItem Value="7">Jul</asp:ListItem><asp:ListItem Value="8">Aug</asp:ListItem><asp:ListItem Value="9">Sep</asp:ListItem>
                                <asp:ListItem Value="10">Oct</asp:ListItem><asp:ListItem Value="11">Nov</asp:ListItem><asp:ListItem Value="12">Dec</asp:ListItem>
                            </asp:DropDownList>
                            <asp:Label ID="lblYear" runat="server" Text="Year" />
                            <asp:DropDownList ID="ddlYear" runat="server" />
                        </div>
                        <asp:Label ID="lblPkFromDate" runat="server" Text="From Date" Visible="false" />
                        <asp:TextBox ID="txtFromDate" runat="server" Visible="false" />
                        <ajaxToolkit:CalendarExtender ID="CalendarExtender3" runat="server" Format="dd-MMM-yyyy" TargetControlID="txtFromDate" />
                        <asp:RadioButtonList ID="RadioButtonList1" runat="server" Visible="false">
                            <asp:ListItem Value="1" Selected="True">Quantity</asp:ListItem>
                            <asp:ListItem Value="2">Value</asp:ListItem>
                        </asp:RadioButtonList>
                        <asp:Label ID="lblPkDivision" runat="server" Text="Division" Visible="false" />
                        <asp:DropDownList ID="ddlPkDivision" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="ddlPkDivision_SelectedIndexChanged" />
                        <asp:Label ID="lblPkBrand" runat="server" Text="Brand" Visible="false" />
                        <asp:DropDownList ID="ddlPkBrand" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="ddlPkBrand_SelectedIndexChanged" />
                        <asp:CheckBox ID="chkNIM" runat="server" Text="NIM" Visible="false" />
                        <asp:Label ID="lblPkItemClass" runat="server" Text="Item Class" Visible="false" />
                        <asp:DropDownList ID="ddlPkItemClass" runat="server" Visible="false" />
                        <asp:Label ID="lblPkFlavour" runat="server" Text="Flavour" Visible="false" />
                        <asp:DropDownList ID="ddlPkFlavour" runat="server" Visible="false" />
                        <asp:Label ID="lblSelectSKU" runat="server" Text="Select SKU" Visible="false" />
                        <asp:Label ID="lblPkItemGroup" runat="server" Text="Item Group" Visible="false" />
                        <asp:DropDownList ID="ddlPkItemGroup" runat="server" Visible="false" />
                        <asp:Label ID="lblPkItemSize" runat="server" Text="Item Size" Visible="false" />
                        <asp:DropDownList ID="ddlPkItemSize" runat="server" Visible="false" />
                        <asp:RadioButtonList ID="rbtlSKU" runat="server" />
                    </td>
                </tr>
                <tr id="Tr1" runat="server">
                    <td id="Td1" runat="server">
                        <div id="CriteriaEngine" runat="server" visible="false">
                            <table>
                                <tr>
                                    <td id="tdBrand" runat="server">
                                        <div id="divBrand" runat="server">
                                            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                                                <ContentTemplate>
                                                    <asp:TreeView ID="TreeView1" runat="server" DataSourceID="XmlDataSource1" ShowCheckBoxes="All" OnTreeNodeCheckChanged="TreeView1_TreeNodeCheckChanged" />
                                                    <asp:XmlDataSource ID="XmlDataSource1" runat="server" />
                                                </ContentTemplate>
                                            </asp:UpdatePanel>
                                        </div>
                                    </td>
                                    <td id="tdCust" runat="server">
                                        <div id="divCust" runat="server">
                                            <asp:UpdatePanel ID="UpdatePanel3" runat="server">
                                                <ContentTemplate>
                                                    <asp:TreeView ID="TreeView3" runat="server" DataSourceID="XmlDataSource3" ShowCheckBoxes="All" OnTreeNodeCheckChanged="TreeView3_TreeNodeCheckChanged" />
                                                    <asp:XmlDataSource ID="XmlDataSource3" runat="server" />
                                                </ContentTemplate>
                                            </asp:UpdatePanel>
                                        </div>
                                    </td>
                                    <td id="tdArea" runat="server">
                                        <div id="div1" runat="server">
                                            <asp:UpdatePanel ID="UpdatePanel2" runat="server">
                                                <ContentTemplate>
                                                    <asp:TreeView ID="TreeView2" runat="server" DataSourceID="XmlDataSource2" ShowCheckBoxes="All" OnTreeNodeCheckChanged="TreeView2_TreeNodeCheckChanged" />
                                                    <asp:XmlDataSource ID="XmlDataSource2" runat="server" />
                                                </ContentTemplate>
                                            </asp:UpdatePanel>
                                        </div>
                                    </td>
                                </tr>
                            </table>
                        </div>
                    </td>
                </tr>
            </table>
            <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
            <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        </asp:Panel>
        <asp:Label ID="Label7" runat="server" />
        <asp:Image ID="Image1" runat="server" Visible="false" />
        <div id="thumbNail" runat="server"></div>
    </form>
</body>
</html>
