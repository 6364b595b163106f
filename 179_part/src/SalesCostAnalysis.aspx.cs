/*
 * Builds a monthly sales cost analysis report. The user picks a month and year taken from the
 * pdate table, optionally enters an absolute percentage, and the rows come from the
 * prSalesCostAnalysis stored procedure over ODBC. The result DataSet and a filter description go
 * into ViewState, so paging and the Excel export work from that copy on later postbacks without
 * querying again. Generating and exporting each add an audit log entry, and errors are written to
 * the log instead of reaching the user.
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
using System.Security.AccessControl;
using System.Security.Principal;

public partial class SalesCostAnalysis : System.Web.UI.Page
{

    /// <summary>
    /// Filled either by btnGenerate_Click from the database or by the pager handlers from
    /// ViewState.
    /// </summary>
    DataSet dsReport = new DataSet();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    GenClass objGen = new GenClass();
    string strLoginId = string.Empty;
    string strQuery = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!this.Page.IsPostBack)
        {
            FillCombo();
        }
    }

    /// <summary>
    /// Fills the year and month lists from pdate and preselects the current year and month. An
    /// error is logged, and the steps after it are skipped.
    /// </summary>
    private void FillCombo()
    {

        try
        {
            strQuery = "select distinct Year from pdate order by Year";
            ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlYear.DataTextField = "Year";
            ddlYear.DataValueField = "Year";
            ddlYear.DataBind();
            // Setting a value that is not in the list throws, so pdate must contain the current
            // year.
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();

            strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
            ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlMonth.DataTextField = "monthname";
            ddlMonth.DataValueField = "month";
            ddlMonth.DataBind();
            // DateTime.Now.Month.ToString gives "3", not "03", so the month column must hold
            // unpadded numbers for this to match.
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
            navigatorSetting(false);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :FillCombo()", ex.ToString());
        }
    }

    /// <summary>
    /// Runs the stored procedure for the whole chosen month and binds the result starting from page
    /// 0.
    /// </summary>
    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strFilter = string.Empty;
        try
        {

            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            dgReportGrid.CurrentPageIndex = 0;
            OdbcDataAdapter myCommand = new OdbcDataAdapter();
            myCon.Open();
            // The start date has the form 01-<month name>-<year>, which relies on DateTime.Parse
            // reading the month name in the server culture.
            string sFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime tDate = LastDayOfMonthFromDateTime(DateTime.Parse(sFromDate.ToString()));
            string sToDate = tDate.ToString("dd-MMM-yyyy");

            strFilter = "Month:" + ddlMonth.SelectedItem.Text + ",Year:" + ddlYear.SelectedItem.Text;

            if (txtAbsPer.Text.Trim() != string.Empty)
            {
                strFilter = strFilter + ",Absolute Percentage : " + txtAbsPer.Text;
            }
            ViewState["strCriteria"] = strFilter;

            // ODBC binds the ? markers by position, so the four parameters must be added in this
            // order; their names are ignored.
            myCommand = new OdbcDataAdapter("EXEC [prSalesCostAnalysis] ?,?,?,?", myCon);
            myCommand.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? string.Empty);
            myCommand.SelectCommand.Parameters.AddWithValue("@FromDate", sFromDate);
            myCommand.SelectCommand.Parameters.AddWithValue("@ToDate", sToDate);
            myCommand.SelectCommand.Parameters.AddWithValue("@AbsPer", txtAbsPer.Text);
            Session["ErrorPosition"] = "After EXEC prSalesCostAnalysis";
            // Zero removes the command time limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(dsReport);

            dgReportGrid.DataSource = dsReport;
            dgReportGrid.DataBind();

            // Kept in ViewState so the pagers and btnExcel_Click can reuse it on later postbacks.
            ViewState["dsReport"] = dsReport;

            int Colno;
            Colno = dsReport.Tables[0].Columns.Count;
            // Column count of the first result table, shared through Session.
            Session["ColNo"] = Colno;

            if (dsReport.Tables.Count > 0)
            {
                btnExcel.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
            }

            if (dgReportGrid.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Reached only when the query and bind succeeded.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated Sales cost analysis Report.", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            if (myCon.State == ConnectionState.Open)
            {
                myCon.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
        finally
        {
            // Closes the connection when an exception skipped the close above.
            if (myCon.State == ConnectionState.Open)
            {
                myCon.Close();
            }
        }
    }

    /// <summary>
    /// Writes the stored report, with its criteria and a generation-time footer, to an .xls file in
    /// the application folder and opens it in a popup.
    /// </summary>
    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string filename, header;
        string footer;
        string blankColumn;
        string ticks;
        try
        {
            filename = (string)Session["UserName"] + "_SalesCostAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string heading = " Sales Cost Analysis";

            ticks = "";
            header = heading;
            footer = " Generated on " + DateTime.Now;
            string sType = string.Empty;
            blankColumn = string.Empty;


            string path = string.Empty;
            path = Server.MapPath(filename);
            // Deleting first gives a fresh file, since AppendText adds to an existing one.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);


            // Uses the DataSet and criteria saved by the last Generate, not the current drop-down
            // values.
            ticks = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], heading, (string)ViewState["strCriteria"], footer, "", (DataSet)ViewState["dsReport"], true, true);

            StreamWriter writer = File.AppendText(path);
            writer.WriteLine(ticks);
            writer.Close();

            string showPopup = "<script language=JavaScript>window.open('" + filename + "','SalesCostAnalysis','" +
                                    "width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", showPopup);
            }


            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Generated SalesCostAnalysis and exported.", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    protected void btReset_Click(object sender, System.EventArgs e)
    {
        FillCombo();
        txtAbsPer.Text = string.Empty;
        btnExcel.Enabled = false;
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Moves from the first day of the month forward one month and back one day. So month 2 of a
    /// leap year gives day 29, and month 12 gives day 31 of the same year.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// Shows or hides all three pagers together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument is cast straight to int, so the pager must pass a boxed int. The page is
    /// rebound from ViewState with no query.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)ViewState["dsReport"];
        int Colno;
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Same as dgLeftNav_Command, for the centre pager.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)ViewState["dsReport"];
        int Colno;
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Same as dgLeftNav_Command, for the right pager.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)ViewState["dsReport"];
        int Colno;
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }
}
