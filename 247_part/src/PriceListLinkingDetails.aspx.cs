/*
 * Backs a popup page that links a price list to a group value (an area, or items from a dropdown)
 * for a date period. It either adds areapricelist rows or edits the one row named by the ID
 * query-string value. On first load LoadPage binds the price-list and group dropdowns; in edit
 * mode the stored row is then read and the controls are filled in a fixed order: price list,
 * dates, group, sub-group. Changing the price list narrows the groups by its applicability, and
 * changing the group rebinds the value list through LoadSubGroup. btnSave_Click validates the form
 * and calls insert once per chosen value; insert skips exact duplicates, writes in an ODBC
 * transaction, audits, runs prUpdateTransactionTableForPriceList, and on success refreshes the
 * opener and closes the window. ViewState carries the old to date and the audit text between
 * postbacks, and Session carries the price-list table and the user's area.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using generalConnection;
using generalMaster;
public partial class PriceListLinkingDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helpers shared by all handlers: exp writes error logs, genObj runs queries returning a
    /// DataSet or a single value, and areaObj writes audit entries.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    string query = string.Empty;
    /// <summary>
    /// Filled from the query string on every request, since page fields do not survive postbacks;
    /// an empty value means add mode.
    /// </summary>
    string PriceListLinkingId = string.Empty;
    string subGroupID = string.Empty;
    string subGroupName = string.Empty;
    DataSet dsResult = new DataSet();
    DataSet dsPriceListDetails = new DataSet();
    /// <summary>
    /// The pre-edit description built in Page_Load; it reaches the later save postback only through
    /// ViewState["valueBeforeUpdate"].
    /// </summary>
    string valueBeforeUpdate = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read before the IsPostBack test so btnSave_Click, insert and txtToDt_TextChanged can
            // tell add mode from edit mode on postbacks.
            PriceListLinkingId = Request.QueryString["ID"].ToString();
            lblErrorMsg.Text = "";
            if(!this.Page.IsPostBack)
            {
                // Set as an HTML attribute rather than through the ReadOnly property, so the
                // browser blocks typing but the server still accepts the posted text; with
                // ReadOnly the server ignores posted values.
                txtAreaName.Attributes.Add("readonly", "readonly");
                LoadPage();
                if (PriceListLinkingId != "")
                {
                    // Joins the link row to its price list and sub-group so one row gives the IDs,
                    // dates and sub-group name needed to fill the form.
                    query = "select areapricelist.ID,pricelistmaster.ID as PriceListID,pricelistmaster.PriceListDescription," +
                            "areapricelist.GroupId,areapricelist.SubGroupID,SUBGROUPMASTER.Name as SubGroupName," +
                            "areapricelist.FromDate,areapricelist.ToDate from areapricelist,pricelistmaster,SUBGROUPMASTER " +
                            "where  areapricelist.PriceListID = pricelistmaster.ID and areapricelist.SubGroupID = SUBGROUPMASTER.Id " +
                            "and areapricelist.ID ='" + EscapeSql(PriceListLinkingId) + "'";
                    dsPriceListDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (dsPriceListDetails != null && dsPriceListDetails.Tables[0].Rows.Count > 0)
                    {
                        ddlPriceList.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["PriceListID"].ToString();
                        // Called directly to rebind ddlGroup for this price list's applicability.
                        // It must run before ddlGroup.SelectedValue is set at the group step,
                        // because rebinding discards the current selection.
                        ddlPriceList_SelectedIndexChanged(null, null);
                        ddlPriceList.Enabled = false;
                        txtFromDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtFromDt.Enabled = false;
                        // A stored to date of 1 Jan 1900 is treated as no end date: the box is
                        // cleared, the checkbox ticked, and the same date is kept in ViewState for
                        // the save check.
                        if (Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy") == "01-Jan-1900")
                        {
                            txtToDt.Text = "";
                            chkToDate.Checked = true;
                            txtToDt.Enabled = false;
                            ViewState["PriceListToDate"] = "01-Jan-1900";
                        }
                        else
                        {
                            chkToDate.Checked = false;
                            txtToDt.Enabled = true;
                            txtToDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                            // Kept so btnSave_Click and txtToDt_TextChanged can refuse a new to
                            // date earlier than this one.
                            ViewState["PriceListToDate"] = txtToDt.Text;
                        }
                        ddlGroup.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString();
                        // Rebuilds the value controls for the stored group before one of them is
                        // filled with the stored sub-group.
                        LoadSubGroup();
                        subGroupName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SUBGROUPMASTER where ID ='" + EscapeSql(dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString()) + "'");
                        // AREA values are shown by name in txtAreaName with the ID in txtAreaID;
                        // any other group selects the stored ID in ddlGroupValue.
                        if (dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString() == "AREA")
                        {
                            txtAreaName.Text = subGroupName;
                            txtAreaID.Text = dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        else
                        {
                            ddlGroupValue.SelectedValue= dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }

                        // Builds the "Old Value" part of the update audit entry in the same shape
                        // insert uses for the new value; an open end date reads "to till date".
                        if (txtToDt.Text == "")
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to till date," +
                                    "For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" +
                                    dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        else
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + "," +
                                    "For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" +
                                    dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();

                        }
                        ViewState["valueBeforeUpdate"] = valueBeforeUpdate;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors here are only logged; the form is left as far as it got.
            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    private void LoadPage()
    {
        try
        {
            // Maps the Applicability code to a label ('1' SALE, '2' PURCHASE, else BOTH); column
            // order ID, Name, ApplicabilityID, Applicability is what
            // ddlPriceList_SelectedIndexChanged reads by index.
            query = "select ID,PriceListDescription as Name,Applicability as ApplicabilityID, "+
                    "case when Applicability='1' then 'SALE' when Applicability='2' "+
                    "then 'PURCHASE' else 'BOTH' end as Applicability from pricelistmaster";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlPriceList.DataSource = dsResult;
            ddlPriceList.DataTextField = "Name";
            ddlPriceList.DataValueField = "ID";
            ddlPriceList.DataBind();
            // The placeholder sits at index 0, so SelectedIndex == 0 means nothing chosen in the
            // save checks.
            ddlPriceList.Items.Insert(0, "Select Price List");
            // Cached so ddlPriceList_SelectedIndexChanged can find a price list's applicability on
            // later postbacks without another query.
            Session["dsPriceListMaster"] = dsResult;
            // Default group list: customer-applicable groups plus DISTRIBUTOR, the same list the
            // SALE branch rebinds.
            query = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER') or controlid ='DISTRIBUTOR' order by ControlName";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroup.DataSource = dsResult;
            ddlGroup.DataTextField = "ControlName";
            ddlGroup.DataValueField = "ControlId";
            ddlGroup.DataBind();
            ddlGroup.Items.Insert(0, "Select Group");
            DateTime fromdt = System.DateTime.Today;
            // Moves back to the 1st of the month: on the 17th, Day - 1 = 16 days back.
            DateTime firstDayOfTheMonth = fromdt.AddDays(-(fromdt.Day - 1));
            // The 1st of next month minus one second is 23:59:59 on the last day, e.g. 1 Mar minus
            // 1 s gives 28 or 29 Feb; only the date part is shown.
            DateTime lastDayOfTheMonth = firstDayOfTheMonth.AddMonths(1).AddSeconds(-1);
            txtFromDt.Text = firstDayOfTheMonth.ToString("dd-MMM-yyyy");
            txtToDt.Text = lastDayOfTheMonth.ToString("dd-MMM-yyyy");
            // Value controls stay hidden until a group is chosen; LoadSubGroup decides which ones
            // to show.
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

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Checks run in form order, and the first failure shows its message and stops the save.
        if (ddlPriceList.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Please select Price List.";
            return;
        }
        else if (ddlGroup.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Please select Group.";
            return;
        }
        else if (ddlGroup.SelectedIndex > 0 && 
             ddlGroup.SelectedValue.ToUpper() == "AREA" && 
            txtAreaName.Text.Trim() == "")
        {
            lblErrorMsg.Text = "Please Select " + ddlGroup.SelectedItem.Text + " Value.";
            return;
        }
        else if (ddlGroup.SelectedIndex > 0 && 
                 ddlGroup.SelectedValue.ToUpper() != "AREA" && 
                 ddlGroupValue.SelectedIndex <= 0)
        {
            lblErrorMsg.Text = "Please Select " + ddlGroup.SelectedItem.Text + " Value.";
            return;
        }
        else if (chkToDate.Checked && txtFromDt.Text.Trim() == String.Empty)
         {
             lblErrorMsg.Text = "Please select From Date.";
             return;
         }
         else if (!chkToDate.Checked)
         {
             if (txtFromDt.Text.Trim() == String.Empty || txtToDt.Text.Trim() == String.Empty)
             {
                 lblErrorMsg.Text = "Please select From Date and To Date.";
                 return;
             }
         }
         // Dates are compared as parsed values, not text, so 05-Jan-2024 comes before 20-Dec-2023
         // is rejected correctly.
         if (!chkToDate.Checked && Convert.ToDateTime(txtFromDt.Text.Trim()) > Convert.ToDateTime(txtToDt.Text.Trim()))
         {
             lblErrorMsg.Text = "To Date must be greater than or equal to From date.";
             return;
         }
         // In edit mode the to date may only move later than the stored one. If the stored date
         // was the 1 Jan 1900 marker, any real date passes.
         if (PriceListLinkingId != "" && !chkToDate.Checked && Convert.ToDateTime(txtToDt.Text.Trim()) < Convert.ToDateTime(ViewState["PriceListToDate"]))
         {
             lblErrorMsg.Text = "To date must be greater than already defined date.";
             return;
         }
        subGroupID = "";
        // AREA saves one row for txtAreaID; other groups save one row per selected value, e.g.
        // "D1,D2" calls insert("D1") then insert("D2").
        if (ddlGroup.SelectedValue.ToUpper() == "AREA")
        {
            subGroupID = txtAreaID.Text;
            insert(subGroupID);
        }
        else
        {
            string GroupID = GetDistributorDropDownValues();
            subGroupID = GroupID;
            string[] groupIDs = subGroupID.Split(',');
            for (int i = 0; i < groupIDs.Length; i++)
            {
                insert(groupIDs[i]);
            }
        }
    }
    /// <summary>
    /// Saves one link row for subGroupID, adding or updating depending on PriceListLinkingId.
    /// Clearing lblErrorMsg first matters because the finally block closes the window only when no
    /// message was set.
    /// </summary>
    protected void insert(string subGroupID)
    {
        lblErrorMsg.Text = string.Empty;
        bool chkDuplicate = false;
        OdbcTransaction tran = null;
        // A new connection and command for each call, so repeated calls from btnSave_Click don't
        // share parameters.
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand comm = new OdbcCommand();
        try
        {
            // Counts rows identical in all five fields; any match blocks the write and leaves the
            // window open with the message.
            query = "select count(*) from areapricelist where PriceListID ='" + EscapeSql(ddlPriceList.SelectedValue) + "' " +
                    "and GroupID ='" + EscapeSql(ddlGroup.SelectedValue) + "' and SubGroupID ='" + EscapeSql(subGroupID) + "' " +
                    "and FromDate ='" + EscapeSql(txtFromDt.Text) + "' and ToDate ='" + EscapeSql(txtToDt.Text) + "'";
            int chk = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));
            if (chk == 0)
            {
                chkDuplicate = false;
            }
            else
            {
                chkDuplicate = true;
                lblErrorMsg.Text = "Record with same details already exists.";
            }

            if (chkDuplicate == false)
            {
                try
                {
                    if (PriceListLinkingId == "")
                    {
                        try
                        {
                            conn.Open();
                            comm.Connection = conn;
                            tran = conn.BeginTransaction();
                            // No column list, so the five ? markers bind by position to the
                            // table's columns in order; ODBC ignores the parameter names, and the
                            // AddWithValue calls must stay in this order.
                            query = "Insert into areapricelist values(?,?,?,?,?)";
                            comm.Transaction = tran;
                            comm.CommandText = query;
                            comm.Parameters.AddWithValue("@GroupID", ddlGroup.SelectedValue);
                            comm.Parameters.AddWithValue("@SubGroupID", subGroupID);
                            comm.Parameters.AddWithValue("@PriceListID", ddlPriceList.SelectedValue);
                            comm.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                            comm.Parameters.AddWithValue("@ToDate", txtToDt.Text);
                            // 0 removes the command timeout, so the write waits as long as the
                            // database takes.
                            comm.CommandTimeout = 0;
                            comm.ExecuteNonQuery();
                            // The row is committed before the audit entry and the procedure run,
                            // so a procedure failure below leaves the insert in place and only
                            // changes the message.
                            tran.Commit();
                            conn.Close();

                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Price List Linking Add - PriceListId : " + ddlPriceList.SelectedValue +
                                ",Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + "," +
                                "For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID,
                                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // First argument '0' on this add path, '1' on the update path; a first
                            // cell of "0" in the result is taken as the procedure failing.
                            query = "exec prUpdateTransactionTableForPriceList '0','" + EscapeSql(ddlPriceList.SelectedValue) + "',''";
                            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            if (dsResult != null && dsResult.Tables[0].Rows[0][0].ToString() == "0")
                            {
                                exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", "Error in procedure prUpdateTransactionTableForPriceList,transaction aborted.Please check ERRORLOG table for more details.");
                                lblErrorMsg.Text = "Data Inserted  Successfully .Error While Updating Transaction table.";
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Price List Linking Insert - Updated transaction table.",
                                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                        }
                        catch (OdbcException ex)
                        {
                            // tran is still null if Open or BeginTransaction failed, so rollback
                            // runs only once a transaction exists.
                            if (tran != null)
                            {
                                tran.Rollback();
                            }
                            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
                            lblErrorMsg.Text = "Error While Inserting Data.";
                        }
                    }
                    else
                    {
                        try
                        {
                            conn.Open();
                            comm.Connection = conn;
                            tran = conn.BeginTransaction();
                            // ODBC binds the ? markers by position, so the six parameters below
                            // must follow the SET list and then the ID.
                            query = "update areapricelist set GroupID =?,SubGroupId = ?,PriceListId= ?,FromDate = ?,ToDate = ? where ID = ?";
                            comm.Transaction = tran;
                            comm.CommandText = query;
                            comm.Parameters.AddWithValue("@GroupID", ddlGroup.SelectedValue);
                            comm.Parameters.AddWithValue("@SubGroupID", subGroupID);
                            comm.Parameters.AddWithValue("@PriceListID", ddlPriceList.SelectedValue);
                            comm.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
                            comm.Parameters.AddWithValue("@ToDate", txtToDt.Text);
                            comm.Parameters.AddWithValue("@ID", PriceListLinkingId);
                            comm.CommandTimeout = 0;
                            comm.ExecuteNonQuery();
                            
                            // Here the audit entry is written before Commit, combining the old
                            // description saved in Page_Load with the values now being written.
                            valueBeforeUpdate = (string)ViewState["valueBeforeUpdate"];
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Price List Linking Update - PriceListId : " + ddlPriceList.SelectedValue + " Old Value : " + valueBeforeUpdate +
                                    ". New Value : Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + "," +
                                "For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID,
                                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            tran.Commit();
                            conn.Close();

                            query = "exec prUpdateTransactionTableForPriceList '1','" + EscapeSql(ddlPriceList.SelectedValue) + "',''";
                            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            if (dsResult != null && dsResult.Tables[0].Rows[0][0].ToString() == "0")
                            {
                                exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list linking,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                                lblErrorMsg.Text = "Price List Updated Succesfully.Error While Updating Transaction table.";
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Price List Linking Update - Updated transaction table.",
                                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            }
                        }
                        catch (OdbcException ex)
                        {
                            if (tran != null)
                            {
                                tran.Rollback();
                            }
                            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
                            lblErrorMsg.Text = "Error While Updating Data.";
                        }
                    }
                }
                finally
                {
                    
                        // Any message from a duplicate, a failure or a procedure error keeps the
                        // popup open to show it; otherwise the opener's btSearch button is clicked
                        // to refresh it and this window closes.
                        if (lblErrorMsg.Text == "")
                        {
                            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                            this.Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                        }
                }
            }
           
        }
        catch (OdbcException ex)
        {
            // Catches ODBC errors from the duplicate check, which runs outside the inner try
            // blocks.
            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside its quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null is returned unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Writes a script into the response that closes the browser window; nothing is saved.
    /// </summary>
    private void Close()
    {
        string cstext1 = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(cstext1);
    }
    protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadSubGroup();
    }
    /// <summary>
    /// Shows the value controls for the chosen group: none for the placeholder, the area text box
    /// and link button for AREA, and a bound ddlGroupValue for everything else.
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
        }
        else
        {
            lblGroupValue.Visible = true;
            lblGroupValue.Text = ddlGroup.SelectedItem.Text + " : ";
            if (ddlGroup.SelectedValue.ToUpper() == "AREA")
            {
                ddlGroupValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else if (ddlGroup.SelectedValue.ToUpper() == "DISTRIBUTOR")
            {
                ddlGroupValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;

                // Lists distributors whose area's parent list contains the session's UserAreaID
                // anywhere, via LIKE '%...%'.
                query = "select DISTRIBUTORID as ID,DISTRIBUTOR as Name from PDistributor,AreaParentList " +
                        "where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%' ORDER BY DISTRIBUTOR";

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

                // The group ID is used as a PCustomer column name, e.g. CITY gives "select
                // distinct CITYID as ID,CITY as Name from PCustomer order by Name".
                query = "select distinct " + ddlGroup.SelectedValue + "ID as ID," + ddlGroup.SelectedValue + " as Name from PCustomer order by Name";
                dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlGroupValue.DataSource = dsResult;
                ddlGroupValue.DataTextField = "Name";
                ddlGroupValue.DataValueField = "ID";
                ddlGroupValue.DataBind();
                ddlGroupValue.Items.Insert(0, "Select " + ddlGroup.SelectedItem.Text);
            }
        }
    }
    protected void ddlPriceList_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Uses the table cached by LoadPage; index 2 is the applicability code and index 3 its
        // label, following that query's column order.
        DataSet dsPriceList = (DataSet)Session["dsPriceListMaster"];
        DataRow[] dr = dsPriceList.Tables[0].Select("ID=' " + ddlPriceList.SelectedValue + "'");
        string app= string.Empty;
        string strAppName = string.Empty;
        if (dr.Length > 0)
        {
            strAppName = dr[0][3].ToString();
            app = dr[0][2].ToString();

            lblApplicability.Text = "Applicability : " + strAppName;
            // Code "1" offers customer groups plus DISTRIBUTOR; any other code offers only
            // DISTRIBUTOR and AREA. Both branches rebind ddlGroup, so its previous selection is
            // lost.
            if (app == "1")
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
    /// Gives the same edit-mode warning as btnSave_Click as soon as the to date changes; it only
    /// sets the message, and the save repeats the check.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        if (PriceListLinkingId != "")
        {
            DateTime AlreadyDefinedToDate = Convert.ToDateTime(ViewState["PriceListToDate"]);
            if (chkToDate.Checked == false)
            {
                if (Convert.ToDateTime(txtToDt.Text) < AlreadyDefinedToDate)
                {
                    lblErrorMsg.Text = "To date must be greater than already defined date.";
                    return;
                }
            }

        }
    }
    /// <summary>
    /// Ticking the box clears and disables the to date, making the link open-ended; unticking
    /// re-enables the box but leaves it empty for the user to fill.
    /// </summary>
    protected void chkToDate_CheckedChanged(object sender, EventArgs e)
    {
        if (chkToDate.Checked == true)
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
    /// Joins every selected ddlGroupValue item with commas, e.g. D1 and D2 give "D1,D2," and the
    /// trailing comma is then cut. The save checks ensure at least one item is selected, so the
    /// string is never empty here.
    /// </summary>
    protected string GetDistributorDropDownValues()
    {
        string listValue = string.Empty;
        string listOfValue = string.Empty;
        foreach (ListItem listItem in ddlGroupValue.Items)
        {
            if (listItem.Selected)
            {
                listValue = listItem.Value.ToString();
                listOfValue = listOfValue + listValue + ',';

            }
        }
        listOfValue = listOfValue.Substring(0, listOfValue.Length - 1);
        return listOfValue;


    }
}
