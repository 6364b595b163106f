/*
 * Lets a signed-in user save the report they are viewing as a favourite: it stores the report's
 * title, criteria, format, action and schedule, grants it to chosen users, and can add it as a
 * dashboard graph. Page_Load reads settings over the shared conn field and, on first load, fills
 * the user-type list, the user grid and the day list; the grid check boxes and the lsbxUsers
 * listbox together hold the chosen users across postbacks. btAdd_Click checks for a duplicate
 * title and validates the send options, then calls insert or insertBrandTracking. Each of those
 * writes FavouriteReport, ControlMaster, FavouriteReportUsers and ControlAccessRights rows inside
 * one ODBC transaction on conn, and insert also writes matching XML records through ImportXmlData.
 * Graph data flows from Session GraphDSet through GenerateGraph into Session DataValues, which
 * GenerateMultipeChart turns into DASHBOARD rows, while the get* helpers fill public date-range
 * strings for month, year, week and last-N-day periods.
 */
using System;
using System.Data.Odbc;
using System.Data;
using CLImport;
using System.Collections.Generic;

using System.Configuration;
using System.IO;
using System.Web.UI.WebControls;

public partial class AddFavouriteReport : System.Web.UI.Page
{
    private bool flag;
    /// <summary>
    /// Set by btAdd_Click when any grid row's check box is ticked; ASP.NET builds a new page
    /// instance for each request, so it starts false on every postback.
    /// </summary>
    private bool isUserCheckeds;
    private string Id;
    private string demo;
    private string ControlId;
    private string UserId;
    private string ReportTitle;
    private string Criteria;
    private string Action;
    private string Action2;
    /// <summary>
    /// Filled from the ConnectionString app setting; the OdbcDataAdapter calls build their own
    /// connections from it, separate from conn.
    /// </summary>
    private string connectionString;
    private string query;
    private string strCmd;
    private string RowCol;
    /// <summary>
    /// Shared connection created in Page_Load on each request; ChkDuplicateReportTitle, insert,
    /// insertBrandTracking and GenerateMultipeChart open and close it, and the insert methods run
    /// their transaction on it. OdbcConnection.Open throws on an already open connection, which is
    /// why GenerateMultipeChart checks State first.
    /// </summary>
    private OdbcConnection conn;
    private string[,] DataValues;
    private string[] procString;
    private int index;
    private int tempIndex;
    /// <summary>
    /// Number of this user's favourites with the same title, set by ChkDuplicateReportTitle;
    /// btAdd_Click goes on to save only when it is 0.
    /// </summary>
    private int introwno;

    /// <summary>
    /// Graph kind Line, Bar or Pie from the radio buttons, or Table for a dashboard; set by
    /// GenerateGraph and the insert methods and stored in FavouriteReportUsers.
    /// </summary>
    string GraphType = "";
    string strquery = string.Empty;
    Favourite favourite = new Favourite();
    Export exp = new Export();
    ImportXmlData importxml_Obj = new ImportXmlData();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Chart builder; GenerateGraph calls its DataSetToChart and reads strDataValue back, and the
    /// insert methods set its FavouriteID before charts are written.
    /// </summary>
    DashBoard dBoard = new DashBoard("DashBoardThumbNail");
    /// <summary>
    /// Folder prefix read from the DASHBOARDPATH setting; insert joins it straight onto names such
    /// as userid_favouriteid.gif, so the stored value must end with a path separator.
    /// </summary>
    string DashBoardPath = "";
    /// <summary>
    /// Tile colour written to ControlMaster.TILE_COLOR as an R,G,B string built in Page_Load.
    /// </summary>
    string DefaultTileColor="";
    string strTORVOLORMailerPath = "";

    GenClass genObj = new GenClass();
    #region Monthly Report Variables

    /// <summary>
    /// Period strings filled by the get* date methods below; each pair is the From and To
    /// day-month-year text of one period.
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

    #endregion

    /// <summary>
    /// Polling bounds in minutes, reloaded from MinPollingLimitInMIN and MaxPollingLimitInMIN on
    /// every request and exposed through the two public properties.
    /// </summary>
    private int minPollingLimit = 0;
    public int MinPollingLimit
    {
        get { return minPollingLimit; }
        set { minPollingLimit = value; }
    }
    private int maxPollingLimit = 0;
    public int MaxPollingLimit
    {
        get { return maxPollingLimit; }
        set { maxPollingLimit = value; }
    }

    #region Page Load
    /// <summary>
    /// Runs on every request, postbacks included, before the control event handlers, so conn,
    /// connectionString, DashBoardPath and DefaultTileColor are ready for btAdd_Click and the other
    /// handlers; only the list binding is limited to the first load.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        demo = cmbSendAt.SelectedValue.ToString();
        lblErrorMsg.Text = "";
        lblMessage.Text = "";

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='DASHBOARDPATH'", conn);
        conn.Open();
        // ExecuteScalar returns null when no settings row matches, and ToString on that throws, so
        // every settings row read here must exist.
        DashBoardPath = cmd.ExecuteScalar().ToString();

        cmd = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        strTORVOLORMailerPath = cmd.ExecuteScalar().ToString();

        Random ran = new Random();

        cmd = new OdbcCommand("select name from settings where id='MinPollingLimitInMIN'", conn);
        // Convert.ToInt32 throws FormatException when the stored text is not a whole number, which
        // stops the whole page load.
        minPollingLimit = Convert.ToInt32(cmd.ExecuteScalar().ToString());

        cmd = new OdbcCommand("select name from settings where id='MaxPollingLimitInMIN'", conn);
        maxPollingLimit =Convert.ToInt32(cmd.ExecuteScalar().ToString());

        cmd = new OdbcCommand("select name from settings where id='DefaultTileColor'", conn);
        // The value read here is replaced straight after by three Random.Next(255) components,
        // each 0 to 254, joined as R,G,B, for example 12,200,37, so each page load yields a fresh
        // random tile colour.
        DefaultTileColor = cmd.ExecuteScalar().ToString();

        // Default Tile Color
        DefaultTileColor = ran.Next(255).ToString() + "," + ran.Next(255).ToString() + "," + ran.Next(255).ToString();

        // Closing here leaves conn in the closed state that insert and the other methods expect
        // before they call Open.
        conn.Close();

        string strFavouriteId = "";
        // An ID query value names the session keys selection{ID} and fvrowGrp{ID} that describe
        // the report being saved; with no ID key at all the criteria text box is shown, and insert
        // then takes the criteria from it.
        if (Request.QueryString["ID"] != null)
        {
            if (Request.QueryString["ID"] != "")
            {
                strFavouriteId = Request.QueryString["ID"].ToString();
               
               
            }


        }
        else
        {
            lblReportCriteria.Visible = true;
            this.txtReportCriteria.Visible = true;
        }
        #region Getting ControlId

        // ControlId is read on every request, ahead of the first-load block, because the format
        // checks just below depend on it.
        if (Request.QueryString["ControlId"] != null)
        {
            ControlId = Request.QueryString["ControlId"].ToString();
           
        }

        #endregion

        // Item 4 of cmbFormat is the one whose selection shows the graph radio buttons; it is
        // disabled for control ids 503 to 506.
        if (ControlId == "503" || ControlId == "504" || ControlId == "505" || ControlId=="506")
        {
            cmbFormat.Items[4].Enabled = false;
        }


        if (strFavouriteId != "")
        {
            // Both session entries must exist for this ID, since ToString on a missing entry
            // throws; fvrowGrp is a comma list, and more than one entry also disables the graph
            // format.
            RowCol = Session["selection" + strFavouriteId].ToString();
            procString = Session["fvrowGrp" + strFavouriteId].ToString().Split(',');

            if (RowCol.IndexOf("ROWCOL:") > -1)
            {
                // For a selection string holding ROWCOL:2, Remove cuts everything before ROWCOL:,
                // and Substring takes the one character after its colon, giving 2; only one digit
                // is read, so ROWCOL:12 yields 1, and ROWCOL: at the very end makes Substring
                // throw.
                RowCol = RowCol.Remove(0, RowCol.IndexOf("ROWCOL:"));
                RowCol = RowCol.Substring(RowCol.IndexOf(":") + 1, 1);
                if (RowCol == "1" || RowCol == "2")
                {
                    cmbFormat.Items[4].Enabled = false;
                }
            }
            if (procString.Length > 1)
            {
                cmbFormat.Items[4].Enabled = false;
            }
        }


        DataSet dst, ds1;
        OdbcDataAdapter da, da1;

