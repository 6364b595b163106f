/*
 * Builds a launch-performance report for a chosen brand, date range and set of users, either from
 * the form or by replaying a saved recent-report entry. Page_Load fills the brand dropdown and the
 * user checkbox list through fillCombo. When a DisplayRecent key is in the query string, it loads
 * the saved parameter string into RecentReportParameter and str5TSM and then calls btnGo_Click
 * itself. btnGo_Click runs DSRLAUNCH_Report with four positional ODBC parameters, and
 * ConvertToTable turns its two result tables into HTML in lblReport. Export_Click writes that same
 * HTML to a new .xls file and opens it in a browser window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;

public class DSRLaunchReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblFromDt;
    protected ScriptManager Scriptmanager2;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblToDt;
    protected TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label Label1;
    protected CheckBoxList chkTSM;
    protected HtmlGenericControl Div2;
    protected Label lblBrand;
    protected DropDownList ddlBrand;
    protected Button btnGo;
    protected Button btnReset;
    protected Button Export;
    protected Label lblRecentCriteria;
    protected Label lblReport;
    protected HtmlGenericControl DIV1;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    GenClass genObj = new GenClass();
    DataSet dsBrand = new DataSet();
    Report Move = new Report();
    DataSet ds = new DataSet();
    String execStmt = "";
    String execStmtCriteria = "";
    /// <summary>
    /// Holds the quoted from, to and brand part of a replayed recent report. It is only set during
    /// the Page_Load that sees DisplayRecent, so on ordinary button postbacks it is empty and
    /// btnGo_Click takes the form branch.
    /// </summary>
    String RecentReportParameter = "";
    /// <summary>
    /// The TSM list split off the end of the saved parameter, already in the quoted, comma-joined
    /// form that btnGo_Click builds, such as '5','9'.
    /// </summary>
    String str5TSM = "";
    private string strLoginId;
    private string strAreaId;
    DateTime t;
    private void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {

            t = System.DateTime.Today;


            // The From date is the first of the current month and the To date is today, in
            // day-month text-year form; the To day is not zero padded, so the seventh prints as 7.
            txtFromDt.Text = "01-" + Move.getMonthInWords(t.Month) + "-" + t.Year.ToString();
            txtToDt.Text = t.Day.ToString() + "-" + Move.getMonthInWords(t.Month) + "-" + t.Year.ToString();
            lblBrand.Text = dmGen.getLabelName("BRAND");


            // fillCombo must run before the replay below, because btnGo_Click only restores the
            // saved brand if it is found among the items bound here.
            fillCombo();
            if ((Request.QueryString["DisplayRecent"] != null) && (Request.QueryString["DisplayRecent"].ToString() != ""))
            {
                // The record key is whatever follows the last '_' in the DisplayRecent value; with
                // no '_' the whole value is used, since LastIndexOf returns -1 and Substring then
                // starts at 0.
                OdbcDataReader dr = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (dr.Read())
                {

                    lblRecentCriteria.Text = dr["criteria"].ToString();
                    RecentReportParameter = dr["parameter"].ToString();

                    // Each row read overwrites the previous one, so only the last matching record
                    // takes effect. The parameter is split at its last '_', the layout btnGo_Click
                    // saves: for 'F','T','B'_'5','9' the TSM part becomes '5','9' and the rest
                    // 'F','T','B'.
                    str5TSM = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);

                    RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));

                }
                dr.Close();
                // Running the search directly renders the replayed report on first load without a
                // button click.
                btnGo_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Walks an XML subtree depth first and adds every non-null node Value to lbNodes in document
    /// order. Element nodes recurse into each child with intLevel one higher. Text and other
    /// value-bearing nodes supply the entries, while elements have a null Value and add nothing
    /// themselves.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string pad = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string strNODENAME = xnod.Value;
            if (strNODENAME != null)
            {
                lbNodes.Items.Add(strNODENAME);
            }
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap nlMap = xnod.Attributes;
            foreach (XmlNode n in nlMap)
            {

            }
            if (xnod.HasChildNodes)                       // if children
            {
                for (XmlNode n = xnod.FirstChild; n != null; n = n.NextSibling)
                {            // recursive call
                    AddWithChildren(n, intLevel + 1);
                }

            }
        }
    }

    #region "Web Form Designer generated code"

    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    private void fillCombo()
    {
        // These session entries are breadcrumbs for error reporting; an ODBC failure here is only
        // logged, so the lists stay unbound and the page still loads.
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            // Only brands that have rows in dsrlaunch are offered; if none come back, the dropdown
            // is left unbound.
            string strSql = ("select distinct  BrandID , Brand" + " from pitem where brandid in (select brandid from dsrlaunch) order by Brand");

            dsBrand = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strSql);
            if (dsBrand.Tables["Brand"].Rows.Count > 0)
            {
                ddlBrand.DataSource = dsBrand.Tables["Brand"];
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "BrandID";
                ddlBrand.DataBind();
            }

            // Offers only users who have dsrlaunch rows and are returned by fngetuserchildren for
            // the session UserId. Apostrophes in that id are doubled so it stays a single SQL
            // string literal.
            strSql = @"select distinct usermaster.id,name from usermaster,dsrlaunch where usermaster.id = dsrlaunch.userid and userid in(select usercode from dbo.fngetuserchildren('" + ((string)Session["UserId"] ?? "").Replace("'", "''") + @"')) order by name";
            dsBrand = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "TSM", strSql);
            chkTSM.DataSource = dsBrand.Tables["TSM"];
            chkTSM.DataTextField = "name";
            chkTSM.DataValueField = "id";
            chkTSM.DataBind();




        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    private void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            String strSel = "", strLbl = "";
            // Each checked user becomes a quoted value with doubled apostrophes plus a trailing
            // comma, and its display name is collected alongside for the criteria text.
            foreach (ListItem li5Bowler in chkTSM.Items)
            {
                if (li5Bowler.Selected)
                {
                    strSel += "'" + li5Bowler.Value.Replace("'", "''") + "',";
                    strLbl = strLbl + li5Bowler.Text + ",";
                }
            }
            // The final comma is trimmed only when something was checked. With users 5 and 9
            // checked, strSel ends as '5','9'; with none checked, both strings stay empty.
            if (strSel != "")
            {
                strSel = strSel.Substring(0, strSel.Length - 1);
                strLbl = strLbl.Substring(0, strLbl.Length - 1);
            }

            string fromDate, toDate, brand, tsm;

            {

                // In the replay branch, the saved values drive the search and are copied back into
                // the form, so ConvertToTable prints the replayed dates. The brand is selected
                // only if it is still among the bound items; otherwise the current selection stays
                // and appears in the report heading.
                if (RecentReportParameter != "")
                {
                    string[] recent = SplitQuotedValues(RecentReportParameter);
                    fromDate = recent.Length > 0 ? recent[0] : "";
                    toDate = recent.Length > 1 ? recent[1] : "";
                    brand = recent.Length > 2 ? recent[2] : "";
                    tsm = str5TSM;
                    txtFromDt.Text = fromDate;
                    txtToDt.Text = toDate;
                    if (ddlBrand.Items.FindByValue(brand) != null)
                    {
                        ddlBrand.SelectedValue = brand;
                    }
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // The saved parameter joins the three quoted form values and the TSM list with
                    // '_', the layout Page_Load splits apart again on the last '_'.
                    execStmt = "'" + txtFromDt.Text.Replace("'", "''") + @"','" + txtToDt.Text.Replace("'", "''") + @"','" + ddlBrand.SelectedItem.Value.Replace("'", "''") + "'_" + strSel;
                    execStmtCriteria = "FROMDATE:" + txtFromDt.Text + ", TODATE:" + txtToDt.Text + ", BRAND:" + ddlBrand.SelectedItem.Value + ", TSM:" + strLbl;
                    //To save name in Recent Reports
                    Session["ProcedureName"] = "DSRLAUNCH_Report";
                    string pageName = Session["SubMenu"].ToString();
                    // Records this run as a recent report under the page heading, with the
                    // procedure name and SubMenu joined by '_', the parameter string and the
                    // readable criteria. Session SubMenu must be set, or the ToString above fails
                    // before the insert.
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], ((string)Session["UserId"]), DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + pageName, execStmt, execStmtCriteria, "");
                    fromDate = txtFromDt.Text;
                    toDate = txtToDt.Text;
                    brand = ddlBrand.SelectedItem.Value;
                    tsm = strSel;
                }

                Session["ErrorPosition"] = "Before Search";

                ds = new DataSet();
                using (OdbcConnection searchConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                {
                    // ODBC binds ? markers by position, not by name, so the four parameters must
                    // be added in the order from, to, brand, TSM. The TSM value is passed as the
                    // whole quoted list.
                    OdbcDataAdapter da = new OdbcDataAdapter("EXEC [DSRLAUNCH_Report] ?,?,?,?", searchConn);
                    da.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
                    da.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
                    da.SelectCommand.Parameters.AddWithValue("@Brand", brand);
                    da.SelectCommand.Parameters.AddWithValue("@TSM", tsm);
                    da.Fill(ds);
                }

                // The report HTML is kept in lblReport, which Export_Click later writes to the
                // file.
                lblReport.Text = ConvertToTable(ds);
                Export.Visible = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    /// <summary>
    /// Splits a list of single-quoted values into their contents, undoing the doubling of
    /// apostrophes, and skips characters between values such as commas. For 'a''b','c' the result
    /// is a'b and c. An empty pair '' gives an empty string, a value with no closing quote runs to
    /// the end of the input, and an empty input gives an empty array.
    /// </summary>
    private static string[] SplitQuotedValues(string list)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < list.Length)
        {
            if (list[i] != '\'')
            {
                i++;
                continue;
            }
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            i++;
            while (i < list.Length)
            {
                if (list[i] == '\'')
                {
                    // Two quotes in a row inside a value stand for one literal apostrophe; a
                    // single quote closes the value.
                    if (i + 1 < list.Length && list[i + 1] == '\'')
                    {
                        value.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                value.Append(list[i]);
                i++;
            }
            values.Add(value.ToString());
        }
        return values.ToArray();
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        Export.Visible = false;
        lblReport.Text = "";
    }

    private void Export_Click(object sender, EventArgs e)
    {
        string strTemp = "";
        string strFileName = string.Empty;
        string newLocation = string.Empty;
        // A new GUID in N form (32 hex digits, no dashes) gives each export its own name. MapPath
        // places the file in the page's own folder, so the window opened below can fetch it by the
        // same relative name.
        strFileName = "DSRLAUNCHREPORT_" + Guid.NewGuid().ToString("N") + ".xls";
        newLocation = Server.MapPath(strFileName);
        if (System.IO.File.Exists(newLocation))
        {
            System.IO.File.Delete(newLocation);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strTemp = lblReport.Text;

        // The file holds the report HTML exactly as last rendered into lblReport, under an .xls
        // extension.
        System.IO.StreamWriter sw = System.IO.File.AppendText(newLocation);
        sw.WriteLine(strTemp);
        sw.Close();

        // A missing IsExcel session value converts to false, leaving the HTML file as written;
        // only when true is the file passed to SaveAsExcel.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"]);
        if (IsExcel)
        {
            dmGen.SaveAsExcel(newLocation);
        }
        String strTemp1 = "<script language=JavaScript>window.open('" + strFileName + "','DSRLAUNCHREPORT','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered once under the key clientScript and runs when the response
        // loads, opening the new file in a window named DSRLAUNCHREPORT.
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strTemp1);
        }
    }
    /// <summary>
    /// Renders the procedure's results as one HTML table. Tables[0] holds one summary row per user
    /// (column 0 id, 1 name, 3 outlets planned, 4 outlets actual), and Tables[1] holds detail rows
    /// matched by userid (column 1 size label, 2 planned, 3 actual). The heading repeats the dates
    /// and brand text from the form controls. Only ODBC errors are caught and logged.
    /// </summary>
    public string ConvertToTable(DataSet ds)
    {
        System.Text.StringBuilder builder = null;
        float totalOLPlan = 0, totalOLActual = 0;
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            builder = new System.Text.StringBuilder();
            builder.Append("<table>");
            builder.Append("<tr><TD></TD></tr>");
            builder.Append("</table>");



            builder.Append(@"<table border=""1"" bordercolor = ""#C6C6C6"" cellspacing=""0"" cellpadding=""3"" style=""font-family: Verdana, Arial, Helvetica, sans-serif;"">");
            builder.Append(@"<tr style=""color:#03668D;background-color:#FFF;font-weight:bold;text-align:center;font-size: 10px;""><TD align=center colspan=8 style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=center;""> DSRLaunch Report");
            builder.Append("</TD></tr>");



            builder.Append("<tr align=left><TD align=left colspan=8 style=\"background-color:#FFF;font-size:8pt;\"> Date :" + txtFromDt.Text + "&nbsp;To&nbsp;" + txtToDt.Text + "</FONT>");
            builder.Append("</TD></tr>");

            builder.Append(@"<tr><TD align=left colspan=8 style=""background-color:#FFF;font-size:8pt;""> PRODUCT :" + ddlBrand.SelectedItem.Text + "</FONT>");
            builder.Append("</TD></tr>");

            // The totals are reset for each user, so each Total row covers only that user's detail
            // rows.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                totalOLPlan = 0;
                totalOLActual = 0;
                builder.Append(@"<tr><TD align=left colspan=8 style=""background-color:#FFF;font-size:8pt;""> User :" + ds.Tables[0].Rows[i][1].ToString() + "</FONT>");
                builder.Append("</TD></tr>");
                builder.Append(@"<tr style=""color:#FFF;font-weight:bold;text-align:left;font-size: 10px;"">");
                builder.Append(@"<td width ='100px' style=""font-family:Verdana, Arial, Helvetica,sans-serif;font-size:10pt;align=right; background-color:#03668D;""> O/L Planned </td>");
                builder.Append(@"<td width ='100px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> O/L Actual </td>");
                builder.Append(@"<td width ='70px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> %ACH </td>");
                builder.Append(@"<td width ='140px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> Vol Planned for size </td>");
                builder.Append(@"<td width ='70px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> Qty </td>");
                builder.Append(@"<td width ='120px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> Vol Actual for size </td>");
                builder.Append(@"<td width ='70px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> Qty </td>");
                builder.Append(@"<td width ='70px' style=""font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right; background-color:#03668D;""> %ACH </td>");

                builder.Append("</tr>");

                DataTable table = ds.Tables[1];
                // The id is inserted unquoted, so the DataTable filter compares it as a number
                // literal.
                String selectExpression = "userid = " + ds.Tables[0].Rows[i][0].ToString();
                DataRow[] arrR1 = table.Select(selectExpression);
                // The first three columns span every detail row plus the Total row, hence one more
                // than the number of detail rows.
                int rowSpan = arrR1.Length + 1;

                builder.Append(@"<tr align=right style=""background-color:#FFF;font-size:8pt;"">");
                builder.Append(@"<td align=center valign=middle rowspan=" + rowSpan + ">" + ds.Tables[0].Rows[i][3].ToString() + "</td>");
                builder.Append(@"<td align=center valign=middle rowspan=" + rowSpan + ">" + ds.Tables[0].Rows[i][4].ToString() + "</td>");
                // Outlet achievement is actual over planned times 100, rounded to two places, so
                // 30 of 40 gives 75. A planned value of 0 leaves the cell blank.
                builder.Append(@"<td align=center valign=middle rowspan=" + rowSpan + ">" + (Convert.ToDecimal(ds.Tables[0].Rows[i][3]) == 0 ? "&nbsp;" : Math.Round((Convert.ToDecimal(ds.Tables[0].Rows[i][4]) / Convert.ToDecimal(ds.Tables[0].Rows[i][3])) * 100, 2).ToString()) + "</td>");
                for (int j = 0; j < arrR1.Length; j++)
                {
                    // Each detail row prints the size label before both the planned and the actual
                    // figure, filling the five columns beside the spanned cells.
                    builder.Append("<td align=left>" + arrR1[j][1].ToString() + "</td>");

                    builder.Append("<td align=right>" + arrR1[j][2].ToString() + "&nbsp; </td>");
                    builder.Append("<td align=left>" + arrR1[j][1].ToString() + "</td>");

                    builder.Append("<td align=right>" + arrR1[j][3].ToString() + "&nbsp; </td>");
                    // When planned or actual is null (ToString gives an empty string), the
                    // percentage is blank and the row is left out of both totals.
                    if (arrR1[j][2].ToString() == "" || arrR1[j][3].ToString() == "")
                    {
                        builder.Append("<td align=right> &nbsp; </td>");
                    }
                    else
                    {
                        builder.Append("<td align=right>" + Math.Round((Convert.ToDecimal(arrR1[j][3]) / Convert.ToDecimal(arrR1[j][2])) * 100, 2) + "</td>");
                        totalOLPlan = (float)(Convert.ToDouble(totalOLPlan) + Convert.ToDouble(arrR1[j][2]));
                        totalOLActual = (float)(Convert.ToDouble(totalOLActual) + Convert.ToDouble(arrR1[j][3]));
                    }
                    // Each detail row is closed and the next row opened at once. The Total cells
                    // below therefore land in the row opened by the last iteration, or in the
                    // first row when there are no detail rows.
                    builder.Append("</tr>");
                    builder.Append(@"<tr align=right style=""background-color:#FFF;font-size:8pt;"">");
                }
                builder.Append("<td align=left>Total </td>");
                // The #.00 format prints two decimals and drops a zero integer part, so 0 shows as
                // .00 and 100 as 100.00.
                builder.Append("<td align=right>" + totalOLPlan.ToString("#.00") + "</td>");
                builder.Append("<td align=left>&nbsp; </td>");
                builder.Append("<td align=right>" + totalOLActual.ToString("#.00") + "</td>");
                // Total achievement is the ratio of the accumulated sums; details of 30/40 and
                // 45/60 give 75/100, so 75.
                builder.Append("<td align=right>" + Math.Round((totalOLActual / totalOLPlan) * 100, 2) + "</td>");
                builder.Append("</tr>");
            }

            builder.Append("</table>");

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "DSR LAUNCH, ConvertToTable, End";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DSRLaunch ConvertToTable()", ex.ToString());
        }
        return builder.ToString();

    }
}
