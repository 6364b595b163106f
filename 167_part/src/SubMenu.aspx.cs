/*
 * Renders a tile menu of the controls one menu level holds for the logged-in user, and keeps a
 * breadcrumb trail of visited menus in session state. On every request Page_Load checks the login
 * session and rebuilds up to three breadcrumb links from the comma-joined MenuHierarchy and
 * MenuURL session strings. It then calls CreateDynamicButton, which loads the child controls the
 * user has rights to and emits them as image tiles with server buttons. A tile click reaches
 * DynamicButton_Click, which works out the chosen menu id. It then either redirects back to this
 * page one level down or, for a leaf, loads the leaf's URL and hands it to the client-side go
 * script. All three methods share one SqlConnection field, and each closes and reopens it around
 * its own queries.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

/// <summary>
/// SubMenu is drilldown menu provide by date for who will use application.
/// </summary>
public partial class SubMenu : System.Web.UI.Page
{
    /// <summary>
    /// Rows that CreateDynamicButton turns into tiles; the page object and so this table are
    /// created anew for each request.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Fallback results in DynamicButton_Click: first all children of the clicked menu, then the
    /// leaf row looked up by its own Id.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Children of the clicked menu that have no Url, filled by DynamicButton_Click.
    /// </summary>
    DataTable dt2 = new DataTable();
    /// <summary>
    /// Logger that each method's catch block writes the exception text to.
    /// </summary>
    Export exp = new Export();
    string strLoginId = "";
    /// <summary>
    /// Raw DefaultTileSize setting, split on commas into strSize.
    /// </summary>
    string defaultTileSize = "";
    string[] strSize;
    string strRecentReport = "";
    /// <summary>
    /// Tiles per row; starts at 3 and is replaced by the NoOfMenus setting when that setting has a
    /// value.
    /// </summary>
    int intCntCloseDiv = 3;
    string strQuery = string.Empty;
    /// <summary>
    /// Created in Page_Load, which ASP.NET runs before postback event handlers such as
    /// DynamicButton_Click, so the handler can reuse it.
    /// </summary>
    SqlConnection conn;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a UserId in session the user is sent to the login page and none of the menu work
        // runs.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        Session["CurrentPage"] = "advance";
        strLoginId = (string)Session["LoginId"];
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // If settings has no DefaultTileSize row, ExecuteScalar returns null and ToString
            // throws, so the catch logs it and no tiles are drawn.
            defaultTileSize = cmd.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');
            // All three query values are required: a missing key gives null, ToString throws, and
            // the load ends in the catch block.
            string url = Request.QueryString["MenuId"].ToString();
            string strUrl = Request.QueryString["Menu"].ToString();
            string strmenuId = Request.QueryString["MainMenuId"].ToString();
            Session["MainMenuId"] = Request.QueryString["MainMenuId"].ToString();

            // MasterMenu is the menu whose children are drawn as tiles, read back when
            // CreateDynamicButton is called below.
            Session["MasterMenu"] = Request.QueryString["MenuId"].ToString();
            // MenuHierarchy holds menu names joined by commas and MenuURL the matching query
            // strings in the same order, so entry k of one pairs with entry k of the other when
            // the links are built.
            if (Session["MenuHierarchy"] != null)
            {
                // Contains tests substrings of the whole joined string; a name not found there is
                // treated as a deeper level and appended.
                if (!Session["MenuHierarchy"].ToString().Contains(Request.QueryString["Menu"].ToString()))
                {
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString() + "," + Request.QueryString["Menu"].ToString();

                    if (Session["MenuURL"] != null)
                    {
                        // Request.QueryString.ToString() gives this request's encoded query
                        // string, for example MenuId=10&Menu=Sales&MainMenuId=1, so each link can
                        // rebuild the exact request.
                        Session["MenuURL"] = Session["MenuURL"] + "," + Request.QueryString.ToString();
                    }

                    string[] strurl = Session["MenuURL"].ToString().Split(',');

                    // Only the first three trail entries become links (lblMenu, lblLink2,
                    // lblLink3); btn1 and btn2 are shown along with the second and third.
                    string[] strUrls = Session["MenuHierarchy"].ToString().Split(',');
                    if (strUrls[0] != "" || strUrls[0] != null)
                    {
                        lblMenu.Title = strUrls[0];
                        lblMenu.InnerText = strUrls[0];
                        lblMenu.HRef = "SubMenu.aspx?" + strurl[0].ToString();
                    }

                    if (strUrls.Length > 1)
                    {
                        if (strUrls[1] != "" || strUrls[1] != null)
                        {
                            lblLink2.Title = strUrls[1];
                            lblLink2.InnerText = strUrls[1];
                            lblLink2.HRef = "SubMenu.aspx?" + strurl[1].ToString();
                            btn1.Visible = true;
                        }
                    }

                    if (strUrls.Length > 2)
                    {
                        if (strUrls[2] != "" || strUrls[2] != null)
                        {
                            lblLink3.Title = strUrls[2];
                            lblLink3.InnerText = strUrls[2];
                            lblLink3.HRef = "SubMenu.aspx?" + strurl[2].ToString();
                            btn2.Visible = true;
                        }
                    }

                }
                else
                {
                    // Going back to a menu already in the trail cuts everything after it: for
                    // "Reports,Sales,Monthly" and Menu=Sales, IndexOf gives 8, plus length 5 is
                    // 13, and Substring(0,13) leaves "Reports,Sales".
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString().Substring(0, Session["MenuHierarchy"].ToString().IndexOf(Request.QueryString["Menu"].ToString()) + Request.QueryString["Menu"].ToString().Length);

                    string[] strUrls = Session["MenuHierarchy"].ToString().Split(',');

                    if (Session["MenuURL"] != null)
                    {
                        if (Session["MenuURL"].ToString().Contains(Request.QueryString.ToString()))
                        {
                            // The URL trail is cut the same way at this request's query string, so
                            // names and URLs stay aligned.
                            Session["MenuURL"] = Session["MenuURL"].ToString().Substring(0, Session["MenuURL"].ToString().IndexOf(Request.QueryString.ToString()) + Request.QueryString.ToString().Length);
                        }
                    }

                    string[] strurl = Session["MenuURL"].ToString().Split(',');

                    if (strUrls[0] != "" || strUrls[0] != null)
                    {
                        lblMenu.Title = strUrls[0];
                        lblMenu.InnerText = strUrls[0];
                        lblMenu.HRef = "SubMenu.aspx?" + strurl[0].ToString();

                    }

                    if (strUrls.Length > 1)
                    {
                        if (strUrls[1] != "" || strUrls[1] != null)
                        {
                            lblLink2.Title = strUrls[1];
                            lblLink2.InnerText = strUrls[1];
                            lblLink2.HRef = "SubMenu.aspx?" + strurl[1].ToString();
                            btn1.Visible = true;
                        }
                    }

                    if (strUrls.Length > 2)
                    {
                        if (strUrls[2] != "" || strUrls[2] != null)
                        {
                            lblLink3.Title = strUrls[2];
                            lblLink3.InnerText = strUrls[2];
                            lblLink3.HRef = "SubMenu.aspx?" + strurl[2].ToString();
                            btn2.Visible = true;
                        }
                    }

                }

            }
            else
            {
                // First menu visited in this session: both trails start with this request alone.
                Session["MenuHierarchy"] = Request.QueryString["Menu"].ToString();
                Session["MenuURL"] = Request.QueryString.ToString();
                lblMenu.Title = Request.QueryString["Menu"].ToString();
                lblMenu.InnerText = Request.QueryString["Menu"].ToString();
                lblMenu.HRef = "SubMenu.aspx?" + Request.QueryString.ToString();
            }

            string strHierarchy = Session["MenuHierarchy"].ToString();

            // Tiles are rebuilt on every request, including postbacks, because dynamic buttons
            // must exist again with the same IDs before the event stage for ASP.NET to route a
            // click to DynamicButton_Click.
            CreateDynamicButton(Session["MasterMenu"].ToString());

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SubMenu.aspx.cs :PageLoad Operation ", ex.ToString());
        }
        finally
        {
            // Page_Load opened the connection itself, so it makes sure it is closed whatever path
            // the code took.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }
    }

    /// <summary>
    /// CreateDynamicButton method used to dynamically create menu name with image as tiles.
    /// </summary>
    /// <param name="menuid">Params: menuid</param>
    /// <returns>Return: NILL</returns>
    private void CreateDynamicButton(string menuid)
    {
        try
        {
            // Clearing first makes a second call in the same request, as from DynamicButton_Click
            // for a leaf, replace the tiles instead of adding to them.
            btnDiv.Controls.Clear();
            Session["MainMenu"] = menuid;
            string userid = Request.QueryString["MenuId"].ToString();

            string cnt = string.Empty;
            string cnt1 = string.Empty;
            strQuery = "";
            // Children of menuid (rows whose Main_Menu_Id equals it) that have an access-rights
            // row for the logged-in user, excluding rows with selected = 1 (null counts as 0),
            // ordered by menuid.
            strQuery = "  select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id=@MenuId";
            strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@UserId " + " and isnull(selected,0)!=1" + " order by menuid ";
            SqlCommand cmd = new SqlCommand(strQuery, conn);
            cmd.Parameters.AddWithValue("@MenuId", menuid);
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // Closing and reopening gives the fill a freshly opened connection whatever state the
            // caller left it in.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt);

            // Counts the controls one level further down, the children of each child, that the
            // user has rights to.
            strQuery = "select count(*) from CONTROLMASTER c,CONTROLACCESSRIGHTS " +
                        " ca where c.main_menu_id in(select id from CONTROLMASTER where Main_Menu_Id=@MenuId) and c.Id=" +
                        "ca.ControlId and ca.UserId=@UserId";
            SqlCommand cmdCnt = new SqlCommand(strQuery, conn);
            cmdCnt.Parameters.AddWithValue("@MenuId", menuid);
            cmdCnt.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmdCnt.CommandTimeout = 0;
            object objectscnt = cmdCnt.ExecuteScalar();
            if (objectscnt != null && objectscnt != DBNull.Value)
            {
                cnt = objectscnt.ToString();
                Convert.ToInt32(cnt);
            }


            // NoOfMenus sets intCntCloseDiv; a missing row or null value leaves the current value
            // in place.
            strQuery = "select name from settings where id='NoOfMenus'";
            SqlCommand command = new SqlCommand(strQuery, conn);
            command.CommandTimeout = 0;
            object objects = command.ExecuteScalar();
            if (objects != null && objects != DBNull.Value)
            {
                cnt1 = objects.ToString();
                intCntCloseDiv = Convert.ToInt32(cnt1);
            }

            // i counts tiles in the current row; 0 means a new row div must be opened before the
            // next tile.
            int i = 0;

            for (int j = 0; j < dt.Rows.Count; j++)
            {

                string ArgValue = dt.Rows[j]["Id"].ToString();
                string color = dt.Rows[j]["TILE_COLOR"].ToString();
                string strMenuDesc = dt.Rows[j]["MenuDescription"].ToString();
                string strMenuImg = dt.Rows[j]["MenuImage"].ToString();
                Button btn;
                string[] colors;
                colors = color.Split(',');
                // Rows with an empty TILE_COLOR are passed over entirely: no markup, no button,
                // and i is unchanged.
                if (color != "")
                {

                    btn = new Button();

                    // DynamicButton_Click parses the menu id back out of this ID (Btn-10.12 gives
                    // 10), so the prefix and the hyphen must stay as they are.
                    btn.ID = "Btn-" + ArgValue.ToString();
                    btn.Text = dt.Rows[j]["Alias"].ToString();
                    btn.ToolTip = dt.Rows[j]["Name"].ToString();
                    btn.CssClass = "TileButton";

                    btn.Style.Add("white-space", "normal");
                    btn.Style.Add("word-break", " keep-all");
                    btn.Style.Add("background-color", "transparent");
                    btn.Style.Add("text-align", "left");
                    btn.Style.Add("color", "black");
                    btn.Style.Add("font-weight", "bold");
                    btn.Attributes.Add("onclick", "this.style.text-decoration: none;");

                    btn.Click += new EventHandler(DynamicButton_Click);

                    btn.Attributes.Add("float", "right");

                    // The picture is MenuImage under App_Themes/MetroStyle, or defaultMenu.jpg
                    // when empty. The img carries the row Id and Alias and calls imageClick in the
                    // browser, a path separate from the server button.
                    if (!string.IsNullOrEmpty(strMenuImg))
                    {
                        if (i == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }

                        if (i >= 0 && i <= intCntCloseDiv)
                        {
                            // Column width is 12 / intCntCloseDiv in integer division. For
                            // example, 3 per row gives col-md-4 and 5 gives col-md-2. A value of 0
                            // throws DivideByZeroException, which the catch logs, ending tile
                            // output there.
                            btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-" + 12 / intCntCloseDiv + "\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + strMenuImg + "\" id=\"" + ArgValue.ToString() + "\" name=\"" + dt.Rows[j]["Alias"].ToString() + "\" title=\"" + dt.Rows[j]["Alias"].ToString() + "\"   style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                            i++;
                        }
                    }
                    else
                    {
                        if (i == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }

                        if (i >= 0 && i <= intCntCloseDiv)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-" + 12 / intCntCloseDiv + "\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + ArgValue.ToString() + "\" name=\"" + dt.Rows[j]["Alias"].ToString() + "\" title=\"" + dt.Rows[j]["Alias"].ToString() + "\"   style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                            i++;
                        }
                    }
                    // The button lands inside the open row div. The following literal closes that
                    // div, adds the description, and closes the col-md-8, col-md-12 and column
                    // divs opened for this tile.
                    btnDiv.Controls.Add(btn);
                    btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + strMenuDesc + " </span></div></div></div></div>"));

                    // When the row is full the outer col-md-12 div is closed and the counter
                    // restarts; with 3 per row, tiles one to three share a row and the fourth
                    // opens a new one.
                    if (intCntCloseDiv == i)
                    {
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        i = 0;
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
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }
    }

    /// <summary>
    /// DynamicButton_Click method used to open the navigation page after click the page or img link.
    /// </summary>
    /// <param name="sender">Params: sender</param>
    /// <param name="e">Params: e</param>
    /// <returns>Return: NILL</returns>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        try
        {
            string menuid = string.Empty;
            string strMasterMenu = "";
            // The current Menu name is the default; it is replaced by the button text or the
            // hidden image name below.
            string strText = Request.QueryString["Menu"].ToString();
            Button button = sender as Button;
            // A tile button gives the id through its own ID; any other sender falls to the
            // branches below.
            if (button != null)
            {
                button = sender as Button;

                //Remove the "Btn-" Value from the Argument
                menuid = button.ID.ToString(); // now Btn-10.12
                menuid = button.ID.ToString().Substring(button.ID.ToString().IndexOf('-') + 1); //now 10.12 but the id might be Btn-10 only  so control wont come under if condition
                if (menuid.IndexOf(".") >= 0)
                {
                    menuid = menuid.Remove(menuid.IndexOf("."));//now remove "." after 10 or remain as 10 only if it is not 10.12 
                }
                strText = button.Text;
            }
            else if (strRecentReport != "")
            {
                string[] strRecentReports = strRecentReport.Split('_');
                menuid = strRecentReports[strRecentReports.Length - 2];
                strText = button.Text;
            }
            else
            {
                // Image clicks reach here without a Button sender, so the id and name come from
                // the hdnImageId and hdnImageName fields, with any decimal part cut as for
                // buttons.
                menuid = hdnImageId.Value.ToString();
                strText = hdnImageName.Value.ToString();
                if (menuid.IndexOf(".") >= 0)
                {
                    menuid = menuid.Remove(menuid.IndexOf("."));//now remove "." after 10 or remain as 10 only if it is not 10.12 
                }
            }

            Session["btnId"] = menuid;

            // First looks for children of the chosen menu that have no Url, which are themselves
            // menus to drill into.
            string strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                    "" + " and (Url is NULL or Url = '') and Main_Menu_Id=@MenuId";
            strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1" + "  order by menuid ";
            SqlCommand cmd = new SqlCommand(strQuery, conn);
            cmd.Parameters.AddWithValue("@MenuId", menuid);
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt2);

            SqlCommand cmd1 = null;
            // No URL-less children: the query is repeated for all children whatever their Url.
            if (dt2.Rows.Count == 0)
            {
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                 "" + "  and Main_Menu_Id=@MenuId";
                strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1" + "  order by menuid ";
                cmd1 = new SqlCommand(strQuery, conn);
                cmd1.Parameters.AddWithValue("@MenuId", menuid);
                cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                cmd1.CommandTimeout = 30;
                SqlDataAdapter da1 = new SqlDataAdapter();
                da1.SelectCommand = cmd1;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                da1.Fill(dt1);
                // No children at all means a leaf, so the control is looked up by its own Id,
                // formed as menuid plus ".000" (10 becomes 10.000).
                if (dt1.Rows.Count == 0)
                {
                    strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                     "" + "  and Id=@Id";
                    strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1" + "  order by menuid ";
                    cmd1 = new SqlCommand(strQuery, conn);
                    cmd1.Parameters.AddWithValue("@Id", menuid + ".000");
                    cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    cmd1.CommandTimeout = 30;
                    SqlDataAdapter da2 = new SqlDataAdapter();
                    da2.SelectCommand = cmd1;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    // If no control has that Id, Rows[0] below throws and the catch logs it.
                    da2.Fill(dt1);
                    string strURL = "";
                    if (strRecentReport != "")
                    {
                        strURL = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {
                        strURL = dt1.Rows[0]["url"].ToString();
                        Session["URL"] = strURL;
                    }
                    lblPageHeader.Text = dt1.Rows[0]["Alias"].ToString();
                    btn3.Visible = true;
                    Session["SubMenu"] = menuid;
                    // Redraws the tiles for the leaf's menu id. CreateDynamicButton closes the
                    // shared connection in its finally, so nothing after this may query it.
                    CreateDynamicButton(menuid);
                    dt1.Rows.Clear();
                    Session["PageAccessDenied"] = true;
                    // The URL is placed inside single quotes in the startup script that calls the
                    // page's go function.
                    ScriptManager.RegisterStartupScript(this.Page, GetType(), "ScriptRegistration", "go('" + strURL + "');", true);
                }
                else
                {
                    // Children exist but all have URLs: reload this page one level down, with Menu
                    // set to the clicked text so Page_Load appends it to the trail.
                    Response.Redirect("SubMenu.aspx?MenuId=" + menuid + "&Menu=" + strText + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString());
                }
            }
            else
            {
                ClientScript.RegisterStartupScript(this.GetType(), "scriptid", "window.parent.location.href='r.aspx'", true);
                // Menus exist beneath the chosen one: reload this page with it as MenuId, taking
                // MainMenuId from the first returned row.
                Response.Redirect("SubMenu.aspx?MenuId=" + menuid + "&Menu=" + strText + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SubMenu.aspx.cs :DynamicButton_Click ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
}
