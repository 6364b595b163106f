/*
 * Serves a tile menu page for the logged-in user and, when a favourite report is requested, runs
 * that report and shows its output. Page_Load checks the session and reads the tile size setting.
 * On a first load with a FavoriteId in the query string it processes that favourite, and on every
 * load it calls CreateDynamicButton, which queries the CONTROLMASTER rows the user has rights to
 * and builds one button per row inside btnDiv. Clicks on those buttons reach DynamicButton_Click
 * or DynamicFavLnkButton_Click, which open a page or submenu or reload this page for a favourite.
 * btnGenerate_Click and btnExportToExcel_Click rerun or export the current report from session
 * values that earlier requests stored, such as dashboardReport, ds, rptTitle and
 * strShowDashbordAs, while the fields selection and nDays carry the date range decoded from a
 * report's criteria text between methods.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.IO;
using CLImport;
using System.Drawing;
using System.Web.UI.WebControls.Expressions;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
public class Menu : System.Web.UI.Page
{
    /// <summary>
    /// The protected control fields are bound by ASP.NET to the server controls that have the same
    /// IDs, so an ID changed on one side must be changed on the other.
    /// </summary>
    protected Label lblPageHeader;
    protected HtmlGenericControl btnDiv;
    protected AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager;
    protected Label lblFromDate;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender4;
    protected Button btnGenerate;
    protected Button btnExportToExcel;
    protected Label lblDashBoard2;
    protected Panel panelDashboard2;
    protected HtmlIframe ifurlMenu;
    protected HtmlGenericControl divPanelDashboard2;
    protected ImageButton btn_MenuImage;
    protected HtmlInputHidden hdnMenuImageId;
    protected HtmlInputHidden hdnMenuImageName;
    /// <summary>
    /// dt1 and dt2 live for one request and are filled by the favourite and menu lookups;
    /// DataAdapter.Fill adds rows to an existing table, so the handlers clear both before
    /// CreateDynamicButton runs again in the same request.
    /// </summary>
    DataTable dt = new DataTable();
    DataTable dt1 = new DataTable();
    DataTable dt2 = new DataTable();
    DataSet ds = new DataSet();

    string dashboard = "";

    SqlConnection conn;
    SqlConnection con1;
    GenClass objGen = new GenClass();
    string UserId = "";

    Report Move = new Report();
    Export exp = new Export();
    /// <summary>
    /// Holds the parts of the comma-separated DefaultTileSize setting: index 0 is the quick-link
    /// button height and index 1 is added to a running offset for each tile, and each must parse as
    /// an integer when it is used.
    /// </summary>
    string[] strSize;
    string defaultTileSize = "";
    /// <summary>
    /// selection holds the date-range code 0 to 8 decoded from a report's criteria text and is
    /// passed to processData and getDatePeriodForTitle; clImport is the report engine instance
    /// shared by Page_Load and getDatePeriodForTitle.
    /// </summary>
    int selection; string lblParty; string lblItem; bool IsCriteriaEngine; CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    /// <summary>
    /// Set by getDatePeriodForTitle and kept between its calls in one request, so the options that
    /// do not set them reuse the earlier values.
    /// </summary>
    string frmDt = ""; string toDt = "";
    /// <summary>
    /// Runs on every request, postbacks included. The favourite branch runs only on a first load,
    /// but CreateDynamicButton runs every time, because dynamically created buttons must exist
    /// again on a postback for their Click handlers to fire.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // user not loggedIn, return to login page
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        try
        {
            // Only UserId is checked above; if LoginId is missing, this ToString throws into the
            // catch, and no tiles are built for this request.
            UserId = Session["LoginId"].ToString();
            // Resets the navigation keys on each load of this page; DynamicButton_Click later
            // overwrites MainMenuURL with the clicked id.
            Session["MainMenuURL"] = "url";
            Session["MasterMenu"] = null;
            Session["MenuHierarchy"] = null;
            // This connection stays open through the favourite branch; CreateDynamicButton closes
            // it and opens its own, and the click handlers reopen it later in the request.
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            SqlCommand cmd = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // ExecuteScalar returns null when no settings row exists, and ToString then throws
            // into the catch, so CreateDynamicButton is not reached. A value such as "80,120"
            // splits into {"80","120"}.
            defaultTileSize = cmd.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');

            if (!IsPostBack)// newly added no refresh if selected any button
            {
                // strFavoriteId is read from the query string only on a first load, so after any
                // postback it is empty and the tile area shows again.
                if (Request.QueryString["FavoriteId"] != null)
                {
                    strFavoriteId = Request.QueryString["FavoriteId"].ToString();
                }
                if (strFavoriteId != "")
                {
                    // Finds the user's favourite report whose control row is @FavoriteId and is
                    // not a company dashboard. The MenuId match rebuilds a code from the favourite
                    // id: one- or two-digit ids are zero padded, so id 7 gives '05.07.00', while
                    // id 123 gives '05.123.00'.
                    SqlCommand cmd11 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, " +
                        "Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, " +
                        "FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                        " and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then " +
                        "cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' " +
                        " and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId " +
                        "and iscompanyDashboard='false' and  CONTROLMASTER.Id = @FavoriteId and isnull(selected,0)!=1 ", conn);
                    cmd11.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                    cmd11.Parameters.AddWithValue("@FavoriteId", strFavoriteId);
                    cmd11.CommandTimeout = 30;
                    SqlDataAdapter da1 = new SqlDataAdapter();
                    da1.SelectCommand = cmd11;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // Closing and reopening leaves the connection in a known open state before
                    // Fill runs the favourite query.
                    conn.Open();
                    da1.Fill(dt1);
                    // Rows[0] needs a match, and an empty result throws into the catch. These
                    // session keys are what btnGenerate_Click and btnExportToExcel_Click read on
                    // later postbacks.
                    Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                    Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();
                    strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();
                    Session["strShowDashbordAs"] = strShowDashbordAs;
                    if (IsCriteriaEngine == false)
                    {
                        // The criteria text is scanned for tokens in a fixed order, and the first
                        // match sets selection: {frmn} 0, {fryr} 1, {frpmn} 2, {frpyr} 3, {frndt
                        // 4, {frwk} 5, {frpwk} 6, day(voucherdate) 7, and none of them 8. When a
                        // text holds more than one token, the order decides.
                        string fav = dt1.Rows[0]["Url"].ToString();
                        if (fav.Contains("{frmn}"))
                        {
                            selection = 0;
                        }
                        else if (fav.Contains("{fryr}"))
                        {
                            selection = 1;
                        }
                        else if (fav.Contains("{frpmn}"))
                        {
                            selection = 2;
                        }
                        else if (fav.Contains("{frpyr}"))
                        {
                            selection = 3;
                        }
                        else if (fav.Contains("{frndt"))
                        {
                            selection = 4;
                            int d1 = fav.IndexOf(">={", 0, fav.Length);
                            int d2 = fav.IndexOf("}", 0, fav.Length);
                            // nDays is the text from 10 characters after the first ">={" up to the
                            // first "}"; with ">={" at index 20 and "}" at 35, it is the five
                            // characters at 30 to 34. A "}" before that start gives a negative
                            // length and throws.
                            nDays = fav.Substring(d1 + 10, d2 - (d1 + 10));
                        }
                        else if (fav.Contains("{frwk}"))
                        {
                            selection = 5;
                        }
                        else if (fav.Contains("{frpwk}"))
                        {
                            selection = 6;
                        }
                        else if (fav.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                            int gt1 = fav.IndexOf(")<=", 0, fav.Length);
                            int gt2 = fav.IndexOf("ORDER", 0, fav.Length);
                            // Here nDays starts 3 characters after the first ")<=" and ends before
                            // the first "ORDER"; with ")<=" at 40 and "ORDER" at 46, it is the
                            // three characters at 43 to 45. The same scan in the other two methods
                            // skips 4 characters.
                            nDays = fav.Substring(gt1 + 3, gt2 - (gt1 + 3));
                        }
                        else
                        {
                            selection = 8;
                        }

                        // A SendMailAs value of "2" skips processing and only shows the panel. Any
                        // other value runs the report, but only "0" also renders the output into
                        // the panel.
                        if (strShowDashbordAs != "2")
                        {
                            // Runs the report engine with the decoded selection and nDays plus the
                            // two date boxes, which are empty on a first load; the engine leaves
                            // its results on DataGrid2 or DataGrid1.
                            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);
                            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
                            Session["ErrorPosition"] = "After ProcessData Call";

                            DataSet cls = new DataSet();
                            // DataGrid2 is used when set; otherwise the DataGrid1 table is wrapped
                            // into a DataSet, so Session ds is always DataSet-typed for
                            // btnExportToExcel_Click.
                            if (clImport.DataGrid2 != null)
                            {
                                cls = clImport.DataGrid2;
                            }
                            else
                            {
                                DataTable dtls = clImport.DataGrid1;
                                cls = objGen.DataTableToDataSet(dtls);
                            }
                            Session["ds"] = cls;
                            Session["rptTitle"] = clImport.rptTitle;
                            string Js_Script1 = "";
                            string strDt1 = ""; string strDt2 = ""; string strCmpName = "";
                            string lbl_prod = "";
                            // The engine's column grouping is handed to the exporter before
                            // Export_Master_Excel builds the output.
                            exp.colGroup = clImport.colGrpTemp;
                            if (cls != null && strShowDashbordAs == "0")
                            {
                                // The name joins the session user name, "_Dashboard_" and the
                                // current time as yyyyMMMddhhmmss, where hh is the 12-hour clock.
                                // Any file with the same name at the path from Server.MapPath is
                                // deleted first.
                                string strFileName = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(
                                DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                                string js_Script = string.Empty;
                                string filepath = string.Empty;
                                filepath = Server.MapPath(strFileName);
                                if (System.IO.File.Exists(filepath))
                                {
                                    System.IO.File.Delete(filepath);
                                }
                                StringWriter stringWrite = new StringWriter();
                                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                                if (txtFromDate.Text != "" && txtToDate.Text != "")
                                {
                                    // The dates are HTML-encoded because this text goes into the
                                    // exported string that is shown in the page.
                                    strDt2 = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
                                }
                                // The returned string becomes the text of lblDashBoard2, and the
                                // favourite's Name becomes the page header.
                                Js_Script1 = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", lbl_prod + " " + strDt2, strCmpName, "", cls, true, true);
                                panelDashboard2.Visible = true;
                                lblDashBoard2.Text = Js_Script1;
                                lblPageHeader.Text = dt1.Rows[0]["Name"].ToString();
                            }
                        }
                        else
                        {
                            panelDashboard2.Visible = true;
                        }
                    }
                    else
                    {
                        // Reached only when IsCriteriaEngine is true; endResponse false lets the
                        // rest of Page_Load, including CreateDynamicButton, still run.
                        Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_", false);
                    }
                }
            }
            // Runs after the favourite branch, so the tiles exist before the event handlers run
            // later in the page cycle.
            CreateDynamicButton();

            // A favourite view hides the tile area; strFavoriteId only has a value on first loads.
            if (strFavoriteId != "")
            {
                btnDiv.Visible = false;
            }
        }
        catch (Exception ex)
        {
            // All failures in the load, including a missing favourite row, are only logged, and
            // the page renders with whatever was set before the failure.
            exp.WriteToLog("Menu.aspx :Page_Load ", ex.ToString());
        }
    }

    /// <summary>
    /// This method used to create the menu buttons.
    /// <remark>
    /// Get Menu data from db and creates buttons with the same name as the menu name.
    /// </remark>
    /// </summary>
    private void CreateDynamicButton()
    {
        // Chooses one query from the session flags, checked in this order: QuickLink,
        // FavouriteLink, SettingLink, and otherwise the children of the Main Menu control. Each
        // flag counts only when it equals "true", ignoring case.
        try
        {
            Session["MainMenuURL"] = "url";
            // Clearing first means repeated calls in one request, as from the click handlers,
            // replace the tiles instead of adding a second set.
            btnDiv.Controls.Clear();
            string strIsQuickLink = string.Empty;
            string strIsFavouriteLink = string.Empty;
            string strIsSetting = string.Empty;
            int TilemenuId = 0;
            int TilemainMenuId = 0;
            strIsQuickLink = (string)Session["QuickLink"];
            strIsFavouriteLink = (string)Session["FavouriteLink"];
            strIsSetting = (string)Session["SettingLink"];
            // Any connection left by Page_Load or a handler is closed and replaced; the finally
            // block closes the new one.
            if (conn != null)
            {
                conn.Close();
            }
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
            string sqlCmd = string.Empty;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            if (!string.IsNullOrEmpty(strIsQuickLink) && strIsQuickLink.ToLower() == "true")//quick link
            {
                // Quick links are controls flagged IsFavoriteMenu='1' that have a parent menu.
                // CONTROLMASTER.* must supply the Id, TILE_COLOR, Main_Menu_Id, MenuDescription,
                // MenuImage and Alias columns that the loop reads.
                sqlCmd = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                " and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1  and IsFavoriteMenu='1'  and isnull(main_menu_id,'')<>'' order by menuid";
            }
            else if (!string.IsNullOrEmpty(strIsFavouriteLink) && strIsFavouriteLink.ToLower() == "true")//favourite link
            {
                // Favourite rows rename ReportTitle to Name and Criteria to Url, which the loop
                // scans for the date range. Favourites with Format '5' or a non-zero Action are
                // left out.
                sqlCmd = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias,MenuDescription,MenuImage from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where CONTROLACCESSRIGHTS.UserId=@LoginId and ";
                sqlCmd += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
                sqlCmd += "  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then " +
                    "cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00'  ";
                sqlCmd += "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' AND FAVOURITEREPORT.Format != '5' and FAVOURITEREPORT.Action = 0  and isnull(selected,0)!=1 ";
            }
            else if (!string.IsNullOrEmpty(strIsSetting) && strIsSetting.ToLower() == "true")
            {
                // CommandTimeout 0 means no time limit. If no control is named 'Settings',
                // TilemenuId stays 0, and the query lists the controls whose main_menu_id is 0.
                String menuStr = "select id from CONTROLMASTER where name ='Settings'";
                SqlCommand cmdStr = new SqlCommand(menuStr, conn);
                cmdStr.CommandTimeout = 0;
                Object obj = cmdStr.ExecuteScalar();

                if (obj != null && obj != DBNull.Value)
                {
                    TilemenuId = Convert.ToInt32(obj);
                }
                // The id is an int, so it enters the text as a number literal, while LoginId still
                // goes in as a parameter.
                sqlCmd = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs " +
                    "where c.id=cs.controlid and main_menu_id=" + TilemenuId + " and cs.userid=@LoginId order by menuid";
            }
            else
            {
                // Same lookup for the 'Main Menu' control; its id selects the tiles of the main
                // screen, and a missing row leaves it at 0.
                String menuStr = "select id from CONTROLMASTER where name ='Main Menu'";
                SqlCommand cmdStr = new SqlCommand(menuStr, conn);
                cmdStr.CommandTimeout = 0;
                Object obj = cmdStr.ExecuteScalar();

                if (obj != null && obj != DBNull.Value)
                {
                    TilemainMenuId = Convert.ToInt32(obj);
                }
                sqlCmd = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs " +
                "where c.id=cs.controlid and main_menu_id=" + TilemainMenuId + " and cs.userid=@LoginId order by menuid";
            }

            SqlCommand cmd = new SqlCommand(sqlCmd, conn);
            cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;

            DataTable _dt = new DataTable();

            da.Fill(_dt);

            // NoOfMenus sets how many tiles share one row wrapper. Without a row, the default of 3
            // in intCntCloseDiv stays, and a non-numeric value throws and stops the rendering.
            String menuStr1 = "select name from settings where id='NoOfMenus'";

            SqlCommand cmdStr1 = new SqlCommand(menuStr1, conn);
            cmdStr1.CommandTimeout = 0;
            Object obj1 = cmdStr1.ExecuteScalar();

            if (obj1 != null && obj1 != DBNull.Value)
            {
                countOfMenu = obj1.ToString();
                intCntCloseDiv = Convert.ToInt32(countOfMenu);
            }

            int i = 0;
            int cnt = 0;
            // Rows with an empty TILE_COLOR produce no tile and do not advance cnt.
            for (int p = 0; p < _dt.Rows.Count; p++)
            {
                String idValue = string.Empty;
                string iD = _dt.Rows[p]["Id"].ToString();
                string tileColor = _dt.Rows[p]["TILE_COLOR"].ToString();
                string mainMenuId = _dt.Rows[p]["Main_Menu_Id"].ToString();
                string menuDescription = _dt.Rows[p]["MenuDescription"].ToString();
                string menuImage = _dt.Rows[p]["MenuImage"].ToString();
                string[] backColor = tileColor.Split(',');
                if (tileColor != "")
                {
                    Button button1 = new Button();
                    // Top-level rows get the Btn- prefix and child rows get MenuBtn-.
                    // DynamicButton_Click chooses its query by whether the id contains "Menu", so
                    // these prefixes must stay as they are.
                    if (mainMenuId == "0" || mainMenuId == "")
                    {
                        button1.ID = "Btn-" + iD.ToString();
                        idValue = "Btn-" + iD.ToString();
                    }
                    else
                    {
                        button1.ID = "MenuBtn-" + iD.ToString();
                        idValue = "MenuBtn-" + iD.ToString();
                    }
                    button1.CssClass = "TileButton";
                    button1.Style.Add("white-space", "normal");
                    button1.Style.Add("word-break", " keep-all");
                    button1.Style.Add("background-color", "transparent");
                    button1.Style.Add("text-align", "left");
                    button1.Style.Add("color", "black");
                    button1.Style.Add("font-weight", "bold");
                    button1.ToolTip = _dt.Rows[p]["Name"].ToString();
                    button1.Attributes.Add("float", "right");
                    button1.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");
                    if (!string.IsNullOrEmpty(strIsQuickLink) && strIsQuickLink.ToLower() == "true")
                    {
                        button1.Text = _dt.Rows[p]["Alias"].ToString();
                        // Quick links need strSize[0] as an integer height and a TILE_COLOR of at
                        // least three comma-separated integers for FromArgb; "33,150,243" gives
                        // that RGB colour.
                        button1.Height = int.Parse(strSize[0]);
                        button1.Style.Add("width", "100%");
                        button1.BackColor = System.Drawing.Color.FromArgb(int.Parse(backColor[0]), int.Parse(backColor[1]), int.Parse(backColor[2]));
                        btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-3\" style=\" margin-top: 20px;" +
                                        "    margin-bottom: 2px;     height: 105px;    width: 315px;    padding: 10px;    margin: 10px; border-radius: 10px;\">"));
                        btnDiv.Controls.Add(button1);
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        // The handler is attached again on each rebuild, and this is what lets a
                        // postback from the button reach DynamicButton_Click.
                        button1.Click += new EventHandler(DynamicButton_Click);
                    }
                    else if (!string.IsNullOrEmpty(strIsFavouriteLink) && strIsFavouriteLink.ToLower() == "true")
                    {
                        // Same token scan as in Page_Load. selection and nDays are fields, so the
                        // last favourite row decoded leaves its values for later code in the
                        // request.
                        string fav = _dt.Rows[p]["URL"].ToString();
                        if (fav.Contains("{frmn}"))
                        {
                            selection = 0;
                        }
                        else if (fav.Contains("{fryr}"))
                        {
                            selection = 1;
                        }
                        else if (fav.Contains("{frpmn}"))
                        {
                            selection = 2;
                        }
                        else if (fav.Contains("{frpyr}"))
                        {
                            selection = 3;
                        }
                        else if (fav.Contains("{frndt"))
                        {
                            selection = 4;
                            int d1 = fav.IndexOf(">={", 0, fav.Length);
                            int d2 = fav.IndexOf("}", 0, fav.Length);
                            nDays = fav.Substring(d1 + 10, d2 - (d1 + 10));
                        }
                        else if (fav.Contains("{frwk}"))
                        {
                            selection = 5;
                        }
                        else if (fav.Contains("{frpwk}"))
                        {
                            selection = 6;
                        }
                        else if (fav.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                            int gt1 = fav.IndexOf(")<=", 0, fav.Length);
                            int gt2 = fav.IndexOf("ORDER", 0, fav.Length);
                            // Four characters after ")<=" are skipped here where Page_Load skips
                            // three, so for the same text nDays starts one character later here.
                            nDays = fav.Substring(gt1 + 4, gt2 - (gt1 + 4));
                        }
                        else
                        {
                            selection = 8;
                        }
                        // A "{" anywhere in the criteria appends " For " and the period from
                        // getDatePeriodForTitle to the name. Options 4, 7 and 8 compute no new
                        // dates there.
                        if (_dt.Rows[p]["URL"].ToString().Contains("{"))
                        {
                            button1.Text = _dt.Rows[p]["Name"].ToString() + " For " + getDatePeriodForTitle(selection);
                        }
                        else
                        {
                            button1.Text = _dt.Rows[p]["Name"].ToString();
                        }
                        button1.Style.Add("background-color", "#2196f32e");
                        button1.Style.Add("Width", "60%");
                        button1.Style.Add("Height", "auto");
                        button1.Style.Add("text-align", "left");
                        button1.Style.Add("white-space", "normal");
                        button1.Style.Add("font-size", "13px");

                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\" " +
                                       "style=\" margin-top: 20px;    margin-bottom: 2px;   height: 105px;    width: 315px;    padding: 10px;    margin: 10px;" +
                                        "border-radius: 10px;\"><div class=\"col-md-1\"></div>"));
                        btnDiv.Controls.Add(button1);
                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-8\" ></div></div>"));
                        // Favourite tiles go to DynamicFavLnkButton_Click, which reloads this page
                        // with the favourite id.
                        button1.Click += new EventHandler(DynamicFavLnkButton_Click);
                    }
                    else
                    {
                        button1.Text = _dt.Rows[p]["Alias"].ToString();
                        button1.Style.Add("background-color", "#f3f3fb36");
                        // Main-menu tiles are raw HTML around the server button. The image gets
                        // the same id as the button and calls imageClick with its id and name;
                        // when the sender is not a Button, DynamicButton_Click reads the id from
                        // hdnMenuImageId.
                        if (!string.IsNullOrEmpty(menuImage))
                        {
                            // cnt counts the tiles in the open row, and a new col-md-12 row opens
                            // when it is 0.
                            if (cnt == 0)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                            }
                            if (cnt >= 0 && cnt <= intCntCloseDiv)
                            {
                                // The column width is 12 / intCntCloseDiv in integer division: 3
                                // gives col-md-4, 4 gives col-md-3, and 5 gives col-md-2. A value
                                // of 0 throws DivideByZeroException into the catch. Alias and
                                // tileColor are written into the markup as stored.
                                btnDiv.Controls.Add(new LiteralControl("<div id=\"btnDiv_" + idValue + "_" + _dt.Rows[p]["Alias"].ToString() + "\" class=\"col-md-" + (12 / intCntCloseDiv) + " zoom \" style=\" " +
                                   "margin-top: 20px;margin-bottom: 2px;height: 105px;width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + tileColor + ")\">" +
                                        "<div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + menuImage + "\"  id=\"" + idValue +
                                   "\" name=\"" + _dt.Rows[p]["Alias"].ToString() + "\" title=\"" + _dt.Rows[p]["Alias"].ToString() +
                                   "\"  style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                                cnt = cnt + 1;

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
                                btnDiv.Controls.Add(new LiteralControl("<div  id=\"btnDiv_" + idValue + "_" + _dt.Rows[p]["Alias"].ToString() + "\" class=\"col-md-" + (12 / intCntCloseDiv) + " zoom \" style=\" " +
                                   "margin-top: 20px;margin-bottom: 2px;height: 105px; width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + tileColor + ")\">" +
                                        "<div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + idValue +
                                   "\" name=\"" + _dt.Rows[p]["Alias"].ToString() + "\" title=\"" + _dt.Rows[p]["Alias"].ToString() +
                                   "\" style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                                cnt = cnt + 1;
                            }
                        }

                        btnDiv.Controls.Add(button1);
                        // This literal closes the four divs opened in the tile markup, after
                        // adding MenuDescription under the button.
                        btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + menuDescription + " </span></div></div></div></div>"));
                        // When cnt reaches intCntCloseDiv, the row div is closed and cnt resets;
                        // with 3 per row, tiles 1 to 3 share a row and tile 4 opens the next one.
                        if (intCntCloseDiv == cnt)
                        {
                            btnDiv.Controls.Add(new LiteralControl("</div>"));
                            cnt = 0;
                        }
                        button1.Click += new EventHandler(DynamicButton_Click);
                    }
                    // Adds strSize[1] plus 20 for each tile drawn, so strSize[1] must parse as an
                    // integer once any tile is drawn.
                    i = i + int.Parse(strSize[1]) + 20;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged, and the tiles built before the failure stay in btnDiv.
            exp.WriteToLog("Menu.aspx :CreateDynamicButton ", ex.ToString());
        }
        finally
        {
            // Closes the connection opened in this method on every exit path.
            if (conn != null)
            {
                conn.Close();
            }
        }

    }
    /// <summary>
    /// This event handler executes when we click on dynamically added buttons.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        // Turns the clicked control id into a numeric menu id: "Btn-12.000" becomes "12.000" after
        // the dash and "12" after cutting at the dot. An id without a dot makes Remove(-1) throw,
        // which the catch logs.
        try
        {
            Button btn = sender as Button;
            string btnClickText = string.Empty;
            string menuId = string.Empty;
            string btnId = "";
            if (btn != null)
            {
                menuId = btn.ID.ToString();
                btnId = btn.ID.ToString();
                btnId = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);
                btnId = btnId.Remove(btnId.IndexOf("."));
                btnClickText = btn.Text;
            }
            else
            {
                // When the sender is not a Button, the id and name come from the two hidden
                // inputs. An empty id skips the parsing and leaves btnId empty.
                menuId = hdnMenuImageId.Value.ToString();
                btnId = hdnMenuImageId.Value.ToString();
                btnClickText = hdnMenuImageName.Value.ToString();
                if(btnId.Length > 0)
                {
                    btnId = btnId.ToString().Substring(btnId.ToString().IndexOf('-') + 1);
                    btnId = btnId.Remove(btnId.IndexOf("."));
                }
            }
            
            // Keeps the parsed id in session for later requests.
            Session["btnId"] = btnId;
            
            string sqlCommand = "";

            // MenuBtn- ids fetch that exact control with '.000' appended back; Btn- ids fetch the
            // children of that menu that have no Url.
            if (menuId.ToString().Contains("Menu"))
            {
                sqlCommand = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @BtnId + '.000' and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1 order by MenuId ";
            }
            else
            {
                // The union adds one constant row, so this query never returns an empty table;
                // only the exact-id query above can lead to the empty-table branch below.
                sqlCommand = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @BtnId and CONTROLACCESSRIGHTS.UserId=@LoginId  and isnull(selected,0)!=1 and (Url is NULL or Url = '')  union select '0.000','NULL Entry Mst','0',NULL,'00.00','','1','','',''  order by MenuId ";
            }

            SqlCommand cmd = new SqlCommand(sqlCommand, conn);
            cmd.Parameters.AddWithValue("@BtnId", btnId);
            cmd.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // conn was created by Page_Load and closed by CreateDynamicButton, so it is reopened
            // here before the fill.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt2);
            SqlCommand cmd11;
            
            // No matching control sends the id to the company dashboard favourites. This lookup
            // pads the id to two digits without the over-two-digit case used in Page_Load, and
            // Rows[0] throws into the catch when nothing matches.
            if (dt2.Rows.Count == 0)//added for menu view
            {
                cmd11 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, " +
                    "MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT," +
                    " FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                    " and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00'" +
                    " and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and " +
                    "iscompanyDashboard='true' and  CONTROLMASTER.Id = @BtnId + '.000'  and isnull(selected,0)!=1 ", conn);
                cmd11.Parameters.AddWithValue("@BtnId", btnId);
                cmd11.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                cmd11.CommandTimeout = 30;
                SqlDataAdapter da1 = new SqlDataAdapter();
                da1.SelectCommand = cmd11;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                da1.Fill(dt1);
                // Only the report id is stored here, and no report is run. The decoded selection
                // and nDays stay in fields for the rest of this request.
                Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();

                string fav = dt1.Rows[0]["Url"].ToString();
                if (fav.Contains("{frmn}"))
                {
                    selection = 0;
                }
                else if (fav.Contains("{fryr}"))
                {
                    selection = 1;
                }
                else if (fav.Contains("{frpmn}"))
                {
                    selection = 2;
                }
                else if (fav.Contains("{frpyr}"))
                {
                    selection = 3;
                }
                else if (fav.Contains("{frndt"))
                {
                    selection = 4;
                    int d1 = fav.IndexOf(">={", 0, fav.Length);
                    int d2 = fav.IndexOf("}", 0, fav.Length);
                    nDays = fav.Substring(d1 + 10, d2 - (d1 + 10));
                }
                else if (fav.Contains("{frwk}"))
                {
                    selection = 5;
                }
                else if (fav.Contains("{frpwk}"))
                {
                    selection = 6;
                }
                else if (fav.Contains("day(voucherdate)"))
                {
                    selection = 7;
                    int gt1 = fav.IndexOf(")<=", 0, fav.Length);
                    int gt2 = fav.IndexOf("ORDER", 0, fav.Length);
                    nDays = fav.Substring(gt1 + 4, gt2 - (gt1 + 4));
                }
                else
                {
                    selection = 8;
                }
                // Both tables are cleared because Fill adds rows and the tiles are rebuilt in this
                // same request.
                dt1.Rows.Clear();
                dt2.Rows.Clear();
                CreateDynamicButton();
            }
            else
            {
                String _str = "";
                // Rows[0] is the first row by MenuId. A non-empty Url opens that page on the
                // client, and an empty one leads to SubMenu.aspx.
                _str = dt2.Rows[0]["Url"].ToString();
                if(_str.ToUpper() == "QUERYEXECUTER.ASPX")
                {
                    // A Url of QueryExecuter.aspx, in any letter case, sets PageAccessDenied in
                    // session before navigating.
                    Session["PageAccessDenied"] = true;
                }
                
                lblPageHeader.Text = dt2.Rows[0]["Name"].ToString();
                
                // Overwrites the "url" value that Page_Load set earlier in this request with the
                // parsed id.
                Session["MainMenuURL"] = btnId;
                
                if (!string.IsNullOrEmpty(_str.Trim()))
                {
                    // Registers a startup call to the client function go with the Url, so the
                    // browser navigates after this postback renders.
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + _str + "');", true);
                }
                else
                {
                    string url1 = "SubMenu.aspx?MenuId=" + btnId + "&Menu=" + btnClickText + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString() + "";
                    // endResponse false keeps the request running, so the connection is closed
                    // below. The button text and ids go into the query string as they are.
                    Response.Redirect("SubMenu.aspx?MenuId=" + btnId + "&Menu=" + btnClickText + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString() + "", false);
                }
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as an unparsable id or an empty dashboard lookup, is logged, and
            // the page renders without navigating.
            exp.WriteToLog("Menu.aspx :DynamicButton ", ex.ToString());
        }
    }
    /// <summary>
    /// Builds "&lt;from&gt; To &lt;to&gt;" for a selection code by calling the matching clImport
    /// method and reading its properties. Codes 4, 7, 8 and any other value call nothing and return
    /// the frmDt and toDt left by an earlier call, or " To " when none ran.
    /// </summary>
    public String getDatePeriodForTitle(int selectOption)
    {

        int option = selectOption;
        switch (option)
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
    /// This event handler executes when we click on dynamically added buttons.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DynamicFavLnkButton_Click(object sender, EventArgs e)
    {
        // Keeps everything after the first dash, so "Btn-12.000" yields "12.000", which Page_Load
        // compares with CONTROLMASTER.Id. This redirect ends the current request.
        Button btn = sender as Button;
        string btnId = btn.ID.ToString();
        btnId = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);
        Response.Redirect("Menu.aspx?CustID=0&RecentId=&FavoriteId=" + btnId);
    }

    /// <summary>
    /// strFavoriteId gates the favourite branch in Page_Load and the hiding of btnDiv.
    /// </summary>
    private string strRecentId = "";
    private string strFavoriteId = "";
    private string strAreaId = "";
    private string strLoginId = "";
    private string isApplyPasswordPolicyOn = "0";
    private string countOfMenu = "";
    /// <summary>
    /// Holds the favourite's SendMailAs value: "0" renders the output in the panel, and "2" skips
    /// processing.
    /// </summary>
    private string strShowDashbordAs = string.Empty;
    /// <summary>
    /// The number of tiles per row, 3 unless the NoOfMenus setting overrides it.
    /// </summary>
    private int intCntCloseDiv = 3;
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Reruns the current report for the typed dates. Session dashboardReport must have been
        // set by an earlier favourite load or DynamicButton_Click, and this handler has no try
        // block, so failures here propagate.
        dashboard = Session["dashboardReport"].ToString();
        TestMailImport T = new TestMailImport();
        bool val = true;
        bool val1 = true;
        // An 11-character text, with a two-digit day, is checked as dd-MMM-yyyy, and anything else
        // as d-MMM-yyyy. Both dates must pass or no report runs, though the tiles are still
        // rebuilt.
        if (txtFromDate.Text.Length == 11)
        {
            val = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            val = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }
        if (txtToDate.Text.Length == 11)
        {
            val1 = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            val1 = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }
        if (val == true)
        {
            if (val1 == true)
            {
                // strRecentId chooses processDataRecent over processData. Both use selection 8
                // with the typed dates instead of a decoded range.
                if (strRecentId != "")
                {
                    T.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                else
                {
                    T.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
                }
                T.pubReportId = dashboard;
                Session["ErrorPosition"] = "After ProcessData Call";
                DataSet cls = new DataSet();
                if (T.DataGrid2 != null)
                {
                    cls = T.DataGrid2;
                }
                else
                {
                    DataTable dtls = T.DataGrid1;
                    cls = objGen.DataTableToDataSet(dtls);
                }
                Session["ds"] = cls;
                string Js_Script = "";
                string lbl_prod = "";
                string strDt1 = ""; string strDt2 = ""; string strCmpName = "";
                exp.colGroup = T.colGrpTemp;
                // Three outcomes: tables present show the exported string, an empty DataSet shows
                // "No Data Exist", and null shows the error text.
                if (cls != null)
                {
                    if (cls.Tables.Count > 0)
                    {
                        string strFileName = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(
                    DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        string js_Script = string.Empty;
                        string filepath = string.Empty;
                        filepath = Server.MapPath(strFileName);
                        if (System.IO.File.Exists(filepath))
                        {
                            System.IO.File.Delete(filepath);
                        }
                        StringWriter stringWrite = new StringWriter();
                        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                        if (txtFromDate.Text != "" && txtToDate.Text != "")
                        {
                            strDt2 = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
                        }
                        Js_Script = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", lbl_prod + " " + strDt2, strCmpName, "", cls, true, true);

                        lblDashBoard2.Text = Js_Script;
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
        // Cleared and rebuilt at the end, as in DynamicButton_Click; CreateDynamicButton clears
        // btnDiv first, so the tiles are not doubled.
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();
    }
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {

        // Exports the ds, rptTitle and strShowDashbordAs that an earlier request stored in
        // session; a missing ds passes a null DataSet to the exporter.
        DataSet cls = (DataSet)Session["ds"];

        strShowDashbordAs = (string)Session["strShowDashbordAs"];
        Export exel = new Export();
        string Js_Script = "";
        string rptTitle = "";
        string strDt2 = "";

        rptTitle = (string)Session["rptTitle"];

        string strFileName = (string)Session["UserName"] + "_Dashboard_" + System.Convert.ToString(
            DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string js_Script = string.Empty;
        string filepath = string.Empty;
        filepath = Server.MapPath(strFileName);
        if (System.IO.File.Exists(filepath))
        {
            System.IO.File.Delete(filepath);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        if (txtFromDate.Text != "" && txtToDate.Text != "")
        {
            strDt2 = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
        }
        // Here the report title goes in the third argument and the date period in the fourth,
        // while the other export calls pass the period third.
        Js_Script = exel.Export_Master_Excel((string)Session["CompName"], "Dashboard", rptTitle, strDt2, "", cls, true, true);
        // The file was deleted just above, so AppendText starts an empty file and the exported
        // string is its whole content.
        StreamWriter writer = System.IO.File.AppendText(filepath);
        writer.WriteLine(Js_Script);
        writer.Close();
        // Session IsExcel must hold a value that parses as a boolean; when it is true, SaveAsExcel
        // runs on the written file.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            objGen.SaveAsExcel(filepath);
        }
        // Opens the file by its relative name in a new window named DashBordReport; the key check
        // registers the script only once per response.
        string sc = "<script language=JavaScript>window.open('" + strFileName + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sc);
        }
        // Only the "0" display mode also shows the export in the page.
        if (strShowDashbordAs == "0")
        {
            lblDashBoard2.Text = Js_Script;
            panelDashboard2.Visible = true;
        }

    }
    private static string prevPage = String.Empty;
    /// <summary>
    /// Holds the number text cut from the criteria for options 4 and 7 and is passed to
    /// processData; it stays empty unless a decode in this request set it.
    /// </summary>
    private string nDays = "";
}
