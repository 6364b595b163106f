/*
 * Runs a report query whose SQL text is held in session state, tidies the result's column names
 * and cell values, binds the result to a paged DataGrid, and records the run in a report log and
 * an audit log. The resulting DataSet is cached in Session under the ID query-string value. Every
 * later postback (grid navigation, favourites, the export buttons) reads that cached copy instead
 * of querying again, so Page_Load must have succeeded on the first request for the same ID.
 * Exports are built as HTML, XLS, CSV or text by the Export helper and either streamed as an
 * attachment or written under the application root and opened in a popup. XLS files can be turned
 * into real workbooks through Excel COM automation, which is opened, saved, quit and released in a
 * fixed order. On the first request OnLoad flushes a waiting image before the slow query, and
 * Render clears the buffer before the page itself is written.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;
using Ionic.Zip;

using Smile.net;

/// <summary>
/// Page class for the report view; IRequiresSessionState marks the handler as needing read-write
/// session state, which every handler here depends on because all report inputs and the cached
/// dataset live in Session.
/// </summary>
public class Test : System.Web.UI.Page, IRequiresSessionState
{

    /// <summary>
    /// Protected control fields are matched by ID to controls declared in the page markup; the
    /// three buttons and the favourite link get their Click handlers in InitializeComponent.
    /// </summary>
    protected Label lblReportTitle;
    protected LinkButton lnkBtnFavoutrite;
    protected Label lblControl;
    protected Label lblWC;
    protected Label lblRptCriteria;
 
    protected CheckBox chkSrNo;
    protected CheckBox chkColHead;
    /// <summary>
    /// The selected index picks the export format in btnExcel_Click: 0 HTML, 1 XLS, 2 CSV, 3 text;
    /// Page_Load preselects index 1.
    /// </summary>
    protected DropDownList cmbFormat;
        
    protected Button btnExcel;
    protected Button btnDSExport;
    protected Button btnText;
    protected DataGrid dgReportGrid;

    /// <summary>
    /// Each navigator raises a Command whose argument is the target page index; the handlers below
    /// rebind the grid from the cached dataset.
    /// </summary>
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected HtmlForm Form1;
    /// <summary>
    /// Company name read from Session["CompName"]; the text and DS exports pass it to the Export
    /// helper, while btnExcel_Click uses the name from the settings table instead.
    /// </summary>
    private string CompName;
    private int sessColNo;

    /// <summary>
    /// fvClause and fvControl are rebuilt from Session on the first load and in the favourite
    /// handler as one-line summaries of the report's grouping, filter, order, having, data and
    /// criteria settings.
    /// </summary>
    private string fvControl = "";
    private string ControlId = "";
    private string fvClause = "";
    /// <summary>
    /// Value of the ID query-string parameter; it suffixes most per-report session keys (ControlId,
    /// fvrowGrp, selection and others) and is itself the key of the cached DataSet, so several
    /// reports opened in one session keep separate data.
    /// </summary>
    private string Id = "";
    /// <summary>
    /// A new page instance is created for every request, so oDS, Colno, rowNo and the other
    /// instance fields start fresh on each postback; only values put into Session survive.
    /// </summary>
    private DataSet oDS = new DataSet();
    private DataTable dt = new DataTable();
    /// <summary>
    /// Column and row counts of the first result table, set on the first load (Colno also in the
    /// navigator handlers); dgReportGrid_ItemDataBound uses them to bound its cell loop and to pick
    /// bold cells.
    /// </summary>
    private int Colno;
    private int rowNo;
    /// <summary>
    /// Column indexes that dgReportGrid_ItemDataBound renders in italic.
    /// </summary>
    private ArrayList headers = new ArrayList();
    private string isProgressLoad = "No";
    /// <summary>
    /// Export helper that formats the dataset for each export type and writes the report and error
    /// logs.
    /// </summary>
    private Export exp = new Export();
    private string strCmd = "";
    private AreaTree areaObj = new AreaTree();
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Start column of right alignment in dgReportGrid_ItemDataBound, read from
    /// Session["rowGroupCnt"]; cells before it stay left aligned.
    /// </summary>
    private int s;
    private int cindex;
    /// <summary>
    /// Counts calls to dgReportGrid_ItemDataBound within one request; compared with rowNo + 1 to
    /// single out one item for bold text.
    /// </summary>
    private int currRow;

    /// <summary>
    /// Typed view of the request's profile; the cast throws if the profile is not a DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// Typed view of the running application object of the global.asax class.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Does its real work only on the first request: reads report settings from Session, executes
    /// Session["strSql"] through ODBC, renames columns and strips brace prefixes from cell values,
    /// caches the dataset under Session[Id], binds the grid and writes report and audit log
    /// entries. Postbacks only refresh strDynHideCols and Id, leaving rebinding to the event
    /// handlers.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
           string SessionId = this.Session.SessionID;

        // A request without the ID parameter fails here with a NullReferenceException, before any
        // other work.
        Id = Request.QueryString["ID"].ToString();

        // A missing session entry leaves strDynHideCols as an empty string.
        if (Session["strDynHideCol"] != null)
        {
            strDynHideCols = (string)Session["strDynHideCol"];
        }
        else
        {
            strDynHideCols = "";
        }

        if (!Page.IsPostBack)
        {
             Colno = 0;
             rowNo = 0;
                cmbFormat.Visible = true;
                // Index 1 preselects the XLS option, so btnExcel_Click exports to XLS unless the
                // user picks another format.
                cmbFormat.SelectedIndex = 1;
                chkSrNo.Visible = true;
                chkColHead.Visible = true;

                CompName = (string)Session["CompName"];
                // The title is the stored report title, a space and Session["wClause"]; a missing
                // entry concatenates as an empty string.
                lblReportTitle.Text = (string)Session["ReportTitle"] + " " + (string)Session["wClause"];
                lblWC.Text = (string)Session["rptWC"];
                lblRptCriteria.Text = (string)Session["Criteria"];
                lblControl.Text = (string)Session["ControlHead"];
                ControlId = (string)Session["ControlId" + Id];
                // Each ToString call throws if its session entry is missing, so all seven fv
                // entries for this ID must be present before the page is requested.
                fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
                fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];

                string[] monthname = new string[13];
                monthname[1] = "JAN";
                monthname[2] = "FEB";
                monthname[3] = "MAR";
                monthname[4] = "APR";
                monthname[5] = "MAY";
                monthname[6] = "JUN";
                monthname[7] = "JUL";
                monthname[8] = "AUG";
                monthname[9] = "SEP";
                monthname[10] = "OCT";
                monthname[11] = "NOV";
                monthname[12] = "DEC";

                string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                OdbcConnection conn = new OdbcConnection(connectionString);
                OdbcCommand cmd = new OdbcCommand();

                // Breadcrumbs stored in Session naming this method and the step reached;
                // ErrorPosition is moved on before the AcceptChanges step.
                Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before OdbcDataAdapter()";

                try
                {
                    conn.Open();
                    // The SQL text is executed exactly as stored in Session["strSql"];
                    // CommandTimeout 0 lets a long report query run without a time limit.
                    strCmd = (string)Session["strSql"];
                    cmd.Connection = conn;
                    cmd.CommandText = strCmd;
                    cmd.CommandTimeout = 0;
                    OdbcDataAdapter adapt = new OdbcDataAdapter();
                    adapt.SelectCommand = cmd;
                    DateTime startdatetime = DateTime.Now;
                    
                    string currstartdatetime = DateTime.Now.ToString("T");
                    
                    // The generation timestamp is taken before the query runs, so it marks the
                    // request start rather than the end of the fetch.
                    Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
                    adapt.Fill(oDS);
                    DateTime enddatetime = DateTime.Now;
                    // Elapsed query time as the difference of two times of day; for example a
                    // start at 10:00:05 and an end at 10:02:07 gives 0:2:2 in the report log line
                    // below. This local dt hides the dt field inside the try block.
                    TimeSpan dt = DateTime.Now.TimeOfDay - startdatetime.TimeOfDay;
                    // The unboxing cast throws if rowGroupCnt is missing or not an int; that
                    // exception is not handled by the OdbcException catch below, and only the
                    // finally block runs.
                    s = (int)Session["rowGroupCnt"];

                     // Column names are normalised one by one; strtemp keeps the original name
                     // throughout, so a later brace or colon rule overrides any name found in
                     // Reportcontrolmaster.
                     if (oDS.Tables.Count > 0)
                     {
                         Colno = oDS.Tables[0].Columns.Count;
                         rowNo = oDS.Tables[0].Rows.Count;
                         string strtemp = "";
                         for (int u = 0; u < Colno; u++)
                         {

                             strtemp = oDS.Tables[0].Columns[u].ColumnName.ToString();
                             int x = 0; int y = 0; string strtemp1 = "";

                             // A column name that matches a controlid in Reportcontrolmaster is
                             // replaced by its controlname; ODBC parameters are positional, so
                             // only the ? placeholder and the value matter, not the "@controlid"
                             // name.
                             OdbcCommand cmd1 = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", conn);
                             cmd1.Parameters.AddWithValue("@controlid", strtemp);
                             string str = (string)cmd1.ExecuteScalar();
                             if (str != null)
                             {
                                 oDS.Tables[0].Columns[u].ColumnName = str;
                             }


                             // A name starting with "{" loses its first "{...}" block; for example
                             // "{3}Amount" becomes "Amount".
                             if (strtemp.StartsWith("{"))
                             {

                                 strtemp1 = "";
                                 x = strtemp.IndexOf("}");
                                 y = strtemp.IndexOf("{");
                                 strtemp1 = strtemp.Substring(y, (x - y + 1));
                                 strtemp = strtemp.Replace(strtemp1, "");
                                 oDS.Tables[0].Columns[u].ColumnName = strtemp;
                             }
                             if (strtemp.IndexOf(":{") > 0 && strtemp.LastIndexOf(":") == 0)
                             {
                                 x = strtemp.IndexOf(":");
                                 strtemp1 = strtemp.Substring(x + 1);
                                 strtemp = strtemp1;
                                 strtemp1 = strtemp.Replace(strtemp.Substring(strtemp.IndexOf(":{") + 1, 4), "");
                                 strtemp = strtemp1;
                                 oDS.Tables[0].Columns[u].ColumnName = strtemp1;

                             }
                             else if (strtemp.IndexOf(":{") >= 0)
                             {
                                 // Names containing ":{" have each ":{...}" block replaced by "-",
                                 // with a leading "-" dropped, and then every remaining colon
                                 // removed. Example: "REGION:{2}NORTH" becomes "REGION-NORTH", and
                                 // ":{1}AREA" becomes "-AREA" and then "AREA". Each block is cut
                                 // up to the first "}" in the whole name.
                                 strtemp1 = "";

                                 while (strtemp.IndexOf(":{") >= 0)
                                 {
                                     x = strtemp.IndexOf("}");
                                     y = strtemp.IndexOf(":{");
                                     strtemp1 = strtemp.Substring(y, (x - y + 1));
                                     strtemp = strtemp.Replace(strtemp1, "-");

                                     if (strtemp.IndexOf("-") == 0)
                                     {
                                         x = strtemp.IndexOf("-");
                                         strtemp1 = strtemp.Substring(x + 1);
                                         strtemp = strtemp1;
                                     }

                                 }

                                 // Replace on the one-character string removes every colon at
                                 // once, so this loop ends after a single pass.
                                 while (strtemp.IndexOf(":") >= 0)
                                 {
                                     strtemp1 = strtemp.Substring(strtemp.IndexOf(":"), 1);
                                     strtemp1 = strtemp.Replace(strtemp1, "");
                                     strtemp = strtemp1;
                                 }
                                 oDS.Tables[0].Columns[u].ColumnName = strtemp;
                             }
                             else if (strtemp.IndexOf(":") >= 0)
                             {
                                 // Names with plain colons get every colon turned into "-", then a
                                 // leading "-" is dropped: "A:B" becomes "A-B" and ":QTY" becomes
                                 // "QTY". strtemp1 holds the same text as strtemp by the time it
                                 // is assigned as the column name.
                                 strtemp1 = "";
                                 while (strtemp.IndexOf(":") >= 0)
                                 {
                                     strtemp1 = strtemp.Substring(strtemp.IndexOf(":"), 1);
                                     strtemp1 = strtemp.Replace(strtemp1, "-");
                                     strtemp = strtemp1;
                                 }
                                 if (strtemp.IndexOf("-") == 0)
                                 {
                                     x = strtemp.IndexOf("-");
                                     strtemp1 = strtemp.Substring(x + 1);
                                     strtemp = strtemp1;
                                 }
                                 oDS.Tables[0].Columns[u].ColumnName = strtemp1;
                             }

                         }
                     }
                         Session["ErrorPosition"] = "Before AcceptChanges()";
                         // Each cell value containing "{" keeps only the text after its first "}",
                         // so "{2}NORTH" is stored as "NORTH". rowNo and Colno are still 0 when no
                         // table came back, so the loops then do nothing.
                         for (int i = 0; i < rowNo; i++)
                         {

                             for (int j = 0; j < Colno; j++)
                             {
                                 string strCheck = oDS.Tables[0].Rows[i].ItemArray.GetValue(j).ToString();
                                 if (strCheck.IndexOf("{") >= 0)
                                 {
                                     int q = strCheck.IndexOf("}");
                                     string p = strCheck.Substring(q + 1);
                                     strCheck = p;
                                     oDS.Tables[0].Rows[i][j] = strCheck;
                                 }
                                 // When the result has a CHALAN column and the cell at index
                                 // cindex is empty, CHALAN in that row is set to "UNKNOWN"; the
                                 // check runs once per cell, so the assignment repeats for every
                                 // column of such a row.
                                 if (oDS.Tables[0].Columns.Contains("CHALAN") && Convert.ToString(oDS.Tables[0].Rows[i].ItemArray.GetValue(cindex)) == "")
                                 {
                                     string s = "UNKNOWN";
                                     DataRow row = oDS.Tables[0].Rows[i];
                                     row["CHALAN"] = s;
                                     row.AcceptChanges();
                                     oDS.Tables[0].Rows[i].ItemArray.SetValue(s, 3);
                                     oDS.Tables[0].AcceptChanges();
                                 }
                             }
                         }
                         // AcceptChanges makes all edits above the rows' original values before
                         // the dataset is cached and bound.
                         if (oDS.Tables.Count > 0)
                         {
                             oDS.Tables[0].AcceptChanges();
                         }

                    // Session["RowCount"] sets the page size; a missing entry converts to 0,
                    // which, like any value of 0 or below, shows all rows on one page.
                    int ncount = Convert.ToInt32(Session["RowCount"]);
                   if (ncount > 0)
                   {
                        dgReportGrid.AllowPaging = true;
                        dgReportGrid.PageSize = ncount;
                   }
                   else
                   {
                       dgReportGrid.AllowPaging = false;
                   }

                    // For AuditFile generation


                    string strRptName = Session["wClause"].ToString().Replace(',', ' ');



                    // One report-log line of quoted, comma-joined fields: title, user, current
                    // time, row and column groups, wClause, criteria, query start, fill end,
                    // current time again, elapsed hours:minutes:seconds, and the SQL text.
                    exp.WriteToReportLog("\"" + (string)Session["ReportTitle"] + "\",\"" + (string)Session["UserName"] + "\",\"" + DateTime.Now + "\",\"" + (string)Session["fvrowGrp" + Id] + "\",\"" + (string)Session["fvcolGrp" + Id] + "\",\"" + (string)Session["wClause"] + "\",\"" + (string)Session["Criteria"] + "\",\"" + currstartdatetime + "\",\"" + enddatetime.ToString("T") + "\",\"" + DateTime.Now.ToString("T") + "\",\"" + dt.Hours + ":" + dt.Minutes + ":" + dt.Seconds + "\",\"" + (string)Session["strSql"]);

                    // oDS.Tables[0] throws here if the fill returned no table; that exception is
                    // not an OdbcException.
                    Session["ColNo"] = oDS.Tables[0].Columns.Count;

                     Colno = oDS.Tables[0].Columns.Count;
                     // The cached dataset is the single source for grid paging and all exports; if
                     // the session expires, those handlers get null from Session[Id].
                     Session[Id] = oDS;

                    // Only one GraphDSet exists per session, so the most recently loaded report
                    // replaces any earlier one.
                    Session["GraphDSet"] = oDS;
                    dgReportGrid.DataSource = oDS;
                    // DataBind raises dgReportGrid_ItemDataBound for each item, which relies on
                    // Colno and rowNo having been set above.
                    dgReportGrid.DataBind();
                    string strtemp2 = "";

                     strtemp2 = "";
                     strtemp2 = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();

  
                    // Double quotes become single quotes in the stored summary.
                    fvClause = strtemp2.Replace("\"", "'");
                    fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];

                    string Selection = Session["selection" + Id].ToString();
                    string gridId = "dgRG" + Id;
                    // The bound grid control is also kept in Session under "dgRG" plus the ID.
                    Session[gridId] = dgReportGrid;

                    AreaTree objareatree = areaObj;

                    string constr = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                    string sessionid = SessionId;
                    string user = (string)Session["UserId"];
                    string logdetails = lblReportTitle.Text + " Row: " + Session["fvrowGrp" + Id].ToString() + " Column: " + Session["fvcolGrp" + Id].ToString() + " WhereClause: " + Session["fvWhere" + Id].ToString();

                    // Audit entry built from the connection string, session ID, user and a summary
                    // of title, row and column groups and where clause; the error path writes the
                    // same entry with " WITH ERROR" appended.
                    objareatree.AddToAuditLog(constr, sessionid, user, logdetails, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    
                    
                }
                catch (OdbcException er)
                {
                    // Only ODBC failures reach this handler: it writes the error audit entry and
                    // the log, stores the message in Session["ErrorMessage"] and transfers to
                    // ErrorMessage.aspx. Server.Transfer ends the current request by throwing, so
                    // the finally block below still runs.
                    AreaTree objareatree = areaObj;

                    string constr = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                    string sessionid = SessionId;
                    string user = (string)Session["UserId"];
                    string logdetails = lblReportTitle.Text + " Row: " + Session["fvrowGrp" + Id].ToString() + " Column: " + Session["fvcolGrp" + Id].ToString() + " WhereClause: " + Session["fvWhere" + Id].ToString() + " WITH ERROR";

                    objareatree.AddToAuditLog(constr, sessionid, user, logdetails, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    exp.WriteToLog(" ReportShow.aspx.cs :Generate()",er.Message.ToString());
                    Session["ErrorMessage"] = er.Message.ToString();
                    Server.Transfer("ErrorMessage.aspx");
                }
                finally
                {
                    // Closes the connection on every path and marks the response as expired and
                    // uncacheable, so the browser fetches the report again instead of showing a
                    // stored copy. Setting Buffer back to true undoes the unbuffered output
                    // started in OnLoad.
                    conn.Close();
                    Response.Buffer = true;
                    Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                    Response.Expires = 0;
                    Response.CacheControl = "no-cache";
                }
                
            }         
    }
    #region Clear Cache

    /// <summary>
    /// Resolves the Internet cache folder of the account the process runs under on the server and
    /// empties it through ClearFolder.
    /// </summary>
    private void ClearInternetCacheFolder()
    {
        string fullPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
        System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(fullPath);
        ClearFolder(directoryInfo);
    }

    /// <summary>
    /// Deletes every file that is not read-only, then recurses into subfolders; the folders
    /// themselves remain. Only ArgumentException is caught and written to the response; other IO or
    /// access errors propagate to the caller.
    /// </summary>
    private void ClearFolder(System.IO.DirectoryInfo directoryInfo)
    {
        try
        {
            foreach (System.IO.FileInfo fileInfo in directoryInfo.GetFiles())
            {

                if (!fileInfo.IsReadOnly)
                {
                    fileInfo.Delete();
                }
            }
            foreach (System.IO.DirectoryInfo subfolder in directoryInfo.GetDirectories())
            {
                ClearFolder(subfolder);
            }
        }
        catch (ArgumentException e)
        {
            Response.Write(e.Message);
        }
    }
    #endregion

    #region Web Form Designer generated code

    /// <summary>
    /// Handlers are attached before base.OnInit so they are in place when the Load event and later
    /// postback events fire.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.lnkBtnFavoutrite.Click += new EventHandler(this.lnkBtnFavoutrite_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnDSExport.Click += new System.EventHandler(this.btnDSExport_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Load += new System.EventHandler(this.Page_Load);

        
    }



    #endregion



    /// <summary>
    /// Rebuilds fvClause and fvControl from Session, then writes a script straight into the
    /// response that opens AddFavouriteReport.aspx in a new window with the control ID, report
    /// title and ID. Because Response.Write runs during event handling, the script lands ahead of
    /// the page markup.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {

        // ToString throws if no ControlId was stored for this ID.
        ControlId = Session["ControlId" + Id].ToString();
        string strtemp2 = "";


        strtemp2 = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();

  
        fvClause = strtemp2.Replace("\"", "'");
        fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (string)Session["Criteria"];
        string Selection = Session["selection" + Id].ToString();
        // Every dynamic value is URL-encoded; selection and ReportHead are sent as the literal
        // two-character text ''.
        string Url = "AddFavouriteReport.aspx?ControlId=" + HttpUtility.UrlEncode(ControlId) + "&RptTitle=" + HttpUtility.UrlEncode(lblReportTitle.Text) + "&selection=''&ReportHead=''&ID=" + HttpUtility.UrlEncode(Id) + "";
        // JavaScriptStringEncode escapes the URL for use inside the double-quoted JavaScript
        // string.
        string url1 = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(Url) + "\";mywin.focus();</script>";
        Response.Write(url1);
    }

    /// <summary>
    /// Writes the Export_Master_Excel output to a fixed-name .xls file under the application root,
    /// optionally converts it through GenClass.SaveAsExcel, and registers a startup script that
    /// opens the file in a popup. ControlIds 501 to 505 each map to one file name; any other ID
    /// leaves the name empty.
    /// </summary>
    private void btnDSExport_Click(object sender, EventArgs e)
    {
        ControlId = (string)Session["ControlId" + Id];
        CompName = (string)Session["CompName"];
        string filename = "";
        if (ControlId == "501")
        {
            filename = "Sales_Analysis" + ".xls";
        }
        else if (ControlId == "502")
        {
            filename = "Purchase_Analysis" + ".xls";
        }
        else if (ControlId == "503")
        {
            filename = "Stock_Analysis" + ".xls";
        }
        else if (ControlId == "504")
        {
            filename = "Stock_Sales_Analysis" + ".xls";
        }
        else if (ControlId == "505")
        {
            filename = "TargetVsAchivement" + ".xls";
        }

        int n = (int)Session["ColNo"];
        string gridId = "dgRG" + Id;
        DataSet oDSS = new DataSet();
        // The cached dataset from the first load; after session expiry it is null and the Tables
        // access throws.
        oDSS = (DataSet)Session[Id];

        DataTable dds;
        dds = oDSS.Tables[0];

        string strExcel = "";
        string filePath = string.Empty;
        filePath = Server.MapPath(filename);
        // An existing file is deleted first because File.AppendText would otherwise add to its old
        // contents.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);
            strExcel = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDSS, chkColHead.Checked, chkSrNo.Checked);
            
            StreamWriter sw1 = File.AppendText(filePath);
            sw1.WriteLine(strExcel);
            sw1.Close();

            // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as "True" or
            // "false"; a missing entry throws at ToString.
            bool _isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (_isExcel == true)
            {
                // Conversion here goes through GenClass, not through this page's SaveAsExcel.
                objGen.SaveAsExcel(filePath);
            }

            string strScript = "<script language=JavaScript>window.open('" + filename + @"','" + filename + @"','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script key "clientScript" is registered only once per response, so a second
            // registration would be ignored.
            if (!(this.ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

    }

    /// <summary>
    /// Streams the text export of the cached dataset as a download named after the control ID (501
    /// to 505; other IDs give an empty file name). Response.End stops the request after the write,
    /// so no page markup follows the text.
    /// </summary>
    private void btnText_Click(object sender, EventArgs e)
    {
        ControlId = (string)Session["ControlId" + Id];
        CompName = (string)Session["CompName"];
        string filename = "";
        if (ControlId == "501")
        {
            filename = "Sales_Analysis" + ".txt";
        }
        else if (ControlId == "502")
        {
            filename = "Purchase_Analysis" + ".txt";
        }
        else if (ControlId == "503")
        {
            filename = "Stock_Analysis" + ".txt";
        }
        else if (ControlId == "504")
        {
            filename = "Stock_Sales_Analysis" + ".txt";
        }
        else if (ControlId == "505")
        {
            filename = "TargetVsAchivement" + ".txt";
        }

        // Clearing the response discards anything buffered so far, so the attachment holds only
        // the export text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = ""; 
        Response.ContentType = "application/vnd.text";
        string stext = "";

        stext = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

        Response.Write(stext);
        Response.End();
    }
    /// <summary>
    /// Reads the company name from the settings table, builds a per-user, time-stamped base file
    /// name from the control ID and exports the cached dataset in the format chosen in cmbFormat.
    /// HTML, CSV and text are streamed as attachments; XLS is written under the application root
    /// and opened in a popup.
    /// </summary>
    private void btnExcel_Click(object sender, EventArgs e)
    {
        string strcon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection conn = new OdbcConnection(strcon);
        OdbcCommand cmd = new OdbcCommand();
        conn.Open();
        OdbcCommand cmd1 = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", conn);
        // ExecuteScalar returns null if no COMPANYNAME row exists, and cName is then null for
        // every export.
        string cName = (string)cmd1.ExecuteScalar();
        conn.Close();
         
        string filename = "";

        // Control IDs 501 to 505, 525, 578 and 588 each choose a name part; ToString throws if no
        // ControlId is stored, and any other ID leaves filename empty, giving downloads named
        // ".html", ".csv" or ".txt".
        if (Session["ControlId" + Id].ToString() == "501")
        {
            // The timestamp has the pattern four-digit year, three-letter month, day, 12-hour
            // hour, minutes and seconds; parsing the current time's string back drops the
            // fractional seconds.
            filename = (string)Session["UserName"] + "_SalesAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "502")
        {
            filename = (string)Session["UserName"] + "_PurchaseAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "503")
        {
            filename = (string)Session["UserName"] + "_StockAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "504")
        {
            filename = (string)Session["UserName"] + "_StockAndSalesReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "505")
        {
            filename = (string)Session["UserName"] + "_TargetVsAchivement_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "525")
        {
            filename = (string)Session["UserName"] + "_InvoiceCount_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }        
        else if (Session["ControlId" + Id].ToString() == "578")
        {
            filename = (string)Session["UserName"] + "_WODAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        else if (Session["ControlId" + Id].ToString() == "588")
        {
            filename = (string)Session["UserName"] + "_OrderFullfilment_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "";
        }
        
        // Index 0 streams the HTML produced by Export_Master_Excel, 1 writes an XLS file, 2
        // streams CSV and 3 streams text; any other index produces nothing.
        if (cmbFormat.SelectedIndex == 0)
        {
            int n = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";
            string strText = "";

            string gridId = "dgRG" + Id;
            DataSet oDSS = new DataSet();
            oDSS = (DataSet)Session[Id];

            DataTable dds;
            dds = oDSS.Tables[0];

            strText = exp.Export_Master_Excel(cName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDSS, chkColHead.Checked, chkSrNo.Checked);

            Response.Write(strText);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 1)
        {
            string strExcel = "";
            DataSet oDSS = new DataSet();
            oDSS = (DataSet)Session[Id];

            string excelpath = string.Empty;
            string excelname = filename + ".xls";
            excelpath = Server.MapPath(excelname);
            // Deleting any earlier file keeps File.AppendText below from appending to it.
            if (File.Exists(excelpath))
                File.Delete(excelpath);

            // Control ID 501 builds a real workbook through Excel automation in the
            // ManualExcelsheet folder; every other ID writes the Export_Master_Excel text to the
            // .xls path and converts it with this page's SaveAsExcel when Session["IsExcel"] is
            // true.
            if (Session["ControlId" + Id].ToString() == "501")
            {

                GenerateExcelUsingExcelObject(oDSS, excelname, cName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], chkColHead.Checked, chkSrNo.Checked);
            }
            else
            {
                StringWriter sw = new StringWriter();

                HtmlTextWriter htw = new HtmlTextWriter(sw);
                strExcel = exp.Export_Master_Excel(cName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], oDSS, chkColHead.Checked, chkSrNo.Checked);

                StreamWriter sw1 = File.AppendText(excelpath);
                sw1.WriteLine(strExcel);
                sw1.Close();

                bool _isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (_isExcel == true)
                {
                    // This page's SaveAsExcel reopens the written file in Excel and saves it over
                    // itself as a binary workbook.
                    SaveAsExcel(excelpath);
                }

                string strScript1 = "<script language=JavaScript>window.open('" + excelname + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!(this.ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
                }
            }
        }
        else if (cmbFormat.SelectedIndex == 2)
        {

            int n = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";
            string strCSV = "";
            string gridId = "dgRG" + Id;
            DataSet oDSS = new DataSet();
            oDSS = (DataSet)Session[Id];

            DataTable dds;
            dds = oDSS.Tables[0];

            // The CSV export takes the first DataTable rather than the whole DataSet.
            strCSV = exp.Export_to_CSV(cName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], dds, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(strCSV);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string strText = "";

            strText = exp.Export_To_Text(cName, lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

            Response.Write(strText);
            Response.End();

        }
    }


    /// <summary>
    /// Sets Verdana 8 on every item's first cell, then walks the first Colno cells until it meets
    /// one with empty text: a cell gets bold when the item is the (rowNo + 1)th bound in this
    /// request or the cell is in the last column, and italic when its index is in headers and the
    /// item is not that one. Afterwards, if the last cell examined had text, cells from index s on
    /// are right-aligned.
    /// </summary>
    protected void dgReportGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 8;
        e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Left;

        currRow = currRow + 1;
        string strtemp;
        for (int k = 0; k < Colno; k++)
        {

            strtemp = e.Item.Cells[k].Text;
            // Session["tempdata"] ends up holding the text of the last cell examined, which
            // decides the right alignment below; with Colno at 0 the loop is skipped and the value
            // left by an earlier call is used.
            Session["tempdata"] = strtemp;

            if (e.Item.Cells[k].Text != "")
            {
                if (currRow == (rowNo + 1) || k == Colno - 1)
                {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size =  8;
                    e.Item.Cells[k].Font.Bold = true;
                }

                if (headers.Contains(k) && currRow != (rowNo + 1))
                {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size =  8;
                    e.Item.Cells[k].Font.Italic = true;

                }
                else
                {
                    e.Item.Cells[k].Font.Name = "Verdana";
                    e.Item.Cells[k].Font.Size =  8;  
                }
            }
            else
            {
                // The first empty cell ends the loop, so cells after it keep default styling.
                break;
            }
        }

        string strtemp1 = Session["tempdata"].ToString();
        // Example: rowGroupCnt 2 and Colno 5 right-align cells 2, 3 and 4, leaving the two
        // grouping columns left aligned.
        s = (int)Session["rowGroupCnt"];
                                
       
        if (strtemp1 != "")
        {
            for (int k = s; k < Colno; k++)
            {
               e.Item.Cells[k].HorizontalAlign = HorizontalAlign.Right;

            }

        }
    }

    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Moves the grid to the page index carried by the command argument, which must be a boxed int,
    /// and rebinds from the cached dataset. Colno is restored because instance fields start at 0 on
    /// a postback, while rowNo stays 0.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// On the first request, turns off buffering and flushes a waiting image plus a jQuery ready
    /// handler that shows #body and hides #msg, so the browser shows progress while base.OnLoad
    /// runs the slow Page_Load query. Page_Load's finally block turns buffering back on for the
    /// page output.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            Response.Buffer = false;
            Response.Write("<div id='msg' style='top: 150px;POSITION: absolute; left: 400px; text-align: center'><img id='Image1' src='./images/wait.gif' /></div><div id='body' style='display:none;'></div><script type='text/javascript'>$(document).ready(function() { $('#body').show(); $('#msg').hide();});</script>");
            Response.Flush();
        }
        base.OnLoad(e);
    }
    /// <summary>
    /// On the first request, clears whatever is still buffered before the page renders; the flushed
    /// waiting block has already been sent and stays in the browser.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        if (!IsPostBack)
        {
            Response.Clear();
            Response.ClearContent();
        }
        base.Render(writer);
    }
    /// <summary>
    /// Converts a file to the binary Excel workbook format in place: it opens the file, saves it
    /// over the same path as xlWorkbookNormal, closes the workbook, quits Excel and releases both
    /// COM objects. When the settings row IsExcelErrorDebug reads "TRUE" in any case, file sizes
    /// and Excel process counts go to the Excel error log. All exceptions are logged and swallowed,
    /// so callers cannot tell whether conversion succeeded.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        string strExcelErrorDebugValue = "";
        Excel.Application objXL = null;

        try
        {
            string strcon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(strcon);
            conn.Open();
            OdbcCommand cmd7 = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", conn);
            try
            {
                // A missing IsExcelErrorDebug row makes ExecuteScalar return null and ToString
                // throw; the outer catch logs it and no conversion happens.
                strExcelErrorDebugValue = cmd7.ExecuteScalar().ToString();
            }
            finally
            {
                conn.Close();
            }
            

            if (strExcelErrorDebugValue.ToUpper().Equals("TRUE"))
            {

                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method Start ");
                if (File.Exists(strFilePath))
                {
                    FileInfo objFileInfo = new FileInfo(strFilePath);
                    WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + objFileInfo.Length.ToString());
                }

                System.Diagnostics.Process currentProcess = Process.GetCurrentProcess();
                // The count of running Excel processes is logged before and after, which shows
                // whether instances are left behind.
                Process[] procsBefore = Process.GetProcessesByName("Excel");
                int countBefore = procsBefore.Length;
                WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", countBefore.ToString());
            }

            objXL = new Excel.ApplicationClass();
            if ((strExcelErrorDebugValue.ToUpper().Equals("TRUE")) && objXL != null)
            {
                WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
            }

            objXL.SheetsInNewWorkbook = 1;
            Excel.Workbook objWK = objXL.Workbooks.Open(strFilePath, Missing.Value, Missing.Value, Missing.Value,
                Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            // With alerts off, SaveAs over the file just opened replaces it without a prompt.
            objXL.DisplayAlerts = false;



            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            // xlWorkbookNormal writes the binary workbook format to the same path the text was
            // read from.
            objWK.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, false,
                false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                Missing.Value, Missing.Value, Missing.Value, Missing.Value);

            if ((strExcelErrorDebugValue.ToUpper().Equals("TRUE")) && objXL != null)
            {
                WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");
                FileInfo objFileInfo = new FileInfo(strFilePath);
                WriteToExcelErrorLog("Excel File Size : ---- ", objFileInfo.Length.ToString());
            }

            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " After Excel Saving");
            objXL.DisplayAlerts = true;
            objWK.Close(true, strFilePath, Missing.Value);                        

            // Close the excel manager and do the cleanup tasks

            objXL.Workbooks.Close();
            objXL.Quit();            

            //If these objects are not released manually then Excel would still be running.

            Marshal.ReleaseComObject(objWK);            
            Marshal.ReleaseComObject(objXL);            

            // Setting objXL to null stops the finally block from quitting and releasing Excel a
            // second time after a successful save.
            objXL = null;
            if (strExcelErrorDebugValue.ToUpper().Equals("TRUE"))
            {
                System.Diagnostics.Process currentProcess1 = Process.GetCurrentProcess();
                Process[] procsBefore1 = Process.GetProcessesByName("Excel");
                int countBefore1 = procsBefore1.Length;
                WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", countBefore1.ToString());
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method End ");
            }
        }        
        catch (System.Runtime.InteropServices.COMException exs)
        {
            if (strExcelErrorDebugValue.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", exs.Message.ToString());                
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + exs.StackTrace.ToString());            
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + exs.Message.ToString());            
        }
        catch (Exception ex)
        {
            if (strExcelErrorDebugValue.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", ex.Message.ToString());                
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());            
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // objXL is still set here only when an exception occurred after Excel started; the
            // block then tries to close and quit, ignoring any error, before releasing the object.
            if (objXL != null)
            {
                try
                {
                    objXL.DisplayAlerts = false;
                    objXL.Workbooks.Close();
                    objXL.Quit();
                }
                catch (Exception)
                {
                }
                releaseObject(objXL);
            }
        }
    }

    /// <summary>
    /// Appends an entry to ExcelErrorLog_yyyyMMdd.txt in the Log subfolder of the IMPORTPATH
    /// setting, one file per day, creating the file if needed. Each entry is a blank line, a dashed
    /// separator, a blank line, the current time and a line joined with " ### ". Any failure,
    /// including missing settings rows or a missing Log folder, is swallowed.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message)
    {
        string sUserName = "";
        string sDate = "";

        try
        {
            string strcon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(strcon);
            conn.Open();
            OdbcCommand cmd3 = new OdbcCommand("select name from settings where id='REPORTPATH'", conn);
            string reportpath = cmd3.ExecuteScalar().ToString();

            cmd3 = new OdbcCommand("select name from settings where id='IMPORTPATH'", conn);
            string importpath = cmd3.ExecuteScalar().ToString();
            importpath = importpath + "\\Log\\";

            string logfileName = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            if (!File.Exists(importpath + logfileName))
            {
                FileStream fs1 = File.Create(importpath + logfileName);
                fs1.Close();
            }

            TextWriter tw1 = new StreamWriter(importpath + logfileName, true);
            tw1.WriteLine(" ");
            tw1.WriteLine(" ------------------------------------------- ");
            tw1.WriteLine(" ");
            tw1.WriteLine(DateTime.Now);

            // Both values are empty strings, not null, so the first branch always runs and the
            // line begins " ###  ### " before the function name and message.
            if (sUserName != null && sDate != null)
            {
                tw1.WriteLine(sUserName + " ### " + sDate + " ### " + FunctionName + " ### " + message);
            }
            else
            {
                tw1.WriteLine(FunctionName + " ### " + message);
            }
            tw1.Close();
        }
        catch (Exception exc)
        {
            string error = exc.Message;
        }

    }

    /// <summary>
    /// Builds a new one-sheet workbook through Excel automation: six heading lines in column A, an
    /// optional bold column-name row, then all data rows written in one block, saved to the
    /// ManualExcelsheet folder when the workbook is closed in the finally block. A startup script
    /// opens the relative URL of that file in a popup. Exceptions during filling are logged and
    /// swallowed; failures while starting Excel, before the try, propagate to btnExcel_Click.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno)
    {
        DataTable dt = ds.Tables[0];      
        // creating Excel Application  
        Excel.Application excel = null;
        Excel.Workbook workbook = null;
        Excel.Worksheet worksheet = null;
        object missing = System.Reflection.Missing.Value;  

        excel = new Excel.ApplicationClass();  
        excel.SheetsInNewWorkbook = 1;

        workbook = excel.Workbooks.Add(missing);
        worksheet = (Excel.Worksheet)workbook.Worksheets.get_Item(1);

        // The file is saved at ManualExcelsheet/fileName under the application root, and
        // newFilePath is the matching relative URL for the popup.
        string fullPath = Server.MapPath("~/ManualExcelsheet");
        string fileFullPath = Path.Combine(fullPath, fileName);
        string newFilePath = "ManualExcelsheet/" + fileName;
        
        try  
        {  
            
            int rowcounter = 0;
            int column = 0;
            int row = 0;
            int rowcount = 0;
            string dbValue = "";

            // Six heading values: company, report title, generation time, control heading, rptWC
            // and criteria, placed in A1 to A6.
            string[] ss = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString(), Control, WC, Criteria};
            string[,] str = new string[ss.Length + 1, 1];
            // A two-dimensional object array lets one Value2 assignment write the whole data block
            // instead of one COM call per cell; it has one row more than the table.
            object[,] obj=new object[dt.Rows.Count+1,dt.Columns.Count];
            string[,] str2 = new string[1, dt.Columns.Count];

            int counter = 0;
            int dircounter = 0;
            for (int c = 0; c < ss.Length; c++)
            {
                string s = ss[c].ToString();

                str[counter, dircounter] = s;
                counter++;
            }
            foreach (DataRow dr in dt.Rows)
            {
                rowcounter = 0;
                column = 0;
                rowcount++;
                foreach (DataColumn dc in dt.Columns)
                {
                    // Column names are collected only while on the first data row, so an empty
                    // table leaves the header row with no names.
                    if (rowcount == 1)
                    {
                        str2[0, rowcounter] = dt.Columns[rowcounter].ColumnName;
                        rowcounter++;
                    }
                    
                    dbValue = dr[dc].ToString();
                    // Numeric text is stored as a number: values with "." become decimals rounded
                    // to three places, so "12.34567" is written as 12.346, and others become
                    // doubles, so "1,200" is written as 1200 where the comma is the group
                    // separator. Other text is trimmed.
                    if (IsNumber(dbValue))
                    {
                        if (dbValue.Contains("."))
                        {
                            obj[row, column] = Math.Round(Convert.ToDecimal(dbValue), 3);
                        }
                        else
                        {
                            obj[row, column] = Convert.ToDouble(dbValue);
                        }
                    }
                    else
                    {
                        obj[row, column] = dbValue.ToString().Trim();
                    }

                    column++;
                }
                row++;
            }

            //Assigning Value
            worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[ss.Length, 1])).Value2 = str;
            // The six heading cells are coloured chocolate.
            worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[ss.Length, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

            if (isColumnHeader)
            {
                // Row 7 (ss.Length + 1) holds the column names when isColumnHeader is true, in
                // bold on a light cyan fill; otherwise it stays empty.
                worksheet.get_Range(worksheet.Cells[ss.Length + 1, 1], worksheet.Cells[ss.Length + 1, dt.Columns.Count]).Value2 = str2;
                worksheet.get_Range(worksheet.Cells[ss.Length + 1, 1], worksheet.Cells[ss.Length + 1, dt.Columns.Count]).Font.Bold = true;
                worksheet.get_Range(worksheet.Cells[ss.Length + 1, 1], worksheet.Cells[ss.Length + 1, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            }
            // Data always starts at row 8 (ss.Length + 2); the range spans dt.Rows.Count + 1 rows,
            // matching the size of obj, whose last row stays empty.
            worksheet.get_Range(worksheet.Cells[ss.Length + 2, 1], worksheet.Cells[dt.Rows.Count + ss.Length + 2, dt.Columns.Count]).Value2 = obj;

            string strText = "<script language=JavaScript>window.open('" + newFilePath + @"','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!(this.ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strText);
            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }  
        catch (Exception ex)  
        {
            // Swallowing the exception after logging it still lets the finally block save and
            // close the workbook.
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Closing with true saves the workbook to fileFullPath, which is the step that
            // actually writes the file; Excel is then quit and the application, workbook and
            // worksheet objects released.
            workbook.Close(true, fileFullPath, Missing.Value);

            // Close the excel manager and do the cleanup tasks
            excel.Workbooks.Close();
            excel.Quit();
            
            //If these objects are not released manually then Excel would still be running.
            releaseObject(excel);
            releaseObject(workbook);
            releaseObject(worksheet);
        }

    }
    
    /// <summary>
    /// This accepts any number of leading hyphens followed by digits, commas and dots, when the
    /// text also parses as a decimal. For example, "1,234.5" matches, but "--3" does not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        // Both checks must pass: the pattern rejects spaces, a trailing minus and exponent
        // notation, while decimal.TryParse with the current culture rejects strings such as
        // "1.2.3" that the pattern lets through.
        decimal number;
        if (System.Text.RegularExpressions.Regex.Match(strValue, @"^-*[0-9,\.]+$").Success && decimal.TryParse(strValue, out number))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Releases one COM wrapper reference and then forces a garbage collection on every call,
    /// swallowing any release error; GenerateExcelUsingExcelObject passes the application, workbook
    /// and worksheet in turn, so three collections run.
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
        }
        finally
        {
            GC.Collect();
        }
    }  

    /// <summary>
    /// Holds Session["strDynHideCol"], refreshed by Page_Load on every request.
    /// </summary>
    private string strDynHideCols = "";
}
