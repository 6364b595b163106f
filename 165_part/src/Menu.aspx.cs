/*
 * Renders a tile menu of the controls the logged-in user may access and, when a favourite report
 * is requested, runs and shows that report on the same page. Page_Load checks the session, reads
 * the tile size setting, may run the favourite named by the FavoriteId query string, then rebuilds
 * the tiles through CreateDynamicButton on every request so their Click handlers can fire. Tile
 * clicks go to DynamicButton_Click, which starts a script navigation, redirects to SubMenu.aspx,
 * or stores a company dashboard report id; favourite tiles reload this page with FavoriteId. The
 * report id, result DataSet, display mode and rendered HTML pass between requests in Session,
 * where btnGenerate_Click reruns the report for typed dates and btnExportToExcel_Click writes it
 * to a workbook or an HTML-based .xls file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
public partial class Menu : System.Web.UI.Page
{
    /// <summary>
    /// Connection shared by Page_Load, CreateDynamicButton and DynamicButton_Click. Each closes it
    /// when done, so no method can count on it being open on entry. DynamicButton_Click does not
    /// create it, so it relies on Page_Load, which runs before postback events, having assigned it.
    /// </summary>
    SqlConnection conn;
    SqlConnection con1;
    /// <summary>
    /// Parts of the DefaultTileSize setting split on commas. Index 0 sets the height of quick-link
    /// tiles and index 1 is parsed for every coloured tile, so the setting must hold at least two
    /// comma-separated integers.
    /// </summary>
    string[] strSize;
    /// <summary>
    /// Index of the date token found in a report's criteria, 0 to 8. Values 0 to 3, 5 and 6 pick
    /// the period getDatePeriodForTitle computes, 4 and 7 also set nDays, and 8 means no token
    /// matched.
    /// </summary>
    int selection;
    string lblParty;
    string lblItem;
    bool IsCriteriaEngine;
    static string prevPage = string.Empty;
    /// <summary>
    /// Receives the table being written to the sheet in exportToExcel.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Holds the favourite or company-dashboard row loaded by Page_Load or DynamicButton_Click. A
    /// new page instance per request means it starts empty each time.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Menu rows found by DynamicButton_Click for the clicked tile; Fill appends to it, so it is
    /// emptied before tiles are rebuilt.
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
    /// Report engine used by Page_Load and getDatePeriodForTitle. After processData the page reads
    /// DataGrid1, DataGrid2, rptTitle and colGrpTemp from it, and after each get* period method it
    /// reads the matching from/to properties.
    /// </summary>
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Period bounds set by getDatePeriodForTitle. They are fields, so a selection with no setting
    /// case reuses the previous tile's values in the same request, or empty strings on the first.
    /// </summary>
    string frmDt = "";
    string toDt = "";
    string strRecentId = "";
    string strFavoriteId = "";
    string strAreaId = "";
    string strLoginId = "";
    string isApplyPasswordPolicyOn = "0";
    string countOfMenu = "";
    /// <summary>
    /// Day count cut from the criteria text for selections 4 and 7 and passed to processData. It
    /// keeps its last value when later criteria have neither token.
    /// </summary>
    string nDays = "";
    /// <summary>
    /// Display mode from the favourite's SendMailAs column. "2" skips running the report, "0" runs
    /// it and renders the HTML grid, and any other value runs it without rendering. It is copied to
    /// Session for btnExportToExcel_Click.
    /// </summary>
    string strShowDashbordAs = string.Empty;
    /// <summary>
    /// Tiles per row wrapper in the default layout, replaced by the NoOfMenus setting when present.
    /// It also divides 12 for the Bootstrap column class, so the default 3 gives col-md-4.
    /// </summary>
    int intCntCloseDiv = 3;
    #region "taging"
    /// <summary>
    /// The connection and tile-size read run on every request, postbacks included. Only the
    /// favourite report depends on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // With no UserId in session the user has not logged in, so the browser goes to the login
        // page before any query runs.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        
        try
        {
            UserId = Session["LoginId"].ToString();

            // Navigation state kept in session is reset on each load. MainMenuURL goes back to its
            // placeholder, and the master menu and hierarchy are cleared.
            Session["MainMenuURL"] = "url";

            Session["MasterMenu"] = null;

            Session["MenuHierarchy"] = null;
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            if (conn.State == ConnectionState.Open)
            { conn.Close(); }
            conn.Open();
            SqlCommand cmd1 = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // ExecuteScalar returns null when the setting row is absent. ToString then throws, the
            // catch logs it, and no tiles are built for this request.
            defaultTileSize = cmd1.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');

            // The favourite report runs only on the first GET. On postbacks the report comes from
            // btnGenerate_Click and the session.
            if (!IsPostBack)
            {
                if (Request.QueryString["FavoriteId"] != null)
                {
                    strFavoriteId = Request.QueryString["FavoriteId"].ToString();
                }
                if (strFavoriteId != "")
                {
                    // MenuId is built from the favourite id padded to two digits when it is one or
                    // two digits long, so id 7 matches "05.07.00" and id 123 matches "05.123.00".
                    // Rows flagged selected=1 and company dashboards are excluded.
                    string sqlComFav = "select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and  CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and  CONTROLMASTER.Id = @FavoriteId and isnull(selected,0)!=1 ";

                    SqlCommand cmd = new SqlCommand(sqlComFav, conn);
                    cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    cmd.Parameters.AddWithValue("@FavoriteId", strFavoriteId);
                    cmd.CommandTimeout = 30;
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cmd;
                    if (conn.State == ConnectionState.Open)
                    { conn.Close(); }
                    conn.Open();
                    // Fill opens no connection of its own here because conn is already open. The
                    // rows are appended to dt1.
                    da.Fill(dt1);

                    // Rows[0] throws when the user cannot reach that favourite. The catch logs it,
                    // and the page then shows neither tiles nor report.
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();
                    strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();
                    Session["strShowDashbordAs"] = strShowDashbordAs;
                    if (IsCriteriaEngine == false)
                    {
                        // The first token found sets the selection, so the order of these tests
                        // matters when the criteria hold more than one token.
                        string strUrl = dt1.Rows[0]["Url"].ToString();
                        if (strUrl.Contains("{frmn}"))
                        { selection = 0; }
                        else if (strUrl.Contains("{fryr}"))
                        { selection = 1; }
                        else if (strUrl.Contains("{frpmn}"))
                        { selection = 2; }
                        else if (strUrl.Contains("{frpyr}"))
                        { selection = 3; }
                        else if (strUrl.Contains("{frndt"))
                        {
                            selection = 4;
                            // nDays is the text from ten characters past the start of ">={" up to
                            // the first "}" in the string. With ">={" at index 20 and "}" at 35,
                            // Substring(30, 5) takes characters 30 to 34.
                            int startindex = strUrl.IndexOf(">={", 0, strUrl.Length);
                            int endIndex = strUrl.IndexOf("}", 0, strUrl.Length);
                            nDays = strUrl.Substring(startindex + 10, endIndex - (startindex + 10));
                        }
                        else if (strUrl.Contains("{frwk}"))
                        { selection = 5; }
                        else if (strUrl.Contains("{frpwk}"))
                        { selection = 6; }
                        else if (strUrl.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                            // Takes the text after ")<=" up to "ORDER". With ")<=" at index 40 and
                            // "ORDER" at 50, Substring(43, 7) takes characters 43 to 49.
                            int startindex = strUrl.IndexOf(")<=", 0, strUrl.Length);
                            int endIndex = strUrl.IndexOf("ORDER", 0, strUrl.Length);
                            nDays = strUrl.Substring(startindex + 3, endIndex - (startindex + 3));
                        }
                        else
                        { selection = 8; }
                        // Mode "2" only shows the empty panel. Other modes run the report, and
                        // only mode "0" renders it below.
                        if (strShowDashbordAs != "2")
                        {
                            // The dates come from the two text boxes, which on a first GET hold
                            // whatever the markup gives them.
                            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
                            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                            Session["ErrorPosition"] = "After ProcessData Call";
                            DataSet ds = new DataSet();
                            // DataGrid2 is used when set. Otherwise the single table DataGrid1 is
                            // wrapped in a DataSet, so both paths give the export a DataSet.
                            if (clImport.DataGrid2 != null)
                            { ds = clImport.DataGrid2; }
                            else
                            {
                                DataTable dtGrid = clImport.DataGrid1;
                                ds = objGen.DataTableToDataSet(dtGrid);
                            }
                            // Kept for btnExportToExcel_Click, which exports its first table on a
                            // later postback.
                            Session["ds"] = ds;
                            Session["rptTitle"] = clImport.rptTitle;
                            string div = "";
                            string tableDetail = "";
                            string str = "";
                            string dtpRange = "";
                            // The engine's column grouping is handed to the exporter before it
                            // renders.
                            exp.colGroup = clImport.colGrpTemp;
                            if (ds != null && strShowDashbordAs == "0")
                            {
                                string file = Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                                string str1 = string.Empty;
                                string path = string.Empty;
                                path = Server.MapPath(file);
                                if (File.Exists(path))
                                    File.Delete(path);
                                StringWriter sw = new StringWriter();
                                HtmlTextWriter hw = new HtmlTextWriter(sw);
                                if (txtFromDate.Text != "" && txtToDate.Text != "")
                                {
                                    str = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                                }
                                // Export_Master_Excel returns markup as a string, which is shown
                                // in the label, not saved. The date line is added only when both
                                // date boxes hold text.
                                div = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", tableDetail + " " + str, dtpRange, "", ds, true, true);
                                panelDashboard2.Visible = true;
                                lblDashBoard2.Text = div;
                                lblPageHeader.Text = dt1.Rows[0]["Name"].ToString();
                            }
                        }
                        else
                        {
                            panelDashboard2.Visible = true;
                        }

        }
                    else
                    { Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_", false); }
                }
            }
            // Tiles are rebuilt on every request, postbacks included. Controls added in code must
            // exist again before postback events are raised, or the handlers attached to them
            // would not run for a clicked tile.
            CreateDynamicButton();
            if (strFavoriteId != "")
            {
                // While a favourite report is shown, the tile area is hidden.
                btnDiv.Visible = false;
            }
}
        catch (Exception ex)
        {
            // Any failure above is only logged. The page still renders with whatever was set
            // before the exception.
            exp.WriteToLog("Menu.aspx :Page_Load ", ex.ToString());
        }
        finally
        {
            // Runs after both success and failure, so the connection opened at the top is closed
            // either way.
            if (conn != null)
            { conn.Close(); }
        }
    }
    #endregion
    /// <summary>
    /// Builds one tile per accessible CONTROLMASTER row into btnDiv. Session flags choose the row
    /// set and layout, tested in this order: QuickLink, FavouriteLink, SettingLink, then the Main
    /// Menu children. Rows with an empty TILE_COLOR produce no tile.
    /// </summary>
    private void CreateDynamicButton()
    {

        try
        {
            Session["MainMenuURL"] = "url";
            // Clearing first lets the method run again in the same request, as btnGenerate_Click
            // and DynamicButton_Click do, without doubling the tiles.
            btnDiv.Controls.Clear();
            string strQuickLinkCheck = string.Empty;
            string strFavouriteLinkCheck = string.Empty;
            string strSettingLinkCheck = string.Empty;
            int settingsMainMenuID = 0;
            int mainMenuId = 0;
            // These are direct casts, so the session values must be strings or null. Null, or any
            // text other than "true" in any case, falls through to the next flag.
            strQuickLinkCheck = (string)Session["QuickLink"];
            strFavouriteLinkCheck = (string)Session["FavouriteLink"];
            strSettingLinkCheck = (string)Session["SettingLink"];

            if (conn != null)
            { conn.Close(); }
            // A fresh connection replaces the one Page_Load opened, and this method closes it in
            // its finally block.
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            string strQuery = string.Empty;
            if (conn.State == ConnectionState.Open)
            { conn.Close(); }
            conn.Open();
            if (!string.IsNullOrEmpty(strQuickLinkCheck) && strQuickLinkCheck.ToLower() == "true")
            {
                // Quick links are the user's rows marked IsFavoriteMenu that have a parent menu,
                // ordered by menu id.
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1  and IsFavoriteMenu='1'  and isnull(main_menu_id,'')<>'' order by menuid";
            }
            else if (!string.IsNullOrEmpty(strFavouriteLinkCheck) && strFavouriteLinkCheck.ToLower() == "true")
            {
                strQuery = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias,MenuDescription,MenuImage from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where CONTROLACCESSRIGHTS.UserId=@UserId and ";
                strQuery += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
                // Same MenuId matching as Page_Load, so favourite 7 pairs with control "05.07.00".
                // Only non-company favourites with Format other than '5' and Action 0 are listed.
                strQuery += "  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00'  ";
                strQuery += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' AND FAVOURITEREPORT.Format != '5' and FAVOURITEREPORT.Action = 0  and isnull(selected,0)!=1 ";
            }
            else if (!string.IsNullOrEmpty(strSettingLinkCheck) && strSettingLinkCheck.ToLower() == "true")
            {
                string strsettingsMainMenuID = "select id from CONTROLMASTER where name ='Settings'";
                SqlCommand cmdSettingsMenu = new SqlCommand(strsettingsMainMenuID, conn);
                // A CommandTimeout of 0 lets this lookup wait without limit.
                cmdSettingsMenu.CommandTimeout = 0;
                object objsettingsMenu = cmdSettingsMenu.ExecuteScalar();

                // When no row named Settings exists, settingsMainMenuID stays 0 and the query
                // below asks for rows whose main_menu_id is 0.
                if (objsettingsMenu != null && objsettingsMenu != DBNull.Value)
                { settingsMainMenuID = Convert.ToInt32(objsettingsMenu); }
                strQuery = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + settingsMainMenuID + " and cs.userid=@UserId order by menuid";
            }
            else
            {
                string strMainMenu = "select id from CONTROLMASTER where name ='Main Menu'";
                SqlCommand cmdMainMenu = new SqlCommand(strMainMenu, conn);
                cmdMainMenu.CommandTimeout = 0;
                object objMainMenu = cmdMainMenu.ExecuteScalar();
                // As for Settings, an absent "Main Menu" row leaves mainMenuId at 0.
                if (objMainMenu != null && objMainMenu != DBNull.Value)
                { mainMenuId = Convert.ToInt32(objMainMenu); }
                strQuery = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + mainMenuId + " and cs.userid=@UserId order by menuid";
            }
            SqlCommand cmd = new SqlCommand(strQuery, conn);
            // The UserId parameter is bound for whichever of the four query texts was chosen.
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            DataTable dt = new DataTable();
            da.Fill(dt);

            string strMainMenuCount = "select name from settings where id='NoOfMenus'";
            cmd = new SqlCommand(strMainMenuCount, conn);
            cmd.CommandTimeout = 0;
            // NoOfMenus is optional. A non-numeric value makes Convert.ToInt32 throw, and the
            // catch logs it before any tile is built.
            object objMenuCount = cmd.ExecuteScalar();
            if (objMenuCount != null && objMenuCount != DBNull.Value)
            {
                countOfMenu = objMenuCount.ToString();
                intCntCloseDiv = Convert.ToInt32(countOfMenu);
            }

            // cnt counts tiles placed in the current row wrapper of the default layout. intCount
            // is a running total kept per tile.
            int cnt = 0;
            int intCount = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string lblID = string.Empty;
                string b = dt.Rows[i]["Id"].ToString();
                string tileColor = dt.Rows[i]["TILE_COLOR"].ToString();
                string mainMenu = dt.Rows[i]["Main_Menu_Id"].ToString();
                string strMenuDescr = dt.Rows[i]["MenuDescription"].ToString();
                string strImagePath = dt.Rows[i]["MenuImage"].ToString();
                // TILE_COLOR holds "r,g,b". For example "33,150,243" becomes Color.FromArgb(33,
                // 150, 243) for quick links and CSS rgb(33,150,243) in the default layout.
                string[] str = tileColor.Split(',');
                if (tileColor != "")
                {
                    System.Web.UI.WebControls.Button btnmenu = new System.Web.UI.WebControls.Button();
                    // Rows with no parent get a "Btn-" ID and child rows get "MenuBtn-".
                    // DynamicButton_Click later tests the ID for "Menu" to pick its query and
                    // takes the id after the first '-'.
                    if (mainMenu == "0" || mainMenu == "")
                    {
                        btnmenu.ID = "Btn-" + b.ToString();
                        lblID = "Btn-" + b.ToString();
                    }
                    else
                    {
                        btnmenu.ID = "MenuBtn-" + b.ToString();
                        lblID = "MenuBtn-" + b.ToString();
                    }

            
                    btnmenu.CssClass = "TileButton";
                    btnmenu.Style.Add("white-space", "normal");
                    btnmenu.Style.Add("word-break", " keep-all");
                    btnmenu.Style.Add("background-color", "transparent");
                    btnmenu.Style.Add("text-align", "left");
                    btnmenu.Style.Add("color", "black");
                    btnmenu.Style.Add("font-weight", "bold");
                    btnmenu.ToolTip = dt.Rows[i]["Name"].ToString();

                    btnmenu.Attributes.Add("float", "right");
                    btnmenu.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");
                    if (!string.IsNullOrEmpty(strQuickLinkCheck) && strQuickLinkCheck.ToLower() == "true")
                    {
                        btnmenu.Text = dt.Rows[i]["Alias"].ToString();
                        // Quick-link tiles are strSize[0] pixels high and fill their col-md-3
                        // wrapper.
                        btnmenu.Height = int.Parse(strSize[0]);
                        btnmenu.Style.Add("width", "100%");
                        // int.Parse needs three numeric parts. Fewer parts or a non-number throws,
                        // the catch logs it, and the remaining rows get no tile.
                        btnmenu.BackColor = Color.FromArgb(int.Parse(str[0]), int.Parse(str[1]), int.Parse(str[2]));
                        btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-3\" style=\" margin-top: 20px;    margin-bottom: 2px;     height: 105px;    width: 315px;    padding: 10px;    margin: 10px; border-radius: 10px;\">"));
                        btnDiv.Controls.Add(btnmenu);
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        btnmenu.Click += new EventHandler(DynamicButton_Click);
                    }

                    else if (!string.IsNullOrEmpty(strFavouriteLinkCheck) && strFavouriteLinkCheck.ToLower() == "true")
                    {
                        // The same token order as in Page_Load sets selection and nDays for this
                        // row, which then drive the period shown in the title.
                        string strGoTo = dt.Rows[i]["URL"].ToString();
                        if (strGoTo.Contains("{frmn}"))
                        { selection = 0; }
                        else if (strGoTo.Contains("{fryr}"))
                        { selection = 1; }
                        else if (strGoTo.Contains("{frpmn}"))
                        { selection = 2; }
                        else if (strGoTo.Contains("{frpyr}"))
                        { selection = 3; }
                        else if (strGoTo.Contains("{frndt"))
                        {
                            selection = 4;
                            int startindex = strGoTo.IndexOf(">={", 0, strGoTo.Length);
                            int endIndex = strGoTo.IndexOf("}", 0, strGoTo.Length);
                            nDays = strGoTo.Substring(startindex + 10, endIndex - (startindex + 10));
                        }
                        else if (strGoTo.Contains("{frwk}"))
                        { selection = 5; }
                        else if (strGoTo.Contains("{frpwk}"))
                        { selection = 6; }
                        else if (strGoTo.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                            int startindex = strGoTo.IndexOf(")<=", 0, strGoTo.Length);
                            int endIndex = strGoTo.IndexOf("ORDER", 0, strGoTo.Length);
                            // Here the cut starts four characters after ")<=". With ")<=" at index
                            // 40 and "ORDER" at 50, Substring(44, 6) is taken.
                            nDays = strGoTo.Substring(startindex + 4, endIndex - (startindex + 4));
                        }
                        else
                        { selection = 8; }

                        // Only criteria containing a brace get a period suffix, built as "Name For
                        // <from> To <to>" from getDatePeriodForTitle.
                        if (dt.Rows[i]["URL"].ToString().Contains("{"))
                        {
                            btnmenu.Text = dt.Rows[i]["Name"].ToString() + " For " + getDatePeriodForTitle(selection);
                        }
                        else
                        {
                            btnmenu.Text = dt.Rows[i]["Name"].ToString();
                        }
                        btnmenu.Style.Add("background-color", "#2196f32e");
                        btnmenu.Style.Add("Width", "60%");
                        btnmenu.Style.Add("Height", "auto");
                        btnmenu.Style.Add("text-align", "left");
                        btnmenu.Style.Add("white-space", "normal");
                        btnmenu.Style.Add("font-size", "13px");

                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\" style=\" margin-top: 20px;    margin-bottom: 2px;   height: 105px;    width: 315px;    padding: 10px;    margin: 10px;border-radius: 10px;\"><div class=\"col-md-1\"></div>"));
                        btnDiv.Controls.Add(btnmenu);
                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-8\" ></div></div>"));
                        // Favourite tiles go to DynamicFavLnkButton_Click, which reloads the page
                        // for that favourite instead of running the menu lookup.
                        btnmenu.Click += new EventHandler(DynamicFavLnkButton_Click);
                    }
                    else
                    {
                        btnmenu.Text = dt.Rows[i]["Alias"].ToString();
                        btnmenu.Style.Add("background-color", "#f3f3fb36");
                        // Alias, ID and colour are HTML-encoded because they are joined into raw
                        // markup attributes below.
                        string strAliasHtml = HttpUtility.HtmlEncode(dt.Rows[i]["Alias"].ToString());
                        string strLblIdHtml = HttpUtility.HtmlEncode(lblID);
                        string strTileColorHtml = HttpUtility.HtmlEncode(tileColor);

                        // Menu Image Implmentation Start

                        if (!string.IsNullOrEmpty(strImagePath))
                        {
                            // The first tile of each group opens a full-width row wrapper, which
                            // the check after the button closes.
                            if (cnt == 0)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                            }
                            // For a positive intCntCloseDiv, cnt is reset whenever it reaches that
                            // value, so this test passes and every tile gets its wrapper.
                            if (cnt >= 0 && cnt <= intCntCloseDiv)
                            {
                                // Column width is 12 / intCntCloseDiv with integer division: 3
                                // gives col-md-4, 4 gives col-md-3, 5 gives col-md-2, and 0 throws
                                // and ends the loop in the catch. The image's onclick passes the
                                // tile's lblID and alias to imageClick.
                                btnDiv.Controls.Add(new LiteralControl("<div id=\"btnDiv_" + strLblIdHtml + "_" + strAliasHtml + "\" class=\"col-md-" + 12 / intCntCloseDiv + " zoom \" style=\" margin-top: 20px;margin-bottom: 2px;height: 105px;width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + strTileColorHtml + ")\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + HttpUtility.HtmlEncode(strImagePath) + "\"  id=\"" + strLblIdHtml + "\" name=\"" + strAliasHtml + "\" title=\"" + strAliasHtml + "\"  style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                                cnt++;
                            }
                        }
                        else
                        {
                            if (cnt == 0)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                            }
                            if (cnt >= 0 && cnt <= intCntCloseDiv)
                            {
                                // Rows without a MenuImage use the default theme image. The markup
                                // is otherwise the same as the branch above.
                                btnDiv.Controls.Add(new LiteralControl("<div  id=\"btnDiv_" + strLblIdHtml + "_" + strAliasHtml + "\" class=\"col-md-" + 12 / intCntCloseDiv + " zoom \" style=\" margin-top: 20px;margin-bottom: 2px;height: 105px; width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + strTileColorHtml + ")\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + strLblIdHtml + "\" name=\"" + strAliasHtml + "\" title=\"" + strAliasHtml + "\" style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));

                                cnt++;
                            }
                        }
                        btnDiv.Controls.Add(btnmenu);
                        // Closes the row and col-md-8 divs around the button, adds the encoded
                        // description beneath it, then closes the inner col-md-12 and the tile
                        // div.
                        btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + HttpUtility.HtmlEncode(strMenuDescr) + " </span></div></div></div></div>"));
                        // Once intCntCloseDiv tiles are placed, the row wrapper is closed and cnt
                        // reset, so with 3 the tiles go into groups of three.
                        if (intCntCloseDiv == cnt)
                        {
                            btnDiv.Controls.Add(new LiteralControl("</div>"));
                            cnt = 0;
                        }
                        // Menu Image Implmentation End

                        btnmenu.Click += new EventHandler(DynamicButton_Click);
                    }

                    intCount = intCount + int.Parse(strSize[1]) + 20;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Menu.aspx :CreateDynamicButton ", ex.ToString());
        }
        finally
        {
            if (conn != null)
            { conn.Close(); }
        }
    }
    /// <summary>
    /// Handles a tile click. It takes the numeric part of the tile ID, loads the matching menu
    /// rows, and either navigates to the row's Url, opens SubMenu.aspx, or, when no row matches,
    /// falls back to a company dashboard favourite.
    /// </summary>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        try
        {
            // sender is a Button for the tile buttons. Otherwise the ID and title come from the
            // hidden fields, which carry the same "Btn-"/"MenuBtn-" id and alias form the tile
            // images use.
            System.Web.UI.WebControls.Button control = sender as System.Web.UI.WebControls.Button;
            string title = string.Empty; string dId = String.Empty;
            string strId = String.Empty; ;

            if (control != null)
            {
                dId = control.ID.ToString();
                strId = control.ID.ToString();
                // For an ID such as "MenuBtn-12.000" this gives "12": the text after the first '-'
                // is "12.000", and Remove drops everything from the '.'. An ID without a '.' makes
                // IndexOf return -1 and Remove throw, which the catch logs.
                strId = control.ID.ToString().Substring(control.ID.ToString().IndexOf('-') + 1);
                strId = strId.Remove(strId.IndexOf("."));
                title = control.Text;
            }
            else
            {
                dId = hdnMenuImageId.Value.ToString();
                strId = hdnMenuImageId.Value.ToString();
                title = hdnMenuImageName.Value.ToString();
                if (strId.Length > 0)
                {
                    strId = strId.ToString().Substring(strId.ToString().IndexOf('-') + 1);
                    strId = strId.Remove(strId.IndexOf("."));
                }
            }
            Session["btnId"] = strId;
            string strGrid = "";
            // An ID containing "Menu" looks up that control by its Id. Other IDs list its child
            // rows with an empty Url. The union adds a fixed row, so the child query always
            // returns a row and the fallback below runs only for IDs containing "Menu".
            if (dId.ToString().Contains("Menu"))
            {
                strGrid = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @Id and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1 order by MenuId ";
            }
            else
            {
                strGrid = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @MainMenuId and CONTROLACCESSRIGHTS.UserId=@UserId  and isnull(selected,0)!=1 and (Url is NULL or Url = '')  union select '0.000','NULL Entry Mst','0',NULL,'00.00','','1','','',''  order by MenuId ";
            }
            SqlCommand cmd = new SqlCommand(strGrid, conn);
            // @Id adds ".000" back, so "12" matches Id "12.000". @MainMenuId uses the bare "12".
            cmd.Parameters.AddWithValue("@Id", strId + ".000");
            cmd.Parameters.AddWithValue("@MainMenuId", strId);
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            if (conn.State == ConnectionState.Open)
            { conn.Close(); }
            conn.Open();

            da.Fill(dt2);
            SqlCommand cmd2 = null;
            if (dt2.Rows.Count == 0)
            {
                // Same lookup as the favourite query in Page_Load but for company dashboards, and
                // the id is always cut to two digits, so favourite 7 pairs with "05.07.00".
                strGrid = "select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, " +
                "Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId" +
                " and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00' and" +
                " FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and  CONTROLMASTER.Id = @Id  and isnull(selected,0)!=1 ";
                cmd2 = new SqlCommand(strGrid, conn);
                cmd2.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                cmd2.Parameters.AddWithValue("@Id", strId + ".000");
                cmd2.CommandTimeout = 30;
                SqlDataAdapter da2 = new SqlDataAdapter();
                da2.SelectCommand = cmd2;
                if (conn.State == ConnectionState.Open)
                { conn.Close(); }
                conn.Open();
                da2.Fill(dt1);

                // Rows[0] throws when no company dashboard matches either, and the catch logs it.
                // On success only the report id is kept, which btnGenerate_Click later reads from
                // session.
                Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();

                // selection and nDays are set in the fields for the rest of this request by the
                // same token order as elsewhere.
                string strGoTo = dt1.Rows[0]["Url"].ToString();
                if (strGoTo.Contains("{frmn}"))
                { selection = 0; }
                else if (strGoTo.Contains("{fryr}"))
                { selection = 1; }
                else if (strGoTo.Contains("{frpmn}"))
                { selection = 2; }
                else if (strGoTo.Contains("{frpyr}"))
                { selection = 3; }
                else if (strGoTo.Contains("{frndt"))
                {
                    selection = 4;
                    int startindex = strGoTo.IndexOf(">={", 0, strGoTo.Length);
                    int endIndex = strGoTo.IndexOf("}", 0, strGoTo.Length);
                    nDays = strGoTo.Substring(startindex + 10, endIndex - (startindex + 10));
                }
                else if (strGoTo.Contains("{frwk}"))
                { selection = 5; }
                else if (strGoTo.Contains("{frpwk}"))
                { selection = 6; }
                else if (strGoTo.Contains("day(voucherdate)"))
                {
                    selection = 7;
                    int startindex = strGoTo.IndexOf(")<=", 0, strGoTo.Length);
                    int endIndex = strGoTo.IndexOf("ORDER", 0, strGoTo.Length);
                    nDays = strGoTo.Substring(startindex + 4, endIndex - (startindex + 4));
                }
                else
                { selection = 8; }

                // The tables are emptied and the tiles rebuilt in place, so the page stays on the
                // menu with the dashboard id in session.
                dt1.Rows.Clear();
                dt2.Rows.Clear();
                CreateDynamicButton();
            }
            else
            {
                string c = "";
                c = dt2.Rows[0]["Url"].ToString();
                // Rows pointing at QueryExecuter.aspx set a session flag that is read elsewhere.
                if (c.ToUpper() == "QUERYEXECUTER.ASPX")
                {
                    Session["PageAccessDenied"] = true;
                }
                lblPageHeader.Text = dt2.Rows[0]["Name"].ToString();
                // MainMenuURL, reset to "url" by every Page_Load, now holds the clicked id.
                Session["MainMenuURL"] = strId;
                if (!string.IsNullOrEmpty(c.Trim()))
                {
                    // JavaScriptStringEncode escapes quotes and backslashes, so the Url fits
                    // inside the single-quoted argument of the client go() call.
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(c) + "');", true);
                }
                else
                {
                    // Rows with no Url open the submenu with the id, title and parent id
                    // URL-encoded. endResponse is false, so the code below still runs and closes
                    // the connection.
                    Response.Redirect("SubMenu.aspx?MenuId=" + HttpUtility.UrlEncode(strId) + "&Menu=" + HttpUtility.UrlEncode(title) + "&MainMenuId=" + HttpUtility.UrlEncode(dt2.Rows[0]["Main_Menu_Id"].ToString()) + "", false);
                }
            }

            if (conn.State == ConnectionState.Open)
            { conn.Close(); }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("Menu.aspx :DynamicButton ", ex.ToString());
        }
    }
    /// <summary>
    /// Maps a selection index to a "from To to" string using clImport's period methods. Cases 4, 7,
    /// 8 and any other value change nothing, so they return whatever frmDt and toDt already hold,
    /// which is " To " when both are empty.
    /// </summary>
    public string getDatePeriodForTitle(int selectOption)
    {
        int selection = selectOption;
        switch (selection)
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
    /// Reloads this page for the clicked favourite. The text after the first '-' of the button ID
    /// goes into FavoriteId, which Page_Load matches against CONTROLMASTER.Id on the new GET.
    /// Although private, the handler runs because CreateDynamicButton attaches it in code.
    /// </summary>
    private void DynamicFavLnkButton_Click(object sender, EventArgs e)
    {
        System.Web.UI.WebControls.Button control = sender as System.Web.UI.WebControls.Button;
        string strId = control.ID.ToString();
        strId = control.ID.ToString().Substring(control.ID.ToString().IndexOf('-') + 1);
        string strMoreLink = "Menu.aspx?CustID=0&RecentId=&FavoriteId=" + strId;
        Response.Redirect(strMoreLink);
    }

    /// <summary>
    /// Reruns the session's dashboard report for the typed dates, shows it, and rebuilds the tiles.
    /// It needs Session["dashboardReport"] set by Page_Load or DynamicButton_Click; when absent,
    /// ToString on null throws and this handler has no catch.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        dashboard = Session["dashboardReport"].ToString();
        CLImport.TestMailImport testMail = new CLImport.TestMailImport();
        bool fromdate = true;
        bool todate = true;
        // The length picks the pattern. A two-digit day, three-letter month and four-digit year
        // with two dashes is 2+1+3+1+4 = 11 characters; a one-digit day gives 10 and uses
        // "d-MMM-yyyy".
        if (txtFromDate.Text.Length == 11)
        {
            fromdate = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            fromdate = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }
        if (txtToDate.Text.Length == 11)
        {
            todate = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            todate = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }

        // When either date fails validation, no report runs and the panel keeps its previous
        // state, but the tiles are still rebuilt.
        if (fromdate)
        {
            if (todate)
            {
                if (strRecentId != "")
                {
                    // Selection 8 is the no-token case, passed with an empty nDays so the report
                    // uses the typed dates.
                    testMail.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                else
                {
                    testMail.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                testMail.pubReportId = dashboard;
                Session["ErrorPosition"] = "After ProcessData Call";
                DataSet ds = new DataSet();
                if (testMail.DataGrid2 != null)
                { ds = testMail.DataGrid2; }
                else
                {
                    DataTable dtGrid = testMail.DataGrid1;
                    ds = objGen.DataTableToDataSet(dtGrid);
                }
                Session["ds"] = ds;
                string div = "";
                string tableDetail = "";
                string str = "";
                string dtpRange = "";
                exp.colGroup = testMail.colGrpTemp;
                // There are three outcomes: a rendered grid, a "No Data Exist" notice when the
                // DataSet has no tables, or an error notice when there is no DataSet at all.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        string file = Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        string str1 = string.Empty;
                        string path = string.Empty;
                        path = Server.MapPath(file);
                        if (File.Exists(path))
                            File.Delete(path);
                        StringWriter sw = new StringWriter();
                        HtmlTextWriter hw = new HtmlTextWriter(sw);
                        if (txtFromDate.Text != "" && txtToDate.Text != "")
                        {
                            str = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                        }
                        div = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", tableDetail + " " + str, dtpRange, "", ds, true, true);

                        // The rendered HTML is also kept in session so btnExportToExcel_Click can
                        // put it back on the page after a workbook export.
                        lblDashBoard2.Text = div;
                        panelDashboard2.Visible = true;
                        Session["bindDataTable"] = div;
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
        // The tiles are recreated after the report so the menu stays on the page for this
        // postback.
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();

    }


    /// <summary>
    /// Exports Session["ds"] in one of two ways chosen by Session["IsExcel"]: a workbook built
    /// through Excel interop in ~/ManualExcelsheet, or the Export_Master_Excel markup written to an
    /// .xls file beside the page and opened in a popup.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)Session["ds"];
        strShowDashbordAs = (string)Session["strShowDashbordAs"];
        // Session["IsExcel"] must hold a boolean string such as "True". An absent entry throws on
        // ToString, and other text makes Convert.ToBoolean throw.
        if (Convert.ToBoolean(Session["IsExcel"].ToString()))
        {
            string filepath = string.Empty;
            string stDateMsg = "";
            GenClass objgen = new GenClass();
            string strexcelExtension = string.Empty;
            // The file extension comes from the FileExtension setting, read through the
            // ConnectionString key, not the SqlConnectionString key used elsewhere.
            strexcelExtension = objgen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            string reportTitle = (string)Session["rptTitle"];
            string fileName = (string)Session["UserName"] + "_" + "Dashboard" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strexcelExtension + "";
            // filepath is the disk location exportToExcel saves to. path is the same file as a URL
            // relative to this page, used for the popup.
            string filepath1 = Server.MapPath(@"~/ManualExcelsheet");
            filepath = Path.Combine(filepath1, fileName);
            if (File.Exists(filepath))
                File.Delete(filepath);
            String path = "ManualExcelsheet" + "/" + fileName;
            if (txtFromDate.Text != "" && txtToDate.Text != "")
            {
                stDateMsg = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
            }
            // Only the first table of the stored DataSet is exported.
            exportToExcel(ds.Tables[0], filepath, path, (string)Session["CompName"], "Dashboard", stDateMsg);
            // Restores the HTML grid kept by btnGenerate_Click, then clears it, so it is used
            // once.
            if (Session["bindDataTable"] != null)
            {
                lblDashBoard2.Text = Session["bindDataTable"].ToString();
            }
            panelDashboard2.Visible = true;
            Session["bindDataTable"] = null;
        }
        else
        {
            strShowDashbordAs = (string)Session["strShowDashbordAs"];
            Export exportToExcel = new Export();
            string stDateMsg = "";
            string div = "";
            string reportTitle = (string)Session["rptTitle"];
            string file = Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string str1 = string.Empty;
            string path = string.Empty;
            path = Server.MapPath(file);
            if (File.Exists(path))
                File.Delete(path);
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            if (txtFromDate.Text != "" && txtToDate.Text != "")
            {
                stDateMsg = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
            }
            div = exportToExcel.Export_Master_Excel((string)Session["CompName"], "Dashboard", reportTitle, stDateMsg, "", ds, true, true);
            StreamWriter sw1;
            // AppendText creates the file when absent. Any earlier file of that name was just
            // deleted, so it holds only this markup.
            sw1 = File.AppendText(path);
            sw1.WriteLine(div);
            sw1.Close();
            if (Convert.ToBoolean(Session["IsExcel"].ToString()))
            {
                objGen.SaveAsExcel(path);
            }
            // The popup opens the written file by its name relative to this page.
            string pathToHeaderText = @"<script language=JavaScript>window.open('" + file + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // A startup script is registered once per key, so only the first registration in a
            // response adds the popup.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", pathToHeaderText);
            }
            // In mode "0" the same markup is also shown on the page.
            if (strShowDashbordAs == "0")
            {
                lblDashBoard2.Text = div;
                panelDashboard2.Visible = true;
            }

        }
    }

    /// <summary>
    /// Builds a worksheet with a five-line title block, a header row at row 8 and the table's
    /// values below it, then saves the workbook to filePath and registers a popup for fileName. The
    /// finally block saves and quits Excel even when filling fails, so the file holds whatever was
    /// written.
    /// </summary>
    protected void exportToExcel(DataTable impData, String filePath, String fileName, String CName, String reportTitle, String dateExcel)
    {
        Excel.Application excel = new Excel.Application();
        Excel.Workbook wb = excel.Workbooks.Add(System.Reflection.Missing.Value);
        exp.WriteToLog("", "Excel created successfully");
        Excel.Worksheet ws = null;
        Excel.Range oRng = null;
        Excel.Range oRng1 = null;
        Excel.Range oRng2 = null;
        Excel.Range oRng3 = null;
        Excel.Range oRng4 = null;
        object misValue = System.Reflection.Missing.Value;
        if (ws != null)
        {
            ws = (Excel.Worksheet)wb.Worksheets.Add(System.Type.Missing, ws, System.Type.Missing, System.Type.Missing);
        }
        else
        {
            ws = (Excel.Worksheet)wb.ActiveSheet;
            // The active sheet of the new workbook is renamed after the session user.
            ws.Name = (string)Session["UserName"] + "_DashBord";
        }
        try
        {
            dt = impData;

            // Five title lines: an empty first line, the company, the report title, the generation
            // time and the date-period text.
            string[] descDetails = { "", "Company Name : " + CName,
                                          reportTitle,
                                          "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"),
                                           dateExcel
                                        };
            // The array has one extra row because data starts at index 1, leaving row 0 empty.
            // That empty row lands on sheet row 8, where the header is written afterwards.
            string[,] Detail = new string[dt.Rows.Count + 1, dt.Columns.Count];
            int rIndex = 1;
            int c0 = 0;
            string str; string Cell1; string str1;
            int j = 0;
            int k = 0;

            int dataTempRow = 1;

            string[,] rangeArray;
            string[,] rangeArrayTrans;

            // Sheet row of the column headers. The title block fills rows 1 to 5.
            int rangeEndRow = 8;

            int rowCount, colCount, colCount1;
            rowCount = dt.Rows.Count;
            colCount = dt.Columns.Count;
            colCount1 = dt.Columns.Count;
            int y = 0;
            int x = 0;
            rangeArray = new string[descDetails.Length + 1, 1];
            // Only row 0 of this eight-row array is filled, with the column names, because c0
            // stays 0.
            rangeArrayTrans = new string[rangeEndRow, dt.Columns.Count];




            foreach (string s in descDetails)
            {
                str = s;
                rangeArray[y, x] = str;
                y++;
                // Each title line is merged across as many columns as the table has and centred. y
                // is incremented first, so the lines go to rows 1 to 5.
                ws.get_Range("A" + y, ws.get_Range(ws.Cells[y, 1], ws.Cells[y, dt.Columns.Count])).Merge(true);
                ws.get_Range("A" + y, ws.get_Range(ws.Cells[y, 1], ws.Cells[y, dt.Columns.Count])).HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                ws.get_Range("A" + y, ws.get_Range(ws.Cells[y, 1], ws.Cells[y, dt.Columns.Count])).Value2 = str;
            }

            // Rows 1 to 6 across the table's width get an aqua font.
            ws.get_Range("A1", ws.get_Range(ws.Cells[1, 1], ws.Cells[6, dt.Columns.Count])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Aqua);
            //FORMAT SETTINGS FOR DETAIL GRID START
            foreach (DataRow row in dt.Rows)
            {
                k = 0;
                j = 0;
                dataTempRow++;
                foreach (DataColumn col in dt.Columns)
                {
                    // Column names are rewritten into the same row of rangeArrayTrans for every
                    // data row, while that row's values go into Detail at index rIndex.
                    Cell1 = dt.Columns[k].ColumnName;
                    rangeArrayTrans[c0, k] = Cell1.ToString();
                    k++;
                    str1 = row[col].ToString();
                    Detail[rIndex, j] = str1.ToString();
                    j++;
                }
                rIndex++;
            }


            // The range spanning cell (9,1) and cells (8,8) to (8+rowCount, n) starts at row 8 and
            // ends at row 8+rowCount, matching the rowCount+1 rows of Detail. For 3 data rows:
            // rows 8 to 11, with Detail's empty row 0 on row 8 and data on rows 9 to 11.
            oRng1 = ws.get_Range(ws.Cells[rangeEndRow + 1, 1], ws.Cells[rangeEndRow + 1, 1]);
            oRng3 = ws.get_Range(ws.Cells[rangeEndRow, 8], ws.Cells[rangeEndRow + rowCount, dt.Columns.Count]);
            oRng = ws.get_Range(oRng1, oRng3);
            oRng.Value2 = Detail;
            oRng.EntireColumn.AutoFit();
            //FORMAT SETTINGS FOR DETAIL GRID END

            //FORMAT SETTINGS FOR DETAIL HEADER GRID START
            oRng1 = ws.get_Range(ws.Cells[rangeEndRow, 1], ws.Cells[rangeEndRow, 1]);
            // The header range is row 8 from column 1 to the table's column count. The eight-row
            // array is written into this single row, so only its first row, the column names,
            // appears. It runs after the data step, so it replaces the empty row left there.
            oRng2 = ws.get_Range(ws.Cells[rangeEndRow, 1], ws.Cells[rangeEndRow, rangeArrayTrans.GetUpperBound(1) + 1]);
            oRng = ws.Range[oRng1, oRng2];
            // The header row gets a sky-blue fill.
            oRng.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.SkyBlue);

            oRng.Value2 = rangeArrayTrans;
            oRng.EntireColumn.AutoFit();

            //FORMAT SETTINGS FOR DETAIL HEADER GRID END
            ws.Activate();
            // The popup opens fileName, the relative URL of the workbook, once the response
            // reaches the browser.
            string pathToHeaderText = @"<script language=JavaScript>window.open('" + fileName + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", pathToHeaderText);
            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            // Only the exception message is logged. The finally block still saves and closes.
            exp.WriteToLog("Exception ----  ", ex.Message);
        }
        finally
        {
            excel.CommandBars["Insert"].Enabled = false;
            excel.CommandBars["Ply"].Enabled = false;

            // Close(true, filePath) saves the workbook to filePath. Then all workbooks are closed
            // and Excel is asked to quit.
            wb.Close(true, filePath);
            excel.Workbooks.Close();
            excel.Quit();
        }
    }
}
