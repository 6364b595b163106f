/*
 * Runs a four-stage workflow over approved asset requests (contract, allocation, installation and
 * de-allocation), all shown in one grid, grdApprovedContracts. The stage comes from the hidden
 * field hidtab. Each tab button sets hidtab and calls fillGrid, which runs that stage's query and
 * binds the grid. grdApprovedContracts_RowDataBound then copies the row's values into hidden
 * fields and shows that stage's add button. The add buttons open a panel inside the clicked row;
 * the action buttons read the row's hidden fields and inputs, build SQL text, run it through
 * GenClass and call fillGrid again. Values pass between postbacks through Session (uploaded image
 * names, the asset name-to-id dictionary) and ViewState (the clicked row index).
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Configuration;
using System.Data.Odbc;

public partial class AssetContractAllocationFlow : System.Web.UI.Page
{
    #region Initializations
    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// The connection string is read from app settings when the page instance is built. strLoginId
    /// is filled later, in Page_Load, from the session.
    /// </summary>
    string strLoginId = string.Empty, strUserAreaId = string.Empty, strCriteria = string.Empty, strQuery = string.Empty, connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    string strImagesNames = string.Empty;
    /// <summary>
    /// dsAssets holds the result of the latest asset lookup. dsApproveContract holds the data that
    /// fillGrid last bound to the grid.
    /// </summary>
    DataSet dsAssets = new DataSet(), dsApproveContract = new System.Data.DataSet();
    /// <summary>
    /// Maps an asset's display name to its id. btnAddAllocation_Click builds it and stores it in
    /// Session so that btnAllocate_Click can turn the selected list text back into ids.
    /// </summary>
    Dictionary<string, string> dicAsset = new Dictionary<string, string>();
    DataTable dtCriteraList = new System.Data.DataTable();
    /// <summary>
    /// Scratch values for the action handlers. A new page instance is created for each request, so
    /// they start empty on every postback; strAssetIds relies on this when it collects ids.
    /// </summary>
    string strAssetIds = string.Empty, strAssetTypeId = string.Empty, strFromDate = string.Empty, strCustomerId = string.Empty, strAssetApprovalId = string.Empty,
        strContractId = string.Empty, strUserId = string.Empty, strAssetAllocatedId = string.Empty, strAssetId = string.Empty, strDeAllocatedDate = string.Empty,
        strRemarks = string.Empty, strInstalledDate = string.Empty;
    #endregion
    /// <summary>
    /// cmd and dataReader are used only by btnAssetDeAllocate_Click, to read the current allocation
    /// row before it is deleted.
    /// </summary>
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    /// <summary>
    /// Starts false on each request. fillGrid sets it to true when the bound query returns no rows,
    /// and it then decides whether divNDF is shown or hidden.
    /// </summary>
    bool isDiplayImg;
    /// <summary>
    /// Reads the login id and area id from the session. The grid is bound only on the first
    /// request; on postbacks the grid comes back from view state, and each handler calls fillGrid
    /// itself after changing data.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        strLoginId = ((string)(Session["LoginId"]));
        strUserAreaId = (string)Session["UserAreaID"]; 
        if (!Page.IsPostBack)
        {
            // hidtab keeps whatever value the markup gives it on first load, so fillGrid picks the
            // stage from that value ("0" and "1" both mean the contract stage).
            fillGrid();            
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
    /// O'Neil becomes O''Neil. A null value is returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    #region contract
    /// <summary>
    /// Switches to the contract stage ("1"), shows the button's caption as the tab name and rebinds
    /// the grid.
    /// </summary>
    protected void btnContract_Click(object sender, EventArgs e)
    {
        hidtab.Value = "1";
        lblTabName.Text = btnContract.Text;
        fillGrid();
    }
    /// <summary>
    /// Shows the contract details panel of the clicked row and fills its asset type dropdown. The
    /// button's NamingContainer is the GridViewRow, so FindControl looks only inside that row.
    /// </summary>
    protected void btnAddContract_Click(object sender, EventArgs e)
    {
        var clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;
        string tabname = hidtab.Value.ToString();
        // The row index is kept in ViewState for the following postback.
        this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
        Panel pnlAssetContractDetails = (Panel)gvrow.FindControl("pnlApprovedContractsDetails");
        pnlAssetContractDetails.Visible = true;
        DropDownList chkContractAssetType = (DropDownList)gvrow.FindControl("ddlContractAssetType");
        chkContractAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
        chkContractAssetType.DataTextField = "Name";
        chkContractAssetType.DataValueField = "Id";
        chkContractAssetType.DataBind();
        // The empty "Select AssetType" prompt is added only when there are at least two types.
        // With a single type, that type stays selected and needs no choice.
        if (chkContractAssetType.Items.Count > 1)
        {
            ListItem item = new ListItem("Select AssetType", "");
            chkContractAssetType.Items.Insert(0, item);
        }
    }
    /// <summary>
    /// Saves a contract for the clicked row, made from the chosen asset type, the from and to
    /// dates, any uploaded image names and the row's customer and approval ids.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
         var clickedBtn = sender as Button;
         var gvrow = (GridViewRow)clickedBtn.NamingContainer;
         this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
         Panel pnlApprovedContractsDetails = (Panel)gvrow.FindControl("pnlApprovedContractsDetails");
         Panel pnlApprovedContracts = (Panel)gvrow.FindControl("pnlApprovedContracts");
         DropDownList chkContractAssetType = (DropDownList)gvrow.FindControl("ddlContractAssetType");

         TextBox txtContractFromDate = (TextBox)gvrow.FindControl("txtContractFromDate");
         TextBox txtContractToDate = (TextBox)gvrow.FindControl("txtContractToDate");
         FileUpload fuImageUpload = (FileUpload)gvrow.FindControl("fuImageUpload");
         // UploadImages is called when this row's FileUpload has a file, but it walks through
         // every file in Request.Files.
         if (fuImageUpload.HasFile)
         {
             UploadImages();
         }
         // UploadImages passes its comma-separated name list back through Session. The entry is
         // cleared here so that a later contract does not pick up the same images.
         if(Session["strImagesNames"]!=null)
         {
            strImagesNames = Session["strImagesNames"].ToString();
            Session["strImagesNames"] = null;
         }

         HiddenField lblCustomerId = (HiddenField)gvrow.FindControl("lblCustomerId");
         HiddenField lblAssetApprovalId = (HiddenField)gvrow.FindControl("lblAssetApprovalId");
         string strContractFromDate = txtContractFromDate.Text.ToString();
         string strContractToDate = txtContractToDate.Text.ToString();

         // FromDate and ToDate are stored as typed in the text boxes. CreatedDate comes from the
         // database server's getdate().
         strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images,AssetApprovalId,CreatedById,CreatedDate)values('" + EscapeSql(lblCustomerId.Value.ToString()) + "','" + EscapeSql(chkContractAssetType.SelectedValue.ToString()) + "','" + EscapeSql(strContractFromDate) +
                      "','" + EscapeSql(strContractToDate) + "','" + EscapeSql(strImagesNames) + "','" + EscapeSql(lblAssetApprovalId.Value.ToString()) + "','" + strLoginId + "',getdate())";
         // The grid is rebuilt only when the insert reports success; once the new Contract row
         // references this approval, the contract query drops the request from the contract tab.
         bool blReturn = genClass.ExecuteSQLQuery(connectionString, strQuery);
          if (blReturn)
            {
              fillGrid();
            }
    }
    /// <summary>
    /// Saves each posted image into the folder named by the AssetApprovalFilePath setting and
    /// builds the list of saved names, joined with commas, into strImagesNames and
    /// Session["strImagesNames"].
    /// </summary>
    private void UploadImages()
    {
        // Any earlier list in Session["ContractList"] becomes the start of the new list, with a
        // comma added after it.
        if (Session["ContractList"] != null)
        {
            strImagesNames = Session["ContractList"].ToString() + ",";
        }
        strQuery = "select Name from settings where id='AssetApprovalFilePath'";
        string strFileName;
        string filePath = genClass.ReturnScaler(connectionString, strQuery);
        strQuery = "select max(id) from contract";
        // The value GetNextID returns for Contract.Id is added to each file name. All files saved
        // for one contract therefore share the same suffix.
        int iID = Convert.ToInt32(genClass.GetNextID(connectionString, "Contract", "Id"));

        for (int i = 0; i < Request.Files.Count; i++)
        {
            HttpPostedFile httpPostedFile = this.Request.Files[i];
            if (httpPostedFile.ContentLength > 0)
            {
                string fn = System.IO.Path.GetFileName(httpPostedFile.FileName);
                strFileName = Path.GetExtension(httpPostedFile.FileName);
                // The extension is compared in lower case, so ".JPG" passes. A file with any other
                // extension is neither saved nor listed.
                if (Array.IndexOf(new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, strFileName.ToLowerInvariant()) < 0)
                {
                    continue;
                }
                fn = Path.GetFileNameWithoutExtension(httpPostedFile.FileName);
                // filePath is joined to the name directly, so the setting has to end with a path
                // separator. For example, "Shop.JPG" with iID 42 is saved as filePath +
                // "Shop_42.JPG", keeping the extension's original case.
                string SaveLocation = filePath + fn + "_" + iID.ToString() + strFileName;
                httpPostedFile.SaveAs(SaveLocation);

                strImagesNames = strImagesNames + fn.ToString() + "_" + iID.ToString() + strFileName + ",";
            }
        }

        // Removes the final comma; for example, "a_42.jpg,b_42.png," becomes "a_42.jpg,b_42.png".
        // Session is set only when at least one name was collected.
        if (strImagesNames.Length > 0)
        {
            strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
            Session["strImagesNames"] = strImagesNames;
        }
        // ContractList is cleared after every upload, whether or not any image was saved.
        Session["ContractList"] = null;
    }
    #endregion

    #region Allocation

    /// <summary>
    /// Switches to the allocation stage ("2") and rebinds the grid.
    /// </summary>
    protected void btnAllocation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "2";
        lblTabName.Text = btnAllocation.Text;
        fillGrid();
    }
    /// <summary>
    /// Opens the allocation panel of the clicked row. It fills the asset type dropdown and lists
    /// every active asset that has no row in AssetAllocation.
    /// </summary>
    protected void btnAddAllocation_Click(object sender, EventArgs e)
    {
        dicAsset = new Dictionary<string, string>();
        var clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;
        string tabname = hidtab.Value.ToString();
        this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
        Panel pnlApprovedContractsDetails = (Panel)gvrow.FindControl("pnlAssetAllocationDetails");
        pnlApprovedContractsDetails.Visible = true;
        DropDownList ddlAssetType = (DropDownList)gvrow.FindControl("ddlAssetType");
        ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "Id";
        ddlAssetType.DataBind();
        if (ddlAssetType.Items.Count > 1)
        {
            ListItem item = new ListItem("Select AssetType", "");
            ddlAssetType.Items.Insert(0, item);
        }
        string strAssetType = string.Empty, strClassificationName = string.Empty, strQuery = string.Empty;

        ListBox cblAssets = (ListBox)gvrow.FindControl("chkAsset");
        cblAssets.Items.Clear();
        cblAssets.Visible = true;
        strAssetType = ddlAssetType.SelectedValue.ToString();
        // This query does not filter by the selected asset type, so the list shows all unallocated
        // active assets.
        strQuery = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";

        dsAssets = genClass.FillCombo(connectionString, "", strQuery);
        foreach (DataRow dr in dsAssets.Tables[0].Rows)
        {
            // ListItemCollection.Add(string) sets both the text and the value to the asset name.
            // btnAllocate_Click depends on this when it looks up ids by value.
            cblAssets.Items.Add(dr["Name"].ToString());
            // Dictionary.Add throws ArgumentException if two assets share a name. There is no try
            // block here, so the exception leaves this handler.
            dicAsset.Add(dr["Name"].ToString(), dr["Id"].ToString());
        }
        // The dictionary is stored in Session so that the next postback, btnAllocate_Click, can
        // map the selected names back to asset ids.
        Session["dicAssetAllocation"] = dicAsset;
        Session["dtAsset"] = dsAssets;
    }
    
    /// <summary>
    /// Allocates each selected asset to the row's user. For each asset it inserts an
    /// AssetAllocation row and copies the allocation onto that asset's PWallBay record.
    /// </summary>
    protected void btnAllocate_Click(object sender, EventArgs e)
    {
        try
        {
            var clickedBtn = sender as Button;
            var gvrow = (GridViewRow)clickedBtn.NamingContainer;
            this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
            Dictionary<string, string> dicAsset;
            // This is the dictionary from the last btnAddAllocation_Click. btnGetAsset_Click
            // refills the list but does not replace this Session entry.
            dicAsset = (Dictionary<string, string>)Session["dicAssetAllocation"];
            Panel pnlAssetAllocationDetails = (Panel)gvrow.FindControl("pnlAssetAllocationDetails");
            ListBox cblAssets = (ListBox)gvrow.FindControl("chkAsset");
            if (cblAssets.Items.Count > 0)
            {
                foreach (ListItem li in cblAssets.Items)
                {
                    if (li.Selected)
                    {
                        String sAssetName = li.Value.ToString();
                        // The indexer throws KeyNotFoundException for a name that is not in the
                        // dictionary; the catch below logs it, and nothing is inserted.
                        strAssetIds = strAssetIds + dicAsset[sAssetName] + ",";
                    }
                }               
            }
            // Removes the final comma; for example, "12,15," becomes "12,15".
            if (strAssetIds.Length > 0)
            {
                strAssetIds = strAssetIds.Substring(0, strAssetIds.Length - 1);
            }


            DropDownList ddlAssetType = (DropDownList)gvrow.FindControl("ddlAssetType");
            strAssetTypeId = ddlAssetType.SelectedValue;

            TextBox txtAssetAllocationDate = (TextBox)gvrow.FindControl("txtAssetAllocationDate");
            strFromDate = txtAssetAllocationDate.Text;

            HiddenField lblCustomerId = (HiddenField)gvrow.FindControl("lblCustomerId");
            strCustomerId = lblCustomerId.Value.ToString();

            HiddenField lblAssetApprovalId = (HiddenField)gvrow.FindControl("lblAssetApprovalId");
            strAssetApprovalId = lblAssetApprovalId.Value.ToString();

            HiddenField lblUserId = (HiddenField)gvrow.FindControl("lblUserId");
            strUserId = lblUserId.Value.ToString();

            HiddenField lblContractId = (HiddenField)gvrow.FindControl("lblContractId");
            strContractId = lblContractId.Value.ToString();

            // If no item is selected, the split returns no entries. Nothing is inserted,
            // blAllocateStatus stays false and the grid is not rebuilt.
            string[] strAssetIdCollection = strAssetIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            bool blAllocateStatus = false;
            foreach (string strAssetId in strAssetIdCollection)
            {
                // The values are positional, so their order must match the column order of
                // assetallocation: asset, user, from date, two server timestamps, login id,
                // contract, approval, and null last.
                strQuery = "insert into assetallocation values('" + strAssetId + "','" + EscapeSql(strUserId) + "','" + EscapeSql(strFromDate) + "',getdate(),getdate()," + strLoginId + ",'" + EscapeSql(strContractId) + "','" + EscapeSql(strAssetApprovalId) + "',null)";
                blAllocateStatus = genClass.ExecuteSQLQuery(connectionString, strQuery);
                // Copies the new allocation onto the PWallBay row for this asset. The customer is
                // found by matching PCustomer.UserId, cast to int, against AllocatedToID.
                strQuery = "update pwallbay set AllocatedToID = AssetAllocation.AllocatedToID,AssetAllocatedFromDate=AllocatedFromDate,customerid=PCustomer.CustomerId from AssetAllocation,PCustomer,PWallBay where cast(PCustomer.UserId as int)=AssetAllocation.AllocatedToID and pwallbay.AssetID=AssetAllocation.assetid  and pwallbay.AssetID='" + strAssetId + "'";
                blAllocateStatus = genClass.ExecuteSQLQuery(connectionString, strQuery);
            }
            // blAllocateStatus holds only the result of the last statement for the last asset, so
            // the refresh depends on that one update.
            if (blAllocateStatus)
            {
                fillGrid();
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged; statements already run for earlier assets are
            // not rolled back.
            export.WriteToLog("btnAllocate_Click():Exception ----  ", ex.Message);
        }
    }

    #endregion

    #region Installation
    /// <summary>
    /// Switches to the installation stage ("3") and rebinds the grid.
    /// </summary>
    protected void btnInstallation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "3";
        lblTabName.Text = btnInstallation.Text;
        fillGrid();
    }
    /// <summary>
    /// Opens the installation panel of the clicked row, where the installation date is entered.
    /// </summary>
    protected void btnAddInstallation_Click(object sender, EventArgs e)
    {
        var clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;
        string tabname = hidtab.Value.ToString();
        this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
        Panel pnlApprovedContractsDetails = (Panel)gvrow.FindControl("pnlAssetInstallationDetails");
        pnlApprovedContractsDetails.Visible = true;
    }

    /// <summary>
    /// Fills the row's lstInstallation list with asset names and stores the query result in
    /// Session["dtAsset"]. The name-to-id dictionary is built only locally.
    /// </summary>
    protected void btnGetInstallationAsset_Click(object sender, EventArgs e)
    {
        Dictionary<string, string> dicAsset = new Dictionary<string, string>();

        string strAssetType = string.Empty, strAssetId = string.Empty, strClassificationName = string.Empty;

        Button clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;

        Panel pnlAssetInstallationDetails = (Panel)gvrow.FindControl("pnlAssetInstallationDetails");

        ListBox cblAssets = (ListBox)gvrow.FindControl("lstInstallation");
        cblAssets.Items.Clear();
        cblAssets.Visible = true;

        try
        {
            strQuery = "select distinct assetmaster.id as Id,assetname as Name from AssetAllocation,assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
            if (!string.IsNullOrEmpty(strAssetId))
            {
                strAssetId = strAssetId.Substring(0, strAssetId.Length - 1);
                strQuery = strQuery + " and assetmaster.id in(select assetid from assetdetails  where  classificationvalue in(" + strAssetId + ") and assetmaster.assettype='" + strAssetType + "')";
            }
            dsAssets = genClass.FillCombo(connectionString, "", strQuery);
            foreach (DataRow dr in dsAssets.Tables[0].Rows)
            {
                cblAssets.Items.Add(dr["Name"].ToString());
                dicAsset.Add(dr["Name"].ToString(), dr["Id"].ToString());
            }
            Session["dtAsset"] = dsAssets;

        }
        catch (Exception ex)
        {
            export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
        }
    }
    /// <summary>
    /// Records the installation date typed for the row. The row is the allocation whose id
    /// RowDataBound placed in lblAllocatedid.
    /// </summary>
    protected void btnAssetInstallation_Click(object sender, EventArgs e)
    {
        try
        {
            var clickedBtn = sender as Button;
            var gvrow = (GridViewRow)clickedBtn.NamingContainer;
            this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
            bool blInstatllationStatus = false;

            HiddenField lblAllocatedid = (HiddenField)gvrow.FindControl("lblAllocatedid");
            strAssetAllocatedId = lblAllocatedid.Value.ToString();

            TextBox txtAssetInstallationDate = (TextBox)gvrow.FindControl("txtInstallationDate");
            strFromDate = txtAssetInstallationDate.Text;

            // Once installeddate is set, the installation query, which keeps only rows with a NULL
            // or empty installeddate, drops this allocation from tab 3.
            strQuery = "update assetallocation set installeddate='" + EscapeSql(strFromDate) + "' where id='" + EscapeSql(strAssetAllocatedId) + "'";
            blInstatllationStatus = genClass.ExecuteSQLQuery(connectionString, strQuery);
            if (blInstatllationStatus)
            {
                fillGrid();
            }
        }
        catch (Exception ex)
        {

        }

    }
    #endregion

    #region DeAllocation
    /// <summary>
    /// Switches to the de-allocation stage ("4") and rebinds the grid.
    /// </summary>
    protected void btnDeAllocation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "4";
        lblTabName.Text = btnDeAllocation.Text;
        fillGrid();
    }
    /// <summary>
    /// Opens the de-allocation panel of the clicked row, where the remarks and the de-allocation
    /// date are entered.
    /// </summary>
    protected void btnAddDeAllocation_Click(object sender, EventArgs e)
    {
        var clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;
        string tabname = hidtab.Value.ToString();
        this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;
        Panel pnlApprovedContractsDetails = (Panel)gvrow.FindControl("pnlAssetDeAllocationDetails");
        pnlApprovedContractsDetails.Visible = true;
    }
    /// <summary>
    /// Ends an asset's allocation. It reads the current AssetAllocation row for the asset and the
    /// row's customer, deletes it, writes an AssetAllocationHistory record and clears the asset's
    /// PWallBay fields.
    /// </summary>
    protected void btnAssetDeAllocate_Click(object sender, EventArgs e)
    {
        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            var clickedBtn = sender as Button;
            var gvrow = (GridViewRow)clickedBtn.NamingContainer;
            this.ViewState["GridViewRowIndex"] = gvrow.RowIndex;

            HiddenField lblUserId = (HiddenField)gvrow.FindControl("lblUserId");
            // strAssetAllocatedId starts from the row's lblUserId value. It is replaced by
            // allocatedtoid if the lookup below finds a value.
            strAssetAllocatedId = lblUserId.Value.ToString();

            HiddenField hdfAssetId = (HiddenField)gvrow.FindControl("hdfAssetId");
            strAssetId = hdfAssetId.Value.ToString();

            HiddenField lblCustomerId = (HiddenField)gvrow.FindControl("lblCustomerId");
            strCustomerId = lblCustomerId.Value.ToString();

            HiddenField hdfAllocatedFromDate = (HiddenField)gvrow.FindControl("hdfAllocatedFromDate");
            strFromDate = hdfAllocatedFromDate.Value.ToString();

            TextBox txtRemarks = (TextBox)gvrow.FindControl("txtRemarks");
            strRemarks = txtRemarks.Text;

            HiddenField lblContractId = (HiddenField)gvrow.FindControl("lblContractId");
            strContractId = lblContractId.Value.ToString();

            HiddenField lblAssetApprovalId = (HiddenField)gvrow.FindControl("lblAssetApprovalId");
            strAssetApprovalId = lblAssetApprovalId.Value.ToString();

            HiddenField hdfInstalledDate = (HiddenField)gvrow.FindControl("hdfInstalledDate");
            strInstalledDate = hdfInstalledDate.Value.ToString();

            TextBox txtDeAllocationDate = (TextBox)gvrow.FindControl("txtDeAllocationDate");
            strDeAllocatedDate = txtDeAllocationDate.Text;

            // The hidden-field values read above are only defaults. The tab 4 query returns no
            // allocation date, installation date, contract or approval columns, so those fields
            // are usually empty until this lookup fills them.
            strQuery = "select assetid,allocatedtoid,allocatedfromdate,contractid,assetapprovalid,installeddate from assetallocation where assetid='" + EscapeSql(strAssetId) + "' and allocatedtoid in(select cast(userid as int) from pcustomer where customerid='" + EscapeSql(strCustomerId) + "')";
            cmd = new OdbcCommand();
            // myConnection is created at the top of this method. The state check closes it first
            // in case it is already open, so Open does not fail.
            if (myConnection.State == ConnectionState.Open)
                myConnection.Close();
            myConnection.Open();
            cmd.Connection = myConnection;
            cmd.CommandText = strQuery;
            dataReader = cmd.ExecuteReader();
            if (dataReader.HasRows)
            {
                // Only the first matching allocation is read. Each DBNull check keeps the default
                // taken from the row when the column is empty.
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
            bool blDeAllocation = false;

            // The delete must match all four values. If the lookup found no row and the defaults
            // are empty, no row matches.
            strQuery = "delete  from  assetallocation where assetid='" + EscapeSql(strAssetId) + "' and allocatedtoid='" + EscapeSql(strAssetAllocatedId) + "' and contractid='" + EscapeSql(strContractId) + "' and assetapprovalid='" + EscapeSql(strAssetApprovalId) + "'";
            blDeAllocation = genClass.ExecuteSQLQuery(connectionString, strQuery);
            // The history record and the PWallBay reset run only after the delete succeeded.
            // AllocatedToID is written as 0, the previous holder goes into AllocatedFromID, and
            // IsContractExpiry is 0.
            if (blDeAllocation)
            {
                strQuery = "insert into assetallocationhistory(AssetID,AllocatedToID,AllocatedFromID,AllocatedFromDate,AllocatedToDate,AllocatedDate,CreatedDate,CreatedByID,InsertedDate,InsertedByID,DeAllocatedDate,Remarks,ContractId,AssetApprovalId,InstalledDate,IsContractExpiry)" +
                    " values('" + EscapeSql(strAssetId) + "',0,'" + EscapeSql(strAssetAllocatedId) + "','" + EscapeSql(strFromDate) + "',getdate(),getdate(),getdate(),'" + strLoginId + "',getdate(),'" + strLoginId + "','" + EscapeSql(strDeAllocatedDate) + "','" + EscapeSql(strRemarks) + "','" + EscapeSql(strContractId) + "','" + EscapeSql(strAssetApprovalId) + "','" + EscapeSql(strInstalledDate) + "',0)";
                blDeAllocation = genClass.ExecuteSQLQuery(connectionString, strQuery);

                strQuery = "update pwallbay set AllocatedToID=null,AssetAllocatedFromDate=null,customerid=null where assetid='" + EscapeSql(strAssetId) + "'";
                blDeAllocation = genClass.ExecuteSQLQuery(connectionString, strQuery);
            }
            // By this point blDeAllocation holds the result of the PWallBay update (or of the
            // failed delete), and that result decides the refresh.
            if (blDeAllocation)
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
            // The connection opened for the lookup is closed whether or not an exception was
            // thrown.
            if (myConnection.State == ConnectionState.Open)
                myConnection.Close();
        }
    }
    #endregion
    #region Basic Methods
    /// <summary>
    /// Chooses the query from hidtab: "0" or "1" for contracts, "2" for allocation, "3" for
    /// installation and "4" for de-allocation. Any other value binds nothing. Each branch clears
    /// the grid, logs timestamps around the query and the bind, and flags an empty result so that
    /// divNDF is shown.
    /// </summary>
    protected void fillGrid()
    {
        string strTabId = hidtab.Value.ToString();
        if (strTabId == "0" || strTabId == "1")
        {
            lblTabName.Text = btnContract.Text;
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();

            export.WriteToLog("fillGrid()-Contract-BeforeQuery--  " + DateTime.Now.ToString(), strTabId);
            // Date style 106 writes day, month abbreviation and year separated by spaces; REPLACE
            // turns the spaces into hyphens.
            strQuery = "select AAM.OutletID,pc.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId  ";
            strQuery = strQuery + " from AssetApprovalMaster AAM, usermaster um, pcustomer pc,AreaLevelMaster,(select distinct customerid from fnGetCustomersonly('" + strLoginId + "')) as validCust where AAM.OutletID=pc.CustomerId and AAM.Type in(1,3) and AAM.ProposerUserID= um.id ";
            // COALESCE turns NULL approval ids into 0. A NULL inside a NOT IN list would make the
            // whole test unknown and hide every row.
            strQuery = strQuery + " and AAM.Id not in (select COALESCE(AssetApprovalId, 0) from Contract) and AreaLevelMaster.AREAID = pc.AREAID and aam.isapproved=1 ";
            strQuery = strQuery + " and validCust.customerid=AAM.OutletID";
            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);

            export.WriteToLog("fillGrid()-Contract-AfterQuery--  " + DateTime.Now.ToString(), strTabId);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Contract-AfterBind--  " + DateTime.Now.ToString(), strTabId);
            // A null DataSet or an empty first table counts as no data.
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Contract-End--  " + DateTime.Now.ToString(), strTabId);
        }
        else if (strTabId == "2")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Allocation-BeforeQuery--  " + DateTime.Now.ToString(), strTabId);
            strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId ,Contract.id as ContractId,pcustomer.userid as Userid from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,";
            strQuery = strQuery + " (select distinct customerid from fnGetCustomersonly('" + strLoginId + "')) as validCust where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID and aam.isapproved=1 and AAM.Type in(1,3) and AAM.ID = Contract.AssetApprovalId  and  AAM.ProposerUserID= um.id  and cast(cast(pcustomer.userid as int)";
            // An approval counts as allocated when the text made of user id, approval id and
            // contract id (for example, user 7, approval 12, contract 3 gives "7123") matches an
            // allocation row built the same way. Rows where one of the three values is NULL are
            // filtered out because NULL spreads through the +. Contracts that already have history
            // rows are also left out.
            strQuery = strQuery + "  as varchar)+cast(AAM.Id as varchar)+cast(Contract.id as varchar) not in( select cast(allocatedtoid as varchar)+cast(AssetApprovalId as  varchar) +cast(ContractId as varchar) from assetallocation where isnull(allocatedtoid+AssetApprovalId+ContractId,'') <> '') and AAM.OutletID=validCust.customerid and Contract.id not in (select contractid from AssetAllocationHistory where contractid is not null)";
            
            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-Allocation-AfterQuery--  " + DateTime.Now.ToString(), strTabId);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Allocation-AfterBind--  " + DateTime.Now.ToString(), strTabId);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Allocation-End--  " + DateTime.Now.ToString(), strTabId);
        }
        else if (strTabId == "3")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Installation-BeforeQuery--  " + DateTime.Now.ToString(), strTabId);
            strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId,assetallocation.id as Allocatedid ";
            strQuery = strQuery + " from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,assetallocation,(select distinct customerid from fnGetCustomersonly('" + strLoginId + "')) as validCust  ";
            // isnull(installeddate,'')='' treats a NULL and an empty installation date alike, so
            // both count as not yet installed.
            strQuery = strQuery + " where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID  and AAM.Type in(1,3) and aam.isapproved=1 and validCust.customerid = AAM.OutletID and  AAM.ProposerUserID= um.id and assetallocation.allocatedtoid=cast(pcustomer.userid as int) and isnull(installeddate,'') ='' ";
            strQuery = strQuery + "  and AAM.ID = Contract.AssetApprovalId and assetallocation.ContractId = Contract.Id";
            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-Installation-AfterQuery--  " + DateTime.Now.ToString(), strTabId);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-Installation-AfterBind--  " + DateTime.Now.ToString(), strTabId);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-Installation-End--  " + DateTime.Now.ToString(), strTabId);
        }
        else if (strTabId == "4")
        {
            grdApprovedContracts.DataSource = null;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-DeAllocation-BeforeQuery--  " + DateTime.Now.ToString(), strTabId);
            strQuery = "select distinct aam.assetid,aam.outletid,pc.party +' (' + CITY +')' as Party,am.AssetName,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ";
            strQuery = strQuery + " ProposerRemarks  from AssetApprovalMaster aam,pcustomer pc,AreaLevelMaster alm,assetmaster am,usermaster um,(select distinct customerid from fnGetCustomersonly('" + strLoginId + "')) as validCust   where pc.customerid=aam.outletid and aam.type=2 and  validCust.customerid=aam.outletid and ";
            strQuery = strQuery + " alm.AREAID =pc.AREAID and am.id=aam.assetid and um.id=pc.UserId and  cast(aam.assetid as varchar)+cast(cast(pc.userid as int) as varchar) not in ";
            // Type 2 approvals are listed until their asset id joined with the user id appears in
            // AssetAllocationHistory as asset plus allocatedfromid. btnAssetDeAllocate_Click
            // writes exactly such a row.
            strQuery = strQuery + " (select cast(assetid as varchar)+cast(allocatedfromid as varchar) from assetallocationhistory)   and IsApproved=1";

            dsApproveContract = genClass.ExecuteSQL(connectionString, strQuery);
            export.WriteToLog("fillGrid()-DeAllocation-AfterQuery--  " + DateTime.Now.ToString(), strTabId);
            grdApprovedContracts.DataSource = dsApproveContract;
            grdApprovedContracts.DataBind();
            export.WriteToLog("fillGrid()-DeAllocation-AfterBind--  " + DateTime.Now.ToString(), strTabId);
            if (dsApproveContract == null || dsApproveContract.Tables[0].Rows.Count == 0)
            {
                isDiplayImg = true;
            }
            export.WriteToLog("fillGrid()-DeAllocation-End--  " + DateTime.Now.ToString(), strTabId);
        }
        // isDiplayImg is set only inside the branches, so an unknown tab value leaves it false and
        // the no-data div hidden.
        if (isDiplayImg)
        {
            divNDF.Style.Add("display", "block");
        }
        else
        {
            divNDF.Style.Add("display", "none");
        }
    }

    /// <summary>
    /// Refills the row's chkAsset list with the same unallocated-asset query as
    /// btnAddAllocation_Click. Its local dictionary maps id to name, the reverse of the Session
    /// one, and only the DataSet is put in Session.
    /// </summary>
    protected void btnGetAsset_Click(object sender, EventArgs e)
    {
        Dictionary<string, string> dicAsset = new Dictionary<string, string>();

        string strAssetType = string.Empty, strAssetId = string.Empty, strClassificationName = string.Empty;

        Button clickedBtn = sender as Button;
        var gvrow = (GridViewRow)clickedBtn.NamingContainer;

        Panel pnlAssetAllocationDetails = (Panel)gvrow.FindControl("pnlAssetAllocationDetails");

        ListBox cblAssets = (ListBox)gvrow.FindControl("chkAsset");
        cblAssets.Items.Clear();
        cblAssets.Visible = true;

        DropDownList ddlAssetType = (DropDownList)gvrow.FindControl("ddlAssetType");
        strAssetType = ddlAssetType.SelectedValue.ToString();
        try
        {
            strQuery = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
            dsAssets = genClass.FillCombo(connectionString, "", strQuery);
            foreach (DataRow dr in dsAssets.Tables[0].Rows)
            {
                cblAssets.Items.Add(dr["Name"].ToString());
                dicAsset.Add(dr["Id"].ToString(), dr["Name"].ToString());
            }
            Session["dtAsset"] = dsAssets;

        }
        catch (Exception ex)
        {
            export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
        }
    }
    /// <summary>
    /// Each tab query returns a different set of columns. The Columns.Contains checks copy into
    /// hidden fields only the values the current stage has, and the action handlers read them back
    /// later. Fields the query does not supply stay empty.
    /// </summary>
    protected void grdApprovedContracts_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string strTabId = hidtab.Value.ToString();
        if (e.Row.RowType == DataControlRowType.DataRow)
        {

            Panel pnlApprovedContracts = (Panel)e.Row.FindControl("pnlApprovedContracts");
            System.Data.DataRowView drv = e.Row.DataItem as System.Data.DataRowView;
            Label lblPartyName = (Label)pnlApprovedContracts.FindControl("lblPartyName");
            // Party, Name, ProposedDate, ProposerRemarks and OutletID are read without a column
            // check because every tab query selects them (tab 4 as lower-case outletid).
            lblPartyName.Text = drv["Party"].ToString();
            Label lblProposedBy = (Label)pnlApprovedContracts.FindControl("lblProposedBy");
            lblProposedBy.Text = "Proposed By " + drv["Name"].ToString() + " on " + drv["ProposedDate"].ToString();
            Label lblRemark = (Label)pnlApprovedContracts.FindControl("lblRemark");
            lblRemark.Text = "\"" + drv["ProposerRemarks"].ToString() + "\"";
            HiddenField lblCustomerId = (HiddenField)pnlApprovedContracts.FindControl("lblCustomerId");
            lblCustomerId.Value = drv["OutletID"].ToString();
            if (drv.Row.Table.Columns.Contains("AssetApprovalId"))
            {
                HiddenField lblAssetApprovalId = (HiddenField)pnlApprovedContracts.FindControl("lblAssetApprovalId");
                lblAssetApprovalId.Value = drv["AssetApprovalId"].ToString();
            }
            if (drv.Row.Table.Columns.Contains("ContractId"))
            {
                HiddenField lblContractId = (HiddenField)pnlApprovedContracts.FindControl("lblContractId");
                lblContractId.Value = drv["ContractId"].ToString();
            }
            if (drv.Row.Table.Columns.Contains("Userid"))
            {
                HiddenField lblUserId = (HiddenField)pnlApprovedContracts.FindControl("lblUserId");
                lblUserId.Value = drv["Userid"].ToString();
            }
            if (drv.Row.Table.Columns.Contains("Allocatedid"))
            {
                HiddenField lblAllocatedid = (HiddenField)pnlApprovedContracts.FindControl("lblAllocatedid");
                lblAllocatedid.Value = drv["Allocatedid"].ToString();
            }
            if (drv.Row.Table.Columns.Contains("assetid"))
            {
                HiddenField hdfAssetId = (HiddenField)pnlApprovedContracts.FindControl("hdfAssetId");
                hdfAssetId.Value = drv["assetid"].ToString();
            }
            if (drv.Row.Table.Columns.Contains("allocatedfromdate"))
            {
                HiddenField hdfAllocatedFromDate = (HiddenField)pnlApprovedContracts.FindControl("hdfAllocatedFromDate");
                hdfAllocatedFromDate.Value = drv["allocatedfromdate"].ToString(); 
            }
            if (drv.Row.Table.Columns.Contains("installeddate"))
            {
                HiddenField hdfInstalledDate = (HiddenField)pnlApprovedContracts.FindControl("hdfInstalledDate");
                hdfInstalledDate.Value = drv["installeddate"].ToString();
            }

            // Only the add button for the current stage is made visible. Its click handler then
            // opens that stage's panel in this row.
            if (strTabId == "0" || strTabId == "1")
            {
                Button btnAddContract = (Button)pnlApprovedContracts.FindControl("btnAddContract");
                btnAddContract.Visible = true;
            }
            else if (strTabId == "2")
            {
                Button btnAddAssetAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetAllocation");
                btnAddAssetAllocation.Visible = true;
            }
            else if (strTabId == "3")
            {
                Button btnAddAssetInstallation = (Button)pnlApprovedContracts.FindControl("btnAddAssetInstallation");
                btnAddAssetInstallation.Visible = true;
            }
            else if (strTabId == "4")
            {
                Button btnAddAssetDeAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetDeAllocation");
                btnAddAssetDeAllocation.Visible = true;
            }

        }

    }

    protected void grdApprovedContracts_RowCommand(object sender, GridViewCommandEventArgs e)
    {

    }
    #endregion


  
}
