/*
 * Daily dispatch report for the month up to a chosen date. btnDisplay_Click turns txtDate into the
 * first day of its month and the chosen day, runs SP_SDDAreaWise through GetMyAttendance and binds
 * the result to dgAttendance. GetMyAttendance also saves the DataSet and its column count in
 * session as IndentReport and ColNo. Button2_Click reads these to send an Excel download built by
 * Export.Export_to_Excel. btnText_Click runs the procedure again and sends the rows as
 * comma-separated text.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;


public partial class TempDailyDispatch : System.Web.UI.Page
{
    int year;
    int Remain;
    int month;
    int  Colno;
    string connection;
    DateTime tillDate;
    DateTime fromDate;
    DataSet ds = new DataSet();
    /// <summary>
    /// Despite its name this is a DataTable. It is only filled in a request where btnDisplay_Click
    /// runs; on other requests it is a new empty table.
    /// </summary>
    DataTable DataGrid1 = new DataTable();
    Order order = new Order();
    Report Move=new Report();
    Export exp = new Export();

    private void Page_Load(object sender, EventArgs e)
    {
        // The company name from session is shown on every request and used as the heading of both
        // downloads.
        Label6.Text = (string)Session["CompName"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        if (!Page.IsPostBack)
        {
            txtDate.Text =DateTime.Today.ToString("dd-MMM-yyyy");
            lblDateDisp.Text = "FOR THE MONTH OF " + DateTime.Today.ToString("MMM-yyyy") + " Till " + DateTime.Today.ToString("dd-MMM-yyyy");

        }
    }
    /// <summary>
    /// Runs "EXEC " followed by strSP, where strSP already holds the procedure name and its quoted
    /// arguments. The first result table is returned. The whole DataSet and its column count are
    /// left in session for the Excel export. A CommandTimeout of 0 lets the procedure run with no
    /// time limit.
    /// </summary>
    public DataTable GetMyAttendance(string strSP)
    {
        DataSet ds = new DataSet();
        try
        {
            Session["ErrorLocation"] = "TempDailyDispatch ASPX.CS, GetMyAttendance Function";
            Session["ErrorPosition"] = "Before Creating SqlDataAdapter Object";
            SqlDataAdapter adapter = new SqlDataAdapter("EXEC " + strSP, connection);
            Session["ErrorPosition"] = "After Creating SqlDataAdapter Object";
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            Session["IndentReport"] = ds;
            Session["ErrorPosition"] = "After Filling DataSet";
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TempDailyDispatch ASPX.CS, GetMyAttendance Function", ex.ToString());
        }
        return ds.Tables[0];
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btnDisplay.Click += new EventHandler(btnDisplay_Click);
        btnText.Click += new EventHandler(btnText_Click);
        dgAttendance.ItemDataBound += new DataGridItemEventHandler(dgAttendance_ItemDataBound);
        dgAttendance.SelectedIndexChanged += new EventHandler(dgAttendance_SelectedIndexChanged);
        Button2.Click += new EventHandler(Button2_Click);
        this.Load += new EventHandler(Page_Load);
    }

    private void btnDisplay_Click(object sender, EventArgs e)
    {
        // The text is parsed with the current culture. The page fills it in dd-MMM-yyyy form.
        DateTime myDate = Convert.ToDateTime(txtDate.Text);
        tillDate = new DateTime(myDate.Year, myDate.Month,myDate.Day);
        // A date on the 17th gives fromDate the 1st and tillDate the 17th of the same month and
        // year.
        fromDate = new DateTime(myDate.Year, myDate.Month, 1);
        lblDateDisp.Text = fromDate.ToString("yyyy-MM-dd");
        // The label shows the month name from Report.getMonthInWords, and the day without a
        // leading zero.
        lblDateDisp.Text = "FOR THE MONTH OF " + Move.getMonthInWords(myDate.Month) + "-" + myDate.Year + " Till " + myDate.Day + "-" + Move.getMonthInWords(myDate.Month) + "-" + myDate.Year;

        DataGrid1 = new DataTable();
        // The till date is passed before the from date, both in yyyy/MM/dd form inside single
        // quotes.
        DataGrid1=GetMyAttendance("SP_SDDAreaWise'" +tillDate.ToString("yyyy/MM/dd")+"','"+fromDate.ToString("yyyy/MM/dd")+"'");
        // DataBind raises ItemDataBound for each grid item, and that handler right-aligns columns
        // using DataGrid1.
        dgAttendance.DataSource = DataGrid1;
        dgAttendance.DataBind();

    }

    private void Button2_Click(object sender, EventArgs e)
    {
        // ColNo is set only by GetMyAttendance, so nothing is exported if no report ran in this
        // session.
        if (Session["ColNo"] == null)
            return;
        int ColNum = (int)Session["ColNo"];
        Response.Clear();
        // Response.End after the write stops the rest of the page from rendering, so only the
        // export text is sent.
        Response.AddHeader("content-disposition", "attachment;filename=DAILY DISPATCH.xls");
        Response.Charset = "";
        Response.ContentType = "application/vnd.ms-excel";
        string strStartVal;
        strStartVal = "";
        // The export is built from the grid, the saved DataSet, the company name, a fixed title
        // and the date label.
        strStartVal = exp.Export_to_Excel(dgAttendance, ColNum, "", Label6.Text, "Shipment Daily Dispatch", lblDateDisp.Text,"",(DataSet)Session["IndentReport"]);
        Response.Write(strStartVal);
        Response.End();
    }
    private void ddlbToDateYear_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
   
    private void btnText_Click(object sender, EventArgs e)
    {
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=DAILY_DISPATCH.csv");
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";
        string strStartVal;
        strStartVal = "";
        strStartVal = createTextFile(Label6.Text, "Shipment Daily Dispatch");
        Response.Write(strStartVal);
        Response.End();
    }
    /// <summary>
    /// Runs the procedure again for the date in txtDate and writes one line per row. Column 0 is
    /// skipped, and the remaining values are joined by commas. A DBNull becomes an empty field. For
    /// four columns with values x, a, null and c, the line is "a,,c". Values are not quoted, so a
    /// comma inside a value adds a field.
    /// </summary>
    private string createTextFile(string CName, string ReportTitle)
    {
        System.Text.StringBuilder arr = new System.Text.StringBuilder();

        DateTime myDate = Convert.ToDateTime(txtDate.Text);
        tillDate = new DateTime(myDate.Year, myDate.Month, myDate.Day);
        fromDate = new DateTime(myDate.Year, myDate.Month, 1);

        DataTable dt = GetMyAttendance("SP_SDDAreaWise'" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");
        int colno = dt.Columns.Count;
        foreach (DataRow row in dt.Rows)
        {
            {
                for (int i = 1; i < colno; i++)
                {
                    if (!Convert.IsDBNull(row[i]))
                    {
                        arr.Append(row[i].ToString());
                        row[i].ToString();
                    }

                    // No comma after the last column, so each line has colno - 2 commas.
                    if (i < colno - 1)
                        arr.Append(",");
                }

            }
            arr.Append("\n");


        }
        return arr.ToString();
    }
    private void dgAttendance_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    private void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Columns from index 2 onward are right-aligned in every item, including header and
        // footer. The loop runs only when DataGrid1 was filled in this request.
        for (int i = 2; i < DataGrid1.Columns.Count; i++)
        {
            e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;

        }
    }
}
