/*
 * Runs a branch-level product launching report. On the first load, Page_Load sets the label
 * captions and calls FillCombo to fill the branch, brand and item lists. If a DisplayRecent query
 * value is present, it also restores the selections from a saved recent-report record and runs
 * btnGenerate_Click at once. btnGenerate_Click looks up aliases, runs the summary procedure, shows
 * the result as HTML and stores the DataSet, file path and header texts in Session.
 * btnExportToExcel_Click reads those Session values back, so it relies on a successful generate
 * earlier in the same session. btnAddFavourite_Click opens a popup that carries the current
 * selections.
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
using System.IO;

public partial class ProductLaunchingReport : System.Web.UI.Page
{
    //GenClass class is defined in App_Code folder whose object is used for all class's methods

    GenClass dmGen = new GenClass();
    /// <summary>
    /// One connection shared by every handler on the page; each handler closes it in its finally
    /// block so it never stays open after the request.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    string strSelDivision = "";
    string strQuery = "";
    /// <summary>
    /// Holds the report result after generate; FillCombo also reuses this field and replaces it
    /// with a fresh DataSet for each list it binds.
    /// </summary>
    DataSet ds = new DataSet();
    OdbcCommand cm;
    string excelHtml = "";

    Export exp = new Export();

    string ControlId = "";
    string fvClause = "";
    string fileName = "";

    string strLoginId = "";
    string strAreaId = "";
    string execStmt = "";
    string execStmtCriteria = "";
    
    /// <summary>
    /// Filled only in Page_Load when a recent report is replayed; a postback creates a new page
    /// instance, so it is empty again and btnGenerate_Click builds new parameters from the
    /// controls.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        //Assigning userid and areaid from session variable to string variable
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Captions, lists and default target dates are set only on the first request, so a
        // postback keeps the user's choices from view state.
        if (!Page.IsPostBack)
        {
            lblBranch.Text = dmGen.getLabelName("BRANCH");
            lblBrand.Text = "Benchmark "+dmGen.getLabelName("BRAND");
            lblSku.Text = dmGen.getLabelName("ITEM");
            lblYtdSku.Text = "YTD "+lblSku.Text;
            FillCombo();

            // The target date boxes start with fixed defaults; the user may change them before
            // generating.
            txtTargerFromDate.Text = "01-Aug-2010";
            txtTargetToDate.Text = "31-Jul-2011";

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {

                // The record key is the text after the last underscore of DisplayRecent, e.g.
                // "abc_12" gives "12".
                OdbcDataReader drd = dmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                // If the reader returns several rows, the last row's criteria and parameter win.
                while (drd.Read())
                {
                    lblRecentCriteria.Text = Server.HtmlEncode(drd["criteria"].ToString());
                    RecentReportParameter = drd["parameter"].ToString();
                }
                drd.Close();
                // The saved string has the layout built into execStmt, e.g.
                // 'login','brandId','brandAlias','skuId','sku',... so splitting on ',' gives
                // brandId at index 1 and brandAlias at index 2; joining them with "_" rebuilds the
                // dropdown value format. This expects at least seven parts.
                string[] recentValues = RecentReportParameter.Split(new string[] { "','" }, StringSplitOptions.None);
                ddlBrand.SelectedValue = recentValues[1] + "_" + recentValues[2];
                ddlSku.SelectedValue = recentValues[3] + "_" + recentValues[4];
                ddlYtdSku.SelectedValue = recentValues[5] + "_" + recentValues[6];

                ///////////For Passing Parameters///////////////////////////////
                btnGenerate_Click(sender, e);
            }
        }

    }

    private void FillCombo()
    {
        try
        {
            // Lists only branches of users whose area appears in a parent list that contains one
            // of the login's mapped areas (substring LIKE match). ODBC binds ? by position, so the
            // parameter name is ignored and a null login is sent as "".
            OdbcDataAdapter da = new OdbcDataAdapter(" select id, name from  SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) order by name", con);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.CommandTimeout = 0;
            // Fill opens and closes the connection by itself when it is closed, so no explicit
            // Open is needed here.
            da.Fill(ds);
            ddlBranch.DataSource = ds;
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();

            // A non-empty classification criteria from Session limits the brand list; its double
            // quotes become single quotes so it can sit in the WHERE clause.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                // Each value is "brandId_brandAlias"; btnGenerate_Click later takes the part
                // before the first underscore as the id.
                strQuery = "SELECT DISTINCT BRANDID +'_'+ BrandAlias as id,BRAND as name FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ORDER BY Name";
            }
            else
            {
                strQuery = "SELECT DISTINCT BRANDID +'_'+ BrandAlias as id,BRAND as name FROM PITEM ORDER BY Name";
            }
            ds = new DataSet();
            da = new OdbcDataAdapter(strQuery, con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlBrand.DataSource = ds;
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";
            ddlBrand.DataBind();

            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                // Item values follow the same "id_alias" form as brands.
                strQuery = "SELECT ItemId +'_'+ ItemAlias as id,Item as name FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ORDER BY Name";
            }
            else
            {
                strQuery = "SELECT ItemId +'_'+ ItemAlias as id,Item as name FROM PITEM ORDER BY Name";
            }
            ds = new DataSet();
            da = new OdbcDataAdapter(strQuery, con);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            ddlSku.DataSource = ds;
            ddlSku.DataTextField = "Name";
            ddlSku.DataValueField = "Id";
            ddlSku.DataBind();

            // The YTD item list binds to the same DataSet as the item list, so both offer
            // identical choices.
            ddlYtdSku.DataSource = ds;
            ddlYtdSku.DataTextField = "Name";
            ddlYtdSku.DataValueField = "Id";
            ddlYtdSku.DataBind();
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged; other exceptions, such as a missing Session key, are
            // not caught here.
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :fillCombo() ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {

            
            con.Open();

            OdbcCommand cm = new OdbcCommand("select BrandAlias from pitem where brandid=?", con);
            // Takes the id before the first underscore, e.g. value "B12_XYZ" gives "B12";
            // ExecuteScalar returns the first column of the first row, or null when no row
            // matches.
            cm.Parameters.AddWithValue("@BrandId", ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_")));
            string strBrandAlias = (string)cm.ExecuteScalar();

            cm = new OdbcCommand("select ItemAlias from pitem where itemid=?", con);
            cm.Parameters.AddWithValue("@ItemId", ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")));
            string strSku = (string)cm.ExecuteScalar();

            cm = new OdbcCommand("select ItemAlias from pitem where itemid=?", con);
            cm.Parameters.AddWithValue("@ItemId", ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_")));
            string strYTDSku = (string)cm.ExecuteScalar();

            // This is the brand of the chosen item, distinct from the benchmark brand picked in
            // ddlBrand.
            cm = new OdbcCommand("select BrandAlias from pitem where itemid=?", con);
            cm.Parameters.AddWithValue("@ItemId", ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")));
            string strMainBrandAlias = (string)cm.ExecuteScalar();

            // Builds the text shown for the item, brand alias plus item size, and keeps it in
            // Session for the export step.
            cm = new OdbcCommand("select Brandalias +' ' + itemsize from pitem where itemALIAS  = ?", con);
            cm.Parameters.AddWithValue("@ItemAlias", strSku ?? "");
             cm.CommandTimeout = 0;
            string strSkuAlias = cm.ExecuteScalar().ToString();
            Session["skuMain"] = strSkuAlias;

            cm = new OdbcCommand("select Brandalias +' ' + itemsize from pitem where itemALIAS  = ?", con);
            cm.Parameters.AddWithValue("@ItemAlias", strYTDSku ?? "");
             cm.CommandTimeout = 0;
            string strYTDSkuAlias = cm.ExecuteScalar().ToString();
            Session["skuOther"] = strYTDSkuAlias;

            cm = new OdbcCommand("select item from pitem where itemalias  = ?", con);
            cm.Parameters.AddWithValue("@ItemAlias", strSku ?? "");
            cm.CommandTimeout = 0;
            string strItemAlias = cm.ExecuteScalar().ToString();


            ds = new DataSet();

            OdbcDataAdapter da = new OdbcDataAdapter();

            // A replay runs the saved parameter string as stored; otherwise the parameters come
            // from the current controls.
            if (RecentReportParameter != "")
            {
                da = new OdbcDataAdapter("EXEC SP_TalnerexLaunchingFlagExeSummary " + RecentReportParameter, con);
            }
            else
            {
                lblRecentCriteria.Text = "";

                // This quoted literal form is saved only as the recent-report record, so a replay
                // can run it directly; the query that runs now uses bound parameters instead.
                execStmt = "'" + QuoteLiteral(strLoginId) + "','" + QuoteLiteral(ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_"))) + "','" + QuoteLiteral(strBrandAlias) + "','" + QuoteLiteral(ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_"))) + "','" + QuoteLiteral(strSku) + "','" + QuoteLiteral(ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_"))) + "','" + QuoteLiteral(strYTDSku) + "','" + QuoteLiteral(txtTargetPer.Text) + "','" + QuoteLiteral(txtFromDt.Text) + "','" + QuoteLiteral(txtToDt.Text) + "','" + QuoteLiteral(ddlBranch.SelectedValue.ToString()) + "','" + QuoteLiteral(strMainBrandAlias) + "-0','" + QuoteLiteral(txtTargerFromDate.Text) + "','" + QuoteLiteral(txtTargetToDate.Text) + "',1";

                // Readable criteria text that Page_Load later shows in lblRecentCriteria when this
                // report is replayed.
                execStmtCriteria = "BENCHMARK_BRAND:" + ddlBrand.SelectedItem.ToString() + ", SKU:" + ddlSku.SelectedItem.ToString() + ", YTDSKU:" + ddlYtdSku.SelectedItem.ToString() + ", TARGET_PERCENTAGE:" + txtTargetPer.Text + ", FROMDATE:" + txtFromDt.Text + ", TODATE:" + txtToDt.Text + ", BRANCH:" + ddlBranch.SelectedValue.ToString() + ", BRAND:" + strMainBrandAlias + ", TARGETFROMDATE:" + txtTargerFromDate.Text + ", TARGETTODATE:" + txtTargetToDate.Text;

                Session["ProcedureName"] = "SP_TalnerexLaunchingFlagExeSummary";
                string ScreenId = Session["SubMenu"].ToString();

                dmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), dmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + ScreenId, execStmt, execStmtCriteria, "");

                // The fourteen placeholders are bound in order from execParams, since ODBC matches
                // ? by position; the final argument is the literal 1. Adding or moving a value
                // needs both lists changed together.
                da = new OdbcDataAdapter("EXEC SP_TalnerexLaunchingFlagExeSummary ?,?,?,?,?,?,?,?,?,?,?,?,?,?,1", con);
                string[] execParams = { strLoginId, ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_")), strBrandAlias, ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")), strSku, ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_")), strYTDSku, txtTargetPer.Text, txtFromDt.Text, txtToDt.Text, ddlBranch.SelectedValue.ToString(), strMainBrandAlias + "-0", txtTargerFromDate.Text, txtTargetToDate.Text };
                foreach (string execParam in execParams)
                {
                    da.SelectCommand.Parameters.AddWithValue("?", execParam ?? "");
                }

            }
            // A timeout of zero lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;

            // Marks the step reached, stored in Session just before the procedure runs.
            Session["ErrorPosition"] = "After EXEC SP_TalnerexLaunching ";
            da.Fill(ds);

            // The result is kept in Session so the export button can build the file without
            // running the procedure again.
            Session["ds"] = ds;
            int intColumns = ds.Tables[0].Columns.Count;


            // A replay has no dates in the text boxes to read, so fixed placeholder headers are
            // used and no date parsing is done.
            if (RecentReportParameter != "")
            {
                // The file name joins the user name and the current time to the second; MapPath
                // puts the file in the page's folder.
                fileName = Session["UserName"] + "_NewBrandLaunching_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                exp.filepath = Server.MapPath(fileName);
                Session["fileName"] = Server.MapPath(fileName);
                // The column count less 19 is passed to the exporter and also stored in Session
                // for the export step.
                excelHtml = exp.Export_Master_ExcelProductLaunchingHtml((string)Session["CompName"], "", "", "", "", ds, true, true, "  -", "  Actual Seconsary Sale -", intColumns - 19, 1, " ", " ", " ", " ");
                Session["strMainSKUAlias"] = strSku;
                Session["strBrandAlias"] = strBrandAlias + " -";
                Session["strMainSKUAliasHeader"] = strItemAlias + " Actual Seconsary Sale -";
                Session["intColumns"] = intColumns - 19;
                Session["strMainBrandAlias"] = strMainBrandAlias;
                Session["strYTDSKUAlias"] = strYTDSku;
            }
            else
            {
                // Only the years of these dates are used, to build header text such as the brand
                // alias followed by from-year-to-year.
                DateTime FromDate = Convert.ToDateTime(txtFromDt.Text);
                DateTime ToDate = Convert.ToDateTime(txtToDt.Text);

                DateTime FromDateTarget = Convert.ToDateTime(txtTargerFromDate.Text);
                DateTime ToDateTarget = Convert.ToDateTime(txtTargetToDate.Text);

                fileName = Session["UserName"] + "_NewBrandLaunching_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                exp.filepath = Server.MapPath(fileName);
                Session["fileName"] = Server.MapPath(fileName);
                excelHtml = exp.Export_Master_ExcelProductLaunchingHtml((string)Session["CompName"], "", "", "", "", ds, true, true, strBrandAlias + " " + FromDateTarget.Year.ToString() + "-" + ToDateTarget.Year.ToString(), strItemAlias + " Actual Seconsary Sale " + FromDate.Year.ToString() + "-" + ToDate.Year.ToString(), intColumns - 19, 1, strSkuAlias, strYTDSkuAlias, strSku, strYTDSku);
                Session["strMainSKUAlias"] = strSku;
                Session["strBrandAlias"] = strBrandAlias + " " + FromDateTarget.Year.ToString() + "-" + ToDateTarget.Year.ToString();
                Session["strMainSKUAliasHeader"] = strItemAlias + " Actual Seconsary Sale " + FromDate.Year.ToString() + "-" + ToDate.Year.ToString();
                Session["intColumns"] = intColumns - 19;
                Session["strMainBrandAlias"] = strMainBrandAlias;
                Session["strYTDSKUAlias"] = strYTDSku;
            }
            // The HTML returned by the exporter is shown on the page as it is, and export and
            // favourite become available only after a successful run.
            lblDataGrid.Text = excelHtml;
            btnExportToExcel.Visible = true;
            btnAddFavourite.Enabled = true;
            con.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        try
        {
            con.Open();
            // Every Session value read here is written by btnGenerate_Click; calling this before a
            // generate has no file path or data to use.
            exp.filepath = Session["fileName"].ToString();
            excelHtml = exp.Export_Master_ExcelProductLaunching((string)Session["CompName"], "New Brand Launching Report", "", "", "", (DataSet)Session["ds"], true, true, (string)Session["strBrandAlias"], (string)Session["strMainSKUAliasHeader"], (int)Session["intColumns"], 1, Session["skuMain"].ToString(), Session["skuOther"].ToString(), Session["strMainSKUAlias"].ToString(), Session["strYTDSKUAlias"].ToString());
            // When IsExcel is set, the written file is also saved again in Excel form.
            bool Isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (Isexcel)
            {
                dmGen.SaveAsExcel(Session["fileName"].ToString());
            }
            // Keeps only the file name after the last directory separator, e.g. "...\name.xls"
            // gives "name.xls", which resolves against the page's own folder in the browser.
            string strScrpt1 = "<script language=JavaScript>window.open('" + Session["fileName"].ToString().Substring(Session["fileName"].ToString().LastIndexOf(Path.DirectorySeparatorChar) + 1) + "');</script>";
            // Registers the script once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScrpt1);
            }

            con.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :btnExportToExcel ", ex.ToString());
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
    /// Doubles each single quote so a value can sit inside a SQL string literal, e.g. it's becomes
    /// it''s; null becomes "".
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        ControlId = "519";
        // Joins every selection with "_"; the dropdown values already contain underscores, so the
        // result is one flat underscore-separated string.
        fvClause = ddlBrand.SelectedValue.ToString() + "_" + ddlSku.SelectedValue.ToString() + "_" + ddlYtdSku.SelectedValue.ToString() + "_" + txtTargetPer.Text + "_" + txtFromDt.Text + "_" + txtToDt.Text + "_" + ddlBranch.SelectedValue.ToString() + "_" + Session["strMainBrandAlias"] + "_" + txtTargerFromDate.Text + "_" + txtTargetToDate.Text + "_1";

        // The selection is URL-encoded so the underscores, spaces and other characters in the
        // values survive the query string.
        string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=&ID=";
        String strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        // The script is written straight into the response before the page renders, so the popup
        // opens as soon as the browser reads it.
        Response.Write(strScript);
    }
}
