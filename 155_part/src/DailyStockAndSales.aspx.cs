/*
 * Builds a daily stock and sales report for one distributor over a date range, optionally narrowed
 * to selected brands and item sizes. On first load it fills the distributor, item size and brand
 * lists. When a DisplayRecent query value is present, it also reads a saved report record, splits
 * its parameter string into fields and runs the generate handler at once. Generating either
 * replays those saved fields or reads the form, records the run as a recent report, executes the
 * stored procedure over ODBC and keeps the resulting DataSet in session. Export reads that session
 * DataSet and add-favourite reads the id lists generation put in ViewState, so both rely on an
 * earlier generate.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class DailyStockAndSales : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    CDistributorItemLink dist = new CDistributorItemLink();
    Export exp = new Export();

    string fvClause = "";
    string ControlId = "";
    OdbcConnection conn;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Comma-separated, single-quoted ids of the ticked items, e.g. 'B1','B2'; these exact strings
    /// go to the procedure and into the saved recent-report parameter.
    /// </summary>
    string strBrandid, strItemsizeid;
    /// <summary>
    /// The id lists wrapped in double quotes, or '' when nothing is ticked; only stored in
    /// ViewState for the add-favourite handler.
    /// </summary>
    string quotedBrandIds, quotedItemSizeIds;
    DateTime dtFromDate, dtToDate;
    /// <summary>
    /// Set only by the DisplayRecent replay in Page_Load; a non-empty value makes btnGenerate_Click
    /// use the saved values instead of the form.
    /// </summary>
    string RecentReportParameter = "";
    string strRecentBrand = "";
    string strRecentItemSize = "";
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself in the browser and then posts back through the generated
        // reference, because a disabled button would not submit on its own; this blocks a second
        // click while a request is running.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
        btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());

        if (!IsPostBack)
        {
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            lblBrand.Text = cmGen.getLabelName("BRAND");
            lblItemSize.Text = cmGen.getLabelName("ITEMSIZE");

            // Both dates default to today in dd-MMM-yyyy form, which btnGenerate_Click and
            // btnAddFavourite_Click later read back with DateTime.Parse; readonly stops typing
            // into the boxes.
            txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtFromDate.Attributes.Add("readonly", "readonly");
            txtToDate.Attributes.Add("readonly", "readonly");

            Session["ErrorPosition"] = "Before Select Distributor ";
            this.cmbDistributor.DataSource = dist.Fill("select distributormaster.id,usermaster.name from usermaster,distributormaster where distributormaster.userid=usermaster.id order by usermaster.name");
            cmbDistributor.DataTextField = "name";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            // The placeholder is the label text minus its last two characters, e.g. a label
            // "Distributor :" gives "Select Distributor"; btnGenerate_Click rebuilds the same
            // string to detect that no distributor was chosen.
            cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            // Item sizes and brands show Name but carry alias as value, and the alias is what
            // reaches the procedure parameters.
            lstItem.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "subgroupmaster where groupid='itemsize' order by name");
            lstItem.DataTextField = "Name";
            lstItem.DataValueField = "alias";
            lstItem.DataBind();

            ChkBrand.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "subgroupmaster where groupid='brand' order by name");
            ChkBrand.DataTextField = "Name";
            ChkBrand.DataValueField = "alias";
            ChkBrand.DataBind();


            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // Only the text after the last underscore is used as the record key, e.g. "abc_25"
                // looks up "25".
                OdbcDataReader rdr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (rdr.Read())
                {
                    lblRecentCriteria.Text = rdr["criteria"].ToString();
                    RecentReportParameter = rdr["parameter"].ToString();
                    // The saved parameter has the form written by btnGenerate_Click, e.g.
                    // "'f','t','D1'_'B1','B2'_'S1'": item size becomes 'S1', brand becomes
                    // 'B1','B2', and the parameter keeps "'f','t','D1'". The split relies on
                    // underscores appearing only as the two separators; with several rows the last
                    // one wins.
                    strRecentItemSize = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                    string strtemp = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                    strRecentBrand = strtemp.Substring(strtemp.LastIndexOf('_') + 1);
                    RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.IndexOf('_'));
                }
                rdr.Close();
                // Calls the generate handler directly so the report runs with the fields just
                // filled; these fields live only for this request and would be empty on a later
                // postback.
                btnGenerate_Click(sender, e);

            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        string strSP = "";
        DataSet ds = new DataSet();
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcDataAdapter myda = new OdbcDataAdapter();

        try
        {

            conn.Open();

            if (RecentReportParameter != "")
            {
                // Strips spaces and the outer single quotes, then splits on "','", so
                // "'f','t','D1'" gives f, t and D1 for the first three parameters.
                string[] recentValues = RecentReportParameter.Trim().Trim('\'').Split(new string[] { "','" }, StringSplitOptions.None);
                strSP = "EXEC [prDailyStockAndSales] ?,?,?,?,?";
                myda = new OdbcDataAdapter(strSP, conn);
                myda.SelectCommand.Parameters.AddWithValue("@FromDate", recentValues[0]);
                myda.SelectCommand.Parameters.AddWithValue("@ToDate", recentValues[1]);
                myda.SelectCommand.Parameters.AddWithValue("@Distributor", recentValues[2]);
                // Brand and item size are passed exactly as stored, quotes and commas included,
                // matching what a fresh run sends.
                myda.SelectCommand.Parameters.AddWithValue("@Brand", strRecentBrand ?? "");
                myda.SelectCommand.Parameters.AddWithValue("@ItemSize", strRecentItemSize ?? "");

            }
            else
            {
                // If the placeholder is still selected, strSP stays empty, so nothing is filled or
                // bound below and only the error message shows.
                if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                {
                    strBrandid = "";
                    strItemsizeid = "";
                    string brandNames = "";
                    string itemSizeNames = "";

                    // Parse failures throw into the catch below, which logs them; the grid is left
                    // unchanged.
                    dtFromDate = DateTime.Parse(txtFromDate.Text);
                    dtToDate = DateTime.Parse(txtToDate.Text);


                    foreach (ListItem list in ChkBrand.Items)
                    {
                        if (list.Selected == true)
                        {
                            // Builds e.g. 'B1','B2', with a trailing comma that the check after
                            // both loops removes.
                            strBrandid = strBrandid + "'" + list.Value + "'" + ",";
                            brandNames = brandNames + list.Text + ",";
                        }
                    }

                    foreach (ListItem list in lstItem.Items)
                    {
                        if (list.Selected == true)
                        {
                            strItemsizeid = strItemsizeid + "'" + list.Value + "'" + ",";
                            itemSizeNames = itemSizeNames + list.Text + ",";
                        }
                    }
                    if (strBrandid != "")
                    {
                        strBrandid = strBrandid.Substring(0, strBrandid.Length - 1);
                    }
                    if (strItemsizeid != "")
                    {
                        strItemsizeid = strItemsizeid.Substring(0, strItemsizeid.Length - 1);
                    }

                    if (strBrandid == "")
                    {
                        // An empty selection becomes the two-character string '', otherwise the
                        // list is wrapped in double quotes, e.g. "'B1','B2'".
                        quotedBrandIds = "''";
                    }
                    else
                    {
                        quotedBrandIds = '"' + strBrandid + '"';
                    }

                    if (strItemsizeid == "")
                    {
                        quotedItemSizeIds = "''";
                    }
                    else
                    {
                        quotedItemSizeIds = '"' + strItemsizeid + '"';
                    }
                    lblRecentCriteria.Text = "";
                    ViewState["str1"] = quotedBrandIds;
                    ViewState["str2"] = quotedItemSizeIds;
                    // Layout that Page_Load splits on replay: dates and distributor quoted and
                    // comma-joined, then "_" brand ids, then "_" item size ids.
                    execStmt = "'" + dtFromDate.ToString("yyyy-MM-dd") + "','" + dtToDate.ToString("yyyy-MM-dd") + "','" + cmbDistributor.SelectedValue + "'_" + strBrandid + "_" + strItemsizeid;

                    // Readable criteria shown for the recent report; the name lists keep their
                    // trailing comma.
                    execStmtCriteria = "FROMDATE:" + dtFromDate.ToString("yyyy-MM-dd") + ", TODATE:" + dtToDate.ToString("yyyy-MM-dd") + ", DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString() + ", BRAND:" + brandNames + ", ITEMSIZE:" + itemSizeNames;
                    Session["ProcedureName"] = "prDailyStockAndSales";

                    // Throws when SubMenu is missing from session, and the catch then logs it
                    // without running the report.
                    string subMenu = Session["SubMenu"].ToString();

                    // The recent-report row is written before the procedure runs, so a run that
                    // later fails still leaves an entry.
                    cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");


                    strSP = "EXEC prDailyStockAndSales ?,?,?,?,?";

                    myda = new OdbcDataAdapter(strSP, conn);
                    myda.SelectCommand.Parameters.AddWithValue("@FromDate", dtFromDate.ToString("yyyy-MM-dd"));
                    myda.SelectCommand.Parameters.AddWithValue("@ToDate", dtToDate.ToString("yyyy-MM-dd"));
                    myda.SelectCommand.Parameters.AddWithValue("@Distributor", cmbDistributor.SelectedValue ?? "");
                    // Empty strings are sent when no brand or item size is ticked.
                    myda.SelectCommand.Parameters.AddWithValue("@Brand", strBrandid);
                    myda.SelectCommand.Parameters.AddWithValue("@ItemSize", strItemsizeid);

                }
                else
                {
                    lblErrorMessage.Text = "Please select valid Distributor.";
                }
            }
            if (strSP != "")
            {
                // A timeout of 0 lets the command wait without limit, since this report can run
                // long.
                myda.SelectCommand.CommandTimeout = 0;
                myda.Fill(ds);
                gvReportGrid.DataSource = ds;
                gvReportGrid.DataBind();
                // Kept in session for btnExportExcel_Click; the export and favourite buttons
                // become usable only after a successful fill.
                Session["ds"] = ds;
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and swallowed, so the page renders with the previous grid and
            // buttons.
            exp.WriteToLog("DailyStockAndSales.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();

            }
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {

        // Exports the DataSet from the last generate; the file name is user name plus a
        // yyyyMMMddhhmmss stamp, with hh on a 12-hour clock.
        DataSet ds = (DataSet)Session["ds"];
        string filename = (string)Session["UserName"] + "_DailyStockAndSale_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string strHTML = "";
        string strPath = string.Empty;

        // The file sits beside the page; any same-named file is deleted first because AppendText
        // would otherwise add to it.
        strPath = Server.MapPath(filename);
        if (System.IO.File.Exists(strPath))
        {
            System.IO.File.Delete(strPath);
        }
        StringWriter stringWriter = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);

        strHTML = exp.Export_Master_Excel((string)Session["CompName"], "Daily Stock And Sales", "Distributor :" + cmbDistributor.SelectedItem, "From Date :" + txtFromDate.Text + ", To Date :" + txtToDate.Text, "", ds, true, true);

        StreamWriter stwriter = File.AppendText(strPath);
        stwriter.WriteLine(strHTML);
        stwriter.Close();

        // Session IsExcel must be present and hold a boolean string; when true the HTML file is
        // passed to SaveAsExcel.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            cmGen.SaveAsExcel(strPath);
        }
        // Opens the written file by its relative name in a new browser window after the postback
        // renders.
        string strScript = "<script language=JavaScript>window.open('" + filename + "','DailyStockAndSale','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {

            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

        // Fixed value passed as ControlId to AddFavouriteReport.aspx.
        ControlId = "521";
        dtFromDate = DateTime.Parse(txtFromDate.Text);
        dtToDate = DateTime.Parse(txtToDate.Text);
        quotedBrandIds = (string)ViewState["str1"];
        quotedItemSizeIds = (string)ViewState["str2"];
        // Dates and distributor come from the current form, but the id lists come from ViewState
        // saved at the last generate, e.g. from_to_D1_"'B1'"_''; without an earlier generate those
        // parts are empty.
        fvClause = dtFromDate.ToString("yyyy-MM-dd") + "_" + dtToDate.ToString("yyyy-MM-dd") + "_" + cmbDistributor.SelectedValue + "_" + quotedBrandIds + "_" + quotedItemSizeIds;




        string strPath = "";
        // The selection is URL-encoded because it contains quotes.
        strPath = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=&selection=" + HttpUtility.UrlEncode(fvClause) + "&ReportHead=" + "" + "&ID=";

        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");";
        strScript += "mywin.location.href=\"" + strPath + "\";";
        strScript += "mywin.focus();";
        strScript += "</script>";

        // Response.Write emits the script ahead of the page markup, opening
        // AddFavouriteReport.aspx in a pop-up.
        Response.Write(strScript);

    }


}
