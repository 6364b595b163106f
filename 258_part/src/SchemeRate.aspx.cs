/*
 * Builds a scheme rate report page. On first load it fills the scheme drop-down with schemes that
 * have slabs, discount type 'c' and an area tied to the user's areas. When a DisplayRecent query
 * value is present, it loads that stored report's saved parameters and runs the generate handler.
 * Generate runs prSchemeRate, either with those saved parameters or with the selected scheme,
 * login and division, and records each fresh run as a recent report. It renders the result as HTML
 * into a label and keeps the DataSet in session. Export rebuilds the same HTML from that session
 * DataSet, writes it to a server file and opens it in a new window, so it depends on an earlier
 * generate in the same session.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;

public partial class SchemeRate : System.Web.UI.Page
{
    /// <summary>
    /// One connection per page instance, opened inside each data method; each finally block closes
    /// it only if it is still open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;
    Export exp = new Export();
    DataSet ds = new DataSet();
    string strLoginId;
    String strSelDivision;
    String strUserId;
    String excelHtml = "";
    GenClass objGen = new GenClass();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Saved procedure argument text of a replayed recent report. When non-empty, generate runs
    /// prSchemeRate with this text instead of the drop-down choice. It is only set during the first
    /// load, so it is empty on postbacks.
    /// </summary>
    string RecentReportParameter = "";
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // The button disables itself on click and then fires its own postback reference, which
        // blocks repeat submits while the report runs. A disabled button does not submit by
        // itself, so the explicit postback call is needed.
        btnSchemeDist.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(btnSchemeDist, "").ToString());
        ExportToExcel.Attributes.Add("onclick", "this.disabled=true;" +
           ClientScript.GetPostBackEventReference(ExportToExcel, "").ToString());
        strLoginId = (String)Session["LoginId"];
        strSelDivision = (String)Session["SelDevision"];
        strUserId = (String)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            try
            {
                fillCombo();
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader dr;
                    // The recent-report id is the text after the last underscore of DisplayRecent,
                    // so 'prSchemeRate_7_45' gives '45'. With no underscore, LastIndexOf returns
                    // -1 and the whole value is used.
                    dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the criteria and parameter of the last row read
                    // are the ones kept.
                    while (dr.Read())
                    {
                        this.lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    dr.Close();
                    // Runs the report during the first load so the replayed result shows at once;
                    // RecentReportParameter must already be set by the loop above.
                    btnSchemeDist_Click(sender, e);
                }
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("SchemeRate.aspx.cs :Page_Load ", Ex.ToString());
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

    private void fillCombo()
    {
        try
        {
            con.Open();
            ds = new DataSet();
            // The first ? is bound to the user's area id and the second to the login id. ODBC
            // binds positional markers in the order parameters are added, so the order of the
            // AddWithValue calls matters, not their names.
            OdbcDataAdapter adap = new OdbcDataAdapter("SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER, SCHEMESLABS where schememaster.id=SCHEMESLABS.schemeid and (schemearea in(select areacode from fnGetUserAreaParent(?)) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and DiscountType='c'", con);
            adap.SelectCommand.Parameters.AddWithValue("@UserAreaId", (string)Session["UserAreaID"] ?? string.Empty);
            adap.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? string.Empty);
            // A timeout of zero lets the command wait without limit.
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(ds);
            ddlSchemeDist.DataSource = ds;
            ddlSchemeDist.DataTextField = "Name";
            ddlSchemeDist.DataValueField = "Id";
            ddlSchemeDist.DataBind();
            // This placeholder at index 0 is the text generate compares against to reject a run
            // with no scheme picked.
            ddlSchemeDist.Items.Insert(0, "Select Scheme");
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SchemeRate.aspx.cs :fillCombo ", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnSchemeDist_Click(object sender, EventArgs e)
    {
        try
        {

            lblErrorMessage.Text = "";
            String subquery = "";
            ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter();
            con.Open();
            if (RecentReportParameter != "")
            {
                subquery = "exec prSchemeRate " + RecentReportParameter;
                da = new OdbcDataAdapter(subquery, con);
            }
            else if (ddlSchemeDist.SelectedItem.ToString() != "Select Scheme")
            {
                lblRecentCriteria.Text = "";
                
                // Argument text saved with the recent report so a later replay can append it after
                // 'exec prSchemeRate'. Embedded single quotes are doubled, so a value ab'c becomes
                // 'ab''c'.
                execStmt = "'" + ddlSchemeDist.SelectedValue.ToString().Replace("'", "''") + "','" + (strLoginId ?? string.Empty).Replace("'", "''") + "','" + (strSelDivision ?? string.Empty).Replace("'", "''") + "'";
                execStmtCriteria = "SCHEME:" + ddlSchemeDist.SelectedValue.ToString() + ", DIVISION:" + (string)Session["Division"];
                Session["ProcedureName"] = "prSchemeRate";
                string subMenu = Session["SubMenu"].ToString();
                // Records the run before executing it, keyed as prSchemeRate_ plus the session
                // sub-menu; Session["SubMenu"] must be set for the ToString call above.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (String)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");

                subquery = "EXEC prSchemeRate ?,?,?";
                da = new OdbcDataAdapter(subquery, con);
                da.SelectCommand.Parameters.AddWithValue("@SchemeId", ddlSchemeDist.SelectedValue.ToString());
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                da.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? string.Empty);
            }
            else
            {
                lblErrorMessage.Text = "Please select valid Scheme.";
            }


            // An empty subquery means no scheme was chosen and there is no replay, so nothing is
            // filled and the export button state is left as it was.
            if (subquery != "")
            {
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSchemeRate";
                da.Fill(ds);
                // The export handler runs on a later postback and re-renders from this session
                // copy.
                Session["ds"] = ds;
                excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "SCHEME RATE", "Scheme : " + ddlSchemeDist.SelectedItem, "", "", ds, true, true);
                Label1.Text = excelHtml;
                ExportToExcel.Enabled = true;
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SchemeRate.aspx.cs :fillCombo ", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        // The name combines the session user name, the report tag and a timestamp to the second.
        // An existing file with the same name is deleted below so AppendText starts a fresh file.
        string fileName = (String)Session["UserName"] + "_SchemeRate_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        String excelstring = "";
        string criteria = string.Empty;
        string script = string.Empty;
        string pth;
        pth = Server.MapPath(fileName);
        if (System.IO.File.Exists(pth))
        {
            System.IO.File.Delete(pth);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // Uses the DataSet saved by the last generate, while the heading text comes from the
        // drop-down's current selection.
        excelstring = exp.Export_Master_Excel((string)Session["CompName"], "SCHEME RATE", "Scheme : " + ddlSchemeDist.SelectedItem, "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter swExcel = System.IO.File.AppendText(pth);
        swExcel.WriteLine(excelstring);
        swExcel.Close();
        // Session["IsExcel"] must hold text Convert.ToBoolean accepts, such as "True" or "False".
        // When it is true, the written HTML file is passed on to SaveAsExcel.
        bool exportToExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (exportToExcel == true)
        {
            objGen.SaveAsExcel(pth);
        }

        script = "<script language=JavaScript>window.open('" + fileName + "','SCHEME RATE','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // With a fixed key, only one window-opening script is registered per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }

}
