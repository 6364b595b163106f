<%@ Page Language="C#" AutoEventWireup="true" Inherits="FocusBrand" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Focus Brand</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:LinkButton ID="lblArea" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:TextBox ID="TextBox1" runat="server" Visible="false" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <div id="divBrand" runat="server">
                    <asp:TreeView ID="TreeView1" runat="server" DataSourceID="XmlDataSource1" ShowCheckBoxes="All"
                        OnSelectedNodeChanged="TreeView1_SelectedNodeChanged2" OnTreeNodeCheckChanged="TreeView1_TreeNodeCheckChanged">
                        <DataBindings>
                            <asp:TreeNodeBinding DataMember="Brand" Text="Brand" ValueField="value" />
                            <asp:TreeNodeBinding DataMember="Brand1" TextField="name" ValueField="value" />
                            <asp:TreeNodeBinding DataMember="Item" TextField="name" ValueField="value" />
                        </DataBindings>
                    </asp:TreeView>
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
        <%-- An item's name is its element's text; this TreeView binds attributes only, so it is copied into a name attribute. --%>
        <asp:XmlDataSource ID="XmlDataSource1" runat="server" EnableCaching="false">
            <Transform>
                <xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
                    <xsl:template match="@*|*"><xsl:copy><xsl:apply-templates select="@*|*" /></xsl:copy></xsl:template>
                    <xsl:template match="Item"><Item name="{.}" value="{@value}" parentid="{@parentid}" /></xsl:template>
                </xsl:stylesheet>
            </Transform>
        </asp:XmlDataSource>
    </form>
</body>
</html>
