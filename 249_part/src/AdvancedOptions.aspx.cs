/*
 * Renders one level of a menu tree stored in CONTROLMASTER as clickable tiles, limited to rows the
 * logged-in user has in CONTROLACCESSRIGHTS, and keeps a breadcrumb trail in session. Page_Load
 * reads the tile size setting, updates the MenuHierarchy and MenuURL session lists from the query
 * string, fills up to three breadcrumb links and builds the tiles through CreateDynamicButton. A
 * tile click, or a DisplayRecent query value on first load, goes through DynamicButton_Click. That
 * handler either redirects back to this page one level deeper or, for an item without children,
 * sends the browser to the item's url. Button1_Click moves one level up or back to the dashboard,
 * and all methods share one SqlConnection field, opening and closing it around their queries.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class AdvancedOptions : System.Web.UI.Page
{
    /// <summary>
    /// Rows for the current level's tiles, filled by CreateDynamicButton; Fill adds to whatever
    /// rows the table already holds.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Fallback results in DynamicButton_Click: first all children of the clicked item, then the
    /// item itself looked up by Id.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Children of the clicked item that have no Url, the first lookup DynamicButton_Click tries.
    /// </summary>
    DataTable dt2 = new DataTable();
    Export exp = new Export();
    string strLoginId = "";
    string defaultTileSize = "";
    /// <summary>
    /// Tile height and width in pixels from the comma-separated DefaultTileSize setting, e.g.
    /// "100,150" gives height 100 and width 150.
    /// </summary>
    string[] strSize;
    /// <summary>
    /// Created in Page_Load on every request and shared by all handlers; each method opens it
    /// before its queries and closes it in finally.
    /// </summary>
    SqlConnection conn;

    /// <summary>
    /// Set by Page_Load from the DisplayRecent query value before it calls DynamicButton_Click
    /// directly, so that handler can find an id without a sender button.
    /// </summary>
    string strRecentReport = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["CurrentPage"] = "advance";
        strLoginId = (string)Session["LoginId"];
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());


        try
        {
            conn.Open();

            SqlCommand cmd1 = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // ExecuteScalar returns null when the setting row is missing, so ToString throws and
            // the catch below logs it and skips the rest of Page_Load.
            defaultTileSize = cmd1.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');

            string strMenu = Request.QueryString["MenuId"].ToString();
            string strMenuName = Request.QueryString["Menu"].ToString();
            string strMainMenuId = Request.QueryString["MainMenuId"].ToString();

            // Button1_Click reads MainMenuId to choose between going up a level and returning to
            // the dashboard.
            Session["MainMenuId"] = Request.QueryString["MainMenuId"].ToString();
            Session["MasterMenu"] = Request.QueryString["MenuId"].ToString();


            if (Session["MenuHierarchy"] != null)
            {
                // Contains is a substring test on the whole comma-joined string, so a name that is
                // part of an earlier name counts as already present.
                if (!Session["MenuHierarchy"].ToString().Contains(Request.QueryString["Menu"].ToString()))
                {
                    // A new level: its name and its full query string are appended, so entry n of
                    // MenuHierarchy and entry n of MenuURL describe the same breadcrumb.
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString() + "," + Request.QueryString["Menu"].ToString();


                    if (Session["MenuURL"] != null) { Session["MenuURL"] = Session["MenuURL"] + "," + Request.QueryString.ToString(); }

                    string[] strMURL = Session["MenuURL"].ToString().Split(',');

                    string[] strbreadURL1 = Session["MenuHierarchy"].ToString().Split(',');

                    // Up to three breadcrumb links are filled, each pointing back to this page
                    // with the stored query string of that level; btn1 and btn2 appear with the
                    // second and third links.
                    if (strbreadURL1[0] != "" || strbreadURL1[0] != null) { lblLink1.Title = strbreadURL1[0]; lblLink1.InnerText = strbreadURL1[0]; lblLink1.HRef = "AdvancedOptions.aspx?" + strMURL[0]; }

                    if (strbreadURL1.Length > 1)
                    {
                        if (strbreadURL1[1] != "" || strbreadURL1[1] != null) { lblLink2.Title = strbreadURL1[1]; lblLink2.InnerText = strbreadURL1[1]; lblLink2.HRef = "AdvancedOptions.aspx?" + strMURL[1]; btn1.Visible = true; }
                    }

                    if (strbreadURL1.Length > 2)
                    {
                        if (strbreadURL1[2] != "" || strbreadURL1[2] != null) { lblLink3.Title = strbreadURL1[2]; lblLink3.InnerText = strbreadURL1[2]; lblLink3.HRef = "AdvancedOptions.aspx?" + strMURL[2]; btn2.Visible = true; }
                    }

                }
                else
                {
                    // Returning to a level already in the trail cuts the string just after the
                    // first occurrence of that name, e.g. "Home,Reports,Sales" with Menu "Reports"
                    // becomes "Home,Reports".
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString().Substring(0, Session["MenuHierarchy"].ToString().IndexOf(Request.QueryString["Menu"].ToString()) + Request.QueryString["Menu"].ToString().Length);

                    string[] strbreadURL1 = Session["MenuHierarchy"].ToString().Split(',');

                    // MenuURL is cut back to the same number of entries so it stays aligned with MenuHierarchy.
                    if (Session["MenuURL"] != null)
                    {
                        string[] strAllURL = Session["MenuURL"].ToString().Split(',');
                        if (strAllURL.Length > strbreadURL1.Length)
                            Session["MenuURL"] = String.Join(",", strAllURL, 0, strbreadURL1.Length);
                    }

                    string[] strMURL = Session["MenuURL"].ToString().Split(',');

                    if (strbreadURL1[0] != "" || strbreadURL1[0] != null) { lblLink1.Title = strbreadURL1[0]; lblLink1.InnerText = strbreadURL1[0]; lblLink1.HRef = "AdvancedOptions.aspx?" + strMURL[0]; }

                    if (strbreadURL1.Length > 1)
                    {
                        if (strbreadURL1[1] != "" || strbreadURL1[1] != null) { lblLink2.Title = strbreadURL1[1]; lblLink2.InnerText = strbreadURL1[1]; lblLink2.HRef = "AdvancedOptions.aspx?" + strMURL[1]; btn1.Visible = true; }
                    }

                    if (strbreadURL1.Length > 2)
                    {
                        if (strbreadURL1[2] != "" || strbreadURL1[2] != null) { lblLink3.Title = strbreadURL1[2]; lblLink3.InnerText = strbreadURL1[2]; lblLink3.HRef = "AdvancedOptions.aspx?" + strMURL[2]; btn2.Visible = true; }
                    }
                }
            }
            else
            {
                // First visit in this session: the trail starts with this menu alone.
                Session["MenuHierarchy"] = Request.QueryString["Menu"].ToString();
                Session["MenuURL"] = Request.QueryString.ToString();

                lblLink1.Title = Request.QueryString["Menu"].ToString(); lblLink1.InnerText = Request.QueryString["Menu"].ToString(); lblLink1.HRef = "AdvancedOptions.aspx?" + Request.QueryString.ToString();
            }

            string V = Session["MenuHierarchy"].ToString();


            // Tiles are rebuilt on every request, postbacks included, because dynamically added
            // buttons must exist again for ASP.NET to raise their Click events.
            CreateDynamicButton(Session["MasterMenu"].ToString());

            // Only on an initial GET with a non-empty DisplayRecent value; the page is passed as
            // sender, so the handler takes its id from strRecentReport.
            if (!IsPostBack && (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != ""))
            {
                strRecentReport = Request.QueryString["DisplayRecent"].ToString();

                DynamicButton_Click(sender, e);
            }


        }
        catch (Exception ex)
        {
            // Any failure, including a missing query value, is only logged; whatever was set
            // before it still renders.
            exp.WriteToLog("AdvancedOptions.aspx.cs :PageLoad Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Loads the accessible children of menuid and adds one colored tile per row to panelButton,
    /// sizing the inner container so the tiles sit side by side. Session["MainMenu"] records the
    /// level shown, which Button1_Click uses to find the parent.
    /// </summary>
    private void CreateDynamicButton(String menuid)
    {
        try
        {
            Session["MainMenu"] = menuid;
            String mnuId = Request.QueryString["MenuId"].ToString();

            panelButton.Visible = false;

            // Rows flagged selected are left out, and menuid ordering sets the tile order.
            String sSQL = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and Main_Menu_Id=@MainMenuId";
            sSQL += "  and CONTROLACCESSRIGHTS.UserId=@UserId  and isnull(selected,0)!=1  order by menuid ";

            SqlCommand cmd = new SqlCommand(sSQL, conn);
            cmd.CommandTimeout = 30;
            cmd.Parameters.AddWithValue("@MainMenuId", menuid);
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = cmd;

            // Callers may leave the connection open, so it is closed and reopened here, then
            // closed again in finally.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }

            conn.Open();
            adapter.Fill(dt);

            panelButton.Controls.Clear();

            int intX = 0;
            inner.Style["width"] = intX + "px";

            //For Tile button creation 
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string bttnId = dt.Rows[i]["Id"].ToString();

                string tileTextColor = dt.Rows[i]["TILE_COLOR"].ToString();
                // TILE_COLOR holds "r,g,b", e.g. "0,120,215"; fewer than three parts or
                // non-numeric parts throw and end tile building in the catch.
                string[] strTileIdcolor = tileTextColor.Split(',');

                Button button1 = new Button();

                //Set tile height
                button1.Height = int.Parse(strSize[0]);

                //Set tile width
                button1.Width = int.Parse(strSize[1]);

                // The id embeds the row's Id, e.g. an Id of 12.000 gives "Btn-12.000", which
                // DynamicButton_Click parses back.
                button1.ID = "Btn-" + bttnId.ToString();
                button1.Text = dt.Rows[i]["Alias"].ToString();
                button1.ToolTip = dt.Rows[i]["Name"].ToString();
                button1.CssClass = "TileButton";

                button1.BackColor = System.Drawing.Color.FromArgb(int.Parse(strTileIdcolor[0]), int.Parse(strTileIdcolor[1]), int.Parse(strTileIdcolor[2]));

                button1.Attributes.Add("onMouseOver", "this.className='hooverTileButton'");
                button1.Attributes.Add("onMouseOut", "this.className='staticTileButton'");

                button1.Attributes.Add("onclick", "this.style.text-decoration: none;");

                button1.Click += new EventHandler(DynamicButton_Click);

                panelButton.Controls.Add(new LiteralControl("<div class=\"panelRecent\" >"));
                panelButton.Controls.Add(button1);
                panelButton.Controls.Add(new LiteralControl("</div>"));

                // Each tile reserves its width plus 20 pixels, so three 150-pixel tiles make the
                // container 3 × 170 = 510px wide.
                intX = intX + int.Parse(strSize[1]) + 20;
            }

            inner.Style["width"] = intX + "px";
            inner.Style["height"] = int.Parse(strSize[0]) + "px";

            // Reached only when every row was handled, so any failure leaves the panel hidden.
            panelButton.Visible = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :CreateDynamicButton Operation ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Resolves the chosen item by trying three lookups in turn: children without a Url (dt2), then
    /// any children (dt1), then the item itself by Id. Finding children means the item is a
    /// submenu, so the page redirects to itself with that item as MenuId; with no children, a
    /// startup script calls go() with the item's url.
    /// </summary>
    private void DynamicButton_Click(object sender, System.EventArgs e)
    {


        try
        {
            // The leaf branch refills the cleared panel through CreateDynamicButton; the other
            // branches redirect away.
            panelButton.Controls.Clear();

            string strBtnId = "";

            Button button1 = sender as Button;

            if (button1 != null)
            {
                button1 = (sender as Button);
                strBtnId = button1.ID.ToString();

                // Strips the "Btn-" prefix and then everything from the first dot, e.g.
                // "Btn-12.000" gives "12".
                strBtnId = button1.ID.ToString().Substring(button1.ID.ToString().IndexOf('-') + 1);
                strBtnId = strBtnId.Remove(strBtnId.IndexOf("."));
            }
            else if (strRecentReport != "")
            {
                string[] strRecent = strRecentReport.Split('_');

                // The id is the second-to-last underscore-separated part, e.g. "R_12_3" gives
                // "12"; a value without an underscore makes the index -1 and throws.
                strBtnId = strRecent[(strRecent.Length - 2)];
            }

            Session["btnId"] = strBtnId;

            string sSQL = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and (Url is NULL or Url = '') and Main_Menu_Id=@MainMenuId";
            sSQL += "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1   order by menuid ";

            SqlCommand cmd = new SqlCommand(sSQL, conn);
            cmd.CommandTimeout = 30;
            cmd.Parameters.AddWithValue("@MainMenuId", strBtnId);
            cmd.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());

            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = cmd;

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }

            conn.Open();
            adapter.Fill(dt2);



            SqlCommand cmd1 = null;

            // No Url-less children: the query runs again without the Url filter, so children that
            // carry a Url still make the item a submenu.
            if (dt2.Rows.Count == 0)
            {
                sSQL = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Main_Menu_Id=@MainMenuId";
                sSQL += "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1  order by menuid ";

                cmd1 = new SqlCommand(sSQL, conn);
                cmd1.CommandTimeout = 30;
                cmd1.Parameters.AddWithValue("@MainMenuId", strBtnId);
                cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());

                SqlDataAdapter adapter1 = new SqlDataAdapter();
                adapter1.SelectCommand = cmd1;


                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }

                conn.Open();
                adapter1.Fill(dt1);

                // Still no children, so the item is a leaf and is fetched by its own Id, sent with
                // a ".000" suffix because the parsed tile id has no decimals.
                if (dt1.Rows.Count == 0)
                {
                    sSQL = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId   and Id=@Id";
                    sSQL += "  and CONTROLACCESSRIGHTS.UserId=@UserId and isnull(selected,0)!=1   order by menuid ";


                    cmd1 = new SqlCommand(sSQL, conn);
                    cmd1.CommandTimeout = 30;
                    cmd1.Parameters.AddWithValue("@Id", strBtnId + ".000");
                    cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
                    adapter1 = new SqlDataAdapter();
                    adapter1.SelectCommand = cmd1;


                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    conn.Open();
                    // dt1 was empty before this fill, so Rows[0] is the item itself; no matching
                    // row makes Rows[0] throw into the catch.
                    adapter1.Fill(dt1);

                    string toURL = "";

                    // For a recent-report entry the DisplayRecent value is passed on to the target
                    // page; otherwise the plain url is also kept in Session["URL"].
                    if (strRecentReport != "")
                    {
                        toURL = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {
                        toURL = dt1.Rows[0]["url"].ToString();
                        Session["URL"] = toURL;
                    }

                    lblPageHeader.Text = dt1.Rows[0]["Alias"].ToString();

                    Session["SubMenu"] = strBtnId;

                    // Refills the panel cleared at the top of this method and sets
                    // Session["MainMenu"] to the leaf item.
                    CreateDynamicButton(strBtnId);

                    dt1.Rows.Clear();

                    // JavaScriptStringEncode keeps quotes in the url from breaking the go('...')
                    // call.
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(),
           "ScriptRegistration", "go('" + HttpUtility.JavaScriptStringEncode(toURL) + "');", true);


                    return;
                }
                else
                {
                    // The tile's alias becomes the Menu breadcrumb name on the next load.
                    Response.Redirect("AdvancedOptions.aspx?MenuId=" + strBtnId + "&Menu=" + HttpUtility.UrlEncode(button1 != null ? button1.Text : GetMenuAlias(strBtnId)) + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString());
                }
            }
            else
            {
                // The Menu value becomes the next breadcrumb name; without a sender button the
                // alias is read from the database instead.
                Response.Redirect("AdvancedOptions.aspx?MenuId=" + strBtnId + "&Menu=" + HttpUtility.UrlEncode(button1 != null ? button1.Text : GetMenuAlias(strBtnId)) + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :DynamicButton_Click ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Reads the Alias of the item whose Id equals strBtnId as numeric(18,3), using the connection
    /// the caller already opened; no row gives an empty string.
    /// </summary>
    private string GetMenuAlias(string strBtnId)
    {
        SqlCommand cmdAlias = new SqlCommand("select Alias from CONTROLMASTER where ID=CAST(@Id AS numeric(18,3))", conn);
        cmdAlias.Parameters.AddWithValue("@Id", strBtnId + ".000");
        object alias = cmdAlias.ExecuteScalar();
        return alias == null ? "" : alias.ToString();
    }

    /// <summary>
    /// Goes up one level by finding the parent of Session["MainMenu"], trimming the last " -&gt; "
    /// segment of MenuHierarchy and redirecting here with that parent. A MainMenuId of "0" or a
    /// missing parent leads to the dashboard, and a negative parent id leaves the page as it is.
    /// </summary>
    public void Button1_Click(object sender, EventArgs e)
    {

        try
        {
            string breadText = "";
            if (Session["MainMenuId"].ToString() != "0")
            {
                // Page_Load closed the connection in its finally, so this postback handler opens
                // it again.
                conn.Open();
                SqlCommand cmd1 = new SqlCommand("select ID, Alias from CONTROLMASTER where ID = (select Main_Menu_Id from CONTROLMASTER where ID=CAST(@MainMenu AS numeric(18,3)))  and isnull(selected,0)!=1 ", conn);
                cmd1.Parameters.AddWithValue("@MainMenu", Session["MainMenu"].ToString() + ".000");
                SqlDataReader dr = cmd1.ExecuteReader();

                if (dr.Read())
                {

                    // Id text such as "5.000" becomes "5" for the MenuId query value.
                    string strBtnId = dr["ID"].ToString().Substring(0, dr["ID"].ToString().IndexOf('.'));
                    breadText = dr["Alias"].ToString();
                    if (int.Parse(strBtnId) >= 0)
                    {
                        //if the user is going one level UP in the hierarchy then delete last menu
                        if(Session["MenuHierarchy"] != null && Session["MenuHierarchy"].ToString().Contains(" -> "))
                            Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString().Substring(0, Session["MenuHierarchy"].ToString().LastIndexOf(" -> "));
                        else
                            Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString();

                        // Session["MainMenuId"] is carried over unchanged into the new request.
                        Response.Redirect("AdvancedOptions.aspx?MenuId=" + strBtnId + "&Menu=" + HttpUtility.UrlEncode(breadText) + "&MainMenuId=" + Session["MainMenuId"].ToString());
                    }
                }
                else
                {
                    Response.Redirect("DashBoard_NewDesign.aspx?CustID=0&RecentId=&FavoriteId=");
                }
            }
            else
            {
                Response.Redirect("DashBoard_NewDesign.aspx?CustID=0&RecentId=&FavoriteId=");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :DynamicButton_Click ", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
