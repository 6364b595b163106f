/*
 * Shows the signed-in user a grid of menu tiles built from CONTROLMASTER rows they have rights to.
 * When a favourite report id arrives in the query string, it also runs that report and shows the
 * result in a paged grid that can be exported to a spreadsheet. Page_Load checks the login, reads
 * the tile size, and on the first GET runs the favourite report through CLImport.TestMailImport.
 * It then calls CreateDynamicButton, which rebuilds the tiles on every request so their click
 * handlers can fire on postback. The click, generate, export and paging handlers run after
 * Page_Load and share data through Session keys: "ds", "dsDashBoard2", "bindDataTable",
 * "rptTitle", "dashboardReport" and "strShowDashbordAs". Instance fields such as conn, selection
 * and nDays hold values only within one request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Text;
public partial class Menu : System.Web.UI.Page
{
    private DataTable dt = new System.Data.DataTable();
    /// <summary>
    /// Holds the favourite-report rows looked up by Page_Load and DynamicButton_Click; only the
    /// first row is read, and it is cleared before the tiles are rebuilt.
    /// </summary>
    private DataTable dt1 = new System.Data.DataTable();
    /// <summary>
    /// Holds the menu rows found for a clicked tile in DynamicButton_Click; when it is empty, the
    /// click falls back to the company-dashboard lookup.
    /// </summary>
    private DataTable dt2 = new System.Data.DataTable();
    private DataSet ds = new System.Data.DataSet();
    string dashboard = "";
    string UserId = "";
    GenClass objGen = new GenClass();
    Report Move = new Report();
    Export exp = new Export();
    string defaultTileSize = "";
    /// <summary>
    /// Runs the reports and supplies the date ranges for tile titles; one instance serves the whole
    /// request, so getDatePeriodForTitle and processData share it.
    /// </summary>
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    string frmDt = "";
    string toDt = "";
    string strRecentId = "";
    string strFavoriteId = "";
    string strAreaId = "";
    string strLoginId = "";
    string isApplyPasswordPolicyOn = "0";
    string countOfMenu = "";
    string nDays = "";
    string strShowDashbordAs = string.Empty;
    /// <summary>
    /// Replaced by the NoOfMenus setting in CreateDynamicButton. It is both the number of default
    /// tiles per row and the divisor for the column class, e.g. 3 gives col-md-4. A setting of 0
    /// makes 12 / intCntCloseDiv throw, and the catch in CreateDynamicButton logs it.
    /// </summary>
    int intCntCloseDiv = 3;    //for 3 Div Clasess on Menu about Tile
    /// <summary>
    /// Read once per page instance. Convert.ToBoolean returns false for a missing setting, so the
    /// extra authentication redirect in Page_Load is off unless the setting is present and true.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    SqlConnection conn;
    SqlConnection con1;
    /// <summary>
    /// Parts of the DefaultTileSize setting split on commas, e.g. "90,120" gives ["90","120"].
    /// Index 0 sets the quick-link tile height and index 1 is added per tile in
    /// CreateDynamicButton.
    /// </summary>
    string[] strSize;
    /// <summary>
    /// Date-range code 0 to 8, chosen from the placeholder found in a report's criteria text. It is
    /// passed to processData and to getDatePeriodForTitle; 8 means no placeholder matched.
    /// </summary>
    int selection;
    string lblParty;
    string lblItem;
    bool IsCriteriaEngine;
    string strHead = "";
    string dateExcel = "";
    string strWhereClauseExcel = "";
    string Header = "";
    static string prevPage = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // When IsOktaLogin is on, an unauthenticated request is sent to the external sign-in page
        // before any session check.
        if (IsOktaLogin && !Request.IsAuthenticated)
        {
            // Response.Redirect without a second argument ends the response, so nothing below runs
            // for this request.
            Response.Redirect("DefaultOkta.aspx");
        }
        // Presence is checked on the "UserId" session key, but the value used below comes from
        // "LoginId"; both must have been set at login.
        if (Session["UserId"]== null)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
        }
        else
        {
            try
            {
                // UserId actually holds the login id, and that value is passed to processData as
                // the user.
                UserId = Session["LoginId"].ToString();
                // Resets the navigation keys so that screens reached from here start from the main
                // menu state.
                Session["MainMenuURL"] = "url";
                Session["MasterMenu"] = null;
                Session["MenuHierarchy"] = null;    //Used Fro Report Criteria Screen
                exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of Session[LoginId].ToString()-" + Session["LoginId"].ToString());
                exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of UserId-" + UserId.ToString());
                // A new connection is made for each request; it is closed in the finally block,
                // and CreateDynamicButton replaces it with its own.
                conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                SqlCommand myCommand = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
                // ExecuteScalar returns null when the DefaultTileSize row is missing. ToString
                // then throws, the catch below logs it, and no tiles are built for this request.
                defaultTileSize = myCommand.ExecuteScalar().ToString();
                strSize = defaultTileSize.Split(',');
                // The favourite report runs only on the first GET. Postbacks rebuild the grid from
                // the datasets kept in Session.
                if (!IsPostBack)
                {
                    // FavoriteId is put in the query string by DynamicFavLnkButton_Click.
                    if (Request.QueryString["FavoriteId"] != null)
                    {
                        strFavoriteId = Request.QueryString["FavoriteId"].ToString();
                    }

                    exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of strFavoriteId-" + strFavoriteId);
                    if (strFavoriteId != "")
                    {
                        // Returns a favourite only if the user has rights to its CONTROLMASTER
                        // row, the favourite is assigned to the same user, and it is not a company
                        // dashboard. The menu id is '05.' plus the favourite id padded to two
                        // digits plus '.00': id 7 gives '05.07.00', and id 123 gives '05.123.00'.
                        SqlCommand selectCMD1 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, " +
                            "MenuId, Tile_COLOR, MAin_Menu_Id,SendMailAs from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where" +
                            "  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and " +
                            "CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else " +
                            "right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId " +
                            "and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and  CONTROLMASTER.Id = @FavoriteId and isnull(selected,0)!=1 ", conn);
                        selectCMD1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                        selectCMD1.Parameters.AddWithValue("@FavoriteId", strFavoriteId);
                        exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of selectCMD1-" + selectCMD1);
                        selectCMD1.CommandTimeout = 30;
                        SqlDataAdapter dsCMD1 = new SqlDataAdapter();
                        dsCMD1.SelectCommand = selectCMD1;

                        if (conn.State == System.Data.ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        // The connection must be open when Fill runs. It stays open for the rest
                        // of this block and is closed by the finally.
                        conn.Open();
                        dsCMD1.Fill(dt1);
                        // With no matching row, a message is shown and the method returns. The
                        // finally still closes the connection, but CreateDynamicButton is skipped,
                        // so no tiles render.
                        if (dt1.Rows.Count == 0)
                        {
                            lblDashBoard2.Text = "No Data Exist";
                            lblDashBoard2.CssClass = "lblReportTitle";
                            panelDashboard2.Visible = true;
                            btnDiv.Visible = false;
                            return;
                        }
                        // The report id, name and display mode are kept in Session, because
                        // btnGenerate_Click and btnExportToExcel_Click run on later postbacks
                        // without repeating this lookup.
                        Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
                        Session["dashboardReportName"] = dt1.Rows[0]["Name"].ToString();

                            strShowDashbordAs = dt1.Rows[0]["SendMailAs"].ToString();

                        Session["strShowDashbordAs"] = strShowDashbordAs;

                        exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of strShowDashbordAs-" + strShowDashbordAs);

                        // With IsCriteriaEngine at its default of false, the criteria text is
                        // scanned for a date placeholder. Otherwise the user is sent to the
                        // advanced options screen.
                        if (IsCriteriaEngine == false)
                        {
                            string strUrl = dt1.Rows[0]["Url"].ToString();

                            // The first placeholder that matches wins. For example, text holding
                            // both {frmn} and {fryr} gives selection 0, so the order of these
                            // tests decides the range.
                            if (strUrl.Contains("{frmn}"))
                            {
                                selection = 0;
                            }
                            else if (strUrl.Contains("{fryr}"))
                            {
                                selection = 1;
                            }
                            else if (strUrl.Contains("{frpmn}"))
                            {
                                selection = 2;
                            }
                            else if (strUrl.Contains("{frpyr}"))
                            {
                                selection = 3;
                            }
                            else if (strUrl.Contains("{frndt"))
                            {
                                selection = 4;
                                // nDays is the text starting 10 characters after ">={" and ending
                                // before the first "}" in the whole string. With ">={" at index 20
                                // and "}" at index 35, it is the 5 characters at indexes 30 to 34.
                                // A "}" before that start makes Substring throw, and the outer
                                // catch logs it.
                                int iStart= strUrl.IndexOf(">={",0, strUrl.Length);
                                int iEnd = strUrl.IndexOf("}",0, strUrl.Length);
                                nDays = strUrl.Substring(iStart + 10, (iEnd - (iStart + 10)));
                            }
                            else if (strUrl.Contains("{frwk}"))
                            {
                                selection = 5;
                            }
                            else if (strUrl.Contains("{frpwk}"))
                            {
                                selection = 6;
                            }
                            else if (strUrl.Contains("day(voucherdate)"))
                            {
                                selection = 7;
                                // nDays is the text after ")<=" and before "ORDER". For "x)<=15
                                // ORDER", iStart is 1 and iEnd is 7, so the 3 characters from
                                // index 4, "15 ", are taken.
                                int iStart = strUrl.IndexOf(")<=", 0, strUrl.Length);
                                int iEnd = strUrl.IndexOf("ORDER", 0, strUrl.Length);
                                nDays = strUrl.Substring(iStart + 3, (iEnd - (iStart + 3)));
                            }
                            else
                            {
                                selection = 8; //Date dependent report. Do not add any criteria
                            }

                            // SendMailAs "2" only shows the empty panel without running the
                            // report. Any other value runs it, and only "0" binds the result to
                            // the grid.
                            if (strShowDashbordAs != "2")
                            {
                                exp.WriteToLog("Menu.aspx.cs :Page_Load()", "Value of strShowDashbordAs-" + strShowDashbordAs);
                                exp.WriteToLog("Menu.aspx.cs :Page_Load() Befor call clImport.processData(Dataset, UserId, dt1.Rows[0][Id].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text) ", "Value of UserId-" + UserId.ToString() + "," + dt1.Rows[0]["Id"].ToString() + ", " + selection + "," + nDays + "," + txtFromDate.Text + "," + txtToDate.Text);

                                // The date text boxes are passed as they are; on first load they
                                // hold whatever the markup gives them. The range code and nDays
                                // chosen above pick the period.
                                clImport.processData("Dataset", UserId.ToString(), dt1.Rows[0]["Id"].ToString(), selection, nDays, txtFromDate.Text, txtToDate.Text);

                                clImport.pubReportId = dt1.Rows[0]["Id"].ToString();

                                Session["ErrorPosition"] = "After ProcessData Call";
                                exp.WriteToLog("Menu.aspx.cs :Page_Load()", "After ProcessData Call");
                                DataSet dsQueryExecute = new DataSet();
                                // DataGrid2 is used when the import produced a full dataset;
                                // otherwise the single DataGrid1 table is wrapped in a dataset so
                                // later code always gets a DataSet.
                                if (clImport.DataGrid2 != null)
                                {
                                    dsQueryExecute = clImport.DataGrid2;
                                }
                                else
                                {
                                    DataTable dtqueryExecute = clImport.DataGrid1;
                                    dsQueryExecute = objGen.DataTableToDataSet(dtqueryExecute);
                                }
                                // "ds" feeds the export, and "rptTitle" is the heading reused by
                                // the export and by BindGrid.
                                Session["ds"] = dsQueryExecute;
                                Session["rptTitle"] = clImport.rptTitle;

                                strHead = clImport.rptTitle;
                                // Hands the import's column grouping to the shared export helper
                                // used by the non-interop export path.
                                exp.colGroup = clImport.colGrpTemp;
                                if (dsQueryExecute != null && strShowDashbordAs == "0")
                                {
                                    string strFileName = Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                                    string strPath = string.Empty;
                                    string pathRpt = string.Empty;

                                    // MapPath resolves the name against this page's folder, and
                                    // any older file with the same name is deleted.
                                    pathRpt = Server.MapPath(strFileName);

                                    if (File.Exists(pathRpt))
                                    {
                                        File.Delete(pathRpt);
                                    }
                                    StringWriter stringWrite = new StringWriter();
                                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                                    if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                                    {
                                        // The dates are HTML-encoded because they become part of
                                        // the label's HTML markup.
                                        dateExcel = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
                                    }

                                    // Export_Master_Headers returns an HTML table, which is placed
                                    // straight into the label as the report heading.
                                    Header = Export_Master_Headers((string)Session["CompName"], "Dashboard", strHead + " " + dateExcel, strWhereClauseExcel, "");

                                    panelDashboard2.Visible = true;
                                    lblDashBoard2.Text = Header;
                                    // Binding is skipped when the dataset has no tables, which
                                    // leaves the grid empty.
                                    if (dsQueryExecute.Tables.Count > 0)
                                    {
                                        dgDashBoard2.DataSource = dsQueryExecute;
                                        dgDashBoard2.DataBind();
                                    }

                                    // The paging links appear only when the bind produced at least
                                    // one grid item.
                                    if (dgDashBoard2.Items.Count != 0)
                                    {
                                        navigatorSetting(true);
                                    }
                                    else
                                    {
                                        navigatorSetting(false);
                                    }

                                    // The same dataset is stored under three keys: "dsDashBoard2"
                                    // feeds BindGrid paging, and "bindDataTable" is the fallback
                                    // the export rebinds from.
                                    Session["dsDashBoard2"] = dsQueryExecute;
                                    lblPageHeader.Text = dt1.Rows[0]["Name"].ToString();
                                   
                                    Session["bindDataTable"] = dsQueryExecute;
                                }
                            }
                            else
                            {
                                panelDashboard2.Visible = true;
                            }

                        }
                        else
                        {
                            // Passing false keeps the response running, so CreateDynamicButton
                            // below still executes for this request.
                            Response.Redirect("AdvancedOptions.aspx?MenuId=35&Menu=Reports&MainMenuId=35&DisplayRecent=NewWelcome_600_", false);
                        }
                    }
                }
                // Runs on every request, postbacks included, because dynamically added buttons
                // must exist again before ASP.NET can raise their Click events.
                CreateDynamicButton();
                if (strFavoriteId!="")
                {
                    // A favourite report is shown without the tile grid.
                    btnDiv.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Every failure above is logged and swallowed, so the page still renders with
                // whatever controls were already set.
                exp.WriteToLog("Menu.aspx :Page_Load ", ex.ToString());
            }
            finally
            {
                // This closes whichever connection conn holds at this point, which after
                // CreateDynamicButton is the one that method created.
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

    }
    /// <summary>
    /// Rebuilds btnDiv from one of four tile sets: quick links, favourite reports, settings
    /// children, or main menu children. The Session flags choose the set, in that order of
    /// precedence. Each row with a tile colour becomes a Button wrapped in literal HTML.
    /// </summary>
    void CreateDynamicButton()
    {
        try
        {
            Session["MainMenuURL"] = "url";

            // Clearing first stops duplicate tiles when this runs twice in one request, once from
            // Page_Load and again from a click handler.
            btnDiv.Controls.Clear();
            string strQuickLink = string.Empty;
            string strFavouriteLink = string.Empty;
            string strSettinLink = string.Empty;
            int iMainMenuId = 0;
            int iParentMenuId = 0;
            strQuickLink = (string)Session["QuickLink"];
            strFavouriteLink = (string)Session["FavouriteLink"];
            strSettinLink = (string)Session["SettingLink"];

            // The previous connection is closed and replaced with a new one that this method opens
            // and closes in its finally.
            if (conn != null)
            {
                conn.Close();
            }
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
            string strQuery = string.Empty;
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            if (!string.IsNullOrEmpty(strQuickLink) && strQuickLink.ToLower() == "true")
            {
                // Quick links are the user's permitted rows flagged as favourite menus that also
                // have a parent menu id, in MenuId order.
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                    "where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and " +
                        "CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1  and IsFavoriteMenu='1'  and isnull(main_menu_id,'')<>'' order by menuid";
            }
            else if (!string.IsNullOrEmpty(strFavouriteLink) && strFavouriteLink.ToLower() == "true")
            {
                // Favourite reports use the same '05.NN.00' menu-id mapping as Page_Load,
                // excluding company dashboards, Format '5' and any Action other than 0. This query
                // has no ORDER BY.
                strQuery = "select CONTROLMASTER.Id, FAVOURITEREPORT.ReportTitle as Name, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id,CONTROLMASTER.Alias as Alias,MenuDescription,MenuImage from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where " +
                    "CONTROLACCESSRIGHTS.UserId=@LoginId and ";
                strQuery += " CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId ";
                strQuery +=
                    "  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' " +
                    "  and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' " +        //AND BRANCH, COSTCENTRE CHECK IS NOT REQUIRED
                    " AND FAVOURITEREPORT.Format != '5' and FAVOURITEREPORT.Action = 0 " +
            " and isnull(selected,0)!=1 ";


            }
            else if (!string.IsNullOrEmpty(strSettinLink) && strSettinLink.ToLower() == "true")
            {
                string strQuery1 = "select id from CONTROLMASTER where name ='Settings'";
                SqlCommand cmd = new SqlCommand(strQuery1, conn);
                cmd.CommandTimeout = 0;
                // If no CONTROLMASTER row is named 'Settings', iMainMenuId stays 0 and the query
                // looks for children of menu 0.
                object count = cmd.ExecuteScalar();
                if (count != null && count != DBNull.Value)
                {
                    iMainMenuId = Convert.ToInt32(count);
                }
                // The parent id is a C# int, so it is appended as a number; the user id goes in as
                // the @LoginId parameter.
                strQuery = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + iMainMenuId + " and cs.userid=@LoginId order by menuid";
            }
            else
            {
                string strQuery1 = "select id from CONTROLMASTER where name ='Main Menu'";
                SqlCommand cmd = new SqlCommand(strQuery1, conn);
                cmd.CommandTimeout = 0;
                // If no row is named 'Main Menu', iParentMenuId stays 0, the same fallback as the
                // Settings case.
                object count = cmd.ExecuteScalar();
                if (count != null && count != DBNull.Value)
                {
                    iParentMenuId = Convert.ToInt32(count);
                }
                strQuery = "select c.id,c.name, 0 as selected,menuid,Tile_COLOR,MAin_Menu_Id,Alias,MenuDescription,MenuImage from CONTROLMASTER c,CONTROLACCESSRIGHTS cs where c.id=cs.controlid and main_menu_id=" + iParentMenuId + " and cs.userid=@LoginId order by menuid";
            }

            SqlCommand selectCMD = new SqlCommand(strQuery, conn);
            // Each of the four queries declares @LoginId, so this single parameter serves
            // whichever text was chosen.
            selectCMD.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            selectCMD.CommandTimeout = 30;
            SqlDataAdapter dsCMD = new SqlDataAdapter();
            dsCMD.SelectCommand = selectCMD;
            DataTable dt = new DataTable();
            dsCMD.Fill(dt);


            string countSelectQuery = "select name from settings where id='NoOfMenus'";
            SqlCommand cmdCount = new SqlCommand(countSelectQuery, conn);
            cmdCount.CommandTimeout = 0;
            object countStr = cmdCount.ExecuteScalar();
            if (countStr != null && countStr != DBNull.Value)
            {
                countOfMenu = countStr.ToString();
                // A non-numeric NoOfMenus value throws here, and the catch ends tile building
                // before any tile is added.
                intCntCloseDiv = Convert.ToInt32(countOfMenu);
            }
            int countHeight = 0, intcount = 0;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string strBtnId = string.Empty;
                string strBtnName = dt.Rows[i]["Id"].ToString();
                string strTileColor = dt.Rows[i]["TILE_COLOR"].ToString();
                string strMainMenuId = dt.Rows[i]["Main_Menu_Id"].ToString();
                string strMenuDescription = dt.Rows[i]["MenuDescription"].ToString();
                string strMenuImage = dt.Rows[i]["MenuImage"].ToString();

                // TILE_COLOR is expected as "r,g,b", e.g. "33,150,243". Quick links parse the
                // three parts, and the default tiles insert the text into a CSS rgb().
                string[] strarr = strTileColor.Split(',');
                // Rows with an empty tile colour produce no tile at all.
                if (strTileColor!="")
                {
                    Button btn = new Button();

                    // Top-level rows (Main_Menu_Id empty or "0") get the prefix "Btn-" and the
                    // rest "MenuBtn-". DynamicButton_Click looks for "Menu" in the ID to choose
                    // its query. For example, Id "12.000" becomes "MenuBtn-12.000".
                    if (strMainMenuId == "0" || strMainMenuId == "")
                    {
                        btn.ID = "Btn-" + strBtnName;
                        strBtnId = "Btn-" + strBtnName;
                    }
                    else
                    {
                        btn.ID = "MenuBtn-" + strBtnName;
                        strBtnId = "MenuBtn-" + strBtnName;
                    }
                    btn.CssClass = "TileButton";
                    btn.Style.Add("white-space", "normal");
                    btn.Style.Add("word-break", " keep-all");
                    btn.Style.Add("background-color", "transparent");
                    btn.Style.Add("text-align", "left");
                    btn.Style.Add("color", "black");
                    btn.Style.Add("font-weight", "bold");
                    btn.ToolTip= dt.Rows[i]["Name"].ToString();
                    btn.Attributes.Add("float", "right");
                    btn.Attributes.Add("onclick", "this.style.text-decoration: none;this.style.background-color: '#0000FF';");

                    if (!string.IsNullOrEmpty(strQuickLink) && strQuickLink.ToLower() == "true")
                    {
                        btn.Text = dt.Rows[i]["Alias"].ToString();
                        // The height comes from the first DefaultTileSize part. A colour with
                        // fewer than three parts, or non-numeric parts, throws; the catch then
                        // stops the loop and no later tiles are added.
                        btn.Height = int.Parse(strSize[0]);
                        btn.Style.Add("width", "100%");
                        btn.BackColor = Color.FromArgb(int.Parse(strarr[0]), int.Parse(strarr[1]), int.Parse(strarr[2]));
                        btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-3\" style=\" margin-top: 20px;    margin-bottom: 2px;     height: 105px;    width: 315px;    padding: 10px;    margin: 10px; border-radius: 10px;\">"));
                        btnDiv.Controls.Add(btn);
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        // The handler is attached on every rebuild. The event fires only if this
                        // same button ID is recreated on the postback.
                        btn.Click += new EventHandler(DynamicButton_Click);
                    }
                    else if (!string.IsNullOrEmpty(strFavouriteLink) && strFavouriteLink.ToLower() == "true")
                    {
                        // The same placeholder scan as Page_Load runs per row. selection ends up
                        // holding the last row's value, and nDays is not reset for rows that don't
                        // set it.
                        string strUrl = dt.Rows[i]["URL"].ToString();

                        if (strUrl.Contains("{frmn}"))
                        {
                            selection = 0;
                        }
                        else if (strUrl.Contains("{fryr}"))
                        {
                            selection = 1;
                        }
                        else if (strUrl.Contains("{frpmn}"))
                        {
                            selection = 2;
                        }
                        else if (strUrl.Contains("{frpyr}"))
                        {
                            selection = 3;
                        }
                        else if (strUrl.Contains("{frndt"))
                        {
                            selection = 4;
                            int iStart = strUrl.IndexOf(">={", 0, strUrl.Length);
                            int iEnd = strUrl.IndexOf("}", 0, strUrl.Length);
                            nDays = strUrl.Substring(iStart + 10, (iEnd - (iStart + 10)));
                        }
                        else if (strUrl.Contains("{frwk}"))
                        {
                            selection = 5;
                        }
                        else if (strUrl.Contains("{frpwk}"))
                        {
                            selection = 6;
                        }
                        else if (strUrl.Contains("day(voucherdate)"))
                        {
                            selection = 7;
                            int iStart = strUrl.IndexOf(")<=", 0, strUrl.Length);
                            int iEnd = strUrl.IndexOf("ORDER", 0, strUrl.Length);
                            // nDays starts 4 characters after ")<=". For "x)<= 15 ORDER", iStart
                            // is 1 and iEnd is 8, so the 3 characters from index 5, "15 ", are
                            // taken.
                            nDays = strUrl.Substring(iStart + 4, (iEnd - (iStart + 4)));
                        }
                        else
                        {
                            selection = 8; //Date dependent report. Do not add any criteria
                        }

                        // Only criteria containing a placeholder brace get a period suffix, e.g.
                        // "Sales For <from> To <to>", using the range from getDatePeriodForTitle.
                        if (dt.Rows[i]["URL"].ToString().Contains("{"))
                        {
                            btn.Text = dt.Rows[i]["Name"].ToString() + " For " + getDatePeriodForTitle(selection);
                        }
                        else
                        {
                            btn.Text = dt.Rows[i]["Name"].ToString();
                        }



                        btn.Style.Add("background-color", "#2196f32e");
                        btn.Style.Add("Width", "60%");
                        btn.Style.Add("Height", "auto");
                        btn.Style.Add("text-align", "left");
                        btn.Style.Add("white-space", "normal");
                        btn.Style.Add("font-size","13px");
                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\" style=\" margin-top: 20px;    margin-bottom: 2px;   height: 105px;    width: 315px;    padding: 10px;    margin: 10px;border-radius: 10px;\">" +
                              "<div class=\"col-md-1\"></div>"));
                        btnDiv.Controls.Add(btn);
                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-8\" ></div></div>"));
                        // Favourite tiles redirect back to this page with the tile's id instead of
                        // navigating into a menu.
                        btn.Click += new EventHandler(DynamicFavLnkButton_Click);
                    }
                    else
                    {
                        // Default tiles show the alias with an image and a description, grouped
                        // into rows of intCntCloseDiv tiles.
                        btn.Text = dt.Rows[i]["Alias"].ToString();

                        btn.Style.Add("background-color", "#f3f3fb36");
                        if (!string.IsNullOrEmpty(strMenuImage))
                        {
                            // The first tile of each group opens a full-width row div, which is
                            // closed once the group is full.
                            if (intcount == 0)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                            }
                            if (intcount >= 0 && intcount <= intCntCloseDiv)
                            {
                                // The wrapper id joins the button id and alias, and the image's
                                // onclick passes the button id and alias to imageClick. When the
                                // sender is not a Button, DynamicButton_Click reads these from
                                // hdnMenuImageId and hdnMenuImageName.
                                btnDiv.Controls.Add(new LiteralControl("<div id=\"btnDiv_" + strBtnId + "_" + dt.Rows[i]["Alias"].ToString() + "\" class=\"col-md-" + 12 / intCntCloseDiv + " zoom " +
                                 "\" style=\" margin-top: 20px;margin-bottom: 2px;height: 105px;width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + strTileColor + ")\">" +
                                   "<div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + strMenuImage + "\"  id=\"" + strBtnId + "\" name=\"" + dt.Rows[i]["Alias"].ToString() + "\" title=\"" + dt.Rows[i]["Alias"].ToString() + "\"" +
                               "  style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));

                                // Counts tiles in the current row. With intCntCloseDiv 3, tiles
                                // 1–3 raise it to 3, the row closes and it resets to 0, so tile 4
                                // opens a new row.
                                intcount++;
                            }
                        }
                        else
                        {
                            // Rows without a MenuImage use the theme's defaultMenu.jpg but get the
                            // same markup otherwise.
                            if (intcount == 0)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                            }
                            if (intcount >= 0 && intcount <= intCntCloseDiv)
                            {
                                btnDiv.Controls.Add(new LiteralControl("<div  id=\"btnDiv_" + strBtnId + "_" + dt.Rows[i]["Alias"].ToString() + "\" class=\"col-md-" + 12 / intCntCloseDiv + " zoom " +
                               "\" style=\" margin-top: 20px;margin-bottom: 2px;height: 105px; width: 315px;padding: 10px;cursor: pointer;margin: 10px;border-radius: 10px;background:rgb(" + strTileColor + ")\">" +
                                "<div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + strBtnId + "\" name=\"" + dt.Rows[i]["Alias"].ToString() +
                                "\" title=\"" + dt.Rows[i]["Alias"].ToString() +
                            "\" style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));

                                intcount++;
                            }
                        }
                        btnDiv.Controls.Add(btn);
                        // Closes the row, column and wrapper divs opened in the literal above,
                        // with the description placed after the button.
                        btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + strMenuDescription + " </span></div></div></div></div>"));
                        // Closes the row div after a full group. A final group with fewer tiles
                        // leaves its row div open here.
                        if (intCntCloseDiv == intcount)
                        {
                            btnDiv.Controls.Add(new LiteralControl("</div>"));
                            intcount = 0;
                        }
                        btn.Click += new EventHandler(DynamicButton_Click);
                    }
                    countHeight = countHeight + int.Parse(strSize[1]) + 20;
                }
            }

        }
        catch (Exception ex)
        {
            // Logged and swallowed; any tiles added before the failure stay on the page.
            exp.WriteToLog("Menu.aspx :CreateDynamicButton ", ex.ToString());
        }
        finally
        {
            if (conn != null)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Works out the menu id from the clicked tile, then either opens its page, redirects to
    /// SubMenu.aspx, or falls back to a company-dashboard favourite. It runs after Page_Load, so
    /// conn is the connection CreateDynamicButton left closed.
    /// </summary>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        try
        {
            Button btn = sender as Button;
            string strBtnName = string.Empty;
            string strBtnId = string.Empty;
            string strId = "";
            if (btn != null)
            {
                strBtnId = btn.ID.ToString();
                strId = btn.ID.ToString();
                // The id is the text after the first '-' up to the first '.'. For example,
                // "MenuBtn-12.000" gives "12". An ID with no '.' makes Remove(-1) throw, and the
                // catch below logs it.
                strId = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);
                strId = strId.Remove(strId.IndexOf("."));
                strBtnName = btn.Text;
            }
            else
            {
                strBtnId = hdnMenuImageId.Value.ToString();
                strId = hdnMenuImageId.Value.ToString();
                strBtnName = hdnMenuImageName.Value.ToString();
                // An empty hidden field keeps strId empty rather than trying to trim it.
                if (strId.Length > 0)
                {
                    strId = strId.ToString().Substring(strId.ToString().IndexOf('-') + 1);
                    strId = strId.Remove(strId.IndexOf("."));
                }
            }

            Session["btnId"] = strId;
            string strQuery = "";
            string strMenuParam = "";
            // "MenuBtn-" tiles look up their own CONTROLMASTER row by Id "N.000". "Btn-" tiles
            // look up child rows with no Url under parent "N"; the UNION adds a constant row, so
            // that query returns at least one row when it succeeds.
            if (strBtnId.ToString().Contains("Menu"))
            {
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Id = @MenuId and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1 order by MenuId ";
                strMenuParam = strId + ".000";
            }
            else
            {
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id = @MenuId and CONTROLACCESSRIGHTS.UserId=@LoginId  and isnull(selected,0)!=1 " +
                          "and (Url is NULL or Url = '')  union select '0.000','NULL Entry Mst','0',NULL,'00.00','','1','','',''  order by MenuId ";
                strMenuParam = strId;
            }

            SqlCommand selectCMD = new SqlCommand(strQuery, conn);
            selectCMD.Parameters.AddWithValue("@MenuId", strMenuParam);
            selectCMD.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            selectCMD.CommandTimeout = 30;
            SqlDataAdapter dsCMD = new SqlDataAdapter();
            dsCMD.SelectCommand = selectCMD;

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            // conn was closed at the end of CreateDynamicButton in Page_Load, so it is reopened
            // before Fill.
            conn.Open();
            dsCMD.Fill(dt2);
            SqlCommand selectCMD1 = null;
            // The company-dashboard lookup runs only when the menu lookup found nothing. It uses
            // the same '05.NN.00' mapping as Page_Load, but with iscompanyDashboard 'true' and Id
            // "N.000".
            if (dt2.Rows.Count == 0)
            {
                string strQuery1 = "select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@LoginId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ case when len(cast(FAVOURITEREPORT.id as int)) > 2 then cast(cast(FAVOURITEREPORT.id as int) as varchar) else right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) end + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='true' and  CONTROLMASTER.Id = @ControlId  and isnull(selected,0)!=1 ";
                selectCMD1 = new SqlCommand(strQuery1, conn);
                selectCMD1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
                selectCMD1.Parameters.AddWithValue("@ControlId", strId + ".000");
                selectCMD1.CommandTimeout = 30;
                SqlDataAdapter dsCMD1 = new SqlDataAdapter();
                dsCMD1.SelectCommand = selectCMD1;
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                dsCMD1.Fill(dt1);
                // With no matching favourite either, a message is shown and the handler ends
                // without rebuilding the tiles.
                if (dt1.Rows.Count == 0)
                {
                    lblDashBoard2.Text = "No Data Exist";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;
                    conn.Close();
                    return;
                }
                Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();


                string strUrl = dt1.Rows[0]["Url"].ToString();

                if (strUrl.Contains("{frmn}"))
                {
                    selection = 0;
                }
                else if (strUrl.Contains("{fryr}"))
                {
                    selection = 1;
                }
                else if (strUrl.Contains("{frpmn}"))
                {
                    selection = 2;
                }
                else if (strUrl.Contains("{frpyr}"))
                {
                    selection = 3;
                }
                else if (strUrl.Contains("{frndt"))
                {
                    selection = 4;
                    int iStart = strUrl.IndexOf(">={", 0, strUrl.Length);
                    int iEnd = strUrl.IndexOf("}", 0, strUrl.Length);
                    nDays = strUrl.Substring(iStart + 10, (iEnd - (iStart + 10)));
                }
                else if (strUrl.Contains("{frwk}"))
                {
                    selection = 5;
                }
                else if (strUrl.Contains("{frpwk}"))
                {
                    selection = 6;
                }
                else if (strUrl.Contains("day(voucherdate)"))
                {
                    selection = 7;
                    int iStart = strUrl.IndexOf(")<=", 0, strUrl.Length);
                    int iEnd = strUrl.IndexOf("ORDER", 0, strUrl.Length);
                    nDays = strUrl.Substring(iStart + 4, (iEnd - (iStart + 4)));
                }
                else
                {
                    selection = 8; //Date dependent report. Do not add any criteria
                }
                // The range code is worked out but the report is not run here. The tables are
                // cleared and the tiles rebuilt, and btnGenerate_Click later runs the report
                // stored in "dashboardReport".
                dt1.Rows.Clear();
                dt2.Rows.Clear();
                CreateDynamicButton();

            }
            else
            {
                string strChkpageAccess = "";
                strChkpageAccess = dt2.Rows[0]["Url"].ToString();
                // The Url comparison ignores case, and a match sets the PageAccessDenied flag in
                // Session for the target page.
                if (strChkpageAccess.ToUpper() == "QUERYEXECUTER.ASPX")
                {
                    Session["PageAccessDenied"] = true;
                }
                lblPageHeader.Text = dt2.Rows[0]["Name"].ToString();
                Session["MainMenuURL"] = strId;
                if (!string.IsNullOrEmpty(strChkpageAccess.Trim()))
                {
                    // A non-empty Url is opened by client script, registered through ScriptManager
                    // so it also runs after a partial postback.
                    ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "go('" + strChkpageAccess + "');", true);
                }
                else
                {
                    string strUrl = "SubMenu.aspx?MenuId=" + strId + "&Menu=" + strBtnName + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString();
                    // Rows without a Url lead to SubMenu.aspx with the id, the button text and the
                    // parent id. Passing false skips the response abort, so no exception reaches
                    // the catch below.
                    Response.Redirect("SubMenu.aspx?MenuId=" + strId + "&Menu=" + strBtnName + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString(), false);
                }
            }


            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }

        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed; the page re-renders with its current controls.
            exp.WriteToLog("Menu.aspx :DynamicButton ", ex.ToString());
        }
    }

    /// <summary>
    /// Turns a range code into "from To to" using date strings computed by clImport. Codes 4, 7 and
    /// 8 have no case, so frmDt and toDt keep the values from the last call in this request. On the
    /// first call they are both empty, which gives " To ".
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
        // Because frmDt and toDt are fields, a code-4 tile listed after a code-0 tile shows the
        // current-month period.
        return (frmDt + " To " + toDt);
    }

    /// <summary>
    /// Takes the ID text after the first '-' (e.g. "Btn-45.000" gives "45.000") and reloads this
    /// page with it as FavoriteId. Page_Load then matches that value against CONTROLMASTER.Id.
    /// </summary>
    void DynamicFavLnkButton_Click(object sender, EventArgs e)
    {

        Button btn = sender as Button;
        string strId = btn.ID.ToString();
        strId = btn.ID.ToString().Substring(btn.ID.ToString().IndexOf('-') + 1);


        // Response.Redirect without false ends the request here.
        Response.Redirect("Menu.aspx?CustID=0&RecentId=&FavoriteId=" + strId);



    }

    /// <summary>
    /// Reruns the stored report for the dates the user typed. "dashboardReport" must already be in
    /// Session, and this handler has no try/catch, so a missing key fails the request.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        dgDashBoard2.CurrentPageIndex = 0;
        Session["ds"] = null;

        dashboard = Session["dashboardReport"].ToString();

        // A fresh import object is used here, separate from the clImport field that
        // getDatePeriodForTitle uses.
        CLImport.TestMailImport objClimport = new CLImport.TestMailImport();

        bool fromDateValid = true;
        bool toDateValid = true;


        // Eleven characters means a two-digit day, since dd-MMM-yyyy is 2+1+3+1+4 characters. Any
        // other length, including the 10-character single-digit-day form, is checked against
        // d-MMM-yyyy.
        if (txtFromDate.Text.Length == 11)
        {

            fromDateValid = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {

            fromDateValid = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");

        }

        if (txtToDate.Text.Length == 11)
        {

            toDateValid = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {

            toDateValid = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");

        }

        if (fromDateValid == true && toDateValid == true)
        {
            // processDataRecent is used only when strRecentId is non-empty. Both calls pass range
            // code 8 and an empty nDays, so only the typed dates bound the report.
            if (strRecentId != "")
            {
                objClimport.processDataRecent("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
            }
            else
            {
                objClimport.processData("Dataset", UserId, dashboard, 8, "", txtFromDate.Text, txtToDate.Text);
            }

            objClimport.pubReportId = dashboard;

            Session["ErrorPosition"] = "After ProcessData Call";

            DataSet dsQueryExecute = new DataSet();
            DataTable dtqueryExecute;
            // DataGrid2 is preferred, and the DataGrid1 table is wrapped otherwise, the same rule
            // as in Page_Load.
            if (objClimport.DataGrid2 != null)
            {
                dsQueryExecute = objClimport.DataGrid2;
            }
            else
            {
                dtqueryExecute = objClimport.DataGrid1;
                dsQueryExecute = objGen.DataTableToDataSet(dtqueryExecute);
            }
            // Both keys are replaced so that paging and export use this run's result.
            Session["ds"] = dsQueryExecute;
            Session["dsDashBoard2"] = dsQueryExecute;
            string strHead = "";
            string txtParty = "";
            string whereclause = "";

            exp.colGroup = objClimport.colGrpTemp;

            if (dsQueryExecute != null)
            {
                // A dataset with no tables hides the grid and shows a "No Data Exist" message
                // instead of binding.
                if (dsQueryExecute.Tables.Count > 0)
                {

                    strHead = objClimport.rptTitle;
                    string strFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    string strPath = string.Empty;

                    string pathRpt = string.Empty;

                    pathRpt = Server.MapPath(strFileName);


                    if (File.Exists(pathRpt))
                    {
                        File.Delete(pathRpt);
                    }
                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                    if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                    {
                        txtParty = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
                    }


                    // The heading carries the HTML-encoded date period, and whereclause stays
                    // empty here.
                    Header = Export_Master_Headers((string)Session["CompName"], "Dashboard", strHead + " " + txtParty, whereclause, "");
                    lblDashBoard2.Text = Header;
                    dgDashBoard2.DataSource = dsQueryExecute;
                    dgDashBoard2.DataBind();
                    panelDashboard2.Visible = true;
                    Session["bindDataTable"] = dsQueryExecute;
                    // After a successful bind the paging links are always shown, even when the
                    // table has no rows.
                    navigatorSetting(true);
                }
                else
                {
                    dgDashBoard2.Visible = false;
                    lblDashBoard2.Text = "No Data Exist";
                    lblDashBoard2.CssClass = "lblReportTitle";
                    panelDashboard2.Visible = true;

                    // The grid is already hidden, and navigation is turned off only if items
                    // remain from an earlier bind.
                    if (dgDashBoard2.Items.Count != 0)
                    {
                        navigatorSetting(false);
                    }

                }

            }
            else
            {
                // A null dataset from the import gets an error message in place of the grid.
                dgDashBoard2.Visible = false;
                lblDashBoard2.Text = "Error while processing report.Please contact Admin.";
                lblDashBoard2.CssClass = "lblReportTitle";
                panelDashboard2.Visible = true;

                if (dgDashBoard2.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }

            }

        }
        else
        {


            // Invalid dates clear the grid and hide paging without showing a message.
            dgDashBoard2.DataSource = null;
            dgDashBoard2.DataBind();

            navigatorSetting(false);
        }

        // CreateDynamicButton already ran in Page_Load for this postback. It clears btnDiv first,
        // so calling it again leaves a single set of tiles.
        dt1.Rows.Clear();
        dt2.Rows.Clear();
        CreateDynamicButton();
    }

    /// <summary>
    /// Writes the session dataset "ds" to a file and opens it in a new window. The USEEXCELOBJECT
    /// setting chooses between an Excel-automation workbook and an HTML file saved with an .xls
    /// extension.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string headerCaption = "Dashboard";
        strHead = (string)Session["rptTitle"];
        DataSet dsQueryExecute = (DataSet)Session["ds"];
        strShowDashbordAs = (string)Session["strShowDashbordAs"];
        bool boolIsEmpty = false;
        // The result counts as empty when there is no dataset or its first table has no rows. A
        // dataset with zero tables is not treated as empty here.
        if (dsQueryExecute != null && dsQueryExecute.Tables.Count > 0 && dsQueryExecute.Tables[0].Rows.Count == 0)
        {
            boolIsEmpty = true;
        }
        else if (dsQueryExecute == null)
        {
            boolIsEmpty = true;
        }
        if (boolIsEmpty == true)
        {
            // When there is nothing to export, the last bound result is shown again so the screen
            // doesn't go blank, and no file is made.
            if (Session["bindDataTable"] != null)
            {
                dgDashBoard2.DataSource = Session["bindDataTable"];
                dgDashBoard2.DataBind();
                Header = Export_Master_Headers((string)Session["CompName"], headerCaption, strHead + " " + dateExcel, strWhereClauseExcel, "");
                lblDashBoard2.Text = Header;
                panelDashboard2.Visible = true;
            }
            return;
        }

        bool boolIsExcel = false;
        // conn here is the connection created by CreateDynamicButton during Page_Load, which left
        // it closed.
        if (conn.State == ConnectionState.Closed)
        {
            conn.Open();
        }
        SqlCommand cmdIsExcel = new SqlCommand("SELECT NAME FROM SETTINGS " +
                               "WHERE ID = 'USEEXCELOBJECT'", conn);

        object countValue = cmdIsExcel.ExecuteScalar();
        if (countValue != null && countValue != DBNull.Value)
        {
            string checkedValue = countValue.ToString();
            if (!String.IsNullOrEmpty(checkedValue))
            {
                // Convert.ToBoolean accepts "true" or "false" in any case. Any other non-empty
                // text throws, and nothing in this handler catches it.
                boolIsExcel = Convert.ToBoolean(checkedValue);
            }
        }
        conn.Close();
        exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "Value of IsExcel -" + boolIsExcel);

        {
            if (boolIsExcel == true)
            {
                string strFilePath = string.Empty;
                string strFileName = string.Empty;
                string strDesp = "";
                GenClass objGenFn = new GenClass();
                // The file extension comes from the FileExtension setting, read through the
                // "ConnectionString" app setting instead of "SqlConnectionString".
                strFileName = objGenFn.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                             "select Name from Settings where id='FileExtension'");
                // Interop files go under ~/ManualExcelsheet, named after the user plus a
                // timestamp. The hh in the format is a 12-hour hour.
                strFileName = Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileName;
                string strExcelFile = Server.MapPath("~/ManualExcelsheet");
                strFilePath = System.IO.Path.Combine(strExcelFile, strFileName);
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }
                string onScreenFileName = "ManualExcelsheet/" + strFileName;

                if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                {
                    // Unlike the on-screen heading, this text is not HTML-encoded because it is
                    // written into a cell. Blank dates leave any earlier "criteriaClause" value in
                    // place.
                    Session["criteriaClause"] = "Date Period : " + txtFromDate.Text + " To " + txtToDate.Text;
                }

                // The empty date format means date-like values are written as their original text.
                GenerateExcelUsingExcelObjectForMenu((DataSet)Session["ds"], strFilePath, (string)Session["CompName"], headerCaption, "", "", (string)Session["criteriaClause"], true, true, string.Empty);
                string strScript1 = "<script language=JavaScript>window.open('" + onScreenFileName + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key "clientScript" is registered at most once per page, so a second export
                // in the same request would not open another window.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
                }

                // The grid is refreshed only if a bound result was kept. Clearing "bindDataTable"
                // afterwards means a later empty export has nothing to fall back on.
                if (Session["bindDataTable"] != null)
                {
                    dgDashBoard2.DataSource = dsQueryExecute;
                    dgDashBoard2.DataBind();

                    Header = Export_Master_Headers((string)Session["CompName"], "Dashboard", strHead + " " + strDesp, strWhereClauseExcel, "");
                    lblDashBoard2.Text = Header;
                }
                panelDashboard2.Visible = true;
                Session["bindDataTable"] = null;
            }
            else
            {

                exp.WriteToLog("Menu.aspx.cs btnExportToExcel_Click()", "oDS dataset record count -" + dsQueryExecute.Tables[0].Rows.Count);

                strShowDashbordAs = (string)Session["strShowDashbordAs"];
                exp.WriteToLog("Menu.aspx.cs btnExportToExcel_Click()", "strShowDashbordAs -" + strShowDashbordAs);
                string strContent = "";
                string txtParty = "";
                string whereclause = "";
                exp.WriteToLog("Menu.aspx.cs : btnExportToExcel_Click Function", "strHead -" + strHead + " (string)Session[UserName] -" + (string)Session["UserName"]);

                // This path writes an HTML table into a file with an .xls name in the page's
                // folder, and the browser opens that file.
                string strFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                exp.WriteToLog("Menu.aspx.cs : btnExportToExcel_Click Function", "excel File Name -" + strFileName);


                string strPath = string.Empty; ;

                string pathRpt = string.Empty;

                pathRpt = Server.MapPath(strFileName);


                if (File.Exists(pathRpt))
                {
                    File.Delete(pathRpt);
                }
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
                {
                    txtParty = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
                }
                // Export_Master_Excel returns the whole document as text. AppendText creates the
                // file because any older copy was deleted above.
                strContent = exp.Export_Master_Excel((string)Session["CompName"], headerCaption, strHead, txtParty, "", dsQueryExecute, true, true);
                StreamWriter fileWriter = File.AppendText(pathRpt);
                fileWriter.WriteLine(strContent);
                fileWriter.Close();
                exp.WriteToLog("Menu.aspx.cs btnExportToExcel_Click Function", "After Data export in excel" + pathRpt);

                exp.WriteToLog("Menu.aspx.cs btnExportToExcel_Click Function", "Value of IsExcel -" + boolIsExcel);

                if (boolIsExcel == true)
                {
                    objGen.SaveAsExcel(pathRpt);
                }


                string strScript = "<script language=JavaScript>window.open('" + strFileName + "','DashBordReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }


                // The grid is rebuilt only for display mode "0", matching the mode in which
                // Page_Load bound it.
                if (strShowDashbordAs == "0")
                {
                    dgDashBoard2.DataSource = dsQueryExecute;
                    dgDashBoard2.DataBind();

                    Header = Export_Master_Headers((string)Session["CompName"], headerCaption, strHead + " " + txtParty, whereclause, "");
                    lblDashBoard2.Text = Header;
                    panelDashboard2.Visible = true;

                    if (dgDashBoard2.Items.Count != 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Builds the workbook through Excel automation, which needs Excel on the server. Rows 1–5 hold
    /// merged heading lines, row 7 the column names, and data starts at row 8. The workbook is
    /// saved to strFilePath when it is closed in the finally block.
    /// </summary>
    public void GenerateExcelUsingExcelObjectForMenu(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        double NumericValue;
        int i = 0, j = 0, rowIndex = 0, finalColIndex = 0;
        bool boolIsNumericValue = false;
        string strValue = string.Empty;

        // Only the first table of the dataset is exported.
        DataTable dt = ds.Tables[0];

        Excel.Application ExcelObj = null;
        Excel.Workbook exbook = null;
        Excel.Worksheet exsheet = null;
        object missing = System.Reflection.Missing.Value;

        ExcelObj = new Excel.ApplicationClass();
        ExcelObj.SheetsInNewWorkbook = 1;
        exbook = (Excel.Workbook)(ExcelObj.Workbooks.Add(missing));
        exsheet = (Excel.Worksheet)exbook.Worksheets.get_Item(1);
        // The stored report title becomes the fourth heading line.
        strHead = (string)Session["rptTitle"];

        //for merging Header columns
        try
        {
            #region COMPANY HEADER 
            {
                int iHeadingRowCount = 0;
                // The five heading lines are company, caption, generation time, report title and
                // criteria.
                string[] arrRowHeader = { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), strHead, Criteria };
                string[,] arrStringArrayZeroIndex = new string[arrRowHeader.Length + 1, 1];
                // One row larger than the data: the extra last row stays null and lands as blank
                // cells in the write below.
                object[,] arrObject = new object[(dt.Rows.Count) + 1, dt.Columns.Count];
                string[,] arrStringColumnHeader = new string[1, dt.Columns.Count];

                int iStringArrayZeroIndex = 0;
                int jStringArrayFirstIndex = 0;

                for (int strHeader = 0; strHeader < arrRowHeader.Length; strHeader++)
                {
                    string strvalue = arrRowHeader[strHeader];

                    arrStringArrayZeroIndex[iStringArrayZeroIndex, jStringArrayFirstIndex] = strvalue;

                    iStringArrayZeroIndex++;
                    exsheet.get_Range("A" + iStringArrayZeroIndex.ToString(), exsheet.get_Range(exsheet.Cells[iStringArrayZeroIndex, 1], exsheet.Cells[iStringArrayZeroIndex, dt.Columns.Count])).Merge(true);
                    exsheet.get_Range("A" + iStringArrayZeroIndex.ToString(), exsheet.get_Range(exsheet.Cells[iStringArrayZeroIndex, 1], exsheet.Cells[iStringArrayZeroIndex, dt.Columns.Count])).Value2 = strvalue;
                }
                // Colours rows 1–6, which covers the five heading lines and the blank row above
                // the column names.
                exsheet.get_Range("A1", exsheet.get_Range(exsheet.Cells[1, 1], exsheet.Cells[6, dt.Columns.Count])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

                #endregion

                string strPlainValue = string.Empty;

                #region DATASET VALUES BIND TO DATAROW

                if (dt.Rows.Count > 0)
                {

                    foreach (DataRow row in dt.Rows)
                    {
                        i = 0;
                        j = 0;
                        iHeadingRowCount++;

                        foreach (DataColumn dc in dt.Columns)
                        {
                            strPlainValue = string.Empty; //while trying to findout datetime value

                            // Column names are collected while reading the first data row. With
                            // zero rows, the column-name array keeps null entries.
                            if (iHeadingRowCount == 1)
                            {
                                arrStringColumnHeader[0, i] = dt.Columns[i].ColumnName;
                                i++;
                            }

                            if (!string.IsNullOrEmpty(row[dc].ToString()))
                            {
                                strValue = row[dc].ToString();
                            }
                            else
                            {
                                strValue = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(strValue) && double.TryParse(strValue, out NumericValue) == true)
                            {
                                boolIsNumericValue = strValue.ToCharArray().All(ch => Char.IsDigit(ch) || ch == '.');
                                if (boolIsNumericValue == true && strValue.Contains("."))
                                {
                                    arrObject[rowIndex, j] = Math.Round(Convert.ToDecimal(strValue), 3);
                                }
                                else
                                {
                                    arrObject[rowIndex, j] = Convert.ToDouble(strValue);
                                }
                            }
                            else
                            {
                                // Date-like text is reformatted only when a format is given;
                                // otherwise it is kept as trimmed text.
                                if (!string.IsNullOrEmpty(strValue) && DateTime.TryParse(strValue, out DateTime dateValue) == true
                                    && string.IsNullOrEmpty(strDateFormatType) == false
                                    )
                                {
                                    strPlainValue = dateValue.ToString(strDateFormatType);
                                    arrObject[rowIndex, j] = strPlainValue.ToString().Trim();
                                }
                                else if (!string.IsNullOrEmpty(strValue))
                                {
                                    arrObject[rowIndex, j] = strValue.ToString().Trim();
                                }
                                else
                                {
                                    arrObject[rowIndex, j] = "";
                                }
                            }
                            j = j + 1;
                        }
                        rowIndex = rowIndex + 1;
                    }
                }
                exp.WriteToLog("Menu.aspx.cs:GenerateExcelUsingExcelObjectForMenu()", "Info - Dataset value bind to array object");

                #endregion

                #region COLUMN HEADER

                if (isColumnHeader == true)
                {
                    exsheet.get_Range(exsheet.Cells[7, 1], exsheet.Cells[7, dt.Columns.Count]).Value2 = arrStringColumnHeader;
                    exsheet.get_Range(exsheet.Cells[7, 1], exsheet.Cells[7, dt.Columns.Count]).Font.Bold = true;
                    exsheet.get_Range(exsheet.Cells[7, 1], exsheet.Cells[7, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
                    exp.WriteToLog("Menu.aspx.cs:GenerateExcelUsingExcelObjectForMenu()", "Info - Column header values writes in excel file");
                }



                #endregion

                #region DATA TO EXCEL

                // Rows 1 to Rows+8 are set to the text format before the values are written.
                exsheet.get_Range(exsheet.Cells[1, 1], exsheet.Cells[(dt.Rows.Count) + 8, dt.Columns.Count]).NumberFormat = "@";// Entire Work Sheet Col Align to Text

                int rowValStartCellIndex = 8;
                int rowValEndCellIndex = (dt.Rows.Count) + rowValStartCellIndex;

                // The target spans rows 8 to Rows+8, which is Rows+1 rows, the same height as
                // arrObject. With 10 data rows it fills rows 8–18.
                exsheet.get_Range(exsheet.Cells[rowValStartCellIndex, 1], exsheet.Cells[rowValEndCellIndex, dt.Columns.Count]).Value2 = arrObject;

                // Auto-fit and thin borders cover the data block plus one extra row below it.
                exsheet.get_Range(exsheet.Cells[rowValStartCellIndex, 1], exsheet.Cells[(dt.Rows.Count) + rowValStartCellIndex + 1, dt.Columns.Count]).EntireColumn.AutoFit();
                exsheet.get_Range(exsheet.Cells[rowValStartCellIndex, 1], exsheet.Cells[(dt.Rows.Count) + rowValStartCellIndex + 1, dt.Columns.Count]).Borders.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous;
                exsheet.get_Range(exsheet.Cells[rowValStartCellIndex, 1], exsheet.Cells[(dt.Rows.Count) + rowValStartCellIndex + 1, dt.Columns.Count]).Borders.Weight = Excel.XlBorderWeight.xlThin;
                exp.WriteToLog("Menu.aspx.cs:GenerateExcelUsingExcelObjectForMenu()", "Info - Data values writes in excel file");
                #endregion

                exp.WriteToLog("Menu.aspx.cs:GenerateExcelUsingExcelObjectForMenu()", "Excel downloaded successfully");

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
            // rowIndex, j and strValue still hold the position and value being handled when the
            // failure happened.
            exp.WriteToLog("GenerateExcelUsingExcelObjectForMenu()", "Error at row number=" + rowIndex + " and column Number=" + j + " and value =" + strValue);
        }
        finally
        {
            // Close with true saves to strFilePath. The application then quits and each COM
            // wrapper is released, even after a failure inside the try.
            exbook.Close(true, strFilePath, Type.Missing);

            ExcelObj.Workbooks.Close();
            ExcelObj.Quit();

            releaseObject(ExcelObj);
            releaseObject(exbook);
            releaseObject(exsheet);
        }
    }



    //Release Excel Object Mem Leaks
    void releaseObject(Object exbook)
    {
        try
        {
            // ReleaseComObject drops the runtime's reference to the COM object. Any failure is
            // only logged.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Menu.aspx.cs:releaseObject() - Excel object not released", ex.ToString());
        }
        finally
        {
            // Forces a collection after each release, which means three times per export.
            GC.Collect();
        }
    }

    #region Navigation

    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The unboxing cast needs CommandArgument to hold an int; any other type throws
        // InvalidCastException.
        dgDashBoard2.CurrentPageIndex = (int)e.CommandArgument;
        // The page index is set before BindGrid so that the grid renders the chosen page.
        BindGrid();
        Session["dgDashBoard2PgIndex"] = dgDashBoard2.CurrentPageIndex;
        Session["dgDashBoard2PgCount"] = dgDashBoard2.PageCount;
        Session["OldDataSet"] = dgDashBoard2.Items.Count;
        PageCount = Convert.ToInt32(Session["dgDashBoard2PgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        // "Pages" is the page count times the items on the current page. For example, 4 pages
        // showing 10 items gives 40, which is an estimate because the last page can be shorter.
        Session["Pages"] = PageCount * Olds;
    }

    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same as the left link: set the index, rebind from Session, then store the paging counts.
        dgDashBoard2.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["dgDashBoard2PgIndex"] = dgDashBoard2.CurrentPageIndex;
        Session["dgDashBoard2PgCount"] = dgDashBoard2.PageCount;
        Session["OldDataSet"] = dgDashBoard2.Items.Count;
        PageCount = Convert.ToInt32(Session["dgDashBoard2PgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same as the left link: set the index, rebind from Session, then store the paging counts.
        dgDashBoard2.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["dgDashBoard2PgIndex"] = dgDashBoard2.CurrentPageIndex;
        Session["dgDashBoard2PgCount"] = dgDashBoard2.PageCount;
        Session["OldDataSet"] = dgDashBoard2.Items.Count;
        PageCount = Convert.ToInt32(Session["dgDashBoard2PgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Per-request copies of the Session paging counts used to work out "Pages".
    /// </summary>
    int PageCount;
    int Olds;
    /// <summary>
    /// Rebinds the grid from the "dsDashBoard2" dataset, because paging postbacks don't rerun the
    /// report, and rebuilds the heading with the current dates.
    /// </summary>
    void BindGrid()
    {
        strHead = (string)Session["rptTitle"];

        dgDashBoard2.DataSource = (DataSet)Session["dsDashBoard2"];
        dgDashBoard2.DataBind();
        if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
        {
            dateExcel = "Date Period : " + HttpUtility.HtmlEncode(txtFromDate.Text) + " To " + HttpUtility.HtmlEncode(txtToDate.Text);
        }
        Header = Export_Master_Headers((string)Session["CompName"], "Dashboard", strHead + " " + dateExcel, strWhereClauseExcel, "");
        lblDashBoard2.Text = Header;
    }

    /// <summary>
    /// The three paging links are always shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    /// <summary>
    /// Returns the report heading as an HTML table string. The values are inserted as given, and
    /// callers HTML-encode the date text they pass in. Only OdbcException is caught; other
    /// exceptions propagate.
    /// </summary>
    public string Export_Master_Headers(string CName, string ReportTitle, string Control, string WC, string Criteria)
    {
        StringBuilder strbHeader = null;
        // These Session markers record where processing was when an error occurred.
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            strbHeader = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            strbHeader.Append("<table><table><tr><TD  style='color: #eac6c6;font-weight:bold;font-size:11px;font-family:Verdana,Arial,Helvetica,sans-serif;text-align:center;'>" +
                     " Company Name:-" + CName);

            strbHeader.Append("<tr><TD  style='color: #eac6c6;font-weight:bold;font-size:11px;font-family:Verdana,Arial,Helvetica,sans-serif;text-align:center;'>" + ReportTitle);
            strbHeader.Append("</TD></tr>");
            // The timestamp uses the server's default DateTime format, unlike the fixed
            // dd-MMM-yyyy HH:mm:ss used in the interop workbook.
            strbHeader.Append("<tr><TD  style='color: #eac6c6;font-weight:bold;font-size:11px;font-family:Verdana,Arial,Helvetica,sans-serif;text-align:center;'> Generated on " + System.DateTime.Now.ToString());
            strbHeader.Append("</TD></tr>");
            strbHeader.Append("<tr><TD  style='color: #eac6c6;font-weight:bold;font-size:11px;font-family:Verdana,Arial,Helvetica,sans-serif;text-align:center;'>" + Control);
            strbHeader.Append("</TD></tr>");
            strbHeader.Append("<tr><TD>" + WC);
            strbHeader.Append("</TD></tr>");
            strbHeader.Append("<tr><TD  style='color: #eac6c6;font-weight:bold;font-size:11px;font-family:Verdana,Arial,Helvetica,sans-serif;text-align:center;'>" + Criteria);
            strbHeader.Append("</TD></tr></table>");
        }
        catch (System.Data.Odbc.OdbcException Ex)
        {
            exp.WriteToLog("Menu.aspx.cs: Export_Master_Headers Function", Ex.ToString());
        }
        return strbHeader.ToString();
    }
}
