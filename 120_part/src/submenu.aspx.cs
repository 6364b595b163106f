/*
 * Renders a tile-style submenu page. On each load it checks the user's right to this page through
 * the CONTROLMASTER and CONTROLACCESSRIGHTS tables, keeps a breadcrumb trail of visited menus in
 * session, and builds one tile per accessible child menu item. Page_Load runs the ODBC access
 * check, opens the shared SqlConnection and calls CreateDynamicButton, which rebuilds the tiles
 * into btnDiv and wires each tile button to DynamicButton_Click. On a click, the handler resolves
 * the menu Id and reopens this page one level down when the item has children; otherwise it looks
 * up the item's own URL and passes it to client script. The session keys LoginId, MenuHierarchy
 * and MenuURL carry state between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;
using System.Web.UI.HtmlControls;


public partial class SubMenu : System.Web.UI.Page
{
    /// <summary>
    /// Rows of the child items shown as tiles, filled by CreateDynamicButton. That method clears it
    /// first because it can run twice in one request, from Page_Load and again from
    /// DynamicButton_Click.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// dt1 receives the clicked item's children when dt2 found none, and otherwise the item's own
    /// row looked up by Id; it is cleared after use.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// dt2 holds the clicked item's children that have no Url, that is, further submenus.
    /// </summary>
    DataTable dt2 = new DataTable();
    Export exp = new Export();
    string strLoginId = "";
    string defaultTileSize = "";
    string[] strSize;
    String strRecentReport = "";
    /// <summary>
    /// Tiles per row before the row div is closed; 3 unless the NoOfMenus setting overrides it in
    /// CreateDynamicButton.
    /// </summary>
    int intCntCloseDiv = 3;
    string strQuery = string.Empty;
    /// <summary>
    /// Convert.ToBoolean on a missing setting (null) gives false, so without the key the non-Okta
    /// login pages are used.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    OdbcCommand cmdUrl;
    OdbcConnection conUrl;
    OdbcCommand cm;
    /// <summary>
    /// Set when the access check redirects to Menu.aspx. A redirect with endResponse false lets the
    /// page lifecycle, postback events included, continue, so DynamicButton_Click tests this flag
    /// and returns at once.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // SubMenu aspx page will re-directed based on login user
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The request path with all slashes removed is matched against CONTROLMASTER.Url:
            // /SubMenu.aspx becomes SubMenu.aspx, and /app/SubMenu.aspx would become
            // appSubMenu.aspx.
            String Url = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
                conUrl.Open();
            // Returns a row only when the logged-in user holds an access right on the control
            // registered for this URL; the subquery takes the first matching Id.
            string str = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(str, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
            object u = cm.ExecuteScalar();
            // Access is refused only when the page is registered in CONTROLMASTER but the user has
            // no right on it; a URL with no CONTROLMASTER entry passes this check.
            if (u == null && cmdUrl.ExecuteScalar() != null)
            {
                // Passing false keeps the thread running; CompleteRequest skips the rest of the
                // pipeline, while the return and isAccessDenied stop this page's own work.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("SubMenu.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            // Any failure in the access check sends the user to a login page, the Okta one or the
            // dynamic login depending on IsOktaLogin.
            if (conUrl != null) conUrl.Close();
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", ex.ToString());
        }

        // With Okta enabled, an unauthenticated request goes to the Okta entry page.
        // Response.Redirect with one argument ends the response, so nothing below runs for that
        // request.
        if (IsOktaLogin && !Request.IsAuthenticated)
        {
            Response.Redirect("DefaultOkta.aspx");
        }

                // A session without UserId counts as logged out.
                if (Session["UserId"] == null)
            {
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }

                Response.Redirect("DynamicLogin.html");
                return;

            }

            Session["CurrentPage"] = "advance";
            strLoginId = (string)Session["LoginId"];

            // conn is shared with CreateDynamicButton and DynamicButton_Click; each of them closes
            // and reopens it, and the finally blocks close it.
            conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());

        try
        {
            //open the connection//
            conn.Open();
            SqlCommand cmdDefaultTileSize = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            
            // DefaultTileSize is read as a comma-separated list into strSize. If the settings row
            // is missing, ExecuteScalar returns null, the ToString call throws into the catch
            // below, and no tiles are built.
            defaultTileSize = cmdDefaultTileSize.ExecuteScalar().ToString();

            strSize = defaultTileSize.Split(',');
            // MenuId, Menu and MainMenuId must all be in the query string. A missing one throws,
            // the error is logged, and the page renders without tiles or breadcrumbs.
            string strMenuId = Request.QueryString["MenuId"].ToString();
            string strMenuString = Request.QueryString["Menu"].ToString();
            String strMainMenuId = Request.QueryString["MainMenuId"].ToString();
            Session["MainMenuId"] = strMainMenuId;
            Session["MasterMenu"] = strMenuId;

            // MenuHierarchy holds the visited menu names and MenuURL the matching query strings,
            // both comma-joined in the same order, so entry n of one pairs with entry n of the
            // other for the breadcrumb links.
            if (Session["MenuHierarchy"] != null)
            {

                // A menu not yet in the trail is appended, one level deeper.
                if (!Session["MenuHierarchy"].ToString().Contains(Request.QueryString["Menu"].ToString()))
                {
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString() + "," + Request.QueryString["Menu"].ToString();
                    if (Session["MenuURL"] != null)
                    {
                        Session["MenuURL"] = Session["MenuURL"] + "," + Request.QueryString.ToString();
                    }

                    string[] arrMenuURL = Session["MenuURL"].ToString().Split(',');
                    string[] arrMenuText = Session["MenuHierarchy"].ToString().Split(',');

                    // Only the first three levels get a link: lblMenu, then lblLink2 with its
                    // separator btn1, then lblLink3 with btn2. Deeper entries stay in session but
                    // are not shown.
                    if (arrMenuText[0] != "" || arrMenuText[0] != null)
                    {
                        lblMenu.Title = arrMenuText[0];
                        lblMenu.InnerText = arrMenuText[0];
                        lblMenu.HRef = "SubMenu.aspx?" + arrMenuURL[0];
                    }

                    if (arrMenuText.Length > 1)
                    {
                        if (arrMenuText[1] != "" || arrMenuText[1] != null)
                        {
                            lblLink2.Title = arrMenuText[1];
                            lblLink2.InnerText = arrMenuText[1];
                            lblLink2.HRef = "SubMenu.aspx?" + arrMenuURL[1];
                            btn1.Visible = true;
                        }
                    }

                    if (arrMenuText.Length > 2)
                    {
                        if (arrMenuText[2] != "" || arrMenuText[2] != null)
                        {
                            lblLink3.Title = arrMenuText[2];
                            lblLink3.InnerText = arrMenuText[2];
                            lblLink3.HRef = "SubMenu.aspx?" + arrMenuURL[2];
                            btn2.Visible = true;
                        }
                    }
                }
                else
                {
                    // Revisiting a menu already in the trail cuts the trail back so it ends at
                    // that menu. With Sales,Reports,Monthly and Menu=Reports, IndexOf gives 6;
                    // adding the length 7 gives 13, which leaves Sales,Reports.
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString().Substring(0, (Session["MenuHierarchy"].ToString().IndexOf(Request.QueryString["Menu"].ToString()) + Request.QueryString["Menu"].ToString().Length));
                    string[] arrMenuText = Session["MenuHierarchy"].ToString().Split(',');
                    // The URL trail is cut the same way at the current query string, but only when
                    // it contains that string.
                    if (Session["MenuURL"] != null && Session["MenuURL"].ToString().Contains(Request.QueryString.ToString()))
                    {
                        Session["MenuURL"] = Session["MenuURL"].ToString().Substring(0, Session["MenuURL"].ToString().IndexOf(Request.QueryString.ToString()) + Request.QueryString.ToString().Length);
                    }
                    string[] arrMenuURL = Session["MenuURL"].ToString().Split(',');

                    if (arrMenuText[0] != "" || arrMenuText[0] != null)
                    {
                        lblMenu.Title = arrMenuText[0];
                        lblMenu.InnerText = arrMenuText[0];
                        lblMenu.HRef = "SubMenu.aspx?" + arrMenuURL[0];
                    }

                    if (arrMenuText.Length > 1)
                    {
                        if (arrMenuText[1] != "" || arrMenuText[1] != null)
                        {
                            lblLink2.Title = arrMenuText[1];
                            lblLink2.InnerText = arrMenuText[1];
                            lblLink2.HRef = "SubMenu.aspx?" + arrMenuURL[1];
                            btn1.Visible = true;
                        }
                    }

                    if (arrMenuText.Length > 2)
                    {
                        if (arrMenuText[2] != "" || arrMenuText[2] != null)
                        {
                            lblLink3.Title = arrMenuText[2];
                            lblLink3.InnerText = arrMenuText[2];
                            lblLink3.HRef = "SubMenu.aspx?" + arrMenuURL[2];
                            btn2.Visible = true;
                        }
                    }
                }
            }
            else
            {
                // First menu of the session: the trail starts with this menu and its query string.
                Session["MenuHierarchy"] = Request.QueryString["Menu"].ToString();
                Session["MenuURL"] = Request.QueryString.ToString();
                lblMenu.Title = Request.QueryString["Menu"].ToString();
                lblMenu.InnerText = Request.QueryString["Menu"].ToString();
                lblMenu.HRef = "SubMenu.aspx?" + Request.QueryString.ToString();
            }

            String MenuText = Session["MenuHierarchy"].ToString();
            // Tiles are built in Page_Load on postbacks too, so the dynamic buttons exist again
            // before ASP.NET raises their Click event.
            CreateDynamicButton(Session["MasterMenu"].ToString());
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SubMenu.aspx.cs :PageLoad Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Stores menuid in Session MainMenu, loads into dt the user's accessible children of that menu
    /// that are not marked selected, and emits grid markup into btnDiv: a row wrapper, then for
    /// each item an image, the tile Button and its description.
    /// </summary>
    private void CreateDynamicButton(string menuid)
    {
        try
        {
            btnDiv.Controls.Clear();
            Session["MainMenu"] = menuid;
            String strMenuMatchId = Request.QueryString["MenuId"].ToString();


            // Children are matched on Main_Menu_Id and limited to the logged-in user's rights.
            // Rows with selected = 1 are excluded, with null counting as 0, and results are
            // ordered by menuid.
            SqlCommand cmdMenuNC = new SqlCommand("  select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id=@Main_Menu_Id"
                + "  and CONTROLACCESSRIGHTS.UserId= @UserId and isnull(selected,0)!=1  order by menuid ", conn);
            cmdMenuNC.Parameters.Add(new SqlParameter("@Main_Menu_Id", SqlDbType.VarChar)).Value = menuid;
            cmdMenuNC.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar)).Value = Session["LoginId"].ToString();
            cmdMenuNC.CommandTimeout = 30;
            SqlDataAdapter adptMenu = new SqlDataAdapter();
            adptMenu.SelectCommand = cmdMenuNC;
            
            // Closing first lets the method run whether or not the caller left conn open.
            if (conn.State == ConnectionState.Open) conn.Close();
            conn.Open();
            dt.Rows.Clear();
            adptMenu.Fill(dt);

            string strCount = string.Empty;
            // Counts the user's accessible items whose parent is itself a child of menuid.
            strQuery = "select count(*) from CONTROLMASTER c,CONTROLACCESSRIGHTS  ca where c.main_menu_id in(select id from CONTROLMASTER where Main_Menu_Id=@Main_Menu_Id) ";
            strQuery += "and c.Id=ca.ControlId and ca.UserId=@UserId";
           
            SqlCommand cmdCount = new SqlCommand(strQuery, conn);
            cmdCount.CommandTimeout = 0;
            cmdCount.Parameters.Add(new SqlParameter("@Main_Menu_Id", OdbcType.VarChar)).Value = menuid;
            cmdCount.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar)).Value = Session["LoginId"].ToString();
            object result = cmdCount.ExecuteScalar();

            if (result != null && result != DBNull.Value)
            {
                strCount = result.ToString();
                int.Parse(strCount);
            }

            // A NoOfMenus row replaces the default tiles per row; a non-numeric value throws and
            // is logged by the catch.
            strQuery = "select name from settings where id='NoOfMenus'";
            SqlCommand cmdGetMenus = new SqlCommand(strQuery, conn);
            cmdGetMenus.CommandTimeout = 0;
            object resultMenus = cmdGetMenus.ExecuteScalar();

            if (resultMenus != null && resultMenus != DBNull.Value)
            {
                string strCountMenus = resultMenus.ToString();
                intCntCloseDiv = Convert.ToInt32(strCountMenus);
            }

            //Record the numbers of button to know when the DIV should be closed
            int intCount = 0;
            // Rows with an empty TILE_COLOR get no tile and do not advance intCount.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                String strBtnId = dt.Rows[i]["Id"].ToString();
                String strColors = dt.Rows[i]["TILE_COLOR"].ToString();
                String strMDesc = dt.Rows[i]["MenuDescription"].ToString();
                String MenuImage = dt.Rows[i]["MenuImage"].ToString();

                if (strColors != "")
                {
                   

                    // The button ID embeds the row Id after Btn-; DynamicButton_Click recovers the
                    // Id from it.
                    Button btn = new Button();
                    btn.ID = "Btn-" + strBtnId.ToString();
                    btn.Text = dt.Rows[i]["Alias"].ToString();
                    btn.ToolTip = dt.Rows[i]["Name"].ToString();
                    btn.CssClass = "TileButton";
                    btn.Style.Add("white-space", "normal");
                    btn.Style.Add("word-break", " keep-all");
                    btn.Style.Add("background-color", "transparent");
                    btn.Style.Add("text-align", "left");
                    btn.Style.Add("color", "black");
                    btn.Style.Add("font-size", "15px");
                    btn.Style.Add("font-weight", "bold");
                    btn.Attributes.Add("onclick", "this.style.text-decoration: none;");
                    // The handler is attached on each rebuild, because a dynamic button's Click
                    // only fires if the button was recreated and wired before the postback event
                    // stage.
                    btn.Click += new EventHandler(DynamicButton_Click);
                    btn.Attributes.Add("float", "right");// ADD ON 28-NOV-2017 FOR SHOW ON RIGHT IN MENU

                    // Items with a MenuImage show that file from App_Themes/MetroStyle; the others
                    // show defaultMenu.jpg.
                    if (!String.IsNullOrEmpty(MenuImage))
                {
                    // intCount 0 marks a new row, so a col-md-12 wrapper is opened.
                    if (intCount == 0)
                    {
                        btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                    }

                    if (intCount >= 0 && intCount <= intCntCloseDiv)
                    {
                        // Each tile's column width is 12 / intCntCloseDiv by integer division: 3
                        // per row gives col-md-4, and 5 per row gives col-md-2. A setting of 0
                        // throws DivideByZeroException, which the catch logs.
                        btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-" + 12 / intCntCloseDiv + "\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + MenuImage + "\" id=\"" + strBtnId.ToString() + "\" name=\"" + dt.Rows[i]["Alias"].ToString() + "\" title=\"" + dt.Rows[i]["Alias"].ToString() + "\" " + "  style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                        intCount++;
                    }
                    }
                    else
                    {
                        if (intCount == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }

                        if (intCount >= 0 && intCount <= intCntCloseDiv)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-" + 12 / intCntCloseDiv + "\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + strBtnId.ToString() + "\" name=\"" + dt.Rows[i]["Alias"].ToString() + "\" title=\"" + dt.Rows[i]["Alias"].ToString() + "\" " + "  style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                        
                            intCount++;
                        }
                    }
                    btnDiv.Controls.Add(btn);
                    // Closes the tile's inner divs after the button and adds its description text.
                    btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + strMDesc + " </span></div></div></div></div>"));
                    // After a row's last tile the row wrapper is closed and the count reset. With
                    // 3 per row, tiles 1 to 3 share one row and tile 4 opens a new one.
                    if (intCntCloseDiv == intCount)// Check for close div
                    {
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        intCount = 0;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :CreateDynamicButton Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) conn.Close();
        }
    }

        /// <summary>
        /// Reads the IMPORTINGPROCESS setting through its own ODBC connection and returns its text.
        /// It returns an empty string when the row is missing or the query fails.
        /// </summary>
        private string ReplaceImageImporting()
        {
            string connection = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn1 = new OdbcConnection(connection);
            string strImporting = string.Empty;
            conn1.Open();
            try
            {
                OdbcCommand cmdGetImporting = new OdbcCommand("select name from settings where id='IMPORTINGPROCESS'", conn1);
                if (cmdGetImporting.ExecuteScalar() != null)
                {
                    object importing = cmdGetImporting.ExecuteScalar();
                    strImporting = importing.ToString();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SubMenu.aspx.cs :GetDataFromDataBase Operation ", ex.ToString());
            }
            finally
            {
                if (conn1.State == ConnectionState.Open) conn1.Close();
            }

            return strImporting;
        }
        /// <summary>
        /// Handles a tile or image click. It finds the clicked item's children and either reopens
        /// this page one level down or, for a leaf, resolves the item's URL and sends it to the
        /// browser.
        /// </summary>
        protected void DynamicButton_Click(Object sender, EventArgs e)
    {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
            string strMenuId = "";
            String strMenutext = "";
            string[] IfRecentReport;


            Button btnsender = sender as Button;
            if (btnsender != null)
            {
                btnsender = sender as Button;
                strMenuId = btnsender.ID.ToString();
                // For an ID such as Btn-12.000, the text after the hyphen is 12.000, and removing
                // from the first dot leaves 12.
                strMenuId = btnsender.ID.ToString().Substring(btnsender.ID.ToString().IndexOf('-') + 1);
                strMenuId = strMenuId.Remove(strMenuId.IndexOf("."));
                strMenutext = btnsender.Text;
            }
            else if (strRecentReport != "")
            {
                IfRecentReport = strRecentReport.Split('_');
                strMenuId = IfRecentReport[IfRecentReport.Length - 2];
                strMenutext = btnsender.Text;
            }
                else
                {
                    // Otherwise the Id and text come from the hidden fields hdnImageId and
                    // hdnImageName; an empty Id is left as it is.
                    strMenuId = hdnImageId.Value.ToString();
                    strMenutext = hdnImageName.Value.ToString();
                    if (strMenuId.Length > 0)
                    {
                        strMenuId = strMenuId.Remove(strMenuId.IndexOf("."));
                    }
                }

            // Session btnId keeps the short Id, without its decimal part.
            Session["btnId"] = strMenuId;


                // First lookup: children with no Url, that is, submenus. If any exist, the page is
                // reopened with this item as the menu.
                string strCmdText = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and (Url is NULL or Url = '') and Main_Menu_Id= @Main_Menu_Id";
            strCmdText += "  and CONTROLACCESSRIGHTS.UserId= @UserId and isnull(selected,0)!=1   order by menuid ";

            SqlCommand cmdChilds = new SqlCommand(strCmdText, conn);
                cmdChilds.CommandTimeout = 30;
                cmdChilds.Parameters.Add(new SqlParameter("@Main_Menu_Id", SqlDbType.VarChar)).Value = strMenuId;
                cmdChilds.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar)).Value = Session["LoginId"].ToString();
                SqlDataAdapter adptFlag = new SqlDataAdapter();
                adptFlag.SelectCommand = cmdChilds;

                if (conn.State == ConnectionState.Open) conn.Close();
                conn.Open();
                adptFlag.Fill(dt2);

                // Second lookup: any children at all, with or without a Url.
                if (dt2.Rows.Count == 0)
                {
                    strCmdText = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Main_Menu_Id= @Main_Menu_Id";
                    strCmdText += "  and CONTROLACCESSRIGHTS.UserId= @UserId and isnull(selected,0)!=1  order by menuid ";
                    cmdChilds = new SqlCommand(strCmdText, conn);
                    cmdChilds.CommandTimeout = 30;
                    cmdChilds.Parameters.Add(new SqlParameter("@Main_Menu_Id", SqlDbType.VarChar)).Value = strMenuId;
                    cmdChilds.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar)).Value = Session["LoginId"].ToString();
                    adptFlag = new SqlDataAdapter();
                    adptFlag.SelectCommand = cmdChilds;

                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Open();
                    adptFlag.Fill(dt1);
                    // No children means a leaf. Its own row is fetched by Id, which is rebuilt by
                    // appending .000 to the short Id, so 12 becomes 12.000.
                    if (dt1.Rows.Count == 0)
                    {


                        strCmdText = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Id= @Id";
                        strCmdText += " and CONTROLACCESSRIGHTS.UserId= @UserId and isnull(selected,0)!=1 order by menuid ";
                        cmdChilds = new SqlCommand(strCmdText, conn);
                        cmdChilds.CommandTimeout = 30;
                        cmdChilds.Parameters.Add(new SqlParameter("@Id", SqlDbType.VarChar)).Value = strMenuId + ".000";
                        cmdChilds.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar)).Value = Session["LoginId"].ToString();
                        adptFlag = new SqlDataAdapter();
                        adptFlag.SelectCommand = cmdChilds;

                        if (conn.State == ConnectionState.Open) conn.Close();
                        conn.Open();
                        adptFlag.Fill(dt1);

                        String Url = "";
                    if (strRecentReport != "")
                    {
                            Url = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {
                        // The leaf's Url is also kept in Session URL.
                        Url = dt1.Rows[0]["url"].ToString();

                            //ADD ON 23-AUg-2017 FOR ADD DYNAMIC IFRAME FOR RECENT REPORTS
                            Session["URL"] = Url;
                        }
                        // Shows the leaf's Alias as the page header and reveals btn3; Session
                        // SubMenu records the leaf Id.
                        lblPageHeader.Text = dt1.Rows[0]["Alias"].ToString();
                        btn3.Visible = true;

                        Session["SubMenu"] = strMenuId;
                      
                        if (!string.IsNullOrEmpty(Url))
                        {
                            // A null or empty IsBlockAccessForImporting counts as true, so such
                            // items are blocked while importing runs.
                            object isBlockAccessForImporting = dt1.Rows[0]["IsBlockAccessForImporting"];
                            bool IsBlackAccessForImporting = true;
                            if (isBlockAccessForImporting != DBNull.Value && !string.IsNullOrEmpty(isBlockAccessForImporting.ToString()))
                            {
                                IsBlackAccessForImporting = Convert.ToBoolean(dt1.Rows[0]["IsBlockAccessForImporting"]);
                            }
                            string strImporting = ReplaceImageImporting();
                            // When IMPORTINGPROCESS is 1 and the item is blocked, page4.aspx is
                            // opened instead of the item's Url.
                            if (strImporting == "1")
                            {
                                if (IsBlackAccessForImporting)
                                { Url = "page4.aspx"; }
                            }
                        }
                        // Tiles are rebuilt for the leaf Id, replacing the current contents of
                        // btnDiv; dt1 is then cleared for the next lookup.
                        CreateDynamicButton(strMenuId);
                        dt1.Rows.Clear();

                        Session["PageAccessDenied"] = true;

                        // The final URL is passed to the client-side go function as a startup
                        // script, so the browser opens it rather than a server redirect.
                        ScriptManager.RegisterStartupScript(Page, GetType(), "ScriptRegistration", "go('" + Url + "');", true);
                    }

                    else
                    {
                        // Items with children reopen this page with the clicked Id as MenuId, its
                        // text as Menu and the children's Main_Menu_Id as MainMenuId. Page_Load
                        // then adds that level to the breadcrumb trail.
                        Response.Redirect("SubMenu.aspx?MenuId=" + strMenuId + "&Menu=" + strMenutext + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString());
                    }
                }
                else
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "scriptid", "window.parent.location.href='r.aspx'", true);
                    Response.Redirect("SubMenu.aspx?MenuId=" + strMenuId + "&Menu=" + strMenutext + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SubMenu.aspx.cs :DynamicButton_Click ", ex.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

    /// <summary>
    /// Created in Page_Load; CreateDynamicButton and DynamicButton_Click depend on Page_Load having
    /// run first.
    /// </summary>
    SqlConnection conn;
}
