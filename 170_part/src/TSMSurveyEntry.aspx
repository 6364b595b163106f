<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="TSMSurveyEntry" Title="TSM Survey Entry" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function CustomerSelected(box) { document.getElementById('<%= hdfCustomerid.ClientID %>').value = box.value; }
    </script>
    <asp:UpdatePanel ID="UpTsmSurvey" runat="server" UpdateMode="Conditional">
        <Triggers>
            <asp:PostBackTrigger ControlID="btnSaveGetDetails" />
        </Triggers>
        <ContentTemplate>
            TSM <asp:Label ID="lblTsmName" runat="server" />
            Date <asp:Label ID="lblCurrentDate" runat="server" />
            Visit Date <asp:TextBox ID="txtVisitDate" runat="server" AutoPostBack="true" OnTextChanged="txtVisitDate_TextChanged" />
            Outlet <asp:TextBox ID="txtCustomerCode" runat="server" AutoPostBack="true" onchange="CustomerSelected(this)" OnTextChanged="txtCustomerCode_TextChanged" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
            <asp:Button ID="btnCallMethod" runat="server" Text="Show" OnClick="btnCallMethod_Click" />
            <asp:Label ID="lblError" runat="server" ForeColor="Red" />
            Last Visit Date <asp:Label ID="lblLastVisitDateValue" runat="server" />
            SKUs Billed <asp:TextBox ID="txtSkuBilled" runat="server" AutoPostBack="true" OnTextChanged="txtSkuBilled_TextChanged" />
            Average SKUs Billed <asp:Label ID="lblNoSkuBilled" runat="server" />
            <asp:Button ID="btnSaveGetDetails" runat="server" Text="Save" OnClick="btnSaveGetDetails_Click" />
            <asp:Button ID="btnSaveMaster" runat="server" Text="Save" Visible="false" OnClick="btnSaveMaster_Click" />
            <asp:Button ID="btnEditTsmDetails" runat="server" Text="Edit" style="display:none" OnClick="btnEditTsmDetails_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="uplLabel" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Label ID="lblBrandSize" runat="server" Visible="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="uplSkuDetails" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlSkuDetails" runat="server" Visible="false">
                <table id="tblQuestions" runat="server"></table>
                Promotion <asp:RadioButtonList ID="rblBrandPromotionExists" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblBrandPromotionExists_SelectedIndexChanged">
                    <asp:ListItem Text="Yes" Value="1" />
                    <asp:ListItem Text="No" Value="0" />
                </asp:RadioButtonList>
                <table id="tblBrandPramotionDetails" runat="server"></table>
                Remark <asp:TextBox ID="txtRemark" runat="server" />
                <asp:Button ID="btnSave" runat="server" Text="Save and Next" OnClick="btnSave_Click" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpCompetition" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlCompetition" runat="server" Visible="false">
                <asp:GridView ID="gdCompitition" runat="server" AutoGenerateColumns="false" OnRowDataBound="gdCompitition_RowDataBound" />
                <asp:Button ID="btnSaveCompitition" runat="server" Text="Save" OnClick="btnSaveCompitition_Click" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Panel ID="pnlProductivity" runat="server" Visible="false">
        Last month's productivity is not entered yet.
    </asp:Panel>
</asp:Content>
