/*
 * Runs the stored procedure prSNOP for a chosen month, year and criteria and shows the result as
 * HTML in lblReport. Each new run is recorded as a recent report, storing its arguments as a
 * quoted, comma-separated string. When the page is opened with DisplayRecent, Page_Load loads that
 * saved string and calls btnGo_Click, which splits it with SplitParameterList and replays the
 * procedure. btnGo_Click keeps the DataSet in Session["ds"], and ExportToExcel_Click reads it back
 * from there to build a file. An export therefore depends on a previous run in the same session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml; //XML
using System.IO; ////FOR PATH
using prjGridNavigator;
using System.Web.SessionState;


public partial class SNOPReport : System.Web.UI.Page
{
    /// <summary>
    /// Opened in btnGo_Click before its try block and closed in that block's finally.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();
    DataSet ds = new DataSet();
    string excelHtml = "";

    string Month = "";
    string Year = "";
    GenClass objGen = new GenClass();
    string strQuery = "";
    string strConn = "";
    string strLoginId;
    string query;
    string CFromDate;
    DataSet dsYear;
    DataTable dtYear;
    string execStmt = "";
    string execStmtCriteria = "";
    int endDate;
    /// <summary>
    /// Set only during a first request opened with DisplayRecent. It is empty again on every
    /// postback, so a later click on Go uses the dropdown values.
    /// </summary>
    string RecentReportParameter = "";

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    //declaring application instance 
    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        

        if (!Page.IsPostBack)
        {
            query = "";

            // Month values come from the MONTH column and are ordered by MonthOrder rather than
            // alphabetically.
            query = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";
            ddlMonth.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "MONTH";
            ddlMonth.DataBind();
            // Expects PDate to have a row for the current month; FindByValue returns null when it
            // is missing.
            ddlMonth.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;

            query = "";
            // Lists every distinct YEAR whose FYear text contains the current year's number.
            query = "select distinct YEAR from dbo.PDate where FYear like '%" + DateTime.Today.Year + "%'";
            ddlYear.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()).Selected = true;

            // display recent selected item
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader dsRec;

                // The key is the text after the last underscore of DisplayRecent, so "prSNOP_42"
                // passes "42". If several rows come back, the loop keeps the values of the last
                // one.
                dsRec = cmGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (dsRec.Read())
                {
                    lblRecentCriteria.Text = dsRec["criteria"].ToString();
                    RecentReportParameter = dsRec["parameter"].ToString();
                }
                dsRec.Close();
                // Replays the saved report right away, before any user action.
                btnGo_Click(sender, e);

            }

            

        }//end of postback
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        String strcriteria;
        // This heading text is used only on the dropdown path; the replay path passes empty title
        // and criteria.
        strcriteria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : Month : " + ddlMonth.SelectedItem.ToString() + ", Year : " + ddlYear.SelectedItem.ToString();

        String Criteria;
        Criteria = ddlCriteria.SelectedValue.ToString();

        ds = new DataSet();
        OdbcDataAdapter da = new OdbcDataAdapter();

        con.Open();
        try
        {

        // display recent selected item
        if (RecentReportParameter != "")
        {
            // One ? is generated per saved value. For "'u1','3','x','y'" the four values give
            // "EXEC [prSNOP] ?,?,?,?", bound in order as @p0 to @p3.
            string[] recentValues = SplitParameterList(RecentReportParameter);
            da = new OdbcDataAdapter("EXEC [prSNOP] " + string.Join(",", Enumerable.Repeat("?", recentValues.Length).ToArray()), con);
            for (int i = 0; i < recentValues.Length; i++)
            {
                da.SelectCommand.Parameters.AddWithValue("@p" + i, recentValues[i]);
            }
            // A timeout of 0 makes the command wait without limit for the procedure to finish.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prSNOP";

            da.Fill(ds);
            // Stored so ExportToExcel_Click can rebuild the report without running the procedure
            // again.
            Session["ds"] = ds;

            if (ds.Tables.Count > 0)
            {

                excelHtml = exp.Export_to_Excel_SNOP((string)Session["CompName"], "", "", ddlMonth.SelectedValue.ToString(),ddlMonth.SelectedItem.ToString(),ds,true,true);
                lblReport.Text = excelHtml;
                ExportToExcel.Enabled = true;
            }
        }
        else
        {
            lblRecentCriteria.Text = "";

            // Builds the text saved with the recent report in the quoted form SplitParameterList
            // reads back. Quotes are doubled, so login O'Neil is stored as 'O''Neil'.
            execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "','" + ddlMonth.SelectedValue.Replace("'", "''") + "','" + ddlYear.SelectedValue.Replace("'", "''") +"','"+  ddlCriteria.SelectedValue.Replace("'", "''") + "'";

            execStmtCriteria = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString() + ", CRITERIA:" + ddlCriteria.SelectedItem.ToString();
            Session["ProcedureName"] = "prSNOP";
            string screenName;
            // Session["SubMenu"] must be set, because ToString is called on it directly.
            screenName = Session["SubMenu"].ToString();
            // The recent-report key joins the procedure name and screen name with an underscore,
            // and Page_Load reads back the text after the last underscore.
            cmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"]+"_"+screenName, execStmt, execStmtCriteria,"");

            // Runs with the same four values as execStmt, in the same order, so a replay passes
            // the procedure identical arguments.
            da = new OdbcDataAdapter("exec [prSNOP] ?,?,?,?", con);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Month", ddlMonth.SelectedValue);
            da.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
            da.SelectCommand.Parameters.AddWithValue("@Criteria", ddlCriteria.SelectedValue);
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prSNOP";

            da.Fill(ds);
            Session["ds"] = ds;

            if (ds.Tables.Count > 0)
            {
                excelHtml = exp.Export_to_Excel_SNOP((string)Session["CompName"], "SNOP Report Summary", strcriteria, ddlMonth.SelectedValue.ToString(), ddlMonth.SelectedItem.ToString(), ds, true, true);
                lblReport.Text = excelHtml;
                ExportToExcel.Enabled = true;

            }
        }
        }
        finally
        {
            con.Close();
        }
    }

    /// <summary>
    /// Splits a comma-separated list in which an item may be quoted with '' for an embedded quote;
    /// unquoted items are trimmed. " 'O''Neil', 5 ,'a,b'" gives O'Neil, 5 and a,b, because a comma
    /// inside quotes does not end an item. An empty string gives an empty array, and "a," gives
    /// only "a".
    /// </summary>
    private static string[] SplitParameterList(string list)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < list.Length)
        {
            while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (i < list.Length && list[i] == '\'')
            {
                i++;
                while (i < list.Length)
                {
                    if (list[i] == '\'')
                    {
                        // A doubled quote adds one quote to the value and skips both characters; a
                        // single quote ends the item.
                        if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(list[i++]);
                }
                while (i < list.Length && list[i] != ',') i++;
                values.Add(sb.ToString());
            }
            else
            {
                while (i < list.Length && list[i] != ',') sb.Append(list[i++]);
                values.Add(sb.ToString().Trim());
            }
            // Steps past the comma; at the end of the string this ends the outer loop.
            i++;
        }
        return values.ToArray();
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {

        string strFile = string.Empty;
        string strPath = string.Empty;
        string strExcelFilename = string.Empty;
        Session["ErrorLocation"] = "Error in SNOPReport.aspx.cs :ExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling ExportToExcel_Click";

        try
        {


            // The file extension comes from the session and is lowercased for both the file name
            // and AddExcelObject.
            strExcelFilename = System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // Gives names like LoginId_SNOP_ followed by a timestamp; the hh pattern uses the
            // 12-hour clock.
            strFile = (string)Session["LoginId"] + "_SNOP_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelFilename;


            String strcriteria;
            strcriteria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : Month : " + ddlMonth.SelectedItem.ToString() + ", Year : " + ddlYear.SelectedItem.ToString() ;
           
            string strReport = "";
            // Uses the DataSet from the last Go in this session rather than querying again, so the
            // file matches what was shown.
            strReport = exp.Export_to_Excel_SNOP((string)Session["CompName"], "SNOP Report Summary ", strcriteria, ddlMonth.SelectedValue.ToString(), ddlMonth.SelectedItem.ToString(), (DataSet)Session["ds"],true,true);

            Session["ErrorPosition"] = "After calling Export()";

            // Resolves the file name against the current request path, so the file is written on
            // the server next to the page.
            strPath = Server.MapPath(strFile);

            exp.AddExcelObject(strPath, strReport, strExcelFilename);


            string strScript = "<script language=JavaScript>window.open('" + strFile + "', 'SNOP Report Summary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered only once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught and logged; any other exception propagates out of the
            // handler.
            exp.WriteToLog("ExportToExcel_Click()", Ex.ToString());
        }


    }

}
