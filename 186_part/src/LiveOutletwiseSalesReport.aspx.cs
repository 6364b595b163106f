/*
 * Runs the stored procedure prLiveOutletwiseSalesReport over ODBC for a date range, shows the
 * result in a paged grid and exports it to an Excel file. A normal run records its quoted
 * parameter list as a recent report. Opening the page with a DisplayRecent query string loads that
 * stored list, splits it with SplitStoredParameters and reruns the procedure with those values.
 * The result DataSet is kept in Session["SalesOutlet"], and the paging handlers and Export_Click
 * read it back, so they depend on an earlier generate in the same session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Web.Mail;
using System.Web.UI.HtmlControls;


public partial class LiveOutletwiseSalesReport : System.Web.UI.Page
{
    string strQuery = "";
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string UserId = "";
    AreaTree areaObj = new AreaTree();
    DataSet dsSalesOutlet = new DataSet();
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only while Page_Load handles a DisplayRecent request. On other requests it stays empty,
    /// so btnGenrate_Click uses the date text boxes.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        DateTime StartDate = DateTime.Today;

        UserId = (String)(Session["UserId"]);

        if (!this.Page.IsPostBack)
        {
            // Defaults the range to the current month: the first day, and the last day found by
            // adding a month and stepping back one day. For a 30-day month the boxes read
            // 1-<Mon>-<year> and 30-<Mon>-<year>.
            DateTime fDate = new DateTime(StartDate.Year, StartDate.Month, 1);

            txtFromDate.Text = fDate.Day + "-" + fDate.ToString("MMM") + "-" + fDate.Year;

            fDate = fDate.AddMonths(1);
            fDate = fDate.AddDays(-1);

            txtToDate.Text = DateTime.DaysInMonth(fDate.Year, fDate.Month) + "-" + fDate.ToString("MMM") + "-" + fDate.Year.ToString() + "";

            navigatorSetting(false);
            
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The recent-report id is the text after the last underscore of DisplayRecent. If
                // several rows come back, the last row's criteria and parameters are kept.
                OdbcDataReader dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (dr.Read())
                {
                    lblRecentCriteria.Text = dr["criteria"].ToString();
                    RecentReportParameter = dr["parameter"].ToString();
                }
                dr.Close();
               
                // Calls the generate handler directly so the stored parameters are used in this
                // same request.
                btnGenrate_Click(sender, e);
            }
        }
    }
    /// <summary>
    /// Runs the report through one of two paths, binds the grid, shows the pager only when rows
    /// exist, and writes an audit entry. Any exception is logged, and the connection is closed in
    /// finally if it was opened.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {


        OdbcConnection Con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            Con.Open();

            OdbcDataAdapter da = new OdbcDataAdapter();

            if (RecentReportParameter != "")
            {
                // Each stored value becomes its own ? placeholder, bound in order. A stored list
                // of three values runs EXEC [prLiveOutletwiseSalesReport] ?,?,?.
                string[] recentValues = SplitStoredParameters(RecentReportParameter);
                StringBuilder placeholders = new StringBuilder();
                OdbcCommand recentCommand = new OdbcCommand();
                recentCommand.Connection = Con;
                for (int i = 0; i < recentValues.Length; i++)
                {
                    if (i > 0)
                        placeholders.Append(",");
                    placeholders.Append("?");
                    recentCommand.Parameters.AddWithValue("@P" + i, recentValues[i]);
                }
                recentCommand.CommandText = "EXEC [prLiveOutletwiseSalesReport] " + placeholders.ToString();
                da = new OdbcDataAdapter(recentCommand);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // execStmt is saved as the recent report's parameter text, in the quoted,
                // comma-separated, quote-doubled form that SplitStoredParameters reads back. The
                // query itself uses bound parameters.
                execStmt = "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" + txtToDate.Text.Replace("'", "''") + "'";

                execStmtCriteria = "FROMDATE:" + txtFromDate.Text + ", TODATE:" + txtToDate.Text;

                Session["ProcedureName"] = "prLiveOutletwiseSalesReport";
                // Session["SubMenu"] must be set, since calling ToString on a missing value throws
                // before the report runs.
                string SubMenu = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria, "");

                OdbcCommand selectCommand = new OdbcCommand("EXEC [prLiveOutletwiseSalesReport] ?,?,?", Con);
                selectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                selectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                selectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                da = new OdbcDataAdapter(selectCommand);
            }

            Session["ErrorPosition"] = "After EXEC prLiveOutletwiseSalesReport";

            // A CommandTimeout of 0 lets the procedure run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsSalesOutlet);

            grdSales.DataSource = dsSalesOutlet;
            grdSales.DataBind();

            if (grdSales.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            // Saved for paging and export, so the pager handlers rebind from this copy instead of
            // rerunning the procedure.
            Session["SalesOutlet"] = dsSalesOutlet;
            if (dsSalesOutlet != null)
            {
                Export.Enabled = true;
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), "Viewed Live Outletwise Sales Report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text + "", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LiveOutletwiseSalesReport.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            if (Con.State == ConnectionState.Open)
                Con.Close();
        }

    }
    /// <summary>
    /// Renders the session DataSet to HTML with Export_Master_Excel, writes it to a .xls file named
    /// from the user name and a timestamp, and opens the file in a popup. It converts the file with
    /// SaveAsExcel when Session["IsExcel"] is true; that value must be present, as its ToString is
    /// called directly.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string strHTML = "";

        string Heading = "From " + txtFromDate.Text + " to " + txtToDate.Text + "";

        DataSet dtGrid = (DataSet)(Session["SalesOutlet"]);


        string strFileName = (String)(Session["UserName"]) + "_LiveOutletwiseSalesReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

        string filePath = string.Empty;
        string virtualFileName = strFileName + ".xls";
        filePath = Server.MapPath(virtualFileName);

        // Deleting first makes AppendText start a new file instead of adding to an older file with
        // the same name.
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }

        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        strHTML = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "Outletwise Sales Report", "For " + (String)(Session["UserName"]) + "", Heading, "", dtGrid, true, true);

        System.IO.StreamWriter sw1 = System.IO.File.AppendText(filePath);
        sw1.WriteLine(strHTML);
        sw1.Close();

        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), "Generated Excel of Live Outletwise Sales Report report with Fromdate = " + txtFromDate.Text + " and Todate = " + txtToDate.Text + "", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        Boolean boolExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (boolExcel == true)
        {           
            objGen.SaveAsExcel(filePath);
        }

        string popupScript = "<script language=JavaScript>" +
            "window.open('" + virtualFileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }
    }
    /// <summary>
    /// Single quotes open and close a value, and two quotes inside a value stand for one literal
    /// quote. Commas outside quotes separate values, and whitespace outside quotes is dropped. For
    /// example 'ab', 'c''d',3 gives ab, c'd and 3. The last value is always added, so an empty
    /// string gives one empty value.
    /// </summary>
    private static string[] SplitStoredParameters(string parameterList)
    {
        List<string> values = new List<string>();
        StringBuilder current = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < parameterList.Length; i++)
        {
            char c = parameterList[i];
            if (inQuotes)
            {
                if (c == '\'')
                {
                    if (i + 1 < parameterList.Length && parameterList[i + 1] == '\'')
                    {
                        current.Append('\'');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    current.Append(c);
                }
            }
            else if (c == '\'')
            {
                inQuotes = true;
            }
            else if (c == ',')
            {
                values.Add(current.ToString());
                current.Length = 0;
            }
            else if (!char.IsWhiteSpace(c))
            {
                current.Append(c);
            }
        }
        values.Add(current.ToString());
        return values.ToArray();
    }
    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Column count of the current result, stored in Session["ColNo"] by each pager handler.
    /// </summary>
    int Colno;
    /// <summary>
    /// The three pager handlers do the same thing: set the page from the command argument and
    /// rebind from Session["SalesOutlet"]. If that session value is missing, the Tables access
    /// throws.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        //Display of the selected Page Index
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSalesOutlet = (DataSet)Session["SalesOutlet"];
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();
    }
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        //Display of the selected Page Index
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSalesOutlet = (DataSet)Session["SalesOutlet"];
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();
    }

    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        //Display of the selected Page Index
        grdSales.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        dsSalesOutlet = (DataSet)Session["SalesOutlet"];
        Colno = dsSalesOutlet.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        grdSales.DataSource = dsSalesOutlet;
        grdSales.DataBind();
    }

}
