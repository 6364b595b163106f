/*
 * Shows a dealer-by-franchise value summary for a date range, with optional distributor and
 * division filters and an option to limit results to validated dealers, and exports it as an HTML
 * table saved with an .xls extension. Page_Load and the reset handlers set the range to the
 * current month and fill the dropdowns. The Go handler runs the stored procedure and keeps the
 * DataSet in Session so the navigator commands and the export can rebind without querying again.
 * Rendering the grid header builds a two-row header into Session["HeaderHTML"], which the export
 * then reuses, so export only works after a search has rendered the grid.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using MyDataUtilLib;
using prjGridNavigator;
using Smile.net;
using ExcelLibrary.SpreadSheet;

public partial class DealerFranchiseValueSummary : System.Web.UI.Page
{
    #region Global Declaration
    /// <summary>
    /// Page fields are rebuilt on every request, so anything needed across postbacks is kept in
    /// Session or ViewState, not in these fields.
    /// </summary>
    private string strConnstring;
    private string strQuery;
    private string strDivision, strAreaId, strLoginId;
    string strCriteria = string.Empty, excelHeader = "", excelTitle = "", excelTD = "";
    string excelTotal = "", excelMainHeader = "", excelTable = "";
    string colGroup = "";

    int Colno;
    /// <summary>
    /// Holds 30 only until a handler recomputes the real length of the current month.
    /// </summary>
    int numberOfDaysInMonth = 30;
    /// <summary>
    /// Captured once when the page object is created, so every default date range on a request uses
    /// the same day.
    /// </summary>
    DateTime today = DateTime.Today;
    private DataSet ds = new DataSet();
    private DataSet dsResult = new DataSet();
    private OdbcConnection OdbcConn;
    private OdbcCommand odbccmd;

    Export exp = new Export();
    GenClass objGen = new GenClass();
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    #endregion

    #region Button events
    /// <summary>
    /// The connection string is read on every request because the Go handler and fillCombo need it
    /// on postbacks as well.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConnstring = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        if (!IsPostBack)
        {
            try
            {
                strAreaId = (string)Session["UserAreaID"];
                strLoginId = (string)Session["LoginId"];
                // DaysInMonth gives the last day, so for a 30-day month the range runs from day 01
                // to day 30, in dd-MMM-yyyy form.
                numberOfDaysInMonth = DateTime.DaysInMonth(today.Year, today.Month);
                DateTime startdate = new DateTime(today.Year, today.Month, 1);
                DateTime enddate = new DateTime(today.Year, today.Month, numberOfDaysInMonth);
                txtFromDate.Text = startdate.ToString("dd-MMM-yyyy");
                txtToDate.Text = enddate.ToString("dd-MMM-yyyy");

                OdbcConn = new OdbcConnection(strConnstring);
                // The label texts are set before fillCombo because fillCombo builds its "All"
                // entries from them.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = objGen.getLabelName("DIVISION");
                fillCombo();
                navigatorSetting(false);
                btnExcel.Enabled = false;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Clears the grid and the message, turns off export and paging, and puts the current-month
    /// range back.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            dgReport.DataSource = null;
            dgReport.DataBind();
            btnExcel.Enabled = false;
            numberOfDaysInMonth = DateTime.DaysInMonth(today.Year, today.Month);
            DateTime startdate = new DateTime(today.Year, today.Month, 1);
            DateTime enddate = new DateTime(today.Year, today.Month, numberOfDaysInMonth);
            txtFromDate.Text = startdate.ToString("dd-MMM-yyyy");
            txtToDate.Text = enddate.ToString("dd-MMM-yyyy");
            navigatorSetting(false);
            // The lists were loaded for validated dealers, so unchecking the box also needs fresh
            // unfiltered lists. Otherwise selecting index 0 is enough to return to the "All"
            // entry.
            if (chkValidatedDealer.Checked)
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
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Export needs the DataSet from Session, the criteria text kept in ViewState and the header
    /// HTML built during rendering, so Go must have run first in this session.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        string Path, fileName, Title;
        string script = string.Empty;
        try
        {
            DataSet dsExcel = new DataSet();
            dsExcel = (DataSet)Session["DealerFranchiseValueSummary"];
            // ViewState["strCriteria"] holds the readable filter summary built in btnGo_Click, not
            // the procedure arguments.
            strCriteria = (string)ViewState["strCriteria"];
            Title = (string)ViewState["strHeader"];
            // The timestamp uses a 12-hour clock to the minute, so a unique suffix keeps two
            // exports from sharing a name. Any existing file is still deleted first.
            fileName = "DealerFranchiseValueSummary" + System.DateTime.Now.ToString("yyyyMMMddhhmm") + Guid.NewGuid().ToString("N") + ".xls";

            //Delete existing file.....
            string filepath = string.Empty;
            // The file is written under the application's folder, so the browser can open it later
            // by its bare name.
            filepath = Server.MapPath(fileName);
            // Ensure that the target does not exist.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            // The title taken from ViewState is replaced here, so every export gets this fixed
            // heading.
            Title = "Dealer Franchisewise Value Summary";
            Path = ConvertToHTMLDealerFranchiseValueSummary(dsExcel, "Summary Report", strCriteria, Title, true);
            // AppendText creates the file because it was just deleted or never existed. The
            // content is HTML even though the file ends in .xls.
            StreamWriter stream = File.AppendText(filepath);
            stream.WriteLine(Path.ToString());
            stream.Close();

            // The grid is rebound because its data source is not kept across postbacks, and
            // without it the page would come back empty after export.
            dgReport.DataSource = dsExcel;
            dgReport.DataBind();
            script = "<script language=JavaScript>window.open('" + fileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key means the popup script is registered at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            { ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script); }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("exportToExcel_click ----  ", ex.Message);
        }
    }

    #endregion

    #region User-defined functions
    /// <summary>
    /// Sets error-location keys in Session before querying. Each list gets an "All" entry at index
    /// 0, which btnGo_Click and btReset_Click rely on.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DealerFranchiseValueSummary.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before in fillCombo";
        try
        {
            strAreaId = (string)Session["UserAreaID"];
            strLoginId = (string)Session["LoginId"];
            // In validated mode only divisions that appear in the verification table are listed.
            if (chkValidatedDealer.Checked)
            {
                strQuery = "SELECT distinct Pitem.DIVISIONID as Id, DIVISION as Name FROM Pitem,distributordivisionverification where Pitem.DIVISIONID=distributordivisionverification.DivisionId  and Pitem.DIVISIONID is not null and Pitem.DIVISION is not null order by name ";
            }
            else
            {
                strQuery = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  where DIVISIONID is not null and DIVISION is not null order by name";
            }
            ddlDivision.DataSource = Customerdivsalesman.FillDropDown(strConnstring, strQuery, "Division");
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            // The "All" text drops the last two characters of the label text.
            ddlDivision.Items.Insert(0, " All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
            if (chkValidatedDealer.Checked)
            {
                // Validated mode finds the user's areas through UserAreaMapping for the login id
                // and keeps distributors with IsValidated = 1. Inactive distributors get "
                // (CLOSED)" added to their name in both queries.
                strQuery = "SELECT  distinct PDISTRIBUTOR.DISTRIBUTORID AS ID   ,CASE WHEN isActive = 1 then " +
                    " DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name " +
                    " FROM PDISTRIBUTOR,distributordivisionverification WHERE AREAID IN " +
                    "(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape(strLoginId) + "') as a " +
                    "where AreaParentId like ('%' + a.UserAreaId + '%'))  and distributordivisionverification.distributorId=PDISTRIBUTOR.DistributorId " +
                    " and distributordivisionverification.IsValidated=1 order by name";
            }
            else
            {
                strQuery = "SELECT CASE WHEN isActive = 1 then " +
                    " DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name" +
                    ",DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN " +
                    "(SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlEscape(strAreaId) + "%')) ORDER BY DISTRIBUTOR";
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

    /// <summary>
    /// Doubles single quotes so a value stays inside its SQL literal, for example O'Neil becomes
    /// O''Neil. A null input returns null, which concatenates as empty text.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Shows or hides all three paging controls together.
    /// </summary>
    public void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    #region Go Button Click
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcDataAdapter da = new OdbcDataAdapter();
        string status = string.Empty;
        lblErrorMsg.Text = " ";
        try
        {
            // Builds the quoted procedure argument list in a fixed order: user id, from date, to
            // date, distributor, division, then the validated flag. For example:
            // 'u1','01-…','30-…',' ',' ','0' when no distributor or division is chosen and the box
            // is unchecked.
            strCriteria = "'" + SqlEscape(Session["UserId"].ToString()) + "'" + "," + "'" + SqlEscape(txtFromDate.Text) + "'" + "," + "'" + SqlEscape(txtToDate.Text) + "'";
            // status is the readable summary shown in the export. strCriteria is the SQL argument
            // text.
            status = " Fromdate: " + txtFromDate.Text + " To  ToDate: " + txtToDate.Text;
            if (chkValidatedDealer.Checked)
            {
                status = status + ", for Validated Dealer Only ";
            }

            if (ddlDistributor.SelectedIndex > 0)
            {
                status = status + ", For " + lblDistributor.Text + ddlDistributor.SelectedItem.Text;
                strCriteria = strCriteria + "," + "'" + SqlEscape(ddlDistributor.SelectedItem.Value) + "'";
            }
            else
            {
                // A single space is passed when "All" is selected, so the argument count stays at
                // six.
                strCriteria = strCriteria + "," + "' '";
            }
            if (ddlDivision.SelectedIndex > 0)
            {
                status = status + ", For  Franchise: " + ddlDivision.SelectedItem.Text;
                strCriteria = strCriteria + "," + "'" + SqlEscape(ddlDivision.SelectedItem.Value) + "'";
            }
            else
            {
                strCriteria = strCriteria + "," + "' '";
            }
            if (chkValidatedDealer.Checked)
            {
                strCriteria = strCriteria + "," + "'" + 1 + "'";
            }
            else
            {
                strCriteria = strCriteria + "," + "'" + 0 + "'";
            }
            da = new OdbcDataAdapter();
            OdbcConn = new OdbcConnection(strConnstring);
            OdbcConn.Open();
            // The argument values are joined straight into the EXEC text, which is why each one
            // goes through SqlEscape first.
            string procName = "set quoted_identifier off EXEC prDealerFranchiseValueSummary ";
            procName = procName + strCriteria;
            ViewState["strCriteria"] = status;
            if (strCriteria != "")
            {
                da = new OdbcDataAdapter(procName, OdbcConn);
            }
            dgReport.CurrentPageIndex = 0;
            // A timeout of 0 lets the procedure run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsResult);
            if (dsResult.Tables[0].Rows.Count > 0)
            {
                dgReport.DataSource = dsResult;
                dgReport.DataBind();
                btnExcel.Enabled = true;
                // The result set is kept in Session so that paging and export can rebind without
                // querying again. An empty result clears an earlier one.
                Session.Add("DealerFranchiseValueSummary", dsResult);
            }
            else
            {
                lblErrorMsg.Text = "Record not found ";
                dgReport.DataSource = null;
                dgReport.DataBind();
                btnExcel.Enabled = false;
                Session.Remove("DealerFranchiseValueSummary");
                navigatorSetting(false);
            }
            // Paging is shown only when the bound grid actually produced items.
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
            // The connection is closed here whether the fill succeeded or threw.
            if (OdbcConn != null && OdbcConn.State == ConnectionState.Open) OdbcConn.Close();
        }
    }
    #endregion

    #region Navigator controls events
    /// <summary>
    /// The CommandArgument is the page index to show. The three navigator handlers do the same
    /// thing: rebind the saved result at that page and store its column count in Session["ColNo"].
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DealerFranchiseValueSummary"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DealerFranchiseValueSummary"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DealerFranchiseValueSummary"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Only the header item gets its render delegate replaced, so data rows still render normally
    /// while the header is written by NewRenderMethod.
    /// </summary>
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        ListItemType oType = e.Item.ItemType;
        if (oType == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(NewRenderMethod);
        }

    }
    /// <summary>
    /// Writes a two-row header in place of the default one. The first five columns keep their own
    /// titles. After them, each franchise gets one cell spanning two columns, and the second row
    /// labels those two columns Amount and LastInvoiceDate.
    /// </summary>
    private void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {

        // Loads the style strings first because excelHeader is written into the row style.
        fetchExcelCss();
        string columnName = "";

        try
        {
            ArrayList alColNames = new ArrayList();
            ArrayList fromDateList = new ArrayList();
            ArrayList toDateList = new ArrayList();
            int totalCtlContols = ctl.Controls.Count;
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", "In Try block");
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                TableCell cell = (TableCell)ctl.Controls[i];
                // Only the Amount column of a franchise matches here, so every franchise is added
                // to alColNames once.
                if (cell.Text.Contains("Amount"))
                {
                    // FirstString cuts the column name at its last underscore, so "North_Amount"
                    // gives "North".
                    columnName = FirstString(cell.Text);
                    alColNames.Add(columnName);
                }
            }
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() FromDate list count", (fromDateList.Count).ToString());
            ViewState["FromDate"] = fromDateList;
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() Todate list count", (toDateList.Count).ToString());
            ViewState["ToDate"] = toDateList;
          
            int row = 0;
            string custom_header = "";
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", " befor second for Loop in try block ");           
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()  ", " after adding values to fromDate and Todate List ");
            custom_header += "<tr style=" + excelHeader.ToString() + ">";
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                TableCell cell = (TableCell)ctl.Controls[i];
                // With 5 fixed columns and 3 franchises, there are 11 cells. Cells 5, 6 and 7 each
                // write a two-column franchise cell, and cells 8 to 10 add nothing, so the header
                // is still 5 + 3×2 = 11 columns wide.
                if (i > 4)
                {
                    if (row < alColNames.Count)
                    {                      
                        custom_header += " <td  colspan=2 align=\"center\"  class=\"ReportHeader DataGridFixedHeader\" >" + HttpUtility.HtmlEncode((string)alColNames[row]) + "</td>";
                        row++;
                    }
                }
                else
                    custom_header += "<td class=\"ReportHeader DataGridFixedHeader\">" + HttpUtility.HtmlEncode(cell.Text) + " </td>";
            }
            custom_header += "</tr>";
            
            custom_header += "<tr style=" + excelHeader.ToString() + ">";
            row = 0;
            for (int i = 0; i < ctl.Controls.Count; i++)
            {
                {
                    // Columns before index 5 get a blank second-row cell so the
                    // Amount/LastInvoiceDate pairs line up under their franchise.
                    if (i > 4)
                    {
                        {
                            if (row < alColNames.Count)
                            {
                                custom_header += "<td class=\"ReportHeader DataGridFixedHeader\">Amount</td>";
                                custom_header += "<td class=\"ReportHeader DataGridFixedHeader\">LastInvoiceDate</td>";                               
                                row++;
                            }
                        }
                    }
                    else
                        custom_header += "<td class=\"ReportHeader DataGridFixedHeader\"></td>";
                }

            }
            custom_header += "</tr>";
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod()", " After second for Loop in try block ");
            custom_header += "</tr>";
            // Saved so the export can repeat the same header without rendering the grid again.
            Session["HeaderHTML"] = custom_header;
            writer.Write(custom_header);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DealerFranchiseValueSummary.aspx.cs :NewRenderMethod() ", ex.ToString());
        }

    }
    /// <summary>
    /// Returns the text before the last underscore, but only when the first underscore comes after
    /// index 0. "A_B_Amount" gives "A_B", and "_Amount" or a name with no underscore gives an empty
    /// string.
    /// </summary>
    public static string FirstString(string name)
    {
        int length = name.Length;
        int f = name.IndexOf("_");
        int l = name.LastIndexOf("_");
        if (f > 0)
        {
            return name.Substring(0, l);
        }
        return "";
    }

    /// <summary>
    /// Returns the text after the last underscore, so "North_Amount" gives "Amount". A name with no
    /// underscore, or one whose only underscore is at index 0, gives an empty string.
    /// </summary>
    public static string LastString(string name)
    {
        int length = name.Length;
        int l = (name.LastIndexOf("_"));
        if (l > 0)
        {
            l = l + 1;
            return name.Substring(l);

        }
        return "";

    }
    /// <summary>
    /// Wraps each style string from Session in double quotes so it can be placed directly after
    /// style= in the markup. A missing value gives an empty quoted string.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";

        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    #endregion

    #region Convert to HTML
    /// <summary>
    /// Builds the export HTML. When isExport is true, a small title table comes first. Then comes a
    /// bordered table with the saved header and every row of the first table, each cell centred and
    /// HTML-encoded. An exception is logged and whatever was built so far is returned.
    /// </summary>
    public string ConvertToHTMLDealerFranchiseValueSummary(DataSet oDS, string ReportTitle, string Criteria, string Header, bool isExport)
    {
        StringWriter oWriter = new StringWriter();
        HtmlTextWriter oText = new HtmlTextWriter(oWriter);

        StringBuilder stringBuilder = new StringBuilder();

        string cellStyle = "text-align:center";

        string custom_header = (string)Session["HeaderHTML"];
        int columnCount = oDS.Tables[0].Columns.Count;
        int rowCount = oDS.Tables[0].Rows.Count;
        columnCount = columnCount - 1;
        fetchExcelCss();
        try
        {
            #region "Excel"
            if (isExport)
            {
                // A title block with the report title, heading and criteria is written for each
                // table in the DataSet, spanning that table's column count.
                for (int tableIndex = 0; tableIndex < oDS.Tables.Count; tableIndex++)
                {
                    int tableColumnCount = oDS.Tables[tableIndex].Columns.Count;
                    stringBuilder.Append("<table>");
                    stringBuilder.Append("<tr><TD colspan=" + tableColumnCount + " style=" + excelTitle.ToString() + ">" + ReportTitle);
                    stringBuilder.Append("</TD></tr>");
                    stringBuilder.Append("<tr><TD colspan=" + tableColumnCount + " style=" + excelTitle.ToString() + ">" + Header);
                    stringBuilder.Append("</TD></tr>");
                    stringBuilder.Append("<tr><TD colspan=" + tableColumnCount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    stringBuilder.Append("</TD></tr>");
                    stringBuilder.Append("</table>");
                }
            }
            #endregion
            stringBuilder.Append("<table style=" + excelTable.ToString() + " border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
            // If the header was never rendered in this session, the Session value is null and the
            // table simply has no header rows.
            stringBuilder.Append(custom_header);
            // The loop counts from 1, so rows are read at i - 1 and every data row is included.
            for (int i = 1; i <= oDS.Tables[0].Rows.Count; i++)
            {
                stringBuilder.Append("<tr  style = " + excelTD.ToString() + " >");
                for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                {
                    if (i != 0)
                    {
                        string columnValue = oDS.Tables[0].Rows[i - 1][0].ToString();
                        stringBuilder.Append("<TD style=" + cellStyle + " >" + HttpUtility.HtmlEncode(oDS.Tables[0].Rows[i - 1][j].ToString()));
                        stringBuilder.Append("</TD>");
                    }
                }
                stringBuilder.Append("</tr>");
            }
            stringBuilder.Append("</table>");
        }
        catch (Exception e)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHTMLSchemeReportDistributorInvoiceWise Function", e.ToString());
        }
        return stringBuilder.ToString();
    }
    #endregion

    #region chkValidatedDealer_CheckedChanged
    /// <summary>
    /// Switching the validated filter changes which divisions and distributors apply, so the lists
    /// are refilled and any earlier result, date range and paging are reset.
    /// </summary>
    protected void chkValidatedDealer_CheckedChanged(object sender, EventArgs e)
    {
        fillCombo();
        lblErrorMsg.Text = "";
        dgReport.DataSource = null;
        dgReport.DataBind();
        btnExcel.Enabled = false;
        numberOfDaysInMonth = DateTime.DaysInMonth(today.Year, today.Month);
        DateTime startdate = new DateTime(today.Year, today.Month, 1);
        DateTime enddate = new DateTime(today.Year, today.Month, numberOfDaysInMonth);
        txtFromDate.Text = startdate.ToString("dd-MMM-yyyy");
        txtToDate.Text = enddate.ToString("dd-MMM-yyyy");
        navigatorSetting(false);
    }
    #endregion
}
