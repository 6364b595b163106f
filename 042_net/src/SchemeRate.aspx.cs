/*
 * Shows the scheme rate report for one scheme and exports it as a spreadsheet file. The scheme is
 * either picked from a list or replayed from a saved recent-report entry. The first load fills the
 * scheme list and, when the query string names a recent report, runs that report at once; after
 * that the run button rebuilds the report and the export button writes it out. The report comes
 * from the prSchemeRate procedure over one shared ODBC connection, which each method opens and
 * closes itself. The result set is kept in session so the export, which runs on a later postback,
 * can reuse it without querying again.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.OleDb;

public partial class SchemeRate : System.Web.UI.Page
{
    /// <summary>
    /// Shared by fillCombo and btnSchemeDist_Click. Each opens it and closes it in its finally
    /// block, so the two must run one after the other rather than nested.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    DataSet ds = new DataSet();
    OdbcCommand cm;
    /// <summary>
    /// abc holds the HTML rendered for the on-page report; strLoginId, strSelDivision and strUserId
    /// are copied from session again on every load.
    /// </summary>
    string abc = "", strLoginId, strSelDivision, strUserId;
    GenClass objGen = new GenClass();
    /// <summary>
    /// execStmt is the quoted argument list saved with a recent report so it can be replayed later;
    /// execStmtCriteria is the readable text saved beside it.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    /// <summary>
    /// Set only by the recent-report path in Page_Load. Page fields are rebuilt on each request, so
    /// on an ordinary postback this is empty and btnSchemeDist_Click uses the scheme list instead.
    /// </summary>
    string RecentReportParameter = "";

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //To prevent recurring filling of recent report
        btnSchemeDist.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSchemeDist, "").ToString());
        // The export button gets the same treatment: a disabled button would not submit the form
        // by itself, so the postback reference is appended to send it anyway.
        ExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(ExportToExcel, "").ToString());

        strLoginId = (string)Session["LoginId"];
        strSelDivision = (string)Session["SelDevision"];
        strUserId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            try
            {
                fillCombo();

                //For recent search
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Only the text after the last underscore of DisplayRecent is used as the
                    // record key, e.g. prSchemeRate_42 gives 42.
                    OdbcDataReader dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the criteria and parameter of the last row win.
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    dr.Close();
                    // Runs the report directly with RecentReportParameter now set, so the stored
                    // argument list is executed instead of the scheme list selection.
                    btnSchemeDist_Click(sender, e);
                }
            }
            catch(OdbcException ex)
            {
                exp.WriteToLog("SchemeRate.aspx.cs :Page_Load " , ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
        }
    }

    /// <summary>
    /// Loads the schemes that have slabs, discount type c and an area in the user's area tree. That
    /// tree is either under the session area or under any area whose parent list contains one of
    /// the login's mapped areas, found by a substring LIKE match. The placeholder inserted at index
    /// 0 is the exact text btnSchemeDist_Click checks for.
    /// </summary>
    private void fillCombo()
    {
        try
        {
            con.Open();
            ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter(@"SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER, SCHEMESLABS where schememaster.id=SCHEMESLABS.schemeid and (schemearea in(select areacode from fnGetUserAreaParent('" + SqlQuote((string)Session["UserAreaID"]) + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlQuote(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and DiscountType='c'", con);
            // A timeout of 0 lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlSchemeDist.DataSource = ds;
            ddlSchemeDist.DataTextField = "Name";
            ddlSchemeDist.DataValueField = "Id";
            ddlSchemeDist.DataBind();
            ddlSchemeDist.Items.Insert(0, "Select Scheme");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeRate.aspx.cs :fillCombo ", ex.ToString());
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
    /// Chooses one of three queries: a replayed recent report, a fresh run for the selected scheme,
    /// or none with an error when the placeholder is selected. A fresh run is saved as a recent
    /// report under the key prSchemeRate_ plus the session submenu before it executes. Only when a
    /// query was built is it filled, stored and rendered.
    /// </summary>
    protected void btnSchemeDist_Click(object sender, System.EventArgs e)
    {
        try
        {
            lblErrorMessage.Text = "";
            string strSQL = "";
            ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter();
            con.Open();
            //For recent search
            if (RecentReportParameter != "")
            {
                strSQL = "exec prSchemeRate " + RecentReportParameter;
                da = new OdbcDataAdapter(strSQL, con);
            }
            else if (ddlSchemeDist.SelectedItem.ToString() != "Select Scheme")
            {
                lblRecentCriteria.Text = "";
                // Holds the same three quoted arguments as the EXEC below, kept as the replayable
                // parameter list; for scheme 5, login ab and division D1 it reads '5','ab','D1'.
                execStmt = "'" + SqlQuote(ddlSchemeDist.SelectedValue.ToString()) + "','" + SqlQuote(strLoginId) + "','" + SqlQuote(strSelDivision) + "'";
                execStmtCriteria = "SCHEME:" + ddlSchemeDist.SelectedValue.ToString() + ", DIVISION:" + (string)Session["Division"];

                Session["ProcedureName"] = "prSchemeRate";
                string submenu = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + submenu, execStmt, execStmtCriteria, "");

                strSQL = "EXEC prSchemeRate '" + SqlQuote(ddlSchemeDist.SelectedValue.ToString()) + "','" + SqlQuote(strLoginId) + "','" + SqlQuote(strSelDivision) + "'";
                da = new OdbcDataAdapter(strSQL, con);
            }
            else
            {
                lblErrorMessage.Text = "Please select valid Scheme.";
            }           
            
            // An empty strSQL means the placeholder was chosen, so nothing runs and the export
            // button is left as it was.
            if (strSQL != "")
            {
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSchemeRate";
                da.Fill(ds);
                // Kept in session for ExportToExcel_Click, which renders it again on a later
                // postback.
                Session["ds"] = ds;
                abc = exp.Export_Master_Excel((string)Session["CompName"], "SCHEME RATE", "Scheme : " + ddlSchemeDist.SelectedItem,"","", ds, true, true);
                Label1.Text = abc;
                ExportToExcel.Enabled = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeRate.aspx.cs :fillCombo ", ex.ToString());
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
    /// Writes the report kept in session to a new .xls file beside the page and opens it in a new
    /// browser window through a startup script. The file name is the session user name plus a
    /// timestamp of the pattern yyyyMMMddhhmmss, where hh is the 12-hour clock.
    /// </summary>
    protected void ExportToExcel_Click(object sender, System.EventArgs e)
    {
        string xlsFileName = (string)Session["UserName"] + "_SchemeRate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string str = "";
        string path = string.Empty;
        path = Server.MapPath(xlsFileName);
        // A file of the same name is removed first, so the append below starts from an empty file.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        str = exp.Export_Master_Excel((string)Session["CompName"], "SCHEME RATE", "Scheme : " + ddlSchemeDist.SelectedItem, "", "", (DataSet)Session["ds"], true, true);

        StreamWriter sw = File.AppendText(path);
        sw.WriteLine(str);
        sw.Close();
        // Session IsExcel must hold the text true or false; only when it is true is the written
        // file passed to SaveAsExcel.
        bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel)
        {
            objGen.SaveAsExcel(path);
        }
        string strScript = "<script language=JavaScript>window.open('" + xlsFileName + "','SCHEME RATE','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        //To open file in new window without any information about file location use above code rather than Response.Redirect(xlsFileName);//
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }
}
