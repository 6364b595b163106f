/*
 * Builds a tile menu for the logged-in user from CONTROLMASTER rows the user has rights to, and
 * shows a favourite or company-dashboard report inline as the HTML returned by
 * Export.Export_Master_Excel. Page_Load checks the session and reads tile settings. On the first
 * load with a FavoriteId query-string value, it runs that report through CLImport.TestMailImport.
 * CreateDynamicButton then rebuilds the buttons on every request so their Click handlers can fire.
 * DynamicButton_Click and DynamicFavLnkButton_Click navigate from a tile, btnGenerate_Click reruns
 * the stored report for typed dates, and btnExportToExcel_Click writes the result kept in
 * Session["ds"] to an .xls file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

public partial class Menu : System.Web.UI.Page
{
    /// <summary>
    /// conn is replaced by a new connection in Page_Load and again in CreateDynamicButton; the
    /// click handlers reuse whichever instance is current at that point.
    /// </summary>
    SqlConnection conn, con1;
    DataTable dt = new DataTable();
    /// <summary>
    /// dt1 holds the favourite or company-dashboard report row looked up by id; only row 0 is ever
    /// read.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// dt2 holds the controls found for a clicked tile in DynamicButton_Click.
    /// </summary>
    DataTable dt2 = new DataTable();
    DataSet ds = new DataSet();
    string dashboard = "";
    string UserId = "";
    GenClass objGen = new GenClass();
    Report Move = new Report();
    Export exp = new Export();
    string defaultTileSize = "";
    /// <summary>
    /// Comma-separated parts of the DefaultTileSize setting. Index 0 becomes the height of
    /// recent-link buttons, and index 1 is added to a running offset for each tile.
    /// </summary>
    string[] strSize;
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Period mode taken from a report's criteria text, 0 to 8, where the first token matched wins.
    /// getDatePeriodForTitle turns 0, 1, 2, 3, 5 and 6 into date ranges.
    /// </summary>
    int selection;
    string frmDt = "";
    string toDt = "";
    string lblParty, lblItem;
    bool IsCriteriaEngine;
    string strRecentId = "";
    string strFavoriteId = "";
    string strAreaId = "";
    string strLoginId = "";
    string isApplyPasswordPolicyOn = "0";
    string countOfMenu = "";
    /// <summary>
    /// Text cut out of the criteria for modes 4 and 7 and passed on to processData.
    /// </summary>
    string nDays = "";
    string strShowDashbordAs = string.Empty;
    /// <summary>
    /// Tiles per row in the main-menu layout; stays 3 unless the NoOfMenus setting has a value.
    /// </summary>
    int intCntCloseDiv = 3;
    static string prevPage = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Requests with no UserId in session go to the login page before anything reads LoginId or
        // opens a connection.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        // UserId is filled from the LoginId session value and is what processData receives.
        UserId = Session["LoginId"].ToString();
        // Menu navigation state is reset on every request; DynamicButton_Click runs after
        // Page_Load and may set MainMenuURL again in the same request.
        Session["MainMenuURL"] = "url";
        Session["MasterMenu"] = null;
        Session["MenuHierarchy"] = null;
        // A new connection is built from the SqlConnectionString app setting on each request.
        conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        // Read before the postback check so strSize is also there for CreateDynamicButton on
        // postbacks. The DefaultTileSize row must exist, because its value is converted with
        // ToString.
        SqlCommand cmdMD = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
        defaultTileSize = cmdMD.ExecuteScalar().ToString();
        strSize = defaultTileSize.Split(',');
        if (!IsPostBack)
        {
            // The query string is read only on the first load, so on postbacks strFavoriteId stays
            // empty and the tile buttons are shown again.
            if (Request.QueryString["FavoriteId"] != null)
            {
                strFavoriteId = Request.QueryString["FavoriteId"].ToString();
            }

            if (strFavoriteId != "")
            {
                // Finds a non-company favourite the user is listed for and has rights to. Its menu
                // id is '05.' plus the favourite id, padded to two digits when shorter, plus
                // '.00'. For example, id 7 gives '05.07.00' and id 123 gives '05.123.00'.
                SqlCommand cmd = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and  CONTROLMASTER.Id = @FavoriteId and isnull(selected,0)!=1 ", conn);
                cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                cmd.Parameters.AddWithValue("@FavoriteId", strFavoriteId);
                cmd.CommandTimeout = 30;
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                da.Fill(dt1);
                // An unknown FavoriteId or one the user has no rights to returns no row and shows
                // a message instead of the dashboard.
                if (dt1.Rows.Count == 0)
                {
                    lblDashBoard2.Text = "No Data Exist";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;
                    btnDiv.Visible = false;
                    conn.Close();
                    return;
                }
                // These session values let btnGenerate_Click and btnExportToExcel_Click work with
                // the same report on later postbacks.
                Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();
                strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();
                Session["strShowDashbordAs"] = strShowDashbordAs;
                if (!IsCriteriaEngine)
                {
                    // The criteria text is checked for period tokens in a fixed order and the
                    // first one found sets selection; text with none of them gives 8.
                    string reportUrl = dt1.Rows[0]["Url"].ToString();
                    if (reportUrl.Contains("{frmn}"))
                    {
                        selection = 0;
                    }
                    else if (reportUrl.Contains("{fryr}"))
                    {
                        selection = 1;
                    }
                    else if (reportUrl.Contains("{frpmn}"))
                    {
                        selection = 2;
                    }
                    else if (reportUrl.Contains("{frpyr}"))
                    {
                        selection = 3;
                    }
                    else if (reportUrl.Contains("{frndt"))
                    {
                        selection = 4;
                        // For mode 4, nDays is the substring starting a fixed 10 characters past
                        // the '>={' marker and ending before the first '}'.
                        int startIndex = reportUrl.IndexOf(">={", 0, reportUrl.Length);
                        int endIndex = reportUrl.IndexOf("}", 0, reportUrl.Length);
                        nDays = reportUrl.Substring(startIndex + 10, endIndex - (startIndex + 10));
                    }
                    else if (reportUrl.Contains("{frwk}"))
                    {
                        selection = 5;
                    }
                    else if (reportUrl.Contains("{frpwk}"))
                    {
                        selection = 6;
                    }
                    else if (reportUrl.Contains("day(voucherdate)"))
                    {
                        selection = 7;
                        // For mode 7, nDays is the text directly after ')<=' up to the first
                        // 'ORDER'.
                        int startIndex = reportUrl.IndexOf(")<=", 0, reportUrl.Length);
                        int endIndex = reportUrl.IndexOf("ORDER", 0, reportUrl.Length);
                        nDays = reportUrl.Substring(startIndex + 3, endIndex - (startIndex + 3));
                    }
                    else
                    {
                        selection = 8;
                    }
                    // SendMailAs '2' only shows the empty panel. Any other value runs the report,
                    // and of those only '0' renders it inline.
                    if (strShowDashbordAs != "2")
                    {
                        // processData leaves its result in DataGrid2 or DataGrid1 on clImport.
                        // DataGrid2 is preferred; otherwise DataGrid1 is wrapped into a DataSet by
                        // objGen.
                        clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
                        clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                        Session["ErrorPosition"] = "After ProcessData Call";
                        DataSet ds = new DataSet();
                        if (clImport.DataGrid2 != null)
                        {
                            ds = clImport.DataGrid2;
                        }
                        else
                        {
                            DataTable dt = clImport.DataGrid1;
                            ds = objGen.DataTableToDataSet(dt);
                        }
                        // Kept in session so btnExportToExcel_Click can export the same result
                        // without rerunning the report.
                        Session["ds"] = ds;
                        Session["rptTitle"] = clImport.rptTitle;
                        string excelContent = "";
                        string strHeader = "";
                        string strDatePeriodOnHeader = "";
                        string strFooterInformation = "";
                        exp.colGroup = clImport.colGrpTemp;
                        if (ds != null)
                        {
                            if (strShowDashbordAs == "0")
                            {
                                string fileNameXls;
                                // The name is the user name, '_Dashboard_' and the current time to
                                // the second; any file of that name in the page's folder is
                                // removed.
                                fileNameXls = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                                string exlContent = string.Empty;
                                string exlPath = string.Empty;
                                exlPath = Server.MapPath(fileNameXls);
                                if (File.Exists(exlPath))
                                {
                                    File.Delete(exlPath);
                                }
                                StringWriter stringWrite = new StringWriter();
                                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);


                                // The date-period header text is HTML-encoded and added only when
                                // both date boxes are filled.
                                if (txtFromDate.Text != "" && txtToDate.Text != "")
                                    strDatePeriodOnHeader = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);

                                // The export HTML becomes the label text, so the report table
                                // appears inside the page itself.
                                excelContent = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strHeader + " " + strDatePeriodOnHeader, strFooterInformation, "", ds, true, true);
                                panelDashboard2.Visible = true;
                                lblDashBoard2.Text = excelContent;
                                lblPageHeader.Text = HttpUtility.HtmlEncode(dt1.Rows[0]["Name"].ToString());
                            }
                        }
                    }
                    else
                    {
                        panelDashboard2.Visible = true;
                    }
                }
                else
                {
                    // Passing false keeps the response running, so CreateDynamicButton still runs
                    // after the redirect is queued.
                    Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_",false);
                }
            }
        }
        // Dynamic buttons must be recreated on every request, postbacks included, or their Click
        // events would not be raised.
        CreateDynamicButton();
        if (strFavoriteId != "")
        {
            // The tile menu is hidden while a favourite report is on screen.
            btnDiv.Visible = false;
        }
    }
    /// <summary>
    /// Rebuilds btnDiv in one of four modes, chosen from session flags checked in order: QuickLink,
    /// FavouriteLink, SettingLink, then the main menu; the first flag equal to 'true' in any case
    /// wins. Each row with a tile colour becomes a Button whose ID carries the control id and whose
    /// Click handler is attached anew.
    /// </summary>
    private void CreateDynamicButton()
    {
        Session["MainMenuURL"] = "url";
        // Clearing first lets the click handlers call this again in the same request without
        // duplicating tiles.
        btnDiv.Controls.Clear();
        string strRecent = string.Empty, strFavorite = string.Empty, strSetting = string.Empty;
        int settingsID = 0, mainMenuID = 0;
        strRecent = (string)Session["QuickLink"];
        strFavorite = (string)Session["FavouriteLink"];
        strSetting = (string)Session["SettingLink"];
        // Its own connection is opened, whatever state Page_Load or a handler left conn in.
        conn.Close();
        conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        string strSQLComm = string.Empty;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        if (!string.IsNullOrEmpty(strRecent) && strRecent.ToLower() == "true")
        {
            // Recent mode lists controls the user can access that are flagged IsFavoriteMenu and
            // belong to a main menu.
            strSQLComm = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1  and IsFavoriteMenu='1'  and isnull(main_menu_id,'')<>'' order by menuid";
        }
        else if (!string.IsNullOrEmpty(strFavorite) && strFavorite.ToLower() == "true")
        {
            // Favourite mode uses the same '05.' menu-id join as Page_Load, limited to non-company
            // favourites with Format other than '5' and Action 0.
            strSQLComm = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias,MenuDescription,MenuImage from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where CONTROLACCESSRIGHTS.UserId=@LoginId and ";
            strSQLComm += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
            strSQLComm += "  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00'  ";
            strSQLComm += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' AND FAVOURITEREPORT.Format != '5' and FAVOURITEREPORT.Action = 0  and isnull(selected,0)!=1 ";
        }
        else if (!string.IsNullOrEmpty(strSetting) && strSetting.ToLower() == "true")
        {
            // If no control is named 'Settings', settingsID stays 0 and the children of id 0 are
            // listed.
            string strSettingMenu = "select id from CONTROLMASTER where name ='Settings'";
            SqlCommand cmdSettingMenuID = new SqlCommand(strSettingMenu, conn);
            cmdSettingMenuID.CommandTimeout = 0;
            object sidSettingMenuID = cmdSettingMenuID.ExecuteScalar();
            if (sidSettingMenuID != null)
            {
                if (sidSettingMenuID != DBNull.Value)
                {
                    settingsID = Convert.ToInt32(sidSettingMenuID);
                }
            }
            strSQLComm = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + settingsID + " and cs.userid=@LoginId order by menuid";
        }
        else
        {
            // Default mode lists the children of the control named 'Main Menu', or of id 0 if that
            // name is not found.
            string strMainMenu = "select id from CONTROLMASTER where name ='Main Menu'";
            SqlCommand cmdMainMenuID = new SqlCommand(strMainMenu, conn);
            cmdMainMenuID.CommandTimeout = 0;
            object sidMainMenuID = cmdMainMenuID.ExecuteScalar();
            if (sidMainMenuID != null)
            {
                if (sidMainMenuID != DBNull.Value)
                {
                    mainMenuID = Convert.ToInt32(sidMainMenuID);
                }
            }
            strSQLComm = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + mainMenuID + " and cs.userid=@LoginId order by menuid";
        }
        SqlCommand cmd = new SqlCommand(strSQLComm, conn);
        cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
        cmd.CommandTimeout = 30;
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        DataTable dt = new DataTable();
        da.Fill(dt);
        // The NoOfMenus setting, when present, must be an integer, since it becomes the
        // tiles-per-row count.
        string cntOfMenu = "select name from settings where id='NoOfMenus'";
        SqlCommand cmdCntId = new SqlCommand(cntOfMenu, conn);
        cmdCntId.CommandTimeout = 0;
        object cntOfMID = cmdCntId.ExecuteScalar();
        if (cntOfMID != null)
        {
            if (cntOfMID != DBNull.Value)
            {
                countOfMenu = cntOfMID.ToString();
                intCntCloseDiv = Convert.ToInt32(countOfMenu);
            }
        }
        int intST = 0;
        int st1 = 0;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string strArray = string.Empty;
            string id = dt.Rows[i]["Id"].ToString();
            string TileColor = dt.Rows[i]["TILE_COLOR"].ToString();
            string mnID = dt.Rows[i]["Main_Menu_Id"].ToString();
            string strMenuDesc = dt.Rows[i]["MenuDescription"].ToString();
            string strMenuImage = dt.Rows[i]["MenuImage"].ToString();
            // TILE_COLOR is a comma-separated triple. It feeds Color.FromArgb in recent mode and a
            // CSS rgb() value in the main layout, and rows with an empty colour get no button at
            // all.
            string[] color = TileColor.Split(',');
            if (TileColor != "")
            {
                Button btnDynamic = new Button();
                // Controls with no main menu id, or '0', get a 'Btn-' prefix and the rest get
                // 'MenuBtn-'. DynamicButton_Click looks for 'Menu' in the ID to choose its query.
                if (mnID == "0" || mnID == "")
                {
                    btnDynamic.ID = "Btn-" + id.ToString();
                    strArray = "Btn-" + id.ToString();
                }
                else
                {
                    btnDynamic.ID = "MenuBtn-" + id.ToString();
                    strArray = "MenuBtn-" + id.ToString();
                }
                btnDynamic.CssClass = "TileButton";
                btnDynamic.Style.Add("white-space", "normal");
                btnDynamic.Style.Add("word-break", " keep-all");
                btnDynamic.Style.Add("background-color", "transparent");
                btnDynamic.Style.Add("text-align", "left");
                btnDynamic.Style.Add("color", "black");
                btnDynamic.Style.Add("font-weight", "bold");
                btnDynamic.ToolTip = dt.Rows[i]["Name"].ToString();
                btnDynamic.Attributes.Add("float", "right");
                btnDynamic.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");
                if (!string.IsNullOrEmpty(strRecent) && strRecent.ToLower() == "true")
                {
                    btnDynamic.Text = dt.Rows[i]["Alias"].ToString();
                    // Recent-mode buttons take their height from the first DefaultTileSize part
                    // and their colour from the triple, e.g. '0,128,255' gives red 0, green 128,
                    // blue 255.
                    btnDynamic.Height = int.Parse(strSize[0]);
                    btnDynamic.Style.Add("width", "100%");
                    btnDynamic.BackColor = System.Drawing.Color.FromArgb(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));
                    btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-3\" style=\" margin-top: 20px;    margin-bottom: 2px;     height: 105px;    width: 315px;    padding: 10px;    margin: 10px; border-radius: 10px;\">"));
                    btnDiv.Controls.Add(btnDynamic);
                    btnDiv.Controls.Add(new LiteralControl("</div>"));
                    // Handlers are attached on each rebuild because dynamically added controls
                    // keep no event wiring between requests.
                    btnDynamic.Click += new EventHandler(DynamicButton_Click);
                }
                else if (!string.IsNullOrEmpty(strFavorite) && strFavorite.ToLower() == "true")
                {
                    // The same token scan as in Page_Load sets selection for each row, here only
                    // to build the button title.
                    string sqlWhereCondn = dt.Rows[i]["URL"].ToString();
                    if (sqlWhereCondn.Contains("{frmn}"))
                    {
                        selection = 0;
                    }
                    else if (sqlWhereCondn.Contains("{fryr}"))
                    {
                        selection = 1;
                    }
                    else if (sqlWhereCondn.Contains("{frpmn}"))
                    {
                        selection = 2;
                    }
                    else if (sqlWhereCondn.Contains("{frpyr}"))
                    {
                        selection = 3;
                    }
                    else if (sqlWhereCondn.Contains("{frndt"))
                    {
                        selection = 4;
                        // nDays is cut from a fixed 10 characters past '>={' up to the first '}'.
                        int startIndex = sqlWhereCondn.IndexOf(">={", 0, sqlWhereCondn.Length);
                        int endIndex = sqlWhereCondn.IndexOf("}", 0, sqlWhereCondn.Length);
                        nDays = sqlWhereCondn.Substring(startIndex + 10, endIndex - (startIndex + 10));
                    }
                    else if (sqlWhereCondn.Contains("{frwk}"))
                    {
                        selection = 5;
                    }
                    else if (sqlWhereCondn.Contains("{frpwk}"))
                    {
                        selection = 6;
                    }
                    else if (sqlWhereCondn.Contains("day(voucherdate)"))
                    {
                        selection = 7;
                        // nDays is cut from the text between ')<=' and 'ORDER'.
                        int startIndex = sqlWhereCondn.IndexOf(")<=", 0, sqlWhereCondn.Length);
                        int endIndex = sqlWhereCondn.IndexOf("ORDER", 0, sqlWhereCondn.Length);
                        nDays = sqlWhereCondn.Substring(startIndex + 4, endIndex - (startIndex + 4));
                    }
                    else
                    {
                        selection = 8;
                    }
                    // Only criteria containing '{' get a period suffix, giving a title such as
                    // '<name> For <from> To <to>'.
                    if (dt.Rows[i]["URL"].ToString().Contains("{"))
                    {
                        btnDynamic.Text = dt.Rows[i]["Name"].ToString() + " For " + getDatePeriodForTitle(selection);
                    }
                    else
                    {
                        btnDynamic.Text = dt.Rows[i]["Name"].ToString();
                    }
                    btnDynamic.Style.Add("background-color", "#2196f32e");
                    btnDynamic.Style.Add("Width", "60%");
                    btnDynamic.Style.Add("Height", "auto");
                    btnDynamic.Style.Add("text-align", "left");
                    btnDynamic.Style.Add("white-space", "normal");
                    btnDynamic.Style.Add("font-size", "13px");
                    btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\" style=\" margin-top: 20px;    margin-bottom: 2px;   height: 105px;    width: 315px;    padding: 10px;    margin: 10px;border-radius: 10px;\"><div class=\"col-md-1\"></div>"));
                    btnDiv.Controls.Add(btnDynamic);
                    btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-8\" ></div></div>"));
                    // Favourite buttons go through DynamicFavLnkButton_Click, which reloads the
                    // page with a FavoriteId, instead of opening a submenu.
                    btnDynamic.Click += new EventHandler(DynamicFavLnkButton_Click);
                }
                else
                {
                    btnDynamic.Text = dt.Rows[i]["Alias"].ToString();
                    btnDynamic.Style.Add("background-color", "#f3f3fb36");
                    // A tile uses its MenuImage from App_Themes/MetroStyle when set, otherwise
                    // defaultMenu.jpg; apart from the image source, both branches emit the same
                    // markup.
                    if (!string.IsNullOrEmpty(strMenuImage))
                    {
                        // st1 counts tiles in the current row, and a new row div opens whenever it
                        // is 0.
                        if (st1 == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }
                        if (st1 >= 0 && st1 <= intCntCloseDiv)
                        {
                            // Column width is 12 divided by tiles per row, e.g. 3 gives col-md-4
                            // and 4 gives col-md-3; integer division drops any remainder, so 5
                            // gives col-md-2. The image id matches the button ID format, and its
                            // onclick hands that id and the alias to imageClick.
                            btnDiv.Controls.Add(new LiteralControl
                            ("<div id=\"" + HttpUtility.HtmlAttributeEncode("btnDiv_" + strArray + "_" + dt.Rows[i]["Alias"].ToString()) + "\"" +
                            " class=\"col-md-" + 12 / intCntCloseDiv + " zoom \"" +
                            " style=\" margin-top: 20px;" +
                            "margin-bottom: 2px;" +
                            "height: 105px;" +
                            "width: 315px;" +
                            "padding: 10px;" +
                            "cursor: pointer;" +
                            "margin: 10px;" +
                            "border-radius: 10px;" +
                            "background:rgb(" + TileColor + ")\">" +
                            "<div  class=\"col-md-12\">" +
                            "<div class=\"col-md-4\" >" +
                            "<span>" +
                            "<img src=\"App_Themes/MetroStyle/" + HttpUtility.HtmlAttributeEncode(strMenuImage) + "\"" +
                            "  id=\"" + HttpUtility.HtmlAttributeEncode(strArray) + "\"" +
                            " name=\"" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["Alias"].ToString()) + "\"" +
                            " title=\"" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["Alias"].ToString()) + "\"" +
                            "  style=\"width: 55px; height: 53px;float:left;cursor: pointer\"" +
                            " onclick=\"imageClick(this.id,this.name);\"/></span>" +
                            "</div>" +
                            "<div class=\"col-md-8\">" +
                            "<div class=\"row\">"));
                            st1 = st1 + 1;
                        }
                    }
                    else
                    {
                        if (st1 == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }

                        if (st1 >= 0 && st1 <= intCntCloseDiv)
                        {

                            btnDiv.Controls.Add(new LiteralControl
                                ("<div  id=\"" + HttpUtility.HtmlAttributeEncode("btnDiv_" + strArray + "_" + dt.Rows[i]["Alias"].ToString()) + "\"" +
                                " class=\"col-md-" + 12 / intCntCloseDiv + " zoom \"" +
                                " style=\" margin-top: 20px;" +
                                "margin-bottom: 2px;" +
                                "height: 105px; width: 315px;" +
                                "padding: 10px;" +
                                "cursor: pointer;" +
                                "margin: 10px;" +
                                "border-radius: 10px;" +
                                "background:rgb(" + TileColor + ")\">" +
                                "<div  class=\"col-md-12\">" +
                                "<div class=\"col-md-4\" >" +
                                "<span>" +
                                "<img src=\"App_Themes/MetroStyle/defaultMenu.jpg\"" +
                                " id=\"" + HttpUtility.HtmlAttributeEncode(strArray) + "\"" +
                                " name=\"" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["Alias"].ToString()) + "\"" +
                                " title=\"" + HttpUtility.HtmlAttributeEncode(dt.Rows[i]["Alias"].ToString()) + "\"" +
                                " style=\"width: 55px; height:53px;float:left;cursor: pointer\"" +
                                " onclick=\"imageClick(this.id,this.name);\"/></span>" +
                                "</div>" +
                                "<div class=\"col-md-8\">" +
                                "<div class=\"row\">"));

                            st1 = st1 + 1;
                        }

                    }

                    btnDiv.Controls.Add(btnDynamic);
                    // Closes the inner row div, adds the encoded description, then closes the
                    // col-md-8, col-md-12 and tile divs opened above.
                    btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + HttpUtility.HtmlEncode(strMenuDesc) + " </span></div></div></div></div>"));
                    // A row is closed once it holds intCntCloseDiv tiles and counting restarts;
                    // with 3 per row, the 3rd, 6th and 9th tiles end rows.
                    if (intCntCloseDiv == st1)
                    {
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        st1 = 0;
                    }
                    btnDynamic.Click += new EventHandler(DynamicButton_Click);
                }
                intST = intST + int.Parse(strSize[1]) + 20;
            }
        }
        conn.Close();
    }
    /// <summary>
    /// Handles both tile buttons and image clicks. It takes a numeric id from the sender, then
    /// opens the control's URL, goes to its submenu, or falls back to a company dashboard.
    /// </summary>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        Button btn = sender as Button;
        string dBtnTitle = string.Empty;
        string str = string.Empty;
        string nm = "";
        if (btn != null)
        {
            // The id is the text between the first '-' and the first '.', e.g. 'MenuBtn-12.000'
            // gives '12'. The ID therefore needs a '.' after the dash.
            str = btn.ID.ToString();
            nm = btn.ID.ToString();
            nm = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);
            nm = nm.Remove(nm.IndexOf("."));
            dBtnTitle = btn.Text;
        }
        else
        {
            // When the sender is not a Button, the id and title come from hdnMenuImageId and
            // hdnMenuImageName and are parsed the same way when non-empty.
            str = hdnMenuImageId.Value.ToString();
            nm = hdnMenuImageId.Value.ToString();
            dBtnTitle = hdnMenuImageName.Value.ToString();
            if (nm.Length > 0)
            {
                nm = nm.ToString().Substring(nm.ToString().IndexOf('-') + 1);
                nm = nm.Remove(nm.IndexOf("."));
            }
        }
        Session["btnId"] = nm;
        string sqlComm = "";
        // For a 'MenuBtn-' id, the control itself is selected as nm + '.000'. A 'Btn-' id lists
        // that control's children with no Url. The union adds a fixed row, so that query always
        // returns at least one row and the empty-result fallback below is reached only from the
        // first query.
        if (str.ToString().Contains("Menu"))
        {
            sqlComm = @" select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @nm + '.000' and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1 order by MenuId ";
        }
        else
        {
            sqlComm = @" select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @nm and CONTROLACCESSRIGHTS.UserId=@LoginId  and isnull(selected,0)!=1 and (Url is NULL or Url = '')  union select '0.000','NULL Entry Mst','0',NULL,'00.00','','1','','',''  order by MenuId ";
        }
        SqlCommand cmd = new SqlCommand(sqlComm, conn);
        cmd.Parameters.AddWithValue("@nm", nm);
        cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
        cmd.CommandTimeout = 30;
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        da.Fill(dt2);
        // No matching control means the id is treated as a company dashboard favourite; if that
        // lookup is empty too, a message is shown.
        if (dt2.Rows.Count == 0)
        {
            // Like the personal-favourite queries, this pads the id to two digits only when it is
            // shorter than three digits.
            cmd = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and  CONTROLMASTER.Id = @nm + '.000'  and isnull(selected,0)!=1 ", conn);
            cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd.Parameters.AddWithValue("@nm", nm);
            cmd.CommandTimeout = 30;
            da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt1);
            if (dt1.Rows.Count == 0)
            {
                lblDashBoard2.Text = "No Data Exist";
                lblDashBoard2.CssClass = "lblReportTitle";
                panelDashboard2.Visible = true;
                conn.Close();
                return;
            }
            // The company dashboard id is stored for btnGenerate_Click, and selection and nDays
            // are set by the same token scan before the buttons are rebuilt.
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
            string reportUrl = dt1.Rows[0]["Url"].ToString();
            if (reportUrl.Contains("{frmn}"))
            {
                selection = 0;
            }
            else if (reportUrl.Contains("{fryr}"))
            {
                selection = 1;
            }
            else if (reportUrl.Contains("{frpmn}"))
            {
                selection = 2;
            }
            else if (reportUrl.Contains("{frpyr}"))
            {
                selection = 3;
            }
            else if (reportUrl.Contains("{frndt"))
            {
                selection = 4;
                int startIndex = reportUrl.IndexOf(">={", 0, reportUrl.Length);
                int endIndex = reportUrl.IndexOf("}", 0, reportUrl.Length);
                nDays = reportUrl.Substring(startIndex + 10, endIndex - (startIndex + 10));
            }
            else if (reportUrl.Contains("{frwk}"))
            {
                selection = 5;
            }
            else if (reportUrl.Contains("{frpwk}"))
            {
                selection = 6;
            }
            else if (reportUrl.Contains("day(voucherdate)"))
            {
                selection = 7;
                int startIndex = reportUrl.IndexOf(")<=", 0, reportUrl.Length);
                int endIndex = reportUrl.IndexOf("ORDER", 0, reportUrl.Length);
                nDays = reportUrl.Substring(startIndex + 4, endIndex - (startIndex + 4));
            }
            else
            {
                selection = 8;
            }
            // Fill appends rows, so both tables are emptied before the rebuild and any later
            // lookup.
            dt1.Rows.Clear();
            dt2.Rows.Clear();
            CreateDynamicButton();
        }
        else
        {
            string srcPg = "";
            // Only the first row found is used for navigation.
            srcPg = dt2.Rows[0]["Url"].ToString();
            if (srcPg.ToUpper() == "QUERYEXECUTER.ASPX")
            {
                // The PageAccessDenied session flag is set when the target is QueryExecuter.aspx,
                // compared without regard to case.
                Session["PageAccessDenied"] = true;
            }
            lblPageHeader.Text = HttpUtility.HtmlEncode(dt2.Rows[0]["Name"].ToString());
            Session["MainMenuURL"] = nm;
            if (!string.IsNullOrEmpty(srcPg.Trim()))
            {
                // A non-empty Url is opened through the client-side go function, with the URL
                // JavaScript-encoded.
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(srcPg) + "');", true);
            }
            else
            {
                String urlStr = "SubMenu.aspx?MenuId=" + nm + "&Menu=" + dBtnTitle + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString();
                // Without a Url, the user goes to the submenu view with the id, the clicked title
                // and the parent menu id in the query string; false keeps the response running.
                Response.Redirect("SubMenu.aspx?MenuId=" + nm + "&Menu=" + dBtnTitle + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString(), false);

            }
        }
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Asks clImport to compute the range for modes 0, 1, 2, 3, 5 and 6 and returns 'from To to'.
    /// For 4, 7, 8 or any other value, frmDt and toDt keep the values from an earlier call in this
    /// request, or their initial empty strings, which gives ' To '.
    /// </summary>
    public string getDatePeriodForTitle(int selectOption)
    {
        switch (selectOption)
        {
            case 0:
                clImport.getCurrentMonth();
                frmDt = clImport.currentMonthFromDate;
                toDt = clImport.currentMonthToDate;
                break;
            case 1:
                clImport.getCurrentYear();
                frmDt = clImport.currentYearFromDate;
                toDt = clImport.currentYearToDate;
                break;
            case 2:
                clImport.getPreviousMonth();
                frmDt = clImport.PreviousFromMonth;
                toDt = clImport.PreviousToMonth;
                break;
            case 3:
                clImport.getPreviousYear();
                frmDt = clImport.PreviousFromYear;
                toDt = clImport.PreviousToYear;
                break;
            case 5:
                clImport.getCurrentWeek();
                frmDt = clImport.CurrentWeekFrom;
                toDt = clImport.CurrentWeekTo;
                break;
            case 6:
                clImport.getPreviousWeek();
                frmDt = clImport.PreviousWeekFrom;
                toDt = clImport.PreviousWeekTo;
                break;
            case 7:
                break;
            case 8:
                break;
        }
        return frmDt + " To " + toDt;
    }

    /// <summary>
    /// The button ID is 'Btn-' or 'MenuBtn-' followed by the control id. The text after the first
    /// '-' is passed as FavoriteId, which Page_Load matches against CONTROLMASTER.Id.
    /// </summary>
    private void DynamicFavLnkButton_Click(object sender, EventArgs e)
    {

        Button btn = sender as Button;
        string strFavId = btn.ID.ToString();
        strFavId = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);
        // This overload ends the response, so nothing after the redirect runs.
        Response.Redirect("Menu.aspx?CustID=0&RecentId=&FavoriteId=" + strFavId + "");

    }

    /// <summary>
    /// Reruns the report stored in Session["dashboardReport"] for the typed dates and shows it
    /// inline or shows a message. That session value must already have been set by Page_Load or
    /// DynamicButton_Click.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        dashboard = Session["dashboardReport"].ToString();
        // A local TestMailImport hides the field, so this run leaves the clImport used for button
        // titles untouched.
        CLImport.TestMailImport clImport = new CLImport.TestMailImport();
        bool fromDate = true;
        bool toDate = true;
        // An 11-character value has a two-digit day (2+1+3+1+4 characters) and is checked as
        // dd-MMM-yyyy; any other length is checked as d-MMM-yyyy.
        if (txtFromDate.Text.Length == 11)
        {
            fromDate = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            fromDate = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }
        if (txtToDate.Text.Length == 11)
        {
            toDate = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            toDate = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }
        // If either date fails validation, nothing is rendered, but the buttons are still rebuilt
        // below.
        if (fromDate == true)
        {
            if (toDate == true)
            {
                if (strRecentId != "")
                {
                    // Selection 8, the value used for criteria without a period token, is passed
                    // along with the typed dates.
                    clImport.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                else
                {
                    clImport.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                clImport.pubReportId = dashboard;
                Session["ErrorPosition"] = "After ProcessData Call";
                DataSet ds = new DataSet();
                if (clImport.DataGrid2 != null)
                {
                    ds = clImport.DataGrid2;
                }
                else
                {
                    DataTable dt = clImport.DataGrid1;
                    ds = objGen.DataTableToDataSet(dt);
                }
                Session["ds"] = ds;
                string excelContent = "";
                string strHeader = "";
                string strDatePeriodOnHeader = "";
                string strFooterInformation = "";
                exp.colGroup = clImport.colGrpTemp;
                if (ds != null)
                {
                    // A DataSet with no tables shows 'No Data Exist' instead of a report.
                    if (ds.Tables.Count > 0)
                    {
                        string fileNameXls;
                        fileNameXls = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        string exlContent = string.Empty;
                        string exlPath = string.Empty;
                        exlPath = Server.MapPath(fileNameXls);
                        if (File.Exists(exlPath))
                        {
                            File.Delete(exlPath);
                        }
                        StringWriter stringWrite = new StringWriter();
                        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                        if (txtFromDate.Text != "" && txtToDate.Text != "")
                            strDatePeriodOnHeader = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);


                        excelContent = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strHeader + " " + strDatePeriodOnHeader, strFooterInformation, "", ds, true, true);
                        lblDashBoard2.Text = excelContent;
                        panelDashboard2.Visible = true;
                    }
                    else
                    {
                        lblDashBoard2.Text = "No Data Exist";
                        lblDashBoard2.CssClass = "lblReportTitle";
                        panelDashboard2.Visible = true;
                    }
                }
                else
                {
                    lblDashBoard2.Text = "Error while processing report.Please contact Admin.";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;
                }
            }
        }
        // Fill appends to dt1 and dt2, so they are emptied before the buttons are rebuilt; the
        // rebuild runs even when a date was invalid.
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();
    }
    /// <summary>
    /// Writes the report kept in Session["ds"] as an .xls file in the page's folder and opens it in
    /// a new window. It relies on the ds, rptTitle, strShowDashbordAs, UserName, CompName and
    /// IsExcel session values set earlier.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["ds"];
        strShowDashbordAs = (String)Session["strShowDashbordAs"];
        Export exp = new Export();
        string excelContent = "";
        string lblHead = "";
        string lblInfo = "";
        lblHead = (string)Session["rptTitle"];

        string fileNameXls;
        fileNameXls = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string exlContent = string.Empty;
        string exlPath = string.Empty;
        // Any file already at this path is deleted first, so AppendText starts a new file instead
        // of adding to old content.
        exlPath = Server.MapPath(fileNameXls);
        if (File.Exists(exlPath))
        {
            File.Delete(exlPath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        if (txtFromDate.Text != "" && txtToDate.Text != "")
        {
            lblInfo = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
        }
        excelContent = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", lblHead, lblInfo, "", ds, true, true);
        StreamWriter Wsame = File.AppendText(exlPath);
        Wsame.WriteLine(excelContent);
        Wsame.Close();
        // IsExcel must be in session; when it is true, objGen.SaveAsExcel receives the path of the
        // written file.
        bool downLoadExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (downLoadExcel == true)
        {
            objGen.SaveAsExcel(exlPath);
        }
        // The encoded file name is opened in a named popup; the script uses one key, so it is
        // registered at most once per response.
        string strScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(fileNameXls) + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
        // Only mode '0' also refreshes the inline report view.
        if (strShowDashbordAs == "0")
        {
            lblDashBoard2.Text = excelContent;
            panelDashboard2.Visible = true;
        }
    }
}
