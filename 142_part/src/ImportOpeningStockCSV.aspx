<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportOpeningStockCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Opening Stock CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" Text="Import Opening Stock" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server" />
                <asp:AccordionPane ID="AccordionPane1" runat="server" />
            </Panes>
        </asp:Accordion>
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="lblInsert" runat="server" Text="Template" />
            <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
            <asp:Label ID="errCreateInsertLbl" runat="server" />
            <asp:Label ID="lblCreateInsertMessage" runat="server" />
        </asp:Panel>
        <asp:Panel ID="InsertCSV" runat="server">
            <asp:FileUpload ID="fupImportCSV" runat="server" />
            <asp:Label ID="lblDate" runat="server" Text="Date" />
            <asp:TextBox ID="txtDate" runat="server" />
            <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDate" Format="dd-MMM-yyyy" />
            <asp:Label ID="lblConsider" runat="server" Text="Consider" />
            <asp:DropDownList ID="ddlInvTP" runat="server" />
            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidateInsertCSV_Click" />
            <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
            <asp:Label ID="errInsertLbl" runat="server" />
            <asp:Label ID="lblInsertMessage" runat="server" />
        </asp:Panel>
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
