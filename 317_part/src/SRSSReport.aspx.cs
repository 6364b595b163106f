/*
 * Builds an SRSS report page. On first load it fills the unit-of-measure and distributor lists
 * from the ODBC database, and the distributors are filtered by the areas mapped to the user.
 * Search runs stored procedure prSRSSReport with the chosen distributor, unit, month count and the
 * session's item classification. It caches the resulting DataSet in Session and renders it through
 * ExportSRSSReport as an HTML table with two grouped header rows. Export reuses that cached
 * DataSet and the criteria text kept in ViewState to write an html, xls, csv or fixed-width txt
 * file beside the page, then opens it in a new browser window. A search must run before an export,
 * because export reads only the cached results.
 */
#region NAME SPACES

using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using CLImport;
using System.Configuration;

#endregion

/// <summary>
/// Implements IRequiresSessionState so every handler can read and write Session; results and user
/// context pass between requests through Session and ViewState, not through fields.
/// </summary>
public class SRSSReport : System.Web.UI.Page, IRequiresSessionState
{
    #region "  CONTROL DECLARATION  "

    /// <summary>
    /// A successful search makes btnExcel and cmbFormat visible, and Reset hides them again.
    /// </summary>
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblOutputIn;
    protected DropDownList ddlUOM;
    protected Label lblNoOfMonths;
    protected TextBox txtNMonths;
    protected Button btSearch;
    protected Button btReset;
    protected DropDownList cmbFormat;
    protected Button btnExcel;
    protected Label lblRecentCriteria;
    protected Label lblErrorMsg;
    protected Label lblResult;
    protected HtmlForm form1;

    #endregion

    #region "  STRING DECLARATION "

    /// <summary>
    /// Page instances do not survive between requests, so UserId and AreaId are reloaded from
    /// Session on each request, and query is reused for each SQL text built in Page_Load.
    /// </summary>
    string query = String.Empty;
    string AreaId = String.Empty;
    string UserId = String.Empty;

    #endregion

    #region "  OBJECT DECLARATION  "

    /// <summary>
    /// ds is reassigned by Page_Load and by both button handlers; report data that must outlive the
    /// request is kept in Session["SRSSReport"] instead.
    /// </summary>
    GenClass genObj = new GenClass();
    Export exp = new Export();
    DataSet ds = new DataSet();
    /// <summary>
    /// Created anew in Page_Load and again in btSearch_Click; only btSearch_Click opens it, and its
    /// finally block closes it.
    /// </summary>
    OdbcConnection odbcConn;
   
    #endregion

    #region "  PROFILE AND APPLICATION PROPERTIES  "

    /// <summary>
    /// Typed view of the request profile; the cast throws if the profile is not a DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }

    /// <summary>
    /// Typed access to the running application object, cast the same way.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    #endregion

    #region " LOAD EVENT "

