/*
 * Shows a sales-achievement report for the year and month typed into two text boxes, and can
 * export the same data to Excel or to a text download. On the first request, Page_Load sets
 * DataGrid paging from Session["RowCount"] and fills the boxes with today's month and year. The
 * Plan, Achievement, PerAchievement and LastYear link buttons each run pr_PrimaryAchievement1 and
 * bind result table 0, 1, 2 or 3 to dgReport. The Excel and text buttons run pr_PrimaryAchievement
 * instead and pass the whole DataSet to the Export helper. Every handler writes
 * Session["ErrorLocation"] and Session["ErrorPosition"] markers as it goes, and passes any
 * OdbcException to exp.WriteToLog.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Data.SqlClient;

/// <summary>
/// IRequiresSessionState gives the page read-write access to the session values that every handler
/// here reads and writes.
/// </summary>
public class ReportAchievement : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected Header Header1;
    protected System.Web.UI.WebControls.Label lblYear;
    protected System.Web.UI.WebControls.TextBox txtYear;
    protected System.Web.UI.WebControls.Label lblMonth;
    protected System.Web.UI.WebControls.TextBox txtMonth;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.LinkButton Plan;
    protected System.Web.UI.WebControls.LinkButton Achievement;
    protected System.Web.UI.WebControls.LinkButton PerAchievement;
    protected System.Web.UI.WebControls.LinkButton LastYear;
    protected System.Web.UI.WebControls.DataGrid dgReport;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            // Convert.ToInt32 turns a missing session value (null) into 0, which turns paging off.
            // A stored 25 gives pages of 25 rows.
            int DispPage = Convert.ToInt32(Session["RowCount"]);
            if (DispPage > 0)
            {
                dgReport.AllowPaging = true;
                dgReport.PageSize = DispPage;
            }
            else
            {
                dgReport.AllowPaging = false;
            }
            // Defaults are set only on the first request, so on postbacks the values the user
            // typed are kept in view state.
            txtMonth.Text = System.DateTime.Today.Month.ToString();
            txtYear.Text = System.DateTime.Today.Year.ToString();
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers, including the Load handler for Page_Load, are attached before base.OnInit so
        // they are in place before the events fire.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Plan.Click += new System.EventHandler(this.Plan_Click);
        this.Achievement.Click += new System.EventHandler(this.Achievement_Click);
        this.PerAchievement.Click += new System.EventHandler(this.PerAchievement_Click);
        this.LastYear.Click += new System.EventHandler(this.LastYear_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Shared instance used by the catch blocks. btnExcel_Click and btnText_Click declare their own
    /// local exp inside the try block, but their catch blocks still use this field.
    /// </summary>
    Export exp = new Export();

    private void Plan_Click(object sender, System.EventArgs e)
    {
        // Both boxes must be non-empty, or the click does nothing and the grid keeps its current
        // contents. The text is passed to the procedure without any numeric check.
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :Plan_Click()";
            // The position marker moves to "After EXEC..." only once Fill returns, so a stored
            // "Before" value means the failure happened during the query.
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                OdbcDataAdapter adap;
                DataSet dset;
                // ODBC binds ? placeholders by position, so the @Year and @Month names are
                // ignored. The order of the two AddWithValue calls is what matches year to the
                // first ? and month to the second.
                adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", conn);
                adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                dset = new DataSet();
                // A timeout of 0 makes the command wait for the procedure with no time limit.
                adap.SelectCommand.CommandTimeout = 0;
                // Fill opens the closed connection itself and closes it again afterwards. Each
                // result set the procedure returns becomes one table.
                adap.Fill(dset);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";

                // Only OdbcException is caught, so if the procedure returns no tables this
                // indexing error propagates past the catch.
                dgReport.DataSource = dset.Tables[0];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :Plan_Click()", ex.ToString());
            }
        }
    }

    private void Achievement_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :Achievement_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                OdbcDataAdapter adap;
                DataSet dset;
                adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", conn);
                adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                dset = new DataSet();
                adap.SelectCommand.CommandTimeout = 0;
                adap.Fill(dset);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";

                // Same query as Plan_Click; only the result-table index differs (1 here).
                dgReport.DataSource = dset.Tables[1];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :Achievement_Click()", ex.ToString());
            }
        }
    }

    private void PerAchievement_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :PerAchievement_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                OdbcDataAdapter adap;
                DataSet dset;
                adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", conn);
                adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                dset = new DataSet();
                adap.SelectCommand.CommandTimeout = 0;
                adap.Fill(dset);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";

                // Third result set (index 2) of the same procedure call.
                dgReport.DataSource = dset.Tables[2];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :PerAchievement_Click()", ex.ToString());
            }
        }
    }

    private void LastYear_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :LastYear_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                OdbcDataAdapter adap;
                DataSet dset;
                adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", conn);
                adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                dset = new DataSet();
                adap.SelectCommand.CommandTimeout = 0;
                adap.Fill(dset);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";

                // Fourth result set (index 3); the procedure must return at least four tables for
                // this view.
                dgReport.DataSource = dset.Tables[3];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :LastYear_Click()", ex.ToString());
            }
        }
    }

    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        string download;
        string fullpath = string.Empty;
        string excelfilename = string.Empty;
        string filextension = string.Empty;

        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :btnExcel_Click()";
            Session["ErrorPosition"] = "Before Export()";

            try
            {
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                OdbcDataAdapter adap;
                DataSet dset;
                // The exports call pr_PrimaryAchievement, not the pr_PrimaryAchievement1 used by
                // the on-screen views.
                adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement ?,?", conn);
                adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                dset = new DataSet();
                adap.SelectCommand.CommandTimeout = 0;
                adap.Fill(dset);
                Export exp = new Export();
                Session["ErrorPosition"] = "Before Export_to_Excel()";

                // A missing session value becomes an empty string, which leaves the file name
                // ending in a bare dot.
                filextension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

                // Name is user name, a fixed label and a timestamp. MMM gives the abbreviated
                // month name, and hh is a 12-hour clock with no AM/PM marker.
                excelfilename = (string)Session["UserName"] + "_" + "SALESANALYSIS_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + filextension;

                // The path stays relative, so Server.MapPath below resolves it against the current
                // page's folder, and the same relative URL is opened in the browser.
                fullpath = @"" + excelfilename;

                download = "";
                // The grid, its column count and the DataSet are passed to Export_to_Excel. Its
                // string result goes, with the mapped physical path and the extension, to
                // AddExcelObject, which is expected to produce the file at that path.
                download = exp.Export_to_Excel(dgReport, dgReport.Columns.Count, "", "", "", "", "", dset);
                string servrpth;
                string str;
                Session["ErrorPosition"] = "After calling btnExcel_Click()";
                servrpth = Server.MapPath(fullpath);
                exp.AddExcelObject(servrpth, download, filextension);
                // The popup opens the file by the same relative path it was written under.
                str = "<script language=JavaScript>window.open('" + fullpath + "','SALES ANALYSIS','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key check keeps the script from being registered twice in one request.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }
    }

    private void btnText_Click(object sender, System.EventArgs e)
    {
        // Unlike the other handlers, this one has no empty-box check, so empty year or month text
        // is sent to the procedure as is.
        Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            OdbcDataAdapter adap;
            DataSet dset;
            adap = new OdbcDataAdapter("EXEC pr_PrimaryAchievement ?,?", conn);
            adap.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
            adap.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
            dset = new DataSet();
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(dset);
            Export exp = new Export();
            // Clear discards any page output already buffered, so the response body holds only the
            // exported text.
            Response.Clear();
            // The attachment disposition makes the browser save the response as a file instead of
            // showing it.
            Response.AddHeader("content-disposition", "attachment;filename=SALES ANALYSIS.txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string strWrite = "";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            strWrite = exp.Export_To_Text("", "", "", "", "", dset, true, true);
            // The whole export is built as one string in memory before it is written.
            Response.Write(strWrite);
            // Response.End stops page processing here by aborting the request thread. That abort
            // is not an OdbcException, so the catch below does not intercept it.
            Response.End();
        }
        catch (OdbcException se)
        {
            exp.WriteToLog(" ReportAchievement.aspx.cs :btnText_Click()", se.ToString());
        }
    }
}
