/*
 * Serves an inventory report page. On first load it fills the distributor and division lists,
 * limited to the user's mapped areas and the session item-classification criteria. It also sets
 * the dates from the first day of the financial year's first month up to today. The period list
 * recomputes both date boxes, and choosing a distributor narrows the division list. btnGo_Click
 * and btnExportExcel_Click both run prJALTELIOInventorySales through ODBC with the same seven
 * positional values, store the result in Session["ds"] and render it with Export_Master_Excel. Go
 * shows the markup in Label2; Export saves it to a file and opens it in a pop-up window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data;
using System.Text;

using System.Web.Services;
using System.Web.Script.Services;

public partial class JALTELIOInventorySales : System.Web.UI.Page
{
    #region Controls
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblStock;
    protected RadioButton rdValue;
    protected Label Label1;
    protected RadioButton rdQty;
    protected Label lblPeriod;
    protected DropDownList cmbOption;
    protected Label lblFrom0;
    protected TextBox lblFromDt;
    protected Label lblTo0;
    protected TextBox lblToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender4;
    protected UpdatePanel Upldate;
    protected Label lblDivision;
    protected DropDownList ddlDivision;
    protected Button btnGo;
    protected Button btnReset;
    protected Button btnExportExcel;
    protected Label Label2;
    protected Button btnHidden;
    protected HtmlForm form1;
    #endregion

    #region "Variable declaration"
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    /// <summary>
    /// Holds the ODBC connection string, reloaded on every request. Both report handlers build
    /// their adapter from it.
    /// </summary>
    string connectionString = "";
    
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;
    string divisionId = string.Empty;
    /// <summary>
    /// Extra filter for the division queries. It is rebuilt from the session criteria whenever it
    /// is needed, because fields do not survive between requests.
    /// </summary>
    string appendQuery = string.Empty;
    Export exp = new Export();
    DataSet ds = new DataSet();
    string distributorName = string.Empty;
    string excelHtml = string.Empty;
    string chkRadio = string.Empty;
    DateTime datetime;
    string itemClassificationId = string.Empty;
    string itemClassificationCriteria = string.Empty;
    /// <summary>
    /// Only getSettings uses this connection. Each call replaces it and then closes it.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    /// <summary>
    /// Only cmbOption_SelectedIndexChanged sets this, from the FIRSTMONTH setting.
    /// </summary>
    int FirstMonth;
    #endregion

    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Two connection strings are used: ConnectionString for ODBC and FillCombo, and
            // SqlConnectionString for the SqlClient lookup of the user's distributor id.
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string sqlConnection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            // These values are read on every request, postbacks included, because the event
            // handlers that run after Page_Load use the fields they fill.
            strUserId = (string)Session["UserId"];
            strAreaId = (string)Session["UserAreaID"];
            itemClassificationId = (string)Session["SelDevision"];
            itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

            // Defaults and lists are filled only on the first request. On postbacks the text boxes
            // and lists keep their posted values and view state.
            if (!Page.IsPostBack)
            {
                this.lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
                this.lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");

                // FIRSTMONTH is the month number the financial-year ranges start from. If the
                // setting comes back empty, Convert.ToInt32 throws and the catch below skips the
                // rest of this setup.
                int firstmonth = Convert.ToInt32(getSettings("FIRSTMONTH"));
                datetime = System.DateTime.Today;

                // With FIRSTMONTH 4 and today in month 2 of year Y, the start is 01-<month
                // 4>-(Y-1). In month 6 of year Y it is 01-<month 4>-Y.
                if (datetime.Month < firstmonth)
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(firstmonth) + "-" + (datetime.Year - 1);
                }
                else
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(firstmonth) + "-" + datetime.Year;
                }

                // The default end is today, with the day number unpadded, for example 5 rather
                // than 05.
                lblToDt.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;
                if (string.IsNullOrEmpty(itemClassificationCriteria))
                {
                    appendQuery = "";
                }
                else
                {
                    // The session criteria text is added as SQL after "and", with its double
                    // quotes changed to single quotes.
                    appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
                }


                query = string.Empty;
                query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

                using (SqlConnection connection = new SqlConnection(sqlConnection))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.Parameters.AddWithValue("@UserId", strUserId.ToString());
                        // ExecuteScalar returns null when the user has no row, and
                        // Convert.ToString stores that as an empty string. A null UserId makes
                        // strUserId.ToString() throw, and the catch below logs it.
                        distributorId = Convert.ToString(command.ExecuteScalar());
                        Session["DistributorId"] = distributorId.ToString();
                    }
                    connection.Close();

                }

                query = string.Empty;
                // Lists validated distributors whose AREAID belongs to an area whose AreaParentId
                // contains any of the user's mapped area ids as a substring (LIKE '%id%'). The
                // user id is placed in quotes after SqlEscape.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification "
                        + "where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId "
                    + "and DistributorDivisionVerification.IsValidated = 'true' "
                    + "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='"+ SqlEscape(strUserId) +"') as usermultiarea "
                    + "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The placeholder at index 0 is the label text minus its last two characters. Both
                // button handlers compare the selected text with this same string to detect that
                // nothing was chosen.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());

                query = string.Empty;
                // On first load the division list is not limited by distributor. It takes every
                // division found both in PItem and in the verification table, narrowed only by
                // appendQuery.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification "
                        + "where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " " +
                          "order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("JALTELIOInventorySales : Page_Load ", Ex.ToString());
        }
    }
    #endregion

    #region Sql Escape
    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal, so ab'c becomes
    /// ab''c. null becomes an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    #endregion

    #region Get Settings
    /// <summary>
    /// Returns the Name column of the Settings row with the given Id, or an empty string when an
    /// OdbcException occurs. If no row matches, Read returns false and indexing the reader throws
    /// InvalidOperationException. That exception is not caught here and reaches the caller after
    /// finally closes the connection.
    /// </summary>
    public string getSettings(string Id)
    {
        string Value = string.Empty;
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcCommand cmd = null;
        OdbcDataReader dr = null;
        try
        {
            conn = new OdbcConnection(connectionString);
            conn.Open();

            // ODBC binds ? markers by position, so the parameter name is not used for matching.
            // The Id is trimmed before binding.
            string query = "Select Name From Settings Where Id = ?";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            dr = cmd.ExecuteReader();
            dr.Read();
            Value = dr["Name"].ToString();
        }
        catch (OdbcException Oex)
        {
            exp.WriteToLog("JALTELIOInventorySales : getSettings() ", Oex.ToString());
        }
        finally
        {
            conn.Close();
            if (cmd != null)
            {
                cmd.Dispose();
            }
        }
        return Value;
    }
    #endregion

    #region Go button click
    /// <summary>
    /// Runs the report with the current selections, stores the data set in session and shows the
    /// rendered markup on the page.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            StringBuilder filterValue = new StringBuilder();
            StringBuilder filterCondition = new StringBuilder();

            // SelectedItem.ToString() gives the item's text. If it matches the placeholder, an
            // empty id is sent. Otherwise distributorName receives the selected value, which is
            // the id, and the caption gets the distributor's text.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                // With every filter set, the caption reads "Distributor : A, Segment : B, From
                // Date : F and To Date : T".
                filterValue.Append("Distributor : " + ddlDistributor.SelectedItem.ToString()+", ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                filterValue.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }

            if (lblFromDt.Text != "")
            {
                filterValue.Append("From Date : " + lblFromDt.Text + " and ");
            }

            if (lblToDt.Text != "")
            {
                filterValue.Append("To Date : " + lblToDt.Text);
            }

            // rdValue gives "0" and rdQty gives "1". If neither is checked, chkRadio keeps its
            // empty starting value and "" is sent.
            if (rdValue.Checked)
            {
                chkRadio = "0";
            }
            if (rdQty.Checked)
            {
                chkRadio = "1";
            }

            ds = new DataSet();

            // The seven ? markers are filled in the order of the AddWithValue calls below, not by
            // parameter name, so changing the order changes which value each marker receives.
            OdbcDataAdapter adap = new OdbcDataAdapter("EXEC prJALTELIOInventorySales ?,?,?,?,?,?,?", connectionString);
            adap.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ValueOrQty", chkRadio ?? "");

            //CommandTimeout

            adap.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prJALTELIOInventorySales";
            adap.Fill(ds);
            // Keeps the latest result set in session, replacing any earlier one.
            Session["ds"] = ds;
            // Export_Master_Excel receives the company name from session, the title, the caption
            // and the data set. The string it returns becomes Label2's text, which the label
            // writes out as markup.
            excelHtml = exp.Export_Master_Excel((string)Session["CompName"], " Inventory rolling", filterValue.ToString(), "", "", ds, true, true);
            Label2.Text = excelHtml;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("JALTELIOInventorySales : btnGo_Click ", Ex.ToString());
        }
    }
    #endregion

    #region Selected Index Changed
    /// <summary>
    /// Choosing the placeholder reloads the distributor list, which puts it back on the placeholder
    /// and leaves the division list unchanged. Choosing a distributor reloads the division list
    /// with only that distributor's verified divisions and resets it to its placeholder. Exceptions
    /// are discarded without logging.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Recomputed here because appendQuery is a per-request field, and Page_Load sets it
            // only on the first load.
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification "
                        + "where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId "
                        + "and DistributorDivisionVerification.IsValidated = 'true' "
                        + "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlEscape(strUserId) + "') as usermultiarea "
                        + "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString());
            }
            else
            {
                query = string.Empty;
                // The selected id is placed inside quotes after SqlEscape doubles any single quote
                // in it.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification "
                         + "where DistributorDivisionVerification.DistributorId = '" + SqlEscape(ddlDistributor.SelectedValue.ToString()) + "' "
                         + "and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " " +
                          "order by Name";

                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString());
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region btn Excel click event
    /// <summary>
    /// Runs the same query as btnGo_Click, writes the rendered result to a file next to the page
    /// and opens it in a new window. Only OdbcException is caught here; other exceptions leave the
    /// handler.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string excelCurPath = string.Empty;
        string excelTmpPath = string.Empty;
        string excelTmpFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in JALTELIOInventrySales.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";

        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";

        try
        {
            // A missing session value becomes an empty string, which gives a file name ending in a
            // dot.
            excelTmpFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The name is the login id, a fixed text and the current time as year, abbreviated
            // month name, day, 12-hour hour, minutes and seconds, followed by the extension.
            excelTmpPath = (string)Session["LoginId"] + "_Inventory_rolling_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelTmpFileExtension;
            StringBuilder filterValue = new StringBuilder();
            StringBuilder filterCondition = new StringBuilder();

            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                filterValue.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + ", ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                filterValue.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }

            if (lblFromDt.Text != "")
            {
                filterValue.Append("From Date : " + lblFromDt.Text + " and ");
            }

            if (lblToDt.Text != "")
            {
                filterValue.Append("To Date : " + lblToDt.Text);
            }

            if (rdValue.Checked)
            {
                chkRadio = "0";
            }
            if (rdQty.Checked)
            {
                chkRadio = "1";
            }

            ds = new DataSet();

            OdbcDataAdapter adap = new OdbcDataAdapter("EXEC prJALTELIOInventorySales ?,?,?,?,?,?,?", connectionString);
            adap.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@ValueOrQty", chkRadio ?? "");
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(ds);
            Session["ds"] = ds;

            string strFilter = string.Empty;
            strFilter = exp.Export_Master_Excel((string)Session["CompName"], " Inventory rolling", filterValue.ToString(), "", "", ds, true, true);

            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

            // MapPath resolves the relative name against the page's folder. The script below opens
            // the same relative name, so the browser requests whatever AddExcelObject places at
            // that path.
            excelCurPath = Server.MapPath(excelTmpPath);
            exp.AddExcelObject(excelCurPath, strFilter, excelTmpFileExtension);

            string strscript = "<script language=JavaScript>window.open('" + excelTmpPath + "', 'Inventory rolling','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered at most once per request under the key "clientScript", so
            // the window opens once when the page reloads.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
            }
        }
        catch (OdbcException Oex)
        {
            exp.WriteToLog("btnExportExcel_Click()", Oex.ToString());
        }
    }
    #endregion

    #region  Filter

    /// <summary>
    /// Fills the date boxes for the chosen period preset. Indices 0 to 7 follow the comments above
    /// each block, and any other index changes nothing. FIRSTMONTH is read first for every index,
    /// and int.Parse throws on an empty setting before any box is touched.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report rpt = new Report();

        DateTime dtTime = System.DateTime.Today;
        DateTime dtTmp;
        string stTime = getSettings("FIRSTMONTH");
        FirstMonth = int.Parse(stTime);
        // This Month
        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            // dtTmp is moved to the last day of the current month before DaysInMonth is used, so
            // month 2 of a leap year ends on 29.
            dtTmp = new DateTime(dtTime.Year, dtTime.Month, 1);
            lblFromDt.Text = dtTmp.Day.ToString() + "-" + rpt.getMonthInWords(dtTmp.Month) + "-" + dtTmp.Year.ToString();
            dtTmp = dtTmp.AddMonths(1);
            dtTmp = dtTmp.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dtTmp.Year, dtTmp.Month) + "-" + rpt.getMonthInWords(dtTmp.Month) + "-" + dtTmp.Year.ToString();
        }
        //For "Current Financial Year"
        if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dtTmp = System.DateTime.Today;
            if (dtTmp.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtTmp.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtTmp.Year;
            }
            lblToDt.Text = dtTmp.Day + "-" + rpt.getMonthInWords(dtTmp.Month) + "-" + dtTmp.Year;
        }

        //for Last Month
        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dtTmp = new System.DateTime(dtTime.Year, dtTime.Month, 1);
            // In month 1 of year Y this gives 1-<month 12>-(Y-1). dtTmp is then moved to the last
            // day of the current month, which keeps the same month and year, so the end date rolls
            // over the same way and gives 31-<month 12>-(Y-1).
            lblFromDt.Text = dtTmp.Day.ToString() + "-" + rpt.getMonthInWords(dtTmp.Month == 1 ? 12 : dtTmp.Month - 1) + "-" + (dtTmp.Month == 1 ? Convert.ToString(dtTmp.Year - 1) : dtTmp.Year.ToString());
            dtTmp = dtTmp.AddMonths(1);
            dtTmp = dtTmp.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(dtTmp.Year, dtTmp.Month == 1 ? 12 : dtTmp.Month - 1) + "-" + rpt.getMonthInWords(dtTmp.Month == 1 ? 12 : dtTmp.Month - 1) + "-" + (dtTmp.Month == 1 ? Convert.ToString(dtTmp.Year - 1) : dtTmp.Year.ToString());
        }

        //For"Last Financial Year"
        if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            dtTmp = System.DateTime.Today;
            // With FIRSTMONTH 4: in month 2 of year Y the range is 01-<month 4>-(Y-2) to 31-<month
            // 3>-(Y-1). In month 6 of year Y it is 01-<month 4>-(Y-1) to 31-<month 3>-Y.
            if (dtTmp.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtTmp.Year - (1) - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtTmp.Year - 1);
            }

            if (dtTmp.Month < FirstMonth)
            {
                // The first day of FIRSTMONTH minus 24 hours is the last day of the month before
                // it. The year shown is date1's year minus one.
                DateTime end = new DateTime(dtTmp.Year, FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);

                DateTime date1 = end.Subtract(ts);
                lblToDt.Text = (date1.Day) + "-" + rpt.getMonthInWords(date1.Month) + "-" + (date1.Year - 1);
            }
            else
            {
                DateTime end = new DateTime((dtTmp.Year + 1), FirstMonth, 1);
                TimeSpan ts = new TimeSpan(24, 0, 0);

                DateTime date1 = end.Subtract(ts);
                lblToDt.Text = (date1.Day) + "-" + rpt.getMonthInWords(date1.Month) + "-" + (date1.Year - 1);
            }

        }

        // for "This Week"
        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            DateTime myDate;
            myDate = System.DateTime.Today;
            // DayOfWeek counts Sunday as 0, so the week runs Sunday to Saturday; on a Wednesday
            // (3) it goes back 3 days and forward 3. This preset and the next use dd-MMM-yyyy,
            // which gives two-digit days and culture month abbreviations, unlike the other
            // presets.
            int numberOfDays = (int)myDate.DayOfWeek;
            int daysCount = 6 - (int)myDate.DayOfWeek;

            DateTime fromDate = myDate.Subtract(new TimeSpan(numberOfDays, 0, 0, 0));
            DateTime toDate = myDate.Add(new TimeSpan(daysCount, 0, 0, 0));
            lblFromDt.Text = fromDate.ToString("dd-MMM-yyyy");
            lblToDt.Text = toDate.ToString("dd-MMM-yyyy");
        }
        // for "Last Week"
        if (cmbOption.SelectedIndex == 5)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            DateTime myDate;
            myDate = System.DateTime.Today;
            // Goes back to this week's Sunday, then 7 more days to the previous Sunday, then
            // forward 6 days to the previous Saturday. lastWeekToDate is the start of the range
            // and lastWeekLastDate its end.
            int numberOflastWeekDays = (int)myDate.DayOfWeek;
            DateTime lastWeekFirstDate = myDate.Subtract(new TimeSpan(numberOflastWeekDays, 0, 0, 0));
            DateTime lastWeekToDate = lastWeekFirstDate.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime lastWeekLastDate = lastWeekToDate.Add(new TimeSpan(6, 0, 0, 0));

            lblFromDt.Text = lastWeekToDate.ToString("dd-MMM-yyyy");
            lblToDt.Text = lastWeekLastDate.ToString("dd-MMM-yyyy");
        }
        //For "Date Range"
        if (cmbOption.SelectedIndex == 6)
        {
            // Clears both boxes and enables them so the user can enter the range.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
        }
        //For"Current FinancialYear+1Month"
        if (cmbOption.SelectedIndex == 7)
        {
            // Fills the same range as the current-financial-year preset but leaves both boxes
            // enabled for editing.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;

            dtTime = System.DateTime.Today;
            if (dtTime.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtTime.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtTime.Year;
            }
            lblToDt.Text = dtTime.Day + "-" + rpt.getMonthInWords(dtTime.Month) + "-" + dtTime.Year;
        }
    }
    #endregion
}
