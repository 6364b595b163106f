/*
 * Builds a monthly report page from the stored procedure prBWCognos. On first load it fills the
 * month and year drop-downs from dbo.PDate and selects today's month and year. If the query string
 * has a non-empty DisplayRecent, it loads a saved criteria and parameter pair and runs the report
 * at once. btnGo_Click turns the chosen month into a first-day to last-day range, runs the
 * procedure over ODBC, stores the rows in Session["ds"] and shows them as the HTML that
 * Export_Master_Excel returns. ExportToExcel_Click reads that session data set back and writes it
 * to a file opened in a popup window.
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

public class BMCognosReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblDate;
    protected DropDownList ddlMonth;
    protected DropDownList ddlYear;
    protected Button btnGo;
    protected Button ExportToExcel;
    protected Label lblRecentCriteria;
    protected Label lblReport;
    protected HtmlForm Form1;

    /// <summary>
    /// Used only by the two OdbcDataAdapter commands in btnGo_Click; the drop-down queries go
    /// through strConn and GenClass instead.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    String strConn = "";
    String strLoginId;
    string query;
    String abc = "";
    GenClass objGen = new GenClass();
    DataSet oDS = new DataSet();
    string fromDate = "";
    string toDate = "";
    /// <summary>
    /// Non-empty only while Page_Load replays a recent report. btnGo_Click reads it to choose
    /// between the saved values and the drop-downs. Page fields start fresh on each request, so a
    /// normal Go click always sees it empty.
    /// </summary>
    string RecentReportParameter = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        /***************************TO DISPLAY USERNAME IN HEADER *********************/
        strLoginId = (string)Session["LoginId"];
        /******************************************************************************/

        strConn = ConfigurationManager.AppSettings["ConnectionString"];

        // Lists are bound only on the first request; on postbacks their items and selections come
        // back from view state.
        if (!Page.IsPostBack)
        {
            query = "";

            // Months come only from rows of the current calendar year. The value field is MONTH,
            // so the FindByValue below needs a MONTH equal to today's month number as text, such
            // as "7"; if none matches, reading Selected on the null result throws.
            query = @"select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";

            ddlMonth.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "MONTH";
            ddlMonth.DataBind();
            ddlMonth.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;

            query = "";

            // Offers every YEAR from rows whose FYear text contains the current year, so more than
            // one year can appear.
            query = @"select distinct YEAR from dbo.PDate where FYear like '%" + DateTime.Today.Year + "%'";

            ddlYear.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()).Selected = true;

            OdbcDataReader OdbcRec;
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record id is the text after the last underscore of DisplayRecent; for
                    // example "name_3_42" gives "42". With no underscore, LastIndexOf returns -1
                    // and the whole value is used.
                    OdbcRec = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter are the
                    // ones kept.
                    while (OdbcRec.Read())
                    {
                        lblRecentCriteria.Text = OdbcRec["criteria"].ToString();
                        RecentReportParameter = OdbcRec["parameter"].ToString();
                    }
                    OdbcRec.Close();
                    // Called directly while RecentReportParameter is set, so the report runs with
                    // the stored login id and dates rather than the drop-downs.
                    btnGo_Click(sender, e);
                }
                RecentReportParameter = "";
            }
           
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string val = "";
        string criteria = "";
        // Dates are built without zero padding. For month 2 of a leap year Y, fromDate is
        // "Y-2-01". toDate goes to the first of the month, adds one month and steps back one day,
        // giving "Y-2-29".
        fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";
        DateTime MyDate = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
        MyDate = (MyDate.AddMonths(1).AddDays(-1));
        toDate = MyDate.Year + "-" + MyDate.Month + "-" + MyDate.Day;

        OdbcDataAdapter da = new OdbcDataAdapter();
        if (RecentReportParameter != "")
        {
            // The replay path binds the three saved values, so it repeats the original login and
            // range and writes no new recent-report entry.
            string[] recentValues = SplitRecentParameter(RecentReportParameter);
            da = new OdbcDataAdapter("exec [prBWCognos] ?,?,?", con);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
            da.SelectCommand.Parameters.AddWithValue("@FromDate", recentValues[1]);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", recentValues[2]);
        }
        else
        {
            lblRecentCriteria.Text = "";
            // This quoted triple is what gets saved as the recent-report parameter, and
            // SplitRecentParameter takes it apart again on replay.
            val = "'" + strLoginId + "','" + fromDate + "','" + toDate + "'";//frame the string to be passed as parameter to prBWCognos
            criteria = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();
            Session["ProcedureName"] = "prBWCognos";
            
            // Session["SubMenu"] must be present; ToString on a missing value throws before
            // anything is saved or run.
            string submenu = Session["SubMenu"].ToString();

            // Records the run so it can be replayed later, under the name ProcedureName + "_" +
            // submenu, with val as parameter and criteria as display text.
            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + submenu, val, criteria,"");  
            
            da = new OdbcDataAdapter("exec [prBWCognos] ?,?,?", con);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
        }
        // A timeout of 0 lets the procedure run without a time limit.
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC BWCognos Report";
        // oDS is a new DataSet for each request, so it holds only this run's result.
        da.Fill(oDS);
        // Kept in session so ExportToExcel_Click can write the same rows without running the
        // procedure again.
        Session["ds"] = oDS;
        if (RecentReportParameter != "")
        {
            // The replayed view is rendered with blank title and heading text.
            abc = exp.Export_Master_Excel((string)Session["CompName"], "", " ", "", "", oDS,true,true);
        }
        else
        {
            abc = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report", "Control : For the Month : " + fromDate + " TO " + toDate + " ", "", "", oDS, true, true);
        }
        lblReport.Text = abc;
        ExportToExcel.Enabled = true;
    }

    // The stored parameter is the quoted triple 'login id','from date','to date' that btnGo_Click saves; the two
    // dates are found from the right, so the login id keeps whatever it holds.
    private static string[] SplitRecentParameter(string parameter)
    {
        string inner = parameter.Trim();
        // Rejects anything not wrapped in single quotes, including empty and one-character
        // strings.
        if (inner.Length < 2 || inner[0] != '\'' || inner[inner.Length - 1] != '\'')
        {
            throw new FormatException("Unexpected recent report parameter format.");
        }
        inner = inner.Substring(1, inner.Length - 2);
        // Example: "'u1','A','B'" becomes inner "u1','A','B". The separator "','" sits at indexes
        // 2 and 6, so last is 6 and middle is 2, and the result is "u1", "A", "B".
        int last = inner.LastIndexOf("','");
        // Searching from last - 1 finds the separator before the last one. If last is 0 or -1,
        // there are fewer than two separators and the format is rejected.
        int middle = last > 0 ? inner.LastIndexOf("','", last - 1) : -1;
        if (middle < 0)
        {
            throw new FormatException("Unexpected recent report parameter format.");
        }
        return new string[] { inner.Substring(0, middle), inner.Substring(middle + 3, last - middle - 3), inner.Substring(last + 3) };
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string ExcelFileName = string.Empty;// File name
        string ExcelPath = string.Empty;// File path
        string ExtensionChoice = string.Empty;// File extension - xls/csv
        Session["ErrorLocation"] = "Error in BMCognosReport.aspx.cs :Error in Exporting to Excel on ExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling ExportToExcel_Click()";
        try
        {
            // A missing session value gives "" through Convert.ToString, which would leave the
            // file name ending in a bare dot.
            ExtensionChoice = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The range is recomputed from the current drop-downs only for the criteria line; the
            // rows themselves come from Session["ds"].
            fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";
            DateTime MyDate = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
            MyDate = (MyDate.AddMonths(1).AddDays(-1));
            toDate = MyDate.Year + "-" + MyDate.Month + "-" + MyDate.Day;

            // The name is login id, "_BWCognos_", a timestamp and the extension. The hh pattern is
            // a 12-hour clock with no AM/PM marker.
            ExcelFileName = (string)Session["LoginId"] + "_BWCognos_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExtensionChoice;

            string criteria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : For the Month : " + fromDate + " TO " + toDate;

            string Excel_Output = string.Empty;

            Excel_Output = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report " , criteria, "", "", (DataSet)Session["ds"], true, true);//Call a function from ExportClass Class
            Session["ErrorPosition"] = "After calling ExportToExcel_Click()";
            // MapPath on a relative name resolves beside the requested page, so the popup can open
            // the file by the same relative name.
            ExcelPath = Server.MapPath(ExcelFileName);
            exp.AddExcelObject(ExcelPath, Excel_Output, ExtensionChoice);

            string Popup_Win = "<script language=JavaScript>window.open('" + ExcelFileName + "','BWCognos Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The popup script is registered at most once per response under the key
            // "clientScript".
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Popup_Win);
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("ExportToExcel_Click()", oe.ToString());
        }
    }
}
