/*
 * Saves a report selection as a favourite, optionally with a schedule, and assigns it to chosen
 * users as a dashboard, graph or table entry. Page_Load runs on every request and reloads settings
 * such as the dashboard image path and polling limits. On first load it also fills the user-type
 * list, the grid of users below the current user and the day list. Ticking grid rows mirrors users
 * into lsbxUsers, and btAdd_Click checks for a duplicate title, a ticked recipient and the
 * schedule fields before calling insert. insert and the similar insertBrandTracking write
 * FavouriteReport, ControlMaster, FavouriteReportUsers and ControlAccessRights rows through one
 * ODBC transaction on the shared conn field, and insert also mirrors records into XML files. The
 * date helpers at the end fill public string fields with period boundaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI.WebControls;


public partial class AddFavouriteReport : System.Web.UI.Page
{
    #region Variable declaration

    private bool flag;
    private bool isUserCheckeds = false;
    /// <summary>
    /// Graph type for the current request: "Line", "Bar", "Pie" or "Table". GenerateGraph and the
    /// insert methods set it, and the insert methods read it to pick which FavouriteReportUsers
    /// insert to run.
    /// </summary>
    private string GraphType = "";
    /// <summary>
    /// Database id of the favourite being created, taken from favourite.GetId. It becomes
    /// FavouriteId in FavouriteReportUsers and part of the dashboard image file names.
    /// </summary>
    private string Id;
    string demo;
    /// <summary>
    /// Read from the ControlId query value. Values 503 to 506 disable the graph format choice in
    /// Page_Load, and btAdd_Click sets "500" when there is no Id query value.
    /// </summary>
    private string ControlId;
    private string UserId;
    private string ReportTitle;
    private string Criteria;
    private string Action;
    private string Action2;

    string strquery = string.Empty;
    Favourite favourite = new Favourite();

    /// <summary>
    /// Folder prefix from the DASHBOARDPATH setting. Image paths are built by plain concatenation
    /// with the user code and favourite id, so any trailing separator has to be part of the stored
    /// setting.
    /// </summary>
    string DashBoardPath = "";
    /// <summary>
    /// Tile colour written into the new ControlMaster entry. Page_Load fills it on every request.
    /// </summary>
    string DefaultTileColor = "";

    private string connectionString;
    private string query;
    /// <summary>
    /// Month (1 to 12) that starts the year used by getCurrentYear and getPreviousYear. It defaults
    /// to 0 and must be set first, because those methods build a DateTime with it and month 0
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public int FirstMonth;
    Export exp = new Export();
    CLImport.ImportXmlData importxml_Obj = new CLImport.ImportXmlData();
    AreaTree areaObj = new AreaTree();
    CLImport.DashBoard dBoard = new CLImport.DashBoard("DashBoardThumbNail");
    string strSAPLMailerPath = "";
    private string strCmd;

    /// <summary>
    /// Session selection text, cut down in Page_Load to the single character that follows
    /// "ROWCOL:".
    /// </summary>
    private string RowCol;
    /// <summary>
    /// Shared connection, created anew in Page_Load on every request. ChkDuplicateReportTitle,
    /// insert and insertBrandTracking open and close it, so they only work after Page_Load has run,
    /// which the page life cycle ensures for click handlers.
    /// </summary>
    private OdbcConnection conn;
    #region DynamicGraph 


    private string[,] DataValues;

    #endregion
    /// <summary>
    /// Comma-split session value "fvrowGrp"+ID. It is set only when the ID query value is
    /// non-empty, and GenerateGraph passes its first element to the chart builder.
    /// </summary>
    private string[] procString;
    private int index;
    private int tempIndex;

    /// <summary>
    /// Number of this user's favourites that already have the entered title, set by
    /// ChkDuplicateReportTitle. btAdd_Click goes on only when it is 0.
    /// </summary>
    private int introwno;
    GenClass genObj = new GenClass();

    /// <summary>
    /// Polling limits in minutes from the MinPollingLimitInMIN and MaxPollingLimitInMIN settings,
    /// exposed through the two public properties below.
    /// </summary>
    private int minPollingLimit;

    private int maxPollingLimit;

    /// <summary>
    /// Period boundaries filled by the get... date helpers at the end of the class. Each stays an
    /// empty string until its helper has run.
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
    #endregion
    #region Event declaration

    /// <summary>
    /// Runs on every request, postbacks included. It clears the message labels, reloads the
    /// settings, and disables the graph format when the query string or session selection rules it
    /// out. Only on first load does it bind the lists. The click handlers depend on conn,
    /// connectionString and the settings fields set here.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        demo = cmbSendAt.SelectedValue.ToString();

        lblErrorMsg.Text = "";

        lblMessage.Text = "";

        // connectionString is set again on each request because insert and
        // ddlUserType_SelectedIndexChanged read the field.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // Each settings row must exist. ExecuteScalar returns null when there is no row, and
        // ToString would then throw outside any try block, failing the whole page.
        OdbcCommand cmdDashBoardPath = new OdbcCommand("select name from settings where id='DASHBOARDPATH'", conn);

        conn.Open();
        this.DashBoardPath = cmdDashBoardPath.ExecuteScalar().ToString();

        cmdDashBoardPath = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        strSAPLMailerPath = cmdDashBoardPath.ExecuteScalar().ToString();
        Random rdm = new Random();

        cmdDashBoardPath = new OdbcCommand("select name from settings where id='MinPollingLimitInMIN'", conn);
        // The polling limits must be stored as whole numbers; Convert.ToInt32 throws on other
        // text.
        minPollingLimit = Convert.ToInt32(cmdDashBoardPath.ExecuteScalar().ToString());

        cmdDashBoardPath = new OdbcCommand("select name from settings where id='MaxPollingLimitInMIN'", conn);
        maxPollingLimit = Convert.ToInt32(cmdDashBoardPath.ExecuteScalar().ToString());

        cmdDashBoardPath = new OdbcCommand("select name from settings where id='DefaultTileColor'", conn);
        DefaultTileColor = cmdDashBoardPath.ExecuteScalar().ToString();
        // The stored DefaultTileColor is read and then replaced. Random.Next(255) yields 0 to 254,
        // so the colour becomes three such numbers joined by commas, for example "12,200,7", and
        // can differ on every request.
        this.DefaultTileColor = rdm.Next(255) + "," + rdm.Next(255) + "," + rdm.Next(255);

        conn.Close();

        // An ID query value that is present but empty leaves id empty and keeps the criteria box
        // hidden. Only a missing ID shows the free-text criteria box, which insert reads in that
        // case.
        string id = "";
        if (Request.QueryString["ID"] != null)
        {
            if (Request.QueryString["ID"] != "")
            {
                id = Request.QueryString["ID"].ToString();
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
        // Item 4 of cmbFormat is the choice that shows the graph radio buttons (see
        // cmbFormat_SelectedIndexChanged), so these control ids cannot pick a graph format.
        if (ControlId == "503" || ControlId == "504" || ControlId == "505" || ControlId == "506")
        {
            cmbFormat.Items[4].Enabled = false;
        }
        if (id != "")
        {
            // With a non-empty id, both session entries "selection"+id and "fvrowGrp"+id must
            // exist, otherwise ToString on null throws.
            RowCol = Session["selection" + id].ToString();
            procString = Session["fvrowGrp" + id].ToString().Split(',');
            if (RowCol.IndexOf("ROWCOL:") > -1)
            {
                // Drops everything before the marker, then keeps the one character after its
                // colon. For example "A;ROWCOL:2;B" becomes "ROWCOL:2;B" and then "2". Values "1"
                // and "2" disable the graph format.
                RowCol = RowCol.Remove(0, RowCol.IndexOf("ROWCOL:"));
                RowCol = RowCol.Substring(RowCol.IndexOf(":") + 1, 1);
                if (RowCol == "1" || RowCol == "2")
                {
                    cmbFormat.Items[4].Enabled = false;
                }
            }
            // A group value holding more than one comma-separated entry also disables the graph
            // format.
            if (procString.Length > 1)
            {
                cmbFormat.Items[4].Enabled = false;
            }
        }
        if (!Page.IsPostBack)
        {
            // The graph radios and the generate button start hidden.
            // cmbFormat_SelectedIndexChanged shows the radios when item 4 is picked.
            rdoBtnLineGraph.Visible = false;
            rdoBtnBarGraph.Visible = false;
            rdoBtnPieGraph.Visible = false;
            btnGenerate.Visible = false;

            if (Request.QueryString["ControlId"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
            }
            // UserId is filled from session only on first load; the postback handlers read session
            // UserId themselves.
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

            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            // Session ErrorLocation and ErrorPosition are updated as this code progresses, marking
            // how far a request got. This page only writes them.
            Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                OdbcDataAdapter cmd;
                DataSet ds2 = new DataSet();
                // Lists each user type present in USERMASTER, excluding types 3, 4 and 5, with a
                // readable label. The "Select Type" entry inserted at index 0 stands for all those
                // types in ddlUserType_SelectedIndexChanged.
                ds2 = genObj.FillCombo(connectionString, "", " SELECT distinct(  CASE      WHEN type ='0' THEN'ADMIN' " +
                    " WHEN type = '1'THEN 'LOCAL Admin' " +
                    " WHEN type ='2' THEN  'USER' " +
                    " WHEN type ='6' THEN   'OTHER'  END " +
                    " )as Name,type as TYPE " +
                    "   from USERMASTER where TYPE NOT IN(3,4,5)");
                ddlUserType.DataSource = ds2;
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "TYPE";
                ddlUserType.DataBind();
                ddlUserType.Items.Insert(0, "Select Type");
                ddlUserType.SelectedIndex = 0;
                // Users below the current user (via fnGetUserChildren) of types 0, 1, 2 or 6, each
                // shown as "USERNAME- USERCODE". The checkbox handlers later split this text into
                // a name and a 15-character code.
                strCmd = "SELECT DISTINCT USERNAME + '- ' + USERCODE AS Name " +
                    "FROM dbo.fnGetUserChildren(?) " +
                    "WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by USERNAME + '- ' + USERCODE";

                cmd = new OdbcDataAdapter(strCmd, connectionString);
                // If session UserId is missing, UserId is still null here and AddParameter sends
                // an empty string.
                AddParameter(cmd.SelectCommand, UserId);
                cmd.Fill(ds);

                grdControl.DataSource = ds.Tables[0];
                grdControl.DataBind();

                // Distinct days from pdate fill chkDay. When frequency 8 is chosen, the ticked
                // values become DayFrequency in insert.
                strCmd = "select distinct Day from pdate order by Day";
                cmd = new OdbcDataAdapter(strCmd, connectionString);
                cmd.Fill(ds1);

                chkDay.DataSource = ds1;
                chkDay.DataTextField = "Day";
                chkDay.DataValueField = "Day";
                chkDay.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AddFavouriteReport.aspx.cs:Page_Load()", ex.ToString());
            }
        }
        // An expiry in the past plus no-cache makes the browser fetch the page again instead of
        // showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Counts this user's favourites whose title equals the text box value with one space appended,
    /// and stores the count in introwno. It uses the shared conn from Page_Load. On any exception
    /// the error is logged and introwno keeps its previous value, which is 0 on a fresh page
    /// instance.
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
            OdbcCommand cmd = new OdbcCommand(strquery, conn);
            AddParameter(cmd, UserId);
            AddParameter(cmd, txtReportTitle.Text + " ");
            conn.Open();
            Object IntExec = cmd.ExecuteScalar().ToString();
            introwno = Convert.ToInt32(IntExec);
            conn.Close();
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End ChkDuplicateReportTitle");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, ChkDuplicateReportTitle Function", ex.ToString());
        }
    }

    /// <summary>
    /// Creates a favourite from the form. It writes the FavouriteReport row and its XML copy, adds
    /// a ControlMaster menu entry unless the action is "1", then gives each user in lsbxUsers a
    /// FavouriteReportUsers row, access rights and, for format 5, dashboard images and rows. Writes
    /// on conn share one transaction, committed at the end and rolled back on an OdbcException.
    /// Other exception types propagate to btAdd_Click's catch.
    /// </summary>
    private void insert()
    {
        #region Variable Declaration
        string maxId = string.Empty;
        int max = 0;
        bool chkbox = false;
        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";
        string ChkIsPreProcssd = "";
        string rIsCompanyDashboard = "";
        string sendMail = "";
        string groupFrequency = "";
        OdbcTransaction trans = null;
        OdbcCommand cmd = new OdbcCommand();
        string CommandText = string.Empty;
        #endregion
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insert()");
        try
        {

            List<CLImport.ImportXmlData.FavouriteReport> lstFavouriteReport = new List<CLImport.ImportXmlData.FavouriteReport>();
            lstFavouriteReport = importxml_Obj.ReadToFavouriteReportXml();

            List<CLImport.ImportXmlData.FavouriteReportUsers> lstFavouriteReportUsers = new List<CLImport.ImportXmlData.FavouriteReportUsers>();

            CLImport.ImportXmlData.FavouriteReport objNodeFav = new CLImport.ImportXmlData.FavouriteReport();
            CLImport.ImportXmlData.FavouriteReportUsers objNodeFavUsers = new CLImport.ImportXmlData.FavouriteReportUsers();
            CLImport.ImportXmlData objXmlData = new CLImport.ImportXmlData();


            // The XML id is the highest existing Id plus one, zero-padded to 15 characters. Stored
            // ids up to 41 give "000000000000042", and an empty file gives "000000000000001". This
            // XML id is separate from the database Id taken from favourite.GetId below.
            foreach (CLImport.ImportXmlData.FavouriteReport objFavReport in lstFavouriteReport)
            {
                if (max < Convert.ToInt32(objFavReport.Id))
                {
                    max = Convert.ToInt32(objFavReport.Id);
                }
            }
            maxId = (max + 1).ToString().PadLeft(15, '0');

            // When RptTitle is present, the ControlId query value overrides ControlId, including
            // the "500" that btAdd_Click sets when there is no Id value. The ControlId value must
            // then be present, or ToString throws.
            if (Request.QueryString["RptTitle"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
            }
            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
            }
            ReportTitle = txtReportTitle.Text;
            // Criteria source: a non-empty ID reads session "selection"+ID, an empty ID reads the
            // selection query value, and no ID reads the criteria text box that Page_Load made
            // visible.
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

            }
            if (Request.QueryString["strSql"] != null)
            {
                string sql = Session["strSql"].ToString();
            }

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // Database id of the new favourite. It is stored in session because the menu id below
            // is derived from the session copy.
            Id = favourite.GetId(connectionString);

            Session["FavouriteReportId"] = Id;
            string favid = "";
            Session["FavouriteReportIdXml"] = favid;


            // Each audit entry goes through areaObj with the session id, the user and a
            // "MM/dd/yyyy hh:mm:ss" timestamp, which uses a 12-hour clock without an AM/PM marker.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into FavouriteReport", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Format 5 is stored whenever the dashboard box is ticked, whatever cmbFormat shows.
            // The variable is reused further down for the pre-processed flag.
            if (ChkIsDashboard.Checked)
            {
                ChkIsPreProcssd = "5";
            }
            else
            {
                ChkIsPreProcssd = cmbFormat.SelectedValue;
            }

            // SendMailAs: action "0" takes the rblShowFavtAs choice; otherwise it is "1" for body
            // or "2" for attachment. When neither is checked it is the four-letter text "NULL",
            // not a database null.
            if (cmbAction.SelectedValue == "0")
            {
                sendMail = rblShowFavtAs.SelectedValue;
            }
            else if (rbtlBody.Checked)
            {
                sendMail = "1";
            }
            else if (rbtlAttachment.Checked) { sendMail = "2"; }
            else { sendMail = "NULL"; }


            // Frequency 8 collects the ticked days into a comma list: ticked values A and C give
            // "A,C", with the final comma trimmed.
            if (cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem li in chkDay.Items)
                {
                    if (li.Selected)
                    {
                        groupFrequency += li.Value + ",";
                    }

                }
                if (groupFrequency.Length > 0)
                    groupFrequency = groupFrequency.Substring(0, groupFrequency.Length - 1);
            }

            // Frequency 8 with no day ticked stops here with a message. No connection or
            // transaction has been opened yet, so nothing is written.
            if (cmbFrequency.SelectedValue == "8" && groupFrequency.Length == 0)
            {
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
                #region ELSE Condition Code
                conn.Open();

                #region transaction
                // cmd is tied to the transaction here. Each other command this method runs on conn
                // gets trans set explicitly, because ADO.NET refuses to execute a command without
                // it while its connection has an open local transaction.
                trans = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = trans;
                #endregion

                // Builds the grouped "key:v1,v2<>key2:v3" text from the session grpList table (see
                // CreateCriteriaControlValue).
                string CriteriaControlVals = CreateCriteriaControlValue(Criteria, maxId);
                CommandText = "insert into FavouriteReport"
                                    + "(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency,CriteriaControlValue) " +
                                    "values" +
                                    "(?,?,?,?,?,?,?,?,?,?,?,?,?,?)";


                // Parameters bind by position to the ? markers, so the AddParameter calls must
                // keep the column order listed above. Booleans are sent as "True" or "False".
                cmd.CommandText = CommandText;
                AddParameter(cmd, Id);
                AddParameter(cmd, ControlId);
                AddParameter(cmd, UserId);
                AddParameter(cmd, ReportTitle);
                AddParameter(cmd, Criteria);
                AddParameter(cmd, ChkIsPreProcssd);
                AddParameter(cmd, cmbAction.SelectedValue.ToString());
                AddParameter(cmd, cmbFrequency.SelectedValue.ToString());
                // executedon is text such as year/month/day, with the MMM month abbreviation taken
                // from the current culture.
                AddParameter(cmd, System.DateTime.Now.ToString("yyyy/MMM/dd"));
                AddParameter(cmd, chkExecPerUser.Checked);
                AddParameter(cmd, chkIsCompanyDashboard.Checked);
                AddParameter(cmd, sendMail);
                AddParameter(cmd, groupFrequency);
                AddParameter(cmd, CriteriaControlVals);
                cmd.ExecuteNonQuery();

                // The XML record mirrors the database row but carries maxId instead of Id. It also
                // carries the send-at fields, which the database insert does not have.
                objNodeFav.Id = maxId;
                objNodeFav.ControlId = ControlId;
                objNodeFav.UserId = UserId;
                objNodeFav.ReportTitle = ReportTitle;
                objNodeFav.Criteria = Criteria;
                objNodeFav.Format = ChkIsPreProcssd;
                objNodeFav.Action = cmbAction.SelectedValue.ToString();
                objNodeFav.Frequency = cmbFrequency.SelectedValue.ToString();
                objNodeFav.ExecutedOn = System.DateTime.Now.ToString("yyyy/MMM/dd");
                objNodeFav.ExecutedOn = System.DateTime.Now.ToString("yyyy/MMM/dd");
                objNodeFav.ExecutePerUser = chkExecPerUser.Checked.ToString();
                objNodeFav.IsCompanyDashboard = chkIsCompanyDashboard.Checked.ToString();
                objNodeFav.SendMailAs = sendMail;
                objNodeFav.DayFrequency = groupFrequency;
                objNodeFav.SendAt = cmbSendAt.SelectedValue.ToString();
                // Send-at "1" stores the polling minutes and a "start-end" window. Send-at "2"
                // ensures a trailing comma: "09:00" becomes "09:00,", "09:00," stays as it is, and
                // an empty box stays empty. Trim is used only for the test, so the text is stored
                // untrimmed. Other send-at values leave both fields unset.
                if (objNodeFav.SendAt.Equals("1"))
                {
                    objNodeFav.TimeFrequency = txtPollingminutes.Text;
                    objNodeFav.StartEndTime = txtStartTime.Text + "-" + txtEndTime.Text;
                }
                else if (objNodeFav.SendAt.Equals("2"))
                {
                    string sendAtTime = txtSendAt.Text;

                    if (sendAtTime.Trim().EndsWith(","))
                    {
                        objNodeFav.TimeFrequency = txtSendAt.Text;
                    }
                    else if (sendAtTime != "")
                    {
                        objNodeFav.TimeFrequency = txtSendAt.Text + ",";
                    }
                    else
                    {
                        objNodeFav.TimeFrequency = txtSendAt.Text;
                    }
                    objNodeFav.StartEndTime = string.Empty;
                }
                objNodeFav.CriteriaControlValue = CriteriaControlVals;

                // The XML node is written after the database insert has executed but before the
                // transaction commits.
                objXmlData.insertXmlNodeFavouriteReport("FavouriteReport.xml", objNodeFav);

                Session["ErrorPosition"] = "After insert Query ";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into FavouriteReport", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // Next ControlMaster id: the first three characters of the current maximum, plus
                // one, followed by ".000". For example "601.000" gives "602.000". A maximum
                // shorter than three characters makes Substring throw, and since that is not an
                // OdbcException it leaves this method's catch.
                OdbcCommand cmd1controlmaster = new OdbcCommand("select max(id) from controlmaster", conn);
                cmd1controlmaster.Transaction = trans;
                string maxid = cmd1controlmaster.ExecuteScalar().ToString();
                string menuid = maxid.Substring(0, 3);

                string maxiid = System.Convert.ToString(((int.Parse(menuid)) + 1)) + ".000";

                string menumenuid = "";

                // Menu id "05.<n>.00". An id whose numeric value has at most two digits uses
                // characters 13 to 14 of the session id, keeping a leading zero: "000000000000007"
                // gives "05.07.00". Larger values use the number itself, so 123 gives "05.123.00".
                // The first branch needs an id at least 15 characters long.
                if (System.Convert.ToString(int.Parse((string)Session["FavouriteReportId"])).Length <= 2)
                {
                    menumenuid = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
                }
                else
                {
                    menumenuid = "05." + System.Convert.ToString(int.Parse((string)Session["FavouriteReportId"])) + ".00";
                }

                // Action "1" creates no ControlMaster entry, and the per-user grant of maxiid
                // further down is skipped in the same case.
                if (cmbAction.SelectedValue.ToString() != "1")
                {
                    CommandText = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values(?,?,'False','NewWelcomeFavourite.aspx',?,?,?)";

                    cmd.CommandText = CommandText;
                    cmd.Parameters.Clear();
                    AddParameter(cmd, maxiid);
                    AddParameter(cmd, txtReportTitle.Text);
                    AddParameter(cmd, menumenuid);
                    AddParameter(cmd, DefaultTileColor);
                    AddParameter(cmd, txtTitleAlias.Text);
                    cmd.ExecuteNonQuery();
                }
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Clears any user rows already stored under this favourite id before the per-user
                // inserts. The matching XML nodes are removed by the numeric value of maxId.
                CommandText = "DELETE FROM FavouriteReportUsers WHERE FavouriteId = ?";
                OdbcCommand cmd1 = new OdbcCommand(CommandText, conn);
                AddParameter(cmd1, Id);

                cmd1.Transaction = trans;
                cmd1.ExecuteNonQuery();

                int controlid = Convert.ToInt32(maxId);
                objXmlData.deleteXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", objNodeFavUsers, controlid);
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE Query ";

                int IntNextPosition = 1;
                // Graph type comes from the radio buttons and is overridden by "Table" when the
                // dashboard box is ticked. When nothing applies, GraphType keeps its earlier
                // value, an empty string on a fresh request.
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
                // From here on ChkIsPreProcssd holds the pre-processed flag, "1" or "0", for the
                // user rows instead of the format.
                if (ChkIsPreProcessed.Checked)
                {
                    ChkIsPreProcssd = "1";
                }
                else
                {
                    ChkIsPreProcssd = "0";
                }
                if (ChkIsDashboard.Checked)
                {
                    GraphType = "Table";
                }
                // A ticked grid row only selects this branch. The users actually assigned are the
                // entries of lsbxUsers, which the checkbox handlers keep in step with the grid.
                foreach (DataGridItem di in grdControl.Items)
                {
                    CheckBox cb = (CheckBox)di.FindControl("chkbox");
                    if (cb.Checked)
                    {
                        chkbox = true;
                        break;
                    }
                }
                if (chkbox == true)
                {
                    lblMessage.Text = "";

                    // One pass per lsbxUsers entry. Its Value is the user code, held in
                    // rIsCompanyDashboard and later in userid.
                    for (int i = 0; i < lsbxUsers.Items.Count; i++)
                    {
                        rIsCompanyDashboard = lsbxUsers.Items[i].Value.ToString();
                        IntNextPosition = 1;
                        if (GraphType != "Table")
                        {
                            int currentcount = 0;
                            int finalcount = 0;
                            object maxValue;
                            // Display order for non-table entries is the highest DisplayOrder
                            // among all XML user records, whatever their user, plus one. A maximum
                            // of 7 gives 8, and 0 or an empty file gives 1. Table entries get 0.
                            lstFavouriteReportUsers = importxml_Obj.ReadToFavouriteReportUsersXml();
                            foreach (CLImport.ImportXmlData.FavouriteReportUsers objFavReportUsers in lstFavouriteReportUsers)
                            {
                                if (finalcount < Convert.ToInt32(objFavReportUsers.DisplayOrder))
                                {
                                    finalcount = Convert.ToInt32(objFavReportUsers.DisplayOrder);
                                }
                            }
                            maxValue = finalcount;
                            if (maxValue != DBNull.Value)
                            {
                                currentcount = int.Parse(maxValue.ToString());
                            }

                            if (currentcount != 0)
                            {
                                IntNextPosition = currentcount;
                                IntNextPosition++;
                            }
                            else
                            {
                                IntNextPosition = 1;
                            }
                        }
                        else
                        {
                            IntNextPosition = 0;
                        }

                        if ((GraphType != "Line") || (GraphType != "Pie") || (GraphType != "Bar"))
                        {
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            // No column list is given, so the six values must follow the table's
                            // column order: favourite id, user, dashboard flag, graph type,
                            // pre-processed flag, display order.
                            query = "insert into FavouriteReportUsers values (?, ?, ?, ?, ?, ?)";
                            OdbcCommand cmdRightInsert = new OdbcCommand(query, conn);
                            AddParameter(cmdRightInsert, Id);
                            AddParameter(cmdRightInsert, rIsCompanyDashboard);
                            AddParameter(cmdRightInsert, ChkIsDashboard.Checked);
                            AddParameter(cmdRightInsert, GraphType);
                            AddParameter(cmdRightInsert, ChkIsPreProcssd);
                            AddParameter(cmdRightInsert, IntNextPosition);
                            cmdRightInsert.Transaction = trans;
                            cmdRightInsert.ExecuteNonQuery();
                            cmdRightInsert.Dispose();

                            objNodeFavUsers.FavouriteId = maxId;
                            objNodeFavUsers.UserId = rIsCompanyDashboard;
                            objNodeFavUsers.IsDashboard = ChkIsDashboard.Checked.ToString();
                            objNodeFavUsers.GraphType = GraphType;
                            objNodeFavUsers.IsPreProcessed = ChkIsPreProcssd;
                            objNodeFavUsers.DisplayOrder = IntNextPosition.ToString();
                            objXmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", objNodeFavUsers);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }

                        // Insert into ControlAccessRghts 
                        String userid = rIsCompanyDashboard;
                        // Each assigned user gets control 600.000 once. searchControl checks on
                        // its own connection; on an ODBC error it returns false, and the insert is
                        // then attempted.
                        if (!(searchControl(userid, (int)600)))
                        {
                            CommandText = "insert into ControlAccessRights(Controlid,UserId) values(600." + "000" + ",?)";
                            cmd.CommandText = CommandText;
                            cmd.Parameters.Clear();
                            AddParameter(cmd, userid);
                            cmd.ExecuteNonQuery();
                        }
                        //end of insertion for ControlAccessRights

                        // insert in ControlMaster and ControlAccessRights table
                        if (cmbAction.SelectedValue.ToString() != "1")
                        {
                            // maxiid is concatenated into the SQL text. It is built above as a
                            // number followed by ".000".
                            CommandText = "insert into ControlAccessRights(Controlid,UserId) values(" + maxiid + ",?)";
                            cmd.CommandText = CommandText;
                            cmd.Parameters.Clear();
                            AddParameter(cmd, userid);
                            cmd.ExecuteNonQuery();
                        }
                        //end of insertion for Control Master and ControlAccessRighys 

                        if (cmbFormat.SelectedValue.ToString() == "5")
                        {
                            if (rIsCompanyDashboard != (string)Session["UserId"])
                            {
                                String sourceFile = DashBoardPath + (string)Session["UserId"] + "_" + Id + ".gif";
                                String DestinationFile = DashBoardPath + userid + "_" + Id + ".gif";
                                System.IO.File.Copy(sourceFile, DestinationFile, true);
                            }
                            // dBoard.FavouriteID is set before GenerateMultipeChart, whose
                            // GenerateGraph call runs the chart builder for this favourite.
                            dBoard.FavouriteID = Id;
                            GenerateMultipeChart(userid, Id);
                        }
                    }// for each User loop end
                    // On success the form is reset, lsbxUsers and chkDay are left as they are, and
                    // a script is written that closes the browser window.
                    Reset();
                    lblMessage.Text = "Favourite report added successfully";

                    lblMessage.ForeColor = Color.Green;
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");

                }
                else
                {
                    // Without ticked grid rows, a dashboard or graph choice assigns the favourite
                    // to the current user alone. This is limited to five format-5 dashboard
                    // entries, and IntNextPosition is still 1 on this path.
                    if (ChkIsDashboard.Checked || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
                    {


                        cmd = new OdbcCommand("select count(FAVOURITEREPORT.id)" +
                        " from FAVOURITEREPORT,FAVOURITEREPORTUSERS" +
                        " where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and" +
                        " FAVOURITEREPORTUSERS.UserId=?" +
                        " and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn);
                        AddParameter(cmd, Session["UserId"].ToString());
                        cmd.Transaction = trans;
                        object objVal1 = cmd.ExecuteScalar();

                        int cntr = 0;

                        // ExecuteScalar can give null or DBNull; both leave the count at 0.
                        if (objVal1 != null && objVal1 != DBNull.Value)
                        {
                            cntr = int.Parse(objVal1.ToString());
                        }

                        if (cntr < 5)
                        {
                            if ((GraphType == "Line") || (GraphType == "Pie") || (GraphType == "Bar"))
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                // Graph rows fix the dashboard flag to 1 and pre-processed to '1'.
                                // The other branch writes a "Table" row with the form's flags.
                                query = "insert into FavouriteReportUsers values (?, ?,1, ?,'1',?)";

                                OdbcCommand cmdRightInsert = new OdbcCommand(query, conn);
                                AddParameter(cmdRightInsert, Id);
                                AddParameter(cmdRightInsert, UserId);
                                AddParameter(cmdRightInsert, GraphType);
                                AddParameter(cmdRightInsert, IntNextPosition);
                                cmdRightInsert.Transaction = trans;
                                cmdRightInsert.ExecuteNonQuery();
                                cmdRightInsert.Dispose();

                                objNodeFavUsers.FavouriteId = maxId;
                                objNodeFavUsers.UserId = UserId;
                                objNodeFavUsers.IsDashboard = "True";
                                objNodeFavUsers.GraphType = GraphType;
                                objNodeFavUsers.IsPreProcessed = "1";
                                objNodeFavUsers.DisplayOrder = IntNextPosition.ToString();
                                objXmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", objNodeFavUsers);


                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            }
                            else
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                query = "insert into FavouriteReportUsers values (?, ?, ?, 'Table', ?, ?)";

                                OdbcCommand cmdRightInsert = new OdbcCommand(query, conn);
                                AddParameter(cmdRightInsert, Id);
                                AddParameter(cmdRightInsert, UserId);
                                AddParameter(cmdRightInsert, ChkIsDashboard.Checked);
                                AddParameter(cmdRightInsert, ChkIsPreProcssd);
                                AddParameter(cmdRightInsert, IntNextPosition);
                                cmdRightInsert.Transaction = trans;
                                cmdRightInsert.ExecuteNonQuery();
                                cmdRightInsert.Dispose();

                                objNodeFavUsers.FavouriteId = maxId;
                                objNodeFavUsers.UserId = UserId;
                                objNodeFavUsers.IsDashboard = ChkIsDashboard.Checked.ToString();
                                objNodeFavUsers.GraphType = "Table";
                                objNodeFavUsers.IsPreProcessed = ChkIsPreProcssd;
                                objNodeFavUsers.DisplayOrder = IntNextPosition.ToString();
                                objXmlData.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", objNodeFavUsers);

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            }


                            Reset();
                            lblMessage.Text = "Favourite report added successfully";

                            lblMessage.ForeColor = Color.Green;
                            Response.Write("<script language='javascript'> {self.window.close();} </script>");
                        }
                        else
                        {
                            // At the limit only a message is set, and the commit below still keeps
                            // the FavouriteReport and ControlMaster rows written earlier.
                            lblMessage.Text = "Only 5 Dashboard Reports allowed, Delete one";
                        }
                    }
                    else
                    {
                        lblMessage.Text = "This favourite report not assigned to any users";
                    }

                }

                // The commit covers every branch that reached the transaction, including those
                // that only set a message.
                trans.Commit();
                #endregion
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insert()");
        }
        catch (OdbcException ex)
        {
            // Rollback undoes the writes made on conn, and the finally block closes the connection
            // in every case.
            if (trans != null) { trans.Rollback(); }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:Insert()", ex.ToString());
            lblErrorMsg.Text = "Error while adding Favourite Report.";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Turns the session grpList table into text grouped by column 0, holding column 2 values. Rows
    /// (A,x), (A,y), (B,z) give "A:x,y&lt;&gt;B:z". A missing or empty table yields an empty
    /// string. Contains is a substring test on the text built so far, so a key that already occurs
    /// anywhere in it is not written as a new header.
    /// </summary>
    private string CreateCriteriaControlValue(string Criteria, string MaxIdstr)
    {
        string sarray = "";
        DataTable dt = new DataTable();
        if (Session["grpList"] != null)
        {
            dt = (DataTable)Session["grpList"];
            // Sorting through DefaultView and ToTable orders the rows by the GroupID column, which
            // the table must have, so rows of one group are adjacent.
            dt.DefaultView.Sort = "GroupID";
            dt = dt.DefaultView.ToTable();
        }
        string tmpT = "";

        if (dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (!sarray.Contains(dt.Rows[i][0].ToString()))
                {
                    // When a new key starts, the trailing comma of the previous group is replaced
                    // by "<>". Tracing row (B,z) after "A:x,y," gives "A:x,y<>B:z,".
                    if (sarray != "" && dt.Rows[i][0].ToString() != tmpT)
                    {
                        sarray = sarray.Substring(0, sarray.Length - 1) + "<>";
                    }
                    tmpT = dt.Rows[i][0].ToString();
                    sarray = sarray + dt.Rows[i][0].ToString() + ":";

                }
                sarray = sarray + dt.Rows[i][2].ToString() + ",";
            }


        }
        // Removes the final trailing comma before returning.
        if (sarray.Length > 0)
        {
            sarray = sarray.Substring(0, sarray.Length - 1);
            return sarray;
        }
        else
        {
            return sarray;
        }
    }

    /// <summary>
    /// Clears the title, alias, criteria, the three drop-downs and every grid tick after a save.
    /// Index -1 leaves the drop-downs with no selection.
    /// </summary>
    private void Reset()
    {
        txtReportCriteria.Text = "";
        txtReportTitle.Text = "";
        txtTitleAlias.Text = "";
        cmbAction.SelectedIndex = -1;
        cmbFormat.SelectedIndex = -1;
        cmbFrequency.SelectedIndex = -1;
        chkAllRights.Checked = false;

        foreach (DataGridItem i in grdControl.Items)
        {
            CheckBox cb = (CheckBox)i.FindControl("chkbox");
            if (cb.Checked == true)
            {
                cb.Checked = false;
            }
        }
    }

    /// <summary>
    /// Same flow as insert with these differences: criteria come from the selection query value, no
    /// CriteriaControlValue or XML records are written, and recipients are taken straight from
    /// ticked grid rows, each code cut from the checkbox text. The ControlId and selection query
    /// values and session UserId must be present. Otherwise ToString throws an exception that this
    /// method's OdbcException catch does not handle.
    /// </summary>
    private void insertBrandTracking()
    {
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insertBrandTracking");
        bool chkbox = false;
        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";
        string ChkIsPreProcssd = "";
        string sendMail = "";
        string groupFrequency = "";
        int IntNextPosition = 1;
        OdbcTransaction trans = null;
        OdbcCommand cmd = new OdbcCommand();
        string CommandText = string.Empty;

        try
        {

            ControlId = Request.QueryString["ControlId"].ToString();
            UserId = Session["UserId"].ToString();

            ReportTitle = txtReportTitle.Text;
            Criteria = Request.QueryString["selection"].ToString();

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            Id = favourite.GetId(connectionString);

            Session["FavouriteReportId"] = Id;

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into FavouriteReport", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            if (ChkIsDashboard.Checked)
            {
                ChkIsPreProcssd = "5";
            }
            else
            {
                ChkIsPreProcssd = cmbFormat.SelectedValue;
            }
            // Unlike insert, the body and attachment radios decide SendMailAs whatever the action
            // is.
            if (rbtlBody.Checked)
            {
                sendMail = "1";
            }
            else if (rbtlAttachment.Checked) { sendMail = "2"; }
            else { sendMail = "NULL"; }


            if (cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem li in chkDay.Items)
                {
                    if (li.Selected)
                    {
                        groupFrequency += li.Value + ",";
                    }

                }
                if (groupFrequency.Length > 0)
                    groupFrequency = groupFrequency.Substring(0, groupFrequency.Length - 1);
            }


            if (cmbFrequency.SelectedValue == "8" && groupFrequency.Length == 0)
            {
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
                #region ELSE Condition Code
                conn.Open();

                #region transaction
                trans = conn.BeginTransaction();
                cmd.Connection = conn;
                cmd.Transaction = trans;
                #endregion

                CommandText = "insert into FavouriteReport"
                                    + "(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency) values" +
                                    "(?,?,?,?,?,?,?,?,?,?,?,?,?)";

                cmd.CommandText = CommandText;
                AddParameter(cmd, Id);
                AddParameter(cmd, ControlId);
                AddParameter(cmd, UserId);
                AddParameter(cmd, ReportTitle);
                AddParameter(cmd, Criteria);
                AddParameter(cmd, ChkIsPreProcssd);
                AddParameter(cmd, cmbAction.SelectedValue.ToString());
                AddParameter(cmd, cmbFrequency.SelectedValue.ToString());
                AddParameter(cmd, System.DateTime.Now.ToString("yyyy/MMM/dd"));
                AddParameter(cmd, chkExecPerUser.Checked);
                AddParameter(cmd, chkIsCompanyDashboard.Checked);
                AddParameter(cmd, sendMail);
                AddParameter(cmd, groupFrequency);
                cmd.ExecuteNonQuery();

                Session["ErrorPosition"] = "After insert Query ";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into FavouriteReport", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                OdbcCommand cmd1controlmaster = new OdbcCommand("select max(id) from controlmaster", conn);
                cmd1controlmaster.Transaction = trans;
                string maxid = cmd1controlmaster.ExecuteScalar().ToString();
                string menuid = maxid.Substring(0, 3);

                string maxiid = System.Convert.ToString(((int.Parse(menuid)) + 1)) + ".000";

                string menumenuid = "";

                if (System.Convert.ToString(int.Parse((string)Session["FavouriteReportId"])).Length <= 2)
                {
                    menumenuid = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
                }
                else
                {
                    menumenuid = "05." + System.Convert.ToString(int.Parse((string)Session["FavouriteReportId"])) + ".00";
                }

                if (cmbAction.SelectedValue.ToString() != "1")
                {
                    CommandText = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values(?,?,'False','NewWelcomeFavourite.aspx',?,?,?)";

                    cmd.CommandText = CommandText;
                    cmd.Parameters.Clear();
                    AddParameter(cmd, maxiid);
                    AddParameter(cmd, txtReportTitle.Text);
                    AddParameter(cmd, menumenuid);
                    AddParameter(cmd, DefaultTileColor);
                    AddParameter(cmd, txtTitleAlias.Text);
                    cmd.ExecuteNonQuery();
                }

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                CommandText = "DELETE FROM FavouriteReportUsers WHERE FavouriteId = ?";
                OdbcCommand cmd1 = new OdbcCommand(CommandText, conn);
                AddParameter(cmd1, Id);
                cmd1.Transaction = trans;
                cmd1.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Session["ErrorPosition"] = "After DELETE Query ";
                Session["ErrorPosition"] = "After DELETE Query ";
                foreach (DataGridItem di in grdControl.Items)
                {
                    CheckBox cb = (CheckBox)di.FindControl("chkbox");
                    if (cb.Checked)
                    {
                        chkbox = true;
                        break;
                    }
                }
                if (chkbox)
                {
                    lblMessage.Text = "";
                    foreach (DataGridItem di in grdControl.Items)
                    {
                        CheckBox cb = (CheckBox)di.FindControl("chkbox");
                        if (cb.Checked)
                        {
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
                                ChkIsPreProcssd = "1";
                            }
                            else { ChkIsPreProcssd = "0"; }
                            if (ChkIsDashboard.Checked)
                            {
                                GraphType = "Table";
                            }

                            if (GraphType != "Table")
                            {
                                // Display order here comes from the database: the highest
                                // DISPLAYORDER of the session user, not of the row's user, plus
                                // one. NULL gives 1.
                                OdbcCommand cmdDashBoardPath1 = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM FAVOURITEREPORTUSERS WHERE USERID=?", conn);
                                AddParameter(cmdDashBoardPath1, UserId);
                                cmdDashBoardPath1.Transaction = trans;
                                OdbcDataReader drTheatre1;

                                drTheatre1 = cmdDashBoardPath1.ExecuteReader();

                                if (drTheatre1.Read())
                                {
                                    if (drTheatre1[0] != DBNull.Value)
                                    {
                                        IntNextPosition = Convert.ToInt32(drTheatre1[0].ToString());
                                        IntNextPosition = IntNextPosition + 1;
                                    }
                                    else
                                    { IntNextPosition = 1; }
                                }
                                cmdDashBoardPath1.Dispose();
                                drTheatre1.Dispose();
                            }
                            else
                            {
                                IntNextPosition = 0;
                            }

                            if ((GraphType != "Line") || (GraphType != "Pie") || (GraphType != "Bar"))
                            {
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                CommandText = "insert into FavouriteReportUsers values (?, ?, ?, ?, ?, ?)";
                                cmd = new OdbcCommand(CommandText, conn);
                                AddParameter(cmd, Id);
                                // The user code is the last 15 characters of the checkbox text, so
                                // "ABC- 000000000000123" gives "000000000000123". Text shorter
                                // than 15 characters makes Substring throw.
                                AddParameter(cmd, cb.Text.Substring(cb.Text.Length - 15, 15));
                                AddParameter(cmd, ChkIsDashboard.Checked);
                                AddParameter(cmd, GraphType);
                                AddParameter(cmd, ChkIsPreProcssd);
                                AddParameter(cmd, IntNextPosition);
                                cmd.Transaction = trans;
                                cmd.ExecuteNonQuery();

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            }
                            // Insert into ControlAccessRghts 
                            String userid = cb.Text.Substring(cb.Text.Length - 15, 15);
                            if (!(searchControl(userid, (int)600)))
                            {
                                CommandText = "insert into ControlAccessRights(Controlid,UserId) values(600." + "000" + ",?)";
                                cmd.CommandText = CommandText;
                                cmd.Parameters.Clear();
                                AddParameter(cmd, userid);
                                cmd.ExecuteNonQuery();
                            }
                            //end of insertion for ControlAccessRights

                            // insert in ControlMaster and ControlAccessRights table
                            if (cmbAction.SelectedValue.ToString() != "1")
                            {
                                CommandText = "insert into ControlAccessRights(Controlid,UserId) values(" + maxiid + ",?)";
                                cmd.CommandText = CommandText;
                                cmd.Parameters.Clear();
                                AddParameter(cmd, userid);
                                cmd.ExecuteNonQuery();
                            }
                            //end of insertion for Control Master and ControlAccessRighys 

                            if (cmbFormat.SelectedValue.ToString() == "5")
                            {

                                if (cb.Text.Substring(cb.Text.Length - 15, 15) != (string)Session["UserId"])
                                {
                                    // Images here use a "<user>-1.gif" name under the site's
                                    // DashBoard folder, whereas insert uses DashBoardPath and the
                                    // favourite id.
                                    System.IO.File.Copy(Server.MapPath("DashBoard\\" + (string)Session["UserId"] + "-1.gif"), Server.MapPath("DashBoard\\" + cb.Text.Substring(cb.Text.Length - 15, 15) + "-1.gif"), true);
                                }
                                // GenerateMultipeChart calls GenerateGraph itself, so the
                                // GenerateGraph call after it runs the chart builder a second time
                                // with the same inputs.
                                GenerateMultipeChart(cb.Text.Substring(cb.Text.Length - 15, 15), Id);
                                dBoard.FavouriteID = Id;
                                GenerateGraph();
                            }
                        }
                    }
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
                else
                {

                    if (ChkIsDashboard.Checked || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
                    {

                        cmd = new OdbcCommand("select count(FAVOURITEREPORT.id)" +
                        " from FAVOURITEREPORT,FAVOURITEREPORTUSERS" +
                        " where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and" +
                        " FAVOURITEREPORTUSERS.UserId=?" +
                        " and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn);
                        AddParameter(cmd, Session["UserId"].ToString());
                        cmd.Transaction = trans;
                        object objVal1 = cmd.ExecuteScalar();

                        int cntr = 0;

                        if (objVal1 != null && objVal1 != DBNull.Value)
                        {
                            cntr = int.Parse(objVal1.ToString());
                        }

                        if (cntr < 5)
                        {
                            if ((GraphType == "Line") || (GraphType == "Pie") || (GraphType == "Bar"))
                            {

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                CommandText = "insert into FavouriteReportUsers values (?, ?,1, ?,'1',?)";
                                cmd = new OdbcCommand(CommandText, conn);
                                AddParameter(cmd, Id);
                                AddParameter(cmd, UserId);
                                AddParameter(cmd, GraphType);
                                AddParameter(cmd, IntNextPosition);
                                cmd.ExecuteNonQuery();


                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            }
                            else
                            {

                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                CommandText = "insert into FavouriteReportUsers values (?, ?, ?, 'Table', ?, ?)";
                                cmd = new OdbcCommand(CommandText, conn);
                                AddParameter(cmd, Id);
                                AddParameter(cmd, UserId);
                                AddParameter(cmd, ChkIsDashboard.Checked);
                                AddParameter(cmd, ChkIsPreProcssd);
                                AddParameter(cmd, IntNextPosition);
                                cmd.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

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

                }

                // As in insert, the commit also runs on paths that only set a message.
                trans.Commit();
                #endregion
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insertBrandTracking");
        }
        catch (OdbcException ex)
        {
            if (trans != null) { trans.Rollback(); }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:insertBrandTracking()", ex.ToString());
            lblErrorMsg.Text = "Error while adding Favourite Report.";
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    #endregion

    #region Events generated by the WebForm Designer
    /// <summary>
    /// Page_Load only runs because InitializeComponent attaches it to the Load event here, before
    /// the base OnInit.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Save handler. It runs the duplicate-title check, requires at least one ticked grid row and
    /// validates the send-at fields for action "1" before calling insert. Any exception raised
    /// after the duplicate check, including those that escape insert, is caught and logged here
    /// without a message for the user.
    /// </summary>
    protected void btAdd_Click(object sender, System.EventArgs e)
    {
        #region Variable declaration
        int lstartTimeLength = 0;
        // Only presence is checked, through lengths above 0, not the format of the times or
        // minutes.
        int lentertimeLength = txtStartTime.Text.Length;
        int lexittimeLength = txtEndTime.Text.Length;
        int lpollingminutesLength = txtPollingminutes.Text.Length;
        string controlIdSplit = "0";
        #endregion

        bool bSendAt = true;
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start");
        // Called before the try, but ChkDuplicateReportTitle catches its own exceptions.
        ChkDuplicateReportTitle();
        try
        {
            if (introwno == 0)
            {
                foreach (DataGridItem di in grdControl.Items)
                {
                    CheckBox cb = (CheckBox)di.FindControl("chkbox");
                    if (cb.Checked == true)
                    {
                        isUserCheckeds = true;
                        break;
                    }
                }
                if (isUserCheckeds == true)
                {
                    // QueryString lookups ignore case, so "Id" here finds the same value as "ID"
                    // elsewhere.
                    if (Request.QueryString["Id"] != null)
                    {
                        if (Request.QueryString["Id"].ToString() != "")
                        {
                            controlIdSplit = Request.QueryString["Id"].ToString();
                        }
                    }
                    // Action "1" needs schedule details: send-at "0" needs txtSendAt text, and "1"
                    // needs start time, end time and polling minutes. Other send-at values, and
                    // other actions, pass with bSendAt still true.
                    if (cmbAction.SelectedValue.ToString() == "1")
                    {
                        if (cmbSendAt.SelectedValue.ToString() == "0")
                        {
                            lstartTimeLength = txtSendAt.Text.Length;

                            if (lstartTimeLength > 0)
                            {
                                bSendAt = true;

                            }
                            else
                            {
                                bSendAt = false;
                                lblErrortxtSendAt.Text = "Please select " + cmbSendAt.SelectedItem.Text;
                            }
                        }
                        else if (cmbSendAt.SelectedValue.ToString() == "1")
                        {
                            if (lentertimeLength > 0 && lexittimeLength > 0 && lpollingminutesLength > 0)
                            {
                                bSendAt = true;
                            }
                            else
                            {
                                bSendAt = false;
                                lblErrortxtSendAt.Text = "Please select " + cmbSendAt.SelectedItem.Text;
                            }
                        }
                    }
                    if (bSendAt == true)
                    {
                        // A present Id query value leads to insert whether empty or not, because
                        // controlIdSplit starts as "0" and is replaced only by a non-empty value.
                        // With no Id value, ControlId becomes "500" first.
                        if (Request.QueryString["Id"] != null)
                        {
                            if (controlIdSplit == "")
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
                lblErrorMsg.Text = "Favourite report with this title already exists ";
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", ex.ToString());
        }
    }

    protected void btCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Builds the chart from session GraphDSet, then opens ShowChart.aspx in a new window through a
    /// script.
    /// </summary>
    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        GenerateGraph();
        string NextWindow = "ShowChart.aspx?ID=1&isCmb=No";
        string popuString = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=yes,scrollbars=1,width=1000,height=700,left=0,top=0\");mywin.location.href=\"" + NextWindow + "\";</script>";
        Response.Write(popuString);
    }
    /// <summary>
    /// Writes one DASHBOARD row per chart data row for the given user under a new report number:
    /// the user's highest REPORTID plus one, or 1 when there is none. It opens its own connection,
    /// so these rows lie outside the caller's transaction and stay if that transaction is rolled
    /// back.
    /// </summary>
    private void GenerateMultipeChart(string UserId, string FavouriteId)
    {


        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();
        OdbcCommand cmdDashBoardPath1 = new OdbcCommand("SELECT MAX(REPORTID) FROM DASHBOARD WHERE USERID=?", conn);
        AddParameter(cmdDashBoardPath1, UserId);
        OdbcDataReader drTheatre1;
        int max_reportid = 1;

        drTheatre1 = cmdDashBoardPath1.ExecuteReader();

        if (drTheatre1.Read())
        {
            if (drTheatre1[0] != DBNull.Value)
            {
                max_reportid = Convert.ToInt32(drTheatre1[0].ToString());
                max_reportid = max_reportid + 1;
            }
            else
            { max_reportid = 1; }
        }
        cmdDashBoardPath1.Dispose();
        drTheatre1.Dispose();

        // GenerateGraph refreshes session DataValues. With no graph radio ticked it leaves the
        // previous value in place, and a null value makes the Length read below throw.
        GenerateGraph();
        string[,] LocalDataValues = (string[,])Session["DataValues"];
        string commandStr = "";
        string GraphType = "";
        // This local GraphType hides the field. It is set only from the radios, so with the
        // dashboard box ticked it stays empty instead of becoming "Table".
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
        OdbcCommand cmdDashBoardPath = new OdbcCommand();
        // Length / 2 gives the row count of the two-column array. All statements go into one
        // batch, each adding seven parameters, so the positional markers line up: two rows give
        // @p0 to @p13. The last column holds the graph type on row 0, session ControlHead plus the
        // title on row 1, and a single space on later rows.
        for (int intRow = 0; intRow < LocalDataValues.Length / 2; intRow++)
        {
            commandStr = commandStr + "INSERT INTO DASHBOARD VALUES (?,?,?,?,?,?,?);";
            AddParameter(cmdDashBoardPath, UserId);
            AddParameter(cmdDashBoardPath, FavouriteId);
            AddParameter(cmdDashBoardPath, max_reportid);
            AddParameter(cmdDashBoardPath, intRow);
            AddParameter(cmdDashBoardPath, LocalDataValues[intRow, 0]);
            AddParameter(cmdDashBoardPath, LocalDataValues[intRow, 1]);
            if (intRow == 0)
            {
                AddParameter(cmdDashBoardPath, GraphType);
            }
            else if (intRow == 1)
            {
                AddParameter(cmdDashBoardPath, Session["ControlHead"].ToString() + txtReportTitle.Text);
            }
            else
            {
                AddParameter(cmdDashBoardPath, " ");
            }
        }
        cmdDashBoardPath.CommandText = commandStr;
        cmdDashBoardPath.Connection = conn;
        cmdDashBoardPath.ExecuteNonQuery();
        cmdDashBoardPath.Dispose();
        conn.Close();
    }
    /// <summary>
    /// Passes session GraphDSet to the chart builder for the ticked graph type, titled with session
    /// ControlHead plus the report title, then stores the builder's strDataValue in session
    /// DataValues for GenerateMultipeChart. procString must have been set in Page_Load, which needs
    /// a non-empty ID query value. With no radio ticked nothing happens.
    /// </summary>
    private void GenerateGraph()
    {
        DataSet ds = (DataSet)Session["GraphDSet"];
        if (rdoBtnLineGraph.Checked)
        {
            GraphType = "Line";
            dBoard.DataSetToChart(ds, "Line", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;
        }
        else if (rdoBtnBarGraph.Checked)
        {
            GraphType = "Bar";
            dBoard.DataSetToChart(ds, "Bar", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;
        }
        else if (rdoBtnPieGraph.Checked)
        {
            GraphType = "Pie";
            dBoard.DataSetToChart(ds, "Pie", Session["ControlHead"].ToString() + txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;

        }
    }
    /// <summary>
    /// Item 4, the graph format, shows the three graph radios and clears and disables the user grid
    /// and the all-rights box. Other items hide and clear the radios and re-enable the grid. Grid
    /// ticks are cleared in both cases, while lsbxUsers keeps its entries.
    /// </summary>
    protected void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbFormat.SelectedIndex == 4)
        {
            rdoBtnLineGraph.Visible = true;
            rdoBtnBarGraph.Visible = true;
            rdoBtnPieGraph.Visible = true;

            foreach (DataGridItem di in grdControl.Items)
            {
                CheckBox cb = (CheckBox)di.FindControl("chkbox");
                cb.Checked = false;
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

            foreach (DataGridItem di in grdControl.Items)
            {
                CheckBox cb = (CheckBox)di.FindControl("chkbox");
                cb.Checked = false;
            }
            grdControl.Enabled = true;
            chkAllRights.Enabled = true;

        }
        // Items 0 and 1 offer body or attachment delivery, defaulting to attachment. For other
        // items both are hidden with attachment left checked, so insert stores SendMailAs "2"
        // whenever the action is not "0".
        if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
        {

            rbtlAttachment.Visible = true;
            rbtlBody.Visible = true;
            rbtlAttachment.Checked = true;
        }
        else
        {
            rbtlAttachment.Visible = false;
            rbtlBody.Visible = false;
            rbtlAttachment.Checked = true;
            rbtlBody.Checked = false;
        }


    }

    /// <summary>
    /// Action "1" enables the frequency and the body/attachment choice. Any other action resets the
    /// frequency to its first item and shows rblShowFavtAs instead, which insert uses as SendMailAs
    /// when the action is "0".
    /// </summary>
    protected void cmbAction_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (cmbAction.SelectedIndex != -1)
        {
            string str = cmbAction.SelectedValue.ToString();
            if (str == "1")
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
    /// <summary>
    /// Ticking ticks every grid row and adds each user to lsbxUsers once, matched by code.
    /// Unticking clears every row and empties lsbxUsers completely, including users added under
    /// another type filter.
    /// </summary>
    protected void chkAllRights_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        if (chkAllRights.Checked)
        {
            foreach (DataGridItem di in grdControl.Items)
            {
                CheckBox cb = (CheckBox)di.FindControl("chkbox");
                cb.Checked = true;
                lsbxUsers.DataTextField = cb.Text;
                string usercode = cb.Text;
                // For "ABC- 000000000000123" the code is the last 15 characters and the name is
                // the first length minus 17 characters, which is "ABC"; the 2 extra characters are
                // the "- " separator.
                usercode = usercode.Substring(usercode.Length - 15, 15);
                string userName = cb.Text.Substring(0, cb.Text.Length - 17);
                if (lsbxUsers.Items.FindByValue(usercode) == null)
                    lsbxUsers.Items.Add(new ListItem(userName, usercode));
            }
        }
        if (chkAllRights.Checked == false)
        {
            foreach (DataGridItem di in grdControl.Items)
            {
                CheckBox cb = (CheckBox)di.FindControl("chkbox");
                cb.Checked = false;
            }
            lsbxUsers.Items.Clear();
        }
    }
    /// <summary>
    /// Reports whether ControlAccessRights already holds the control for the user, using a fresh
    /// connection on each call. The int controlId is concatenated into the SQL, while the user code
    /// goes in as a parameter. An ODBC error is logged and reported as false, and the finally block
    /// closes the connection.
    /// </summary>
    private bool searchControl(String userId, int controlId)
    {	// to serach if right exits for user
        OdbcConnection conn = null;
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        #region Execueting and checking Query
        try
        {
            // selecting  ControlId from ControlAccessRights table 
            string searchControl = "Select ControlId from ControlAccessRights where ControlId = " + controlId + " and UserID = ?";

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            conn.Open();

            Session["ErrorPosition"] = "After OdbcConnection";

            //object created
            OdbcCommand searchTable = new OdbcCommand(searchControl, conn);
            AddParameter(searchTable, userId);
            OdbcDataReader objReader = searchTable.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            // One matching row is enough to return true.
            if (objReader.HasRows == true)
            {   // if hasrows return true
                return true;
            }
            searchTable.Dispose();
            return false;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, searchControl Function", ex.ToString());
            return false;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Ticking the company dashboard box turns off every format, frequency, action, graph and
    /// delivery control, and unticking turns them back on. The values these controls already hold
    /// are still read by insert.
    /// </summary>
    protected void chkIsCompanyDashboard_CheckedChanged(object sender, EventArgs e)
    {
        if (chkIsCompanyDashboard.Checked == true)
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
        else if (chkIsCompanyDashboard.Checked == false)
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
    /// <summary>
    /// Shared handler for the dashboard and graph radios, told apart by their Text. For
    /// "DashBoard", "Line", "Bar" or "Pie" it counts the session user's format-5 dashboard entries.
    /// Any other radio clears the grid ticks and re-enables the grid. The connection is opened on
    /// both paths.
    /// </summary>
    protected void radioButtons_CheckedChanged(object sender, EventArgs e)
    {
        RadioButton rdoBtnTemp = (RadioButton)sender;

        OdbcConnection conn;
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        conn.Open();

        if (rdoBtnTemp.Text == "DashBoard" || rdoBtnTemp.Text == "Line" || rdoBtnTemp.Text == "Bar" || rdoBtnTemp.Text == "Pie")
        {

            OdbcCommand objcheckDashBoardsCount = new OdbcCommand("select count(FAVOURITEREPORT.id)" +
                " from FAVOURITEREPORT,FAVOURITEREPORTUSERS" +
                " where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and" +
                " FAVOURITEREPORTUSERS.UserId=?" +
                " and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn);
            AddParameter(objcheckDashBoardsCount, Session["UserId"].ToString());
            object objVal1 = objcheckDashBoardsCount.ExecuteScalar();

            int cntr = 0;

            if (objVal1 != null && objVal1 != DBNull.Value)
            {
                cntr = int.Parse(objVal1.ToString());
            }

            // Five or more opens DashBoardAssign.aspx in a popup. This is the same limit insert
            // applies when it writes a single dashboard entry.
            if (cntr >= 5) // only 5 dashboard reports allowed
            {
                string szPop2 = "DashBoardAssign.aspx";
                string popuString = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=yes,scrollbars=1,width=330,height=250,left=200,top=200\");mywin.location.href=\"" + szPop2 + "\";</script>";
                Response.Write(popuString);
            }
        }
        else
        {
            foreach (DataGridItem di in grdControl.Items)
            {
                CheckBox cb = (CheckBox)di.FindControl("chkbox");
                cb.Checked = false;
            }
            grdControl.Enabled = true;
            chkAllRights.Enabled = true;
        }
        conn.Close();
    }
    /// <summary>
    /// Frequency 8 shows the day list that insert turns into DayFrequency.
    /// </summary>
    protected void cmbFrequency_SelectedIndexChanged(object sender, EventArgs e)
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

    protected void cmbSendAt_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// Maps 1 to 12 to three-letter English month names, independent of culture. Any other number
    /// gives an empty string.
    /// </summary>
    public string getMonthInWords(int month)
    {
        string strMonth = "";
        int i = month;
        switch (i)
        {
            case 1:
                strMonth = "Jan";
                break;
            case 2:
                strMonth = "Feb";
                break;
            case 3:
                strMonth = "Mar";
                break;
            case 4:
                strMonth = "Apr";
                break;
            case 5:
                strMonth = "May";
                break;
            case 6:
                strMonth = "Jun";
                break;
            case 7:
                strMonth = "Jul";
                break;
            case 8:
                strMonth = "Aug";
                break;
            case 9:
                strMonth = "Sep";
                break;
            case 10:
                strMonth = "Oct";
                break;
            case 11:
                strMonth = "Nov";
                break;
            case 12:
                strMonth = "Dec";
                break;
            default:
                strMonth = "";
                break;
        }
        return strMonth;
    }


    /// <summary>
    /// First and last day of the current month as "d-Mon-yyyy", without zero padding. In February
    /// of a leap year Y it gives "1-Feb-Y" and "29-Feb-Y".
    /// </summary>
    public void getCurrentMonth()
    {
        System.DateTime startOfMonth;
        System.DateTime endOfMonth;
        System.DateTime now = System.DateTime.Today;

        startOfMonth = new System.DateTime(now.Year, now.Month, 1);
        this.currentMonthFromDate = startOfMonth.Day.ToString() + "-" + getMonthInWords(startOfMonth.Month) + "-" + startOfMonth.Year;

        startOfMonth = startOfMonth.AddMonths(1);
        endOfMonth = startOfMonth.AddDays(-1);
        // The day before the first of next month is the current month's last day, and DaysInMonth
        // of that month equals its day number.
        this.currentMonthToDate = System.DateTime.DaysInMonth(endOfMonth.Year, endOfMonth.Month) + "-" + getMonthInWords(endOfMonth.Month) + "-" + endOfMonth.Year.ToString();
    }

    /// <summary>
    /// Boundaries of the year starting in FirstMonth that contains today. With FirstMonth 4, a
    /// February of year Y gives "01-Apr-(Y-1)" to "31-Mar-Y", and a May of year Y gives "01-Apr-Y"
    /// to "31-Mar-(Y+1)".
    /// </summary>
    public void getCurrentYear()
    {
        System.DateTime startOfMonth;
        System.DateTime endOfMonth;
        System.DateTime now = System.DateTime.Today;

        if (now.Month < FirstMonth)
            this.currentYearFromDate = "01-" + getMonthInWords(FirstMonth) + "-" + (now.Year - 1);
        else
            this.currentYearFromDate = "01-" + getMonthInWords(FirstMonth) + "-" + now.Year;

        if (now.Month < FirstMonth)
        {
            startOfMonth = new System.DateTime(now.Year, FirstMonth, 1);
            System.TimeSpan time = new System.TimeSpan(24, 0, 0);
            // Subtracting 24 hours from the first of FirstMonth gives the last day of the previous
            // month.
            endOfMonth = startOfMonth.Subtract(time);
            this.currentYearToDate = endOfMonth.Day + "-" + getMonthInWords(endOfMonth.Month) + "-" + endOfMonth.Year;
        }
        else
        {
            startOfMonth = new System.DateTime(now.Year + 1, FirstMonth, 1);
            System.TimeSpan time = new System.TimeSpan(24, 0, 0);
            endOfMonth = startOfMonth.Subtract(time);
            this.currentYearToDate = endOfMonth.Day + "-" + getMonthInWords(endOfMonth.Month) + "-" + endOfMonth.Year;
        }
    }

    /// <summary>
    /// The same boundaries as getCurrentYear, one year earlier. With FirstMonth 4 in a May of year
    /// Y, it gives "01-Apr-(Y-1)" to "31-Mar-Y". The end year is computed first and then reduced by
    /// one.
    /// </summary>
    public void getPreviousYear()
    {
        System.DateTime startOfMonth;
        System.DateTime endOfMonth;
        System.DateTime now = System.DateTime.Today;

        if (now.Month < FirstMonth)
            this.PreviousFromYear = "01-" + getMonthInWords(FirstMonth) + "-" + (now.Year - 1 - 1);
        else
            this.PreviousFromYear = "01-" + getMonthInWords(FirstMonth) + "-" + (now.Year - 1);

        if (now.Month < FirstMonth)
        {
            startOfMonth = new System.DateTime(now.Year, FirstMonth, 1);
            System.TimeSpan time = new System.TimeSpan(24, 0, 0);
            endOfMonth = startOfMonth.Subtract(time);
            this.PreviousToYear = endOfMonth.Day + "-" + getMonthInWords(endOfMonth.Month) + "-" + (endOfMonth.Year - 1);
        }
        else
        {
            startOfMonth = new System.DateTime(now.Year + 1, FirstMonth, 1);
            System.TimeSpan time = new System.TimeSpan(24, 0, 0);
            endOfMonth = startOfMonth.Subtract(time);
            this.PreviousToYear = endOfMonth.Day + "-" + getMonthInWords(endOfMonth.Month) + "-" + (endOfMonth.Year - 1);
        }
    }

    /// <summary>
    /// Previous month boundaries, with January wrapping to December of the previous year. In
    /// January of year Y it gives "1-Dec-(Y-1)" and "31-Dec-(Y-1)". In March of a leap year Y it
    /// gives "1-Feb-Y" and "29-Feb-Y".
    /// </summary>
    public void getPreviousMonth()
    {
        System.DateTime startOfMonth;
        System.DateTime endOfMonth;
        System.DateTime now = System.DateTime.Today;

        startOfMonth = new System.DateTime(now.Year, now.Month, 1);
        this.PreviousFromMonth = startOfMonth.Day.ToString() + "-" + getMonthInWords(startOfMonth.Month == 1 ? 12 : (startOfMonth.Month - 1)) + "-" + (startOfMonth.Month == 1 ? System.Convert.ToString(startOfMonth.Year - 1) : startOfMonth.Year.ToString());

        startOfMonth = startOfMonth.AddMonths(1);
        endOfMonth = startOfMonth.AddDays(-1);
        // endOfMonth is the last day of the current month, so its year is the current year; for
        // January the December day count is taken from that year and the year shown is reduced by
        // one.
        this.PreviousToMonth = System.DateTime.DaysInMonth(endOfMonth.Year, (endOfMonth.Month == 1 ? 12 : (endOfMonth.Month - 1))) + "-" + getMonthInWords((endOfMonth.Month == 1 ? 12 : (endOfMonth.Month - 1))) + "-" + (endOfMonth.Month == 1 ? System.Convert.ToString(endOfMonth.Year - 1) : endOfMonth.Year.ToString());
    }

    /// <summary>
    /// From N days before today through today, in "dd-MMM-yyyy" with the current culture's month
    /// abbreviation. N = 7 spans eight calendar days including today. N = 0 gives today twice, and
    /// a negative N puts From after To.
    /// </summary>
    public void getLastNDays(Int32 NDays)
    {
        System.DateTime now = System.DateTime.Today;
        System.TimeSpan time = new System.TimeSpan(NDays, 0, 0, 0);
        System.DateTime nDaysBack = now.Subtract(time);
        this.FromNDays = nDaysBack.ToString("dd-MMM-yyyy");
        this.ToNDays = now.ToString("dd-MMM-yyyy");
    }

    /// <summary>
    /// The Sunday-to-Saturday week containing today, since DayOfWeek numbers Sunday 0 to Saturday
    /// 6. On a Wednesday (3) the start is 3 days back and the end 3 days ahead.
    /// </summary>
    public void getCurrentWeek()
    {
        System.DateTime now = System.DateTime.Today;

        int iCurrentDay = (Int32)now.DayOfWeek;
        int iRemainingDay = 6 - (Int32)now.DayOfWeek;
        System.DateTime weekStart = now.Subtract(new System.TimeSpan(iCurrentDay, 0, 0, 0));
        System.DateTime weekEnd = now.Add(new System.TimeSpan(iRemainingDay, 0, 0, 0));

        this.CurrentWeekFrom = weekStart.ToString("dd-MMM-yyyy");
        this.CurrentWeekTo = weekEnd.ToString("dd-MMM-yyyy");
    }

    /// <summary>
    /// Sunday to Saturday of the week before the current one: back to this week's Sunday, 7 more
    /// days back, then 6 days forward for the end.
    /// </summary>
    public void getPreviousWeek()
    {
        System.DateTime now = System.DateTime.Today;
        int CurrentDay = (Int32)now.DayOfWeek;
        System.DateTime thisWeekStart = now.Subtract(new System.TimeSpan(CurrentDay, 0, 0, 0));
        System.DateTime weekStart = thisWeekStart.Subtract(new System.TimeSpan(7, 0, 0, 0));
        System.DateTime weekEnd = weekStart.Add(new System.TimeSpan(6, 0, 0, 0));

        this.PreviousWeekFrom = weekStart.ToString("dd-MMM-yyyy");
        this.PreviousWeekTo = weekEnd.ToString("dd-MMM-yyyy");
    }
    /// <summary>
    /// Rebinds the user grid for the chosen type, then re-ticks rows whose code is already in
    /// lsbxUsers, so choices made under another filter stay visible. All-rights is unticked first.
    /// Session UserId must exist or ToString throws, and connectionString comes from Page_Load.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (chkAllRights.Checked == true)
        {
            chkAllRights.Checked = false;
        }
        if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
        {
            UserId = Session["UserId"].ToString();
        }
        DataTable ds = new DataTable();
        OdbcDataAdapter cmd;
        OdbcDataAdapter cmd1;
        // Index 0 is the "Select Type" entry inserted in Page_Load, which lists all types except
        // 3, 4 and 5.
        if (ddlUserType.SelectedIndex > 0)
        {
            strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE Type=?)) order by USERNAME";

            cmd = new OdbcDataAdapter(strCmd, connectionString);
            AddParameter(cmd.SelectCommand, UserId);
            AddParameter(cmd.SelectCommand, ddlUserType.SelectedItem.Value);
            cmd.Fill(ds);

            grdControl.DataSource = ds;
            grdControl.DataBind();
        }
        else
        {
            strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE TYPE NOT IN(3,4,5))) order by USERNAME";
            cmd1 = new OdbcDataAdapter(strCmd, connectionString);
            AddParameter(cmd1.SelectCommand, UserId);
            cmd1.Fill(ds);

            grdControl.DataSource = ds;
            grdControl.DataBind();
            
        }

        foreach (DataGridItem di in grdControl.Items)
        {
            CheckBox cb = (CheckBox)di.FindControl("chkbox");
            lsbxUsers.DataTextField = cb.Text;
            string usercode = cb.Text;
            // The same split as in chkAllRights_CheckedChanged: the last 15 characters are the
            // code that is compared with lsbxUsers values.
            usercode = usercode.Substring(usercode.Length - 15, 15);
            string userName = cb.Text.Substring(0, cb.Text.Length - 17);
            for (int index = 0; index < lsbxUsers.Items.Count; index++)
            {
                if (lsbxUsers.Items[index].Value == (usercode))
                {
                    cb.Checked = true;
                }
            }

        }
    }
    /// <summary>
    /// Keeps lsbxUsers in step with one grid tick. Ticking appends the user without checking for an
    /// existing entry. Unticking removes entries whose value equals the code cut from the checkbox
    /// text.
    /// </summary>
    protected void chkbox_CheckedChanged(object sender, System.EventArgs e)
    {
        CheckBox cb = (CheckBox)sender;
        DataGridItem dgi = (DataGridItem)cb.NamingContainer;
        if (cb.Checked)
        {
            lsbxUsers.DataTextField = cb.Text;
            string usercode = cb.Text;
            usercode = usercode.Substring(usercode.Length - 15, 15);
            string userName = cb.Text.Substring(0, cb.Text.Length - 17);
            lsbxUsers.Items.Add(new ListItem(userName, usercode));
        }
        else
        {
            lsbxUsers.DataTextField = cb.Text;
            string usercode = cb.Text;
            usercode = usercode.Substring(usercode.Length - 15, 15);
            string userName = cb.Text.Substring(0, cb.Text.Length - 17);
            for (int index = 0; index < lsbxUsers.Items.Count; index++)
            {
                if (lsbxUsers.Items[index].Value == (usercode))
                {
                    lsbxUsers.Items.Remove(lsbxUsers.Items[index]);
                }
            }
        }
    }

    private static void AddParameter(OdbcCommand command, object value)
    {
        command.Parameters.AddWithValue("@p" + command.Parameters.Count, Convert.ToString(value));
    }
}
