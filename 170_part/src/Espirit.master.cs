/*
 * Builds the shared frame around the content pages. It sends visitors with no session user to the
 * login page, reads display settings, and lists the user's recent and favourite reports as link
 * buttons. On the first request it also fills the header, the division list and the side panel
 * layout. Page_Load runs on every request and sets strConn and conn, which the later event
 * handlers (logout, division change) use, so those handlers depend on it having run first.
 * Favourite titles get a date-range suffix from getDatePeriodForTitle. Clicking a generated link
 * redirects to the dashboard with the id taken from the button ID.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;

public partial class MetroUI : System.Web.UI.MasterPage
{

    /// <summary>
    /// Page_Load's report queries declare a local cmd that hides this field, so the field is only
    /// reassigned by logoutUser.
    /// </summary>
    OdbcCommand cmd = new OdbcCommand();
    DataSet ds = new DataSet();
    string UserId;
    /// <summary>
    /// Shared result table. It is filled with recent reports, its rows are cleared, and then it is
    /// filled again with favourites in Page_Load.
    /// </summary>
    DataTable dt = new DataTable();
    string companyLogo = "";
    string strCustName;
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Reused for the settings lookups in Page_Load, with a new command assigned for each query.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Created in Page_Load from the ConnectionString app setting and reopened by
    /// ddlItemType_SelectedIndexChanged. logoutUser replaces it with a fresh connection built from
    /// strConn.
    /// </summary>
    OdbcConnection conn;
    string strLoginId;
    string strConn;
    string updateSql;
    bool isFirstLoad = true;

    /// <summary>
    /// Returns the request's profile cast to DefaultProfile. The cast throws if the context holds
    /// another profile type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    /// <summary>
    /// Returns the running application object cast to the site's global_asax type.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // The active theme is stored in the session on every request, before the login check.
        Session["Theme"] = Page.Theme;
        // With no UserId in the session, the user goes to the login page and none of the frame
        // setup below runs.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
        }
        else
        {
            UserId = (string)Session["UserId"];
            lblLoginUname.Text = "Welcome " + (string)Session["UserName"];
            strLoginId = (string)Session["LoginId"];
            // strConn keeps the connection string for logoutUser, which runs from a postback event
            // after this load.
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // conn1 serves the settings lookups and the recent-report query. conn, built from the
            // same setting, serves the favourites query, the first-load block and the division
            // handler.
            OdbcConnection conn1 = new OdbcConnection(strConn.Trim());

            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            //Get Company Logo
            #region Get Logo & ScrollBar Validation
            companyLogo = "";
            // Closing first means Open is never called on a connection that is already open. The
            // same close-then-open guard comes before each later Open.
            if (conn1.State == ConnectionState.Open)
            {
                conn1.Close();
            }
            conn1.Open();
            cm = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'LOGO')", conn1);
            // ExecuteScalar returns null when no SETTINGS row has Id LOGO, so companyLogo stays
            // empty and neither logo control is shown.
            if (cm.ExecuteScalar() != null)
            {
                object logoValue = cm.ExecuteScalar();
                companyLogo = logoValue.ToString();
            }
            // The setting text must be something Boolean.Parse accepts, such as True or false. An
            // exception here is not caught by the try block below, because that block starts after
            // this region.
            cm = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'DistributorStatusScroll')", conn1);
            if (cm.ExecuteScalar() != null)
            {
                object scrollSetting = cm.ExecuteScalar();
                isDistStatusScroll = Boolean.Parse(scrollSetting.ToString());
            }
            // The comparison ignores case. LOGO shows the image control, NAME shows the company
            // name from the session in a label, and any other value shows neither.
            if (companyLogo.ToUpper() == "LOGO")
            {
                Company_logo.Visible = true;
            }
            else if (companyLogo.ToUpper() == "NAME")
            {
                lblLogo.Visible = true;
                lblLogo.Text = (string)Session["CompName"];
            }
            cm.Dispose();
            conn1.Close();
            #endregion
            try
            {
                #region Get Recent Report
                // Lists recent reports for the user, newest first by ExecuteDateTime. ODBC binds
                // the ? placeholder by position, so the parameter name given below is not matched.
                string strSql = " select * from RecentReport where  ";
                strSql += "  UserId=? order by ExecuteDateTime desc ";
                OdbcCommand cmd = new OdbcCommand(strSql, conn1);
                // The session LoginId, not UserId, identifies the user in both report queries. If
                // LoginId is missing, ToString throws and the catch below logs it.
                cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                cmd.CommandTimeout = 30;
                OdbcDataAdapter adp = new OdbcDataAdapter();
                adp.SelectCommand = cmd;
                if (conn1.State == ConnectionState.Open)
                {
                    conn1.Close();
                }
                conn1.Open();
                // Fill runs on the connection that is already open and leaves it open, and the
                // finally block closes it.
                adp.Fill(dt);
                // Both lists are rebuilt on every request, including postbacks, so the dynamic
                // buttons exist again when ASP.NET raises their Click events.
                panelListOfRecent.Controls.Clear();
                if (dt.Rows.Count > 0)
                {
                    for (int intCount = 0; intCount < dt.Rows.Count; intCount++)
                    {
                        string strQuoteId = dt.Rows[intCount]["Id"].ToString();
                        LinkButton LnkBtn;
                        LnkBtn = new LinkButton();
                        // The button ID carries the report Id after the dash, for example
                        // LnkBtn-42, and DynamicLnkButton_Click reads it back from there.
                        LnkBtn.ID = "LnkBtn-" + strQuoteId.ToString();
                        LnkBtn.Text = dt.Rows[intCount]["ReportTitle"].ToString();
                        LnkBtn.CssClass = "RecentLinkButton";
                        // Criteria parts joined by underscores become a comma list in the tooltip,
                        // so A_B_C shows as A, B, C.
                        if (dt.Rows[intCount]["Criteria"].ToString().Contains("_"))
                        {
                            LnkBtn.ToolTip = dt.Rows[intCount]["Criteria"].ToString().Replace("_", ", ");
                        }
                        else
                        {
                            LnkBtn.ToolTip = dt.Rows[intCount]["Criteria"].ToString();
                        }
                        LnkBtn.Height = Unit.Parse("25px");
                        LnkBtn.Style.Add("display", "inline");
                        LnkBtn.Click += new EventHandler(DynamicLnkButton_Click);
                        // The onclick attribute calls showPopup in the browser before the link's
                        // postback runs.
                        LnkBtn.Attributes.Add("onclick", "showPopup()");
                        panelListOfRecent.Controls.Add(new LiteralControl(" <img src='images/fav1.png' /> "));
                        panelListOfRecent.Controls.Add(LnkBtn);
                        panelListOfRecent.Controls.Add(new LiteralControl("<br />"));
                    }
                }
                else
                {
                    panelListOfRecent.Controls.Add(new LiteralControl(" <img src='images/fav1.png' /> "));
                    panelListOfRecent.Controls.Add(new LiteralControl("<span id='lblfavLabel' class='FavoriteLinkButton'>Recent Report List is Empty</span>"));
                    panelListOfRecent.Controls.Add(new LiteralControl("<br />"));
                }
                #endregion
                // Only the rows are cleared. The recent-report columns stay in dt, and the next
                // Fill adds the favourites columns beside them.
                dt.Rows.Clear();
                #region Get Favourite Report
                // Selects favourites that the login id has access rights to, joined through
                // CONTROLMASTER. Criteria is returned as Url and the favourite title as Name.
                strSql = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=? and ";
                strSql = strSql + " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
                // MenuId must equal '05.' plus the favourite Id padded to two digits plus '.00'.
                // Id 3 gives 05.03.00, Id 12 gives 05.12.00, and an Id of three or more digits
                // such as 123 is used unpadded, giving 05.123.00.
                strSql = strSql + "  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00'  ";
                // Leaves out company dashboard rows, Format 5, rows whose Action is not 0 and rows
                // whose selected flag is 1. A null selected counts as 0.
                strSql = strSql + "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' AND FAVOURITEREPORT.Format != '5' and FAVOURITEREPORT.Action = 0  and isnull(selected,0)!=1 ";
                cmd = new OdbcCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                cmd.CommandTimeout = 30;
                adp = new OdbcDataAdapter();
                adp.SelectCommand = cmd;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                adp.Fill(dt);
                panelListOfFavourites.Controls.Clear();
                // Code for the date placeholder in each row's criteria. The chain below sets it
                // for every row, and it is passed to getDatePeriodForTitle.
                int nDyanamic = 0;
                if (dt.Rows.Count > 0)
                {
                    for (int intCount = 0; intCount < dt.Rows.Count; intCount++)
                    {
                        string strQuoteId = dt.Rows[intCount]["Id"].ToString();
                        LinkButton LnkBtn;
                        LnkBtn = new LinkButton();
                        LnkBtn.ID = "FavLnkBtn-" + strQuoteId.ToString();

                        string strURL = dt.Rows[intCount]["URL"].ToString();
                        // The checks run in this order and the first match wins, so criteria
                        // holding several placeholders take the earliest code listed.
                        if (strURL.Contains("{frmn}"))
                        {
                            nDyanamic = 0;
                        }
                        else if (strURL.Contains("{fryr}"))
                        {
                            nDyanamic = 1;
                        }
                        else if (strURL.Contains("{frpmn}"))
                        {
                            nDyanamic = 2;
                        }
                        else if (strURL.Contains("{frpyr}"))
                        {
                            nDyanamic = 3;
                        }
                        else if (strURL.Contains("{frndt"))
                        {
                            nDyanamic = 4;
                            // Takes the text from 10 characters past the start of the first >={ up
                            // to the first } in the string. With >={ at index 20 and } at 40,
                            // nDays gets characters 30 through 39.
                            int dateTo = strURL.IndexOf(">={", 0, strURL.Length);
                            int dateEnd = strURL.IndexOf("}", 0, strURL.Length);
                            nDays = strURL.Substring(dateTo + 10, dateEnd - (dateTo + 10));
                        }
                        else if (strURL.Contains("{frwk}"))
                        {
                            nDyanamic = 5;
                        }
                        else if (strURL.Contains("{frpwk}"))
                        {
                            nDyanamic = 6;
                        }
                        else if (strURL.Contains("day(voucherdate)"))
                        {
                            nDyanamic = 7;
                            // Takes the text from 4 characters past the first )<= up to the first
                            // ORDER. With )<= at 50 and ORDER at 60, nDays gets the 6 characters
                            // from 54 through 59.
                            int itemTo = strURL.IndexOf(")<=", 0, strURL.Length);
                            int itemEnd = strURL.IndexOf("ORDER", 0, strURL.Length);
                            nDays = strURL.Substring(itemTo + 4, itemEnd - (itemTo + 4));
                        }
                        else
                        {
                            nDyanamic = 8;
                        }

                        // Criteria containing a brace get a period suffix. A favourite named Sales
                        // with {frmn} shows as Sales For followed by the current month's from and
                        // to dates joined by To. Criteria without a brace keep the plain title.
                        if (dt.Rows[intCount]["URL"].ToString().Contains("{"))
                        {
                            LnkBtn.Text = dt.Rows[intCount]["Name"].ToString() + " For " + getDatePeriodForTitle(nDyanamic);
                        }
                        else
                        {
                            LnkBtn.Text = dt.Rows[intCount]["Name"].ToString();
                        }
                        LnkBtn.CssClass = "FavoriteLinkButton";
                        // Uses the same underscore-to-comma tooltip rule as the recent list.
                        if (dt.Rows[intCount]["Url"].ToString().Contains("_"))
                        {
                            LnkBtn.ToolTip = dt.Rows[intCount]["Url"].ToString().Replace("_", ", ");
                        }
                        else
                        {
                            LnkBtn.ToolTip = dt.Rows[intCount]["Url"].ToString();
                        }
                        LnkBtn.Click += new EventHandler(DynamicFavLnkButton_Click);
                        LnkBtn.Attributes.Add("onclick", "showPopup()");
                        panelListOfFavourites.Controls.Add(new LiteralControl(" <img src='images/fav1.png' /> "));
                        panelListOfFavourites.Controls.Add(LnkBtn);
                        panelListOfFavourites.Controls.Add(new LiteralControl("<br />"));
                    }
                }
                else
                {
                    panelListOfFavourites.Controls.Add(new LiteralControl(" <img src='images/fav1.png' /> "));
                    panelListOfFavourites.Controls.Add(new LiteralControl("<span id='lblfavLabel' class='RecentLinkButton'>Favorite List is Empty</span>"));
                    panelListOfFavourites.Controls.Add(new LiteralControl("<br />"));
                }
                #endregion
                // The header, the division list and the panel layout are set only on the first
                // request of the page, not on postbacks.
                if (!Page.IsPostBack)
                {
                    strCustName = cmGen.getLabelName("PARTY");
                    // Drops the last two characters of the label and appends History, so a label
                    // ABCDE gives ABC History. A label shorter than two characters makes Substring
                    // throw, and the catch below logs it.
                    TextBoxWatermarkExtender1.WatermarkText = strCustName.Substring(0, strCustName.Length - 2) + " History";
                    // isDistStatusScroll keeps its default of false when the
                    // DistributorStatusScroll setting is missing.
                    if (isDistStatusScroll)
                    {
                        dltRSS.DataSource = (DataSet)Session["dsDistStatus"];
                        dltRSS.DataBind();
                    }
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    string strlastLoginTime = "";
                    string strLastLogInIP = "";
                    // The last login time and IP come from the session as stored. A missing value
                    // shows as empty text in the label.
                    strlastLoginTime = (string)Session["LastLoginTime"];
                    strLastLogInIP = (string)Session["LastLoginIP"];
                    Label2.Text = " You Last Logged In On: " + strlastLoginTime + ", From IP: " + strLastLogInIP;
                    ddlItemType.DataSource = (DataSet)Session["dsItemtype"];
                    ddlItemType.DataTextField = "Name";
                    ddlItemType.DataValueField = "id";
                    ddlItemType.DataBind();
                    // All is inserted at index 0 after binding, with All as both its text and
                    // value. ddlItemType_SelectedIndexChanged reads its text as meaning no
                    // division filter.
                    ddlItemType.Items.Insert(0, "All");
                    ddlItemType.SelectedValue = (string)Session["SelDevision"];
                    // A stored isRecentFavoritePanelOpen flag is used once: it is mapped to
                    // PanelHideState and then set to null, so later requests read PanelHideState
                    // only. It is cast to string and parsed, so it must be stored as true or false
                    // text.
                    if (Session["isRecentFavoritePanelOpen"] != null)
                    {
                        if (!Boolean.Parse((string)Session["isRecentFavoritePanelOpen"]))
                        {
                            Session["PanelHideState"] = "UnHide";
                            Session["isRecentFavoritePanelOpen"] = null;
                        }
                        else
                        {
                            Session["PanelHideState"] = "Hide";
                            Session["isRecentFavoritePanelOpen"] = null;
                        }
                    }
                    // PanelHideState UnHide collapses the recent and favourites side panel to 2%,
                    // gives the content 98% and shows the narrow overlap strip. Any other stored
                    // value shows the panel at 25% beside 75% content and rewrites the state as
                    // Hide.
                    if (Session["PanelHideState"] != null)
                    {
                        if (Session["PanelHideState"].ToString() == "UnHide")
                        {
                            panelRecent.Width = new Unit("2%");
                            masterContent.Width = new Unit("98%");
                            panelRecent.Style.Add("visibility", "hidden");
                            panelRecent.Style.Add("display", "none");
                            panelRecent.Height = new Unit("0px");
                            tblRecent.Style.Add("visibility", "hidden");
                            tblRecent.Height = "0px";
                            panelRecentOverlap.Style.Add("visibility", "visible");
                            panelRecentOverlap.Height = new Unit("530px");
                            panelListOfRecent.Width = new Unit("0px");
                            panelListOfRecent.Height = new Unit("160px");
                            panelListOfRecent.Style.Add("visibility", "hidden");
                            Panel1.ScrollBars = ScrollBars.Auto;
                            Label3.CssClass = "verticalTextRecent";
                            panelListOfFavourites.Width = new Unit("0px");
                            panelListOfFavourites.Height = new Unit("320px");
                            panelListOfFavourites.Style.Add("visibility", "hidden");
                            Panel7.ScrollBars = ScrollBars.Auto;
                            Label4.CssClass = "verticalTextRecent";
                            tblRecent.Width = "2%";
                            Session["PanelHideState"] = "UnHide";
                        }
                        else
                        {
                            panelRecent.Width = new Unit("25%");
                            masterContent.Width = new Unit("75%");
                            panelRecent.Style.Add("visibility", "visible");
                            tblRecent.Style.Add("visibility", "visible");
                            panelRecentOverlap.Style.Add("visibility", "hidden");
                            panelRecentOverlap.Height = new Unit("0px");
                            Session["PanelHideState"] = "Hide";
                        }
                    }
                    else
                    {
                        #region Panel settings to Display by Default
                        // With no stored state, the panel opens at 25% with the favourites list at
                        // full width.
                        panelRecent.Width = new Unit("25%");
                        masterContent.Width = new Unit("75%");
                        panelRecent.Style.Add("visibility", "visible");
                        panelRecent.Style.Add("display", "block");
                        tblRecent.Style.Add("visibility", "visible");
                        tblRecent.Style.Add("width", "100%");
                        panelRecentOverlap.Style.Add("visibility", "hidden");
                        panelRecentOverlap.Height = new Unit("0px");
                        panelListOfFavourites.Width = new Unit("100%");
                        panelListOfFavourites.Height = new Unit("320px");
                        Panel7.ScrollBars = ScrollBars.Auto;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building the lists or the first-load controls is logged, and the
                // page renders with whatever controls were added before the error.
                exp.WriteToLog("Espirit.master.CS, Page_load Event", ex.ToString());
            }
            finally
            {
                // Runs whether the queries succeeded or not, so neither connection stays open past
                // the request.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                if (conn1.State == ConnectionState.Open)
                {
                    conn1.Close();
                }
                // The expiry date is set in the past and caching is turned off, so the browser
                // requests the page again instead of reusing a stored copy.
                Response.Buffer = true;
                Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
        }
    }
    /// <summary>
    /// getDatePeriodForTitle calls one of this helper's get methods and then reads the matching
    /// pair of from and to properties.
    /// </summary>
    CLImport.TestMailImport objTMI = new CLImport.TestMailImport();
    /// <summary>
    /// frmDt and toDt keep their values between calls within the same page instance.
    /// </summary>
    string frmDt = "";
    string toDt = "";
    /// <summary>
    /// Holds the text cut from frndt or day(voucherdate) criteria in Page_Load.
    /// </summary>
    string nDays = "";
    /// <summary>
    /// Returns the from date, the word To, and the to date for a period code: 0 current month, 1
    /// current year, 2 previous month, 3 previous year, 5 current week, 6 previous week. Codes 4, 7
    /// and 8 fetch nothing, so the result repeats the dates from the previous call on this page
    /// instance, or just To with empty dates on the first call.
    /// </summary>
    public string getDatePeriodForTitle(int selectOption)
    {
        switch (selectOption)
        {
            case 0:
                {
                    objTMI.getCurrentMonth();
                    frmDt = objTMI.currentMonthFromDate;
                    toDt = objTMI.currentMonthToDate;
                    break;
                }
            case 1:
                {
                    objTMI.getCurrentYear();
                    frmDt = objTMI.currentYearFromDate;
                    toDt = objTMI.currentYearToDate;
                    break;
                }
            case 2:
                {
                    objTMI.getPreviousMonth();
                    frmDt = objTMI.PreviousFromMonth;
                    toDt = objTMI.PreviousToMonth;
                    break;
                }
            case 3:
                {
                    objTMI.getPreviousYear();
                    frmDt = objTMI.PreviousFromYear;
                    toDt = objTMI.PreviousToYear;
                    break;
                }
            case 5:
                {
                    objTMI.getCurrentWeek();
                    frmDt = objTMI.CurrentWeekFrom;
                    toDt = objTMI.CurrentWeekTo;
                    break;
                }
            case 6:
                {
                    objTMI.getPreviousWeek();
                    frmDt = objTMI.PreviousWeekFrom;
                    toDt = objTMI.PreviousWeekTo;
                    break;
                }
            case 7:
                {
                    break;
                }
            case 8:
                {
                    break;
                }
        }
        return frmDt + " To " + toDt;
    }
    /// <summary>
    /// Takes everything after the first dash of the button ID as the recent report id. LnkBtn-42
    /// gives 42 and redirects to the dashboard with RecentId=42 and an empty FavoriteId. An id that
    /// contains dashes itself keeps them, because only the text up to the first dash is removed.
    /// </summary>
    private void DynamicLnkButton_Click(object sender, EventArgs e)
    {
        LinkButton Lbtn1 = sender as LinkButton;
        string Quote_Id = Lbtn1.ID.ToString();
        Quote_Id = Lbtn1.ID.ToString().Substring(Lbtn1.ID.ToString().IndexOf('-') + 1);
        Response.Redirect("DashBoard_NewDesign.aspx?CustID=0" + "&RecentId=" + Quote_Id + "&FavoriteId=");
    }
    /// <summary>
    /// Works the same way for favourites: FavLnkBtn-7 redirects with FavoriteId=7 and an empty
    /// RecentId.
    /// </summary>
    private void DynamicFavLnkButton_Click(object sender, EventArgs e)
    {
        LinkButton Lbtn1 = sender as LinkButton;
        string Quote_Id = Lbtn1.ID.ToString();
        Quote_Id = Lbtn1.ID.ToString().Substring(Lbtn1.ID.ToString().IndexOf('-') + 1);
        Response.Redirect("DashBoard_NewDesign.aspx?CustID=0" + "&RecentId=" + "&FavoriteId=" + Quote_Id);
    }
    /// <summary>
    /// Goes to the dashboard with no customer only when the history search box is empty. With text
    /// in the box, the click does nothing here.
    /// </summary>
    protected void btnHome_Click(object sender, EventArgs e)
    {
        if (txtHistory.Text == "")
        {
            Response.Redirect("DashBoard_NewDesign.aspx?CustID=0" + "&RecentId=" + "&FavoriteId=");
        }
    }
    protected void btnSettings_Click(object sender, EventArgs e)
    {
        Response.Redirect("Settings.aspx");
    }
    protected void btnLogout_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Uses strConn, which Page_Load set earlier in the same request. Marks the user logged out
    /// unless their type is 1, stamps the logout time on the audit rows for this session id, then
    /// abandons the session and redirects to UserLogin.aspx. Only OdbcException is caught; it is
    /// logged, and in that case no redirect happens.
    /// </summary>
    public void logoutUser()
    {
        try
        {
            Session["ErrorLocation"] = "Header ASPX.CS LogoutUser Function";
            // ErrorPosition is overwritten at each step, so its last value shows how far the
            // method got.
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection(strConn);
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            // The session id is read before Session.Abandon, so the AuditTrail rows for this
            // session can still be matched.
            string str = Session.SessionID;
            updateSql = "Update UserMaster set LoginStatus = '0' where Id=? and Name=? and type <> '1'";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@Id", (string)Session["UserId"] ?? "");
            cmd.Parameters.AddWithValue("@Name", (string)Session["UserName"] ?? "");
            cmd.ExecuteNonQuery();
            // Convert style 120 writes the current server time as yyyy-mm-dd hh:mi:ss text.
            updateSql = "Update AuditTrail set LogoutDateTime=convert(varchar,getdate(),120) where SessionId=?";
            cmd = new OdbcCommand(updateSql, conn);
            cmd.Parameters.AddWithValue("@SessionId", str ?? "");
            cmd.ExecuteNonQuery();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Abandon comes after both updates, so the session values bound above are still
            // available to them.
            Session.Abandon();
            string strRedirect = "UserLogin.aspx";
            Response.Redirect(strRedirect);
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("Header ASPX.CS LogoutUser Function", odbcEx.ToString());
        }
    }
    /// <summary>
    /// Stores the chosen division and rebuilds the item classification filter in the session key
    /// ItemClassificationCriteria. It reopens conn, which Page_Load created earlier in this request
    /// and closed in its finally block.
    /// </summary>
    protected void ddlItemType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlItemType.SelectedItem.Text == "All")
        {
            // All clears SelDevision, so no division clause is added below.
            Session["SelDevision"] = "";
            Session["Division"] = ddlItemType.SelectedItem.Text;
        }
        else
        {
            Session["SelDevision"] = ddlItemType.SelectedItem.Value;
            Session["Division"] = ddlItemType.SelectedItem.Text;
        }
        conn.Open();
        OdbcCommand cmd1 = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'ITEMCLASSIFICATION')", conn);
        object result = cmd1.ExecuteScalar();
        string strPInvItem = string.Empty;
        // A missing setting or a database null leaves the setting name empty, which skips the
        // matching clause below.
        if (result != null && result != DBNull.Value)
        {
            strPInvItem = result.ToString();
        }
        Session["ErrorPosition"] = "If From UserLogin, After Updating ITEMCLASSIFICATION in SETTINGS";
        OdbcCommand cmd2 = new OdbcCommand("SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')", conn);
        object result1 = cmd2.ExecuteScalar();
        string strStockItem = string.Empty;
        if (result1 != null && result1 != DBNull.Value)
        {
            strStockItem = result1.ToString();
        }
        string strItemClassCriteria = string.Empty;
        // With ITEMCLASSIFICATION set to Group and division value 7, the criteria becomes
        // Pitem.GroupID in("7"). Any double quotes inside the value are doubled.
        if (Session["SelDevision"].ToString() != "" && strPInvItem != string.Empty)
        {
            strItemClassCriteria = strItemClassCriteria + "Pitem." + strPInvItem + "ID in(\"" + Session["SelDevision"].ToString().Replace("\"", "\"\"") + "\")";
        }
        // Single quotes in the user id are doubled before it goes inside the quoted literal of the
        // query below.
        string strUserIdSql = ((string)Session["UserId"] ?? "").Replace("'", "''");
        // FOR XML PATH('') joins one quoted id followed by a comma per UserItemClassification row,
        // so ids A and B give "A","B", as one string.
        string strItemIds = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT SUBSTRING((SELECT '\"' + ClassificationId + '\",' FROM UserItemClassification where UserId ='" + strUserIdSql + "' FOR XML PATH('')),0,2000000)");
        // The trailing comma is cut off before use. With USERITEMCLASSIFICATION set to Brand,
        // "A","B", becomes Pitem.BrandID in("A","B"), joined to any division clause with AND.
        if (strItemIds != string.Empty && strStockItem != string.Empty)
        {
            if (strItemClassCriteria != "")
            {
                strItemClassCriteria = strItemClassCriteria + " AND ";
            }
            strItemClassCriteria = strItemClassCriteria + "Pitem." + strStockItem + "ID in(" + strItemIds.Substring(0, strItemIds.Length - 1) + ")";
        }
        conn.Close();
        // Stored even when empty, which replaces any criteria from an earlier selection.
        Session["ItemClassificationCriteria"] = strItemClassCriteria;

    }
    /// <summary>
    /// HiddenId holds the value passed as CustID. The typed text is saved to the session either
    /// way, but the redirect happens only when text was entered.
    /// </summary>
    protected void btnCust_Search_Click(object sender, ImageClickEventArgs e)
    {
        string str = HiddenId.Value.ToString(); ;
        Session["CustomerNameMaster"] = txtHistory.Text;
        if (txtHistory.Text != "")
        {
            Response.Redirect("DashBoard_NewDesign.aspx?CustID=" + str + "&RecentId=" + "&FavoriteId=");
        }
    }


    protected void btnLogout_Click1(object sender, EventArgs e)
    {
        logoutUser();
    }
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        Response.Redirect("SecurityQuestions.aspx?Id=true");
    }
    protected void btnChangePassword_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Set from the DistributorStatusScroll setting in Page_Load. When true, the first load binds
    /// dltRSS to the session dataset dsDistStatus.
    /// </summary>
    bool isDistStatusScroll;
    bool isRecentFavoritePanelOpen;
    public System.Web.UI.HtmlControls.HtmlGenericControl content;
}
