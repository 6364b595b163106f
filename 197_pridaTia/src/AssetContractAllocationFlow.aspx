<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AssetContractAllocationFlow" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Asset Contract Allocation Flow</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:HiddenField ID="hidtab" runat="server" Value="0" />
        <asp:Button ID="btnContract" runat="server" Text="Contract" OnClick="btnContract_Click" />
        <asp:Button ID="btnAllocation" runat="server" Text="Asset Allocation" OnClick="btnAllocation_Click" />
        <asp:Button ID="btnInstallation" runat="server" Text="Asset Installation" OnClick="btnInstallation_Click" />
        <asp:Button ID="btnDeAllocation" runat="server" Text="Asset DeAllocation" OnClick="btnDeAllocation_Click" />
        <h3><asp:Label ID="lblTabName" runat="server" /></h3>
        <asp:GridView ID="grdApprovedContracts" runat="server" AutoGenerateColumns="false" ShowHeader="false"
            OnRowDataBound="grdApprovedContracts_RowDataBound" OnRowCommand="grdApprovedContracts_RowCommand">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Panel ID="pnlApprovedContracts" runat="server">
                            <asp:Label ID="lblPartyName" runat="server" />
                            <asp:Label ID="lblProposedBy" runat="server" />
                            <asp:Label ID="lblRemark" runat="server" />
                            <asp:HiddenField ID="lblCustomerId" runat="server" />
                            <asp:HiddenField ID="lblAssetApprovalId" runat="server" />
                            <asp:HiddenField ID="lblContractId" runat="server" />
                            <asp:HiddenField ID="lblUserId" runat="server" />
                            <asp:HiddenField ID="lblAllocatedid" runat="server" />
                            <asp:HiddenField ID="hdfAssetId" runat="server" />
                            <asp:HiddenField ID="hdfAllocatedFromDate" runat="server" />
                            <asp:HiddenField ID="hdfInstalledDate" runat="server" />
                            <asp:Button ID="btnAddContract" runat="server" Text="Add" Visible="false" OnClick="btnAddContract_Click" />
                            <asp:Button ID="btnAddAssetAllocation" runat="server" Text="Add" Visible="false" OnClick="btnAddAllocation_Click" />
                            <asp:Button ID="btnAddAssetInstallation" runat="server" Text="Add" Visible="false" OnClick="btnAddInstallation_Click" />
                            <asp:Button ID="btnAddAssetDeAllocation" runat="server" Text="Add" Visible="false" OnClick="btnAddDeAllocation_Click" />
                        </asp:Panel>
                        <asp:Panel ID="pnlApprovedContractsDetails" runat="server" Visible="false">
                            Asset Type <asp:DropDownList ID="ddlContractAssetType" runat="server" />
                            From <asp:TextBox ID="txtContractFromDate" runat="server" />
                            To <asp:TextBox ID="txtContractToDate" runat="server" />
                            <asp:FileUpload ID="fuImageUpload" runat="server" />
                            <asp:Button ID="btnAdd" runat="server" Text="Add Contract" OnClick="btnAdd_Click" />
                        </asp:Panel>
                        <asp:Panel ID="pnlAssetAllocationDetails" runat="server" Visible="false">
                            Asset Type <asp:DropDownList ID="ddlAssetType" runat="server" />
                            <asp:Button ID="btnGetAsset" runat="server" Text="Get Assets" OnClick="btnGetAsset_Click" />
                            <asp:ListBox ID="chkAsset" runat="server" SelectionMode="Multiple" />
                            Allocation Date <asp:TextBox ID="txtAssetAllocationDate" runat="server" />
                            <asp:Button ID="btnAllocate" runat="server" Text="Allocate" OnClick="btnAllocate_Click" />
                        </asp:Panel>
                        <asp:Panel ID="pnlAssetInstallationDetails" runat="server" Visible="false">
                            <asp:Button ID="btnGetInstallationAsset" runat="server" Text="Get Assets" OnClick="btnGetInstallationAsset_Click" />
                            <asp:ListBox ID="lstInstallation" runat="server" SelectionMode="Multiple" />
                            Installation Date <asp:TextBox ID="txtInstallationDate" runat="server" />
                            <asp:Button ID="btnAssetInstallation" runat="server" Text="Install" OnClick="btnAssetInstallation_Click" />
                        </asp:Panel>
                        <asp:Panel ID="pnlAssetDeAllocationDetails" runat="server" Visible="false">
                            DeAllocation Date <asp:TextBox ID="txtDeAllocationDate" runat="server" />
                            Remarks <asp:TextBox ID="txtRemarks" runat="server" />
                            <asp:Button ID="btnAssetDeAllocate" runat="server" Text="DeAllocate" OnClick="btnAssetDeAllocate_Click" />
                        </asp:Panel>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div id="divNDF" runat="server">No data found</div>
    </form>
</body>
</html>
