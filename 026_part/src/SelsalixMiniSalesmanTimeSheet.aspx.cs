/*
 * Shows a per-salesman time sheet report and exports it to a spreadsheet file. On first load, the
 * salesman drop-down is filled with type '2' users whose ids come back from prGetUserChildrenOnly
 * for the current login, and both date boxes default to today. btnGo_Click runs
 * prSelsalixMiniSalesmanTimeSheet for the chosen salesman and period. It stores the resulting
 * DataSet and a criteria string in Session, and renders the first table as HTML with clickable
 * activity cells. btnExport_Click reads that Session DataSet, so Go must run first. It then writes
 * an HTML-table file, which Excel may resave, or, for an xlsx setting with IsExcel, builds a
 * workbook through Excel interop, and opens the file in a new browser window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;


public partial class SelsalixMiniSalesmanTimeSheet : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for the combo fill, label lookup and scalar settings queries; export supplies
    /// WriteToLog, which every catch block uses.
    /// </summary>
    private GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// FillSalesManControl writes this field, while btnGo_Click declares its own local strQuery and
    /// strCriteria that hide these fields. Nothing shown assigns the strCriteria field, so it stays
    /// empty.
    /// </summary>
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strCriteria = string.Empty;
    private string dtTimeStamp = string.Empty;
    private string strMinVoucherDate = string.Empty;
    private string strMaxVoucherDate = string.Empty;
    private string strVoucherDateLabel = string.Empty;
    private string strHdnMarketShareReportId = string.Empty;
    string strWhereClause = string.Empty;
    string strControlName = string.Empty;
    string stateLevelName = string.Empty;
    string strStateName = string.Empty;
    string connectionString = string.Empty;
    private string UserId = string.Empty;

    private bool IsHeader;
    /// <summary>
    /// Inline style strings filled by fetchExcelCss and used only by Export_Master_Excel; each is
    /// already wrapped in double quotes so it can follow "style=" directly.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    private int FirstMonth;
    private DateTime currentDateTime;
    private OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Each button disables itself on click and then fires its own postback through the
            // generated reference, so a repeat click is blocked while the request runs, yet the
            // server event still fires even though the button is disabled.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());
            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());

            currentDateTime = DateTime.Today;

            // The ODBC connection string feeds the genClass helpers; btnGo_Click reads a separate
            // SqlConnectionString setting and queries through SqlClient instead.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            // Both values are read on every request. LoginId drives the salesman list and the
            // report procedure; where it is used, a null LoginId is replaced by an empty string.
            UserId = ((string)Session["UserId"]);
            strLoginId = (string)Session["LoginId"];

            // Reset on each request, so an error message only appears on the postback that set it.
            lblErrorMsg.Text = string.Empty;
            lblErrorMsg.Visible = false;

            // Defaults are applied only on first load so later postbacks keep the user's salesman
            // and date choices.
            if (!this.Page.IsPostBack)
            {
               
                /*Bind salesman control using current user login id*/
                FillSalesManControl();

                // The dd-MMM-yyyy text is what btnGo_Click later passes unchanged to the
                // procedure.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                
            }
        }
        catch (Exception ex)
        {
            // Any failure here, such as a missing setting or session value, is only logged; the
            // page still renders.
            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs page, Page_Load() event", ex.Message);
        }
    }
    /// <summary>
    /// Builds one T-SQL batch that recreates #ZMPSalesmanTS, fills it from prGetUserChildrenOnly,
    /// selects the matching usermaster rows of type '2' ordered by name, and drops the table again.
    /// The selected rows are bound with NAME as text and ID as value. It also stores the salesman
    /// label in ViewState, which btnGo_Click and btnExport_Click read back. It runs on first load
    /// and from btnClear_Click.
    /// </summary>
    private void FillSalesManControl()
    {
        strQuery = string.Empty;

        try
        {
           
            // Dropping any leftover #ZMPSalesmanTS first lets the CREATE succeed on a connection
            // that still holds the temp table from an earlier batch.
            strQuery = @"IF OBJECT_ID('tempdb..#ZMPSalesmanTS') IS NOT NULL 
                             Drop TABLE #ZMPSalesmanTS
                          
                            CREATE TABLE #ZMPSalesmanTS
                            (
                               UserCode varchar(15)
                            ) ";

            // The login id is embedded as a T-SQL string literal, so each single quote is doubled;
            // a null login becomes an empty literal.
            strQuery = strQuery + " Insert into #ZMPSalesmanTS exec prGetUserChildrenOnly '" + (strLoginId ?? string.Empty).Replace("'", "''") + "' ";
            /*To fill salesman control*/
            strQuery += "select NAME,ID from usermaster,#ZMPSalesmanTS where type='2'  ";
            strQuery += " and usermaster.id = #ZMPSalesmanTS.UserCode  order by Name ";

            strQuery += @"IF OBJECT_ID('tempdb..#ZMPSalesmanTS') IS NOT NULL 
                             Drop TABLE #ZMPSalesmanTS ";
            // Binding to the returned DataSet uses its first table, which here is the NAME/ID
            // select, the only statement in the batch that returns rows.
            DataSet oDS = genClass.FillCombo(connectionString, "Salesman", strQuery);

            ddlSalesman.DataSource = oDS;
            ddlSalesman.DataTextField = "NAME";
            ddlSalesman.DataValueField = "ID";
            ddlSalesman.DataBind();


            // The label loses its final character before use. An empty label makes Remove throw;
            // the catch logs it and ViewState["SALESMAN"] stays unset, which later makes the
            // ToString calls in btnGo_Click and btnExport_Click throw into their own catch blocks.
            stateLevelName = genClass.getLabelName("SALESMAN");
            stateLevelName = stateLevelName.Remove(stateLevelName.Length - 1);
            this.ViewState["SALESMAN"] = stateLevelName;
            // The prompt item sits at index 0 with its text as its value; btnGo_Click treats index
            // 0 as no salesman chosen.
            ddlSalesman.Items.Insert(0, new ListItem("Select " + stateLevelName));

        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs page, FillSalesManControl() function", ex.Message);
        }
    }

    /// <summary>
    /// Validates the salesman and both dates, builds the criteria text, and runs
    /// prSelsalixMiniSalesmanTimeSheet with parameters. It keeps the DataSet in Session for export
    /// and renders the first table through ConvertDataTableToHTMLReport. Validation failures show a
    /// message and return before any query runs.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        string strSalesmanId = string.Empty;
        string strQuery = string.Empty;
        string strCriteria = string.Empty;
        DataSet ds = new DataSet();
        // Never opened explicitly: SqlDataAdapter.Fill opens the closed connection for the query
        // and closes it again afterwards.
        SqlConnection GenericDatabaseLink = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);

        try
        {          
            lblReport.Text = string.Empty;
           
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            /*Validate Salesman, period start date and end date is empty check*/
            if (ddlSalesman.SelectedIndex <= 0)
            {
                lblErrorMsg.Text = "Please select " + this.ViewState["SALESMAN"].ToString();
                lblErrorMsg.Visible = true;
                return;
            }

            if (string.IsNullOrEmpty(strFromDate) || string.IsNullOrEmpty(strToDate ))
            {
                lblErrorMsg.Text = "Please select date period";
                lblErrorMsg.Visible = true;
                return;
            }
            
            lblErrorMsg.Text = string.Empty;

           /* Frame Reports Filter Criteria(Where Clause) to display in HTML format table and export*/
            strCriteria = string.Empty;
            // Produces text shaped like "<label>:<salesman name>, Period:<from> to <to>", shown
            // again by ConvertDataTableToHTML.
            strCriteria = (string)ViewState["SALESMAN"] + ":";
            strSalesmanId = ddlSalesman.SelectedValue.ToString();
            strCriteria +=  ddlSalesman.SelectedItem.ToString() +",";
           

            if (!string.IsNullOrEmpty(strFromDate) &&
                 !string.IsNullOrEmpty(strToDate))
            {
                strCriteria += " Period:" + strFromDate + " to " + strToDate; 
            }
           
            /*Export(CSV, Excel) related Filter Criteria stored in Session*/
            Session["TimeSheetReportCriteria"] = strCriteria;


            /*Call prSelsalixMiniSalesmanTimeSheet sp to fetch  reports data*/
            strQuery = "Exec prSelsalixMiniSalesmanTimeSheet @LoginId, @SalesmanId, @FromDate, @ToDate";


            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx page, btnGo_Click function Info strQuery - ", strQuery);

            SqlDataAdapter myCommand = new SqlDataAdapter(strQuery, GenericDatabaseLink);
            // A CommandTimeout of 0 lets the procedure run without a time limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            myCommand.SelectCommand.Parameters.AddWithValue("@SalesmanId", strSalesmanId);
            // Both dates are sent as the raw text from the boxes, not as DateTime values.
            myCommand.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
            myCommand.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
            myCommand.Fill(ds, "TimeSheet");

            // Stored before the row check, so after an empty result the export still finds a
            // DataSet, just one with no rows.
            Session["dsZMPTimeSheet"] = ds;

            // If the procedure returns no result set, Tables[0] throws; the catch only logs it and
            // the report stays blank.
            if (ds.Tables[0].Rows.Count > 0)
            {
                /*  ConvertDataTableToHTMLReport() method used for Convert Datatable data to HTML reports*/
                String strReports = ConvertDataTableToHTMLReport(ds.Tables[0]);
                lblReport.Text = strReports;
            }
            else
            {
                lblErrorMsg.Visible = true;
                lblErrorMsg.Text = "Data not found"; ;
                lblErrorMsg.Font.Size = 10;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs page, btnGo_Click() Event", ex.Message);
        }
    }

    /// <summary>
    /// Renders the report table for screen display with every cell HTML-encoded. Values carrying
    /// the ZZZZZ: marker appear without it. ACTIVITY cells whose row has a non-empty AllActivity
    /// other than VISITED become links that pass the activity list to the client-side myFunction.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();
        string strColumnName = string.Empty;
        string strColumnValue = string.Empty;
        string strAllActivity = string.Empty;
        string strDataLength = string.Empty;

        
        {
            sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            sb.Append("<tr class=\"TableHeader\" style=\"background-color: #FFA500;\">");

            /* Display reports column header*/
            for (int n = 0; n < dt.Columns.Count - 1; n++)
            {
                // Both loops stop at Count - 1, so the last column of the result never appears on
                // screen, neither in the header nor in the rows.
                strColumnName = dt.Columns[n].ColumnName;
                if (strColumnName.Contains("{") && strColumnName.Contains("}"))
                {
                    // Removes a brace prefix from the displayed name, starting at '{' and taking
                    // as many characters as the index of '}' plus one; for "{1}Outlet",
                    // IndexOf('{') is 0 and IndexOf('}') is 2, so Remove(0, 3) leaves "Outlet".
                    strColumnName = strColumnName.Remove(strColumnName.IndexOf('{'), strColumnName.IndexOf('}') + 1);
                }
                sb.Append("<td>" + HttpUtility.HtmlEncode(strColumnName) + "</td>");

            }
            sb.Append("</tr>");

            /* Display reports Data*/
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                sb.Append("<tr  class=\"TableCell\">");
                for (int c = 0; c < dt.Columns.Count - 1; c++)
                {
                    strColumnValue = string.Empty;

                    strColumnValue = dt.Rows[r][c].ToString();

                    // Any value containing the marker is printed with the marker removed and is
                    // never turned into a link, even in the ACTIVITY column.
                    if (strColumnValue.Contains("ZZZZZ:"))
                    {
                        sb.Append("<td>" + HttpUtility.HtmlEncode(strColumnValue.Replace("ZZZZZ:", "")) + "</td>");
                    }
                    else
                    {
                        strAllActivity = string.Empty;
                        strDataLength = string.Empty;

                        // The column-name match ignores case, so "Activity" and "ACTIVITY" both
                        // qualify.
                        if (dt.Columns[c].ColumnName.ToString().ToUpper() == "ACTIVITY")
                        {
                            
                            // AllActivity is read by name; if the result lacks that column, the
                            // indexer throws and the exception reaches btnGo_Click's catch.
                            if (!string.IsNullOrEmpty(dt.Rows[r]["AllActivity"].ToString()))
                            {
                                strAllActivity = dt.Rows[r]["AllActivity"].ToString();
                            }

                            if (!string.IsNullOrEmpty(strAllActivity) && strAllActivity.ToUpper() != "VISITED")
                            {

                                // Comma lists are lower-cased, de-duplicated and stripped of
                                // "visited": "Visited,Order,order" becomes
                                // ["visited","order","order"], then ["visited","order"] after
                                // Distinct, then "order". A value equal to ORDER ON PHONE keeps
                                // its original text.
                                if (strAllActivity.ToUpper() != "ORDER ON PHONE" && strAllActivity.Contains(','))
                                {
                                    List<string> objlist = strAllActivity.ToLower().Split(',').Distinct().ToList<string>();
                                    objlist = objlist.Where(x => x.ToUpper() != "VISITED").ToList();

                                    if (objlist != null)
                                    {
                                        strAllActivity = string.Join(",", objlist);
                                    }
                                }

                                // The list is escaped three times over: for a JavaScript string
                                // literal, then percent-encoded for the javascript: URL, then
                                // encoded for the href attribute. The visible link text is the
                                // ACTIVITY value itself.
                                sb.Append("<td><b><a href= \"javascript: myFunction('" + HttpUtility.HtmlAttributeEncode(Uri.EscapeDataString(HttpUtility.JavaScriptStringEncode(strAllActivity))) + "')\" > " + HttpUtility.HtmlEncode(strColumnValue) + "</a></b></td>");
                            }
                            else
                            {
                                sb.Append("<td>" + HttpUtility.HtmlEncode(strColumnValue) + "</td>");
                            }
                        }
                        else
                        {
                            sb.Append("<td>" + HttpUtility.HtmlEncode(strColumnValue) + "</td>");
                        }
                    }
                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Clears the activity text and runs the client closeModal function through ScriptManager, so
    /// the script is emitted on partial postbacks as well as full ones.
    /// </summary>
    public void CloseButton_Click(object sender, EventArgs e)
    {
        myActivity.Text = string.Empty;
        ScriptManager.RegisterStartupScript(this, GetType(), "Pop", "closeModal();", true);
    }

    /// <summary>
    /// Rebinding replaces the drop-down items and re-adds the prompt, so the selection resets. The
    /// saved report DataSet is dropped, so an export after Clear has no data to read.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        FillSalesManControl();

        lblErrorMsg.Text = "";
        lblErrorMsg.Visible = false;
        lblReport.Text = "";
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

        Session["dsZMPTimeSheet"] = null;
        // The strCriteria field is never assigned in this class, so the stored criteria becomes an
        // empty string here.
        Session["TimeSheetReportCriteria"] = strCriteria;

    }

    /// <summary>
    /// Builds an export-style HTML table that, unlike ConvertDataTableToHTMLReport, includes every
    /// column and starts with the criteria string saved by btnGo_Click. Every header and value is
    /// HTML-encoded.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        StringBuilder sb = new StringBuilder();
        string value = string.Empty;
        string columnName = string.Empty;
        string strReportCriteria = string.Empty;
        int n = 0;

        if (Session["TimeSheetReportCriteria"] != null)
        {
            strReportCriteria = (string)Session["TimeSheetReportCriteria"];
        }

        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        // The criteria text is placed directly inside a row with no cell around it.
        sb.Append("<tr>" + HttpUtility.HtmlEncode(strReportCriteria) + "</tr>");
        sb.Append("<tr>");

        for (int i = n; i < dt.Columns.Count; i++)
        {
            columnName = dt.Columns[i].ColumnName;
            if (columnName.Contains("{") && columnName.Contains("}"))
            {
                columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') + 1);
            }

            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(columnName) + "</td>");

        }
        sb.Append("</tr>");
        DateTime dateTime;


        for (int j = 0; j < dt.Rows.Count; j++)
        {
            sb.Append("<tr>");
            for (int k = 0; k < dt.Columns.Count; k++)
            {

                value = dt.Rows[j][k].ToString();

                // Values that parse as dates are printed as-is with a trailing space; all other
                // values are printed without one.
                if (DateTime.TryParse(value.Trim(), out dateTime))
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(value) + " </td>");
                }
                else
                {
                    sb.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[j][k].ToString()) + "</td>");
                }
            }

            sb.Append("</tr>");


        }
        sb.Append("</table>");

        return sb.ToString();
    }

    #region  Excel and CSV

    /// <summary>
    /// Reads the six Excel style strings from Session and wraps each in double quotes. A missing
    /// key yields a pair of empty quotes, because concatenating a null string adds nothing.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// True when the text parses as an Int32 or else as a Double under the current culture: "12"
    /// and "1.5" pass, "abc" and "" fail. Double.TryParse's default style also accepts group
    /// separators, so "1,000" passes.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool returnbool;
        double dblNDaysToCheck;
        int intNDaysToCheck;
        returnbool = Int32.TryParse(NDays, out intNDaysToCheck);
        if (returnbool == false)
        {
            returnbool = Double.TryParse(NDays, out dblNDaysToCheck);
        }
        return returnbool;
    }



    /// <summary>
    /// Builds an Excel-readable HTML string from every table in oDS. A styled title block (company,
    /// report title, generation time, Control, WC, Criteria) goes above the first table. Each table
    /// then gets its own bordered grid. isColumnHeader and isSrno choose which header cells are
    /// written and how data cells are styled. An empty DataSet returns an empty string.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        // Session breadcrumbs recording how far the export got, updated again at each stage below.
        Session["ErrorLocation"] = "Export Class, Export To Text Function";
        Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        StringBuilder sb = null;
        try
        {

            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            sb = new StringBuilder();

            // With no tables, nothing is appended, so the caller receives an empty string.
            if (oDS.Tables.Count > 0)
            {
                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                //Head if u want to give header
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "");

                for (int i = 0; i < oDS.Tables.Count; i++)
                {
                    int arrLength = oDS.Tables[i].Columns.Count;
                    if (isColumnHeader)
                    {
                        if (i == 0)
                        {
                            // The title rows appear only once, above the first table; each colspan
                            // equals that table's column count.
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString() + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelTitle.ToString() + ">" + WC + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                            sb.Append("</TD></tr><tr><TD colspan=" + arrLength + " style=" + excelTitle.ToString() + "> ");
                            sb.Append("</TD></tr></table>");
                        }
                        // A one-row spacer table is added only before the second table; any later
                        // tables follow with no spacer.
                        if (i == 1)
                        {
                            sb.Append("<table style=" + excelTable.ToString() + ">");
                            sb.Append("<tr><TD colspan=" + arrLength + " style=" + excelTitle.ToString() + ">" + "" + "");
                            sb.Append("</TD></tr></table>");
                        }

                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                        {
                            string columnName = oDS.Tables[i].Columns[j].ColumnName.ToString();
                            // With isSrno, every column name becomes a header cell. Without it, a
                            // column named SL is skipped, matching the data cells written further
                            // down.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string strColumnName = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                    sb.Append("<td> " + strColumnName.ToString() + " </td>");
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader && oDS.Tables[i].Columns[j].ColumnName != "SL")
                                {
                                    sb.Append("<td> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                }
                            }

                        }
                        sb.Append("</tr>");
                    }
                    for (int j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                    {
                        // Once set, the rest of this row's cells are skipped. Only the branches
                        // where isColumnHeader is false set it.
                        bool isTotalCheked = false;
                        sb.Append("<tr style = " + excelTD.ToString() + ">");

                        for (int k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                        {
                            if (!isTotalCheked)
                            {
                                bool isDigit = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());

                                string row1 = "";
                                // Only titles containing SALES SUMMARY look up the subtotal column
                                // named in Session. For "Executive Time Sheet", row1 stays empty,
                                // so only a cell reading SUBTOTAL or GRANDTOTAL gets total
                                // styling.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strSalesSubTotal = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSalesSubTotal == null || strSalesSubTotal == "")
                                    {
                                        row1 = "";
                                    }
                                    else
                                    {
                                        row1 = oDS.Tables[i].Rows[j][strSalesSubTotal].ToString();
                                    }
                                }
                                string str = oDS.Tables[i].Rows[j][k].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows use the excelTotal style. Numeric cells
                                        // without a decimal point lose the two-decimal number
                                        // format, and text cells are switched from right to left
                                        // alignment.
                                        if (row1 == "SUBTOTAL" || str == "SUBTOTAL" || str == "GRANDTOTAL")
                                        {

                                            if (isDigit)
                                            {
                                                if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                else
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                                            }
                                        }
                                        else
                                        {
                                            if (isDigit)
                                            {

                                                if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                                {
                                                    sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // For non-numeric text containing a colon, only the
                                                // part after the first colon is kept ("Area:North"
                                                // gives "North"). When that colon sits at index 14
                                                // or 15, the whole value is kept instead.
                                                if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                                {
                                                    if ((oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14) && (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15))
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                            {
                                                // A value starting with '}' is printed without that
                                                // leading character.
                                                if (oDS.Tables[i].Rows[j][k].ToString().StartsWith("}"))
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                            }



                                        }
                                    }
                                }
                                // Used when there is no header row. A column named GRANDTOTAL is
                                // left out entirely, and a cell reading GRANDTOTAL or AVAILABILITY
                                // ends the row.
                                if ((isSrno) && (!isColumnHeader))
                                {
                                    if (oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                    {

                                        string cellText = oDS.Tables[i].Rows[j][k].ToString();
                                        if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                        {
                                            isTotalCheked = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                                        }

                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[i].Columns[k].ColumnName != "SL")
                                    {
                                        sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");


                                    }
                                }
                                if (!isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[i].Columns[k].ColumnName != "SL" && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                    {

                                        string cellText = oDS.Tables[i].Rows[j][k].ToString();
                                        if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                        {
                                            isTotalCheked = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");

                                        }

                                    }
                                }

                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                sb.Append("</table>");

                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
            
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is handled here; any other exception propagates to the caller,
            // where btnExport_Click's catch logs it.
            export.WriteToLog("SelsalixMiniSalesman.aspx.cs Export_Master_Excel() Function", ex.ToString());
        }
        return sb.ToString();
    }
   
    /// <summary>
    /// Exports the DataSet saved by btnGo_Click. The file name, extension and company name come
    /// from Session and the Settings table. With extension xlsx and IsExcel true, the workbook is
    /// built through Excel interop. Otherwise the HTML from Export_Master_Excel is written to the
    /// file, resaved by Excel when IsExcel is true, and opened in a new window.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet reportDataSet = (DataSet)Session["dsZMPTimeSheet"];
        Session["ErrorLocation"] = "Error in SelsalixMiniSalesmanTimeSheet.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";

        bool isExecl = false;
        string fileName = string.Empty;
        string filePath = string.Empty;
        string strFilter = string.Empty;
        string strCompanyName = string.Empty;
        string strReportTitle = string.Empty;
        string strquery = string.Empty;
        string strFileExtension = string.Empty;
        string urlPath = string.Empty;
        string strSalesMan = string.Empty;

        string scriptText = string.Empty;

        try
        {

            // If ViewState["SalesmanIds"] is missing, nothing is added, because the cast gives
            // null and concatenating null adds an empty string.
            strSalesMan = strSalesMan + ViewState["SALESMAN"].ToString() + " : " + (string)ViewState["SalesmanIds"];


            strFilter = strSalesMan + ", Period : " + txtFromDate.Text + " to " + txtToDate.Text;


            // The name is the session user name, "_ExecutiveTimeSheet_" and a yyyyMMMddhhmmss
            // timestamp, so repeated exports differ unless they fall in the same second.
            fileName = (string)Session["UserName"] + "_ExecutiveTimeSheet_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            urlPath = fileName + ".xls";

            // A missing IsExcel entry throws on ToString, and text other than True or False makes
            // Convert.ToBoolean throw; either way the catch below logs it and nothing is exported.
            isExecl = Convert.ToBoolean(Session["IsExcel"].ToString());
            strReportTitle = "Executive Time Sheet";
            strquery = "select Name from Settings where id='FileExtension'";
            // An empty FileExtension setting leaves the default .xls name in place.
            strFileExtension = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strquery);

            if (!string.IsNullOrEmpty(strFileExtension))
            {
                urlPath = fileName + "." + strFileExtension;
            }

            filePath = Server.MapPath("~/ManualExcelsheet");

            filePath = Path.Combine(filePath, urlPath);

             // An existing file must go, because the HTML path writes with File.AppendText, which
             // would add to the old contents.
             if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The web-relative path used by window.open, distinct from the physical filePath
            // written to disk.
            urlPath = "ManualExcelsheet/" + urlPath;

            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            export.WriteToLog("Info - SelsalixMiniSalesmanTimeSheet.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExecl);

            strCompanyName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
          
            // The interop path is taken only for an xlsx extension with IsExcel true; every other
            // combination writes the HTML table.
            if (!string.IsNullOrEmpty(strFileExtension) && 
                 string.Equals(strFileExtension.ToLower(), "xlsx") && 
                 isExecl!=false)
            {
                GenerateExcelUsingExcelObject((DataSet)Session["dsZMPTimeSheet"],
                                            filePath,
                                            urlPath,
                                            strCompanyName,
                                            strReportTitle,
                                            string.Empty,
                                            string.Empty,
                                            strFilter,
                                            true, true, string.Empty);
            }
            else
            {
                

                StringWriter sWriter = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sWriter);

                strquery = Export_Master_Excel(strCompanyName, strReportTitle,
                                            strFilter, string.Empty,
                                            string.Empty, (DataSet)Session["dsZMPTimeSheet"], true, true);


                // AppendText creates the file, since any earlier copy was deleted above.
                StreamWriter sw = File.AppendText(filePath);
                sw.WriteLine(strquery);
                sw.Close();

                if (isExecl)
                {
                    // Excel reopens the HTML file and saves it back to the same path as a native
                    // workbook.
                    SaveAsExcel(filePath);
                    export.WriteToLog("Info - SelsalixMiniSalesmanTimeSheet.aspx.cs :btnExcel_Click()", "After Save as excel -" + filePath);

                }
            
            // This window.open is registered only on the HTML path; the interop path registers its
            // own script under the same "clientScript" key.
            scriptText = "<script language=JavaScript>window.open('" + urlPath +
                "','SelsalixMiniSalesmanWorkingScoreCards','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(GetType(), "clientScript", scriptText);
            
            }
           
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    #region Excel Creation using Excel Object
    /// <summary>
    /// Fills column A rows 1 to 5 with the non-empty title strings and merges each row across the
    /// table width. It writes the column names at row 6 in orange and bold, and the data from row 7
    /// on. The finally block saves the workbook to filePath and quits Excel. The fileName argument
    /// is the web-relative path used in the window.open script.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, String filePath, String fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        DataTable dt = ds.Tables[0];
         export.WriteToLog("", "Dataset to Datatable");
        // creating Excel Application
        Excel.Application excel = null;
        Excel.Workbook workbook = null;
        Excel.Worksheet worksheet = null;
        object misValue = System.Reflection.Missing.Value;

        // Excel is started before the try, so a failure here or in Workbooks.Add escapes to the
        // caller without reaching the finally cleanup.
        excel = new Excel.ApplicationClass();
        excel.DisplayAlerts = false;
        excel.SheetsInNewWorkbook = 1;
        workbook = excel.Workbooks.Add(misValue);

        worksheet = (Excel.Worksheet)workbook.Worksheets[1];

        // Manage Files
        string fullNameExtension = filePath;

        if (File.Exists(fullNameExtension))
        {
            File.Delete(fullNameExtension);
        }
        string extension = fileName;

        try
        {
            try
            {
                fetchExcelCss();


                // Six candidate title lines; the empty ones are packed out by the loop below.
                String[] Data = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };

                string[,] header = new string[Data.Length + 1, 1];
                object[,] rowValues = new object[dt.Rows.Count + 1, dt.Columns.Count];
                string[,] Columnnames = new string[1, dt.Columns.Count];

                int headerSize = 0;
                int positionIndex = 0;
                int rowIndex = 1;
                // Non-empty entries fill header rows in order. From btnExport_Click, Control and
                // WC are empty, so company, title, timestamp and filter fill indexes 0 to 3.
                for (int i = 0; i < Data.Length; i++)
                {
                    string row = Data[i];
                    if (!string.IsNullOrEmpty(row))
                    {
                        header[headerSize, positionIndex] = row;
                        headerSize++;
                    }
                }


                // rowValues has one spare row beyond the data (Rows.Count + 1), which stays null.
                Columnnames = GetColumnNameData(Columnnames, dt);
                rowValues = GetRowsData(rowValues, dt);


                //**********
                //Header
                //**********

                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[5, 1])).Value2 = header;
                // The five cells of A1:A5 take the first five packed header strings. With
                // btnExport_Click's arguments, row 5 is blank.
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[5, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[5, 1])).Font.Bold = true;

                // Each title row is merged across as many columns as the table has, so the text
                // spans the grid.
                worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[1, ds.Tables[0].Columns.Count]).Merge(Type.Missing);
                worksheet.get_Range(worksheet.Cells[2, 1], worksheet.Cells[2, ds.Tables[0].Columns.Count]).Merge(Type.Missing);
                worksheet.get_Range(worksheet.Cells[3, 1], worksheet.Cells[3, ds.Tables[0].Columns.Count]).Merge(Type.Missing);
                worksheet.get_Range(worksheet.Cells[4, 1], worksheet.Cells[4, ds.Tables[0].Columns.Count]).Merge(Type.Missing);
                worksheet.get_Range(worksheet.Cells[5, 1], worksheet.Cells[5, ds.Tables[0].Columns.Count]).Merge(Type.Missing);

                // Row 6 holds column names whatever the number of title lines, so the layout is
                // fixed.
                rowIndex = 6;
                //**********
                //Main Table
                //**********

                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[rowIndex, ds.Tables[0].Columns.Count]).Value2 = Columnnames;

                // The header row is bold, filled orange and bordered in black.
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[rowIndex, ds.Tables[0].Columns.Count]).Font.Bold = true;
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[rowIndex, ds.Tables[0].Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[rowIndex, ds.Tables[0].Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                rowIndex++;


                // With 3 data rows, the values go to rows 7 to 10: data fills rows 7 to 9 and the
                // spare null row lands on row 10. AutoFit then sizes the whole columns.
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[dt.Rows.Count + rowIndex, ds.Tables[0].Columns.Count]).Value2 = rowValues;
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[dt.Rows.Count + rowIndex, ds.Tables[0].Columns.Count]).EntireColumn.AutoFit();
                // Borders cover rows 7 through Rows.Count + 6, exactly the data rows, leaving the
                // spare row unbordered.
                worksheet.get_Range(worksheet.Cells[rowIndex, 1], worksheet.Cells[(dt.Rows.Count + (rowIndex - 1)), ds.Tables[0].Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                export.WriteToLog("After Excel Creation", DateTime.Now.ToString());
                string strScriptText = "<script language=JavaScript>window.open('" + fileName +
                        "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strScriptText);
                export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs", "Excel downloaded successfully");
            }
            catch (Exception ex)
            {

                export.WriteToLog("SelsalixMiniSalesmanTimeSheet.aspx.cs Excel downloaded failed", ex.ToString());
            }
          
        }
        finally
        {
            // Closing with SaveChanges true and the file path is what writes the workbook to disk;
            // it runs even when filling failed.
            workbook.Close(true, fullNameExtension, Type.Missing);
            excel.Workbooks.Close();
            excel.DisplayAlerts = true;
            excel.Quit();
            //releaseObject all excel process
            releaseObject(excel);
            releaseObject(workbook);
            releaseObject(worksheet);
        }
    }

    /// <summary>
    /// Copies the table into the object array Excel expects. Numeric text becomes a double, rounded
    /// to three places when it contains a dot, so "12.34567" becomes 12.346. Text has any ZZZZZ:
    /// marker removed and is trimmed, and an empty value becomes an empty string. On failure it
    /// returns null instead of the partly filled array.
    /// </summary>
    private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
    {
        int rowIndex = 0;
        double parsedValue;
        string rowValue = string.Empty;
        try
        {
            foreach (DataRow row in dtData.Rows)
            {

                int colIndex = 0;
                foreach (DataColumn col in dtData.Columns)
                {

                    rowValue = string.Empty;
                    rowValue = row[col].ToString();
                    if (!string.IsNullOrEmpty(rowValue) && double.TryParse((rowValue), out parsedValue))
                    {
                        if (rowValue.Contains("."))
                            arrRowValues[rowIndex, colIndex] = Math.Round(Convert.ToDouble(rowValue, CultureInfo.CurrentCulture), 3);
                        else
                            arrRowValues[rowIndex, colIndex] = Convert.ToDouble(rowValue);
                    }
                    else if (rowValue.Contains("ZZZZZ:"))
                    {
                        arrRowValues[rowIndex, colIndex] = rowValue.Replace("ZZZZZ:", "").Trim();
                    }
                    else
                        if (!string.IsNullOrEmpty(rowValue))
                        arrRowValues[rowIndex, colIndex] = rowValue.Trim();

                    else
                            arrRowValues[rowIndex, colIndex] = string.Empty;
                    colIndex++;
                }
                rowIndex++;
            }
            return arrRowValues;
        }
        catch (Exception ex)
        {
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :GetRowsData()", ex.Message.ToString());
            return null;
        }
    }

    /// <summary>
    /// Copies the column names, unchanged and in order, into row 0 of the caller's array. Brace
    /// prefixes are kept here, unlike on screen.
    /// </summary>
    private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
    {
        int Index = 0;
        try
        {
            foreach (DataColumn col in dtData.Columns)
            {
                arrColumnNames[0, Index] = dtData.Columns[Index].ColumnName;
                Index++;
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :GetColumnNameData()", ex.Message.ToString());
        }
        return arrColumnNames;
    }
    /// <summary>
    /// Releases one COM wrapper and forces a garbage collection even if the release throws, which
    /// the empty catch ignores.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {

        }
        finally
        {
            GC.Collect();
        }
    }
    #endregion
    /// <summary>
    /// Opens the file at strFilePath in a fresh Excel instance and saves it back to the same path
    /// in xlWorkbookNormal format. The HTML written by btnExport_Click thus becomes a real
    /// workbook. Failures are logged with the file path and never rethrown.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            var excelApp = new Excel.Application();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook excelworkbook = excelApp.Workbooks.Open(strFilePath,
                System.Reflection.Missing.Value,//UpdateLinks
                System.Reflection.Missing.Value,//ReadOnly
                System.Reflection.Missing.Value,//Format
                System.Reflection.Missing.Value,//Password
                System.Reflection.Missing.Value,//WriteResPassword
                System.Reflection.Missing.Value,//IgnoreReadOnlyRecommended
                System.Reflection.Missing.Value,//Origin
                System.Reflection.Missing.Value,//Delimiter
                System.Reflection.Missing.Value,//Editable
                System.Reflection.Missing.Value,//Notify
                System.Reflection.Missing.Value,//Converter
                System.Reflection.Missing.Value,//AddToMru
                System.Reflection.Missing.Value,//Local
                System.Reflection.Missing.Value);//CorruptLoad

            // Alerts are turned off so the overwrite and format prompts of SaveAs do not block the
            // server process.
            excelApp.DisplayAlerts = false;
            export.WriteToLog("SelsalixMiniSalesmanTimeSheets.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            // Same path in and out, and xlLocalSessionChanges settles any save conflict in favour
            // of this session.
            excelworkbook.SaveAs(strFilePath,
                Excel.XlFileFormat.xlWorkbookNormal, System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                false, false,
                Excel.XlSaveAsAccessMode.xlNoChange,
                Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value);

            export.WriteToLog("SelsalixMiniSalesmanTimeSheets.aspx.cs :SaveAsExcel()", " After Excel Saving");

            excelApp.DisplayAlerts = true;
            // Alerts are restored before closing, and the workbook and application COM objects are
            // released once Excel quits.
            excelworkbook.Close(true, strFilePath, System.Reflection.Missing.Value);
            excelApp.Workbooks.Close();
            excelApp.Quit();

            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelworkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            excelApp = null;
        }
        catch (Exception ex)
        {
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            export.WriteToLog(" SelsalixMiniSalesmanTimeSheets.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }
    #endregion

    protected void btnExportCSV_Click(object sender, EventArgs e)
    {
                
    }

}
