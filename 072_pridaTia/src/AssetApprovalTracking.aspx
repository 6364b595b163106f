<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AssetApprovalTracking" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Approval Tracking</title>
    <script type="text/javascript">
        function UploadFile(fileUpload) { if (fileUpload.value != '') document.getElementById('<%= btnUpload.ClientID %>').click(); }
        function CustomerSelected(source, eventArgs) { document.getElementById('<%= hdfCustomerid.ClientID %>').value = eventArgs.get_value(); }
        function AssetPartySelected(source, eventArgs) { document.getElementById('<%= hdfAssetPartyId.ClientID %>').value = eventArgs.get_value(); }
        function StepClick(e) {
            var li = e.target.closest('li'); if (!li) return;
            var x = new XMLHttpRequest();
            x.open('POST', 'AssetApprovalTracking.aspx/ProgressClick');
            x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
            x.onload = function () { document.getElementById('StepClickInfo').innerText = JSON.parse(x.responseText).d; };
            x.send(JSON.stringify({ Id: li.id.split('_')[0] }));
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" EnablePageMethods="true" />
        <a id="anchorPendingAction" runat="server"><asp:Button ID="btnPendingAction" runat="server" Text="Pending Action" OnClick="btnPendingAction_Click" /></a>
        <a id="anchorPropose" runat="server"><asp:Button ID="btnPropose" runat="server" Text="Propose" OnClick="btnPropose_Click" /></a>
        <a id="anchorSearch" runat="server"><asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" /></a>
        <div id="divNDF" runat="server">No data found.</div>

        <div id="divProposeHeading" runat="server">
            Proposal Type
            <asp:DropDownList ID="ddlProposalType" runat="server">
                <asp:ListItem Value="1" Text="New Installation" />
                <asp:ListItem Value="2" Text="Deallocation" />
                <asp:ListItem Value="3" Text="Contract Expired" />
            </asp:DropDownList>
            <asp:Button ID="btnProposeType" runat="server" Text="Go" OnClick="btnProposeType_Click" />
        </div>
        <div id="divSearchHeading" runat="server">
            Party <asp:TextBox ID="txtAssetPartyName" runat="server" />
            <asp:AutoCompleteExtender ID="aceAssetPartyName" runat="server" TargetControlID="txtAssetPartyName" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="AssetPartySelected" />
            <asp:HiddenField ID="hdfAssetPartyId" runat="server" />
            Proposer <asp:TextBox ID="txtProposerId" runat="server" /><asp:HiddenField ID="hdfProposerId" runat="server" />
            State <asp:TextBox ID="txtState" runat="server" /><asp:HiddenField ID="hdfStateId" runat="server" />
            City <asp:TextBox ID="txtCity" runat="server" /><asp:HiddenField ID="hdfCityId" runat="server" />
            From Date <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            To Date <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            Contract Expire <asp:TextBox ID="txtContractExpire" runat="server" />
            Type
            <asp:DropDownList ID="ddlType" runat="server">
                <asp:ListItem Value="" Text="Select Type" />
                <asp:ListItem Value="1" Text="New Installation" />
                <asp:ListItem Value="2" Text="Deallocation" />
                <asp:ListItem Value="3" Text="Contract Expired" />
            </asp:DropDownList>
            <asp:Button ID="btnSearchAsset" runat="server" Text="Search" OnClick="btnSearchAsset_Click" />
            <asp:Button ID="btnResetSearch" runat="server" Text="Reset" OnClick="btnResetSearch_Click" />
        </div>

        <div id="divPending" runat="server">
            <asp:Label ID="lblPendingIssueRecord" runat="server" />
            <asp:GridView ID="grdPendingActions" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdPendingActions_RowDataBound" OnRowCommand="grdPendingActions_RowCommand">
                <Columns>
                    <asp:TemplateField HeaderText="Proposal">
                        <ItemTemplate>
                            <asp:Panel ID="pnlPendingApproval" runat="server">
                                <asp:Label ID="lblPartyName" runat="server" />
                                <asp:Label ID="lblTypeDescription" runat="server" />
                                <asp:Label ID="lblProposedBy" runat="server" />
                                <asp:Label ID="lblRemark" runat="server" />
                            </asp:Panel>
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Action">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkApprove" runat="server" Text="Approve" CommandName="Approve" CommandArgument='<%# Container.DataItemIndex %>' />
                            <asp:LinkButton ID="lnkReject" runat="server" Text="Reject" CommandName="Reject" CommandArgument='<%# Container.DataItemIndex %>' />
                            <asp:LinkButton ID="lnkHold" runat="server" Text="Hold" CommandName="Hold" CommandArgument='<%# Container.DataItemIndex %>' />
                            <asp:LinkButton ID="lnkAttachment" runat="server" Text="Attachment" CommandName="Attachment" CommandArgument='<%# Container.DataItemIndex %>' />
                            <asp:Label ID="lblError" runat="server" />
                            <asp:Label ID="lblMessage" runat="server" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Id">
                        <ItemTemplate>
                            <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' />
                            <asp:Label ID="lblSerialNo" runat="server" Text='<%# Eval("SerialNo") %>' />
                            <asp:Label ID="lblCustomerId" runat="server" Text='<%# Eval("OutletId") %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>

        <asp:Button ID="btnAttachmentModalPopUp" runat="server" Style="display: none" />
        <asp:ModalPopupExtender ID="AttachmentPopup" runat="server" TargetControlID="btnAttachmentModalPopUp" PopupControlID="pnlAttachment" CancelControlID="btnCancelAttchment" />
        <asp:Panel ID="pnlAttachment" runat="server">
            <asp:Label ID="lblAttachment" runat="server" Text="Attachment" />
            <asp:FileUpload ID="fuAttachment" runat="server" />
            <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="Upload" Style="display: none" />
            <asp:GridView ID="grDAttachment" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="Name" HeaderText="File" />
                    <asp:TemplateField HeaderText="Download">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkDownload" runat="server" Text="Download" CommandArgument='<%# Eval("Path") %>' OnClick="Download_Click" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="Path" HeaderText="Path" />
                </Columns>
            </asp:GridView>
            <asp:Button ID="btnSaveAttchment" runat="server" Text="Save" OnClick="SaveAttachment" />
            <asp:Button ID="btnCancelAttchment" runat="server" Text="Cancel" />
        </asp:Panel>

        <asp:Button ID="btnModalPopUp" runat="server" Style="display: none" />
        <asp:ModalPopupExtender ID="ModalPopup1" runat="server" TargetControlID="btnModalPopUp" PopupControlID="pnlRemark" CancelControlID="btnCancel" />
        <asp:Panel ID="pnlRemark" runat="server">
            Remark <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="Save" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>

        <div id="divPropose" runat="server">
            Process <asp:DropDownList ID="ddlProcess" runat="server" />
            Outlet <asp:TextBox ID="txtCustomerID" runat="server" />
            <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txtCustomerID" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" ContextKey="" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
            <asp:Button ID="btnLoadAsset" runat="server" Text="Load Assets" OnClick="btnLoadAsset_Click" />
            <asp:DropDownList ID="ddlAssetId" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="ddlAssetId_SelectedIndexChanged" />
            <asp:Label ID="lblExpiryIn" runat="server" Visible="false" />
            Subject <asp:TextBox ID="txtSubject" runat="server" />
            Remark <asp:TextBox ID="txtProposerRemark" runat="server" TextMode="MultiLine" />
            <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
            <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            <asp:Label ID="lblMessage" runat="server" />
            <asp:Label ID="lblError" runat="server" />
        </div>

        <div id="divSearch" runat="server">
            <asp:GridView ID="grdSearch" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdSearch_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="ID" HeaderText="Id" />
                    <asp:BoundField DataField="OutletName" HeaderText="Outlet" />
                    <asp:BoundField DataField="Subject" HeaderText="Subject" />
                    <asp:BoundField DataField="ProposerName" HeaderText="Proposed By" />
                    <asp:BoundField DataField="ProposedDate" HeaderText="Proposed On" />
                    <asp:BoundField DataField="TypeDescription" HeaderText="Type" />
                    <asp:BoundField DataField="Status" HeaderText="Status" />
                    <asp:TemplateField HeaderText="Stage">
                        <ItemTemplate>
                            <asp:Label ID="lblMaxSerialNo" runat="server" Text='<%# Eval("MaxSerialNo") %>' />
                            <ul id="tabs" runat="server" onclick="StepClick(event)"></ul>
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <div id="StepClickInfo"></div>
        </div>
    </form>
</body>
</html>
