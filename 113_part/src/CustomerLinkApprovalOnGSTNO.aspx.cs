/*
 * Lets a user review pending customer links from both the CustomerLink and CustomerLog tables and
 * approve them in bulk. A link is pending when its licence number matches a type-4 user's GST
 * number while it still targets a "newparty" customer. On first load Page_Load fills ddlState with
 * either area-level states or branches, depending on the LinkFilter setting, and then
 * FillDistributor fills cmbDistributor for that choice; changing ddlState refills it.
 * btSearch_Click runs FillGrid, which builds one UNION query over both tables under the chosen
 * filters. btnUpdate_Click writes each checked row's customer id back into its source table,
 * audits it and reruns FillGrid.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

public partial class CustomerLinkApprovalOnGSTNO : System.Web.UI.Page
{
    /// <summary>
    /// Scratch SQL text shared by every method; each query is assigned afresh before use, so no
    /// method relies on a value left in it by another.
    /// </summary>
    string strQuery = string.Empty;
    string connectionString = string.Empty;
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, Page_Load Function";
            Session["ErrorPosition"] = "Start of Page_Load";
            // Read outside the IsPostBack check because page fields do not survive between
            // requests; FillGrid uses this field on search and update postbacks.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
                // The pdistributorstate setting holds a sequence number whose LevelName is used as
                // a column name, e.g. a LevelName of Region gives columns Region and RegionID.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string state = genObj.ReturnScaler(connectionString, strQuery);
                // When the lookup yields nothing, ddlState stays unbound, yet FillDistributor
                // still runs below and lists every distributor.
                if (state != String.Empty)
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string LinkFilter = genObj.ReturnScaler(connectionString, strQuery);
                    // An empty or STATE LinkFilter selects state mode and any other value selects
                    // branch mode; FillGrid and FillDistributor repeat this same test, so all
                    // three must agree.
                    if (LinkFilter == string.Empty || LinkFilter == "STATE")
                    {
                        lblState.Text = state + " : ";
                        // The level name is spliced in as the column name, e.g. select distinct
                        // RegionID as ID, Region as NAME; rows with a null ID are left out.
                        strQuery = "select distinct " + state + "ID as ID," + state + " as NAME from AreaLevelMaster where " + state + "ID is not null order by " + state + "";
                        DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        // The prompt item takes index 0, which is why the filters elsewhere apply
                        // only when SelectedIndex > 0.
                        ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + state));
                        Session["strLinkFilter"] = LinkFilter;
                    }
                    else
                    {
                        lblState.Text = "Branch : ";
                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet dsState = genObj.FillCombo(connectionString, "Branch", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Branch"));
                        Session["strLinkFilter"] = "Branch";

                    }
                }
                Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, Page_Load Function";
                Session["ErrorPosition"] = "After State/Branch Fill";
                // FillDistributor reads ddlState, so it must run after ddlState is bound; with the
                // prompt selected it applies no filter.
                FillDistributor();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        FillGrid();
    }

    private void FillGrid()
    {
        string strcustomerquery = string.Empty;
        try
        {
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, btSearch_Click Function";
            Session["ErrorPosition"] = "Start of btSearch_Click";
            // Clearing first means a failing query leaves the grid empty instead of showing the
            // previous results.
            grdData.DataSource = null;
            grdData.DataBind();

            strQuery = "select Name from settings where id='LinkFilter'";
            string LinkFilter = genObj.ReturnScaler(connectionString, strQuery);

            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string state = genObj.ReturnScaler(connectionString, strQuery);

            // First half of the union: unapproved CustomerLink rows (IsLinkUpdated = 0) that still
            // point at a customer whose Party contains newparty, joined to the type-4 UserMaster
            // row whose GSTNumber equals the link's LicenceNo. The literal TableName column tells
            // btnUpdate_Click which table each row came from.
            strQuery = "select 'CustomerLink' as TableName,CustomerLink.Id, CustomerLink.DistributorId,Code,Distributor,CustomerLink.Name,CustomerLink.Address as DistAddress,CustomerLink.LicenceType as DistLicenceType,CustomerLink.LicenceNo,PCustomer.CustomerId,PCustomer.Party,UserMaster.Address,";
            strQuery += " PCustomer.LicenceType,UserMaster.GSTNumber ";
            strQuery += " from CustomerLink, pCustomer,(select * from UserMaster where type=4) as usermaster, pdistributor where ";
            strQuery += "CustomerLink.targetid in (select customerid from pCustomer where party like '%newparty_%') and UserMaster.Id = Pcustomer.UserId and CustomerLink.LicenceNo != '' and PDistributor.distributorid = CustomerLink.DistributorId and CustomerLink.LicenceNo = Usermaster.GSTNumber and IsLinkUpdated = 0";

            if (cmbDistributor.SelectedIndex > 0)
            {
                // Quotes are doubled so the selected value stays inside one SQL string literal;
                // the same is done for every ddlState value below.
                strQuery = strQuery + " and CustomerLink.DistributorId ='" + cmbDistributor.SelectedValue.Replace("'", "''") + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                if (LinkFilter == string.Empty || LinkFilter == "STATE")
                {
                    // In STATE mode the filter column is the level name plus "ID", as in
                    // FillDistributor: it compares against the ID value chosen in ddlState.
                    strQuery = strQuery + " and pdistributor." + state + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "' ";
                }
                else
                {
                    strQuery = strQuery + " and pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "' ";
                }
            }
            // The CustomerLog half is derived textually from the finished CustomerLink query,
            // filters included. This specific replacement must come first: after the general one
            // below the text would read CustomerLog.LicenceNo and no longer match, so
            // CustomerLink.LicenceNo becomes CustomerLog.LicenceNumber only in this order.
            strcustomerquery = strQuery.Replace("CustomerLink.LicenceNo", "CustomerLog.LicenceNumber");
            // This also turns the TableName literal 'CustomerLink' into 'CustomerLog', so each
            // grid row carries its real source table.
            strcustomerquery = strcustomerquery.Replace("CustomerLink", "CustomerLog");
            // UNION matches columns by position, takes column names from the first half and drops
            // duplicate rows; the ORDER BY sorts the combined result.
            strQuery = strQuery + " Union " + strcustomerquery + " order by Distributor,Code";

            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, btSearch_Click Function";
            // Stores the full query text, so it remains in the session if the search fails.
            Session["ErrorPosition"] = "Before Search Query : " + strQuery;
            DataSet dsGrid = genObj.FillCombo(connectionString, "", strQuery);
            grdData.DataSource = dsGrid.Tables[0];
            grdData.DataBind();
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, btSearch_Click Function";
            Session["ErrorPosition"] = "After data bind of Grid";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO.aspx.cs:In btSearch_Click(),FillGrid Function", ex.ToString());
        }
    }
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Rebuilding the distributor list narrows it to the new state or branch and discards
            // the previous distributor choice.
            FillDistributor();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO.aspx.cs:In ddlState_SelectedIndexChanged() Function", ex.ToString());
        }
    }

    private void FillDistributor()
    {
        try
        {
            string strDistributor = string.Empty;
            strDistributor = "select distributorid,distributor from pdistributor ";
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (LinkFilter == string.Empty || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string state = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (state != string.Empty)
                    {
                        // In STATE mode with an empty level name no where clause is added, so all
                        // distributors are listed.
                        strDistributor = strDistributor + " where pdistributor." + state + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                    }
                }
                else
                {
                    strDistributor = strDistributor + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                }
            }
            strDistributor += " order by distributor";
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, FIllDistributor Function";
            Session["ErrorPosition"] = "Before filling dataset :" + strDistributor;
            DataSet dsDistributor = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDistributor);
            cmbDistributor.DataSource = dsDistributor;
            cmbDistributor.DataTextField = "distributor";
            cmbDistributor.DataValueField = "distributorId";
            cmbDistributor.DataBind();
            // The All item takes index 0, matching FillGrid's SelectedIndex > 0 test; its text is
            // the label minus its last two characters, e.g. "Distributor :" gives "All
            // Distributor". A label shorter than two characters makes Substring throw, and the
            // catch below logs it.
            cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, FIllDistributor Function";
            Session["ErrorPosition"] = "After filling dataset ";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO.aspx.cs:In ddlState_SelectedIndexChanged() Function", ex.ToString());
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string strlogmsg = string.Empty;
        // One connection is opened once and shared by every row update in the loop.
        OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        try
        {
            cnn.Open();
            foreach (System.Web.UI.WebControls.DataGridItem dgItem in grdData.Items)
            {
                System.Web.UI.WebControls.CheckBox chkbox = (System.Web.UI.WebControls.CheckBox)dgItem.FindControl("chkbox");

                System.Web.UI.WebControls.Label lblId = (System.Web.UI.WebControls.Label)dgItem.FindControl("lblID");

                System.Web.UI.WebControls.Label lblTableName = (System.Web.UI.WebControls.Label)dgItem.FindControl("lblTableName");

                System.Web.UI.WebControls.Label lblCustId = (System.Web.UI.WebControls.Label)dgItem.FindControl("lblCustomerId");

                strQuery = string.Empty;
                // Only checked rows whose TableName is exactly one of the two source tables get a
                // query; the table name is concatenated into the SQL, and this test limits it to
                // those two names. Since strQuery was reset above, other rows skip execution.
                if (chkbox.Checked == true && (lblTableName.Text == "CustomerLink" || lblTableName.Text == "CustomerLog"))
                {
                    // Setting IsLinkUpdated to 1 takes the row out of FillGrid's IsLinkUpdated = 0
                    // filter, so it disappears from the grid on refresh.
                    strQuery = "update " + lblTableName.Text + " set TargetId=?,IsLinkUpdated ='1' where id=? ";
                    strlogmsg = "After Update Record in " + lblTableName.Text + " With Id =" + lblId.Text + ",set TargetId =" + lblCustId.Text + ",through CustomerLinkApprovalOnGSTNO module";

                }

                // An ODBC error on one row is logged with its query, and the loop goes on to the
                // next row.
                try
                {
                    if (strQuery.Trim() != string.Empty)
                    {
                        OdbcCommand command = new OdbcCommand(strQuery, cnn);
                        // ODBC binds ? markers by position rather than by parameter name, so
                        // TargetId must be added before Id to match the SQL.
                        command.Parameters.AddWithValue("@TargetId", lblCustId.Text);
                        command.Parameters.AddWithValue("@Id", lblId.Text);
                        Session["ErrorPosition"] = "Before Update TargetId in " + lblTableName.Text + ".";

                        command.ExecuteNonQuery();
                        // The audit entry is written only after ExecuteNonQuery returns, so a
                        // failed update is logged but not audited.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], strlogmsg, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        command.Dispose();
                        Session["ErrorPosition"] = "After Update TargetId in " + lblTableName.Text;
                    }
                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("CustomerLinkApprovalOnGSTNO ASPX.CS, btnUpdate_Click Function", ex.ToString() + ", Query: " + strQuery);
                }

            }
            cnn.Close();
            Session["ErrorPosition"] = "After Update TargetId in CustomerLink/CustomerLog(ALL).";
            // Rebinding after the loop shows only the links that are still pending.
            FillGrid();
        }
        catch (OdbcException ex)
        {
            // Reached when, for example, Open fails; then no row is updated and the grid is not
            // refreshed.
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO ASPX.CS, btnUpdate_Click Function", ex.ToString());
        }
    }
}
