/*
 * Builds a dealer-wise data-status report for either one calendar month (the "Day" option, picked
 * from the month and year dropdowns) or a typed from/to range (the "Month" option). It runs two
 * stored procedures and renders the result as an HTML table that is shown on the page and can be
 * saved as an .xls file. Page_Load fills the dropdowns and seeds the range textboxes on the first
 * request only. btnGenerate_Click stores the result DataSet, the chosen option and the report
 * title in session. btnExoprtToExcel_Click reads those session values back, so Generate has to run
 * first in the same session.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Text;



    public partial class DealerwiseSalesExits : System.Web.UI.Page
{
    private string strOptionSelected = "";
    private string strReportTitle = "";
    private string FromDate = "";
    private string ToDate = "";
    private string strDivisionName = "";
    private string RadioSelected = "";
    private string uid = "";
    private string DivsionId = "";
    private string DayOrMonth = "";
    /// <summary>
    /// Connection string read once per page instance from app settings; Page_Load assigns it again
    /// to the first connection.
    /// </summary>
    private string ConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
    string sessionRadio = "";
    private String strCurrentMonth = "";
    private String strCurrentYear = "";
    private string strSPCall = "";
    string strAreaId = "";
    string strUserId = "";
    public string colGroup="";
    /// <summary>
    /// Zero-based month index and parsed year, overwritten by getFromDate and getToDate each time
    /// they run.
    /// </summary>
    private int MonthSelected;
    private int YearSelected;

    /// <summary>
    /// Shared connection used in turn by YearBind, GetDivisionId and the distributor/division
    /// lookup in btnGenerate_Click; each of them opens it and closes it again before the next one
    /// runs.
    /// </summary>
    SqlConnection ConnectionDealerSales1 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    /// <summary>
    /// Used only for the report procedure; the using block in btnGenerate_Click disposes it when
    /// the report is done.
    /// </summary>
    SqlConnection ConnectionDealerSales2 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    /// <summary>
    /// Replaced with a new command inside btnGenerate_Click; YearBind only passes it to an adapter
    /// constructor and then swaps in its own command.
    /// </summary>
    SqlCommand cmdAutoComp = new SqlCommand();
    Export Exp = new Export();
    GenClass objGenClass = new GenClass();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Timing fields; btnGenerate_Click sets the start and end times and writes the span to the
    /// report log.
    /// </summary>
    DateTime dtSpExecutionStartTime = DateTime.Now;
    DateTime dtSpExecutionEndTime = DateTime.Now;
    TimeSpan TStimeDiff = new TimeSpan();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Read on every request, including postbacks; strUserId feeds
        // prGetUserWiseDistributorDivision.
        strAreaId = (string)Session["UserAreaID"];
        strUserId = (string)Session["UserID"];
        ConnectionDealerSales1.ConnectionString = ConString;

        // Dropdown items and textbox values are only seeded on the first request; on postback the
        // values the user posted are left as they are.
        if (!IsPostBack)
        {
            lblDistributor.Text = objGenClass.getLabelName("DISTRIBUTOR");

            // DD_Monthbind has to run before the date strings below, because it sets
            // strCurrentMonth to the three-letter month abbreviation that they use.
            DD_Monthbind();
            YearBind();

            DateTime dtToday = DateTime.Today;
            DateTime dtfirst = new DateTime(dtToday.Year, dtToday.Month, 1);
            // Day of the first of the month plus the abbreviation and year, e.g. a July request
            // gives "1-Jul-" followed by the year; the day is not zero-padded.
            Session["FromMonth"] = dtfirst.Day + "-" + strCurrentMonth + "-" + dtfirst.Year;
            txtFromMonth.Text = Session["FromMonth"].ToString();

            // Moving forward one month and back one day lands on the last day of the current
            // month, so the year and month below still match strCurrentMonth.
            dtfirst = dtfirst.AddMonths(1);
            dtfirst = dtfirst.AddDays(-1);
            // DaysInMonth gives the last day's number, e.g. February in a leap year gives
            // "29-Feb-" plus the year.
            Session["ToMonth"] = System.DateTime.DaysInMonth(dtfirst.Year, dtfirst.Month) + "-" + strCurrentMonth + "-" + dtfirst.Year.ToString();
            txtToMonth.Text = Session["ToMonth"].ToString();

            CustAutoCompleteExtender1.ContextKey = "";
        }

        // uid is the value sent as @UserId to the report procedure, read from the "UserId" session
        // key.
        uid = (string)Session["UserId"];
    }


    //This function binds the month with dropdownlist
    private void DD_Monthbind()
    {

        // GetInstance(null) returns the current culture's format info, so month names follow the
        // request culture.
        System.Globalization.DateTimeFormatInfo Month = System.Globalization.DateTimeFormatInfo.GetInstance(null);

        for (int i = 1; i < 13; i++)
        {
            // Item text is the month name and item value is 1 to 12; getToDate relies on this
            // January-to-December order because it uses the item index as the month number.
            ddlMonth.Items.Add(new ListItem(Month.GetMonthName(i), i.ToString()));
        }
        strCurrentMonth = DateTime.Now.Month.ToString();
        strCurrentMonth = Month.GetMonthName(Convert.ToInt32(strCurrentMonth));
        // The list starts at January, so the selected index ends up as the current month minus
        // one.
        ddlMonth.SelectedIndex = ddlMonth.Items.IndexOf(ddlMonth.Items.FindByText(strCurrentMonth));
        Session["SelectedMonthIndex"] = ddlMonth.Items.IndexOf(ddlMonth.Items.FindByText(strCurrentMonth));
        // Cuts the name to its first three letters, e.g. "September" becomes "Sep", which is the
        // form used in the date strings.
        strCurrentMonth = strCurrentMonth.Substring(0, 3);
        Session["CurrentMonth"] = strCurrentMonth;
    }
    
    
    //This subroutine bind the Years in DropDownList
    private void YearBind()
    {
        // The connection is opened before the using block, which disposes it when the block ends.
        ConnectionDealerSales1.Open();
        using (ConnectionDealerSales1)
        using (SqlCommand cmd = new SqlCommand("Select Distinct YEAR  from PDate order by year"))
        {
            cmd.CommandType = CommandType.Text;
            cmd.Connection = ConnectionDealerSales1;
            // The adapter is built around cmdAutoComp, but its SelectCommand is replaced on the
            // next line, so the PDate query is the one that actually runs.
            using (SqlDataAdapter sqlDA = new SqlDataAdapter(cmdAutoComp))
            {
                sqlDA.SelectCommand = cmd;
                DataTable dtb = new DataTable();
                DataSet ds = new DataSet();
                // Fill on an already open connection leaves it open; the table is then bound with
                // the year as both text and value.
                sqlDA.Fill(ds, "result_name");
                dtb = ds.Tables["result_name"];
                ddlYear.DataSource = dtb;
                ddlYear.DataValueField = "Year";
                ddlYear.DataTextField = "Year";
                ddlYear.DataBind();
            }
        }
        strCurrentYear = DateTime.Now.Year.ToString();
        Session["CurrentYear"] = strCurrentYear;
        // When the current year has no row in PDate, FindByText finds nothing and IndexOf returns
        // -1.
        ddlYear.SelectedIndex = ddlYear.Items.IndexOf(ddlYear.Items.FindByText(strCurrentYear));
        Session["SelectedYearIndex"] = ddlYear.Items.IndexOf(ddlYear.Items.FindByText(strCurrentYear));
        ConnectionDealerSales1.Close();
    }
  
    //This function gets the Division Id of the selected Division Name
    private string GetDivisionId()
    {
        // The first franchise textbox wins if both are filled; if both are empty strDivisionName
        // stays empty, no query runs and the method returns "".
        if (txtFranchiseName.Text != "")
        {
            strDivisionName = txtFranchiseName.Text;
        }
        else if (txtFranchiseNameMonth.Text != "")
        {
            strDivisionName = txtFranchiseNameMonth.Text;
        }
        try
        {
            string strReturnResult = "";
            if (strDivisionName.Length > 0)
            {
                // Opened only when there is a division name to look up, and closed again before
                // returning so later steps can reuse the connection.
                ConnectionDealerSales1.Open();
                using (SqlCommand cmd = new SqlCommand("select Distinct DIVISIONID  from Pitem where DIVISION=@Division", ConnectionDealerSales1))
                {
                    cmd.Parameters.AddWithValue("@Division", strDivisionName);
                    // ExecuteScalar gives null when no division matches, and Convert.ToString
                    // turns that into "". A SqlException also comes back as "".
                    strReturnResult = Convert.ToString(cmd.ExecuteScalar());
                }
                ConnectionDealerSales1.Close();
            }
          
            return strReturnResult;
        }
        catch (SqlException sqlErr)
        {
            return "";
        }
    }    
    
    //This function retuns month wise From date
    private string getFromDate()
    {
        // Always day "01", so a selected August gives "01-Aug-" followed by the selected year.
        string strFromDate = "01" + "-";
        string strMonthSelected = "";
        try
        {
            MonthSelected = ddlMonth.SelectedIndex;
            strMonthSelected = ddlMonth.SelectedItem.Text.Substring(0, 3);
            // The year comes from the dropdown value, which holds the PDate year.
            YearSelected = int.Parse(ddlYear.SelectedValue);
            strFromDate += strMonthSelected + "-" + YearSelected.ToString();
            return strFromDate;
        }
        catch (SqlException sqlErr)
        {
            return "";
        }
    }
    
    //This function retuns month wise To date
    private string getToDate()
    {
        string strToDate = "";
        string strMonthSelected = "";
        try
        {
            // SelectedIndex is zero-based, so the increment below turns it into the month number 1
            // to 12 that DaysInMonth needs.
            MonthSelected = ddlMonth.SelectedIndex;
            strMonthSelected = ddlMonth.SelectedItem.Text.Substring(0, 3);
            MonthSelected++;
            YearSelected = int.Parse(ddlYear.SelectedValue);
            // Gives the last day of the selected month, e.g. February of a leap year gives 29, so
            // the string is "29-Feb-" plus the year.
            int days = System.DateTime.DaysInMonth(YearSelected, MonthSelected);
            strToDate = days + "-" + strMonthSelected + "-" + YearSelected;
            return strToDate;
        }
        catch (SqlException sqlErr)
        {
            return "";
        }
    }

    //This subroutine retrieves the DataUploadStatus report based on the Search Coditions
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string sp = string.Empty;
        string strDistirbutorId = "";
       
        // Looked up before the option is read; an empty string is passed to the procedure when no
        // division matches or none was entered.
        DivsionId = GetDivisionId();
        // The radio group's posted value decides between the single-month ("Day") and range
        // ("Month") modes and is kept in session for the export button.
        RadioSelected = Request.Form["FranchiseReport"].ToString();
        Session["SelectedRedio"] = RadioSelected;
    
        // "Day" mode covers the whole month chosen in the dropdowns and sends DayOrMonth "1" to
        // the procedure.
        if (RadioSelected == "Day")
        {
            Session["SelectedRedio"] = RadioSelected;
            DayOrMonth = "1";
            FromDate = getFromDate();
            ToDate = getToDate();
        }
        else if (RadioSelected =="Month")
        {
            // "Month" mode sends DayOrMonth "2" and passes the range textboxes through unchanged.
            DayOrMonth = "2";
            FromDate = txtFromMonth.Text;
            ToDate = txtToMonth.Text;
            Session["SelectedRedio"] = RadioSelected; ;
        }
        // The hidden field carries the distributor picked from the autocomplete; when it is empty
        // the procedure gets "".
        if (hdfDistributorid.Value.ToString() != "")
        {
            strDistirbutorId = hdfDistributorid.Value.ToString();
        }

         DataSet ds = new DataSet();
        DataTable Dtb = new DataTable();

        try
        {
            // Taken before the first procedure, so the logged elapsed time covers both procedure
            // calls and the HTML rendering.
            this.dtSpExecutionStartTime = DateTime.Now;

            ConnectionDealerSales1.Open();
            // Returns the rows that become the table-valued @SaleDistDiv parameter of the report
            // procedure.
            using (SqlCommand cmd = new SqlCommand("prGetUserWiseDistributorDivision", ConnectionDealerSales1))
            {
                cmd.Parameters.AddWithValue("@UserId", strUserId);
                cmd.CommandType = CommandType.StoredProcedure;
                using (SqlDataAdapter sqlDA = new SqlDataAdapter())
                {
                    sqlDA.SelectCommand = cmd;
                    sqlDA.Fill(ds);
                }
            }
            ConnectionDealerSales1.Close();
            // Only the first result table is used as the parameter.
            Dtb = ds.Tables[0];
        }
        catch (Exception ex)
        {
            throw ex;
        }

        //Executing the SQL command
        using (ConnectionDealerSales2)
        using (cmdAutoComp = new SqlCommand("prDistributorwiseDaywiseSalesExists", ConnectionDealerSales2))
        {

            cmdAutoComp.Parameters.AddWithValue("@UserId", uid);
            cmdAutoComp.Parameters.AddWithValue("@FromDate", FromDate);
            cmdAutoComp.Parameters.AddWithValue("@ToDate", ToDate);
            cmdAutoComp.Parameters.AddWithValue("@DayMonth", DayOrMonth);
            cmdAutoComp.Parameters.AddWithValue("@DivisionId", DivsionId);
            cmdAutoComp.Parameters.AddWithValue("@FlagValidDealers", ChkValidatedDealers.Checked);


            cmdAutoComp.Parameters.AddWithValue("@DistributorId", strDistirbutorId);

            // Region is sent with a null value, and @IsSelsalixCall is fixed to true for this
            // page.
            cmdAutoComp.Parameters.AddWithValue("@RegionId", null);
            cmdAutoComp.Parameters.AddWithValue("@IsSelsalixCall", true);
            cmdAutoComp.Parameters.AddWithValue("@NoBusiness", chkNoBusiness.Checked);

            // Table-valued parameter: Dtb's columns are sent in their order and have to fit the
            // table type the procedure declares for @SaleDistDiv.
            SqlParameter funcResultParam = new SqlParameter();
            funcResultParam.ParameterName = "@SaleDistDiv";
            funcResultParam.SqlDbType = System.Data.SqlDbType.Structured;
            funcResultParam.Value = Dtb;
            cmdAutoComp.Parameters.Add(funcResultParam);

            cmdAutoComp.CommandType = CommandType.StoredProcedure;
            // A timeout of 0 lets the procedure run with no time limit.
            cmdAutoComp.CommandTimeout = 0;

            // Readable text of the call, used only in the report log; the table parameter shows up
            // as the DataTable's string form, not as its rows.
            sp = "Exec [prDistributorwiseDaywiseSalesExists] '" + uid + "','" + FromDate + "','" + ToDate + "','" + DayOrMonth + "','" + DivsionId + "','" + ChkValidatedDealers.Checked + "','" + strDistirbutorId + "',null,true,'" + chkNoBusiness.Checked + "'," + Dtb;

            using (SqlDataAdapter da = new SqlDataAdapter(cmdAutoComp))
            {

                // Opened explicitly, so Fill leaves it open until the using block disposes it.
                ConnectionDealerSales2.Open();


                DataSet dsAutoId = new DataSet();
                da.Fill(dsAutoId, "result_name");
                // Kept in session so the export button can render the same data without running
                // the procedure again.
                Session["ds"] = dsAutoId;
                DataTable dtbl = dsAutoId.Tables["result_name"];

                // Read back from session, where it was set above, so the title matches the mode
                // that was actually run.
                strOptionSelected = Session["SelectedRedio"].ToString();

                if (strOptionSelected == "Day")
                {
                    // Substring(3) drops the "01-" prefix that getFromDate always produces and the
                    // dashes become spaces, e.g. "01-Aug-" plus the year becomes "Aug" and the
                    // year.
                    strReportTitle = "DEALERWISE DATA STATUS FOR " + FromDate.Substring(3).Replace('-', ' ') + " AS OF DATE " + DateTime.Today.ToString("dd-MMM-yyyy");
                    // The distributor's display name is added only when one was picked.
                    if (hdfDistributorid.Value.ToString() != "")
                    {
                        strReportTitle = strReportTitle + " FOR " + txt_Distributor.Text;
                    }

                    Session["ReportTitle"] = strReportTitle;
                    // The same renderer serves both modes, and the returned HTML goes straight
                    // into the label.
                    lblDisplay.Text = Export_DataUploadStatus_Franchise(strReportTitle, dsAutoId, true, true);

                }
                else if (strOptionSelected == "Month")
                {
                    // In range mode the first three characters of each textbox value are dropped
                    // and the dashes become spaces.
                    strReportTitle = "DEALERWISE DATA STATUS " + FromDate.Substring(3).Replace('-', ' ') + " TO " + ToDate.Substring(3).Replace('-', ' ') + " AS OF DATE " + DateTime.Today.ToString("dd-MMM-yyyy");
                    if (hdfDistributorid.Value.ToString() != "")
                    {
                        strReportTitle = strReportTitle + " FOR " + txt_Distributor.Text;
                    }
                    Session["ReportTitle"] = strReportTitle;
                    lblDisplay.Text = Export_DataUploadStatus_Franchise(strReportTitle, dsAutoId, true, true);
                }
            }
            this.dtSpExecutionEndTime = DateTime.Now;
            // Span from before the distributor lookup to the end of rendering.
            this.TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
            // The audit entry uses the "ConnectionString" setting, which is a different key from
            // the "SqlConnectionString" used for the report.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], strReportTitle, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // A quoted, comma-separated log record: report name, user, timestamp, three empty
            // fields, title, start, end, current time, elapsed time and the call text. Elapsed
            // parts are not zero-padded, e.g. 2 minutes 5 seconds logs as "0:2:5".
            string strAudit = "\"" + "DEALERWISE DATA STATUS" + "\",\"" + (string)Session["UserName"] + "\",\"" + System.DateTime.Now + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + strReportTitle + "\",\"" + dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + System.DateTime.Now.ToString("T") + "\",\"" + this.TStimeDiff.Hours + ":" + this.TStimeDiff.Minutes + ":" + this.TStimeDiff.Seconds + "\",\"" + sp + "\" ";
            Exp.WriteToReportLog(strAudit);

        }
        // ConnectionDealerSales1 was already closed after the lookup above.
        ConnectionDealerSales1.Close();

    }
    
    //This subroutine retrieves the  export the  report based on the Search Coditions
    protected void btnExoprtToExcel_Click(object sender, EventArgs e)
    {
        string fon = "";
        // Progress markers kept in session during the export.
        Session["ErrorLocation"] = "Error in 9LTRSummary.aspx.cs :Error in Exporting to Excel on Button2_Click";
        Session["ErrorPosition"] = "Before calling Export()";
        try
        {

            string strFinalDir = string.Empty;
            string outFile = " ";

            // When no report has been generated, the option stays empty and outFile keeps its
            // single-space value.
            if (Session["SelectedRedio"] != null)
            {
                strOptionSelected = Session["SelectedRedio"].ToString();

            }
            if (strOptionSelected == "Day")
            {
                fon = "DealerwiseDaywiseSales";
                // e.g. user name, "_DealerwiseDaywiseSales_", then the current time in
                // yyyyMMMddhhmmss form with a 12-hour hour and the month abbreviation, then
                // ".xls"; the Parse round trip drops fractions of a second.
                outFile = (string)Session["UserName"] + "_" + fon + "_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            }
            else if (strOptionSelected == "Month")
            {
                fon = "DealerwiseMonthwiseSales";
                outFile = (string)Session["UserName"] + "_" + fon + "_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            }
            // MapPath resolves the bare file name relative to the current page's folder, and the
            // popup later fetches it by the same relative name.
            strFinalDir = Server.MapPath(outFile);

            // An existing file is deleted first, so the append below starts with an empty file.
            if (System.IO.File.Exists(strFinalDir))
            {
                System.IO.File.Delete(strFinalDir);
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            String strExportToExcel;
            // Re-renders from the DataSet and title that btnGenerate_Click stored in session, so
            // Generate has to have run first.
            strExportToExcel = Export_DataUploadStatus_Franchise(Session["ReportTitle"].ToString(), (System.Data.DataSet)Session["ds"], true, true);

            // AppendText creates the file; its content is the HTML table text, saved under the
            // .xls name.
            StreamWriter sr = System.IO.File.AppendText(strFinalDir);

            sr.WriteLine(strExportToExcel);
            sr.Close();
            String popUpscript;


            // Opens the written file in a new window; the file name and the title, which is used
            // as the window name, are JavaScript-encoded before they go into the script.
            popUpscript = "<script language=JavaScript>" +
                          "window.open('" + HttpUtility.JavaScriptStringEncode(outFile) + "','" + HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["ReportTitle"])) + "'" +
                          " ,'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                          "</script>";
            // Registers the script only once per request under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUpscript);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here; any other exception propagates to the caller.
            Exp.WriteToLog("btnDisplay_Click()", ex.ToString());
        }
    }



    /// <summary>
    /// Inline CSS strings filled by fetchExcelCss, each already wrapped in double quotes so it can
    /// be placed directly after "style=".
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    //This function fetches the Excel Css 
    private void fetchExcelCss()
    {
        // A missing session value concatenates as empty, which gives an empty quoted style.
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    
    
    //This function finds whether the string passed is numeric or not.
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;

        // Tries an int first and then a double, so "12" and "12.5" both count as numeric, while ""
        // and "abc" do not.
        isNum = Int32.TryParse(NDays, out retNum);
        if (!isNum)
        {
            double retNum2;
            isNum = Double.TryParse(NDays, out retNum2);
        }
        return isNum;
    }

        /// <summary>
        /// Renders every table of the DataSet as HTML: a title row, an optional header row and one
        /// row per data row, with styling and cleanup that depend on the cell text. Both calls in
        /// this page pass true for isColumnHeader and isSrno, so the isSrno-with-header branches
        /// are the ones that do the work here. It returns "" when the DataSet has no tables.
        /// </summary>
        public string Export_DataUploadStatus_Franchise(string ReportTitle, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            // Has to run first, because every style attribute below comes from these fields.
            fetchExcelCss();
            StringBuilder sb = null;
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

            try
            {

                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                sb = new StringBuilder();

                if (oDS.Tables.Count > 0)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                    //Report Heading
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(ReportTitle));

                    // Each table in the DataSet is written in turn, each with its own header row
                    // and data rows.
                    for (int j = 0; j < oDS.Tables.Count; j++)
                    {
                        int colCount = oDS.Tables[j].Columns.Count;
                        if (isColumnHeader)
                        {
                            sb.Append("</TD></tr></table>");
                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                            sb.Append("<tr style=" + excelHeader.ToString() + ">");

                            for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                            {

                                string temp = oDS.Tables[j].Columns[i].ColumnName.ToString();
                                int index2 = 0;
                                CLImport.TestMailImport objimport = new CLImport.TestMailImport();
                                string strGroup = colGroup;

                                if ((!temp.Contains("-")) || (!temp.Contains("-")))
                                {
                                    if (strGroup != null && (strGroup.Contains("BRAND") || strGroup.Contains("BRANDALIAS") || strGroup.Contains("ITEMALIAS") || strGroup.Contains("ITEM")))
                                    {
                                        if (temp.Contains("~"))
                                        {
                                            index2 = temp.IndexOf("~");
                                            temp = temp.Substring(index2 + 1);
                                        }
                                    }
                                }

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        String sINp = oDS.Tables[j].Columns[i].ColumnName.ToString();
                                        int index3 = 0;

                                        // Each ":{...}" segment, from ":{" to the first "}",
                                        // becomes "-", a leading "-" is dropped, and then every
                                        // remaining ":" is removed. e.g. "Sales:{A}Qty" becomes
                                        // "Sales-Qty", and ":{G}Total" becomes "-Total" and then
                                        // "Total".
                                        if (sINp.IndexOf(":{") >= 0)
                                        {
                                            String strINPLast = "";

                                            while (sINp.IndexOf(":{") >= 0)
                                            {
                                                index2 = sINp.IndexOf("}");
                                                index3 = sINp.IndexOf(":{");
                                                strINPLast = sINp.Substring(index3, (index2 + 1) - index3);

                                                sINp = sINp.Replace(strINPLast, "-");
                                                if (sINp.IndexOf("-") == 0)
                                                {
                                                    index2 = sINp.IndexOf("-");
                                                    strINPLast = sINp.Substring(index2 + 1);
                                                    sINp = strINPLast;
                                                }
                                            }

                                            while (sINp.IndexOf(":") >= 0)
                                            {
                                                strINPLast = sINp.Substring((sINp.IndexOf(":")), 1);

                                                strINPLast = sINp.Replace(strINPLast, "");
                                                sINp = strINPLast;

                                            }
                                            sb.Append("<td> " + HttpUtility.HtmlEncode(sINp) + " </td>");

                                        }
                                        else if (sINp.ToString().Contains("}"))
                                        {
                                            string strINPLast = sINp.Substring((sINp.IndexOf('}')), (sINp.Length - sINp.IndexOf('}')));

                                            sb.Append("<td> " + HttpUtility.HtmlEncode(strINPLast.ToString().Replace("}", "").Replace("{", "")) + " </td>");

                                        }
                                        else
                                        {

                                            sb.Append("<td> " + HttpUtility.HtmlEncode(sINp.ToString()) + " </td>");
                                        }
                                    }
                                }
                                // When isSrno is false, the serial-number column "SL" gets no
                                // header cell.
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[j].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td> " + HttpUtility.HtmlEncode(oDS.Tables[j].Columns[i].ColumnName.ToString()) + " </td>");
                                    }
                                }
                            }
                           

                            sb.Append("</tr>");
                        }

                        for (int i = 0; i <= oDS.Tables[j].Rows.Count - 1; i++)
                        {
                            // Reset for each row; once a later cell sets it, the rest of that
                            // row's cells are left out.
                            bool skip = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");

                            for (int k = 0; k <= oDS.Tables[j].Columns.Count - 1; k++)
                            {


                                if (skip == false)
                                {

                                    bool isNum = IsNumeric(oDS.Tables[j].Rows[i][k].ToString());
                                    String strLast = oDS.Tables[j].Rows[i][k].ToString();

                                    String strSubValue = "";

                                    // Only titles containing "SALES SUMMARY" look up a subtotal
                                    // column, whose name is read from session; the titles built on
                                    // this page do not contain that text.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string strSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];

                                        if (strSubTotal == null || strSubTotal == "")
                                        {
                                            strSubValue = "";
                                        }
                                        else
                                        {
                                            strSubValue = oDS.Tables[j].Rows[i][strSubTotal].ToString();
                                        }
                                    }

                                    String strValue = oDS.Tables[j].Rows[i][k].ToString();

                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Total styling applies when the row's subtotal column
                                            // says "SUBTOTAL", or when this cell's own text is
                                            // "SUBTOTAL" or "GRANDTOTAL".
                                            if (strSubValue == "SUBTOTAL" || strValue == "SUBTOTAL" || strValue == "GRANDTOTAL")
                                            {
                                                if (isNum)
                                                {

                                                    if (oDS.Tables[j].Rows[i][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        // Whole numbers have the two-decimal
                                                        // mso-number-format declaration removed from the
                                                        // total style, so Excel does not show them with
                                                        // ".00".
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {

                                                    // Text in total rows reuses the total style with its
                                                    // right alignment switched to left.
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString()) + "</td>");
                                                }


                                            }
                                            else
                                            {

                                                if (isNum)
                                                {
                                                    if (oDS.Tables[j].Rows[i][k].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        // Integer cells holding 1 or 0 are treated as flags:
                                                        // 1 renders as a blank cell and 0 as an empty red
                                                        // cell. In the two lag-day columns the number is
                                                        // printed instead.
                                                        if (strLast == "1")
                                                        {
                                                            if (oDS.Tables[j].Columns[k].ColumnName != "Lag Invoice Days" && oDS.Tables[j].Columns[k].ColumnName != "Lag Upload Days")
                                                                sb.Append("<td > </td>");
                                                            else
                                                                sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                        }
                                                        else if (strLast == "0")
                                                        {
                                                            if (oDS.Tables[j].Columns[k].ColumnName != "Lag Invoice Days" && oDS.Tables[j].Columns[k].ColumnName != "Lag Upload Days")
                                                                sb.Append("<td  style=background-color:red;></td>");
                                                            else
                                                                sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                        }
                                                        else
                                                            sb.Append("<td >" + oDS.Tables[j].Rows[i][k].ToString() + "</td>");
                                                    }


                                                }
                                                else
                                                {
                                                    // Text with a colon at zero-based position 14 or 15
                                                    // is wrapped in brackets. Other colon text that
                                                    // contains ":{" keeps only what follows the first
                                                    // colon; the rest is printed whole.
                                                    if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") >= 0)
                                                    {
                                                        if (oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") != 15)
                                                        {
                                                            if (!(oDS.Tables[j].Rows[i][k].ToString().Contains(":{")))
                                                            {
                                                                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString().ToString()) + "</td>");
                                                            }
                                                            else
                                                            {
                                                                sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString().Substring((oDS.Tables[j].Rows[i][k].ToString().IndexOf(":") + 1))) + "</td>");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sb.Append("<td align=left>" + "[" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString().ToString()) + "]" + "</td>");
                                                        }
                                                    }
                                                    else if (oDS.Tables[j].Rows[i][k].ToString().IndexOf("}") >= 0)
                                                    {
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString().Substring((oDS.Tables[j].Rows[i][k].ToString().IndexOf("}") + 1))) + "</td>");

                                                    }
                                                    else
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString().ToString()) + "</td>");

                                                }


                                            }
                                        }
                                    }
                                    // Without a header row, a cell reading "GRANDTOTAL" or
                                    // "AVAILABILITY" ends output for that row, and a column named
                                    // GRANDTOTAL is never written.
                                    if ((isSrno && !isColumnHeader) && (oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL"))
                                    {
                                        string strN = oDS.Tables[j].Rows[i][k].ToString();

                                        if (strN == "GRANDTOTAL" || strN == "AVAILABILITY")
                                        {
                                            skip = true;
                                        }
                                        else
                                            sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString()) + "</td>");

                                    }
                                    if (!isSrno)
                                    {
                                        if (isColumnHeader && oDS.Tables[j].Columns[k].ColumnName != "SL")
                                            sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString()) + "</td>");

                                    }
                                    if ((isSrno == false && isColumnHeader == false && oDS.Tables[j].Columns[k].ColumnName != "SL" && oDS.Tables[j].Columns[k].ColumnName != "GRANDTOTAL"))
                                    {

                                        string strN = oDS.Tables[j].Rows[i][k].ToString();

                                        if (strN == "GRANDTOTAL" || strN == "AVAILABILITY")
                                        {
                                            skip = true;
                                        }
                                        else
                                            sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[j].Rows[i][k].ToString()) + "</td>");
                                    }

                                }
                            }
                            sb.Append("</tr>");
                        }
                    }

                    // Closes the last open table after all the tables are written.
                    sb.Append("</table>");
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }

            }
            catch (OdbcException odbcErr)
            {
                // ODBC errors are logged, and the HTML built up to that point is still returned.
                Exp.WriteToLog("Export_Master_Excel Function", odbcErr.ToString());
            }

            return sb.ToString();
        }

}
