/*
 * Lets a user pick a date range within one month, runs a stored procedure for it over ODBC, and
 * shows the result as an HTML table that can also be saved as an .xls file on the server.
 * Page_Load sets defaults based on today. btnGo_Click checks the range, fills a DataSet and keeps
 * it in ViewState, and btnExport_Click later reads that DataSet back and writes it to disk. Both
 * paths build their markup through CreateExportString, which merges repeated values into rowspan
 * and colspan cells; the IsHeader field decides whether it adds title rows. A successful search
 * also stores session keys that lnkBtnFavoutrite_Click reads to open a favourites page.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;

public partial class DailySalesUpdateReport : System.Web.UI.Page
{
    /// <summary>
    /// genClass is used only for SaveAsExcel on export, and export only for WriteToLog in each
    /// catch block.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();

    /// <summary>
    /// A new page object is made for each request, so this starts false. btnExport_Click sets it
    /// true before building markup; btnGo_Click leaves it false, so the on-screen table has no
    /// title rows.
    /// </summary>
    bool IsHeader;
    /// <summary>
    /// Read from Session in Page_Load and sent as the first procedure parameter; an empty string is
    /// sent when the session has no LoginId.
    /// </summary>
    string strLoginId = string.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// Both hold today's date as dd-MMM-yyyy and are rewritten by Page_Load on every request, so
    /// handlers that run after it see today. btnGo_Click declares locals with the same names and
    /// reaches the field through this.ToDate.
    /// </summary>
    string FromDate = string.Empty, ToDate = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Session key suffix made of the user id plus a timestamp. btnGo_Click builds it, and
    /// lnkBtnFavoutrite_Click reads it back from Session because this field does not survive
    /// between requests.
    /// </summary>
    string dtTimeStamp = string.Empty;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        string ConStr = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        
        // This runs on postbacks too, before the click handlers, which is why btReset_Click and
        // btnGo_Click can use these fields as today's date.
        FromDate = DateTime.Now.ToString("dd-MMM-yyyy");
        ToDate = DateTime.Now.ToString("dd-MMM-yyyy");
        try
        {
            if (!this.Page.IsPostBack)
            {                
                // Defaults the range to run from the first of the current month through today. The
                // value starts with a two-digit day and a dash, so Substring(3, 8) keeps the eight
                // characters at positions 3 to 10: month abbreviation, dash and four-digit year.
                txtFromDate.Text = "01-" + FromDate.Substring(3, 8);
                txtToDate.Text = ToDate;
            }
        }
        catch (Exception Ex)
        {
            // The error is logged with the inner exception's message when there is one and is not
            // rethrown.
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In Page_Load() Function", (Ex.InnerException ?? Ex).Message.ToString());
            
        }
    }
	
	/// <summary>
	/// Writes the stored report to a file beside this page and opens that file in a new browser
	/// window.
	/// </summary>
	protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {

        try
        {
            string strFilepath = string.Empty;
            string folderPath = string.Empty;
            string Extn = string.Empty;
            string delimiter = string.Empty;
            string _header = string.Empty;
            string Op = string.Empty;
            string str = string.Empty;

            Extn = "xls";

            // This is the DataSet saved by the last successful btnGo_Click. It is null before any
            // search, after Reset, or after a search whose first table was empty, and then nothing
            // is exported.
            DataSet oDSDailyInvoice = (DataSet)ViewState["dsDailySUR"];
                

            if (oDSDailyInvoice != null)
            {
                // The name joins the session user name, the report name and a yyyyMMMddhhmmss
                // timestamp. MapPath resolves it relative to this page's folder, and window.open
                // below uses the same relative name.
                strFilepath = (string)Session["UserName"] + "_DailySalesUpdateReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + Extn + "";
                str = string.Empty;
                folderPath = Server.MapPath(strFilepath);
                // AppendText below adds to an existing file, so a file with the same name is
                // deleted first to leave only this report in it.
                if (System.IO.File.Exists(folderPath))
                {
                    System.IO.File.Delete(folderPath);
                }

                System.IO.StringWriter stw = new System.IO.StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);


                // Turns on the title rows in CreateExportString for the file; the setting lasts
                // only for this request.
                IsHeader = true;
                // If the first table has no rows, str stays empty and the written file holds only
                // a line break.
                if (oDSDailyInvoice.Tables[0].Rows.Count > 0)
                {
                    str = CreateExportString("Daily Sales Update Report", "", "", oDSDailyInvoice, true, true);
                }

                //Create Text file and Push the string into the file
                StreamWriter sw = System.IO.File.AppendText(folderPath);
                sw.WriteLine(str);
                sw.Close();


                // Session IsExcel must hold text that parses as a boolean. If it is missing or not
                // a boolean, the exception is caught and logged after the file has been written,
                // and no window is opened.
                bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (blnIsExcel == true)
                {
                    genClass.SaveAsExcel(folderPath);
                }

                // Startup script that opens the generated file in a named window once the postback
                // renders. It is registered under the key clientScript only if that key is not
                // registered yet.
                Op = "<script language=JavaScript>window.open('" + strFilepath + "','DailySalesUpdateReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Op);
            }

            
        }
        catch (Exception Ex)
        {
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In btnExportToExcel_Click() Function", (Ex.InnerException ?? Ex).Message.ToString());
            
        }


    }
    /// <summary>
    /// Checks the two date boxes, runs the report procedure and keeps the result for export and
    /// favourites. Each failed check sets lblErrorMsg and returns before any database work.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        string FromDate = string.Empty, ToDate = string.Empty, strPeriod = string.Empty;
        // The connection is not opened here; OdbcDataAdapter.Fill opens it for the query and
        // closes it again because it was closed beforehand.
        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            FromDate = txtFromDate.Text;
            ToDate = txtToDate.Text;

            strQuery = string.Empty;
            
            // Text shorter than eleven characters makes the Substring calls below throw; the
            // exception is only logged and the error label stays blank.
            if (string.IsNullOrEmpty(txtFromDate.Text) || string.IsNullOrEmpty(txtToDate.Text))
            {
                  lblErrorMsg.Text = "Please select FromDate and ToDate";
                  return;
            }
            // Compares the month-year part of both boxes as plain text, so two days of the same
            // month pass and a range that crosses a month end is rejected.
            if (!txtFromDate.Text.Substring(3, 8).Equals(txtToDate.Text.Substring(3, 8)))
            {
                lblErrorMsg.Text = "Date periods should be of same month";
                return;
            }

            
            // ToDate here is the local copy of txtToDate, while this.ToDate is today from
            // Page_Load, so this rejects an end date after today. Text that Convert.ToDateTime
            // cannot parse throws and is only logged.
            DateTime dt = Convert.ToDateTime(ToDate);
            DateTime dt2 = Convert.ToDateTime(this.ToDate);
            int result = DateTime.Compare(dt, dt2);
            if (result > 0)
            {
                lblErrorMsg.Text = "ToDate should be less then or equal to " + this.ToDate;
                return;
            }
            // Parses both boxes again and rejects a start date later than the end date.
            result = DateTime.Compare(Convert.ToDateTime(txtFromDate.Text), Convert.ToDateTime(txtToDate.Text));
            if (result > 0)
            {
                lblErrorMsg.Text = "FromDate should be less then or equal to ToDate ";
                return;
            }

            strCriteria = "FromDate:" + txtFromDate.Text + " ToDate:" + txtToDate.Text;
 
            // ODBC binds the question marks by position, not by the names given below, so the
            // three AddWithValue calls must stay in the procedure's order: login id, from date, to
            // date.
            strQuery = "set quoted_identifier off exec prDailySalesUpdate ?, ?, ?";

            DataSet DailySUR = new DataSet();
            OdbcDataAdapter adapter = new OdbcDataAdapter(strQuery, myConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            adapter.SelectCommand.Parameters.AddWithValue("@FromDate", FromDate);
            adapter.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate);
            // A timeout of zero makes the command wait for the procedure with no time limit.
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(DailySUR);

            string strTitle = string.Empty;

            // The dataset is stored only when the first table has rows. If that table is empty, a
            // message is shown and the previous table and dataset are cleared.
            if (DailySUR.Tables.Count > 0)
            {
                if (DailySUR.Tables[0].Rows.Count > 0)
                {
                    // IsHeader is false here, so the screen table has only column headers and data
                    // rows. CreateExportString may rewrite column 1 values in DailySUR, and that
                    // changed DataSet is what goes into ViewState below.
                    strTitle = CreateExportString("Daily Sales Update Report", "", "", DailySUR, true, true);

                    lblTable.Text = strTitle;

                    // Storing the DataSet in ViewState sends it to the browser with the page and
                    // back again; btnExport_Click reads it on a later postback.
                    this.ViewState["dsDailySUR"] = DailySUR;
                    this.ViewState["strCriteria"] = strCriteria;

                    string dt1 = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

                    // The suffix ties the ControlId, fvrowGrp and selection entries to this
                    // search. Session dtTimeStamp holds the suffix so lnkBtnFavoutrite_Click can
                    // find those entries.
                    dtTimeStamp = (string)Session["UserId"] + dt1;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    Session["ControlId" + dtTimeStamp] = "586";
                    lnkBtnFavoutrite.Visible = true;
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    Session["selection" + dtTimeStamp] = strCriteria;
                }
                else
                {
                    lblErrorMsg.Text = "Data not found";
                    lblTable.Text = string.Empty;
                    this.ViewState["dsDailySUR"] = null;
                    this.ViewState["strCriteria"] = null;
                }
            }
            else
            {
                // When no tables are returned, the previously shown table and the ViewState
                // entries are left as they were.
                lblErrorMsg.Text = "Data not found";
            }

        }
        catch (Exception Ex)
        {
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In btnGo_Click() Function", (Ex.InnerException ?? Ex).Message.ToString());
           
        }
    }

    /// <summary>
    /// Restores the first-load defaults using the today fields set by Page_Load. It also clears the
    /// shown table and the stored DataSet, so a later export does nothing, and hides the favourites
    /// link.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        txtFromDate.Text = "01-" + FromDate.Substring(3, 8);
        txtToDate.Text = ToDate;
        lblTable.Text = string.Empty;

        this.ViewState["dsDailySUR"] = null;
        this.ViewState["strCriteria"] = null;

        
        lnkBtnFavoutrite.Visible = false;
    }
   

    /// <summary>
    /// Builds HTML table markup from the first table of oDS. A column name with an underscore
    /// belongs to a group: the text before the first underscore is the group heading and the rest
    /// is the sub-heading. In the data rows, repeated values are merged into rowspan cells, which
    /// needs rows with equal first-column values to be next to each other. isSrno and
    /// isColumnHeader must both be true, or no data cells are written.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList arrDisClubbedString = new ArrayList();
        ArrayList arrDisClubbedTotString = new ArrayList();
        StringBuilder sb = null;
        string sHeader = "";

        // ErrorLocation and ErrorPosition in Session record how far the method got; ErrorPosition
        // is overwritten after the builder is created and again at the end.
        HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";

        string first = "";
        string next = string.Empty;
        int CountMTVDiv = 0;
        int ConditionStatus = 0;
        int Rowcounter = 1;
        int maxRow = 1;

        try
        {

            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string Column = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (Column.Contains("_"))
                {
                    bool checkClubbedDivision = true;
                    bool checkClubbedTotDivision = true;
                    string SubColumnName = FirstString(Column);
                    string SubColumnTotName = Column;
                    if (arrDisClubbedString.Count > 0)
                    {
                        for (int j = 0; j < arrDisClubbedString.Count; j++)
                        {
                            string Strclubcolumn = (string)arrDisClubbedString[j];
                            if (Strclubcolumn == SubColumnName)
                            {
                                checkClubbedDivision = false;
                            }
                            else
                            {
                                checkClubbedDivision = true;
                            }
                        }
                        if (checkClubbedDivision == true)
                        {
                            arrDisClubbedString.Add(SubColumnName);
                        }

                    }
                    else if (arrDisClubbedString.Count == 0)
                    {
                        arrDisClubbedString.Add(SubColumnName);
                    }

                    if (arrDisClubbedTotString.Count > 0)
                    {
                        for (int k = 0; k < arrDisClubbedTotString.Count; k++)
                        {
                            string StrclubTotcolumn = (string)arrDisClubbedTotString[k];
                            if (StrclubTotcolumn == SubColumnTotName)
                            {
                                checkClubbedTotDivision = false;
                            }
                            else
                            {
                                checkClubbedTotDivision = true;
                            }
                        }
                        if (checkClubbedTotDivision == true)
                        {
                            arrDisClubbedTotString.Add(SubColumnTotName);
                        }

                    }
                    else if (arrDisClubbedTotString.Count == 0)
                    {
                        arrDisClubbedTotString.Add(SubColumnTotName);
                    }

                }

            }

            System.IO.StringWriter stw = new System.IO.StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);
            sb = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                //Add Header
                if (IsHeader)
                {
                    // Title block, written only when IsHeader is true: report title, generation
                    // time, a fixed line and Criteria, each in a cell spanning every column.
                    sb.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle);                    
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString());
                    sb.Append("</td></tr>");
                    
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Report in 9L ");
                    sb.Append("</td></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> " + Criteria);
                    sb.Append("</td></tr>");
                    
                  
                }

                int ColSpanCnt = oDS.Tables[0].Columns.Count;
                //Add DataColumn 
                if (isColumnHeader)
                {
                    if (IsHeader)
                    {
                        // Row holding WC; both callers pass an empty string, so this row is blank.
                        sb.Append("<tr><TD colspan=" + ColSpanCnt + ">" + WC + "</tr>");
                    }
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // First header row. A column without an underscore gets one cell spanning both
                    // header rows. Neighbouring underscore columns with the same prefix share one
                    // cell whose colspan counts them. For Region, Jan_Qty, Jan_Val, Feb_Qty:
                    // Region gets rowspan 2. At Jan_Qty, first becomes Jan and the count becomes
                    // 1. At Jan_Val the next prefix is Feb, so Jan is written with colspan 2 and
                    // the count resets. At Feb_Qty, next is a lone underscore whose empty prefix
                    // differs, so Feb gets colspan 1.
                    for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                    {
                         sHeader = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();

                        if (sHeader.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + HttpUtility.HtmlEncode(sHeader) + "</td>  ");
                        }
                        else
                        {
                            if (j < oDS.Tables[0].Columns.Count - 1)
                            {
                                next = oDS.Tables[0].Columns[j + 1].ColumnName.ToString().Trim();                                
                            }
                            else
                            {
                                // For the last column a lone underscore is used as next; its
                                // prefix is empty, so the open group is closed at the last column.
                                next = "_";
                              
                            }

                            // first is set only at the start of a group and kept while CountMTVDiv
                            // counts that group's columns.
                            if (CountMTVDiv == 0 && sHeader.IndexOf("_") > 0)
                            {
                                first = sHeader.Substring(0, sHeader.IndexOf("_"));
                            }

                            if (next.IndexOf("_") == -1 || first != next.Substring(0, next.IndexOf("_")))
                            {
                                ConditionStatus = 1;
                                CountMTVDiv += 1;
                            }
                            else
                            {
                                CountMTVDiv += 1;
                            }

                            if (ConditionStatus == 1)
                            {

                                sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + CountMTVDiv + "> " + HttpUtility.HtmlEncode(first) + "</td>  ");
                                CountMTVDiv = 0;
                                ConditionStatus = 0;
                            }

                        }

                    }
                    sb.Append("</tr>");

                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // Second header row: one cell for each column with an underscore after its
                    // first character. The cell shows the text after the first underscore, and
                    // only what follows the brace if that text has a closing brace. Jan_Qty and
                    // Jan_{1}Qty both give Qty.
                    for (int k = 0; k < oDS.Tables[0].Columns.Count; k++)
                    {

                        sHeader = oDS.Tables[0].Columns[k].ColumnName.ToString().Trim();
                        if (sHeader.IndexOf("_") > 0)
                        {
                            sb.Append("<td  style='padding:5px'> " + HttpUtility.HtmlEncode(sHeader.Substring(sHeader.IndexOf("_") + 1).Substring(sHeader.Substring(sHeader.IndexOf("_") + 1).IndexOf("}") + 1)) + "</td>  ");
                        }                        

                    }
                    sb.Append("</tr>");
                }



                //ADD DATAROWS UPTO LAST COLUMN
                string sValue = string.Empty, sCols = string.Empty;
                // cnt is the row index where the next first-column group starts, cnt3 is the size
                // of the current group, and cnt2 separates single-row groups (1) from larger ones.
                // retVal stays true only until the first cell of a new group is written. PartyCode
                // carries across columns and rows until a later cell clears it.
                int cnt = 0, cnt2 = 0,cnt3=0;
                bool retVal = false;
                bool PartyCode = false;

                for (int i = 0; i <= oDS.Tables[0].Rows.Count - 1; i++)
                {
                    bool StyleApply = false;

                    sb.Append("<tr class='TableCell'>");

                    for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                    {
                        sCols = oDS.Tables[0].Columns[j].ColumnName;
                        sValue = oDS.Tables[0].Rows[i][j].ToString();

                        // Runs at the first row of each group. Select counts every row with this
                        // first-column value, with apostrophes doubled for the filter expression,
                        // and cnt jumps past those rows. For values A, A, B: at row 0 cnt3 is 2
                        // and cnt becomes 2, so the next lookup runs at row 2. The count covers
                        // the whole table, so equal values must be next to each other for cnt to
                        // land on the next group.
                        if ((j == 0) && (cnt == i))
                        {
                            DataRow[] drlst = oDS.Tables[0].Select(sCols + "='" + sValue.Replace("'", "''") + "'");
                            if (drlst.Length > 1)
                            {
                                cnt2 = cnt2 + drlst.Length;

                            }
                            else
                            {
                                cnt2 = drlst.Length;
                            }
                            cnt3 = drlst.Length;
                            cnt = cnt + drlst.Length;
                            retVal = true;
                        }
                        if (!StyleApply)
                        {
                            string sTexts = oDS.Tables[0].Rows[i][j].ToString();
                            // A value with a colon marks the row for bold output. If it also
                            // contains ZZZZZ, this cell shows only the text between the first and
                            // second colon. Otherwise that text is written into column 1 of the
                            // same row and this cell is left empty, which changes the caller's
                            // DataSet in place.
                            if (sTexts.Contains(":"))
                            {
                                PartyCode = true;
                                if (sTexts.Contains("ZZZZZ") == true)
                                {
                                    string sTexts2 = sTexts.Split(':')[1];
                                    sTexts = sTexts2;
                                }
                                else
                                {
                                    string sTexts2 = sTexts.Split(':')[1];
                                    oDS.Tables[0].Rows[i][1] = sTexts2;
                                    sTexts = string.Empty;
                                }

                            }
                            

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    sValue = sTexts;
                                    if (sValue.IndexOf(":") >= 0)
                                    {
                                        if (sValue.IndexOf(":") == 14 || sValue.IndexOf(":") == 15)
                                        {
                                            sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(sValue) + "</td>");
                                        }
                                        else
                                        {
                                            if (!sValue.Contains(":{"))
                                            {
                                                sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(sValue) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(sValue.Substring(sValue.IndexOf(":") + 1)) + "</td>");
                                            }                                            

                                        }
                                    }
                                   
                                    else if (sValue.IndexOf("}") >= 0)
                                    {
                                        // A value with a closing brace shows only the text after
                                        // the first brace, so {2}North becomes North, and such
                                        // cells are not merged with neighbouring rows.
                                        sb.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(sValue.Substring(sValue.IndexOf("}") + 1)) + "</td>");
                                        continue;
                                    }
                                    else
                                    {
                                        // This looks ahead from row i and counts following rows
                                        // with the same column-1 value and the same value in
                                        // column j. Rowcounter becomes the rowspan for this cell,
                                        // and maxRow is the offset of the next row to compare.
                                        // Both start at 1 for each cell.
                                        Rowcounter = 1;
                                        maxRow = 1;
                                        while (i < oDS.Tables[0].Rows.Count - 1 && oDS.Tables[0].Rows.Count > i + maxRow && j > 0 && oDS.Tables[0].Rows[i][1].ToString() == oDS.Tables[0].Rows[i + maxRow][1].ToString() && oDS.Tables[0].Rows[i][j].ToString() == oDS.Tables[0].Rows[i + maxRow][j].ToString())
                                        {
                                            // Only the first row of a run adds to Rowcounter. For
                                            // a later row of the run the row above matches, so
                                            // Rowcounter stays 1. With column 1 values A, A, A and
                                            // column j values 5, 5, 7, row 0 gets Rowcounter 2 and
                                            // the loop stops at the 7.
                                            if (i == 0)
                                            {
                                                Rowcounter += 1;
                                            }
                                            else if (i > 0 && (oDS.Tables[0].Rows[i][1].ToString() != oDS.Tables[0].Rows[i - 1][1].ToString() || oDS.Tables[0].Rows[i][j].ToString() != oDS.Tables[0].Rows[i - 1][j].ToString()))
                                            {
                                                Rowcounter += 1;
                                            }
                                            maxRow += 1;
                                        }

                                        // Skips the cell when the row above has the same column-1
                                        // value and the same text in this column, because that
                                        // row's rowspan already covers it. In the example, row 1
                                        // is skipped and row 2 (7) gets a plain cell.
                                        if (!(i > 0 && j > 0 && oDS.Tables[0].Rows[i][1].ToString() == oDS.Tables[0].Rows[i - 1][1].ToString() && sTexts == oDS.Tables[0].Rows[i - 1][j].ToString()))
                                        {
                                            if (j > 0 && Rowcounter > 1)
                                            {
                                                // Starts a vertical merge for a cell outside the
                                                // first column.
                                                sb.Append("<td style='padding:5px' align=left rowspan= \"" + Rowcounter + "\" >" + HttpUtility.HtmlEncode(sTexts) + "</td>");
                                                Rowcounter = 1;
                                                maxRow = 1;
                                            }
                                            else if (j == 0 && retVal != false && cnt2 > 1)
                                            {
                                                // The first row of a multi-row first-column group
                                                // gets one cell spanning cnt3 rows. retVal turns
                                                // false, so the group's later rows write no column-0
                                                // cell, because no branch here applies once cnt2 is
                                                // above 1.
                                                sb.Append("<td style='padding:5px' align=left rowspan=" + cnt3 + ">" + HttpUtility.HtmlEncode(sTexts) + "</td>");
                                                retVal = false;
                                            }
                                            else if (j == 0 && cnt2 == 1)
                                            {
                                                // Single-row group: the cell is bold while PartyCode
                                                // is set. PartyCode is not cleared here, so the next
                                                // plain cell in a later column is bold as well.
                                                if (PartyCode == true)
                                                {
                                                    sb.Append("<td style='padding:5px;font-weight:bold;align=left'>" + HttpUtility.HtmlEncode(sTexts) + "</td>");

                                                }
                                                else
                                                {
                                                    sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(sTexts) + "</td>");
                                                }

                                            }
                                            else if (j != 0)
                                            {
                                                // The first plain cell outside the first column
                                                // written while PartyCode is set is bold, and
                                                // PartyCode is then cleared. With the colon case
                                                // above, this makes the text moved into column 1
                                                // bold.
                                                if (PartyCode == true)
                                                {
                                                    sb.Append("<td style='padding:5px;font-weight:bold;align=left'>" + HttpUtility.HtmlEncode(sTexts) + "</td>");
                                                    PartyCode = false;
                                                }
                                                else
                                                {
                                                    sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(sTexts) + "</td>");
                                                }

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
        catch (Exception Ex)
        {
             
            // An error is logged and not rethrown; if the builder was already created, the markup
            // appended up to that point is returned.
            export.WriteToLog("DailySalesUpdateReport.aspx.cs:In Export_Master_Report() Function", (Ex.InnerException ?? Ex).Message.ToString());
            
        }
        return sb.ToString();
    }

   
    /// <summary>
    /// Returns the text before the first underscore, so Jan_Qty gives Jan; a name with no
    /// underscore, or one that starts with an underscore, gives an empty string.
    /// </summary>
    public static string FirstString(string name)
    {

        int NameLength = name.Length;
        int index = name.IndexOf("_");
        if (index > 0)
        {
            return name.Substring(0, index);
        }
        else
        {
            return ("");
        }
    }


   

  

    /// <summary>
    /// Opens the add-favourite page for the last successful search. The suffix comes from Session
    /// because page fields are reset on each request. Before any search it is null, no ControlId is
    /// found, and the ControlId value in the URL is empty.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string strCtrlId = (string)(Session["ControlId" + dtTimeStamp]);

        string strReportName;
        string strRpttile;
        string PagePath;

        strReportName = "Daily Sales Update Report";
        strRpttile = strReportName + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        // RptTitle is the report name followed by a yyyyMMMddhhmmss timestamp; ID carries the same
        // suffix that keys the session entries stored by btnGo_Click.
        PagePath = "AddFavouriteReport.aspx?" + "ControlId=" + strCtrlId + "&RptTitle=" + strRpttile + " &selection=''&ReportHead=''&ID=" + dtTimeStamp + "";

        string POPscript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + PagePath + "\";mywin.focus();</script>";

        // Response.Write puts the script into the response ahead of the page's own markup. The
        // script opens a blank window first and then points it at PagePath.
        Response.Write(POPscript);
    }

}
