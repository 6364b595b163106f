/*
 * Builds a tile menu page for one menu level. Each load checks the session login, keeps a
 * comma-separated breadcrumb trail of menu names and query strings in session, and shows up to
 * three breadcrumb links. It then loads the child entries the user has rights to and lays them out
 * as image tiles, each with a server button, several to a row. Clicking a tile either redirects to
 * SubMenu.aspx one level deeper or, for an entry with no children, rebuilds the tiles and asks the
 * client to open that entry's url. One SqlConnection field serves all three methods; each closes
 * it in its finally block and logs any exception instead of rethrowing.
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

public partial class SubMenu : System.Web.UI.Page
{
    protected HtmlAnchor lblMenu;
    protected Button btn1;
    protected HtmlAnchor lblLink2;
    protected Button btn2;
    protected HtmlAnchor lblLink3;
    protected Button btn3;
    protected Label lblPageHeader;
    protected HtmlGenericControl btnDiv;
    protected ImageButton btn_Image;
    protected HtmlInputHidden hdnImageId;
    protected HtmlInputHidden hdnImageName;
    protected HtmlIframe ifurl;
    protected HtmlGenericControl panelDashboard;

    /// <summary>
    /// Tile rows for the current menu; CreateDynamicButton fills this table and walks it to build
    /// the tiles.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Child entries of a clicked tile, and then the entry itself, looked up by its full Id when it
    /// has no children.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Children of a clicked tile whose Url is null or empty; any row here sends the click to a
    /// deeper menu level.
    /// </summary>
    DataTable dt2 = new DataTable();
    /// <summary>
    /// Logger used by every catch block to record a label and the exception text.
    /// </summary>
    Export exp = new Export();
    private string strLoginId = "";
    private string defaultTileSize = "";
    String[] strSize;
    SqlConnection conn;
    private string strRecentReport = "";
    /// <summary>
    /// Tiles per row. It stays 3 unless the NoOfMenus setting is present, and it must be nonzero
    /// because 12 is divided by it to get the grid column width.
    /// </summary>
    private int intCntCloseDiv=3;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a UserId in session the user is sent to the login page and nothing else runs.
        if (Session["UserId"] == null)
        {
            Response.Redirect("DynamicLogin.html");
            return;
        }
        Session["CurrentPage"] = "advance";
        strLoginId = (String)Session["LoginId"];
        // Kept in a field so CreateDynamicButton and DynamicButton_Click reuse the same connection
        // within the request.
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        try
        {
            conn.Open();
            SqlCommand SelQuery1 = new SqlCommand("select name from settings where id='DefaultTileSize'", conn);
            // ExecuteScalar returns null when the settings row is missing; ToString then throws,
            // and the catch logs it before any breadcrumb or tile is built.
            defaultTileSize = SelQuery1.ExecuteScalar().ToString();
            strSize = defaultTileSize.Split(',');

            // All three query keys are required. A missing one makes ToString throw, which is
            // logged and leaves the page without breadcrumbs or tiles.
            String MenuId = Request.QueryString["MenuId"].ToString();
            String Menu = Request.QueryString["Menu"].ToString();
            String Main_Menu_Id = Request.QueryString["MainMenuId"].ToString();
            Session["MainMenuId"] = Request.QueryString["MainMenuId"].ToString();

            // MasterMenu is the menu id whose tiles are built at the end of this method.
            Session["MasterMenu"] = Request.QueryString["MenuId"].ToString();

            // MenuHierarchy holds the visited menu names and MenuURL the matching query strings,
            // both comma-separated and in the same order, so entry n of one pairs with entry n of
            // the other.
            if (Session["MenuHierarchy"] != null)
            {

                // Revisiting a menu already in the trail cuts the trail just after its first
                // occurrence. With Home,Sales,Reports and Menu=Sales, IndexOf gives 5, plus length
                // 5 is 10, and the trail becomes Home,Sales.
                if (Session["MenuHierarchy"].ToString().Contains(Request.QueryString["Menu"].ToString()))
                {
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString().Substring(0, Session["MenuHierarchy"].ToString().IndexOf(Request.QueryString["Menu"].ToString()) + Request.QueryString["Menu"].ToString().Length);
                    string[] str = Session["MenuHierarchy"].ToString().Split(new char[] { ',' });
                    if (Session["MenuURL"] != null)
                    {
                        // The URL trail is cut the same way at the current query string, so both
                        // trails keep the same length.
                        if (Session["MenuURL"].ToString().Contains(Request.QueryString.ToString()))
                        {

                            Session["MenuURL"] = Session["MenuURL"].ToString().Substring(0, Session["MenuURL"].ToString().IndexOf(Request.QueryString.ToString()) + Request.QueryString.ToString().Length);
                        }
                    }

                    // Indexing str1 by the positions of str assumes MenuURL has at least as many
                    // entries as MenuHierarchy.
                    string[] str1 = Session["MenuURL"].ToString().Split(new char[] { ',' });
                    if (str[0] != "" || str[0] != null)
                    {
                        // At most the first three trail entries are shown: lblMenu always,
                        // lblLink2 together with btn1, and lblLink3 together with btn2.
                        lblMenu.Title = str[0];
                        lblMenu.InnerText = str[0];
                        lblMenu.HRef = "SubMenu.aspx?" + str1[0];
                    }
                    if (str.Length > 1)
                    {
                        if (str[1] != "" || str[1] != null)
                        {
                            lblLink2.Title = str[1];
                            lblLink2.InnerText = str[1];
                            lblLink2.HRef = "SubMenu.aspx?" + str1[1];
                            btn1.Visible = true;
                        }
                    }

                    if (str.Length > 2)
                    {
                        if (str[2] != "" || str[2] != null)
                        {
                            lblLink3.Title = str[2];
                            lblLink3.InnerText = str[2];
                            lblLink3.HRef = "SubMenu.aspx?" + str1[2];
                            btn2.Visible = true;
                        }
                    }
                }
                else
                {
                    // A menu not yet in the trail is appended to both trails.
                    Session["MenuHierarchy"] = Session["MenuHierarchy"].ToString() + "," + Request.QueryString["Menu"].ToString();
                    if (Session["MenuURL"] != null)
                    {

                        // MenuURL is appended only when it already exists; if it is missing, the
                        // Split below throws and the catch logs it.
                        Session["MenuURL"] = Session["MenuURL"] + "," + Request.QueryString.ToString();
                    }

                    string[] str = Session["MenuHierarchy"].ToString().Split(new char[] { ',' });
                    string[] str1 = Session["MenuURL"].ToString().Split(new char[] { ',' });

                    if (str[0] != "" || str[0] != null)
                    {
                        lblMenu.Title = str[0];
                        lblMenu.InnerText = str[0];
                        lblMenu.HRef = "SubMenu.aspx?" + str1[0];
                    }

                    if (str.Length > 1)
                    {
                        if (str[1] != "" || str[1] != null)
                        {
                            lblLink2.Title = str[1];
                            lblLink2.InnerText = str[1];
                            lblLink2.HRef = "SubMenu.aspx?" + str1[1];
                            btn1.Visible = true;
                        }
                    }

                    if (str.Length > 2)
                    {
                        if (str[2] != "" || str[2] != null)
                        {
                            lblLink3.Title = str[2];
                            lblLink3.InnerText = str[2];
                            lblLink3.HRef = "SubMenu.aspx?" + str1[2];
                            btn2.Visible = true;
                        }
                    }
                }
            }
            else
            {
                // With no trail in session, the current menu starts a new one-entry trail, and its
                // link points back to this same query.
                Session["MenuHierarchy"] = Request.QueryString["Menu"].ToString();
                Session["MenuURL"] = Request.QueryString.ToString();
                lblMenu.Title = Request.QueryString["Menu"].ToString();
                lblMenu.InnerText = Request.QueryString["Menu"].ToString();
                lblMenu.HRef = "SubMenu.aspx?" + Request.QueryString.ToString();

            }

            String strHierarchy = Session["MenuHierarchy"].ToString();
            // Tiles are built only after the breadcrumb setup, from the MenuId query value stored
            // in MasterMenu.
            CreateDynamicButton(Session["MasterMenu"].ToString());
        }
        catch (Exception selectException)
        {
            exp.WriteToLog("SubMenu.aspx.cs :PageLoad Operation ", selectException.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Renders the tiles for one menu id into btnDiv. It loads the child entries the user has
    /// rights to and that are not marked selected, reads the tiles-per-row setting, and then emits
    /// raw HTML around one server Button per entry. Page_Load calls it on every request, so the
    /// buttons exist again on postback and their Click events can reach DynamicButton_Click;
    /// DynamicButton_Click calls it again for a leaf entry.
    /// </summary>
    private void CreateDynamicButton(String menuid)
    {

        try
        {
            btnDiv.Controls.Clear();
            Session["MainMenu"] = menuid;
            String MenuId = Request.QueryString["MenuId"].ToString();
            string countAllMenu = string.Empty;
            string countOfMenusProfile = string.Empty;
            string strCountAllMenu = "  select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId and Main_Menu_Id=@MenuId";
            strCountAllMenu = strCountAllMenu + "  and CONTROLACCESSRIGHTS.UserId=@LoginId  and isnull(selected,0)!=1  order by menuid ";
            SqlCommand comm = new SqlCommand(strCountAllMenu, conn);
            comm.Parameters.AddWithValue("@MenuId", menuid);
            comm.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());

            comm.CommandTimeout = 30;
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = comm;
            // The connection is closed and reopened so the fill starts from an open connection,
            // whatever state the caller left it in.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            adapter.Fill(dt);

            strQuery = "select count(*) from CONTROLMASTER c,CONTROLACCESSRIGHTS  ca where c.main_menu_id in(select id from CONTROLMASTER where Main_Menu_Id=@MenuId) ";
            strQuery = strQuery + "and c.Id=ca.ControlId and ca.UserId=@LoginId";
            comm = new SqlCommand(strQuery, conn);
            comm.CommandTimeout = 0;
            comm.Parameters.AddWithValue("@MenuId", menuid);
            comm.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());
            Object objCount = comm.ExecuteScalar();
            if (objCount != null && objCount != DBNull.Value)
            {
                countAllMenu = objCount.ToString();
                Convert.ToInt32(countAllMenu);
            }

            // NoOfMenus sets how many tiles share a row. When the row or value is missing, the
            // default of 3 stays; a non-numeric value makes Convert throw, which is logged, and no
            // tiles are rendered.
            strQuery = "select name from settings where id='NoOfMenus'";
            comm = new SqlCommand(strQuery, conn);
            comm.CommandTimeout = 0;
            Object obj = comm.ExecuteScalar();
            if (obj != null && obj != DBNull.Value)
            {
                countOfMenusProfile = obj.ToString();
                intCntCloseDiv = Convert.ToInt32(countOfMenusProfile);
            }
            
            // Counts the tiles in the row now open; 0 means no row div is open.
            int iCloseDiv = 0;
            
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = dt.Rows[i]["Id"].ToString();
                string strTileColor = dt.Rows[i]["TILE_COLOR"].ToString();
                string strDescription = dt.Rows[i]["MenuDescription"].ToString();
                string strImage = dt.Rows[i]["MenuImage"].ToString();
                String[] strSize = strTileColor.Split(',');
                // Entries with an empty TILE_COLOR get no tile at all and do not count toward a
                // row.
                if (strTileColor != "")
                {
                    Button b = new Button();

                    // The button ID carries the entry Id after "Btn-", which DynamicButton_Click
                    // parses back; for Id 12.005 the ID is Btn-12.005.
                    b.ID = "Btn-" + str.ToString();
                    b.Text = dt.Rows[i]["Alias"].ToString();
                    b.ToolTip = dt.Rows[i]["Name"].ToString();
                    b.CssClass = "TileButton";
                    b.Style.Add("white-space", "normal");
                    b.Style.Add("word-break", " keep-all");
                    b.Style.Add("background-color", "transparent");
                    b.Style.Add("text-align", "left");
                    b.Style.Add("color", "black");
                    b.Style.Add("font-weight", "bold");
                    b.Attributes.Add("onclick", "this.style.text-decoration: none;");

                    // The handler has to be attached on every request for a postback click to be
                    // raised.
                    b.Click += new EventHandler(DynamicButton_Click);

                    //Button Color
                    b.Attributes.Add("float", "right");
                    if (!string.IsNullOrEmpty(strImage))
                    {
                        // A new row div opens before the first tile of each row.
                        if (iCloseDiv == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }
                        if (iCloseDiv >= 0 && iCloseDiv <= intCntCloseDiv)
                        {
                            // Each tile takes 12/intCntCloseDiv grid columns by integer division,
                            // so 3 per row gives col-md-4 and 5 per row gives col-md-2. The image
                            // sits in a 4-wide column and the button and description in an 8-wide
                            // one, and the entry Id and Alias go into the image's id and name for
                            // the imageClick call.
                            btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-"+12/intCntCloseDiv+"\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/" + strImage + "\" id=\"" + str.ToString() + "\" name=\"" + dt.Rows[i]["Alias"].ToString() + "\" title=\"" + dt.Rows[i]["Alias"].ToString() + "\"   style=\"width: 55px; height: 53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                            iCloseDiv++;
                        }
                    }
                    else
                    {
                        if (iCloseDiv == 0)
                        {
                            btnDiv.Controls.Add(new LiteralControl("<div class=\"col-md-12\">"));
                        }
                        if (iCloseDiv >= 0 && iCloseDiv <= intCntCloseDiv)
                        {
                            // Same tile markup, with a default image when the entry has no
                            // MenuImage.
                            btnDiv.Controls.Add(new LiteralControl("<div  class=\"col-md-"+12/intCntCloseDiv+"\" style=\" margin-top: 20px;    margin-bottom: 2px;\"><div  class=\"col-md-12\"><div class=\"col-md-4\" ><span><img src=\"App_Themes/MetroStyle/defaultMenu.jpg\" id=\"" + str.ToString() + "\" name=\"" + dt.Rows[i]["Alias"].ToString() + "\" title=\"" + dt.Rows[i]["Alias"].ToString() + "\"   style=\"width: 55px; height:53px;float:left;cursor: pointer\" onclick=\"imageClick(this.id,this.name);\"/></span></div><div class=\"col-md-8\"><div class=\"row\">"));
                            iCloseDiv++;
                        }

                    }

                    btnDiv.Controls.Add(b);
                    // Adds the description under the button and closes the tile's inner divs.
                    btnDiv.Controls.Add(new LiteralControl("</div><div><span style=\"font-size:12px;\">" + strDescription + " </span></div></div></div></div>"));

                    // After intCntCloseDiv tiles the row div closes and counting restarts, so with
                    // 3 per row, rows close after tiles 3, 6 and 9.
                    if (intCntCloseDiv == iCloseDiv)
                    {
                        btnDiv.Controls.Add(new LiteralControl("</div>"));
                        iCloseDiv = 0;
                    }
                }
            }
        }
        catch (Exception argsException)
        {
            exp.WriteToLog("AdvancedOptions.aspx.cs :CreateDynamicButton Operation ", argsException.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Query text for CreateDynamicButton; DynamicButton_Click declares its own local of the same
    /// name.
    /// </summary>
    string  strQuery = string.Empty;
    /// <summary>
    /// Handles a tile click by finding the entry's Id and deciding where to go. A child without a
    /// Url, or failing that any child at all, means another menu level, reached by redirecting to
    /// SubMenu.aspx with the entry as MenuId, its text as Menu and the first child's Main_Menu_Id
    /// as MainMenuId. No children means a leaf, whose url is opened on the client.
    /// </summary>
    protected void DynamicButton_Click(object sender, EventArgs e)
    {
        try
        {
            #region Commands Related to DB Operation
            string Alias = string.Empty;
            String MenuId1 = "";

            Button b = sender as Button;
            if (b != null)
            {
                b = sender as Button;
                MenuId1 = b.ID.ToString();
                // Takes the part after the first '-' and drops everything from the first '.', so
                // Btn-12.005 gives 12. An Id without '.' makes Remove throw, which is logged.
                MenuId1 = b.ID.ToString().Substring(b.ID.ToString().IndexOf('-') + 1);
                MenuId1 = MenuId1.Remove(MenuId1.IndexOf("."));
                Alias = b.Text;
            }
            else if (strRecentReport != "")
            {
                string[] strRecentRep = strRecentReport.Split('_');
                MenuId1 = strRecentRep[strRecentRep.Length - 2];
                Alias = b.Text;
            }
            else
            {
                // When the sender is not a Button, the Id and name come from the hidden fields. An
                // empty Id is left empty; otherwise it is cut at the first '.' like a button ID.
                MenuId1 = hdnImageId.Value.ToString();
                Alias = hdnImageName.Value.ToString();
                if (MenuId1.Length > 0)
                {
                    MenuId1 = MenuId1.Remove(MenuId1.IndexOf("."));
                }
            }
            // Keeps the parsed Id in session for later requests.
            Session["btnId"] = MenuId1;

            // First looks for children without a Url, which this method treats as further menu
            // levels.
            String strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and (Url is NULL or Url = '') and Main_Menu_Id=@MenuId";
            strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1   order by menuid ";
            SqlCommand comm = new SqlCommand(strQuery, conn);
            comm.Parameters.AddWithValue("@MenuId", MenuId1);
            comm.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());

            comm.CommandTimeout = 30;
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = comm;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            adapter.Fill(dt2);
            #region Menu with Sub Menu Processing
            SqlCommand comm1 = null;
            // With none found, all visible children are tried next, whatever their Url.
            if (dt2.Rows.Count == 0)
            {
                strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " 
                +"  and Main_Menu_Id=@MenuId";
                strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1  order by menuid ";
                comm1 = new SqlCommand(strQuery, conn);
                comm1.Parameters.AddWithValue("@MenuId", MenuId1);
                comm1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());

                comm1.CommandTimeout = 30;
                SqlDataAdapter adapter1 = new SqlDataAdapter();
                adapter1.SelectCommand = comm1;
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                adapter1.Fill(dt1);

                // No children at all means the clicked entry is a leaf. It is queried by MenuId1
                // plus ".000", so 12 becomes 12.000.
                if (dt1.Rows.Count == 0)
                {
                   strQuery = " select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " 
                    +"  and Id=@Id";
                    strQuery = strQuery + "  and CONTROLACCESSRIGHTS.UserId=@LoginId and isnull(selected,0)!=1   order by menuid ";
                    comm1 = new SqlCommand(strQuery, conn);
                    comm1.Parameters.AddWithValue("@Id", MenuId1 + ".000");
                    comm1.Parameters.AddWithValue("@LoginId", Session["LoginId"].ToString());

                    comm1.CommandTimeout = 30;
                    adapter1 = new SqlDataAdapter();
                    adapter1.SelectCommand = comm1;
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    adapter1.Fill(dt1);
                    string url = "";
                    if (strRecentReport != "")
                    {
                        url = dt1.Rows[0]["url"].ToString() + "?DisplayRecent=" + Request.QueryString["DisplayRecent"].ToString();
                    }
                    else
                    {
                        // The leaf url is kept in session URL and is also passed to the client
                        // script below.
                        url = dt1.Rows[0]["url"].ToString();
                        Session["URL"] = url;
                    }
                    // Rows[0] assumes the leaf lookup found a row; with none, an exception is
                    // logged and no navigation happens.
                    lblPageHeader.Text = dt1.Rows[0]["Alias"].ToString();

                    btn3.Visible = true;
                    Session["SubMenu"] = MenuId1;
                    // The page stays in place: the tiles are rebuilt for the leaf's Id, with btn3
                    // visible and the header showing the entry's Alias.
                    CreateDynamicButton(MenuId1);
                    dt1.Rows.Clear();

                    Session["PageAccessDenied"] = true;

                    // Hands the url to the client function go, registered to run once the page has
                    // loaded.
                    ScriptManager.RegisterStartupScript(this.Page, GetType(), "ScriptRegistration", "go('" + url + "');", true);

                }

                else
                {
                    // Children exist but all have a Url, so the entry is still shown as a menu
                    // level.
                    Response.Redirect("SubMenu.aspx?MenuId=" + MenuId1 + "&Menu=" + Alias + "&MainMenuId=" + dt1.Rows[0]["Main_Menu_Id"].ToString());
                }
            }
            else
            {
                // At least one child has no Url, so the page redirects one level down.
                ClientScript.RegisterStartupScript(this.GetType(), "scriptid", "window.parent.location.href='r.aspx'", true);
                Response.Redirect("SubMenu.aspx?MenuId=" + MenuId1 + "&Menu=" + Alias + "&MainMenuId=" + dt2.Rows[0]["Main_Menu_Id"].ToString());
            }
    #endregion

            #endregion Commands Related to DB Operation
        }
        catch (Exception earg)
        {
            exp.WriteToLog("SubMenu.aspx.cs :DynamicButton_Click ", earg.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
