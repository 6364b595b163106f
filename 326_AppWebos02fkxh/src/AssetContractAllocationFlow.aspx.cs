/*
 * Runs a four-step workflow over approved asset requests: creating a contract, allocating assets
 * to the customer's user, recording the installation date, and de-allocating assets into history.
 * The hidden field hidtab holds the current step. The tab buttons set it and call fillGrid, which
 * runs that step's query into grdApprovedContracts. RowDataBound then copies each row's keys into
 * hidden fields and shows that step's action button. Row buttons open a details panel, and the
 * submit buttons find the other controls in the same GridViewRow through NamingContainer, write
 * through GenClass and refill the grid. Session carries uploaded image names and the asset
 * name-to-id map between postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Collections.Generic;
using AjaxControlToolkit;
using System.IO;

public partial class AssetContractAllocationFlow : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for every database call here: combo fills, scalar reads, next-id lookup and
    /// statements that return a success flag.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used only for its WriteToLog method, which receives timing marks from fillGrid and exception
    /// messages from the handlers.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Page fields start empty on every request, so Page_Load reloads these two from Session before
    /// any handler runs.
    /// </summary>
    private string strLoginId = string.Empty;
    private string strUserAreaId = string.Empty;

    /// <summary>
    /// Shared scratch text that many handlers overwrite with their own SQL, so its value has no
    /// meaning between calls.
    /// </summary>
    private string strCriteria = string.Empty;
    private string strQuery = string.Empty;

    /// <summary>
    /// Connection string from the appSettings key "ConnectionString", passed to every GenClass
    /// call.
    /// </summary>
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Comma-separated stored file names. UploadImages builds this list and hands it to
    /// btnAdd_Click through Session["strImagesNames"].
    /// </summary>
    private string strImagesNames = string.Empty;
    DataSet dsAssets = new DataSet();
    DataSet dsApproveContract = new DataSet();
   /// <summary>
   /// Maps an asset's display name to its id. It is stored in Session["dicAssetAllocation"] because
   /// the list box holds only names.
   /// </summary>
   Dictionary<string, string> dicAsset = new Dictionary<string, string>();
    DataTable dtCriteraList = new DataTable();
    /// <summary>
    /// Comma-separated asset ids built from the list box selection in btnAllocate_Click, then split
    /// again for one insert per asset.
    /// </summary>
    private string strAssetIds = string.Empty;
    private string strAssetTypeId = string.Empty;
    private string strFromDate = string.Empty;
    private string strCustomerId = string.Empty;
    private string strAssetApprovalId = string.Empty;
    private string strContractId = string.Empty;
    private string strUserId = string.Empty;
    
    private string strAssetAllocatedId = string.Empty;
    private string strAssetId = string.Empty;
    private string strDeAllocatedDate = string.Empty;
    private string strRemarks = string.Empty;
    private string strInstalledDate = string.Empty;
    /// <summary>
    /// Both are set and read only inside btnAssetDeAllocate_Click, on the connection that handler
    /// opens.
    /// </summary>
    private OdbcCommand cmd;
    private OdbcDataReader dataReader;
    /// <summary>
    /// False at the start of each request. A tab query that returns no rows sets it to true, and
    /// fillGrid uses it to show divNDF.
    /// </summary>
    private bool isDiplayImg;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Brien becomes
    /// O''Brien. A null input returns null, which string concatenation treats as empty.
    /// </summary>
    private static string SqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Only the first request fills the grid here. On postbacks each handler calls fillGrid itself
    /// after changing hidtab or the data.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            fillGrid();
        }
    }
    /// <summary>
    /// Switches to the contract step ("1") and rebinds the grid with approvals that still have no
    /// contract.
    /// </summary>
    protected void btnContract_Click(object sender, EventArgs e)
    {
        hidtab.Value = "1";
        lblTabName.Text = btnContract.Text;
        fillGrid();
    }
    /// <summary>
    /// Opens the contract entry panel in the clicked row and loads the asset types that have a
    /// classification mapping into its dropdown.
    /// </summary>
    protected void btnAddContract_Click(object sender, EventArgs e)
    {
        Button btnAdd = sender as Button;
        // A button inside a templated grid row has that GridViewRow as its naming container, so
        // FindControl searches only that row's controls.
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        string tab = hidtab.Value.ToString();
        ViewState["GridViewRowIndex"] = gvr.RowIndex;

        Panel pnlCDetails = (Panel)gvr.FindControl("pnlApprovedContractsDetails");
        pnlCDetails.Visible = true;
        DropDownList ddlContractAssetType = (DropDownList)gvr.FindControl("ddlContractAssetType");

        ddlContractAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
        ddlContractAssetType.DataTextField = "Name";
        ddlContractAssetType.DataValueField = "Id";
        ddlContractAssetType.DataBind();
        // The "Select AssetType" prompt is added only when there are at least two types. A single
        // type stays preselected, and an empty list gets no prompt.
        if (ddlContractAssetType.Items.Count > 1)
        {
            ListItem liS = new ListItem("Select AssetType", "");
            ddlContractAssetType.Items.Insert(0, liS);
        }

    }
    /// <summary>
    /// Saves a contract for the clicked row. It first stores any uploaded images, then inserts a
    /// Contract row tied to the row's customer and approval, and refreshes the grid on success.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        ViewState["GridViewRowIndex"] = gvr.RowIndex;


        Panel pnlCDetails = (Panel)gvr.FindControl("pnlApprovedContractsDetails");
        Panel pnlC = (Panel)gvr.FindControl("pnlApprovedContracts");
        DropDownList ddlcustContractAssetType = (DropDownList)gvr.FindControl("ddlContractAssetType");
        TextBox txtContractFromDate = (TextBox)gvr.FindControl("txtContractFromDate");

        TextBox txtContractToDate = (TextBox)gvr.FindControl("txtContractToDate");

        FileUpload fuImage = (FileUpload)gvr.FindControl("fuImageUpload");
        // Runs only when this row's upload control has a file. UploadImages itself walks all of
        // Request.Files.
        if (fuImage.HasFile)
        {
            UploadImages();
        }
        // Takes the names UploadImages left in Session and clears the slot, so a later contract
        // does not pick up the same images.
        if (Session["strImagesNames"] != null)
        {
            strImagesNames = Session["strImagesNames"].ToString();
            Session["strImagesNames"] = null;
        }
        HiddenField lblCustomerId = (HiddenField)gvr.FindControl("lblCustomerId");

        HiddenField lblAssetApprovalId = (HiddenField)gvr.FindControl("lblAssetApprovalId");

        string dtCDate = txtContractFromDate.Text.ToString();
        string dtTDate = txtContractToDate.Text.ToString();

        // With no upload, strImagesNames keeps its empty initial value and Images is stored as an
        // empty string. CreatedDate comes from the database clock.
        strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images,AssetApprovalId,CreatedById,CreatedDate)values('" + SqlValue(lblCustomerId.Value.ToString()) + "','" + SqlValue(ddlcustContractAssetType.SelectedValue.ToString()) + "','" + SqlValue(dtCDate) + "','" + SqlValue(dtTDate) + "','" + SqlValue(strImagesNames) + "','" + SqlValue(lblAssetApprovalId.Value.ToString()) + "','" + SqlValue(strLoginId) + "',getdate())";
        bool isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);
        // After a successful insert the approval drops out of the contract step, because fillGrid
        // excludes approvals already referenced by Contract.
        if (isIns)
        {
            fillGrid();
        }

    }
   
    /// <summary>
    /// Saves every image file in the request to the folder named by the settings row
    /// AssetApprovalFilePath. Each name gets the next Contract id as a suffix, and the list of
    /// saved names goes into Session for btnAdd_Click.
    /// </summary>
    private void UploadImages()
{
        string fileName = string.Empty;
        if (Session["ContractList"] != null)
        {
            // Any earlier list in Session["ContractList"] is kept at the front, followed by a
            // comma so the new names append cleanly.
            strImagesNames = Session["ContractList"].ToString() + ",";
        }
        strQuery = "select Name from settings where id='AssetApprovalFilePath'";
        string fPath = string.Empty;
       // The folder path is joined to the file name by plain concatenation, so the setting must
       // end with a path separator.
       fPath = genClass.ReturnScaler(connectionString, strQuery);

        strQuery = "select max(id) from contract";
        // Uses the id the Contract row is expected to get, so the stored names can be matched to
        // that contract. Example: shop.JPG with id 57 is saved as fPath + "shop_57.JPG".
        int id = Convert.ToInt32(genClass.GetNextID(connectionString, "Contract", "Id"));
        for (int i = 0; i < Request.Files.Count; i++)
        {
            HttpPostedFile file = Request.Files[i];
            if (file.ContentLength > 0)
            {
                fileName = Path.GetFileName(file.FileName);

                string fileExt = Path.GetExtension(file.FileName);
                // The extension is compared in lower case but keeps its original case in the saved
                // name. Files with any other extension are skipped without notice.
                if (Array.IndexOf(new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, fileExt.ToLowerInvariant()) < 0)
                {
                    continue;
                }
                fileName = System.IO.Path.GetFileNameWithoutExtension(file.FileName);
                string fileName1 = fPath + fileName + "_" + id + fileExt;
                file.SaveAs(fileName1);
                strImagesNames = strImagesNames + fileName + "_" + id + fileExt + ",";
            }
        }
        // Removes the trailing comma: "a_57.jpg,b_57.png," becomes "a_57.jpg,b_57.png". If nothing
        // was saved and no earlier list existed, Session is left unchanged.
        if (strImagesNames.Length > 0)
        {
            strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
            Session["strImagesNames"] = strImagesNames;

        }
        // Cleared in every case, so an earlier list is carried into at most one upload.
        Session["ContractList"] = null;
    }

    /// <summary>
    /// Switches to the allocation step ("2"): contracts whose user, approval and contract have no
    /// allocation yet.
    /// </summary>
    protected void btnAllocation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "2";
        lblTabName.Text = btnAllocation.Text;
        fillGrid();
    }
    /// <summary>
    /// Opens the allocation panel in the clicked row. It fills the asset type dropdown and lists
    /// every active asset that appears in no AssetAllocation row.
    /// </summary>
    protected void btnAddAllocation_Click(object sender, EventArgs e)
    {
        // A fresh map on each open, so names from an earlier listing do not remain in the
        // dictionary.
        dicAsset = new Dictionary<string, string>();
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        string tab = hidtab.Value.ToString();
        ViewState["GridViewRowIndex"] = gvr.RowIndex;

        Panel pnlCDetails = (Panel)gvr.FindControl("pnlAssetAllocationDetails");
        pnlCDetails.Visible = true;
        DropDownList ddlAssetType = (DropDownList)gvr.FindControl("ddlAssetType");

        ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "Id";
        ddlAssetType.DataBind();
        if (ddlAssetType.Items.Count > 1)
        {
            ListItem liS = new ListItem("Select AssetType", "");
            ddlAssetType.Items.Insert(0, liS);
        }
        string strQuery = string.Empty;
        string strCtrl = string.Empty;
        string strResult = string.Empty;
        ListBox chkAsset = (ListBox)gvr.FindControl("chkAsset");
        chkAsset.Items.Clear();
        chkAsset.Visible = true;
        ddlAssetType.SelectedValue.ToString();

        strQuery = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";

        dsAssets = genClass.FillCombo(connectionString, "", strQuery);
        
        foreach (DataRow dr in dsAssets.Tables[0].Rows)
        {
            // Items are added by name only, so each item's Value equals its text. The name is the
            // key btnAllocate_Click uses. Two assets with the same name would make Add throw.
            chkAsset.Items.Add(dr["Name"].ToString());
            dicAsset.Add(dr["Name"].ToString(), dr["Id"].ToString());            
        }       
        // Kept in Session because btnAllocate_Click runs on a later request and needs the
        // name-to-id map of what was shown.
        Session["dicAssetAllocation"] = dicAsset;
        Session["dtAsset"] = dsAssets;
}
    /// <summary>
    /// Allocates each selected asset to the row's customer user under its contract and approval.
    /// For each asset it inserts an AssetAllocation row and copies the allocation onto the matching
    /// PWallBay record.
    /// </summary>
    protected void btnAllocate_Click(object sender, EventArgs e)
    {
        try
        {
            Button btnAdd = sender as Button;
            GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
            ViewState["GridViewRowIndex"] = gvr.RowIndex;

            Dictionary<string, string> dicAsset=new Dictionary<string,string>();
            // Read from the map stored by btnAddAllocation_Click. If that Session entry is
            // missing, the lookup below throws and the catch logs it.
            dicAsset = (Dictionary<string, string>)Session["dicAssetAllocation"];

            Panel pnlCDetails = (Panel)gvr.FindControl("pnlAssetAllocationDetails");
            ListBox chkAsset = (ListBox)gvr.FindControl("chkAsset");
            
            if (chkAsset.Items.Count>0)
            {
                foreach (ListItem item in chkAsset.Items)
                {
                    if (item.Selected)
                    {
                        string strC= item.Value.ToString()  ;
                        // Example: selecting "Fridge A" and "Fridge B", mapped to 11 and 12,
                        // builds "11,12,", which the trim below turns into "11,12".
                        strAssetIds = strAssetIds + dicAsset[strC] + ",";

                    }
                }
              
            }
            if (strAssetIds.Length > 0)
            {
                strAssetIds = strAssetIds.Substring(0, strAssetIds.Length - 1);
            }
                // These values come from hidden fields that RowDataBound filled from the step 2
                // query's OutletID, AssetApprovalId, Userid and ContractId columns.
                DropDownList ddlAssetType = (DropDownList)gvr.FindControl("ddlAssetType");
                strAssetTypeId = ddlAssetType.SelectedValue;

                TextBox txtAssetAllocationDate = (TextBox)gvr.FindControl("txtAssetAllocationDate");
                strFromDate = txtAssetAllocationDate.Text;

                HiddenField lblCustomerId = (HiddenField)gvr.FindControl("lblCustomerId");
                strCustomerId = lblCustomerId.Value.ToString();

                HiddenField lblAssetApprovalId = (HiddenField)gvr.FindControl("lblAssetApprovalId");
                strAssetApprovalId = lblAssetApprovalId.Value.ToString();

                HiddenField lblUserId = (HiddenField)gvr.FindControl("lblUserId");
                strUserId = lblUserId.Value.ToString();

                HiddenField lblContractId = (HiddenField)gvr.FindControl("lblContractId");
                strContractId = lblContractId.Value.ToString();
                //Series of execution to add/update record

                string[] strings = strAssetIds.Split(',');
                bool isIns = false;

                // With nothing selected, strAssetIds is empty and Split returns a single empty
                // string, so the loop still runs once with an empty asset id.
                foreach (var s in strings)
                {
                    
                    // The VALUES list is positional, so its order must follow the AssetAllocation
                    // column order: asset, user, from date, two server timestamps, creator,
                    // contract, approval and a trailing null.
                    strQuery = "insert into assetallocation values('" + SqlValue(s) + "','" + SqlValue(strUserId) + "','" + SqlValue(strFromDate) + "',getdate(),getdate(),'" + SqlValue(strLoginId) + "','" + SqlValue(strContractId) + "','" + SqlValue(strAssetApprovalId) + "',null)";
                   
                    isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);

                    // Copies the new allocation's user and from date, and the customer whose
                    // UserId matches it, onto the wall bay record for the same asset. It must run
                    // after the insert it reads from.
                    strQuery = "update pwallbay set AllocatedToID = AssetAllocation.AllocatedToID,AssetAllocatedFromDate=AllocatedFromDate,customerid=PCustomer.CustomerId from AssetAllocation,PCustomer,PWallBay where cast(PCustomer.UserId as int)=AssetAllocation.AllocatedToID and pwallbay.AssetID=AssetAllocation.assetid  and pwallbay.AssetID='" + SqlValue(s) + "'";
                    isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);
                }
                // Only the outcome of the last statement in the last iteration decides whether the
                // grid is refreshed.
                if (isIns)
                {
                    fillGrid();
                }            
        }
        catch (Exception ex)
        {
            // Exceptions are written to the log only. The grid and panel are left as they were.
            export.WriteToLog("btnAllocate_Click():Exception ----  ", ex.Message);
        }

    }
    /// <summary>
    /// Switches to the installation step ("3"): allocations that have no installed date yet.
    /// </summary>
    protected void btnInstallation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "3";
        lblTabName.Text = btnInstallation.Text;
        fillGrid();
    }
    /// <summary>
    /// Only reveals the installation panel of the clicked row. No data is loaded here.
    /// </summary>
    protected void btnAddInstallation_Click(object sender, EventArgs e)
    {
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        string tab = hidtab.Value.ToString();
        ViewState["GridViewRowIndex"] = gvr.RowIndex;

        Panel pnlInstallationDetails = (Panel)gvr.FindControl("pnlAssetInstallationDetails");
        pnlInstallationDetails.Visible = true;

    }
    /// <summary>
    /// Refills the row's lstInstallation list with active asset names from a query over assetmaster
    /// and AssetAllocation, and stores the result set in Session["dtAsset"].
    /// </summary>
    protected void btnGetInstallationAsset_Click(object sender, EventArgs e)
    {
        Dictionary<string, string> dicCustomer = new Dictionary<string, string>();
        string strCtrlName = string.Empty;
        string strAssetType = string.Empty;
        string strQUery = string.Empty;
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        Panel pnlCDetails = (Panel)gvr.FindControl("pnlAssetInstallationDetails");
        ListBox lstInstallation = (ListBox)gvr.FindControl("lstInstallation");
        lstInstallation.Items.Clear(); lstInstallation.Visible = true;

        try
        {
            strQUery = "select distinct assetmaster.id as Id,assetname as Name from AssetAllocation,assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
            if (!string.IsNullOrEmpty(strCtrlName))
            {
                strCtrlName = strCtrlName.Substring(0, strCtrlName.Length - 1);
                strQUery = strQUery + " and assetmaster.id in(select assetid from assetdetails  where  classificationvalue in(" + strCtrlName + ") and assetmaster.assettype='" + strAssetType + "')";

            }

            dsAssets = genClass.FillCombo(connectionString, "", strQUery);
            foreach (DataRow dr in dsAssets.Tables[0].Rows)
            {
                lstInstallation.Items.Add(dr["Name"].ToString());
                dicCustomer.Add(dr["Name"].ToString(), dr["Id"].ToString());
            }

            Session["dtAsset"] = dsAssets;
        }
        catch (Exception ex)
        {
            export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
        }
    }
    /// <summary>
    /// Writes the entered installation date onto the AssetAllocation row whose id the step 3 query
    /// exposed as Allocatedid. Once set, that row leaves the step 3 list, which shows only rows
    /// with a null or empty installed date.
    /// </summary>
    protected void btnAssetInstallation_Click(object sender, EventArgs e)
    {
        try
        {
                Button btnAdd = sender as Button;
                GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
                ViewState["GridViewRowIndex"] = gvr.RowIndex;

                bool isIns = false;
                HiddenField lblAllocatedid = (HiddenField)gvr.FindControl("lblAllocatedid");
                strAssetAllocatedId = lblAllocatedid.Value.ToString();

                TextBox txtInstallationDate = (TextBox)gvr.FindControl("txtInstallationDate");
                strFromDate = txtInstallationDate.Text;
                strQuery = "update assetallocation set installeddate='" + SqlValue(strFromDate) + "' where id='" + SqlValue(strAssetAllocatedId) + "'";
                isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);

                if (isIns)
                {
                    fillGrid();
                }

        }
        catch (Exception ex)
        { }
    }
    /// <summary>
    /// Switches to the de-allocation step ("4"): type 2 approvals whose asset and user pair has no
    /// history row yet.
    /// </summary>
    protected void btnDeAllocation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "4";
        lblTabName.Text = btnDeAllocation.Text;
        fillGrid();
    }
    /// <summary>
    /// Only reveals the de-allocation panel of the clicked row.
    /// </summary>
    protected void btnAddDeAllocation_Click(object sender, EventArgs e)
    {
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        string tab = hidtab.Value.ToString();
        ViewState["GridViewRowIndex"] = gvr.RowIndex;

        Panel pnlCDetails = (Panel)gvr.FindControl("pnlAssetDeAllocationDetails");
        pnlCDetails.Visible = true;
    }
    /// <summary>
    /// Moves an asset's current allocation into AssetAllocationHistory. It reads the row's values,
    /// refreshes them from the live allocation, deletes the allocation, then writes the history row
    /// and clears the asset's PWallBay link.
    /// </summary>
    protected void btnAssetDeAllocate_Click(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            Button btnAdd = sender as Button;
            GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
            ViewState["GridViewRowIndex"] = gvr.RowIndex;

            HiddenField lblUserId = (HiddenField)gvr.FindControl("lblUserId");
            strAssetAllocatedId = lblUserId.Value.ToString();

            HiddenField hdfAssetId = (HiddenField)gvr.FindControl("hdfAssetId");
            strAssetId = hdfAssetId.Value.ToString();

            HiddenField lblCustomerId = (HiddenField)gvr.FindControl("lblCustomerId");
            strCustomerId = lblCustomerId.Value.ToString();

            HiddenField hdfAllocatedFromDate = (HiddenField)gvr.FindControl("hdfAllocatedFromDate");
            strFromDate = hdfAllocatedFromDate.Value.ToString();

            TextBox txtRemarks = (TextBox)gvr.FindControl("txtRemarks");
            strRemarks = txtRemarks.Text;

            HiddenField lblContractId = (HiddenField)gvr.FindControl("lblContractId");
            strContractId = lblContractId.Value.ToString();

            HiddenField lblAssetApprovalId = (HiddenField)gvr.FindControl("lblAssetApprovalId");
            strAssetApprovalId = lblAssetApprovalId.Value.ToString();

            HiddenField hdfInstalledDate = (HiddenField)gvr.FindControl("hdfInstalledDate");
            strInstalledDate = hdfInstalledDate.Value.ToString();

            TextBox txtDeAllocationDate = (TextBox)gvr.FindControl("txtDeAllocationDate");
            strDeAllocatedDate = txtDeAllocationDate.Text;

                    // Looks up the allocation for this asset held by any user of the row's
                    // customer, so the delete and history values come from the database rather
                    // than the grid.
                    strQuery = "select assetid,allocatedtoid,allocatedfromdate,contractid,assetapprovalid,installeddate from assetallocation where assetid='" + SqlValue(strAssetId) + "' and allocatedtoid in(select cast(userid as int) from pcustomer where customerid='"+ SqlValue(strCustomerId) +"')";

                    cmd = new OdbcCommand();
                    if (con.State == ConnectionState.Open) { con.Close(); }
                    con.Open();
                    cmd.Connection = con;
                    cmd.CommandText = strQuery;
                    dataReader = cmd.ExecuteReader();
                    // Only the first matching row is read. A column replaces the value from the
                    // grid only when it is not null.
                    if (dataReader.HasRows)
                    {
                        dataReader.Read();
                        if (dataReader["allocatedtoid"] != DBNull.Value)
                        {
                            strAssetAllocatedId = dataReader["allocatedtoid"].ToString();
                        }
                        if (dataReader["allocatedfromdate"] != DBNull.Value)
                        {
                            strFromDate = dataReader["allocatedfromdate"].ToString();
                        }
                        if (dataReader["contractid"] != DBNull.Value)
                        {
                            strContractId = dataReader["contractid"].ToString();
                        }
                        if (dataReader["assetapprovalid"] != DBNull.Value)
                        {
                            strAssetApprovalId = dataReader["assetapprovalid"].ToString();
                        }
                        if (dataReader["installeddate"] != DBNull.Value)
                        {
                            strInstalledDate = dataReader["installeddate"].ToString();
                        }

                   }
                   bool isIns = false;
                   // The delete must match all four keys. A mismatch deletes nothing, and then
                   // neither history nor PWallBay is touched.
                   strQuery = "delete  from  assetallocation where assetid='" + SqlValue(strAssetId) + "' and allocatedtoid='" + SqlValue(strAssetAllocatedId) + "' and contractid='" + SqlValue(strContractId) + "' and assetapprovalid='" + SqlValue(strAssetApprovalId) + "'";

                   isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);
                   if (isIns)
                   {
                       // The history row records the previous holder as AllocatedFromID with
                       // AllocatedToID 0 and IsContractExpiry 0. Its AssetID and AllocatedFromID
                       // pair then hides the row from the step 4 list.
                       strQuery = "insert into assetallocationhistory(AssetID,AllocatedToID,AllocatedFromID,AllocatedFromDate,AllocatedToDate,AllocatedDate,CreatedDate,CreatedByID,InsertedDate,InsertedByID,DeAllocatedDate,Remarks,ContractId,AssetApprovalId,InstalledDate,IsContractExpiry) values('" + SqlValue(strAssetId) + "',0,'" + SqlValue(strAssetAllocatedId) + "','" + SqlValue(strFromDate) + "',getdate(),getdate(),getdate(),'" + SqlValue(strLoginId) + "',getdate(),'" + SqlValue(strLoginId) + "','" + SqlValue(strDeAllocatedDate) + "','" + SqlValue(strRemarks) + "','" + SqlValue(strContractId) + "','" + SqlValue(strAssetApprovalId) + "','" + SqlValue(strInstalledDate) + "',0)";
                       isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);

                       // Clears the wall bay's user, date and customer for this asset, undoing the
                       // copy made in btnAllocate_Click.
                       strQuery = "update pwallbay set AllocatedToID=null,AssetAllocatedFromDate=null,customerid=null where assetid='"+ SqlValue(strAssetId) +"'";
                       isIns = genClass.ExecuteSQLQuery(connectionString, strQuery);
                   }
                   // Depends on the PWallBay update's result when the delete succeeded, and on the
                   // delete's result otherwise.
                   if (isIns)
                       {
                           fillGrid();
                       }                               

        }
        catch (Exception ex)
        {
            export.WriteToLog("btnAssetDeAllocate_Click():Exception ----  ", ex.Message);
            
        }
        finally
        {
            // Closes the connection opened for the lookup reader, even if a step above threw.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Binds grdApprovedContracts for the step in hidtab. "0" and "1" both show contracts; "2", "3"
    /// and "4" show allocation, installation and de-allocation. Any other value binds nothing and
    /// hides divNDF.
    /// </summary>
    protected void fillGrid()
    {
        string tab = string.Empty;

        tab = hidtab.Value.ToString();
        if (tab == "0" || tab == "1")
        {
            lblTabName.Text = btnContract.Text;
            // The grid is emptied before the query, so a query that throws leaves no stale rows
            // from the previous step.
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            // Timestamps before the query, after the query, after binding and at the end let the
            // log show where time is spent.
            export.WriteToLog("fillGrid()-Contract-BeforeQuery--  " + DateTime.Now.ToString(), tab);
            // CONVERT style 106 gives day, abbreviated month and year separated by spaces. REPLACE
            // joins them with hyphens for the "Proposed By" line.
            strQuery = "select AAM.OutletID,pc.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId  ";
            // fnGetCustomersonly limits rows to the customers returned for the logged-in id. Types
            // 1 and 3 are the requests handled in steps 1 to 3.
            strQuery = strQuery + " from AssetApprovalMaster AAM, usermaster um, pcustomer pc,AreaLevelMaster,(select distinct customerid from fnGetCustomersonly('" + SqlValue(strLoginId) + "')) as validCust where AAM.OutletID=pc.CustomerId and AAM.Type in(1,3) and AAM.ProposerUserID= um.id ";
            // COALESCE turns null approval ids in Contract into 0. Otherwise a single null in the
            // NOT IN list would make the test return no rows at all.
            strQuery = strQuery + " and AAM.Id not in (select COALESCE(AssetApprovalId, 0) from Contract) and AreaLevelMaster.AREAID = pc.AREAID and aam.isapproved=1 ";
            strQuery = strQuery + " and validCust.customerid=AAM.OutletID";
            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-Contract-AfterQuery--  " + DateTime.Now.ToString(), tab);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Contract-AfterBind--  " + DateTime.Now.ToString(), tab);
            // The null check comes first so Tables[0] is read only when a data set came back.
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Contract-End--  " + DateTime.Now.ToString(), tab);
        }
        else if (tab == "2")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Allocation-BeforeQuery--  " + DateTime.Now.ToString(), tab);

            // Lists contracts not yet allocated, with Userid and ContractId columns for the
            // allocation hidden fields.
            strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId ,Contract.id as ContractId,pcustomer.userid as Userid from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,";
            strQuery = strQuery + " (select distinct customerid from fnGetCustomersonly('"+ SqlValue(strLoginId) +"')) as validCust where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID and aam.isapproved=1 and AAM.Type in(1,3) and AAM.ID = Contract.AssetApprovalId  and  AAM.ProposerUserID= um.id  and cast(cast(pcustomer.userid as int)";
            // Matches allocations on a text key built by casting user, approval and contract ids
            // to varchar and concatenating them. The inner filter drops allocations where any of
            // the three is null. Contracts already in AssetAllocationHistory are excluded as well.
            strQuery = strQuery + "  as varchar)+cast(AAM.Id as varchar)+cast(Contract.id as varchar) not in( select cast(allocatedtoid as varchar)+cast(AssetApprovalId as  varchar) +cast(ContractId as varchar) from assetallocation where isnull(allocatedtoid+AssetApprovalId+ContractId,'') <> '') and AAM.OutletID=validCust.customerid and Contract.id not in (select contractid from AssetAllocationHistory where contractid is not null)";

            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-Allocation-AfterQuery--  " + DateTime.Now.ToString(), tab);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Allocation-AfterBind--  " + DateTime.Now.ToString(), tab);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Allocation-End--  " + DateTime.Now.ToString(), tab);
        }
        else if (tab == "3")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Installation-BeforeQuery--  " + DateTime.Now.ToString(), tab);

            // Lists allocations still awaiting installation. Its Allocatedid column is what
            // btnAssetInstallation_Click updates.
            strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId,assetallocation.id as Allocatedid ";
            strQuery = strQuery + " from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,assetallocation,(select distinct customerid from fnGetCustomersonly('" + SqlValue(strLoginId) + "')) as validCust  ";
            // Treating null and empty the same keeps rows whose installed date was never set, in
            // either form.
            strQuery = strQuery + " where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID  and AAM.Type in(1,3) and aam.isapproved=1 and validCust.customerid = AAM.OutletID and  AAM.ProposerUserID= um.id and assetallocation.allocatedtoid=cast(pcustomer.userid as int) and isnull(installeddate,'') ='' ";
            strQuery = strQuery + "  and AAM.ID = Contract.AssetApprovalId and assetallocation.ContractId = Contract.Id";

            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-Installation-AfterQuery--  " + DateTime.Now.ToString(), tab);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Installation-AfterBind--  " + DateTime.Now.ToString(), tab);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Installation-End--  " + DateTime.Now.ToString(), tab);
        }
        else if (tab == "4")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-DeAllocation-BeforeQuery--  " + DateTime.Now.ToString(), tab);
            // De-allocation works on type 2 approvals, which carry an assetid. usermaster is
            // joined through the customer's UserId, so Name here is that user, not a proposer.
            strQuery = "select distinct aam.assetid,aam.outletid,pc.party +' (' + CITY +')' as Party,am.AssetName,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ";
            strQuery = strQuery + " ProposerRemarks  from AssetApprovalMaster aam,pcustomer pc,AreaLevelMaster alm,assetmaster am,usermaster um,(select distinct customerid from fnGetCustomersonly('" + SqlValue(strLoginId) + "')) as validCust   where pc.customerid=aam.outletid and aam.type=2 and  validCust.customerid=aam.outletid and ";
            // Pairs of asset and user are matched as concatenated text against history's asset and
            // AllocatedFromID, so pairs already de-allocated are hidden.
            strQuery = strQuery + " alm.AREAID =pc.AREAID and am.id=aam.assetid and um.id=pc.UserId and  cast(aam.assetid as varchar)+cast(cast(pc.userid as int) as varchar) not in ";
            strQuery = strQuery + " (select cast(assetid as varchar)+cast(allocatedfromid as varchar) from assetallocationhistory)   and IsApproved=1";

            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-DeAllocation-AfterQuery--  " + DateTime.Now.ToString(), tab);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-DeAllocation-AfterBind--  " + DateTime.Now.ToString(), tab);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-DeAllocation-End--  " + DateTime.Now.ToString(), tab);
        }
        // Shows divNDF when the step's query produced no rows, and hides it otherwise.
        if (isDiplayImg)
        {
            divNDF.Style.Add("display", "block");
        }
        else { divNDF.Style.Add("display", "none"); }

    }
    /// <summary>
    /// Reloads the row's asset list with active, unallocated assets. Its local map is keyed by id
    /// and is not saved, so btnAllocate_Click still uses the name map stored by
    /// btnAddAllocation_Click. The listed names must match that map.
    /// </summary>
    protected void btnGetAsset_Click(object sender, EventArgs e)
    {
        Dictionary<string, string> dicCustomer = new Dictionary<string, string>();
        string strCtrlName = string.Empty;
        string strAssetType = string.Empty;
        string strQUery = string.Empty;
        Button btnAdd = sender as Button;
        GridViewRow gvr = (GridViewRow)btnAdd.NamingContainer;
        Panel pnlCDetails = (Panel)gvr.FindControl("pnlAssetAllocationDetails");
        ListBox chkAsset = (ListBox)gvr.FindControl("chkAsset");
        chkAsset.Items.Clear(); chkAsset.Visible = true;
        DropDownList ddlAssetType = (DropDownList)gvr.FindControl("ddlAssetType");
        strAssetType = ddlAssetType.SelectedValue.ToString();

        try
        {
            strQUery = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
            if (!string.IsNullOrEmpty(strCtrlName))
            {
                strCtrlName = strCtrlName.Substring(0, strCtrlName.Length - 1);
                strQUery = strQUery + " and assetmaster.id in(select assetid from assetdetails  where  classificationvalue in(" + strCtrlName +") and assetmaster.assettype='" + SqlValue(strAssetType) + "')";

            }

            dsAssets = genClass.FillCombo(connectionString, "", strQUery);
            foreach (DataRow dr in dsAssets.Tables[0].Rows)
            {
                chkAsset.Items.Add(dr["Name"].ToString());
                dicCustomer.Add(dr["Id"].ToString(), dr["Name"].ToString());
            }
            
            Session["dtAsset"] = dsAssets;
        }
        catch (Exception ex)
        {
            export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
        }
    }

    /// <summary>
    /// For each data row it fills the display labels, copies whichever key columns the current
    /// step's query returned into hidden fields, and shows only that step's action button.
    /// </summary>
    protected void grdApprovedContracts_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string tab = hidtab.Value.ToString();
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Panel pnlApprovedContracts = (Panel)e.Row.FindControl("pnlApprovedContracts");
            DataRowView rowView = e.Row.DataItem as DataRowView;
            Label lblPartyName = (Label)pnlApprovedContracts.FindControl("lblPartyName");
            lblPartyName.Text = rowView["Party"].ToString();
            Label lblProposedBy = (Label)pnlApprovedContracts.FindControl("lblProposedBy");
            // ProposedDate arrives already formatted by the step's query.
            lblProposedBy.Text = "Proposed By " + rowView["Name"].ToString() + " on " + rowView["ProposedDate"].ToString();
            Label lblRemark = (Label)pnlApprovedContracts.FindControl("lblRemark");
            lblRemark.Text = "\"" + rowView["ProposerRemarks"].ToString() + "\"";

            HiddenField lblCustomerId = (HiddenField)pnlApprovedContracts.FindControl("lblCustomerId");
            lblCustomerId.Value = rowView["OutletID"].ToString();

            // Each step's query returns different columns, and indexing a DataRowView by a missing
            // column throws. Column lookups ignore case, so "assetid" also matches "AssetId".
            if (rowView.Row.Table.Columns.Contains("AssetApprovalId"))
            {
                HiddenField lblAssetApprovalId = (HiddenField)pnlApprovedContracts.FindControl("lblAssetApprovalId");
                lblAssetApprovalId.Value = rowView["AssetApprovalId"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("ContractId"))
            {
                HiddenField lblContractId = (HiddenField)pnlApprovedContracts.FindControl("lblContractId");
                lblContractId.Value = rowView["ContractId"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("Userid"))
            {
                HiddenField lblUserId = (HiddenField)pnlApprovedContracts.FindControl("lblUserId");
                lblUserId.Value = rowView["Userid"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("Allocatedid"))
            {
                HiddenField lblAllocatedid = (HiddenField)pnlApprovedContracts.FindControl("lblAllocatedid");
                lblAllocatedid.Value = rowView["Allocatedid"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("assetid"))
            {
                HiddenField hdfAssetId = (HiddenField)pnlApprovedContracts.FindControl("hdfAssetId");
                hdfAssetId.Value = rowView["assetid"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("allocatedfromdate"))
            {
                HiddenField hdfAllocatedFromDate = (HiddenField)pnlApprovedContracts.FindControl("hdfAllocatedFromDate");
                hdfAllocatedFromDate.Value = rowView["allocatedfromdate"].ToString();
            }
            if (rowView.Row.Table.Columns.Contains("installeddate"))
            {
                HiddenField hdfInstalledDate = (HiddenField)pnlApprovedContracts.FindControl("hdfInstalledDate");
                hdfInstalledDate.Value = rowView["installeddate"].ToString();
            }

            // Only one action button is made visible per row, matching the handlers that read this
            // step's hidden fields.
            if (tab == "0" || tab == "1")
            {
                Button btnAddContract = (Button)pnlApprovedContracts.FindControl("btnAddContract");
                btnAddContract.Visible = true;
            }
            else if (tab == "2")
            {
                Button btnAddAssetAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetAllocation");
                btnAddAssetAllocation.Visible = true;
            }
            else if (tab == "3")
            {
                Button btnAddAssetInstallation = (Button)pnlApprovedContracts.FindControl("btnAddAssetInstallation");
                btnAddAssetInstallation.Visible = true;
            }
            else if (tab == "4")
            {

                Button btnAddAssetDeAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetDeAllocation");

                btnAddAssetDeAllocation.Visible =true  ;
            }
        }
    }
    protected void grdApprovedContracts_RowCommand(object sender, GridViewCommandEventArgs e)
    {

    }
   
    }
