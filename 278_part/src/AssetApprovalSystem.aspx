<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssetApprovalSystem" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Approval System</title>
    <script type="text/javascript">
        function UploadFile(fileUpload) { if (fileUpload.value != '') document.getElementById('<%= btnUpload.ClientID %>').click(); }
        function CustomerSelected(source, eventArgs) { document.getElementById(source.get_element().id.replace('txtOutlet', 'hdfCustomerid')).value = eventArgs.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Button ID="btNewProcess" runat="server" Text="New Proposal" OnClick="btNewProcess_Click" />
        <asp:TabContainer ID="TabApproval" runat="server">
            <asp:TabPanel ID="tabProposed" runat="server" HeaderText="Proposed">
                <ContentTemplate>
                    <asp:Label ID="lblProposed" runat="server" />
                    <asp:GridView ID="grdProposed" runat="server" AutoGenerateColumns="false" OnRowCommand="grdProposed_RowCommand">
                        <Columns>
                            <asp:TemplateField HeaderText="Proposal">
                                <ItemTemplate><asp:LinkButton ID="lnkPraposed" runat="server" Text='<%# Eval("Name") %>' CommandName="Praposed" CommandArgument='<%# Eval("ID") %>' OnClick="Praposed_Click" /></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="tabPending" runat="server" HeaderText="Pending">
                <ContentTemplate>
                    <asp:Label ID="lblPending" runat="server" />
                    <asp:GridView ID="grdPending" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateField HeaderText="Proposal">
                                <ItemTemplate><asp:LinkButton ID="lnkPending" runat="server" Text='<%# Eval("Name") %>' CommandArgument='<%# Eval("ID") %>' OnClick="Praposed_Click" /></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="tabApproved" runat="server" HeaderText="Approved">
                <ContentTemplate>
                    <asp:Label ID="lblApproved" runat="server" />
                    <asp:GridView ID="grdApproved" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateField HeaderText="Proposal">
                                <ItemTemplate><asp:LinkButton ID="lnkApproved" runat="server" Text='<%# Eval("Name") %>' CommandArgument='<%# Eval("ID") %>' OnClick="Praposed_Click" /></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="tabRejected" runat="server" HeaderText="Rejected">
                <ContentTemplate>
                    <asp:Label ID="lblRejected" runat="server" />
                    <asp:GridView ID="grdRejected" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateField HeaderText="Proposal">
                                <ItemTemplate><asp:LinkButton ID="lnkRejected" runat="server" Text='<%# Eval("Name") %>' CommandArgument='<%# Eval("ID") %>' OnClick="Praposed_Click" /></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </ContentTemplate>
            </asp:TabPanel>
        </asp:TabContainer>

        <asp:GridView ID="grdAssetApproval" runat="server" AutoGenerateColumns="false" OnRowCommand="grdAssetApproval_RowCommand" OnRowDataBound="grdAssetApproval_RowDataBound" OnRowDeleting="grdAssetApproval_RowDeleting" OnPreRender="grdAssetApproval_PreRender">
            <Columns>
                <asp:TemplateField HeaderText="Id"><ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Party" HeaderText="Outlet" />
                <asp:TemplateField HeaderText="Outlet">
                    <ItemTemplate>
                        <asp:TextBox ID="txtOutlet" runat="server" />
                        <asp:AutoCompleteExtender ID="aceOutlet" runat="server" TargetControlID="txtOutlet" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
                        <asp:HiddenField ID="hdfCustomerid" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ProposerName" HeaderText="Proposer" />
                <asp:BoundField DataField="ProposedDate" HeaderText="Proposed Date" />
                <asp:TemplateField HeaderText="Proposer Remarks"><ItemTemplate><asp:LinkButton ID="lnkProposerRemarks" runat="server" Text='<%# Eval("ProposerRemarks") %>' OnClick="lnkProposerRemarks_Click" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Remark"><ItemTemplate><asp:TextBox ID="txtPraposerRemark" runat="server" Text='<%# Eval("ProposerRemarks") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="ApproverName" HeaderText="Approver" />
                <asp:BoundField DataField="ApprovalDate" HeaderText="Approval Date" />
                <asp:TemplateField HeaderText="Action">
                    <ItemTemplate>
                        <asp:ImageButton ID="imgbtnSave" runat="server" AlternateText="Save" CommandName="Save" CommandArgument='<%# Container.DataItemIndex %>' />
                        <asp:ImageButton ID="imgbtnApprove" runat="server" AlternateText="Approve" CommandName="Approve" CommandArgument='<%# Container.DataItemIndex %>' />
                        <asp:ImageButton ID="imgbtnReject" runat="server" AlternateText="Reject" CommandName="Reject" CommandArgument='<%# Container.DataItemIndex %>' />
                        <asp:ImageButton ID="imgbtnHold" runat="server" AlternateText="Hold" CommandName="Hold" CommandArgument='<%# Container.DataItemIndex %>' />
                        <asp:ImageButton ID="imgbtnAttachment" runat="server" AlternateText="Attachment" CommandName="Attachment" CommandArgument='<%# Container.DataItemIndex %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Message"><ItemTemplate><asp:Label ID="lblError" runat="server" /><asp:Label ID="lblMessage" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="ProcessFlowDetailsID" HeaderText="Step" />
                <asp:TemplateField HeaderText="Status">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkStatus" runat="server" Text='<%# Eval("ApprovalStatus") %>' OnClick="lnkStatus_Click" />
                        <asp:TextBox ID="txtApproverRemark" runat="server" Style="display: none" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField><ItemTemplate><asp:Label ID="lblAccess" runat="server" Style="display: none" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField><ItemTemplate><asp:Label ID="lblProposerUserId" runat="server" Text='<%# Eval("ProposerUserId") %>' Style="display: none" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>

        <asp:Button ID="btnAttachmentModalPopUp" runat="server" Style="display: none" />
        <asp:ModalPopupExtender ID="AttachmentPopup" runat="server" TargetControlID="btnAttachmentModalPopUp" PopupControlID="pnlAttachment" CancelControlID="btnCancelAttchment" />
        <asp:Panel ID="pnlAttachment" runat="server">
            <asp:FileUpload ID="fuAttachment" runat="server" />
            <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="Upload" Style="display: none" />
            <asp:GridView ID="grDAttachment" runat="server" AutoGenerateColumns="false" OnRowCommand="grDAttachment_RowCommand" OnRowDeleting="grDAttachment_RowDeleting">
                <Columns>
                    <asp:TemplateField HeaderText="File"><ItemTemplate><asp:Label ID="lblPath" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="Download"><ItemTemplate><asp:LinkButton ID="lnkDownload" runat="server" Text="Download" CommandArgument='<%# Eval("Path") %>' OnClick="Download_Click" /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="Delete"><ItemTemplate><asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Container.DataItemIndex %>' /></ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:Button ID="btnSaveAttchment" runat="server" Text="Save" OnClick="SaveAttachment" />
            <asp:Button ID="btnCancelAttchment" runat="server" Text="Cancel" />
        </asp:Panel>

        <asp:Button ID="btnModalPopUp" runat="server" Style="display: none" />
        <asp:ModalPopupExtender ID="ModalPopup1" runat="server" TargetControlID="btnModalPopUp" PopupControlID="pnlRemark" CancelControlID="btnCancel" />
        <asp:Panel ID="pnlRemark" runat="server">
            <asp:Label ID="lblRemarkValue" runat="server" />
            Remark <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="Save" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>
    </form>
</body>
</html>
