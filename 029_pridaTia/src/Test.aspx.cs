/*
 * Shows a report table taken from session or fetched with a SQL string from session, and exports
 * it as HTML, Excel, CSV or text. On every request Page_Load checks access rights against
 * CONTROLMASTER and CONTROLACCESSRIGHTS. On the first request it also loads the DataSet, rewrites
 * coded column names and cell values, binds the grid and stores the DataSet in Session[Id]. The
 * paging and export handlers read that same Session[Id] DataSet and the Id and ControlId fields
 * that Page_Load sets earlier in the same request. Excel output is either the Export markup
 * written to a file, optionally re-saved through Excel automation, or a workbook filled cell by
 * cell through COM.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Smile.net;
using System.Data.Odbc;
using System.IO;
using System.Diagnostics;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia {
/// <summary>
/// Fields below hold per-request state; anything that must survive between requests lives in
/// Session under keys that mostly end with Id.
/// </summary>
public class Test : System.Web.UI.Page {

    /// <summary>
    /// Controls declared here are bound to the markup by name. InitializeComponent attaches click
    /// handlers to the favourite link and the three export buttons.
    /// </summary>
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.WebControls.Label lblReportTitle;
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblControl;
    protected System.Web.UI.WebControls.Label lblWC;
    protected System.Web.UI.WebControls.Label lblRptCriteria;
    protected System.Web.UI.WebControls.CheckBox chkSrNo;
    protected System.Web.UI.WebControls.CheckBox chkColHead;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.HtmlControls.HtmlImage processing;
    protected System.Web.UI.WebControls.Button btnDSExport;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected string CompName;
    protected int sessColNo;
    /// <summary>
    /// Column count of the first table. Page_Load and the navigation handlers set it, and
    /// dgReportGrid_ItemDataBound uses it to bound its loop over cells, so it must hold the table
    /// width before the grid is bound.
    /// </summary>
    private int Colno;
    /// <summary>
    /// Row count of the first table. It is only set on the first request and stays 0 on postbacks;
    /// dgReportGrid_ItemDataBound compares it with currRow.
    /// </summary>
    private int rowNo;
    /// <summary>
    /// Index of the first column that dgReportGrid_ItemDataBound right-aligns, read from
    /// Session["rowGroupCnt"].
    /// </summary>
    private int s;
    protected int cindex;
    /// <summary>
    /// Counts the items bound by dgReportGrid in this page instance, the header item included, so
    /// it restarts at 0 on each request.
    /// </summary>
    private int currRow;
    protected string strDynHideCols;
    protected string rptPath;
    protected string selection;
    protected string abc;
    protected System.Diagnostics.Process currentProcess;
    /// <summary>
    /// Created in Page_Load for the access check and reused by btnDSExport_Click and btnExcel_Click
    /// to read the USEEXCELOBJECT setting; each user opens it only when it is closed.
    /// </summary>
    private OdbcConnection con;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    /// <summary>
    /// Text describing the current selection (row and column groups, where, order, having, data and
    /// INVTP parts), rebuilt from session keys suffixed with Id.
    /// </summary>
    protected string fvControl = "";
    private string ControlId = "";
    protected string fvClause = "";
    /// <summary>
    /// Query-string ID that suffixes most session keys, which keeps the state of reports with
    /// different IDs apart within one session.
    /// </summary>
    private string Id = "";

    /// <summary>
    /// DataSet for the current request. Page_Load replaces it with a DataSet handed over in session
    /// or fills it from SQL.
    /// </summary>
    DataSet oDS = new DataSet();
    protected DataTable dt = new DataTable();
    /// <summary>
    /// Column indexes whose cells dgReportGrid_ItemDataBound renders in italic.
    /// </summary>
    System.Collections.ArrayList headers = new System.Collections.ArrayList();

    protected string isProgressLoad = "No";
    /// <summary>
    /// Export helper used for the general log, the report log and the HTML, CSV and text export
    /// strings.
    /// </summary>
    Export exp = new Export();
    private string strCmd = "";
    AreaTree areaObj = new AreaTree();
    GenClass objGen = new GenClass();
    #region user defined functions
    protected string dg = "";

    private string strAspxPagename = string.Empty;
    /// <summary>
    /// Read from app settings once per page instance; it picks the login page used when the access
    /// check throws. A missing setting is a null string, which Convert.ToBoolean turns into false.
    /// </summary>
    private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    #endregion
    /// <summary>
    /// Hands control to the user control's Redirect when the control initialises.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e) {
        ucId.Redirect();
    }
    /// <summary>
    /// Runs on every request because Load fires before postback events. The access check, Id and
    /// ControlId run on every request, while loading and binding the data runs only on the first
    /// request.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e) {
        bool hasAccess = true;
        try {
            // A new connection per request; the field keeps it so the export handlers can reuse
            // it.
            con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

            // The request path with every slash removed is matched against CONTROLMASTER.Url. For
            // example, /Test.aspx becomes Test.aspx and /app/Test.aspx becomes appTest.aspx.
            string myUrl = System.Web.HttpContext.Current.Request.FilePath;
            if (con.State == ConnectionState.Closed) { con.Open(); }
            // Returns a row only when the logged-in user has a rights entry for the control that
            // is registered under this page's URL.
            string sql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? " +
                "and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sql, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myUrl.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myUrl.Replace("/", "");
            // Access is granted when the user has a rights row, or when the page has no
            // CONTROLMASTER entry at all. Only a registered page without a rights row for this
            // user denies access.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null) {
                exp.WriteToLog("Test.aspx.cs :Page Load ", "User have access rights");
            }
            else {
                hasAccess = false;

                exp.WriteToLog("Test.aspx.cs :Page Load ", "User do not have access rights");
            }
            con.Close();

            exp.WriteToLog("Test.aspx.cs :Page Load ", "");
        }
        catch (Exception msg) {
            // Any exception during the check sends the user to a login page, DefaultOkta.aspx or
            // DynamicLogin.html depending on IsOktaLogin.
            if (IsOktaLogin) {
                ClientRedirect("DefaultOkta.aspx");
            }
            else {
                ClientRedirect("DynamicLogin.html");
            }
            exp.WriteToLog("Test.aspx.cs :Page Load ", msg.ToString());
        }
        // Denied users are sent to the menu, and return keeps the report from loading.
        if (!hasAccess) {
            ClientRedirect("Menu.aspx");
            return;
        }
        String sessiondt = Session.SessionID;
        // ID is required: when it is missing from the query string, QueryString returns null and
        // ToString throws. Id and ControlId are set here on every request, so the postback
        // handlers that run after Load can use them.
        Id = Request.QueryString["ID"].ToString();
        ControlId = (string)Session["ControlId" + Id];
        CompName = (string)Session["CompName"];
        // The hidden-columns list defaults to empty when no session value exists.
        if (Session["strDynHideCol"] != null) {
            strDynHideCols = (string)Session["strDynHideCol"];
        }
        else {
            strDynHideCols = "";
        }

        // Month abbreviations at indexes 1 to 12; index 0 stays null.
        string[] arrMonth = new string[13];
        arrMonth[1] = "JAN";
        arrMonth[2] = "FEB";
        arrMonth[3] = "MAR";
        arrMonth[4] = "APR";
        arrMonth[5] = "MAY";
        arrMonth[6] = "JUN";
        arrMonth[7] = "JUL";
        arrMonth[8] = "AUG";
        arrMonth[9] = "SEP";
        arrMonth[10] = "OCT";
        arrMonth[11] = "NOV";
        arrMonth[12] = "DEC";
        // First request only. Postbacks reuse the DataSet that this block stores in Session[Id].
        if (!Page.IsPostBack) {
            cmbFormat.Visible = true;
            // Index 1 is the Excel branch in btnExcel_Click, so Excel is the preselected format.
            cmbFormat.SelectedIndex = 1;
            chkSrNo.Visible = true;
            chkColHead.Visible = true;

            lblReportTitle.Text = (string)Session["ReportTitle"] + " " + (string)Session["wClause"];
            lblWC.Text = (string)Session["rptWC"];
            lblRptCriteria.Text = (string)Session["Criteria"];
            lblControl.Text = (string)Session["ControlHead"];

            // Every session key read here with the Id suffix must exist, or ToString on a null
            // value throws before any data is loaded.
            fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp"+Id].ToString()
                + " WHERE:" + Session["fvWhere"+Id].ToString() + " ORDER:" + Session["fvOrderby"+Id].ToString() + " HAVING:"
                + Session["fvHClause"+Id].ToString() + " DATA:" + Session["fvData"+Id].ToString()+" INVTP:"+Session["fvInvTp"+Id].ToString();
            fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];

            Colno = 0;
            rowNo = 0;

            string ConString = ConfigurationManager.AppSettings["ConnectionString"];
            OdbcConnection Myconnectionsql = new OdbcConnection(ConString);


            OdbcCommand cmSubAccount = new OdbcCommand();
            // Records a location string in session; ErrorPosition is updated again before the cell
            // cleanup.
            Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcDataAdapter()";


            try {
                try {
                    if (Session["PageName"] != null) {
                        strAspxPagename = (string)Session["PageName"];
                    }


                    Myconnectionsql.Open();

                    // Source pages that have already built a DataSet hand it over through a key of
                    // their own. The key is cleared right after it is read, so each handed-over
                    // DataSet is taken only once.
                    if (!string.IsNullOrEmpty(strAspxPagename) && strAspxPagename == "SalesAnalysis.aspx") {
                        oDS = (DataSet)Session["SalesDataSet"];
                        Session["SalesDataSet"] = null;
                    }
                    else if (!string.IsNullOrEmpty(strAspxPagename) && strAspxPagename == "ReportTransaction.aspx") {
                        oDS = (DataSet)Session["StockDataSet"];
                        Session["StockDataSet"] = null;
                    }
                    else if (!string.IsNullOrEmpty(strAspxPagename) && strAspxPagename == "PurchaseAnalysis.aspx") {
                        oDS = (DataSet)Session["purchaseAnalysisDs"];
                        Session["purchaseAnalysisDs"] = null;
                    }
                    else if (!string.IsNullOrEmpty(strAspxPagename) && strAspxPagename == "WODAnalysis.aspx") {
                        oDS = (DataSet)Session["WODAnalysisDs"];
                        Session["WODAnalysisDs"] = null;
                    }
                    else if (!string.IsNullOrEmpty(strAspxPagename) && strAspxPagename == "OrderFullfilment.aspx") {
                        oDS = (DataSet)Session["OrderFullFillDs"];
                        Session["OrderFullFillDs"] = null;
                    }
                    else {
                        // Any other source page supplies SQL text in Session["strSql"], run with
                        // CommandTimeout 0, which means no time limit.
                        strCmd = (string)Session["strSql"];

                        cmSubAccount.Connection = Myconnectionsql;
                        cmSubAccount.CommandText = strCmd;
                        cmSubAccount.CommandTimeout = 0;
                        OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter();
                        odbcDataAdapter.SelectCommand = cmSubAccount;
                        odbcDataAdapter.Fill(oDS);
                    }
                    // When the hand-over key was empty, this falls back to the DataSet kept from
                    // an earlier load with this Id, and otherwise to an empty DataSet, so the code
                    // below never works on a null oDS.
                    if (oDS == null) { oDS = (Session[Id] as DataSet) ?? new DataSet(); }
                    // All three times are taken after loading has finished. The span is the
                    // difference in time of day between now and generatedonTimefrom, so a span
                    // that crosses midnight comes out negative.
                    System.DateTime generatedonTimefrom = DateTime.Now;
                    System.DateTime generatedOn = System.DateTime.Now;
                    string strcreatedOn = generatedOn.ToString("T");

                    // Timestamp in dd-MMM-yyyy HH:mm:ss form, kept in session under
                    // GeneratedOnDateTime.
                    Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

                    System.DateTime generatedOnTimeTo = System.DateTime.Now;
                    TimeSpan generatedOntime = System.DateTime.Now.TimeOfDay - generatedonTimefrom.TimeOfDay;

                    // rowGroupCnt must be in session as a boxed int; a missing value makes the
                    // unboxing cast throw.
                    s = (int)Session["rowGroupCnt"];

                    // Column renaming happens only when a table exists; without one, Colno and
                    // rowNo stay 0 and the cleanup loop below does nothing.
                    if (oDS.Tables.Count > 0) {
                        Colno = oDS.Tables[0].Columns.Count;
                        rowNo = oDS.Tables[0].Rows.Count;

                        // Maps each original column name to its index as text. It is used to find
                        // a column that already carries a control's display name.
                        System.Collections.Specialized.NameValueCollection userSbsidices = new System.Collections.Specialized.NameValueCollection();
                        {
                            int i = -1;
                            for (int j = 0; j < Colno; j++) {
                                userSbsidices.Add(oDS.Tables[0].Columns[j].ColumnName.ToString(), j.ToString());
                            }
                            string controlID = "";
                            for (int j = 0; j < Colno; j++) {
                                controlID = oDS.Tables[0].Columns[j].ColumnName.ToString();
                                // A column that was given the _zz suffix earlier in this loop is
                                // looked up without it. For example, Qty_zz is looked up as Qty.
                                if (controlID.EndsWith("_zz")) {
                                    controlID = controlID.Substring(0, controlID.Length - 3);
                                }
                                int indx = 0, Indxtochar = 0;
                                OdbcCommand cmReportControl;
                                // Looks up a display name for this column's id. If there is no
                                // row, this step leaves the column name unchanged.
                                string strReportControl = "select controlname from Reportcontrolmaster where controlid=?";

                                cmReportControl = new OdbcCommand(strReportControl, Myconnectionsql);
                                cmReportControl.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = controlID;
                                string RepControlname = (string)cmReportControl.ExecuteScalar();

                                if (RepControlname != null) {
                                    // Get returns null for an absent name, and
                                    // Convert.ToInt32(null) is 0. Only a clash at an index above 0
                                    // frees the name by adding _zz. Example: with columns X, A, 17
                                    // and 17 mapped to A, at j=2 i is 1, column 1 becomes A_zz,
                                    // and column 2 becomes A. With columns A, 17, i is 0, A stays,
                                    // and column 1 keeps the name 17.
                                    i = Convert.ToInt32(userSbsidices.Get(RepControlname));
                                    if (i > 0) {
                                        oDS.Tables[0].Columns[i].ColumnName = oDS.Tables[0].Columns[i].ColumnName + "_zz";
                                    }
                                    // Removes this column's id from the map so it is not matched
                                    // again.
                                    userSbsidices.Remove(controlID);

                                    if (!oDS.Tables[0].Columns.Contains(RepControlname)) {
                                        oDS.Tables[0].Columns[j].ColumnName = RepControlname;
                                    }

                                   
                                }

                                // A name that starts with { loses its leading {...} group, so
                                // {7}Amount becomes Amount.
                                if (controlID.StartsWith("{")) {
                                    string strclause = "";
                                    indx = controlID.IndexOf("}");
                                    Indxtochar = controlID.IndexOf("{");
                                    strclause = controlID.Substring(Indxtochar, indx + 1 - Indxtochar);
                                    controlID = controlID.Replace(strclause, "");
                                    oDS.Tables[0].Columns[j].ColumnName = controlID;
                                }

                                if (controlID.IndexOf(":{") > 0 && controlID.LastIndexOf(":") == 0) {
                                    indx = controlID.IndexOf(":");
                                    string strsubs = controlID.Substring(indx + 1);
                                    controlID = strsubs;
                                    strsubs = controlID.Replace(controlID.Substring(controlID.IndexOf(":{") + 1, 4), "");
                                    controlID = strsubs;
                                    oDS.Tables[0].Columns[j].ColumnName = strsubs;
                                }
                                else if (controlID.IndexOf(":{") >= 0) {
                                    string strChar = "";
                                    while (controlID.IndexOf(":{") >= 0) {
                                        indx = controlID.IndexOf("}");
                                        Indxtochar = controlID.IndexOf(":{");
                                        strChar = controlID.Substring(Indxtochar, indx + 1 - Indxtochar);
                                        controlID = controlID.Replace(strChar, "-");

                                        if (controlID.IndexOf("-") == 0) {
                                            indx = controlID.IndexOf("-");
                                            strChar = controlID.Substring(indx + 1);
                                            controlID = strChar;
                                        }

                                    }
                                    // Replace removes every colon at once, so this loop finishes
                                    // after a single pass.
                                    while (controlID.IndexOf(":") >= 0) {
                                        strChar = controlID.Substring(controlID.IndexOf(":"), 1);
                                        strChar = controlID.Replace(strChar, "");
                                        controlID = strChar;
                                    }
                                    oDS.Tables[0].Columns[j].ColumnName = controlID;
                                }
                                else if (controlID.IndexOf(":") >= 0) {
                                    string strChar = "";

                                    while (controlID.IndexOf(":") >= 0) {
                                        strChar = controlID.Substring(controlID.IndexOf(":"), 1);
                                        strChar = controlID.Replace(strChar, "-");
                                        controlID = strChar;
                                    }

                                    if (controlID.IndexOf("-") == 0) {
                                        indx = controlID.IndexOf("-");
                                        strChar = controlID.Substring(indx + 1);
                                        controlID = strChar;
                                    }
                                    oDS.Tables[0].Columns[j].ColumnName = strChar;
                                }
                            }
                        }
                    }

                    Session["ErrorPosition"] = "Before AcceptChanges()";

                    // A cell whose text contains { keeps only what follows its first }. For
                    // example, {V12}4500 becomes 4500, and text with no } stays whole.
                    for (int i = 0; i < rowNo; i++) {
                        for (int j = 0; j < Colno; j++) {
                            string strReFormate = oDS.Tables[0].Rows[i].ItemArray.GetValue(j).ToString();
                            if (strReFormate.IndexOf("{") >= 0) {

                                int indexof1 = strReFormate.IndexOf("}");
                                string strVoucher = strReFormate.Substring(indexof1 + 1);
                                strReFormate = strVoucher;
                                oDS.Tables[0].Rows[i][j] = strReFormate;
                            }
                            // When a CHALAN column exists, an empty value becomes UNKNOWN.
                            // Convert.ToString turns both null and DBNull into an empty string.
                            // The check repeats for each column of the row, but only the first
                            // pass changes the value.
                            if (oDS.Tables[0].Columns.Contains("CHALAN") && Convert.ToString(oDS.Tables[0].Rows[i]["CHALAN"]) == "") {
                                string strBar = "UNKNOWN";
                                DataRow oDR = oDS.Tables[0].Rows[i];
                                oDR["CHALAN"] = strBar;
                                // AcceptChanges makes the edited values the row's original values,
                                // so the table carries no pending changes.
                                oDR.AcceptChanges();
                                oDS.Tables[0].AcceptChanges();
                            }
                        }
                    }
                    if (oDS.Tables.Count > 0) {
                        oDS.Tables[0].AcceptChanges();
                    }
                    // RowCount from session sets the number of rows per page. A value of 0 or a
                    // missing value (Convert.ToInt32(null) is 0) turns paging off and shows all
                    // rows.
                    int rowCnt = Convert.ToInt32(Session["RowCount"]);
                    if (rowCnt > 0) {
                        dgReportGrid.AllowPaging = true;
                        dgReportGrid.PageSize = rowCnt;
                    }
                    else {
                        dgReportGrid.AllowPaging = false;
                    }
                    // wClause with commas replaced by spaces. wClause must be in session, or
                    // ToString throws.
                    abc = Session["wClause"].ToString().Replace(',', ' ');



                    // Writes one report-log line of double-quoted fields separated by commas:
                    // title, user, time, row and column groups, where clause, criteria, the three
                    // times, the span as h:m:s, and the SQL text.
                    exp.WriteToReportLog("\"" + (string)Session["ReportTitle"] + "\",\"" + (string)Session["UserName"] + "\",\"" + System.DateTime.Now
                        + "\",\"" + (string)Session["fvrowGrp" + Id] + "\",\"" + (string)Session["fvcolGrp"+Id]
                        + "\",\"" + (string)Session["wClause"]
                        + "\",\"" + (string)Session["Criteria"]
                        + "\",\"" + strcreatedOn
                        + "\",\"" + generatedOnTimeTo.ToString("T")
                        + "\",\"" + DateTime.Now.ToString("T")
                        + "\",\"" + generatedOntime.Hours + ":" + generatedOntime.Minutes + ":" + generatedOntime.Seconds + "\",\"" + (string)Session["strSql"]);

                    // Session[Id] is the DataSet that every later postback reads for paging and
                    // export, and ColNo keeps its width for the export branches; GraphDSet keeps
                    // another reference under a fixed key.
                    if (oDS != null && oDS.Tables.Count > 0) {
                        Session["ColNo"] = oDS.Tables[0].Columns.Count;
                        Colno = oDS.Tables[0].Columns.Count;

                        Session[Id] = oDS;

                        Session["GraphDSet"] = oDS;
                        dgReportGrid.DataSource = oDS;
                    }

                    // Colno and rowNo, which dgReportGrid_ItemDataBound reads, already hold this
                    // table's sizes when binding starts.
                    dgReportGrid.DataBind();
                    String sourceClause = "";
                    sourceClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp"+Id].ToString()
                             + " WHERE:" + Session["fvWhere"+Id].ToString() + " ORDER:" + Session["fvOrderby"+Id].ToString() + " HAVING:"
                             + Session["fvHClause"+Id].ToString() + " DATA:" + Session["fvData"+Id].ToString()+" INVTP:"+Session["fvInvTp"+Id].ToString();
                    // Double quotes become single quotes in the selection text.
                    fvClause = sourceClause.Replace("\"", "'");
                    fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];
                    selection = Session["selection"+Id].ToString();
                    // The grid control itself is stored in session under dgRG followed by Id.
                    dg = "dgRG"+Id;
                    Session[dg] = dgReportGrid;

                    // Audit entry with the session id, user, title and the row, column and where
                    // selections, timed in MM/dd/yyyy HH:mm:ss form.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], sessiondt, (string)Session["UserId"], lblReportTitle.Text
                        + " Row: " + (string)Session["fvrowGrp" + Id] + " Column: " + (string)Session["fvcolGrp" + Id] + " WhereClause: " +
                          (string)Session["fvWhere" + Id], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                }
                catch (OdbcException tr) {
                    // Only ODBC errors are caught here. They are audit-logged with WITH ERROR,
                    // written to the log, and the message is passed to ErrorMessage.aspx through
                    // Server.Transfer. Other exceptions pass on after the finally block.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], sessiondt, (string)Session["UserId"], lblReportTitle.Text
                            + " Row: " + (string)Session["fvrowGrp" + Id] + " Column: " + (string)Session["fvcolGrp" + Id] + " WhereClause: " +
                                (string)Session["fvWhere" + Id] + " WITH ERROR", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    exp.WriteToLog(" ReportShow.aspx.cs :Generate()", tr.Message.ToString());
                    Session["ErrorMessage"] = tr.Message.ToString();
                    Server.Transfer("ErrorMessage.aspx");

                }
            }
            finally {


                // Closes the local connection in every case and marks the response as already
                // expired and not cacheable, so the browser requests the report again rather than
                // reusing a copy.
                Myconnectionsql.Close();
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }


        }
    }

    /// <summary>
    /// On the first request, OnLoad has already flushed output, and a server redirect can no longer
    /// send its headers after that. So a script sets the location and the response is ended. On a
    /// postback, a normal redirect with endResponse true is used.
    /// </summary>
    private void ClientRedirect(string url) {
        if (!IsPostBack) {
            Response.Write("<script type='text/javascript'>window.location.href='" + url + "';</script>");
            Response.End();
        }
        else {
            Response.Redirect(url, true);
        }
    }

    /// <summary>
    /// Empties the InternetCache special folder of the account that runs the process.
    /// </summary>
    private void ClearInternetCacheFolder() {
        ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
    }

    /// <summary>
    /// Deletes each non-read-only file and then recurses into subfolders; the folders themselves
    /// are kept. An ArgumentException stops the walk and its message is written into the response;
    /// other exceptions propagate.
    /// </summary>
    private void ClearFolder(DirectoryInfo directoryInfo) {
        try {
            foreach (FileInfo file in directoryInfo.GetFiles()) {
                if (!file.IsReadOnly) {
                    file.Delete();
                }
            }

            foreach (DirectoryInfo di in directoryInfo.GetDirectories()) {
                ClearFolder(di);
            }
        }
        catch (ArgumentException msg) {
            Response.Write(msg.Message);
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are attached before base.OnInit, so they are in place when Load and the postback
    /// events fire.
    /// </summary>
    override protected void OnInit(EventArgs e) {
        // CODEGEN:
        // This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches Page_Load to Load and the click handlers for the favourite link and the three
    /// export buttons.
    /// </summary>
    private void InitializeComponent() {
        this.lnkBtnFavoutrite.Click += new System.EventHandler(this.lnkBtnFavoutrite_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnDSExport.Click += new System.EventHandler(this.btnDSExport_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Rebuilds fvClause, fvControl and selection from session. It then opens
    /// AddFavouriteReport.aspx in a 650x565 popup with ControlId, the report title and ID in the
    /// query string.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, System.EventArgs e) {
        ControlId = Session["ControlId" + Id].ToString();
        String fvTemp = "";
        string sourceClause = "";
        sourceClause = "ROW:" + Session["fvrowGrp"+Id].ToString() + " COL:" + Session["fvcolGrp"+Id].ToString()
            + " WHERE:" + Session["fvWhere"+Id].ToString() + " ORDER:" + Session["fvOrderby"+Id].ToString() + " HAVING:"
            + Session["fvHClause"+Id].ToString() + " DATA:" + Session["fvData"+Id].ToString()+" INVTP:"+Session["fvInvTp"+Id].ToString();
        fvTemp = sourceClause.Replace("\"", "'");
        fvClause = fvTemp;
        fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];
        selection = Session["selection"+Id].ToString();
        String schStr;
        string script;

        schStr = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + lblReportTitle.Text + "&selection='"
            + "'&ReportHead='" + "'&ID=" + Id;
        // The script is written directly to the response during the postback event, so it comes
        // before the page markup rendered later.
        script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + schStr + "\";mywin.focus();</script>";
        Response.Write(script);
        return;
    }

    /// <summary>
    /// Writes the markup export to a new server file, optionally converts it through GenClass, and
    /// opens it in a popup.
    /// </summary>
    private void btnDSExport_Click(object sender, System.EventArgs e) {
        String fileName = "";
        // ControlIds 501 to 505 each pick a base file name; any other id leaves it empty, so the
        // file is named by the GUID prefix and an underscore only.
        if (ControlId == "501") {
            fileName = "Sales_Analysis.xls";
        }
        else if (ControlId == "502") {
            fileName = "Purchase_Analysis.xls";
        }
        else if (ControlId == "503") {
            fileName = "Stock_Analysis.xls";
        }
        else if (ControlId == "504") {
            fileName = "Stock_Sales_Analysis.xls";
        }
        else if (ControlId == "505") {
            fileName = "TargetVsAchivement.xls";
        }

        Colno = (int)Session["ColNo"];
        dg = "dgRG"+Id;
        DataSet oDS1 = (DataSet)Session[Id];
        // Session[Id] and Session["ColNo"] come from an earlier first load; if either is missing,
        // the cast or Tables access throws.
        dt = oDS1.Tables[0];
        abc = "";
        string strfilepath = string.Empty;

        // The 32-digit GUID prefix gives each export its own file under the application root.
        fileName = Guid.NewGuid().ToString("N") + "_" + fileName;
        strfilepath = Server.MapPath(fileName);
        abc = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDS1, chkColHead.Checked, chkSrNo.Checked);
        // AppendText creates the file; because the name is new, the file holds only this export.
        StreamWriter sw = File.AppendText(strfilepath);
        sw.WriteLine(abc);
        sw.Close();
        bool isUseExcelObj = false;

        if (con.State == ConnectionState.Closed) {
            con.Open();
        }

        // The setting text must parse as a Boolean (True or False, in any case), or
        // Convert.ToBoolean throws FormatException. A missing row or NULL keeps the plain file.
        OdbcCommand cmdUsingObj = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'USEEXCELOBJECT'", con);
        object value1 = cmdUsingObj.ExecuteScalar();
        if (value1 != null && value1 != DBNull.Value) {
            string isAccess = value1.ToString();
            if (!string.IsNullOrEmpty(isAccess)) {
                isUseExcelObj = Convert.ToBoolean(isAccess);
            }
        }

        con.Close();

        if (isUseExcelObj) {
            // When the setting is on, GenClass converts the file in place before the browser opens
            // it.
            objGen.SaveAsExcel(strfilepath);
        }


        // The startup script opens the file in a new window, registered under the key clientScript
        // at most once per request.
        String tempStr = "<script language=JavaScript>window.open('" + fileName + "','" + fileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript")) {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", tempStr);
        }
    }

    /// <summary>
    /// Streams the text export as an attachment named by ControlId (empty for other ids);
    /// Response.End stops the page from rendering after it.
    /// </summary>
    private void btnText_Click(object sender, System.EventArgs e) {
        string fileName = "";
        if (ControlId == "501") {
            fileName = "Sales_Analysis.txt";
        }
        else if (ControlId == "502") {
            fileName = "Purchase_Analysis.txt";
        }
        else if (ControlId == "503") {
            fileName = "Stock_Analysis.txt";
        }
        else if (ControlId == "504") {
            fileName = "Stock_Sales_Analysis.txt";
        }
        else if (ControlId == "505") {
            fileName = "TargetVsAchivement.txt";
        }
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";
        abc = "";
        abc = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);
        Response.Write(abc);
        Response.End();
    }

    /// <summary>
    /// cmbFormat selects the output: 0 is HTML, 1 is an Excel file on the server opened in a popup,
    /// 2 is CSV and 3 is text. Formats 0, 2 and 3 stream an attachment, set a DownloadDone=true
    /// cookie and end the response.
    /// </summary>
    private void btnExcel_Click(object sender, System.EventArgs e) {
        string ConString = ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection Myconnectionsql = new OdbcConnection(ConString);
        Myconnectionsql.Open();
        // The company name for the header comes from the COMPANYNAME setting rather than from
        // CompName.
        OdbcCommand cmSubAccount = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", Myconnectionsql);
        string strSubAccountName = (string)cmSubAccount.ExecuteScalar();
        Myconnectionsql.Close();
        string strFileName = "";
        // The name is the session UserName, a label chosen by ControlId and a timestamp whose hh
        // is the 12-hour hour. Ids not listed leave the name empty, so only the extension remains.
        if (Session["ControlId" + Id].ToString() == "501") {
            strFileName = (string)Session["UserName"] + "_SalesAnalysis_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "502") {
            strFileName = (string)Session["UserName"] + "_PurchaseAnalysis_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "503") {
            strFileName = (string)Session["UserName"] + "_StockAnalysis_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "504") {
            strFileName = (string)Session["UserName"] + "_StockAndSalesReport_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "505") {
            strFileName = (string)Session["UserName"] + "_TargetVsAchivement_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "525") {
            strFileName = (string)Session["UserName"] + "_InvoiceCount_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "578") {
            strFileName = (string)Session["UserName"] + "_WODAnalysis_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "588") {
            strFileName = (string)Session["UserName"] + "_OrderFullfilment_" + Convert.ToString(DateTime.Parse(
                DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }


        // HTML is the Export markup sent with an .html extension.
        if (cmbFormat.SelectedIndex == 0) {
            Colno = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";
            abc = "";
            dg = "dgRG"+Id;
            DataSet oDS = (DataSet)Session[Id];
            DataTable dt = oDS.Tables[0];
            abc = exp.Export_Master_Excel(strSubAccountName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDS, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(abc);
            Response.AppendCookie(new HttpCookie("DownloadDone", "true"));
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 1) {
            abc = "";
            DataSet oDS = (DataSet)Session[Id];
            string strfilepath = string.Empty;

            string fileName = strFileName + ".xls";

            // A non-empty FileExtension setting replaces xls; for example, xlsx gives name.xlsx.
            // An existing file with the same name is deleted first, so AppendText starts from an
            // empty file.
            string strFileExtension = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            exp.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            if (!string.IsNullOrEmpty(strFileExtension)) {
                fileName = strFileName + "." + strFileExtension;
            }
            strfilepath = Server.MapPath(fileName);
            if (File.Exists(strfilepath)) {
                File.Delete(strfilepath);
            }

            bool isUseExcelObj = false;

            if (con.State == ConnectionState.Closed) {
                con.Open();
            }

            // Same USEEXCELOBJECT rule as in btnDSExport_Click: the text must parse as a Boolean,
            // and missing or NULL means off.
            OdbcCommand cmdUsingObj = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'USEEXCELOBJECT'", con);
            object value1 = cmdUsingObj.ExecuteScalar();
            if (value1 != null && value1 != DBNull.Value) {
                string isAccess = value1.ToString();
                if (!string.IsNullOrEmpty(isAccess)) {
                    isUseExcelObj = Convert.ToBoolean(isAccess);
                }
            }

            con.Close();

            // Only ids 501, 502, 504, 525, 578 and 588 with the setting on build the workbook cell
            // by cell. Ids 503, 505 and any others always take the markup path below.
            if ((Session["ControlId" + Id].ToString() == "501" || Session["ControlId" + Id].ToString() == "502"
                || Session["ControlId" + Id].ToString() == "504" || Session["ControlId" + Id].ToString() == "578" || Session["ControlId" + Id].ToString() == "525"
                || Session["ControlId" + Id].ToString() == "588") && isUseExcelObj != false) {
                exp.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "Session[ControlId + Id]  ---- " + Session["ControlId" + Id].ToString());
                GenerateExcelUsingExcelObject(oDS, fileName, strSubAccountName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], chkColHead.Checked, chkSrNo.Checked);
            }
            else {
                // The markup path writes the Export text to the file, converts it through
                // SaveAsExcel when the setting is on, and opens it in a popup window.
                abc = exp.Export_Master_Excel(strSubAccountName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDS, chkColHead.Checked, chkSrNo.Checked);
                StreamWriter sw = File.AppendText(strfilepath);
                sw.WriteLine(abc);
                sw.Close();
                if (isUseExcelObj) {
                    SaveAsExcel(strfilepath);
                }
                String popupScript = "<script language=JavaScript>window.open('" + fileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
                }
            }
        }
        else if (cmbFormat.SelectedIndex == 2) {
            // Only the first table is passed to Export_to_CSV.
            Colno = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";
            abc = "";
            dg = "dgRG"+Id;
            DataSet oDS = (DataSet)Session[Id];
            dt = oDS.Tables[0];
            abc = exp.Export_to_CSV(strSubAccountName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], dt, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(abc);
            Response.AppendCookie(new HttpCookie("DownloadDone", "true"));
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3) {
            // The text export uses the same Export_To_Text call as btnText_Click, with the
            // settings company name.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            abc = "";
            abc = exp.Export_To_Text(strSubAccountName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);
            Response.Write(abc);
            Response.AppendCookie(new HttpCookie("DownloadDone", "true"));
            Response.End();
        }
    }

    /// <summary>
    /// Formats each bound item: Verdana 8 for the first cell, bold or italic for data cells, and
    /// right alignment from column rowGroupCnt onward when the last examined cell has text.
    /// </summary>
    protected void dgReportGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e) {
        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 8;
        e.Item.Cells[0].HorizontalAlign = (HorizontalAlign.Left);

        // With the header counted as item 1, currRow equals rowNo + 1 on the last data row. For
        // example, with rowNo 10 the 11th item is bold, and so is every non-empty cell in the last
        // column.
        currRow++;
        // The loop stops at the first empty cell, so cells after it keep the default formatting.
        for (int k = 0; k < Colno; k++) {
            string cellText = e.Item.Cells[k].Text;
            Session["tempdata"] = cellText;
            if (e.Item.Cells[k].Text != "") {

                if (currRow == rowNo + 1 || k == Colno - 1) {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size = 8;
                    e.Item.Cells[k].Font.Bold = true;
                }
                // Italic applies to indexes in headers, except on item rowNo + 1.
                if (headers.Contains(k) && currRow != rowNo + 1) {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size = 8;
                    e.Item.Cells[k].Font.Italic = true;
                }
                else {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size = 8;
                }
            }
            else {
                break;
            }
        }
        // tempdata holds the text of the last cell examined. When that text is non-empty, columns
        // from s onward are right-aligned; for example, s=2 and Colno=5 right-aligns columns 2, 3
        // and 4.
        string data = Session["tempdata"].ToString();
        
        s = (int)Session["rowGroupCnt"];
        if (data != "") {
            for (int j = s; j < Colno; j++) {
                e.Item.Cells[j].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }

    /// <summary>
    /// Shows or hides all three grid navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal) {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument must be a boxed int page index. The handler rebinds from Session[Id] and
    /// refreshes Colno and ColNo so item formatting covers the right width.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
        exp.WriteToLog("Test.aspx.cs :dgLeftNav_Command ", "");
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, with its own log label.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
        exp.WriteToLog("Test.aspx.cs :dgCenterNav_Command ", "");
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, with its own log label.
    /// </summary>
    protected void dgRightNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e) {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
        exp.WriteToLog("Test.aspx.cs :dgRightNav_Command ", "");
    }

    /// <summary>
    /// On the first request, buffering is turned off and a wait image plus a hidden body div are
    /// flushed at once, with a jQuery ready handler that shows the body and hides the image.
    /// base.OnLoad then raises Load, so Page_Load runs while the wait image is already showing.
    /// </summary>
    protected override void OnLoad(System.EventArgs e) {
        if (!IsPostBack) {
            Response.Buffer = false;
            Response.Write(@"<div id='msg' style='top: 150px;POSITION: absolute; left: 400px; text-align: center'><img id='Image1' src='./images/wait.gif' /></div><div id='body' style='display:none;'></div>"
                        + "<script type='text/javascript'>$(document).ready(function() { $('#body').show(); $('#msg').hide();});</script>");
            Response.Flush();
        }
        base.OnLoad(e);
    }

    protected override void Render(HtmlTextWriter writer) {
        // On the first request, any response content still held is cleared before the page
        // renders.
        if (!IsPostBack) { Response.Clear(); Response.ClearContent(); }
        base.Render(writer);
    }

    /// <summary>
    /// Opens the file in Excel and saves it back to the same path in xlWorkbookNormal format.
    /// Setting IsExcelErrorDebug to TRUE, in any case, adds entries to the daily Excel error log.
    /// Every failure is logged and swallowed, and the file is left as it was.
    /// </summary>
    public void SaveAsExcel(string strFilePath) {
        string excelErrorLog = "";
        Excel.Application excelApp = null;
        Excel.Workbook xlBook = null;
        try {
            string ConString = ConfigurationManager.AppSettings["ConnectionString"];
            OdbcConnection Myconnectionsql = new OdbcConnection(ConString);
            Myconnectionsql.Open();
            OdbcCommand cmSettingsLogic = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", Myconnectionsql);
            // A missing IsExcelErrorDebug row makes ToString throw on null; the general catch logs
            // it, and the file is not converted.
            excelErrorLog = cmSettingsLogic.ExecuteScalar().ToString();
            Myconnectionsql.Close();

            if (excelErrorLog.ToUpper().Equals("TRUE")) {
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method Start ");
                if (File.Exists(strFilePath)) {
                    FileInfo htmlFileInfo = new FileInfo(strFilePath);
                    WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + htmlFileInfo.Length.ToString());
                }
                currentProcess = Process.GetCurrentProcess();
                // For diagnostics, counts Excel processes before the application object is
                // created; the same count is logged again after saving.
                Process[] objProcess = Process.GetProcessesByName("Excel");
                int count = objProcess.Length;
                WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", count.ToString());
            }

            excelApp = new Excel.Application();
            if (excelErrorLog.ToUpper().Equals("TRUE") && excelApp != null) {
                WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
            }
            excelApp.SheetsInNewWorkbook = 1;
            xlBook = excelApp.Workbooks.Open(strFilePath);
            // With alerts off, saving over the file that is already open does not prompt.
            excelApp.DisplayAlerts = false;
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            xlBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false,
                Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges);
            if (excelErrorLog.ToUpper().Equals("TRUE") && excelApp != null) {
                WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");
                FileInfo htmlFileInfo = new FileInfo(strFilePath);
                WriteToExcelErrorLog("Excel File Size : ---- ", htmlFileInfo.Length.ToString());
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;

            // Closes the workbook, quits Excel and releases both COM objects.
            xlBook.Close(true, strFilePath);

            excelApp.Workbooks.Close();
            excelApp.Quit();
            //Release an instance of Excel WorkBook            
            System.Runtime.InteropServices.Marshal.ReleaseComObject(xlBook);

            //Release an instance of Excel Application                           
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            // Clearing excelApp makes the finally block do nothing after success; after a failure
            // it releases whatever is still held.
            excelApp = null;

            if (excelErrorLog.ToUpper().Equals("TRUE")) {
                currentProcess = Process.GetCurrentProcess();
                Process[] objProcess = Process.GetProcessesByName("Excel");
                int count = objProcess.Length;
                WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", count.ToString());
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method End ");
            }

        }
        catch (COMException cEx) {
            if (excelErrorLog.ToUpper().Equals("TRUE")) {
                WriteToExcelErrorLog("Excel File Exception : ---- ", cEx.Message.ToString());
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + cEx.StackTrace.ToString());
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + cEx.Message.ToString());

        }
        catch (Exception ex) {
            if (excelErrorLog.ToUpper().Equals("TRUE")) {
                WriteToExcelErrorLog("Excel File Exception : ---- ", ex.Message.ToString());
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());

        }
        finally {
            if (excelApp != null) {
                if (xlBook != null) {
                    releaseObject(xlBook);
                }
                try {
                    // Quit can fail if Excel is already gone; that COMException is ignored so that
                    // the release still runs.
                    excelApp.Quit();
                }
                catch (COMException) {
                }
                releaseObject(excelApp);
            }
        }

    }

    /// <summary>
    /// Appends an entry to a daily file in the Log folder under the IMPORTPATH setting. Any
    /// failure, including a missing setting, is written to the general log.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message) {
        var appType = "";
        var appGenre = "";
        try {
            string ConString = ConfigurationManager.AppSettings["ConnectionString"];
            OdbcConnection Myconnectionsql = new OdbcConnection(ConString);
            Myconnectionsql.Open();
            OdbcCommand cmSettingsLogic = new OdbcCommand("select name from settings where id='REPORTPATH'", Myconnectionsql);
            // Stores the REPORTPATH setting in the rptPath field as a side effect.
            rptPath = cmSettingsLogic.ExecuteScalar().ToString();
            cmSettingsLogic = new OdbcCommand("select name from settings where id='IMPORTPATH'", Myconnectionsql);
            string impPath = cmSettingsLogic.ExecuteScalar().ToString();
            impPath = impPath + "\\Log\\";
            // One file per day, named ExcelErrorLog_ followed by yyyyMMdd and .txt, created when
            // it does not yet exist.
            string filename = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            if (!File.Exists(impPath + filename)) {
                File.Create(impPath + filename).Close();
            }
            TextWriter tw = new StreamWriter(impPath + filename, true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(DateTime.Now);
            // appType and appGenre are empty strings, so entries start with two empty fields, for
            // example " ###  ### Fn ### msg".
            if (appType != null && appGenre != null) {
                tw.WriteLine(appType + " ### " + appGenre + " ### " + FunctionName + " ### " + message);
            }
            else {
                tw.WriteLine(FunctionName + " ### " + message);
            }
            tw.Close();
        }
        catch (Exception ex) {
            exp.WriteToLog(" Test.aspx.cs :WriteToExcelErrorLog()", ex.ToString());
        }
    }

    /// <summary>
    /// Builds a workbook through COM: rows 1 to 6 hold header texts, row 7 holds column names when
    /// isColumnHeader is set, and data starts at row 8. The workbook is saved as
    /// ManualExcelsheet/fileName and opened in a popup. isSrno is not read here.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno) {
        // This local array takes the name of the fvClause field within this method; it holds the
        // six header texts in row order.
        string[] fvClause = new string[6];
        fvClause[0] = CName;
        fvClause[1] = ReportTitle;
        fvClause[2] = "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
        fvClause[3] = Control;
        fvClause[4] = WC;
        fvClause[5] = Criteria;
        int j = 0;
        int rw = 0;
        int rowCount = 0;
        int rownumber = 0;
        double cInt = 0;
        string cStr = string.Empty;
        // Exact date formats tried on each value, with invariant month names.
        string[] formats = { "dd-MMM-yyyy", "dd-MMM-yyyy HH:mm:ss", "dd/MMM/yyyy" };
        DateTime dttime;
        DataTable dtData = ds.Tables[0];
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Export To Excel Start Using ExcelObject dtData.row.count  ---- " + dtData.Rows.Count.ToString());
        Excel.Application appApplication = null;
        Excel.Workbook wbWorkBook = null;
        Excel.Worksheet wbSheet = null;
        object misValue = System.Reflection.Missing.Value;
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Application and Workbook Worksheet class iniallise with null ---- ");
        appApplication = new Excel.ApplicationClass();
        appApplication.SheetsInNewWorkbook = 1;
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "appApplication of Application class created and assign appApplication.SheetsInNewWorkbook = 1; ---- ");
        wbWorkBook = appApplication.Workbooks.Add(misValue);
        wbSheet = (Excel.Worksheet)wbWorkBook.Worksheets[1];
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "wbWorkBook and wbSheet of Application class created ---- ");
        // The file goes into the ManualExcelsheet folder, and file is the same path relative to
        // the site, used by the popup.
        string path = Server.MapPath("~/ManualExcelsheet");
        string strFilePath = Path.Combine(path, fileName);
        string file = "ManualExcelsheet/" + fileName;
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "FileName---- " + file + " and strFilePath --" + strFilePath);
        try {
            string[,] arrayOfHeaders = new string[fvClause.Length + 1, 1];
            // Has one more row than the table; that last row stays null and comes out as empty
            // cells.
            object[,] valueArray = new object[dtData.Rows.Count + 1, dtData.Columns.Count];
            string[,] columnName = new string[1, dtData.Columns.Count];

            int i = 0;
            int headerCol = 0;
            // Each header text goes into its own row, merged across as many columns as the table
            // has; rows 1 to 6 are then coloured Chocolate.
            for (j = 0; j < fvClause.Length; j++) {
                string headerText = fvClause[j];
                arrayOfHeaders[i, headerCol] = headerText;
                i++;
                wbSheet.get_Range("A" + i.ToString(), wbSheet.get_Range(wbSheet.Cells[i, 1], wbSheet.Cells[i, dtData.Columns.Count])).Merge(true);
                wbSheet.get_Range("A" + i.ToString(), wbSheet.get_Range(wbSheet.Cells[i, 1], wbSheet.Cells[i, dtData.Columns.Count])).Value2 = headerText;
            }
            wbSheet.get_Range("A1", wbSheet.get_Range(wbSheet.Cells[1, 1], wbSheet.Cells[6, dtData.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);
            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Before ForEach Loop datatable dtData row count" + dtData.Rows.Count);
            var strreformat = string.Empty;
            var myFormat = string.Empty;
            foreach (DataRow row in dtData.Rows) {
                j = 0;
                rw = 0;
                rowCount++;
                foreach (DataColumn column in dtData.Columns) {
                    strreformat = string.Empty;
                    // Column names are copied while the second data row is processed, so a table
                    // with fewer than two rows leaves row 7 blank.
                    if (rowCount == 2) {
                        columnName[0, j] = dtData.Columns[j].ColumnName;
                        j++;
                    }
                    if (row[column] != null && !string.IsNullOrEmpty(row[column].ToString())) {
                        cStr = row[column].ToString();
                        // Numeric text that contains a dot becomes a decimal rounded to 3 places
                        // (12.34567 becomes 12.346); other numeric text becomes a double.
                        if (double.TryParse(cStr, out cInt) && !(double.IsNaN(cInt) || double.IsInfinity(cInt))) {
                            if (cStr.Contains(".")) {
                                valueArray[rownumber, rw] = Math.Round(Convert.ToDecimal(cStr), 3);
                            }
                            else
                                valueArray[rownumber, rw] = Convert.ToDouble(cStr);
                        }
                        // The chain below writes the slot last for every non-empty value. A date
                        // that matches one of the formats is stored as text: dd/MMM/yyyy when its
                        // time is midnight, otherwise dd-MMM-yyyy HH:mm:ss. Any other value is
                        // stored as its trimmed text.
                        if (!string.IsNullOrEmpty(cStr) && DateTime.TryParseExact(cStr.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dttime)) {
                            strreformat = dttime.ToString("dd-MMM-yyyy HH:mm:ss");
                            valueArray[rownumber, rw] = (strreformat.Trim());

                            if (dttime.TimeOfDay == TimeSpan.Zero) {
                                strreformat = dttime.ToString("dd/MMM/yyyy");
                            }
                            else {
                                strreformat = dttime.ToString("dd-MMM-yyyy HH:mm:ss");
                            }
                            valueArray[rownumber, rw] = (strreformat.Trim());

                        }
                        else if (!string.IsNullOrEmpty(cStr) && DateTime.TryParseExact(cStr.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dttime)) {
                            strreformat = dttime.ToString("dd-MMM-yyyy HH:mm:ss");
                            valueArray[rownumber, rw] = strreformat.ToString().Trim();
                        }
                        else if (!string.IsNullOrEmpty(cStr) && DateTime.TryParse(cStr, out dttime) && !string.IsNullOrEmpty(myFormat)) {
                            strreformat = dttime.ToString(myFormat);
                            valueArray[rownumber, rw] = strreformat.ToString().Trim();
                        }
                        else {
                            valueArray[rownumber, rw] = row[column].ToString().Trim();
                        }
                    }
                    else {
                        // Null or empty values become empty strings.
                        valueArray[rownumber, rw] = "";
                    }
                    rw++;
                }
                rownumber++;
            }

            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "After ForEach Loop datatable dtData row count" + dtData.Rows.Count);
            // Bold column names on a LightCyan background in row 7.
            if (isColumnHeader) {
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Value2 = columnName;
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Font.Bold = true;
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
            }
            // Writes the whole array in one range assignment starting at row 8, then autofits the
            // columns.
            wbSheet.get_Range(wbSheet.Cells[8, 1], wbSheet.Cells[dtData.Rows.Count + 8, dtData.Columns.Count]).Value2 = valueArray;
            wbSheet.get_Range(wbSheet.Cells[8, 1], wbSheet.Cells[dtData.Rows.Count + 8, dtData.Columns.Count]).EntireColumn.AutoFit();
            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "After Data array assign to wbSheet");
            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Before Download file from folder filename--" + file.ToString());
            // Registers the popup script; the file itself is saved in the finally block, which
            // runs before the response goes out.
            var relativePath = "<script language=JavaScript>window.open('" + file + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript")) {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", relativePath);
            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex) {
            // Logs the row index and the last value text that was reached, so a failing cell can
            // be traced.
            exp.WriteToLog("GenerateExcelUsingExcelObject()", "row number-" + rownumber + " Error in Value-" + cStr);
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally {
            // Saves to strFilePath on close, whether or not filling succeeded, then quits Excel
            // and releases the COM objects.
            wbWorkBook.Close(true, strFilePath, misValue);
            appApplication.Workbooks.Close();
            appApplication.Quit();
            releaseObject(appApplication);
            releaseObject(wbWorkBook);
            releaseObject(wbSheet);
        }
    }

    /// <summary>
    /// Matches optional leading minus signs followed only by digits, commas and dots. For example,
    /// -1,234.5 matches, while 1e5 and an empty string do not.
    /// </summary>
    public bool IsNumber(string strValue) {
        return Regex.Match(strValue, @"^-*[0-9,\.]+$").Success;
    }

    /// <summary>
    /// Releases one COM reference and logs any failure.
    /// </summary>
    private void releaseObject(object exbook) {
        try {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex) {
            exp.WriteToLog(" Test.aspx.cs :releaseObject()", ex.ToString());
        }
        finally {
            // Forces a garbage collection on every call, whether or not the release succeeded.
            GC.Collect();
        }
    }
}
}
