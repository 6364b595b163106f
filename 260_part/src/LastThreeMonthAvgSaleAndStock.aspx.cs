/*
 * Builds a brand, area and month report page. On first load it fills the brand list and a month
 * picker. The Go button runs one of two stored procedures through ODBC with positional parameters,
 * renders the returned tables as an HTML grid through CreateExportString, and keeps the data set
 * and criteria text in ViewState. The Export button reads that ViewState back, renders the same
 * HTML with IsHeader switched on, writes it to a .xls file under ManualExcelsheet and registers a
 * script that opens the file in a new window. Grouped column headers come from column names of the
 * form prefix_suffix, and repeated values in the leading columns are merged with rowspan. Caught
 * exceptions are written to the log through export.WriteToLog rather than shown to the user.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;
using System.Collections;
using System.Text;
using System.IO;
using System.Web.Services;


public partial class LastThreeMonthAvgSaleAndStock : System.Web.UI.Page
{    
    /// <summary>
    /// Shared helpers: genClass runs the lookup queries and the optional Excel save, and export
    /// writes the error log.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    string strLoginId = String.Empty;
    string strQuery = string.Empty;
    string FromDate = String.Empty;
    string ToDate = String.Empty;
    /// <summary>
    /// Criteria caption assembled by btnGo_Click and saved to ViewState, so btnExport_Click can
    /// read it back on a later postback, because instance fields start empty on every request.
    /// </summary>
    string strCriteria = String.Empty;
    /// <summary>
    /// Session key suffix made of the UserId followed by the click time; btnGo_Click uses it to
    /// namespace the per-report session entries.
    /// </summary>
    string dtTimeStamp = String.Empty;
    /// <summary>
    /// False on every new page instance; only btnExport_Click sets it true, which makes
    /// CreateExportString prepend the Generated on line and the criteria header row.
    /// </summary>
    private bool IsHeader;
    protected void Page_Load(object sender, EventArgs e)
    {
        string strConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        try
        {
            // Runs only on the first request, so postbacks keep the user's brand selection and
            // month choice from view state instead of being rebound.
            if (!Page.IsPostBack)
            {
                GetBrandDetails();

                // Lists each distinct month in pdate from the first day of the month eleven months
                // back up to today, newest first, so up to twelve months appear. The value is the
                // Month column and the text is MonthName-Year.
                ddlMonthYear.DataSource = genClass.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct Month as Id,MonthName+'-'+Cast(Year as varchar) as Name, monthyear from pdate where date>=DATEADD(mm,-11,DATEADD(mm,DATEDIFF(m,0,getdate()),0)) and date<=getdate() order by monthyear desc");
                ddlMonthYear.DataTextField = "Name";
                ddlMonthYear.DataValueField = "id";
                ddlMonthYear.DataBind();
                // Placeholder at index 0 whose text is the month label minus its last two
                // characters; btnGo_Click treats index 0 as no month chosen.
                ddlMonthYear.Items.Insert(0, "Select " + lblMonthYear.Text.Substring(0, lblMonthYear.Text.Length - 2));
                // Index 1 is the newest month, directly after the placeholder.
                ddlMonthYear.SelectedIndex = 1;
            }
        }        
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message; the same pattern is used by every catch in this class.
            export.WriteToLog("LastThreeMonthAvgSaleAndStock.aspx.cs:In Page_Load() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {        
        lblErrorMsg.Text = string.Empty; string strBrand = string.Empty, strBrandCaption = string.Empty, selection = string.Empty, strBrandNo = string.Empty, strAreaId, strAreaName, M;
        lblTable.Text = string.Empty;
        OdbcConnection MyConnection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // Collects the selected brands in three forms: a plain comma list for the session
            // selection text, a doubled-quote list for the procedure parameter, and the display
            // captions for the criteria.
            foreach (ListItem li in lstBrand.Items)
            {
                if (li.Selected == true)
                {
                    strBrandNo = strBrandNo + li.Value + ",";
                    // Example: selected values 3 and 7 build ''3'',''7'', which becomes
                    // ''3'',''7'' after trimming the trailing comma.
                    strBrand = strBrand + "''" + li.Value + "'',";
                    strBrandCaption = strBrandCaption + li.Text + ",";
                }
            }

            if (strBrand.Length > 0)
            {
                // Drops the trailing comma the loop leaves on each list.
                strBrand = strBrand.Substring(0, strBrand.Length - 1);
                strBrandCaption = strBrandCaption.Substring(0, strBrandCaption.Length - 1);
                selection = "BrandAlias:" + strBrandNo.Substring(0, strBrandNo.Length - 1);
                strCriteria = "BrandAlias : " + strBrandCaption;
            }
            else
            {
                selection = "BrandAlias : ";
                // No brand selected: the procedure receives the literal 0 and the caption reads
                // All.
                strBrand = "0";
                strBrandCaption = "All";
                strCriteria = "BrandAlias : " + strBrandCaption;
            }

            // The area check uses only the name box; the id box is sent as it stands. Returning
            // here leaves the table label already cleared and shows only the message.
            if (string.IsNullOrEmpty(txtAreaName.Text))
            {
                lblErrorMsg.Text = "Please select Area";
                MyLnkButton.Focus();
                return;
            }

            strAreaId = txtAreaID.Text;
            strAreaName = txtAreaName.Text;
            // selection is a space-separated key:value summary, for example BrandAlias:3,7
            // AreaId:12 MonthId:4, later stored in session under the report key.
            selection = selection + " AreaId:" + strAreaId;
            strCriteria = strCriteria + "Area : " + strAreaName + ",";

            // Index 0 is the placeholder inserted in Page_Load.
            if (ddlMonthYear.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Please select month year";
                ddlMonthYear.Focus();
                return;
            }
            selection = selection + " MonthId:" + ddlMonthYear.SelectedValue.ToString();
            strCriteria = strCriteria + "MonthYear : " + ddlMonthYear.Text + ",";

            // Radio value 0 picks the three-month sale-and-stock procedure and any other number
            // picks the last-month stock procedure. A non-numeric or negative value makes
            // Convert.ToUInt32 throw, and the click ends in the log.
            if (Convert.ToUInt32(rdoSalesAndStock.SelectedValue.ToString()) == 0)
            {
                // set quoted_identifier off makes SQL Server read double-quoted text in the batch
                // as string literals. The five ? markers are positional ODBC parameters, so the
                // AddWithValue calls below must stay in this order; their names are not used for
                // binding.
                strQuery = "set quoted_identifier off exec prLastThreeMonthAvgSaleAndStock ?,?,?,?,?";
            }
            else
            {
                strQuery = "set quoted_identifier off exec prLastMonthAvgStock ?,?,?,?,?";
            }
            DataSet dsAvgSales = new DataSet();
            OdbcDataAdapter DaAvgSales = new OdbcDataAdapter(strQuery, MyConnection);
            // A timeout of 0 lets the procedure run with no time limit.
            DaAvgSales.SelectCommand.CommandTimeout = 0;
            // A missing LoginId in session is sent as an empty string rather than null.
            DaAvgSales.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            DaAvgSales.SelectCommand.Parameters.AddWithValue("@AreaId", strAreaId);
            // Collapses each doubled quote, so ''3'',''7'' reaches the procedure as '3','7'; with
            // no brand selected the value stays 0.
            DaAvgSales.SelectCommand.Parameters.AddWithValue("@Brand", strBrand.Replace("''", "'"));
            // Sends the displayed MonthName-Year text of the chosen item, not the Month id held in
            // SelectedValue.
            DaAvgSales.SelectCommand.Parameters.AddWithValue("@MonthYear", ddlMonthYear.SelectedItem.ToString());
            // Sent as the text True or False.
            DaAvgSales.SelectCommand.Parameters.AddWithValue("@OwnedBrand", chkOwnedBrand.Checked.ToString());
            DaAvgSales.Fill(dsAvgSales);
            // Data not found appears only when no result set comes back; a result set with zero
            // rows leaves the table label empty and shows no message.
            if (dsAvgSales.Tables.Count > 0)
            {
                if (dsAvgSales.Tables[0].Rows.Count > 0)
                {
                    // IsHeader is still false on this request, so neither the timestamp line nor
                    // the criteria row is added.
                    string strcaption = CreateExportString("Last Three Months Average Sale Report", "", "", dsAvgSales, true, true);
                    lblTable.Text = strcaption;

                    // DataSet is serializable, so it can be stored in ViewState for
                    // btnExport_Click; the whole result then travels in the page's view state.
                    ViewState["dsAvgSales"] = dsAvgSales;
                    ViewState["strCriteria"] = strCriteria;


                    // Timestamp made of the year, the abbreviated month name, the day and a
                    // 12-hour hhmmss time; the current time is formatted, parsed back and
                    // formatted again.
                    M = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    // UserId plus the timestamp forms the per-report key; the entries below are
                    // stored under it, and the key itself is kept in Session["dtTimeStamp"].
                    dtTimeStamp = (string)Session["UserId"] + M;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    Session["ControlId" + dtTimeStamp] = "589";
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    Session["selection" + dtTimeStamp] = selection;
                }
            }
            else
            {
                lblErrorMsg.Text = "Data not found";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("LastThreeMonthAvgSaleAndStock.aspx.cs:In btnGo_Click() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    
    /// <summary>
    /// Restores the starting state: owned-brands filter on, brand list reloaded, area cleared and
    /// the newest month selected. Data stored in ViewState by an earlier Go stays in place.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {        
        lblErrorMsg.Text = string.Empty;
        lstBrand.Items.Clear();
        lblTable.Text = string.Empty;        
        chkOwnedBrand.Checked = true;
        GetBrandDetails();
        txtAreaID.Text = string.Empty;
        txtAreaName.Text = string.Empty;       
        ddlMonthYear.SelectedIndex = 1;
    }

    /// <summary>
    /// Renders each table of oDS as HTML. A table with rows and more than one column gets a two-row
    /// header built from prefix_suffix column names, then body rows in which repeated values are
    /// merged with rowspan. A table with rows but a single column yields a Data updated till label
    /// from its first cell, and a table without rows adds at most the separating line break. Body
    /// cells are written only when isSrno and isColumnHeader are both true, as they are in both
    /// calls.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {        
        ArrayList grpHeaders = new ArrayList();
        ArrayList grpSubHeaders = new ArrayList();
        StringBuilder sb = null;
        // ErrorLocation and ErrorPosition in session record how far rendering got; they are
        // updated at checkpoints further down.
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "LastThreeMonthAvgSaleAndStock , CreateExportString Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "CreateExportString, Begin";
        string colHeaders = "", ls_item = "", ls_nextItem = "";
        int colcount = 0, rowcount = 0;
        DataTable dt = new DataTable();
        String Pdt, Pdtwise;
        int rowCountPdtBegining = 1, colCountPdtBegining = 1;
        try
        {
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            sb = new StringBuilder();
            // Export mode only: starts the output with the generation time, which also gives the
            // first table a leading line break.
            if (IsHeader)
            {
                sb.Append("Generated on " + DateTime.Now.ToString());
            }
            for (int ds = 0; ds < oDS.Tables.Count; ds++)
            {
                // Puts a line break between consecutive tables and after the Generated on line.
                if (sb.Length > 0)
                    sb.Append("<br/>");

                dt = oDS.Tables[ds];
                Pdt = string.Empty;
                if (!string.IsNullOrEmpty(Pdt))
                {
                    sb.Append("<label>" + Pdt + "</label><br/>");
                }
                Pdtwise = "Last Three Months Average Sale Report";
                // The else further down belongs to the column-count test, so a table with rows but
                // only one column produces the Data updated till label instead of a grid.
                if (dt.Rows.Count > 0)

                    if (dt.Columns.Count > 1)
                    {
                        #region Retreiving Group Headers and their sub headers
                        for (int i = 0; i <= dt.Columns.Count - 1; i++)
                        {
                            string ColName = dt.Columns[i].ColumnName.ToString();
                            if (ColName.Contains("_"))
                            {
                                bool isGrpExist = true;
                                bool isSubGrpExist = true;
                                string GrpName = FirstString(ColName);
                                string SubGrpName = ColName;
                                if (grpHeaders.Count > 0)
                                {
                                    for (int grpcount = 0; grpcount < grpHeaders.Count; grpcount++)
                                    {
                                        string grpHeader = (string)grpHeaders[grpcount];
                                        if (grpHeader == GrpName)
                                        { isGrpExist = false; }
                                        else
                                        { isGrpExist = true; }
                                    }
                                    if (isGrpExist)
                                        grpHeaders.Add(GrpName);
                                }
                                else if (grpHeaders.Count == 0)
                                    grpHeaders.Add(GrpName);

                                if (grpSubHeaders.Count > 0)
                                {
                                    for (int subgrpcount = 0; subgrpcount < grpSubHeaders.Count; subgrpcount++)
                                    {
                                        string subGrpHeader = (string)grpSubHeaders[subgrpcount];
                                        if (subGrpHeader == SubGrpName)
                                        { isSubGrpExist = false; }
                                        else
                                        { isSubGrpExist = true; }
                                    }
                                    if (isSubGrpExist)
                                        grpSubHeaders.Add(SubGrpName);
                                }
                                else if (grpSubHeaders.Count == 0)
                                    grpSubHeaders.Add(SubGrpName);
                            }
                        }
                        #endregion
                        if (oDS.Tables.Count > 0)
                        {
                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                            if (IsHeader)
                            {
                                // Export mode only: adds a row spanning all columns that holds the
                                // Criteria argument.
                                sb.Append("<table class='table'><table>");
                                sb.Append("<tr><td colspan="+ dt.Columns.Count +" style='color: #003ce7;'> "+ Criteria);
                                sb.Append("</td></tr>");
                            }

                            if (isColumnHeader)
                            {
                                // First header row: columns without an underscore span both header
                                // rows. Consecutive underscore columns that share the text before
                                // the first underscore become one cell with a matching colspan.
                                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                                sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                for (int i = 0; i < dt.Columns.Count; i++)
                                {
                                    ls_item = dt.Columns[i].ColumnName.ToString().Trim();
                                    if (ls_item.IndexOf("_") == -1)
                                        sb.Append("<td style='padding:5px' rowspan = 2>" + HttpUtility.HtmlEncode(ls_item) + "</td>  ");
                                    else
                                    {
                                        // The last column is compared against a bare underscore,
                                        // whose empty prefix does not match a named group, so the
                                        // final group is closed.
                                        if (i < dt.Columns.Count - 1)
                                            ls_nextItem = dt.Columns[i + 1].ColumnName.ToString().Trim();
                                        else
                                            ls_nextItem = "_";
                                        // colcount 0 means a new group starts at this column, so
                                        // its prefix becomes colHeaders.
                                        if (colcount == 0 && ls_item.IndexOf("_") > 0)
                                            colHeaders = ls_item.Substring(0, ls_item.IndexOf("_"));
                                        // Example with columns Item, Q1_Sale, Q1_Stock, Q2_Sale:
                                        // Item gets rowspan 2. Q1_Sale sets colHeaders to Q1 and,
                                        // because the next prefix matches, only counts 1. Q1_Stock
                                        // sees Q2 next, counts 2 and writes Q1 with colspan 2.
                                        // Q2_Sale is last and writes Q2 with colspan 1.
                                        if (ls_nextItem.IndexOf("_") == -1 || ls_nextItem.Substring(0, ls_nextItem.IndexOf("_")) != colHeaders)
                                        {
                                            rowcount = 1;
                                            colcount++;
                                        }
                                        else
                                            colcount++;
                                        if (rowcount == 1)
                                        {
                                            sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + colcount + "> " + HttpUtility.HtmlEncode(colHeaders) + "</td>  ");
                                            // Resets the counters so the next underscore column
                                            // starts a new group.
                                            colcount = 0;
                                            rowcount = 0;
                                        }
                                    }
                                }
                                sb.Append("</tr>");
                                sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                // Second header row holds only the text after the first
                                // underscore, one cell per grouped column, under the colspan cells
                                // above.
                                for (int i = 0; i < dt.Columns.Count; i++)
                                {
                                    ls_item = dt.Columns[i].ColumnName.ToString().Trim();
                                    if (ls_item.IndexOf("_") > 0)
                                        sb.Append("<td  style='padding:5px'> " + HttpUtility.HtmlEncode(ls_item.Substring(ls_item.IndexOf("_") + 1)) + "</td>  ");
                                }
                                sb.Append("</tr>");
                            }
                            string val = string.Empty;
                            // mmstart is the row index where the next first-column group begins,
                            // rowspan is that group's size, mstart marks that the group's merged
                            // cell is still to be written, and mmend decides below whether column
                            // 0 gets a merged or a plain cell.
                            int mmstart = 0, mmend = 0, rowspan = 0;
                            bool mstart = false;
                            #region Database Values oputput
                            // datacolcnt walks the rows and datarowcnt walks the columns.
                            for (int datacolcnt = 0; datacolcnt <= dt.Rows.Count - 1; datacolcnt++)
                            {
                                bool colExists = false;
                                sb.Append("<tr class='TableCell'>");
                                for (int datarowcnt = 0; datarowcnt <= dt.Columns.Count - 1; datarowcnt++)
                                {
                                    string colname = dt.Columns[datarowcnt].ColumnName;
                                    val = dt.Rows[datacolcnt][datarowcnt].ToString();

                                    // At the start of each first-column group, counts the rows in
                                    // the whole table whose first column equals this value; the
                                    // count becomes the rowspan and moves mmstart past the group.
                                    // Rows sharing a first-column value must be consecutive for
                                    // this count to match the rows it spans.
                                    if (datarowcnt == 0 && mmstart == datacolcnt)
                                    {
                                        // Single quotes are doubled so the value forms a valid
                                        // DataTable.Select string literal.
                                        DataRow[] rowArray = dt.Select(colname + "='" + val.Replace("'", "''") + "'");
                                        // A group larger than one adds its size to mmend, and a
                                        // single row resets it to 1, so mmend is 1 exactly when
                                        // the current group has one row.
                                        if (rowArray.Length > 1)
                                            mmend = mmend + rowArray.Length;
                                        else
                                            mmend = rowArray.Length;
                                        rowspan = rowArray.Length;
                                        mmstart = mmstart + rowArray.Length;
                                        mstart = true;
                                    }
                                    if (colExists)
                                        break;

                                    string data = dt.Rows[datacolcnt][datarowcnt].ToString();
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // For values with a colon, the text after the first
                                            // colon is shown unless that colon sits at index 14 or
                                            // 15, in which case the whole value is kept. The shown
                                            // text runs up to the next colon, or to the end when
                                            // the colon is followed by {; for example X:abc:d
                                            // shows abc. A value with no colon but with } shows
                                            // only the text after the first }.
                                            if (data.IndexOf(":") >= 0)
                                            {
                                                if (data.IndexOf(":") != 14 && data.IndexOf(":") != 15)
                                                {
                                                    if (!data.Contains(":{"))
                                                        sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(data.Split(':')[1]) + "</td>");
                                                    else
                                                        sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(data.Substring(data.IndexOf(":") + 1)) + "</td>");
                                                }
                                                else
                                                    sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(data) + "</td>");
                                            }
                                            else if (data.IndexOf("}") >= 0)
                                                sb.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(data.Substring(data.IndexOf("}") + 1)) + "</td>");
                                            else
                                            {
                                                #region loop for merge cells of matched consecutive rows
                                                // For columns after the first, extends a vertical
                                                // run while the row colCountPdtBegining ahead has
                                                // the same column-1 value and the same value in this
                                                // column. colCountPdtBegining grows for each
                                                // matching row, while rowCountPdtBegining, the
                                                // rowspan written below, grows only when the run
                                                // starts on the first row or on a row whose column-1
                                                // value differs from the row before.
                                                while ((datacolcnt < dt.Rows.Count - 1 &&
                                                        dt.Rows.Count > datacolcnt + colCountPdtBegining &&
                                                        datarowcnt > 0 &&
                                                        dt.Rows[datacolcnt][1].ToString() ==
                                                        dt.Rows[datacolcnt + colCountPdtBegining][1].ToString() &&
                                                        dt.Rows[datacolcnt][datarowcnt].ToString() ==
                                                        dt.Rows[datacolcnt + colCountPdtBegining][datarowcnt].ToString()))
                                                {
                                                    if (datacolcnt == 0)
                                                        rowCountPdtBegining++;
                                                    else if (datacolcnt > 0 &&
                                                             dt.Rows[datacolcnt][1].ToString() != dt.Rows[datacolcnt - 1][1].ToString())
                                                        rowCountPdtBegining++;
                                                    colCountPdtBegining++;
                                                }
                                                #endregion

                                                // Skips the cell when the row above has the same
                                                // column-1 value and the same value here, because a
                                                // rowspan cell above covers it; the last row is not
                                                // skipped. Example: rows (P,5), (P,5), (Q,5) in
                                                // columns 1 and 2 give both columns rowspan 2 cells
                                                // on the first row, no cells on the second and plain
                                                // cells on the third.
                                                if (!(datacolcnt > 0 &&
                                                      datarowcnt > 0 &&
                                                      dt.Rows[datacolcnt][1].ToString() == dt.Rows[datacolcnt - 1][1].ToString() &&
                                                      data == dt.Rows[datacolcnt - 1][datarowcnt].ToString() && datacolcnt != dt.Rows.Count - 1))
                                                {
                                                    if (datacolcnt == dt.Rows.Count - 2)
                                                    {
                                                        rowCountPdtBegining = 1;
                                                        colCountPdtBegining = 1;
                                                    }
                                                    // Run found: writes the cell with its rowspan and
                                                    // resets both counters for the next run.
                                                    if (datarowcnt > 0 && rowCountPdtBegining > 1)
                                                    {
                                                        sb.Append("<td style='padding:5px' align=left rowspan= \"" +
                                                                    rowCountPdtBegining + "\" >" + HttpUtility.HtmlEncode(data) + "</td>");
                                                        rowCountPdtBegining = 1;
                                                        colCountPdtBegining = 1;
                                                    }
                                                    else if (datarowcnt == 0 && mstart != false && mmend > 1)
                                                    {
                                                        // The first-column group's merged cell is written
                                                        // once, on the group's first row; later rows of the
                                                        // group write nothing because mstart is now false.
                                                        sb.Append("<td style='padding:5px' align=left rowspan=" + rowspan + ">" + HttpUtility.HtmlEncode(data) + "</td>");
                                                        mstart = false;
                                                    }
                                                    else if (datarowcnt == 0 && mmend == 1)
                                                    {
                                                        // A single-row first-column group gets a plain cell;
                                                        // for cells that are not merged, column 1 is
                                                        // left-aligned and later columns are right-aligned.
                                                        sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(data) + "</td>");
                                                    }
                                                    else if (datarowcnt != 0)
                                                        if (datarowcnt > 1)
                                                            sb.Append("<td style='padding:5px' align=right>" + HttpUtility.HtmlEncode(data) + "</td>");
                                                        else
                                                            sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(data) + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                sb.Append("</tr>");
                            }
                            #endregion
                            sb.Append("</table>");
                            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                        }
                    }
                    else
                    {
                        // Rows present but only one column: the first cell is shown as a Data
                        // updated till label.
                        sb.Append(" <label>Data updated till " + HttpUtility.HtmlEncode(dt.Rows[0][0].ToString()) + "</label>");
                    }
            }

        }
        catch (Exception ex)
        {
            // On failure the HTML built so far is still returned, so callers get a partial table
            // instead of an exception.
            export.WriteToLog("LastThreeMonthAvgSaleAndStock.aspx.cs:In CreateExportString() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }        
        return sb.ToString();
    }

    /// <summary>
    /// Returns the text before the first underscore, so Q1_Sale gives Q1; a name with no
    /// underscore, or one that starts with an underscore, gives an empty string.
    /// </summary>
    public static string FirstString(string name)
    {
        int mm = name.IndexOf("_");
        if (mm > 0)
            return name.Substring(0, mm);
        else
            return "";
    }

    /// <summary>
    /// Relies on btnGo_Click having stored the data set in ViewState on an earlier postback.
    /// Without it, CreateExportString fails on the null data set, logs the error, and the file
    /// holds only the Generated on line.
    /// </summary>
    protected void btnExport_Click(object sender, ImageClickEventArgs e)
    {       
        try
        {
            string str = string.Empty;
            string FileType = string.Empty;            
            DataSet dsAvgSales = null;
            FileType = "xls";
            dsAvgSales = (DataSet)ViewState["dsAvgSales"];
            strCriteria = (String)ViewState["strCriteria"];

            // File name is the session UserName, a fixed report label and a 12-hour timestamp,
            // with an .xls extension although the content written is HTML markup.
            str = (string)Session["UserName"] + "_LastThreeMonthsAverageSaleReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileType;
            string Path = String.Empty;
            Path = Server.MapPath("ManualExcelsheet\\" + str);
            
            // Deletes an existing file of the same name so that AppendText below starts a new file
            // instead of adding to the old one.
            if(System.IO.File.Exists(Path))
            System.IO.File.Delete(Path);

            // Relative URL of the same file, used by the browser window opened below.
            str = "ManualExcelsheet/" + str;

            StringWriter sw1 = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw1);

            // Turns on the Generated on line and the criteria row for the exported copy only; the
            // field starts false again on the next request.
            IsHeader = true;
            
            string Table = CreateExportString("Last Three Months Average Sale Report", "", "", dsAvgSales, true, true);

            System.IO.StreamWriter file = System.IO.File.AppendText(Path);
            file.WriteLine(Table);
            file.Close();           
            // Session IsExcel must be set, because a missing value throws on ToString and ends the
            // export in the catch after the file is already written; only a true value hands the
            // path to genClass.SaveAsExcel.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                genClass.SaveAsExcel(Path);
            }
            
            string script1 = "<script language=JavaScript>window.open('" + str + "','LastThreeMonthsAverageSaleReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The startup script is registered once per response, under the key clientScript.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script1);
            }
        }
        catch(Exception ex)
        {
            export.WriteToLog("LastThreeMonthsAverageSale.aspx.cs:In btnExportToExcel_Click() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        
       
    }
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Rebinding replaces the brand items with the owned-only or the owned-plus-competition list,
    /// so earlier selections are lost.
    /// </summary>
    protected void chkOwnedBrand_CheckedChanged(object sender, EventArgs e)
    {
        GetBrandDetails();
    }
    private void GetBrandDetails()
    {
        string strSQLQuery = string.Empty;
        try
        {
            // Checked: brands that have rows in Sales. Unchecked: those brands plus the ones that
            // have rows in CompetitionSales, joined by UNION, which also drops duplicate pairs.
            if (chkOwnedBrand.Checked)
            {
                strSQLQuery = "select distinct BrandId,BrandAlias from PITEM,Sales where PITEM.ItemID = Sales.itemid order by BrandAlias";
            }
            else
            {
                strSQLQuery = "select distinct BrandId,BrandAlias from PITEM,Sales where PITEM.ItemID = Sales.itemid union select distinct BrandId,BrandAlias from PITEMCompetition,CompetitionSales where PITEMCompetition.ItemID = CompetitionSales.itemid order by BrandAlias";
            }
            DataSet ds = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strSQLQuery);
            // Each item's value is the BrandId, which btnGo_Click collects into the brand
            // parameter.
            lstBrand.DataSource = ds;
            lstBrand.DataTextField = "BrandAlias";
            lstBrand.DataValueField = "BrandId";
            lstBrand.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("LastThreeMonthAvgSaleAndStock.aspx.cs:In GetBrandDetails() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
}
