/*
 * Builds a brand-launching report from SP_TalnerexLaunchingFlagExeSummary for a benchmark brand, a
 * main SKU, a YTD SKU, a target percentage, sales and target date ranges, and a branch. Page_Load
 * labels the controls, fills the four lists through FillCombo and, for a DisplayRecent key,
 * replays a saved argument string through btnGenerate_Click. btnGenerate_Click resolves aliases
 * with scalar lookups, runs the procedure and renders the result. It also leaves the data set,
 * file path and header strings in the session. btnExportToExcel_Click rebuilds the output from
 * those session values, so it must follow a generate in the same session, and
 * btnAddFavourite_Click hands the current selections to a favourites page.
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
public partial class ProductLaunchingReport : System.Web.UI.Page
{
    #region " Variable Declaration and Member Classes"

    GenClass dmGen = new GenClass();

    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    OdbcCommand cm;
    
    string strLoginId;
    string strAreaId;

    string strSelDivision = "";
    string strQuery = "";

    /// <summary>
    /// Reassigned for each fill; in the end it holds the procedure result that also goes into
    /// Session["ds"].
    /// </summary>
    DataSet ds = new DataSet();
    string abc = "";

    Export exp = new Export();

    string ControlId = "";
    string fvClause = "";
    string fileName = "";

    string execStmt = "";
    string execStmtCriteria = "";

    /// <summary>
    /// Set only when Page_Load loads a saved recent report; while it is non-empty,
    /// btnGenerate_Click runs the saved argument string and uses fixed header text.
    /// </summary>
    string RecentReportParameter = "";

    #endregion

    #region " Page Load "

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {
            lblBranch.Text = dmGen.getLabelName("BRANCH");
            
            lblBrand.Text = "Benchmark " + dmGen.getLabelName("BRAND");

            lblSku.Text = dmGen.getLabelName("ITEM");
            lblYtdSku.Text = "YTD " + lblSku.Text;

            FillCombo();

            // Default target period shown on the first load; btnGenerate_Click reads these boxes
            // both as procedure arguments and, through Convert.ToDateTime, for the header years.
            txtTargerFromDate.Text = "01-Aug-2010";
            txtTargetToDate.Text = "31-Jul-2011";

            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The key is the text after the last underscore of DisplayRecent. The reader is
                // closed in finally even if a read fails, and when several rows match, the last
                // one wins.
                OdbcDataReader dr = dmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                try
                {
                    while (dr.Read())
                    {
                        lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                }
                finally
                {
                    dr.Close();
                }

                // Called with RecentReportParameter already set, so the saved arguments are
                // replayed rather than read from the controls.
                btnGenerate_Click(sender, e);
            }
        }
    }

    #endregion

    #region " Methods"

    /// <summary>
    /// Wraps a value as a SQL string literal with embedded quotes doubled; null becomes an empty
    /// literal. For example, O'Neil gives 'O''Neil'. It is used only to build the stored text of a
    /// run.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    /// <summary>
    /// ODBC binds '?' markers by position, so values must be passed in the order their markers
    /// appear; each value is added as a string, with null turned into an empty string.
    /// </summary>
    private OdbcCommand BuildCommand(string sql, params string[] values)
    {
        OdbcCommand cmd = new OdbcCommand(sql, con);
        foreach (string value in values)
        {
            cmd.Parameters.AddWithValue("?", value ?? "");
        }
        return cmd;
    }

    private void FillCombo()
    {
        try
        {
            // The single parameter is the login. The list keeps areas whose AreaParentId text
            // contains one of the user's mapped area ids, then the branches of users in those
            // areas.
            OdbcDataAdapter da = new OdbcDataAdapter(BuildCommand(" select id, name from  SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) order by name", strLoginId));

            da.SelectCommand.CommandTimeout = 0;

            da.Fill(ds);

            ddlBranch.DataSource = ds;
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";

            ddlBranch.DataBind();

            // A non-empty ItemClassificationCriteria session value is appended as a WHERE
            // condition after its double quotes become single quotes; an empty value lists every
            // brand.
            if(Session["ItemClassificationCriteria"].ToString()!="")
                strQuery = "SELECT DISTINCT BRANDID +'_'+ BrandAlias as id,BRAND as name FROM PITEM WHERE "+Session["ItemClassificationCriteria"].ToString().Replace("\"","'")+" ORDER BY Name";
            else
                strQuery = "SELECT DISTINCT BRANDID +'_'+ BrandAlias as id,BRAND as name FROM PITEM ORDER BY Name";

            // A fresh DataSet keeps brand rows from being added to the branch table, which Fill
            // would otherwise reuse under the default table name.
            ds = new DataSet();
            da = new OdbcDataAdapter(strQuery, con);

            da.SelectCommand.CommandTimeout = 0;

            da.Fill(ds);

            ddlBrand.DataSource = ds;
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "id";

            ddlBrand.DataBind();

            if (Session["ItemClassificationCriteria"].ToString() != "")
                strQuery = "SELECT ItemId +'_'+ ItemAlias as id,Item as name FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ORDER BY Name";
            else
                strQuery = "SELECT ItemId +'_'+ ItemAlias as id,Item as name FROM PITEM ORDER BY Name";

            ds = new DataSet();
            da = new OdbcDataAdapter(strQuery, con);

            da.SelectCommand.CommandTimeout = 0;

            da.Fill(ds);

            ddlSku.DataSource = ds;
            ddlSku.DataTextField = "Name";
            ddlSku.DataValueField = "Id";

            ddlSku.DataBind();

            // The YTD SKU list binds to the same item data set as the SKU list, so both offer the
            // same items.
            ddlYtdSku.DataSource = ds;
            ddlYtdSku.DataTextField = "Name";
            ddlYtdSku.DataValueField = "Id";

            ddlYtdSku.DataBind();
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :fillCombo() ", oexp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #endregion

    #region " Button Event"

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            // Opened here because the ExecuteScalar lookups below need an open connection; it
            // stays open for the adapter's Fill.
            con.Open();

            // List values have the form id_alias, as built in FillCombo; the id is the text before
            // the first underscore, so B12_XY gives B12.
            OdbcCommand cmktName = BuildCommand("select BrandAlias from pitem where brandid=?", ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_")));
            string strktName = (string)cmktName.ExecuteScalar();

            cmktName = BuildCommand("select ItemAlias from pitem where itemid=?", ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")));
            string strSKU = (string)cmktName.ExecuteScalar();

            cmktName = BuildCommand("select ItemAlias from pitem where itemid=?", ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_")));
            string strYtdSKU = (string)cmktName.ExecuteScalar();

            // strMainBrand is the brand alias of the main SKU's item, separate from strktName,
            // which belongs to the chosen benchmark brand.
            cmktName = BuildCommand("select BrandAlias from pitem where itemid=?", ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")));
            string strMainBrand = (string)cmktName.ExecuteScalar();

            // To Find SKU and YTD SKU Measurement
            cmktName = BuildCommand("select Brandalias +' ' + itemsize from pitem where itemALIAS  = ?", strSKU);
            cmktName.CommandTimeout = 0;
            // A SKU alias with no matching row makes ExecuteScalar return null and ToString throw;
            // the brand alias plus size text is kept in the session for the export.
            string strSKUMeasurement = cmktName.ExecuteScalar().ToString();

            Session["skuMain"] = strSKUMeasurement;

            cmktName = BuildCommand("select Brandalias +' ' + itemsize from pitem where itemALIAS  = ?", strYtdSKU);
            cmktName.CommandTimeout = 0;
            string strSKUOtherMeasurement = cmktName.ExecuteScalar().ToString();

            Session["skuOther"] = strSKUOtherMeasurement;


            cmktName = BuildCommand("select item from pitem where itemalias  = ?", strSKU);
            cmktName.CommandTimeout = 0;
            // Item name of the main SKU, used in the sales header text.
            string strMainSKUHeader = cmktName.ExecuteScalar().ToString();

            ds = new DataSet();

            OdbcDataAdapter oda = new OdbcDataAdapter();

            if (RecentReportParameter != "")
            {
                // Saved argument text from a recent report is appended as stored, since the branch
                // below wrote it as a quoted, comma-separated list.
                oda = new OdbcDataAdapter("EXEC SP_TalnerexLaunchingFlagExeSummary " + RecentReportParameter, con);
            }
            else
            {
                lblRecentCriteria.Text = "";

                // Stored text form of the same fourteen arguments plus the trailing 1, in the same
                // order as the parameterised call, so a replay passes the same values.
                execStmt = QuoteLiteral(strLoginId) + "," + QuoteLiteral(ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_"))) + "," + QuoteLiteral(strktName)
                        + "," + QuoteLiteral(ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_"))) + "," + QuoteLiteral(strSKU) + "," + QuoteLiteral(ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_"))) + "," + QuoteLiteral(strYtdSKU)
                        + "," + QuoteLiteral(txtTargetPer.Text) + "," + QuoteLiteral(txtFromDt.Text) + "," + QuoteLiteral(txtToDt.Text) + "," + QuoteLiteral(ddlBranch.SelectedValue.ToString())
                        + "," + QuoteLiteral(strMainBrand + "-0") + "," + QuoteLiteral(txtTargerFromDate.Text) + "," + QuoteLiteral(txtTargetToDate.Text) + ",1";

                // Readable name:value summary saved with the run; it shows list captions where
                // execStmt holds ids and aliases.
                execStmtCriteria = "BENCHMARK_BRAND:" + ddlBrand.SelectedItem.ToString() + ", SKU:" + ddlSku.SelectedItem.ToString() + ", YTDSKU:" + ddlYtdSku.SelectedItem.ToString() + ", TARGET_PERCENTAGE:" + txtTargetPer.Text + ", FROMDATE:" + txtFromDt.Text + ", TODATE:" + txtToDt.Text + ", BRANCH:" + ddlBranch.SelectedValue.ToString() 
                    + ", BRAND:" + strMainBrand + ", TARGETFROMDATE:" + txtTargerFromDate.Text + ", TARGETTODATE:" + txtTargetToDate.Text;

                Session["ProcedureName"] = "SP_TalnerexLaunchingFlagExeSummary";

                string strReportFavSubMenu = Session["SubMenu"].ToString();

                // Records the run in the recent-report store, keyed by procedure name and
                // sub-menu, before the procedure runs.
                dmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strReportFavSubMenu, execStmt, execStmtCriteria, "");

                // Fourteen markers are filled in order by the fourteen values; the last argument
                // is the constant 1.
                oda = new OdbcDataAdapter(BuildCommand("EXEC SP_TalnerexLaunchingFlagExeSummary ?,?,?,?,?,?,?,?,?,?,?,?,?,?,1",
                     strLoginId, ddlBrand.SelectedValue.ToString().Substring(0, ddlBrand.SelectedValue.ToString().IndexOf("_")), strktName,
                     ddlSku.SelectedValue.ToString().Substring(0, ddlSku.SelectedValue.ToString().IndexOf("_")), strSKU, ddlYtdSku.SelectedValue.ToString().Substring(0, ddlYtdSku.SelectedValue.ToString().IndexOf("_")), strYtdSKU,
                     txtTargetPer.Text, txtFromDt.Text, txtToDt.Text, ddlBranch.SelectedValue.ToString(),
                     strMainBrand + "-0", txtTargerFromDate.Text, txtTargetToDate.Text));
            }
            oda.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC SP_TalnerexLaunching ";
            oda.Fill(ds);
            Session["ds"] = ds;

            // The exporter and the session receive the column count minus 19; with 25 result
            // columns, that is 6.
            int intColumns = ds.Tables[0].Columns.Count;

            if (RecentReportParameter != "")
            {
                // The replay path does not read the date boxes and passes fixed header fragments
                // and blank measurement texts to the exporter.
                fileName = (string)(Session["UserName"]) + "_NewBrandLaunching_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; ;            
                
                // exp.filepath is set before rendering, and the mapped path is kept in the session
                // for btnExportToExcel_Click.
                exp.filepath = Server.MapPath(fileName);
                Session["fileName"] = Server.MapPath(fileName);

                abc = exp.Export_Master_ExcelProductLaunchingHtml((string)Session["CompName"], "", "", "", "", ds, true, true, "  -", "  Actual Seconsary Sale -", intColumns - 19, 1, " ", " ", " ", " ");

                Session["strMainSKUAlias"] = strSKU;
                Session["strBrandAlias"] = strktName + " -";
                Session["strMainSKUAliasHeader"] = strMainSKUHeader + " Actual Seconsary Sale -";
                Session["intColumns"] = intColumns - 19;
                Session["strMainBrandAlias"] = strMainBrand;
                Session["strYTDSKUAlias"] = strYtdSKU;
            }
            else
            {
                // Header years come from Convert.ToDateTime on the text boxes; a target of
                // 01-Aug-2010 to 31-Jul-2011 gives the suffix 2010-2011.
                DateTime fdate = Convert.ToDateTime(txtFromDt.Text);
                DateTime tdate = Convert.ToDateTime(txtToDt.Text);

                DateTime ftargetdate = Convert.ToDateTime(txtTargerFromDate.Text);
                DateTime ttargetdate = Convert.ToDateTime(txtTargetToDate.Text);

                fileName = (string)(Session["UserName"]) + "_NewBrandLaunching_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                exp.filepath = Server.MapPath(fileName);
                Session["fileName"] = Server.MapPath(fileName);
                abc = exp.Export_Master_ExcelProductLaunchingHtml((string)Session["CompName"], "", "", "", "", ds, true, true,
                        strktName + " " + ftargetdate.Year.ToString() + "-" + ttargetdate.Year.ToString(), strMainSKUHeader + " Actual Seconsary Sale " + fdate.Year.ToString() + "-" + tdate.Year.ToString(), intColumns - 19, 1, strSKUMeasurement, strSKUOtherMeasurement, strSKU, strYtdSKU);

                // These session values are the ones btnExportToExcel_Click reads, so both branches
                // set all of them.
                Session["strMainSKUAlias"] = strSKU;
                Session["strBrandAlias"] = strktName + " " + ftargetdate.Year.ToString() + "-" + ttargetdate.Year.ToString();
                Session["strMainSKUAliasHeader"] = strMainSKUHeader + " Actual Seconsary Sale " + fdate.Year.ToString() + "-" + tdate.Year.ToString();
                Session["intColumns"] = intColumns - 19;
                Session["strMainBrandAlias"] = strMainBrand;
                Session["strYTDSKUAlias"] = strYtdSKU;
                
            }
            lblDataGrid.Text = abc;

            // The export and favourite buttons are turned on after a run, since both rely on the
            // session values set above.
            btnExportToExcel.Visible = true;

            btnAddFavourite.Enabled = true;

            con.Close();
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :btnGenerate ", oexp.ToString());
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

            // Everything here comes from the session written by btnGenerate_Click; a missing
            // intColumns or fileName entry makes the casts and ToString calls fail.
            exp.filepath = Session["fileName"].ToString();
            abc = exp.Export_Master_ExcelProductLaunching((string)Session["CompName"], "New Brand Launching Report", "", "", "", (DataSet)Session["ds"], true, true, (string)Session["strBrandAlias"], (string)Session["strMainSKUAliasHeader"], (int)Session["intColumns"], 1, Session["skuMain"].ToString(), Session["skuOther"].ToString(), Session["strMainSKUAlias"].ToString(), Session["strYTDSKUAlias"].ToString());

            // IsExcel must hold text that Convert.ToBoolean accepts, such as True or False.
            if (Convert.ToBoolean(Session["IsExcel"].ToString()))
            {
                dmGen.SaveAsExcel(Session["fileName"].ToString());
            }
            // The window opens only the file name after the last backslash of the mapped path, so
            // the file is looked up relative to the page.
            string s = "<script language=JavaScript>window.open('" + Session["fileName"].ToString().Substring(Session["fileName"].ToString().LastIndexOf("\\") + 1) + "');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
            }

            con.Close();
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ProductLaunchingReport.aspx.cs :btnExportToExcel ", oexp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #endregion

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string Url;
        string script;

        ControlId = "519";

        // Joins the brand, SKU and YTD SKU values, target percentage, sales dates, branch, the
        // main brand alias from the session and the target dates with underscores, ending with 1.
        fvClause = ddlBrand.SelectedValue.ToString() + "_" + ddlSku.SelectedValue.ToString() + "_" + ddlYtdSku.SelectedValue.ToString() + "_" + txtTargetPer.Text + "_" + txtFromDt.Text + "_" + txtToDt.Text + "_" + ddlBranch.SelectedValue.ToString() + "_" + Session["strMainBrandAlias"] + "_" + txtTargerFromDate.Text + "_" + txtTargetToDate.Text + "_1";

        // The joined selection is URL-encoded so its underscores, dashes and spaces arrive as one
        // query value.
        Url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=&ID=";

        // The popup is opened blank and then pointed at the favourites page; the script is written
        // straight into the response.
        script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + Url + "\";mywin.focus();</script>";

        Response.Write(script);
    }
}
