/*
 * Shows a monthly report for a chosen month and year, and exports the last result as a spreadsheet
 * file. On first load, the month and year drop-downs are filled from dbo.PDate and set to today.
 * If a DisplayRecent key is in the query string, the saved criteria are loaded and btnGo_Click
 * runs at once with the saved parameters. btnGo_Click works out the first and last day of the
 * month and runs the procedure through ODBC. It keeps the DataSet in Session["ds"] and renders it
 * as HTML. ExportToExcel_Click rebuilds the HTML from Session["ds"], so Go must have run before an
 * export gives data.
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

public partial class BWCognosReport : System.Web.UI.Page
{
    /// <summary>
    /// Used only by btnGo_Click. The adapter's Fill opens it when it is closed, and the finally
    /// block closes it if it is still open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    String strConn = "";
    String strLoginId;
    String excelHtml = "";
    GenClass objGen = new GenClass();
    DataSet oDS = new DataSet();
    String query;
    String fromDate = "";
    String toDate = "";
    /// <summary>
    /// Non-empty only while Page_Load replays a saved report. btnGo_Click reads it to pick the
    /// saved parameters and the blank report heading.
    /// </summary>
    String RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // This may be null. The new-run branch of btnGo_Click then passes an empty login id.
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        if (!this.Page.IsPostBack)
        {
            query = "";
            // Item values are plain month numbers, so today's month "3" has to match a MONTH value
            // exactly. If nothing matches, FindByValue returns null and setting Selected throws.
            query = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";
            ddlMonth.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "MONTH";
            ddlMonth.DataBind();
            ddlMonth.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;

            query = "";
            // Lists the years whose FYear text contains the current year's digits. Today's year
            // must be among them for the selection below to work.
            query = "select distinct YEAR from dbo.PDate where FYear like '%" + DateTime.Today.Year + "%'";
            ddlYear.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()).Selected = true;
            OdbcDataReader dr;

            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Only the text after the last underscore is used as the record key, so "x_42"
                    // looks up "42". With no underscore, LastIndexOf gives -1 and the whole string
                    // is used.
                    dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter are kept.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    dr.Close();
                    // The handler is called directly while RecentReportParameter is still set, so
                    // it uses the saved values and does not log a new recent report.
                    this.btnGo_Click(sender, e);
                }
                RecentReportParameter = "";
            }

        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string Para = "";
        string Parameter = "";
        try
        {
            // Month and day are not zero-padded. Year 2024 and month 3 give "2024-3-01".
            fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";

            // The last day is the first of the next month minus one day. For March 2024:
            // 2024-04-01 minus a day is 2024-03-31, giving "2024-3-31". February 2024 gives
            // "2024-2-29".
            DateTime FirstDayOfTheMonth = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
            DateTime MonthAhead = FirstDayOfTheMonth.AddMonths(1);
            DateTime LastDayOfTheMonth = MonthAhead.AddDays(-1);

            toDate = LastDayOfTheMonth.Year + "-" + LastDayOfTheMonth.Month + "-" + LastDayOfTheMonth.Day;
            OdbcDataAdapter odb = new OdbcDataAdapter();

            if (RecentReportParameter != "")
            {
                // Replays the three values saved earlier in Para. A badly shaped string throws
                // FormatException, which the catch below logs.
                string[] recentValues = SplitRecentParameter(RecentReportParameter);
                odb = new OdbcDataAdapter("exec [prBWCognos] ?,?,?", con);
                odb.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
                odb.SelectCommand.Parameters.AddWithValue("@FromDate", recentValues[1]);
                odb.SelectCommand.Parameters.AddWithValue("@ToDate", recentValues[2]);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // This quoted, comma-separated form is what SplitRecentParameter parses later, so
                // both must change together, for example 'u1','2024-3-01','2024-3-31'.
                Para = "'" + strLoginId + "','" + fromDate + "','" + toDate + "'";
                Parameter = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();
                Session["ProcedureName"] = "prBWCognos";
                // Calling ToString throws if SubMenu is missing from the session. The catch below
                // then logs it and no report is shown.
                String SubMenu = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
           (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(this.Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SubMenu, Para, Parameter, "");

                odb = new OdbcDataAdapter("exec [prBWCognos] ?,?,?", con);
                odb.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                odb.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
                odb.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
            }
            // A timeout of zero lets the command run without a time limit.
            odb.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC BWCognos Report";
            odb.Fill(oDS);
            // ExportToExcel_Click reads the result back from here on a later postback.
            Session["ds"] = oDS;

            if (RecentReportParameter != "")
            {
                excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "", " ", "", "",oDS, true, true);
            }
            else
            {
                excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report", "Control : For the Month : " + fromDate + " TO " + toDate + " ", "", "",oDS, true, true);
            }
            lblReport.Text = excelHtml;
            ExportToExcel.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BWCognosReport.aspx.cs :btnGo ", ex.ToString());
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
    /// Undoes the quoting used for Para. Splitting on the last two "','" separators keeps any such
    /// sequence inside the login id in the first part. "'u1','2024-3-01','2024-3-31'" gives {"u1",
    /// "2024-3-01", "2024-3-31"}.
    /// </summary>
    private static string[] SplitRecentParameter(string parameter)
    {
        string inner = parameter.Trim();
        if (inner.Length < 2 || inner[0] != '\'' || inner[inner.Length - 1] != '\'')
        {
            throw new FormatException("Unexpected recent report parameter format.");
        }
        inner = inner.Substring(1, inner.Length - 2);
        int last = inner.LastIndexOf("','");
        // The middle separator is searched for only before the last one. When last is 0 there is
        // no room, so -1 forces the format error.
        int middle = last > 0 ? inner.LastIndexOf("','", last - 1) : -1;
        if (middle < 0)
        {
            throw new FormatException("Unexpected recent report parameter format.");
        }
        // Adding 3 skips the three-character separator.
        return new string[] { inner.Substring(0, middle), inner.Substring(middle + 3, last - middle - 3), inner.Substring(last + 3) };
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        String xl;
        String filePath = String.Empty;
        String orgPathName = String.Empty;
        String Ext = String.Empty;

        Session["ErrorLocation"] = "Error in BWCognosReport.aspx.cs :Error in Exporting to Excel on ExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling ExportToExcel_Click()";
        try
        {
            // The lower-cased extension names the file and is passed to AddExcelObject.
            Ext = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";

            DateTime FirstDayOfTheMonth = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
            DateTime MonthAhead = FirstDayOfTheMonth.AddMonths(1);
            DateTime LastDayOfTheMonth = MonthAhead.AddDays(-1);

            toDate = LastDayOfTheMonth.Year + "-" + LastDayOfTheMonth.Month + "-" + LastDayOfTheMonth.Day;

            // The name is relative. Server.MapPath writes it next to this page, and the browser
            // opens the same relative path. "hh" is a 12-hour clock.
            filePath = (string)Session["LoginId"] + "_BWCognos_" + Convert.ToString(DateTime.Now.ToString("yyyyMMMddhhmmss")) + "." + Ext;

            // Uses the DataSet from the last Go. If Go never ran, the session value is null.
            xl = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report ", "UserName:" + (string)Session["UserName"] + ", Report Criteria : For the Month : " + fromDate + " TO " + toDate, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling ExportToExcel_Click()";
            orgPathName = Server.MapPath(filePath);
            exp.AddExcelObject(orgPathName, xl,Ext );
            String stuff;

            stuff = "<script language=JavaScript>window.open('" + filePath + "','BWCognos Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key makes sure only one open-window script is registered per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", stuff);
            }
        }
        catch (OdbcException Exc)
        {
            exp.WriteToLog("ExportToExcel_Click()", Exc.ToString());
        }

    }

}
