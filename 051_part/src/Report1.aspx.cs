/*
 * Shows one of four reports, picked by the REPORT query value: RECV, PLACE, DISP or ACHV.
 * Page_Load hides the filter controls the chosen report does not use. On first load it also fills
 * the distributor and distillery lists and sets grid paging from Session["RowCount"].
 * btnDisplay_Click runs the matching stored procedure over ODBC, binds the result to dgReport and
 * keeps the DataSet in Session["IndentReport"]. The Excel and text export handlers read that
 * session DataSet, so Display must run in the session before an export has data to write.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

/// <summary>
/// <description>This program is used to display the order and achievement reports</description>
/// </summary>

public partial class Report1 : System.Web.UI.Page
{
    /// <summary>
    /// Used here only for FillDropDown, which supplies the data sources for the two drop-down
    /// lists.
    /// </summary>
    Order order = new Order();
    /// <summary>
    /// Receives the ODBC exceptions caught by every handler on this page.
    /// </summary>
    Export exp = new Export();
    String Id = "";
    
    #region Pageload event

    private void Page_Load(object sender, System.EventArgs e)
    {
        #region Page load

        // The achievement report is filtered by month and year only, so the date, distributor and
        // distillery controls are hidden. This visibility code sits outside the IsPostBack check,
        // so it runs again on every request.
        if (Request.QueryString["REPORT"] == "ACHV")
        {
            lblDate.Visible = false;
            txtDate.Visible = false;
            linkFromDate.Visible = false;
            lblDistributor.Visible = false;
            ddlDistributor.Visible = false;
            lblDistillery.Visible = false;
            ddlDistillery.Visible = false;
        }
        else
        {
            // The date defaults to today, formatted as day, abbreviated month name and four-digit
            // year, only on first load so a date typed by the user survives postbacks.
            if (!IsPostBack)
                txtDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
            lblMonth.Visible = false;
            txtMonth.Visible = false;
            lblYear.Visible = false;
            txtYear.Visible = false;

            //Received
            if (Request.QueryString["REPORT"] == "RECV")
            {
                ddlDistillery.Visible = false;
                lblDistillery.Visible = false;
            }
        }

        #endregion

        int len;

        if (!IsPostBack)
        {
            // These session entries record which handler and which step was running, so a later
            // error report can show where processing stopped.
            Session["ErrorLocation"] = "Error in Report1.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before EXEC";

            try
            {
                // Distributor ids are joined to user names and ordered by name. The "--Select--"
                // entry is inserted at index 0 after binding, and btnDisplay_Click treats index 0
                // as no distributor chosen.
                ddlDistributor.DataSource = order.FillDropDown("select distributormaster.id,usermaster.name from distributormaster,usermaster where distributormaster.userid=usermaster.id ORDER BY USERMASTER.NAME");
                ddlDistributor.DataTextField = "name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "--Select--");
                Session["ErrorPosition"] = "After ddlDistributor select Query";

                // Unlike the distributor list, this list gets no placeholder, so a real distillery
                // id is always selected and sent to the procedures.
                ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id ORDER BY USERMASTER.NAME");
                ddlDistillery.DataTextField = "name";
                ddlDistillery.DataValueField = "id";
                ddlDistillery.DataBind();
                Session["ErrorPosition"] = "After ddlDistillery select Query";

                // Convert.ToInt32 turns a missing (null) session value into 0, which switches
                // paging off. For example, RowCount 25 gives pages of 25 rows.
                len = Convert.ToInt32(Session["RowCount"]);
                if (len > 0)
                {
                    dgReport.AllowPaging = true;
                    dgReport.PageSize = len;
                }
                else
                {
                    dgReport.AllowPaging = false;
                }
            }
            catch (OdbcException ex)
            {
                // Only OdbcException is caught and logged; any other exception propagates out of
                // the page.
                exp.WriteToLog(" Report1.aspx.cs :Page_Load()", ex.ToString());
            }
        }
    }
    #endregion

    #region Method: OnInit()

    /// <summary>
    /// This method 'OnInit' is used to initialize control events
    /// </summary>
    /// <param name="e">Eventargs</param>

    protected override void OnInit(EventArgs e)
    {
        // Event handlers are wired before base.OnInit so they are attached before the page raises
        // Load.
        InitializeComponent();
        base.OnInit(e);
    }
    #endregion

    #region Method: InitializeComponent()

    /// <summary>
    /// This method 'InitializeComponent' is used to initialize Control events
    /// </summary>

    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Tr Button event methods

    /// <summary>
    /// Each block tests a different REPORT value, so at most one procedure runs per click; any
    /// other value binds nothing.
    /// </summary>
    private void btnDisplay_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Report1.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before RECV";
        // Stays empty when the placeholder at index 0 is selected, and that empty string is the
        // value passed to the procedure.
        string strdistributorId = "";

        try
        {
            #region Received

            if (Request.QueryString["REPORT"] == "RECV")
            {
                if (ddlDistributor.SelectedIndex != 0)
                {
                    strdistributorId = ddlDistributor.SelectedValue;
                }
                Session["ErrorPosition"] = "Before EXEC pr_OrderReceived1";
                // The connection is never opened explicitly; OdbcDataAdapter.Fill opens a closed
                // connection and closes it again when it finishes.
                OdbcConnection snrecConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // ODBC binds the ? markers by position, not by the "@" names, so the AddWithValue
                // calls must follow the marker order.
                OdbcDataAdapter snrDataAdapter = new OdbcDataAdapter("EXEC pr_OrderReceived1 ?, ?", snrecConnection);
                // The date is sent as the raw text of the box, in the format it was entered.
                snrDataAdapter.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text);
                snrDataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", strdistributorId);
                DataSet ds = new DataSet();
                // A CommandTimeout of 0 makes the command wait with no time limit.
                snrDataAdapter.SelectCommand.CommandTimeout = 0;
                snrDataAdapter.Fill(ds);
                // Kept in session because the export buttons post back separately and read the
                // data from here rather than from the grid.
                Session["IndentReport"] = ds;
                dgReport.DataSource = ds;
                dgReport.DataBind();
            }
            #endregion

            #region Ordered

            if (Request.QueryString["REPORT"] == "PLACE")
            {
                if (ddlDistributor.SelectedIndex != 0)
                {
                    strdistributorId = ddlDistributor.SelectedValue;
                }

                OdbcConnection snordConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                Session["ErrorPosition"] = "Before EXEC pr_OrderPlaced";
                OdbcDataAdapter snordAdapter = new OdbcDataAdapter("EXEC pr_OrderPlaced ?, ?, ?", snordConnection);
                snordAdapter.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text);
                snordAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", strdistributorId);
                // Always a real distillery id, because that list has no placeholder entry.
                snordAdapter.SelectCommand.Parameters.AddWithValue("@DistilleryId", ddlDistillery.SelectedValue);
                DataSet dsord = new DataSet();
                snordAdapter.SelectCommand.CommandTimeout = 0;
                snordAdapter.Fill(dsord);
                Session["IndentReport"] = dsord;
                dgReport.DataSource = dsord;
                dgReport.DataBind();
            }
            #endregion

            #region Dispatch

            if (Request.QueryString["REPORT"] == "DISP")
            {
                if (ddlDistributor.SelectedIndex != 0)
                {
                    strdistributorId = ddlDistributor.SelectedValue;
                }
                OdbcConnection idssnConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                Session["ErrorPosition"] = "Before EXEC pr_OrderDispatch";
                OdbcDataAdapter idssnAdapter = new OdbcDataAdapter("EXEC pr_OrderDispatch ?, ?, ?", idssnConnection);
                idssnAdapter.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text);
                idssnAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", strdistributorId);
                idssnAdapter.SelectCommand.Parameters.AddWithValue("@DistilleryId", ddlDistillery.SelectedValue);
                DataSet idsDs = new DataSet();
                idssnAdapter.SelectCommand.CommandTimeout = 0;
                idssnAdapter.Fill(idsDs);
                Session["IndentReport"] = idsDs;
                dgReport.DataSource = idsDs;
                dgReport.DataBind();
            }
            #endregion

            #region Achievement

            if (Request.QueryString["REPORT"] == "ACHV")
            {
                // If either the year or the month is blank, no query runs and no message is shown.
                if (txtYear.Text != "" && txtMonth.Text != "")
                {
                    OdbcConnection selsnConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    Session["ErrorPosition"] = "Before EXEC pr_PrimaryAchievement";
                    OdbcDataAdapter selsnAdapter = new OdbcDataAdapter("EXEC pr_PrimaryAchievement ?, ?", selsnConnection);
                    selsnAdapter.SelectCommand.Parameters.AddWithValue("@Year", txtYear.Text);
                    selsnAdapter.SelectCommand.Parameters.AddWithValue("@Month", txtMonth.Text);
                    DataSet selAchmentDs = new DataSet();
                    selsnAdapter.SelectCommand.CommandTimeout = 0;
                    selsnAdapter.Fill(selAchmentDs);
                    Session["IndentReport"] = selAchmentDs;
                    dgReport.DataSource = selAchmentDs;
                    dgReport.DataBind();
                }
            }
            #endregion
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" Report1.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    #endregion

    #region ExportToExcel Button click event method

    /// <summary>
    /// This event methos is used to export data to excel.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventsArgs</param>

    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        // The rebinding in btnDisplay_Click is not repeated here; the export works from the grid
        // layout together with the DataSet saved by the last Display.
        Session["ErrorLocation"] = "Error in Report.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            Export objExport = new Export();
            Response.Clear();
            // The attachment name is fixed, so every Excel download gets the same file name.
            Response.AddHeader("content-disposition", "attachment;filename=" + "SALES ANALYSIS" + ".xls");
            Response.Charset = "";
            Response.ContentType = "application/vnd.ms-excel";
            string excelHtml = "";
            Session["ErrorPosition"] = "Before Export_to_Excel()";
            // The cast yields null if Display has not yet run in this session.
            excelHtml = objExport.Export_to_Excel(dgReport, dgReport.Columns.Count, "", "", "", "", "", (DataSet)Session["IndentReport"]);
            Response.Write(excelHtml);
            // Response.End stops page processing, so no page markup is appended after the exported
            // content.
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("  Report.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    #endregion

    #region ExportToText Button click event method

    /// <summary>
    /// This event methos is used to export data to text.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventsArgs</param>

    private void btnText_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Report.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            Export objExport = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + "SALES ANALYSIS" + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string exportText = "";
            // The text export uses only the session DataSet, not the grid layout.
            exportText = objExport.Export_To_Text("", "", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(exportText);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("  Report.aspx.cs :btnText_Click()", ex.ToString());
        }
    }

    #endregion
}
