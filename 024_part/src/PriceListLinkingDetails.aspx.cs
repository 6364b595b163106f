/*
 * Creates or edits one areapricelist row, which links a price list to a group and subgroup over a
 * From/To date period. Page_Load reads the ID query value on every request. On the first request
 * it fills the price-list and group lists and, when an ID is given, loads that row into the
 * controls. It also stores the original To date and an old-value description in ViewState for the
 * save step. Changing the price list rebinds the group list by its applicability, and changing the
 * group rebuilds the subgroup chooser through LoadSubGroup. btnSave_Click validates the input,
 * rejects exact duplicates, then inserts or updates inside an ODBC transaction, writes audit
 * entries, runs prUpdateTransactionTableForPriceList, and on success refreshes the opener window
 * and closes this one.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class PriceListLinkingDetails : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Shared query buffer; each method overwrites it before use, so it holds no state between
    /// calls.
    /// </summary>
    string query = string.Empty;
    /// <summary>
    /// Re-read from the query string on every request; an empty value puts btnSave_Click in insert
    /// mode, anything else in update mode for that areapricelist ID.
    /// </summary>
    string PriceListLinkingId = string.Empty;
    string subGroupID = string.Empty;
    string subGroupName = string.Empty;
    DataSet dsResult = new DataSet();
    DataSet dsPriceListDetails = new DataSet();
    /// <summary>
    /// Only meaningful within one request; the copy that survives to the save postback lives in
    /// ViewState["valueBeforeUpdate"].
    /// </summary>
    string valueBeforeUpdate = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // If the ID parameter is absent, ToString throws, and the catch below logs it and
            // skips the rest of the load.
            PriceListLinkingId = Request.QueryString["ID"].ToString();
            lblErrorMsg.Text = "";
            if (!(Page.IsPostBack))
            {
               
                // Set as an HTML attribute rather than through the TextBox ReadOnly property, so
                // the user cannot type here but a value filled in on the client still posts back
                // and is kept.
                txtAreaName.Attributes.Add("readonly", "readonly");
                // Must run before the edit-mode block: it binds the lists whose SelectedValue is
                // set below and stores the price-list DataSet that
                // ddlPriceList_SelectedIndexChanged reads from Session.
                LoadPage();
                if (PriceListLinkingId != "")
                {
                    // Joins the link row to its price list and subgroup name, so a link whose
                    // price list or subgroup row is missing yields no rows and the controls keep
                    // their defaults.
                    query = "select areapricelist.ID,pricelistmaster.ID as PriceListID,pricelistmaster.PriceListDescription,areapricelist.GroupId,areapricelist.SubGroupID,SUBGROUPMASTER.Name as SubGroupName,areapricelist.FromDate,areapricelist.ToDate from areapricelist,pricelistmaster,SUBGROUPMASTER where " +
                                    " areapricelist.PriceListID = pricelistmaster.ID and areapricelist.SubGroupID = SUBGROUPMASTER.Id and areapricelist.ID ='" + SqlText(PriceListLinkingId) + "'";
                    dsPriceListDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (dsPriceListDetails != null && dsPriceListDetails.Tables[0].Rows.Count > 0)
                    {
                        ddlPriceList.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["PriceListID"].ToString();
                        // The handler is called directly to rebind ddlGroup for this price list's
                        // applicability; it must run before ddlGroup.SelectedValue is set below,
                        // because rebinding replaces the items.
                        ddlPriceList_SelectedIndexChanged(null, null);
                        ddlPriceList.Enabled = false;
                        txtFromDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtFromDt.Enabled = false;
                        // A stored To date of 01-Jan-1900 marks an open-ended link: the To box is
                        // emptied and disabled, and the no-end checkbox is ticked.
                        if (Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy") == "01-Jan-1900")
                        {
                            txtToDt.Text = "";
                            chkToDate.Checked = true;
                            txtToDt.Enabled = false;
                            // Kept so that btnSave_Click and txtToDt_TextChanged can compare a new
                            // To date against the stored one; the sentinel converts back to a 1900
                            // date, so any later To date passes that check.
                            ViewState["PriceListToDate"] = "01-Jan-1900"; //to be used in update function.
                        }
                        else
                        {
                            this.chkToDate.Checked = false;
                            this.txtToDt.Enabled = true;
                            txtToDt.Text = Convert.ToDateTime(dsPriceListDetails.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                            ViewState["PriceListToDate"] = txtToDt.Text; //to be used in update function.
                        }

                        ddlGroup.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString();
                        // Called after the group is selected so that the right chooser is shown
                        // and ddlGroupValue is bound before its value is selected below.
                        LoadSubGroup();
                        subGroupName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SUBGROUPMASTER where ID ='" + SqlText(dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString()) + "'");
                        // An AREA subgroup is shown by name in the read-only text box, with its ID
                        // kept in txtAreaID; other groups select the ID in ddlGroupValue.
                        if (dsPriceListDetails.Tables[0].Rows[0]["GroupId"].ToString() == "AREA")
                        {
                            txtAreaName.Text = subGroupName;
                            txtAreaID.Text = dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString(); //to be used in update function.
                        }
                        else
                        {
                            ddlGroupValue.SelectedValue = dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString(); //to be used in update function.
                        }
                        // Builds the "Old Value" text for the update audit entry, using "till
                        // date" in place of an end date for open-ended links.
                        if (txtToDt.Text == "")
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to till date,For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        else
                        {
                            valueBeforeUpdate = "Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + dsPriceListDetails.Tables[0].Rows[0]["SubGroupID"].ToString();
                        }
                        ViewState["valueBeforeUpdate"] = valueBeforeUpdate;  
                    }
                }
            }          
        }
        catch (Exception ex)
        {
            // Load errors are only logged; lblErrorMsg was already cleared, so the user sees no
            // message.
            exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }

    }
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    /// <summary>
    /// True only for a non-empty string made solely of letters, digits and underscores, for example
    /// "CITY" or "CITY_2", but not "CITY NAME"; LoadSubGroup uses it to guard a group value that is
    /// spliced unquoted into SQL as a column name.
    /// </summary>
    private static bool IsColumnName(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        foreach (char c in value)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_'))
            {
                return false;
            }
        }
        return true;
    }
    private void LoadPage()
    {
        try
        {
            // The column order matters: ddlPriceList_SelectedIndexChanged reads ApplicabilityID by
            // index 2 and the SALE/PURCHASE/BOTH text by index 3. Applicability 1 maps to SALE, 2
            // to PURCHASE, and any other value to BOTH.
            query = "select ID,PriceListDescription as Name,Applicability as ApplicabilityID,case when Applicability='1' then 'SALE' when Applicability='2' then 'PURCHASE' else 'BOTH' end as Applicability from pricelistmaster";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlPriceList.DataSource = dsResult;
            ddlPriceList.DataTextField = "Name";
            ddlPriceList.DataValueField = "ID";
            ddlPriceList.DataBind();
            // The placeholder sits at index 0, which is why validation treats SelectedIndex 0 as
            // "nothing chosen".
            ddlPriceList.Items.Insert(0, "Select Price List");
            // Cached in Session so that later postbacks can look up a price list's applicability
            // without querying the database again.
            Session["dsPriceListMaster"] = dsResult;

            // Default group list, the same one used for SALE price lists: customer-applicable
            // groups plus DISTRIBUTOR.
            query = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER') or controlid ='DISTRIBUTOR' order by ControlName";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroup.DataSource = dsResult;
            ddlGroup.DataTextField = "ControlName";
            ddlGroup.DataValueField = "ControlId";
            ddlGroup.DataBind();
            ddlGroup.Items.Insert(0, "Select Group");

            DateTime today = DateTime.Today;
            // Moves back to the first day of the month; for example, on the 17th, AddDays(-16)
            // gives the 1st.
            DateTime fromDate = today.AddDays(-(today.Day - 1));
            // One month after the 1st, minus one second, gives 23:59:59 on the last day of the
            // current month, so a 30-day month yields the 30th; only the date part is displayed.
            DateTime ToDate = fromDate.AddMonths(1).AddSeconds(-1);//11:59:59 pm of last day of month


            txtFromDt.Text = fromDate.ToString("dd-MMM-yyyy");
            txtToDt.Text = ToDate.ToString("dd-MMM-yyyy");
            // The subgroup controls stay hidden until LoadSubGroup sees a group chosen.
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
        lblErrorMsg.Text = string.Empty;
        bool res = false;
        // Starts as null so the catch blocks roll back only when BeginTransaction was reached.
        OdbcTransaction txn = null;
        OdbcConnection Con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand();
        

        #region Validation
        // Checks run in order and stop at the first failure, leaving one message in lblErrorMsg.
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

        // AREA is the only group whose value comes from the area text box; every other group needs
        // a real ddlGroupValue selection.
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

        // With the no-end checkbox ticked, only a From date is required, and none of the date
        // parsing below runs.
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

        if (!chkToDate.Checked)
        {
            DateTime fromDt, toDt;
            if (!DateTime.TryParse(txtFromDt.Text.Trim(), out fromDt) || !DateTime.TryParse(txtToDt.Text.Trim(), out toDt))
            {
                lblErrorMsg.Text = "Please enter valid From Date and To Date.";
                return;
            }
            if (fromDt > toDt)
            {
                lblErrorMsg.Text = "To Date must be greater than or equal to From date.";
                return;
            }
            // In edit mode the To date may be extended but not moved earlier than the stored one.
            if (PriceListLinkingId != "" && toDt < Convert.ToDateTime(ViewState["PriceListToDate"]))
            {
                lblErrorMsg.Text = "To date must be greater than already defined date.";
                return;
            }
        }


        #endregion

        subGroupID = "";
        if (ddlGroup.SelectedValue.ToUpper() == "AREA")
        {
            subGroupID = txtAreaID.Text;
        }
        else
        {
            subGroupID = ddlGroupValue.SelectedValue;
        }

        // The duplicate test matches all five values exactly, with the dates compared as the text
        // typed in the boxes, so a row differing in any field is not treated as a duplicate; in
        // update mode the row being edited counts too if nothing was changed.
        query = "select count(*) from areapricelist where PriceListID ='" + SqlText(ddlPriceList.SelectedValue) + "' and GroupID ='" + SqlText(ddlGroup.SelectedValue) +
                  "' and SubGroupID ='" + SqlText(subGroupID) + "' and FromDate ='" + SqlText(txtFromDt.Text) + "' and ToDate ='" + SqlText(txtToDt.Text) + "'";
        // Any non-zero count marks the combination as existing and skips both insert and update.
        res = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query)) == 0 ? false : true;
        if (res == false)
        {
            if (PriceListLinkingId == "")
            {
                #region Insert
                try
                {
                    Con.Open();
                    cmd.Connection = Con;
                    txn = Con.BeginTransaction();
                    // The statement has no column list, so the values follow the table's column
                    // order. ODBC binds ? markers by the order in which parameters are added, not
                    // by their names, so the AddWithValue order below must not change.
                    query = "Insert into areapricelist values(?,?,?,?,?)";
                    cmd.Parameters.AddWithValue("GroupID", ddlGroup.SelectedValue);
                    cmd.Parameters.AddWithValue("SubGroupID", subGroupID);
                    cmd.Parameters.AddWithValue("PriceListID", ddlPriceList.SelectedValue);
                    cmd.Parameters.AddWithValue("FromDate", txtFromDt.Text);
                    cmd.Parameters.AddWithValue("ToDate", txtToDt.Text);
                    cmd.Transaction = txn;
                    cmd.CommandText = query;
                    // A timeout of 0 lets the command wait with no limit.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    txn.Commit();
                    // The row is committed before the audit entry and the procedure call, so a
                    // failure in those steps does not undo the insert.
                    Con.Close();

                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Add - PriceListId : " + ddlPriceList.SelectedValue +
                        ",Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // The procedure is called with mode '0' here and '1' after an update; a first
                    // result cell of "0" is read as a failure.
                    query = "exec prUpdateTransactionTableForPriceList '0','" + SqlText(ddlPriceList.SelectedValue) + "',''";
                    DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
                    {
                        exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", "Error in procedure prUpdateTransactionTableForPriceList,transaction aborted.Please check ERRORLOG table for more details.");
                        lblErrorMsg.Text = "Error While Updating Transaction table.";
                    }
                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Insert - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                catch (OdbcException Odbcexp)
                {
                    if (txn != null)
                    {
                        txn.Rollback();
                    }
                    exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Insert ", Odbcexp.ToString());
                    lblErrorMsg.Text = "Error While Inserting Data.";
                }
                finally
                {
                    // Success is inferred from an empty lblErrorMsg: the script clicks the
                    // opener's btSearch to refresh its list and then closes this popup. On any
                    // error the window stays open with its message.
                    if (lblErrorMsg.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
                #endregion
            }
            else
            {
                #region Update
                try
                {
                    Con.Open();
                    cmd.Connection = Con;
                    txn = Con.BeginTransaction();
                    // The parameters are added in ? order, with ID last to match the WHERE clause.
                    query = "update areapricelist set GroupID = ?,SubGroupId = ?,PriceListId= ?,FromDate = ?,ToDate = ? where ID = ?";
                    cmd.Parameters.AddWithValue("GroupID", ddlGroup.SelectedValue);
                    cmd.Parameters.AddWithValue("SubGroupId", subGroupID);
                    cmd.Parameters.AddWithValue("PriceListId", ddlPriceList.SelectedValue);
                    cmd.Parameters.AddWithValue("FromDate", txtFromDt.Text);
                    cmd.Parameters.AddWithValue("ToDate", txtToDt.Text);
                    cmd.Parameters.AddWithValue("ID", PriceListLinkingId);
                    cmd.Transaction = txn;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    // The old-value text saved on the first load is read back from ViewState,
                    // because the field is reset on every request.
                    valueBeforeUpdate = (string)ViewState["valueBeforeUpdate"];
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Update - PriceListId : " + ddlPriceList.SelectedValue + " Old Value : " + 
                        valueBeforeUpdate + ". New Value : Date Period : " + txtFromDt.Text + " to " + txtToDt.Text + ",For Group :" + ddlGroup.SelectedValue + " and SubgroupId :" + subGroupID, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    txn.Commit();
                    Con.Close();
                    query = "exec prUpdateTransactionTableForPriceList '1','" + SqlText(ddlPriceList.SelectedValue) + "',''";
                    DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
                    {
                        exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list linking,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                        // The row is already committed at this point, so the message reports the
                        // update as successful, and the non-empty text keeps the window open.
                        lblErrorMsg.Text = "Price List Updated Succesfully.Error While Updating Transaction table.";
                    }
                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Linking Update - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }

                }
                catch (OdbcException Odbcexp)
                {
                    if (txn != null)
                    {
                        txn.Rollback();
                    }
                    exp.WriteToLog("PriceListLinkingDetails.aspx.cs:In btnSave_Click() Function:Update ", Odbcexp.ToString());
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
                #endregion
            }
        }
        else
        {
            lblErrorMsg.Text = "Record with same details already exists.";
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Writes a script that closes the popup without saving or refreshing the opener.
        Close();
    }
    private void Close()
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
    protected void ddlGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadSubGroup();
    }
    /// <summary>
    /// Picks the subgroup chooser for the selected group: the area text box with its link button
    /// for AREA, or ddlGroupValue filled from distributors or from PCustomer columns for anything
    /// else. The placeholder hides all of them.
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
        }
        else if (ddlGroup.SelectedValue.ToUpper() == "DISTRIBUTOR")
        {
            ddlGroupValue.Visible = true;
            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            // Lists distributors whose area's AreaParentid contains the session's UserAreaID as a
            // substring; if that session value is null, SqlText yields an empty string and LIKE
            // '%%' matches any non-null parent ID.
            query = "select DISTRIBUTORID as ID,DISTRIBUTOR as Name from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid " +
                    "and AreaParentid like '%" + SqlText((string)Session["UserAreaID"]) + "%' ORDER BY DISTRIBUTOR";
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
            // The group value is concatenated unquoted as a column name, so any value failing
            // IsColumnName yields a list holding only the placeholder and no query is run.
            if (!IsColumnName(ddlGroup.SelectedValue))
            {
                ddlGroupValue.Items.Clear();
                ddlGroupValue.Items.Insert(0, "Select " + ddlGroup.SelectedItem.Text);
                return;
            }
            // Column names are built from the group value, for example CITY gives "select distinct
            // CITYID as ID,CITY as Name from PCustomer".
            query = "select distinct " + ddlGroup.SelectedValue + "ID as ID," + ddlGroup.SelectedValue + " as Name from PCustomer order by Name";
            dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlGroupValue.DataSource = dsResult;
            ddlGroupValue.DataTextField = "Name";
            ddlGroupValue.DataValueField = "ID";
            ddlGroupValue.DataBind();
            ddlGroupValue.Items.Insert(0, "Select " + ddlGroup.SelectedItem.Text);
        }

    }

    protected void ddlPriceList_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Relies on the DataSet that LoadPage stored in Session on the first request.
        DataSet ds = (DataSet)Session["dsPriceListMaster"];
        DataRow[] foundRows;
        foundRows = ds.Tables[0].Select("ID=' " + ddlPriceList.SelectedValue + "'");
        string applicableID = string.Empty;
        string Applicability = string.Empty;
        if (foundRows.Length > 0)
        {
            // Index 3 is the SALE/PURCHASE/BOTH text and index 2 the raw applicability code,
            // following the column order of LoadPage's query.
            Applicability = foundRows[0][3].ToString();
            applicableID = foundRows[0][2].ToString();
            lblApplicability.Text = "Applicability : " + Applicability;
            // A SALE price list (code "1") offers customer groups plus DISTRIBUTOR; any other code
            // limits the choice to DISTRIBUTOR and AREA.
            if (applicableID == "1")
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
    /// Only shows a warning and blocks nothing; btnSave_Click repeats the same comparison and
    /// refuses the save.
    /// </summary>
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        if (PriceListLinkingId != "")
        {
            DateTime Tdate = Convert.ToDateTime(ViewState["PriceListToDate"]);
            if (!chkToDate.Checked)
            {
                DateTime newToDate;
                // Unparsable text raises no warning here; the date validation in btnSave_Click
                // rejects it.
                if (DateTime.TryParse(txtToDt.Text, out newToDate) && newToDate < Tdate)
                {
                    lblErrorMsg.Text = "To date must be greater than already defined date.";
                }
            }
        }
    }
    protected void chkToDate_CheckedChanged(object sender, EventArgs e)
    {
        if (this.chkToDate.Checked == true)
        {
            // Clearing the box makes the save send an empty To date for an open-ended link;
            // unchecking only re-enables the box and leaves it empty.
            txtToDt.Text = "";
            txtToDt.Enabled = false;
        }
        else
        {
            txtToDt.Enabled = true;
        }
    }
}
