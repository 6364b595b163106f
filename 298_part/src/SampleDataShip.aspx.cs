/*
 * Report page that shows one month of sample shipment data for a chosen brand and exports it.
 * Page_Load fills the year, month and brand lists. btnDisplay_Click turns the selected month into
 * a first and a last day, runs SP_SampleDataShipment through GetMyAttendance and binds the result
 * to dgAttendance. GetMyAttendance stores the column count in Session["ColNo"], which
 * Button2_Click requires before it exports the bound grid as an Excel file, while
 * btnExportText_Click runs the procedure again and sends the rows as CSV. The session keys
 * ErrorLocation and ErrorPosition are updated along the way to record the current step.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;

/// <summary>
///This module is used for Sampling Shipment
/// </summary>

public partial class SampleDataShip : System.Web.UI.Page
{
    /// <summary>
    /// Holds the result of the last display. It is set only in btnDisplay_Click, and
    /// dgAttendance_ItemDataBound reads its column count while that bind runs.
    /// </summary>
    private DataTable DataGrid1;
    private int Colno;
    Order order = new Order();
    private GenClass dmGen = new GenClass();
    private Export exp = new Export();
    int Remain;
    /// <summary>
    /// Set by DaysInMonth and used as the last day of the report range.
    /// </summary>
    int daysInMonth;

    int year;
    string connection;
    DateTime tillDate;
    DateTime fromDate;
    
    private void Page_Load(object sender, System.EventArgs e)
    {
        Label6.Text = (string)Session["CompName"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        if (!this.Page.IsPostBack)
        {
            ToDateFillYear();
            ToDateFillMonth();


            // Months are listed in calendar order, so the zero-based index is the month minus one;
            // the current year is selected by value, which works because ToDateFillYear always
            // reaches it.
            ddlbToDateMonth.SelectedIndex = System.DateTime.Now.Month - 1;
            ddlbToDateYear.SelectedValue = System.DateTime.Now.Year.ToString();

            // The Alias column is the value passed to the stored procedure; index 0 is a
            // placeholder.
            ddlBrand.DataSource = dmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND' order by name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "Alias";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "Select Alias");
            lblDateDisp.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy");
        }
    }

    /// <summary>
    /// Runs "EXEC " plus the given text as one SQL command and returns the first table. A
    /// CommandTimeout of 0 removes the time limit. The column count saved in Session["ColNo"] is
    /// what Button2_Click checks before exporting.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";
        DataSet ds = new DataSet();
        try
        {
            SqlDataAdapter da = new SqlDataAdapter("EXEC " + strSP, connection);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            Session["ErrorPosition"] = "After Fill()";
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
        }
        catch (OdbcException d)
        {
            exp.WriteToLog("GetMyAttendance Function", d.ToString());
        }
        return (ds.Tables[0]);
    }

    private void ToDateFillYear()
    {
        // Years run from 2005 to the later of 2009 and the current year, so the list always
        // includes the present year.
        for (int iYear = 2005; iYear <= Math.Max(2009, System.DateTime.Now.Year); iYear++)
        {
            ddlbToDateYear.Items.Add(iYear.ToString());
        }
    }

    private void ToDateFillMonth()
    {
        // Clearing first keeps the list at exactly twelve entries if this is called again.
        ddlbToDateMonth.Items.Clear();
        ddlbToDateMonth.Items.Add("Jan");
        ddlbToDateMonth.Items.Add("Feb");
        ddlbToDateMonth.Items.Add("Mar");
        ddlbToDateMonth.Items.Add("Apr");
        ddlbToDateMonth.Items.Add("May");
        ddlbToDateMonth.Items.Add("June");
        ddlbToDateMonth.Items.Add("July");
        ddlbToDateMonth.Items.Add("Aug");
        ddlbToDateMonth.Items.Add("Sep");
        ddlbToDateMonth.Items.Add("Oct");
        ddlbToDateMonth.Items.Add("Nov");
        ddlbToDateMonth.Items.Add("Dec");
    }

    #region Web Form Designer generated code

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
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.Button2.Click += new System.EventHandler(this.Button2_Click);
        this.btnExportText.Click += new System.EventHandler(this.btnExportText_Click);
        this.dgAttendance.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgAttendance_ItemDataBound);
        this.dgAttendance.SelectedIndexChanged += new System.EventHandler(this.dgAttendance_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnDisplay_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {
            this.DaysInMonth();
            // Example: Feb in a year divisible by four gives days 1 to 29 of that month.
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            lblDateDisp.Text = "FOR THE MONTH OF " + fromDate.ToString("MMM-yyyy");
            DataGrid1 = new DataTable();
            // The procedure receives the brand alias, then the end date, then the start date, each
            // quoted and formatted yyyy/MM/dd, with any quotes in the brand doubled.
            DataGrid1 = this.GetMyAttendance("SP_SampleDataShipment'" + ddlBrand.SelectedValue.Replace("'", "''") + "','" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();
        }
        catch (OdbcException d)
        {
            exp.WriteToLog("btnDisplay_Click()", d.ToString());
        }
    }

    /// <summary>
    /// Sets daysInMonth for the selected month and year: 31 or 30 by month, and for February 29
    /// when the year divides by 4, otherwise 28. Example: year 2010 with Feb gives a remainder of 2
    /// and therefore 28 days. It also leaves year and Remain set on the page.
    /// </summary>
    public void DaysInMonth()
    {
        int iMonth = 0;
        iMonth = ddlbToDateMonth.SelectedIndex + 1;
        year = int.Parse(ddlbToDateYear.SelectedValue);
        Remain = year % 4;

        if (Remain == 0 && iMonth == 2)
        {
            daysInMonth = 29;
        }
        if (Remain != 0 && iMonth == 2)
        {
            daysInMonth = 28;
        }
        switch (iMonth)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12: daysInMonth = 31; break;
        }
        switch (iMonth)
        {
            case 4:
            case 6:
            case 9:
            case 11: daysInMonth = 30; break;
        }
    }

    private void Button2_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :Button2_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {
            // Without an earlier display there is no column count, so the export returns without
            // sending anything.
            if (Session["ColNo"] == null)
            {
                return;
            }
            int intColNo = (int)Session["ColNo"];
            Export ftoe = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=SampleDataShipment.xls");
            Response.Charset = "";
            Response.ContentType = "application/vnd.ms-excel";
            string strStyle = "";

            // Exports the grid as bound on the page together with the company, title and period
            // labels, passing the session's IndentReport data set as the last argument.
            strStyle = ftoe.Export_to_Excel(dgAttendance, intColNo, "", Label6.Text, Label1.Text, lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);

            Response.Write(strStyle);
            // Response.End stops the page here so only the file content reaches the browser.
            Response.End();
        }
        catch (OdbcException d)
        {
            exp.WriteToLog("Button2_Click()", d.ToString());
        }
    }

    private void btnExportText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :Button2_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {
            Export ftoe = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=QPNM.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string strStyle = "";
            strStyle = createTextFile(Label6.Text, Label1.Text);
            Response.Write(strStyle);
            Response.End();
        }
        catch (OdbcException d)
        {
            exp.WriteToLog("btnExportText_Click()", d.ToString());
        }
    }

    /// <summary>
    /// Reruns the procedure for the selected period and writes each row as comma-separated values
    /// followed by a newline; null cells are left empty.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :Error in createTextFile()";
        Session["ErrorPosition"] = "Before calling SP_SampleDataShipment";
        StringBuilder strB = null;
        try
        {
            strB = new StringBuilder();
            this.DaysInMonth();
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            DataTable tablePrint;
            tablePrint = this.GetMyAttendance("SP_SampleDataShipment'" + ddlBrand.SelectedValue.Replace("'", "''") + "','" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");
            int j = tablePrint.Columns.Count;
            int Counter;
            Counter = 0;// To skip the header row

            foreach (DataRow dr in tablePrint.Rows)
            {
                if (Counter == 0)
                {
                    Counter = 1;
                }
                else
                {
                    for (int i = 0; i < j; i++)
                    {
                        // A null cell still gets its separating comma, so every row has j fields.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            strB.Append(dr[i].ToString());
                            dr[i].ToString();
                        }
                        // No comma follows the last column.
                        if (i < (j - 1))
                        {
                            strB.Append(",");
                        }
                    }
                    strB.Append("\n");
                }
            }
        }
        catch (OdbcException d)
        {
            exp.WriteToLog("Inside createTextFile()", d.ToString());
        }
        return (strB.ToString());
    }

    private void dgAttendance_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    private void dgAttendance_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // Right-aligns every column except the first, for each item the grid binds.
        for (int i = 1; i < (DataGrid1.Columns.Count); i++)
        {

            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
        }
    }

    protected void btnDisplay_Click1(object sender, EventArgs e)
    {
    }
}