        // First-load setup only; on postbacks the grid, lists and hidden controls keep their view
        // state, and binding them again here would drop the user's ticks.
        if (!(Page.IsPostBack))
        {
            // Graph choices and the Generate button stay hidden until
            // cmbFormat_SelectedIndexChanged selects format index 4.
            rdoBtnLineGraph.Visible = false;
            rdoBtnBarGraph.Visible = false;
            rdoBtnPieGraph.Visible = false;
            btnGenerate.Visible = false;
           
            #region Getting ControlId

            if (Request.QueryString["ControlId"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
               
            }

            #endregion

            #region Getting UserId

            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
                
            }

            #endregion

            #region Getting ReportTitle

            if (Request.QueryString["RptTitle"] != null)
            {
                ReportTitle = Request.QueryString["RptTitle"].ToString();
               
            }

            #endregion

            #region Getting Criteria

            // Criteria is only cleared here; insert fills it again from the session, the query
            // string or the text box.
            Criteria = "";
            
            #endregion

            #region Initializing

            pridaTia.Text = ReportTitle;

            dst = new DataSet();
            ds1 = new DataSet();
            // These session markers name the current method and step, and they are moved on at
            // each stage of insert, insertBrandTracking and searchControl.
            Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";

            #endregion

            try
            {
                DataSet dUsers1 = new DataSet();

                // CASE turns USERMASTER type codes into labels: 0 ADMIN, 1 LOCAL Admin, 2 USER, 6
                // OTHER; types 3, 4 and 5 are left out, matching the user grid filters.
                dUsers1 = genObj.FillCombo(connectionString, "", " SELECT distinct(  CASE      WHEN type ='0' THEN'ADMIN'     WHEN type = '1'THEN 'LOCAL Admin'     WHEN type ='2' THEN  'USER'     WHEN type ='6' THEN   'OTHER'  END     )as Name,type as TYPE    from USERMASTER where TYPE NOT IN(3,4,5)");
                ddlUserType.DataSource = dUsers1;
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "TYPE";
                ddlUserType.DataBind();
                // Index 0 is the Select Type placeholder, which ddlUserType_SelectedIndexChanged
                // treats as every permitted type.
                ddlUserType.Items.Insert(0, "Select Type");
                ddlUserType.SelectedIndex = 0;
                // Users are the rows of fnGetUserChildren for the signed-in user limited to types
                // 0, 1, 2 and 6; each Name is USERNAME, a hyphen and space, then USERCODE, and the
                // handlers later cut the user code from its last 15 characters.
                strCmd = "SELECT DISTINCT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by USERNAME + '- ' + USERCODE";
                da = new OdbcDataAdapter(strCmd, connectionString);
                // ODBC markers are positional, so the parameter name is ignored and only the order
                // of AddWithValue calls matters; a missing session user id is sent as an empty
                // string.
                da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                da.Fill(dst);

                grdControl.DataSource = dst.Tables[0];
                grdControl.DataBind();

                // Day values from pdate fill chkDay, the checklist shown when frequency 8 is
                // chosen.
                strCmd = "select distinct Day from pdate order by Day";
                da1 = new OdbcDataAdapter(strCmd, connectionString);
                da1.Fill(ds1);
                chkDay.DataSource = ds1;
                chkDay.DataTextField = "Day";
                chkDay.DataValueField = "Day";
                chkDay.DataBind();
            }
            catch (OdbcException odbcexp)
            {
                // Only OdbcException is caught here, so after a database error the page still
                // renders with empty lists, while other exception types propagate.
                exp.WriteToLog("AddFavouriteReport.aspx.cs:Page_Load()", odbcexp.ToString());
            }
        }

        
        // The response is marked as already expired and uncacheable, so reopening the window
        // fetches a fresh form rather than a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";

    }
    #endregion

    #region code to check Duplicate Report Title
        /// <summary>
        /// Sets introwno to the number of FAVOURITEREPORT rows for the session user with this
        /// title; btAdd_Click calls it first and stops on a non-zero count. The title parameter is
        /// pridaTia.Text with one space appended, so only stored titles with that trailing space
        /// match.
        /// </summary>
        public void ChkDuplicateReportTitle()
        {                      
        //Checking .. for duplicate Report TitleName
            try
            {
                exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start ChkDuplicateReportTitle");
                // UserId is cleared first so that a missing session user is queried with an empty
                // id instead of a value left from earlier code.
                UserId = string.Empty;
                if (Session["UserId"] != null)
                {
                    UserId = Session["UserId"].ToString();
                }

                strquery = "select count(*) from FAVOURITEREPORT where UserId = ? and ReportTitle = ?";

                OdbcCommand cmdd = new OdbcCommand(strquery, conn);
                cmdd.Parameters.AddWithValue("@UserId", UserId);
                cmdd.Parameters.AddWithValue("@ReportTitle", pridaTia.Text + " ");
                conn.Open();
                // count(*) always returns one row, so ExecuteScalar yields a value here and
                // ToString does not meet a null.
                object p = cmdd.ExecuteScalar().ToString();
                introwno = Convert.ToInt32(p);
                conn.Close();
                exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End ChkDuplicateReportTitle");
            }
            catch (Exception exc)
            {
                // On any failure introwno keeps its earlier value, 0 on a fresh page, so
                // btAdd_Click carries on as though the title were new.
                exp.WriteToLog("AddFavouriteReport ASPX.CS, ChkDuplicateReportTitle Function", exc.ToString());
            }
        }
    #endregion

    #region code to insert Favourite Report Settings
    /// <summary>
    /// Saves a favourite for the report on the page: it checks the day list, then inside one
    /// transaction on conn inserts the FavouriteReport row, a ControlMaster tile when the action is
    /// not 1, and for each chosen user the FavouriteReportUsers row, ControlAccessRights rows and
    /// dashboard chart data, writing report and user records to XML as well. The database key is Id
    /// from favourite.GetId, while the XML records use id, computed separately as the next number
    /// after the highest XML id.
    /// </summary>
    private void insert()
    {
        string id = string.Empty;
        int maxxmlid = 0;
        bool isUserChecked = false;
        #region Exception Handling

        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";

        #endregion
        string strIsDashboard = "";
        string st = "";
        string strDays = "";
        string StrDAYOFWEEK = "";
        OdbcTransaction objTrans = null;
        OdbcCommand Cmd = new OdbcCommand();
        string q = string.Empty;
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insert()");
        try
        {
            List<ImportXmlData.FavouriteReport> Listfl = new List<ImportXmlData.FavouriteReport>();
            Listfl = importxml_Obj.ReadToFavouriteReportXml();
            List<ImportXmlData.FavouriteReportUsers> Listfl2 = new List<ImportXmlData.FavouriteReportUsers>();
            ImportXmlData.FavouriteReportUsers obj2 = new ImportXmlData.FavouriteReportUsers();
            ImportXmlData objinsert = new ImportXmlData();
            // The XML id is one more than the largest numeric Id in FavouriteReport.xml,
            // zero-padded to 15 characters: a top id of 41 gives 000000000000042, and an empty
            // list gives 000000000000001.
            foreach (ImportXmlData.FavouriteReport x in Listfl)
            {
                if (maxxmlid < Convert.ToInt32(x.Id))
                {
                    maxxmlid = Convert.ToInt32(x.Id);
                }
            }

            id = (++maxxmlid).ToString().PadLeft(15, '0');

            #region Getting ControlId

            // ControlId and UserId are read again because btAdd_Click may have set ControlId to
            // 500 before the call; only a ControlId query value replaces it.
            if (Request.QueryString["ControlId"] != null)
            {
                ControlId = Request.QueryString["ControlId"].ToString();
                
            }

            #endregion

            #region Getting UserId

            if (Session["UserId"] != null)
            {
                UserId = Session["UserId"].ToString();
                
            }

            #endregion

            #region Getting ReportTitle

            // The typed title acts as a template: when it contains @, the stored title is rebuilt
            // from Session ReportTitle plus the parts its tokens ask for, and the typed text
            // itself is not kept.
            ReportTitle = pridaTia.Text;
            #region Passing Date Parameter in Report Title

            string[] split1 = null;
            string sRTTitle = string.Empty;
            string sWHCls = string.Empty;
            string strToLblDt = string.Empty;
            string strFrmToDt = string.Empty;
            string strToDt = string.Empty;
            string strFrToDt = string.Empty;


            if (ReportTitle.Contains("@"))
            {
                if (Session["ReportTitle"].ToString() != null && Session["wClause"].ToString() != null)
                {
                    sRTTitle = Session["ReportTitle"].ToString();
                    sWHCls = Session["wClause"].ToString();
                    // wClause is taken to read FOR THE PERIOD a TO b; splitting on the
                    // case-sensitive text TO gives the from part, with the prefix replaced by a
                    // space, and the to part, while a wClause without TO makes split1[1] throw
                    // IndexOutOfRangeException.
                    split1 = sWHCls.Split(new string[] { "TO" }, StringSplitOptions.None);
                    strFrmToDt = split1[0].Replace("FOR THE PERIOD", " ");
                    strToDt = split1[1];
                    // Tokens are tested in a fixed order, user name, from date, to date, run date,
                    // and appended in that order whatever their order in the typed title;
                    // @USERNAME alone gives ReportTitle_name, and without @USERNAME the first part
                    // keeps its own leading underscore or space, so @REPORTFROMDATE alone gives
                    // ReportTitle__From followed by the date text.
                    if (ReportTitle.ToUpper().Contains("@USERNAME"))
                    {
                        strFrToDt = Session["UserName"].ToString();
                        strToLblDt = strFrToDt;
                    }

                    if (ReportTitle.ToUpper().Contains("@REPORTFROMDATE"))
                    {
                        strFrToDt = "From " + strFrmToDt;
                        strToLblDt = strToLblDt + "_" + strFrToDt;
                    }
                    if (ReportTitle.ToUpper().Contains("@REPORTTODATE"))
                    {
                        strFrToDt = "To " + strToDt;
                        strToLblDt = strToLblDt + " " + strFrToDt;
                    }
                    if (ReportTitle.ToUpper().Contains("@REPORTRUNDATE"))
                    {
                        // The run date is today's server date as dd-MMM-yyyy, with the month
                        // abbreviation from the current culture.
                        strFrToDt = DateTime.Today.ToString("dd-MMM-yyyy");
                        strToLblDt = strToLblDt + "_" + strFrToDt;
                    }
                    ReportTitle = sRTTitle + "_" + strToLblDt;
                }
            }
            else
            {
                ReportTitle = ReportTitle;
            }
            #endregion
            #endregion

            #region Getting Criteria

            // Criteria source: with a non-empty ID, the session selection for that ID; with an
            // empty ID, the selection query value; with no ID key, the criteria text box. The XML
            // record below takes the selection query value instead.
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
                Criteria = this.txtReportCriteria.Text;
                
            }
            #endregion
					
			
            #region Getting Query

            // query comes from Session strSql; the strSql query value only decides whether it is
            // read.
            if (Request.QueryString["strSql"] != null)
            {
                query = Session["strSql"].ToString();
                
            }

            #endregion

            #region Code for getting FavouriteID

            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // favourite.GetId supplies the database key, and it is kept in Session
            // FavouriteReportId, which the ControlMaster menu-id code below reads back.
            Id = favourite.GetId(connectionString);
            
            
            Session["FavouriteReportId"] = Id;

            #endregion

            string HelpTipMsg = "";
            Session["FavouriteReportIdXml"] = HelpTipMsg;
            

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                "Before Inserting Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            #region Getting frequency Info

            // Format 5 is forced when the dashboard box is ticked, and format 5 is also what the
            // dashboard count queries look for.
            if (this.ChkIsDashboard.Checked)
            {
                st = "5";
            }
            else
            {
                st = this.cmbFormat.SelectedValue;
            }
            // SendMailAs depends on the action: for action 0 it stores the rblShowFavtAs choice,
            // otherwise 1 for body, 2 for attachment, or the four-letter text NULL, which is a
            // string and not a database null.
            if (cmbAction.SelectedValue == "0")
            {
                StrDAYOFWEEK = this.rblShowFavtAs.SelectedValue;
            }
            else
            {
                #region Setting Sendmailas
                // cmbFormat_SelectedIndexChanged leaves rbtlAttachment checked while hiding it for
                // formats other than indexes 0 and 1, so in that case this branch yields 2.
                if (rbtlBody.Checked)
                {
                    StrDAYOFWEEK = "1";
                }
                else if (rbtlAttachment.Checked)
                {
                    StrDAYOFWEEK = "2";
                }
                else
                {
                    StrDAYOFWEEK = "NULL";
                }
                #endregion
            }
            // For frequency 8 the ticked day values are joined with commas, so ticked days A and B
            // give A,B; the trailing comma is trimmed only when something was ticked.
            if (this.cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem li in this.chkDay.Items)
                {
                    if (li.Selected)
                    {
                        strDays += li.Value + ",";
                    }
                }
                if (strDays.Length > 0)
                {
                    strDays = strDays.Substring(0, strDays.Length - 1);
                }

            }

            #endregion

            //Checking whether atleast one day is selected in case of Daily Execution
            if (this.cmbFrequency.SelectedValue == "8" && strDays.Length == 0)
            {
                // Frequency 8 needs at least one day; this branch returns without opening conn, so
                // nothing is written and no XML record is made.
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
            // From here every command runs on conn under objTrans and is committed once at the
            // end; an OdbcException anywhere rolls the database writes back in the catch.
            conn.Open();
            objTrans = conn.BeginTransaction();
            Cmd.Connection = conn;
            Cmd.Transaction = objTrans;
            #region Creating query to Insert Record In FavouriteReport

            #region creating CriteriaControlValue
            // Session grpList is encoded as grouped value lists for the CriteriaControlValue
            // column, as traced in CreateCriteriaControlValue.
            string mycontrolvalueresult = CreateCriteriaControlValue(Criteria, id);
            #endregion

            // Fourteen positional markers filled in the listed column order; null fields are sent
            // as empty strings.
            q = "insert into FavouriteReport(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency,CriteriaControlValue) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

            Cmd.CommandText = q;
            Cmd.Parameters.Clear();
            Cmd.Parameters.AddWithValue("@id", Id ?? "");
            Cmd.Parameters.AddWithValue("@controlid", ControlId ?? "");
            Cmd.Parameters.AddWithValue("@userid", UserId ?? "");
            Cmd.Parameters.AddWithValue("@reporttitle", ReportTitle ?? "");
            Cmd.Parameters.AddWithValue("@criteria", Criteria ?? "");
            Cmd.Parameters.AddWithValue("@format", st ?? "");
            Cmd.Parameters.AddWithValue("@action", cmbAction.SelectedValue.ToString());
            Cmd.Parameters.AddWithValue("@frequency", cmbFrequency.SelectedValue.ToString());
            // ExecutedOn is stored as yyyy/MMM/dd text, so its month part follows the current
            // culture.
            Cmd.Parameters.AddWithValue("@executedon", DateTime.Now.ToString("yyyy/MMM/dd"));
            Cmd.Parameters.AddWithValue("@ExecutePerUser", chkExecPerUser.Checked.ToString());
            Cmd.Parameters.AddWithValue("@IsCompanyDashboard", chkIsCompanyDashboard.Checked.ToString());
            Cmd.Parameters.AddWithValue("@SendMailAs", StrDAYOFWEEK ?? "");
            Cmd.Parameters.AddWithValue("@DayFrequency", strDays);
            Cmd.Parameters.AddWithValue("@CriteriaControlValue", mycontrolvalueresult);
            Cmd.ExecuteNonQuery();
            #endregion

            //Insert Record In XmL FavouriteReport
            Criteria = Request.QueryString["selection"].ToString();

            
            
                
            // The XML record takes Criteria from the selection query value, which must be present
            // or ToString throws, and it carries SendAt and the timing fields that the database
            // row does not store.
            ImportXmlData.FavouriteReport favoutitereportObj = new ImportXmlData.FavouriteReport();
            favoutitereportObj.Id = id;
            favoutitereportObj.ControlId = ControlId;
            favoutitereportObj.UserId = UserId;
            favoutitereportObj.ReportTitle = ReportTitle;
            favoutitereportObj.Criteria = Criteria;
            favoutitereportObj.Format = st;
            favoutitereportObj.Action = cmbAction.SelectedValue.ToString();
            favoutitereportObj.Frequency = cmbFrequency.SelectedValue.ToString();
            favoutitereportObj.ExecutedOn = DateTime.Now.ToString("yyyy/MMM/dd");
            favoutitereportObj.ExecutedOn = DateTime.Now.ToString("yyyy/MMM/dd");
            favoutitereportObj.ExecutePerUser = chkExecPerUser.Checked.ToString();
            favoutitereportObj.IsCompanyDashboard = chkIsCompanyDashboard.Checked.ToString();
            favoutitereportObj.SendMailAs = StrDAYOFWEEK;
            favoutitereportObj.DayFrequency = strDays;
            favoutitereportObj.SendAt = cmbSendAt.SelectedValue.ToString();
            // SendAt 1 stores the polling minutes and the start and end times joined by a hyphen;
            // SendAt 2 stores txtSendAt with exactly one trailing comma, so A,B becomes A,B, while
            // A,B, and empty text stay as they are.
            if (favoutitereportObj.SendAt.Equals("1"))
            {
                favoutitereportObj.TimeFrequency = this.txtPollingminutes.Text;
                favoutitereportObj.StartEndTime = this.txtStartTime.Text + "-" + this.txtEndTime.Text;
            }
            else if (favoutitereportObj.SendAt.Equals("2"))
            {
                string strsendDays = txtSendAt.Text;
                if (strsendDays.Trim().EndsWith(","))
                {
                    favoutitereportObj.TimeFrequency = this.txtSendAt.Text;
                }
                else
                {
                    if (strsendDays != "")
                    {
                        favoutitereportObj.TimeFrequency = this.txtSendAt.Text + ",";
                    }
                    else
                    {
                        favoutitereportObj.TimeFrequency = this.txtSendAt.Text;
                    }
                }

                favoutitereportObj.StartEndTime =string.Empty;

            }

            favoutitereportObj.CriteriaControlValue = mycontrolvalueresult;

            // The XML write happens while objTrans is open, but objTrans is not passed to it, so
            // rolling back objTrans does not remove this record from FavouriteReport.xml.
            objinsert.insertXmlNodeFavouriteReport("FavouriteReport.xml", favoutitereportObj);


            #region Exception Handling

            Session["ErrorPosition"] = "After insert Query ";

            #endregion
            //Audit Log Code Starts 

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                "Record Inserted Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            //Audit Log Code Ends

            #region Creating query to Insert Record In ControlMaster

            OdbcCommand xx = new OdbcCommand("select max(id) from controlmaster", conn);
            xx.Transaction = objTrans;
            string xxx = xx.ExecuteScalar().ToString();

            // The new ControlMaster id is the first three characters of the current max id plus
            // one, so 512.000 gives 512 and then 513.000; a max id not starting with three digits
            // makes Substring or int.Parse throw.
            string s = xxx.Substring(0, 3);

            var s1 = (Convert.ToString(int.Parse(s) + 1)) + ".000";
            string p = "";
            // The menu id embeds the numeric favourite id: if its value has at most two digits,
            // characters 13 and 14 of the id string are used, so 000000000000042 gives 05.42.00
            // and 000000000000007 gives 05.07.00; otherwise the value is used unpadded, so
            // 000000000000123 gives 05.123.00. The first branch needs an id string of at least 15
            // characters.
            if (Convert.ToString(int.Parse(Session["FavouriteReportId"].ToString())).Length <= 2)
            {
                p = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
            }
            else
            {
                p = "05." + Convert.ToString(int.Parse(Session["FavouriteReportId"].ToString())) + ".00";
            }
            // Action 1 gets no ControlMaster tile and no access right to s1; any other action
            // inserts a tile pointing at NewWelcomeFavourite.aspx, named from txtReportTitle
            // rather than pridaTia and aliased from txtTitleAlias.
            if (cmbAction.SelectedValue.ToString() != "1")
            {
                q = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values(?,?,'False','NewWelcomeFavourite.aspx',?,?,?)";
                Cmd.CommandText = q;
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@id", s1);
                Cmd.Parameters.AddWithValue("@name", this.txtReportTitle.Text);
                Cmd.Parameters.AddWithValue("@menuid", p);
                Cmd.Parameters.AddWithValue("@TILE_COLOR", DefaultTileColor);
                Cmd.Parameters.AddWithValue("@Alias", txtTitleAlias.Text);
                Cmd.ExecuteNonQuery();
            }
            #endregion

            #region Code for deleting previous favouritereportusers

            //Audit Log Code Starts

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                "Before Deleting From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


            //Audit Log Code Ends

            q = "DELETE FROM FavouriteReportUsers WHERE FavouriteId = ?";
            // User rows for this Id are cleared inside the transaction before the new ones are
            // added.
            OdbcCommand cmd = new OdbcCommand(q, conn);
            cmd.Transaction = objTrans;
            cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
            cmd.ExecuteNonQuery();

            // The XML delete uses the numeric XML id, so 000000000000042 becomes 42.
            int favid = Convert.ToInt32(id);
            objinsert.deleteXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", obj2, favid);

            //Audit Log Code Starts

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                "Deleted From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            //Audit Log Code Ends
                
            #endregion

            #region Exception Handling

            Session["ErrorPosition"] = "After DELETE Query ";
            
            #endregion

            // DisplayOrder for each user row; the starting 1 is what the no-user branch stores for
            // graph and table rows.
            int order = 1;

            #region Where Clause To check Whether Atleast One Users Is Selected Or Not

            // GraphType follows the radio buttons, and a ticked dashboard box overrides it with
            // Table; with no radio checked and the box clear it keeps the field's initial empty
            // string.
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

            // strIsDashboard carries the pre-processed flag, 1 or 0, for the IsPreProcessed
            // column.
            if (ChkIsPreProcessed.Checked)
            {

                strIsDashboard = "1";
            }
            else
            {
                strIsDashboard = "0";
            }

            if (ChkIsDashboard.Checked)
            {
                GraphType = "Table";
            }

            // The grid ticks only pick the branch below; the user rows themselves come from
            // lsbxUsers, which the check box handlers keep in step with the grid.
            foreach (DataGridItem gvrow in grdControl.Items)
            {
                {
                    CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                    if (chk.Checked)
                    {
                        isUserChecked = true;
                        break;
                    }
                }
            }

            #endregion //Where Clause To check Whether Atleast One Users Is Selected Or Not

            //If any user is checked then this code will be executed 
            if (isUserChecked)
            {

                lblMessage.Text = "";
                //Where Clause for Inserting User

                for (int i = 0; i < lsbxUsers.Items.Count; i++)
                {
                    string l = lsbxUsers.Items[i].Value.ToString();

                    #region "For Order of Report Or Graph Header"

                    // For non-table graphs the order is one more than the largest DisplayOrder
                    // over every record in FavouriteReportUsers.xml, not just this user's: a top
                    // value of 7 gives 8, and 0 or an empty file gives 1. Table rows get 0.
                    order = 1;
                    if (GraphType != "Table")
                    {
                        int tempIndex1 = 0;
                        int maxIndex1 = 0;

                        //Getting the XMl
                        Listfl2 = importxml_Obj.ReadToFavouriteReportUsersXml();

                        foreach (ImportXmlData.FavouriteReportUsers x in Listfl2)
                        {
                            if (maxIndex1 < Convert.ToInt32(x.DisplayOrder))
                            {
                                maxIndex1 = Convert.ToInt32(x.DisplayOrder);
                            }
                        }

                        object objResult = maxIndex1;
                        if (objResult != System.DBNull.Value)
                        {
                            tempIndex1 = int.Parse(objResult.ToString());
                        }

                        if (tempIndex1 != 0)
                        {
                            order = tempIndex1;
                            order++;
                        }
                        else
                        {
                            order = 1;
                        }
                    }
                    else
                    {
                        order = 0;
                    }
                    #endregion //For Order of Report Or Graph Header
                    if (GraphType != "Line" || GraphType != "Pie" || GraphType != "Bar")
                    {
                        #region Inserting Record in FavouriteReportUsers


                        //Audit Log Code Starts

                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        //Audit Log Code Ends
                        q = "insert into FavouriteReportUsers values (?, ?, ?, ?, ?, ?)";
                        cmd = new OdbcCommand(q, conn);
                        cmd.Transaction = objTrans;
                        cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                        cmd.Parameters.AddWithValue("@UserId", l);
                        cmd.Parameters.AddWithValue("@IsDashboard", ChkIsDashboard.Checked.ToString());
                        cmd.Parameters.AddWithValue("@GraphType", GraphType);
                        cmd.Parameters.AddWithValue("@IsPreProcessed", strIsDashboard);
                        cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        //Insert Record In XMl
                        obj2.FavouriteId = id;
                        obj2.UserId = l;
                        obj2.IsDashboard = ChkIsDashboard.Checked.ToString();
                        obj2.GraphType = GraphType;
                        obj2.IsPreProcessed = strIsDashboard;
                        obj2.DisplayOrder = order.ToString();
                        objinsert.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", obj2);
                        //Audit Log Code Starts

                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        //Audit Log Code Ends
                        #endregion
                    }
                    #region Where Clauce to inserting record in Control Access Rights

                    string Userid = l;

                    // Access to control 600 is added only when searchControl finds no row;
                    // searchControl queries on its own connection, outside objTrans.
                    if (!searchControl(Userid, Convert.ToInt32("600")))
                    {
                        q = "insert into ControlAccessRights(Controlid,UserId) values(600.000, ?)";
                        Cmd.CommandText = q;
                        Cmd.Parameters.Clear();
                        Cmd.Parameters.AddWithValue("@UserId", Userid);
                        Cmd.ExecuteNonQuery();
                    }

                    if (cmbAction.SelectedValue.ToString() != "1")
                    {

                        q = "insert into ControlAccessRights(Controlid,UserId) values(?, ?)";
                        Cmd.CommandText = q;
                        Cmd.Parameters.Clear();
                        Cmd.Parameters.AddWithValue("@Controlid", s1);
                        Cmd.Parameters.AddWithValue("@UserId", Userid);
                        Cmd.ExecuteNonQuery();
                    }

                    #endregion

                    #region Where Clause To Create Dashboard
                    // For format 5 the current user's gif under DashBoardPath is copied,
                    // overwriting, to the target user's name, and DASHBOARD rows are written for
                    // that user through GenerateMultipeChart within objTrans. The test reads
                    // cmbFormat, so a ticked dashboard box, which only sets st, does not enter
                    // this block; File.Copy throws IOException types, not OdbcException, so its
                    // failures pass this method's catch.
                    if (this.cmbFormat.SelectedValue.ToString() == "5")
                    {


                        if (l != (string)Session["UserId"])
                        {
                            string SourceFile = (DashBoardPath + (string)Session["UserId"] + "_" + Id + ".gif");
                            string TargetFile = (DashBoardPath + l + "_" + Id + ".gif");

                            File.Copy(SourceFile, TargetFile, true);
                        }

                        dBoard.FavouriteID = Id;

                        #region Command To Generate Chart

                        GenerateMultipeChart(l, Id, objTrans);

                        #endregion

                    }

                    #endregion
                }

                #region Where Clause For Resetting the Form
                // Reset clears the inputs and grid ticks, and the written script closes the popup
                // window when the response reaches the browser.
                Reset();
                lblMessage.Text = "Favourite report added successfully";
                lblMessage.ForeColor = System.Drawing.Color.Green;
                #endregion

                #region Where Clause To Close Current Form

                Response.Write("<script language='javascript'> {self.window.close();} </script>");

                #endregion
            }
            else if (ChkIsDashboard.Checked == true || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
            {
                // With no users ticked but a dashboard or graph option chosen, the favourite goes
                // to the signed-in user alone, subject to a limit on that user's format-5
                // dashboard favourites counted inside objTrans.
                OdbcCommand cmdCount = new OdbcCommand(@"select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn) { Transaction = objTrans };
                cmdCount.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
                object p1 = cmdCount.ExecuteScalar();

                #region Where Clause Start for Inserting User "Dashboard As not Checked"
                int rowno = 0;

                if (p1 != null && p1 != System.DBNull.Value)
                {
                    rowno = int.Parse(p1.ToString());
                }

                // A count of 0 to 4 allows the insert; 5 or more only sets the limit message, yet
                // the FavouriteReport row and tile written above are still committed below.
                if (rowno < 5)
                {
                    if (GraphType == "Line" || GraphType == "Pie" || GraphType == "Bar")
                    {
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));



                        // Graph rows store IsDashboard as 1 and IsPreProcessed as '1' whatever the
                        // check boxes say; the XML copy below stores True and 1.
                        q = "insert into FavouriteReportUsers values (?, ?,1, ?,'1',?)";
                        cmd = new OdbcCommand(q, conn);
                        cmd.Transaction = objTrans;
                        cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                        cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                        cmd.Parameters.AddWithValue("@GraphType", GraphType);
                        cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        //Insert Record In XmL FavouriteReportUsers
                        obj2.FavouriteId = id;
                        obj2.UserId = UserId;
                        obj2.IsDashboard = "True";
                        obj2.GraphType = GraphType;
                        obj2.IsPreProcessed = "1";
                        obj2.DisplayOrder = order.ToString();
                        objinsert.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", obj2);

                        //Audit Log Code Starts

                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        //Audit Log Code Ends

                    }

                    else
                    {
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Table rows fix GraphType as 'Table' and take the dashboard and
                        // pre-processed flags from the check boxes.
                        q = "insert into FavouriteReportUsers values (?, ?, ?, 'Table', ?, ?)";
                        cmd = new OdbcCommand(q, conn);
                        cmd.Transaction = objTrans;
                        cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                        cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                        cmd.Parameters.AddWithValue("@IsDashboard", ChkIsDashboard.Checked.ToString());
                        cmd.Parameters.AddWithValue("@IsPreProcessed", strIsDashboard);
                        cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        //Insert Record In XmL FavouriteReportUsers
                        obj2.FavouriteId = id;
                        obj2.UserId = UserId;
                        obj2.IsDashboard = ChkIsDashboard.Checked.ToString();
                        obj2.GraphType = "Table";
                        obj2.IsPreProcessed = strIsDashboard;
                        obj2.DisplayOrder = order.ToString();
                        objinsert.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers.xml", obj2);

                        //Audit Log Code Starts

                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                            "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        //Audit Log Code Ends

                    }

                    #region Where Clause For Resetting the Form
                    Reset();
                    lblMessage.Text = "Favourite report added successfully";
                    lblMessage.ForeColor = System.Drawing.Color.Green;

                    #endregion
                    #region Where Clause To Close Current Form

                    Response.Write("<script language='javascript'> {self.window.close();} </script>");

                    #endregion
                }
                #endregion
                else
                {
                    lblMessage.Text = "Only 5 Dashboard Reports allowed, Delete one";
                }

            }
            else
            {
                // No users and no dashboard or graph option: only the message is set, and the
                // report row and tile above are still committed.
                lblMessage.Text = "This favourite report not assigned to any users";
            }



            // Commit runs on every path past the day check, the two message-only branches
            // included.
            objTrans.Commit();
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insert()");
        }
        catch (OdbcException OdbcExp)
        {
            // objTrans is still null when the failure came before BeginTransaction, for example
            // while reading the XML or getting the id, so rollback is skipped then.
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:Insert()", OdbcExp.ToString());
            lblErrorMsg.Text = "Error while adding Favourite Report.";
        }
        finally
        {
            // finally closes conn whatever happened, leaving it closed for the next caller.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    #region To Generate CriteriaControlValue Column

    /// <summary>
    /// Turns Session grpList into text of the form group:value,value&lt;&gt;group:value, grouping
    /// on the first column after sorting by GroupID and listing the third column's values. Trace:
    /// rows (A,_,x), (A,_,y), (B,_,z) build A:x, then A:x,y, then B is new, so the trailing comma
    /// turns into &lt;&gt;, and after the last comma is trimmed the result is A:x,y&lt;&gt;B:z.
    /// With no grpList or no rows it returns an empty string.
    /// </summary>
    private string CreateCriteriaControlValue(string Criteria, string MaxIdstr)
    {
        string result = "";
        DataTable dt = new DataTable();

        if (Session["grpList"] != null)
        {
            dt = (DataTable)Session["grpList"];
            // Sorting through DefaultView and ToTable yields a sorted copy, so rows of one group
            // sit together while the stored table's rows are not reordered.
            dt.DefaultView.Sort = "GroupID";
            dt = dt.DefaultView.ToTable();
        }

        string temp = "";
        if (dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The header test searches the whole result text, so a group key that already
                // appears inside an earlier key or value gets no header of its own and its values
                // join the list before it.
                if (!result.Contains(dt.Rows[i][0].ToString()))
                {
                    if (result != "" && dt.Rows[i][0].ToString() != temp)
                    {
                        result = result.Substring(0, result.Length - 1) + "<>";
                    }

                    temp = dt.Rows[i][0].ToString();
                    result = result + dt.Rows[i][0].ToString() + ":";
                }

                result = result + dt.Rows[i][2].ToString()+",";
                
                

            }
        }

        if (result.Length > 0)
        {
            result = result.Substring(0, result.Length - 1);
            return result;
        }
        else
        {
            return result;
        }
    }
    #endregion

    #region Code for Resetting the Values in the form
    /// <summary>
    /// Clears the entry fields, deselects the three drop-downs and unticks every grid row;
    /// lsbxUsers and the graph radio buttons are left as they are.
    /// </summary>
    private void Reset()
    {
        this.txtReportCriteria.Text = "";
        this.txtReportTitle.Text = "";
        this.txtTitleAlias.Text = "";
        this.cmbAction.SelectedIndex = -1;
        this.cmbFormat.SelectedIndex = -1;
        this.cmbFrequency.SelectedIndex = -1;
        chkAllRights.Checked = false;

        foreach (DataGridItem gvrow in grdControl.Items)
        {
            {
                CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                if (chk.Checked)
                {
                    chk.Checked = false;
                }
            }
        }
    }

    #endregion //Code for Resetting the Values in the form



    #region "Code for insert Brand Tracking Settings
    /// <summary>
    /// Variant of insert chosen by btAdd_Click's dispatch: the same transaction and
    /// FavouriteReport, ControlMaster and access-right writes, but without the CriteriaControlValue
    /// column or XML records, with users taken straight from the ticked grid rows and display order
    /// read from the database. Criteria comes only from the selection query value, and ControlId
    /// and UserId are read without null checks, so a missing value throws NullReferenceException
    /// before the transaction starts.
    /// </summary>
    private void insertBrandTracking()
    {
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start insertBrandTracking");
        #region Exception Handling

        Session["ErrorLocation"] = "Error in AddFavouriteReport.aspx.cs:In insert()";
        Session["ErrorPosition"] = "Before insert Query ";

        #endregion
        string strIsDashboard = "";
        string st = "";
        bool isUserChecked = false;
        OdbcTransaction objTrans = null;
        OdbcCommand Cmd = new OdbcCommand();
        string strDays = "";
        string StrDAYOFWEEK = "";

        int order = 1;

        string q = string.Empty;

        try
        {

            #region Getting ControlId

            ControlId = Request.QueryString["ControlId"].ToString();

            #endregion

            #region Getting UserId

            UserId = Session["UserId"].ToString();

            #endregion

            #region Getting ReportTitle

            ReportTitle = pridaTia.Text;

            #endregion

            #region Getting Criteria

            Criteria = Request.QueryString["selection"].ToString();
            #endregion

            #region Code for getting FavouriteID

            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            Id = favourite.GetId(connectionString);
            
          
            Session["FavouriteReportId"] = Id;

            #endregion

            //Audit Log Code Starts

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                "Before Inserting Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            //Audit Log Code ENDS
            #region Getting frequency Info

            if (this.ChkIsDashboard.Checked)
            {
                st = "5";
            }
            else
            {
                st = this.cmbFormat.SelectedValue;
            }
            #region Setting Sendmailas
            // SendMailAs here ignores the action and always follows the body and attachment radio
            // buttons.
            if (rbtlBody.Checked)
            {
                StrDAYOFWEEK = "1";
            }
            else if (rbtlAttachment.Checked)
            {
                StrDAYOFWEEK = "2";
            }
            else
            {
                StrDAYOFWEEK = "NULL";
            }
            #endregion
            if (this.cmbFrequency.SelectedValue == "8")
            {
                foreach (ListItem li in this.chkDay.Items)
                {
                    if (li.Selected)
                    {
                        strDays += li.Value + ",";
                    }
                }
                if (strDays.Length > 0)
                {
                    strDays = strDays.Substring(0, strDays.Length - 1);
                }

            }

            #endregion

            #region Where Clause To check Whether Atleast One Users Is Selected Or Not

            foreach (DataGridItem gvrow in grdControl.Items)
            {
                {
                    CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                    if (chk.Checked)
                    {
                        isUserChecked = true;
                        break;
                    }
                }
            }

            #endregion //Where Clause To check Whether Atleast One Users Is Selected Or Not
            //Checking whether atleast one day is selected in case of Daily Execution
            if (this.cmbFrequency.SelectedValue == "8" && strDays.Length == 0)
            {
                lblMessage.Text = "Please select Days for report.";
            }
            else
            {
                // As in insert, everything below shares objTrans and is committed once near the
                // end, or rolled back on an OdbcException.
                conn.Open();
                objTrans = conn.BeginTransaction();
                Cmd.Connection = conn;
                Cmd.Transaction = objTrans;

                #region Creating query to Insert Record In FavouriteReport

                // Thirteen markers; the column list matches insert's apart from
                // CriteriaControlValue.
                q = "insert into FavouriteReport(id,controlid,userid,reporttitle,criteria,format,action,frequency,executedon,ExecutePerUser,IsCompanyDashboard,SendMailAs,DayFrequency) values(?,?,?,?,?,?,?,?,?,?,?,?,?)";

                Cmd.CommandText = q;
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@id", Id ?? "");
                Cmd.Parameters.AddWithValue("@controlid", ControlId);
                Cmd.Parameters.AddWithValue("@userid", UserId);
                Cmd.Parameters.AddWithValue("@reporttitle", ReportTitle);
                Cmd.Parameters.AddWithValue("@criteria", Criteria);
                Cmd.Parameters.AddWithValue("@format", st ?? "");
                Cmd.Parameters.AddWithValue("@action", cmbAction.SelectedValue.ToString());
                Cmd.Parameters.AddWithValue("@frequency", cmbFrequency.SelectedValue.ToString());
                Cmd.Parameters.AddWithValue("@executedon", DateTime.Now.ToString("yyyy/MMM/dd"));
                Cmd.Parameters.AddWithValue("@ExecutePerUser", chkExecPerUser.Checked.ToString());
                Cmd.Parameters.AddWithValue("@IsCompanyDashboard", chkIsCompanyDashboard.Checked.ToString());
                Cmd.Parameters.AddWithValue("@SendMailAs", StrDAYOFWEEK);
                Cmd.Parameters.AddWithValue("@DayFrequency", strDays);
                Cmd.ExecuteNonQuery();

                #endregion

                #region Exception Handling

                Session["ErrorPosition"] = "After insert Query ";

                //Audit Log Code Starts

                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    "Record Inserted Into FavouriteReport", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                //Audit Log Code Ends

                #endregion

                #region Creating query to Insert Record In ControlMaster

                OdbcCommand xx = new OdbcCommand("select max(id) from controlmaster", conn);
                xx.Transaction = objTrans;
                string xxx = xx.ExecuteScalar().ToString();

                // Same tile id and menu id rules as insert: a max id of 512.000 gives s1 513.000,
                // and menu ids take the 05.nn.00 form.
                string s = xxx.Substring(0, 3);

                var s1 = (Convert.ToString(int.Parse(s) + 1)) + ".000";
                string p = "";
                if (Convert.ToString(int.Parse(Session["FavouriteReportId"].ToString())).Length <= 2)
                {
                    p = "05." + Session["FavouriteReportId"].ToString().Substring(13, 2) + ".00";
                }
                else
                {
                    p = "05." + Convert.ToString(int.Parse(Session["FavouriteReportId"].ToString())) + ".00";
                }

                if (cmbAction.SelectedValue.ToString() != "1")
                {
                    q = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values(?,?,'False','NewWelcomeFavourite.aspx',?,?,?)";
                    Cmd.CommandText = q;
                    Cmd.Parameters.Clear();
                    Cmd.Parameters.AddWithValue("@id", s1);
                    Cmd.Parameters.AddWithValue("@name", this.txtReportTitle.Text);
                    Cmd.Parameters.AddWithValue("@menuid", p);
                    Cmd.Parameters.AddWithValue("@TILE_COLOR", DefaultTileColor);
                    Cmd.Parameters.AddWithValue("@Alias", this.txtTitleAlias.Text);
                    Cmd.ExecuteNonQuery();
                }

                #endregion

                #region Code for deleting previous favouritereportusers

                //Audit Log Code Starts

                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    "Before Deleting From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                //Audit Log Code Ends

                q = "DELETE FROM FavouriteReportUsers WHERE FavouriteId = ?";
                OdbcCommand cmdDelete = new OdbcCommand(q, conn);
                cmdDelete.Transaction = objTrans;
                cmdDelete.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                cmdDelete.ExecuteNonQuery();

                //Audit Log Code Starts

                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                    "Deleted From FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                //Audit Log Code Ends

                Session["ErrorPosition"] = "After DELETE Query ";

                #endregion

                #region Code to Checking whether the Record to insert exist or not

                if (isUserChecked)
                {
                    lblMessage.Text = "";

                    //Where Clause for Inserting User

                    foreach (DataGridItem gvrow in grdControl.Items)
                    {
                        {
                            // Each ticked grid row is one target user whose 15-character code is
                            // the tail of the check box text, so Sales Team- U00000000000012 gives
                            // U00000000000012.
                            CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                            if (chk.Checked)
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
                                    strIsDashboard = "1";
                                }
                                else
                                {
                                    strIsDashboard = "0";
                                }

                                if (ChkIsDashboard.Checked)
                                {
                                    GraphType = "Table";
                                }

                                #region "For Order of Report Or Graph Header"

                                // Order comes from MAX(DISPLAYORDER) over rows of the signed-in
                                // UserId, not the target user, read inside objTrans: a null
                                // maximum gives 1 and 7 gives 8. The reader is disposed before the
                                // next command uses conn.
                                if (GraphType != "Table")
                                {
                                    OdbcCommand olddata = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM FAVOURITEREPORTUSERS WHERE USERID=?", conn);
                                    olddata.Transaction = objTrans;
                                    olddata.Parameters.AddWithValue("@UserId", UserId);
                                    OdbcDataReader dt1 = olddata.ExecuteReader();

                                    //Getting the Max Index Value from Databse table
                                    if (dt1.Read())
                                    {
                                        if (dt1[0] != System.DBNull.Value)
                                        {
                                            order = Convert.ToInt32(dt1[0].ToString());
                                            order++;
                                        }
                                        else
                                        {
                                            order = 1;
                                        }
                                    }
                                    olddata.Dispose();
                                    dt1.Dispose();
                                }
                                else
                                {
                                    order = 0;
                                }
                                #endregion //For Order of Report Or Graph Header

                                if (GraphType != "Line" || GraphType != "Pie" || GraphType != "Bar")
                                {
                                    #region Inserting Record in FavouriteReportUsers

                                    //Audit Log Code Starts

                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                        "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    //Audit Log Code Ends

                                    q = "insert into FavouriteReportUsers values (?, ?, ?, ?, ?, ?)";
                                    // Cmd is replaced by a fresh command bound to objTrans, and
                                    // the access-right inserts below reuse it.
                                    Cmd = new OdbcCommand(q, conn);
                                    Cmd.Transaction = objTrans;
                                    Cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                                    Cmd.Parameters.AddWithValue("@UserId", chk.Text.Substring(chk.Text.Length - 15, 15));
                                    Cmd.Parameters.AddWithValue("@IsDashboard", ChkIsDashboard.Checked.ToString());
                                    Cmd.Parameters.AddWithValue("@GraphType", GraphType);
                                    Cmd.Parameters.AddWithValue("@IsPreProcessed", strIsDashboard);
                                    Cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                                    Cmd.ExecuteNonQuery();

                                    //Audit Log Code Starts

                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                        "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                                    //Audit Log Code Ends

                                    #endregion
                                }

                                #region Where Clauce to inserting record in Control Access Rights

                                string Userid = chk.Text.Substring(chk.Text.Length - 15, 15);

                                if (!searchControl(Userid, Convert.ToInt32("600")))
                                {
                                    q = "insert into ControlAccessRights(Controlid,UserId) values(600.000, ?)";
                                    Cmd.CommandText = q;
                                    Cmd.Parameters.Clear();
                                    Cmd.Parameters.AddWithValue("@UserId", Userid);
                                    Cmd.ExecuteNonQuery();
                                }

                                if (cmbAction.SelectedValue.ToString() != "1")
                                {
                                    q = "insert into ControlAccessRights(Controlid,UserId) values(?, ?)";
                                    Cmd.CommandText = q;
                                    Cmd.Parameters.Clear();
                                    Cmd.Parameters.AddWithValue("@Controlid", s1);
                                    Cmd.Parameters.AddWithValue("@UserId", Userid);
                                    Cmd.ExecuteNonQuery();
                                }

                                #endregion

                                #region Where Clause To Create Dashboard
                                // Dashboard format copies DashBoard\<current user>-1.gif under the
                                // web root to the target user's name, then writes DASHBOARD rows
                                // and builds the chart again with GenerateGraph; the file copy is
                                // not part of the transaction.
                                if (this.cmbFormat.SelectedValue.ToString() == "5")
                                {
                                    if (chk.Text.Substring(chk.Text.Length - 15, 15) != (string)Session["UserId"])
                                    {
                                        File.Copy(Server.MapPath("DashBoard\\" + (string)Session["UserId"] + "-1.gif"), Server.MapPath("DashBoard\\" + chk.Text.Substring(chk.Text.Length - 15, 15) + "-1.gif"), true);
                                        
                                    }
                                    #region Command To Generate Chart
                                    GenerateMultipeChart(chk.Text.Substring(chk.Text.Length - 15, 15), Id, objTrans);
                                    dBoard.FavouriteID = Id;
                                    GenerateGraph();
                                    #endregion

                                }

                                #endregion
                            }
                        }
                    }

                    #region Where Clause To Close Current Form
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                    #endregion
                }
                else if (ChkIsDashboard.Checked == true  || rdoBtnLineGraph.Checked || rdoBtnBarGraph.Checked || rdoBtnPieGraph.Checked)
                {
                    // Same limit of fewer than five dashboards and the same single-user rows as
                    // insert's no-user branch, without XML records.
                    OdbcCommand cmdCount = new OdbcCommand(@"select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn) { Transaction = objTrans };
                    cmdCount.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());
                    object p1 = cmdCount.ExecuteScalar();


                    #region Where Clause Start for Inserting User "Dashboard As not Checked"
                    int rowno = 0;

                    if (p1 != null && p1 != System.DBNull.Value)
                    {
                        rowno = int.Parse(p1.ToString());
                    }
                    // At five or more only the message is set, but the FavouriteReport row and any
                    // tile are still committed below.
                    if (rowno < 5)
                    {
                        if (GraphType == "Line" || GraphType == "Pie" || GraphType == "Bar")
                        {
                            //Audit Log Code Starts

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            //Audit Log Code Ends


                            q = "insert into FavouriteReportUsers values (?, ?,1, ?,'1',?)";
                            Cmd = new OdbcCommand(q, conn);
                            Cmd.Transaction = objTrans;
                            Cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                            Cmd.Parameters.AddWithValue("@UserId", UserId);
                            Cmd.Parameters.AddWithValue("@GraphType", GraphType);
                            Cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                            Cmd.ExecuteNonQuery();

                            //Audit Log Code Starts

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            //Audit Log Code Ends
                        }

                        else
                        {

                            //Audit Log Code Starts

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            //Audit Log Code Ends
                            q = "insert into FavouriteReportUsers values (?, ?, ?, 'Table', ?, ?)";
                            Cmd = new OdbcCommand(q, conn);
                            Cmd.Transaction = objTrans;
                            Cmd.Parameters.AddWithValue("@FavouriteId", Id ?? "");
                            Cmd.Parameters.AddWithValue("@UserId", UserId);
                            Cmd.Parameters.AddWithValue("@IsDashboard", ChkIsDashboard.Checked.ToString());
                            Cmd.Parameters.AddWithValue("@IsPreProcessed", strIsDashboard);
                            Cmd.Parameters.AddWithValue("@DisplayOrder", order.ToString());
                            Cmd.ExecuteNonQuery();

                            //Audit Log Code Starts

                            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                            //Audit Log Code Ends
                        }

                            #region Where Clause To Close Current Form
                            Response.Write("<script language='javascript'> {self.window.close();} </script>");
                            #endregion
                        }
                    #endregion
                        else
                        {
                           lblMessage.Text = "Only 5 Dashboard Reports allowed, Delete one";
                        }
                    }
                else
                {
                    lblMessage.Text = "This favourite report not assigned to any users";
                }
                #endregion
                objTrans.Commit();
            }
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End insertBrandTracking");
        }
        catch (OdbcException OdbcExp)
        {
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
            exp.WriteToLog("AddFavouriteReport.aspx.cs:insertBrandTracking()", OdbcExp.ToString());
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
    #endregion //"Code for insert Brand Tracking Settings
    #endregion //Code for insert Favourite Report Settings

    #region code for Binding Data to The grid control

    /// <summary>
    /// InitializeComponent hooks Page_Load to the Load event before base.OnInit raises Init.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    #region Web Form Designer generated code
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    #endregion //code for Binding Data to The grid control

    #region Page_Events

    #region Add Button
    /// <summary>
    /// Entry point for saving: checks the title is new for this user, that at least one grid row is
    /// ticked, and for action 1 that the send-at inputs for the chosen mode are filled, then hands
    /// over to insert or insertBrandTracking. Any exception those methods do not handle themselves
    /// lands in the catch here and is only logged.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
         
        int DescLen = 0;
        // These are raw text lengths, so a value made only of spaces counts as filled.
        int StartLen = txtStartTime.Text.Length;
        int EndLen = txtEndTime.Text.Length;
        int TimeLen = txtPollingminutes.Text.Length;
        string strfavouriteid = "0";
        bool isdata = true;
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "Start");

        ChkDuplicateReportTitle();
        try

        {
       // introwno is 0 either when no matching title exists or when ChkDuplicateReportTitle failed
       // before setting it.
       if (introwno == 0)
            {
            #region Code for Check whether the Users is Checked in the grid or not

            foreach (DataGridItem gvrow in grdControl.Items)
            {
                {
                    CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                    if (chk.Checked)
                    {
                        isUserCheckeds = true;
                        break;
                    }
                }
            }
            #endregion

            if (isUserCheckeds)
            {
                if (Request.QueryString["Id"] != null && Request.QueryString["Id"].ToString() != "")
                {
                    strfavouriteid = Request.QueryString["Id"].ToString();
                }
                // Only action 1 is validated: send-at mode 0 needs txtSendAt text and mode 1 needs
                // start, end and polling minutes; other modes and other actions pass with isdata
                // still true.
                if (this.cmbAction.SelectedValue.ToString() == "1")
                {
                    if (this.cmbSendAt.SelectedValue.ToString() == "0")
                    {
                        DescLen = this.txtSendAt.Text.Length;
                        if (DescLen > 0)
                        {
                            isdata = true;
                        }
                        else
                        {
                            isdata = false;
                            this.lblErrortxtSendAt.Text ="Please select "+this.cmbSendAt.SelectedItem.Text ;
                            
                        }

                    }
                    else if (this.cmbSendAt.SelectedValue.ToString() == "1")
                    {
                        if (StartLen > 0 && EndLen > 0 && TimeLen > 0)
                        {
                            isdata = true; ;
                        }
                        else
                        {
                            isdata = false;
                            this.lblErrortxtSendAt.Text = "Please select " + this.cmbSendAt.SelectedItem.Text;
                        }

                    }
                    
                }

                if (isdata)
                {
                    // With an Id query key present, strfavouriteid picks between
                    // insertBrandTracking and insert; with none, the page is treated as control
                    // 500, which insert keeps unless a ControlId query value is present.
                    if (Request.QueryString["Id"] != null)
                    {
                        if (strfavouriteid=="")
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
           lblErrorMsg.Text ="Favourite report with this title already exists ";
       }
        exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", "End");
    }
        catch (Exception exp1)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, btAdd_Click Function", exp1.ToString());
        }
    }
    #endregion

    #region Cancel Button
    protected void btCancel_Click(object sender, EventArgs e)
    {
        //Close Current Window
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    #endregion

    #region Generate Graph Button
    /// <summary>
    /// Builds the chart from Session GraphDSet via GenerateGraph, which also refreshes Session
    /// DataValues, then writes a script that opens a blank 1000 by 700 window and points it at
    /// ShowChart.aspx.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        GenerateGraph();
        string targetPageURL = "ShowChart.aspx?ID=1&isCmb=No";
        string script = "<Script language=javascript>mywin=window.open(\"" + "" + "\",\"" + "_blank" + "\",\"" + "status=yes,scrollbars=1,width=1000,height=700,left=0,top=0\");mywin.location.href=\"" + targetPageURL + "\";</script>";
        Response.Write(script);
    }
    #endregion

    #region Method To Generate Multiple Chart
    /// <summary>
    /// Writes one DASHBOARD row per data row of the current chart for one user and favourite. It
    /// opens conn only when closed, so it works both inside the insert methods' open transaction
    /// and on its own, and closes it only if it opened it here. RowNo is one more than the user's
    /// largest REPORTID, or 1 when the user has none.
    /// </summary>
    void GenerateMultipeChart(string UserId, string FavouriteId, OdbcTransaction trans = null)
    {
        bool openedHere = conn.State != ConnectionState.Open;
        if (openedHere)
        {
            conn.Open();
        }

    int RowNo = 1;
    // Passing trans binds the command to the caller's transaction; with trans null it runs outside
    // any transaction.
    OdbcCommand cmdM = new OdbcCommand(@"SELECT MAX(REPORTID) FROM DASHBOARD WHERE USERID=?", conn, trans);
    cmdM.Parameters.AddWithValue("@UserId", UserId ?? "");

    // Getting Maximum No. of Col From DataBase
     OdbcDataReader dr1 = cmdM.ExecuteReader();
        if (dr1.Read())
        {
            if (dr1[0] != System.DBNull.Value)
            {
                RowNo = Convert.ToInt32(dr1[0].ToString());
                RowNo++;
            }
            else
            {
                RowNo = 1;
            }
        }
        cmdM.Dispose();
        dr1.Dispose();


    #region Where to Generate Graph From Session["GraphDSet"]

        // GenerateGraph refreshes Session DataValues from the checked graph radio button; with
        // none checked the session keeps its earlier value, and a null value makes the Length read
        // below throw.
        GenerateGraph();
        #endregion

        #region Array For Generating Graph

        string[,] DataValues = (string[,])Session["DataValues"];

        #endregion

        string cmdText = "";
        OdbcCommand cmd = new OdbcCommand("", conn, trans);

        string GraphType="";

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

        #region For Loop For Saving Graph
        // Length counts every element, so for an n-by-2 array Length / 2 is n, one pass per row.
        // All rows go into one batched command text, and since ODBC markers are positional,
        // parameters are added in the order the markers appear: seven for rows 0 and 1, whose last
        // value is the title, six for later rows, whose title is a literal space. Three rows need
        // 7 + 7 + 6 = 20 parameters.
        for (int i = 0; i < DataValues.Length / 2; i++)
        {

            #region To Insert Graph
            cmd.Parameters.AddWithValue("@UserId" + i, UserId ?? "");
            cmd.Parameters.AddWithValue("@FavouriteId" + i, FavouriteId ?? "");
            cmd.Parameters.AddWithValue("@RowNo" + i, RowNo.ToString());
            cmd.Parameters.AddWithValue("@ColNo" + i, i.ToString());
            cmd.Parameters.AddWithValue("@Value0_" + i, DataValues[i, 0] ?? "");
            cmd.Parameters.AddWithValue("@Value1_" + i, DataValues[i, 1] ?? "");
            if (i == 0)
            {
                cmdText += "INSERT INTO DASHBOARD VALUES (?,?,?,?,?,?,?);";
                // Row 0's title is the graph type; row 1's is Session ControlHead followed by the
                // typed report title.
                cmd.Parameters.AddWithValue("@Title" + i, GraphType);
            }
            else if (i == 1)
            {
                cmdText += "INSERT INTO DASHBOARD VALUES (?,?,?,?,?,?,?);";
                cmd.Parameters.AddWithValue("@Title" + i, Session["ControlHead"].ToString() + this.txtReportTitle.Text);
            }
            else
            {
                cmdText += "INSERT INTO DASHBOARD VALUES (?,?,?,?,?,?,' ');";
            }
            #endregion
        }
        #endregion

        cmd.CommandText = cmdText;
        cmd.ExecuteNonQuery();
        cmd.Dispose();
        if (openedHere)
        {
            conn.Close();
        }
    }


    #endregion

    #region Where Clause To Set Favourite Report As DashBoard
    /// <summary>
    /// Builds the chart for whichever graph radio button is checked from Session GraphDSet and
    /// stores the resulting dBoard.strDataValue array in Session DataValues for
    /// GenerateMultipeChart. procString[0], the first fvrowGrp entry, is passed on, so procString
    /// must have been filled in Page_Load, which happens only when the ID query value is non-empty.
    /// With no radio checked nothing is built and the session is left as it was.
    /// </summary>
    private void GenerateGraph()
    {
        #region Getting Dataset through Session


        DataSet dSet = (DataSet)Session["GraphDSet"];

        #endregion

        if (rdoBtnLineGraph.Checked)
        {
            GraphType = "Line";
            dBoard.DataSetToChart(dSet, "Line", Session["ControlHead"].ToString() + this.txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;
        }
        else if (rdoBtnBarGraph.Checked)
        {
            GraphType = "Bar";
            dBoard.DataSetToChart(dSet, "Bar", Session["ControlHead"].ToString() + this.txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;
        }
        else if (rdoBtnPieGraph.Checked)
        {
            GraphType = "Pie";
            dBoard.DataSetToChart(dSet, "Pie", Session["ControlHead"].ToString() + this.txtReportTitle.Text, (string)Session["UserId"], procString[0], "");
            Session["DataValues"] = dBoard.strDataValue;
        }
    }
    #endregion //region Where Clause To Set Favourite Report As DashBoard

    #region Code for changing the Format
    /// <summary>
    /// Index 4 switches to graph mode: the graph choices appear and the user grid is unticked and
    /// locked, so the favourite goes to the signed-in user through the no-user branch of insert.
    /// Any other index hides and clears the graph choices and unlocks the grid. The attachment and
    /// body options show only for indexes 0 and 1; for the rest they are hidden with attachment
    /// left checked.
    /// </summary>
    protected void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.cmbFormat.SelectedIndex == 4)
        {
            rdoBtnLineGraph.Visible = true;
            rdoBtnBarGraph.Visible = true;
            rdoBtnPieGraph.Visible = true;
            foreach (DataGridItem gvrow in grdControl.Items)
            {
                {
                    CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                    chk.Checked = false;
                }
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

            foreach (DataGridItem gvrow in grdControl.Items)
            {
                {
                    CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                    chk.Checked = false;
                }
            }
            grdControl.Enabled = true;
            chkAllRights.Enabled = true;
        }

        #region Attachment options
        if (this.cmbFormat.SelectedIndex == 0 || this.cmbFormat.SelectedIndex == 1)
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
        #endregion
    }
    #endregion //Code for changing the Format

    #region Code for changing the Action
    /// <summary>
    /// Action 1 enables the frequency list and shows the body and attachment options; any other
    /// action resets frequency to its first entry, locks it and shows rblShowFavtAs instead, whose
    /// value insert stores as SendMailAs for action 0.
    /// </summary>
    protected void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
    {
        int selectedIndex = cmbAction.SelectedIndex;
        if (selectedIndex != -1)
        {
            string action = cmbAction.SelectedValue.ToString();
            //Email => Invoke Mail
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
    #endregion //Code for changing the Action

    #region Event to Select all Rights
    /// <summary>
    /// Ticking adds every grid user to lsbxUsers, skipping codes already listed; unticking clears
    /// every grid tick and empties lsbxUsers, including users picked under another user-type
    /// filter.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAllRights.Checked == true)
        {
            //add all the users to listbox
            foreach (DataGridItem gvrow in grdControl.Items)
            {
                CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                chk.Checked = true;
                lsbxUsers.DataTextField = chk.Text;
                // The value is the last 15 characters of the text, the user code; the display text
                // drops those plus the two-character hyphen and space separator, hence Length -
                // 17.
                string Valuefield = chk.Text; Valuefield = Valuefield.Substring(Valuefield.Length - 15, 15);
                string textfield = chk.Text.Substring(0, chk.Text.Length - 17);
                if (lsbxUsers.Items.FindByValue(Valuefield) == null)
                {
                    lsbxUsers.Items.Add(new ListItem(textfield, Valuefield));
                }
            }
        }

        if (chkAllRights.Checked == false)
        {
            foreach (DataGridItem gvrow in grdControl.Items)
            {
                CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                chk.Checked = false;
            }
            lsbxUsers.Items.Clear();
        }

    }
    #endregion

    #region //One Favourite Report per  Control and Userid Verification
    //Method to search whether the favouite report has been made for the currently selected control
    private bool searchControl(string userId, int controlId)
    {
        // Returns true when ControlAccessRights already has a row for this control and user, using
        // a connection of its own rather than conn, so it runs outside the caller's transaction.
        // On an OdbcException it logs and returns false, which makes the caller insert the right;
        // finally closes conn1 after the return value is chosen.
        OdbcConnection conn1 = null;
        //Set Exception Handling Location indicating the current file name and Funtion name.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";

        //Set Exception Handling Position indicating the Current location.
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            string selectQuery = @"Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";

            conn1 = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            conn1.Open();

            //Set Exception Handling Position indicating the Current location.
            Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand cmd = new OdbcCommand(selectQuery, conn1);
            cmd.Parameters.AddWithValue("@ControlId", controlId);
            cmd.Parameters.AddWithValue("@UserID", userId ?? "");
            OdbcDataReader dr = cmd.ExecuteReader();

            //Set Exception Handling Position indicating the Current location.
            Session["ErrorPosition"] = "After ExecuteReader";

            if (dr.HasRows)
            {

                return true;

            }
            else
            {
                cmd.Dispose();
                return false;
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("AddFavouriteReport ASPX.CS, searchControl Function", odbcExp.ToString());
            return false;

        }

        finally
        {
            conn1.Close();
        }
    }

    #endregion

    #region Code to Check for the Company Dashboard Checkbox
    /// <summary>
    /// A company dashboard locks format, frequency, action, the dashboard and pre-processed boxes,
    /// the graph options, Generate and the mail options, and unticking unlocks them all. Locked
    /// controls keep their current values, which insert still reads.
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
    #endregion

    # region Code to keep only one check box checked corresponding to the Graph title checkboxes
    /// <summary>
    /// Shared handler for the graph and dashboard radio buttons, told apart by their Text. For
    /// DashBoard, Line, Bar or Pie it counts the signed-in user's format-5 dashboard favourites
    /// and, at five or more, opens DashBoardAssign.aspx in a small window; any other button clears
    /// the grid ticks and unlocks the grid and its select-all box. The insert methods enforce the
    /// same limit again when saving.
    /// </summary>
    protected void radioButtons_CheckedChanged(Object sender, EventArgs e)
    {
        RadioButton rbtnSelected = (RadioButton)sender;
        OdbcConnection conn2 = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        
        conn2.Open();
        
        if (rbtnSelected.Text == "DashBoard" || rbtnSelected.Text == "Line" || rbtnSelected.Text == "Bar" || rbtnSelected.Text == "Pie")
        {
            OdbcCommand cmd = new OdbcCommand(@"select count(FAVOURITEREPORT.id) from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'", conn2);
            cmd.Parameters.AddWithValue("@UserId", Session["UserId"].ToString());

            // Getting Maximum No. of Col From DataBase
            object val = cmd.ExecuteScalar();
            int rowno = 0;

            if (val != null && val != System.DBNull.Value)
            {
                rowno = int.Parse(val.ToString());
            }
            if (rowno >= 5)
            {
            string targetPageURL = "DashBoardAssign.aspx";
            string script = "<Script language=javascript>mywin=window.open(\"" + "" + "\",\"" + "_blank" + "\",\"" + "status=yes,scrollbars=1,width=330,height=250,left=200,top=200\");mywin.location.href=\"" + targetPageURL + "\";</script>";
            Response.Write(script);
            }
        }
        else
        {
            foreach (DataGridItem gvrow in grdControl.Items)
            {
                CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                chk.Checked = false;
            } grdControl.Enabled = true;
            chkAllRights.Enabled = true;
        }
        conn2.Close();

    }
#endregion

    #region Code to Check for Frequency Checkbox List
    /// <summary>
    /// Frequency 8 shows the day checklist, from which insert then requires at least one tick.
    /// </summary>
    protected void cmbFrequency_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.cmbFrequency.SelectedValue == "8")
        {
            chkDay.Visible = true;
        }
        else
        {
            chkDay.Visible = false;
        }
    }
    #endregion

    #region Send At selection
    protected void cmbSendAt_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    #endregion

    #region Where Clause To Show Monthly Options
    //For getting the month name by passing the integer value. e.g Month value 1 would return Jan month name.
    public string getMonthInWords(int month)
    {
        // Any value outside 1 to 12, including the FirstMonth default of 0, returns an empty
        // string.
        string monthInWords = "";
        int monthValue = month;
        switch (monthValue)
        {
            case 1: { monthInWords = "Jan"; ; break; }
            case 2: { monthInWords = "Feb"; ; break; }
            case 3: { monthInWords = "Mar"; ; break; }
            case 4: { monthInWords = "Apr"; ; break; }
            case 5: { monthInWords = "May"; ; break; }
            case 6: { monthInWords = "Jun"; ; break; }
            case 7: { monthInWords = "Jul"; ; break; }
            case 8: { monthInWords = "Aug"; ; break; }
            case 9: { monthInWords = "Sep"; ; break; }
            case 10: { monthInWords = "Oct"; ; break; }
            case 11: { monthInWords = "Nov"; ; break; }
            case 12: { monthInWords = "Dec"; ; break; }
            default: { monthInWords = ""; break; }
        }
        return monthInWords;
    }
    /// <summary>
    /// First month of the financial year for getCurrentYear and getPreviousYear; it must be set to
    /// 1 to 12 before those calls, because at 0 new DateTime(year, 0, 1) throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int FirstMonth = 0;

    //For Getting Current Month From-To Date i.e 01-Feb-2008 - 29-Feb-2008
    public void getCurrentMonth()
    {
        #region Where Clause - To Get Current Month From-To Date i.e 01-Feb-2008 - 29-Feb-2008

        DateTime dt = DateTime.Today;
        // From is day 1 without padding; To comes from stepping to the first of next month, going
        // back one day and taking DaysInMonth of that month, so a leap-year February in year Y
        // gives 1-Feb-Y and 29-Feb-Y.
        DateTime firstDayOfTheMonth = new DateTime(dt.Year, dt.Month, 1);
        currentMonthFromDate = (firstDayOfTheMonth.Day.ToString() + "-" + getMonthInWords(firstDayOfTheMonth.Month) + "-" + firstDayOfTheMonth.Year.ToString());
        firstDayOfTheMonth = firstDayOfTheMonth.AddMonths(1);
        firstDayOfTheMonth = firstDayOfTheMonth.AddDays(-1);
        currentMonthToDate = (DateTime.DaysInMonth(firstDayOfTheMonth.Year, firstDayOfTheMonth.Month) + "-" + getMonthInWords(firstDayOfTheMonth.Month) + "-" + firstDayOfTheMonth.Year.ToString());

        #endregion
    }

    //For Getting Current Year From-To Date i.e 01-Apr-2007 - 31-Mar-2008
    public void getCurrentYear()
    {
        #region Where Clause - To Get Current Year From-To Date i.e 01-Apr-2007 - 31-Mar-2008

        DateTime dt = DateTime.Today;
        // With FirstMonth 4, a day in February of year Y falls before the start month, so the year
        // runs 01-Apr-(Y-1) to 31-Mar-Y, while a day in June runs 01-Apr-Y to 31-Mar-(Y+1). The
        // end is the day before the next start, found by subtracting 24 hours.
        if (dt.Month < FirstMonth)
        {
            currentYearFromDate = ("01-" + getMonthInWords(FirstMonth) + "-" + (dt.Year - 1));
        }
        else
        {
            currentYearFromDate = ("01-" + getMonthInWords(FirstMonth) + "-" + (dt.Year));
        }
        if (dt.Month < FirstMonth)
        {
            DateTime FY = new DateTime(dt.Year, FirstMonth, 1);
            TimeSpan AD = new TimeSpan(24, 0, 0);
            DateTime FinY = FY.Subtract(AD);

            currentYearToDate = (FinY.Day) + "-" + getMonthInWords(FinY.Month) + "-" + FinY.Year;
        }
        else
        {
            DateTime FY = new DateTime(dt.Year + 1, FirstMonth, 1);
            TimeSpan AD = new TimeSpan(24, 0, 0);
            DateTime FinY = FY.Subtract(AD);

            currentYearToDate = (FinY.Day) + "-" + getMonthInWords(FinY.Month) + "-" + FinY.Year;
        }

        #endregion
    }

    //For Getting Previous Of the year From-To Date i.e.e 01-Apr-2006 - 31-Mar-2007
    public void getPreviousYear()
    {
        #region Where Clause - To Get Previous Of the year From-To Date i.e.e 01-Apr-2006 - 31-Mar-2007

        DateTime dt = DateTime.Today;
        // Same rule one year earlier: with FirstMonth 4, February of Y gives 01-Apr-(Y-2) to
        // 31-Mar-(Y-1), and June of Y gives 01-Apr-(Y-1) to 31-Mar-Y.
        if (dt.Month < FirstMonth)
        {
            PreviousFromYear = ("01-" + getMonthInWords(FirstMonth) + "-" + ((dt.Year - 1) - 1));
        }
        else
        {
            PreviousFromYear = ("01-" + getMonthInWords(FirstMonth) + "-" + ((dt.Year - 1)));
        }
        if (dt.Month < FirstMonth)
        {
            DateTime FY = new DateTime(dt.Year, FirstMonth, 1);
            TimeSpan AD = new TimeSpan(24, 0, 0);
            DateTime FinY = FY.Subtract(AD);

            PreviousToYear = (FinY.Day) + "-" + getMonthInWords(FinY.Month) + "-" + (FinY.Year - 1);
        }
        else
        {
            DateTime FY = new DateTime(dt.Year + 1, FirstMonth, 1);
            TimeSpan AD = new TimeSpan(24, 0, 0);
            DateTime FinY = FY.Subtract(AD);

            PreviousToYear = (FinY.Day) + "-" + getMonthInWords(FinY.Month) + "-" + (FinY.Year - 1);
        }

        #endregion
    }


    //For Getting  Previous Of the Month From-To Date i.e.e 01-Jan-2008 - 31-Jan-2008
    public void getPreviousMonth()
    {
        #region Where Clause - To Get Previous Of the Month From-To Date i.e.e 01-Jan-2008 - 31-Jan-2008

        DateTime dt = DateTime.Today;
        // From keeps day 1 and names the previous month, moving the year back in January, so March
        // of Y gives 1-Feb-Y; To takes DaysInMonth of the previous month, 28 or 29 for February.
        // In January DaysInMonth is asked for month 12 of the current year, which has 31 days in
        // any year, and the printed year is Y-1.
        DateTime firstDayOfTheMonth = new DateTime(dt.Year, dt.Month, 1);
        PreviousFromMonth = (firstDayOfTheMonth.Day.ToString() + "-" + getMonthInWords((firstDayOfTheMonth.Month == 1) ? 12 : firstDayOfTheMonth.Month - 1) + "-" + ((firstDayOfTheMonth.Month == 1) ? Convert.ToString(firstDayOfTheMonth.Year - 1) : firstDayOfTheMonth.Year.ToString()));

        firstDayOfTheMonth = firstDayOfTheMonth.AddMonths(1);
        firstDayOfTheMonth = firstDayOfTheMonth.AddDays(-1);

        PreviousToMonth = (DateTime.DaysInMonth(firstDayOfTheMonth.Year, (firstDayOfTheMonth.Month == 1) ? 12 : firstDayOfTheMonth.Month - 1) + "-" + getMonthInWords((firstDayOfTheMonth.Month == 1) ? 12 : firstDayOfTheMonth.Month - 1) + "-" + ((firstDayOfTheMonth.Month == 1) ? Convert.ToString(firstDayOfTheMonth.Year - 1) : firstDayOfTheMonth.Year.ToString()));
        #endregion
    }
    #endregion

    #region Where Clause To Show Daily Options

    //Show the From-To Date For The Last N Days i.e 01-Feb-2008 - 29-Feb-2008
    public void getLastNDays(int NDays)
    {
        #region Where Clause - To Get Last N Days i.e 01-Feb-2008 - 29-Feb-2008
        // The range covers N+1 calendar days counting today, so N of 7 on a Wednesday runs from
        // the previous Wednesday to today. These strings use dd-MMM-yyyy with the current
        // culture's month names, unlike the fixed English names of getMonthInWords.
        DateTime dt = DateTime.Today;
        TimeSpan diffrence = new TimeSpan(NDays, 0, 0, 0);
        DateTime NDayBefore = (dt.Subtract(diffrence));
        FromNDays = NDayBefore.ToString("dd-MMM-yyyy");
        ToNDays = dt.ToString("dd-MMM-yyyy");
        #endregion
    }
    #endregion

    #region Where Clause To Get Weekely Option  Current Week and Previous Week
    //For showing the current week from-To Date i.e Sun-Sat
    public void getCurrentWeek()
    {
        #region Where Clause - To Get Current Week  from-To Date i.e Sun-Sat

        DateTime dt = DateTime.Today;
        // DayOfWeek counts Sunday as 0, so on a Wednesday, value 3, the week starts 3 days back on
        // Sunday and ends 6 - 3 = 3 days ahead on Saturday.
        int weekStart = (int)dt.DayOfWeek;
        int weekEnd = (int)6 - (int)dt.DayOfWeek;
        DateTime WeekStart = dt.Subtract(new TimeSpan(weekStart, 0, 0, 0));
        DateTime WeekEnd = dt.Add(new TimeSpan(weekEnd, 0, 0, 0));

        CurrentWeekFrom = WeekStart.ToString("dd-MMM-yyyy");
        CurrentWeekTo = (WeekEnd.ToString("dd-MMM-yyyy"));
        #endregion
    }

    //For showing the Previous Week from-To Date i.i Sun-Sat
    public void getPreviousWeek()
    {
        #region Where Clause - To Get Previous Week  from-To Date i.i Sun-Sat

        DateTime dt = DateTime.Today;
        int weekStart = (int)dt.DayOfWeek;
        int weekEnd = (int)(7 - 1) - (int)dt.DayOfWeek;


        // The previous week runs from this week's Sunday minus 7 days through 6 days after that,
        // always Sunday to Saturday.
        DateTime WeekStartDT = dt.Subtract(new TimeSpan(weekStart, 0, 0, 0));
        DateTime WeekStart = WeekStartDT.Subtract(new TimeSpan(7, 0, 0, 0));
        DateTime WeekEnd = WeekStart.Add(new TimeSpan(6, 0, 0, 0));

        PreviousWeekFrom = WeekStart.ToString("dd-MMM-yyyy");
        PreviousWeekTo = (WeekEnd.ToString("dd-MMM-yyyy"));
        #endregion
    }
    #endregion
    #region code for User-Type

    /// <summary>
    /// Rebinds the user grid for the chosen type, or for every type except 3, 4 and 5 at the Select
    /// Type placeholder, then ticks again the rows whose user code is already in lsbxUsers. The
    /// listbox is what keeps selections across filter changes, since DataBind rebuilds the grid
    /// rows without their ticks, and chkAllRights is cleared because the new grid may not hold
    /// everyone.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (chkAllRights.Checked == true)
        {
            chkAllRights.Checked = false;
        } 
        // Session UserId must be present, as ToString on a missing entry throws before the
        // empty-string test runs.
        if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
        {
            UserId = Session["UserId"].ToString();
        }
        DataTable dUsers;
        if (ddlUserType.SelectedIndex > 0)
        {
            strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE Type=?)) order by USERNAME";

            dUsers = new DataTable();
            OdbcDataAdapter da = new OdbcDataAdapter(strCmd, connectionString);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Type", this.ddlUserType.SelectedItem.Value);
            da.Fill(dUsers);

            grdControl.DataSource = dUsers;
            grdControl.DataBind();
        }
        else
        {
            strCmd = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren(?) WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE TYPE NOT IN(3,4,5))) order by USERNAME";

            dUsers = new DataTable();
            OdbcDataAdapter da = new OdbcDataAdapter(strCmd, connectionString);
            da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            da.Fill(dUsers);

            grdControl.DataSource = dUsers;
            grdControl.DataBind();
        }

        foreach (DataGridItem gvrow in grdControl.Items)
        {
            {
                CheckBox chk = (CheckBox)gvrow.FindControl("chkbox");
                lsbxUsers.DataTextField = chk.Text;
                string Valuefield = chk.Text; Valuefield = Valuefield.Substring(Valuefield.Length - 15, 15);
                string textfield = chk.Text.Substring(0, chk.Text.Length - 17);
                for (int i = 0; i < lsbxUsers.Items.Count; i++)
                {
                    if (lsbxUsers.Items[i].Value == Valuefield)
                    {
                        chk.Checked = true;
                    }
                }
            }

        }
    }
    #endregion

    /// <summary>
    /// Keeps lsbxUsers in step with one grid tick: checking adds the user's name and 15-character
    /// code, unchecking removes items with that code. Adding does not look for an existing entry,
    /// unlike chkAllRights_CheckedChanged.
    /// </summary>
    protected void chkbox_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;
        DataGridItem parent = (DataGridItem)chk.NamingContainer;

        if (chk.Checked == true)
        {
            //if the value was checked then add it to listbox
            lsbxUsers.DataTextField = chk.Text;
            string Valuefield = chk.Text; Valuefield = Valuefield.Substring(Valuefield.Length - 15, 15);
            string textfield = chk.Text.Substring(0, chk.Text.Length - 17);
            lsbxUsers.Items.Add(new ListItem(textfield, Valuefield));
        }
        else
        {
            lsbxUsers.DataTextField = chk.Text;
            string Valuefield = chk.Text; Valuefield = Valuefield.Substring(Valuefield.Length - 15, 15);
            string textfield = chk.Text.Substring(0, chk.Text.Length - 17);
            //if listbox has value then remove it from listbox
            for (int i = 0; i < lsbxUsers.Items.Count; i++)
            {
                if (lsbxUsers.Items[i].Value == Valuefield)
                {
                    lsbxUsers.Items.Remove(lsbxUsers.Items[i]);
                }
            }
        }
    }
    #endregion
}
