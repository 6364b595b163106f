/*
 * Shows a monthly stock and sales summary for a chosen month and year, and exports it to Excel or
 * CSV. On first load, the year and month lists are filled and the current month is selected.
 * Display works out the first and last day of the chosen month through DaysInMonth, runs
 * SP_StocknSalesSummary with those dates through GetMyAttendance, and binds the first result table
 * to dgAttendance. Excel export relies on the column count stored in Session by that run, while
 * CSV export reruns the procedure and streams the rows directly.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
public partial class SalesnStockSummary : System.Web.UI.Page
{
    /// <summary>
    /// Remain, year and daysInMonth are written by DaysInMonth; daysInMonth must be computed before
    /// the month-end date is built.
    /// </summary>
    int Colno=0; int Remain = 0;  int daysInMonth = 0;int year = 0;
    
    /// <summary>
    /// Read on every load, so the click handlers have it on postbacks.
    /// </summary>
    private string connection;
    /// <summary>
    /// DataGrid1 is set in btnDisplay_Click and read by dgAttendance_ItemDataBound, which runs
    /// during DataBind in the same request.
    /// </summary>
    Order order = new Order();  private DateTime tillDate; private DateTime fromDate; DataTable DataGrid1;
    string strHeading = "";
    GenClass dmGen = new GenClass(); Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables each button on click and posts back by script, so a double click sends only one
        // request.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        btnExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportToExcel, "").ToString());

        connection = ConfigurationSettings.AppSettings["SqlConnectionString"]; 
        if (!this.Page.IsPostBack)
        {
            strHeading = dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),0);

            ToDateFillYear();
            ToDateFillMonth();
            // Month items are in calendar order, so the index is the month number minus one; the
            // current year is always in the year list.
            ddlbToDateMonth.SelectedIndex = System.DateTime.Now.Month -1;
            ddlbToDateYear.SelectedValue = System.DateTime.Now.Year.ToString();
            lblDateDisp.Text = "FOR THE MONTH OF " + System.DateTime.Today.ToString("MMM-yyyy");
        }
    }
        /// <summary>
        /// Runs "EXEC " followed by the given procedure text, with no command timeout, and returns
        /// the first result table. Callers put the procedure arguments into strSP themselves.
        /// </summary>
        public DataTable GetMyAttendance(string strSP)
        {
            Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :GetMyAttendance()";
            Session["ErrorPosition"] = "Before EXEC";

            DataSet myDataSet = new DataSet(); 
            try
            {
                SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter("EXEC "+strSP, connection);
                mySqlDataAdapter.SelectCommand.CommandTimeout = 0;
                mySqlDataAdapter.Fill(myDataSet);
                Session["ErrorPosition"] = "After Fill()";
                
                // The column count is kept in Session because the Excel export reads it on a later
                // postback. That export does nothing if Display has not been run first.
                Colno = myDataSet.Tables[0].Columns.Count;
                Session["ColNo"] = Colno;
           }
            catch (OdbcException ex)
            {
                exp.WriteToLog(" SalesnStockSummary.aspx.cs :GetMyAttendance()", ex.ToString());
            }
            return myDataSet.Tables[0];
        }
        
        /// <summary>
        /// Lists the years from 2005 up to and including the current year, giving the current year
        /// minus 2004 items.
        /// </summary>
        private void ToDateFillYear()
        {
            ddlbToDateYear.Items.Add("2005");
            ddlbToDateYear.Items.Add("2006");
            ddlbToDateYear.Items.Add("2007");
            ddlbToDateYear.Items.Add("2008");
            ddlbToDateYear.Items.Add("2009");
            for (int y = 2010; y <= System.DateTime.Now.Year; y++)
                ddlbToDateYear.Items.Add(y.ToString());
        }
        /// <summary>
        /// The order of items must stay Jan to Dec, because callers turn SelectedIndex + 1 into the
        /// month number; clearing first prevents duplicate items.
        /// </summary>
        private void ToDateFillMonth()
        {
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
        protected void btnDisplay_Click(object sender, System.EventArgs e)
        {
            Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnDisplay_Click()";
            Session["ErrorPosition"] = "Before EXEC SP_StocknSalesSummary";
            try
            {
                DaysInMonth();

                // DaysInMonth must run first, because tillDate uses daysInMonth as the day of the
                // chosen month.
                fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), this.ddlbToDateMonth.SelectedIndex + 1, 1);
                tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), this.ddlbToDateMonth.SelectedIndex + 1, daysInMonth);

                lblDateDisp.Text = "FOR THE MONTH OF " + fromDate.ToString("MMM-yyyy");

                DataGrid1 = new System.Data.DataTable();

                // The procedure receives the month's last day first and its first day second, both
                // as quoted yyyy/MM/dd text written right after the name.
                DataGrid1 = this.GetMyAttendance("SP_StocknSalesSummary'" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd")+ "'");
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
        /// Sets daysInMonth from the selected month and year. February gets 29 days when the year
        /// divides by 4 and 28 otherwise; the other months get 31 or 30 from the two switches. For
        /// example, month 4 gives 30.
        /// </summary>
        public void DaysInMonth()
        {
            int month = 0;

            month = ddlbToDateMonth.SelectedIndex + 1;
            year = int.Parse(ddlbToDateYear.SelectedValue);
            Remain = year % 4;

            if (Remain == 0 && month == 2)
            { daysInMonth = 29; }

            if (Remain != 0 && month == 2)
            { daysInMonth = 28; }

            switch (month)
            {
                case 1: daysInMonth = 31;
                    break;
                case 3: daysInMonth = 31;
                    break;
                case 5: daysInMonth = 31;
                    break;
                case 7: daysInMonth = 31;
                    break;
                case 8: daysInMonth = 31;
                    break;
                case 10: daysInMonth = 31;
                    break;
                case 12: daysInMonth = 31;
                    break;
            }
            switch (month)
            {
                case 4: daysInMonth = 30;
                    break;
                case 6: daysInMonth = 30;
                    break;
                case 9: daysInMonth = 30;
                    break;
                case 11: daysInMonth = 30;
                    break;
            }

        }
    /// <summary>
    /// Uses the grid as last bound, the stored column count, the company name, the date label and
    /// Session["IndentReport"]; Export_to_Excel builds the output text, and AddExcelObject writes
    /// it to a file named from the user name, "_SampleDataDepletion_", a timestamp and the session
    /// extension.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, System.EventArgs e)
    {
        string sPath = string.Empty;
        string filePath = string.Empty;
        string FileExtn = string.Empty;

        // Nothing to export until Display has been run in this session (GetMyAttendance sets ColNo).
        if (Session["ColNo"] == null)
        {
            return;
        }
        int GetCol = (int)Session["ColNo"];

        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnExportToExcel_Click()";
        Session["ErrorPosition"] = "Before btnExportToExcel_Click()";

        try
        {
            FileExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            sPath = (string)Session["UserName"] + "_SampleDataDepletion_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtn;
            string strOutPut = string.Empty; 
            strOutPut = exp.Export_to_Excel(dgAttendance, GetCol, "", (string)Session["CompName"], (string)strHeading, this.lblDateDisp.Text, "", (DataSet)Session["IndentReport"]);
            Session["ErrorPosition"] = "After calling btnExportToExcel_Click()";
            filePath = Server.MapPath(sPath);
            exp.AddExcelObject(filePath, strOutPut, FileExtn);

            // The file is opened in a popup through a startup script registered at most once per
            // request.
            string strScript = "<script language=JavaScript>window.open('" + sPath + "', 'SampleDataDepletion','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!this.Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :btnExportToExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Streams the CSV as an attachment named from the user id and a timestamp. Response.Clear
    /// drops any page output written so far, and Response.End stops the page after the text is
    /// written.
    /// </summary>
    protected void btnExportToCSV_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :btnExportText_Click()";
        Session["ErrorPosition"] = "Before createTextFile()";

        try
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + (string)Session["UserId"] + "_StocknSalesSummary_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            String strCsv = "";
            strCsv = this.createTextFile((string)Session["CompName"], strHeading);

            Response.Write(strCsv);
            Response.End();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :btnExportText_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Rebuilds the month dates from the dropdowns and reruns the procedure instead of reading the
    /// grid, so it works without a prior Display. Each row becomes one line with fields joined by
    /// commas; a DBNull field is left empty, so the row (A, null, 5) gives "A,,5".
    /// </summary>
    protected string createTextFile(string CName, string ReportTitle)
    {
        Session["ErrorLocation"] = "Error in SalesnStockSummary.aspx.cs :createTextFile()";
        Session["ErrorPosition"] = "Before DaysInMonth()";

        StringBuilder sb = new StringBuilder();
        
        try
        {
            DaysInMonth();

            fromDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), this.ddlbToDateMonth.SelectedIndex + 1, 1);
            tillDate = new DateTime(int.Parse(ddlbToDateYear.SelectedValue), this.ddlbToDateMonth.SelectedIndex + 1, daysInMonth);

            DataTable gridTable;

            gridTable = this.GetMyAttendance("SP_StocknSalesSummary'" + tillDate.ToString("yyyy/MM/dd") + "','" + fromDate.ToString("yyyy/MM/dd") + "'");

            int iColCount = gridTable.Columns.Count;

            Session["ErrorPosition"] = "After calling SP_StocknSalesSummary";

            foreach (DataRow myRow in gridTable.Rows)
            {
                // No column header line is written.
                {
                    for (int i = 0; i < iColCount; i++)
                    {
                        if (!Convert.IsDBNull(myRow[i]))
                        {
                            sb.Append(myRow[i].ToString());
                        }
                        if (i < iColCount - 1)
                            sb.Append(",");
                    }
                    sb.Append("\n");
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SalesnStockSummary.aspx.cs :createTextFile()", ex.ToString());
        }
        return sb.ToString();
    }

        protected void dgAttendance_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Right-aligns every cell from the second column on and leaves the first column's
        /// alignment unchanged. The loop uses DataGrid1's column count, so it depends on
        /// btnDisplay_Click having set DataGrid1 in this request before binding.
        /// </summary>
        protected void dgAttendance_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            for (int i = 1; i < DataGrid1.Columns.Count; i++)
            {
                e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;

            }
        }
}
