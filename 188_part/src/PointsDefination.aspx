<%@ Page Language="C#" AutoEventWireup="true" Inherits="PointsDefination" %>
<!DOCTYPE html>
<html>
<head><title>Points Definition</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblClassificationddl" runat="server" Text="Item Classification" />
        <asp:DropDownList ID="ddlClasification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClasification_SelectedIndexChanged" />
        <asp:Label ID="lblItemFilterddl" runat="server" />
        <asp:DropDownList ID="ddlDemo" runat="server" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddlDemo_SelectedIndexChanged" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" AutoPostBack="true" OnTextChanged="txtFromDate_TextChanged" />
        <asp:CalendarExtender ID="CalendarExtenderO" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtTodate" runat="server" AutoPostBack="true" OnTextChanged="txtTodate_TextChanged" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtTodate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblerrMessage" runat="server" />
        <asp:DataGrid ID="gdv" runat="server" AutoGenerateColumns="false" OnItemDataBound="gdv_ItemDataBound" OnPreRender="gdv_PreRender">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:Label ID="lblId" runat="server" Visible="false" Text='<%# Eval("Id") %>' />
                        <asp:Label ID="lblFlag" runat="server" Visible="false" Text='<%# Eval("flag") %>' />
                        <asp:Label ID="lblName" runat="server" Text='<%# Eval("Name") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Points">
                    <ItemTemplate><asp:TextBox ID="txtPOINTS" runat="server" Text='<%# Eval("Points") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="From Date">
                    <ItemTemplate><asp:Label ID="lblFromDate" runat="server" Text='<%# Eval("FromDate") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="To Date">
                    <ItemTemplate><asp:Label ID="lblToDate" runat="server" Text='<%# Eval("ToDate") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnupdate" runat="server" Text="Update" Visible="false" OnClick="btnupdate_Click" />
    </form>
</body>
</html>
