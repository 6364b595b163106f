/*
 * Runs a four-stage flow for approved asset requests (contract, allocation, installation,
 * de-allocation) on one page. A hidden tab value picks the query that fillGrid binds into a single
 * grid, and grdApprovedContracts_RowDataBound copies each row's ids into hidden fields and shows
 * that tab's add button. Page_Load first checks the session login against CONTROLMASTER and
 * CONTROLACCESSRIGHTS and sets isAccessDenied, which each button click handler reads before doing
 * anything. An add button opens a panel inside its own grid row. The matching action button reads
 * that row's hidden fields, writes Contract, assetallocation, assetallocationhistory or pwallbay
 * rows over ODBC, and rebinds the grid. Session carries the asset name-to-id map and the uploaded
 * image names between steps.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;

namespace pridaTia
{
    public partial class AssetContractAllocationFlow : System.Web.UI.Page
    {
        #region Class Level Declaration
        /// <summary>
        /// Two separate Export instances are kept: exp is used only by Page_Load's WriteToLog
        /// calls, and export by every other handler and by fillGrid.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Supplies FillCombo, whose result is used as a DataSet, plus ReturnScaler and GetNextID.
        /// Each of these takes the connection string as its first argument.
        /// </summary>
        GenClass genClass = new GenClass();
        Export export = new Export();
        /// <summary>
        /// Copied from Session["LoginId"] in Page_Load. It is bound as the creator id in each
        /// insert and as the argument to fnGetCustomersonly in every grid query.
        /// </summary>
        String strLoginId = string.Empty;
        /// <summary>
        /// Only btnAssetDeAllocate_Click uses cmd and dataReader, to read the current allocation
        /// row.
        /// </summary>
        OdbcCommand cmd;
        String strQuery = string.Empty;
        OdbcDataReader dataReader;
        /// <summary>
        /// conUrl, cmdUrl and cm belong to the page-access check at the top of Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        /// <summary>
        /// Read from AppSettings once per page instance. Page_Load, btnGetInstallationAsset_Click
        /// and btnAssetDeAllocate_Click read the same key again directly.
        /// </summary>
        string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Comma-separated list of stored image file names. UploadImages builds it, and
        /// btnAdd_Click binds it as the Images column of the new Contract row.
        /// </summary>
        string strImagesNames = string.Empty;
        /// <summary>
        /// Filled either from genClass.FillCombo or by a data adapter. Tables[0] is then walked to
        /// fill the asset list boxes.
        /// </summary>
        DataSet dsAssets = new DataSet();
        /// <summary>
        /// fillGrid fills this DataSet through an adapter and binds it to grdApprovedContracts. The
        /// page is recreated on each request and fillGrid runs at most once per request, so the
        /// DataSet starts empty each time.
        /// </summary>
        DataSet dsApproveContract = new DataSet();
        /// <summary>
        /// Maps asset name to asset id. The list box items carry only the name, so this map, stored
        /// in Session["dicAssetAllocation"], is how btnAllocate_Click gets back to ids on a later
        /// postback.
        /// </summary>
        Dictionary<string, string> dicAsset = new Dictionary<string, string>();
        //Contract formvariables
        String strAssetIds = string.Empty;
        /// <summary>
        /// These form fields are refilled from the clicked grid row inside each action handler.
        /// Because the page is rebuilt per request, no value survives between postbacks.
        /// </summary>
        String strFromDate = string.Empty;
        String strCustomerId = string.Empty;
        String strAssetApprovalId = string.Empty;
        String strContractId = string.Empty;
        String strUserId = string.Empty;
        string strAssetAllocatedId = string.Empty;
        string strAssetId = string.Empty;
        string strDeAllocatedDate = string.Empty;
        string strRemarks = string.Empty;
        string strInstalledDate = string.Empty;
        /// <summary>
        /// Set to true by fillGrid when the bound table has no rows. It decides whether divNDF is
        /// shown.
        /// </summary>
        bool isDiplayImg = false;
        /// <summary>
        /// Convert.ToBoolean returns false for a missing (null) setting, so without the key,
        /// failures in the access check fall back to DynamicLogin.html. Non-boolean text throws
        /// while the page object is being built.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion
        #region Permission Code
        /// <summary>
        /// Runs during the ucId control's Init, which comes before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        #endregion
        #region Pageload, fillgrid,tab Click
        /// <summary>
        /// Set only when the access check redirects to Menu.aspx. Redirect(url, false) does not
        /// stop the page lifecycle, so postback events still fire afterwards, and each click
        /// handler returns early on this flag.
        /// </summary>
        private bool isAccessDenied;
        //Pageload
        protected void Page_Load(object sender, EventArgs e)
        {
            #region Check URL
            // The access check runs on every request, first load and postbacks alike, before the
            // session login id is copied into strLoginId.
            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string path = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a CONTROLMASTER row only when the user holds a CONTROLACCESSRIGHTS entry
                // for the control whose Url equals this page's path.
                string sqlUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlUrl, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"]; ;
                // Every slash is removed from the request path, so
                // "/AssetContractAllocationFlow.aspx" is matched as
                // "AssetContractAllocationFlow.aspx". A page in a subfolder such as
                // "/app/Page.aspx" is matched as "appPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Access is refused only when the page is registered in CONTROLMASTER (cmdUrl
                // returns an Id) but the user has no matching right (cm returns null). A page with
                // no CONTROLMASTER entry is let through.
                if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
                {
                    Response.Redirect("Menu.aspx", false);
                    // CompleteRequest skips straight to the end of the request pipeline without a
                    // thread abort. The page's own events still run, hence the flag set next.
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("AssetContractAllocationFlow.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the check, such as a failed connection, sends the user to the
                // Okta or the HTML login page, depending on the setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("AssetContractAllocationFlow.aspx.cs :Page Load ", ex.ToString());
            }
            #endregion

            // Read after the check on every request, so click handlers and fillGrid see the
            // current session login.
            strLoginId = (string)Session["LoginId"];
            // Only the first load binds here. Postbacks rebind inside the handlers, after hidtab
            // or the data has changed.
            if (!this.Page.IsPostBack)
            {
                fillGrid();
            }
        }

        //Tab Contract Click
        protected void btnContract_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // fillGrid and RowDataBound treat "0" and "1" alike as the contract tab.
            hidtab.Value = "1";//Contract
            lblTabName.Text = btnContract.Text;
            fillGrid();
        }
        #endregion

        #region Contract
        //Add Button Click to show Contract panel
        protected void btnAddContract_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // In a templated grid row the button's NamingContainer is its GridViewRow. FindControl
            // on that row therefore returns this row's own panel and inputs rather than another
            // row's.
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ViewState["GridViewRowIndex"] = gr.RowIndex;
            Panel pnlContractDetails = (Panel)gr.FindControl("pnlApprovedContractsDetails");
            pnlContractDetails.Visible = true;
            DropDownList ddlContractAssetType = (DropDownList)gr.FindControl("ddlContractAssetType");
            // Lists asset types that have at least one assettypeclassificationmapping row.
            // DISTINCT collapses the duplicates the join creates when a type has several mappings.
            ddlContractAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
            ddlContractAssetType.DataTextField = "Name";
            ddlContractAssetType.DataValueField = "Id";
            ddlContractAssetType.DataBind();
            // The blank "Select AssetType" entry is added only when there are two or more types. A
            // single type stays preselected, and no types leaves the list empty.
            if (ddlContractAssetType.Items.Count > 1)
            {
                ListItem item = new ListItem("Select AssetType", "");
                ddlContractAssetType.Items.Insert(0, item);
            }
        }

        //Add Contract Detail Button Click
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            #region Variable
            OdbcConnection con = new OdbcConnection(connectionString);
            OdbcCommand cmdT;
            #endregion
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ViewState["GridViewRowIndex"] = gr.RowIndex;
            DropDownList ddlContractAssetType = (DropDownList)gr.FindControl("ddlContractAssetType");
            TextBox txtContractFromDate = (TextBox)gr.FindControl("txtContractFromDate");
            TextBox txtContractToDate = (TextBox)gr.FindControl("txtContractToDate");
            FileUpload fuImageUpload = (FileUpload)gr.FindControl("fuImageUpload");
            //uploadimages
            if (fuImageUpload.HasFile)
            {
                UploadImages();
            }
            // UploadImages hands its result over through Session["strImagesNames"]. It is taken
            // and cleared here so the same names are not attached to a later contract. Without an
            // upload, strImagesNames stays an empty string.
            if (Session["strImagesNames"] != null)
            {
                strImagesNames = Session["strImagesNames"].ToString();
                Session["strImagesNames"] = null;
            }
            // Holds the row's OutletID, which RowDataBound copies in as the customer id.
            HiddenField lblCustomerId = (HiddenField)gr.FindControl("lblCustomerId");
            HiddenField lblAssetApprovalId = (HiddenField)gr.FindControl("lblAssetApprovalId");
            string strContraFromDate = txtContractFromDate.Text.ToString();
            string strContraToDate = txtContractToDate.Text.ToString();
            //Insert data in contract table 
            strQuery = "insert into Contract (CustomerId,AssetTypeId,FromDate,ToDate,Images,AssetApprovalId,CreatedById,CreatedDate)";
            // ODBC parameters are positional, so the seven "?" take the AddWithValue values in
            // call order. getdate() stamps CreatedDate on the database server.
            strQuery += "values(?,?,?,?,?,?,?,getdate())";
            con.Open();
            cmdT = new OdbcCommand(strQuery, con);
            // A CommandTimeout of 0 lets the command wait without limit.
            cmdT.CommandTimeout = 0;
            cmdT.Parameters.AddWithValue("?", lblCustomerId.Value.ToString());
            cmdT.Parameters.AddWithValue("?", ddlContractAssetType.SelectedValue.ToString());
            // Both dates are bound as the raw textbox text, and the database does the conversion.
            cmdT.Parameters.AddWithValue("?", strContraFromDate);
            cmdT.Parameters.AddWithValue("?", strContraToDate);
            cmdT.Parameters.AddWithValue("?", strImagesNames);
            cmdT.Parameters.AddWithValue("?", lblAssetApprovalId.Value.ToString());
            cmdT.Parameters.AddWithValue("?", strLoginId);
            bool res;
            int i = cmdT.ExecuteNonQuery();
            con.Close();
            // fillGrid runs only when a row was inserted. The contract tab's query skips approvals
            // that already have a Contract row, so the rebind drops this row.
            if (i > 0)
            {
                res = true;
            }
            else
            {
                res = false;
            }
            if (res)
            {
                fillGrid();
            }

        }

        // Upload contract images
        private void UploadImages()
        {
            // Names left in Session["ContractList"] are placed in front of the new ones.
            if (Session["ContractList"] != null)
            {
                strImagesNames = Session["ContractList"].ToString() + ",";
            }
            string extension = "";

            // The folder comes from the settings row and is concatenated straight onto the file
            // name, so it must end with a path separator.
            strQuery = "select Name from settings where id='AssetApprovalFilePath'";
            string strPath = genClass.ReturnScaler(connectionString, strQuery);
            strQuery = "select max(id) from contract";
            // The GetNextID value for Contract.Id becomes the suffix that tags every file saved in
            // this call.
            int loginId = Convert.ToInt32(genClass.GetNextID(connectionString, "Contract", "Id"));

            //Upload Images
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFile uploadFile = Request.Files[i];
                if (uploadFile.ContentLength > 0)
                {
                    //get extensions
                    extension = System.IO.Path.GetExtension(uploadFile.FileName);
                    // The extension check is case-insensitive. Files with any other extension, or
                    // with none, are skipped without a message.
                    if (Array.IndexOf(new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, extension.ToLowerInvariant()) < 0)
                    {
                        continue;
                    }
                    String fileName = System.IO.Path.GetFileNameWithoutExtension(uploadFile.FileName);
                    // Write file name+"_"+trackno,"                     
                    string newFileName = strPath + fileName + "_" + loginId + extension;
                    uploadFile.SaveAs(newFileName);
                    strImagesNames = strImagesNames + fileName.ToString() + "_" + loginId + extension + ",";
                }
            }
            //Session variable File Path
            if (strImagesNames.Length > 0)
            {
                // Drops the last comma, e.g. "a_57.jpg,b_57.png," becomes "a_57.jpg,b_57.png". The
                // session value is set only when at least one name exists.
                strImagesNames = strImagesNames.Substring(0, strImagesNames.Length - 1);
                Session["strImagesNames"] = strImagesNames;
            }
            // Cleared after each upload so earlier names are prefixed only once.
            Session["ContractList"] = null;
        }
        #endregion
        #region AssetAllocation

        //Tab Asset Allocation Click
        protected void btnAllocation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // As with the contract tab, hidtab drives both fillGrid's query and which add button
            // RowDataBound reveals.
            hidtab.Value = "2";//Asset Allocation
            lblTabName.Text = btnAllocation.Text;
            fillGrid();
        }

        //Add Button Click to show Asset Allocation panel
        protected void btnAddAllocation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Rebuilt each time the panel opens, so the session map matches exactly the list shown
            // below.
            dicAsset = new Dictionary<string, string>();
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ViewState["GridViewRowIndex"] = gr.RowIndex;
            Panel pnlContractDetails = (Panel)gr.FindControl("pnlAssetAllocationDetails");
            pnlContractDetails.Visible = true;

            DropDownList ddlAssetType = (DropDownList)gr.FindControl("ddlAssetType");
            ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataValueField = "Id";
            ddlAssetType.DataBind();
            if (ddlAssetType.Items.Count > 1)
            {
                ListItem item = new ListItem("Select AssetType", "");
                ddlAssetType.Items.Insert(0, item);
            }
            string str = string.Empty;
            ListBox chkAsset = (ListBox)gr.FindControl("chkAsset");
            // The list box keeps its items across postbacks through view state. Clearing it first
            // stops a second click from listing every asset twice.
            chkAsset.Items.Clear();
            chkAsset.Visible = true;
            // Lists active assets that have no row in AssetAllocation. An asset is offered again
            // only after de-allocation deletes its allocation row.
            str = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
            dsAssets = genClass.FillCombo(connectionString, "", str);
            foreach (DataRow dr in dsAssets.Tables[0].Rows)
            {
                // Items carry the asset name as both text and value. Two active assets with the
                // same name make Dictionary.Add throw, and this handler does not catch it.
                chkAsset.Items.Add(dr["Name"].ToString());
                dicAsset.Add(dr["Name"].ToString(), dr["Id"].ToString());
            }

            // Read back by btnAllocate_Click on the next postback to turn the selected names into
            // ids.
            Session["dicAssetAllocation"] = dicAsset;
            Session["dtAsset"] = dsAssets;
        }


        //Asset Allocate Click
        protected void btnAllocate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                Button btn = sender as Button;
                //Find The Parent Control (Row) Of The Button
                GridViewRow gr = (GridViewRow)btn.NamingContainer;
                ViewState["GridViewRowIndex"] = gr.RowIndex;
                Dictionary<string, string> dicAsset = new Dictionary<string, string>();
                // If the session has expired this is null, and the first lookup throws. The outer
                // catch then logs the error and nothing is allocated.
                dicAsset = (Dictionary<string, string>)Session["dicAssetAllocation"];
                ListBox chkAsset = (ListBox)gr.FindControl("chkAsset");
                if (chkAsset.Items.Count > 0)
                {
                    foreach (ListItem li in chkAsset.Items)
                    {
                        if (li.Selected == true)
                        {
                            string str = li.Value.ToString();
                            // For example, selecting names mapped to ids 11 and 12 builds
                            // "11,12,", which the trim below turns into "11,12".
                            strAssetIds += dicAsset[str] + ',';
                        }

                    }
                }
                if (strAssetIds.Length > 0)
                {
                    strAssetIds = strAssetIds.Substring(0, strAssetIds.Length - 1);
                }
                TextBox txtAllocateFormDate = (TextBox)gr.FindControl("txtAssetAllocationDate");
                strFromDate = txtAllocateFormDate.Text;
                HiddenField lblCustomerId = (HiddenField)gr.FindControl("lblCustomerId");
                strCustomerId = lblCustomerId.Value.ToString();
                HiddenField lblAssetApprovalId = (HiddenField)gr.FindControl("lblAssetApprovalId");
                strAssetApprovalId = lblAssetApprovalId.Value.ToString();
                HiddenField lblUserId = (HiddenField)gr.FindControl("lblUserId");
                strUserId = lblUserId.Value.ToString();
                HiddenField lblContractId = (HiddenField)gr.FindControl("lblContractId");
                strContractId = lblContractId.Value.ToString();
                // With no asset selected, the split below yields no ids. The loop then does
                // nothing, and the grid is not rebound.
                if (strAssetIds != null && strFromDate != null && strCustomerId != null && strAssetApprovalId != null)
                {
                    int i = 0;
                    String[] strAssetId = strAssetIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    bool res = false;
                    // One connection is reused for every asset. It is opened and closed around
                    // each statement, because opening an already open connection throws.
                    OdbcConnection conn = new OdbcConnection(connectionString);
                    foreach (string s in strAssetId)
                    {
                        i = 0;
                        try
                        {
                            // The insert has no column list, so the nine values must follow the
                            // table's column order. They are: asset id, allocated-to user id, from
                            // date, two server timestamps, creator, contract id, approval id and a
                            // trailing null.
                            strQuery = "insert into assetallocation values(?,?,?,getdate(),getdate(),?,?,?,null)";
                            conn.Open();
                            OdbcCommand cmdT = new OdbcCommand(strQuery, conn);
                            cmdT.CommandTimeout = 0;
                            cmdT.Parameters.AddWithValue("?", s);
                            cmdT.Parameters.AddWithValue("?", strUserId);
                            cmdT.Parameters.AddWithValue("?", strFromDate);
                            cmdT.Parameters.AddWithValue("?", strLoginId);
                            cmdT.Parameters.AddWithValue("?", strContractId);
                            cmdT.Parameters.AddWithValue("?", strAssetApprovalId);
                            i = cmdT.ExecuteNonQuery();
                            conn.Close();
                            if (i > 0)
                            {
                                res = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            export.WriteToLog("btnAllocate_Click():Exception ----  ", ex.Message);
                        }
                        try
                        {
                            //update outlet id,allocatedtoid,assetallocationdate in pwallbay
                            strQuery = "update pwallbay set AllocatedToID = AssetAllocation.AllocatedToID,AssetAllocatedFromDate=AllocatedFromDate,customerid=PCustomer.CustomerId from AssetAllocation,PCustomer,PWallBay where cast(PCustomer.UserId as int)=AssetAllocation.AllocatedToID and pwallbay.AssetID=AssetAllocation.assetid" +
                                        "  and pwallbay.AssetID = ?";
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            OdbcCommand cmdT = new OdbcCommand(strQuery, conn);
                            cmdT.CommandTimeout = 0;
                            cmdT.Parameters.AddWithValue("?", s);
                            i = cmdT.ExecuteNonQuery();
                            // res becomes true if either the insert or this update touched a row.
                            if (i > 0)
                            {
                                res = true;
                            }
                            conn.Close();
                        }
                        catch (Exception ex)
                        {
                            export.WriteToLog("btnAllocate_Click():Exception ----  ", ex.Message);
                        }
                        finally
                        {
                            // Closes the connection when an exception left it open, so the next
                            // asset's Open does not fail.
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                        }
                    }
                    // Rebinds only when at least one statement for any asset changed a row. The
                    // allocation query then drops contracts that now have an allocation.
                    if (res)
                    {
                        fillGrid();
                    }

                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("btnAllocate_Click():Exception ----  ", ex.Message);
            }

        }

        #endregion
        #region Asset Installation
        //Tab Asset Installation Click
        protected void btnInstallation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same pattern as the other tabs, for value "3".
            hidtab.Value = "3";//Asset Installation
            lblTabName.Text = btnInstallation.Text;
            fillGrid();
        }

        //Add Button Click to show Asset Installation panel
        protected void btnAddInstallation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ViewState["GridViewRowIndex"] = gr.RowIndex;
            Panel pnlContractDetails = (Panel)gr.FindControl("pnlAssetInstallationDetails");
            pnlContractDetails.Visible = true;
        }
        //Get teh asset for particular Asset Type 
        protected void btnGetInstallationAsset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Dictionary<string, string> dicAsset = new Dictionary<string, string>();
            string classificationValues = string.Empty;
            string assetType = string.Empty;
            string strQuery = string.Empty;
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            // The installation panel lists assets in its own list box, lstInstallation, which is
            // cleared first for the same reason as chkAsset.
            ListBox chkAsset = (ListBox)gr.FindControl("lstInstallation");
            chkAsset.Items.Clear();
            chkAsset.Visible = true;
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                OdbcCommand cmdGetAssets = new OdbcCommand();
                conn.Open();
                strQuery = "select distinct assetmaster.id as Id,assetname as Name from AssetAllocation,assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1"; ;
                if (!string.IsNullOrEmpty(classificationValues))
                {
                    classificationValues = classificationValues.Substring(0, classificationValues.Length - 1);
                    strQuery += " and assetmaster.id in(select assetid from assetdetails  where  classificationvalue in(";
                    string str = classificationValues.Replace("'", "");
                    string[] strClassificationValues = str.Split(',');
                    foreach (string strCls in strClassificationValues)
                    {
                        strQuery += "?,";
                    }
                    strQuery = strQuery.TrimEnd(',');
                    strQuery += ") and assetmaster.assettype = ?)";
                    foreach (string strClsFinal in strClassificationValues)
                    {
                        cmdGetAssets.Parameters.AddWithValue("?", strClsFinal);
                    }
                    cmdGetAssets.Parameters.AddWithValue("?", assetType);
                }
                cmdGetAssets.Connection = conn;
                cmdGetAssets.CommandText = strQuery;
                OdbcDataAdapter dataAdapter = new OdbcDataAdapter(cmdGetAssets);
                // Fill adds a table to the dsAssets DataSet, and Tables[0] is the one walked
                // below. Any error, including a duplicate asset name in Dictionary.Add, is caught
                // and logged.
                dataAdapter.Fill(dsAssets);
                conn.Close();
                foreach (DataRow dr in dsAssets.Tables[0].Rows)
                {
                    chkAsset.Items.Add(dr["Name"].ToString());
                    dicAsset.Add(dr["Name"].ToString(), dr["Id"].ToString());
                }
                Session["dtAsset"] = dsAssets;
            }
            catch (Exception ex)
            {
                export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
            }
        }

        //Asset Installation Click
        protected void btnAssetInstallation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                Button btn = sender as Button;
                //Find The Parent Control (Row) Of The Button
                GridViewRow gr = (GridViewRow)btn.NamingContainer;
                ViewState["GridViewRowIndex"] = gr.RowIndex;
                bool res = false;
                // lblAllocatedid is filled by RowDataBound only when the grid query returns an
                // Allocatedid column, which only the installation tab's query does.
                HiddenField lblAllocatedid = (HiddenField)gr.FindControl("lblAllocatedid");
                strAssetAllocatedId = lblAllocatedid.Value.ToString();
                TextBox txtInstallationDate = (TextBox)gr.FindControl("txtInstallationDate");
                strFromDate = txtInstallationDate.Text;
                OdbcConnection conn = new OdbcConnection(connectionString);
                conn.Open();
                // Stamps the installation date on that one assetallocation row. The installation
                // tab lists only rows whose installeddate is null or empty, so the rebind removes
                // it.
                strQuery = "update assetallocation set installeddate = ? where id = ?";
                OdbcCommand cmdT = new OdbcCommand(strQuery, conn);
                cmdT.Parameters.AddWithValue("?", strFromDate);
                cmdT.Parameters.AddWithValue("?", strAssetAllocatedId);
                int i = cmdT.ExecuteNonQuery();
                conn.Close();
                if (i > 0)
                {
                    res = true;
                }
                if (res)
                {
                    fillGrid();
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("btnAssetInstallation_Click():Exception ----  ", ex.Message);
            }

        }
        #endregion
        #region Asset DeAllocation
        //Tab Asset DeAllocation Click
        protected void btnDeAllocation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            hidtab.Value = "4";//Asset DeAllocation
            lblTabName.Text = btnDeAllocation.Text;
            fillGrid();

        }

        //Add Button Click to show Asset DeAllocation panel
        protected void btnAddDeAllocation_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ViewState["GridViewRowIndex"] = gr.RowIndex;
            Panel pnlContractDetails = (Panel)gr.FindControl("pnlAssetDeAllocationDetails");
            pnlContractDetails.Visible = true;
        }

        //Asset DeAllocation Click
        protected void btnAssetDeAllocate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                Button btn = sender as Button;
                //Find The Parent Control (Row) Of The Button
                GridViewRow gr = (GridViewRow)btn.NamingContainer;
                ViewState["GridViewRowIndex"] = gr.RowIndex;

                // The row's hidden fields act as fallbacks. The de-allocation query gives
                // RowDataBound only assetid and outletid, so the other fields keep their defaults.
                // Non-null columns read from assetallocation below replace them.
                HiddenField lblUserId = (HiddenField)gr.FindControl("lblUserId");
                strAssetAllocatedId = lblUserId.Value.ToString();
                HiddenField hdfAssetId = (HiddenField)gr.FindControl("hdfAssetId");
                strAssetId = hdfAssetId.Value.ToString();
                HiddenField lblCustomerId = (HiddenField)gr.FindControl("lblCustomerId");
                strCustomerId = lblCustomerId.Value.ToString();
                HiddenField hdfAllocatedFromDate = (HiddenField)gr.FindControl("hdfAllocatedFromDate");
                strFromDate = hdfAllocatedFromDate.Value.ToString();

                TextBox txtRemarks = (TextBox)gr.FindControl("txtRemarks");
                strRemarks = txtRemarks.Text;
                HiddenField lblContractId = (HiddenField)gr.FindControl("lblContractId");
                strContractId = lblContractId.Value.ToString();
                HiddenField lblAssetApprovalId = (HiddenField)gr.FindControl("lblAssetApprovalId");
                strAssetApprovalId = lblAssetApprovalId.Value.ToString();
                HiddenField hdfInstalledDate = (HiddenField)gr.FindControl("hdfInstalledDate");
                strInstalledDate = hdfInstalledDate.Value.ToString();
                TextBox txtDeAllocationDate = (TextBox)gr.FindControl("txtDeAllocationDate");
                strDeAllocatedDate = txtDeAllocationDate.Text;

                // Finds the allocation of this asset to the user whose pcustomer row has this
                // customer id, with userid cast to int to match allocatedtoid. Only the first
                // matching row is read.
                strQuery = "select assetid,allocatedtoid,allocatedfromdate,contractid,assetapprovalid,installeddate from assetallocation where assetid = ? and allocatedtoid in(select cast(userid as int) from pcustomer where customerid= ?)";
                cmd = new OdbcCommand();
                cmd.CommandTimeout = 0;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                cmd.Connection = conn;
                cmd.CommandText = strQuery;
                cmd.Parameters.AddWithValue("?", strAssetId);
                cmd.Parameters.AddWithValue("?", strCustomerId);
                dataReader = cmd.ExecuteReader();
                // When no allocation matches, every fallback stays in place and the delete below
                // matches on those values.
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
                bool res = false;
                // A second connection does the writes while the reader stays open on conn. conn is
                // closed in the finally block.
                OdbcConnection con = new OdbcConnection(connectionString);
                // All four values must match for the delete. If any is empty or stale, nothing is
                // deleted, res stays false, and no history is written.
                strQuery = "delete  from  assetallocation where assetid= ? and allocatedtoid= ? and contractid = ? and assetapprovalid = ?";
                con.Open();
                OdbcCommand cmdT = new OdbcCommand(strQuery, con);
                cmdT.CommandTimeout = 0;
                cmdT.Parameters.AddWithValue("?", strAssetId);
                cmdT.Parameters.AddWithValue("?", strAssetAllocatedId);
                cmdT.Parameters.AddWithValue("?", strContractId);
                cmdT.Parameters.AddWithValue("?", strAssetApprovalId);
                int i = cmdT.ExecuteNonQuery();
                if (i > 0)
                {
                    res = true;
                }
                // History and the pwallbay reset happen only after the allocation row is actually
                // deleted.
                if (res)
                {
                    // AllocatedToID is fixed at 0, and AllocatedFromID takes the previous
                    // allocatedtoid. The ten parameters fill AssetID, AllocatedFromID,
                    // AllocatedFromDate, CreatedByID, InsertedByID, DeAllocatedDate, Remarks,
                    // ContractId, AssetApprovalId and InstalledDate in that order.
                    // IsContractExpiry is 0.
                    strQuery = "insert into assetallocationhistory(AssetID,AllocatedToID,AllocatedFromID,AllocatedFromDate,AllocatedToDate,AllocatedDate,CreatedDate,CreatedByID,InsertedDate,InsertedByID,DeAllocatedDate,Remarks,ContractId,AssetApprovalId,InstalledDate,IsContractExpiry) values(?,0,?,?,getdate(),getdate(),getdate(),?,getdate(),?,?,?,?,?,?,0)";
                    cmdT = new OdbcCommand(strQuery, con);
                    cmdT.CommandTimeout = 0;
                    cmdT.Parameters.AddWithValue("?", strAssetId);
                    cmdT.Parameters.AddWithValue("?", strAssetAllocatedId);
                    cmdT.Parameters.AddWithValue("?", strFromDate);
                    // The login id is bound twice, once as CreatedByID and once as InsertedByID.
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    cmdT.Parameters.AddWithValue("?", strDeAllocatedDate);
                    cmdT.Parameters.AddWithValue("?", strRemarks);
                    cmdT.Parameters.AddWithValue("?", strContractId);
                    cmdT.Parameters.AddWithValue("?", strAssetApprovalId);
                    cmdT.Parameters.AddWithValue("?", strInstalledDate);
                    int k = cmdT.ExecuteNonQuery();
                    if (k > 0)
                    {
                        res = true;
                    }

                    // Clears the allocation fields on the asset's pwallbay row, undoing what
                    // btnAllocate_Click copied there.
                    strQuery = "update pwallbay set AllocatedToID=null,AssetAllocatedFromDate = null,customerid = null where assetid = ?";
                    cmdT = new OdbcCommand(strQuery, con);
                    cmdT.Parameters.AddWithValue("?", strAssetId);
                    int j = cmdT.ExecuteNonQuery();
                    if (j > 0)
                    {
                        res = true;
                    }
                }
                con.Close();

                // The de-allocation tab skips asset and user pairs found in
                // assetallocationhistory, so after a successful insert the rebind drops this row.
                if (res)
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
                // Closes the reader's connection whether or not the writes succeeded.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        #endregion
        #region Data Grid Binding for all tabs
        //fillGrid For all tabs, Bind the data grid
        protected void fillGrid()
        {
            // The connection is opened before the try, so a failure to open is not caught here and
            // goes to the calling handler.
            OdbcConnection con = new OdbcConnection(connectionString);
            con.Open();
            try
            {
                OdbcCommand cmdT;
                OdbcDataAdapter adp;
                String strSelectedTab = hidtab.Value.ToString();
                // "0" and "1" both select the contract query. A value outside 0–4 runs no query,
                // leaves the grid as it was and hides divNDF.
                if ((strSelectedTab == "0") || (strSelectedTab == "1"))//Contract
                {
                    lblTabName.Text = btnContract.Text;
                    // Binding null first empties the grid, so if the query throws the grid stays
                    // empty rather than showing another tab's rows.
                    grdApprovedContracts.DataSource = null;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Contract-BeforeQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    cmdT = new OdbcCommand();
                    cmdT.CommandTimeout = 0;
                    strQuery = "select AAM.OutletID,pc.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId  ";
                    // The join with fnGetCustomersonly(?) keeps only outlets whose customer id
                    // that function returns for strLoginId. Only approvals of type 1 or 3 are
                    // listed.
                    strQuery += " from AssetApprovalMaster AAM, usermaster um, pcustomer pc,AreaLevelMaster,(select distinct customerid from fnGetCustomersonly(?)) as validCust where AAM.OutletID=pc.CustomerId and AAM.Type in(1,3) and AAM.ProposerUserID= um.id ";
                    // The single "?" takes the login id. The parameter is added right after the
                    // text that holds the placeholder.
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    // COALESCE turns a null AssetApprovalId into 0. A null inside NOT IN would
                    // otherwise make the comparison unknown and hide every row. Approvals that
                    // already have a contract are left out.
                    strQuery += " and AAM.Id not in (select COALESCE(AssetApprovalId, 0) from Contract) and AreaLevelMaster.AREAID = pc.AREAID and aam.isapproved=1 ";
                    strQuery += " and validCust.customerid=AAM.OutletID";
                    cmdT.CommandText = strQuery;
                    cmdT.Connection = con;
                    adp = new OdbcDataAdapter(cmdT);
                    adp.Fill(dsApproveContract);
                    export.WriteToLog("fillGrid()-Contract-AfterQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    grdApprovedContracts.DataSource = dsApproveContract;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Contract-AfterBind--  " + DateTime.Now.ToString(), strSelectedTab);
                    // The empty-result check is what turns on the divNDF block after binding.
                    if ((dsApproveContract == null ) || (dsApproveContract.Tables[0].Rows.Count == 0))
                    {
                        isDiplayImg = true;
                    }
                    export.WriteToLog("fillGrid()-Contract-End--  " + DateTime.Now.ToString(), strSelectedTab);
                }
                else if (strSelectedTab == "2")//Asset Allocation
                {
                    cmdT = new OdbcCommand();
                    cmdT.CommandTimeout = 0;
                    grdApprovedContracts.DataSource = null;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Allocation-BeforeQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    // Lists contracts on approved type 1 or 3 requests, along with the ContractId
                    // and Userid that btnAllocate_Click reads from hidden fields.
                    strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId ,Contract.id as ContractId,pcustomer.userid as Userid from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,";
                    strQuery += " (select distinct customerid from fnGetCustomersonly(?)) as validCust where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID and aam.isapproved=1 and AAM.Type in(1,3) and AAM.ID = Contract.AssetApprovalId  and  AAM.ProposerUserID= um.id  and cast(cast(pcustomer.userid as int)";
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    // A contract is hidden once assetallocation holds its user id, approval id and
                    // contract id concatenated as text. For example, user 203, approval 8 and
                    // contract 41 give "203841". A contract is also hidden once it appears in
                    // AssetAllocationHistory.
                    strQuery += "  as varchar)+cast(AAM.Id as varchar)+cast(Contract.id as varchar) not in( select cast(allocatedtoid as varchar)+cast(AssetApprovalId as  varchar) +cast(ContractId as varchar) from assetallocation where isnull(allocatedtoid+AssetApprovalId+ContractId,'') <> '') and AAM.OutletID=validCust.customerid and Contract.id not in (select contractid from AssetAllocationHistory where contractid is not null)";
                    cmdT.Connection = con;
                    cmdT.CommandText = strQuery;
                    adp = new OdbcDataAdapter(cmdT);
                    adp.Fill(dsApproveContract);
                    export.WriteToLog("fillGrid()-Allocation-AfterQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    grdApprovedContracts.DataSource = dsApproveContract;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Allocation-AfterBind--  " + DateTime.Now.ToString(), strSelectedTab);
                    if ((dsApproveContract == null ) || (dsApproveContract.Tables[0].Rows.Count == 0))
                    {
                        isDiplayImg = true;
                    }
                    export.WriteToLog("fillGrid()-Allocation-End--  " + DateTime.Now.ToString(), strSelectedTab);
                }
                else if (strSelectedTab == "3")//Asset Installation
                {
                    cmdT = new OdbcCommand();
                    cmdT.CommandTimeout = 0;
                    grdApprovedContracts.DataSource = null;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Installation-BeforeQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    // Returns Allocatedid, the assetallocation row id that
                    // btnAssetInstallation_Click updates.
                    strQuery = "select distinct AAM.OutletID,pcustomer.Party +' (' + CITY +')' as Party,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ProposerRemarks, AAM.Id as AssetApprovalId,assetallocation.id as Allocatedid ";
                    strQuery += " from Contract,usermaster um,pcustomer,AreaLevelMaster,AssetApprovalMaster AAM,assetallocation,(select distinct customerid from fnGetCustomersonly(?)) as validCust  ";
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    // Only allocations whose installeddate is null or empty are shown. The
                    // allocation must point to the customer's user id cast to int.
                    strQuery += " where Contract.customerid=pcustomer.customerid and AreaLevelMaster.AREAID = pcustomer.AREAID  and AAM.Type in(1,3) and aam.isapproved=1 and validCust.customerid = AAM.OutletID and  AAM.ProposerUserID= um.id and assetallocation.allocatedtoid=cast(pcustomer.userid as int) and isnull(installeddate,'') ='' ";
                    // Ties each allocation to the contract made for the same approval, so one
                    // approval can give one row per allocated asset.
                    strQuery += "  and AAM.ID = Contract.AssetApprovalId and assetallocation.ContractId = Contract.Id";
                    cmdT.CommandText = strQuery;
                    cmdT.Connection = con;
                    adp = new OdbcDataAdapter(cmdT);
                    adp.Fill(dsApproveContract);
                    export.WriteToLog("fillGrid()-Installation-AfterQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    grdApprovedContracts.DataSource = dsApproveContract;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-Installation-AfterBind--  " + DateTime.Now.ToString(), strSelectedTab);
                    if ((dsApproveContract == null) || (dsApproveContract.Tables[0].Rows.Count == 0))
                    {
                        isDiplayImg = true;
                    }
                    export.WriteToLog("fillGrid()-Installation-End--  " + DateTime.Now.ToString(), strSelectedTab);
                }
                else if (strSelectedTab == "4")
                {
                    cmdT = new OdbcCommand();
                    cmdT.CommandTimeout = 0;
                    grdApprovedContracts.DataSource = null;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-DeAllocation-BeforeQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    // The de-allocation tab uses type 2 approvals and lists the asset named on the
                    // approval. It joins usermaster on the customer's UserId rather than on the
                    // proposer.
                    strQuery = "select distinct aam.assetid,aam.outletid,pc.party +' (' + CITY +')' as Party,am.AssetName,um.Name,REPLACE(CONVERT(CHAR(15), ProposedDate, 106),' ','-') as  ProposedDate, ";
                    strQuery += " ProposerRemarks  from AssetApprovalMaster aam,pcustomer pc,AreaLevelMaster alm,assetmaster am,usermaster um,(select distinct customerid from fnGetCustomersonly(?)) as validCust   where pc.customerid=aam.outletid and aam.type=2 and  validCust.customerid=aam.outletid and ";
                    cmdT.Parameters.AddWithValue("?", strLoginId);
                    // A pair is hidden once history holds the same asset id and allocatedfromid
                    // concatenated as text. For example, asset 15 and user 203 give "15203".
                    strQuery += " alm.AREAID =pc.AREAID and am.id=aam.assetid and um.id=pc.UserId and  cast(aam.assetid as varchar)+cast(cast(pc.userid as int) as varchar) not in ";
                    strQuery += " (select cast(assetid as varchar)+cast(allocatedfromid as varchar) from assetallocationhistory)   and IsApproved=1";
                    cmdT.CommandText = strQuery;
                    cmdT.Connection = con;
                    adp = new OdbcDataAdapter(cmdT);
                    adp.Fill(dsApproveContract);
                    export.WriteToLog("fillGrid()-DeAllocation-AfterQuery--  " + DateTime.Now.ToString(), strSelectedTab);
                    grdApprovedContracts.DataSource = dsApproveContract;
                    grdApprovedContracts.DataBind();
                    export.WriteToLog("fillGrid()-DeAllocation-AfterBind--  " + DateTime.Now.ToString(), strSelectedTab);
                    if ((dsApproveContract == null ) || (dsApproveContract.Tables[0].Rows.Count == 0))
                    {
                        isDiplayImg = true;
                    }
                    export.WriteToLog("fillGrid()-DeAllocation-End--  " + DateTime.Now.ToString(), strSelectedTab);
                }
                con.Close();
                // divNDF is shown when the chosen tab's query returned no rows and hidden
                // otherwise.
                if (isDiplayImg)
                {
                    divNDF.Style.Add("display", "block");
                }
                else
                {
                    divNDF.Style.Add("display", "none");
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The grid stays emptied, and finally closes the
                // connection.
                export.WriteToLog("FillGrid():Exception ----  ", ex.Message);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        //Get teh asset for particular Asset Type 
        protected void btnGetAsset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string classificationValues = string.Empty;
            string assetType = string.Empty;
            string strQuery = string.Empty;
            Button btn = sender as Button;
            //Find The Parent Control (Row) Of The Button
            GridViewRow gr = (GridViewRow)btn.NamingContainer;
            ListBox chkAsset = (ListBox)gr.FindControl("chkAsset");
            chkAsset.Items.Clear();
            chkAsset.Visible = true;
            DropDownList ddlAssetType = (DropDownList)gr.FindControl("ddlAssetType");
            // The selected asset type is read here, but the asset query below does not filter on
            // it.
            assetType = ddlAssetType.SelectedValue.ToString();
            try
            {
                // Same list as btnAddAllocation_Click: active assets with no AssetAllocation row.
                strQuery = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";
                if (!string.IsNullOrEmpty(classificationValues))
                {
                    classificationValues = classificationValues.Substring(0, classificationValues.Length - 1);
                    strQuery += " and assetmaster.id in(select assetid from assetdetails  where  classificationvalue in(" + classificationValues + ") and assetmaster.assettype='" + assetType.Replace("'", "''") + "')";
                }
                dsAssets = genClass.FillCombo(connectionString, "", strQuery);
                foreach (DataRow dr in dsAssets.Tables[0].Rows)
                {
                    chkAsset.Items.Add(dr["Name"].ToString());
                    // Unlike btnAddAllocation_Click, this map is keyed by id and not stored.
                    // btnAllocate_Click still looks names up in the map saved by the last
                    // btnAddAllocation_Click.
                    dic.Add(dr["Id"].ToString(), dr["Name"].ToString());
                }
                Session["dtAsset"] = dsAssets;
            }
            catch (Exception ex)
            {
                export.WriteToLog("btnGetAsset_Click():Exception ----  ", ex.Message);
            }
        }
        //Bind row details and the tab's add button
        protected void grdApprovedContracts_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // hidtab is read at bind time. Each handler sets hidtab before calling fillGrid, so
            // the button revealed below matches the query just run.
            String strTabType = hidtab.Value.ToString();
            // Header, footer and pager rows carry no DataItem and are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Panel pnlApprovedContracts = (Panel)e.Row.FindControl("pnlApprovedContracts");
                DataRowView drv = e.Row.DataItem as DataRowView;
                Label lblPartyName = (Label)pnlApprovedContracts.FindControl("lblPartyName");
                // Party, Name, ProposedDate, ProposerRemarks and OutletID come from every tab's
                // query. DataRowView lookups ignore case, so the de-allocation tab's "outletid"
                // still matches.
                lblPartyName.Text = drv["Party"].ToString();
                Label lblProposedBy = (Label)pnlApprovedContracts.FindControl("lblProposedBy");
                // ProposedDate is already text, formatted by CONVERT style 106 with spaces
                // replaced by hyphens, so it reads dd-mon-yyyy.
                lblProposedBy.Text = "Proposed By " + drv["Name"].ToString() + " on " + drv["ProposedDate"].ToString();
                Label lblRemark = (Label)pnlApprovedContracts.FindControl("lblRemark");
                lblRemark.Text = "\"" + drv["ProposerRemarks"].ToString() + "\"";
                HiddenField lblCustomerId = (HiddenField)pnlApprovedContracts.FindControl("lblCustomerId");
                lblCustomerId.Value = drv["OutletID"].ToString();
                // Contains makes each hidden field optional. AssetApprovalId comes from tabs 1 to
                // 3, ContractId and Userid only from tab 2, Allocatedid only from tab 3, and
                // assetid only from tab 4.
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
                //for contract
                if ((strTabType == "0") || (strTabType == "1"))
                {
                    Button btnAddContract = (Button)pnlApprovedContracts.FindControl("btnAddContract");
                    btnAddContract.Visible = true;
                }
                else if (strTabType == "2")//for Asset Allocation
                {
                    Button btnAddAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetAllocation");
                    btnAddAllocation.Visible = true;

                }
                else if (strTabType == "3")//for Asset Installation
                {
                    Button btnAddAssetInstallation = (Button)pnlApprovedContracts.FindControl("btnAddAssetInstallation");
                    btnAddAssetInstallation.Visible = true;
                }
                else if (strTabType == "4")//for Asset DeAllocation
                {
                    Button btnAddAssetDeAllocation = (Button)pnlApprovedContracts.FindControl("btnAddAssetDeAllocation");
                    btnAddAssetDeAllocation.Visible = true;
                }
            }
        }
        #endregion

        protected void grdApprovedContracts_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

    }
}
