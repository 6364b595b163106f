/*
 * Saves the current report selection as a favourite and sets who receives it, in what format and
 * on what schedule. Page_Load checks the user's right to this page and reads path and polling
 * settings. It disables the graph format when the selection cannot be charted, and on first load
 * it fills the user-type list, the user grid and the day list. The control event handlers keep the
 * grid, the chosen-users list box and the option controls in step as the form changes. btAdd_Click
 * checks for a duplicate title and validates the schedule, then insert() opens an ODBC transaction
 * on the shared connection to write FavouriteReport, ControlMaster, FavouriteReportUsers,
 * ControlAccessRights and DASHBOARD rows, mirroring the report and its users into XML files. The
 * get* helpers fill public period strings from today's date and the FirstMonth field.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CLImport;

/// <summary>
/// Code-behind for the page. A new instance serves each request, so every value the handlers need
/// is read again from Session, the query string or the posted controls on each postback rather than
/// kept in these fields.
/// </summary>
public class AddFavouriteReport : System.Web.UI.Page
{
    /// <summary>
    /// Server controls declared in the page markup; ASP.NET assigns each of these fields by
    /// matching the control id when it builds the page.
    /// </summary>
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager MainSM;
    protected Label lblReportCriteria;
    protected TextBox txtReportCriteria;
    protected TextBox txtReportTitle;
    protected CheckBox chkIsCompanyDashboard;
    protected TextBox txtTitleAlias;
    protected DropDownList cmbFormat;
    protected DropDownList cmbAction;
    protected DropDownList cmbFrequency;
    protected CheckBoxList chkDay;
    protected DropDownList cmbSendAt;
    protected TextBox txtSendAt;
    protected Label lblErrortxtSendAt;
    protected HtmlGenericControl None;
    protected TextBox txtStartTime;
    protected Label lblErrortxtStartTime;
    protected TextBox txtEndTime;
    protected Label lblErrortxtEndTime;
    protected TextBox txtPollingminutes;
    protected Label lblErrorPollingminutes;
    protected RadioButton rbtlBody;
    protected RadioButton rbtlAttachment;
    protected RadioButtonList rblShowFavtAs;
    protected RadioButton ChkIsPreProcessed;
    protected RadioButton ChkIsDashboard;
    protected CheckBox chkExecPerUser;
    protected RadioButton rdoBtnLineGraph;
    protected RadioButton rdoBtnBarGraph;
    protected RadioButton rdoBtnPieGraph;
    protected Button btnGenerate;
    protected Label lblErrorMsg;
    protected Label lblMessage;
    protected DropDownList ddlUserType;
    protected CheckBox chkAllRights;
    protected DataGrid grdControl;
    protected ListBox lsbxUsers;
    protected UpdatePanel UpdatePanel1;
    protected Button btAdd;
    protected Button btCancel;
    protected HtmlForm Form1;

    /// <summary>
    /// Set by btAdd_Click when any grid row is ticked and not reset afterwards; it lasts only for
    /// the current request because the page object does.
    /// </summary>
    private bool isUserCheckeds;
    /// <summary>
    /// Key of the FavouriteReport row, taken from favourite.GetId. It is used for the database
    /// rows, the DASHBOARD rows and the thumbnail file names, while insert() uses a separate XML id
    /// (newId) for the XML records.
    /// </summary>
    private string Id;
    private string demo;
    /// <summary>
    /// From the ControlId query value. Values 503 to 506 disable the graph format, and btAdd_Click
    /// sets "500" when the request carries no Id.
    /// </summary>
    private string ControlId;
    private string UserId;
    private string ReportTitle;
    private string Criteria;
    private string connectionString;
    private string query;
    /// <summary>
    /// Month number, 1 to 12, on which the year starts for getCurrentYear and getPreviousYear.
    /// Nothing in this class assigns it, so its default 0 applies unless other code sets it. With 0
    /// the year-end DateTime constructor throws, and the helpers log the exception.
    /// </summary>
    public int FirstMonth;
    private string strCmd;
    /// <summary>
    /// Holds the single character that follows "ROWCOL:" in the session selection text. A value of
    /// "1" or "2" blocks the graph format.
    /// </summary>
    private string RowCol;
    /// <summary>
    /// Shared connection that Page_Load, ChkDuplicateReportTitle, insert and insertBrandTracking
    /// open and close. GenerateMultipeChart reuses it while a transaction is pending on it.
    /// </summary>
    private OdbcConnection conn;
    /// <summary>
    /// Comma-split entries of the session "fvrowGrp" value for this ID. More than one entry blocks
    /// the graph format, and GenerateGraph passes the first entry to the chart builder.
    /// </summary>
    private string[] procString;
    /// <summary>
    /// Number of the user's favourites with the typed title, set by ChkDuplicateReportTitle;
    /// btAdd_Click goes ahead only when it is 0.
    /// </summary>
    private int introwno;
    /// <summary>
    /// Polling bounds in minutes, read from the settings table on each load and exposed through
    /// MinPollingLimit and MaxPollingLimit.
    /// </summary>
    private int minPollingLimit;
    private int maxPollingLimit;
    /// <summary>
    /// Connection and commands used only by the access check at the start of Page_Load.
    /// </summary>
    private OdbcConnection con;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    /// <summary>
    /// Becomes "Line", "Bar", "Pie" or "Table" once insert, insertBrandTracking or GenerateGraph
    /// has run; it stays "" when no graph radio and no dashboard tick is set.
    /// </summary>
    private string GraphType = "";
    private string strquery = string.Empty;
    private Favourite favourite = new Favourite();
    private Export exp = new Export();
    private ImportXmlData importxml_Obj = new ImportXmlData();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Chart builder. GenerateGraph reads strDataValue from it after DataSetToChart, and the insert
    /// paths set its FavouriteID.
    /// </summary>
    private CLImport.DashBoard dBoard = new CLImport.DashBoard("DashBoardThumbNail");
    /// <summary>
    /// Folder prefix from the DASHBOARDPATH setting. It is joined directly to
    /// "&lt;user&gt;_&lt;Id&gt;.gif" when insert() copies thumbnails, so it must end with a path
    /// separator.
    /// </summary>
    private string DashBoardPath = "";
    /// <summary>
    /// Written as TILE_COLOR of the new ControlMaster row; Page_Load sets it to an "R,G,B" text on
    /// every request.
    /// </summary>
    private string DefaultTileColor = "";
    private string strTORVOLORMailerPath = "";
    private GenClass genObj = new GenClass();
    /// <summary>
    /// Read from the IsOktaLogin app setting when the page object is built. Convert.ToBoolean gives
    /// false for a missing key. It selects the login page that Page_Load redirects to when the
    /// access check throws.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Period strings filled by the get* helpers below. They start empty and keep their previous
    /// value when a helper throws part way.
    /// </summary>
    public string currentMonthFromDate = "";
    public string currentMonthToDate = "";
    public string currentYearFromDate = "";
    public string currentYearToDate = "";
    public string PreviousFromYear = "";
    public string PreviousToYear = "";
    public string PreviousFromMonth = "";
    public string PreviousToMonth = "";
    public string FromNDays = "";
    public string ToNDays = "";
    public string CurrentWeekFrom = "";
    public string CurrentWeekTo = "";
    public string PreviousWeekFrom = "";
    public string PreviousWeekTo = "";

    public AddFavouriteReport()
    {
    }

    /// <summary>
    /// Wrappers around the polling bounds that Page_Load reads from settings; public, so code
    /// outside the class can read or change them.
    /// </summary>
    public int MinPollingLimit
    {
        get { return minPollingLimit; }
        set { minPollingLimit = value; }
    }

    public int MaxPollingLimit
    {
        get { return maxPollingLimit; }
        set { maxPollingLimit = value; }
    }

    /// <summary>
    /// Runs when the ucId user control initialises, which is before Page_Load. The Redirect call is
    /// defined on that control.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Set when Page_Load sends the user to Menu.aspx. Because that redirect does not end the
    /// response, postback events still run after Load, so every handler below returns early when
    /// this flag is set.
    /// </summary>
    private bool isAccessDenied;
    /// <summary>
    /// Runs on every request. An access check comes first, then settings are read and the graph
    /// format is restricted; only on the first load are the lists bound.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        string strUrl;
        string strQuery;
        try
        {
            // The access check uses its own connection, con, so the shared conn used by the rest
            // of the page stays closed.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            strUrl = HttpContext.Current.Request.FilePath;
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Returns the CONTROLMASTER row for this page's Url only when CONTROLACCESSRIGHTS
            // links it to the session LoginId. The inner select picks a single Id if several rows
            // share the Url.
            strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strQuery, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Every "/" is removed from FilePath: "/AddFavouriteReport.aspx" becomes
            // "AddFavouriteReport.aspx", and a nested "/app/AddFavouriteReport.aspx" becomes
            // "appAddFavouriteReport.aspx". The result must match CONTROLMASTER.Url exactly.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
            // Access is refused only when the page is registered in CONTROLMASTER and the user
            // holds no right to it. A page with no CONTROLMASTER row lets every user through.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false together with CompleteRequest skips the rest of the request
                // pipeline without aborting the thread. The page still finishes its own event
                // processing, which is why isAccessDenied is recorded before returning.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                con.Close();
                return;
            }
            con.Close();
            exp.WriteToLog("AddFavouriteReport.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any exception in the access check, such as an unreachable database, sends the user
            // to the login page chosen by IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("AddFavouriteReport.aspx.cs :Page Load ", ex.ToString());
        }

        // From here on the code runs on every request that was not refused, on the first load and
        // on postbacks alike.
        demo = cmbSendAt.SelectedValue.ToString();
        lblErrorMsg.Text = "";
        lblMessage.Text = "";
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // Each of these settings rows must exist. ExecuteScalar returns null for a missing row,
        // and the ToString and Convert.ToInt32 calls here sit outside any try, so a missing or
        // non-numeric setting makes Page_Load throw.
        OdbcCommand cmdSettings = new OdbcCommand("select name from settings where id='DASHBOARDPATH'", conn);
        conn.Open();
        DashBoardPath = cmdSettings.ExecuteScalar().ToString();
        cmdSettings = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        strTORVOLORMailerPath = cmdSettings.ExecuteScalar().ToString();
        Random random = new Random();
        cmdSettings = new OdbcCommand("select name from settings where id='MinPollingLimitInMIN'", conn);
        minPollingLimit = Convert.ToInt32(cmdSettings.ExecuteScalar().ToString());
        cmdSettings = new OdbcCommand("select name from settings where id='MaxPollingLimitInMIN'", conn);
        maxPollingLimit = Convert.ToInt32(cmdSettings.ExecuteScalar().ToString());
        cmdSettings = new OdbcCommand("select name from settings where id='DefaultTileColor'", conn);
        DefaultTileColor = cmdSettings.ExecuteScalar().ToString();
        // Random.Next(255) yields 0 to 254, so the colour is three such numbers joined by commas,
        // for example "12,200,7". It replaces the value just read from DefaultTileColor.
        DefaultTileColor = random.Next(255).ToString() + "," + random.Next(255).ToString() + "," + random.Next(255).ToString();
        conn.Close();

        string strId = "";
        // Three cases apply. With no ID the free-text criteria box is shown. An ID that is present
        // but empty leaves strId empty. An ID with a value selects the session entries
        // "selection"+ID and "fvrowGrp"+ID read below, and both of those must exist.
        if (Request.QueryString["ID"] != null)
        {
            if (Request.QueryString["ID"] != "")
            {
                strId = Request.QueryString["ID"].ToString();
            }
        }
        else
        {
            lblReportCriteria.Visible = true;
            txtReportCriteria.Visible = true;
        }
        if (Request.QueryString["ControlId"] != null)
        {
            ControlId = Request.QueryString["ControlId"].ToString();
        }
        // Item 4 of cmbFormat is the entry that cmbFormat_SelectedIndexChanged treats as the graph
        // format; it is disabled for these four control ids.
        if (ControlId == "503" || ControlId == "504" || ControlId == "505" || ControlId == "506")
        {
            cmbFormat.Items[4].Enabled = false;
        }
        if (strId != "")
        {
            // Session entries saved for this ID, with the selection text and the comma-separated
            // grouping list.
            RowCol = Session["selection" + strId].ToString();
            procString = Session["fvrowGrp" + strId].ToString().Split(new char[] { ',' });
            if (RowCol.IndexOf("ROWCOL:") > -1)
            {
                // Worked example: "X;ROWCOL:2;Y" is cut to "ROWCOL:2;Y", and then the one
                // character after the first ":" gives "2", which disables the graph format.
                RowCol = RowCol.Remove(0, RowCol.IndexOf("ROWCOL:"));
                RowCol = RowCol.Substring(RowCol.IndexOf(":") + 1, 1);
                if (RowCol == "1" || RowCol == "2")
                {
                    cmbFormat.Items[4].Enabled = false;
                }
            }
            // With "A,B" in fvrowGrp there are two grouping entries, and the graph format is then
            // disabled.
            if (procString.Length > 1)
            {
                cmbFormat.Items[4].Enabled = false;
            }
        }

        // Binding happens on the first load only. On postbacks the grid, lists and ticks come back
        // from view state, so rebinding here would clear the user's choices.
        if (!Page.IsPostBack)
        {
            rdoBtnLineGraph.Visible = false;
            rdoBtnBarGraph.Visible = false;
            rdoBtnPieGraph.Visible = false;
            btnGenerate.Visible = false;
            if (Request.QueryString["ControlId"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
            }
            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
            }
            if (Request.QueryString["RptTitle"] != null)
            {
                ReportTitle = Request.QueryString["RptTitle"].ToString();
            }
            Criteria = "";
            txtReportTitle.Text = ReportTitle;
            DataSet dsUsers = new DataSet();
            DataSet dsDays = new DataSet();
            Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                // Lists the user types found among active users, excluding types 3, 4 and 5. The
                // "Select Type" entry inserted at index 0 is what ddlUserType_SelectedIndexChanged
                // treats as no filter.
                DataSet dsUserType = genObj.FillCombo(connectionString, "", "SELECT DISTINCT ut.UserName as Name,um.Type FROM USERMASTER um INNER JOIN UserType ut ON um.Type = ut.Id WHERE um.Type NOT IN (3, 4, 5) and um.IsActive=1 order by Type;");
                ddlUserType.DataSource = dsUserType;
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "TYPE";
                ddlUserType.DataBind();
                ddlUserType.Items.Insert(0, "Select Type");
                ddlUserType.SelectedIndex = 0;

                // Grid rows come from fnGetUserChildren for the session UserId, limited to users
                // of type 1, 2, 6 or 0. Each row text is "NAME- CODE", and the handlers below take
                // the last 15 characters as the code.
                strCmd = "SELECT DISTINCT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by USERNAME + '- ' + USERCODE";
                using (OdbcCommand cmdUsers = new OdbcCommand(strCmd, conn))
                {
                    cmdUsers.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = UserId;
                    using (OdbcDataAdapter daUsers = new OdbcDataAdapter(cmdUsers))
                    {
                        // A CommandTimeout of 0 removes the time limit. Fill opens conn and closes
                        // it again, because conn is closed at this point.
                        daUsers.SelectCommand.CommandTimeout = 0;
                        daUsers.Fill(dsUsers);
                        grdControl.DataSource = dsUsers.Tables[0];
                        grdControl.DataBind();
                    }
                }

                // The distinct Day values of pdate become the day tick list. It is shown only for
                // frequency "8", and insert() joins its ticked values into DayFrequency.
                strCmd = "select distinct Day from pdate order by Day";
                OdbcDataAdapter daDays = new OdbcDataAdapter(strCmd, connectionString);
                daDays.SelectCommand.CommandTimeout = 0;
                daDays.Fill(dsDays);
                chkDay.DataSource = dsDays;
                chkDay.DataTextField = "Day";
                chkDay.DataValueField = "Day";
                chkDay.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AddFavouriteReport.aspx.cs:Page_Load()", ex.ToString());
            }
        }
        // Marks the response as already expired and not cacheable, so a refresh or back navigation
        // fetches a fresh page instead of a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Counts the session user's FAVOURITEREPORT rows whose title equals the text box and stores
    /// the count in introwno, which btAdd_Click reads straight afterwards. On any exception the
    /// count is logged and introwno keeps its previous value, which is 0 on a new request, so the
    /// save then goes ahead.
    /// </summary>
    public void ChkDuplicateReportTitle()
    {
        try
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start ChkDuplicateReportTitle");
            UserId = string.Empty;
            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
            }
            strquery = "select count(*) from FAVOURITEREPORT where UserId = ? and ReportTitle = ? ";
            OdbcCommand cmd = new OdbcCommand(strquery);
            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
            cmd.Parameters.Add(new OdbcParameter("ReportTitle", OdbcType.VarChar)).Value = txtReportTitle.Text;
            cmd.Connection = conn;
            conn.Open();
            object count = cmd.ExecuteScalar().ToString();
            introwno = Convert.ToInt32(count);
            conn.Close();
            exp.WriteToLog("AddFavouriteReport ASPX.CS, ChkDuplicateReportTitle Function", "End ChkDuplicateReportTitle");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, ChkDuplicateReportTitle Function", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the favourite. It validates the days, then in one transaction on conn inserts the
    /// FavouriteReport row, optionally a ControlMaster menu entry, clears and re-adds
    /// FavouriteReportUsers, grants ControlAccessRights and, for format 5, writes dashboard data.
    /// Each report and user row also gets an XML twin written through ImportXmlData, and those file
    /// writes are outside the database rollback. Only OdbcException is caught here; other
    /// exceptions reach btAdd_Click after finally has closed conn.
    /// </summary>
    private void insert()
    {
        string newId = string.Empty;
        int maxId = 0;
        bool isUserChecked = false;
        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";
        string isPreProcessed = "";
        string format = "";
        string sendMailAs = "";
        string dayFrequency = "";
        OdbcTransaction transaction = null;
        OdbcCommand cmd;
        string strQuery;
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insert()");
        try
        {
            List<ImportXmlData.FavouriteReport> reports = importxml_Obj.ReadToFavouriteReportXml();
            List<ImportXmlData.FavouriteReportUsers> reportUsers;
            ImportXmlData.FavouriteReport report = new ImportXmlData.FavouriteReport();
            ImportXmlData.FavouriteReportUsers reportUser = new ImportXmlData.FavouriteReportUsers();
            ImportXmlData xmlData = new ImportXmlData();
            // The XML id is the largest existing Id plus one, zero-padded to 15 digits: a largest
            // Id of 41 gives "000000000000042", and an empty file gives "000000000000001".
            foreach (ImportXmlData.FavouriteReport item in reports)
            {
                if (maxId < Convert.ToInt32(item.Id))
                {
                    maxId = Convert.ToInt32(item.Id);
                }
            }
            newId = (maxId + 1).ToString().PadLeft(15, '0');

            // A ControlId in the query string replaces the "500" that btAdd_Click sets when the
            // request has no Id.
            if (Request.QueryString["ControlId"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
            }
            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
            }
            ReportTitle = txtReportTitle.Text;

            // When the typed title contains an "@" marker, the stored title is rebuilt from the
            // Session ReportTitle and the period in the Session wClause. The rest of the typed
            // text is dropped, and the markers are matched regardless of case.
            if (ReportTitle.Contains("@"))
            {
                if (Session["ReportTitle"].ToString() != null && Session["wClause"].ToString() != null)
                {
                    string baseTitle = Session["ReportTitle"].ToString();
                    string whereClause = Session["wClause"].ToString();
                    // Splits on the exact text "TO": "FOR THE PERIOD A TO B" gives period[0] "FOR
                    // THE PERIOD A " and period[1] " B", and the replace turns the first into "  A
                    // ". Any further "TO" in the clause splits again, and then period[1] holds
                    // only the text up to it.
                    string[] period = whereClause.Split(new string[] { "TO" }, StringSplitOptions.None);
                    string periodFrom = period[0].Replace("FOR THE PERIOD", " ");
                    string periodTo = period[1];
                    string titleSuffix = "";
                    // The parts are appended in this fixed order whatever their order in the
                    // title. With @USERNAME and @REPORTTODATE the suffix is "<UserName> To  B",
                    // which gives "<base>_<UserName> To  B".
                    if (ReportTitle.ToUpper().Contains("@USERNAME"))
                    {
                        titleSuffix = Session["UserName"].ToString();
                    }
                    if (ReportTitle.ToUpper().Contains("@REPORTFROMDATE"))
                    {
                        titleSuffix = titleSuffix + "_" + "From " + periodFrom;
                    }
                    if (ReportTitle.ToUpper().Contains("@REPORTTODATE"))
                    {
                        titleSuffix = titleSuffix + " " + "To " + periodTo;
                    }
                    if (ReportTitle.ToUpper().Contains("@REPORTRUNDATE"))
                    {
                        // The run date uses the current culture's month abbreviation in
                        // "dd-MMM-yyyy".
                        titleSuffix = titleSuffix + "_" + DateTime.Today.ToString("dd-MMM-yyyy");
                    }
                    ReportTitle = baseTitle + "_" + titleSuffix;
                }
            }

            // An ID with a value takes the session selection saved for it. An ID that is present
            // but empty takes the "selection" query value. No ID takes the text box, with each
            // single quote doubled.
            if (Request.QueryString["ID"] != null)
            {
                if (Request.QueryString["ID"].ToString() != "")
                {
                    Criteria = Session["selection" + Request.QueryString["ID"].ToString()].ToString();
                }
                else
                {
                    Criteria = Request.QueryString["selection"].ToString();
                }
            }
            else
            {
                Criteria = txtReportCriteria.Text;
                Criteria = Criteria.Replace("'", "''");
            }

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // GetId supplies the FavouriteReport key. It is also kept in Session because the menu
            // id below is built from the Session copy.
            Id = favourite.GetId(connectionString);
            Session["FavouriteReportId"] = Id;
            Session["FavouriteReportIdXml"] = "";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            // A dashboard tick forces format "5" whatever the dropdown shows.
            if (ChkIsDashboard.Checked)
            {
                format = "5";
            }
            else
            {
                format = cmbFormat.SelectedValue;
            }
            // Action "0" takes the value of the rblShowFavtAs list. Otherwise Body gives "1" and
            // Attachment gives "2", and with neither ticked the four-letter text "NULL" is stored
            // as a string.
            if (cmbAction.SelectedValue == "0")
            {
                sendMailAs = rblShowFavtAs.SelectedValue;
            }
            else if (rbtlBody.Checked)
            {
                sendMailAs = "1";
            }
            else if (rbtlAttachment.Checked)
            {
                sendMailAs = "2";
            }
            else
            {
                sendMailAs = "NULL";
            }
            // With frequency "8" the ticked day values are joined by commas, so ticking 5 and 20
            // gives "5,20". For any other frequency dayFrequency stays "".
            if (cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem day in chkDay.Items)
                {
                    if (day.Selected)
                    {
                        dayFrequency = dayFrequency + day.Value + ",";
                    }
                }
                if (dayFrequency.Length > 0)
                {
                    dayFrequency = dayFrequency.Substring(0, dayFrequency.Length - 1);
                }
            }

            // Frequency "8" with no day ticked stops before any database work, and only the
            // message is shown.
            if (cmbFrequency.SelectedValue == "8" && dayFrequency.Length == 0)
            {
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
                conn.Open();
                transaction = conn.BeginTransaction();
                // Built from Session grpList before the insert, so the criteria-control text is
                // stored with the report row and in its XML twin.
                string criteriaControlValue = CreateCriteriaControlValue(Criteria, newId);
                // executedon comes from the server's getdate(), so only 13 values are bound. ODBC
                // binds "?" markers by position, so the order of the Add calls below must match
                // the column list.
                strQuery = "insert into FavouriteReport(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency,CriteriaControlValue) values(?,?,?,?,?,?,?,?,getdate(),?,?,?,?,?)";
                cmd = new OdbcCommand(strQuery, conn, transaction);
                cmd.CommandTimeout = 0;
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Id;
                cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.Numeric)).Value = ControlId;
                cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = UserId;
                cmd.Parameters.Add(new OdbcParameter("reporttitle", OdbcType.VarChar)).Value = ReportTitle;
                cmd.Parameters.Add(new OdbcParameter("criteria", OdbcType.NVarChar)).Value = Criteria;
                cmd.Parameters.Add(new OdbcParameter("format", OdbcType.VarChar)).Value = format;
                cmd.Parameters.Add(new OdbcParameter("action", OdbcType.VarChar)).Value = cmbAction.SelectedValue.ToString();
                cmd.Parameters.Add(new OdbcParameter("frequency", OdbcType.VarChar)).Value = cmbFrequency.SelectedValue.ToString();
                cmd.Parameters.Add(new OdbcParameter("ExecutePerUser", OdbcType.Bit)).Value = chkExecPerUser.Checked;
                cmd.Parameters.Add(new OdbcParameter("IsCompanyDashboard", OdbcType.Bit)).Value = chkIsCompanyDashboard.Checked;
                cmd.Parameters.Add(new OdbcParameter("SendMailAs", OdbcType.VarChar)).Value = sendMailAs;
                cmd.Parameters.Add(new OdbcParameter("DayFrequency", OdbcType.VarChar)).Value = dayFrequency;
                cmd.Parameters.Add(new OdbcParameter("CriteriaControlValue", OdbcType.VarChar)).Value = criteriaControlValue;
                cmd.ExecuteNonQuery();

                // The XML record's Criteria comes from the "selection" query value, not from the
                // criteria just written to the table, so this line needs that query key to exist.
                Criteria = Request.QueryString["selection"].ToString();
                report.Id = newId;
                report.ControlId = ControlId;
                report.UserId = UserId;
                report.ReportTitle = ReportTitle;
                report.Criteria = Criteria;
                report.Format = format;
                report.Action = cmbAction.SelectedValue.ToString();
                report.Frequency = cmbFrequency.SelectedValue.ToString();
                // "yyyy/MMM/dd" uses the current culture's month abbreviation.
                report.ExecutedOn = DateTime.Now.ToString("yyyy/MMM/dd");
                report.ExecutePerUser = chkExecPerUser.Checked.ToString();
                report.IsCompanyDashboard = chkIsCompanyDashboard.Checked.ToString();
                report.SendMailAs = sendMailAs;
                report.DayFrequency = dayFrequency;
                report.SendAt = cmbSendAt.SelectedValue.ToString();
                // SendAt "1" means polling: TimeFrequency is the minutes text and StartEndTime is
                // "start-end", for example "09:00-18:00". Other SendAt values except "2" leave
                // both fields unset.
                if (report.SendAt.Equals("1"))
                {
                    report.TimeFrequency = txtPollingminutes.Text;
                    report.StartEndTime = txtStartTime.Text + "-" + txtEndTime.Text;
                }
                else if (report.SendAt.Equals("2"))
                {
                    // SendAt "2" stores fixed times with a trailing comma, so "10:00,14:00"
                    // becomes "10:00,14:00," and "" stays "". The comma test trims the text, but
                    // the stored text is untrimmed.
                    string sendAt = txtSendAt.Text;
                    if (sendAt.Trim().EndsWith(","))
                    {
                        report.TimeFrequency = txtSendAt.Text;
                    }
                    else if (sendAt != "")
                    {
                        report.TimeFrequency = txtSendAt.Text + ",";
                    }
                    else
                    {
                        report.TimeFrequency = txtSendAt.Text;
                    }
                    report.StartEndTime = string.Empty;
                }
                report.CriteriaControlValue = criteriaControlValue;
                xmlData.insertXmlNodeFavouriteReport("FavouriteReport.xml", report);
                Session["ErrorPosition"] = "After insert Query ";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // The first three characters of the largest ControlMaster id are parsed and
                // incremented, so a maximum printed as "612.000" gives "613.000". Those three
                // characters must parse as an integer.
                OdbcCommand cmdMaxId = new OdbcCommand("select max(id) from controlmaster", conn);
                cmdMaxId.Transaction = transaction;
                string maxControlId = cmdMaxId.ExecuteScalar().ToString();
                string newControlId = Convert.ToString(int.Parse(maxControlId.Substring(0, 3)) + 1) + ".000";
                string menuId = "";
                // When the report id's integer value has at most two digits, characters 13 and 14
                // of the string are used, so a 15-character "000000000000007" gives "05.07.00".
                // Larger values use the integer itself, and "000000000000123" gives "05.123.00".
                if (Convert.ToString(int.Parse((string)Session["FavouriteReportId"])).Length <= 2)
                {
                    menuId = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
                }
                else
                {
                    menuId = "05." + Convert.ToString(int.Parse((string)Session["FavouriteReportId"])) + ".00";
                }
                // Action "1" adds no menu entry and no matching access rights. Any other action
                // creates a ControlMaster row pointing at NewWelcomeFavourite.aspx, with the typed
                // title, alias and tile colour.
                if (cmbAction.SelectedValue.ToString() != "1")
                {
                    strQuery = "INSERT INTO ControlMaster(id, name, selected, url, menuid, TILE_COLOR, Alias) VALUES (?,?,?,?,?,?,?)";
                    cmd = new OdbcCommand(strQuery, conn, transaction);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Numeric)).Value = newControlId;
                    cmd.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = txtReportTitle.Text;
                    cmd.Parameters.Add(new OdbcParameter("Selected", OdbcType.Bit)).Value = false;
                    cmd.Parameters.Add(new OdbcParameter("url", OdbcType.VarChar)).Value = "NewWelcomeFavourite.aspx";
                    cmd.Parameters.Add(new OdbcParameter("MenuId", OdbcType.VarChar)).Value = menuId;
                    cmd.Parameters.Add(new OdbcParameter("TILE_COLOR", OdbcType.NVarChar)).Value = DefaultTileColor;
                    cmd.Parameters.Add(new OdbcParameter("Alias", OdbcType.VarChar)).Value = txtTitleAlias.Text;
                    cmd.ExecuteNonQuery();
                }

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // Removes any FavouriteReportUsers rows for this Id before the per-user inserts,
                // so only the rows added below remain for it. The XML list is cleared for newId.
                strQuery = "DELETE FROM FavouriteReportUsers WHERE FavouriteId =?";
                OdbcCommand cmdDelete = new OdbcCommand(strQuery, conn);
                cmdDelete.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                cmdDelete.Transaction = transaction;
                cmdDelete.ExecuteNonQuery();
                xmlData.deleteXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", reportUser, Convert.ToInt32(newId));
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After DELETE Query ";

                // GraphType follows the first checked graph radio, and a dashboard tick then
                // overrides it with "Table". isPreProcessed holds "1" or "0" for the XML record.
                int displayOrder = 1;
                if (rdoBtnLineGraph.Checked)
                {
                    GraphType = "Line";
                }
                else if (rdoBtnBarGraph.Checked)
                {
                    GraphType = "Bar";
                }
                else if (rdoBtnPieGraph.Checked)
                {
                    GraphType = "Pie";
                }
                if (ChkIsPreProcessed.Checked)
                {
                    isPreProcessed = "1";
                }
                else
                {
                    isPreProcessed = "0";
                }
                if (ChkIsDashboard.Checked)
                {
                    GraphType = "Table";
                }

                // The grid decides whether any user is chosen, but the loop below sends to the
                // entries in lsbxUsers, which the tick handlers keep in step with the grid.
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    if (chkUser.Checked)
                    {
                        isUserChecked = true;
                        break;
                    }
                }

                if (isUserChecked)
                {
                    lblMessage.Text = "";
                    for (int index = 0; index < lsbxUsers.Items.Count; index++)
                    {
                        string userCode = lsbxUsers.Items[index].Value.ToString();
                        displayOrder = 1;
                        // Non-table reports go after the largest DisplayOrder in the
                        // FavouriteReportUsers XML file, which is read again for each user: a
                        // largest value of 4 gives 5, and none or 0 gives 1. Table reports get 0.
                        if (GraphType != "Table")
                        {
                            int maxDisplayOrder = 0;
                            reportUsers = importxml_Obj.ReadToFavouriteReportUsersXml();
                            foreach (ImportXmlData.FavouriteReportUsers user in reportUsers)
                            {
                                if (maxDisplayOrder < Convert.ToInt32(user.DisplayOrder))
                                {
                                    maxDisplayOrder = Convert.ToInt32(user.DisplayOrder);
                                }
                            }
                            if (maxDisplayOrder != 0)
                            {
                                displayOrder = maxDisplayOrder + 1;
                            }
                            else
                            {
                                displayOrder = 1;
                            }
                        }
                        else
                        {
                            displayOrder = 0;
                        }

                        if (GraphType != "Line" || GraphType != "Pie" || GraphType != "Bar")
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            // The database row stores the ticks as 1 or 0, while the XML twin
                            // stores IsDashboard as "True" or "False" text.
                            int isDashBoard = ChkIsDashboard.Checked ? 1 : 0;
                            int isPreProcessedValue = ChkIsPreProcessed.Checked ? 1 : 0;
                            strQuery = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values (?, ?,?, ?,?,?)";
                            OdbcCommand cmdUser = new OdbcCommand(strQuery, conn);
                            cmdUser.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            cmdUser.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = userCode;
                            cmdUser.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.Int)).Value = isDashBoard;
                            cmdUser.Parameters.Add(new OdbcParameter("GraphType", OdbcType.VarChar)).Value = GraphType;
                            cmdUser.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.Int)).Value = isPreProcessedValue;
                            cmdUser.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.Int)).Value = displayOrder;
                            cmdUser.Transaction = transaction;
                            cmdUser.ExecuteNonQuery();
                            cmdUser.Dispose();
                            reportUser.FavouriteId = newId;
                            reportUser.UserId = userCode;
                            reportUser.IsDashboard = ChkIsDashboard.Checked.ToString();
                            reportUser.GraphType = GraphType;
                            reportUser.IsPreProcessed = isPreProcessed;
                            reportUser.DisplayOrder = displayOrder.ToString();
                            xmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", reportUser);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }

                        // Grants control 600 to the user when searchControl finds no existing
                        // right. searchControl runs on its own connection and returns false both
                        // for a missing row and for a database error.
                        if (!searchControl(userCode, 600))
                        {
                            strQuery = "insert into ControlAccessRights(Controlid,UserId) values(?,?)";
                            cmd = new OdbcCommand(strQuery, conn, transaction);
                            cmd.Parameters.Add(new OdbcParameter("Controlid", OdbcType.VarChar)).Value = 600d;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = userCode;
                            cmd.ExecuteNonQuery();
                        }
                        // Grants each recipient the new menu control when a ControlMaster row was
                        // created above.
                        if (cmbAction.SelectedValue.ToString() != "1")
                        {
                            strQuery = "insert into ControlAccessRights(Controlid,UserId) values(?,?)";
                            cmd = new OdbcCommand(strQuery, conn, transaction);
                            cmd.Parameters.Add(new OdbcParameter("Controlid", OdbcType.Numeric)).Value = newControlId;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = userCode;
                            cmd.ExecuteNonQuery();
                        }
                        // Tests the dropdown value rather than the local format, so a dashboard
                        // tick alone does not start this work. For other recipients the session
                        // user's thumbnail "<DashBoardPath><user>_<Id>.gif" is copied, overwriting
                        // any existing file, and the chart rows are written inside the
                        // transaction.
                        if (cmbFormat.SelectedValue.ToString() == "5")
                        {
                            if (userCode != (string)Session["UserId"])
                            {
                                string sourceFile = DashBoardPath + (string)Session["UserId"] + "_" + Id + ".gif";
                                File.Copy(sourceFile, DashBoardPath + userCode + "_" + Id + ".gif", true);
                            }
                            dBoard.FavouriteID = Id;
                            GenerateMultipeChart(userCode, Id, transaction);
                        }
                    }
                    // Reset clears the form, and the script closes the popup in the browser once
                    // the response is rendered.
                    Reset();
                    lblMessage.Text = "Favourite report added successfully";
                    lblMessage.ForeColor = System.Drawing.Color.Green;
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
                else if (ChkIsDashboard.Checked || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
                {
                    OdbcCommand cmdCount = new OdbcCommand("select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'");
                    cmdCount.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                    cmdCount.Connection = conn;
                    cmdCount.Transaction = transaction;
                    object count = cmdCount.ExecuteScalar();
                    int dashboardCount = 0;
                    // COUNT returns a row even when nothing matches, but a null or DBNull result
                    // is still treated as 0.
                    if (count != null && count != DBNull.Value)
                    {
                        dashboardCount = int.Parse(count.ToString());
                    }
                    // Counts of 0 to 4 allow another report; a count of 5 or more shows the limit
                    // message instead.
                    if (dashboardCount < 5)
                    {
                        // Graph types store IsDashBoard 1 and IsPreProcessed "1" whatever the
                        // check boxes say. displayOrder here is still 1 from its declaration,
                        // because only the recipient loop changes it.
                        if (GraphType == "Line" || GraphType == "Pie" || GraphType == "Bar")
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            query = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values (?, ?,?, ?,?,?)";
                            OdbcCommand cmdGraph = new OdbcCommand(query, conn);
                            cmdGraph.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            cmdGraph.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                            cmdGraph.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.VarChar)).Value = 1;
                            cmdGraph.Parameters.Add(new OdbcParameter("GraphType", OdbcType.VarChar)).Value = GraphType;
                            cmdGraph.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.VarChar)).Value = "1";
                            cmdGraph.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.VarChar)).Value = displayOrder;
                            cmdGraph.Transaction = transaction;
                            cmdGraph.ExecuteNonQuery();
                            cmdGraph.Dispose();
                            reportUser.FavouriteId = newId;
                            reportUser.UserId = UserId;
                            reportUser.IsDashboard = "True";
                            reportUser.GraphType = GraphType;
                            reportUser.IsPreProcessed = "1";
                            reportUser.DisplayOrder = displayOrder.ToString();
                            xmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", reportUser);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        else
                        {
                            // Any other case is stored as a "Table" row, with the dashboard and
                            // pre-processed flags taken from the check boxes.
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            int isDashBoard = ChkIsDashboard.Checked ? 1 : 0;
                            int isPreProcessedValue = ChkIsPreProcessed.Checked ? 1 : 0;
                            query = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values  (?, ?,?, ?,?,?)";
                            OdbcCommand cmdTable = new OdbcCommand(query, conn);
                            cmdTable.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            cmdTable.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                            cmdTable.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.Bit)).Value = isDashBoard;
                            cmdTable.Parameters.Add(new OdbcParameter("GraphType", OdbcType.Bit)).Value = "Table";
                            cmdTable.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.VarChar)).Value = isPreProcessedValue;
                            cmdTable.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.VarChar)).Value = displayOrder;
                            cmdTable.Transaction = transaction;
                            cmdTable.ExecuteNonQuery();
                            cmdTable.Dispose();
                            reportUser.FavouriteId = newId;
                            reportUser.UserId = UserId;
                            reportUser.IsDashboard = ChkIsDashboard.Checked.ToString();
                            reportUser.GraphType = "Table";
                            reportUser.IsPreProcessed = isPreProcessed;
                            reportUser.DisplayOrder = displayOrder.ToString();
                            xmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", reportUser);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        Reset();
                        lblMessage.Text = "Favourite report added successfully";
                        lblMessage.ForeColor = System.Drawing.Color.Green;
                        Response.Write("<script language='javascript'> {self.window.close();} </script>");
                    }
                    else
                    {
                        lblMessage.Text = "Only 5 Dashboard Reports allowed, Delete one";
                    }
                }
                else
                {
                    lblMessage.Text = "This favourite report not assigned to any users";
                }
                // The commit runs once, after whichever of the three branches above ran.
                transaction.Commit();
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insert()");
        }
        catch (OdbcException ex)
        {
            // Rolls back the database rows only; XML records and copied thumbnails written before
            // the failure stay.
            if (transaction != null)
            {
                transaction.Rollback();
            }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:Insert()", ex.ToString());
            lblErrorMsg.Text = "Error while adding Favourite Report.";
        }
        finally
        {
            // Closes conn whether the method committed, rolled back or left through another
            // exception.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Builds "group:value,value&lt;&gt;group:value" text from the DataTable in Session grpList,
    /// reading column 0 as the group and column 2 as the value. Rows (A,…,x), (A,…,y), (B,…,z) give
    /// "A:x,", then "A:x,y,", and at B the trailing comma becomes "&lt;&gt;" before "B:z," is
    /// added. The final trim leaves "A:x,y&lt;&gt;B:z". With no grpList, or an empty table, it
    /// returns "".
    /// </summary>
    private string CreateCriteriaControlValue(string Criteria, string MaxIdstr)
    {
        string controlValue = "";
        DataTable dtGroups = new DataTable();
        try
        {
            if (Session["grpList"] != null)
            {
                dtGroups = (DataTable)Session["grpList"];
                // ToTable copies the rows in view order, so the loop below sees them grouped by
                // GroupID.
                dtGroups.DefaultView.Sort = "GroupID";
                dtGroups = dtGroups.DefaultView.ToTable();
            }
            string lastGroup = "";
            if (dtGroups.Rows.Count > 0)
            {
                for (int row = 0; row < dtGroups.Rows.Count; row++)
                {
                    if (!controlValue.Contains(dtGroups.Rows[row][0].ToString()))
                    {
                        // When a new group starts after earlier text, the trailing comma of the
                        // previous group is swapped for the "<>" separator.
                        if (controlValue != "" && dtGroups.Rows[row][0].ToString() != lastGroup)
                        {
                            controlValue = controlValue.Substring(0, controlValue.Length - 1) + "<>";
                        }
                        lastGroup = dtGroups.Rows[row][0].ToString();
                        controlValue = controlValue + dtGroups.Rows[row][0].ToString() + ":";
                    }
                    controlValue = controlValue + dtGroups.Rows[row][2].ToString() + ",";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, ChkDuplicateReportTitle Function", ex.ToString());
        }
        // Drops the trailing comma left by the last value.
        if (controlValue.Length > 0)
        {
            controlValue = controlValue.Substring(0, controlValue.Length - 1);
        }
        return controlValue;
    }

    /// <summary>
    /// Clears the title, criteria, alias, the three dropdown selections and every grid tick.
    /// lsbxUsers and the other option controls keep their state.
    /// </summary>
    private void Reset()
    {
        try
        {
            txtReportCriteria.Text = "";
            txtReportTitle.Text = "";
            txtTitleAlias.Text = "";
            cmbAction.SelectedIndex = -1;
            cmbFormat.SelectedIndex = -1;
            cmbFrequency.SelectedIndex = -1;
            chkAllRights.Checked = false;
            foreach (DataGridItem item in grdControl.Items)
            {
                CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                if (chkUser.Checked)
                {
                    chkUser.Checked = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, Reset Function", ex.ToString());
        }
    }

    /// <summary>
    /// Variant of insert() with no XML mirroring. Criteria always come from the "selection" query
    /// value with quotes doubled, executedon is bound as a parameter, and recipients are the ticked
    /// grid rows rather than lsbxUsers. Display order comes from the database, and a chart is
    /// generated for each recipient.
    /// </summary>
    private void insertBrandTracking()
    {
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insertBrandTracking");
        bool isUserChecked = false;
        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";
        string isPreProcessed = "";
        string format = "";
        string sendMailAs = "";
        string dayFrequency = "";
        int displayOrder = 1;
        OdbcTransaction transaction = null;
        OdbcCommand cmd = new OdbcCommand();
        string strQuery = string.Empty;
        try
        {
            // The ControlId and selection query values and the Session UserId must all be present.
            // A missing one throws an exception that this method does not catch.
            ControlId = Request.QueryString["ControlId"].ToString();
            UserId = Session["UserId"].ToString();
            ReportTitle = txtReportTitle.Text;
            Criteria = Request.QueryString["selection"].ToString();
            Criteria = Criteria.Replace("'", "''");
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            Id = favourite.GetId(connectionString);
            Session["FavouriteReportId"] = Id;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            if (ChkIsDashboard.Checked)
            {
                format = "5";
            }
            else
            {
                format = cmbFormat.SelectedValue;
            }
            // Unlike insert(), the rblShowFavtAs list is never consulted. Body gives "1",
            // Attachment gives "2", and otherwise the text "NULL" is stored.
            if (rbtlBody.Checked)
            {
                sendMailAs = "1";
            }
            else if (rbtlAttachment.Checked)
            {
                sendMailAs = "2";
            }
            else
            {
                sendMailAs = "NULL";
            }
            if (cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem day in chkDay.Items)
                {
                    if (day.Selected)
                    {
                        dayFrequency = dayFrequency + day.Value + ",";
                    }
                }
                if (dayFrequency.Length > 0)
                {
                    dayFrequency = dayFrequency.Substring(0, dayFrequency.Length - 1);
                }
            }

            if (cmbFrequency.SelectedValue == "8" && dayFrequency.Length == 0)
            {
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
                conn.Open();
                transaction = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = transaction;
                // Here executedon is a bound parameter, passed as "yyyy/MMM/dd" text in a DateTime
                // parameter, so 13 markers match the 13 Add calls below in order.
                strQuery = "insert into FavouriteReport(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency) values(?,?,?,?,?,?,?,?,?,?,?,?,?)";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Id;
                cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.Numeric)).Value = ControlId;
                cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = UserId;
                cmd.Parameters.Add(new OdbcParameter("reporttitle", OdbcType.VarChar)).Value = ReportTitle;
                cmd.Parameters.Add(new OdbcParameter("criteria", OdbcType.NVarChar)).Value = Criteria;
                cmd.Parameters.Add(new OdbcParameter("format", OdbcType.VarChar)).Value = format;
                cmd.Parameters.Add(new OdbcParameter("action", OdbcType.VarChar)).Value = cmbAction.SelectedValue.ToString();
                cmd.Parameters.Add(new OdbcParameter("frequency", OdbcType.VarChar)).Value = cmbFrequency.SelectedValue.ToString();
                cmd.Parameters.Add(new OdbcParameter("executedon", OdbcType.DateTime)).Value = DateTime.Now.ToString("yyyy/MMM/dd");
                cmd.Parameters.Add(new OdbcParameter("ExecutePerUser", OdbcType.Bit)).Value = chkExecPerUser.Checked;
                cmd.Parameters.Add(new OdbcParameter("IsCompanyDashboard", OdbcType.Bit)).Value = chkIsCompanyDashboard.Checked;
                cmd.Parameters.Add(new OdbcParameter("SendMailAs", OdbcType.VarChar)).Value = sendMailAs;
                cmd.Parameters.Add(new OdbcParameter("DayFrequency", OdbcType.VarChar)).Value = dayFrequency;
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After insert Query ";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                OdbcCommand cmdMaxId = new OdbcCommand("select max(id) from controlmaster", conn);
                cmdMaxId.Transaction = transaction;
                string maxControlId = cmdMaxId.ExecuteScalar().ToString();
                // Same control id and menu id derivation as in insert(): the first three
                // characters plus one, and then "05.<id>.00".
                string newControlId = Convert.ToString(int.Parse(maxControlId.Substring(0, 3)) + 1) + ".000";
                string menuId = "";
                if (Convert.ToString(int.Parse((string)Session["FavouriteReportId"])).Length <= 2)
                {
                    menuId = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
                }
                else
                {
                    menuId = "05." + Convert.ToString(int.Parse((string)Session["FavouriteReportId"])) + ".00";
                }
                if (cmbAction.SelectedValue.ToString() != "1")
                {
                    // This reuses cmd after clearing its earlier parameters.
                    strQuery = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values(?,?,?,?,?,?,?)";
                    cmd.CommandText = strQuery;
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Numeric)).Value = newControlId;
                    cmd.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = txtReportTitle.Text;
                    cmd.Parameters.Add(new OdbcParameter("selected", OdbcType.VarChar)).Value = "False";
                    cmd.Parameters.Add(new OdbcParameter("url", OdbcType.VarChar)).Value = "NewWelcomeFavourite.aspx";
                    cmd.Parameters.Add(new OdbcParameter("menuid", OdbcType.VarChar)).Value = menuId;
                    cmd.Parameters.Add(new OdbcParameter("TILE_COLOR", OdbcType.VarChar)).Value = DefaultTileColor;
                    cmd.Parameters.Add(new OdbcParameter("Alias", OdbcType.NVarChar)).Value = txtTitleAlias.Text;
                    cmd.ExecuteNonQuery();
                }

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                strQuery = "DELETE FROM FavouriteReportUsers WHERE FavouriteId =?";
                OdbcCommand cmdDelete = new OdbcCommand(strQuery, conn);
                cmdDelete.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                cmdDelete.Transaction = transaction;
                cmdDelete.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["ErrorPosition"] = "After DELETE Query ";

                // As in insert(), at least one ticked grid row is needed for the per-recipient
                // path.
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    if (chkUser.Checked)
                    {
                        isUserChecked = true;
                        break;
                    }
                }

                if (isUserChecked)
                {
                    lblMessage.Text = "";
                    // Each ticked grid row is one recipient; unticked rows are skipped.
                    foreach (DataGridItem item in grdControl.Items)
                    {
                        CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                        if (!chkUser.Checked)
                        {
                            continue;
                        }
                        if (rdoBtnLineGraph.Checked)
                        {
                            GraphType = "Line";
                        }
                        else if (rdoBtnBarGraph.Checked)
                        {
                            GraphType = "Bar";
                        }
                        else if (rdoBtnPieGraph.Checked)
                        {
                            GraphType = "Pie";
                        }
                        if (ChkIsPreProcessed.Checked)
                        {
                            isPreProcessed = "1";
                        }
                        else
                        {
                            isPreProcessed = "0";
                        }
                        if (ChkIsDashboard.Checked)
                        {
                            GraphType = "Table";
                        }
                        if (GraphType != "Table")
                        {
                            // Display order is the largest DISPLAYORDER among the session user's
                            // rows plus one, so 7 gives 8 and NULL gives 1. The query is keyed on
                            // the session UserId.
                            OdbcCommand cmdOrder = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM FAVOURITEREPORTUSERS WHERE USERID=?", conn);
                            cmdOrder.Parameters.Add(new OdbcParameter("USERID", OdbcType.VarChar)).Value = UserId;
                            cmdOrder.Transaction = transaction;
                            OdbcDataReader reader = cmdOrder.ExecuteReader();
                            if (reader.Read())
                            {
                                if (reader[0] != DBNull.Value)
                                {
                                    displayOrder = Convert.ToInt32(reader[0].ToString());
                                    displayOrder++;
                                }
                                else
                                {
                                    displayOrder = 1;
                                }
                            }
                            cmdOrder.Dispose();
                            reader.Dispose();
                        }
                        else
                        {
                            displayOrder = 0;
                        }

                        if (GraphType != "Line" || GraphType != "Pie" || GraphType != "Bar")
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            strQuery = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values (?, ?,?, ?,?,?)";
                            cmd = new OdbcCommand(strQuery, conn);
                            cmd.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            // The recipient code is the last 15 characters of the grid row text
                            // "NAME- CODE".
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = chkUser.Text.Substring(chkUser.Text.Length - 15, 15);
                            cmd.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.VarChar)).Value = ChkIsDashboard.Checked;
                            cmd.Parameters.Add(new OdbcParameter("GraphType", OdbcType.VarChar)).Value = GraphType;
                            cmd.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.VarChar)).Value = isPreProcessed;
                            cmd.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.VarChar)).Value = displayOrder;
                            cmd.Transaction = transaction;
                            cmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }

                        string userCode = chkUser.Text.Substring(chkUser.Text.Length - 15, 15);
                        if (!searchControl(userCode, 600))
                        {
                            strQuery = "insert into ControlAccessRights(Controlid,UserId) values(?,?)";
                            // Reuses the command from the FavouriteReportUsers insert just above,
                            // which already carries the transaction, with its parameters cleared.
                            cmd.CommandText = strQuery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new OdbcParameter("Controlid", OdbcType.VarChar)).Value = 600d;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = userCode;
                            cmd.ExecuteNonQuery();
                        }
                        if (cmbAction.SelectedValue.ToString() != "1")
                        {
                            strQuery = "insert into ControlAccessRights(Controlid,UserId) values(?,?)";
                            cmd.CommandText = strQuery;
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new OdbcParameter("Controlid", OdbcType.Numeric)).Value = newControlId;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = userCode;
                            cmd.ExecuteNonQuery();
                        }
                        if (cmbFormat.SelectedValue.ToString() == "5")
                        {
                            if (chkUser.Text.Substring(chkUser.Text.Length - 15, 15) != (string)Session["UserId"])
                            {
                                // Here thumbnails live in the application's DashBoard folder as
                                // "<user>-1.gif", mapped with Server.MapPath, not under
                                // DashBoardPath as in insert().
                                File.Copy(HttpContext.Current.Server.MapPath("DashBoard\\" + (string)Session["UserId"] + "-1.gif"), HttpContext.Current.Server.MapPath("DashBoard\\" + chkUser.Text.Substring(chkUser.Text.Length - 15, 15) + "-1.gif"), true);
                            }
                            // Writes the DASHBOARD rows first; GenerateGraph then rebuilds the
                            // chart for dBoard with this Id set.
                            GenerateMultipeChart(chkUser.Text.Substring(chkUser.Text.Length - 15, 15), Id, transaction);
                            dBoard.FavouriteID = Id;
                            GenerateGraph();
                        }
                    }
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
                else if (ChkIsDashboard.Checked || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
                {
                    // The same five-report dashboard limit as in insert().
                    OdbcCommand cmdCount = new OdbcCommand("select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn);
                    cmdCount.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                    cmdCount.Transaction = transaction;
                    object count = cmdCount.ExecuteScalar();
                    int dashboardCount = 0;
                    if (count != null && count != DBNull.Value)
                    {
                        dashboardCount = int.Parse(count.ToString());
                    }
                    if (dashboardCount < 5)
                    {
                        if (GraphType == "Line" || GraphType == "Pie" || GraphType == "Bar")
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            strQuery = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values (?,?,?, ?,?,?)";
                            cmd = new OdbcCommand(strQuery, conn);
                            cmd.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                            cmd.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.VarChar)).Value = 1;
                            cmd.Parameters.Add(new OdbcParameter("GraphType", OdbcType.VarChar)).Value = GraphType;
                            cmd.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.VarChar)).Value = "1";
                            cmd.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.VarChar)).Value = displayOrder;
                            cmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        else
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            strQuery = "insert into FavouriteReportUsers(FavouriteId,UserId,IsDashBoard,GraphType,IsPreProcessed,DisplayOrder) values (?, ?,?, ?,?,?)";
                            cmd = new OdbcCommand(strQuery, conn);
                            cmd.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = Id;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                            cmd.Parameters.Add(new OdbcParameter("IsDashBoard", OdbcType.VarChar)).Value = ChkIsDashboard.Checked;
                            cmd.Parameters.Add(new OdbcParameter("GraphType", OdbcType.VarChar)).Value = "Table";
                            cmd.Parameters.Add(new OdbcParameter("IsPreProcessed", OdbcType.VarChar)).Value = isPreProcessed;
                            cmd.Parameters.Add(new OdbcParameter("DisplayOrder", OdbcType.VarChar)).Value = displayOrder;
                            cmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }
                        Response.Write("<script language='javascript'> {self.window.close();} </script>");
                    }
                    else
                    {
                        lblMessage.Text = "Only 5 Dashboard Reports allowed, Delete one";
                    }
                }
                else
                {
                    lblMessage.Text = "This favourite report not assigned to any users";
                }
                // The commit runs once, after whichever branch above ran.
                transaction.Commit();
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insertBrandTracking");
        }
        catch (OdbcException ex)
        {
            if (transaction != null)
            {
                transaction.Rollback();
            }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:insertBrandTracking()", ex.ToString());
            lblErrorMsg.Text = "Error while adding Favourite Report.";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Wires Page_Load before base.OnInit raises Init, so the handler is attached by the time Load
    /// fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new EventHandler(Page_Load);
    }

    /// <summary>
    /// Entry point for saving. It runs the duplicate-title check first and requires at least one
    /// ticked grid row. When the action is "1" it validates the scheduling fields, and then it
    /// picks the insert routine.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        int sendAtLength = 0;
        // Lengths are captured before validation; only their being non-zero is tested below.
        int startTimeLength = txtStartTime.Text.Length;
        int endTimeLength = txtEndTime.Text.Length;
        int pollingLength = txtPollingminutes.Text.Length;
        string queryId = "0";
        bool isValid = true;
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start");
        // Must run before the introwno test, because it is the only code that sets introwno.
        ChkDuplicateReportTitle();
        try
        {
            if (introwno == 0)
            {
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    if (chkUser.Checked)
                    {
                        isUserCheckeds = true;
                        break;
                    }
                }
                if (isUserCheckeds)
                {
                    if (Request.QueryString["Id"] != null && Request.QueryString["Id"].ToString() != "")
                    {
                        queryId = Request.QueryString["Id"].ToString();
                    }
                    // Only action "1" is validated. SendAt "0" needs the send-at text, and SendAt
                    // "1" needs non-empty start, end and polling text. Other SendAt values, such
                    // as "2", pass unchecked.
                    if (cmbAction.SelectedValue.ToString() == "1")
                    {
                        if (cmbSendAt.SelectedValue.ToString() == "0")
                        {
                            sendAtLength = txtSendAt.Text.Length;
                            if (sendAtLength > 0)
                            {
                                isValid = true;
                            }
                            else
                            {
                                isValid = false;
                                // The message names the chosen send-at option using the item's
                                // display text.
                                lblErrortxtSendAt.Text = "Please select " + cmbSendAt.SelectedItem.Text;
                            }
                        }
                        else if (cmbSendAt.SelectedValue.ToString() == "1")
                        {
                            if (startTimeLength > 0 && endTimeLength > 0 && pollingLength > 0)
                            {
                                isValid = true;
                            }
                            else
                            {
                                isValid = false;
                                lblErrortxtSendAt.Text = "Please select " + cmbSendAt.SelectedItem.Text;
                            }
                        }
                    }
                    if (isValid)
                    {
                        // An Id of "5" makes queryId "5" and calls insert(). An Id that is present
                        // but empty leaves queryId at its initial "0", which also calls insert().
                        // With no Id, ControlId is set to "500" first, though insert() keeps any
                        // ControlId found in the query string.
                        if (Request.QueryString["Id"] != null)
                        {
                            if (queryId == "")
                            {
                                insertBrandTracking();
                            }
                            else
                            {
                                insert();
                            }
                        }
                        else
                        {
                            ControlId = "500";
                            insert();
                        }
                    }
                }
                else
                {
                    lblMessage.Text = "This favourite report not assigned to any users";
                }
            }
            else
            {
                // The check compares the exact title text for the session user only; other users
                // may reuse a title.
                lblErrorMsg.Text = "Favourite report with this title already exists ";
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End");
        }
        catch (Exception ex)
        {
            // Catches anything the insert routines let through, including non-ODBC exceptions, so
            // the page still renders with the log entry written.
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", ex.ToString());
        }
    }

    protected void btCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup window in the browser; nothing is saved.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Builds chart data for the checked graph radio through GenerateGraph, then opens
    /// ShowChart.aspx in a 1000 by 700 popup.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            GenerateGraph();
            string url = "ShowChart.aspx?ID=1&isCmb=No";
            string script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=yes,scrollbars=1,width=1000,height=700,left=0,top=0\");mywin.location.href=\"" + url + "\";</script>";
            Response.Write(script);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btnGenerate_Click Function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes one DASHBOARD row per chart point for UserId under a new ReportId, which is that
    /// user's largest ReportId plus one, or 1 when there is none. Pass the pending transaction when
    /// the caller has one, because commands on a connection with a pending local transaction must
    /// carry it.
    /// </summary>
    private void GenerateMultipeChart(string UserId, string FavouriteId, OdbcTransaction transaction = null)
    {
        try
        {
            // A connection the caller left open keeps its transaction; a closed one is opened here.
            bool openedHere = conn.State != ConnectionState.Open;
            if (openedHere)
            {
                conn.Open();
            }
            OdbcCommand cmdReportId = new OdbcCommand("SELECT MAX(REPORTID) FROM DASHBOARD WHERE USERID=?", conn, transaction);
            cmdReportId.Parameters.Add(new OdbcParameter("USERID", OdbcType.VarChar)).Value = UserId;
            int reportId = 1;
            OdbcDataReader reader = cmdReportId.ExecuteReader();
            if (reader.Read())
            {
                if (reader[0] != DBNull.Value)
                {
                    reportId = Convert.ToInt32(reader[0].ToString());
                    reportId++;
                }
                else
                {
                    reportId = 1;
                }
            }
            cmdReportId.Dispose();
            reader.Dispose();

            // GenerateGraph refreshes Session DataValues from the checked radio. With no radio
            // checked the earlier value is kept, and a null value makes the loop throw, which the
            // catch logs without inserting any rows.
            GenerateGraph();
            string[,] dataValues = (string[,])Session["DataValues"];
            string strInsert = "";
            OdbcCommand cmdInsert = new OdbcCommand();
            // The array has two columns, data and value, so Length divided by 2 is the row count:
            // a 3 by 2 array has Length 6 and gives SerialNo 0, 1 and 2.
            for (int serialNo = 0; serialNo < dataValues.Length / 2; serialNo++)
            {
                strInsert = "INSERT INTO DASHBOARD (UserId,FavouriteId,ReportId,SerialNo,Data,Value,Remark) VALUES (?,?,?,?,?,?,?);";
                cmdInsert = new OdbcCommand(strInsert, conn, transaction);
                cmdInsert.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                cmdInsert.Parameters.Add(new OdbcParameter("FavouriteId", OdbcType.VarChar)).Value = FavouriteId;
                cmdInsert.Parameters.Add(new OdbcParameter("ReportId", OdbcType.VarChar)).Value = reportId;
                cmdInsert.Parameters.Add(new OdbcParameter("SerialNo", OdbcType.VarChar)).Value = serialNo;
                cmdInsert.Parameters.Add(new OdbcParameter("Data", OdbcType.VarChar)).Value = dataValues[serialNo, 0];
                cmdInsert.Parameters.Add(new OdbcParameter("Value", OdbcType.VarChar)).Value = dataValues[serialNo, 1];
                cmdInsert.Parameters.Add(new OdbcParameter("Remark", OdbcType.VarChar)).Value = " ";
                cmdInsert.ExecuteNonQuery();
            }
            // Only the last command created in the loop is disposed here.
            cmdInsert.Dispose();
            if (openedHere)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the caller's loop and transaction go on; any
            // rows inserted before the failure stay in that transaction.
            exp.WriteToLog("AddFavouriteReport ASPX.CS, GenerateMultipeChart Function", ex.ToString());
        }
    }

    /// <summary>
    /// Passes the session GraphDSet to dBoard.DataSetToChart for the first checked graph radio. The
    /// title is ControlHead plus the typed title, followed by the session user and the first
    /// grouping entry. It then stores dBoard.strDataValue in Session DataValues for
    /// GenerateMultipeChart. procString is set only when the request had a non-empty ID; otherwise
    /// the call throws and the exception is logged.
    /// </summary>
    private void GenerateGraph()
    {
        try
        {
            DataSet dsGraph = (DataSet)Session["GraphDSet"];
            if (rdoBtnLineGraph.Checked)
            {
                GraphType = "Line";
                dBoard.DataSetToChart(dsGraph, "Line", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
                Session["DataValues"] = dBoard.strDataValue;
            }
            else if (rdoBtnBarGraph.Checked)
            {
                GraphType = "Bar";
                dBoard.DataSetToChart(dsGraph, "Bar", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
                Session["DataValues"] = dBoard.strDataValue;
            }
            else if (rdoBtnPieGraph.Checked)
            {
                GraphType = "Pie";
                dBoard.DataSetToChart(dsGraph, "Pie", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
                Session["DataValues"] = dBoard.strDataValue;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, GenerateGraph Function", ex.ToString());
        }
    }

    /// <summary>
    /// Index 4, the graph format, shows the graph radios and clears and locks the user grid, so a
    /// graph favourite follows the no-user branch of insert() to the session user. Any other index
    /// hides and unchecks the radios and unlocks the grid. Index 0 or 1 shows Body and Attachment
    /// with Attachment preselected.
    /// </summary>
    protected void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (cmbFormat.SelectedIndex == 4)
            {
                rdoBtnLineGraph.Visible = true;
                rdoBtnBarGraph.Visible = true;
                rdoBtnPieGraph.Visible = true;
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    chkUser.Checked = false;
                }
                grdControl.Enabled = false;
                chkAllRights.Enabled = false;
            }
            else
            {
                rdoBtnLineGraph.Visible = false;
                rdoBtnBarGraph.Visible = false;
                rdoBtnPieGraph.Visible = false;
                rdoBtnBarGraph.Checked = false;
                rdoBtnLineGraph.Checked = false;
                rdoBtnPieGraph.Checked = false;
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    chkUser.Checked = false;
                }
                grdControl.Enabled = true;
                chkAllRights.Enabled = true;
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                rbtlAttachment.Visible = true;
                rbtlBody.Visible = true;
                rbtlAttachment.Checked = true;
            }
            else
            {
                // The options are hidden, but Attachment stays checked, so where insert() reads
                // the radios sendMailAs becomes "2".
                rbtlAttachment.Visible = false;
                rbtlBody.Visible = false;
                rbtlAttachment.Checked = true;
                rbtlBody.Checked = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, cmbFormat_SelectedIndexChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Action "1" enables frequency and the Body and Attachment choice. Any other action disables
    /// frequency, resets it to index 0 and shows rblShowFavtAs, which insert() reads when the
    /// action is "0".
    /// </summary>
    protected void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            // Index -1 means no selection, and then the controls are left as they are.
            if (cmbAction.SelectedIndex != -1)
            {
                string action = cmbAction.SelectedValue.ToString();
                if (action == "1")
                {
                    cmbFrequency.Enabled = true;
                    rblShowFavtAs.Visible = false;
                    rbtlBody.Visible = true;
                    rbtlAttachment.Visible = true;
                }
                else
                {
                    cmbFrequency.Enabled = false;
                    cmbFrequency.SelectedIndex = 0;
                    rblShowFavtAs.Visible = true;
                    rbtlBody.Visible = false;
                    rbtlAttachment.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, cmbAction_SelectedIndexChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Ticking it checks every grid row and adds each user to lsbxUsers unless the code is already
    /// there. Unticking it clears every row and empties the list box, including users added under
    /// another user-type filter.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (chkAllRights.Checked)
            {
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    chkUser.Checked = true;
                    lsbxUsers.DataTextField = chkUser.Text;
                    string userCode = chkUser.Text;
                    // Row text is "NAME- CODE" with a 15-character code. "NAME- ABCDEFGHIJKLMNO",
                    // which has 21 characters, gives the code "ABCDEFGHIJKLMNO" and a name of the
                    // first 21 - 17 = 4 characters, "NAME". Text shorter than 17 characters
                    // throws, which is logged and stops the loop.
                    userCode = userCode.Substring(userCode.Length - 15, 15);
                    string userName = chkUser.Text.Substring(0, chkUser.Text.Length - 17);
                    if (lsbxUsers.Items.FindByValue(userCode) == null)
                    {
                        lsbxUsers.Items.Add(new ListItem(userName, userCode));
                    }
                }
            }
            if (!chkAllRights.Checked)
            {
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    chkUser.Checked = false;
                }
                lsbxUsers.Items.Clear();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, chkAllRights_CheckedChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Returns true when ControlAccessRights already links userId to controlId. It opens its own
    /// connection, so the lookup runs outside the caller's transaction. An ODBC error is logged and
    /// reported as false.
    /// </summary>
    private bool searchControl(string userId, int controlId)
    {
        OdbcConnection connection = null;
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            string strQuery = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
            connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            connection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand cmd = new OdbcCommand(strQuery, connection);
            cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.Numeric)).Value = controlId;
            cmd.Parameters.Add(new OdbcParameter("UserID", OdbcType.VarChar)).Value = userId;
            OdbcDataReader reader = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            if (reader.HasRows)
            {
                return true;
            }
            cmd.Dispose();
            return false;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, searchControl Function", ex.ToString());
            return false;
        }
        finally
        {
            connection.Close();
        }
    }

    /// <summary>
    /// A company dashboard locks format, frequency, action, the dashboard and graph options and the
    /// mail-as choice. Unticking it enables them all again, whatever state they had before.
    /// </summary>
    protected void chkIsCompanyDashboard_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (chkIsCompanyDashboard.Checked)
            {
                cmbFormat.Enabled = false;
                cmbFrequency.Enabled = false;
                cmbAction.Enabled = false;
                ChkIsPreProcessed.Enabled = false;
                ChkIsDashboard.Enabled = false;
                rdoBtnBarGraph.Enabled = false;
                rdoBtnLineGraph.Enabled = false;
                rdoBtnPieGraph.Enabled = false;
                btnGenerate.Enabled = false;
                rbtlAttachment.Enabled = false;
                rbtlBody.Enabled = false;
            }
            else
            {
                cmbFormat.Enabled = true;
                cmbFrequency.Enabled = true;
                cmbAction.Enabled = true;
                ChkIsPreProcessed.Enabled = true;
                ChkIsDashboard.Enabled = true;
                rdoBtnBarGraph.Enabled = true;
                rdoBtnLineGraph.Enabled = true;
                rdoBtnPieGraph.Enabled = true;
                btnGenerate.Enabled = true;
                rbtlAttachment.Enabled = true;
                rbtlBody.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, chkIsCompanyDashboard_CheckedChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Handler shared by the option radios, told apart by their Text. For DashBoard, Line, Bar or
    /// Pie it counts the user's format-5 dashboard reports, and at 5 or more it opens
    /// DashBoardAssign.aspx in a popup, the same limit that insert() enforces. Any other radio
    /// clears and unlocks the user grid.
    /// </summary>
    protected void radioButtons_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            RadioButton radioButton = (RadioButton)sender;
            OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            connection.Open();
            if (radioButton.Text == "DashBoard" || radioButton.Text == "Line" || radioButton.Text == "Bar" || radioButton.Text == "Pie")
            {
                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = "select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'";
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["UserId"].ToString();
                cmd.Connection = connection;
                object count = cmd.ExecuteScalar();
                int dashboardCount = 0;
                if (count != null && count != DBNull.Value)
                {
                    dashboardCount = int.Parse(count.ToString());
                }
                if (dashboardCount >= 5)
                {
                    string url = "DashBoardAssign.aspx";
                    string script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=yes,scrollbars=1,width=330,height=250,left=200,top=200\");mywin.location.href=\"" + url + "\";</script>";
                    Response.Write(script);
                }
            }
            else
            {
                foreach (DataGridItem item in grdControl.Items)
                {
                    CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                    chkUser.Checked = false;
                }
                grdControl.Enabled = true;
                chkAllRights.Enabled = true;
            }
            connection.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, radioButtons_CheckedChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Frequency "8" shows the day list, matching the rule in insert() that this frequency needs at
    /// least one ticked day.
    /// </summary>
    protected void cmbFrequency_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (cmbFrequency.SelectedValue == "8")
            {
                chkDay.Visible = true;
            }
            else
            {
                chkDay.Visible = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, cmbFrequency_SelectedIndexChanged Function", ex.ToString());
        }
    }

    protected void cmbSendAt_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Maps 1 to 12 to fixed English three-letter names whatever the culture; any other number
    /// gives "".
    /// </summary>
    public string getMonthInWords(int month)
    {
        string monthName = "";
        try
        {
            switch (month)
            {
                case 1: monthName = "Jan"; break;
                case 2: monthName = "Feb"; break;
                case 3: monthName = "Mar"; break;
                case 4: monthName = "Apr"; break;
                case 5: monthName = "May"; break;
                case 6: monthName = "Jun"; break;
                case 7: monthName = "Jul"; break;
                case 8: monthName = "Aug"; break;
                case 9: monthName = "Sep"; break;
                case 10: monthName = "Oct"; break;
                case 11: monthName = "Nov"; break;
                case 12: monthName = "Dec"; break;
                default: monthName = ""; break;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getMonthInWords Function", ex.ToString());
        }
        return monthName;
    }

    /// <summary>
    /// The from-date is "1-&lt;Mon&gt;-&lt;year&gt;" with no zero padding. The to-date day is
    /// DaysInMonth for the month, for example 29 for February of a leap year and 28 otherwise.
    /// </summary>
    public void getCurrentMonth()
    {
        try
        {
            DateTime today = DateTime.Today;
            DateTime monthDate = new DateTime(today.Year, today.Month, 1);
            currentMonthFromDate = monthDate.Day.ToString() + "-" + getMonthInWords(monthDate.Month) + "-" + monthDate.Year.ToString();
            // Adding a month to the first day and then going back one day lands on the month's
            // last day, and so in the same month and year.
            monthDate = monthDate.AddMonths(1);
            monthDate = monthDate.AddDays(-1d);
            currentMonthToDate = DateTime.DaysInMonth(monthDate.Year, monthDate.Month) + "-" + getMonthInWords(monthDate.Month) + "-" + monthDate.Year.ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getCurrentMonth Function", ex.ToString());
        }
    }

    /// <summary>
    /// Computes the year that starts on the first day of FirstMonth. With FirstMonth 4 and today in
    /// month 2 of year Y, the range is "01-Apr-(Y-1)" to "31-Mar-Y". In month 6 it is "01-Apr-Y" to
    /// "31-Mar-(Y+1)".
    /// </summary>
    public void getCurrentYear()
    {
        try
        {
            DateTime today = DateTime.Today;
            if (today.Month < FirstMonth)
            {
                currentYearFromDate = "01-" + getMonthInWords(FirstMonth) + "-" + (today.Year - 1);
            }
            else
            {
                currentYearFromDate = "01-" + getMonthInWords(FirstMonth) + "-" + today.Year;
            }
            if (today.Month < FirstMonth)
            {
                // Subtracting 24 hours from the first day of FirstMonth gives the last day of the
                // month before it, so FirstMonth 4 gives 31 March.
                DateTime yearEnd = new DateTime(today.Year, FirstMonth, 1).Subtract(new TimeSpan(24, 0, 0));
                currentYearToDate = yearEnd.Day + "-" + getMonthInWords(yearEnd.Month) + "-" + yearEnd.Year;
            }
            else
            {
                DateTime yearEnd = new DateTime(today.Year + 1, FirstMonth, 1).Subtract(new TimeSpan(24, 0, 0));
                currentYearToDate = yearEnd.Day + "-" + getMonthInWords(yearEnd.Month) + "-" + yearEnd.Year;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getCurrentYear Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same window as getCurrentYear, one year earlier. With FirstMonth 4 and today in month 6 of
    /// year Y, it runs from "01-Apr-(Y-1)" to "31-Mar-Y".
    /// </summary>
    public void getPreviousYear()
    {
        try
        {
            DateTime today = DateTime.Today;
            if (today.Month < FirstMonth)
            {
                PreviousFromYear = "01-" + getMonthInWords(FirstMonth) + "-" + (today.Year - 2);
            }
            else
            {
                PreviousFromYear = "01-" + getMonthInWords(FirstMonth) + "-" + (today.Year - 1);
            }
            if (today.Month < FirstMonth)
            {
                DateTime yearEnd = new DateTime(today.Year, FirstMonth, 1).Subtract(new TimeSpan(24, 0, 0));
                PreviousToYear = yearEnd.Day + "-" + getMonthInWords(yearEnd.Month) + "-" + (yearEnd.Year - 1);
            }
            else
            {
                DateTime yearEnd = new DateTime(today.Year + 1, FirstMonth, 1).Subtract(new TimeSpan(24, 0, 0));
                PreviousToYear = yearEnd.Day + "-" + getMonthInWords(yearEnd.Month) + "-" + (yearEnd.Year - 1);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getPreviousYear Function", ex.ToString());
        }
    }

    /// <summary>
    /// Computes the whole calendar month before today's. In month 3 of year Y it gives "1-Feb-Y" to
    /// "28-Feb-Y", or 29 in a leap year. In January it wraps to "1-Dec-(Y-1)" to "31-Dec-(Y-1)".
    /// </summary>
    public void getPreviousMonth()
    {
        try
        {
            DateTime today = DateTime.Today;
            DateTime monthDate = new DateTime(today.Year, today.Month, 1);
            string fromYear;
            if (monthDate.Month != 1)
            {
                fromYear = monthDate.Year.ToString();
            }
            else
            {
                fromYear = Convert.ToString(monthDate.Year - 1);
            }
            PreviousFromMonth = monthDate.Day.ToString() + "-" + getMonthInWords(monthDate.Month == 1 ? 12 : monthDate.Month - 1) + "-" + fromYear;
            monthDate = monthDate.AddMonths(1);
            monthDate = monthDate.AddDays(-1d);
            // monthDate is now the last day of the current month, so the previous month number and
            // year are derived from it. December always has 31 days, so the year passed to
            // DaysInMonth does not matter in the January case.
            PreviousToMonth = DateTime.DaysInMonth(monthDate.Year, monthDate.Month == 1 ? 12 : monthDate.Month - 1)
                + "-" + getMonthInWords(monthDate.Month == 1 ? 12 : monthDate.Month - 1)
                + "-" + (monthDate.Month == 1 ? Convert.ToString(monthDate.Year - 1) : monthDate.Year.ToString());
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getPreviousMonth Function", ex.ToString());
        }
    }

    /// <summary>
    /// The from-date is today minus NDays and the to-date is today, both "dd-MMM-yyyy" in the
    /// current culture. With NDays 7 the range covers 8 calendar dates inclusive, and a negative
    /// NDays puts the from-date after today.
    /// </summary>
    public void getLastNDays(int NDays)
    {
        try
        {
            DateTime today = DateTime.Today;
            DateTime fromDate = today.Subtract(new TimeSpan(NDays, 0, 0, 0));
            FromNDays = fromDate.ToString("dd-MMM-yyyy");
            ToNDays = today.ToString("dd-MMM-yyyy");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getLastNDays Function", ex.ToString());
        }
    }

    /// <summary>
    /// DayOfWeek counts Sunday as 0, so the week runs Sunday to Saturday. On a Wednesday, value 3,
    /// the start is 3 days back and the end 3 days ahead.
    /// </summary>
    public void getCurrentWeek()
    {
        try
        {
            DateTime today = DateTime.Today;
            int daysSinceStart = (int)today.DayOfWeek;
            int daysToEnd = 6 - (int)today.DayOfWeek;
            DateTime weekStart = today.Subtract(new TimeSpan(daysSinceStart, 0, 0, 0));
            DateTime weekEnd = today.Add(new TimeSpan(daysToEnd, 0, 0, 0));
            CurrentWeekFrom = weekStart.ToString("dd-MMM-yyyy");
            CurrentWeekTo = weekEnd.ToString("dd-MMM-yyyy");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getCurrentWeek Function", ex.ToString());
        }
    }

    /// <summary>
    /// Goes back to this week's Sunday, then 7 more days, and spans six days from there, which is
    /// the previous Sunday to Saturday.
    /// </summary>
    public void getPreviousWeek()
    {
        try
        {
            DateTime today = DateTime.Today;
            int daysSinceStart = (int)today.DayOfWeek;
            DateTime weekStart = today.Subtract(new TimeSpan(daysSinceStart, 0, 0, 0));
            DateTime previousWeekStart = weekStart.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime previousWeekEnd = previousWeekStart.Add(new TimeSpan(6, 0, 0, 0));
            PreviousWeekFrom = previousWeekStart.ToString("dd-MMM-yyyy");
            PreviousWeekTo = previousWeekEnd.ToString("dd-MMM-yyyy");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, getPreviousWeek Function", ex.ToString());
        }
    }

    /// <summary>
    /// Rebinds the user grid for the chosen user type, or for all types except 3, 4 and 5 when
    /// "Select Type" at index 0 is chosen. It then re-ticks rows whose code is already in
    /// lsbxUsers, so choices made under other filters survive.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            if (chkAllRights.Checked)
            {
                chkAllRights.Checked = false;
            }
            // Session UserId must be set; a null value throws here, which the catch logs before
            // the grid is rebound.
            if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
            {
                UserId = Session["UserId"].ToString();
            }
            DataTable dtUsers = new DataTable();
            if (ddlUserType.SelectedIndex > 0)
            {
                strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE Type=?)) order by USERNAME";
                OdbcDataAdapter daUsers = new OdbcDataAdapter(strCmd, connectionString);
                daUsers.SelectCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId ?? string.Empty;
                daUsers.SelectCommand.Parameters.Add(new OdbcParameter("Type", OdbcType.VarChar)).Value = ddlUserType.SelectedItem.Value ?? string.Empty;
                daUsers.Fill(dtUsers);
                grdControl.DataSource = dtUsers;
                grdControl.DataBind();
            }
            else
            {
                strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE TYPE NOT IN(3,4,5))) order by USERNAME";
                OdbcDataAdapter daUsers = new OdbcDataAdapter(strCmd, connectionString);
                daUsers.SelectCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId ?? string.Empty;
                daUsers.Fill(dtUsers);
                grdControl.DataSource = dtUsers;
                grdControl.DataBind();
            }
            // Restores ticks from lsbxUsers, because rebinding the grid above recreates every row
            // unticked.
            foreach (DataGridItem item in grdControl.Items)
            {
                CheckBox chkUser = (CheckBox)item.FindControl("chkbox");
                lsbxUsers.DataTextField = chkUser.Text;
                string userCode = chkUser.Text;
                userCode = userCode.Substring(userCode.Length - 15, 15);
                for (int index = 0; index < lsbxUsers.Items.Count; index++)
                {
                    if (lsbxUsers.Items[index].Value == userCode)
                    {
                        chkUser.Checked = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, ddlUserType_SelectedIndexChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Adds the row's user to lsbxUsers when ticked and removes entries with that code when
    /// unticked. It uses the same "NAME- CODE" parsing as chkAllRights_CheckedChanged.
    /// </summary>
    protected void chkbox_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            CheckBox chkUser = (CheckBox)sender;
            if (chkUser.Checked)
            {
                lsbxUsers.DataTextField = chkUser.Text;
                string userCode = chkUser.Text;
                userCode = userCode.Substring(userCode.Length - 15, 15);
                string userName = chkUser.Text.Substring(0, chkUser.Text.Length - 17);
                lsbxUsers.Items.Add(new ListItem(userName, userCode));
            }
            else
            {
                lsbxUsers.DataTextField = chkUser.Text;
                string userCode = chkUser.Text;
                userCode = userCode.Substring(userCode.Length - 15, 15);
                for (int index = 0; index < lsbxUsers.Items.Count; index++)
                {
                    if (lsbxUsers.Items[index].Value == userCode)
                    {
                        lsbxUsers.Items.Remove(lsbxUsers.Items[index]);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, chkbox_CheckedChanged Function", ex.ToString());
        }
    }
}
