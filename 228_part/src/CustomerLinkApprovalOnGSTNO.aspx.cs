/*
 * Lets a user review customer links whose target is still a placeholder party and whose licence
 * number equals a registered customer's GST number, and approve them in bulk. On first load
 * Page_Load fills a state or branch list, chosen by the LinkFilter setting, and then the
 * distributor list. Changing the state or branch refills the distributors. Search runs FillGrid,
 * which unions matching rows from CustomerLink and CustomerLog, each tagged with its table name.
 * Update re-points each ticked row at the matched customer, flags it so it leaves the result,
 * writes an audit entry, then reruns the search.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.Web.UI.WebControls;

public partial class CustomerLinkApprovalOnGSTNO : System.Web.UI.Page
{
    /// <summary>
    /// Shared scratch text for the query being built; each method that uses it assigns it before
    /// reading it.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Set in Page_Load on every request, so FillGrid can read it on postbacks because Page_Load
    /// runs before the button handlers; FillDistributor and btnUpdate_Click read the setting
    /// directly instead.
    /// </summary>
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

            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            if (!this.Page.IsPostBack)
            {

                // The stored level name doubles as a column prefix, so a level named X gives
                // columns X and XID in AreaLevelMaster and XID in pdistributor.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string PStateLevelName = genObj.ReturnScaler(connectionString, strQuery);

                // With no level name the state/branch list stays empty and strLinkFilter is not
                // stored, but the distributor list is still filled below.
                if (PStateLevelName != "")
                {
                    //Fill atate
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string strFilter = genObj.ReturnScaler(connectionString, strQuery);

                    // An empty LinkFilter or "STATE" lists areas of that level, and any other
                    // value lists branches; FillGrid and FillDistributor repeat this test so the
                    // selected value is matched against the same kind of column.
                    if (strFilter == "" || strFilter == "STATE")
                    {
                        lblState.Text = PStateLevelName + " : ";

                        strQuery = "select distinct " + PStateLevelName + "ID as ID," + PStateLevelName + " as NAME from AreaLevelMaster where " + PStateLevelName + "ID is not null order by " + PStateLevelName;
                        DataSet objDataSet = genObj.FillCombo(connectionString, "State", strQuery);
                        ddlState.DataSource = objDataSet;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        // The prompt item sits at index 0, which is why the other methods treat
                        // SelectedIndex > 0 as a real choice.
                        ddlState.Items.Insert(0, new ListItem("Select " + PStateLevelName));
                        Session["strLinkFilter"] = strFilter;
                    }
                    else
                    {
                        lblState.Text = "Branch : ";
                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet objDataSet = genObj.FillCombo(connectionString, "Branch", strQuery);

                        ddlState.DataSource = objDataSet;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new ListItem("Select Branch"));
                        Session["strLinkFilter"] = "Branch";
                    }
                }

                //Fill Distributor
                Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, Page_Load Function";
                Session["ErrorPosition"] = "After State/Branch Fill";

                // Runs with no state selected on first load, so every distributor is listed.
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
        string strQuery2 = string.Empty;
        try
        {
            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, btSearch_Click Function";
            Session["ErrorPosition"] = "Start of btSearch_Click";

            // Clearing the grid first means a failed query leaves it empty rather than showing the
            // previous result.
            grdData.DataSource = null;
            grdData.DataBind();

            strQuery = "select Name from settings where id='LinkFilter'";
            string strFilter = genObj.ReturnScaler(connectionString, strQuery);

            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string PStateLevelName = genObj.ReturnScaler(connectionString, strQuery);

            strQuery = "select 'CustomerLink' as TableName,CustomerLink.Id, CustomerLink.DistributorId,Code,Distributor,CustomerLink.Name,CustomerLink.Address as DistAddress,CustomerLink.LicenceType as DistLicenceType,CustomerLink.LicenceNo,PCustomer.CustomerId,PCustomer.Party,UserMaster.Address,";

            strQuery = strQuery + " PCustomer.LicenceType,UserMaster.GSTNumber ";
            strQuery = strQuery + " from CustomerLink, pCustomer,(select * from UserMaster where type=4) as usermaster, pdistributor where ";

            // A row qualifies when the link still targets a customer whose party matches
            // '%newparty_%', its licence number is non-empty and equals the GST number of a type 4
            // user tied to a customer, and IsLinkUpdated is 0; approved rows drop out through that
            // last test.
            strQuery = strQuery + "CustomerLink.targetid in (select customerid from pCustomer where party like '%newparty_%') and UserMaster.Id = Pcustomer.UserId and CustomerLink.LicenceNo != '' and PDistributor.distributorid = CustomerLink.DistributorId and CustomerLink.LicenceNo = Usermaster.GSTNumber and IsLinkUpdated = 0";

            // Filters are appended before the CustomerLog copy is made, so both halves of the
            // union get them.
            if (cmbDistributor.SelectedIndex > 0)
            {
                strQuery = strQuery + " and CustomerLink.DistributorId ='" + cmbDistributor.SelectedValue.Replace("'", "''") + "'";
            }
            if (ddlState.SelectedIndex > 0)
            {
                if (strFilter == "" || strFilter == "STATE")
                {
                    // In state mode the filter is on the level-name ID column, as the
                    // distributor list also filters on its ID column.
                    strQuery = strQuery + " and pdistributor." + PStateLevelName + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "' ";
                }
                else
                {
                    strQuery = strQuery + " and pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "' ";
                }

            }

            // Order matters: the column rename must run before the table rename, or
            // CustomerLink.LicenceNo would already read CustomerLog.LicenceNo and miss the
            // differently named column. The second Replace also turns the 'CustomerLink' TableName
            // literal into 'CustomerLog', which btnUpdate_Click later uses to pick the table to
            // update.
            strQuery2 = strQuery.Replace("CustomerLink.LicenceNo", "CustomerLog.LicenceNumber");
            strQuery2 = strQuery2.Replace("CustomerLink", "CustomerLog");
            // The order by is added after the union so it sorts the combined rows; UNION also
            // drops rows that are identical in both halves.
            strQuery = strQuery + " Union " + strQuery2 + " order by Distributor,Code";

            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, btSearch_Click Function";
            Session["ErrorPosition"] = "Before Search Query : " + strQuery;

            DataSet objDataSet = genObj.FillCombo(connectionString, "", strQuery);

            grdData.DataSource = objDataSet.Tables[0];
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
            // A new state or branch choice narrows the distributor list; the grid keeps its rows
            // until the next search.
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
            string strDistQuery = string.Empty;
            strDistQuery = "select distributorid,distributor from pdistributor ";
            if (ddlState.SelectedIndex > 0)
            {

                // Reads LinkFilter again rather than Session["strLinkFilter"], so the column
                // chosen follows the current setting.
                strQuery = "select Name from settings where id='LinkFilter'";
                string strFilter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strFilter == "" || strFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string StateLevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // If the level name is empty no where clause is added and all distributors are
                    // listed.
                    if (StateLevel != "")
                    {
                        strDistQuery = strDistQuery + " where pdistributor." + StateLevel + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                    }
                }
                else
                {
                    strDistQuery = strDistQuery + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                }
            }

            strDistQuery = strDistQuery + " order by distributor";

            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, FIllDistributor Function";
            Session["ErrorPosition"] = "Before filling dataset :" + strDistQuery;

            DataSet objDataSet = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDistQuery);
            cmbDistributor.DataSource = objDataSet;
            cmbDistributor.DataTextField = "distributor";
            cmbDistributor.DataValueField = "distributorId";
            cmbDistributor.DataBind();

            // Drops the last two characters of the distributor label, e.g. a label "Dealer : "
            // gives "All Dealer ". A label shorter than two characters makes Substring throw,
            // which the catch logs. At index 0 this item makes SelectedIndex > 0 in FillGrid mean
            // a single distributor.
            cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length) - 2));

            Session["ErrorLocation"] = "CustomerLinkApprovalOnGSTNO ASPX.CS, FIllDistributor Function";
            Session["ErrorPosition"] = "After filling dataset ";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO.aspx.cs:In ddlState_SelectedIndexChanged() Function", ex.ToString());
        }
    }

    /// <summary>
    /// One connection serves all rows; each row runs in its own try so a database error on one row
    /// is logged and the loop moves on to the next.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string auditMessage = string.Empty;
        OdbcCommand cmd;
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Trim());

        try
        {
            con.Open();

            foreach (DataGridItem dgItem in grdData.Items)
            {
                CheckBox chkbox = (CheckBox)dgItem.FindControl("chkbox");
                Label lblID = (Label)dgItem.FindControl("lblID");
                Label lblTableName = (Label)dgItem.FindControl("lblTableName");
                Label lblCustomerId = (Label)dgItem.FindControl("lblCustomerId");

                strQuery = string.Empty;
                // Only ticked rows tagged with one of the two known table names are updated;
                // strQuery is reset above so every other row skips the execute block.
                if (chkbox.Checked && (lblTableName.Text == "CustomerLink" || lblTableName.Text == "CustomerLog"))
                {
                    // The table name comes from the row's own tag, so each row updates the table
                    // it was read from; setting IsLinkUpdated to 1 removes it from the next
                    // search.
                    strQuery = "update " + lblTableName.Text + " set TargetId=?,IsLinkUpdated ='1' where id=? ";

                    auditMessage = "After Update Record in " + lblTableName.Text + " With Id =" + lblID.Text + ",set TargetId =" + lblCustomerId.Text + ",through CustomerLinkApprovalOnGSTNO module";
                }
                try
                {
                    if (strQuery.Trim() != string.Empty)
                    {
                        cmd = new OdbcCommand(strQuery, con);
                        // ODBC binds ? placeholders by position, so the TargetId value must be
                        // added before the Id value; the parameter names play no part.
                        cmd.Parameters.AddWithValue("@TargetId", lblCustomerId.Text);
                        cmd.Parameters.AddWithValue("@Id", lblID.Text);
                        Session["ErrorPosition"] = "Before Update TargetId in " + lblTableName.Text + ".";

                        cmd.ExecuteNonQuery();

                        // The audit entry is written only after ExecuteNonQuery returns without
                        // throwing.
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        auditMessage, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        cmd.Dispose();

                        Session["ErrorPosition"] = "After Update TargetId in " + lblTableName.Text;
                    }
                }
                catch (OdbcException ex)
                {

                    exp.WriteToLog("CustomerLinkApprovalOnGSTNO ASPX.CS, btnUpdate_Click Function", ex.ToString() + ", Query: " + strQuery);
                }
            }

            con.Close();

            Session["ErrorPosition"] = "After Update TargetId in CustomerLink/CustomerLog(ALL).";
            // Reruns the search with the same filters so the approved rows disappear from the
            // grid.
            FillGrid();

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerLinkApprovalOnGSTNO ASPX.CS, btnUpdate_Click Function", ex.ToString());
        }
    }
}
