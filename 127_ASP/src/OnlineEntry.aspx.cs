/*
 * Runs a web page for entering manual sales, either a distributor's sales to customers or a
 * customer's retail sales, chosen by rbSelection and kept in Session["tertiarySale"]. Counts of
 * settings rows in DistributorFileTypeSettings or CustomerFileTypeSettings decide which filters,
 * grid columns and date mode apply: a month and year picker when Period is "7", otherwise one
 * typed invoice date. btnGo validates the choices and loads the grid through LoadSales and
 * RetrieveData, and later edits rebind it through BindData. Footer inserts, row updates and
 * deletes write MANUALSALESENTRY and SALES together in one ODBC transaction, or write RETAILSALES
 * and its backup table, and then add audit log entries.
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
using System.Data.SqlClient;

public partial class OnlineEntry : System.Web.UI.Page
{

    /// <summary>
    /// dmGen does combo fills (FillCombo), single-value lookups (ReturnScaler), plain statements
    /// (ExecuteSQLQuery) and the next-id read (GetIntID), each called with the "ConnectionString"
    /// setting. The SqlClient code in this class uses the "SqlConnectionString" setting instead.
    /// </summary>
    GenClass dmGen = new GenClass();
    Linking link = new Linking();

    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

    /// <summary>
    /// Only ddlDist_SelectedIndexChanged creates and opens this connection, to read the Period
    /// setting. That handler's finally block closes it, and its null check covers requests where
    /// the connection was never created.
    /// </summary>
    OdbcConnection conn = null;

    /// <summary>
    /// Shared ODBC connection for the write transactions. gdv_RowCommand and UpdateCustomer open it
    /// and begin TransactionOdbc on it. InsertData, InsertSales, UpdateData and UpdateSales all run
    /// their commands on this same connection, so their changes commit or roll back as one unit.
    /// The handlers close it after commit.
    /// </summary>
    OdbcConnection ConnectionInsert = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// A new page object is built for every request, so this box starts each request with empty
    /// Text. It is replaced by the grid's txtVoucherNo box only when ViewState["VoucherNoActive"]
    /// is above zero. Otherwise its empty Text sends the voucher number to the fallback: maxId on
    /// insert, or the stored old number on update.
    /// </summary>
    TextBox VoucherNum = new TextBox();
    /// <summary>
    /// Voucher number chosen by the insert, update and delete handlers and passed to the SALES and
    /// MANUALSALESENTRY statements and to the duplicate check.
    /// </summary>
    string VoucherNo = "";


    /// <summary>
    /// Holds the text of almost every SQL statement in this class, and many methods overwrite it in
    /// turn. The catch blocks log its current value, which is the last statement assigned before
    /// the error occurred.
    /// </summary>
    string Query;

    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// division holds the session's item classification text with double quotes turned into single
    /// quotes, and it is inserted into PItem queries as a WHERE condition. strAreaId starts as the
    /// user's area. ddlDist_SelectedIndexChanged replaces it with the distributor's AREAID and
    /// copies that value to Session["strAreaId"], which the item lists read.
    /// </summary>
    string division = "", areaId = "", userId = "", strAreaId = "", strAreaId1 = "";

    /// <summary>
    /// Plain fields return to their initial values on each request. CheckValidRBCriteria recomputes
    /// chkParty, chkBrand and chkItem as 0 or 1 during Page_Load, and maxId is filled just before
    /// an insert.
    /// </summary>
    int cntPeriod = 0, maxId = 0, chkParty = 0, chkBrand = 0, chkItem = 0;
    /// <summary>
    /// grdParty, grdBrand and grdItem record which rbCriteria choice is active. They are stored in
    /// ViewState so they survive postbacks, and a missing entry reads as 0 because
    /// Convert.ToInt32(null) returns 0. rbCriteria_SelectedIndexChanged sets at most one of them to
    /// 1, and ddlDist_SelectedIndexChanged resets all three. itemBrand keeps the raw BRAND settings
    /// count for the chosen distributor.
    /// </summary>
    int grdParty { get { return Convert.ToInt32(ViewState["grdParty"]); } set { ViewState["grdParty"] = value; } }
    int grdBrand { get { return Convert.ToInt32(ViewState["grdBrand"]); } set { ViewState["grdBrand"] = value; } }
    int grdItem { get { return Convert.ToInt32(ViewState["grdItem"]); } set { ViewState["grdItem"] = value; } }
    int itemBrand { get { return Convert.ToInt32(ViewState["itemBrand"]); } set { ViewState["itemBrand"] = value; } }
    string oldCustId = "", oldItemId = "";
    /// <summary>
    /// Per-request results of the settings counts made by getHideColumnsTrue, LoadSales, BindData
    /// and OnPaging. brand is compared with exactly 1 to choose between the brand list and the item
    /// list for the footer combo.
    /// </summary>
    int party = 0, item = 0, sQty = 0, sQtyC = 0, fQty = 0, price = 0, brand = 0;
    /// <summary>
    /// Voucher, chalanNo and chalanDt are the settings counts that show or hide grid columns 5, 6
    /// and 7. returnValue receives the results of both duplicate checks.
    /// </summary>
    int chalanNo = 0, chalanDt = 0, Voucher = 0, returnValue = 0;

    /// <summary>
    /// Transaction begun on ConnectionInsert by the insert and update handlers and passed to every
    /// command in that unit. InsertData, InsertSales and UpdateSales rethrow their failures, and
    /// the handler's catch then calls Rollback on it.
    /// </summary>
    OdbcTransaction TransactionOdbc;

    /// <summary>
    /// Runs before every event handler on every request. Session must already hold
    /// ItemClassificationCriteria, UserId and UserAreaID; if ItemClassificationCriteria is missing,
    /// the ToString call below throws.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Double quotes become single quotes so the stored criteria can be placed directly in a
        // SQL WHERE clause. For example, a stored condition Code = "A" becomes Code = 'A'.
        division = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
        userId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        strAreaId1 = (string)Session["UserAreaID"];
        areaId = link.GetAreaId(connectionString, userId);
        // Both message labels are cleared on every request, so a message shows only on the
        // postback that set it.
        errLabel.Text = "";
        errLbl.Text = "";

        aceCustomerNameOFOnlineEntry.ContextKey = "";

        // First request only: every optional panel and the distributor list start hidden, and a
        // choice in rbSelection must be made before ddlDist appears.
        if (!Page.IsPostBack)
        {
            chkAsInvoiceDt.Checked = false;
            allPanel.Visible = false;
            custPanel.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            rbCriteria.Visible = false;
            lblDist.Visible = false;
            ddlDist.Visible = false;
            VoucherNum.Text = "";
        }

        // Runs on every request after posted values are loaded, so the counts reflect the ddlDist
        // value being submitted. Each 0/1 flag then enables or disables one radio item: index 0
        // customer, 1 brand, 2 item. This is the same index order that
        // rbCriteria_SelectedIndexChanged uses.
        CheckValidRBCriteria();

        if (chkParty == 0)
        {
            rbCriteria.Items[0].Enabled = false;
        }
        else
        {
            rbCriteria.Items[0].Enabled = true;
        }

        if (chkBrand == 0)
        {
            rbCriteria.Items[1].Enabled = false;
        }
        else
        {
            rbCriteria.Items[1].Enabled = true;
        }


        if (chkItem == 0)
        {
            rbCriteria.Items[2].Enabled = false;
        }
        else
        {
            rbCriteria.Items[2].Enabled = true;
        }
    }

    /// <summary>
    /// Counts DistributorFileTypeSettings rows for the selected distributor that have ModuleType 1
    /// and a true Party, Item or BRAND flag, and turns each count into 0 or 1. Each query opens its
    /// own connection. If a query fails, the error is logged and that flag keeps its value from
    /// earlier in the request, which is 0 on a new request.
    /// </summary>
    private void CheckValidRBCriteria()
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Party = 'true'";
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(Query, check_Conn_Open);
            cmd.CommandType = CommandType.Text;
            chkParty = Convert.ToInt32(cmd.ExecuteScalar());
            check_Conn_Open.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
        // Collapses the count to a flag, so two or three matching settings rows still give
        // chkParty 1, and zero rows give 0.
        if (chkParty == 0)
        {
            chkParty = 0;
        }
        else
        {
            chkParty = 1;
        }

        Query = "";
        // Same count as above for the Item flag, on a separate connection so one failure does not
        // skip the other checks.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Item = 'true'";
        SqlConnection check1 = new SqlConnection(strConnString);
        try
        {
            check1.Open();
            SqlCommand cmd = new SqlCommand(Query, check1);
            cmd.CommandType = CommandType.Text;
            chkItem = Convert.ToInt32(cmd.ExecuteScalar());
            check1.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check1.State == ConnectionState.Open)
            {
                check1.Close();
            }
        }
        if (chkItem == 0)
        {
            chkItem = 0;
        }
        else
        {
            chkItem = 1;
        }


        Query = "";
        // Same count for BRAND. Page_Load uses it to enable rbCriteria item 1.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";

        SqlConnection check2 = new SqlConnection(strConnString);
        try
        {
            check2.Open();
            SqlCommand cmd = new SqlCommand(Query, check2);
            cmd.CommandType = CommandType.Text;
            chkBrand = Convert.ToInt32(cmd.ExecuteScalar());
            check2.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check2.State == ConnectionState.Open)
            {
                check2.Close();
            }
        }
        if (chkBrand == 0)
        {
            chkBrand = 0;
        }
        else
        {
            chkBrand = 1;
        }
    }
    /// <summary>
    /// Fills the month list from PDate and the year list with the calendar years of the financial
    /// year that contains today's month. Each list gets a placeholder at index 0, and btnGo checks
    /// that placeholder by its text.
    /// </summary>
    private void fillMonthYearCombo()
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        string fYear = "";
        // Each month's value is the PDate [Month] number and its display text is MonthName.
        // RetrieveData and the write handlers later parse the display text, not the value.
        Query = "select distinct [Month], MonthName from PDate order by [MONTH]";
        ddlMonth.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlMonth.DataTextField = "MonthName";
        ddlMonth.DataValueField = "Month";
        ddlMonth.DataBind();
        ddlMonth.Items.Insert(0, "Select Month");

        Query = "";
        // Finds the FYear of the current calendar month and year, which then decides which years
        // are offered.
        Query = "select distinct FYear from pdate where MONTH = '" + DateTime.Now.Month + "' and YEAR = '" + DateTime.Now.Year + "'";
        SqlConnection conn = new SqlConnection(strConnString);
        try
        {
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            using (SqlCommand cmd = new SqlCommand(Query, conn))
            {
                cmd.CommandType = CommandType.Text;

                // When no PDate row matches, ExecuteScalar returns null. Null is not DBNull, so
                // the branch still runs and Convert.ToString(null) leaves fYear empty. A DBNull
                // result skips the branch, which also leaves fYear empty.
                Object obj = cmd.ExecuteScalar();
                if (obj != System.DBNull.Value)
                {
                    fYear = Convert.ToString(cmd.ExecuteScalar());
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :fillMonthYearCombo Query: " + Query, ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

        Query = "";
        // Lists every calendar year that shares the FYear found above, so a financial year
        // spanning two calendar years offers both years.
        Query = "select distinct YEAR from PDate where FYEAR = '" + fYear + "'";
        ddlYear.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlYear.DataTextField = "YEAR";
        ddlYear.DataValueField = "YEAR";
        ddlYear.DataBind();
        ddlYear.Items.Insert(0, "Select YEAR");
    }

    /// <summary>
    /// Reconfigures the page for a newly chosen distributor or customer: date mode, voucher entry,
    /// brand setting and area. It then clears the criteria and empties the grid. Any error is
    /// logged, and the finally block closes the ODBC connection if it was opened.
    /// </summary>
    protected void ddlDist_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";

            // rbSelection index 0 is distributor mode, where Session["tertiarySale"] is "0". The
            // else branch handles customer mode, which reads Period from CustomerFileTypeSettings
            // instead.
            if (rbSelection.SelectedIndex.ToString() == "0")
            {
                string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // A ConnectionTimeout of 0 means the open waits with no time limit.
                conn.ConnectionTimeout = 0;
                conn.Open();

                OdbcCommand cmd_PERIOD = new OdbcCommand("select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'", conn);
                // The scalar is fetched once for the test and again for parsing. With no settings
                // row the result is null, cntPeriod stays 0 and the daily date box is shown. A
                // value that int.Parse cannot read throws into the outer catch.
                object pValue = cmd_PERIOD.ExecuteScalar();
                if (pValue != null || pValue is DBNull)
                {
                    cntPeriod = int.Parse(cmd_PERIOD.ExecuteScalar().ToString());
                }

                // Period "7" switches to month and year selection and fills those lists. Any other
                // value asks for one invoice date. RetrieveData, BindData and the write handlers
                // make the same Period test, so they all derive the voucher date the same way.
                if (cntPeriod == 7)
                {
                    monthPanel.Visible = true;
                    txtInvoiceDate.Text = "";
                    pnlDaily.Visible = false;
                    fillMonthYearCombo();
                    lblNote.Text = "";
                    lblWarning.Text = "";
                    pnlSameAsInvcDt.Visible = true;
                }
                else
                {
                    monthPanel.Visible = false;
                    pnlDaily.Visible = true;
                    txtInvoiceDate.Text = "";
                    lblNote.Text = "You have to enter Sale for selected date.";
                    lblWarning.Text = "";
                    pnlSameAsInvcDt.Visible = true;
                }


                // tmp counts settings rows with Voucher=1. It is stored in
                // ViewState["VoucherNoActive"] so that later insert, update and delete postbacks
                // know whether to read the voucher box in the grid.
                int tmp = 0;
                Query = "";
                Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and  Voucher=1";

                SqlConnection cmd_one = new SqlConnection(strConnString);
                try
                {
                    cmd_one.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_one);
                    cmd.CommandType = CommandType.Text;
                    tmp = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd_one.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_one.State == ConnectionState.Open)
                    {
                        cmd_one.Close();
                    }
                }

                this.ViewState["VoucherNoActive"] = tmp;

                // The raw count is stored in the itemBrand ViewState property, and
                // gdv_RowDataBound compares it with 1.
                Query = "";
                Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";

                SqlConnection cmdBrand = new SqlConnection(strConnString);
                try
                {
                    cmdBrand.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmdBrand);
                    cmd.CommandType = CommandType.Text;
                    itemBrand = Convert.ToInt32(cmd.ExecuteScalar());
                    cmdBrand.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                }
                finally
                {
                    if (cmdBrand.State == ConnectionState.Open)
                    {
                        cmdBrand.Close();
                    }
                }


                // The distributor's AREAID is saved to Session["strAreaId"], which every
                // area-filtered item list reads afterwards: ddlFill, the footer combo and the edit
                // combo. The customer-mode branch does not change it.
                Query = "";
                Query = "select distinct AREAID from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_fill11 = new SqlConnection(strConnString);
                try
                {
                    cmd_fill11.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_fill11);
                    cmd.CommandType = CommandType.Text;
                    strAreaId = Convert.ToString(cmd.ExecuteScalar());
                    Session["strAreaId"] = strAreaId;
                    cmd_fill11.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_fill11.State == ConnectionState.Open)
                    {
                        cmd_fill11.Close();
                    }
                }
                // Drops the criteria and filters left from the previous distributor and resets the
                // three ViewState flags to 0. This stops RetrieveData and BindData from filtering
                // by a customer, brand or item chosen for an earlier distributor.
                allPanel.Visible = false;
                custPanel.Visible = false;
                rbCriteria.Visible = true;
                rbCriteria.Items[0].Selected = false;
                rbCriteria.Items[1].Selected = false;
                rbCriteria.Items[2].Selected = false;
                txtCustHistory.Text = "";
                hdfCustomerid.Value = "";
                ddlFill.Items.Clear();

                grdBrand = 0;
                grdItem = 0;
                grdParty = 0;
            }
            else
            {
                // Customer mode reads Period through the helper, and only the date controls
                // change. rbCriteria stays hidden, so no criterion flag is ever set in this mode.
                string getIndicator = string.Empty;
                Query = "select Period from dbo.CustomerFileTypeSettings where ModuleType = 1 and CustomerId = '" + ddlDist.SelectedValue + "'";
                getIndicator = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                if (getIndicator == "7")
                {
                    monthPanel.Visible = true;
                    txtInvoiceDate.Text = "";
                    pnlDaily.Visible = false;
                    fillMonthYearCombo();
                }
                else
                {
                    monthPanel.Visible = false;
                    pnlDaily.Visible = true;
                    txtInvoiceDate.Text = "";
                }

            }
            // The grid is always emptied, so rows from the previous selection cannot be edited
            // under the new one.
            ClearGrid();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :ddlDist_SelectedIndexChanged Add Update Operation ", ex.ToString());
        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Sets grdParty, grdBrand or grdItem to 1 for the chosen radio index (0 customer, 1 brand, 2
    /// item) and clears the other two. The brand and item choices both fill ddlFill from the same
    /// area-filtered PItem list. They differ only in the placeholder text, which btnGo checks to
    /// detect that nothing was chosen.
    /// </summary>
    protected void rbCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        txtCustHistory.Text = "";
        hdfCustomerid.Value = "";
        ddlFill.Items.Clear();
        // Index 0 shows the customer search panel. The chosen customer id is expected later in
        // hdfCustomerid.
        if (rbCriteria.SelectedIndex.ToString() == "0")
        {
            custPanel.Visible = true;
            allPanel.Visible = false;
            grdParty = 1;
        }
        else
        {
            grdParty = 0;
        }

        if (rbCriteria.SelectedIndex.ToString() == "1")
        {
            allPanel.Visible = true;
            custPanel.Visible = false;
            Query = "";
            // With a classification condition the list is narrowed by it. In both forms, an item
            // qualifies when an AreaItemRelevance row has an AreaParentId containing the area id,
            // or an areaid among the area codes that fnGetUserAreaParent returns for that area.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                Query = "select distinct ItemId, Item from PItem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
            }
            else
            {
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
            }
            ddlFill.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlFill.DataTextField = "Item";
            ddlFill.DataValueField = "ItemId";
            ddlFill.DataBind();
            // Items.Insert with a plain string creates a ListItem whose Value equals its Text, so
            // the placeholder's SelectedValue is also "Select BRAND".
            ddlFill.Items.Insert(0, "Select BRAND");
            grdBrand = 1;
        }
        else
        {
            grdBrand = 0;
        }

        if (rbCriteria.SelectedIndex.ToString() == "2")
        {
            allPanel.Visible = true;
            custPanel.Visible = false;
            Query = "";
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                Query = "select distinct ItemId, Item from PItem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
            }
            else
            {
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
            }
            ddlFill.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlFill.DataTextField = "Item";
            ddlFill.DataValueField = "ItemId";
            ddlFill.DataBind();
            ddlFill.Items.Insert(0, "Select ITEM");
            grdItem = 1;
        }
        else
        {
            grdItem = 0;
        }

        // Changing the criterion empties the grid, and the rows come back only when btnGo is
        // pressed again.
        ClearGrid();
    }

    /// <summary>
    /// Loads the grid for btnGo and btnProcessDaily_Click. It fetches rows with RetrieveData, binds
    /// them (or a hidden blank row so the header and footer still render), applies column
    /// visibility, and fills the footer item combo with the brand or item list. If the final fill
    /// in RetrieveData failed, the DataSet has no table and Tables[0] throws.
    /// </summary>
    private void LoadSales()
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        DataSet ds = RetrieveData();
        DataTable dt = ds.Tables[0];

        // An empty result would render no footer row, and getBrands and getItems look up their
        // combo in gdv.FooterRow. FixGridHeader therefore binds a hidden placeholder row first.
        if (dt.Rows.Count == 0)
        {
            FixGridHeader(dt);
            getHideColumnsTrue();
        }
        else
        {
            gdv.DataSource = dt;
            gdv.DataBind();
            getHideColumnsTrue();
        }


        // tbl and col choose the settings table and key column for the current mode: distributor
        // settings for "0", customer settings for "1".
        string tbl = "";
        string col = "";
        string val = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            val = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            val = ddlDist.SelectedValue;
        }

        Query = "";
        // brand holds the raw count, so the brand list is used only when exactly one BRAND row
        // matches. Zero or several matching rows lead to the item list.
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";

        SqlConnection check_Brand = new SqlConnection(strConnString);
        try
        {
            check_Brand.Open();
            SqlCommand cmd = new SqlCommand(Query, check_Brand);
            cmd.CommandType = CommandType.Text;
            brand = Convert.ToInt32(cmd.ExecuteScalar());
            check_Brand.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :LoadSales Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check_Brand.State == ConnectionState.Open)
            {
                check_Brand.Close();
            }
        }
        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// Builds and runs the grid query for the selected distributor or customer on the chosen
    /// voucher date, narrowed by the active criterion. It also stores the Period and the selected
    /// date in ViewState for the chalan-date prefill in gdv_RowDataBound. Returns a DataSet with no
    /// tables when the final query fails.
    /// </summary>
    private DataSet RetrieveData()
    {
        int bpc = 0;
        string strDist = "";
        string strParty = "";
        string strItem = "";
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strFMonthYr = "";
        string strDistPeriod = string.Empty;
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        strDistPeriod = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        // Stored so gdv_RowDataBound can read the Period during the footer bind that follows,
        // without another query.
        this.ViewState["StrDistPeriod"] = strDistPeriod;

        if (strDistPeriod == "7")
        {
            // Joins "01", the month text shown in ddlMonth and the year into
            // "01-<MonthName>-<YEAR>", which DateTime.Parse reads under the current culture.
            // LastDayOfMonthFromDateTime then moves it to the month's last day, formatted
            // yyyy-MM-dd. A placeholder month or year would make Parse throw, and btnGo blocks
            // that case.
            string strMonth = ("01" + "-" + (ddlMonth.SelectedItem).ToString() + "-" + (ddlYear.SelectedItem).ToString()).ToString();
            string strVouchDate = (LastDayOfMonthFromDateTime(DateTime.Parse(strMonth.ToString()))).ToString("yyyy-MM-dd");
            strFMonthYr = strVouchDate;
            // Stores the unformatted 01-<month>-<year> text so the footer chalan date can be
            // prefilled with it when chkAsInvoiceDt is ticked.
            this.ViewState["seldate"] = strMonth;
        }
        else
        {
            // Daily mode: the typed date is normalised to yyyy-MM-dd. This matches
            // convert(varchar(10),VoucherDate,120) in the queries below, which produces the same
            // yyyy-mm-dd text.
            string strVouchDate = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd");
            strFMonthYr = strVouchDate;
            // Stored for the same prefill in daily mode, where gdv_RowDataBound reformats it as
            // dd-MMM-yyyy.
            this.ViewState["selLstDayOfMonth"] = strVouchDate;
        }

        // Customer criterion: with no customer picked, the distributor's UnkCustomerId is used.
        // Otherwise the last 15 characters of hdfCustomerid are used; for example, a 20-character
        // value keeps characters 6 to 20. A value shorter than 15 characters makes Substring throw
        // ArgumentOutOfRangeException.
        if (grdParty == 1)
        {
            if (hdfCustomerid.Value.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                try
                {
                    cmd_UnkCust.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                    cmd.CommandType = CommandType.Text;
                    strParty = Convert.ToString(cmd.ExecuteScalar());
                    cmd_UnkCust.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_UnkCust.State == ConnectionState.Open)
                    {
                        cmd_UnkCust.Close();
                    }
                }
            }
            else
            {
                string lastSixChar = hdfCustomerid.Value;
                strParty = lastSixChar.Substring(lastSixChar.Length - 15);
            }
        }
        // Item criterion: the ddlFill value is used, and an empty selection falls back to the
        // distributor's UnkItemId.
        if (grdItem == 1)
        {
            strItem = ddlFill.SelectedValue.ToString();
            if (strItem.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_one = new SqlConnection(strConnString);
                try
                {
                    cmd_one.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_one);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_one.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_one.State == ConnectionState.Open)
                    {
                        cmd_one.Close();
                    }
                }
            }
        }
        // Brand criterion: the selected ddlFill value goes into both strDist and strItem. If it is
        // empty, an ItemId is looked up in pitem for that brand value with Volume '9000' and
        // ITEMSIZE '9L'. If strItem is still empty, the distributor's UnkItemId is used.
        if (grdBrand == 1)
        {
            strItem = "";
            strDist = ddlFill.SelectedValue.ToString();
            strItem = strDist.ToString();
            if (strDist.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + strDist.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";

                SqlConnection cmd_two = new SqlConnection(strConnString);
                try
                {
                    cmd_two.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_two);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_two.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_two.State == ConnectionState.Open)
                    {
                        cmd_two.Close();
                    }
                }
            }
            if (strItem.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_three = new SqlConnection(strConnString);
                try
                {
                    cmd_three.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_three);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_three.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_three.State == ConnectionState.Open)
                    {
                        cmd_three.Close();
                    }
                }
            }
        }

        // Table and key column for the count below: distributor settings in mode "0", customer
        // settings in mode "1".
        string tbl = "";
        string col = "";
        string val = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            val = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            val = ddlDist.SelectedValue;
        }


        Query = "";
        // bpc here is a count of settings rows with QtyType '12' and SaleQuantity true, not the
        // per-item PItem.bpc. It is inserted into the SQL CASE: when the count equals 1,
        // SaleQuantityB shows the whole stored quantity; otherwise it shows the remainder after
        // full I.bpc units.
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and QtyType = '12' and " + col + " = '" + val + "' and SaleQuantity = 'true'";

        SqlConnection cmd_four = new SqlConnection(strConnString);
        try
        {
            cmd_four.Open();
            SqlCommand cmd = new SqlCommand(Query, cmd_four);
            cmd.CommandType = CommandType.Text;
            bpc = Convert.ToInt32(cmd.ExecuteScalar());
            cmd_four.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
        }
        finally
        {
            if (cmd_four.State == ConnectionState.Open)
            {
                cmd_four.Close();
            }
        }

        // Filter order in distributor mode: brand (strDist), then customer (strParty, bound as
        // @CustomerId), then item (strItem), else every undeleted row for the date. The brand and
        // item branches build the same ItemId filter. Worked row: SaleQuantity 27 with I.bpc 12
        // gives SaleQuantityC floor(27/12) = 2 and SaleQuantityB 27 % 12 = 3. When the settings
        // count is 1, SaleQuantityB is 27.
        string stQuery = "";
        if (Convert.ToString(Session["tertiarySale"]) == "0")
        {
            if (strDist.ToString() != "")
            {
                // Style 106 formats ChalanDate as 'dd mon yyyy', and replacing the spaces gives
                // dd-mon-yyyy text. Customer is shown as party, area, licence type and licence
                // number joined by commas, then '_' and the CustomerId.
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = '" + strDist.ToString() + "' ORDER BY M.ID ";

            }
            else if (strParty.ToString() != "")
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber,REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustomerId ORDER BY M.ID ";
            }
            else if (strItem.ToString() != "")
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = '" + strItem.ToString() + "' ORDER BY M.ID";

            }
            else
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
            }
        }

        // Customer mode reads RETAILSALES for the customer chosen in ddlDist. ID and the
        // distributor-only columns come back as empty strings, and no Voucher column is selected.
        if (Convert.ToString(Session["tertiarySale"]) == "1")
        {
            stQuery = "select '' ID, M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], '' FreeQuantity, '' ChalanNumber, '' ChalanDate, '' PriceToStockiest from RETAILSALES M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.CustomerId = '" + ddlDist.SelectedValue + "' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ";
        }

        DataSet dsSales = new DataSet();
        SqlConnection con = new SqlConnection(strConnString);

        try
        {
            con.Open();
            SqlCommand cmd = new SqlCommand(stQuery, con);
            // @CustomerId is always added. Queries without that marker leave it unused, which
            // SqlClient accepts.
            cmd.Parameters.AddWithValue("@CustomerId", strParty);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            sda.Fill(dsSales);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData Query:" + Query, ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dsSales;
    }

    /// <summary>
    /// Appends one default row so the GridView renders its header and footer even when there are no
    /// sales, then hides that row and removes its cells so it is neither visible nor editable. The
    /// DataTable passed in keeps the added row.
    /// </summary>
    private void FixGridHeader(DataTable dataSource)
    {
        dataSource.Rows.Add(dataSource.NewRow());
        gdv.DataSource = dataSource;
        gdv.DataBind();
        gdv.Rows[0].Visible = false;
        gdv.Rows[0].Controls.Clear();
    }

    /// <summary>
    /// Rebinds the grid after paging, edit-mode changes and writes. It uses the same date and
    /// criterion rules as RetrieveData but runs through GetData, and afterwards refills the footer
    /// item combo. Here strDist holds the customer id and strParty the brand choice, the reverse of
    /// their roles in RetrieveData.
    /// </summary>
    private void BindData()
    {
        int bpc = 0;
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strParty = "";
        string strDist = "";
        string strItem = "";
        errLbl.Text = "";
        errLabel.Text = "";

        string strFMonthYr = "";
        string strDistPeriod = string.Empty;

        // Same Period rule as RetrieveData: "7" gives the selected month's last day, otherwise the
        // typed date is used, both formatted yyyy-MM-dd.
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        strDistPeriod = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        if (strDistPeriod == "7")
        {
            string strMonth = ("01" + "-" + (ddlMonth.SelectedItem).ToString() + "-" + (ddlYear.SelectedItem).ToString()).ToString();
            string strVouchDate = (LastDayOfMonthFromDateTime(DateTime.Parse(strMonth.ToString()))).ToString("yyyy-MM-dd");
            strFMonthYr = strVouchDate;
        }
        else
        {
            string strVouchDate = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd");
            strFMonthYr = strVouchDate;
        }

        // Customer criterion, stored in strDist: UnkCustomerId when no customer is picked,
        // otherwise the last 15 characters of hdfCustomerid.
        if (grdParty == 1)
        {
            if (hdfCustomerid.Value.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                try
                {
                    cmd_UnkCust.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                    cmd.CommandType = CommandType.Text;
                    strDist = Convert.ToString(cmd.ExecuteScalar());
                    cmd_UnkCust.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_UnkCust.State == ConnectionState.Open)
                    {
                        cmd_UnkCust.Close();
                    }
                }
            }
            else
            {
                string lastSixChar = hdfCustomerid.Value;
                strDist = lastSixChar.Substring(lastSixChar.Length - 15);
            }
        }
        // Item criterion: the ddlFill item, or UnkItemId when none is selected.
        if (grdItem == 1)
        {
            strItem = ddlFill.SelectedValue.ToString();
            if (strItem.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_two = new SqlConnection(strConnString);
                try
                {
                    cmd_two.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_two);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_two.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_two.State == ConnectionState.Open)
                    {
                        cmd_two.Close();
                    }
                }
            }
        }
        // Brand criterion: strParty and strItem both take the ddlFill value, with the same pitem
        // and UnkItemId fallbacks as RetrieveData when it is empty.
        if (grdBrand == 1)
        {
            strItem = "";
            strParty = ddlFill.SelectedValue.ToString();
            strItem = strParty.ToString();
            if (strParty.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + strParty.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";

                SqlConnection cmd_three = new SqlConnection(strConnString);
                try
                {
                    cmd_three.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_three);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_three.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_three.State == ConnectionState.Open)
                    {
                        cmd_three.Close();
                    }
                }
            }
            if (strItem.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_four = new SqlConnection(strConnString);
                try
                {
                    cmd_four.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_four);
                    cmd.CommandType = CommandType.Text;
                    strItem = Convert.ToString(cmd.ExecuteScalar());
                    cmd_four.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_four.State == ConnectionState.Open)
                    {
                        cmd_four.Close();
                    }
                }
            }
        }

        string tbl = "";
        string col = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            string distId = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            string tertiaryDistId = ddlDist.SelectedValue;
        }

        Query = "";
        // bpc is the settings count that switches the SaleQuantityB column between the remainder
        // and the full quantity, as in RetrieveData.
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and QtyType = '12' and " + col + " = '" + ddlDist.SelectedValue + "' and SaleQuantity = 'true'";

        SqlConnection cmd_Qty = new SqlConnection(strConnString);
        try
        {
            cmd_Qty.Open();
            SqlCommand cmd = new SqlCommand(Query, cmd_Qty);
            cmd.CommandType = CommandType.Text;
            bpc = Convert.ToInt32(cmd.ExecuteScalar());
            cmd_Qty.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
        }
        finally
        {
            if (cmd_Qty.State == ConnectionState.Open)
            {
                cmd_Qty.Close();
            }
        }

        // Same order as RetrieveData with the variable roles swapped: brand (strParty) first, then
        // customer (strDist, bound as @CustomerId), then item, else all undeleted rows for the
        // date.
        string stQuery = "";
        if (Convert.ToString(Session["tertiarySale"]) == "0")
        {
            if (strParty.ToString() != "")
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = '" + strParty.ToString() + "' ORDER BY M.ID ";

            }
            else if (strDist.ToString() != "")
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustomerId ORDER BY M.ID ";

            }
            else if (strItem.ToString() != "")
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = '" + strItem.ToString() + "' ORDER BY M.ID";
            }
            else
            {
                stQuery = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, M.PriceToStockiest,M.VoucherNumber as Voucher from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.DistributorId = '" + ddlDist.SelectedValue + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
            }
        }

        if (Convert.ToString(Session["tertiarySale"]) == "1")
        {
            stQuery = "select '' ID, M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + bpc + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], '' FreeQuantity, '' ChalanNumber, '' ChalanDate, '' PriceToStockiest from RETAILSALES M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + strFMonthYr.ToString() + "' and M.CustomerId = '" + ddlDist.SelectedValue + "' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ";
        }

        // The command has no connection yet. GetData attaches one, opens it and fills a DataTable,
        // returning an empty table if anything fails.
        SqlCommand cmdSales = new SqlCommand(stQuery);
        cmdSales.Parameters.AddWithValue("@CustomerId", strDist);
        gdv.DataSource = GetData(cmdSales);
        gdv.DataBind();


        Query = "";
        // Same brand-or-item choice as LoadSales. It must come after DataBind because binding
        // rebuilds gdv.FooterRow and the combo inside it.
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";

        SqlConnection cmd_check = new SqlConnection(strConnString);
        try
        {
            cmd_check.Open();
            SqlCommand cmd1 = new SqlCommand(Query, cmd_check);
            cmd1.CommandType = CommandType.Text;
            brand = Convert.ToInt32(cmd1.ExecuteScalar());
            cmd_check.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
        }
        finally
        {
            if (cmd_check.State == ConnectionState.Open)
            {
                cmd_check.Close();
            }
        }

        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// Runs a SELECT command that was built without a connection: it assigns a new SqlConnection,
    /// opens it, fills a DataTable and closes the connection in finally. Errors are logged with the
    /// command text and an empty DataTable is returned, so callers bind an empty grid or list
    /// instead of failing.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        String strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        SqlConnection con = new SqlConnection(strConnString);
        try
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :GetData  Query:" + cmd.CommandText.ToString(), ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        return dt;
    }

    /// <summary>
    /// BindData sets the data source and fills the footer combo. After PageIndex changes, the
    /// second DataBind recreates the rows and the footer, so the brand or item list has to be
    /// filled again below.
    /// </summary>
    protected void OnPaging(object sender, GridViewPageEventArgs e)
    {
        BindData();
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();

        string tbl = "";
        string col = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            string distId = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            string tertiaryDistId = ddlDist.SelectedValue;
        }
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";

        SqlConnection attent = new SqlConnection(strConnString);
        try
        {
            attent.Open();
            SqlCommand cmd = new SqlCommand(Query, attent);
            cmd.CommandType = CommandType.Text;
            brand = Convert.ToInt32(cmd.ExecuteScalar());
            attent.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :OnPaging  Query:" + Query, ex.ToString());
        }
        finally
        {
            if (attent.State == ConnectionState.Open)
            {
                attent.Close();
            }
        }
        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// EditIndex is set before BindData so the chosen row renders with its edit template. Every
    /// footer insert control is then disabled, leaving only the edited row changeable, and the
    /// edited row's own voucher box is disabled too. The local VoucherNum declared below hides the
    /// field of the same name.
    /// </summary>
    protected void EditCustomer(object sender, GridViewEditEventArgs e)
    {
        gdv.EditIndex = e.NewEditIndex;
        BindData();

        Button btnInsert = (Button)gdv.FooterRow.FindControl("btnInsert");
        btnInsert.Enabled = false;

        TextBox txtSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
        txtSaleQuantity.Enabled = false;

        TextBox txtSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
        txtSaleQuantityB.Enabled = false;

        DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        cmbItemId.Enabled = false;

        TextBox txtCustomerID = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");
        txtCustomerID.Enabled = false;

        TextBox txtPriceToStockiest = (TextBox)gdv.FooterRow.FindControl("txtPriceToStockiest");
        txtPriceToStockiest.Enabled = false;

        TextBox VoucherNum = (TextBox)gdv.FooterRow.FindControl("txtVoucherNo");
        VoucherNum.Enabled = false;

        TextBox txtChalanNumber = (TextBox)gdv.FooterRow.FindControl("txtChalanNumber");
        txtChalanNumber.Enabled = false;

        TextBox txtChalanDate = (TextBox)gdv.FooterRow.FindControl("txtChalanDate");
        txtChalanDate.Enabled = false;


        GridViewRow row = gdv.Rows[e.NewEditIndex];
        TextBox VoucherNo = (TextBox)row.FindControl("txtVoucherNo");
        VoucherNo.Enabled = false;
    }

    /// <summary>
    /// EditIndex -1 means no row is in edit mode, and rebinding restores the normal item templates.
    /// </summary>
    protected void CancelEdit(object sender, GridViewCancelEditEventArgs e)
    {
        gdv.EditIndex = -1;
        BindData();
    }

    /// <summary>
    /// Saves an edited grid row. Distributor mode reads the old row's voucher number, distributor,
    /// customer and item, marks the old MANUALSALESENTRY row deleted, inserts a replacement row
    /// with the same Id, and updates the matching SALES row, all in one ODBC transaction. Customer
    /// mode updates RETAILSALES and adds a RETAILSALES_Backup row. Duplicates and missing values
    /// are reported in errLabel.
    /// </summary>
    protected void UpdateCustomer(object sender, GridViewUpdateEventArgs e)
    {
        string strPartyId = "";
        string strItemId;
        string strItem = "";
        string strParty = "";
        string strDate = "";
        string strDist = "";
        string custCode = "";
        string itemCode = "";
        string vouchNo = "";
        string chalNo = "";
        int freeQuant = 0;
        int bpc = 0;
        int saleQty = 0;
        Double priceToStock = 0;

        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        getBPCQty(ddlDist.SelectedValue);

        // The grid's data key for this row is the MANUALSALESENTRY Id, which keys every old-row
        // lookup below.
        string id = gdv.DataKeys[e.RowIndex].Value.ToString();
        GridViewRow row = gdv.Rows[e.RowIndex];
        TextBox txtSaleQuantity = (TextBox)row.FindControl("txtSaleQuantity");
        TextBox txtSaleQuantityB = (TextBox)row.FindControl("txtSaleQuantityB");
        DropDownList cmbItemId = (DropDownList)row.FindControl("cmbItemId");
        TextBox txtCustomerID = (TextBox)row.FindControl("txtCustomerID");
        HiddenField hdfGridCustomerId = ((HiddenField)row.FindControl("hdfGridCustomerId"));


        // Quantity normalisation: if one box is filled, the other becomes "0", so 5 and empty
        // become 5 and "0". If both are "0", both are cleared so the required-fields check below
        // fails and a zero-quantity entry is refused.
        if (txtSaleQuantityB.Text == "" && txtSaleQuantity.Text != "")
        {
            txtSaleQuantityB.Text = "0";
        }
        else if (txtSaleQuantity.Text == "" && txtSaleQuantityB.Text != "")
        {
            txtSaleQuantity.Text = "0";
        }
        else if (txtSaleQuantity.Text == "0" && txtSaleQuantityB.Text == "0")
        {
            txtSaleQuantity.Text = "";
            txtSaleQuantityB.Text = "";
        }

        // strDate holds the item choice here and is used only by the required-fields check. When
        // the combo shows its placeholder text, the ddlFill selection is used instead.
        if (cmbItemId.SelectedItem.ToString() == "Select Item")
        {
            strDate = ddlFill.SelectedValue.ToString();
        }
        else
        {
            strDate = cmbItemId.SelectedValue.ToString();
        }

        // strItemId holds the customer for the required-fields check. When txtCustomerID is empty
        // it is the page-level customer or the distributor's UnkCustomerId; otherwise it is the
        // row's hidden customer id.
        if (txtCustomerID.Text == "")
        {
            strItemId = hdfCustomerid.Value;
            if (hdfCustomerid.Value.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                try
                {
                    cmd_UnkCust.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                    cmd.CommandType = CommandType.Text;
                    strItemId = Convert.ToString(cmd.ExecuteScalar());
                    cmd_UnkCust.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_UnkCust.State == ConnectionState.Open)
                    {
                        cmd_UnkCust.Close();
                    }
                }
            }
        }
        else
        {
            strItemId = hdfGridCustomerId.Value;
        }

        // Repeats the zero check on the normalised values. For example, "0" cartons with empty
        // bottles first becomes "0" and "0" in the chain above, and this check then clears both.
        if (txtSaleQuantity.Text == "0" && txtSaleQuantityB.Text == "0")
        {
            txtSaleQuantity.Text = "";
            txtSaleQuantityB.Text = "";
        }

        // In customer mode the customer is always the ddlDist value, whatever the row's customer
        // fields hold.
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            strItemId = ddlDist.SelectedValue;
        }

        // All four values are required: both quantity boxes, an item and a customer. Without them
        // only the "Please fill required fields." message at the end is shown.
        if (txtSaleQuantity.Text != "" && txtSaleQuantityB.Text != "" && strDate.ToString() != "" && strItemId.ToString() != "")
        {
            // strInvoDate carries the ddlDist value and is passed on as the distributor id (or the
            // customer id in RETAILSALES).
            string strInvoDate = ddlDist.SelectedValue;
            string VdtNo;
            string strFMonthYr = "";

            Query = "";
            Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
            string getIndicator = string.Empty;
            getIndicator = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            // The voucher date here keeps a time part, yyyy-MM-dd HH:mm:ss, which is 00:00:00
            // because both sources parse a date-only value.
            if (getIndicator == "7")
            {
                string strMonth = ("01" + "-" + (ddlMonth.SelectedItem).ToString() + "-" + (ddlYear.SelectedItem).ToString()).ToString();
                string strVouchDate = (LastDayOfMonthFromDateTime(DateTime.Parse(strMonth.ToString()))).ToString("yyyy-MM-dd HH:mm:ss");
                strFMonthYr = strVouchDate;
            }
            else
            {
                string strVouchDate = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd HH:mm:ss");
                strFMonthYr = strVouchDate;
            }

            TextBox txtFreeQuantity = (TextBox)row.FindControl("txtFreeQuantity");
            TextBox txtChalanNumber = (TextBox)row.FindControl("txtChalanNumber");
            TextBox txtChalanDate = (TextBox)row.FindControl("txtChalanDate");
            TextBox txtPriceToStockiest = (TextBox)row.FindControl("txtPriceToStockiest");

            // vouchNo holds the chalan number text and chalNo the chalan date text, and they are
            // written as ChalanNumber and ChalanDate.
            vouchNo = txtChalanNumber.Text;
            chalNo = txtChalanDate.Text;
            if (Convert.ToString((Session["tertiarySale"])) == "0")
            {
                // Customer for the write, stored in strItem. With the customer criterion it is the
                // last 15 characters of hdfCustomerid, or UnkCustomerId when empty. Otherwise it
                // is the row's hdfGridCustomerId with the same 15-character cut and fallback.
                if (grdParty == 1)
                {
                    strPartyId = hdfCustomerid.Value;
                    if (strPartyId.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                        SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                        try
                        {
                            cmd_UnkCust.Open();
                            SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                            cmd.CommandType = CommandType.Text;
                            strItem = Convert.ToString(cmd.ExecuteScalar());
                            cmd_UnkCust.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (cmd_UnkCust.State == ConnectionState.Open)
                            {
                                cmd_UnkCust.Close();
                            }
                        }
                    }
                    else
                    {
                        string lastSixChar = strPartyId;
                        strItem = lastSixChar.Substring(lastSixChar.Length - 15);
                    }
                }
                else
                {
                    string lastSixChar = ((HiddenField)row.FindControl("hdfGridCustomerId")).Value;
                    if (lastSixChar.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                        SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                        try
                        {
                            cmd_UnkCust.Open();
                            SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                            cmd.CommandType = CommandType.Text;
                            strItem = Convert.ToString(cmd.ExecuteScalar());
                            cmd_UnkCust.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (cmd_UnkCust.State == ConnectionState.Open)
                            {
                                cmd_UnkCust.Close();
                            }
                        }
                    }
                    else
                    {
                        strItem = lastSixChar.Substring(lastSixChar.Length - 15);
                    }
                }
            }
            // Item for the write, stored in strDist. Under the item criterion it is the ddlFill
            // item; otherwise it is the row combo's value, since DropDownList.Text returns
            // SelectedValue. Either one falls back to UnkItemId when empty.
            if (grdItem == 1)
            {
                strDist = (ddlFill.SelectedValue).ToString();
                if (strDist.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection cmd_three = new SqlConnection(strConnString);
                    try
                    {
                        cmd_three.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_three);
                        cmd.CommandType = CommandType.Text;
                        strDist = Convert.ToString(cmd.ExecuteScalar());
                        cmd_three.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_three.State == ConnectionState.Open)
                        {
                            cmd_three.Close();
                        }
                    }
                }
            }
            else
            {
                strDist = ((DropDownList)row.FindControl("cmbItemId")).Text;
                if (strDist.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection cmd_four = new SqlConnection(strConnString);
                    try
                    {
                        cmd_four.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_four);
                        cmd.CommandType = CommandType.Text;
                        strDist = Convert.ToString(cmd.ExecuteScalar());
                        cmd_four.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_four.State == ConnectionState.Open)
                        {
                            cmd_four.Close();
                        }
                    }
                }
            }
            // The brand criterion replaces the item with the ddlFill value, falling back to the
            // pitem lookup and then UnkItemId.
            if (grdBrand == 1)
            {
                strDist = "";
                strParty = (ddlFill.SelectedValue).ToString();
                strDist = strParty.ToString();
                if (strParty.ToString() == "")
                {
                    Query = "";
                    Query = "select ItemId from pitem where BRANDID = '" + strParty.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";

                    SqlConnection cmd_five = new SqlConnection(strConnString);
                    try
                    {
                        cmd_five.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_five);
                        cmd.CommandType = CommandType.Text;
                        strDist = Convert.ToString(cmd.ExecuteScalar());
                        cmd_five.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_five.State == ConnectionState.Open)
                        {
                            cmd_five.Close();
                        }
                    }
                }
                if (strDist.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection cmd_six = new SqlConnection(strConnString);
                    try
                    {
                        cmd_six.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_six);
                        cmd.CommandType = CommandType.Text;
                        strDist = Convert.ToString(cmd.ExecuteScalar());
                        cmd_six.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_six.State == ConnectionState.Open)
                        {
                            cmd_six.Close();
                        }
                    }
                }
            }

            // Empty free quantity and price become 0. Text that Convert cannot read throws, and no
            // catch in this method handles it at this point.
            if (txtFreeQuantity.Text == "")
            {
                freeQuant = 0;
            }
            else
            {
                freeQuant = Convert.ToInt32(txtFreeQuantity.Text);
            }
            if (txtPriceToStockiest.Text == "")
            {
                priceToStock = 0;
            }
            else
            {
                priceToStock = Convert.ToDouble(txtPriceToStockiest.Text);
            }

            // Fixed values for the replacement row: no expiry date, IsDelete "false" and no delete
            // date. blUpdateFlag "true" is the value UpdateData writes into the old row's
            // IsDelete.
            string expiryDt = "";
            string dtLstEditDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string blUpdateFlag = "true";
            string strDelStatus = "false";
            string strDelDt = "";
            string strLstUpdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


            Query = "";
            // The per-item bpc from PItem turns the two quantity boxes into one stored quantity. A
            // failed or empty lookup leaves bpc 0.
            Query = "select bpc from PItem where ItemId = '" + strDist.ToString() + "' ";

            SqlConnection cmd_seven = new SqlConnection(strConnString);
            try
            {
                cmd_seven.Open();
                SqlCommand cmd = new SqlCommand(Query, cmd_seven);
                cmd.CommandType = CommandType.Text;
                bpc = Convert.ToInt32(cmd.ExecuteScalar());
                cmd_seven.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
            }
            finally
            {
                if (cmd_seven.State == ConnectionState.Open)
                {
                    cmd_seven.Close();
                }
            }

            // These are the same two boxes as above, already normalised, so they hold integer text
            // here or Convert.ToInt32 throws.
            TextBox txtStx = (TextBox)row.FindControl("txtSaleQuantity");
            TextBox txtBtlx = (TextBox)row.FindControl("txtSaleQuantityB");
            int cartonX = Convert.ToInt32(txtStx.Text);
            int btlX = Convert.ToInt32(txtBtlx.Text);

            // Example: cartonX 2, btlX 3 and bpc 12 store 2*12+3 = 27, which RetrieveData splits
            // back into 2 and 3 for display. With bpc 0, only btlX is stored.
            saleQty = cartonX * bpc + btlX;

            string oldDistId;
            if (Convert.ToString((Session["tertiarySale"])) == "0")
            {
                // OldVoucherNo must run before UpdateData, because its query needs
                // IsDelete='false' and UpdateData changes that for this Id.
                VdtNo = OldVoucherNo(id, blUpdateFlag, strLstUpdDt);

                // With voucher entry on, the row's txtVoucherNo is read. Otherwise the stored
                // voucher number is kept.
                if (Convert.ToInt32(this.ViewState["VoucherNoActive"]) > 0)
                {
                    VoucherNum = (TextBox)row.FindControl("txtVoucherNo");
                    VoucherNo = VoucherNum.Text;
                }
                else
                {
                    VoucherNo = VdtNo;
                }

                // The duplicate test compares every stored field, including voucher number, chalan
                // number and chalan date, with undeleted rows for the same day. A count of 1
                // blocks the update and nothing is written.
                int DuplcExists = checkDuplicateEntry(strInvoDate, strFMonthYr.ToString(), strItem.ToString(), strDist.ToString(), (saleQty).ToString(), priceToStock, VoucherNo, freeQuant, vouchNo, chalNo);
                if (DuplcExists == 1)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Same record is available.";
                }
                else
                {
                    try
                    {
                        // OldDistId and ReadOldCustItem capture the row's current distributor,
                        // customer and item before the transaction starts. UpdateSales uses them,
                        // together with VdtNo, to find the SALES row to change.
                        oldDistId = OldDistId(id, blUpdateFlag, strLstUpdDt);
                        ReadOldCustItem(id);
                        // Re-reads VoucherNum: the row box when voucher entry is on, otherwise the
                        // empty placeholder field, in which case VdtNo, the stored number, is
                        // kept.
                        if (VoucherNum.Text != "")
                        {
                            VoucherNo = VoucherNum.Text;
                        }
                        else
                        {
                            VoucherNo = VdtNo;
                        }

                        // Open and BeginTransaction start one unit of work on ConnectionInsert.
                        // UpdateData, InsertData and UpdateSales share it, so the old-row flag,
                        // the new row and the SALES change commit together.
                        ConnectionInsert.Open();
                        TransactionOdbc = ConnectionInsert.BeginTransaction();

                        // Marks the old row deleted first, and InsertData then writes the
                        // replacement row with the same Id.
                        UpdateData(id.ToString(), dtLstEditDt.ToString(), blUpdateFlag.ToString(), strLstUpdDt.ToString(), connectionString, TransactionOdbc);
                        gdv.EditIndex = -1;
                        // The audit entry is written through areaObj inside the try but is not
                        // given the ODBC transaction.
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update MANUALSALESENTRY TABLE id=" + id.ToString() + ",LastEditDate=" + dtLstEditDt.ToString() + ",UpdateStatus=" + blUpdateFlag.ToString() + ",LastUpdateDate=" + strLstUpdDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));


                        // custCode and itemCode are empty strings. TransUpdateFlag is written as
                        // "False", the text of bool.ToString.
                        InsertData(id.ToString(), strInvoDate.ToString(), VoucherNo, strFMonthYr.ToString(), strItem.ToString(), strDist.ToString(), (saleQty).ToString(), freeQuant, vouchNo.ToString(), chalNo.ToString(), custCode, itemCode, priceToStock, expiryDt.ToString(), dtLstEditDt.ToString(), strDelStatus.ToString(), strDelDt.ToString(), false, TransactionOdbc);
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Insert MANUALSALESENTRY TABLE id=" + id.ToString() + ",distributorId=" + strInvoDate.ToString() + ",voucherNumber=" + id.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",CustomerId=" + strItem.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + saleQty.ToString() + ",FreeQuantity=" + freeQuant + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + chalNo.ToString() + ",CustomerCode=" + custCode + ",ItemCode=" + itemCode + ",PriceToStockiest=" + priceToStock + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + dtLstEditDt.ToString() + ",DeleteStatus=" + strDelStatus.ToString() + ",LastDeleteDate=" + strDelDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));



                        // UpdateSales finds the SALES row by the current voucher date and the old
                        // voucher number, distributor, customer and item, and sets every column to
                        // the new values. Both date parameters get the same vouchDt.
                        UpdateSales(strInvoDate.ToString(), VoucherNo, VdtNo, strFMonthYr.ToString(), strItem.ToString(), strDist.ToString(), (saleQty).ToString(), freeQuant, vouchNo.ToString(), chalNo.ToString(), custCode, itemCode, priceToStock, expiryDt.ToString(), dtLstEditDt.ToString(), TransactionOdbc,oldDistId);
                        gdv.EditIndex = -1;
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update SALES TABLE distributorId=" + strInvoDate.ToString() + ",voucherNumber=" + id.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",CustomerId=" + strItem.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + saleQty.ToString() + ",FreeQuantity=" + freeQuant + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + chalNo.ToString() + ",CustomerCode=" + custCode + ",ItemCode=" + itemCode + ",PriceToStockiest=" + priceToStock + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + dtLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));


                        // Commit happens only after all three writes. An exception rethrown by
                        // InsertData or UpdateSales lands in the catch below, which rolls
                        // everything back.
                        TransactionOdbc.Commit();
                        ConnectionInsert.Close();
                        // BindData runs after EditIndex was reset to -1, so the grid comes back in
                        // read mode showing the updated row.
                        BindData();

                        errLabel.ForeColor = System.Drawing.Color.Blue;
                        errLabel.Text = "Record saved successfully.";

                        // After a successful save, TransferCode is stamped with the current server
                        // time and the FileWiseHashCode entry is refreshed. These two steps run
                        // outside the transaction.
                        Query = "Update distributormaster set TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";
                        dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                        UpdateFileWiseHashCode();

                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes the old-row flag, the new row and the SALES change
                        // together, and the user sees a red error message.
                        TransactionOdbc.Rollback();
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer ", ex.ToString());
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Error while Updating Record.";
                    }
                }
            }

            // Customer mode: a RETAILSALES row with the same customer, day, item and quantity
            // blocks the update. Otherwise RETAILSALES is updated and a new RETAILSALES_Backup row
            // records the values.
            if (Convert.ToString((Session["tertiarySale"])) == "1")
            {
                int chkDup = checkDuplicateTertiaryEntry(strInvoDate, strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString());
                if (chkDup >= 1)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Same record is available.";
                }
                else
                {
                    UpdateTertiaryData(strInvoDate.ToString(), strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString(), strLstUpdDt.ToString());
                    gdv.EditIndex = -1;
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : Update RETAILSALES TABLE distributorId=" + strInvoDate.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + saleQty.ToString() + ",LastEditDate=" + dtLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));


                    InsertTertiarySalesEntry(strInvoDate.ToString(), strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString(), dtLstEditDt.ToString());
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES_Backup TABLE distributorId=" + strInvoDate.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + saleQty.ToString() + ",LastEditDate=" + dtLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));
                    BindData();
                    errLabel.ForeColor = System.Drawing.Color.Blue;
                    errLabel.Text = "Record Update successfully.";
                }
            }
        }
        else
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Please fill required fields.";
        }
    }

    private void UpdateTertiaryDataEntry(string distId, string vouchDt, string itemId, string sQty, string lstUpDt)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string sqlCommand = String.Format(@" Update RETAILSALES_Backup set ItemId='{0}', SaleQuantity='{1}', LastEditDate='{2}' where CustomerID='{3}' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),'{4}',120) ", itemId, sQty, lstUpDt, distId, vouchDt);
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(sqlCommand, check_Conn_Open);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateTertiaryDataEntry  Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
    }



    /// <summary>
    /// Rewrites ItemId, SaleQuantity and LastEditDate on every RETAILSALES row of the customer
    /// whose VoucherDate falls on the same yyyy-mm-dd as vouchDt; the item is not part of the
    /// match. Errors are only logged.
    /// </summary>
    private void UpdateTertiaryData(string distId, string vouchDt, string itemId, string sQty, string lstUpDt)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // convert(varchar(10),...,120) keeps only the yyyy-mm-dd part on both sides, so a stored
        // time of day does not stop the match.
        string sqlCommand = String.Format(@" Update RETAILSALES set ItemId='{0}', SaleQuantity='{1}', LastEditDate='{2}' where CustomerID='{3}' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),'{4}',120) ", itemId, sQty, lstUpDt, distId, vouchDt);
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(sqlCommand, check_Conn_Open);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateTertiaryData  Query:" + sqlCommand, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
    }

    /// <summary>
    /// Returns the DistributorId of the live MANUALSALESENTRY row with this Id, live meaning
    /// IsDelete and TransUpdateFlag are both 'false'. With no such row ExecuteScalar returns null,
    /// ToString throws, the error is logged and "" is returned.
    /// </summary>
    private string OldDistId(string id, string isUpdt, string delDt)
    {
        string str = "";
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strSql = "Select DistributorId from MANUALSALESENTRY where  Id='" + id + "' and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection conn = new SqlConnection(strConnString))
        {
            try
            {
                conn.Open();

                using (SqlCommand cmd = new SqlCommand(strSql, conn))
                {
                    cmd.CommandTimeout = 0;
                    str = cmd.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :OldDistId Query :" + strSql, ex.ToString());
            }
        }
        return str;
    }

    /// <summary>
    /// Returns the VoucherNumber of the live MANUALSALESENTRY row with this Id. No row gives null,
    /// which callers replace with "" using ?? when binding parameters. A DBNull value fails the
    /// string cast, is logged, and leaves "".
    /// </summary>
    private string OldVoucherNo(string id, string isUpdt, string delDt)
    {
        string str = "";
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strSql = "Select VoucherNumber from MANUALSALESENTRY where  Id='" + id + "' and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection conn = new SqlConnection(strConnString))
        {
            try
            {
                conn.Open();

                using (SqlCommand cmd = new SqlCommand(strSql, conn))
                {
                    cmd.CommandTimeout = 0;
                    str = (string)cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :OldVoucherNo Query:" + strSql, ex.ToString());
            }
        }
        return str;
    }


    /// <summary>
    /// Loads the live row's CustomerId and ItemId into oldCustId and oldItemId, the last two WHERE
    /// values bound by UpdateSales. Both are reset to "" first, so a missing row or failed read
    /// leaves them empty instead of holding earlier values.
    /// </summary>
    private void ReadOldCustItem(string id)
    {
        oldCustId = "";
        oldItemId = "";
        string strSql = "Select CustomerId, ItemId from MANUALSALESENTRY where Id=@Id and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
            try
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(strSql, conn))
                {
                    cmd.Parameters.AddWithValue("@Id", id);
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            oldCustId = Convert.ToString(rdr[0]);
                            oldItemId = Convert.ToString(rdr[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :ReadOldCustItem Query:" + strSql, ex.ToString());
            }
        }
    }

    /// <summary>
    /// Sets IsDelete to isUpdt ("true" from UpdateCustomer) and TransUpdateFlag to 'false' on the
    /// live rows with this ID, inside the caller's transaction. The OdbcConnection created by the
    /// using block is never opened; the command runs on ConnectionInsert. Errors are logged and not
    /// rethrown.
    /// </summary>
    private void UpdateData(string id, string lstEditDt, string isUpdt, string delDt, string connString, OdbcTransaction TransactionOdbc)
    {
        string strEditQry = string.Format(@"Update MANUALSALESENTRY set IsDelete='{0}', TransUpdateFlag='false' where ID={1} and IsDelete='false'", isUpdt, id);
        using (OdbcConnection cmd = new OdbcConnection(connString))
        {
            try
            {
                using (OdbcCommand cmd1 = new OdbcCommand(strEditQry, ConnectionInsert))
                {
                    cmd1.Transaction = TransactionOdbc;
                    cmd1.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateData Query:" + strEditQry, ex.ToString());
            }
        }
    }

    /// <summary>
    /// ODBC uses positional ? markers, so parameter names are ignored and the order of AddWithValue
    /// calls must match the markers. That order is fourteen SET values, then five WHERE values:
    /// voucher date, old voucher number, old distributor, old customer, old item. Failures are
    /// logged and rethrown wrapped, which makes the caller roll back.
    /// </summary>
    private void UpdateSales(string distId, string vouchNo, string oldVouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt, OdbcTransaction TransactionOdbc,string oldDistId)
    {
        string strEditQry = @"UPDATE SALES SET DistributorId=?, CustomerId=?,ItemId=?,SaleQuantity=?,FreeQuantity=?,
ChalanNumber=?, ChalanDate=?,CustomerCode=?,ItemCode=?,PriceToStockiest=?,ExpiryDate=?,LastEditDate=?,VoucherDate=?,VoucherNumber=? WHERE convert(varchar(10),VoucherDate,120)=convert(varchar(10),?,120) 
AND VoucherNumber=? AND DistributorId=? AND  CustomerId=? AND ItemId=? ";
        try
        {
            using (OdbcCommand cmd = new OdbcCommand(strEditQry, ConnectionInsert))
            {
                cmd.Transaction = TransactionOdbc;
                cmd.Parameters.AddWithValue("@DistributorId", distId);
                cmd.Parameters.AddWithValue("@CustomerId", custId);
                cmd.Parameters.AddWithValue("@ItemId", itemId);
                cmd.Parameters.AddWithValue("@SaleQuantity", sQty);
                cmd.Parameters.AddWithValue("@FreeQuantity", fQty.ToString());
                cmd.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                cmd.Parameters.AddWithValue("@ChalanDate", chalanDt);
                cmd.Parameters.AddWithValue("@CustomerCode", custCode);
                cmd.Parameters.AddWithValue("@ItemCode", itemCode);
                cmd.Parameters.AddWithValue("@PriceToStockiest", priceToStock.ToString());
                cmd.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                cmd.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                cmd.Parameters.AddWithValue("@VoucherDate", vouchDt);
                // A null voucher number is sent as an empty string, and the old voucher number
                // below is handled the same way.
                cmd.Parameters.AddWithValue("@VoucherNumber", vouchNo ?? "");
                cmd.Parameters.AddWithValue("@OldVoucherDate", vouchDt);
                cmd.Parameters.AddWithValue("@OldVoucherNumber", oldVouchNo ?? "");
                cmd.Parameters.AddWithValue("@OldDistributorId", oldDistId);
                cmd.Parameters.AddWithValue("@OldCustomerId", oldCustId);
                cmd.Parameters.AddWithValue("@OldItemId", oldItemId);
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateSales  Query:" + strEditQry, ex.ToString());
            throw new Exception("Error while Updating in SALES.", ex);
        }
    }

    /// <summary>
    /// Runs for each row as the grid binds. For the row in edit mode it fills that row's item combo
    /// and selects the row's current ItemId. For the footer, when chkAsInvoiceDt is ticked, it
    /// prefills the chalan date from the dates RetrieveData stored in ViewState.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";

        // RowState is a flag set, so this bitwise test also matches a row that is both alternating
        // and in edit mode.
        if (e.Row.RowType == DataControlRowType.DataRow && (e.Row.RowState & DataControlRowState.Edit) > 0)
        {
            TextBox txtCustomerID = (TextBox)e.Row.FindControl("txtCustomerID");
            // A client-side click empties the customer text so a new search can begin.
            txtCustomerID.Attributes.Add("onclick", "this.value='';");

            DropDownList cmbItemId = (DropDownList)e.Row.FindControl("cmbItemId");

            // Whether itemBrand is 1 or not, the combo is filled from the same area-filtered PItem
            // query. Setting SelectedValue to an ItemId that is not in the list throws
            // ArgumentOutOfRangeException during binding.
            if (itemBrand == 1)
            {
                cmbItemId.DataTextField = "Item";
                cmbItemId.DataValueField = "ItemId";
                if (division.ToString() != "")
                {
                    Query = "select distinct ItemId, Item from PItem where " + division.ToString() + " and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
                }
                else
                {
                    Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
                }
                SqlCommand cmd = new SqlCommand(Query);

                cmbItemId.DataSource = GetData(cmd);
                cmbItemId.DataBind();

                DataRowView drv_cmbItemId = e.Row.DataItem as DataRowView;
                cmbItemId.SelectedValue = drv_cmbItemId["ItemId"].ToString();
            }
            else
            {
                cmbItemId.DataTextField = "Item";
                cmbItemId.DataValueField = "ItemId";
                if (division.ToString() != "")
                {
                    Query = "select distinct ItemId, Item from PItem where " + division.ToString() + " and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
                }
                else
                {
                    Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
                }
                SqlCommand cmd = new SqlCommand(Query);

                cmbItemId.DataSource = GetData(cmd);
                cmbItemId.DataBind();

                DataRowView drv_cmbItemId = e.Row.DataItem as DataRowView;
                cmbItemId.SelectedValue = drv_cmbItemId["ItemId"].ToString();
            }
        }

        // With Period "7" the footer gets ViewState["seldate"], the 01-<month>-<year> text,
        // unchanged. Other periods reformat ViewState["selLstDayOfMonth"] as dd-MMM-yyyy.
        // Convert.ToDateTime of a missing entry gives DateTime.MinValue, which shows as
        // 01-Jan-0001.
        if (e.Row.RowType == DataControlRowType.Footer && chkAsInvoiceDt.Checked == true)
        {
            TextBox txtChalanDate = (TextBox)e.Row.FindControl("txtChalanDate");
            String strDistPeriod = Convert.ToString(this.ViewState["StrDistPeriod"]);
            if (strDistPeriod == "7")
            {
                String str = Convert.ToString(this.ViewState["seldate"]);
                txtChalanDate.Text = str;
            }
            else
            {
                String str = Convert.ToDateTime(this.ViewState["selLstDayOfMonth"]).ToString("dd-MMM-yyyy"); 
                txtChalanDate.Text = str;
            }
        }

    }

    /// <summary>
    /// Fills the footer item combo with the area-filtered PItem list, optionally narrowed by the
    /// classification condition, and puts "Select Item" first. gdv_RowCommand and UpdateCustomer
    /// compare with that exact text to fall back to UnkItemId. The grid must have rendered a footer
    /// row, otherwise FindControl is called on a null FooterRow.
    /// </summary>
    private void getItems()
    {
        string Query = "";
        if (division.ToString() != "")
        {
            Query = "select distinct ItemId, Item from PItem where " + division.ToString() + " and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
        }
        else
        {
            Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
        }
        DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        cmbItemId.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        cmbItemId.DataValueField = "ItemId";
        cmbItemId.DataTextField = "Item";
        cmbItemId.DataBind();
        cmbItemId.Items.Insert(0, "Select Item");
    }

    /// <summary>
    /// Works like getItems, except the whole classification criteria text is compared as one value
    /// with ITEMTYPEID, the list is cleared first, and "Select BRAND" heads it.
    /// </summary>
    private void getBrands()
    {
        Query = "";
        if (Session["ItemClassificationCriteria"].ToString() != "")
        {
            Query = "select distinct ItemId, Item from PItem where ITEMTYPEID='" + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
        }
        else
        {
            Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + Convert.ToString(Session["strAreaId"]) + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + Convert.ToString(Session["strAreaId"]) + "'))) order by Item ";
        }
        DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        cmbItemId.Items.Clear();
        cmbItemId.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        cmbItemId.DataTextField = "Item";
        cmbItemId.DataValueField = "ItemId";
        cmbItemId.DataBind();
        cmbItemId.Items.Insert(0, "Select BRAND");
    }

    /// <summary>
    /// Deletes a grid row. Distributor mode marks the MANUALSALESENTRY row deleted and removes the
    /// matching SALES rows. Customer mode removes the RETAILSALES rows and stamps DeleteDate on
    /// RETAILSALES_Backup. The grid is rebound at the end in both modes.
    /// </summary>
    protected void gdv_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string id = gdv.DataKeys[e.RowIndex].Value.ToString();
        string strInvoDate = String.Empty;
        string strFMonthYr = string.Empty;
        GridViewRow row = gdv.Rows[e.RowIndex];
        DropDownList ddlItem = (DropDownList)row.FindControl("cmbItemId");
        // strItem is the row combo's selected value (DropDownList.Text), used as the item in
        // customer mode.
        string strItem = ((DropDownList)row.FindControl("cmbItemId")).Text;
        string strParty = "";
        string strDist = ddlDist.SelectedValue;
        string strDate = String.Empty;
        string strBrand = String.Empty;
        string strDist1 = String.Empty;
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];


        // strInvoDate holds the Period here. "7" selects the chosen month's last day, otherwise
        // the typed date is used, each formatted yyyy-MM-dd HH:mm:ss.
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        strInvoDate = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        if (strInvoDate == "7")
        {
            string strMonth = ("01" + "-" + (ddlMonth.SelectedItem).ToString() + "-" + (ddlYear.SelectedItem).ToString()).ToString();
            string strVouchDate = (LastDayOfMonthFromDateTime(DateTime.Parse(strMonth.ToString()))).ToString("yyyy-MM-dd HH:mm:ss");
            strFMonthYr = strVouchDate;
        }
        else
        {
            string strVouchDate = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd HH:mm:ss");
            strFMonthYr = strVouchDate;
        }


        string strLstEditDt = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        string strUpdStatus = "true";
        string strDelDt = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        // Customer for the delete, stored in strParty: the page-level customer or the row's hidden
        // customer id, each cut to its last 15 characters and each falling back to UnkCustomerId
        // when empty.
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            if (grdParty == 1)
            {
                strDist1 = hdfCustomerid.Value;
                if (strDist1.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                    try
                    {
                        cmd_UnkCust.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                        cmd.CommandType = CommandType.Text;
                        strParty = Convert.ToString(cmd.ExecuteScalar());
                        cmd_UnkCust.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_UnkCust.State == ConnectionState.Open)
                        {
                            cmd_UnkCust.Close();
                        }
                    }
                }
                else
                {
                    string lastSixChar = strDist1;
                    strParty = lastSixChar.Substring(lastSixChar.Length - 15);                    
                }
            }
            else
            {
                string lastSixChar = ((HiddenField)row.FindControl("hdfGridCustomerId")).Value;
                if (lastSixChar.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection cmd_UnkCust = new SqlConnection(strConnString);
                    try
                    {
                        cmd_UnkCust.Open();
                        SqlCommand cmd = new SqlCommand(Query, cmd_UnkCust);
                        cmd.CommandType = CommandType.Text;
                        strParty = Convert.ToString(cmd.ExecuteScalar());
                        cmd_UnkCust.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (cmd_UnkCust.State == ConnectionState.Open)
                        {
                            cmd_UnkCust.Close();
                        }
                    }
                }
                else
                {
                    strParty = lastSixChar.Substring(lastSixChar.Length - 15);
                }
            }
        }

        // Item for the delete, stored in strDate: the ddlFill item under the item criterion,
        // otherwise the row combo's value, then the brand override below. Each empty value falls
        // back to UnkItemId.
        if (grdItem == 1)
        {
            strDate = ddlFill.SelectedValue.ToString();
            if (strDate.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_two = new SqlConnection(strConnString);
                try
                {
                    cmd_two.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_two);
                    cmd.CommandType = CommandType.Text;
                    strDate = Convert.ToString(cmd.ExecuteScalar());
                    cmd_two.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_two.State == ConnectionState.Open)
                    {
                        cmd_two.Close();
                    }
                }
            }
        }
        else
        {
            strDate = ((DropDownList)row.FindControl("cmbItemId")).Text;
            if (strDate.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_three = new SqlConnection(strConnString);
                try
                {
                    cmd_three.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_three);
                    cmd.CommandType = CommandType.Text;
                    strDate = Convert.ToString(cmd.ExecuteScalar());
                    cmd_three.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_three.State == ConnectionState.Open)
                    {
                        cmd_three.Close();
                    }
                }
            }
        }

        if (grdBrand == 1)
        {
            strDate = "";
            strBrand = (ddlFill.SelectedValue).ToString();
            strDate = strBrand.ToString();
            if (strBrand.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + strBrand.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";

                SqlConnection cmd_four = new SqlConnection(strConnString);
                try
                {
                    cmd_four.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_four);
                    cmd.CommandType = CommandType.Text;
                    strDate = Convert.ToString(cmd.ExecuteScalar());
                    cmd_four.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_four.State == ConnectionState.Open)
                    {
                        cmd_four.Close();
                    }
                }
            }
            if (strDate.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection cmd_five = new SqlConnection(strConnString);
                try
                {
                    cmd_five.Open();
                    SqlCommand cmd = new SqlCommand(Query, cmd_five);
                    cmd.CommandType = CommandType.Text;
                    strDate = Convert.ToString(cmd.ExecuteScalar());
                    cmd_five.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cmd_five.State == ConnectionState.Open)
                    {
                        cmd_five.Close();
                    }
                }
            }
        }

        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            // The voucher number is read before DeleteData, because the lookup only finds the row
            // while IsDelete is still 'false'.
            string strOldVouchNo = OldVoucherNo(id, strUpdStatus, strDelDt);

            // DeleteData changes the row only if its CustomerId and ItemId also equal strParty and
            // strDate. If the resolved customer or item differs from the stored values, the row is
            // left as it is.
            DeleteData(id.ToString(), strLstEditDt.ToString(), strUpdStatus.ToString(), strDelDt.ToString(), strParty, strDate);
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Update MANUALSALESENTRY TABLE id=" + id.ToString() + ",LastEditDate=" + strLstEditDt.ToString() + ",UpdateStatus=" + strUpdStatus.ToString() + ",LastUpdateDate=" + strDelDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

            // With voucher entry on, the row's voucher box supplies the number used to match
            // SALES; otherwise the stored number read above is used.
            if (Convert.ToInt32(this.ViewState["VoucherNoActive"]) > 0)
            {
                VoucherNum = (TextBox)row.FindControl("txtVoucherNo");
                VoucherNo = VoucherNum.Text;
            }
            else
            {
                VoucherNo = strOldVouchNo;
            }

            // SALES rows are matched on voucher number, distributor, calendar day of the voucher
            // date, and the resolved customer and item.
            DeleteSales(VoucherNo,strDist.ToString(), strFMonthYr.ToString(), strParty, strDate);
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Delete SALES TABLE from VoucherNumber=" + id.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",DistributorId=" + strDist.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));
        }

        // Customer mode keys both deletes on the ddlDist customer, the row's item and the day.
        // strDelDt also serves as the DeleteDate stamp written to the backup table.
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            DeleteTertiarySales(strItem.ToString(), strDist.ToString(), strFMonthYr.ToString());
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Delete RETAILSALES TABLE from VoucherDate=" + strFMonthYr.ToString() + ",DistributorId=" + strDist.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

            DeleteTertiarySalesEntry(strDelDt, strItem.ToString(), strDist.ToString(), strFMonthYr.ToString());
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Update RETAILSALES_Backup TABLE from VoucherDate=" + strFMonthYr.ToString() + ",DistributorId=" + strDist.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));
        }

        // Rebinds in both modes so the deleted row disappears. EditIndex was set to -1, so no row
        // stays in edit mode.
        BindData();
    }

    /// <summary>
    /// Keeps the backup rows but stamps DeleteDate on those for the customer, item and calendar day
    /// of vouchDt. Errors are only logged.
    /// </summary>
    private void DeleteTertiarySalesEntry(string delDate, string tertiaryItemId, string distId, string vouchDt)
    {

        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strEditQry = string.Format(@"Update RETAILSALES_Backup set DeleteDate = '{0}' WHERE CustomerId = '{1}' and ItemId= '{2}' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),'{3}',120)", delDate, distId, tertiaryItemId, vouchDt);
        SqlConnection check1 = new SqlConnection(strConnString);
        try
        {
            check1.Open();
            SqlCommand cmd = new SqlCommand(strEditQry, check1);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :DeleteTertiarySalesEntry Query:" + strEditQry, ex.ToString());
        }
        finally
        {
            if (check1.State == ConnectionState.Open)
            {
                check1.Close();
            }
        }
    }

    /// <summary>
    /// Deletes every RETAILSALES row for the customer, item and yyyy-mm-dd of vouchDt. The format
    /// arguments are ordered distId, tertiaryItemId, vouchDt, matching CustomerId, ItemId and date
    /// in the statement.
    /// </summary>
    private void DeleteTertiarySales(string tertiaryItemId, string distId, string vouchDt)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strEditQry = string.Format(@"Delete from RETAILSALES WHERE CustomerId = '{0}' and ItemId= '{1}' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),'{2}',120)", distId, tertiaryItemId, vouchDt);
        using (SqlConnection check2 = new SqlConnection(strConnString))
        {
            try
            {
                check2.Open();
                using (SqlCommand cmd = new SqlCommand(strEditQry, check2))
                {
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :DeleteTertiarySales Query:" + strEditQry, ex.ToString());
            }
            finally
            {
                if (check2.State == ConnectionState.Open)
                {
                    check2.Close();
                }
            }
        }
    }

    /// <summary>
    /// Removes SALES rows that match distributor, calendar day, voucher number, customer and item.
    /// Every value is bound as a parameter, and a null voucher number is sent as "". Errors are
    /// logged and not rethrown.
    /// </summary>
    private void DeleteSales(string vouchNo, string distId, string vouchDt, string CustomerID, string ItemId)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strEditQry = @"Delete from SALES WHERE DistributorId = @DistributorId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VoucherDate,120) 
AND VoucherNumber=@VoucherNumber and customerId =@CustomerId and ItemId =@ItemId";
        SqlConnection check3 = new SqlConnection(strConnString);
        try
        {
            check3.Open();
            SqlCommand cmd = new SqlCommand(strEditQry, check3);
            cmd.Parameters.AddWithValue("@DistributorId", distId);
            cmd.Parameters.AddWithValue("@VoucherDate", vouchDt);
            cmd.Parameters.AddWithValue("@VoucherNumber", vouchNo ?? "");
            cmd.Parameters.AddWithValue("@CustomerId", CustomerID);
            cmd.Parameters.AddWithValue("@ItemId", ItemId);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :DeleteSales Query:" + strEditQry, ex.ToString());
        }
        finally
        {
            if (check3.State == ConnectionState.Open)
            {
                check3.Close();
            }
        }
    }

    /// <summary>
    /// Soft delete: sets IsDelete to isUpdt ("true" from the caller), stamps LastEditDate and
    /// DeleteDate, and resets TransUpdateFlag on the live row whose ID, CustomerId and ItemId all
    /// match. The row stays in the table, and queries filtering on IsDelete='false' stop returning
    /// it.
    /// </summary>
    private void DeleteData(string id, string lstEditDt, string isUpdt, string delDt, string CustomerID, string ItemId)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strEditQry = @"Update MANUALSALESENTRY set LastEditDate=@LastEditDate,IsDelete=@IsDelete,DeleteDate=@DeleteDate, TransUpdateFlag='false' where ID=@Id and IsDelete='false' and customerId =@CustomerId and ItemId =@ItemId";
        SqlConnection check4 = new SqlConnection(strConnString);
        try
        {
            check4.Open();
            SqlCommand cmd = new SqlCommand(strEditQry, check4);
            cmd.Parameters.AddWithValue("@LastEditDate", lstEditDt);
            cmd.Parameters.AddWithValue("@IsDelete", isUpdt);
            cmd.Parameters.AddWithValue("@DeleteDate", delDt);
            cmd.Parameters.AddWithValue("@Id", id);
            cmd.Parameters.AddWithValue("@CustomerId", CustomerID);
            cmd.Parameters.AddWithValue("@ItemId", ItemId);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :DeleteData Query:" + strEditQry, ex.ToString());
        }
        finally
        {
            if (check4.State == ConnectionState.Open)
            {
                check4.Close();
            }
        }
    }

    /// <summary>
    /// Counts settings rows for the given id with QtyType '12' and SaleQuantity 'true', using the
    /// distributor or customer settings table according to the mode. Returns 0 when the query fails
    /// or the mode is unset.
    /// </summary>
    private int getBPCQty(string selectedValue)
    {
        string tbl = "";
        string col = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            string distId = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            string tertiaryDistId = ddlDist.SelectedValue;
        }

        int bpc = 0;
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and QtyType = '12' and " + col + " = '" + selectedValue + "' and SaleQuantity = 'true'";

        SqlConnection conn = new SqlConnection(strConnString);
        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand(Query, conn);
            cmd.CommandType = CommandType.Text;
            bpc = Convert.ToInt32(cmd.ExecuteScalar());
            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getBPCQty Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return bpc;
    }

    /// <summary>
    /// Handles the footer's Insert command: resolves customer, item and quantity, and rejects
    /// duplicates. Distributor mode writes MANUALSALESENTRY and SALES in one ODBC transaction and
    /// then updates the distributor's export code, transfer stamp and FileWiseHashCode. Customer
    /// mode writes RETAILSALES and RETAILSALES_Backup.
    /// </summary>
    protected void gdv_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string strPartyId = "";
        string strItemId;string strItem;
        string strParty = "";
        string vouchNo = "";
        string chalNo = "";
        string custCode = "";
        string itemCode = "";
        string strDate = "";
        string strDist = "";
        int freeQuant=0;
        int bpc = 0;
        int saleQty = 0;
        int custInvalid = 0;
        Double priceToStock = 0;

        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        getBPCQty(ddlDist.SelectedValue);

        string strInvoDate = string.Empty;
        string strFMonthYr = "";
        string expiryDt = "";
        // The new row's LastEditDate is the server's local time when the command ran, with
        // IsDelete "false" and an empty delete date.
        string strLstEditDt = (DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        string strUpdStatus = "false";
        string strDelDt = "";
        string strDist2 = string.Empty;
        String expDate = string.Empty;
        String Erpcode = string.Empty;
        String TransferCode = string.Empty;
        
        // Only the Insert command is handled here. Edit, update, delete and paging arrive through
        // their own grid events.
        if (e.CommandName.Equals("Insert"))
        {
            // ExportCode is read so it can be compared with the new voucher date after the insert
            // is committed.
            Query = "select ExportCode from dbo.DistributorMaster where Id = '" + ddlDist.SelectedValue + "'";
            expDate = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            Query = "select TransferCode from dbo.DistributorMaster where Id = '" + ddlDist.SelectedValue + "'";
            TransferCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            TextBox txtSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
            TextBox txtSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
            DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
            TextBox txtCustomerID = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");
            HiddenField hdfGridCustomerId = ((HiddenField)gdv.FooterRow.FindControl("hdfGridCustomerId"));

            // Same quantity normalisation as UpdateCustomer, run once: a lone value gets "0" for
            // its partner, and "0" and "0" are cleared. For example, "0" cartons with empty
            // bottles becomes "0" and "0" here and is accepted.
            if (txtSaleQuantityB.Text == "" && txtSaleQuantity.Text != "")
            {
                txtSaleQuantityB.Text = "0";
            }
            else if (txtSaleQuantity.Text == "" && txtSaleQuantityB.Text != "")
            {
                txtSaleQuantity.Text = "0";
            }
            else if (txtSaleQuantity.Text == "0" && txtSaleQuantityB.Text == "0")
            {
                txtSaleQuantity.Text = "";
                txtSaleQuantityB.Text = "";
            }
            // The footer combo's placeholder means no item was picked, so the distributor's
            // UnkItemId is used. strDate only feeds the required-fields check.
            if (cmbItemId.SelectedItem.ToString() == "Select Item")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                SqlConnection conn2 = new SqlConnection(strConnString);
                try
                {
                    conn2.Open();
                    SqlCommand cmd = new SqlCommand(Query, conn2);
                    cmd.CommandType = CommandType.Text;
                    strItemId = Convert.ToString(cmd.ExecuteScalar());
                    strDate = strItemId;
                    conn2.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (conn2.State == ConnectionState.Open)
                        conn2.Close();
                }
            }
            else
            {
                strDate = cmbItemId.SelectedValue.ToString();
            }


            // strDist2 is the customer for the required-fields check. When the footer text box is
            // empty it is the page-level customer or UnkCustomerId; otherwise it is the footer's
            // hidden customer id. Customer mode replaces it with the ddlDist value.
            if (txtCustomerID.Text == "")
            {
                strDist2 = hdfCustomerid.Value;

                if (hdfCustomerid.Value.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                    SqlConnection conn = new SqlConnection(strConnString);
                    try
                    {
                        conn.Open();
                        SqlCommand cmd = new SqlCommand(Query, conn);
                        cmd.CommandType = CommandType.Text;
                        strDist2 = Convert.ToString(cmd.ExecuteScalar());
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                            conn.Close();
                    }
                }
            }
            else
            {
                strDist2 = hdfGridCustomerId.Value;
            }

            if (Convert.ToString((Session["tertiarySale"])) == "1")
            {
                strDist2 = ddlDist.SelectedValue;
            }

            if (txtSaleQuantity.Text != "" && txtSaleQuantityB.Text != "" && strDate.ToString() != "" && strDist2.ToString() != "")
            {
                // maxId comes from GetIntID for MAX(ID) on MANUALSALESENTRY. It becomes the new
                // row's Id and, when no voucher number is typed, its voucher number. It is read
                // before the transaction begins.
                Query = "select MAX(ID) from MANUALSALESENTRY";
                maxId = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], Query, false);

                // strInvoDate holds the ddlDist id. It is written as DistributorId in
                // MANUALSALESENTRY and SALES, and as the customer id in RETAILSALES.
                strInvoDate = ddlDist.SelectedValue;

                Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
                string getIndicator = string.Empty;
                getIndicator = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                if (getIndicator == "7")
                {
                    string strMonth = ("01" + "-" + (ddlMonth.SelectedItem).ToString() + "-" + (ddlYear.SelectedItem).ToString()).ToString();
                    string strVouchDate = (LastDayOfMonthFromDateTime(DateTime.Parse(strMonth.ToString()))).ToString("yyyy-MM-dd HH:mm:ss");
                    strFMonthYr = strVouchDate;
                }
                else
                {
                    string strVouchDate = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd HH:mm:ss");
                    strFMonthYr = strVouchDate;
                }
                
                
                TextBox txtFreeQuantity = gdv.FooterRow.FindControl("txtFreeQuantity") as TextBox;
                TextBox txtChalanNumber = gdv.FooterRow.FindControl("txtChalanNumber") as TextBox;
                TextBox txtChalanDate = gdv.FooterRow.FindControl("txtChalanDate") as TextBox;
                TextBox txtPriceToStockiest = gdv.FooterRow.FindControl("txtPriceToStockiest") as TextBox;

                // VoucherNum points at the footer box only when voucher entry is on. Otherwise it
                // stays the empty placeholder field and the voucher number falls back to maxId.
                if (Convert.ToInt32(this.ViewState["VoucherNoActive"]) > 0)
                {
                    VoucherNum = gdv.FooterRow.FindControl("txtVoucherNo") as TextBox;
                }

                // vouchNo carries the chalan number text and chalNo the chalan date text.
                vouchNo = txtChalanNumber.Text;
                chalNo = txtChalanDate.Text;
                if (Convert.ToString((Session["tertiarySale"])) == "0")
                {
                    // Customer for the insert, stored in strParty. Unlike update and delete, the
                    // hidden ids are used whole, without the 15-character cut, and empty ids fall
                    // back to UnkCustomerId.
                    if (grdParty == 1)
                    {
                        strPartyId = hdfCustomerid.Value;
                        if (strPartyId.ToString() == "")
                        {
                            Query = "";
                            Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                            SqlConnection con = new SqlConnection(strConnString);
                            try
                            {
                                con.Open();
                                SqlCommand cmd = new SqlCommand(Query, con);
                                cmd.CommandType = CommandType.Text;
                                strParty = Convert.ToString(cmd.ExecuteScalar());
                                con.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (con.State == ConnectionState.Open)
                                    con.Close();
                            }
                        }
                        else
                        {
                            string lastSixChar = strPartyId;
                            strParty = lastSixChar;
                        }
                    }
                    else
                    {
                        string lastSixChar = ((HiddenField)gdv.FooterRow.FindControl("hdfGridCustomerId")).Value;
                        if (lastSixChar.ToString() == "")
                        {
                            Query = "";
                            Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                            SqlConnection con = new SqlConnection(strConnString);
                            try
                            {
                                con.Open();
                                SqlCommand cmd = new SqlCommand(Query, con);
                                cmd.CommandType = CommandType.Text;
                                strParty = Convert.ToString(cmd.ExecuteScalar());
                                con.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (con.State == ConnectionState.Open)
                                    con.Close();
                            }
                        }
                        else
                        {
                            strParty = lastSixChar;
                        }
                    }
                }

                // Item for the insert, stored in strDist: the ddlFill item under the item
                // criterion, otherwise the footer combo's value, with UnkItemId when either is
                // empty.
                if (grdItem == 1)
                {
                    strDist = ddlFill.SelectedValue.ToString();
                    if (strDist.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        SqlConnection con2 = new SqlConnection(strConnString);
                        try
                        {
                            con2.Open();
                            SqlCommand cmd = new SqlCommand(Query, con2);
                            cmd.CommandType = CommandType.Text;
                            strDist = Convert.ToString(cmd.ExecuteScalar());
                            con2.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (con2.State == ConnectionState.Open)
                                con2.Close();
                        }
                    }
                }
                else
                {
                    strDist = ((DropDownList)gdv.FooterRow.FindControl("cmbItemId")).Text;
                    if (strDist.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        SqlConnection con3 = new SqlConnection(strConnString);
                        try
                        {
                            con3.Open();
                            SqlCommand cmd = new SqlCommand(Query, con3);
                            cmd.CommandType = CommandType.Text;
                            strDist = Convert.ToString(cmd.ExecuteScalar());
                            con3.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (con3.State == ConnectionState.Open)
                                con3.Close();
                        }
                    }
                }

                // The combo's placeholder was inserted as a plain string, so its value equals
                // "Select Item". This check catches it and substitutes UnkItemId.
                if (strDist.ToString() == "Select Item")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    SqlConnection con4 = new SqlConnection(strConnString);
                    try
                    {
                        con4.Open();
                        SqlCommand cmd = new SqlCommand(Query, con4);
                        cmd.CommandType = CommandType.Text;
                        strDist = Convert.ToString(cmd.ExecuteScalar());
                        con4.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (con4.State == ConnectionState.Open)
                            con4.Close();
                    }
                }
                // The brand criterion overrides the item with the ddlFill value, falling back to
                // the pitem lookup and then UnkItemId.
                if (grdBrand == 1)
                {
                    strDist = "";
                    strItem = (ddlFill.SelectedValue).ToString();
                    strDist = strItem;
                    if (strItem.ToString() == "")
                    {
                        Query = "";
                        Query = "select ItemId from pitem where BRANDID = '" + strItem.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";

                        SqlConnection conn0 = new SqlConnection(strConnString);
                        try
                        {
                            conn0.Open();
                            SqlCommand cmd = new SqlCommand(Query, conn0);
                            cmd.CommandType = CommandType.Text;
                            strDist = Convert.ToString(cmd.ExecuteScalar());
                            conn0.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (conn0.State == ConnectionState.Open)
                                conn0.Close();
                        }
                    }
                    if (strDist.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";

                        SqlConnection conn2 = new SqlConnection(strConnString);
                        try
                        {
                            conn2.Open();
                            SqlCommand cmd = new SqlCommand(Query, conn2);
                            cmd.CommandType = CommandType.Text;
                            strDist = Convert.ToString(cmd.ExecuteScalar());
                            conn2.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (conn2.State == ConnectionState.Open)
                                conn2.Close();
                        }
                    }
                }

                // A blank free quantity and a blank price both default to 0.
                if (txtFreeQuantity.Text == "")
                {
                    freeQuant = 0;
                }
                else
                {
                    freeQuant = Convert.ToInt32(txtFreeQuantity.Text);
                }
                if (txtPriceToStockiest.Text == "")
                {
                    priceToStock = 0;
                }
                else
                {
                    priceToStock = Convert.ToDouble(txtPriceToStockiest.Text);
                }



                Query = "";
                // PItem.bpc for the resolved item multiplies the cartonX count. A missing item or
                // a failed lookup leaves bpc 0.
                Query = "select bpc from PItem where ItemId = '" + strDist.ToString() + "' ";

                SqlConnection cn1 = new SqlConnection(strConnString);
                try
                {
                    cn1.Open();
                    SqlCommand cmd = new SqlCommand(Query, cn1);
                    cmd.CommandType = CommandType.Text;
                    bpc = Convert.ToInt32(cmd.ExecuteScalar());
                    cn1.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cn1.State == ConnectionState.Open)
                        cn1.Close();
                }

                string mdmId = string.Empty;
                Query = string.Empty;
                // Looks up the MDMID mapped to the customer in the MDM integration table. An
                // absent row gives null, which becomes "" and is sent as "" by InsertSales.
                Query = "select MDMID from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID = @CustomerId ";

                SqlConnection cn2 = new SqlConnection(strConnString);
                try
                {
                    cn2.Open();
                    SqlCommand cmd = new SqlCommand(Query, cn2);
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@CustomerId", strParty);
                    mdmId = Convert.ToString(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (cn2.State == ConnectionState.Open)
                        cn2.Close();
                }

                TextBox txtStx = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
                TextBox txtBtlx = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
                int cartonX = Convert.ToInt32(txtStx.Text);
                int btlX = Convert.ToInt32(txtBtlx.Text);
                // Same combination as UpdateCustomer: for example, cartonX 1, btlX 4 and bpc 6
                // store 1*6+4 = 10.
                saleQty = cartonX * bpc + btlX;


                if (Convert.ToString((Session["tertiarySale"])) == "0")
                {
                    // An empty voucher box, including the placeholder used when voucher entry is
                    // off, uses maxId as the voucher number.
                    if (VoucherNum.Text == "")
                    {
                        VoucherNo = maxId.ToString();
                    }
                    else
                    {
                        VoucherNo = VoucherNum.Text;
                    }
                    // A count of 1 shows "Same record is available." and nothing is written.
                    int DuplcExists = checkDuplicateEntry(strInvoDate.ToString(), strFMonthYr.ToString(), strParty.ToString(), strDist.ToString(), (saleQty).ToString(), priceToStock, VoucherNo, freeQuant, vouchNo, chalNo);

                    if (custInvalid != 1)
                    {
                        if (DuplcExists == 1)
                        {
                            errLabel.ForeColor = System.Drawing.Color.Red;
                            errLabel.Text = "Same record is available.";
                        }
                        else
                        {
                            try
                            {
                                // The transaction covers only the two inserts. Any rethrown
                                // failure rolls both back, and the handler returns before the
                                // follow-up updates.
                                ConnectionInsert.Open();
                                TransactionOdbc = ConnectionInsert.BeginTransaction();

                                InsertData(maxId.ToString(), strInvoDate.ToString(), VoucherNo, strFMonthYr.ToString(), strParty.ToString(), strDist.ToString(), (saleQty).ToString(), freeQuant, vouchNo.ToString(), chalNo.ToString(), custCode, itemCode, priceToStock, expiryDt, strLstEditDt.ToString(), strUpdStatus.ToString(), strDelDt.ToString(), false, TransactionOdbc);
                                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : Insert MANUALSALESENTRY TABLE id=" + maxId.ToString() + ",distributorId=" + strInvoDate.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",CustomerId=" + strParty.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + (saleQty).ToString() + ",FreeQuantity=" + freeQuant + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + chalNo.ToString() + ",CustomerCode=" + custCode + ",ItemCode=" + itemCode + ",PriceToStockiest=" + priceToStock + ",ExpiryDate=" + expiryDt + ",LastEditDate=" + strLstEditDt.ToString() + ",DeleteStatus=" + strUpdStatus.ToString() + ",LastDeleteDate=" + strDelDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));


                                // InsertSales writes the same sale into SALES with the chosen
                                // voucher number, txtBPC "1" and the MDMID.
                                InsertSales(strInvoDate.ToString(), VoucherNo, strFMonthYr.ToString(), strParty.ToString(), strDist.ToString(), (saleQty).ToString(), freeQuant, vouchNo.ToString(), chalNo.ToString(), custCode, itemCode, priceToStock, expiryDt, strLstEditDt.ToString(), TransactionOdbc, mdmId);
                                areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO SALES TABLE distributorId=" + strInvoDate.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",CustomerId=" + strParty.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + (saleQty).ToString() + ",FreeQuantity=" + freeQuant + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + chalNo.ToString() + ",CustomerCode=" + custCode + ",ItemCode=" + itemCode + ",PriceToStockiest=" + priceToStock + ",ExpiryDate=" + expiryDt + ",LastEditDate=" + strLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

                                TransactionOdbc.Commit();
                                ConnectionInsert.Close();
                            }
                            catch (Exception ex)
                            {
                                TransactionOdbc.Rollback();
                                exp.WriteToLog("OnlineEntry.aspx.cs : gdv_RowCommand Query:" + Query, ex.ToString());
                                errLabel.ForeColor = System.Drawing.Color.Red;
                                errLabel.Text = "Error while Inseting Record.";
                                return;
                            }

                            // The follow-up updates run after commit in their own try, so a
                            // failure here shows a message but leaves the inserted sale in place.
                            try
                            {
                                // When ExportCode is empty or earlier than the new voucher date,
                                // it is moved forward to the first 10 characters of the date
                                // (yyyy-MM-dd) and LastInvoiceDate gets the full date-time text.
                                // Otherwise only TransferCode is stamped. An ExportCode that
                                // Convert.ToDateTime cannot read throws into the catch below.
                                if ((expDate == "") || (Convert.ToDateTime(strFMonthYr) > Convert.ToDateTime(expDate)))
                                {
                                    Query = "Update distributormaster set exportcode = '" + strFMonthYr.Substring(0, 10) + "',TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";
                                    dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                    Query = "Update Pdistributor set LastInvoiceDate = '" + strFMonthYr + "' where DistributorId = '" + ddlDist.SelectedValue + "'";
                                    dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                }
                                else
                                {
                                    Query = "Update distributormaster set TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";
                                    dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                }


                                UpdateFileWiseHashCode();
                                // BindData shows the new row and refills the footer list.
                                BindData();
                                errLabel.ForeColor = System.Drawing.Color.Blue;
                                errLabel.Text = "Record inserted successfully.";
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs : gdv_RowCommand Query:" + Query, ex.ToString());
                                errLabel.ForeColor = System.Drawing.Color.Red;
                                errLabel.Text = "Error while updating Last Invoice and last upload date.";
                            }
                        }
                    }
                    else
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Please select relevant Customer.";
                    }
                }
                // Customer mode: a RETAILSALES row with the same customer, day, item and quantity
                // blocks the insert. Otherwise the sale goes into RETAILSALES and a copy into
                // RETAILSALES_Backup, each through its own connection.
                if (Convert.ToString((Session["tertiarySale"])) == "1")
                {
                    int chkDup = checkDuplicateTertiaryEntry(strInvoDate.ToString(), strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString());
                    if (chkDup >= 1)
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Same record is available.";
                    }
                    else
                    {
                        // RETAILSALES receives customer, voucher date text, item, quantity and
                        // edit time, in that order.
                        InsertTertiarySales(strInvoDate.ToString(), strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString(), strLstEditDt.ToString());
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES TABLE distributorId=" + strInvoDate.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + (saleQty).ToString() + ",LastEditDate=" + strLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));


                        InsertTertiarySalesEntry(strInvoDate.ToString(), strFMonthYr.ToString(), strDist.ToString(), (saleQty).ToString(), strLstEditDt.ToString());
                        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES_Backup TABLE distributorId=" + strInvoDate.ToString() + ",VoucherDate=" + strFMonthYr.ToString() + ",ItemId=" + strDist.ToString() + ",SaleQuantity=" + (saleQty).ToString() + ",LastEditDate=" + strLstEditDt.ToString(), (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

                        BindData();
                        errLabel.ForeColor = System.Drawing.Color.Blue;
                        errLabel.Text = "Record inserted successfully.";
                    }
                }
            }
            else
            {
                // Shown when a quantity box is empty after normalisation, or when no item or
                // customer could be resolved.
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Please fill required fields.";
            }
        }
    }

    /// <summary>
    /// Adds a backup row using positional VALUES, so the order must follow the table's column
    /// order. String.Format renders the null sixth argument as an empty string, so the sixth column
    /// receives ''. Errors are only logged.
    /// </summary>
    private void InsertTertiarySalesEntry(string distId, string vouchDt, string itemId, string sQty, string lstEditDt)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string sqlCommand = String.Format(@"Insert into RETAILSALES_Backup values('{0}','{1}','{2}','{3}','{4}','{5}')", distId, vouchDt, itemId, sQty, lstEditDt, null);
       SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(sqlCommand, check_Conn_Open);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertTertiarySalesEntry Query:" + sqlCommand, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
    }

    /// <summary>
    /// Adds a RETAILSALES row with five positional values (customer, date text, item, quantity,
    /// edit time) in the table's column order. Errors are only logged.
    /// </summary>
    private void InsertTertiarySales(string distId, string vouchDt, string itemId, string sQty, string lstEditDt)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string sqlCommand = String.Format(@"Insert into RETAILSALES values('{0}','{1}','{2}','{3}','{4}')", distId, vouchDt, itemId, sQty, lstEditDt);
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(sqlCommand, check_Conn_Open);
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertTertiarySales Query:" + sqlCommand, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
    }

    /// <summary>
    /// Counts RETAILSALES rows for the customer, calendar day, item and quantity, and callers treat
    /// any count of 1 or more as a duplicate. On failure it returns returnValue unchanged, which is
    /// 0 unless an earlier check in the same request set it.
    /// </summary>
    private int checkDuplicateTertiaryEntry(string distId, string currDate, string ItemId, string saleQty)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select COUNT(CustomerId) from dbo.RETAILSALES where CustomerId = '" + distId + "' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),'" + currDate + "',120) and ItemId = '" + ItemId + "' and SaleQuantity = '" + saleQty + "'";
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(Query, check_Conn_Open);
            cmd.CommandType = CommandType.Text;
            returnValue = Convert.ToInt32(cmd.ExecuteScalar());
            check_Conn_Open.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :checkDuplicateTertiaryEntry Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Inserts into SALES with sixteen positional ? markers, so the AddWithValue order must match
    /// the column list exactly. txtBPC is always "1". Failures are logged and rethrown wrapped, so
    /// the caller rolls back.
    /// </summary>
    private void InsertSales(string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt, OdbcTransaction TransactionOdbc, string strMDMID)
    {
        string strinsQry = @"Insert into SALES(DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest,ExpiryDate,LastEditDate,txtBPC,MDMID) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
        try
        {
            using (OdbcCommand cmd = new OdbcCommand(strinsQry, ConnectionInsert))
            {
                cmd.Transaction = TransactionOdbc;
                cmd.Parameters.AddWithValue("@DistributorId", distId);
                cmd.Parameters.AddWithValue("@VoucherNumber", vouchNo ?? "");
                cmd.Parameters.AddWithValue("@VoucherDate", vouchDt);
                cmd.Parameters.AddWithValue("@CustomerId", custId);
                cmd.Parameters.AddWithValue("@ItemId", itemId);
                cmd.Parameters.AddWithValue("@SaleQuantity", sQty);
                cmd.Parameters.AddWithValue("@FreeQuantity", fQty.ToString());
                cmd.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                cmd.Parameters.AddWithValue("@ChalanDate", chalanDt);
                cmd.Parameters.AddWithValue("@CustomerCode", custCode);
                cmd.Parameters.AddWithValue("@ItemCode", itemCode);
                cmd.Parameters.AddWithValue("@PriceToStockiest", priceToStock.ToString());
                cmd.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                cmd.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                cmd.Parameters.AddWithValue("@txtBPC", "1");
                cmd.Parameters.AddWithValue("@MDMID", strMDMID ?? "");
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertSales Query " + strinsQry, ex.ToString());
            throw new Exception("Error while Inserting in SALES.", ex);
        }
    }

    /// <summary>
    /// Inserts a MANUALSALESENTRY row with eighteen positional markers in column-list order, on
    /// ConnectionInsert inside the caller's transaction. Numbers are sent as text, and
    /// TransUpdateFlag is the bool's ToString, "False" for false. Failures are logged and rethrown
    /// wrapped.
    /// </summary>
    private void InsertData(string id, string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string ItemCode, double priceToStock, string expiryDt, string lstEditDt, string isDel, string delDt, bool transFlag, OdbcTransaction TransactionOdbc)
    {
        string strinsQry = @"Insert into MANUALSALESENTRY(Id,DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest,ExpiryDate,LastEditDate,IsDelete,DeleteDate,TransUpdateFlag)Values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

        try
        {
            using (OdbcCommand cmd = new OdbcCommand(strinsQry, ConnectionInsert))
            {
                cmd.Transaction = TransactionOdbc;
                cmd.Parameters.AddWithValue("@Id", id);
                cmd.Parameters.AddWithValue("@DistributorId", distId);
                cmd.Parameters.AddWithValue("@VoucherNumber", vouchNo ?? "");
                cmd.Parameters.AddWithValue("@VoucherDate", vouchDt);
                cmd.Parameters.AddWithValue("@CustomerId", custId);
                cmd.Parameters.AddWithValue("@ItemId", itemId);
                cmd.Parameters.AddWithValue("@SaleQuantity", sQty);
                cmd.Parameters.AddWithValue("@FreeQuantity", fQty.ToString());
                cmd.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                cmd.Parameters.AddWithValue("@ChalanDate", chalanDt);
                cmd.Parameters.AddWithValue("@CustomerCode", custCode);
                cmd.Parameters.AddWithValue("@ItemCode", ItemCode);
                cmd.Parameters.AddWithValue("@PriceToStockiest", priceToStock.ToString());
                cmd.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                cmd.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                cmd.Parameters.AddWithValue("@IsDelete", isDel);
                cmd.Parameters.AddWithValue("@DeleteDate", delDt);
                cmd.Parameters.AddWithValue("@TransUpdateFlag", transFlag.ToString());
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertData Query:" + strinsQry, ex.ToString());
            throw new Exception("Error while Inserting in MANUALSALESENTRY.", ex);
        }
    }

    /// <summary>
    /// Moves to the first of the month, adds one month and steps back one day, so the result is the
    /// month's last day whatever the input day. For example, any day in a leap-year February gives
    /// the 29th, and a December date moves to January of the next year before stepping back to the
    /// 31st. The time part is dropped.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// Validates the selection in order and stops at the first missing value, showing its message
    /// in errLbl. For daily entry it also compares the chosen date with the latest voucher date
    /// already saved for the same selection, and an earlier date triggers a client confirmation
    /// instead of loading. The audit entry is written whether or not the grid loads.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        string getIndicator = string.Empty;
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        getIndicator = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        bool resBool = false;

        // The direct cast returns null when tertiarySale is unset. Then neither block runs,
        // resBool stays false and nothing loads.
        if ((string)Session["tertiarySale"] == "0")
        {
            if (ddlDist.SelectedItem.ToString() == "Select Distributor")
            {
                errLbl.Text = "Please select Distributor";
            }
            else if (getIndicator == "7" && ddlMonth.SelectedItem.ToString() == "Select Month")
            {
                errLbl.Text = "Please select Month";
            }
            else if (getIndicator == "7" && ddlYear.SelectedItem.ToString() == "Select YEAR")
            {
                errLbl.Text = "Please select YEAR";
            }
            else if ((getIndicator != "7") && (txtInvoiceDate.Text == ""))
            {
                errLbl.Text = "Please select Invoice Date";
            }
            else if (rbCriteria.SelectedIndex.ToString() == "-1")
            {
                // Reached when no criterion is picked (SelectedIndex -1). The following branches
                // require a customer in hdfCustomerid for index 0, and a real ddlFill choice
                // rather than its placeholder for indexes 1 and 2.
                errLbl.Text = "Please search Customer/Brand/Item";
            }
            else if (rbCriteria.SelectedIndex.ToString() == "0")
            {
                if (hdfCustomerid.Value == "")
                {
                    errLbl.Text = "Please search Customer";
                }
                else
                {
                    resBool = true;
                }
            }
            else if (rbCriteria.SelectedIndex.ToString() == "1")
            {
                if (ddlFill.SelectedItem.ToString() == "Select BRAND")
                {
                    errLbl.Text = "Please select BRAND";
                }
                else
                {
                    resBool = true;
                }
            }
            else if (rbCriteria.SelectedIndex.ToString() == "2")
            {
                if (ddlFill.SelectedItem.ToString() == "Select ITEM")
                {
                    errLbl.Text = "Please select Select ITEM";
                }
                else
                {
                    resBool = true;
                }
            }
            else
            {
                resBool = true;
            }
        }

        if ((string)Session["tertiarySale"] == "1")
        {
            // Customer mode needs only the customer and the date controls, because rbCriteria is
            // hidden in this mode.
            if (ddlDist.SelectedItem.ToString() == "Select Customer")
            {
                errLbl.Text = "Please select Customer";
            }
            else if (getIndicator == "7" && ddlMonth.SelectedItem.ToString() == "Select Month")
            {
                errLbl.Text = "Please select Month";
            }
            else if (getIndicator == "7" && ddlYear.SelectedItem.ToString() == "Select YEAR")
            {
                errLbl.Text = "Please select YEAR";
            }
            else if ((getIndicator != "7") && (txtInvoiceDate.Text == ""))
            {
                errLbl.Text = "Please select Invoice Date";
            }
            else
            {
                resBool = true;
            }
        }


        // Only daily entry with a typed date gets the back-dating test. Example: if the latest
        // saved voucher in that month is on the 20th and the chosen date is the 12th, the
        // confirmation is registered and resBool is cleared; choosing the 20th or later loads
        // normally.
        if ((getIndicator != "7") && (txtInvoiceDate.Text != ""))
        {
            if (resBool == true)
            {
                lblWarning.Text = "";
                string strMsCubeWarning = "";
                string strInvoMaxDate = MaxInvoiceDate();

                if (strInvoMaxDate != "")
                {
                    // Both strings go through Convert.ToDateTime under the current culture. The
                    // dd-mon-yyyy text from MaxInvoiceDate and the typed date must both be
                    // readable, or this throws.
                    if (Convert.ToDateTime(strInvoMaxDate) > Convert.ToDateTime(txtInvoiceDate.Text))
                    {
                        strMsCubeWarning = "Selected date is less than Max invoice date(" + strInvoMaxDate + ") of selection. Do you want to continue ?";
                        // Registers a startup script that calls the client function Confirm with
                        // the message. btnProcessDaily_Click later loads the grid only if hdfValue
                        // holds "Yes".
                        ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "Confirm('" + strMsCubeWarning + "');", true);
                        resBool = false;
                    }
                    else
                    {
                        lblWarning.Text = "";
                    }
                }
                else
                {
                    lblWarning.Text = "";
                }
            }
        }

        if (resBool == true)
        {
            LoadSales();
        }
        // Logged on every click, including when validation failed.
        areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "Viewed OnlineEntry Report ", (DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));
    }


    /// <summary>
    /// Shows or hides grid columns 0 to 8 based on settings counts for the current distributor or
    /// customer. A column is hidden when its count is 0. The customer or item column is also hidden
    /// while that value is the active filter. Column 1 is decided twice, and the BRAND count at the
    /// end has the final say.
    /// </summary>
    private void getHideColumnsTrue()
    {
        string tbl = "";
        string col = "";
        string val = "";
        if (Convert.ToString((Session["tertiarySale"])) == "0")
        {
            tbl = "DistributorFileTypeSettings";
            col = "DistributorId";
            val = ddlDist.SelectedValue;
        }
        if (Convert.ToString((Session["tertiarySale"])) == "1")
        {
            tbl = "CustomerFileTypeSettings";
            col = "CustomerId";
            val = ddlDist.SelectedValue;
        }

        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        // The Party count always reads the distributor settings table, even in customer mode,
        // while the later counts use tbl and col.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Party = 'true'";

        SqlConnection conn = new SqlConnection(strConnString);
        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand(Query, conn);
            cmd.CommandType = CommandType.Text;
            party = Convert.ToInt32(cmd.ExecuteScalar());
            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // Example: a Party count of 1 with the customer criterion active hides column 0, while a
        // Party count of 1 with the brand criterion active shows it.
        if(party == 0)
        {
            gdv.Columns[0].Visible = false;
        }
        else if (grdParty == 1)
        {
            gdv.Columns[0].Visible = false;
        }
        else
        {
            gdv.Columns[0].Visible = true;
        }



        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and Item = 'true'";

        SqlConnection conn1 = new SqlConnection(strConnString);
        try
        {
            conn1.Open();
            SqlCommand cmd = new SqlCommand(Query, conn1);
            cmd.CommandType = CommandType.Text;
            item = Convert.ToInt32(cmd.ExecuteScalar());
            conn1.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn1.State == ConnectionState.Open)
            {
                conn1.Close();
            }
        }

        if (item == 0)
        {
            gdv.Columns[1].Visible = false;
        }
        else if (grdItem == 1)
        {
            gdv.Columns[1].Visible = false;
        }
        else
        {
            gdv.Columns[1].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and QtyType = '11' and " + col + " = '" + val + "' and SaleQuantity = 'true'";

        SqlConnection conn2 = new SqlConnection(strConnString);
        try
        {
            conn2.Open();
            SqlCommand cmd = new SqlCommand(Query, conn2);
            cmd.CommandType = CommandType.Text;
            sQty = Convert.ToInt32(cmd.ExecuteScalar());
            conn2.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn2.State == ConnectionState.Open)
            {
                conn2.Close();
            }
        }
        // QtyType '11' controls columns 2 and 3 together. When it is absent, column 2 alone may
        // come back below if QtyType '12' is set; for example, counts 0 and 1 show column 2 and
        // hide column 3.
        if (sQty == 0)
        {
            gdv.Columns[2].Visible = false;
            gdv.Columns[3].Visible = false;
        }
        else
        {
            gdv.Columns[2].Visible = true;
            gdv.Columns[3].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and QtyType = '12' and " + col + " = '" + val + "' and SaleQuantity = 'true'";

        SqlConnection conn3 = new SqlConnection(strConnString);
        try
        {
            conn3.Open();
            SqlCommand cmd = new SqlCommand(Query, conn3);
            cmd.CommandType = CommandType.Text;
            sQtyC = Convert.ToInt32(cmd.ExecuteScalar());
            conn3.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn3.State == ConnectionState.Open)
            {
                conn3.Close();
            }
        }
        if (sQty == 0)
        {
            if (sQtyC == 0)
            {
                gdv.Columns[2].Visible = false;
            }
            else
            {
                gdv.Columns[2].Visible = true;
            }
        }

        Query = "";
        // Columns 4 to 8 each follow one count: FreeQuantity, Voucher='1', Chalan, ChalanDate and
        // Price, each hidden when its count is 0.
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and FreeQuantity = 'true'";

        SqlConnection conn4 = new SqlConnection(strConnString);
        try
        {
            conn4.Open();
            SqlCommand cmd = new SqlCommand(Query, conn4);
            cmd.CommandType = CommandType.Text;
            fQty = Convert.ToInt32(cmd.ExecuteScalar());
            conn4.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn4.State == ConnectionState.Open)
            {
                conn4.Close();
            }
        }
        if (fQty == 0)
        {
            gdv.Columns[4].Visible = false;
        }
        else
        {
            gdv.Columns[4].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and Voucher = '1'";

        SqlConnection conn5 = new SqlConnection(strConnString);
        try
        {
            conn5.Open();
            SqlCommand cmd = new SqlCommand(Query, conn5);
            cmd.CommandType = CommandType.Text;
            Voucher = Convert.ToInt32(cmd.ExecuteScalar());
            conn5.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn5.State == ConnectionState.Open)
            {
                conn5.Close();
            }
        }
        if (Voucher == 0)
        {
            gdv.Columns[5].Visible = false;
        }
        else
        {
            gdv.Columns[5].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and Chalan = 'true'";

        SqlConnection conn6 = new SqlConnection(strConnString);
        try
        {
            conn6.Open();
            SqlCommand cmd = new SqlCommand(Query, conn6);
            cmd.CommandType = CommandType.Text;
            chalanNo = Convert.ToInt32(cmd.ExecuteScalar());
            conn6.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn6.State == ConnectionState.Open)
            {
                conn6.Close();
            }
        }
        if (chalanNo == 0)
        {
            gdv.Columns[6].Visible = false;
        }
        else
        {
            gdv.Columns[6].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and ChalanDate = 'true'";

        SqlConnection conn7 = new SqlConnection(strConnString);
        try
        {
            conn7.Open();
            SqlCommand cmd = new SqlCommand(Query, conn7);
            cmd.CommandType = CommandType.Text;
            chalanDt = Convert.ToInt32(cmd.ExecuteScalar());
            conn7.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn7.State == ConnectionState.Open)
            {
                conn7.Close();
            }
        }
        if (chalanDt == 0)
        {
            gdv.Columns[7].Visible = false;
        }
        else
        {
            gdv.Columns[7].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and Price = 'true'";

        SqlConnection conn8 = new SqlConnection(strConnString);
        try
        {
            conn8.Open();
            SqlCommand cmd = new SqlCommand(Query, conn8);
            cmd.CommandType = CommandType.Text;
            price = Convert.ToInt32(cmd.ExecuteScalar());
            conn8.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn8.State == ConnectionState.Open)
            {
                conn8.Close();
            }
        }

        if (price == 0)
        {
            gdv.Columns[8].Visible = false;
        }
        else
        {
            gdv.Columns[8].Visible = true;
        }

        Query = "";
        Query = "select count(" + col + ") from " + tbl + " where ModuleType = 1 and " + col + " = '" + val + "' and BRAND = 'true'";

        SqlConnection conn9 = new SqlConnection(strConnString);
        try
        {
            conn9.Open();
            SqlCommand cmd = new SqlCommand(Query, conn9);
            cmd.CommandType = CommandType.Text;
            brand = Convert.ToInt32(cmd.ExecuteScalar());
            conn9.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
        }
        finally
        {
            if (conn9.State == ConnectionState.Open)
            {
                conn9.Close();
            }
        }

        // Final decision on column 1. Without BRAND it follows the Item count and the item filter;
        // with BRAND it is hidden only while the brand filter is active.
        if (brand == 0)
        {
            if (item == 0)
            {
                gdv.Columns[1].Visible = false;
            }
            else if (grdItem == 1)
            {
                gdv.Columns[1].Visible = false;
            }
            else
            {
                gdv.Columns[1].Visible = true;
            }
        }
        else
        {
            if (grdBrand == 1)
            {
                gdv.Columns[1].Visible = false;
            }
            else
            {
                gdv.Columns[1].Visible = true;
            }

        }
    }

    /// <summary>
    /// Resets the page to its first-load state: clears messages, filters, the distributor choice
    /// and both radio lists, hides the panels and empties the grid. Session["tertiarySale"] and the
    /// ViewState criterion flags keep their values.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        errLabel.Text = "";
        lblNote.Text = "";
        lblWarning.Text = "";
        txtCustHistory.Text = "";
        hdfCustomerid.Value = "";
        ddlFill.Items.Clear();
        ddlDist.SelectedIndex = 0;
        ddlDist.Visible = false;
        rbCriteria.Visible = false;
        rbCriteria.ClearSelection();
        ClearGrid();
        rbSelection.Items[0].Selected = false;
        rbSelection.Items[1].Selected = false;
        lblDist.Visible = false;
        allPanel.Visible = false;
        custPanel.Visible = false;
        monthPanel.Visible = false;
        pnlDaily.Visible = false;
        pnlSameAsInvcDt.Visible = false;
    }

    /// <summary>
    /// Binding a null source renders the grid with no rows and no footer, so inserts and edits are
    /// impossible until btnGo or btnProcessDaily_Click loads it again.
    /// </summary>
    private void ClearGrid()
    {
        gdv.DataSource = null;
        gdv.DataBind();
    }

    /// <summary>
    /// Any change to the item, month, year or date selection empties the grid, so rows are never
    /// shown under criteria they were not loaded with.
    /// </summary>
    protected void ddlFill_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }

    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }

    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }

    /// <summary>
    /// Counts undeleted MANUALSALESENTRY rows equal to the candidate in distributor, calendar day,
    /// customer, item, quantity, price, voucher number, free quantity, chalan number and chalan
    /// date, all bound as parameters. A difference in any one field makes the entry count as new.
    /// On failure it returns returnValue unchanged.
    /// </summary>
    private int checkDuplicateEntry(string distId, string currDate, string custId, string ItemId, string saleQty, double priceToStock, string VoucherNo, int freeQuant, string ChalanNo, string ChalanDate)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select COUNT(Id) from dbo.MANUALSALESENTRY where DistributorId = @DistributorId and IsDelete = 'false' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VoucherDate,120) and CustomerId = @CustomerId and ItemId = @ItemId and SaleQuantity = @SaleQuantity and PriceToStockiest = @PriceToStockiest and VoucherNumber=@VoucherNumber and FreeQuantity=@FreeQuantity and ChalanNumber=@ChalanNumber and ChalanDate=@ChalanDate";
        SqlConnection check_Conn_Open = new SqlConnection(strConnString);
        try
        {
            check_Conn_Open.Open();
            SqlCommand cmd = new SqlCommand(Query, check_Conn_Open);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@DistributorId", distId);
            cmd.Parameters.AddWithValue("@VoucherDate", currDate);
            cmd.Parameters.AddWithValue("@CustomerId", custId);
            cmd.Parameters.AddWithValue("@ItemId", ItemId);
            cmd.Parameters.AddWithValue("@SaleQuantity", saleQty);
            // Price and free quantity are sent as text, so 12.5 and 0 become "12.5" and "0", and
            // the server converts them for the comparison.
            cmd.Parameters.AddWithValue("@PriceToStockiest", priceToStock.ToString());
            cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNo ?? "");
            cmd.Parameters.AddWithValue("@FreeQuantity", freeQuant.ToString());
            cmd.Parameters.AddWithValue("@ChalanNumber", ChalanNo);
            cmd.Parameters.AddWithValue("@ChalanDate", ChalanDate);
            returnValue = Convert.ToInt32(cmd.ExecuteScalar());
            check_Conn_Open.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :checkDuplicateEntry Query:" + Query, ex.ToString());
        }
        finally
        {
            if (check_Conn_Open.State == ConnectionState.Open)
            {
                check_Conn_Open.Close();
            }
        }
        return returnValue;
    }


    protected void btnProcessData_Click(object sender, EventArgs e)
    {
        string strConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection Conn1 = new SqlConnection(strConnString);
        try
        {
            Conn1.Open();
            SqlCommand cmd = new SqlCommand("prNEWCHANGE_ManualSalesUpdates", Conn1);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            SqlParameter prmsucess1 = cmd.Parameters.Add("@SuccessFlag", SqlDbType.NVarChar, 15);
            prmsucess1.Direction = System.Data.ParameterDirection.Output;
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
            if (prmsucess1.Value.ToString() == "1")
            {
                errLbl.Text = "Transaction posting successful ";
                errLbl.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                errLbl.Text = "Transaction posting failed ";
            }
            Conn1.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :btnProcessData_Click ", ex.ToString());
        }
        finally
        {
            if (Conn1.State == ConnectionState.Open)
                Conn1.Close();
        }
    }

    /// <summary>
    /// Switches between distributor mode (index 0) and customer mode (index 1) and stores the mode
    /// in Session["tertiarySale"], which most other methods read. It clears earlier choices and
    /// fills ddlDist with the distributors or customers in the user's areas.
    /// </summary>
    protected void rbSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rbSelection.SelectedIndex.ToString() == "0")
        {
            Session["tertiarySale"] = "0";
            errLbl.Text = "";
            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";
            txtCustHistory.Text = "";
            hdfCustomerid.Value = "";
            ddlFill.Items.Clear();
            lblDist.Visible = true;
            ddlDist.Visible = true;
            rbCriteria.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            ClearGrid();
            lblDist.Text = "Distributor : ";
            Query = "";
            // A distributor qualifies when it has a ModuleType 1 settings row and its AREAID is an
            // AreaId in AreaParentList whose AreaParentId contains one of the user's mapped area
            // ids. The "Select Distributor" placeholder goes first, and btnGo checks that text.
            Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorFileTypeSettings join Pdistributor on ModuleType = 1 and PDistributor.DistributorId = DistributorFileTypeSettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + userId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDist.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDist.DataTextField = "Distributor";
            ddlDist.DataValueField = "DistributorId";
            ddlDist.DataBind();
            ddlDist.Items.Insert(0, "Select Distributor");
        }

        if (rbSelection.SelectedIndex.ToString() == "1")
        {
            Session["tertiarySale"] = "1";
            errLbl.Text = "";
            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";
            txtCustHistory.Text = "";
            hdfCustomerid.Value = "";
            ddlFill.Items.Clear();
            lblDist.Visible = true;
            lblDist.Text = "Customer : ";
            ddlDist.Visible = true;
            pnlSameAsInvcDt.Visible = false;
            rbCriteria.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            ClearGrid();
            allPanel.Visible = false;
            custPanel.Visible = false;
            rbCriteria.Items[0].Selected = false;
            rbCriteria.Items[1].Selected = false;
            rbCriteria.Items[2].Selected = false;
            Query = "";
            // Customer mode lists customers that have a ModuleType 1 customer settings row in the
            // user's areas, using the same area rule, ordered by CustomerId. The "Select Customer"
            // placeholder is what btnGo checks.
            Query = "select PCustomer.CustomerId as CustomerId,PCustomer.Party as Customer from CustomerFileTypeSettings join PCustomer on ModuleType = 1 and PCustomer.CustomerId = CustomerFileTypeSettings.CustomerId and PCustomer.AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + userId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by CustomerId";
            ddlDist.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDist.DataTextField = "Customer";
            ddlDist.DataValueField = "CustomerId";
            ddlDist.DataBind();
            ddlDist.Items.Insert(0, "Select Customer");
        }
    }

    /// <summary>
    /// The grid is emptied when the typed date changes, and it comes back only through btnGo or
    /// btnProcessDaily_Click.
    /// </summary>
    protected void txtInvoiceDate_TextChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }

    /// <summary>
    /// Returns the latest voucherdate saved for the distributor in the month and year of the typed
    /// date, as dd-mon-yyyy text, narrowed to the active customer or ddlFill item. The typed date
    /// is parsed before the try, so text Convert.ToDateTime cannot read throws to the caller. A
    /// query error returns "".
    /// </summary>
    private string MaxInvoiceDate()
    {
        string MXInvoD = string.Empty;
        DateTime mSelDate = Convert.ToDateTime(txtInvoiceDate.Text);
        try
        {
            Query = "select replace(convert(NVARCHAR,  max(voucherdate), 106), ' ', '-') from manualsalesentry where distributorid='" + ddlDist.SelectedValue + "' and MONTH(voucherdate) = '" + mSelDate.Month.ToString() + "' and YEAR(voucherdate) ='" + mSelDate.Year.ToString() + "'";

            if (rbCriteria.SelectedIndex.ToString() == "0")
            {
                // Single quotes in the customer id are doubled so the id stays one SQL string
                // literal.
                Query = Query + "  and customerid='" + hdfCustomerid.Value.Replace("'", "''") + "' ";
            }
            else if (rbCriteria.SelectedIndex.ToString() == "1" || rbCriteria.SelectedIndex.ToString() == "2")
            {
                Query = Query + "  and itemid='" + ddlFill.SelectedValue + "' ";
            }

            MXInvoD = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :MaxInvoiceDate Query:" + Query, ex.ToString());
        }
        return MXInvoD;
    }

    /// <summary>
    /// Continues after the back-dating confirmation: hdfValue "Yes" loads the grid, and any other
    /// value empties it and returns focus to the invoice date box.
    /// </summary>
    protected void btnProcessDaily_Click(object sender, EventArgs e)
    {
        string strConLength = hdfValue.Value;
        if (strConLength == "Yes")
        {
            LoadSales();
        }
        else
        {
            ClearGrid();
            txtInvoiceDate.Focus();
        }
    }

    /// <summary>
    /// Records today's manual entry for the distributor in FileWiseHashCode. It builds a file name
    /// from the COMPANYALIAS setting and the distributor's erpcode; for example, alias ABC and
    /// erpcode 123 give ABC_123_SALE.txt. It inserts a row if none exists for today, comparing
    /// dates as dd/mm/yyyy (style 103), and otherwise updates that row's LastImportDate. Errors are
    /// only logged.
    /// </summary>
    private void UpdateFileWiseHashCode() 
    {
        string compName = string.Empty;
        string fileName = string.Empty;
        string erpDistId = string.Empty;
        int tempFlg = 0;
        try
        {
            Query = "select erpcode from pdistributor where distributorid='" + ddlDist.SelectedValue + "'";
            erpDistId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            Query = "select Name from settings where id='COMPANYALIAS'";
            compName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            fileName = compName + "_" + erpDistId + "_SALE.txt";

            Query = "select count(*) from FileWiseHashCode where distributorid='" + ddlDist.SelectedValue + "' and Convert(varchar,LastImportDate,103) = Convert(varchar,getdate(),103)";
            // The count comes back as text from ReturnScaler, and Convert.ToInt32 throws into the
            // catch if it is not numeric.
            tempFlg = Convert.ToInt32(dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query));
            if (tempFlg == 0)
            {
                Query = "insert into FileWiseHashCode(filename,DistributorId,LastImportDate,FileType,MinDate,MaxDate,Approved,Rejected) values ('" + fileName + "','" + ddlDist.SelectedValue + "',convert(nvarchar, getdate(), 120),'IN',getdate(),getdate(),'1','0')";
            }
            else
            {
                Query = "Update FileWiseHashCode set LastImportDate =convert(nvarchar, getdate(), 120) where DistributorId = '" + ddlDist.SelectedValue + "' and Convert(varchar,LastImportDate,103) = Convert(varchar,getdate(),103)";
            }
            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateFileWiseHashCode Query:" + Query, ex.ToString());
        }
    }
}
