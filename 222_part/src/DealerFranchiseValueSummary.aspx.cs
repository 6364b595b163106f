/*
 * Builds a dealer-by-franchise value report. The page defaults the date range to the current month
 * and fills the division and distributor drop-downs from ODBC queries whose shape depends on the
 * validated-dealer checkbox. On Go it runs prDealerFranchiseValueSummary with a quoted, positional
 * argument list. The result DataSet is kept in Session["DealerFranchiseValueSummary"], so the
 * pager handlers and the Excel export rebind it without querying again. When the grid renders its
 * header, NewRenderMethod writes a two-row header and caches that HTML in Session["HeaderHTML"],
 * which the export reuses, so the grid must have been rendered before an export.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Configuration;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;

public partial class DealerFranchiseValueSummary : System.Web.UI.Page
{
    /// <summary>
    /// strCriteria holds the comma-separated, quoted argument list that btnGo_Click appends to the
    /// EXEC text.
    /// </summary>
    string strConnstring, strQuery, strDivision, strAreaId, strLoginId;
    string strCriteria = string.Empty;
    /// <summary>
    /// Style strings are filled by fetchExcelCss from Session and are used directly as style
    /// attribute values in the generated HTML.
    /// </summary>
    String excelHeader = "", excelTitle = "", excelTD = "", excelTotal = "", excelMainHeader = "", excelTable = "", colGroup = "";
    int Colno;
    /// <summary>
    /// The initial 30 is replaced with the real month length before any date is built from it.
    /// </summary>
    int numberOfDaysInMonth = 30;
    /// <summary>
    /// Captured when the page object is created, so each request works from that request's current
    /// date.
    /// </summary>
    DateTime today = DateTime.Today;
    DataSet ds = new DataSet();
    DataSet dsResult = new DataSet();
    OdbcConnection OdbcConn;
    OdbcCommand odbccmd;
    Export exp = new Export();
    GenClass objGen = new GenClass();
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // Read on every request, postbacks included, because page fields are not kept between
        // requests.
        strConnstring = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        strAreaId = (string)Session["UserAreaID"];
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            try
            {
                // The range covers the whole current month: day 1 through DaysInMonth, e.g. day 1
                // to day 30 in a 30-day month. The dd-MMM-yyyy text is later passed verbatim to
                // the stored procedure.
                numberOfDaysInMonth = System.DateTime.DaysInMonth(today.Year, (today.Month));
                DateTime firstDateOfMonth = new DateTime(today.Year, today.Month, 1);
                DateTime lastDateOfMonth = new DateTime(today.Year, today.Month, numberOfDaysInMonth);

                txtFromDate.Text = firstDateOfMonth.ToString("dd-MMM-yyyy");
                txtToDate.Text = lastDateOfMonth.ToString("dd-MMM-yyyy");
                OdbcConn = new OdbcConnection(strConnstring);
                // The labels must be set before fillCombo, which builds each "All" entry from the
                // label text.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = objGen.getLabelName("DIVISION");
                fillCombo();
                navigatorSetting(false);
                btnExcel.Enabled = false;
            }
            catch (Exception ex)
            {
            }
        }
    }
    protected void btReset_Click(object sender, System.EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            dgReport.DataSource = null;
            dgReport.DataBind();
            btnExcel.Enabled = false;
            numberOfDaysInMonth = System.DateTime.DaysInMonth(today.Year, (today.Month));
            DateTime firstDateOfMonth = new DateTime(today.Year, today.Month, 1);
            DateTime lastDateOfMonth = new DateTime(today.Year, today.Month, numberOfDaysInMonth);
            txtFromDate.Text = firstDateOfMonth.ToString("dd-MMM-yyyy");
            txtToDate.Text = lastDateOfMonth.ToString("dd-MMM-yyyy");
            navigatorSetting(false);
            // Unchecking switches fillCombo to the unfiltered queries, so the lists are reloaded;
            // otherwise both lists only return to their "All" entry at index 0.
            if (chkValidatedDealer.Checked == true)
            {
                chkValidatedDealer.Checked = false;
                fillCombo();
            }
            else
            {
                ddlDistributor.SelectedIndex = 0;
                ddlDivision.SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
        }
    }
    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        try
        {
            // Uses the DataSet stored by the last successful Go; the export does not query the
            // database.
            DataSet dsFiniti = (DataSet)Session["DealerFranchiseValueSummary"];
            // The ViewState["strCriteria"] key holds the readable filter description saved by
            // btnGo_Click, not the SQL argument list.
            strCriteria = (string)ViewState["strCriteria"];
            string header = (string)ViewState["strHeader"];
            // The name carries the time to the minute, with hh as the 12-hour clock, so exports
            // made within the same minute resolve to the same file.
            string excelfilename = "DealerFranchiseValueSummary" + System.DateTime.Now.ToString("yyyyMMMddhhmm") + ".xls";
            string pathToExcelFile = string.Empty;
            pathToExcelFile = Server.MapPath(excelfilename);
            // File.AppendText appends to an existing file, so deleting it first leaves only this
            // export's HTML in the file.
            if (System.IO.File.Exists(pathToExcelFile))
            {
                System.IO.File.Delete(pathToExcelFile);
            }
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            header = "Dealer Franchisewise Value Summary";
            string StrHtmlText;
            // The header HTML inside the result comes from Session["HeaderHTML"], cached by the
            // grid's last header render.
            StrHtmlText = ConvertToHTMLDealerFranchiseValueSummary(dsFiniti, "Summary Report", strCriteria, header, true);
            StreamWriter strWrite = System.IO.File.AppendText(pathToExcelFile);
            strWrite.WriteLine(StrHtmlText);
            strWrite.Close();
            // Rebinding keeps the grid on screen after the postback that the export button caused.
            dgReport.DataSource = dsFiniti;
            dgReport.DataBind();
            // The file is written beside the page through Server.MapPath, so the bare file name
            // opens it relative to the page URL in a new browser window.
            string strDisStockReport = "<script language=JavaScript>window.open('" + excelfilename + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strDisStockReport);
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("exportToExcel_click ----  ", ex.Message);
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b becomes
    /// a''b; null becomes an empty literal.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }

    #region fillCombo...

    /// <summary>
    /// Loads the division list and then the distributor list. Each query depends on
    /// chkValidatedDealer, and each list gets an "All" entry at index 0 that btnGo_Click treats as
    /// no filter.
    /// </summary>
    private void fillCombo()
    {

        Session["ErrorLocation"] = "Error in DealerFranchiseValueSummary.aspx.cs :fillCombo()"; Session["ErrorPosition"] = "Before in fillCombo";
        try
        {
            if (chkValidatedDealer.Checked == true)
            {
                // Validated mode keeps only divisions that have a row in
                // distributordivisionverification.
                strQuery = "SELECT distinct Pitem.DIVISIONID as Id, DIVISION as Name " +
                       "FROM Pitem,distributordivisionverification where Pitem.DIVISIONID=distributordivisionverification.DivisionId  and Pitem.DIVISIONID is not null and Pitem.DIVISION is not null order by name ";
            }
            else
            {
                strQuery = "SELECT distinct DIVISIONID as Id, DIVISION as Name " +
                       "FROM Pitem  where DIVISIONID is not null and DIVISION is not null order by name";
            }

            ddlDivision.DataSource = Customerdivsalesman.FillDropDown(strConnstring, strQuery, "Division");
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            // Substring drops the last two characters of the label text to form the "All ..."
            // caption. A label shorter than two characters throws here, and only OdbcException is
            // caught below.
            ddlDivision.Items.Insert(0, " All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

            if (chkValidatedDealer.Checked == true)
            {
                // Validated mode takes the areas from every UserAreaMapping row of the login and
                // matches them as substrings of AreaParentId. It keeps only distributors with
                // IsValidated = 1, and the CASE adds " (CLOSED)" to inactive ones.
                strQuery = "SELECT  distinct PDISTRIBUTOR.DISTRIBUTORID AS ID   " +
                  "  ,CASE WHEN isActive = 1 then  DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name " +
                   "FROM PDISTRIBUTOR,distributordivisionverification " +
                   "WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSqlLiteral(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) " +
                   " and distributordivisionverification.distributorId=PDISTRIBUTOR.DistributorId " +
                   "  and distributordivisionverification.IsValidated=1 order by name";
            }
            else
            {
                // Unfiltered mode matches the single session area id as a substring of
                // AreaParentId.
                strQuery = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name " +
                        ",DISTRIBUTORID AS ID FROM PDISTRIBUTOR " +
                        "WHERE AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSqlLiteral(strAreaId) + "%')) ORDER BY DISTRIBUTOR";
            }

            ddlDistributor.DataSource = Customerdivsalesman.FillDropDown(strConnstring, strQuery, "Distributor");
            ddlDistributor.DataTextField = "name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, " All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :fillCombo()", ex.ToString());
        }
    }
    #endregion

    #region navigatorSetting

    public void navigatorSetting(bool bVal)
    {

        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    /// <summary>
    /// Builds the procedure arguments and the readable header in step, runs the procedure, then
    /// binds the grid or shows "Record not found". The result is cached for paging and export.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strHeader = string.Empty;
        lblErrorMsg.Text = " ";

        try
        {
            // The procedure takes six positional arguments. For example, user U1 with no
            // distributor, division D3 and the checkbox cleared gives 'U1','<from>','<to>','
            // ','D3','0'.
            strCriteria = "'" + EscapeSqlLiteral(Session["UserId"].ToString()) + "'" + ',' + "'" + EscapeSqlLiteral(txtFromDate.Text) + "'" + ',' + "'" + EscapeSqlLiteral(txtToDate.Text) + "'";
            strHeader = " Fromdate: " + txtFromDate.Text + " To  ToDate: " + txtToDate.Text;

            if (chkValidatedDealer.Checked == true)
            {
                strHeader += ", for Validated Dealer Only ";
            }

            // Index 0 is the "All" entry added by fillCombo, so only a real selection adds a
            // filter.
            if (ddlDistributor.SelectedIndex > 0)
            {
                strHeader += ", For " + lblDistributor.Text + ddlDistributor.SelectedItem.Text;
                strCriteria += ',' + "'" + EscapeSqlLiteral(ddlDistributor.SelectedItem.Value) + "'";
            }
            else
            {
                // A one-space literal fills the distributor position when no distributor is
                // chosen, so later arguments keep their positions.
                strCriteria += ',' + "' '";
            }

            if (ddlDivision.SelectedIndex > 0)
            {
                strHeader += ", For  Franchise: " + ddlDivision.SelectedItem.Text;
                strCriteria += ',' + "'" + EscapeSqlLiteral(ddlDivision.SelectedItem.Value) + "'";
            }
            else
            {
                strCriteria += ',' + "' '";
            }
            if (chkValidatedDealer.Checked == true)
            {
                // The validated flag is sent as the quoted text '1' or '0'.
                strCriteria += ',' + "'" + 1 + "'";
            }
            else
            {
                strCriteria += ',' + "'" + 0 + "'";
            }
            OdbcDataAdapter dadViewPendingOrder = new OdbcDataAdapter();
            OdbcConn = new OdbcConnection(strConnstring);
            OdbcConn.Open();
            string strDetails;
            // quoted_identifier off makes SQL Server treat double-quoted text in the batch as
            // string literals. It runs in the same batch, ahead of the EXEC.
            strDetails = @"set quoted_identifier off EXEC prDealerFranchiseValueSummary ";
            strDetails += strCriteria;
            // Stores the readable header under the key that btnExcel_Click reads back as the
            // export criteria line.
            ViewState["strCriteria"] = strHeader;
            // At this point strCriteria always holds at least the user and date arguments, so the
            // adapter is built with the EXEC text.
            if (strCriteria != "")
                dadViewPendingOrder = new OdbcDataAdapter(strDetails, OdbcConn);
            dgReport.CurrentPageIndex = 0;
            // A timeout of 0 lets the command run without a time limit.
            dadViewPendingOrder.SelectCommand.CommandTimeout = 0;
            dadViewPendingOrder.Fill(dsResult);
            // Only the first result table decides whether anything was found.
            if (dsResult.Tables[0].Rows.Count > 0)
            {
                dgReport.DataSource = dsResult;
                dgReport.DataBind();
                btnExcel.Enabled = true;
                Session["DealerFranchiseValueSummary"] = dsResult;
            }
            else
            {
                lblErrorMsg.Text = "Record not found ";
                dgReport.DataSource = null;
                dgReport.DataBind();
                btnExcel.Enabled = false;
                // Drops any earlier result so paging and export cannot show stale data.
                Session.Remove("DealerFranchiseValueSummary");
                navigatorSetting(false);
            }
            // Items.Count counts the rows on the current grid page; any row shows the pager
            // controls.
            if (dgReport.Items.Count > 0)
            {
                navigatorSetting(true);
                btnExcel.Enabled = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            // Closes the connection on success and on failure. Exceptions other than OdbcException
            // still pass through this finally.
            if (OdbcConn != null && OdbcConn.State == ConnectionState.Open)
            {
                OdbcConn.Close();
            }
        }
    }

    #region DataGridNavigator
    //************** Start of Navigator code ***********//
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument carries the target page index as an int. The grid is rebound from the
        // cached Session result with no new query, so an expired session throws at the column
        // count below.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["DealerFranchiseValueSummary"];

        Colno = ds.Tables[0].Columns.Count;

        // Saves the column count of the cached result under Session["ColNo"].
        Session["ColNo"] = Colno;

        dgReport.DataSource = ds; 
        dgReport.DataBind();

    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {

        dgReport.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["DealerFranchiseValueSummary"];

        Colno = ds.Tables[0].Columns.Count;

        Session["ColNo"] = Colno;

        dgReport.DataSource = ds; 
        dgReport.DataBind();

    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["DealerFranchiseValueSummary"];

        Colno = ds.Tables[0].Columns.Count;

        Session["ColNo"] = Colno;

        dgReport.DataSource = ds; 
        dgReport.DataBind();

    }

    protected void dgReport_ItemDataBound(Object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        ListItemType TP = e.Item.ItemType;
        // Only the header item gets the custom renderer; data rows render normally.
        if (TP == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(NewRenderMethod);
        }
    }

    /// <summary>
    /// Replaces the grid's header with two rows. The first five columns keep their own header text.
    /// Each later column takes the next group name from level0List as a two-column-wide cell until
    /// the list runs out. The second row leaves the first five cells blank and adds an Amount /
    /// LastInvoiceDate pair for each group cell. The HTML is cached for the export and written
    /// instead of the default header.
    /// </summary>
    private void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        fetchExcelCss();
        string val = "";

      

        try
        {
            ArrayList level0List = new ArrayList();
            ArrayList fromDateList = new ArrayList();
            ArrayList toDateList = new ArrayList();


            int cellcount = ctl.Controls.Count;

            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", "In Try block");
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                TableCell cell = (TableCell)ctl.Controls[i];

                // Collects the group name, the text before the last underscore, from every header
                // whose text contains "Amount" or "LastInvoicedate", e.g. "North_Amount" gives
                // "North".
                if (cell.Text.Contains("Amount") || cell.Text.Contains("LastInvoicedate"))
                {
                    val = FirstString(cell.Text);
                    level0List.Add(val);
                }
                

            }

            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() FromDate list count", fromDateList.Count.ToString());
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() Todate list count", toDateList.Count.ToString());
            ViewState["FromDate"] = fromDateList;
            ViewState["ToDate"] = toDateList;

            int count = 0;
            string renderRow = "";

            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", " befor second for Loop in try block ");
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()  ", " after adding values to fromDate and Todate List ");

            
            renderRow = renderRow + "<tr style=" + excelHeader.ToString() + ">";
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                TableCell cell = (TableCell)ctl.Controls[i];
                // Indexes 0 to 4 are the five leading columns that keep their original header
                // text.
                if (i > 4)
                {
                    if (count < level0List.Count)
                    {
                        renderRow = renderRow + " <td  colspan=2 align=\"center\"  class=\"ReportHeader DataGridFixedHeader\" >" + level0List[count] + "</td>";
                        count++;
                    }
                }
                else
                {
                    renderRow = renderRow + "<td class=\"ReportHeader DataGridFixedHeader\">" + cell.Text + " </td>";

                }
            }
            renderRow = renderRow + "</tr>";

            renderRow = renderRow + "<tr style=" + excelHeader.ToString() + ">";

            count = 0;

            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                if (i > 4)
                {

                    if (count < level0List.Count)
                    {
                        renderRow = renderRow + "<td class=\"ReportHeader DataGridFixedHeader\">Amount</td>";
                        renderRow = renderRow + "<td class=\"ReportHeader DataGridFixedHeader\">LastInvoiceDate</td>";
                        count++;
                    }
                }
                else
                {
                    renderRow = renderRow + "<td class=\"ReportHeader DataGridFixedHeader\"></td>";

                }
            }

            renderRow = renderRow + "</tr>";

            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", " After second for Loop in try block ");

            renderRow = renderRow + "</tr>";

            // ConvertToHTMLDealerFranchiseValueSummary reads this back as the header of the
            // exported table.
            Session["HeaderHTML"] = renderRow;

            writer.Write(renderRow);

        }

        catch (Exception ex)
        {
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() ", ex.ToString());
        }

    }

    /// <summary>
    /// Returns the text before the last underscore, but only when the first underscore sits past
    /// index 0: "A_B_Amount" gives "A_B"; "Amount" and "_Amount" give "".
    /// </summary>
    public static string FirstString(string name)
    {
        int x = name.Length;

        int aC = name.IndexOf("_");
        int bC = name.LastIndexOf("_");

        if (aC > 0)
        {

            return name.Substring(0, bC);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Returns the text after the last underscore: "A_B_Amount" gives "Amount". With no underscore,
    /// or with the only underscore at index 0, it returns "".
    /// </summary>
    public static string LastString(string name)
    {
        int x = name.Length;

        int aC = name.LastIndexOf("_");
        if (aC > 0)
            aC = aC + 1;

        if (aC > 0)
        {
            return name.Substring(aC);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Wraps each Session style string in double quotes so it can be placed straight after style=.
    /// A missing Session value concatenates as empty and yields "".
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (String)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (String)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (String)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (String)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (String)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (String)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Produces the export HTML. With isExport set, it adds a title table for each DataTable
    /// holding the report title, the header and the HTML-encoded criteria, each spanning that
    /// table's column count. It then adds one bordered table made of the cached Session header HTML
    /// and every row of Tables[0], with each value HTML-encoded and centred. On an exception it
    /// returns whatever HTML was built so far.
    /// </summary>
    public string ConvertToHTMLDealerFranchiseValueSummary(DataSet oDS, string ReportTitle, string Criteria, string Header, bool isExport)
    {
        StringWriter objSW = new StringWriter();
        HtmlTextWriter objHW = new HtmlTextWriter(objSW);
        StringBuilder objSB = new StringBuilder();
        string style = "text-align:center";
        // If no header has been cached, Append(null) adds nothing and the table has no header row.
        string renderRow = (string)Session["HeaderHTML"];
        int Tablecellcount = oDS.Tables[0].Columns.Count;
        int Tablecellcount1 = oDS.Tables[0].Rows.Count;
        Tablecellcount--;

        fetchExcelCss();
        try
        {
            if (isExport == true)
            {
                for (int dsCount = 0; dsCount < oDS.Tables.Count; dsCount++)
                {
                    int Tablecellcount2 = oDS.Tables[dsCount].Columns.Count;
                    objSB.Append("<table>");
                    objSB.Append("<tr><TD colspan=" + Tablecellcount2 + " style=" + excelTitle.ToString() + ">" + ReportTitle);
                    objSB.Append("</TD></tr>");
                    objSB.Append("<tr><TD colspan=" + Tablecellcount2 + " style=" + excelTitle.ToString() + ">" + Header);
                    objSB.Append("</TD></tr>");
                    objSB.Append("<tr><TD colspan=" + Tablecellcount2 + " style=" + excelTitle.ToString() + ">" + System.Web.HttpUtility.HtmlEncode(Criteria));
                    objSB.Append("</TD></tr></table>");
                }//for ends
            }
            objSB.Append("<table style=" + excelTable.ToString() + " border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
            objSB.Append(renderRow);
            // rcount is 1-based, so row rcount - 1 is read. For three rows, rcount runs 1 to 3 and
            // reads rows 0 to 2.
            for (int rcount = 1; rcount <= oDS.Tables[0].Rows.Count; rcount++)
            {

                objSB.Append("<tr  style = " + excelTD.ToString() + " >");
                for (int ccount = 0; ccount <= oDS.Tables[0].Columns.Count - 1; ccount++)
                {
                    if (rcount != 0)
                    {
                        string tabColCon = oDS.Tables[0].Rows[rcount - 1][0].ToString();
                        objSB.Append("<TD style=" + style + " >" + System.Web.HttpUtility.HtmlEncode(oDS.Tables[0].Rows[rcount - 1][ccount].ToString()));
                        objSB.Append("</TD>");
                    }
                }
                objSB.Append("</tr>");
            }
            objSB.Append("</table>");
            return objSB.ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHTMLSchemeReportDistributorInvoiceWise Function", ex.ToString());
        }
        return objSB.ToString();
    }
    
    protected void chkValidatedDealer_CheckedChanged(object sender, EventArgs e)
    {
        // Reloads both lists for the new mode first, then clears the result and resets the dates
        // the same way btReset_Click does.
        fillCombo();
        lblErrorMsg.Text = "";
        dgReport.DataSource = null;
        dgReport.DataBind();
        btnExcel.Enabled = false;
        numberOfDaysInMonth = System.DateTime.DaysInMonth(today.Year, (today.Month));
        DateTime firstDateOfMonth = new DateTime(today.Year, today.Month, 1);
        DateTime lastDateOfMonth = new DateTime(today.Year, today.Month, numberOfDaysInMonth);
        txtFromDate.Text = firstDateOfMonth.ToString("dd-MMM-yyyy");
        txtToDate.Text = lastDateOfMonth.ToString("dd-MMM-yyyy");
        navigatorSetting(false);
    }

    #endregion
}
