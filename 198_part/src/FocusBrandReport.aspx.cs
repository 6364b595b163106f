/*
 * Runs the focus brand report stored procedure over ODBC for an area and date range, shows the
 * rows in a grid and exports them to a spreadsheet file. Page_Load sets default dates to the
 * current month. When the query string names a recent report, Page_Load reads that report's saved
 * parameter string and runs btnGo_Click at once. btnGo_Click builds the procedure call either from
 * that saved string, through CreateRecentReportAdapter, or from the form, and stores the filled
 * DataSet in session under "IndentReport". btnExcel_Click reads that session DataSet back, so it
 * relies on an earlier run in the same session.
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
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class FocusBrandReport : System.Web.UI.Page
{
    string strQuery = "";
    GenClass cmGen = new GenClass();

    String strLoginId;
    String strConn;
    DataSet ds = new DataSet();
    SqlConnection sqlCon;

    SqlDataAdapter sqlDataAdapter;
    SqlCommand sqlCmd;

    Export exp = new Export();

    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only by Page_Load from a recent-report record. Fields are rebuilt on every request, so
    /// on an ordinary postback this is empty and btnGo_Click builds the call from the form.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = (String)Session["LoginId"];
        // The box is read-only in the browser, but its posted text still decides which branch
        // btnGo_Click takes.
        txtAreaName.Attributes.Add("readonly", "readonly");
        try
        {
            if (!Page.IsPostBack)
            {
                DateTime StaringDate;
                DateTime EndingDate;

                // The start is the 1st of the current month. The end is the 1st of the next month
                // minus its Day, which is always 1, so it lands on the current month's last day:
                // 30, 31, 28, or 29 in a leap-year February.
                StaringDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                EndingDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                EndingDate = EndingDate.AddMonths(1);
                EndingDate = EndingDate.AddDays((Convert.ToInt16(EndingDate.Day)) * -1);

                txtFromDate.Text = StaringDate.ToString("dd-MMM-yyyy");
                txtToDate.Text = EndingDate.ToString("dd-MMM-yyyy");

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader dtrRecent;
                    // The record key is the text after the last underscore, so "x_42" gives "42".
                    // With no underscore, LastIndexOf returns -1, so the whole value is used.
                    dtrRecent = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last one wins. If none come back,
                    // RecentReportParameter stays empty and the report runs from the form with the
                    // default dates.
                    while (dtrRecent.Read())
                    {
                        lblRecentCriteria.Text = dtrRecent["criteria"].ToString();
                        RecentReportParameter = dtrRecent["parameter"].ToString();
                    }
                    dtrRecent.Close();
                    //Execute report
                    btnGo_Click(sender, e);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :Page_Load ", ex.ToString());
        }
    }


    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            OdbcDataAdapter MyCommand;
            // A non-empty area name means the chosen area ID is used. Otherwise the user's own
            // session area stands in as the area.
            if (txtAreaName.Text != "")
            {
                MyCommand = new OdbcDataAdapter();
                MyConnection.Open();
                if (RecentReportParameter != "")
                {
                    MyCommand = CreateRecentReportAdapter(MyConnection);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // This is the comma-separated, single-quoted list saved with the recent
                    // report, with embedded quotes doubled, so O'Neil becomes 'O''Neil'.
                    // CreateRecentReportAdapter later parses exactly this format.
                    execStmt = "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + txtAreaID.Text.Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";
                    execStmtCriteria = "AREA:" + txtAreaName.Text + ", FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text; 
                    Session["ProcedureName"] = "prFocusBrandReport";
                    String SubMenu = Session["SubMenu"].ToString();
                    // The recent report is recorded before the query runs, so it is kept even if
                    // the EXEC fails. If Session["SubMenu"] is missing, the line above throws and
                    // the catch logs it before anything runs.
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria, "");
                    // ODBC binds the ? markers by position, so the parameters below must be added
                    // in the procedure's argument order. Their names are ignored.
                    MyCommand = new OdbcDataAdapter("EXEC [prFocusBrandReport] ?, ?, ?, ?", MyConnection);
                    MyCommand.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                    MyCommand.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                    MyCommand.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    MyCommand.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                }
                Session["ErrorPosition"] = "After EXEC prFocusBrandReport";
                // A timeout of zero makes the command wait without limit.
                MyCommand.SelectCommand.CommandTimeout = 0;
                MyCommand.Fill(ds);
                gvFocusBrands.DataSource = ds;
                gvFocusBrands.DataBind();
                Session["IndentReport"] = ds;

                // Fill adds a table whenever the procedure returns a result set, even an empty
                // one, so export stays enabled for a run that returns zero rows.
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
                
            }
            else
            {
                MyCommand = new OdbcDataAdapter();
                MyConnection.Open();
                if (RecentReportParameter != "")
                {
                    MyCommand = CreateRecentReportAdapter(MyConnection);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // Same saved format as the other branch, but with the session area in the
                    // second position.
                    execStmt = "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + Convert.ToString(Session["UserAreaID"]).Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";
                    execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text; 
                    Session["ProcedureName"] = "prFocusBrandReport";
                    String SubMenu = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria, "");
                    MyCommand = new OdbcDataAdapter("EXEC [prFocusBrandReport] ?, ?, ?, ?", MyConnection);
                    MyCommand.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                    MyCommand.SelectCommand.Parameters.AddWithValue("@AreaId", Convert.ToString(Session["UserAreaID"]));
                    MyCommand.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    MyCommand.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                }
                Session["ErrorPosition"] = "After EXEC prFocusBrandReport";
                MyCommand.SelectCommand.CommandTimeout = 0;
                MyCommand.Fill(ds);
                gvFocusBrands.DataSource = ds;
                gvFocusBrands.DataBind();
                Session["IndentReport"] = ds;

                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
                
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :btnGo ", ex.ToString());
        }
        finally
        {
            // The connection is closed whether the run succeeded or threw.
            if (MyConnection.State == ConnectionState.Open)
            {
                MyConnection.Close();
            }
        }
    }

    /// <summary>
    /// Turns a saved list such as "'u1', 'A''B'" into "EXEC [prFocusBrandReport] ?, ?" with values
    /// u1 and A'B bound in order. A string of any other shape throws FormatException, which
    /// btnGo_Click logs without binding the grid.
    /// </summary>
    private OdbcDataAdapter CreateRecentReportAdapter(OdbcConnection connection)
    {
        // The whole string must be one or more quoted items separated by commas, where '' is the
        // only way a quote can appear inside an item.
        if (!Regex.IsMatch(RecentReportParameter, @"^\s*'(?:[^']|'')*'(?:\s*,\s*'(?:[^']|'')*')*\s*$"))
        {
            throw new FormatException("Unrecognised recent report parameters.");
        }
        List<string> values = new List<string>();
        // The check above already matched the whole string, so these matches are exactly the
        // items, in order. Each capture keeps the text between the outer quotes.
        foreach (Match m in Regex.Matches(RecentReportParameter, @"'((?:[^']|'')*)'"))
        {
            values.Add(m.Groups[1].Value.Replace("''", "'"));
        }
        string[] markers = new string[values.Count];
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i] = "?";
        }
        OdbcDataAdapter adapter = new OdbcDataAdapter("EXEC [prFocusBrandReport] " + string.Join(", ", markers), connection);
        for (int i = 0; i < values.Count; i++)
        {
            // The @p names are only labels, because ODBC binds by position. There is one marker
            // per value, so the counts always agree.
            adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
        }
        return adapter;
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // The name combines the user name and the current time down to the second. A second
            // export in the same second reuses the name, which is why an existing file is deleted
            // first.
            string file_name = Session["UserName"] + "_FocusBrandReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string strHeading = " Focus Brand Report";

            string strData = "";
            string strAppend = string.Empty;
            string strPath = string.Empty;
            strPath = Server.MapPath(file_name);

            if (File.Exists(strPath))
            {
                File.Delete(strPath);
            }


            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);
            // The export reads the DataSet saved by the last btnGo_Click run, not the grid. The
            // area and date headings come from the current form text.
            strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeading, "For: " + Session["UserName"] + " Area: " + txtAreaName.Text, "From: " + txtFromDate.Text + " To " + txtToDate.Text, "", (System.Data.DataSet)Session["IndentReport"], true, true);

            // The old file was deleted above, so AppendText creates a new file holding only this
            // export.
            StreamWriter strWriter = File.AppendText(strPath);
            strWriter.WriteLine(strData);
            strWriter.Close();
            // The relative file name resolves beside this page, which matches where MapPath placed
            // the file, and the browser opens it in a window named FocusBrandReport.
            String strScript = "<script language=JavaScript>" +
       "window.open('" + file_name + "','FocusBrandReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered at most once per response under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("FocusBrandReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
}
