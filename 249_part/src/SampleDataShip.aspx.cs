/*
 * Reports sample shipments for one brand and one calendar month. On the first request it fills the
 * year, month and brand lists. Display turns the chosen month into a first and a last day, runs
 * SP_SampleDataShipment through GetMyAttendance and binds the result to dgAttendance. The Excel
 * button renders that grid with Session["ColNo"] as the column count. The text button runs the
 * procedure again and writes its rows as comma-separated text. DaysInMonth must run before
 * fromDate and tillDate are built, and both must be set before ShipmentParameters reads them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;

public class SampleDataShip : System.Web.UI.Page
{
    Order order = new Order();
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Column count of the latest procedure result; GetMyAttendance also copies it to
    /// Session["ColNo"] for the Excel export.
    /// </summary>
    int Colno;
    int Remain;
    /// <summary>
    /// Last day of the selected month, set by DaysInMonth and used as the day of tillDate.
    /// </summary>
    int daysInMonth;
    int year;
    string connection;
    DateTime tillDate;
    DateTime fromDate;
    /// <summary>
    /// Result of the latest Display; dgAttendance_ItemDataBound reads its column count while the
    /// grid binds in the same request.
    /// </summary>
    DataTable DataGrid1;

    protected Header Header1;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblDateDisp;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateYear;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateMonth;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button btnExportText;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // The company name from the session heads the page and is passed to both exports.
        Label6.Text = (string)Session["CompName"];
        // SQL Server connection string used by GetMyAttendance; the brand list reads a different
        // setting, ConnectionString.
        connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

        // The lists are filled only on the first request; on postbacks they come back from view
        // state with the user's selections.
        if (!this.Page.IsPostBack)
        {
            ToDateFillYear();
            ToDateFillMonth();
            // The month list holds Jan to Dec in order, so index = month - 1; March gives index 2.
            ddlbToDateMonth.SelectedIndex = DateTime.Now.Month - 1;
            ddlbToDateYear.SelectedValue = DateTime.Now.Year.ToString();
            // Binds brand names as text and their Alias as the value sent to the procedure as
            // @Brand.
            ddlBrand.DataSource = dmGen.FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRAND' order by name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "Alias";
            ddlBrand.DataBind();
            // The placeholder at index 0 has its text as its value, so leaving it selected sends
            // "Select Alias" as @Brand.
            ddlBrand.Items.Insert(0, "Select Alias");
            lblDateDisp.Text = "FOR THE MONTH OF " + System.DateTime.Today.ToString("MMM-yyyy");
        }
    }

    public DataTable GetMyAttendance(string strSP)
    {
        // Runs the procedure with no parameters.
        return GetMyAttendance(strSP, new SqlParameter[0]);
    }

    private DataTable GetMyAttendance(string strSP, SqlParameter[] parameters)
    {

        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :GetMyAttendance Function";
        Session["ErrorPosition"] = "Before EXEC stored proc";

        DataSet ds = new DataSet();

        try
        {

            // strSP carries named markers such as @Brand after EXEC, and the parameters added
            // below bind to them by name.
            SqlDataAdapter da = new SqlDataAdapter("EXEC " + strSP, connection);
            da.SelectCommand.Parameters.AddRange(parameters);
            da.SelectCommand.CommandTimeout = 0; // Making 0 means infinity
            da.Fill(ds);

            Session["ErrorPosition"] = "After Fill()";

            // The column count is kept in the session because the Excel export runs on a later
            // postback, where Colno no longer holds it.
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetMyAttendance Function", ex.ToString());
        }
        return ds.Tables[0];
    }

    /// <summary>
    /// Reads the fromDate and tillDate fields, so callers set them first; for March 2008 this sends
    /// "2008/03/01" and "2008/03/31". The "/" in the format is the current culture's date
    /// separator.
    /// </summary>
    private SqlParameter[] ShipmentParameters()
    {
        return new SqlParameter[]
        {
            new SqlParameter("@Brand", ddlBrand.SelectedValue),
            new SqlParameter("@TillDate", tillDate.ToString("yyyy/MM/dd")),
            new SqlParameter("@FromDate", fromDate.ToString("yyyy/MM/dd"))
        };
    }

    /// <summary>
    /// Each item's text is also its value, so SelectedValue parses straight to the year.
    /// </summary>
    private void ToDateFillYear()
    {
        ddlbToDateYear.Items.Add("2005");
        ddlbToDateYear.Items.Add("2006");
        ddlbToDateYear.Items.Add("2007");
        ddlbToDateYear.Items.Add("2008");
        ddlbToDateYear.Items.Add("2009");
    }

    private void ToDateFillMonth()
    {
        // Clearing first keeps the twelve months at indexes 0 to 11, which the date code turns
        // into month numbers.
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
        // The handlers wired in InitializeComponent, Page_Load among them, are attached before
        // base.OnInit runs.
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

    private void btnDisplay_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";

        try
        {

            // Must come first, because tillDate uses the daysInMonth it sets.
            DaysInMonth();
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            // For Feb 2008, fromDate is 1 Feb and tillDate is 29 Feb.
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            lblDateDisp.Text = "FOR THE MONTH OF " + fromDate.ToString("MMM-yyyy");
            DataGrid1 = new DataTable();
            DataGrid1 = GetMyAttendance("SP_SampleDataShipment @Brand, @TillDate, @FromDate", ShipmentParameters());

            // Binding raises dgAttendance_ItemDataBound for each item, and that handler reads
            // DataGrid1.
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Any year divisible by 4 gives a 29-day February: 2008 gives 29 and 2009 gives 28. The two
    /// switches set 31 or 30 for the other months, so April gives 30.
    /// </summary>
    public void DaysInMonth()
    {
        int mon = 0;
        mon = ddlbToDateMonth.SelectedIndex + 1;
        year = int.Parse(ddlbToDateYear.SelectedValue);
        Remain = year % 4;
        if ((Remain == 0) && (mon == 2)) { daysInMonth = 29; }
        if ((Remain != 0) && (mon == 2)) { daysInMonth = 28; }
        switch (mon)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12: daysInMonth = 31; break;
        }
        switch (mon)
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

          
            // Session["ColNo"] is set only by a Display or text export on this session; without it
            // nothing is exported.
            if (Session["ColNo"] == null) return;
            int Colno = (int)Session["ColNo"];
            Export Tomexport = new Export();
            // Clearing discards buffered page output so the response carries only the spreadsheet
            // text; Response.End below stops the rest of the page from rendering.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=SampleDataShipment.xls");
            Response.Charset = "";
            Response.ContentType = "application/vnd.ms-excel";
            string attachment = "";

            // Renders the grid as bound on the page, together with Session["IndentReport"],
            // instead of running the procedure again.
            attachment = Tomexport.Export_to_Excel(dgAttendance, Colno, "", Label6.Text, Label1.Text, lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);
            Response.Write(attachment);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Button2_Click()", ex.ToString());
        }




    }

    private void btnExportText_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :Button2_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";
        try
        {


            Export ct = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=QPNM.csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string attachment = "";
            // createTextFile queries again with the current list selections, so the file reflects
            // the lists as they are now, not the grid.
            attachment = createTextFile(Label6.Text, Label1.Text);
            Response.Write(attachment);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExportText_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Each row becomes one line of values joined by commas with "\n" at the end, and a DBNull
    /// gives an empty field: ("A", DBNull, 5) becomes "A,,5".
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in SampleDataShip.aspx.cs :Error in createTextFile()";
        Session["ErrorPosition"] = "Before calling SP_SampleDataShipment";

        StringBuilder New_attch = null;

        try
        {
            New_attch = new StringBuilder();
            // Works out the same month range as btnDisplay_Click, because the fields do not
            // survive between requests.
            DaysInMonth();
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);

            DataTable DataGridToPrint = GetMyAttendance("SP_SampleDataShipment @Brand, @TillDate, @FromDate", ShipmentParameters());

            int Colnoo = DataGridToPrint.Columns.Count;
            foreach (DataRow Navrow in DataGridToPrint.Rows)
            {
                {
                    for (int i = 0; i < Colnoo; i++)
                    {
                        if (!(Convert.IsDBNull(Navrow[i])))
                        {
                            New_attch.Append(Navrow[i].ToString());
                        }
                        if (i < Colnoo - 1)
                        {
                            New_attch.Append(",");
                        }
                    }
                    New_attch.Append("\n");
                }
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Inside createTextFile()", ex.ToString());
        }
        // If an OdbcException is caught, this returns the rows written before it.
        return (New_attch.ToString());
    }

    private void dgAttendance_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }
    private void dgAttendance_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // Right-aligns every cell after the first; the loop runs for header and footer items as
        // well as data rows.
        for (int i = 1; i < DataGrid1.Columns.Count; i++)
        {
            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
        }
    }


    protected void btnDisplay_Click1(object sender, EventArgs e)
    {

    }
}
