/*
 * Builds a launch report page. On first load it sets the date range from the first of the current
 * month to today and fills the brand dropdown and a checkbox list of users. If a DisplayRecent
 * query value is present, it restores a saved parameter string and runs the report straight away.
 * btnGo_Click builds an EXEC of the DSRLAUNCH_Report procedure, either from the restored
 * parameters or from the form, records new runs as recent reports, and renders the result into
 * lblReport through ConvertToTable. Export_Click writes that rendered HTML to a uniquely named
 * .xls file and opens it in a new browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data.Odbc;
using System.Text;
using System.IO;

public partial class DSRLaunchReport : System.Web.UI.Page
{
    private void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            DateTime t = DateTime.Today;

            // The day is not zero-padded: on day 7 of a month, From becomes "01-" plus the month
            // word plus the year, and To becomes "7-" plus the same month word and year.
            txtFromDt.Text = "01-" + Move.getMonthInWords(t.Month) + "-" + t.Year;
            txtToDt.Text = t.Day.ToString() + "-" + Move.getMonthInWords(t.Month) + "-" + t.Year;

            lblBrand.Text = dmGen.getLabelName("BRAND");

            // fillCombo must run before the recent-report replay below, because ConvertToTable
            // reads ddlBrand.SelectedItem and needs the dropdown to have items.
            fillCombo();
            //from recent report
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {

                // The recent-record key is the text after the last underscore of DisplayRecent, so
                // "abc_42" passes "42". A value with no underscore is passed whole, because
                // LastIndexOf returns -1 and Substring(0) keeps everything.
                OdbcDataReader dr = genObj.SearchRecentRecord(ConnectionString, Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                // If several rows come back, the values from the last row are the ones kept.
                while (dr.Read())
                {
                    lblRecentCriteria.Text = dr["criteria"].ToString();
                    RecentReportParameter = dr["parameter"].ToString();

                    str5TSM = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                    // This must come after the line above, because it shortens
                    // RecentReportParameter and would move the last underscore.
                    RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                }

                // RecentReportParameter is now non-empty, so btnGo_Click takes its replay branch
                // and does not record another recent report.
                btnGo_Click(sender, e);
            }
        }
    }



    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    GenClass genObj = new GenClass();

    /// <summary>
    /// This DataSet is reused for both combo queries; each call replaces it.
    /// </summary>
    DataSet dsBrand = new DataSet();

    /// <summary>
    /// Used here only to turn month numbers into words for the default dates.
    /// </summary>
    Report Move = new Report();
    DataSet ds = new DataSet();
    /// <summary>
    /// execStmt and execStmtCriteria are filled by btnGo_Click and stored with the recent report so
    /// the run can be replayed later.
    /// </summary>
    string execStmt = "";
    string execStmtCriteria = "";

    /// <summary>
    /// Empty means a normal run from the form; non-empty means a replay restored in Page_Load
    /// during the same request.
    /// </summary>
    string RecentReportParameter = "";

    string str5TSM = "";
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// Passed to every GenClass and DistributorClass call as the ODBC connection string.
    /// </summary>
    string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    protected override void OnInit(EventArgs e)
    {
        // Attaches Page_Load and the button handlers explicitly before base.OnInit runs.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }


    #region Fill Combos

    /// <summary>
    /// Fills ddlBrand with only the brands that appear in dsrlaunch. Fills chkTSM with only the
    /// users who have dsrlaunch rows and who are returned by fngetuserchildren for the session
    /// UserId.
    /// </summary>
    void fillCombo()				//To fill the dropdownbox
    {
        // These Session markers record where the page was when an error is reported; btnGo_Click
        // later overwrites ErrorPosition.
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {

            string selStmt;

            //Brand    
            selStmt = "select distinct  BrandID , Brand from pitem where brandid in (select brandid from dsrlaunch) order by Brand";

            dsBrand = genObj.FillCombo(ConnectionString, "Brand", selStmt);

            // The brand dropdown is bound only when the query returns rows, while chkTSM below is
            // bound unconditionally.
            if (dsBrand.Tables["Brand"].Rows.Count > 0)
            {
                ddlBrand.DataSource = dsBrand.Tables["Brand"];
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "BrandID";
                ddlBrand.DataBind();
            }

            selStmt = "select distinct usermaster.id,name from usermaster,dsrlaunch where usermaster.id = dsrlaunch.userid and userid in(select usercode from dbo.fngetuserchildren('" + (string)Session["UserId"] + "')) order by name" ;

            dsBrand = genObj.FillCombo(ConnectionString, "TSM", selStmt);

            chkTSM.DataSource = dsBrand.Tables["TSM"];
            chkTSM.DataTextField = "name";
            chkTSM.DataValueField = "id";
            chkTSM.DataBind();

        }
        catch (OdbcException Ex)
        {
            // Only OdbcException is caught and logged here; any other exception propagates to the
            // caller.
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", Ex.ToString());
        }
    }

    #endregion

    private void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            string strTSMIds = "";
            string strTSM = "";
           

            // Selected users are collected as quoted ids and as names. For example, ids u1 and u2
            // named A and B give "'u1','u2'," and "A,B," before the trailing comma is trimmed.
            foreach (ListItem l in chkTSM.Items)
            {
                if (l.Selected)
                {
                    strTSMIds = strTSMIds + "'" + l.Value + "',";
                    strTSM = strTSM + l.Text + ",";
                    
                }
            }
            if (strTSMIds != "")
            {
                // The trailing comma is removed only when at least one user was selected.
                strTSMIds = strTSMIds.Substring(0, strTSMIds.Length - 1);
                strTSM = strTSM.Substring(0, strTSM.Length - 1);
                
            }

            String strProcName;
            // This is the procedure's fourth argument: '' when no user is selected, otherwise the
            // id list wrapped in double quotes, such as "'u1','u2'". With SET QUOTED_IDENTIFIER
            // OFF, the double-quoted text is read as one string literal, so the inner single
            // quotes survive.
            if (strTSMIds == "")
            {
                strProcName = "''";
            }
            else
            {
                strProcName = '"' + strTSMIds + '"';
            }
            string strSelStmt = "";
            //from recent report
            if (RecentReportParameter != "")
            {

                strSelStmt = "SET QUOTED_IDENTIFIER OFF EXEC [DSRLAUNCH_Report] " + RecentReportParameter + "," + '"' + str5TSM + '"';
            }
            else//from normal report 
            {
                // Single quotes are doubled so each value fits inside a single-quoted SQL literal.
                string strFromDt = txtFromDt.Text.Replace("'", "''");
                string strToDt = txtToDt.Text.Replace("'", "''");
                string strBrand = ddlBrand.SelectedItem.Value.Replace("'", "''");

                //clear search criteria if search by normal
                lblRecentCriteria.Text = "";
                // The saved layout is the quoted from, to and brand values, an underscore, then
                // the raw id list. Page_Load splits at the last underscore to recover the two
                // parts.
                execStmt = "'" + strFromDt + "','" + strToDt + "','" + strBrand + "'_" + strTSMIds;

                execStmtCriteria = "FROMDATE:" + txtFromDt.Text + ", TODATE:" + txtToDt.Text + ", BRAND:" + ddlBrand.SelectedItem.Value + ", TSM:" + strTSM ;

                //Recent Report
                Session["ProcedureName"] = "DSRLAUNCH_Report";
                // Session["SubMenu"] must already be set, or ToString throws here.
                String strHeading = Session["SubMenu"].ToString();
                // Stores the run for later replay, with the procedure name and heading joined by
                // an underscore, the parameter string execStmt and the readable criteria.
                genObj.InsertRecentReport(ConnectionString, (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strHeading, execStmt, execStmtCriteria, "");


                strSelStmt = "SET QUOTED_IDENTIFIER OFF EXEC [DSRLAUNCH_Report] '" + strFromDt + "','" + strToDt + "','" + strBrand + "'," + strProcName;
            }
            Session["ErrorPosition"] = "Before Search";
            // ConvertToTable expects this DataSet to hold two tables: the user summary and the
            // item details.
            ds = dmDistributor.Search(ConnectionString, strSelStmt);
            lblReport.Text = ConvertToTable(ds);

            // Export is shown only after a run finishes; btnReset_Click hides it again.
            Export.Visible = true;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", Ex.ToString());
        }
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        // Only the output is cleared; the filter controls keep their current values.
        Export.Visible = false;
        lblReport.Text = "";
    }

    private void Export_Click(object sender, EventArgs e)
    {
        string strPath = "";
        // Format "N" gives 32 hex digits without hyphens, so each export gets its own file name
        // next to the page.
        string strFileName = "DSRLAUNCHREPORT_" + Guid.NewGuid().ToString("N") + ".xls";
        strPath = Server.MapPath(strFileName);
        if (File.Exists(strPath))
        {
            File.Delete(strPath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        string strReport = "";
        strReport = lblReport.Text;
        // AppendText creates the file, since the line above deleted any earlier copy.
        StreamWriter sw = File.AppendText(strPath);
        sw.WriteLine(strReport);
        sw.Close();
        // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as "True" or
        // "False".
        bool blMailOrExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (blMailOrExcel)
        {
            dmGen.SaveAsExcel(strPath);
        }

        // The browser opens the exported file in a window named DSRLAUNCHREPORT; the
        // "clientScript" key keeps the script registered only once per response.
        string newWin = "<script language=JavaScript>window.open('" + strFileName + "','" + "DSRLAUNCHREPORT" + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", newWin);
        }
    }

    /// <summary>
    /// Expects Tables[0] to hold one row per user, with the id in column 0, the name in 1, planned
    /// outlets in 3 and actual outlets in 4. Expects Tables[1] to hold item rows with column
    /// userid, the item text in 1, planned volume in 2 and actual volume in 3. Each user gets a
    /// name row, a header row, one row per item, then a Total row.
    /// </summary>
    public string ConvertToTable(DataSet ds)
    {
        StringBuilder sb = null;
        float Planned = 0, Actual = 0;
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            sb.Append("<table>");
            sb.Append("<tr><TD></TD></tr>");
            sb.Append("</table>");

            sb.Append("<table border=\"1\" bordercolor = \"#C6C6C6\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\">");
            // First line
           
            sb.Append("<tr style=\"color:#03668D;background-color:#FFF;font-weight:bold;text-align:center;font-size: 10px;\"><TD align=center colspan=8 style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=center;\"> DSRLaunch Report");
            sb.Append("</TD></tr>");

            // The date and product header text comes from the current form controls.
            sb.Append("<tr align=left><TD align=left colspan=8 style=\"background-color:#FFF;font-size:8pt;\"> Date :" + txtFromDt.Text + "&nbsp;To&nbsp;" + txtToDt.Text + "</FONT>");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD align=left colspan=8 style=\"background-color:#FFF;font-size:8pt;\"> PRODUCT :" + ddlBrand.SelectedItem.Text + "</FONT>");
            sb.Append("</TD></tr>");

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Volume totals are reset for each user.
                Planned = 0;
                Actual = 0;
                sb.Append("<tr><TD align=left colspan=8 style=\"background-color:#FFF;font-size:8pt;\"> User :" + ds.Tables[0].Rows[i][1].ToString() + "</FONT>");
                sb.Append("</TD></tr>");
                sb.Append("<tr style=\"color:#FFF;font-weight:bold;text-align:left;font-size: 10px;\">");
                sb.Append("<td width ='100px' style=\"font-family:Verdana, Arial, Helvetica,sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> O/L Planned </td>");
                sb.Append("<td width ='100px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> O/L Actual </td>");
                sb.Append("<td width ='70px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> %ACH </td>");
                sb.Append("<td width ='140px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> Vol Planned for size </td>");
                sb.Append("<td width ='70px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> Qty </td>");
                sb.Append("<td width ='120px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> Vol Actual for size </td>");
                sb.Append("<td width ='70px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> Qty </td>");
                sb.Append("<td width ='70px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;\"> %ACH </td>");
                sb.Append("</tr>");

                DataTable dt = ds.Tables[1];
                
                string expression;
                // DataTable.Select picks out the Tables[1] rows whose userid matches this user's
                // id from column 0.
                expression = "userid = " + ds.Tables[0].Rows[i][0].ToString();

                DataRow[] foundRows;

                // Use the Select method to find all rows matching the filter.
                foundRows = dt.Select(expression);
                // The first three cells must span every item row plus the Total row; for example,
                // 2 items give rowspan=3.
                int counter = foundRows.Length + 1;

                sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                sb.Append("<td align=center valign=middle rowspan=" + counter + ">" + ds.Tables[0].Rows[i][3].ToString() + "</td>");
                sb.Append("<td align=center valign=middle rowspan=" + counter + ">" + ds.Tables[0].Rows[i][4].ToString() + "</td>");
                // The outlet %ACH cell is left blank when planned outlets are zero. Otherwise it
                // is actual divided by planned times 100, rounded to 2 places, so 30 of 40 gives
                // 75.
                if (Convert.ToDecimal(ds.Tables[0].Rows[i][3]) == 0)
                {
                    sb.Append("<td align=center valign=middle rowspan=" + counter + "> &nbsp; </td>");
                }
                else
                {
                    sb.Append("<td align=center valign=middle rowspan=" + counter + ">" + Math.Round(Convert.ToDecimal(ds.Tables[0].Rows[i][4]) / Convert.ToDecimal(ds.Tables[0].Rows[i][3]) * 100, 2) + "</td>");
                }

                //Populate Item Details
                for (int j = 0; j < foundRows.Length; j++)
                {
                    
                    sb.Append("<td align=left>" + foundRows[j][1].ToString() + "</td>");
                    sb.Append("<td align=right>" + foundRows[j][2] + "&nbsp; </td>");

                    sb.Append("<td align=left>" + foundRows[j][1].ToString() + "</td>");
                    sb.Append("<td align=right>" + foundRows[j][3] + "&nbsp; </td>");

                    // If planned or actual volume is empty, %ACH is blank and the row is left out
                    // of the totals. Planned 200 with actual 150 gives 75.
                    if (foundRows[j][2].ToString() == "" || foundRows[j][3].ToString() == "")
                    {
                        sb.Append("<td align=right> &nbsp; </td>");
                    }
                    else
                    {
                        sb.Append("<td align=right>" + Math.Round(Convert.ToDecimal(foundRows[j][3]) / Convert.ToDecimal(foundRows[j][2]) * 100, 2) + "</td>");
                        Planned = (float)(Planned + Convert.ToDouble(foundRows[j][2]));
                        Actual = (float)(Actual + Convert.ToDouble(foundRows[j][3]));
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                }

                sb.Append("<td align=left>Total </td>");
                // Format "#.00" prints 12.5 as "12.50" and 0 as ".00".
                sb.Append("<td align=right>" + Planned.ToString("#.00") + "</td>");
                sb.Append("<td align=left>&nbsp; </td>");
                sb.Append("<td align=right>" + Actual.ToString("#.00") + "</td>");
                // Total %ACH comes from the float sums; for example, 150 of 200 gives 75.
                sb.Append("<td align=right>" + Math.Round((Actual / Planned) * 100, 2) + "</td>");
                sb.Append("</tr>");
            }
            sb.Append("</table>");

            // Marks in Session that rendering reached the end.
            HttpContext.Current.Session["ErrorPosition"] = "DSR LAUNCH, ConvertToTable, End";
        }
        catch (OdbcException Ex)
        {
            // Only ODBC exceptions are caught; the HTML built up to that point is still returned.
            exp.WriteToLog("DSRLaunch ConvertToTable()", Ex.ToString());
        }
        return sb.ToString();
    }
}
