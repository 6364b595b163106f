/*
 * Lets a user view and save stock norms in the DistributorReOrderLevel table for a financial year
 * or one month of it. The StockNormFrom setting picks the mode (DP, D or P). Page_Load opens an
 * ODBC connection and reads four settings rows into fields. On first load it also fills the year,
 * month and, in DP mode, distributor lists, and it shows one of two grids. Both click handlers use
 * those fields, so ASP.NET running Page_Load before control events matters. btnOk_Click binds the
 * grid from saved rows or prior-year sales, and btnUpdate_Click writes the grid back for each
 * month in one transaction and logs an audit entry.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Sql;
using System.Data.SqlClient;

public partial class DistributorReOrderLevel : System.Web.UI.Page
{
    /// <summary>
    /// exp logs caught exceptions tagged with the method name, genObj supplies dropdown data, and
    /// areaObj writes the audit entry after a save.
    /// </summary>
    GenClass genObj = new GenClass(); Export exp = new Export(); string valuesBeforeOperation = "", valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// ASP.NET builds a new page object per request, so these are reloaded from the session and the
    /// settings table each time; the click handlers read firstMonth and strStockNormFrom after
    /// Page_Load sets them.
    /// </summary>
    string strLoginId = "", strAreaId = "", strOutputIn = "", strConsiderDates = "", firstMonth = "";
    string strStockNormFrom = "";
    /// <summary>
    /// Created in every Page_Load and closed in its finally; btnOk_Click and btnUpdate_Click open
    /// the same object again and close it in their own finally blocks.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    string query;
    DataSet dsCriteria;
    string connection;
    /// <summary>
    /// Range of the selected year or month, set by each click handler before it is used.
    /// </summary>
    DateTime dtFromDate, dtToDate;
    /// <summary>
    /// Runs before the click handlers in each request and loads the settings fields they read.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            // Zero means wait without limit while opening the connection.
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmd;

            // A missing settings row makes ExecuteScalar return null, and ToString then throws;
            // the remaining settings and list binding are skipped and the catch below only logs
            // it.
            cmd = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
            strOutputIn = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='ConsiderReportDate'", con);
            strConsiderDates = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            firstMonth = cmd.ExecuteScalar().ToString();

            cmd = new OdbcCommand("select name from settings where id='StockNormFrom'", con);
            strStockNormFrom = cmd.ExecuteScalar().ToString();

            // Lists are bound only on the first request; on postbacks view state keeps their items
            // and selections, which the click handlers read.
            if (!Page.IsPostBack)
            {
                if (strStockNormFrom == "DP")
                {
                    query = "";
                    // Distributors are limited to areas whose AreaParentId contains the user's
                    // mapped UserAreaId as a substring via LIKE. ODBC binds each ? by position,
                    // not by the parameter name, so parameters must be added in query order.
                    query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%'))  order by Distributor";
                    OdbcDataAdapter daDistributor = new OdbcDataAdapter(query, con);
                    // A null login id is bound as an empty string.
                    daDistributor.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                    dsCriteria = new DataSet();
                    daDistributor.Fill(dsCriteria, "Distributor");
                    dtCr = dsCriteria.Tables["Distributor"];
                    // Session["dtCra"] is overwritten by each list load, so after first load it
                    // holds the month table.
                    Session["dtCra"] = dtCr;
                    ddlDistributor.DataSource = dtCr;
                    ddlDistributor.DataTextField = "Distributor";
                    ddlDistributor.DataValueField = "DistributorId";
                    ddlDistributor.DataBind();
                    ddlDistributor.Visible = true;
                    lblDistributor.Visible = true;
                }
                query = "";
                query = "select distinct FYEAR from pdate ";
                // The next line reads the result by the table name passed here as the second
                // argument.
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYEAR", query);
                dtCr = dsCriteria.Tables["FYEAR"];
                Session["dtCra"] = dtCr;
                ddlFinYear.DataSource = dtCr;
                ddlFinYear.DataTextField = "FYEAR";
                ddlFinYear.DataValueField = "FYEAR";
                ddlFinYear.DataBind();

                query = "select distinct MonthName,MonthnameOrder from pdate  order by MonthnameOrder";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "MonthName", query);
                dtCr = dsCriteria.Tables["MonthName"];
                Session["dtCra"] = dtCr;
                ddlMonth.DataSource = dtCr;
                ddlMonth.DataTextField = "MonthName";
                ddlMonth.DataValueField = "MonthName";
                ddlMonth.DataBind();
                // "All Month" is added after binding with the same text and value, so the handlers
                // compare SelectedValue to that literal to mean the whole financial year.
                ddlMonth.Items.Insert(0, "All Month");
            }
            // Grid visibility is set on every request, postbacks included; a StockNormFrom value
            // other than DP, D or P leaves both grids hidden.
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
            // Errors are logged and swallowed, so the page still renders with whatever was bound
            // before the failure.
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closing here keeps the connection from staying open between requests; the handlers
            // reopen it.
            if (con.State == ConnectionState.Open)
                con.Close();
        }


    }

    /// <summary>
    /// Builds the selected date range, checks what is already saved and binds the grid for the
    /// current mode, without writing anything.
    /// </summary>
    protected void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            // month holds the selected FYEAR text, not a month name.
            string month = ddlFinYear.SelectedValue;
            char[] splitchar = { '-' };
            // Only the part of FYEAR before the first '-' is used as the start year. If FYEAR is
            // "2023-24" and firstMonth is "4", dateS is "2023-4-01", res1 is 1 Apr 2023, and
            // res is 31 Mar 2024.
            string[] monthyear = month.Split(splitchar);
            string dateS = monthyear[0] + "-" + firstMonth + "-01";
            // DateTime.Parse uses the server culture, so the month text in pdate must parse under
            // that culture.
            DateTime res1 = DateTime.Parse(dateS);
            DateTime res2 = res1.AddYears(1);
            DateTime res = res2.AddDays(-1);

            // Page_Load of this same request opened and closed con, so it is opened again here.
            con.Open();
            OdbcCommand cmd;
            // For "All Month" the range is the whole financial year, the same span as res1 to res.
            if (ddlMonth.SelectedValue == "All Month")
            {
                dtFromDate = DateTime.Parse(dateS);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
            }
            else 
            {
                cmd = new OdbcCommand("select MonthYear from pdate where FYEAR=? and monthName=?", con);
                cmd.Parameters.AddWithValue("@FYEAR", ddlFinYear.SelectedValue);
                cmd.Parameters.AddWithValue("@MonthName", ddlMonth.SelectedValue);
                // A missing pdate row makes ExecuteScalar return null and throw; the catch only
                // logs it.
                string strMonthYear = cmd.ExecuteScalar().ToString();
                // The text after the first '}' is kept (IndexOf gives -1 when there is none, so
                // the whole value stays), prefixed with "01-" and parsed as the first day of that
                // month.
                dateS = "01-" + strMonthYear.Substring(strMonthYear.IndexOf('}') + 1);
                dtFromDate = DateTime.Parse(dateS);
                // AddMonths(1).AddDays(-1) gives the month's last day: 1 Feb 2024 becomes 1 Mar
                // 2024, then 29 Feb 2024.
                dtToDate = dtFromDate.AddMonths(1).AddDays(-1);

            }
            // In DP mode the range is set again from dateS, which by now holds the year start for
            // "All Month" or the chosen month's first day otherwise; dtToDate is then one year
            // later less a day.
            if (strStockNormFrom == "DP")
            {
                dtFromDate = DateTime.Parse(dateS);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
                cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date=?", con);
                cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                // The date goes over as dd-MMM-yyyy text formatted under the server culture, and
                // the database converts it when comparing with Date.
                cmd.Parameters.AddWithValue("@Date", dtFromDate.ToString("dd-MMM-yyyy"));
                int iDistributor = int.Parse(cmd.ExecuteScalar().ToString());
                // An existing row for the start date blocks a whole-year load; with a month chosen
                // the flow goes on and shows the saved rows instead.
                if (iDistributor > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistItemOpeningStock.DataSource = null;
                    dgDistItemOpeningStock.DataBind();
                }
                else
                {

                    // The rows to show are picked in this order: rows saved for this distributor
                    // on dtFromDate; else, if the distributor has any row at all, its NULL-date
                    // rows; else every item it sold in the previous financial year, each with
                    // StockNorm '1'.
                    cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date=?", con);
                    cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@Date", dtFromDate.ToString("dd-MMM-yyyy"));
                    int rDealer = int.Parse(cmd.ExecuteScalar().ToString());
                    if (rDealer > 0)
                    {
                        DataSet dsItem = new DataSet();
                        // The DISTINCT join gives one row per item and stored norm for this
                        // distributor and date.
                        OdbcDataAdapter daItem = new OdbcDataAdapter("select distinct pitem.itemid  AS ID, item, distributorreorderlevel.StockNorm from pitem, distributorreorderlevel  where pitem.ItemId=distributorreorderlevel.itemid and DistributorId=? and Date=?", con);
                        daItem.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        daItem.SelectCommand.Parameters.AddWithValue("@Date", dtFromDate.ToString("dd-MMM-yyyy"));
                        daItem.SelectCommand.CommandTimeout = 0;
                        daItem.Fill(dsItem);
                        dgDistItemOpeningStock.DataSource = dsItem.Tables[0];
                        dgDistItemOpeningStock.DataBind();
                        lblSaveMessage.Text = "";
                    }
                    else
                    {
                        cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? ", con);
                        cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        iDistributor = int.Parse(cmd.ExecuteScalar().ToString());
                        // The count covers all dates, but the grid is filled only from NULL-date
                        // rows, so it binds empty when the distributor has only dated rows.
                        if (iDistributor > 0)
                        {
                            DataSet dsItem = new DataSet();
                            OdbcDataAdapter daItem = new OdbcDataAdapter("select distinct pitem.itemid  AS ID, item, distributorreorderlevel.StockNorm from pitem, distributorreorderlevel  where pitem.ItemId=distributorreorderlevel.itemid and DistributorId=? and Date is NULL ", con);
                            daItem.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            daItem.SelectCommand.CommandTimeout = 0;
                            daItem.Fill(dsItem);
                            dgDistItemOpeningStock.DataSource = dsItem.Tables[0];
                            dgDistItemOpeningStock.DataBind();
                            lblSaveMessage.Text = "";
                        }
                        else
                        {
                            DataSet dsItem = new DataSet();
                            OdbcDataAdapter daItem = new OdbcDataAdapter("select distinct itemid  AS ID, item, '1' as StockNorm from pitem where itemid in (select distinct itemid from sales where distributorid =? and voucherdate>=? and voucherdate<=?)", con);
                            daItem.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            // The previous financial year: for res1 1 Apr 2023 and res 31 Mar
                            // 2024, sales from 1 Apr 2022 to 31 Mar 2023 are read.
                            daItem.SelectCommand.Parameters.AddWithValue("@FromDate", res1.AddYears(-1).ToString("dd-MMM-yyyy"));
                            daItem.SelectCommand.Parameters.AddWithValue("@ToDate", res.AddYears(-1).ToString("dd-MMM-yyyy"));
                            daItem.SelectCommand.CommandTimeout = 0;
                            daItem.Fill(dsItem);
                            dgDistItemOpeningStock.DataSource = dsItem.Tables[0];
                            dgDistItemOpeningStock.DataBind();
                            lblSaveMessage.Text = "";
                        }
                    }
                }
            }
            else if (strStockNormFrom == "D")
            {
                // D mode checks the date across all distributors, then lists every distributor
                // with the StockNorm stored in pDistributor, not values from
                // DistributorReOrderLevel.
                cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where Date=?", con);
                cmd.Parameters.AddWithValue("@Date", dtFromDate.ToString("dd-MMM-yyyy"));
                int iDistributor = int.Parse(cmd.ExecuteScalar().ToString());
                if (iDistributor > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistOrItem.DataSource = null;
                    dgDistOrItem.DataBind();
                }
                else
                {


                    DataSet dsDist = new DataSet();
                    OdbcDataAdapter daDist = new OdbcDataAdapter("select distinct DistributorId  AS ID, Distributor as Name,  StockNorm from pDistributor", con);
                    daDist.SelectCommand.CommandTimeout = 0;
                    daDist.Fill(dsDist);
                    dgDistOrItem.DataSource = dsDist.Tables[0];
                    dgDistOrItem.DataBind();
                    lblSaveMessage.Text = "";
                }
            }
            else if (strStockNormFrom == "P")
            {
                // P mode lists items sold by any distributor in the previous financial year, with
                // the StockNorm stored in pitem.
                cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where Date=?", con);
                cmd.Parameters.AddWithValue("@Date", dtFromDate.ToString("dd-MMM-yyyy"));
                int iDistributor = int.Parse(cmd.ExecuteScalar().ToString());
                if (iDistributor > 0 && ddlMonth.SelectedValue == "All Month")
                {
                    lblSaveMessage.Text = "Already Exist, Select Month";
                    lblSaveMessage.ForeColor = System.Drawing.Color.Red;
                    dgDistOrItem.DataSource = null;
                    dgDistOrItem.DataBind();
                }
                else
                {
                    DataSet dsItem = new DataSet();
                    OdbcDataAdapter daItem = new OdbcDataAdapter("select distinct itemid  AS ID, item as Name, StockNorm from pitem where itemid in (select distinct itemid from sales where  voucherdate>=? and voucherdate<=?)", con);
                    daItem.SelectCommand.Parameters.AddWithValue("@FromDate", res1.AddYears(-1).ToString("dd-MMM-yyyy"));
                    daItem.SelectCommand.Parameters.AddWithValue("@ToDate", res.AddYears(-1).ToString("dd-MMM-yyyy"));
                    daItem.SelectCommand.CommandTimeout = 0;
                    daItem.Fill(dsItem);
                    dgDistOrItem.DataSource = dsItem.Tables[0];
                    dgDistOrItem.DataBind();
                    lblSaveMessage.Text = "";
                }
            }

        }
        catch (Exception ex)
        {
            // Any failure, such as a date that does not parse or a null scalar, is only logged;
            // the grid and message keep their earlier state.
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }

    /// <summary>
    /// Writes the grid values for every month in the selected range inside one transaction, then
    /// runs prUpdateDistReOrderLevel per month and writes an audit entry.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            TextBox txtItemId, txtStockNorm;
            CheckBox chkSort;
            OdbcCommand cmd;
            string sQuery = "";
            // toSave keeps only the last write made, Inserted or Updated, for the audit text; it
            // stays empty if nothing was written.
            string toSave = "";

            string month = ddlFinYear.SelectedValue;
            char[] splitchar = { '-' };
            string[] monthyear = month.Split(splitchar);
            // The year start comes out the same way as in btnOk_Click; res1 and res are used only
            // for the prior-year sales window in D mode.
            string dateS = monthyear[0] + "-" + firstMonth + "-01";
            DateTime res1 = DateTime.Parse(dateS);
            DateTime res = res1.AddYears(1).AddDays(-1);

            con.Open();
            // The transaction is opened with plain SQL on this connection, so every command below
            // runs inside it until COMMIT or the rollback in the catch.
            new OdbcCommand("BEGIN TRANSACTION", con).ExecuteNonQuery();
            if (ddlMonth.SelectedValue == "All Month")
            {
                dtFromDate = DateTime.Parse(dateS);
                dtToDate = dtFromDate.AddYears(1).AddDays(-1);
            }
            else
            {
                cmd = new OdbcCommand("select MonthYear from pdate where FYEAR=? and monthName=?", con);
                cmd.Parameters.AddWithValue("@FYEAR", ddlFinYear.SelectedValue);
                cmd.Parameters.AddWithValue("@MonthName", ddlMonth.SelectedValue);
                string strMonthYear = cmd.ExecuteScalar().ToString();
                dateS = "01-" + strMonthYear.Substring(strMonthYear.IndexOf('}') + 1);
                dtFromDate = DateTime.Parse(dateS);
                dtToDate = dtFromDate.AddMonths(1).AddDays(-1);

            }

            // FOR XML PATH('') joins every distinct MonthYear between the dates, each followed by
            // a comma, and SUBSTRING from position 0 keeps at most the first 499 characters. No
            // matching rows gives DBNull, whose ToString is empty, so the loops below run zero
            // times.
            cmd = new OdbcCommand("SELECT SUBSTRING((select distinct MonthYear+ ',' from pdate  where date>=? and date<=? FOR XML PATH('')),0,500)", con);
            cmd.Parameters.AddWithValue("@FromDate", dtFromDate.ToString("dd-MMM-yyyy"));
            cmd.Parameters.AddWithValue("@ToDate", dtToDate.ToString("dd-MMM-yyyy"));
            string monthDateSt = cmd.ExecuteScalar().ToString();
            char[] splitChar = { ',' };
            // The trailing comma leaves an empty last element, so the loops stop at Length - 1:
            // "a,b," splits into three parts and two are used.
            string[] strMonthDate = monthDateSt.Split(splitChar);
            int riCount = 0;

            // DP mode writes, for each grid row and each month, one row keyed by the chosen
            // distributor, the row's item and the month's first day.
            if (strStockNormFrom == "DP")
            {
                string month1 = "";

                foreach (DataGridItem dgItem in dgDistItemOpeningStock.Items)
                {

                    txtItemId = (TextBox)dgItem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgItem.FindControl("txtStockNorm");

                    for (int i = 0; i < strMonthDate.Length - 1; i++)
                    {
                        // As with dateS, the text after the first '}' is prefixed with "01-" and
                        // sent to the database as the month's first day.
                        month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                        cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and ItemId=? and Date=?", con);
                        cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                        cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                        riCount = int.Parse(cmd.ExecuteScalar().ToString());
                        // A new row is inserted only when the norm is neither empty nor "0"; an
                        // existing row is updated with the raw text even when it is empty or "0".
                        if (riCount == 0)
                        {
                            if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                            {
                                // decimal.Parse throws on non-numeric input. That aborts the whole
                                // save; the catch rolls back what was written and says Not Saved.
                                decimal StType = decimal.Parse(txtStockNorm.Text);
                                sQuery = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) values(?,?,?,?)";
                                cmd = new OdbcCommand(sQuery, con);
                                cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                                cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                                cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                                cmd.Parameters.AddWithValue("@StockNorm", StType);
                                cmd.ExecuteNonQuery();
                                toSave = "Inserted";
                            }
                        }
                        else
                        {
                            sQuery = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and ItemId=? and Date=?";
                            cmd = new OdbcCommand(sQuery, con);
                            cmd.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                            cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                            cmd.ExecuteNonQuery();
                            toSave = "Updated";
                        }
                    }
                    // After the monthly rows the item also gets a NULL-date row holding the same
                    // norm; btnOk_Click falls back to these rows when none exists for the selected
                    // date.
                    cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and ItemId=? and Date is NULL", con);
                    cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                    riCount = int.Parse(cmd.ExecuteScalar().ToString());
                    if (riCount == 0)
                    {
                        if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                        {
                            // The NULL-date row follows the same insert-or-update rule as the
                            // monthly rows.
                            decimal StType = decimal.Parse(txtStockNorm.Text);
                            sQuery = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) values(?,?,NULL,?)";
                            cmd = new OdbcCommand(sQuery, con);
                            cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                            cmd.Parameters.AddWithValue("@StockNorm", StType);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        sQuery = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and ItemId=? and Date is NULL";
                        cmd = new OdbcCommand(sQuery, con);
                        cmd.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                        cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                        cmd.ExecuteNonQuery();
                    }
                }
                // The procedure runs once per month after all rows are written, with the
                // distributor, the month's first day and the literal 'DP'.
                for (int i = 0; i < strMonthDate.Length - 1; i++)
                {
                    month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                    sQuery = " exec prUpdateDistReOrderLevel ?,?,'DP'";
                    cmd = new OdbcCommand(sQuery, con);
                    cmd.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                    cmd.ExecuteNonQuery();
                }
                // month1 is the last month processed, so the audit text names only that month; it
                // is empty when the range had no months.
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + toSave + " for Date=01-" + month1 + "";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, (System.DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
            }
            else if (strStockNormFrom == "D")
            {
                string month1 = "";

                foreach (DataGridItem dgItem in dgDistOrItem.Items)
                {
                    // In D mode the grid was bound from pDistributor, so txtID holds a
                    // DistributorId.
                    txtItemId = (TextBox)dgItem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgItem.FindControl("txtStockNorm");
                    chkSort = (CheckBox)dgItem.FindControl("chkStockNorm");
                    // Only checked rows are written.
                    if (chkSort.Checked)
                    {
                        for (int i = 0; i < strMonthDate.Length - 1; i++)
                        {
                            month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                            cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where DistributorId=? and Date=?", con);
                            // The count covers every item of this distributor for that month.
                            cmd.Parameters.AddWithValue("@DistributorId", txtItemId.Text);
                            cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                            riCount = int.Parse(cmd.ExecuteScalar().ToString());
                            if (riCount == 0)
                            {
                                if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                                {
                                    decimal StType = decimal.Parse(txtStockNorm.Text);
                                    // One insert fans out to every item the distributor sold in
                                    // the previous financial year, all with the same norm; the
                                    // update branch sets that norm on every row of the distributor
                                    // for that month.
                                    sQuery = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) select ?,itemid,?,? from PItem where itemid in (select distinct itemid from sales where distributorid =? and voucherdate>=? and voucherdate<=?) ";
                                    cmd = new OdbcCommand(sQuery, con);
                                    cmd.Parameters.AddWithValue("@DistributorId", txtItemId.Text);
                                    cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                                    cmd.Parameters.AddWithValue("@StockNorm", StType);
                                    cmd.Parameters.AddWithValue("@SalesDistributorId", txtItemId.Text);
                                    cmd.Parameters.AddWithValue("@FromDate", res1.AddYears(-1).ToString("dd-MMM-yyyy"));
                                    cmd.Parameters.AddWithValue("@ToDate", res.AddYears(-1).ToString("dd-MMM-yyyy"));
                                    cmd.ExecuteNonQuery();
                                    toSave = "Inserted";
                                }
                            }
                            else
                            {
                                sQuery = "Update DistributorReOrderLevel set StockNorm = ? where distributorId=? and Date=?";
                                cmd = new OdbcCommand(sQuery, con);
                                cmd.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                                cmd.Parameters.AddWithValue("@DistributorId", txtItemId.Text);
                                cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                                cmd.ExecuteNonQuery();
                                toSave = "Updated";
                            }
                        }
                    }
                    // This loop sits outside the checkbox test, so the procedure runs with 'DP'
                    // for every grid row and month, checked or not.
                    for (int i = 0; i < strMonthDate.Length - 1; i++)
                    {
                        month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                        sQuery = " exec prUpdateDistReOrderLevel ?,?,'DP'";
                        cmd = new OdbcCommand(sQuery, con);
                        cmd.Parameters.AddWithValue("@DistributorId", txtItemId.Text);
                        cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                        cmd.ExecuteNonQuery();
                    }
                }
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + toSave + " for Date=01-" + month1 + "";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, (System.DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
            }
            else if (strStockNormFrom == "P")
            {
                string month1 = "";

                foreach (DataGridItem dgItem in dgDistOrItem.Items)
                {
                    // In P mode the grid was bound from pitem, so txtID holds an ItemId.
                    txtItemId = (TextBox)dgItem.FindControl("txtID");
                    txtStockNorm = (TextBox)dgItem.FindControl("txtStockNorm");
                    chkSort = (CheckBox)dgItem.FindControl("chkStockNorm");
                    if (chkSort.Checked)
                    {
                        for (int i = 0; i < strMonthDate.Length - 1; i++)
                        {
                            month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                            cmd = new OdbcCommand("select count(*) from DistributorReOrderLevel where ItemId=? and Date=?", con);
                            cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                            cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                            riCount = int.Parse(cmd.ExecuteScalar().ToString());
                            if (riCount == 0)
                            {
                                if (txtStockNorm.Text != "" && txtStockNorm.Text != "0")
                                {
                                    decimal StType = decimal.Parse(txtStockNorm.Text);
                                    // The insert adds one row per distributor in pdistributor for
                                    // this item and month, and the update below changes the item's
                                    // rows for every distributor on that date.
                                    sQuery = "INSERT INTO DistributorReOrderLevel (DistributorId, ItemId, Date, StockNorm) select Distributorid,?,?,? from pdistributor  ";
                                    cmd = new OdbcCommand(sQuery, con);
                                    cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                                    cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                                    cmd.Parameters.AddWithValue("@StockNorm", StType);
                                    cmd.ExecuteNonQuery();
                                    toSave = "Inserted";
                                }
                            }
                            else
                            {
                                sQuery = "Update DistributorReOrderLevel set StockNorm = ? where ItemId=? and Date=?";
                                cmd = new OdbcCommand(sQuery, con);
                                cmd.Parameters.AddWithValue("@StockNorm", txtStockNorm.Text);
                                cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                                cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                                cmd.ExecuteNonQuery();
                                toSave = "Updated";
                            }
                        }
                        // Here the procedure runs only for checked rows, with 'P' as its third
                        // argument.
                        for (int i = 0; i < strMonthDate.Length - 1; i++)
                        {
                            month1 = strMonthDate[i].Substring(strMonthDate[i].IndexOf('}') + 1);
                            sQuery = " exec prUpdateDistReOrderLevel ?,?,'P'";
                            cmd = new OdbcCommand(sQuery, con);
                            cmd.Parameters.AddWithValue("@ItemId", txtItemId.Text);
                            cmd.Parameters.AddWithValue("@Date", "01-" + month1);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                valuesAfterOperation = valuesBeforeOperation + " Distributor Re-Order level " + toSave + " for Date=01-" + month1 + "";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, (System.DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
            }

            // Commit is reached only when every write, procedure call and the audit call above ran
            // without throwing.
            new OdbcCommand("COMMIT TRANSACTION", con).ExecuteNonQuery();
            lblSaveMessage.Text = "Updated Succesfully";
            lblSaveMessage.ForeColor = System.Drawing.Color.Green;

            // Both grids are cleared after saving, so the user presses OK again to see the stored
            // values.
            dgDistItemOpeningStock.DataSource = null;
            dgDistItemOpeningStock.DataBind();
            dgDistOrItem.DataSource = null;
            dgDistOrItem.DataBind();


        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderLevel.aspx.cs :btnUpdate_Click ", ex.ToString());
            try
            {
                // The rollback checks @@TRANCOUNT, so it does nothing when BEGIN never ran; a
                // failure here is logged and not rethrown.
                if (con.State == ConnectionState.Open)
                    new OdbcCommand("IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION", con).ExecuteNonQuery();
            }
            catch (Exception exRollback)
            {
                exp.WriteToLog("DistributorReOrderLevel.aspx.cs :btnUpdate_Click ", exRollback.ToString());
            }
            lblSaveMessage.Text = "Not Saved";
            lblSaveMessage.ForeColor = System.Drawing.Color.Red;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }

    protected void dgDistItemOpeningStock_ItemDataBound(object sender, DataGridItemEventArgs e)
    {

    }
}
