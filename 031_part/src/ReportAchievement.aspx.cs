/*
 * Lets a user pick a year and month, runs a stored procedure over ODBC and either shows one of its
 * result tables in the grid or exports its results as a spreadsheet file or a text download. On
 * the first request, Page_Load sets grid paging from the session and fills the inputs with today's
 * month and year. The four link buttons run the same procedure with the same two parameters and
 * differ only in which result table (0 to 3) they bind. The two export buttons run a different
 * procedure and pass the whole DataSet to the Export helper. Each handler records its location and
 * step in Session["ErrorLocation"] and Session["ErrorPosition"], and ODBC failures are logged
 * through Export.WriteToLog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing.Printing;


public partial class ReportAchievement : System.Web.UI.Page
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
    /// <summary>
    /// The catch blocks always use this field: the local exp declared inside the try blocks of the
    /// export handlers is not in scope in their catch blocks.
    /// </summary>
    Export exp = new Export();

#region Page Load Event
	//Code that runs on page load
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            // A missing RowCount converts to 0 and turns paging off; for example RowCount 25 gives
            // pages of 25 rows.
            int rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                dgReport.AllowPaging = true;
                dgReport.PageSize = rowcount;
            }
            else
            {
                dgReport.AllowPaging = false;
            }
            // Defaults are set only on the first request, so on postbacks the handlers read
            // whatever the user typed.
            txtMonth.Text=DateTime.Today.Month.ToString();
            txtYear.Text=DateTime.Today.Year.ToString();
        }

    }

#endregion
	
#region OnWeb Form Initialize
	//Code for Form Initialize
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		// InitializeComponent runs first and attaches the button handlers and Page_Load; without
		// it, clicking the buttons would do nothing.
		base.OnInit(e);
	}
	
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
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
#endregion

#region LinkButton Plan Events
    //Code That Runs on Plan Event

    private void Plan_Click(object sender, System.EventArgs e)
    {
        // Only empty input is rejected; text that is not a number is passed as VarChar and left to
        // the procedure.
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            // These session values record which handler ran and how far it got; ErrorPosition
            // changes after Fill, so it shows whether the query returned.
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :Plan_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                // The connection is never opened here; Fill opens the closed connection and closes
                // it again when it finishes.
                OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // ODBC binds ? markers by position, not by name, so the year must be added before
                // the month.
                OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", myConnection);
                myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
                myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

                DataSet myDs = new DataSet();
                // A timeout of 0 makes the command wait with no time limit for the procedure to
                // finish.
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(myDs);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";
                // The Plan view shows the first result set; if the procedure returns no tables,
                // the IndexOutOfRangeException is not an OdbcException and is not caught.
                dgReport.DataSource = myDs.Tables[0];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :Plan_Click()", ex.ToString());
            }
        }
    }
#endregion

#region LinkButton Achievement Events
    //Code that Runs On Achievement Event

    private void Achievement_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :Achievement_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", myConnection);
                myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
                myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

                DataSet myDs = new DataSet();
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(myDs);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";
                // Same query as Plan_Click; this view binds the second result set.
                dgReport.DataSource = myDs.Tables[1];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :Achievement_Click()", ex.ToString());
            }
        }
    }
#endregion

#region LinkButton PerAchievement Events
    //Code that runs on PerAchievement Event

    private void PerAchievement_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :PerAchievement_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            try
            {
                OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", myConnection);
                myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
                myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

                DataSet myDs = new DataSet();
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(myDs);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";
                // This view binds the third result set of the same procedure.
                dgReport.DataSource = myDs.Tables[2];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :PerAchievement_Click()", ex.ToString());
            }
        }
    }
#endregion

#region LinkButton LastYear Events
    //Code that runs on LastYear Event

    private void LastYear_Click(object sender, System.EventArgs e)
    {
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :LastYear_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection()";

            try
            {
                OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement1 ?,?", myConnection);
                myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
                myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

                DataSet myDs = new DataSet();
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(myDs);
                Session["ErrorPosition"] = "After EXEC pr_PrimaryAchievement1";
                // This view binds the fourth result set, so the procedure must return at least
                // four tables.
                dgReport.DataSource = myDs.Tables[3];
                dgReport.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :LastYear_Click()", ex.ToString());
            }
        }
    }
#endregion

#region Button btnExcel Events
    //Code That Runs on btnExcel Event

    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        String FileName = String.Empty;
        String FullPath = String.Empty;
        String ExtensionName = String.Empty;

        // Nothing is exported when either field is empty.
        if (txtYear.Text != "" && txtMonth.Text != "")
        {
            Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :btnExcel_Click()";
            Session["ErrorPosition"] = "Before Export()";

            try
            {
                OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                // The export uses pr_PrimaryAchievement, not the procedure behind the grid views,
                // and its result is passed to Export rather than bound to the grid.
                OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement ?,?", myConnection);
                myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
                myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

                DataSet myDs = new DataSet();
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(myDs);

                Export exp = new Export();

                Session["ErrorPosition"] = "Before Export_to_Excel()";

                // The extension comes from the session and is lower-cased, so "XLS" becomes "xls";
                // a missing value gives a name ending in a bare dot.
                ExtensionName = (Convert.ToString(Session["ExcelFileExtension"])).ToLower();
                // The file name is the user name, the fixed tag and a timestamp. MMM writes the
                // month abbreviation and hh uses a 12-hour clock, so the same clock time in the
                // morning and the afternoon gives the same name. The parse round-trip drops
                // fractions of a second.
                FileName = ((string)Session["UserName"]) + "_SALESANALYSIS_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExtensionName;
                string strFileCotnents = string.Empty;
                // The grid and its column count are passed along with the DataSet; the call
                // returns the file contents as a string, which is written out below.
                strFileCotnents = exp.Export_to_Excel(dgReport, dgReport.Columns.Count, "", "", "", "", "", myDs);
                Session["ErrorPosition"] = "After calling btnExcel_Click()";

                // A bare file name resolves to the page's own folder, so the same FileName works
                // as the relative URL opened by the popup.
                FullPath = Server.MapPath(FileName);
                exp.AddExcelObject(FullPath, strFileCotnents, ExtensionName);

                //popoup open
                string script = "<script language=JavaScript>window.open('" + FileName + "','SALES ANALYSIS','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The key check keeps a second popup script from being registered in the same
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" ReportAchievement.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }
    }
#endregion

#region Button btnText Events
    //Code that runs on btnText Event

    private void btnText_Click(object sender, System.EventArgs e)
    {
        // Unlike the other handlers, this one does not check for empty year or month; empty
        // strings go straight to the procedure.
        Session["ErrorLocation"] = "Error in ReportAchievement.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            OdbcDataAdapter myCommand = new OdbcDataAdapter("EXEC pr_PrimaryAchievement ?,?", myConnection);
            myCommand.SelectCommand.Parameters.Add("@Year", OdbcType.VarChar).Value = txtYear.Text;
            myCommand.SelectCommand.Parameters.Add("@Month", OdbcType.VarChar).Value = txtMonth.Text;

            DataSet myDs = new DataSet();
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(myDs);

            Export exp = new Export();

            // Clearing the response drops any page output already buffered, so the download holds
            // only the exported text.
            Response.Clear();
            // The attachment header makes the browser save the output as SALES ANALYSIS.txt
            // instead of showing a page.
            Response.AddHeader("content-disposition", "attachment;filename=SALES ANALYSIS.txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string strData = "";
            Session["ErrorPosition"] = "Before Export_To_Text()";

            strData = exp.Export_To_Text("", "", "", "", "", myDs, true, true);
            Response.Write(strData);
            // Response.End stops the request by throwing ThreadAbortException; it is not an
            // OdbcException, so the catch below does not handle it.
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" ReportAchievement.aspx.cs :btnText_Click()", ex.ToString());
        }
    }
#endregion
}
