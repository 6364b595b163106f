/*
 * Shows and saves stock norm values in the DistributorReOrderLevel table for a chosen financial
 * year and month, in one of three modes set by the StockNormFrom setting: "DP" per distributor and
 * item, "D" per distributor, "P" per item. Page_Load builds the ODBC connection, reads settings
 * rows into fields and, on first load, fills the distributor, year and month lists. btnOk_Click
 * turns the chosen year and month into a date range and binds matching rows to one of two grids.
 * btnUpdate_Click reads the edited grid rows back and inserts or updates rows for each month in
 * the range inside one server transaction, then calls a stored procedure per month and writes an
 * audit entry. Both click handlers depend on the fields Page_Load sets on the same request and
 * reopen the connection it created.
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

public partial class DistributorReOrderLevel : System.Web.UI.Page
{
    /// <summary>
    /// Created anew in Page_Load on every request; each click handler reopens this same object and
    /// its finally block closes it again.
    /// </summary>
    OdbcConnection con;
    GenClass genObj = new GenClass();
    /// <summary>
    /// Receives the exceptions caught by every handler; errors are written to the log and not shown
    /// to the user, except for the "Update Failed" message set in btnUpdate_Click.
    /// </summary>
    Export exp = new Export();
    DataTable dtCr;
    string query;
    /// <summary>
    /// Stays empty in the shown code and serves only as the prefix of the audit text built after an
    /// update.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Used only to write the audit entry after an update.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    DataSet dsCriteria;
    string strLoginId = "";
    string strAreaId = "";
    int NextMonth = 0;
    string strOutputIn = "";
    string strConsiderDates = "";
    string firstMonth = "";
    /// <summary>
    /// Mode switch read on every request: "DP" shows the distributor list and the distributor-item
    /// grid, "D" and "P" show the shared grid of distributors or items; with any other value no
    /// grid is made visible here and both click handlers skip their mode-specific work.
    /// </summary>
    string strStockNormFrom = "";
    string connection="";

    /// <summary>
    /// Start and end of the selected period; each click handler sets them before use, because field
    /// values do not carry over from one request to the next.
    /// </summary>
    System.DateTime dtFromDate;
    System.DateTime dtToDate;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Session values can be null when the user has no entry; the login id is guarded with ??
        // before it is placed into the distributor query.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

        // Built before the try so the finally block can test its State.
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // A timeout of zero means opening the connection waits without a time limit.
            con.ConnectionTimeout = 0;
            con.Open();
            // Each settings row is read through ExecuteScalar().ToString(); if a row is missing
            // the scalar is null, the call throws, the catch logs it, and the settings after it
            // stay empty.
            OdbcCommand cmdDistId = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
            strOutputIn = cmdDistId.ExecuteScalar().ToString();
            cmdDistId = new OdbcCommand("select name from settings where id='ConsiderReportDate'", con);
            strConsiderDates = cmdDistId.ExecuteScalar().ToString();
            cmdDistId = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // Supplies the month text that both click handlers combine with the financial year to
            // build the first day of the year.
            firstMonth = cmdDistId.ExecuteScalar().ToString();

            // Read outside the IsPostBack test because both click handlers and the grid visibility
            // below branch on it on every request.
            cmdDistId = new OdbcCommand("select name from settings where id='StockNormFrom'", con);
            strStockNormFrom = cmdDistId.ExecuteScalar().ToString();

            // Lists are filled only on the first request; rebinding on a postback would reset the
            // user's choices before the click handlers read SelectedValue.
            if (!Page.IsPostBack)
            {
                if (strStockNormFrom == "DP")
                {
                    query = "";
                    // Picks distributors whose area has one of the user's mapped areas in its
                    // parent list; AreaParentId is matched with LIKE '%' + UserAreaId + '%', so
                    // this is a substring test. Single quotes in the login id are doubled so the
                    // value stays one SQL string literal.
                    query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))  order by Distributor";

                    // FillCombo is given the table name to create, and the next line reads that
                    // same name back from the DataSet.
                    dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);

                    dtCr = dsCriteria.Tables["Distributor"];

                    // Each fill on first load overwrites this session entry, so afterwards it
                    // holds the last table bound, the month list.
                    Session["dtCra"] = dtCr;

                    ddlDistributor.DataSource = dtCr;
                    ddlDistributor.DataTextField = "Distributor";
                    ddlDistributor.DataValueField = "DistributorId";
                    ddlDistributor.DataBind();

                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                }





                query = "";
                // There is no ORDER BY, so the financial years appear in whatever order the
                // database returns them.
                query = "select distinct FYEAR from pdate ";

                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "FYEAR", query);
                dtCr = dsCriteria.Tables["FYEAR"];
                Session["dtCra"] = dtCr;
                ddlFinYear.DataSource = dtCr;
                ddlFinYear.DataTextField = "FYEAR";
                ddlFinYear.DataValueField = "FYEAR";
                ddlFinYear.DataBind();

                // Months are ordered by MonthnameOrder rather than by name; MonthnameOrder is
                // selected so that DISTINCT allows ordering by it.
                query = "select distinct MonthName,MonthnameOrder from pdate  order by MonthnameOrder";

                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "MonthName", query);
                dtCr = dsCriteria.Tables["MonthName"];
                Session["dtCra"] = dtCr;
                ddlMonth.DataSource = dtCr;
                ddlMonth.DataTextField = "MonthName";
                ddlMonth.DataValueField = "MonthName";
                ddlMonth.DataBind();
                // "All Month" is a sentinel at index 0 that both click handlers compare
                // SelectedValue against to choose a whole-year range instead of a single month.
                ddlMonth.Items.Insert(0, "All Month");
            }


            

            // Runs on every request so that the grid for the current mode is shown again after
            // postbacks too.
            if (strStockNormFrom == "DP")
            {
                dgDistItemOpeningStock.Visible = true;
            }
            else if (strStockNormFrom == "D" || strStockNormFrom == "P")
            {
                dgDistOrItem.Visible = true;
            }

           
        }
        catch (Exception ex)
        {
            // Failures are only logged; the page still renders, possibly with empty lists or with
            // settings fields left unset.
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // The guard is needed because the error may have happened before or during Open.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }      
    }

    /// <summary>
    /// Turns the chosen year and month into dtFromDate and, depending on the mode, either refuses a
    /// whole-year load that already has saved rows or binds rows for editing to that mode's grid.
    /// </summary>
    protected void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            // The financial year value is split on '-' and only its first part is used as the
            // year, so a value like "A-B" gives "01-" + FIRSTMONTH + "-A"; with no '-' the whole
            // value is used.
            string[] strFirstMonth = ddlFinYear.SelectedValue.Split('-');
            string dtnew = "01-" + firstMonth + "-" + strFirstMonth[0];
            System.DateTime stdate;
            System.DateTime endDate;
            // DateTime.Parse reads the "01-month-year" text; if FIRSTMONTH or the year part cannot
            // be parsed, it throws and the catch logs the error.
            stdate = System.DateTime.Parse(dtnew);
            // endDate is the day before the same day one year later, so stdate..endDate spans
            // exactly twelve months; shifted back one year, they form the sales window for the
            // item lists.
            endDate = stdate.AddYears(1).AddDays(-1);

            // Page_Load closed this connection in its finally block, so it is reopened here;
            // Page_Load runs first on each postback and has already set firstMonth and
            // strStockNormFrom.
            con.Open();

            if (ddlMonth.SelectedValue == "All Month")
            {                
                dtFromDate = System.DateTime.Parse(dtnew);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
            }
            else
            {
                // ODBC binds '?' markers by position, so the parameters must be added in the order
                // FYEAR then monthName; the '@' names play no part in the matching.
                OdbcCommand cmdMY = new OdbcCommand("select MonthYear from pdate where FYEAR=? and monthName=?", con);
                cmdMY.Parameters.AddWithValue("@FYear", ddlFinYear.SelectedValue);
                cmdMY.Parameters.AddWithValue("@MonthName", ddlMonth.SelectedValue);
                string strMY = cmdMY.ExecuteScalar().ToString();
                // Keeps the text after the first '}' in MonthYear and prefixes "01-" to get the
                // first day of that month; when there is no '}', IndexOf returns -1 and the whole
                // value is kept.
                dtnew = "01-" + strMY.Substring(strMY.IndexOf('}') + 1);

                dtFromDate = System.DateTime.Parse(dtnew);
                // For a single month, the first day plus one month minus one day is the month's
                // last day; for example, a 30-day month starting on the 1st ends on the 30th.
                dtToDate = dtFromDate.AddMonths(1).AddDays(-1);
            }

            // In DP mode the range is reset to twelve months starting at dtnew, which is the
            // month's first day when a month was picked, so only the start date differs between a
            // single month and "All Month" here.
            if (strStockNormFrom == "DP")
            {
                dtFromDate = System.DateTime.Parse(dtnew);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
                // Counts saved rows for this distributor dated exactly at the period start; the
                // date is embedded as a 'dd-MMM-yyyy' literal, while the distributor id is bound
                // to the '?' marker.
                OdbcCommand cmdDataExist = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date='" + dtFromDate.ToString("dd-MMM-yyyy") + "'", con);
                cmdDataExist.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                int intCountReOrder = int.Parse(cmdDataExist.ExecuteScalar().ToString());

                // Saved rows at the year start block a whole-year reload: the grid is cleared and
                // the user is asked to pick a month. When a month is picked, the existing rows are
                // loaded instead.
                if (intCountReOrder > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistItemOpeningStock.DataSource = null;
                    dgDistItemOpeningStock.DataBind();
                }
                else
                {
                    // Runs the same count again for this branch, so intCountReOrder here equals
                    // the value above.
                    cmdDataExist = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date='" + dtFromDate.ToString("dd-MMM-yyyy") + "'", con);
                    cmdDataExist.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    intCountReOrder = int.Parse(cmdDataExist.ExecuteScalar().ToString());
                    // When rows exist at the period start, they are shown with their saved
                    // StockNorm values for editing.
                    if (intCountReOrder > 0)
                    {
                        DataSet dsLoad = new DataSet();
                        OdbcDataAdapter adpLoad = new OdbcDataAdapter("select distinct pitem.itemid  AS ID, item, distributorreorderlevel.StockNorm from pitem, distributorreorderlevel  where pitem.ItemId=distributorreorderlevel.itemid and DistributorId=? and Date='" + dtFromDate.ToString("dd-MMM-yyyy") + "'", con);
                        adpLoad.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        adpLoad.SelectCommand.CommandTimeout = 0;
                        adpLoad.Fill(dsLoad);
                        dgDistItemOpeningStock.DataSource = dsLoad.Tables[0];
                        dgDistItemOpeningStock.DataBind();
                        lblSaveMessage.Text = "";
                    }
                    else
                    {
                        // With no rows at that date, this counts the distributor's rows at any
                        // date, including the NULL-date copies that btnUpdate_Click keeps per
                        // item.
                        cmdDataExist = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? ", con);
                        cmdDataExist.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        intCountReOrder = int.Parse(cmdDataExist.ExecuteScalar().ToString());

                        if (intCountReOrder > 0)
                        {
                            //Select updated staus of Null stock norm 
                            DataSet dsLoad = new DataSet();
                            // Falls back to the undated rows; btnUpdate_Click writes one beside
                            // each item's dated rows on every save, so they hold the last value
                            // entered for each item.
                            OdbcDataAdapter adpLoad = new OdbcDataAdapter("select distinct pitem.itemid  AS ID, item, distributorreorderlevel.StockNorm from pitem, distributorreorderlevel  where pitem.ItemId=distributorreorderlevel.itemid and DistributorId=? and Date is NULL ", con);
                            adpLoad.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            adpLoad.SelectCommand.CommandTimeout = 0;
                            adpLoad.Fill(dsLoad);
                            dgDistItemOpeningStock.DataSource = dsLoad.Tables[0];
                            dgDistItemOpeningStock.DataBind();
                            lblSaveMessage.Text = "";
                        }
                        else
                        {
                            //If distributor-reorder not captured, load sales items
                            DataSet dsLoad = new DataSet();
                            // With no saved rows at all, lists each item the distributor sold
                            // between stdate and endDate shifted back one year, with a constant
                            // StockNorm of '1' as the starting value.
                            OdbcDataAdapter adpLoad = new OdbcDataAdapter("select distinct itemid  AS ID, item, '1' as StockNorm from pitem where itemid in (select distinct itemid from sales where distributorid =? and voucherdate>='" + stdate.AddYears(-1).ToString("dd-MMM-yyyy") + "' and voucherdate<='" + endDate.AddYears(-1).ToString("dd-MMM-yyyy") + "')", con);
                            adpLoad.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            adpLoad.SelectCommand.CommandTimeout = 0;
                            adpLoad.Fill(dsLoad);
                            dgDistItemOpeningStock.DataSource = dsLoad.Tables[0];
                            dgDistItemOpeningStock.DataBind();
                            lblSaveMessage.Text = "";
                        }
                    }
                }
            }
            else if (strStockNormFrom == "D")
            {
                // In D mode the check covers all distributors: any row dated at the period start
                // counts.
                OdbcCommand cmdDataExist = new OdbcCommand("select count(*) from DistributorReOrderLevel where Date='" + dtFromDate.ToString("dd-MMM-yyyy") + "'", con);
                int intCountReOrder = int.Parse(cmdDataExist.ExecuteScalar().ToString());

                if (intCountReOrder > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistOrItem.DataSource = null;
                    dgDistOrItem.DataBind();
                }
                else
                {
                    DataSet dsLoad = new DataSet();
                    // Lists every distributor with the StockNorm column held in pDistributor, not
                    // values from DistributorReOrderLevel.
                    OdbcDataAdapter adpLoad = new OdbcDataAdapter("select distinct DistributorId  AS ID, Distributor as Name,  StockNorm from pDistributor", con);
                    adpLoad.SelectCommand.CommandTimeout = 0;
                    adpLoad.Fill(dsLoad);
                    dgDistOrItem.DataSource = dsLoad.Tables[0];
                    dgDistOrItem.DataBind();
                    lblSaveMessage.Text = "";
                }
            }
            else if (strStockNormFrom == "P")
            {
                // P mode uses the same all-distributor date check as D mode.
                OdbcCommand cmdDataExist = new OdbcCommand("select count(*) from DistributorReOrderLevel where Date='" + dtFromDate.ToString("dd-MMM-yyyy") + "'", con);
                int intCountReOrder = int.Parse(cmdDataExist.ExecuteScalar().ToString());

                if (intCountReOrder > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistOrItem.DataSource = null;
                    dgDistOrItem.DataBind();
                }
                else
                {
                    DataSet dsLoad = new DataSet();
                    // Lists the items sold by any distributor in the twelve months one year before
                    // the chosen year, with StockNorm taken from pitem.
                    OdbcDataAdapter adpLoad = new OdbcDataAdapter("select distinct itemid  AS ID, item as Name, StockNorm from pitem where itemid in (select distinct itemid from sales where  voucherdate>='" + stdate.AddYears(-1).ToString("dd-MMM-yyyy") + "' and voucherdate<='" + endDate.AddYears(-1).ToString("dd-MMM-yyyy") + "')", con);
                    adpLoad.SelectCommand.CommandTimeout = 0;
                    adpLoad.Fill(dsLoad);
                    dgDistOrItem.DataSource = dsLoad.Tables[0];
                    dgDistOrItem.DataBind();
                    lblSaveMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; lblSaveMessage is not changed in this path.
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

   
    /// <summary>
    /// Writes the edited grid back for every month in the chosen range inside one transaction on
    /// the connection, then runs prUpdateDistReOrderLevel per month and writes one audit entry; an
    /// exception anywhere rolls the batch back.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            TextBox txtId;
            TextBox txtStockNorm;
            CheckBox chkStockNorm;
            OdbcCommand cmdOp;
            string query = "";
            string strAct = "";

            // Repeats the date steps of btnOk_Click because the fields it set do not survive into
            // this request; stdate and endDate again give the sales window used by the D-mode
            // insert.
            string[] strFirstMonth = ddlFinYear.SelectedValue.Split('-');
            string dtnew = "01-" + firstMonth + "-" + strFirstMonth[0];
            System.DateTime stdate;
            System.DateTime endDate;
            stdate = System.DateTime.Parse(dtnew);
            endDate = stdate.AddYears(1).AddDays(-1);
            con.Open();

            if (ddlMonth.SelectedValue == "All Month")
            {            
                dtFromDate = System.DateTime.Parse(dtnew);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
            }
            else
            {
                OdbcCommand cmdMY = new OdbcCommand("select MonthYear from pdate where FYEAR=? and monthName=?", con);
                cmdMY.Parameters.AddWithValue("@FYear", ddlFinYear.SelectedValue);
                cmdMY.Parameters.AddWithValue("@MonthName", ddlMonth.SelectedValue);
                string strMY = cmdMY.ExecuteScalar().ToString();
                dtnew = "01-" + strMY.Substring(strMY.IndexOf('}') + 1);

                dtFromDate = System.DateTime.Parse(dtnew);
                dtToDate = dtFromDate.AddMonths(1).AddDays(-1);
            }


            // Builds one comma-joined string of every distinct MonthYear whose pdate date lies in
            // dtFromDate..dtToDate using FOR XML PATH(''); each value is followed by a comma, and
            // SUBSTRING limits the text to at most 500 characters.
            OdbcCommand cmdMonYear = new OdbcCommand("SELECT SUBSTRING((select distinct MonthYear+ ',' from pdate  where date>='" + dtFromDate.ToString("dd-MMM-yyyy") + "' and date<='" + dtToDate.ToString("dd-MMM-yyyy") + "' FOR XML PATH('')),0,500)", con);
            // Because every value ends with a comma, Split leaves an empty last element: "X,Y,"
            // gives ["X","Y",""], and the loops below stop at Length - 1 to skip it. When no dates
            // match, the scalar is NULL, ToString gives "", and the loops run zero times.
            string[] strMonthArr = cmdMonYear.ExecuteScalar().ToString().Split(',');
            // The transaction is opened with plain SQL on this connection, so every later command
            // on con joins it until the COMMIT below or the ROLLBACK in the catch.
            new OdbcCommand("BEGIN TRANSACTION", con).ExecuteNonQuery();


            int intCount = 0;
            if (strStockNormFrom == "DP")
            {
                string strMY = "";                

                // Each grid row carries the item id in txtID and the edited value in txtStockNorm;
                // the distributor comes from the dropdown for every row.
                foreach (DataGridItem dgitem in dgDistItemOpeningStock.Items)
                {
                    txtId = (TextBox)dgitem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgitem.FindControl("txtStockNorm");

                    for (int i = 0; i < strMonthArr.Length - 1; i++)
                    {
                        // Uses the same '}' trimming as btnOk_Click, giving the month text that
                        // "01-" turns into each month's first day.
                        strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);
                        cmdMonYear = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and ItemId=? and Date='01-" + strMY + "'", con);
                        cmdMonYear.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmdMonYear.Parameters.AddWithValue("@ItemId", txtId.Text);
                        intCount = int.Parse(cmdMonYear.ExecuteScalar().ToString());

                        // A missing row is inserted only for a value that is neither empty nor
                        // "0", so leaving a new item blank writes nothing. decimal.Parse throws on
                        // non-numeric text, which sends control to the catch and rolls back all
                        // writes.
                        if (intCount == 0)
                        {
                            if (txtStockNorm.Text != "" && txtStockNorm.Text!="0")
                            {
                                decimal decStockNorm = decimal.Parse(txtStockNorm.Text);
                                query = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) values(?,?,'01-" + strMY + "',?)";
                                cmdOp = new OdbcCommand(query, con);
                                cmdOp.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                                cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                                cmdOp.Parameters.AddWithValue("@StockNorm", decStockNorm);
                                cmdOp.ExecuteNonQuery();
                                strAct = "Inserted";
                            }

                        }
                        else
                        {
                            // An existing row is always updated, even to an empty string or "0",
                            // and the text is bound as it is, without decimal.Parse; strAct
                            // records the last kind of write for the audit entry.
                            query = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and ItemId=? and Date='01-" + strMY + "'";
                            cmdOp = new OdbcCommand(query, con);
                            cmdOp.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                            cmdOp.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                            cmdOp.ExecuteNonQuery();
                            strAct = "Updated";            
                        }

                    }
                    //Update for date is null
                    cmdMonYear = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and ItemId=? and Date is NULL", con);
                    cmdMonYear.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cmdMonYear.Parameters.AddWithValue("@ItemId", txtId.Text);
                    intCount = int.Parse(cmdMonYear.ExecuteScalar().ToString());

                    // The NULL-date row follows the same insert-or-update rules; btnOk_Click falls
                    // back to these rows when the distributor has no row at the period start.
                    if (intCount == 0)
                    {
                        if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                        {
                            decimal decStockNorm = decimal.Parse(txtStockNorm.Text);
                            query = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) values(?,?,NULL,?)";
                            cmdOp = new OdbcCommand(query, con);
                            cmdOp.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                            cmdOp.Parameters.AddWithValue("@StockNorm", decStockNorm);
                            cmdOp.ExecuteNonQuery();
                        }

                    }
                    else
                    {
                        query = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and ItemId=? and Date is NULL";
                        cmdOp = new OdbcCommand(query, con);
                        cmdOp.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                        cmdOp.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                        cmdOp.ExecuteNonQuery();
                    }
                

                }

                //Update with same to remaining months
              

                for (int i = 0; i < strMonthArr.Length - 1; i++)
                {
                    // After all rows are saved, the stored procedure runs once per month for the
                    // selected distributor with mode 'DP'; it runs inside the transaction, so a
                    // failure there also rolls back the row writes.
                    strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);

                    query = " exec prUpdateDistReOrderLevel ?,'01-" + strMY + "','DP'";
                    cmdOp = new OdbcCommand(query, con);
                    cmdOp.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cmdOp.ExecuteNonQuery();
                }

                // The audit text names only the last kind of write and the last month processed;
                // strAct stays "" when nothing was inserted or updated.
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + strAct + " for Date=01-" + strMY;
                // Logged with the session id and Session["UserId"], not with the LoginId read in
                // Page_Load.
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            }
            else if (strStockNormFrom == "D")
            {
                string strMY = "";
                // In D mode each grid row is a distributor whose id is in txtID; only checked rows
                // have their values written.
                foreach (DataGridItem dgitem in dgDistOrItem.Items)
                {
                    txtId = (TextBox)dgitem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgitem.FindControl("txtStockNorm");
                    chkStockNorm = (CheckBox)dgitem.FindControl("chkStockNorm");

                    if (chkStockNorm.Checked)
                    {
                        for (int i = 0; i < strMonthArr.Length - 1; i++)
                        {
                            strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);
                            // The count covers every item of this distributor at that month start,
                            // so one existing row switches the whole month from insert to update.
                            cmdMonYear = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date='01-" + strMY + "'", con);
                            cmdMonYear.Parameters.AddWithValue("@DistributorId", txtId.Text);
                            intCount = int.Parse(cmdMonYear.ExecuteScalar().ToString());

                            if (intCount == 0)
                            {
                                if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                                {
                                    decimal decStockNorm = decimal.Parse(txtStockNorm.Text);
                                    // Inserts one row per item this distributor sold in the
                                    // prior-year window, all with the same norm; the three '?'
                                    // markers are filled in order with the distributor id, the
                                    // norm, and the distributor id again for the sales filter.
                                    query = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) select ?,itemid,'01-" + strMY + "',? from PItem where itemid in (select distinct itemid from sales where distributorid =? and voucherdate>='" + stdate.AddYears(-1).ToString("dd-MMM-yyyy") + "' and voucherdate<='" + endDate.AddYears(-1).ToString("dd-MMM-yyyy") + "') ";
                                    cmdOp = new OdbcCommand(query, con);
                                    cmdOp.Parameters.AddWithValue("@DistributorId", txtId.Text);
                                    cmdOp.Parameters.AddWithValue("@StockNorm", decStockNorm);
                                    cmdOp.Parameters.AddWithValue("@SalesDistributorId", txtId.Text);
                                    cmdOp.ExecuteNonQuery();
                                    strAct = "Inserted";
                                }

                            }
                            else
                            {
                                // Sets every item row of this distributor for that month to the
                                // entered text.
                                query = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and Date='01-" + strMY + "'";
                                cmdOp = new OdbcCommand(query, con);
                                cmdOp.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                                cmdOp.Parameters.AddWithValue("@DistributorId", txtId.Text);
                                cmdOp.ExecuteNonQuery();
                                strAct = "Updated";           
                            }

                        }
                    }

                    //Update with same to remaining months

                    for (int i = 0; i < strMonthArr.Length - 1; i++)
                    {
                        // This procedure loop sits outside the checked test, so it runs for each
                        // distributor row in the grid, checked or not, and passes 'DP' as the mode
                        // argument.
                        strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);

                        query = " exec prUpdateDistReOrderLevel ?,'01-" + strMY + "','DP'";
                        cmdOp = new OdbcCommand(query, con);
                        cmdOp.Parameters.AddWithValue("@DistributorId", txtId.Text);
                        cmdOp.ExecuteNonQuery();
                    }
                }
                // Built after all distributor rows, so it reports only the last kind of write and
                // the last month handled.
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + strAct + " for Date=01-" + strMY;
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            }
            else if (strStockNormFrom == "P")
            {
                string strMY="";
                foreach (DataGridItem dgitem in dgDistOrItem.Items)
                {
                    // In P mode each grid row is an item whose id is in txtID; only checked rows
                    // are written and passed to the procedure.
                    txtId = (TextBox)dgitem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgitem.FindControl("txtStockNorm");
                    chkStockNorm = (CheckBox)dgitem.FindControl("chkStockNorm");

                    if (chkStockNorm.Checked)
                    {
                        for (int i = 0; i < strMonthArr.Length - 1; i++)
                        {
                            strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);
                           
                            // The count covers all distributors for this item at that month start.
                            cmdMonYear = new OdbcCommand("select count(*) from DistributorReOrderLevel where ItemId=? and Date='01-" + strMY + "'", con);
                            cmdMonYear.Parameters.AddWithValue("@ItemId", txtId.Text);
                            intCount = int.Parse(cmdMonYear.ExecuteScalar().ToString());

                            if (intCount == 0)
                            {
                                if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                                {
                                    decimal decStockNorm = decimal.Parse(txtStockNorm.Text);
                                    // Inserts one row per distributor in pdistributor for this
                                    // item and month, all with the same norm; the markers take the
                                    // item id, then the norm.
                                    query = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) select Distributorid,?,'01-" + strMY + "',? from pdistributor  ";
                                    cmdOp = new OdbcCommand(query, con);
                                    cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                                    cmdOp.Parameters.AddWithValue("@StockNorm", decStockNorm);
                                    cmdOp.ExecuteNonQuery();
                                    strAct = "Inserted";
                                }

                            }

                            else
                            {
                                // Updates this item's rows for every distributor at that month
                                // start.
                                query = "Update DistributorReOrderLevel set StockNorm = ? where ItemId=? and Date='01-" + strMY + "'";
                                cmdOp = new OdbcCommand(query, con);
                                cmdOp.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                                cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                                cmdOp.ExecuteNonQuery();
                                strAct = "Updated";          
                            }

                        }

                        //Update with same to remaining months

                        for (int i = 0; i < strMonthArr.Length - 1; i++)
                        {
                            strMY = strMonthArr[i].Substring(strMonthArr[i].IndexOf('}') + 1);

                            // Runs once per month for each checked item with mode 'P', binding the
                            // item id to the procedure's first argument.
                            query = " exec prUpdateDistReOrderLevel ?,'01-" + strMY + "','P'";
                            cmdOp = new OdbcCommand(query, con);
                            cmdOp.Parameters.AddWithValue("@ItemId", txtId.Text);
                            cmdOp.ExecuteNonQuery();
                        }
                     
                    }
                }
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + strAct + " for Date=01-" + strMY;
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            }

            // Reached only when every statement succeeded; commits all the inserts, updates and
            // procedure calls together.
            new OdbcCommand("COMMIT TRANSACTION", con).ExecuteNonQuery();

            lblSaveMessage.Text = "Updated Succesfully";
            lblSaveMessage.ForeColor = System.Drawing.Color.Green;
            // Both grids are cleared after a save, so the user must press OK again to see the
            // stored values.
            dgDistItemOpeningStock.DataSource = null;
            dgDistItemOpeningStock.DataBind();
            dgDistOrItem.DataSource = null;
            dgDistOrItem.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :btnUpdate_Click ", ex.ToString());
            lblSaveMessage.Text = "Update Failed";
            lblSaveMessage.ForeColor = System.Drawing.Color.Red;
            if (con.State == ConnectionState.Open)
            {
                // @@TRANCOUNT guards the rollback because the failure may have come before BEGIN
                // TRANSACTION ran, for example while parsing the date or looking up the month.
                new OdbcCommand("IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION", con).ExecuteNonQuery();
            }
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

   

    /// <summary>
    /// The grid's rows come from the DataSource bindings in btnOk_Click; this method adds nothing
    /// per row.
    /// </summary>
    protected void dgDistItemOpeningStock_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
    }
}
