<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="SalesCostAnalysis" CodeFile="SalesCostAnalysis.aspx.cs" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <link href="masters.css" type="text/css" rel="stylesheet" />
    <script src="CLScripts/Event_Handler.js" type="text/javascript"></script>
    <title>Sales Cost Analysis</title>
</head>
<body>
    <div>
        <form id="form1" runat="server">
            <div align="left" style="height: 689px;">
                <table border="0" cellpadding="0" cellspacing="0" width="962">
                    <tr>
                        <td>
                            <!-- Header Begins..-->
                            <table style="text-align: center" width="100%">
                                <tr>
                                    <td style="width: 80%">
                                        <asp:Label Font-Bold="true" Font-Size="Small" Text="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Sales Cost Analysis"
                                            runat="server"></asp:Label>
                                    </td>
                                    <td style="text-align: right; width: 20%">
                                        <!-- Back & Close Links-->
                                        <div style="height: 14px">
                                            <font face="tahoma" size="1">[<a href="javascript:history.go(-1);">Back</a>|<a href="Home.aspx">Home</a>]</font>
                                        </div>
                                    </td>
                                </tr>
                            </table>
                            <!-- Header Ends..-->
                            <hr />
                            <table style="text-align: left" class="StdTable" width="100%">
                                <tbody>
                                    <tr>
                                        <td>
                                            <asp:Label ID="lblFromDate" runat="server" Text="From Month" font-names="verdana"
                                                Font-Bold="True" Font-Size="9pt"></asp:Label>&nbsp;&nbsp;
                                            <asp:DropDownList ID="ddlMonth" runat="server" Font-Size="9pt" Width="200px">
                                            </asp:DropDownList>
                                            <asp:Label ID="lblToDate" runat="server" Text="Year" font-names="verdana"
                                                Font-Bold="True" Font-Size="9pt"></asp:Label>
                                            <asp:DropDownList ID="ddlYear" runat="server" Font-Size="9pt" Width="200px">
                                            </asp:DropDownList>
                                        </td>
                                    </tr>
                                    <tr>
                                        <td>
                                            <asp:Label ID="lblAbsPer" runat="server" Text="Absolute Percentage" font-names="verdana"
                                                Font-Bold="True" Font-Size="9pt"></asp:Label>&nbsp;&nbsp;
                            <asp:TextBox ID="txtAbsPer" runat="server" Font-Size="9pt" Width='60px' CssClass="entrytxt"></asp:TextBox>
                                        </td>
                                    </tr>
                                    <tr>
                                        <td align="center" colspan="4">
                                            <asp:Label ID="lblErrorMsg" runat="server" CssClass="errmsg"></asp:Label>
                                        </td>
                                    </tr>
                                </tbody>
                            </table>
                            <table border="0" width="90%">
                                <tr>
                                    <td align="left">
                                        <asp:Button ID="btnGenerate" Font-Size="XX-Small" ForeColor="#003366" runat="server"
                                            Text="Generate" OnClick="btnGenerate_Click" />
                                        &nbsp;
                            <asp:Button ID="btnExcel" Font-Size="XX-Small" ForeColor="#003366" runat="server"
                                Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
                                        &nbsp;
                            <asp:Button ID="btReset" Font-Size="XX-Small" ForeColor="#003366" runat="server"
                                Text="Reset" OnClick="btReset_Click" />
                                    </td>
                                </tr>
                            </table>
                            <table border="0" align="left">
                                <tr>
                                    <td>
                                        <asp:DataGrid ID="dgReportGrid" Width="800px" runat="server">
                                        </asp:DataGrid>
                                    </td>
                                </tr>
                                <tr>
                                    <td align="left">
                            <asp:DataGridNavigator ID="dgLeftNav" Text="&lt;&lt;" UsingUpdatePanel="False" Font-Names="verdana"
                                Font-Size="XX-Small" PageSize="10" OnCommand="dgLeftNav_Command" runat="server" />
                                        <asp:DataGridNavigator ID="dgCenterNav" Text="&lt;" UsingUpdatePanel="False" Font-Names="verdana"
                                            Font-Size="XX-Small" PageSize="10" OnCommand="dgCenterNav_Command" runat="server" />
                                        <asp:DataGridNavigator ID="dgRightNav" Text="&gt;" UsingUpdatePanel="False" Font-Names="verdana"
                                            Font-Size="XX-Small" PageSize="10" OnCommand="dgRightNav_Command" runat="server" />
                                        &nbsp;
                                    </td>
                                </tr>
                            </table>
                        </td>
                    </tr>
                </table>
            </div>
        </form>
    </div>
</body>
</html>
