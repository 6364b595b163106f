/*
 * Builds a monthly sales cost report. The user picks a year and month and may enter an absolute
 * percentage. btnGenerate_Click runs prSalesCostAnalysis from that month's first day to its last
 * and binds the result to a paged grid. The result DataSet and a criteria text are kept in view
 * state, so the three navigator handlers and btnExcel_Click reuse them without running the
 * procedure again; Generate must therefore run first. Export writes an .xls file under the page's
 * folder and opens it in a new window. Generating and exporting each add an audit entry.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Web.UI.HtmlControls;

using System.IO;


public partial class SalesCostAnalysis : System.Web.UI.Page
{

    /// <summary>
    /// Filled by Generate and stored in view state; paging handlers reload it from there.
    /// </summary>
    private DataSet dsReport = new DataSet();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    GenClass objGen = new GenClass();
    string strLoginId = string.Empty;
    string strQuery = string.Empty;
    
    /// <summary>
    /// Column count of the report's first table, copied into Session["ColNo"] when paging.
    /// </summary>
    int Colno;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = Convert.ToString(Session["LoginId"]);
        
        // The lists are filled only on first view, so postbacks keep the user's choices.
        if (!Page.IsPostBack)
        {
            FillCombo();

        }
    }
    private void FillCombo()
    {
        try
        {

            strQuery = "select distinct Year from pdate order by Year";
            // Years come from the pdate table, and the current year is preselected. If that year
            // is not in the list, setting SelectedValue throws; the catch below logs it.
            ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlYear.DataTextField = "Year";
            ddlYear.DataValueField = "Year";
            ddlYear.DataBind();
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();


            strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
            ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlMonth.DataTextField = "monthname";
            ddlMonth.DataValueField = "month";
            ddlMonth.DataBind();
            // Months are listed in monthnameorder. The value is compared with the month number as
            // text without a leading zero, for example "3" for March.
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

            // The pager controls stay hidden until a report has rows.
            navigatorSetting(false);

              
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :FillCombo()", ex.ToString());
        }
    }


    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        OdbcConnection conn;
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string criteria = string.Empty;
        try
        {

            Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            dgReportGrid.CurrentPageIndex = 0;
            OdbcDataAdapter adap = new OdbcDataAdapter();
            conn.Open();
            // ListItem.ToString returns the item's text, so the month name is used. For example,
            // "01-March-" is followed by the year text. DateTime.Parse reads it in the server's
            // culture.
            string from = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();

            // The end of the range is the last day of the same month, formatted as dd-MMM-yyyy.
            DateTime last = LastDayOfMonthFromDateTime(DateTime.Parse(from.ToString()));
            string to = last.ToString("dd-MMM-yyyy");


            criteria = "Month:" + ddlMonth.SelectedItem.Text + ",Year:" + ddlYear.SelectedItem.Text;
            if (txtAbsPer.Text.Trim() != string.Empty)
            {
                criteria = criteria + ",Absolute Percentage : " + txtAbsPer.Text;
            }
            ViewState["strCriteria"] = criteria;


            // Parameters bind by position: user id, from, to, and the percentage text, which is
            // sent even when empty.
            adap = new OdbcDataAdapter("EXEC [prSalesCostAnalysis] ?,?,?,?", conn);
            adap.SelectCommand.Parameters.AddWithValue("UserId", Convert.ToString(Session["UserId"]));
            adap.SelectCommand.Parameters.AddWithValue("FromDate", from);
            adap.SelectCommand.Parameters.AddWithValue("ToDate", to);
            adap.SelectCommand.Parameters.AddWithValue("AbsPer", txtAbsPer.Text);
            Session["ErrorPosition"] = "After EXEC prSalesCostAnalysis";
            // A timeout of 0 lets the procedure run with no time limit.
            adap.SelectCommand.CommandTimeout = 0;
            adap.Fill(dsReport);
            dgReportGrid.DataSource = dsReport;
            dgReportGrid.DataBind();
            // Kept in view state so paging and the Excel export can use the result without running
            // the procedure again.
            ViewState["dsReport"] = dsReport;
            Session["ColNo"] = dsReport.Tables[0].Columns.Count;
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

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, Convert.ToString(Session["UserId"]), "Generated Sales cost analysis Report.", (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :btnGenerate_Click()", ex.ToString());

        }
        finally
        {
            // Also closes the connection when the procedure or binding throws.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        try
        {


            // The name combines the session user name with a timestamp. The "hh" part is a 12-hour
            // clock.
            string fileName = Session["UserName"] + "_SalesCostAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string strheader = " Sales Cost Analysis";
            string strFinal = "";
            string strGen = " Generated on " + DateTime.Now;
            string html = string.Empty;
            string HTMLFileName = string.Empty;
            // The path is resolved next to this page. Any existing file with the same name is
            // deleted so AppendText starts a fresh file.
            HTMLFileName = Server.MapPath(fileName);
            if (File.Exists(HTMLFileName)) { File.Delete(HTMLFileName); }
            System.IO.StringWriter tw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);

            // Uses the criteria and DataSet saved by the last Generate, not the current list
            // selections.
            strFinal = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strheader, (string)this.ViewState["strCriteria"], strGen, "", (DataSet)ViewState["dsReport"], true,true);
            
            StreamWriter sw = File.AppendText(HTMLFileName);
            sw.WriteLine(strFinal);
            sw.Close();

            string Script2 = "<script language=JavaScript>" +
       "window.open('" + fileName + "','SalesCostAnalysis','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The open-window script is registered at most once under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script2);

            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, Convert.ToString(Session["UserId"]), "Generated SalesCostAnalysis and exported.", (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SalesCostAnalysis.aspx.cs :btnExcel_Click()", ex.ToString());

        }

    }
    /// <summary>
    /// Restores the default year and month, clears the grid and percentage, and disables export
    /// until Generate runs again.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        FillCombo();
        txtAbsPer.Text = string.Empty;
        btnExcel.Enabled = false;
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Goes to the first of the month, adds one month, then subtracts one day. For example, any
    /// February in a leap year yields the 29th.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument must hold a boxed int page index. The grid rebinds from the view-state
    /// DataSet rather than querying again.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)(ViewState["dsReport"]);
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)(ViewState["dsReport"]);
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)(ViewState["dsReport"]);
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = dsReport;
        dgReportGrid.DataBind();
    }
}
