using System;
using System.IO;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.Web.Script.Serialization;
using System.Collections;
using System.Web.Services;

/// <summary>
/// ASP.NET creates a new page instance for each request, so instance fields do not survive
/// postbacks or page-method calls. Everything shared between steps is kept in Session or ViewState,
/// and IRequiresSessionState gives the page read-write session access.
/// </summary>
public class CustomerLinkAuto : System.Web.UI.Page, IRequiresSessionState
{
    protected ScriptManager ScriptManager1;
    protected TextBox txtDistributorName;
    protected AjaxControlToolkit.AutoCompleteExtender aceDistributor;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected HiddenField hdfDistributorid;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedFrom;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedTo;
    protected Button btnGo;
    protected ImageButton ImageButton1;
    protected Label lblErrorMsg;
    protected Label lblTable;
    protected Label Label1;
    protected Button btnVerify;
    protected System.Web.UI.HtmlControls.HtmlForm frmCustLinkAuto;

    /// <summary>
    /// Helper whose SaveAsExcel receives the exported file path when the session flag IsExcel is
    /// true.
    /// </summary>
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Used here only for WriteToLog, which every catch block calls with the innermost exception
    /// message.
    /// </summary>
    private Export export = new Export();

    private string strUserId = string.Empty;
    private string strExportExcel = string.Empty;
    private string strQuery = string.Empty;
    private string strExecStatement = string.Empty;
    private string strFromDate = string.Empty;
    private string strToDate = string.Empty;
    /// <summary>
    /// Filter summary built from the HTML-encoded user input on each search. It is saved to
    /// ViewState so the export on a later postback can repeat it above the grid.
    /// </summary>
    private string strCriteria = string.Empty;
    private string connectionString = string.Empty;
    /// <summary>
    /// Filled from the settings row in Page_Load and from Session["selsalixPartyColor"] in
    /// CreateCustLogDetails.
    /// </summary>
    private string strzylemPartyColor = string.Empty;
    /// <summary>
    /// Typed access to the request's profile object, cast from Context.Profile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    /// <summary>
    /// Typed access to the application instance, cast from Context.ApplicationInstance.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Page_Load and btnGo_Click each assign a new connection here, and each closes it only if it
    /// is still open.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// False unless btnExportToExcel_Click sets it. The on-screen grid therefore has no "Generated
    /// on" line or criteria row, while the exported file has both.
    /// </summary>
    bool IsHeader;
    /// <summary>
    /// Set to true after a successful search and copied into Session["checkFirsttime"].
    /// CreateCustLogDetails reads and clears the session copy, not this field.
    /// </summary>
    bool checkFirsttime;

    /// <summary>
    /// Runs on every request, but only the first GET seeds the dates and settings. On postbacks the
    /// text boxes keep their posted values.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string fromdate, todate;
        DateTime dt = DateTime.Now;
        // Both strings use the dd-MMM-yyyy pattern. Only fromdate is reused, for its
        // month-and-year part.
        fromdate = dt.ToString("dd-MMM-yyyy");
        todate = DateTime.Now.ToString("dd-MMM-yyyy");

        if (!Page.IsPostBack)
        {
            // Requires a UserId in session. If the key is absent, calling ToString on the null
            // value throws and the page fails to load.
            strUserId = Session["UserId"].ToString();
            conn = new OdbcConnection(connectionString);
            conn.Open();
            // Optional setting that gives how many days back the default date range should reach.
            OdbcCommand oCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LastNDaysOfCustomerAutoLink'", conn);
            object dbscale = oCmd.ExecuteScalar();
            // ExecuteScalar returns null when no row matches and DBNull when the column is NULL.
            // Both cases fall through to the month-start default.
            if (dbscale != null && dbscale != DBNull.Value)
            {
                // The value must parse as an integer, otherwise int.Parse throws. The same number
                // is kept in Session["NDays"].
                getLastNDays(int.Parse(dbscale.ToString().Trim()));
                Session["NDays"] = int.Parse(dbscale.ToString().Trim());
            }
            else
            {
                // "dd-MMM-yyyy".Substring(3, 8) skips the day and the dash and keeps "MMM-yyyy",
                // so prefixing "01-" gives the first day of the current month. The to date is
                // today.
                txtFromDate.Text = "01-" + fromdate.Substring(3, 8);
                txtToDate.Text = todate;
            }


            // Reads the party colour setting. It is stored in session only when it is non-null and
            // non-DBNull.
            OdbcCommand clrCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'selsalixPartyColor'", conn);
            object dbclr = clrCmd.ExecuteScalar();
            if (dbclr != null && dbclr != DBNull.Value)
            {
                strzylemPartyColor = string.Empty;
                strzylemPartyColor = dbclr.ToString().Trim();
                Session["selsalixPartyColor"] = strzylemPartyColor;
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Verify and export stay hidden until a search returns rows.
            btnVerify.Visible = false;
            ImageButton1.Visible = false;
            // Clears the context key the distributor autocomplete extender sends with its lookups.
            this.aceDistributor.ContextKey = "";
        }
    }

