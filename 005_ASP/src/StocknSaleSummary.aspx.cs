/*
 * Builds a monthly stock and sales summary from a chosen month and year. btnDisplay_Click first
 * calls DaysInMonth, which sets the daysInMonth field that the last-day date needs. It then passes
 * the month's last and first days to SP_StocknSalesSummary through GetMyAttendance and binds the
 * returned table to dgAttendance. GetMyAttendance stores the result's column count in
 * Session["ColNo"], and the Excel export needs it, so Display must run first. The CSV export
 * re-runs the query itself.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class SalesnStockSummary : Page
{
    private int Colno;
    private int Remain;
    private int daysInMonth;
    private int year;
    private string connection;
    private DateTime tillDate;
    private DateTime fromDate;
    /// <summary>
    /// The table bound in the current request; dgAttendance_ItemDataBound reads its column count
    /// while DataBind runs.
    /// </summary>
    private DataTable DataGrid1;

    protected HtmlHead Head1;
    protected Label lblDateDisp;
    protected Label Label4;
    protected DropDownList ddlbToDateYear;
    protected DropDownList ddlbToDateMonth;
    protected Button btnDisplay;
    protected Button btnExportToExcel;
    protected Button btnExportToCSV;
    protected DataGrid dgAttendance;
    protected HtmlForm Form1;

    private Order order = new Order();
    /// <summary>
    /// Fields are rebuilt on every request, so this holds the heading only during the first load.
    /// On postbacks it is the empty string.
    /// </summary>
    private string strHeading = "";
    private GenClass dmGen = new GenClass();
    private Export exp = new Export();

    public SalesnStockSummary()
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        btnExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportToExcel, "").ToString());
        // Read on every request; GetMyAttendance opens its adapter with it.
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        if (!this.Page.IsPostBack)
        {
            strHeading = dmGen.getPageHeading(Path.GetFileName(Request.Path), 0);
            ToDateFillYear();
            ToDateFillMonth();
            // The index matches the month because ToDateFillMonth adds the twelve months in order.
            ddlbToDateMonth.SelectedIndex = DateTime.Now.Month - 1;
            // The current year is always in the list, because ToDateFillYear runs up to
            // DateTime.Now.Year.
            ddlbToDateYear.SelectedValue = DateTime.Now.Year.ToString();
            lblDateDisp.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy");
        }
    }

    public DataTable GetMyAttendance(string strSP)
    {
        return GetMyAttendance(strSP, new string[0]);
    }

    private DataTable GetMyAttendance(string strSP, params string[] args)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :GetMyAttendance()";
        Session["ErrorPosition"] = "Before EXEC";
        DataSet dsAttendance = new DataSet();
        try
        {
            string commandText = "EXEC " + strSP;
            for (int i = 0; i < args.Length; i++)
            {
                commandText += (i == 0 ? " " : ", ") + "@p" + i;
            }
            SqlDataAdapter adapter = new SqlDataAdapter(commandText, connection);
            // A timeout of 0 lets the command run without a time limit.
            adapter.SelectCommand.CommandTimeout = 0;
            for (int i = 0; i < args.Length; i++)
            {
                adapter.SelectCommand.Parameters.AddWithValue("@p" + i, args[i]);
            }
            adapter.Fill(dsAttendance);
            Session["ErrorPosition"] = "After Fill()";
            Colno = dsAttendance.Tables[0].Columns.Count;
            // Updated after each successful fill, so the Excel export uses the column count of the
            // latest query.
            Session["ColNo"] = Colno;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :GetMyAttendance()", ex.ToString());
        }
        // Returns the first result set.
        return dsAttendance.Tables[0];
    }

    private void ToDateFillYear()
    {
        // Item text and value are the same, so SelectedValue parses directly as the year.
        ddlbToDateYear.Items.Add("2005");
        ddlbToDateYear.Items.Add("2006");
        ddlbToDateYear.Items.Add("2007");
        ddlbToDateYear.Items.Add("2008");
        ddlbToDateYear.Items.Add("2009");
        for (int y = 2010; y <= DateTime.Now.Year; y++)
        {
            ddlbToDateYear.Items.Add(y.ToString());
        }
    }

    private void ToDateFillMonth()
    {
        // Clearing first keeps repeated calls from duplicating months; index 0–11 maps to months
        // 1–12.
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

    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before EXEC SP_StocknSalesSummary";
        try
        {
            DaysInMonth();
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            // Depends on DaysInMonth having just set daysInMonth for this same month and year.
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            lblDateDisp.Text = "FOR THE MONTH OF " + fromDate.ToString("MMM-yyyy");
            DataGrid1 = new DataTable();
            // The last day is passed first as @p0 and the first day as @p1, both as yyyy/MM/dd
            // strings.
            DataGrid1 = GetMyAttendance("SP_StocknSalesSummary", tillDate.ToString("yyyy/MM/dd"), fromDate.ToString("yyyy/MM/dd"));
            dgAttendance.DataSource = DataGrid1;
            dgAttendance.DataBind();
            Session["ErrorPosition"] = "After DataBind() ";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Sets daysInMonth for the selected month. February uses only the year mod 4: 2008 gives 29
    /// and 2010 gives 28. The switch covers every month except February.
    /// </summary>
    public void DaysInMonth()
    {
        int month = ddlbToDateMonth.SelectedIndex + 1;
        year = int.Parse(ddlbToDateYear.SelectedValue);
        Remain = year % 4;
        if (Remain == 0 && month == 2)
        {
            daysInMonth = 29;
        }
        if (Remain != 0 && month == 2)
        {
            daysInMonth = 28;
        }
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                daysInMonth = 31;
                break;
            case 4:
            case 6:
            case 9:
            case 11:
                daysInMonth = 30;
                break;
        }
    }

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        // Nothing to export until Display has been run in this session.
        if (Session["ColNo"] == null)
        {
            return;
        }
        // The cast works because GetMyAttendance stores the count as an int.
        int columnCount = (int)Session["ColNo"];
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnExportToExcel_Click()";
        Session["ErrorPosition"] = "Before btnExportToExcel_Click()";
        try
        {
            // The session extension is used both in the file name and by AddExcelObject when it
            // writes the file.
            string extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            string fileName = (string)Session["UserName"] + "_SampleDataDepletion_" + DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + "." + extension;
            string content = exp.Export_to_Excel(dgAttendance, columnCount, "", (string)Session["CompName"], strHeading, lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            string filePath = Server.MapPath(fileName);
            // The file is written beside this page, so the script below can open it by its bare
            // name.
            exp.AddExcelObject(filePath, content, extension);
            string script = "<script language=JavaScript>window.open('" + fileName + "', 'SampleDataDepletion','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :btnExportToExcel_Click()", ex.ToString());
        }
    }

    protected void btnExportToCSV_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnExportText_Click()";
        Session["ErrorPosition"] = "Before createTextFile()";
        try
        {
            Response.Clear();
            // The download is named from the session UserId and the time to the second.
            Response.AddHeader("content-disposition", "attachment;filename=" + (string)Session["UserId"] + "_StocknSalesSummary_" + DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            // createTextFile re-runs the query for the selected month, so this export works
            // without a prior Display.
            string content = createTextFile((string)Session["CompName"], strHeading);
            Response.Write(content);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :btnExportText_Click()", ex.ToString());
        }
    }

    protected string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :createTextFile()";
        Session["ErrorPosition"] = "Before DaysInMonth()";
        StringBuilder text = new StringBuilder();
        try
        {
            DaysInMonth();
            // Builds the same month range as btnDisplay_Click.
            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), ddlbToDateMonth.SelectedIndex + 1, daysInMonth);
            DataTable table = GetMyAttendance("SP_StocknSalesSummary", tillDate.ToString("yyyy/MM/dd"), fromDate.ToString("yyyy/MM/dd"));
            int columnCount = table.Columns.Count;
            Session["ErrorPosition"] = "After calling SP_StocknSalesSummary";
            // Values are written as they are, without quotes, so a value containing a comma shifts
            // the columns after it.
            foreach (DataRow row in table.Rows)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    // A null value becomes an empty field, so a row (A, null, 5) is written as
                    // "A,,5" followed by "\n".
                    if (!Convert.IsDBNull(row[column]))
                    {
                        text.Append(row[column].ToString());
                    }
                    if (column < columnCount - 1)
                    {
                        text.Append(",");
                    }
                }
                text.Append("\n");
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :createTextFile()", ex.ToString());
        }
        return text.ToString();
    }

    protected void dgAttendance_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    protected void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Starts at 1, so only the first column keeps its default alignment. The count comes from
        // DataGrid1, which btnDisplay_Click sets before DataBind raises this event.
        for (int column = 1; column < DataGrid1.Columns.Count; column++)
        {
            e.Item.Cells[column].HorizontalAlign = HorizontalAlign.Right;
        }
    }
}
