/*
 * Runs an asset allocation page with two panels. One panel gives active assets that no one holds
 * to a chosen user. The other takes assets back from a user and records the removal in a history
 * table. Page_Load fills the asset type and user group drop-downs once, and picking a group sets
 * the context keys of the user autocomplete extenders. The chosen user ids are read from hidden
 * fields. btnGetAsset_Click loads free assets into a paged grid and keeps a copy in Session for
 * paging. btnAllocate_Click passes the checked rows to updateAssetAllocation, and
 * btnDeAllocate_Click archives and deletes a user's rows, each inside its own ODBC transaction,
 * with every spliced value passed through SqlText.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

#region NameSpaces (User Defined)
using System.Runtime.InteropServices;
using AjaxControlToolkit;
#endregion NameSpaces (User Defined)

#region User Defined Class

#region Class
public partial class AssetAllocation : System.Web.UI.Page
{
    /// <summary>
    /// Supplies FillCombo, whose result is bound as a DataSet and read through Tables[0], and
    /// ReturnScaler, whose single value comes back as a string.
    /// </summary>
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Used for WriteToLog in every catch block of the page.
    /// </summary>
    private Export export = new Export();
    /// <summary>
    /// Set again from Session on each request in Page_Load. It is the creator id written into
    /// inserts and the root passed to fnGetUserChildren.
    /// </summary>
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Read once when the page object is built. Several methods read the same AppSettings key
    /// directly, so both paths point at the same database.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// A new page object is built for each request, so this holds data only within one request.
    /// Grid paging reads Session["dtAsset"] instead.
    /// </summary>
    DataSet dsAssets = new DataSet();
    DataTable dtCriteraList = new DataTable();

    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection oConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // The (string) casts give null when a Session key is missing. SqlText passes null through,
        // and string concatenation turns it into empty text in the SQL.
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];

        // The lists are bound only on the first request, so postbacks keep the user's current
        // selections instead of rebinding over them.
        if (!Page.IsPostBack)
        {
            // get asset type

            ddlAssetType.DataSource =  genClass.FillCombo(connectionString,"","select distinct subgroupmaster.id,subgroupmaster.Name from subgroupmaster,assettypeclassificationmapping where groupid='AssetType' and assettypeclassificationmapping.AssetTypeId=subgroupmaster.Id order by name");
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataValueField = "Id";
            ddlAssetType.DataBind();
            // The placeholder is added only when two or more types exist. With a single type, that
            // type stays selected by default.
            if (ddlAssetType.Items.Count > 1)
            {
                ListItem lstItem = new ListItem("Select AssetType", "");
                ddlAssetType.Items.Insert(0, lstItem);
            }
            // get allocation users
            ddlAllocationFor.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType order by UserGroup");
            ddlAllocationFor.DataTextField = "UserGroup";
            ddlAllocationFor.DataValueField = "UserGroup";
            ddlAllocationFor.DataBind();
            ListItem lstUser = new ListItem("Select User Type", "");
            ddlAllocationFor.Items.Insert(0, lstUser);

            // get de-allocation users

            ddlUserType.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType order by UserGroup");
            ddlUserType.DataTextField = "UserGroup";
            ddlUserType.DataValueField = "UserGroup";
            ddlUserType.DataBind();
            ListItem lstUserType = new ListItem("Select User Type", "");
            ddlUserType.Items.Insert(0, lstUserType);
            // Called with nulls because setInitialValues ignores its arguments.
            setInitialValues(null, null);
        }
    }
    #endregion Page Events

    #region cmbAssetType_SelectedIndexChanged
    protected void ddlAssetType_SelectedIndexChanged(object sender, EventArgs e)
    {
       
        }
        #endregion cmbAssetType_SelectedIndexChanged
   

    #region ddlAllocationFor_SelectedIndexChanged
    /// <summary>
    /// Runs when a user group is picked for allocation. It sets up the autocomplete context for
    /// that group and clears any user already chosen in either panel.
    /// </summary>
    protected void ddlAllocationFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strquery = string.Empty;
        DataSet dsAssignedTo = new DataSet();
        string strAssignedTo = string.Empty;
        string strFilterByPatientQuery = string.Empty;

        lblMessage.Style.Add("visibility", "hidden");

        strAssignedTo = ddlAllocationFor.SelectedValue;
        // Narrows the user lists to users who currently hold at least one allocation row.
        strFilterByPatientQuery = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";

        try
        {
            // check userid 2
            strquery = "select count(id) from UserType where UserGroup='" + SqlText(strAssignedTo) + "' and id =2";
            string strAllocationCount = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strquery);
            Session["AllocationUserCount"] = strAllocationCount;

            // A group without type 2 lists all users of its types. A group with type 2 lists the
            // logged-in user's children from fnGetUserChildren, united with users of the group's
            // other types (id <> 2).
            if(strAllocationCount=="0")
            {
            strquery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + SqlText(strAssignedTo) + "')";
            if (!string.IsNullOrEmpty(strFilterByPatientQuery))
            {
                strquery += strFilterByPatientQuery;
            }
             
            }
            else
            {
            
            strquery = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + SqlText(strLoginId) + "')) ";
            if (!string.IsNullOrEmpty(strFilterByPatientQuery))
            {
                strquery += strFilterByPatientQuery;
            }
            // The filter is appended after each SELECT of the union, so both halves are
            // restricted, not just the last one.
            strquery = strquery + " union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + SqlText(strAssignedTo) + "' and id <> 2) ";
            if (!string.IsNullOrEmpty(strFilterByPatientQuery))
            {
                strquery += strFilterByPatientQuery;
            }

            }

            // In the union case, ORDER BY sorts the combined result of both SELECTs.
            strquery += "order by Name";            
            
            // The two extenders get different context keys. The allocation one gets the group
            // alone; the de-allocation one gets the group joined to the filter text by an
            // underscore.
            aceCname.ContextKey = strAssignedTo;
            // Clearing the text and hidden id forces a fresh pick, so an id chosen under another
            // group cannot be submitted.
            txtUser.Text = string.Empty;
            hdfUserId.Value = string.Empty;

            dsAssignedTo = genClass.FillCombo(connectionString, "", strquery);
            aceDeAllocateUser.ContextKey = strAssignedTo + "_" + strFilterByPatientQuery;
            dsAssignedTo = genClass.FillCombo(connectionString, "", strquery);
            txtDeAllocateUser.Text = string.Empty;
            hdnDeAllocateUserId.Value = string.Empty;
            // Clears the previous user's asset options in the de-allocation panel.
            chkDeAllocationAsset.Items.Clear();
        }
        catch (Exception strException)
        {
            // Errors are only logged, and the page shows no message for them.
            export.WriteToLog("ddlAllocationFor_SelectedIndexChanged():Exception ----  ", strException.Message);
        }
    }
    #endregion ddlAllocationFor_SelectedIndexChanged
    #region ddlDeAllocationUser_SelectedIndexChanged
    /// <summary>
    /// Lists the assets held by the user in hdnDeAllocateUserId as options of chkDeAllocationAsset.
    /// That control is a RadioButtonList, so only one asset can be chosen at a time.
    /// </summary>
    protected void ddlDeAllocationUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strAssets = string.Empty;
        string strUserId = string.Empty;
        lblMessage.Style.Add("visibility", "hidden");
        try
        {
            strUserId = hdnDeAllocateUserId.Value.ToString();
            strAssets = "select AssetId as id,AssetName as name from assetallocation,assetmaster where assetmaster.id=assetallocation.assetid and assetallocation.allocatedtoid='" + SqlText(strUserId) + "'";
            dsAssets = genClass.FillCombo(connectionString, "", strAssets);
            chkDeAllocationAsset.DataSource = dsAssets;
            chkDeAllocationAsset.DataTextField = "Name";
            chkDeAllocationAsset.DataValueField = "id";
            chkDeAllocationAsset.DataBind();
            // An empty result is reported on lblMessage, the allocation panel's label, not on
            // lblDeAllocateMessage.
            if (dsAssets.Tables[0].Rows.Count == 0)
            {
                lblMessage.Style.Add("visibility", "visible");
                lblMessage.Text = "No assets available for selected classification..";
                lblMessage.Style.Add("color", "red");
            }
        }
        catch (Exception strException)
        {
            export.WriteToLog("ddlDeAllocationUser_SelectedIndexChanged():Exception ----  ", strException.Message);
        }
    }
    #endregion ddlDeAllocationUser_SelectedIndexChanged
    #region btnGetAsset_Click
    /// <summary>
    /// Lists every active asset with no row in AssetAllocation. The ddlAssetType selection is not
    /// part of the query, and the result is bound to both the list box and the grid.
    /// </summary>
    protected void btnGetAsset_Click(object sender, EventArgs e)
    {

        string strAssets = string.Empty;
       
        try
        {
            strAssets = "select distinct assetmaster.id as Id,assetname as Name from assetmaster where assetmaster.id not in (select AssetID from AssetAllocation) and assetmaster.isactive=1";

            dsAssets = genClass.FillCombo(connectionString, "", strAssets);
            chkAsset.DataSource = dsAssets;
            chkAsset.DataTextField = "Name";
            chkAsset.DataValueField = "id";
            chkAsset.DataBind();
            gvAssetInfo.DataSource = dsAssets;
            gvAssetInfo.DataBind();
            // The copy in Session lets gvAssetInfo_PageIndexChanging rebind without re-querying.
            // It is refreshed only when this handler runs again.
            Session["dtAsset"] = dsAssets;
            if (dsAssets.Tables[0].Rows.Count == 0)
            {
                lblMessage.Style.Add("visibility", "visible");
                lblMessage.Text = "No assets available for selected classification..";
                lblMessage.Style.Add("color", "red");
            }
        }
        catch (Exception strException)
        {
            export.WriteToLog("btnGetAsset_Click():Exception ----  ", strException.Message);
        }
    }
    #endregion btnGetAsset_Click
    #region btnAllocate_Click
    /// <summary>
    /// Gives the checked assets to the user id held in hdfUserId, starting from the date typed in
    /// txtFromDate.
    /// </summary>
    protected void btnAllocate_Click(object sender, EventArgs e)
    {
        string strAssets = string.Empty;
        string strAllocateFromId = string.Empty;
        string strAllocatedToId = string.Empty;
        string strAllocationFrmDate = string.Empty;

        try
        {
            strAllocatedToId = hdfUserId.Value;
            strAllocationFrmDate = txtFromDate.Text.ToString();

            // Checks run in this order: user, then date, then at least one checked asset. Only the
            // first failing check's message is shown.
            if (string.IsNullOrEmpty(strAllocatedToId))
            {
                lblMessage.Style.Add("visibility", "visible");
                lblMessage.Text = "Please select user..";
                lblMessage.Style.Add("color", "red");
            }
            else if (string.IsNullOrEmpty(strAllocationFrmDate))
            {
                lblMessage.Style.Add("visibility", "visible");
                lblMessage.Text = "Please select asset allocation from date..";
                lblMessage.Style.Add("color", "red");
            }
            else
            {
                // The array is sized to the rows on the current grid page, and checked ids are
                // packed at the front. For example, 10 rows with rows 2 and 7 checked give {id2,
                // id7, null x8} and i = 2; updateAssetAllocation skips the nulls.
                string[] strAssetText = new string[gvAssetInfo.Rows.Count];
                int i = 0;

                // get asset ids

                foreach (GridViewRow gvRow in gvAssetInfo.Rows)
                {
                    // The names chkIsSelect and hfId must match the grid template. If a control is
                    // missing, the as-cast yields null, .Checked throws, and the catch below shows
                    // the failure message.
                    CheckBox chkSelectedAsset = gvRow.FindControl("chkIsSelect") as CheckBox;                    
                    HiddenField hfAssetId = gvRow.FindControl("hfId") as HiddenField;

                    if (chkSelectedAsset.Checked)
                    {
                        strAssetText[i] = hfAssetId.Value;
                        i++;
                    }                  
                }
           
              

                if (i == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Please select asset..";
                    lblMessage.Style.Add("color", "red");
                }
                else
                {

                    // An empty allocateFromId makes updateAssetAllocation take each asset's
                    // current holder from the database. The null date and remarks become empty
                    // strings in any history row.
                    updateAssetAllocation("", strAllocatedToId, strAllocationFrmDate, strAssetText,null,null);
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Asset allocated successfully..";
                    lblMessage.Style.Add("color", "green");
                    // Running the asset query again refreshes the grid and its Session copy, so
                    // the just-allocated assets drop out of the list.
                    btnGetAsset_Click(null, null);
                    // Index 0 is the "Select User Type" placeholder.
                    ddlAllocationFor.SelectedIndex = 0;
                    txtFromDate.Text = string.Empty;
                    txtUser.Text = string.Empty;
                    aceCname.ContextKey = string.Empty;
                }
            }
        }
        catch (Exception strException)
        {
            // updateAssetAllocation rolls back and rethrows. By the time this message shows, no
            // asset from that call has been allocated.
            export.WriteToLog("btnAllocate_Click():Exception ----  ", strException.Message);
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Asset could not be allocated..";
            lblMessage.Style.Add("color", "red");
        }
    }
    #endregion btnAllocate_Click
    #region btnDeAllocate_Click
    /// <summary>
    /// For each selected asset, copies the user's allocation row into assetallocationhistory and
    /// then deletes it. All of this happens in one transaction.
    /// </summary>
    protected void btnDeAllocate_Click(object sender, EventArgs e)
    {
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction txn = null;
        OdbcDataReader reader;

        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string strSqlquery = string.Empty;
        string strUserId = string.Empty;
        string strDeallocatefrmId = string.Empty;
        string strDeallocateToId = string.Empty;
        string strAssetId = string.Empty;
        string strAllocationFrmDate = string.Empty;
        string strAssignedfrom = string.Empty;
        string strAsigneddate = string.Empty;
        string strcreatedby = string.Empty;
        string strDeAllocatedDate = string.Empty;
        string strRemarks = string.Empty;
        strUserId=hdnDeAllocateUserId.Value.ToString();
        strDeAllocatedDate = txtDeAllocatedDate.Text.ToString();
        strRemarks = txtRemarks.Text.ToString();

        try
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            myConnection.Open();
            // The transaction starts before validation. If validation fails, nothing runs and
            // nothing is committed, and finally closes the connection.
            txn = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
            myCommand.Connection = myConnection;
            myCommand.Transaction = txn;
            if (string.IsNullOrEmpty(strUserId))
            {
                lblDeAllocateMessage.Style.Add("visibility", "visible");
                lblDeAllocateMessage.Text = "Please select user..";
                lblDeAllocateMessage.Style.Add("color", "red");
            }
            else
            {

                 // The source is a RadioButtonList, so at most one item is selected. i ends at 0
                 // or 1, and at most one slot of the array is filled.
                 string[] strAssetText = new string[chkDeAllocationAsset.Items.Count];
                int i = 0;
                strDeallocateToId = hdnDeAllocateUserId.Value.ToString();
                foreach (ListItem item in chkDeAllocationAsset.Items)
                {
                    if (item.Selected)
                    {
                        strAssetText[i] = item.Value;
                        i++;
                    }
                
                }
                if (i == 0)
                {
                    lblDeAllocateMessage.Style.Add("visibility", "visible");
                    lblDeAllocateMessage.Text = "Please select asset..";
                    lblDeAllocateMessage.Style.Add("color", "red");
                }
                else
                {
                    for (int j = 0; j < strAssetText.Length; j++)
                    {
                        if (strAssetText[j] != null)
                        {
                            strAssetId = strAssetText[j];



                            // Reads the row for this asset and user pair. The reader is closed
                            // before the same command and connection run the insert.
                            myCommand.CommandText = "select AllocatedToId,AllocatedFromDate,CreatedDate,CreatedById from assetallocation where assetid='" + SqlText(strAssetId) + "' and allocatedToId='" + SqlText(strDeallocateToId) + "'";
                            reader = myCommand.ExecuteReader();
                            if (reader.Read())
                            {
                                if (reader["AllocatedToId"] != System.DBNull.Value)
                                    strDeallocatefrmId = reader["AllocatedToId"].ToString();
                                if (reader["AllocatedFromDate"] != System.DBNull.Value)
                                    strAssignedfrom = reader["AllocatedFromDate"].ToString();
                                if (reader["CreatedDate"] != System.DBNull.Value)
                                    strAsigneddate = reader["CreatedDate"].ToString();
                                if (reader["CreatedById"] != System.DBNull.Value)
                                    strcreatedby = reader["CreatedById"].ToString();
                            }
                            reader.Close();

                            // The values are positional, so they must follow the column order of
                            // assetallocationhistory. The second value is left empty, whereas
                            // updateAssetAllocation puts the new holder there; the third is this
                            // user as the previous holder, followed by the old row's dates,
                            // creator, the current login, the de-allocation date text and the
                            // remarks.
                            strSqlquery = "insert into assetallocationhistory values('" + SqlText(strAssetId) + "','','" + SqlText(strDeallocateToId) + "','" + SqlText(strAssignedfrom) + "',getdate(),getdate(),'" + SqlText(strAsigneddate) + "','" + SqlText(strcreatedby) + "',getdate(),'" + SqlText(strLoginId) + "','" + SqlText(strDeAllocatedDate) + "','" + SqlText(strRemarks) + "')";
                            myCommand.CommandText = strSqlquery;
                            // In ADO.NET a CommandTimeout of 0 means the statement has no time
                            // limit.
                            myCommand.CommandTimeout = 0;
                            myCommand.ExecuteNonQuery();

                            // The delete comes after the history insert, so the row's data is
                            // already archived when it is removed.
                            strSqlquery = "delete from assetallocation where assetid='" + SqlText(strAssetId) + "' and allocatedToId='" + SqlText(strDeallocateToId) + "'";

                            myCommand.CommandText = strSqlquery;
                            myCommand.CommandTimeout = 0;
                            myCommand.ExecuteNonQuery();
                        }
                    }
                    // There is one commit after the loop. An exception on any asset rolls back
                    // every insert and delete made here.
                    txn.Commit();
                    lblDeAllocateMessage.Style.Add("visibility", "visible");
                    lblDeAllocateMessage.Text = "Asset De-Allocated successfully..";
                    lblDeAllocateMessage.Style.Add("color", "green");
                    txtDeAllocatedDate.Text = string.Empty;
                    txtRemarks.Text = string.Empty;
                    ddlUserType.SelectedIndex = 0;
                    txtDeAllocateUser.Text = string.Empty;
                    aceDeAllocateUser.ContextKey = string.Empty;
                    chkDeAllocationAsset.Items.Clear();
                    
                    if (myConnection.State == ConnectionState.Open)
                    {
                        myConnection.Close();
                    }
                }
            }
        }
        catch (Exception strException)
        {
            // txn is still null if opening the connection or beginning the transaction failed, so
            // there is nothing to roll back.
            if (txn != null)
            {
                txn.Rollback();
            }
            export.WriteToLog("btnDeAllocate_Click():Exception ----  ", strException.Message);
        }
        finally
        {
            // Runs on every path, including the validation exits that never commit.
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }

    }
    #endregion btnDeAllocate_Click
    #region setInitialValues
    /// <summary>
    /// Clears the chosen users in both panels and the de-allocation inputs. sender and e are
    /// ignored, which lets Page_Load call it with nulls.
    /// </summary>
    protected void setInitialValues(object sender, EventArgs e)
    {
        //Allocation
        txtUser.Text = string.Empty;
        // De-Allocation
        txtDeAllocateUser.Text = string.Empty;
        hdfUserId.Value = string.Empty;
        hdnDeAllocateUserId.Value = string.Empty;
        txtDeAllocatedDate.Text = string.Empty;
        txtRemarks.Text = string.Empty;
    }
    #endregion setInitialValues
    #region updateAssetAllocation
    /// <summary>
    /// Moves each non-null asset id in assetArr to allocatedToId inside one transaction, archiving
    /// and deleting any previous holder's row. assetArr itself must not be null. On error it rolls
    /// back, logs and rethrows.
    /// </summary>
    protected void updateAssetAllocation(string allocateFromId, string allocatedToId, string strAllocationFrmDate, string[] assetArr, string deAllocatedDate, string Remarks)
    {
        OdbcCommand myCommand = new OdbcCommand();
        OdbcTransaction txn = null;
        OdbcDataReader reader;

        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string strSqlquery = string.Empty;
        string strAssetId = string.Empty;
        string strDonor_NGO_RecordId = string.Empty;
        string strDeallocateFromId = string.Empty;
        string strAssignedfrom = string.Empty;
        string strAsigneddate = string.Empty;
        string strcreatedby = string.Empty;
        bool flag = false;
       

        try
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            myConnection.Open();
            txn = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
            myCommand.Connection = myConnection;
            myCommand.Transaction = txn;
            // An empty date becomes DateTime.Now.ToString(), whose text format follows the
            // server's current culture.
            if (string.IsNullOrEmpty(strAllocationFrmDate))
            {
                strAllocationFrmDate = DateTime.Now.ToString();
            }
            for (int i = 0; i < assetArr.Length; i++)
            {
                if (assetArr[i] != null)
                {
                    strAssetId = assetArr[i];


                    // get existing asset allocation
                    myCommand.CommandText = "select AllocatedToId,AllocatedFromDate,CreatedDate,CreatedById from assetallocation where assetid='" + SqlText(strAssetId) + "'";
                    reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        flag = true;
                        if (reader["AllocatedToId"] != System.DBNull.Value)
                            strDeallocateFromId = reader["AllocatedToId"].ToString();
                        if (reader["AllocatedFromDate"] != System.DBNull.Value)
                            strAssignedfrom = reader["AllocatedFromDate"].ToString();
                        if (reader["CreatedDate"] != System.DBNull.Value)
                            strAsigneddate = reader["CreatedDate"].ToString();
                        if (reader["CreatedById"] != System.DBNull.Value)
                            strcreatedby = reader["CreatedById"].ToString();
                    }
                    reader.Close();


                    // Example: asset A1 is held by U5 and is being given to U9 with an empty
                    // allocateFromId. flag becomes true and allocateFromId becomes U5; then
                    // (A1,U9,...) is inserted, history gets (A1,U9,U5,...), and the U5 row is
                    // deleted. A free asset A2 leaves flag false and gets only the insert.
                    if (string.IsNullOrEmpty(allocateFromId))
                    {
                        allocateFromId = strDeallocateFromId;
                    }




                    // The values are positional, so they must follow the column order of
                    // assetallocation. strLoginId is recorded as the creator.
                    strSqlquery = "insert into assetallocation values('" + SqlText(strAssetId) + "','" + SqlText(allocatedToId) + "','" + SqlText(strAllocationFrmDate) + "',getdate(),getdate(),'" + SqlText(strLoginId) + "')";
                    myCommand.CommandText = strSqlquery;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();


                    if (flag)
                    {

                        strSqlquery = "insert into assetallocationhistory values('" + SqlText(strAssetId) + "','" + SqlText(allocatedToId) + "','" + SqlText(allocateFromId) + "','" + SqlText(strAssignedfrom) + "',getdate(),getdate(),'" + SqlText(strAsigneddate) + "','" + SqlText(strcreatedby) + "',getdate(),'" + SqlText(strLoginId) + "','" + SqlText(deAllocatedDate) + "','" + SqlText(Remarks) + "')";
                        myCommand.CommandText = strSqlquery;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();

                        // The delete is filtered by the previous holder, so the row just inserted
                        // for allocatedToId stays whenever the two ids differ.
                        strSqlquery = "delete from assetallocation where assetid='" + SqlText(strAssetId) + "' and allocatedToId='" + SqlText(allocateFromId) + "'";

                        myCommand.CommandText = strSqlquery;
                        myCommand.CommandTimeout = 0;
                        myCommand.ExecuteNonQuery();
                    }
                    // Resets all per-asset state, including the caller's allocateFromId, so each
                    // later asset's previous holder comes only from its own lookup and no values
                    // carry over into its history row.
                    allocateFromId = string.Empty; ;
                    strDeallocateFromId = string.Empty;
                    strAssignedfrom = string.Empty;
                    strAsigneddate = string.Empty;
                    strcreatedby = string.Empty;
                    flag = false;
                }
            }
            // There is one commit for all assets. A failure on any of them rolls back the whole
            // batch in the catch.
            txn.Commit();
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        catch (Exception strException)
        {
            if (txn != null)
            {
                txn.Rollback();
            }
            export.WriteToLog("updateAssetAllocation():Exception ----  ", strException.Message);
            // Rethrowing lets btnAllocate_Click show its failure message.
            throw;
        }

    }
    #endregion updateAssetAllocation
    #region resetValues
    /// <summary>
    /// Resets both panels and is called when switching to the de-allocation panel. Index 0 is the
    /// placeholder in both user lists, but in ddlAssetType only when more than one type was loaded.
    /// </summary>
    protected void resetValues()
    {
        ddlAssetType.SelectedIndex = 0;
        ddlAllocationFor.SelectedIndex = 0;
        txtFromDate.Text = string.Empty;
        chkAsset.Items.Clear();
        txtUser.Text = string.Empty;
        txtDeAllocateUser.Text = string.Empty;
        hdfUserId.Value = string.Empty;
        hdnDeAllocateUserId.Value = string.Empty;
        ddlUserType.SelectedIndex = 0;
        chkDeAllocationAsset.Items.Clear();
        txtDeAllocatedDate.Text = string.Empty;
        txtRemarks.Text = string.Empty;
        // Hides both message labels, so messages from an earlier action do not carry over.
        lblMessage.Style.Add("visibility", "hidden");
        lblDeAllocateMessage.Style.Add("visibility", "hidden");
    }
    #endregion resetValues

    #region Search_Click
    /// <summary>
    /// Runs the same asset query as ddlDeAllocationUser_SelectedIndexChanged but without a
    /// try/catch, so a database error propagates to the page.
    /// </summary>
    public void btnCust_Search_Click(Object sender, System.Web.UI.ImageClickEventArgs e)
    {
        string strAssets = string.Empty;
        string strUserId = string.Empty;
        strUserId = hdnDeAllocateUserId.Value.ToString();
        strAssets = "select AssetId as id,AssetName as name from assetallocation,assetmaster where assetmaster.id=assetallocation.assetid and assetallocation.allocatedtoid='" + SqlText(strUserId) + "'";
        dsAssets = genClass.FillCombo(connectionString, "", strAssets);
        chkDeAllocationAsset.DataSource = dsAssets;
        chkDeAllocationAsset.DataTextField = "Name";
        chkDeAllocationAsset.DataValueField = "id";
        chkDeAllocationAsset.DataBind();
        if (dsAssets.Tables[0].Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "No assets available for selected classification..";
            lblMessage.Style.Add("color", "red");
        }
    }
    #endregion Search_Click
    #region LinkButton1_Click
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
       
    }
    #endregion LinkButton1_Click

    #region  BTN event
    /// <summary>
    /// Shows the allocation sections and hides de-allocation. hidtab records the active panel
    /// across postbacks, and inputs are not reset here.
    /// </summary>
    protected void btnAllocation_Click(object sender, EventArgs e)
    {
        
        hidtab.Value = "1";
        idAllocation.Visible = true;
        idUser.Visible = true;
        idAssetInfo.Visible = true;
        idDeAllocation.Visible = false;
    }
    /// <summary>
    /// Shows only the de-allocation section and clears both panels through resetValues.
    /// </summary>
    protected void btnDeAllocation_Click(object sender, EventArgs e)
    {
        hidtab.Value = "2";
        idDeAllocation.Visible = true;
        idAllocation.Visible = false;
        idAssetInfo.Visible = false;
        idUser.Visible = false;
        resetValues();
    }
    #endregion  BTN event

    #region IsSelectAll_CheckedChanged
    /// <summary>
    /// Copies the header checkbox's state to every row checkbox. gvAssetInfo.Rows holds only the
    /// current page, so rows on other pages are untouched.
    /// </summary>
    protected void IsSelectAll_CheckedChanged(object sender, EventArgs e)
    {
        //Find the checkbox control in header.
        CheckBox chkAll = (CheckBox)gvAssetInfo.HeaderRow.FindControl("IsSelectAll");
        CheckBox chkCity;
        //Loop through the GridView rows
        if (chkAll.Checked == true)
        {
            foreach (GridViewRow row in gvAssetInfo.Rows)
            {
                chkCity = row.FindControl("chkIsSelect") as CheckBox;
                chkCity.Checked = true;
            }
        }
        else
        {
            foreach (GridViewRow row in gvAssetInfo.Rows)
            {
                //Find the CheckBox control in current Row.
                chkCity = row.FindControl("chkIsSelect") as CheckBox;
                chkCity.Checked = false;
            }
        }
       
    }
    #endregion IsSelectAll_CheckedChanged
    #region gvAssetInfo_PageIndexChanging
    /// <summary>
    /// Rebinds the new page from the Session snapshot. If the snapshot is missing, the index
    /// changes but the grid is not rebound. Rebinding rebuilds the row checkboxes, so ticks do not
    /// survive a page change.
    /// </summary>
    protected void gvAssetInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        
        gvAssetInfo.PageIndex = e.NewPageIndex;
        DataSet copia = new DataSet();
        
        if (Session["dtAsset"] != null)
        {
            copia = (DataSet)Session["dtAsset"];
            gvAssetInfo.DataSource = copia;
            gvAssetInfo.DataBind();
        }

        
    }
    #endregion gvAssetInfo_PageIndexChanging

    #region SqlText
    /// <summary>
    /// Doubles single quotes, so it's becomes it''s inside a quoted SQL literal. Null returns null,
    /// which concatenation renders as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion SqlText
    
}
#endregion Class
#endregion User Defined Class