    /// <summary>
    /// Validates the filters and runs the suggestion procedure. It stores the DataSet, the criteria
    /// text and a fresh selection table for the later page methods and export, then renders the
    /// grid into lblTable.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        DataTable dtSelected = new DataTable();
        try
        {
            strUserId = Session["UserId"].ToString();
            lblErrorMsg.Text = string.Empty;
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;
            string strItemID = string.Empty, strCatId = string.Empty, strProductID = string.Empty, ProdCatMapping = string.Empty;
            lblTable.Text = string.Empty;

            // A distributor is used only when both the typed name and the hidden id are set.
            // Otherwise the id is forced to "0" and the criteria read "All".
            if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
            {
                strCriteria = strCriteria + "Distributor Name:" + HttpUtility.HtmlEncode(txtDistributorName.Text) + ", ";
            }
            else
            {
                strCriteria += "Distributor Name: All, ";
                hdfDistributorid.Value = "0";
            }
            if (txtFromDate.Text != "")
            {
                strCriteria = strCriteria + " From Date: " + HttpUtility.HtmlEncode(strFromDate) + ", ";
            }
            else
            {
                // If both dates are empty, the to-date message assigned below replaces this one,
                // so only one error shows.
                lblErrorMsg.Text = "From date is required \r\n";
            }
            if (txtToDate.Text != "")
            {
                strCriteria = strCriteria + "To Date: " + HttpUtility.HtmlEncode(strToDate);
            }
            else
            {
                lblErrorMsg.Text = "To date is required ";
            }

            // The procedure runs only when neither date check wrote an error.
            if (string.IsNullOrEmpty(lblErrorMsg.Text))
            {
                // ODBC binds "?" placeholders by position. The parameter names below are ignored,
                // and only the order of the four AddWithValue calls matters.
                strExecStatement = "set quoted_identifier off exec prRetailerLinkingSuggestion ?,?,?,?";
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);


                DataSet dsExport = new DataSet();
                OdbcDataAdapter cmd = new OdbcDataAdapter(strExecStatement, conn);
                // Order must match the procedure's parameter list: user id, distributor id, from
                // date, to date. The dates are passed as the dd-MMM-yyyy text from the boxes.
                cmd.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                cmd.SelectCommand.Parameters.AddWithValue("@DistributorId", hdfDistributorid.Value);
                cmd.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                cmd.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                // A timeout of 0 lets the command run without a time limit.
                cmd.SelectCommand.CommandTimeout = 0;
                // Fill opens the closed connection itself and closes it again when it is done.
                cmd.Fill(dsExport);
                // Assumes the procedure returns at least one result set. If Tables is empty, the
                // index throws and the catch only logs it.
                if (dsExport.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }
                else if (dsExport != null)
                {
                    if (dsExport.Tables.Count > 0 && dsExport.Tables[0].Rows.Count > 0)
                    {
                        // Marks that the next CreateCustLogDetails call should add to the
                        // selection table without first deleting a matching row.
                        this.checkFirsttime = true;
                        Session["checkFirsttime"] = this.checkFirsttime;

                        // Clone copies only the columns, so the selection table starts empty with
                        // exactly the schema of table 0. Rows copied into it later from table 0
                        // therefore fit.
                        dtSelected = dsExport.Tables[0].Clone();
                        Session["dtOneToOneLinkCust"] = dtSelected;

                        // Table 0 is not drawn, because CreateExportString starts at index 1.
                        // Table 0 is only searched later by CustomerLogDetails.
                        strExportExcel = CreateExportString("Auto Customer link", "", strCriteria, dsExport, true, true);

                        lblTable.Text = strExportExcel;
                        btnVerify.Visible = true;
                        ImageButton1.Visible = true;
                    }
                    else
                    {
                        btnVerify.Visible = false;
                        lblErrorMsg.Text = "Error While Generating Report";
                    }

                }
                else
                {
                    lblErrorMsg.Text = "Error While Generating Report";
                }

                // Stored even when no rows were found, so a later export or page method sees the
                // latest search.
                Session["dsCustomerLinkAuto"] = dsExport;
                ViewState["Criteria"] = strCriteria;

            }

        }
        catch (Exception ex)
        {
            // Errors are only logged. The user sees no message, and lblTable keeps the empty text
            // set above.
            export.WriteToLog("CustomerLinkAuto : btnGo_Click", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            // Runs on success and on failure, closing the connection only if Fill left it open.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from session data with IsHeader on, writes it to a file named after the
    /// user and time, and opens that file in a new browser window. Nothing happens if no search has
    /// stored a DataSet.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strFileFormat = string.Empty;
        string strFilePath = string.Empty;
        string strWC = string.Empty;
        string strExportExcel = string.Empty;
        string strWC_Display = string.Empty;
        DataSet dsExp = null;

        try
        {
            // Criteria saved by the last search. It is null if none ran, and concatenating null
            // adds nothing to the header.
            strCriteria = (string)this.ViewState["Criteria"];
            strFileFormat = "xls";
            dsExp = (DataSet)Session["dsCustomerLinkAuto"];

            if (dsExp != null)
            {

                // Produces UserName_AutoCustomerLink_yyyyMMMddhhmmss.xls, where hh is the 12-hour
                // clock. Two exports in the same second by the same user map to the same file.
                strFileName = Session["UserName"] + "_AutoCustomerLink_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileFormat;
                strFilePath = string.Empty;
                // MapPath resolves the bare file name relative to the page's folder, so the file
                // is later reachable at the same relative URL.
                strFilePath = Server.MapPath(strFileName);

                // Removing an existing file makes the AppendText below write a file holding only
                // this export.
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }

                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // Turns on the "Generated on" line and the criteria row for this rendering only,
                // since the field lives only for this request.
                IsHeader = true;

                if (dsExp.Tables.Count > 0)
                {
                    strExportExcel = CreateExportString("Auto Customer Link", "", strCriteria, dsExp, true, true);
                }

                StreamWriter tran;
                tran = File.AppendText(strFilePath);
                tran.WriteLine(strExportExcel);
                tran.Close();

                // Requires an IsExcel value in session that Convert.ToBoolean can parse, otherwise
                // the catch logs the failure and no window opens.
                bool bExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (bExcel)
                {
                    genClass.SaveAsExcel(strFilePath);
                }

                // Opens the file by its relative name in a window named AutoCustomerLink.
                string strScript = "<script language=JavaScript>window.open('" + strFileName +
                                    "','AutoCustomerLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The "clientScript" key is registered at most once per response.
                if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("CustomerLinkAuto : btnExportToExcel_Click", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Sets the date boxes to a window of NDays ending today. For example, NDays = 30 gives a from
    /// date 30 days before today and a to date of today.
    /// </summary>
    public void getLastNDays(int NDays)
    {
        DateTime dtToday = DateTime.Today;
        TimeSpan tDays = new TimeSpan(NDays, 00, 00, 00);
        DateTime fromdate = dtToday.Subtract(tDays);
        txtFromDate.Text = fromdate.ToString("dd-MMM-yyyy");
        txtToDate.Text = dtToday.ToString("dd-MMM-yyyy");
    }
    /// <summary>
    /// Renders the tables of oDS from index 1 onward as HTML. Only tables with at least one row and
    /// more than one column are drawn. Column names of the form Prefix_Suffix become a two-row
    /// header: one cell for each run of equal prefixes, then the suffixes. Rendering errors are
    /// logged, and whatever was built so far is returned.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList alControlorPage = new ArrayList();
        ArrayList alArr_Map = new ArrayList();

        StringBuilder sb = null;
        string strName = "";
        // Breadcrumbs in session that name the function and the step reached.
        Context.Session["ErrorLocation"] = "CustomerLinkAuto , Export_Master_CustomerLinkAuto Function";
        Context.Session["ErrorPosition"] = "Export_Master_CustomerLinkAuto, Begin";

        string strChk = ""; string strChk1 = string.Empty; string prod_att = string.Empty;
        int count_hd = 0; int hd1_flag = 0;
        int count = 1;
        int m = 1;

        DataTable dsTable = new DataTable();

        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();

            if (IsHeader)
            {
                sb.Append("Generated on " + DateTime.Now.ToString());
            }

            // Starts at 1, so table 0 is never drawn here.
            for (int nLoop = 1; nLoop < oDS.Tables.Count; nLoop++)
            {
                // Separates each table from anything already in the builder.
                if (sb.Length > 0)
                    sb.Append("<br/>");


                dsTable = oDS.Tables[nLoop];
                if (dsTable.Rows.Count > 0 && dsTable.Columns.Count > 1)
                {
                    // Collects each underscore column's prefix and full name into two lists while
                    // scanning the columns.
                    for (int i1 = 0; i1 <= dsTable.Columns.Count - 1; i1++)
                    {
                        string m_Col_Name1;

                        m_Col_Name1 = dsTable.Columns[i1].ColumnName.ToString();

                        if (m_Col_Name1.Contains("_") == true)
                        {
                            bool flag;
                            bool flag1;

                            flag = true;
                            flag1 = true;
                            // Text before the first underscore, or an empty string when the
                            // underscore is at index 0.
                            string m_S_Name = FirstString(m_Col_Name1);
                            string m_S_Name1 = m_Col_Name1;

                            if (alControlorPage.Count > 0)
                            {
                                for (int i2 = 0; i2 < alControlorPage.Count; i2++)
                                {
                                    string stritem1 = (string)alControlorPage[i2];
                                    if (stritem1 == m_S_Name)
                                    {
                                        flag = false;
                                    }
                                    else
                                    {
                                        flag = true;
                                    }
                                }

                                if (flag == true)
                                {
                                    alControlorPage.Add(m_S_Name);
                                }
                            }
                            else if (alControlorPage.Count == 0)
                            {
                                alControlorPage.Add(m_S_Name);
                            }
                            if (alArr_Map.Count > 0)
                            {
                                for (int i2 = 0; i2 < alArr_Map.Count; i2++)
                                {
                                    string stritem1 = (string)alArr_Map[i2];

                                    if (stritem1 == m_S_Name1)
                                    {
                                        flag1 = false;
                                    }
                                    else
                                    {
                                        flag1 = true;
                                    }
                                }

                                if (flag1 == true)
                                {
                                    alArr_Map.Add(m_S_Name1);
                                }
                            }
                            else if (alArr_Map.Count == 0)
                            {
                                alArr_Map.Add(m_S_Name1);
                            }
                        }
                    }
                    if (oDS.Tables.Count > 0)
                    {
                        Context.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                        if (IsHeader)
                        {
                            // The criteria row spans every column of the current table.
                            sb.Append("<table class='table'><table>");
                            sb.Append("<tr><td colspan=" + dsTable.Columns.Count + " style='color: #003ce7;'> " + Criteria + "");
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                        }
                        int p = dsTable.Columns.Count;
                        if (isColumnHeader)
                        {
                            sb.Append("<table id='tblCustLink' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int l = 0; l < dsTable.Columns.Count; l++)
                            {
                                strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                                // A column without an underscore spans both header rows with its
                                // full name.
                                if (strName.IndexOf("_") == -1)
                                {
                                    sb.Append("<td style='padding:5px' rowspan = 2>" + strName + "</td>  ");
                                }
                                else
                                {
                                    if (l < dsTable.Columns.Count - 1)
                                        strChk1 = dsTable.Columns[l + 1].ColumnName.ToString().Trim();
                                    else
                                        strChk1 = "_";
                                    if (count_hd == 0 && strName.IndexOf("_") > 0)
                                        strChk = strName.Substring(0, strName.IndexOf("_"));
                                    if (strChk1.IndexOf("_") == -1)
                                    {
                                        hd1_flag = 1;
                                        count_hd++;
                                    }
                                    else if (strChk1.Substring(0, strChk1.IndexOf("_")) == strChk)
                                    {
                                        count_hd++;
                                    }
                                    else
                                    {
                                        count_hd++;
                                        hd1_flag = 1;
                                    }
                                    if (hd1_flag == 1)
                                    {
                                        sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + count_hd + "> " + strChk + "</td>  ");
                                        count_hd = 0;
                                        hd1_flag = 0;
                                    }
                                }
                            }
                            sb.Append("</tr>");
                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            // The second header row holds only columns 0, 1 and those above 4.
                            // Columns 2 to 4 get no cell here because the body folds them into the
                            // column 1 cell.
                            for (int l = 0; l < dsTable.Columns.Count; l++)
                            {
                                if (l == 0)
                                {
                                    strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                                    // IndexOf returns -1 when there is no underscore, and -1 + 1 =
                                    // 0 keeps the whole name.
                                    sb.Append("<td  style='padding:5px'> " + strName.Substring(strName.IndexOf("_") + 1) + "</td>  ");
                                }
                                else if (l == 1)
                                {
                                    strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                                    sb.Append("<td  style='padding:5px'> " + strName.Substring(strName.IndexOf("_") + 1) + "</td>  ");
                                }
                                else if (l > 4)
                                {
                                    strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                                    // Columns from index 5 up are written but hidden with
                                    // Display:None, so client script can still read their values.
                                    sb.Append("<td  style='padding:5px;Display:None'> " + strName.Substring(strName.IndexOf("_") + 1) + "</td>  ");
                                }
                            }
                            sb.Append("</tr>");
                        }

                        string strZeroColumnValue= string.Empty;
                        string strColumnValue= string.Empty;


                        for (int j = 0; j <= dsTable.Rows.Count - 1; j++)
                        {
                            bool Flag = false;
                            sb.Append("<tr class='TableCell'>");
                            for (int k = 0; k <= dsTable.Columns.Count - 1; k++)
                            {
                                string m_Col_Name;

                                m_Col_Name = dsTable.Columns[k].ColumnName;
                                string m_Col_Name_Value = dsTable.Rows[j][k].ToString();
                                if (!Flag)
                                {
                                    string ItemValue = dsTable.Rows[j][k].ToString();

                                    // Cells are written only when both isSrno and isColumnHeader
                                    // are true, otherwise each row comes out as an empty tr.
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // A value containing a colon always gets a plain cell,
                                            // whatever its column. If the first colon is at index
                                            // 14 or 15, the whole value is shown. Otherwise, a
                                            // value containing ":{" shows only the text after its
                                            // first colon, and any other value is shown whole.
                                            if (ItemValue.IndexOf(":") >= 0)
                                            {
                                                if (ItemValue.IndexOf(":") != 14 && ItemValue.IndexOf(":") != 15)
                                                {
                                                    if (!(ItemValue.Contains(":{")))
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(ItemValue.Substring(ItemValue.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td  style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // A value with no colon but a "}" shows only the
                                                // text after the first "}". The continue skips the
                                                // column-specific layout for that column.
                                                if (ItemValue.IndexOf("}") >= 0)
                                                {
                                                    sb.Append("<td align='left'  style='padding:5px'>" + HttpUtility.HtmlEncode(ItemValue.Substring(ItemValue.IndexOf("}") + 1)) + "</td>");
                                                    continue;
                                                }

                                                // Looks ahead while row j + count has the same
                                                // column 1 value and the same column k value as row
                                                // j, advancing count each time. m grows only when j
                                                // is the first row or when row j's column 1 value
                                                // differs from the row before it.
                                                while (j < dsTable.Rows.Count - 1 && dsTable.Rows.Count > j + count && k > 0 && dsTable.Rows[j][1].ToString() == dsTable.Rows[j + count][1].ToString() && dsTable.Rows[j][k].ToString() == dsTable.Rows[j + count][k].ToString())
                                                {
                                                    if (j == 0)
                                                    {
                                                        m++;
                                                    }
                                                    else if (j > 0 && dsTable.Rows[j][1].ToString() != dsTable.Rows[j - 1][1].ToString())
                                                    {
                                                        m++;
                                                    }
                                                    count++;
                                                }

                                                // When that look-ahead raised m above 1, the cell is
                                                // written plain, even for column 1, and both
                                                // counters return to 1.
                                                if (k > 0 && m > 1)
                                                {
                                                    sb.Append("<td style='padding:5px' align='left' rowspan= '1'>" + HttpUtility.HtmlEncode(ItemValue) + "</td>");
                                                    m = 1;
                                                    count = 1;
                                                }
                                                else if (k == 0)
                                                {
                                                    sb.Append("<td style='padding:5px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td>");
                                                }
                                                else if (k == 1)
                                                {
                                                    sb.Append("<td onclick='GetCustomerLogDetails(\"" + dsTable.Rows[j][5].ToString() + "\",\"" + dsTable.Rows[j][6].ToString() + "\")' style='padding:5px' align='left'>" +
                                                        "<table id='tblMain'><tr><td style='padding:5px;font-weight:bold;font-size:16px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr>");
                                                    // k is advanced inside the loop, so the values are
                                                    // read in the order 4, 2, 3. The loop's own
                                                    // increment then resumes at column 5, which means
                                                    // columns 2 to 4 never get cells of their own.
                                                    k++;
                                                    ItemValue = dsTable.Rows[j][4].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'>" + HttpUtility.HtmlEncode(ItemValue) + "</span></td></tr>");
                                                    ItemValue = dsTable.Rows[j][k].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr>");
                                                    k++;
                                                    ItemValue = dsTable.Rows[j][k].ToString();
                                                    sb.Append("<tr><td style='padding:5px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr></table></td>");
                                                    k++;
                                                }
                                                else if (k > 4)
                                                {
                                                    // Matches the hidden header cells for columns 5 and
                                                    // up, so body and header line up.
                                                    sb.Append("<td style='padding:5px;Display:None' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");
                        }
                        sb.Append("</table>");
                        Context.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // On an error the partial HTML built so far is still returned below.
            export.WriteToLog("CustomerLinkAuto.aspx.cs" + ":In Export_Master_Report() Function", (exc.InnerException ?? exc).Message.ToString());
        }
        return sb.ToString();
    }
    /// <summary>
    /// Returns the text before the first underscore. "Customer Log_CustomerCode" gives "Customer
    /// Log". A name with no underscore, or one that starts with an underscore, gives "".
    /// </summary>
    public static string FirstString(string name)
    {
        int length = name.Length;

        int m = name.IndexOf("_");
        if (m > 0)
        {
            return name.Substring(0, m);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Page method called from client script. It finds the rows of search table 0 for one
    /// distributor id and customer code and returns them as HTML radio-button choices. It returns
    /// an empty string on any failure, including no stored search or no matching row.
    /// </summary>
    [WebMethod]
    public static string CustomerLogDetails(string distId, string custCode)
    {
        DataTable dsTable = new DataTable();
        DataTable dtSelected = new DataTable();

        DataSet oDS = (DataSet)System.Web.HttpContext.Current.Session["dsCustomerLinkAuto"];
        // A throwaway page instance, used only so the static method can call the instance method
        // CreateCustLogDetails.
        CustomerLinkAuto cla = new CustomerLinkAuto();  

        try
        {
            dsTable = oDS.Tables[0];
            dtSelected = dsTable.Clone();

            DataRow[] foundRows;
            // Both values are compared as quoted strings against the two Customer Log columns of
            // table 0.
            foundRows = dsTable.Select("[Customer Log_DistributorID] = '" + distId + "' And [Customer Log_CustomerCode] = '" + custCode + "'");
            // CopyToDataTable throws when no rows match. The catch turns that into an empty
            // result.
            dtSelected = foundRows.CopyToDataTable();

            string strExportExcel = cla.CreateCustLogDetails("Customer log", "", "", dtSelected, true, true, distId, custCode);

            return strExportExcel;
        }
        catch (Exception ex)
        {
            return "";
        }

    }

    /// <summary>
    /// Renders one table of candidate rows as radio buttons plus a text block per row. Rendering
    /// the first row also writes it into Session["dtOneToOneLinkCust"] as the current choice for
    /// strDistId and strcustcode. The table needs at least 18 columns, because each radio value
    /// reads columns 0 to 17.
    /// </summary>
    public string CreateCustLogDetails(string ReportTitle, string WC, string Criteria, DataTable oDS, bool isColumnHeader, bool isSrno,string strDistId,string strcustcode)
    {
        ArrayList alControlorPage = new ArrayList();
        ArrayList alArr_Map = new ArrayList();

        StringBuilder sb = null;
        string strName = "";
        Context.Session["ErrorLocation"] = "CustomerLog , CreateCustLogDetails Function";
        Context.Session["ErrorPosition"] = "CreateCustLogDetails, Begin";

        string strChk = ""; string strChk1 = string.Empty; string prod_att = string.Empty;
        int count_hd = 0; int hd1_flag = 0;
        int count = 1;
        int m = 1;

        DataTable dsTable = new DataTable();

        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();

            if (sb.Length > 0)
                sb.Append("<br/>");


            dsTable = oDS;
            // Empty tables and one-column tables produce an empty string.
            if (dsTable.Rows.Count > 0 && dsTable.Columns.Count > 1)
            {
                Context.Session["ErrorPosition"] = "CreateCustLogDetails Function, After StringBuilder Object";

                int p = dsTable.Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // Only columns 0 and 1 are scanned for the group header. A group cell appears
                    // only if one of them is followed by a column with another prefix or with no
                    // underscore.
                    for (int l = 0; l < 2; l++)
                    {
                        strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                        if (strName.IndexOf("_") == -1)
                        {
                            sb.Append("<td style='padding:5px' rowspan = 2>" + strName + "</td>  ");
                        }
                        else
                        {
                            if (l < dsTable.Columns.Count - 1)
                                strChk1 = dsTable.Columns[l + 1].ColumnName.ToString().Trim();
                            else
                                strChk1 = "_";
                            if (count_hd == 0 && strName.IndexOf("_") > 0)
                                strChk = strName.Substring(0, strName.IndexOf("_"));
                            if (strChk1.IndexOf("_") == -1)
                            {
                                hd1_flag = 1;
                                count_hd++;
                            }
                            else if (strChk1.Substring(0, strChk1.IndexOf("_")) == strChk)
                            {
                                count_hd++;
                            }
                            else
                            {
                                count_hd++;
                                hd1_flag = 1;
                            }
                            if (hd1_flag == 1)
                            {
                                sb.Append("<td  style='padding:5px' align='center' colspan = " + count_hd + "> " + strChk + "</td>  ");
                                count_hd = 0;
                                hd1_flag = 0;
                            }
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                    // Second header row: a blank cell above the radio column and the suffix of
                    // column 2's name above the text blocks.
                    for (int l = 0; l < 3; l++)
                    {
                        if (l == 0)
                        {
                            strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> </td>  ");
                        }
                        if (l == 2)
                        {
                            strName = dsTable.Columns[l].ColumnName.ToString().Trim();
                            sb.Append("<td  style='padding:5px'> " + strName.Substring(strName.IndexOf("_") + 1) + "</td>  ");
                        }
                    }
                    sb.Append("</tr>");
                }

                string strZeroColumnValue = string.Empty;
                string strColumnValue = string.Empty;

                for (int j = 0; j <= dsTable.Rows.Count - 1; j++)
                {
                    bool Flag = false;

                    // Reloads the party colour that Page_Load stored, because this instance's
                    // field starts empty.
                    if (Session["selsalixPartyColor"] != null)
                    {
                        strzylemPartyColor = Session["selsalixPartyColor"].ToString();
                    }

                    // Gives each row the id row0, row1 and so on, in table order.
                    sb.Append("<tr id='row" + j + "' class='TableCell'>");
                    for (int k = 0; k <= dsTable.Columns.Count - 1; k++)
                    {
                        string m_Col_Name;

                        m_Col_Name = dsTable.Columns[k].ColumnName;
                        string m_Col_Name_Value = dsTable.Rows[j][k].ToString();
                        if (!Flag)
                        {
                            string ItemValue = dsTable.Rows[j][k].ToString();

                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // The same look-ahead over equal column 1 and column k values
                                    // as in CreateExportString.
                                    while (j < dsTable.Rows.Count - 1 && dsTable.Rows.Count > j + count && k > 0 && dsTable.Rows[j][1].ToString() == dsTable.Rows[j + count][1].ToString() && dsTable.Rows[j][k].ToString() == dsTable.Rows[j + count][k].ToString())
                                    {
                                        if (j == 0)
                                        {
                                            m++;
                                        }
                                        else if (j > 0 && dsTable.Rows[j][1].ToString() != dsTable.Rows[j - 1][1].ToString())
                                        {
                                            m++;
                                        }
                                        count++;
                                    }

                                    // The first row's radio is pre-checked, so the first candidate
                                    // is the default choice.
                                    if (j == 0 && k == 0)
                                    {

                                        // The radio value is a JSON object of columns 0 to 17
                                        // under fixed keys, each JavaScript-string-encoded, in the
                                        // order LinkedCustomerVerify takes its parameters. The
                                        // client handler handleClick receives the radio element
                                        // itself.
                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='CustLogParty' onclick='handleClick(this);' " +
                                            "value= '{ \"distid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][0].ToString()) + "\"," +
                                            "\"custcode\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][1].ToString()) + "\"," +
                                            "\"zylempartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][2].ToString()) + "\"," +
                                            "\"logpartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][3].ToString()) + "\"," +
                                            "\"logpartyaddress\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][4].ToString()) + "\"," +
                                            "\"loglictype\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][5].ToString()) + "\"," +
                                            "\"loglicno\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][6].ToString()) + "\"," +
                                            "\"logfromdate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][7].ToString()) + "\"," +
                                            "\"logtodate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][8].ToString()) + "\"," +
                                            "\"logtargetid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][9].ToString()) + "\"," +
                                            "\"linkdistributor\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][10].ToString()) + "\"," +
                                            "\"linkdistid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][11].ToString()) + "\"," +
                                            "\"linkcustcode\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][12].ToString()) + "\"," +
                                            "\"linkpartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][13].ToString()) + "\"," +
                                            "\"linkpartyaddress\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][14].ToString()) + "\"," +
                                            "\"linkInsertdate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][15].ToString()) + "\"," +
                                            "\"linksrno\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][16].ToString()) + "\"," +
                                            "\"matchpercentage\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][17].ToString()) + "\" }' checked></td>");

                                        // Selection table created empty by btnGo_Click with the
                                        // schema of table 0. The rows here come from table 0, so
                                        // their ItemArray fits.
                                        DataTable dt = (DataTable)Session["dtOneToOneLinkCust"];
                                        // After a new search, the table is known to be empty, so
                                        // row 0 is added directly and the flag is cleared for
                                        // later calls.
                                        if (Convert.ToBoolean(Session["checkFirsttime"].ToString()) == true)
                                        {
                                            DataRow dr = dt.NewRow();
                                            dr.ItemArray = dsTable.Rows[j].ItemArray;
                                            dt.Rows.Add(dr);
                                            dt.AcceptChanges();

                                            Session["dtOneToOneLinkCust"] = dt;
                                            Session["checkFirsttime"] = false;
                                        }
                                        else
                                        {
                                            // Later calls first remove any row already held for
                                            // this distributor and customer code. Each pair
                                            // therefore keeps at most one selected row.
                                            DataRow[] rows;
                                            rows = dt.Select("[Customer Log_DistributorID] = '" + strDistId + "' And [Customer Log_CustomerCode] = '" + strcustcode + "'");
                                            foreach (DataRow row in rows)
                                                row.Delete();

                                            // Delete only marks rows as deleted. AcceptChanges
                                            // removes them before the new row is added.
                                            dt.AcceptChanges();

                                            DataRow dr = dt.NewRow();
                                            dr.ItemArray = dsTable.Rows[j].ItemArray;
                                            dt.Rows.Add(dr);
                                            dt.AcceptChanges();

                                            Session["dtOneToOneLinkCust"] = dt;
                                        }
                                    }
                                    else if (j > 0 && k == 0)
                                    {
                                        sb.Append("<td style='padding:5px' align='left'><input class='big' type='radio' name='CustLogParty' onclick='handleClick(this);' " +
                                               "value= '{ \"distid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][0].ToString()) + "\"," +
                                               "\"custcode\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][1].ToString()) + "\"," +
                                               "\"zylempartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][2].ToString()) + "\"," +
                                               "\"logpartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][3].ToString()) + "\"," +
                                               "\"logpartyaddress\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][4].ToString()) + "\"," +
                                               "\"loglictype\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][5].ToString()) + "\"," +
                                               "\"loglicno\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][6].ToString()) + "\"," +
                                               "\"logfromdate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][7].ToString()) + "\"," +
                                               "\"logtodate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][8].ToString()) + "\"," +
                                               "\"logtargetid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][9].ToString()) + "\"," +
                                               "\"linkdistributor\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][10].ToString()) + "\"," +
                                               "\"linkdistid\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][11].ToString()) + "\"," +
                                               "\"linkcustcode\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][12].ToString()) + "\"," +
                                               "\"linkpartyname\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][13].ToString()) + "\"," +
                                               "\"linkpartyaddress\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][14].ToString()) + "\"," +
                                               "\"linkInsertdate\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][15].ToString()) + "\"," +
                                               "\"linksrno\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][16].ToString()) + "\"," +
                                               "\"matchpercentage\":\"" + HttpUtility.JavaScriptStringEncode(dsTable.Rows[j][17].ToString()) + "\" }' ></td>");

                                    }

                                    // Builds the text block for the row and moves k forward
                                    // itself. It shows column 2 in bold, column 3 in blue, column
                                    // 10, column 4, then columns 5 and 6 on one line and columns 7
                                    // and 8 on another.
                                    if (k == 1)
                                    {
                                        ItemValue = dsTable.Rows[j][2].ToString();
                                        k = 2;
                                        sb.Append("<td style='padding:2px' align='left'><table id='tblMain'><tr><td style='padding:2px;font-weight:bold;font-size:16px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr>");
                                        k++;
                                        ItemValue = dsTable.Rows[j][k].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-weight:bold;font-size:14px;color:#007eff' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr>");
                                        // Column 10 is read by index without moving k, so the
                                        // sequence continues at column 4.
                                        ItemValue = dsTable.Rows[j][10].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-size:12px;color:#8b0000' align='left'><span style='font-weight:bold'>" + HttpUtility.HtmlEncode(ItemValue) + "</span></td></tr>");
                                        k++;
                                        ItemValue = dsTable.Rows[j][k].ToString();
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr>");

                                        k++;
                                        ItemValue = dsTable.Rows[j][k].ToString();
                                        k++;
                                        strColumnValue = dsTable.Rows[j][k].ToString();
                                        // The six non-breaking spaces keep the two values apart on
                                        // one line.
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(ItemValue) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + HttpUtility.HtmlEncode(strColumnValue) + "</td></tr>");

                                        k++;
                                        strZeroColumnValue = dsTable.Rows[j][k].ToString();
                                        k++;
                                        ItemValue = dsTable.Rows[j][k].ToString();
                                        // After this k is 8, and the loop's increment moves it to
                                        // 9. Columns 9 and up get no cell of their own and appear
                                        // only inside the radio value.
                                        sb.Append("<tr><td style='padding:2px;font-size:12px' align='left'>" + HttpUtility.HtmlEncode(strZeroColumnValue) + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + HttpUtility.HtmlEncode(ItemValue) + "</td></tr></table></td>");
                                    }
                                }                       
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                // Closes the single table opened when isColumnHeader is true.
                sb.Append("</table>");
                Context.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception exc)
        {
            export.WriteToLog("CustomerLinkAuto.aspx.cs" + ":In Export_Master_Report() Function", (exc.InnerException ?? exc).Message.ToString());
        }
        return sb.ToString();
    }


    /// <summary>
    /// Page method that records the candidate the user picked. It removes any selected row for
    /// distid and custcode from Session["dtOneToOneLinkCust"], adds the 18 values as a new row, and
    /// returns an empty string whether it succeeds or fails.
    /// </summary>
    [WebMethod]
    public static string LinkedCustomerVerify(string distid, string custcode, string zylempartyname, string logpartyname, string logpartyaddress, string loglictype, string loglicno, string logfromdate, string logtodate,
                string logtargetid, string linkdistributor, string linkdistid, string linkcustcode, string linkpartyname, string linkpartyaddress, string linkInsertdate, string linksrno, string matchpercentage)
    {
        string sResult = string.Empty;
        try
        {
            // Fails, returning "", if no search has created the selection table in this session.
            DataTable oDS = (DataTable)System.Web.HttpContext.Current.Session["dtOneToOneLinkCust"];
            DataRow[] rows;
            rows = oDS.Select("[Customer Log_DistributorID] = '" + distid + "' And [Customer Log_CustomerCode] = '" + custcode + "'");
            foreach (DataRow row in rows)
                row.Delete();

            // Removes the rows marked by Delete so the pair is held at most once.
            oDS.AcceptChanges();

            DataRow dr = oDS.NewRow();

            // Rows.Add assigns values by position, so the parameter order must match the column
            // order of search table 0, the same order as the radio value's keys.
            oDS.Rows.Add(distid, custcode, zylempartyname, logpartyname, logpartyaddress, loglictype, loglicno, logfromdate, logtodate, logtargetid, linkdistributor, linkdistid, linkcustcode, linkpartyname,
                        linkpartyaddress, linkInsertdate, linksrno, matchpercentage);

            oDS.AcceptChanges();

            System.Web.HttpContext.Current.Session["dtOneToOneLinkCust"] = oDS;
            return sResult;
        }
        catch (Exception ex)
        {
            return "";
        }
    }
}