    protected void Page_Load(object sender, EventArgs e)
    {
        // ErrorLocation and ErrorPosition are progress markers kept in Session; later steps
        // overwrite ErrorPosition so it names the last step reached.
        Session["ErrorLocation"] = "Error in SSRSReport.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";

        try
        {
           
            // Cleared on every request, so an earlier validation message disappears after any
            // postback.
            lblErrorMsg.Text = "";

            string strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(strConn);


            // Direct string casts: a Session value of another type throws InvalidCastException,
            // which the OdbcException handler below does not catch.
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];

            // Lists are filled only on the first request; on postbacks they are restored from view
            // state, which keeps the user's selections.
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                // The default unit comes from the SETTINGS row DefaultUOM; an empty result selects
                // the ReportingUnit entry instead.
                string sDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

                query = "select ID,UOMDescription as Name from UOMMaster";

                DataSet dsUom = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
                if (dsUom.Tables.Count > 0)
                {
                    ddlUOM.DataSource = dsUom;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();
                    // Added after DataBind so ReportingUnit, value "0", is last. If the default
                    // unit matches no ID in the list, the SelectedValue setter throws an exception
                    // that the OdbcException handler does not catch.
                    ddlUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    if (sDefaultUOM != "")
                        ddlUOM.SelectedValue = sDefaultUOM;
                    else
                        ddlUOM.SelectedValue = "0";
                }

                // Limits distributors to the user's areas. An AreaParentList row yields an area
                // when its AreaParentId contains one of the user's mapped area IDs as a substring,
                // and distributors in those areas are listed. Single quotes in UserId are doubled
                // before it goes into the SQL literal.
                query = "select distributorid as id,distributor as contactperson from pdistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId =" +
                        "'" + (UserId ?? string.Empty).Replace("'", "''") + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where pdistributor.AREAID = usermultiarea.Areaid ";
                query = query + " order by distributor";
                // The table name DistributorMaster passed to FillCombo is the name used to select
                // the table for binding below.
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);

                ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding ddlDistributor";
                // The All entry is the label text minus its last two characters, e.g. a label
                // "Region: " gives "All Region", so the label needs at least two characters. Added
                // as a plain string, its value equals its text, and btSearch_Click compares
                // against that to detect the all-distributors choice.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            }
        }
        catch (OdbcException oeE)
        {
            // Only ODBC errors are logged here; other exceptions propagate out of Page_Load.
            exp.WriteToLog("SRSSReport.aspx.cs:In Page_Load() Function", oeE.ToString());
        }
    }
    #endregion " End Page Load "

    #region " Button Click Event "
    /// <summary>
    /// Validates the month count, runs prSRSSReport, caches the result in Session and renders the
    /// HTML report into lblResult.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        try
        {
            string sDistributor = string.Empty;
            string sItemClassification = string.Empty;
            string sCriteria = String.Empty;
            string sSrt = String.Empty;

            string strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(strConn);

            // IsNumeric accepts any int or double, so "3.5" passes and is sent to the procedure as
            // text; empty or non-numeric input shows the message below and runs no query.
            if (IsNumeric(txtNMonths.Text.Trim()))
            {

                // Compares against the same text built in Page_Load; the All entry maps to an
                // empty distributor parameter.
                if (ddlDistributor.SelectedValue.ToString() == "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                {
                    sDistributor = "";
                }
                else
                {
                    sDistributor = ddlDistributor.SelectedValue.ToString();
                }

                // Criteria text such as label + distributor + ",Unit Of Measurement:Box,Number Of
                // Months:6" goes to ViewState so that ExportSRSSReport and btnExcel_Click can
                // print the same line on a later postback.
                sCriteria = lblDistributor.Text + ddlDistributor.SelectedItem.Text;
                sCriteria = sCriteria + ",Unit Of Measurement:" + ddlUOM.SelectedItem.Text;

                if (txtNMonths.Text.Trim() != "")
                {
                    sCriteria = sCriteria + ",Number Of Months:" + txtNMonths.Text.Trim();
                }
                ViewState["SRSSCriteria"] = sCriteria;

                // Session ItemClassificationCriteria must exist; a missing entry makes ToString
                // throw, and the general catch logs it without showing a message.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    sItemClassification = Session["ItemClassificationCriteria"].ToString();
                }
                else
                {
                    sItemClassification = "";
                }

                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
                // Any earlier open state is cleared first, so the Open call always starts from a
                // closed connection.
                odbcConn.Open();
                ds = new DataSet();
                // The ODBC provider binds the ? markers by position, so the five AddWithValue
                // calls must stay in the order the procedure expects; their names play no part in
                // matching.
                OdbcDataAdapter objAdp = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prSRSSReport ?,?,?,?,?", odbcConn);
                objAdp.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? string.Empty);
                objAdp.SelectCommand.Parameters.AddWithValue("@Distributor", sDistributor ?? string.Empty);
                objAdp.SelectCommand.Parameters.AddWithValue("@ItemClassification", sItemClassification ?? string.Empty);
                objAdp.SelectCommand.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue ?? string.Empty);
                objAdp.SelectCommand.Parameters.AddWithValue("@NoOfMonths", txtNMonths.Text ?? string.Empty);
                // Zero removes the command timeout, so a long-running procedure is waited on with
                // no limit.
                objAdp.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prSRSSReport";
                // Fill uses the connection already opened above and leaves it open; the finally
                // block closes it, including when Fill throws.
                objAdp.Fill(ds);

                // Cached so that export can write files without running the procedure again.
                Session["SRSSReport"] = ds;


                // Passing true, true and 7 selects the layout with two header rows, a two-column
                // first group and seven columns in each later group.
                sSrt = ExportSRSSReport((string)Session["CompName"], "SRSS Report", "", "", "", ds, true, true, 7);
                lblResult.Text = sSrt;
                btnExcel.Visible = true;
                cmbFormat.Visible = true;
            }
            else
            {
                lblErrorMsg.Text = "Please enter Number Of days(Whole Number). ";
            }

        }
        catch (Exception oeException)
        {
            exp.WriteToLog("SRSSReport.aspx.cs : btSearch_Click ", oeException.ToString());
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
    }
    /// <summary>
    /// Restores the form to its start state without querying distributors again; the cached Session
    /// report is kept, but the export controls are hidden until the next search.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {

        lblErrorMsg.Text = string.Empty;
        lblRecentCriteria.Text = string.Empty;
        ddlDistributor.SelectedIndex = 0;
        txtNMonths.Text = string.Empty;
        lblResult.Text = string.Empty;
        // Index 1 maps to the xls format in btnExcel_Click.
        cmbFormat.SelectedIndex = 1;
        cmbFormat.Visible = false;
        btnExcel.Visible = false;

        // Reads the default unit again with the same fallback rule as Page_Load.
        string sDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
        if (sDefaultUOM != "")
            ddlUOM.SelectedValue = sDefaultUOM;
        else
            ddlUOM.SelectedValue = "0";

    }

    /// <summary>
    /// Writes the cached report to a server file in the format chosen in cmbFormat, then registers
    /// a script that opens the file in a new window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string CriteriaTitle = string.Empty;
            CriteriaTitle = (string)ViewState["SRSSCriteria"];

            string sFileName = string.Empty;
            string sTitle = string.Empty;
            string sExt = string.Empty;
            string fname = string.Empty;
            string sData = String.Empty;
            string sTextData = String.Empty;
            string sTxt = String.Empty;


            // Indexes 0 to 3 map to html, xls, csv and txt; any other index leaves the extension
            // empty, so the file name ends with a dot.
            if (cmbFormat.SelectedIndex == 0)
            {
                sExt = "html";
            }
            else
                if (cmbFormat.SelectedIndex == 1)
                {
                    sExt = "xls";
                }
                else
                    if (cmbFormat.SelectedIndex == 2)
                    {
                        sExt = "csv";
                    }
                    else
                        if (cmbFormat.SelectedIndex == 3)
                        {
                            sExt = "txt";
                        }

            // The file name is the user name, then _SRSSReport_, then year, abbreviated month,
            // day, 12-hour hour, minute and second. Because hh is a 12-hour clock, two exports
            // exactly twelve hours apart share a name, and the delete below replaces the older
            // file.
            sFileName = (string)Session["UserName"] + "_SRSSReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + sExt;
            sTitle = "SRSS Report";

            string path = string.Empty;
            // MapPath resolves the bare name against this page's folder, which is also the
            // relative URL the script below opens.
            path = Server.MapPath(sFileName);

            // The delete matters for the html/xls branch, which appends to the file rather than
            // overwriting it.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // html and xls write the same HTML markup; xls differs only by the optional
            // SaveAsExcel step.
            if ((cmbFormat.SelectedIndex == 0) || (cmbFormat.SelectedIndex == 1))
            {
                ds = (DataSet)Session["SRSSReport"];
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // Rebuilt from the cached DataSet, so the styles from Session and the ViewState
                // criteria are read again on this request.
                sData = ExportSRSSReport((string)Session["CompName"], "SRSS Report", "", "", "", ds, true, true, 7);

                StreamWriter sw = File.AppendText(path);
                sw.WriteLine(sData);
                sw.Close();

                if (cmbFormat.SelectedIndex == 1)
                {
                    // Session IsExcel must hold text Convert.ToBoolean accepts, such as "True";
                    // when it is false the .xls file keeps the raw HTML.
                    bool bIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                    if (bIsExcel)
                    {
                        genObj.SaveAsExcel(path);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // If no report is cached, ds is null and the table loop throws; the catch then
                // shows the export error message.
                ds = (DataSet)Session["SRSSReport"];
                // The false argument overwrites an existing file.
                StreamWriter w = new StreamWriter(path, false);
                sTextData = "";
                sTextData = sTitle;
                w.Write(sTextData);
                w.Write(w.NewLine);
                sTextData = CriteriaTitle;
                w.Write(sTextData);
                w.Write(w.NewLine);

                // Each table writes its own header line followed by its rows, one after another in
                // the same file.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    sTextData = "";
                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        // Column names are joined with commas and are not quoted; the trailing
                        // comma is trimmed below.
                        sTextData = sTextData + ds.Tables[i].Columns[j].ColumnName + ",";
                    }

                    // The length is zero only for a table without columns, and then nothing is
                    // written for it.
                    if (sTextData.Length > 0)
                    {
                        sTextData = sTextData.Substring(0, sTextData.Length - 1);
                        w.Write(sTextData);
                        w.Write(w.NewLine);
                    }


                    foreach (DataRow dtRow in ds.Tables[i].Rows)
                    {
                        sTextData = "";
                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            // Each value is wrapped in double quotes, e.g. values 5 and North give
                            // the line "5","North".
                            sTextData = sTextData + "\"" + dtRow[j].ToString() + "\",";
                        }

                        if (sTextData.Length > 0)
                        {
                            sTextData = sTextData.Substring(0, sTextData.Length - 1);
                            w.Write(sTextData);
                            w.Write(w.NewLine);
                        }
                    }
                }
                w.Close();

            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ds = (DataSet)Session["SRSSReport"];

                StreamWriter w = new StreamWriter(path, false);

                sTxt = "";
                sTxt = sTitle;
                w.Write(sTxt);
                w.Write(w.NewLine);
                sTxt = CriteriaTitle;
                w.Write(sTxt);
                w.Write(w.NewLine);
                // A blank line separates the title block from the first table.
                w.Write(w.NewLine);

                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable oTables = ds.Tables[i];
                    int[] lengths = new int[oTables.Columns.Count];

                    // Find the longest value
                    for (int j = 0; j < oTables.Columns.Count; j++)
                    {
                        // Width starts at the header length and grows to the longest non-null
                        // value. For example, header Qty with values 12 and 1500 gives 4, and with
                        // two spaces of padding every cell in that column is 6 characters wide.
                        lengths[j] = oTables.Columns[j].ColumnName.Length;

                        foreach (DataRow dtRow in oTables.Rows)
                        {
                            if (!dtRow.IsNull(j))
                            {
                                int iLength = dtRow[j].ToString().Length;
                                if (iLength > lengths[j])
                                {
                                    lengths[j] = iLength;
                                }
                            }
                        }
                    }

                    // Write our column headers
                    for (int j = 0; j < oTables.Columns.Count; j++)
                    {
                        // Each header is padded to the column width plus two spaces, so the values
                        // below line up under it.
                        w.Write(oTables.Columns[j].ColumnName.PadRight(lengths[j] + 2));
                    }
                    w.WriteLine();

                    // Write our data
                    foreach (DataRow dtRow in oTables.Rows)
                    {
                        for (int j = 0; j < oTables.Columns.Count; j++)
                        {
                            if (!dtRow.IsNull(j))
                            {
                                w.Write(dtRow[j].ToString().PadRight(lengths[j] + 2));
                            }
                            else
                            {
                                // Null cells become spaces of the full width so that later columns
                                // stay aligned.
                                w.Write(new string(' ', lengths[j] + 2));
                            }
                        }
                        w.WriteLine();
                    }
                }
                w.Close();

            }

            // Opens the new file by its relative name in a window named SRSSReport, which later
            // exports reuse.
            string sOpenWindow = "<script language=JavaScript>window.open('" + sFileName + "','SRSSReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key check stops the same script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sOpenWindow);
            }
        }
        catch (Exception oeException)
        {
            exp.WriteToLog("SRSSReport.aspx.cs:In btnExcel_Click ", oeException.ToString());
            // Any failure in the export, including a missing cached report, shows this message
            // after it is logged.
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    #endregion " End Button Click Event "

    #region "  EXPORT TO EXCEL  "

    /// <summary>
    /// Turns the DataSet into one HTML string, used for the page and for html/xls files. The layout
    /// is a title row spanning table 0's columns, a criteria row, two header rows built from column
    /// names, and one row per data row with a style chosen by content. Only OdbcException is caught
    /// here; other exceptions reach the caller's handler.
    /// </summary>
    private string ExportSRSSReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno, int noOfRowColumns)

    {
        // Must run first, because it loads the style strings that every branch below uses.
        fetchExcelCss();
        StringBuilder sb = null;
        // The incoming company name is discarded; the title comes only from ReportTitle.
        CName = "";
        string srtHeader = string.Empty;
        string ColumnHeader = string.Empty;
        // i counts the two header rows. It is declared once, outside the table loop, so the header
        // rows are written only while the first table is processed.
        int i = 1;

        // Criteria are read from ViewState, not from a parameter, so btSearch_Click must already
        // have stored them on this page.
        string CriteriaTitle = (string)ViewState["SRSSCriteria"];
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder(); // this table get the row and colums

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // The title cell is left open here and is closed inside the loop when isColumnHeader
            // is true.
            sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            for (int x = 0; x < oDS.Tables.Count; x++)
            {
                int columncount = oDS.Tables[x].Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    // Written once per table, so each table gets its own criteria row.
                    sb.Append("<tr><TD colspan=" + columncount + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(CriteriaTitle));
                    sb.Append("</TD></tr></table>");

                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // Row 1 holds group names, the text before the first underscore; row 2 holds
                    // per-column names, the text after it.
                    while (i <= 2)
                    {
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");

                        for (int k = 0; k <= oDS.Tables[x].Columns.Count - 1; k++)
                        {

                            ColumnHeader = oDS.Tables[x].Columns[k].ColumnName.ToString();
                            int semi = 0;


                            CLImport.TestMailImport objNewTestMailImport = new CLImport.TestMailImport();


                            if (isSrno)
                            {

                                if (isColumnHeader)
                                {
                                    string semicol = ColumnHeader;
                                    int secondsemi = 0;

                                    // Column names may carry :{...} segments. Each segment is
                                    // replaced by a dash, a dash at the very start is dropped, and
                                    // then every remaining colon is removed, e.g. "A:{x}B_C"
                                    // becomes "A-B_C" and ":{x}B_C" becomes "B_C".
                                    if (semicol.IndexOf(":{") >= 0)
                                    {
                                        string thirdSemi = "";

                                        while (semicol.IndexOf(":{") >= 0)
                                        {
                                            semi = semicol.IndexOf("}");
                                            secondsemi = semicol.IndexOf(":{");
                                            thirdSemi = semicol.Substring(secondsemi, semi + 1 - secondsemi);
                                            semicol = semicol.Replace(thirdSemi, "-");
                                            if (semicol.IndexOf("-") == 0)
                                            {
                                                semi = semicol.IndexOf("-");
                                                thirdSemi = semicol.Substring(semi + 1);
                                                semicol = thirdSemi;
                                            }
                                        }

                                        // Names without :{ skip this cleanup, so their colons
                                        // stay.
                                        while (semicol.IndexOf(":") >= 0)
                                        {
                                            thirdSemi = semicol.Substring(semicol.IndexOf(":"), 1);
                                            thirdSemi = semicol.Replace(thirdSemi, "");
                                            semicol = thirdSemi;
                                        }
                                    }

                                    if (i == 1)
                                    {
                                        // In row 1 the first group spans two columns, and k is
                                        // advanced past the second one. For example, with 16
                                        // columns and noOfRowColumns 7, the cells cover columns
                                        // 0-1, 2-8 and 9-15.
                                        if (k == 0)
                                        {
                                            ColumnHeader = semicol;

                                            semi = ColumnHeader.IndexOf('_');

                                            // The cleaned name must contain an underscore;
                                            // otherwise IndexOf returns -1 and Substring throws.
                                            srtHeader = ColumnHeader.Substring(0, semi);
                                            sb.Append("<td colspan=2> " + HttpUtility.HtmlEncode(srtHeader) + " </td>");
                                            k++;
                                        }
                                        else
                                        {
                                            ColumnHeader = semicol;

                                            semi = ColumnHeader.IndexOf('_');

                                            srtHeader = ColumnHeader.Substring(0, semi);
                                            sb.Append("<td colspan=" + noOfRowColumns + "> " + HttpUtility.HtmlEncode(srtHeader) + " </td>");
                                            // Together with the loop's k++, this jumps ahead
                                            // noOfRowColumns columns, so each colspan assumes a
                                            // full group of columns follows.
                                            k = k + noOfRowColumns - 1;                                        
                                        }
                                    }
                                    else
                                    {
                                        ColumnHeader = semicol;

                                        semi = ColumnHeader.IndexOf('_');

                                        // Row 2 shows the part after the first underscore, e.g.
                                        // "A-B_C" shows "C"; a name without an underscore is shown
                                        // whole, because semi + 1 is then 0.
                                        srtHeader = ColumnHeader.Substring(semi + 1);
                                        sb.Append("<td> " + HttpUtility.HtmlEncode(srtHeader) + " </td>");
                                    }
                                }

                            }
                        }
                        i++;
                        sb.Append("</tr>");
                    }
                }
                for (int j = 0; j <= oDS.Tables[x].Rows.Count - 1; j++)
                {
                    bool skip = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");

                    for (int k = 0; k <= oDS.Tables[x].Columns.Count - 1; k++)
                    {
                        if (skip == false)
                        {
                            // Numeric means the value parses as an int or a double, so text like
                            // "1.5" or "-3" is treated as a number.
                            bool isNumeric = IsNumeric(oDS.Tables[x].Rows[j][k].ToString());
                            string val = "";
                            // Only titles containing SALES SUMMARY read the subtotal column named
                            // in Session SalesSubTotal; the callers here pass "SRSS Report", so
                            // val stays empty.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string salesSubTotalIndex = (string)Session["SalesSubTotal"];
                                if (salesSubTotalIndex == null || salesSubTotalIndex == "")
                                    val = "";
                                else
                                    val = oDS.Tables[x].Rows[j][salesSubTotalIndex].ToString();
                            }

                            // Every row needs at least two columns; column 1 holding TOTAL or
                            // GRANDTOTAL marks the row as a totals row.
                            string secondCellText = oDS.Tables[x].Rows[j][1].ToString();
                            if (isSrno)
                            {

                                if (isColumnHeader)
                                {
                                    if (val == "TOTAL" || secondCellText == "TOTAL" || secondCellText == "GRANDTOTAL")
                                    {
                                        if (isNumeric)
                                        {
                                            if (oDS.Tables[x].Rows[j][k].ToString().Contains("."))
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                // Whole numbers in a totals row drop the two-decimal
                                                // number format from the style, so a value of 120 is
                                                // not shown as 120.00.
                                                sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "") + ">" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Text in totals rows is left-aligned by replacing
                                            // right with left in the style.
                                            sb.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                        }
                                    }
                                    else
                                        if (isNumeric)
                                        {

                                            if (oDS.Tables[x].Rows[j][k].ToString().Contains("."))
                                            {
                                                sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                            }


                                        }
                                        else
                                        {

                                            // For text with a colon: if the first colon sits at
                                            // index 14 or 15, the value is written whole.
                                            // Otherwise a value containing :{ is cut to what
                                            // follows its first colon, e.g. "x:{y}z" becomes
                                            // "{y}z".
                                            if (oDS.Tables[x].Rows[j][k].ToString().IndexOf(":") >= 0)
                                            {

                                                if (oDS.Tables[x].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[x].Rows[j][k].ToString().IndexOf(":") != 15)
                                                {
                                                    if (!oDS.Tables[x].Rows[j][k].ToString().Contains(":{"))
                                                    {
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString().Substring(oDS.Tables[x].Rows[j][k].ToString().IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }


                                                else
                                                {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                                }

                                            }
                                            else
                                            {
                                                // Without a colon, only the text after the first
                                                // closing brace is kept, e.g. "{7}North" becomes
                                                // "North".
                                                if (oDS.Tables[x].Rows[j][k].ToString().IndexOf("}") >= 0)
                                                {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString().Substring(oDS.Tables[x].Rows[j][k].ToString().IndexOf("}") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                                }
                                            }
                                        }
                                }
                            }

                            // Without column headers, a cell reading GRANDTOTAL or TOTAL sets
                            // skip, which leaves out that cell and the rest of the row; columns
                            // named TOTAL are never written.
                            if (isSrno && !isColumnHeader)
                            {
                                if (oDS.Tables[x].Columns[k].ColumnName != "TOTAL")
                                {
                                    string strValue = oDS.Tables[x].Rows[j][k].ToString();
                                    if (strValue == "GRANDTOTAL" || strValue == "TOTAL")
                                    {
                                        skip = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                    }
                                }
                            }

                            // Without serial numbers, the column named SL is left out.
                            if (isSrno == false)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[x].Columns[k].ColumnName != "SL")
                                    {
                                        sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                    }
                                }
                            }

                            // When neither flag is set, SL and GRANDTOTAL columns are left out,
                            // and a TOTAL or GRANDTOTAL value ends the row the same way.
                            if (isSrno == false && isColumnHeader == false)
                            {
                                if (oDS.Tables[x].Columns[k].ColumnName != "SL")
                                {
                                    if (oDS.Tables[x].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string strValue = oDS.Tables[x].Rows[j][k].ToString();

                                        if (strValue == "GRANDTOTAL" || strValue == "TOTAL")
                                        {
                                            skip = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[x].Rows[j][k].ToString()) + "</td>");
                                        }
                                    }
                                }
                            }
                        }

                    }
                    sb.Append("</tr>");

                }
            }
            sb.Append("</table>");

            HttpContext.Current.Session["ErrorPosition"] = "SRSSReport: ExportSRSSReport End";
        }
        catch (OdbcException oeE)
        {
            exp.WriteToLog("SRSSReport: ExportSRSSReport Function", oeE.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Loads six style strings from Session and wraps each in double quotes so it can follow style=
    /// directly in the markup; a missing entry yields an empty quoted value.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double under the current
    /// culture; "12" and "3.5" pass, while "" and "abc" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool Num;
        int i;
        Num = int.TryParse(NDays, out i);
        if (!Num)
        {
            double d;
            Num = double.TryParse(NDays, out d);
        }
        return Num;
    }

    /// <summary>
    /// Filled by fetchExcelCss on each call to ExportSRSSReport and null until then.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    #endregion "  EXPORT TO EXCEL  "
}
