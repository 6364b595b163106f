/*
 * Runs one of four sales reports for the logged-in user through stored procedures, shows the
 * result in a grid or as an HTML heat-map table, and writes it to an Excel workbook on request. A
 * report button stores its number in the hidden field LSReportId and resets the view. btnGo_Click
 * then reads that number, the date boxes and the region, dealer and product selections, calls the
 * matching procedure and keeps the result. Session carries state between postbacks: the user's
 * distributor/division table loaded on first visit, the last result DataSet under "dsLSReport" and
 * the criteria text under "LSReportCriteria". Paging and export read these back, so Go must run
 * before either shows data.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;


public partial class LSReports : System.Web.UI.Page
{
    /// <summary>
    /// export is used here only for WriteToLog; genClass runs the list and filter queries and some
    /// of the audit helper queries.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Connection string for the list and filter queries; the report procedures and the audit
    /// insert use the separate "SqlConnectionString" setting instead.
    /// </summary>
    string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// Shared query text reused by getRegion, getMinor and getDealer; btnGo_Click and setAuditLog
    /// declare their own local strQuery, which hides this field.
    /// </summary>
    string strQuery = String.Empty;
    /// <summary>
    /// Refilled from Session on every request in Page_Load, so the event handlers and setAuditLog
    /// can rely on it during postbacks.
    /// </summary>
    string strLoginId = String.Empty;
    string strRegion = String.Empty;
    string strDealer = String.Empty;

    #region PageEvents

    /// <summary>
    /// The login id and label names are read on every request. The user table and the two lists are
    /// loaded only on the first visit, so postbacks do not rebind the lists and the user's
    /// selections survive.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];

        DataTable dtCustDivSalesman = new DataTable();
        strRegion = genClass.getLabelName("Region");
        strDealer = genClass.getLabelName("Distributor");

        if (!Page.IsPostBack)
        {
            // Single quotes in the login id are doubled so it stays inside the quoted literal, and
            // a missing login becomes an empty string instead of failing on Replace.
            strQuery = "exec prGetUserWiseDistributorDivision '" + (strLoginId ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds1 = genClass.ExecuteSQL(strConnetionString, strQuery);
            // Only the first result table is kept; every report procedure later receives it
            // unchanged as the structured parameter @SaleDistDiv.
            dtCustDivSalesman = ds1.Tables[0];

            // Kept in Session because a new page instance handles each postback, and btnGo_Click
            // needs this table.
            Session["dtCustDivSalesman"] = dtCustDivSalesman;

            // getRegion must bind lstRegion before getDealer runs, because getDealer builds its
            // filter from the selected regions; on first load none are selected, so an empty
            // region list is passed.
            getRegion();
            getDealer();
        }
    }

    #endregion PageEvents

    #region ButtonEvents

    /// <summary>
    /// Each report button applies the same reset and differs only in the number stored in
    /// LSReportId and in which filters are visible. Clearing Session["dsLSReport"] stops Export
    /// from writing the previous report's rows under the new report's file name, and unbinding the
    /// grid removes the old result from view.
    /// </summary>
    protected void btnDumpReport_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        lstMajor.Visible = true;
        lstMinor.Visible = true;
        rbnType.Visible = false;
        LSReportId.Value = "1";
        idLSReports.Style.Add("display", "block");
        dgLSReport.DataSource = null;
        dgLSReport.DataBind();
        Session["dsLSReport"] = null;
        lblCriteria.Text = String.Empty;
    }

    /// <summary>
    /// Same reset as the retailing button, with report number 2 and the product lists shown.
    /// </summary>
    protected void btnStockAndSalesReport_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        lstMajor.Visible = true;
        lstMinor.Visible = true;
        rbnType.Visible = false;
        LSReportId.Value = "2";
        idLSReports.Style.Add("display", "block");
        dgLSReport.DataSource = null;
        dgLSReport.DataBind();
        Session["dsLSReport"] = null;
        lblCriteria.Text = String.Empty;
    }

    protected void btnHeatMapReport_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        lstMajor.Visible = false;
        lstMinor.Visible = false;
        rbnType.Visible = true;
        LSReportId.Value = "3";
        idLSReports.Style.Add("display", "block");
        dgLSReport.DataSource = null;
        dgLSReport.DataBind();
        Session["dsLSReport"] = null;
        lblCriteria.Text = String.Empty;
    }

    /// <summary>
    /// Same reset as the retailing button, with report number 4 and the product lists shown.
    /// </summary>
    protected void btnDSRvsDealerPurchaseReport_Click(object sender, EventArgs e)
    {
        lblReport.Text = string.Empty;
        lstMajor.Visible = true;
        lstMinor.Visible = true;
        rbnType.Visible = false;
        LSReportId.Value = "4";
        idLSReports.Style.Add("display", "block");
        dgLSReport.DataSource = null;
        dgLSReport.DataBind();
        Session["dsLSReport"] = null;
        lblCriteria.Text = String.Empty;
    }

    /// <summary>
    /// Rebuilds the dealer list from the regions now selected; the rebind replaces the items, so
    /// dealer selections made earlier are lost.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        getDealer();
    }

    /// <summary>
    /// Rebuilds the minor list so it offers only minors under the selected majors, or every minor
    /// when none are selected.
    /// </summary>
    protected void ddlMajor_SelectedIndexChanged(object sender, EventArgs e)
    {
        getMinor();
    }

    /// <summary>
    /// Builds the criteria text and comma-separated id lists from the filter controls, runs the
    /// procedure for the report number in LSReportId, stores the DataSet in Session["dsLSReport"]
    /// and shows it. Any exception, including a failed procedure call, is only written to the log,
    /// and the user gets no message.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strRegionID = string.Empty;
        string strMajorId = string.Empty;
        string strMinorId = string.Empty;
        string strSelectedDealer = string.Empty;
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        DataTable dtCuDiSa = new DataTable();
        DataSet dsLSReportData = new DataSet();
        string strLSReportId = string.Empty;
        string strCriteria = string.Empty;
        string strDescription = string.Empty;
        string strQuery = String.Empty;

        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            bool flag = true;

            // Only emptiness is checked; the text goes to the procedures as typed, and they do any
            // date conversion.
            if (string.IsNullOrEmpty(strFromDate) || string.IsNullOrEmpty(strToDate))
            {
                lblErrorMsg.Text = "Please select date";
                lblErrorMsg.Visible = true;
                flag = false;
            }

            // Everything below runs only when both dates are filled.
            if (flag == true)
            {
                strCriteria += "From Date: " + strFromDate;
                strCriteria += ", To Date: " + strToDate;

                lblErrorMsg.Text = string.Empty;
                // If the value is not 1 to 4, no branch runs and dsLSReportData has no tables, so
                // the Tables[0] access below throws and the catch logs it.
                strLSReportId = LSReportId.Value.ToString();

                // When the Session entry is gone, the empty DataTable created above is sent as
                // @SaleDistDiv.
                if (Session["dtCustDivSalesman"] != null)
                {
                    dtCuDiSa = (DataTable)Session["dtCustDivSalesman"];
                }

                strDescription = string.Empty;
                strCriteria += ",  Region: ";

                // Selected values and texts are joined with trailing commas. For values 5 and 9
                // shown as East and West, strRegionID becomes "5,9,", which is trimmed below to
                // "5,9", and the criteria gains "[East,West],".
                foreach (ListItem li in lstRegion.Items)
                {
                    if (li.Selected)
                    {
                        strRegionID = strRegionID + li.Value + ",";
                        strDescription = strDescription + li.Text + ",";
                    }
                }
                if (strRegionID.Length > 0)
                {
                    strRegionID = strRegionID.Substring(0, strRegionID.Length - 1);
                    strDescription = strDescription.Substring(0, strDescription.Length - 1);
                    strCriteria = strCriteria + "[" + strDescription + "],";
                }
                else
                {
                    // With nothing selected, the id list stays empty, and the procedure receives
                    // that empty string.
                    strCriteria += "All,";
                }

                // Report 3 skips both product lists, so strMajorId and strMinorId stay empty and
                // the criteria text leaves them out.
                if (strLSReportId != "3")
                {
                    strDescription = string.Empty;
                    strCriteria += " Product Description:";

                    foreach (ListItem li in lstMajor.Items)
                    {
                        if (li.Selected)
                        {
                            strMajorId = strMajorId + li.Value + ",";
                            strDescription = strDescription + li.Text + ",";
                        }
                    }
                    if (strMajorId.Length > 0)
                    {
                        strMajorId = strMajorId.Substring(0, strMajorId.Length - 1);
                        strDescription = strDescription.Substring(0, strDescription.Length - 1);
                        strCriteria = strCriteria + "[" + strDescription + "],";
                    }
                    else
                    {
                        strCriteria += "All,";
                    }

                    strDescription = string.Empty;
                    strCriteria += "  Product Sub Description: ";

                    foreach (ListItem li in lstMinor.Items)
                    {
                        if (li.Selected)
                        {
                            strMinorId = strMinorId + li.Value + ",";
                            strDescription = strDescription + li.Text + ",";
                        }
                    }
                    if (strMinorId.Length > 0)
                    {
                        strMinorId = strMinorId.Substring(0, strMinorId.Length - 1);
                        strDescription = strDescription.Substring(0, strDescription.Length - 1);
                        strCriteria = strCriteria + "[" + strDescription + "],";
                    }
                    else
                    {
                        strCriteria += "All,";
                    }
                }

                // Dealer ids are joined and trimmed the same way but add nothing to the criteria
                // text.
                foreach (ListItem li in lstDealer.Items)
                {
                    if (li.Selected)
                    {
                        strSelectedDealer = strSelectedDealer + li.Value + ",";
                    }
                }
                if (strSelectedDealer.Length > 0)
                {
                    strSelectedDealer = strSelectedDealer.Substring(0, strSelectedDealer.Length - 1);
                }

                // One connection serves whichever branch runs; SqlDataAdapter.Fill opens and
                // closes it itself, so no explicit Open is needed.
                using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]))
                {
                    if (strLSReportId == "1")
                    {
                        // The report title goes in front of the criteria, which later becomes the
                        // label text, the Excel header line and the HTML header row.
                        strCriteria = "Retailing Report," + strCriteria;

                        using (SqlCommand myCommand = new SqlCommand("prJALTELIOTransactionBankRetailing", myConnection))
                        {
                            // The branches pass the same filter strings, but each procedure has
                            // its own parameter set, so every name must match its procedure
                            // exactly.
                            myCommand.Parameters.AddWithValue("@UserId", strLoginId);
                            myCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                            myCommand.Parameters.AddWithValue("@ToDate", strToDate);
                            myCommand.Parameters.AddWithValue("@DivisionId", "");
                            myCommand.Parameters.AddWithValue("@RegionId", strRegionID);
                            myCommand.Parameters.AddWithValue("@DistributorId", strSelectedDealer);
                            myCommand.Parameters.AddWithValue("@MajorId", strMajorId);
                            myCommand.Parameters.AddWithValue("@MinorId", strMinorId);
                            myCommand.Parameters.AddWithValue("@CustomerCode", "");
                            myCommand.Parameters.AddWithValue("@IncludeTransfer", false);
                            myCommand.Parameters.AddWithValue("@customersegmentid", "");

                            // The user's distributor/division table goes to the procedure as a
                            // table-valued parameter.
                            SqlParameter parameter = new SqlParameter();
                            parameter.ParameterName = "@SaleDistDiv";
                            parameter.SqlDbType = System.Data.SqlDbType.Structured;
                            parameter.Value = dtCuDiSa;
                            myCommand.Parameters.Add(parameter);
                            myCommand.CommandType = CommandType.StoredProcedure;

                            // Zero removes the command timeout, so a long report waits until the
                            // server finishes.
                            myCommand.CommandTimeout = 0;
                            using (SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand))
                            {
                                dsLSReportData = new DataSet();
                                // Fill names the table "Data"; later code reads it as Tables[0].
                                myDataAdapter.Fill(dsLSReportData, "Data");
                                Session["dsLSReport"] = dsLSReportData;
                                // Only this report updates lblCount; the other reports leave the
                                // previous count in place.
                                lblCount.Text = "No. Of Records:" + dsLSReportData.Tables[0].Rows.Count.ToString();
                            }
                        }
                        // Logged only after Fill returns, so a report that throws writes no audit
                        // entry.
                        setAuditLog("Retailing Report", "Yes", "", "LSReport", "", "");
                    }
                    else if (strLSReportId == "2")
                    {
                        strCriteria = "Stock and Sales Report," + strCriteria;

                        using (SqlCommand myCommand = new SqlCommand("prJALTELIOTransactionBankSnS", myConnection))
                        {
                            myCommand.Parameters.AddWithValue("@UserId", strLoginId);
                            myCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                            myCommand.Parameters.AddWithValue("@ToDate", strToDate);
                            myCommand.Parameters.AddWithValue("@DivisionId", "");
                            myCommand.Parameters.AddWithValue("@RegionId", strRegionID);
                            myCommand.Parameters.AddWithValue("@DistributorId", strSelectedDealer);
                            myCommand.Parameters.AddWithValue("@MajorId", strMajorId);
                            myCommand.Parameters.AddWithValue("@MinorId", strMinorId);
                            myCommand.Parameters.AddWithValue("@UOMId", "");

                            SqlParameter parameter = new SqlParameter();
                            parameter.ParameterName = "@SaleDistDiv";
                            parameter.SqlDbType = System.Data.SqlDbType.Structured;
                            parameter.Value = dtCuDiSa;
                            myCommand.Parameters.Add(parameter);
                            myCommand.CommandType = CommandType.StoredProcedure;
                            myCommand.CommandTimeout = 0;
                            using (SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand))
                            {
                                dsLSReportData = new DataSet();
                                myDataAdapter.Fill(dsLSReportData, "Data");
                                Session["dsLSReport"] = dsLSReportData;
                            }
                        }
                        setAuditLog("Stock and Sales Report", "Yes", "", "LSReport", "", "");
                    }
                    else if (strLSReportId == "3")
                    {
                        string strDayMonth = string.Empty;
                        // Any other value, including no selection, sends an empty @DayMonth.
                        if (rbnType.SelectedValue == "1")
                        {
                            strDayMonth = "1";
                        }
                        else if (rbnType.SelectedValue == "2")
                        {
                            strDayMonth = "2";
                        }
                        strCriteria = " Heat Map Report, " + strCriteria;
                        using (SqlCommand myCommand = new SqlCommand("prDistributorwiseDaywiseSalesExists", myConnection))
                        {
                            myCommand.Parameters.AddWithValue("@UserId", strLoginId);
                            myCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                            myCommand.Parameters.AddWithValue("@ToDate", strToDate);
                            myCommand.Parameters.AddWithValue("@DayMonth", strDayMonth);
                            myCommand.Parameters.AddWithValue("@DivisionId", "");
                            myCommand.Parameters.AddWithValue("@FlagValidDealers", false);
                            myCommand.Parameters.AddWithValue("@RegionId", strRegionID);
                            myCommand.Parameters.AddWithValue("@DistributorId", strSelectedDealer);
                            myCommand.Parameters.AddWithValue("@IsSelsalixCall", false);
                            myCommand.Parameters.AddWithValue("@NoBusiness", false);

                            SqlParameter parameter = new SqlParameter();
                            parameter.ParameterName = "@SaleDistDiv";
                            parameter.SqlDbType = System.Data.SqlDbType.Structured;
                            parameter.Value = dtCuDiSa;
                            myCommand.Parameters.Add(parameter);
                            myCommand.CommandType = CommandType.StoredProcedure;

                            myCommand.CommandTimeout = 0;
                            using (SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand))
                            {
                                dsLSReportData = new DataSet();
                                myDataAdapter.Fill(dsLSReportData, "Data");
                                Session["dsLSReport"] = dsLSReportData;
                            }
                        }
                        setAuditLog("Heat Map Report", "Yes", "", "LSReport", "", "");
                    }
                    else if (strLSReportId == "4")
                    {
                        strCriteria = " DSR vs Dealer Purchase Report, " + strCriteria;

                        using (SqlCommand myCommand = new SqlCommand("pr_DealerPurchase_Vs_DSR", myConnection))
                        {
                            // This procedure names its parameters differently (@LoginUserId,
                            // @fromDate, @toDate), so these names must not be changed to match the
                            // other branches.
                            myCommand.Parameters.AddWithValue("@LoginUserId", strLoginId);
                            myCommand.Parameters.AddWithValue("@fromDate", strFromDate);
                            myCommand.Parameters.AddWithValue("@toDate", strToDate);
                            myCommand.Parameters.AddWithValue("@DivisionId", "");
                            myCommand.Parameters.AddWithValue("@RegionId", strRegionID);
                            myCommand.Parameters.AddWithValue("@DistributorId", strSelectedDealer);
                            myCommand.Parameters.AddWithValue("@MajorId", strMajorId);
                            myCommand.Parameters.AddWithValue("@MinorId", strMinorId);

                            SqlParameter parameter = new SqlParameter();
                            parameter.ParameterName = "@SaleDistDiv";
                            parameter.SqlDbType = System.Data.SqlDbType.Structured;
                            parameter.Value = dtCuDiSa;
                            myCommand.Parameters.Add(parameter);
                            myCommand.CommandType = CommandType.StoredProcedure;

                            myCommand.CommandTimeout = 0;
                            using (SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand))
                            {
                                dsLSReportData = new DataSet();
                                myDataAdapter.Fill(dsLSReportData, "Data");
                                Session["dsLSReport"] = dsLSReportData;
                            }
                        }
                        setAuditLog("DSR Vs Dealer Purchase Report", "Yes", "", "LSReport", "", "");
                    }
                    //Displaying the report content
                    {
                        // The heat map becomes an HTML string with image cells in lblReport, and
                        // the grid is hidden; other reports bind to the grid, which reads the
                        // first table of the DataSet.
                        if (strLSReportId == "3")
                        {
                            string strRptData = ConvertDataTableToHTMLReport(dsLSReportData.Tables[0]);
                            lblReport.Text = strRptData;

                            // The grid is unbound and hidden so an earlier grid result does not
                            // appear under the heat map.
                            dgLSReport.DataSource = null;
                            dgLSReport.DataBind();
                            dgLSReport.Visible = false;
                            lblReport.Style.Add("display", "block");
                        }
                        else
                        {
                            lblReport.Style.Add("display", "none");
                            // Removes any heat-map HTML that an earlier run left in the label.
                            lblReport.Text = String.Empty;
                            // Remove the 'ZZZZZ:' marker from the last row
                            if (dsLSReportData.Tables[0].Rows.Count > 0 && dsLSReportData.Tables[0].Rows[dsLSReportData.Tables[0].Rows.Count - 1][1].ToString().Contains("ZZZZZ:"))
                            {
                                // Only column 1 of the last row is checked. The edited DataSet is
                                // the same object stored in Session, so paging and Excel export
                                // also see the cleaned value; AcceptChanges clears the row's
                                // modified state.
                                dsLSReportData.Tables[0].Rows[dsLSReportData.Tables[0].Rows.Count - 1][1] = dsLSReportData.Tables[0].Rows[dsLSReportData.Tables[0].Rows.Count - 1][1].ToString().Replace("ZZZZZ:", "");
                                dsLSReportData.AcceptChanges();
                            }
                            dgLSReport.DataSource = dsLSReportData;
                            dgLSReport.DataBind();
                            // Made visible again because a heat-map run hides the grid.
                            dgLSReport.Visible = true;
                        }
                        // Saved for export and for ConvertDataTableToHTML; the label text is
                        // HTML-encoded because it contains list item texts.
                        Session["LSReportCriteria"] = strCriteria;
                        lblCriteria.Text = HttpUtility.HtmlEncode(strCriteria);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LSReport.aspx page, btnGo_Click function", ex.Message);
        }
    }

    /// <summary>
    /// Resets filters, dates, output and stored results but leaves LSReportId alone, so the chosen
    /// report stays active for the next Go.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstRegion.ClearSelection();
        lstDealer.ClearSelection();
        lstMajor.ClearSelection();
        lstMinor.ClearSelection();
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        dgLSReport.DataSource = null;
        dgLSReport.DataBind();
        Session["dsLSReport"] = null;
        lblErrorMsg.Text = string.Empty;
        lblReport.Text = string.Empty;
        lblCriteria.Text = string.Empty;
        Session["LSReportCriteria"] = null;
    }

    protected void btnExport_Click(object sender, EventArgs e)
    {
        // Null when Go has not run since the last report switch or Clear; in that case nothing is
        // exported.
        DataSet dsExportData = (DataSet)Session["dsLSReport"];
        string strFilePath = string.Empty;

        try
        {
            if (dsExportData != null)
            {
                export.WriteToLog("dsExportData not null", "");
                string strRptId = LSReportId.Value.ToString();

                // A report number outside 1 to 4 leaves the report part of the file name empty.
                if (strRptId == "1")
                {
                    strFilePath = "RetailingReport";
                }
                else if (strRptId == "2")
                {
                    strFilePath = "StockAndSalesReport";
                }
                else if (strRptId == "3")
                {
                    strFilePath = "HeatMapReport";
                }
                else if (strRptId == "4")
                {
                    strFilePath = "DSRvsPurchasesReport";
                }

                string FileName = string.Empty;
                string URL = string.Empty;
                string fileContents = string.Empty;
                // The name joins the session user name, the report part and a timestamp of year,
                // abbreviated month name, day, 12-hour hour, minutes and seconds; parsing the
                // ToString result drops fractions of a second. The ".xls" name is resolved against
                // the page's folder later.
                FileName = (string)Session["UserName"] + "_" + strFilePath + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                GenerateExcelUsingExcelObject(dsExportData, FileName, (string)Session["LSReportCriteria"]);

                export.WriteToLog("End Call ToGenerateExcelUsingExcelObject", "");
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message.
            export.WriteToLog("LSReports.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    #endregion ButtonEvents

    #region Methods for Export

    /// <summary>
    /// Renders a DataTable as a bordered HTML table headed by the saved criteria text. For report
    /// "3" it skips column 0 and adds a two-row colour legend. "0" and "1" cells become red and
    /// green blocks, except in the lag-day columns, where they stay as text. The "ZZZZZ:" marker is
    /// stripped from any cell, and all text is HTML-encoded.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportId)
    {
        System.Text.StringBuilder htmlBuilder = new System.Text.StringBuilder();
        string strCellValue = string.Empty;
        string strColumnName = string.Empty;
        string strHeader = string.Empty;
        int intColStartValue = 0;

        if (Session["LSReportCriteria"] != null)
        {
            strHeader = (string)Session["LSReportCriteria"];
        }

        htmlBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        htmlBuilder.Append("<tr>" + HttpUtility.HtmlEncode(strHeader) + "</tr>");

        if (reportId == "3")
        {
            intColStartValue = 1;
            htmlBuilder.Append("<tr><td style=\"background-color: green;\"></td><td>Data has been uploaded</td></tr>");
            htmlBuilder.Append("<tr><td style=\"background-color: red;\"></td><td>No data has been uploaded</td></tr>");
            htmlBuilder.Append("<tr></tr>");
        }

        htmlBuilder.Append("<tr>");
        //Append header.
        for (int i = intColStartValue; i < dt.Columns.Count; i++)
        {
            strColumnName = dt.Columns[i].ColumnName;

            // Removes the first brace-enclosed part of a column name. For "Qty{x} Jan",
            // IndexOf('{') is 3 and the removed length is 5 - 3 + 1 = 3, which gives "Qty Jan".
            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                strColumnName = strColumnName.Remove(strColumnName.IndexOf('{'), strColumnName.IndexOf('}') - strColumnName.IndexOf('{') + 1);
            }

            htmlBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(strColumnName) + "</td>");
        }
        htmlBuilder.Append("</tr>");
        //Append data.
        for (int rowCount = 0; rowCount < dt.Rows.Count; rowCount++)
        {
            htmlBuilder.Append("<tr>");
            for (int colCount = intColStartValue; colCount < dt.Columns.Count; colCount++)
            {
                strCellValue = dt.Rows[rowCount][colCount].ToString();
                // Lag columns keep "0" and "1" as numbers; elsewhere only those two exact values
                // turn into colour blocks.
                if (!dt.Columns[colCount].ColumnName.ToString().Contains("Lag Invoice Days") && !dt.Columns[colCount].ColumnName.ToString().Contains("Lag Upload Days"))
                {
                    if (strCellValue == "0" || strCellValue == "1")
                    {
                        if (strCellValue == "0")
                        {
                            htmlBuilder.Append("<td style=\"background-color: red;\"></td>");
                        }
                        else if (strCellValue == "1")
                        {
                            htmlBuilder.Append("<td style=\"background-color: green;\"></td>");
                        }
                    }
                    else if (strCellValue.Contains("ZZZZZ:"))
                    {
                        htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue.Replace("ZZZZZ:", "")) + "</td>");
                    }
                    else
                    {
                        htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                    }
                }
                else if (dt.Rows[rowCount][colCount].ToString().Contains("ZZZZZ:"))
                {
                    htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[rowCount][colCount].ToString().Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[rowCount][colCount].ToString()) + "</td>");
                }
            }
            htmlBuilder.Append("</tr>");
        }
        htmlBuilder.Append("</table>");

        return htmlBuilder.ToString();
    }

    /// <summary>
    /// Builds the on-screen heat map for report 3. It always skips column 0 and has no criteria or
    /// legend rows. It draws "0" and "1" cells as red and green box images, with the same
    /// lag-column and marker rules as ConvertDataTableToHTML. The image paths are relative, so they
    /// resolve against the page URL.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder htmlBuilder = new System.Text.StringBuilder();
        string strCellValue = string.Empty;
        string strColumnName = string.Empty;

        htmlBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        htmlBuilder.Append("<tr class=\"TableHeader\">");
        //Append header.
        for (int i = 1; i < dt.Columns.Count; i++)
        {
            strColumnName = dt.Columns[i].ColumnName;

            if (strColumnName.Contains("{") && strColumnName.Contains("}"))
            {
                strColumnName = strColumnName.Remove(strColumnName.IndexOf('{'), strColumnName.IndexOf('}') - strColumnName.IndexOf('{') + 1);
            }
           
            htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strColumnName) + "</td>");
        }
        htmlBuilder.Append("</tr>");
        //Append data.
        for (int rowCount = 0; rowCount < dt.Rows.Count; rowCount++)
        {
            htmlBuilder.Append("<tr  class=\"TableCell\">");
            for (int colCount = 1; colCount < dt.Columns.Count; colCount++)
            {
                strCellValue = dt.Rows[rowCount][colCount].ToString();
                if (!dt.Columns[colCount].ColumnName.ToString().Contains("Lag Invoice Days") && !dt.Columns[colCount].ColumnName.ToString().Contains("Lag Upload Days"))
                {
                    if (strCellValue == "0" || strCellValue == "1")
                    {
                        if (strCellValue == "0")
                        {
                            // A cell must equal "0" or "1" exactly; values such as "0.0" or " 1"
                            // are printed as text.
                            htmlBuilder.Append("<td> <img src=\"images/RedBoxImg.png\" height=\"15\" width=\"15\" /></td>");
                        }
                        else if (strCellValue == "1")
                        {
                            htmlBuilder.Append("<td> <img src=\"images/GreenBoxImg.png\" height=\"15\" width=\"15\" /></td>");
                        }
                    }
                    else if (strCellValue.Contains("ZZZZZ:"))
                    {
                        htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue.Replace("ZZZZZ:", "")) + "</td>");
                    }
                    else
                    {
                        htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                    }
                }
                else if (strCellValue.Contains("ZZZZZ:"))
                {
                    htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue.Replace("ZZZZZ:", "")) + "</td>");
                }
                else
                {
                    htmlBuilder.Append("<td>" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                }
            }
            htmlBuilder.Append("</tr>");
        }
        htmlBuilder.Append("</table>");

        return htmlBuilder.ToString();
    }

    #endregion Methods for Export

    #region GridMethods

    /// <summary>
    /// Rebinds the stored DataSet at the new page; if Session no longer holds it, the index changes
    /// but nothing is rebound.
    /// </summary>
    protected void dgLSReport_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgLSReport.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();

        if (Session["dsLSReport"] != null)
        {
            ds = (DataSet)Session["dsLSReport"];
            dgLSReport.DataSource = ds;
            dgLSReport.DataBind();
        }
    }

    #endregion GridMethods

    #region Dropdowns
    /// <summary>
    /// Binds lstRegion from the first result table by its Id and Name columns. Here the third flag
    /// argument is set and the last argument is null, while getDealer sets the fourth flag and
    /// passes regions last.
    /// </summary>
    protected void getRegion()
    {
        strQuery = "exec pr_JALTELIOPortal_GetFilters '" + (strLoginId ?? string.Empty).Replace("'", "''") + "','false','true','false','',null";
        DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);

        lstRegion.DataSource = ds;
        lstRegion.DataValueField = "Id";
        lstRegion.DataTextField = "Name";
        lstRegion.DataBind();
    }

    protected void getMajor()
    {
        // Returns distinct active majors for one fixed division id, upper-cased and sorted by
        // name.
        strQuery = "select distinct MajorId as Id,upper(Major) as Name from dbo.Pitem where isactive='true' and isnull(MajorId,'')!='' and isnull(Major,'')!='' and divisionid='000000000000007' order by Name";
        DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
        lstMajor.DataSource = ds;
        lstMajor.DataValueField = "Id";
        lstMajor.DataTextField = "Name";
        lstMajor.DataBind();
    }

    /// <summary>
    /// Each selected major is quoted and escaped, so values A and B' become 'A','B''' inside the
    /// in(...) list. With none selected, the filter is left out and every minor of the division is
    /// listed.
    /// </summary>
    protected void getMinor()
    {
        string strMajorId = string.Empty;
        {
            foreach (ListItem li in lstMajor.Items)
            {
                if (li.Selected)
                {
                    strMajorId = strMajorId + "'" + li.Value.Replace("'", "''") + "',";
                }
            }
            strQuery = "select distinct MinorId as Id,upper(Minor) as Name from dbo.Pitem where isactive='true' and isnull(MinorId,'')!='' and isnull(Minor,'')!='' and divisionid='000000000000007'";
            if (!string.IsNullOrEmpty(strMajorId))
            {
                strMajorId = strMajorId.Substring(0, strMajorId.Length - 1);
                strQuery = strQuery + " and MajorId in(" + strMajorId + ")";
            }
            strQuery = strQuery + " order by Name";

            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstMinor.DataSource = ds;
            lstMinor.DataValueField = "Id";
            lstMinor.DataTextField = "Name";
            lstMinor.DataBind();
        }

    }

    /// <summary>
    /// Region ids are escaped and comma-joined, then placed together in one quoted last argument,
    /// so regions 5 and 9 become '5,9'; with none selected the argument is ''.
    /// </summary>
    protected void getDealer()
    {
        string regionId = string.Empty;
        {
            foreach (ListItem li in lstRegion.Items)
            {
                if (li.Selected)
                {
                    regionId = regionId + li.Value.Replace("'", "''") + ",";
                }
            }
            if (!string.IsNullOrEmpty(regionId))
            {
                regionId = regionId.Substring(0, regionId.Length - 1);
            }

            strQuery = "exec pr_JALTELIOPortal_GetFilters '" + (strLoginId ?? string.Empty).Replace("'", "''") + "','false','false','true','','" + regionId + "'";
            DataSet dsDist = genClass.ExecuteSQL(strConnetionString, strQuery);

            lstDealer.DataSource = dsDist;
            lstDealer.DataValueField = "Id";
            lstDealer.DataTextField = "Name";
            lstDealer.DataBind();
        }
    }
    #endregion

    /// <summary>
    /// Writes one row to the audit table for the current month. It reads the ChangeDateTime of the
    /// row whose id is in Session["inId"] and, when present, of the row in Session["outId"]. It
    /// creates the monthly table if INFORMATION_SCHEMA does not list it, then inserts the before
    /// time as ChangeDateTime and the after time as AfterValue. Any failure, such as a missing
    /// "inId" entry, is logged, and no row is written.
    /// </summary>
    public void setAuditLog(string controlName, string changeDescription, string operationType, string masterId, string beforeValue, string afterValue)
    {
        try
        {

            string connetionString = ConfigurationManager.AppSettings["SqlConnectionString"];
            string strQuery = string.Empty;
            //Date based Audit Log tables
            string yyyyMM;
            // The table suffix is year plus a two-digit month, for example SelsalixAuditLog_202403
            // for March 2024, so each month writes to its own table.
            yyyyMM = string.Format("{0}{1}", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString("d2"));
            string SelsalixAuditLog_Month = "SelsalixAuditLog_";
            SelsalixAuditLog_Month += yyyyMM;

            int intBeforeId = 0;
            intBeforeId = (int)Session["inId"];
            strQuery = "select ChangeDateTime from " + SelsalixAuditLog_Month + " where id = " + intBeforeId + " ";
            string strBeforeDateTime = string.Empty;
            using (SqlConnection myConnection = new SqlConnection(connetionString))
            {
                SqlCommand myCommand = new SqlCommand(strQuery, myConnection);
                myConnection.Open();
                // ExecuteScalar returns null when no row matches, and the cast then throws into
                // the catch below.
                DateTime dateTime = (DateTime)myCommand.ExecuteScalar();
                myConnection.Close();
                strBeforeDateTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }

            strQuery = string.Empty;
            int intAfterId = 0;
            string strAfterDateTime = string.Empty;
            if (Session["outId"] != null)
            {
                intAfterId = (int)Session["outId"];
                strQuery = "select ChangeDateTime from " + SelsalixAuditLog_Month + " where id = " + intAfterId + " ";
                // The after lookup, the existence check and the table creation go through the
                // "ConnectionString" setting, while the before lookup and the insert use
                // "SqlConnectionString".
                strAfterDateTime = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }

            string strCurrentDateTime = DateTime.Now.ToString();

            string strPreviousDateTimeQuery = string.Empty;

            strQuery = string.Format("SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='{0}'", SelsalixAuditLog_Month);
            string returnValue = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // "0" means no table of that name exists, so the procedure is called with the base
            // name to create it before the insert.
            if (returnValue == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genClass.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // The values are passed as parameters; only the table name is concatenated, and it is
            // built from the current year and month.
            strQuery = string.Format("Insert into " + SelsalixAuditLog_Month + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,AfterValue,IpAddress,SessionId) values(@UserId,@MasterId,@ChangeDateTime,@ControlName,@ChangeDescription,@AfterValue,@IpAddress,@SessionId)");
            using (SqlConnection myConnection = new SqlConnection(connetionString))
            {
                SqlCommand myCommand = new SqlCommand(strQuery, myConnection);
                myCommand.Parameters.AddWithValue("@UserId", strLoginId);
                myCommand.Parameters.AddWithValue("@MasterId", masterId);
                myCommand.Parameters.AddWithValue("@ChangeDateTime", strBeforeDateTime);
                myCommand.Parameters.AddWithValue("@ControlName", controlName);
                myCommand.Parameters.AddWithValue("@ChangeDescription", changeDescription);
                myCommand.Parameters.AddWithValue("@AfterValue", strAfterDateTime);
                myCommand.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"]);
                myCommand.Parameters.AddWithValue("@SessionId", Session.SessionID);
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DynamicNewLogin.ASPX.CS, WriteToSelsalixAuditLog with Value function", Ex.ToString());
        }
    }

    /// <summary>
    /// Starts Excel through COM interop and fills one worksheet with two header lines, a
    /// column-name row and the data. The workbook is saved under fileName beside the page when it
    /// is closed in finally. It also registers a startup script that opens that file in a new
    /// browser window; that script runs only after the response, by which point the save in finally
    /// has already happened.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string Criteria)
    {
        double num;
        DataTable boundTable = ds.Tables[0];
        export.WriteToLog("", "Dataset to Datatable");
        //create new excel document
        Excel.Application excelApplication = null;
        Excel.Workbook excelWorkbook = null;
        Excel.Worksheet excelWorksheet = null;
        object misValue = System.Reflection.Missing.Value;
        excelApplication = new Excel.Application();
        excelApplication.SheetsInNewWorkbook = 1;
        excelWorkbook = excelApplication.Workbooks.Add(misValue);
        excelWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Worksheets.get_Item(1);
        // Any file already at that path is deleted before the workbook is saved there.
        string filePath = Server.MapPath(fileName);
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        string URL = fileName;
        try
        {
            int colValue = 0;
            int colWidth;
            int count3 = 0;
            int rowValue = 0;
            string cellValue;
            string[] lines1 = new string[] { "Generated on " + DateTime.Now.ToString(), Criteria };
            // Three rows by one column: the generation time, the criteria text and a null third
            // row.
            string[,] excelName = new string[lines1.Length + 1, 1];
            // One row more than the data, so with 10 data rows the array has 11 rows and fills
            // sheet rows 5 to 15 at the write below; the last row stays empty.
            object[,] colValues = new object[boundTable.Rows.Count + 1, boundTable.Columns.Count];
            string[,] colNames = new string[1, boundTable.Columns.Count];
            int aa = 0;
            int ab = 0;
            int line2;
            for (line2 = 0; line2 < lines1.Length; line2++)
            {
                string l = lines1[line2].ToString();
                excelName[aa, ab] = l;
                aa++;
            }
            foreach (DataRow row in boundTable.Rows)
            {
                colValue = 0;
                // colWidth is the column index into colValues and restarts for each row, while
                // rowValue advances once per row.
                colWidth = 0;
                count3++;
                foreach (DataColumn col in boundTable.Columns)
                {
                    // Column names are captured only while the first data row is processed.
                    // colValue advances only here, so it indexes columns just on
                    // that pass.
                    if (count3 == 1)
                    {
                        colNames[0, colValue] = boundTable.Columns[colValue].ColumnName;
                        colValue++;
                    }
                    cellValue = row[col].ToString();
                    // Cells that parse as numbers are stored as doubles so Excel treats them as
                    // numbers: "12.34567" becomes 12.346 after rounding to three places, and "007"
                    // becomes 7. Any other text is trimmed.
                    if (!string.IsNullOrEmpty(cellValue) && double.TryParse(cellValue, out num))
                    {
                        if (cellValue.Contains("."))
                        {
                            colValues[rowValue, colWidth] = Math.Round(Convert.ToDouble(cellValue, CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            colValues[rowValue, colWidth] = Convert.ToDouble(cellValue);
                        }
                    }
                    else
                    {
                        colValues[rowValue, colWidth] = cellValue.Trim();
                    }
                    colWidth++;
                }
                rowValue++;
            }
            // The header array goes into column A from row 1; only rows 1 and 2 are made bold, and
            // row 3 is left blank before the column names in row 4.
            excelWorksheet.Range["A1", excelWorksheet.Range[excelWorksheet.Cells[1, 1], excelWorksheet.Cells[6, 1]]].Value2 = excelName;
            excelWorksheet.Range["A1", excelWorksheet.Range[excelWorksheet.Cells[1, 1], excelWorksheet.Cells[6, 1]]].Font.Color = ColorTranslator.ToOle(Color.Black);
            excelWorksheet.Range["A1", excelWorksheet.Range[excelWorksheet.Cells[1, 1], excelWorksheet.Cells[2, 1]]].Font.Bold = true;
            // Column names fill row 4 across every column, in bold on a light cyan fill.
            excelWorksheet.Range[excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, boundTable.Columns.Count]].Value2 = colNames;
            excelWorksheet.Range[excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, boundTable.Columns.Count]].Font.Bold = true;
            excelWorksheet.Range[excelWorksheet.Cells[4, 1], excelWorksheet.Cells[4, boundTable.Columns.Count]].Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
            excelWorksheet.Range[excelWorksheet.Cells[5, 1], excelWorksheet.Cells[boundTable.Rows.Count + 5, boundTable.Columns.Count]].Value2 = colValues;
            // The file name is JavaScript-encoded before it is placed in the window.open call; the
            // key check keeps the script from being registered twice in one request.
            string str = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(URL) + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", str);
            }

            export.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex1)
        {
            export.WriteToLog("Excel downloaded failed", ex1.ToString());
        }
        finally
        {
            // Close with true saves the workbook to filePath; quitting and releasing the COM
            // objects lets the Excel process end.
            excelWorkbook.Close(true, filePath);
            excelApplication.Workbooks.Close();
            excelApplication.Quit();
            releaseObject(excelApplication);
            releaseObject(excelWorkbook);
            releaseObject(excelWorksheet);
        }
    }

    /// <summary>
    /// Matches text made only of digits, commas and dots, optionally preceded by any number of
    /// hyphens: "-1,234.5" and "--12" match, while "1e5" and "" do not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        if (System.Text.RegularExpressions.Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Releases one COM reference and forces a garbage collection even when the release fails;
    /// exceptions from the release are ignored.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
            exbook = null;
        }
        finally
        {
            GC.Collect();
        }
    }
}
