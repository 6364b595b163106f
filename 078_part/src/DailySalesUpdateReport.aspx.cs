/*
 * Renders a daily sales report for a date range inside one month. Page_Load resets the date fields
 * to today on every request and fills the date boxes on first load. btnGo_Click checks the range,
 * runs prDailySalesUpdate over ODBC, renders the first result table to HTML with
 * CreateExportString into a label, and keeps the DataSet in ViewState. btnExport_Click renders
 * that stored DataSet again with title rows, writes it to an .xls file beside the page and opens
 * it in a new window. lnkBtnFavoutrite_Click reads session keys saved by the last Go that returned
 * rows, and btReset_Click drops the stored DataSet, which stops later exports.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;

public class DailySalesUpdateReport : System.Web.UI.Page
{
    private GenClass genClass = new GenClass();
    /// <summary>
    /// In this page, export is used only for its WriteToLog calls.
    /// </summary>
    private Export export = new Export();
    /// <summary>
    /// Read from Session on every request in Page_Load and passed as the first procedure parameter;
    /// a null value is sent as an empty string.
    /// </summary>
    string strLoginId = string.Empty;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    string strQuery = string.Empty;
    /// <summary>
    /// FromDate and ToDate both hold today's date as dd-MMM-yyyy, reset in Page_Load on every
    /// request; btnGo_Click and btReset_Click read them as today, while the user's input lives in
    /// btnGo_Click's locals.
    /// </summary>
    string FromDate = string.Empty;
    string ToDate = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Suffix for this report's session keys: UserId followed by the generation time. btnGo_Click
    /// writes it and lnkBtnFavoutrite_Click reads it back on a later request.
    /// </summary>
    string dtTimeStamp = string.Empty;
    /// <summary>
    /// A new page instance serves each request, so this is false during Go and the on-screen table
    /// gets no title rows; btnExport_Click sets it to true so the file gets them.
    /// </summary>
    private bool IsHeader;

    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected global::System.Web.UI.WebControls.Label lblTable;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idAllocation;
    protected global::System.Web.UI.HtmlControls.HtmlForm frmDSUR; 
       
    /// <summary>
    /// Page_Load Event
    /// </summary>   
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // With a three-letter month abbreviation, dd-MMM-yyyy is 11 characters and Substring(3, 8)
        // is its MMM-yyyy part; the default dates and the same-month check in btnGo_Click rely on
        // that layout.
        FromDate = System.DateTime.Now.ToString("dd-MMM-yyyy");
        ToDate = System.DateTime.Now.ToString("dd-MMM-yyyy");
        try
        {
            if (!Page.IsPostBack)
            {
                // First load defaults to the first of the current month through today, so
                // dd-MMM-yyyy becomes 01-MMM-yyyy.
                txtFromDate.Text = "01-" + FromDate.Substring(3, 8);
                txtToDate.Text = ToDate;
            }
          
        }
        catch (Exception ex)
        {
            // Every catch in this page logs the inner exception's message when there is one,
            // otherwise the exception's own message.
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In Page_Load() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }
  
    /// <summary>
    /// btnExport_Click Event
    /// </summary>   
    protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            string strFile = string.Empty;
            string strExtension = "xls";
            string strHeader = string.Empty;
            DataSet dsExport;

            strExtension = "xls";
            // Export reuses the DataSet stored in ViewState by the last Go, which a Go that finds no
            // rows clears, so nothing is exported until a search returns rows.
            dsExport = (DataSet)ViewState["dsDailySUR"];

            if (dsExport != null)
            {
                // The file name is UserName, the report name and the current time as
                // yyyyMMMddhhmmss, with hours on the 12-hour clock.
                strFile = Session["UserName"] + "_DailySalesUpdateReport_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtension;
                string filePath = string.Empty;
                // Server.MapPath resolves the bare name against this page's folder, and the window
                // opened below uses the same relative name.
                filePath = Server.MapPath(strFile);
                // An old file with the same name is deleted first because File.AppendText would
                // otherwise add to its end.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);

                }
                StringWriter sWriter = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sWriter);
              

                IsHeader = true;

                // With no rows, strHeader stays empty and the file gets only a blank line.
                if (dsExport.Tables[0].Rows.Count > 0)
                {
                    strHeader = this.CreateExportString("Daily Sales Update Report", "", "", dsExport, true, true);
                }


                StreamWriter streamWriter;
                streamWriter = File.AppendText(filePath);
                streamWriter.WriteLine(strHeader);
                // Closing the writer flushes the HTML to disk before SaveAsExcel or the browser
                // reads the file.
                streamWriter.Close();                
                // A missing IsExcel session value throws here; the file is already written, but
                // the catch only logs and no window opens.
                bool status = Convert.ToBoolean(Session["IsExcel"].ToString());               
                if (status)
                {                   
                    // The file goes through genClass.SaveAsExcel only when the flag is true;
                    // otherwise the HTML text stays as the .xls content.
                    genClass.SaveAsExcel(filePath);
                }
                
                string strScript = "<script language=JavaScript>window.open('" + strFile + "','DailySalesUpdateReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // Under the fixed key clientScript, at most one such startup script is registered
                // per response.
                if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }

            }

        }

        catch (Exception ex)
        {
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In btnExportToExcel_Click() Function", (ex.InnerException ?? ex).Message.ToString());

        }

    }

    /// <summary>
    /// btnGo_Click Event
    /// </summary>   
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Each validation failure below returns early, leaving the previous table and stored
        // DataSet as they were.
        lblErrorMsg.Text = string.Empty;
        string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // These locals shadow the fields: FromDate and Todate hold the user's input, while the
        // field ToDate, with a capital D, still holds today's date from Page_Load.
        string FromDate = string.Empty;
        string Todate = string.Empty;
        OdbcConnection con = new OdbcConnection(strConnectionString);
        
        try
        {
            FromDate = txtFromDate.Text;
            Todate = txtToDate.Text;

            strQuery = string.Empty;
           
            if (string.IsNullOrEmpty(txtFromDate.Text) || string.IsNullOrEmpty(txtToDate.Text))
            {
                lblErrorMsg.Text = "Please select FromDate and ToDate";
                return;
            }
            // Characters 3 to 10 are the MMM-yyyy part, so both dates must share month and year.
            // Text shorter than 11 characters makes Substring throw, and the catch logs it without
            // showing a message.
            if (!txtFromDate.Text.Substring(3, 8).Equals(txtToDate.Text.Substring(3, 8)))
            {
                lblErrorMsg.Text = "Date periods should be of same month";
                return;
            }

            // Convert.ToDateTime parses with the current culture; text it cannot parse throws to
            // the catch.
            DateTime dtToDate = Convert.ToDateTime(Todate);
            DateTime dtCurrentDate = Convert.ToDateTime(ToDate);

            // A ToDate after today is rejected before the order check, so a range with both
            // problems reports only the ToDate error.
            int iCompare_Date = System.DateTime.Compare(dtToDate, dtCurrentDate);
            if (iCompare_Date > 0)
            {
                lblErrorMsg.Text = "ToDate should be less then or equal to " + ToDate;
                return;
            }
            else
            {
                iCompare_Date = System.DateTime.Compare(Convert.ToDateTime(txtFromDate.Text), Convert.ToDateTime(txtToDate.Text));

                if (iCompare_Date > 0)
                {
                    lblErrorMsg.Text = "FromDate should be less then or equal to ToDate ";
                    return;
                }
            }



            // The criteria text goes to ViewState and to the selection session key, not into the
            // rendered HTML, which gets an empty Criteria argument.
            strCriteria = "FromDate:" + txtFromDate.Text + " ToDate:" + txtToDate.Text;

            // ODBC binds ? markers by position and does not match names, so the three parameters
            // below must stay in LoginId, FromDate, ToDate order.
            strQuery = "set quoted_identifier off exec prDailySalesUpdate ?,?,?";

            
            DataSet ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter(strQuery, con);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@FromDate", FromDate);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", Todate);
            // A CommandTimeout of 0 waits for the procedure without a limit.
            da.SelectCommand.CommandTimeout = 0;
            // Fill opens the closed connection itself and closes it again afterwards, so con needs
            // no explicit Open.
            da.Fill(ds);
            string strTable = string.Empty;

            // An empty first table, or no table at all, shows "Data not found"; an empty one also
            // clears the previous table and dataset.
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // CreateExportString can overwrite column 1 of rows holding a colon, and
                    // ViewState keeps that altered DataSet for Export.
                    strTable = this.CreateExportString("Daily Sales Update Report", "", "", ds, true, true);
                    lblTable.Text = strTable;
                    ViewState["dsDailySUR"] = ds;
                    ViewState["strCriteria"] = strCriteria;
                    // The timestamp suffixes the ControlId key that lnkBtnFavoutrite_Click reads,
                    // as well as the fvrowGrp and selection keys.
                    string strDateTimeStamp = Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    dtTimeStamp = Session["UserId"] + strDateTimeStamp;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    Session["ControlId" + dtTimeStamp] = "586";
                    // The favourites link appears only after a result with rows.
                    lnkBtnFavoutrite.Visible = true;
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    Session["selection" + dtTimeStamp] = strCriteria;
                }
                else
                {
                    lblErrorMsg.Text = "Data not found";
                    lblTable.Text = string.Empty;
                    ViewState["dsDailySUR"] = null;
                    ViewState["strCriteria"] = null;
                }

            }
            else
            {
                lblErrorMsg.Text = "Data not found";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In btnGo_Click() Function", (ex.InnerException ?? ex).Message.ToString());

        }
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        // Uses the FromDate and ToDate fields that Page_Load set earlier in this same request,
        // giving 01-MMM-yyyy of the current month and today.
        txtFromDate.Text = "01-" + FromDate.Substring(3, 8);
        txtToDate.Text = ToDate;
        lblTable.Text = string.Empty;
        // Once the stored DataSet is dropped, Export does nothing until Go returns rows again; the
        // session keys from the last Go stay in place.
        ViewState["dsDailySUR"] = null;
        ViewState["strCriteria"] = null;
        lnkBtnFavoutrite.Visible = false;
    }
    /// <summary>
    /// CreateExportString
    /// </summary> 
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {

        // Builds an HTML table from the first table of oDS: optional title rows, a two-row header
        // that groups underscore-named columns by prefix, then one row per data row with rowspans
        // merging repeated values. Header and data cells are written only when isColumnHeader and
        // isSrno are true, which both callers pass. Errors are logged, and whatever HTML was built
        // so far is returned.
        ArrayList arrGroup = new ArrayList();
        ArrayList arrCat = new ArrayList();
        StringBuilder sb = null;
        string strField = "";
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string strFirstHeader = "";
        string strBespokeHeader = string.Empty;
        int iTotalGroup = 0;
        int iBespokecnt = 0;
        int groupcount = 1;
        int count = 1;

        try
        {
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string strCat = oDS.Tables[0].Columns[i].ColumnName.ToString();

                if (strCat.Contains("_"))
                {

                    bool isExists1 = true;
                    bool isExists2 = true;
                    string FirstField = FirstString(strCat);
                    string CatField = strCat;
                    if (arrGroup.Count > 0)
                    {
                        for (int G = 0; G < arrGroup.Count; G++)
                        {
                            string Gfield = (string)arrGroup[G];
                            if (Gfield == FirstField)
                            {
                                isExists1 = false;
                            }
                            else
                            {
                                isExists1 = true;
                            }
                        }

                        if (isExists1)
                        {
                            arrGroup.Add(FirstField);
                        }
                    }
                    else if (arrGroup.Count == 0)
                    {
                        arrGroup.Add(FirstField);
                    }

                    if (arrCat.Count > 0)
                    {
                        for (int K = 0; K < arrCat.Count; K++)
                        {
                            string Cfield = (string)arrCat[K];
                            if (Cfield == CatField)
                            {
                                isExists2 = false;
                            }
                            else
                            {
                                isExists2 = true;
                            }
                        }

                        if (isExists2)
                        {
                            arrCat.Add(CatField);
                        }

                    }
                    else if (arrCat.Count == 0)
                    {

                        arrCat.Add(CatField);
                    }
                }
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                if (IsHeader)
                {
                    // The title rows span every column through a colspan equal to the column
                    // count; Criteria fills the fourth row.
                    sb.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle + "");
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + System.DateTime.Now.ToString() + "</td></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Report in 9L " + "</td></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> " + Criteria + "</td></tr>");
                }
                int iVarCols = oDS.Tables[0].Columns.Count;
                if (isColumnHeader)
                {
                    if (IsHeader)
                        sb.Append("<tr><TD colspan=" + iVarCols + ">" + WC + "</tr>");
                    // The bordered table holding the headers and data opens only on this
                    // isColumnHeader path.
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                    for (int iCols = 0; iCols < oDS.Tables[0].Columns.Count; iCols++)
                    {
                        strField = oDS.Tables[0].Columns[iCols].ColumnName.ToString().Trim();
                        // A column without an underscore fills both header rows through rowspan 2.
                        // Underscore columns share a group cell on the first row and get their own
                        // label on the second.
                        if (strField.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + HttpUtility.HtmlEncode(strField) + "</td>  ");
                        }
                        else
                        {
                            // Looks one column ahead. For the last column the lookahead is "_",
                            // whose prefix is the empty string, so any open group closes there.
                            if (iCols < oDS.Tables[0].Columns.Count - 1)
                            {
                                strBespokeHeader = oDS.Tables[0].Columns[iCols + 1].ColumnName.ToString().Trim();
                            }
                            else
                            {
                                strBespokeHeader = "_";
                            }


                            // A new group starts when its counter is 0, and its prefix is the text
                            // before the first underscore.
                            if ((iTotalGroup == 0) && (strField.IndexOf("_") > 0))
                            {
                                strFirstHeader = strField.Substring(0, strField.IndexOf("_"));
                            }

                            // A group closes when the next column has no underscore or a different
                            // prefix, and its cell spans the columns counted. E.g. Region,
                            // Jan_Qty, Jan_Val, Feb_Qty emit Jan with colspan 2 at Jan_Val and Feb
                            // with colspan 1 at the last column.
                            if ((strBespokeHeader.IndexOf("_") == -1) || (strBespokeHeader.Substring(0, strBespokeHeader.IndexOf("_")) != strFirstHeader))
                            {
                                iBespokecnt = 1;
                                iTotalGroup++;
                            }
                            else
                            {
                                iTotalGroup++;
                            }
                            if (iBespokecnt == 1)
                            {
                                sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + iTotalGroup + "> " + HttpUtility.HtmlEncode(strFirstHeader) + "</td>  ");
                                iTotalGroup = 0;
                                iBespokecnt = 0;
                            }
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    for (int iCols = 0; iCols < oDS.Tables[0].Columns.Count; iCols++)
                    {
                        strField = oDS.Tables[0].Columns[iCols].ColumnName.ToString().Trim();
                        // The label is the text after the first underscore, cut again after the
                        // first }. Jan_Qty and Jan_{a}Qty both show Qty; with no }, IndexOf gives
                        // -1, plus 1 is 0, so the whole remainder stays.
                        if (strField.IndexOf("_") > 0)
                        {
                            sb.Append("<td  style='padding:5px'> " + HttpUtility.HtmlEncode(strField.Substring(strField.IndexOf("_") + 1).Substring(strField.Substring(strField.IndexOf("_") + 1).IndexOf("}") + 1)) + "</td>  ");
                        }
                    }
                    sb.Append("</tr>");
                }
                string sData = string.Empty;
                string tData = string.Empty;
                // globalcount is the index of the next row that starts a run in column 0. orgCount
                // and Ecount carry that run's size for the column-0 rowspan, and isData marks a
                // colon-bearing cell for bold output.
                int globalcount = 0;
                int orgCount = 0;
                int Ecount = 0;
                bool isduplicate = false;
                bool isData = false;
                for (int iRows = 0; iRows <= oDS.Tables[0].Rows.Count - 1; iRows++)
                {
                    bool IsCol = false;
                    sb.Append("<tr class='TableCell'>");
                    for (int iCols = 0; iCols <= oDS.Tables[0].Columns.Count - 1; iCols++)
                    {
                        tData = oDS.Tables[0].Columns[iCols].ColumnName;
                        sData = oDS.Tables[0].Rows[iRows][iCols].ToString();
                        // At the first row of each column-0 run, Select counts the rows with the
                        // same value (single quotes doubled for the filter string) and globalcount
                        // jumps past them. Equal values must therefore be adjacent; for A, A, B,
                        // row 0 gets Ecount 2 and row 2 gets Ecount 1.
                        if ((iCols == 0) && (globalcount == iRows))
                        {
                            DataRow[] ExRows = oDS.Tables[0].Select(tData + "=" + "'" + sData.Replace("'", "''") + "'");
                            if (ExRows.Length > 1)
                            {
                                // orgCount grows by the run size for multi-row runs and is reset
                                // only for single-row runs. It therefore stays above 1 through a
                                // multi-row run, and that run's later rows write no column-0 cell.
                                orgCount = orgCount + ExRows.Length;
                            }
                            else
                            {
                                orgCount = ExRows.Length;
                            }
                            Ecount = ExRows.Length;
                            globalcount = globalcount + ExRows.Length;
                            isduplicate = true;
                        }

                        if (!IsCol)
                        {
                            // A cell with a colon is marked bold. With ZZZZZ in it, it shows the
                            // text between its first and second colon. Otherwise that text is
                            // written into column 1 of this row and this cell stays blank, so
                            // Total:North puts North in column 1.
                            string first = oDS.Tables[0].Rows[iRows][iCols].ToString();
                            if (first.Contains(":"))
                            {
                                isData = true;
                                if (first.Contains("ZZZZZ"))
                                {
                                    first = first.Split(':')[1];
                                }
                                else
                                {
                                    first = first.Split(':')[1];
                                    oDS.Tables[0].Rows[iRows][1] = first;
                                    first = string.Empty;
                                }
                            }

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (first.IndexOf(":") >= 0)
                                    {
                                        if (first.IndexOf(":") != 14 && first.IndexOf(":") != 15)
                                        {
                                            if (!first.Contains(":{"))
                                            {
                                                sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(first) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(first.Substring(first.IndexOf(":") + 1)) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(first) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        // Text after the first } is written as a plain cell, and
                                        // the rowspan logic is skipped for it.
                                        if (first.IndexOf("}") >= 0)
                                        {
                                            sb.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(first.Substring(first.IndexOf("}") + 1)) + "</td>");
                                            continue;
                                        }

                                        // Counts how many following rows repeat both column 1 and
                                        // this column, to get a rowspan. groupcount and count
                                        // start at 1 for each cell.
                                        count = 1;
                                        groupcount = 1;
                                        while (iRows < oDS.Tables[0].Rows.Count - 1 && oDS.Tables[0].Rows.Count > iRows + groupcount && iCols > 0 && oDS.Tables[0].Rows[iRows][1].ToString() == oDS.Tables[0].Rows[iRows + groupcount][1].ToString() && oDS.Tables[0].Rows[iRows][iCols].ToString() == oDS.Tables[0].Rows[iRows + groupcount][iCols].ToString())
                                        {
                                            // count grows only while this row starts a run: row 0,
                                            // or a row differing from the one above in column 1 or
                                            // this column. So only a run's first row gets a span;
                                            // rows (A,X), (A,X), (A,Y) in columns 1 and 2 give
                                            // count 2 at row 0, column 2.
                                            if (iRows == 0)
                                            {
                                                count = count + 1;
                                            }
                                            else if (iRows > 0)
                                            {
                                                if (oDS.Tables[0].Rows[iRows][1].ToString() != oDS.Tables[0].Rows[iRows - 1][1].ToString() || oDS.Tables[0].Rows[iRows][iCols].ToString() != oDS.Tables[0].Rows[iRows - 1][iCols].ToString())
                                                {
                                                    count = count + 1;
                                                }
                                            }
                                            groupcount = groupcount + 1;
                                        }

                                        // A cell equal to the row above in both column 1 and this
                                        // column is covered by the span opened above it, so
                                        // nothing is written.
                                        if (iRows > 0 && iCols > 0 && oDS.Tables[0].Rows[iRows][1].ToString() == oDS.Tables[0].Rows[iRows - 1][1].ToString() && first == oDS.Tables[0].Rows[iRows - 1][iCols].ToString())
                                        { }
                                        else
                                        {
                                            if (iCols > 0 && count > 1)
                                            {
                                                sb.Append("<td style='padding:5px' align=left rowspan= \"" + count + "\" >" + HttpUtility.HtmlEncode(first) + "</td>");
                                                count = 1;
                                                groupcount = 1;
                                            }
                                            else if (iCols == 0 && isduplicate != false && orgCount > 1)
                                            {
                                                sb.Append("<td style='padding:5px' align=left rowspan=" + Ecount + ">" + HttpUtility.HtmlEncode(first) + "</td>");
                                                isduplicate = false;
                                            }
                                            else if (iCols == 0 && orgCount == 1)
                                            {
                                                if (isData)
                                                    sb.Append("<td style='padding:5px;font-weight:bold;align=left'>" + HttpUtility.HtmlEncode(first) + "</td>");
                                                else
                                                    sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(first) + "</td>");
                                            }
                                            else if (iCols != 0)
                                            {
                                                // isData is cleared only here, so once set it
                                                // carries past spanned, skipped and column-0 cells,
                                                // even into later rows, until a plain cell here
                                                // prints bold.
                                                if (isData)
                                                {
                                                    sb.Append("<td style='padding:5px;font-weight:bold;align=left'>" + HttpUtility.HtmlEncode(first) + "</td>");
                                                    isData = false;
                                                }
                                                else
                                                    sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(first) + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    sb.Append("</tr>");
                }

                sb.Append("</table>");

                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());

        }

        // sb is created after the column scan; HTML built before a caught failure is returned as
        // it stands.
        return sb.ToString();
    }

    /// <summary>
    /// FirstString
    /// </summary> 
    static public string FirstString(string name)
    {
        // Returns the text before the first underscore, so Jan_Qty gives Jan; a name with no
        // underscore, or one starting with it, gives an empty string.
        int n = name.IndexOf("_");
        if (n > 0)
        {
            return name.Substring(0, n);
        }

        return "";
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        string ReportName = string.Empty;
        string url = string.Empty;
        string ControlId = string.Empty;
        string temp_str = string.Empty;
        // Reads the timestamp saved by the last Go that returned rows; the ControlId lookup uses
        // that same suffix.
        dtTimeStamp = (string)Session["dtTimeStamp"];
        ControlId = (string)Session["ControlId" + dtTimeStamp];
        string Title = "Daily Sales Update Report";
        // The report name is the title followed by the current time as yyyyMMMddhhmmss.
        ReportName = Title + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        // The URL passes the ControlId, that report name and the timestamp as ID; selection and
        // ReportHead are sent as two single quotes.
        url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + ReportName + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
        temp_str = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup. The script opens a blank
        // window, then points it at the URL and focuses it.
        Response.Write(temp_str);
    }

}
