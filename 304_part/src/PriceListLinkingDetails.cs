/*
 * Creates or edits one areapricelist row, which ties a price list to a group, a value within that
 * group and a date period. On first load LoadPage binds the lists and defaults the period to the
 * current month. When the query string carries an ID, Page_Load then reads that row and replays
 * the selection handlers to rebuild the dependent lists before selecting its values. Session holds
 * the price-list table, and ViewState holds the original To Date and a snapshot of the old values,
 * because page fields are rebuilt on every request. Saving validates, rejects duplicates, writes
 * in an ODBC transaction, audits, runs prUpdateTransactionTableForPriceList, then refreshes the
 * opener and closes the window.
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

public class PriceListLinkingDetails : System.Web.UI.Page
{
    protected ScriptManager Scriptmanager2;
    protected Label lblDescription;
    protected DropDownList ddlPriceList;
    protected Label lblApplicability;
    protected Label lblGroupId;
    protected DropDownList ddlGroup;
    protected Label lblFromDate;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblGroupValue;
    protected DropDownList ddlGroupValue;
    protected TextBox txtAreaName;
    protected LinkButton MyLnkButton;
    protected Label lblToDate;
    protected TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected CheckBox chkToDate;
    protected Label lblErrorMsg;
    protected Button btnSave;
    protected Button btnCancel;
    protected TextBox txtAreaID;
    protected HtmlForm form1;

    /// <summary>
    /// Helpers used as follows: exp.WriteToLog records errors, genObj.FillCombo and ReturnScaler
    /// run SQL text against the configured connection, and areaObj.AddToAuditLog writes audit
    /// entries.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Scratch field that each method overwrites with its next SQL text, so its value only means
    /// something right after it is assigned.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Re-read from the query string on every request. Empty means a new row; anything else is the
    /// areapricelist ID being edited.
    /// </summary>
    string PriceListLinkingId = string.Empty;
    string subGroupID = string.Empty;
    string subGroupName = string.Empty;
    DataSet dsResult = new DataSet();
    DataSet dsPriceListDetails = new DataSet();
    /// <summary>
    /// Lives for one request only. The first-load snapshot is copied to ViewState so that the Save
    /// postback can still report the old values.
    /// </summary>
    string valueBeforeUpdate = string.Empty;


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A missing ID key yields null, so ToString throws and the catch below logs it, which
            // skips the rest of the load.
            PriceListLinkingId = Request.QueryString["ID"].ToString();

            // Cleared on every request so that a message from an earlier postback does not linger.
            // Handlers that run later in the same request may set it again.
            lblErrorMsg.Text = "";
            if (!this.Page.IsPostBack)
            {
                // The HTML attribute blocks typing but still lets a value set on the client be
                // posted back. The ReadOnly property would make ASP.NET discard that value.
                txtAreaName.Attributes.Add("readonly", "readonly");
                LoadPage();

                if (PriceListLinkingId != "")
                {
                    // The inner joins to pricelistmaster and SUBGROUPMASTER mean that a row with
                    // no match in either table returns nothing, and the form keeps the defaults
                    // from LoadPage.
                    query = "select areapricelist.ID,pricelistmaster.ID as PriceListID,pricelistmaster.PriceListDescription,areapricelist.GroupId,areapricelist.SubGroupID," +
                    "SUBGROUPMASTER.Name as SubGroupName," +
                    "areapricelist.FromDate,areapricelist.ToDate " +
                    "from areapricelist,pricelistmaster,SUBGROUPMASTER " +
                    "where  areapricelist.PriceListID = pricelistmaster.ID and areapricelist.SubGroupID = SUBGROUPMASTER.Id and areapricelist.ID ='" + EscapeSql(PriceListLinkingId) + "'";
                    dsPriceListDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (dsPriceListDetails != null && dsPriceListDetails.Tables[0].Rows.Count > 0)
                    {
                        ddlPriceList.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["PriceListID"].ToString();
                        // Calling the price-list handler directly rebinds ddlGroup for this list's
                        // applicability. It must run before ddlGroup.SelectedValue is set below,
                        // because the rebinding would drop that selection. The price list and From
                        // Date are then locked, so only the group, its value and the To Date stay
                        // editable.
                        ddlPriceList_SelectedIndexChanged(null, null);
                        ddlPriceList.Enabled = false;
                        txtFromDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtFromDt.Enabled = false;

                        // A stored date of 01-Jan-1900 marks an open-ended period. The box is
                        // blanked, the checkbox is ticked, and the marker is kept in ViewState so
                        // that txtToDt_TextChanged has a date to compare against.
                        if (Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy") == "01-Jan-1900")
                        {
                            txtToDt.Text = "";
                            chkToDate.Checked = true;
                            txtToDt.Enabled = false;
                            this.ViewState["PriceListToDate"] = "01-Jan-1900";
                        }
                        else
                        {
                            chkToDate.Checked = false;
                            txtToDt.Enabled = true;
                            txtToDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                            // Keeps the formatted original end date for the later comparison in
                            // txtToDt_TextChanged.
                            this.ViewState["PriceListToDate"] = txtToDt.Text;
                        }

                        // ddlGroup must hold the row's group before LoadSubGroup runs, because
                        // LoadSubGroup uses it to decide between showing the area box and filling
                        // ddlGroupValue.
                        ddlGroup.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString();
                        LoadSubGroup();
                        // Looks up the sub-group's display name, which is used only to fill the
                        // area text box.
                        subGroupName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SUBGROUPMASTER where ID ='" + EscapeSql(dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString()) + "'");

                        // For AREA the value is shown as a name, and its ID goes into txtAreaID,
                        // the box btnSave_Click reads. Other groups select the ID in
                        // ddlGroupValue, which LoadSubGroup has just filled.
                        if (dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString() == "AREA")
                        {
                            txtAreaName.Text = subGroupName;
                            txtAreaID.Text = dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        else
                        {
                            ddlGroupValue.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }

                        // The snapshot uses the same wording as the audit text built on save, for
                        // example "Date Period : <from> to till date,For Group :..." for an
                        // open-ended row.
                        if (txtToDt.Text == "")
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to till date,For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        else
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        this.ViewState["valueBeforeUpdate"] = valueBeforeUpdate;

                    }
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }


  
    /// <summary>
    /// Binds the price-list and group lists with a prompt at index 0, which the save checks rely
    /// on. It also caches the price-list table in Session for ddlPriceList_SelectedIndexChanged,
    /// defaults the period to this month, and hides the group-value controls until a group is
    /// chosen. Any failure is logged and shown as a generic message.
    /// </summary>
    private void LoadPage()
    {
        try
        {
            //fill Price List Details
            query = "select ID,PriceListDescription as Name,Applicability as ApplicabilityID,case when Applicability='1' then 'SALE' when Applicability='2' then 'PURCHASE' else 'BOTH' end as Applicability from pricelistmaster";
            // Applicability code 1 is shown as SALE, 2 as PURCHASE and anything else as BOTH.
            // Columns are later read by position, so ApplicabilityID must stay third and
            // Applicability fourth.
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlPriceList.DataSource = dsResult;
            ddlPriceList.DataTextField = "Name";
            ddlPriceList.DataValueField = "ID";
            ddlPriceList.DataBind();
            ddlPriceList.Items.Insert(0, "Select Price List");
            // Cached so that changing the price list can read its applicability without another
            // query. The price-list handler reads it unguarded, so it must be stored before that
            // handler runs.
            Session["dsPriceListMaster"] = dsResult;


            // Initial group list: the groups applicable to CUSTOMER plus DISTRIBUTOR. The same
            // query is reused for sale price lists.
            query = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER') or controlid ='DISTRIBUTOR' order by ControlName";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroup.DataSource = dsResult;
            ddlGroup.DataTextField = "ControlName";
            ddlGroup.DataValueField = "ControlId";
            ddlGroup.DataBind();
            ddlGroup.Items.Insert(0, "Select Group");

            DateTime _firstOfThisMonth = DateTime.Today;
            // Subtracting Day - 1 days lands on the 1st; on the 17th, for example, 16 days are
            // taken off. Adding a month and removing one second gives 23:59:59 on the month's last
            // day, so txtToDt shows that last day.
            DateTime _firstOfThisMonths=_firstOfThisMonth.AddDays(-(_firstOfThisMonth.Day - 1));
            DateTime _lastOfLastMonth = _firstOfThisMonths.AddMonths(1).AddSeconds(-1);
            txtFromDt.Text = _firstOfThisMonths.ToString("dd-MMM-yyyy");

            txtToDt.Text = _lastOfLastMonth.ToString("dd-MMM-yyyy");

            lblGroupValue.Visible = false;
            ddlGroupValue.Visible = false;
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;

            lblErrorMsg.Text = "";
           



        }
        catch (Exception ex)
        {
            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In LoadPage() Function", ex.ToString());
            lblErrorMsg.Text = "Error while Loading page";
        }
    }
    /// <summary>
    /// Validations run in order, and each stops at the first problem with a message. The message
    /// label doubles as the success flag, because the finally blocks close the popup only while it
    /// is still empty. New rows are inserted and existing ones updated, both with positional
    /// parameters. Only OdbcException is caught, so other errors leave the method.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {

        lblErrorMsg.Text = string.Empty;
        bool Skip = false;
        OdbcTransaction myTrans = null;
        OdbcConnection myConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand myCmd = new OdbcCommand();


        #region Validations

        // Index 0 is the inserted prompt, so it means nothing was chosen.
        if (ddlPriceList.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Please select Price List.";
            return;
        }
        if (ddlGroup.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Please select Group.";
            return;
        }

        // AREA takes its value from the area text box; every other group takes it from
        // ddlGroupValue.
        if (ddlGroup.SelectedIndex > 0 && ddlGroup.SelectedValue.ToUpper() == "AREA" && txtAreaName.Text.Trim() == "")
        {
            lblErrorMsg.Text = "Please Select " + ddlGroup.SelectedItem.Text + " Value.";
            return;
        }
        if (ddlGroup.SelectedIndex > 0 && ddlGroup.SelectedValue.ToUpper() != "AREA" && ddlGroupValue.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Please Select " + ddlGroup.SelectedItem.Text + " Value.";
            return;
        }
        // With the box ticked, only From Date is required, because the To Date box is blank and
        // disabled.
        if (chkToDate.Checked && txtFromDt.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please select From Date.";
            return;
        }
        if (!chkToDate.Checked)
        {
            if (txtFromDt.Text.Trim() == string.Empty || txtToDt.Text.Trim() == string.Empty)
            {
                lblErrorMsg.Text = "Please select From Date and To Date.";
                return;
            }
        }
        // Both dates must parse before they are compared.
        DateTime fromDt, toDt;
        // Skipped for open-ended periods, where To Date is blank. Passing this check means
        // Convert.ToDateTime on the next test cannot throw on the same text.
        if (!chkToDate.Checked && (!DateTime.TryParse(txtFromDt.Text.Trim(), out fromDt) || !DateTime.TryParse(txtToDt.Text.Trim(), out toDt)))
        {
            lblErrorMsg.Text = "Please enter valid From Date and To Date.";
            return;
        }
        // Equal dates pass, so a period of a single day is allowed.
        if (!chkToDate.Checked && Convert.ToDateTime(txtFromDt.Text.Trim()) > Convert.ToDateTime(txtToDt.Text.Trim()))
        {
            lblErrorMsg.Text = "To Date must be greater than or equal to From date.";
            return;
        }

        subGroupID = "";
        if (ddlGroup.SelectedValue.ToUpper() == "AREA")
        {
            subGroupID = txtAreaID.Text;
        }
        else
        {
            subGroupID = ddlGroupValue.SelectedValue;
        }
        // A row counts as a duplicate only when the price list, group, value and both date texts
        // all match. The dates are compared as the text shown in the boxes.
        query = "select count(*) from areapricelist where PriceListID ='" + EscapeSql(ddlPriceList.SelectedValue) + "' and GroupID ='" + EscapeSql(ddlGroup.SelectedValue) + "' and SubGroupID ='" + EscapeSql(subGroupID) + "' and FromDate ='" + EscapeSql(txtFromDt.Text) + "' and ToDate ='" + EscapeSql(txtToDt.Text) + "'";
        int countRecord = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));
        if (countRecord == 0)
        {
            Skip = false;
        }
        else
        {
            // Skip stops the write, and the message it leaves also keeps the popup open.
            Skip = true;

            lblErrorMsg.Text = "Record with same details already exists.";
        }

        #endregion
        if (!Skip)
        {
            if (PriceListLinkingId == "")
            {
                try
                {
                    myConn.Open();
                    myCmd.Connection = myConn;
                    myTrans = myConn.BeginTransaction();


                    // ODBC binds ? placeholders by position and ignores the @ names, so the add
                    // order below must match the column order of areapricelist.
                    query = "Insert into areapricelist values(?,?,?,?,?)";
                    myCmd.Parameters.AddWithValue("@GroupID", ddlGroup.SelectedValue);
                    myCmd.Parameters.AddWithValue("@SubGroupID", subGroupID);
                    myCmd.Parameters.AddWithValue("@PriceListID", ddlPriceList.SelectedValue);
                    // Dates are sent as the box text; for an open-ended period the To Date goes as
                    // an empty string.
                    myCmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                    myCmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);

                    myCmd.Transaction = myTrans;
                    myCmd.CommandText = query;
                    // A timeout of 0 lets the command wait without limit.
                    myCmd.CommandTimeout = 0;
                    myCmd.ExecuteNonQuery();
                    // Commit and close happen before the audit and procedure calls, so a failure
                    // in those does not undo the insert.
                    myTrans.Commit();
                    myConn.Close();

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Add - PriceListId : " + ddlPriceList.SelectedValue + ",Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                    // The first argument is 0 for an insert and 1 for the update below. The first
                    // column of the returned row reading "0" is treated as failure.
                    query = "exec prUpdateTransactionTableForPriceList '0','" + EscapeSql(ddlPriceList.SelectedValue) + "',''";
                    DataSet myDS;
                    myDS = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    // A null DataSet skips this test and falls through to the success audit.
                    if (myDS != null && myDS.Tables[0].Rows[0][0].ToString() == "0")
                    {
                        exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", "Error in procedure prUpdateTransactionTableForPriceList,transaction aborted.Please check ERRORLOG table for more details.");
                        lblErrorMsg.Text = "Error While Updating Transaction table.";
                    }
                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Insert - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                catch (OdbcException odbcexp)
                {
                    // myTrans is null only when Open or BeginTransaction failed, in which case
                    // there is nothing to roll back.
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                    }
                    exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", odbcexp.ToString());
                    lblErrorMsg.Text = "Error While Inserting Data.";
                }
                finally
                {
                    // finally also runs after the catch, so any error text set above keeps the
                    // popup open. On success the script presses the opener's btSearch to refresh
                    // it, then closes this window.
                    if (lblErrorMsg.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                    
                }
            }
            else
            {//To Update Details
                try
                {
                    myConn.Open();
                    myCmd.Connection = myConn;
                    myTrans = myConn.BeginTransaction();

                    // Same positional binding as the insert; the ID is added last so that it fills
                    // the WHERE placeholder.
                    query = "update areapricelist set GroupID = ?,SubGroupId = ?,PriceListId= ?,FromDate = ?,ToDate = ? where ID = ?";
                    myCmd.Parameters.AddWithValue("@GroupID", ddlGroup.SelectedValue);
                    myCmd.Parameters.AddWithValue("@SubGroupID", subGroupID);
                    myCmd.Parameters.AddWithValue("@PriceListID", ddlPriceList.SelectedValue);
                    myCmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                    myCmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
                    myCmd.Parameters.AddWithValue("@ID", PriceListLinkingId);

                    myCmd.Transaction = myTrans;
                    myCmd.CommandText = query;
                    myCmd.CommandTimeout = 0;
                    myCmd.ExecuteNonQuery();
                    // Read from ViewState because this postback's field was never filled; only the
                    // first load built the snapshot.
                    valueBeforeUpdate = (string)this.ViewState["valueBeforeUpdate"];
                    // The audit runs before Commit, so if it throws an OdbcException the catch
                    // below rolls the update back.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Update - PriceListId : " + ddlPriceList.SelectedValue + " Old Value : " + valueBeforeUpdate + ". New Value : Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    myTrans.Commit();
                    myConn.Close();

                    query = "exec prUpdateTransactionTableForPriceList '1','" + EscapeSql(ddlPriceList.SelectedValue) + "',''";
                    DataSet myDS;
                    myDS = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (myDS != null && myDS.Tables[0].Rows[0][0].ToString() == "0")
                    {
                        exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list linking,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                        // The row is already committed here, so the message reports both the saved
                        // update and the procedure failure. Being non-empty, it also keeps the
                        // popup open.
                        lblErrorMsg.Text = "Price List Updated Succesfully.Error While Updating Transaction table.";
                    }
                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Update - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                catch (OdbcException odbcexp)
                {
                    if (myTrans != null)
                    {
                        myTrans.Rollback();
                    }
                    exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", odbcexp.ToString());
                    lblErrorMsg.Text = "Error While Updating Data.";
                }
                finally
                {
                    if (lblErrorMsg.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }

            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Close();       
    }

    private void Close()
    {
        // Closes the window without touching the opener, so its list is not refreshed on cancel.
        string strClosePopupScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strClosePopupScript);
    }

    protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadSubGroup();
    }

    /// <summary>
    /// Shows the value control that fits the chosen group: the area box and link for AREA, a
    /// distributor list for DISTRIBUTOR, and customer attribute values for any other group. With
    /// the prompt selected, every value control is hidden. Callers must set ddlGroup first.
    /// </summary>
    private void LoadSubGroup()
    {
        lblErrorMsg.Text = "";

        if (ddlGroup.SelectedIndex == 0)
        {
            lblGroupValue.Visible = false;
            ddlGroupValue.Visible = false;
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            return;
        }
        lblGroupValue.Visible = true;
        lblGroupValue.Text = ddlGroup.SelectedItem.Text + " : ";
        if (ddlGroup.SelectedValue.ToUpper() == "AREA")
        {
            ddlGroupValue.Visible = false;
            txtAreaName.Visible = true;
            MyLnkButton.Visible = true;
            return;
        }

        if (ddlGroup.SelectedValue.ToUpper() == "DISTRIBUTOR")
        {
            ddlGroupValue.Visible = true;
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            // Lists distributors whose area has the user's area ID anywhere in AreaParentid; LIKE
            // '%x%' is a substring match.
            query = "select DISTRIBUTORID as ID,DISTRIBUTOR as Name from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%' ORDER BY DISTRIBUTOR";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroupValue.DataSource = dsResult;
            ddlGroupValue.DataTextField = "Name";
            ddlGroupValue.DataValueField = "ID";
            ddlGroupValue.DataBind();
            ddlGroupValue.Items.Insert(0, "Select " + ddlGroup.SelectedItem.Text);
        }
        else
        {
            ddlGroupValue.Visible = true;
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            // Only groups registered for CUSTOMER are read from PCustomer. Otherwise the method
            // returns with ddlGroupValue visible but not rebound.
            string groupCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from GroupApplicability where Applicable = 'CUSTOMER' and GroupId ='" + EscapeSql(ddlGroup.SelectedValue) + "'");
            if (Convert.ToInt32(groupCount) == 0)
            {
                return;
            }
            // Column names are built from the group ID: a group G reads columns GID and G from
            // PCustomer, so both must exist there.
            query = "select distinct " + ddlGroup.SelectedValue + "ID as ID," + ddlGroup.SelectedValue + " as Name from PCustomer order by Name";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroupValue.DataSource = dsResult;
            ddlGroupValue.DataTextField = "Name";
            ddlGroupValue.DataValueField = "ID";
            ddlGroupValue.DataBind();
            ddlGroupValue.Items.Insert(0, "Select " + ddlGroup.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Reads the selected list's applicability from the Session cache, shows it, and rebinds
    /// ddlGroup to the groups that applicability allows. When no cached row matches, the label and
    /// ddlGroup are left unchanged.
    /// </summary>
    protected void ddlPriceList_SelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsPriceListMaster = (DataSet)Session["dsPriceListMaster"];
        DataRow[] drPriceList = dsPriceListMaster.Tables[0].Select("ID=' " + ddlPriceList.SelectedValue + "'");
        string priceListApplicabilityID = string.Empty;
        string priceListApplicability = string.Empty;
        if (drPriceList.Length > 0)
        {
            // Index 3 is the applicability text and index 2 its code, matching the column order in
            // LoadPage's query.
            priceListApplicability = drPriceList[0][3].ToString();
            priceListApplicabilityID = drPriceList[0][2].ToString();
            lblApplicability.Text = "Applicability : " + priceListApplicability;
            // Sale lists offer customer groups plus distributors; any other applicability offers
            // only DISTRIBUTOR and AREA. Rebinding resets ddlGroup to its prompt, while
            // ddlGroupValue keeps whatever it showed before.
            if (priceListApplicabilityID == "1")//For Sale
            {
                query = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER') or controlid ='DISTRIBUTOR' order by ControlName";
                dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlGroup.DataSource = dsResult;
                ddlGroup.DataTextField = "ControlName";
                ddlGroup.DataValueField = "ControlId";
                ddlGroup.DataBind();
                ddlGroup.Items.Insert(0, "Select Group");

            }
            else
            {
                query = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE controlid in('DISTRIBUTOR','AREA') order by ControlName";
                dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlGroup.DataSource = dsResult;
                ddlGroup.DataTextField = "ControlName";
                ddlGroup.DataValueField = "ControlId";
                ddlGroup.DataBind();
                ddlGroup.Items.Insert(0, "Select Group");
            }
        }
    }

    /// <summary>
    /// Acts only in edit mode. It sets a warning when the new To Date is earlier than the stored
    /// one, but does not block saving, and btnSave_Click clears the label when it starts.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        if (PriceListLinkingId != "")
        {
            // Holds the 01-Jan-1900 marker for open-ended rows, so any real date entered there
            // passes this check.
            DateTime oldDate = Convert.ToDateTime(this.ViewState["PriceListToDate"]);
            DateTime newToDate;
            if (!chkToDate.Checked && DateTime.TryParse(txtToDt.Text, out newToDate) && newToDate < oldDate)
            {
                lblErrorMsg.Text = "To date must be greater than already defined date.";
            }
        }
    }

    /// <summary>
    /// Ticking the box clears and disables To Date to mark an open-ended period. Unticking only
    /// re-enables the box, so a date must be entered again before saving.
    /// </summary>
    protected void chkToDate_CheckedChanged(object sender, EventArgs e)
    {
        if (chkToDate.Checked)
        {
            txtToDt.Text = "";
            txtToDt.Enabled = false;
        }
        else
        {
            txtToDt.Enabled = true;
        }
    }

    /// <summary>
    /// Doubles each single quote so that the value can sit inside a '...' SQL literal; for example,
    /// a'b becomes a''b. Null is returned unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
}
