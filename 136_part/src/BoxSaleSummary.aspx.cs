/*
 * Lists, for a chosen distributor, the rows returned by the stored procedure prUnknownPartyList
 * and renders them as HTML through the Export helper. Page_Load fills the distributor drop-down
 * with distributors in the signed-in user's areas. When a DisplayRecent query value is present, it
 * loads a saved parameter and runs the report at once. btnGenerate_Click runs the procedure,
 * records a recent-report entry for fresh runs, and caches the DataSet in session under "ds".
 * btnExportExcel_Click later writes that DataSet to a file and opens it in a new window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Configuration;

public partial class UnknownPartyList : System.Web.UI.Page
{
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    /// <summary>
    /// Assigned in Page_Load on every request, so each handler relies on Page_Load having run
    /// first; each handler opens it if needed and closes it in its finally block.
    /// </summary>
    OdbcConnection conn;
    string connectionString = "";
    string excelHtml = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    string UserId;
    string mySession;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Stays empty unless Page_Load reads a recent-report record, and a non-empty value switches
    /// btnGenerate_Click to its replay path.
    /// </summary>
    string RecentReportParameter = "";
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    DateTime t = System.DateTime.Today;
    DateTime t1;
    int FirstMonth;

    protected void Page_Load(object sender, EventArgs e)
    {
        mySession = Session.SessionID;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            UserId = (string)Session["UserId"];
            conn.Open();
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");

                // Inactive distributors get " (CLOSED)" appended after trailing spaces are
                // trimmed. Only areas whose AreaParentId contains one of the user's mapped area
                // ids as a substring are kept, and single quotes in UserId are doubled so it stays
                // inside its literal.
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name FROM PDISTRIBUTOR WHERE AREAID IN "
                        + "(SELECT AreaId FROM AreaParentList,"
                        + "(select userareaid from UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as usermultiarea "
                        + "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // Inserted after DataBind so binding does not remove it; the empty value marks
                // "nothing chosen" and btnReset_Click returns to this index.
                ListItem li = new ListItem("Select Stockiest", "");
                ddlDistributor.Items.Insert(0, li);

                // The record id is the text after the last underscore, so "prUnknownPartyList_12"
                // gives "12"; with no underscore LastIndexOf returns -1 and the whole value is
                // used.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Get Display Values
                    OdbcDataReader Data = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                    // When several rows come back, the last row's criteria and parameter are the
                    // ones kept.
                    while (Data.Read())
                    {
                        lblRecentCriteria.Text = Data["criteria"].ToString();
                        RecentReportParameter = Data["parameter"].ToString();
                    }

                    // The connection is still open here, so btnGenerate_Click skips reopening and
                    // closes it itself; the state check in the finally below keeps the second
                    // close from running.
                    btnGenerate_Click(sender, e);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();

        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            ds = new DataSet();

            OdbcDataAdapter da;
            // Replaying a saved report skips InsertRecentReport, so re-running a recent entry does
            // not add another one.
            if (RecentReportParameter != "")
            {
                OdbcCommand cmdRecent = new OdbcCommand("EXEC [prUnknownPartyList] ?", conn);
                cmdRecent.Parameters.AddWithValue("@Distributor", UnquoteSqlLiteral(RecentReportParameter));
                da = new OdbcDataAdapter(cmdRecent);

            }
            else
            {
                // Saved as a quoted SQL literal, for example O'Neil becomes 'O''Neil';
                // UnquoteSqlLiteral reverses this when the entry is replayed.
                execStmt = "'" + ddlDistributor.SelectedValue.Replace("'", "''") + "'";
                execStmtCriteria = "DISTRIBUTOR:" + ddlDistributor.SelectedValue;

                Session["ProcedureName"] = "prUnknownPartyList";

                // If SubMenu is not in session, ToString throws, the catch below logs it and no
                // report is shown.
                String subMenu = Session["SubMenu"].ToString();

                genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(),
                        genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + subMenu, execStmt,
                        execStmtCriteria, "");
                OdbcCommand cmdUnknownParty = new OdbcCommand("EXEC prUnknownPartyList ?", conn);
                cmdUnknownParty.Parameters.AddWithValue("@Distributor", ddlDistributor.SelectedValue);
                da = new OdbcDataAdapter(cmdUnknownParty);
            }
            // Kept for btnAddFavourite_Click; on the replay path this is whatever the drop-down
            // currently holds, not the replayed parameter.
            Session["Distributor"] = ddlDistributor.SelectedValue;
            
            // A timeout of 0 lets the command wait without limit for the procedure.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prUnknownPartyList";
            da.Fill(ds);
            // Cached so the export can rebuild the same output without running the procedure
            // again; export depends on a generate having run in this session.
            Session["ds"] = ds;
            excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Unknown Party List  ", "  ", "", "", ds, true, true);
            lblReport.Text = excelHtml;

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"],
                    "Generated DistReOrderLevelReport Report.", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            btnAddFavourite.Enabled = true;
            btnExportExcel.Enabled = true;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorReOrderReport.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        String FileName = "UnknownPartyList.xls";
        string strHTML = "";
        string filePath = string.Empty;

        // The format gives year, abbreviated month name, day, 12-hour hour, minutes and seconds;
        // because hh is 12-hour, the same clock time in the morning and afternoon yields the same
        // name.
        FileName = (string)Session["UserName"] + "_UnknownPartyList_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // Mapped under the page's own folder so the bare FileName used in window.open below
        // resolves to this file.
        filePath = Server.MapPath(FileName);
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }

        strHTML = exp.Export_Master_Excel((string)Session["CompName"],"Unknown Party List", "", "", "", (DataSet)Session["ds"], true, true);

        // Any older file of this name was deleted above, so AppendText creates a fresh file here.
        System.IO.StreamWriter w = System.IO.File.AppendText(filePath);
        w.WriteLine(strHTML);
        w.Close();

        // IsExcel must be in session and hold text Convert.ToBoolean accepts, such as "True" or
        // "False", or this line throws.
        bool isChecked = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (isChecked)
        {
            genObj.SaveAsExcel(filePath);
        }

        String s = "<script language=JavaScript>window.open('" + FileName + "','UnknownPartyList','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registered under the key "clientScript" at most once per request.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        { ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s); }
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        String controlID = "529";
        String ReportID, url, cmd;
        // Missing STOCKNORM or UOM session values make ToString throw, while a missing ASONDATE
        // simply concatenates as empty text.
        ReportID = " DISTRIBITORID:" + Session["Distributor"].ToString() + " ASONDATE:" + Session["ASONDATE"] + " STOCKNORM:" + Session["STOCKNORM"].ToString() + " UOM:" + Session["UOM"].ToString();
        url = "AddFavouriteReport.aspx?ControlId=" + controlID + "&RptTitle=&selection=" + ReportID + "&ReportHead=&ID=";
        cmd = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        // Response.Write sends the script ahead of the page markup, so the popup opens as the
        // response loads.
        Response.Write(cmd);
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Session UserAreaID must be set, or ToString throws before the popup script is written.
        string controlID = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + Session["UserAreaID"].ToString();
        string cmd = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + controlID + "';mywin.focus();</script>";
        Response.Write(cmd);

    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Index 0 is the "Select Stockiest" placeholder inserted in Page_Load.
        ddlDistributor.SelectedIndex = 0;
        txtAreaID.Text = "";

        t1 = System.DateTime.Today;
    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clears the previous output so a report is never shown under a different selection than
        // the one it was built for.
        lblReport.Text = "";
    }

    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
    }

    /// <summary>
    /// Trims the text, then strips one pair of surrounding single quotes and turns doubled quotes
    /// back into single ones, so 'O''Neil' becomes O'Neil. Text without both quotes is only
    /// trimmed, a lone quote is returned unchanged, and a null argument throws at Trim.
    /// </summary>
    private static string UnquoteSqlLiteral(string literal)
    {
        string s = literal.Trim();
        if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
            s = s.Substring(1, s.Length - 2).Replace("''", "'");
        return s;
    }
}
