/*
 * Builds a monthwise sales report page: each request opens its own ODBC connection, and the first
 * load fills the distributor and salesman lists from the user's area and login hierarchy and sets
 * a default date range. btnGenerate_Click runs SP_MonthwiseSalesKgValue and keeps the result in
 * Session["ds"], which btnExportExcel_Click later turns into an Excel file. A run from the form
 * saves its arguments as a quoted list via QuoteLiteral. When the page is opened with
 * DisplayRecent, Page_Load loads that saved list into RecentReportParameter before calling
 * btnGenerate_Click, which splits it back with ParseParameterList.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using CLCommon;
using CLDbUtility;
using CLIndentingCommon;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Web.Profile;
using System.Web.Services;
using System.Web.Configuration;
public partial class BrandLaunching : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Opened in Page_Load on every request and closed by the Unload handler, so every handler
    /// below can use it without opening it.
    /// </summary>
    OdbcConnection conn;
    string connectionString;
    string UserId;
    DateTime t, t1;
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string abc = "";
    /// <summary>
    /// Month number read from the FIRSTMONTH setting. btnReset_Click uses it as the month a
    /// financial year starts.
    /// </summary>
    int FirstMonth;
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Saved argument list of a recent report. It is only non-empty while Page_Load replays a
    /// DisplayRecent request, and it tells btnGenerate_Click to reuse those values instead of
    /// reading the form.
    /// </summary>
    string RecentReportParameter = "";
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    protected void Page_Load(object sender, EventArgs e)
    {
        t = System.DateTime.Today;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        UserId = (string)Session["UserId"];
        conn.Open();
        // The delegate keeps the connection open for the rest of the page lifecycle, including the
        // postback event handlers, and closes it once the page unloads.
        Unload += delegate { conn.Close(); };


        OdbcCommand cmdFirstMonth = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);

        // int.Parse throws if the setting row is missing or not numeric, so the page cannot load
        // without it.
        FirstMonth = int.Parse(cmdFirstMonth.ExecuteScalar().ToString());
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = (cmGen.getLabelName("DISTRIBUTOR"));
            lblSalesman.Text = (cmGen.getLabelName("SALESMAN"));
            string strsql = "";

            strsql = "select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from ";
            // The user id is quoted with doubled apostrophes because this query is built as text.
            // The LIKE test against AreaParentId picks every area whose parent list contains one
            // of the user's mapped areas.
            strsql = strsql + "UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId ";
            strsql = strsql + "like  '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid  ORDER BY NAME";

            ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", strsql);
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();

            // The label text is assumed to be at least two characters long. Its last two
            // characters are cut off, so a label such as "Distributor :" gives "Select
            // Distributor". The empty value means no filter.
            ListItem li = new ListItem("Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), "");
            ddlDistributor.Items.Insert(0, li);

            ddlSalesMan.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select id,name from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "')) ORDER BY name");
            ddlSalesMan.DataTextField = "Name";
            ddlSalesMan.DataValueField = "id";
            ddlSalesMan.DataBind();

            li = new ListItem("Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2), "");
            ddlSalesMan.Items.Insert(0, li);


            // Default range on first load runs from the first of the current month up to today.
            t1 = new System.DateTime(t.Year, t.Month, 1);

            lblFromDt.Text = t1.ToString("dd-MMM-yyyy");
            lblToDt.Text = (System.DateTime.Today).ToString("dd-MMM-yyyy");


            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent-record id is the part of DisplayRecent after its last underscore.
                    // With no underscore, LastIndexOf returns -1 and the whole value is used.
                    OdbcDataReader oDR = genObj.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                    while (oDR.Read())
                    {

                        // With several rows, the last row read wins.
                        lblRecentCriteria.Text = oDR["criteria"].ToString();
                        RecentReportParameter = oDR["parameter"].ToString();

                    }
                    oDR.Close();

                    // Runs the report at once with the saved parameter. The field is then cleared
                    // so that a later postback reads the form controls again.
                    btnGenerate_Click(sender, e);
                }
                RecentReportParameter = "";
            }

        }
        lblFromDt.Attributes.Add("readonly", "readonly");
        lblToDt.Attributes.Add("readonly", "readonly");

    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strpara = "", strpara1 = "";
        OdbcDataAdapter oDa = new OdbcDataAdapter();
        if (lblFromDt.Text != "" && lblToDt.Text != "")
        {
            ds = new DataSet();
            // Replay path: the saved text must be a list of single-quoted values. A malformed list
            // makes the handler return without running the query.
            if (RecentReportParameter != "")
            {
                List<string> recentValues = ParseParameterList(RecentReportParameter);
                if (recentValues == null)
                {
                    return;
                }
                StringBuilder placeholders = new StringBuilder();
                for (int p = 0; p < recentValues.Count; p++)
                {
                    // One positional marker per saved value, so "'a','b'" becomes "EXEC
                    // SP_MonthwiseSalesKgValue ?,?". ODBC binds parameters by order, so the "@P"
                    // names only need to be distinct.
                    placeholders.Append(p == 0 ? "?" : ",?");
                }
                oDa = new OdbcDataAdapter("EXEC SP_MonthwiseSalesKgValue " + placeholders.ToString(), conn);
                for (int p = 0; p < recentValues.Count; p++)
                {
                    oDa.SelectCommand.Parameters.AddWithValue("@P" + p, recentValues[p]);
                }
            }
            else
            {
                lblRecentCriteria.Text = "";

                // This quoted list is the stored form that ParseParameterList later reads back.
                // For example, a salesman value O'Neil is saved as 'O''Neil'. strpara1 is the
                // readable criteria text shown for the saved report.
                strpara = QuoteLiteral(UserId) + "," + QuoteLiteral(lblFromDt.Text) + "," + QuoteLiteral(lblToDt.Text) + "," + QuoteLiteral(ddlDistributor.SelectedValue) + "," + QuoteLiteral(ddlSalesMan.SelectedValue) + "," + QuoteLiteral(txtAreaID.Text);
                strpara1 = "FROMDATE:" + lblFromDt.Text + ", TODATE:" + lblToDt.Text + ", DISTRIBUTOR:" + ddlDistributor.SelectedValue + ", SALESMAN:" + ddlSalesMan.SelectedValue + ", AREA:" + txtAreaName.Text;

                Session["ProcedureName"] = "prCurrentSalesStatus";

                string strSubMenu = Session["SubMenu"].ToString();

                // Records this run as a recent report before the query runs, so it is saved even
                // if the procedure then fails.
                genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strSubMenu, strpara, strpara1, "");

                // Same six arguments as the stored list, in the same order, bound as parameters
                // rather than as inline text.
                oDa = new OdbcDataAdapter("EXEC SP_MonthwiseSalesKgValue ?,?,?,?,?,?", conn);
                oDa.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                oDa.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                oDa.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                oDa.SelectCommand.Parameters.AddWithValue("@Distributor", ddlDistributor.SelectedValue);
                oDa.SelectCommand.Parameters.AddWithValue("@Salesman", ddlSalesMan.SelectedValue);
                oDa.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);

            }
            // Zero removes the command timeout, so a long report is not cut off.
            oDa.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC SP_MonthwiseSalesKgValue";
            oDa.Fill(ds);
            // Kept in session because btnExportExcel_Click rebuilds the export from this DataSet
            // on a later postback instead of querying again.
            Session["ds"] = ds;
            // The returned markup is shown in Label1. The two export buttons only become usable
            // after a successful fill.
            abc = exp.Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "", lblFromDt.Text + " - " + lblToDt.Text, "", "", ds, true, true);
            Label1.Text = abc;
            btnAddFavourite.Enabled = true;
            btnExportExcel.Enabled = true;
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strExcelName = string.Empty;
        string strPath = string.Empty;
        string ExcelExt = string.Empty;
        Session["ErrorLocation"] = "Error in MonthwiseSalesReport.aspx.cs :btnExportExcel_Click()";
        Session["ErrorPosition"] = "Before btnExportExcel_Click()";
        try
        {
            ExcelExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name combines the session user name, a timestamp down to the second, and
            // the extension from Session["ExcelFileExtension"], so repeated exports by one user
            // get different files.
            strExcelName = Session["UserName"] + "_MonthWiseSalesReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelExt;
            string strSqlQueries = string.Empty;
            strSqlQueries = exp.Export_Master_ExcelMonthWiseSales((string)Session["CompName"], "Month Wise Sales Report", lblFromDt.Text + " - " + lblToDt.Text, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // The file is written next to this page, so the relative name in the script below
            // opens it from the browser.
            strPath = Server.MapPath(strExcelName);
            exp.AddExcelObject(strPath, strSqlQueries, ExcelExt);
            string strScr = "<script language=JavaScript>window.open('" + strExcelName + "', 'Month Wise Sales Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key check stops a second copy of the script from being registered in the same
            // response.
            if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScr);
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("MonthwisesalesReport.aspx.cs :btnExportExcel_Click()", Ex.ToString());
        }
    }
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Wraps a value in single quotes and doubles any quote inside it. Null becomes ''.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
    /// <summary>
    /// Reverses QuoteLiteral over a comma-separated list, allowing whitespace around items. For
    /// example, " 'a''b' , 'c' " gives ["a'b", "c"]. It returns null for an empty string, an item
    /// that does not start with a quote, an unterminated quote, a separator other than a comma, or
    /// a trailing comma.
    /// </summary>
    private static List<string> ParseParameterList(string text)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (true)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            if (i >= text.Length || text[i] != '\'') return null;
            i++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (i >= text.Length) return null;
                if (text[i] == '\'')
                {
                    // A doubled quote inside a value stands for one literal quote. A single quote
                    // closes the value.
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                sb.Append(text[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            // Reaching the end right after a complete value is the only way to return a list.
            if (i >= text.Length) return values;
            if (text[i] != ',') return null;
            i++;
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        ddlSalesMan.SelectedIndex = 0;
        txtAreaID.Text = "";
        txtAreaName.Text = "";

        // Resets the dates to a financial-year span based on FirstMonth. With FirstMonth 4 and
        // today in February of year Y, this gives 01-Apr-(Y-2). In May it gives 01-Apr-(Y-1).
        // Month names come from rpt.getMonthInWords.
        t1 = DateTime.Today;
        if (t1.Month < FirstMonth)
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + Convert.ToString(t1.Year - 1 - 1);
        }
        else
        {
            lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + Convert.ToString(t1.Year - 1);
        }

        if (t1.Month < FirstMonth)
        {
            DateTime FinYear = new DateTime(t1.Year, FirstMonth, 1);
            // This local t hides the field t inside this block only.
            TimeSpan t = new TimeSpan(24, 0, 0);
            DateTime FinYear1 = FinYear.Subtract(t);
            // The end date is the day before the first of FirstMonth. For February of Y with
            // FirstMonth 4 that is 31-Mar-Y, shown with the year lowered by one, so it reads
            // 31-Mar-(Y-1).
            lblToDt.Text = FinYear1.Day + "-" + rpt.getMonthInWords(FinYear1.Month) + "-" + Convert.ToString(FinYear1.Year - 1);
        }
        else
        {
            DateTime FinYear = new DateTime((t1.Year + 1), FirstMonth, 1);
            TimeSpan t = new TimeSpan(24, 0, 0);
            DateTime FinYear1 = FinYear.Subtract(t);
            lblToDt.Text = FinYear1.Day + "-" + rpt.getMonthInWords(FinYear1.Month) + "-" + Convert.ToString(FinYear1.Year - 1);
        }
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // UrlEncode leaves apostrophes as they are, so they are turned into %27. That keeps the
        // area id from closing the single-quoted string in the script below.
        string strParentName = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
        string strOpenWindow = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + strParentName + "';mywin.focus();</script>";

        // Written straight into the response stream, so the script comes before the page markup
        // and opens the area tree popup.
        Response.Write(strOpenWindow);

    }
}
