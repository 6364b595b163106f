/*
 * Shows an unbilled outlet report for a chosen month, year and granularity, either from the user's
 * own picks or by replaying a saved "recent report" named in the query string. Page_Load fills the
 * year and month lists. In the replay path it reads the saved criteria and parameter and then
 * calls btnGenrate_Click directly. btnGenrate_Click runs prUnBilledOutletReport over ODBC and
 * binds the grid. It also leaves the DataSet, criteria text and favourite clause in Session.
 * btnExportExcel_Click and btnAddToFavt_Click read those Session values back, so they only have
 * data after a successful generate.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class UnBilledOutletReport : System.Web.UI.Page
{
    /// <summary>
    /// Built fresh in every Page_Load and opened only inside btnGenrate_Click, whose finally block
    /// closes it.
    /// </summary>
    private OdbcConnection odbcConn;
    string strLoginId = string.Empty;
    string strConn = string.Empty;

    GenClass cmGen = new GenClass();
    DataSet dsResult = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();

    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    /// <summary>
    /// Non-empty only during the request in which Page_Load loads a recent report, because the page
    /// object and its fields are rebuilt on every request. While it is set, btnGenrate_Click takes
    /// the replay branch and ignores the on-screen selection.
    /// </summary>
    string RecentReportParameter = string.Empty;
    string strQuery = string.Empty;

    string fvControl = string.Empty;
    string ControlId = string.Empty;
    string fvClause = string.Empty;


    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (string)Session["LoginId"];

        try
        {
            if (Page.IsPostBack == false)
            {
                strQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // Preselects the current year and month. This assumes both values exist in pdate;
                // SelectedValue on a missing value throws and lands in the catch below.
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record key is the text after the last underscore, so "X_Y_42" searches
                    // with "42". Without an underscore, LastIndexOf gives -1 and the whole value
                    // is used.
                    OdbcDataReader dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter win.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    // Generates the report straight away in the same request, so
                    // RecentReportParameter is still set when the click handler reads it.
                    btnGenrate_Click(sender, e);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    protected void ddlGranularity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Index 0 is the unselected state. Index 1 lists brands and index 2 lists items. Any
            // other index leaves strQuery empty, so nothing is rebound.
            if (ddlGranularity.SelectedIndex > 0)
            {
                if (ddlGranularity.SelectedIndex == 1)
                {
                    // The item classification filter kept in Session is spliced into the WHERE
                    // clause with double quotes turned into single quotes. An empty filter falls
                    // back to the unfiltered query.
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        strQuery = "SELECT DISTINCT BRANDID as ID, BRAND as NAME FROM PITEM WHERE "
                                    + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'")
                                    + "  order by BRAND";
                    }
                    else
                    {
                        strQuery = "SELECT DISTINCT BRANDID as ID, BRAND as NAME FROM PITEM order by BRAND";
                    }
                }
                else if (ddlGranularity.SelectedIndex == 2)
                {
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        strQuery = "SELECT DISTINCT ITEMID as ID, ITEM as NAME FROM PITEM WHERE "
                                    + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'")
                                    + " and ITEM not like 'NEWPRODUCT_%' order by ITEM";
                    }
                    else
                    {
                        strQuery = "SELECT DISTINCT ITEMID as ID, ITEM as NAME FROM PITEM where ITEM not like 'NEWPRODUCT_%' order by ITEM";
                    }
                }

                if (strQuery.Trim() != "")
                {
                    // Clears the old checklist and the grid first, so results from an earlier
                    // granularity are not left beside the new choices.
                    chkSelection.Items.Clear();
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    
                    dsResult = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    chkSelection.DataSource = dsResult;
                    chkSelection.DataTextField = "NAME";
                    chkSelection.DataValueField = "ID";
                    chkSelection.DataBind();
                }
            }
            else
            {
                dgReportGrid.DataSource = null;
                dgReportGrid.DataBind();
                chkSelection.Items.Clear();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :ddlGranularity_SelectedIndexChanged", ex.ToString());
        }
    }

    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        string strSelection = string.Empty;
        string strCriteria = string.Empty;
        lblErrorMsg.Text = string.Empty;
        // A replayed report keeps the saved criteria label. A normal click clears it.
        if (RecentReportParameter == "")
            lblRecentCriteria.Text = string.Empty;

        OdbcDataAdapter dAdapter = new OdbcDataAdapter();

        try
        {
            odbcConn.Open();
            
            // Human-readable criteria, shown in the Excel export header through
            // Session["strCriteria"].
            strCriteria = "Month :" + ddlMonth.SelectedItem.Text + ", Year :" + ddlYear.SelectedItem.Text;

            if (ddlGranularity.SelectedIndex > 0 || RecentReportParameter != "")
            {
                strCriteria = strCriteria + ", Granularity :" + ddlGranularity.SelectedItem.Text + ",Values : ";

                // Builds two strings from the checked items. Checked IDs 10 and 12 named A and B
                // give strSelection "'10','12'," and criteria "...,Values : A,B,". The next block
                // then trims each trailing comma.
                foreach (ListItem li in chkSelection.Items)
                {
                    if (li.Selected == true)
                    {
                        strSelection += "'" + li.Value + "',";
                        strCriteria = strCriteria + li.Text + ",";
                    }
                }

                if (strSelection.Length > 0)
                {
                    strSelection = strSelection.Substring(0, strSelection.Length - 1);
                    strCriteria = strCriteria.Substring(0, strCriteria.Length - 1);
                }

                // A replay skips the check that at least one value is checked, because its
                // selection comes from the saved parameter.
                if (strSelection.Length > 0 || RecentReportParameter != "")
                {
                    if (RecentReportParameter != "")
                    {
                        // Replay binds the five saved values in procedure order: login, month,
                        // year, granularity, selection.
                        string[] recentValues = SplitRecentParameter(RecentReportParameter);
                        dAdapter = new OdbcDataAdapter(
                            "SET QUOTED_IDENTIFIER OFF EXEC [prUnBilledOutletReport] ?, ?, ?, ?, ?", odbcConn);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", recentValues[0]);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Month", recentValues[1]);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Year", recentValues[2]);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Granularity", recentValues[3]);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Selection", recentValues[4]);
                    }
                    else
                    {
                        lblRecentCriteria.Text = "";
                        // Writes the call arguments in the quoted layout that SplitRecentParameter
                        // parses: 'login', month,year,'granularity',"selection". This string is
                        // saved with InsertRecentReport so the run can be replayed later.
                        execStmt = "'" + strLoginId
                                   + "', " + ddlMonth.SelectedValue
                                   + "," + ddlYear.SelectedValue
                                   + ",'" + ddlGranularity.SelectedItem.Text
                                   + "',\"" + strSelection + "\"";

                        execStmtCriteria = "";

                        Session["ProcedureName"] = "prUnBilledOutletReport";
                        // The recent report name is the procedure name plus "_" plus the submenu.
                        // Page_Load later searches with the part after the last underscore.
                        string menu = Session["SubMenu"].ToString();
                        cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                                                 (string)Session["UserId"], DateTime.Now.ToString(),
                                                 cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0",
                                                 (string)Session["ProcedureName"] + "_" + menu, execStmt, execStmtCriteria, "");
                        dAdapter = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prUnBilledOutletReport ?, ?, ?, ?, ?", odbcConn);
                        // A null login is sent as DBNull so the ODBC parameter still gets a value.
                        dAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Month", ddlMonth.SelectedValue);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Granularity", ddlGranularity.SelectedItem.Text);
                        dAdapter.SelectCommand.Parameters.AddWithValue("@Selection", strSelection);
                    }

                    // A timeout of 0 lets a long-running procedure finish without ADO.NET
                    // cancelling it.
                    dAdapter.SelectCommand.CommandTimeout = 0;
                    dAdapter.Fill(dsResult);

                    // Only the first result table is checked and shown.
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        dgReportGrid.DataSource = dsResult;
                        dgReportGrid.DataBind();

                        // Builds the favourite clause from the current dropdowns. The quotes are
                        // stripped from the selection, so "'10','12'" becomes "10,12".
                        fvClause = "USERID:" + strLoginId + " MONTH:" + ddlMonth.SelectedValue
                                    + " YEAR:" + ddlYear.SelectedValue
                                    + " GRANULARITY:" + ddlGranularity.SelectedItem.Text
                                    + " GRANULARITYID:" + strSelection.Replace("'", string.Empty);

                        Session["fvClause"] = fvClause;

                        // The export and favourite buttons read these Session values on later
                        // postbacks, so the buttons are enabled only after they are stored.
                        Session["dsReport"] = dsResult;
                        Session["strCriteria"] = strCriteria;

                        btnExportExcel.Enabled = true;
                        btnAddToFavt.Enabled = true;
                    }
                    else
                    {
                        dgReportGrid.DataSource = null;
                        dgReportGrid.DataBind();

                        lblErrorMsg.Text = "No data available for above selection.";
                    }
                }
                else
                {
                    // Granularity was chosen but no value was checked.
                    lblErrorMsg.Text = "Please select " + ddlGranularity.SelectedItem.Text + ".";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select Granularity.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :btnGenrate_Click()", ex.ToString());
        }
        finally
        {
            // Closes only if Open succeeded, so an earlier failure does not throw again here.
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }
    }

    /// <summary>
    /// Splits a saved parameter back into its five call arguments by finding the quote-and-comma
    /// separators. For 'u1', 3,Y,'Brand',"'10'": loginEnd 3, granStart 9, selStart 16 and length
    /// 24. That gives login "u1", month "3", year "Y", granularity "Brand" and selection "'10'".
    /// </summary>
    private static string[] SplitRecentParameter(string parameter)
    {
        string p = (parameter ?? string.Empty).Trim();
        int loginEnd = p.IndexOf("', ", StringComparison.Ordinal);
        int granStart = p.IndexOf(",'", loginEnd + 3, StringComparison.Ordinal);
        int selStart = granStart < 0 ? -1 : p.IndexOf("',\"", granStart + 2, StringComparison.Ordinal);
        // Any missing separator, missing leading quote or trailing double quote, or too short a
        // string throws FormatException. btnGenrate_Click's catch logs it.
        if (!p.StartsWith("'") || loginEnd < 1 || granStart < 0 || selStart < 0 || !p.EndsWith("\"") || p.Length < selStart + 4)
            throw new FormatException("Unexpected report parameter format.");

        // The text between the login and granularity must split into exactly two comma parts,
        // month and year, which are trimmed.
        string[] monthYear = p.Substring(loginEnd + 3, granStart - loginEnd - 3).Split(',');
        if (monthYear.Length != 2)
            throw new FormatException("Unexpected report parameter format.");

        return new string[] {
            p.Substring(1, loginEnd - 1),
            monthYear[0].Trim(),
            monthYear[1].Trim(),
            p.Substring(granStart + 2, selStart - granStart - 2),
            p.Substring(selStart + 3, p.Length - selStart - 4)
        };
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strTitle = "UnBilled Outlet Report";
        string strID = "";
        string strSes = (string)Session["strCriteria"];

        string strAttachment = string.Empty;
        string strPath = string.Empty;
        string strHTML = string.Empty;
        // The file is named after the user, the report and a timestamp to the second. The hh
        // format is the 12-hour clock.
        strAttachment = (string)Session["UserName"] + "_UnBilledOutletReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        strPath = Server.MapPath(strAttachment);

        // An earlier file of the same name is removed because AppendText would otherwise add to
        // it.
        if (System.IO.File.Exists(strPath))
        {
            System.IO.File.Delete(strPath);
        }

        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        dsResult = (DataSet)Session["dsReport"];
        // Builds the export HTML from the DataSet and criteria that the last successful generate
        // stored in Session.
        strHTML = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strTitle, "", "", strSes, dsResult, true, true);

        System.IO.StreamWriter wd = System.IO.File.AppendText(strPath);
        wd.WriteLine(strHTML);
        wd.Close();

        // Session["IsExcel"] must hold "true" or "false"; Convert.ToBoolean throws on any other
        // text. When it is true, the written file is passed to SaveAsExcel.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
            cmGen.SaveAsExcel(strPath);

        // strPath is reused to hold the script that opens the saved file in a new browser window.
        strPath = "<script language=JavaScript>window.open('" + strAttachment + "','UnBilledOutletReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The script is registered at most once per page render under the "clientScript" key.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPath);
        }
    }

    /// <summary>
    /// Returns the filters to the current month and year with no granularity. It disables the
    /// buttons that depend on Session report data, but leaves the Session values in place.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlYear.SelectedValue = DateTime.Now.Year.ToString();
        ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
        ddlGranularity.SelectedIndex = 0;
        chkSelection.Items.Clear();

        btnExportExcel.Enabled = false;
        btnAddToFavt.Enabled = false;

        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
    }

    protected void btnAddToFavt_Click(object sender, EventArgs e)
    {
        ControlId = "544.000";
        // Comes from the last successful generate, and is null if none has run this session.
        fvClause = (string)Session["fvClause"];
        string fvRptTitle = "UnBilled Outlet Report For " + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;

        string strPath;
        string strScript;
        // Passes the report title and favourite clause to the favourite page as query string
        // values.
        strPath = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + fvRptTitle + "&selection=" + fvClause + "&ReportHead=" + "&ID=";

        strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");" +
             "mywin.location.href=\"" + strPath + "\";" +
            "mywin.focus();</script>";

        // The script is written straight to the response ahead of the page markup, and opens the
        // favourite page in a new window.
        Response.Write(strScript);
    }
}
