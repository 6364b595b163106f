/*
 * Serves a pop-up form that adds, edits or deletes one CONTROLMASTER menu entry and its tile
 * settings. Page_Load fills the tile, sub-menu and colour lists. When an Id query value is
 * present, it also loads that row, stores its MenuId and Main_Menu_Id in Session and switches the
 * button to Update mode. btnUpdate_Click reads the button text to choose Add or Update, runs
 * duplicate-name and master-page checks through ReturnScaler queries, then passes every form value
 * to pr_AddNewMenu_Update. btnDelete_Click removes the row, any master child rows and its access
 * rights in one ODBC transaction, and both success paths close the window through btnCancel_Click.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;

public partial class AddNewTile : System.Web.UI.Page
{
    #region Declaration
    String constr = String.Empty;
    OdbcConnection conn;
    string strQuery = string.Empty;
    OdbcCommand cmd;
    GenClass objGen = new GenClass();
    Export objEx = new Export();
    string strImageName = string.Empty;
    String strMainMenuId = String.Empty;
    /// <summary>
    /// Comma-separated Main_Menu_Id values of every row that shares the entered name, filled in
    /// btnUpdate_Click, e.g. "1,5,10".
    /// </summary>
    String strOldMainMenuId = String.Empty;
    /// <summary>
    /// Set only on the first request that loads a row; page fields are rebuilt on each request, so
    /// postback handlers restore it from Session["OldMenuId"].
    /// </summary>
    String strOldMenuId = String.Empty;
    string strSubMenu = String.Empty;
    string strConn = String.Empty;
    private bool IsUpdate;
    #endregion Declaration

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' literal built by
    /// concatenation, e.g. it's becomes it''s; a null value comes back as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        #region "Connection Setting"

        // Runs on every request, postbacks included, so conn exists when btnDelete_Click opens it.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"].ToString();
        conn = new OdbcConnection(strConn);

        #endregion

        string strVal = string.Empty;
        try
        {
            #region
            // The lists are bound only on the first request; on postbacks their items and
            // selections come back from view state.
            if (!IsPostBack)
            {
                // Copies the button's markup caption before it may be switched to "Update" below,
                // so the label shows the caption the page started with.
                lblMode.Text = btnUpdate.Text;
                // Top-level tiles are URL-less rows whose parent is the row with Url
                // 'AdvancedOptions.aspx', MenuId '00.00' and Main_Menu_Id 0.
                strQuery = "Select MenuId,Name from ControlMaster where url='' " +
                            "and Main_Menu_Id =(select Id from CONTROLMASTER where Url = 'AdvancedOptions.aspx' and MenuId = '00.00' and Main_Menu_Id = 0) order by name";
                ddlTile.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlTile.DataTextField = "Name";
                ddlTile.DataValueField = "MenuId";
                ddlTile.DataBind();
                // These index-0 placeholders are what ClearControls resets to and what
                // btnUpdate_Click tests with SelectedIndex == 0.
                ddlTile.Items.Insert(0, "Select Menu");
                ddlSubMenu.Items.Insert(0, "Select Menu");
                BindDropDown();
                if (Request.QueryString["Id"] != null && !String.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    try
                    {
                        // The operations-rights checkbox can only be changed when adding; in edit
                        // mode it stays locked at its markup state.
                        chkIsOperationsRights.Enabled = false;
                        conn.Open();
                        cmd = new OdbcCommand();
                        cmd.Connection = conn;
                        cmd.CommandText = "SELECT * from CONTROLMASTER Where Id = ? order by name";
                        cmd.Parameters.AddWithValue("@Id", Convert.ToString(Request.QueryString["id"]));
                        OdbcDataReader reader = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        if (reader.Read())
                        {
                            if (reader["Name"] != DBNull.Value)
                            {
                                txtPageName.Text = reader["Name"].ToString();
                            }
                            if (reader["Url"] != DBNull.Value)
                            {
                                txtUrl.Text = reader["Url"].ToString();
                            }
                            if (reader["TILE_COLOR"] != DBNull.Value)
                            {
                                // TILE_COLOR is stored as "R,G,B" text, e.g. "255,128,0" gives
                                // Color.FromArgb(255, 128, 0) for the preview swatch.
                                String[] CustomColor = reader["TILE_COLOR"].ToString().Split(',');
                                ddlColorTile.SelectedValue = reader["TILE_COLOR"].ToString();
                                //Getting Selected Color
                                txtSelectedColor.BackColor = Color.FromArgb(Convert.ToInt32(CustomColor.ElementAt(0)), Convert.ToInt32(CustomColor.ElementAt(1)), Convert.ToInt32(CustomColor.ElementAt(2)));
                            }
                            if (reader["Alias"] != DBNull.Value)
                            {
                                txtPageAlias.Text = reader["Alias"].ToString();
                            }
                            if (reader["MenuDescription"] != DBNull.Value)
                            {
                                txtMenuDesc.Text = reader["MenuDescription"].ToString();
                            }
                            if (reader["MenuId"] != DBNull.Value)
                            {
                                // get menu id
                                strOldMenuId = reader["MenuId"].ToString();
                                Session["OldMenuId"] = strOldMenuId;
                                // The first two characters of MenuId plus ".00" give the parent
                                // tile's MenuId, e.g. "03.07" becomes "03.00". BindddlTile must
                                // then load that tile's children before a sub-menu value can be
                                // selected.
                                String strMenuId = reader["MenuId"].ToString().Substring(0, 2);
                                strMenuId += ".00";
                                ddlTile.SelectedValue = strMenuId;
                                BindddlTile();
                                // get sub menu id
                                ddlSubMenu.SelectedValue = reader["MenuId"].ToString();
                            }
                            // Kept in Session for ddlTile_SelectedIndexChanged, since page fields
                            // do not survive postbacks.
                            if (reader["Main_Menu_Id"] != DBNull.Value)
                            {
                                strMainMenuId = reader["Main_Menu_Id"].ToString();
                                Session["MainMenuId"] = strMainMenuId;
                            }
                        }
                        // Replaces the sub-menu selection made above with the MenuId of the row's
                        // own parent (the row its Main_Menu_Id points to).
                        strQuery = "SELECT menuid from CONTROLMASTER Where id in(SELECT Main_Menu_Id from CONTROLMASTER Where Id = '" + EscapeSql(Request.QueryString["id"]) + "' ) ";
                        strSubMenu = objGen.ReturnScaler(strConn, strQuery);
                        ddlSubMenu.SelectedValue = strSubMenu;

                        strQuery = "select IsFavoriteMenu from CONTROLACCESSRIGHTS where controlid='" + EscapeSql(Request.QueryString["id"]) + "'";
                        strVal = objGen.ReturnScaler(strConn, strQuery);
                        // The favourite flag is accepted as "True" in any case or as "1"; any
                        // other text leaves the box unchecked.
                        if (strVal.ToUpper() == "TRUE" || strVal == "1")
                        {
                            chkIsFavourite.Checked = true;
                        }
                        else
                        {
                            chkIsFavourite.Checked = false;
                        }
                        
                        // From here on the button text acts as the mode flag for btnUpdate_Click,
                        // and view state carries it across postbacks.
                        btnUpdate.Text = "Update";
                    }
                    catch (Exception ex)
                    {
                        objEx.WriteToLog("Page_Load", ex.StackTrace.ToString());
                        lblErr.Text = ex.StackTrace.ToString();
                    }
                    finally
                    {
                        // Runs on success and on failure, so the connection opened for the reader
                        // is always released.
                        conn.Close();
                    }
                }
                else
                {
                    // Without an Id there is no existing row, so delete is hidden.
                    btnDelete.Visible = false;
                }
            }
            #endregion
        }
        catch (Exception ex)
        {
            objEx.WriteToLog("Page_Load", ex.StackTrace.ToString());
            lblErr.Text = ex.StackTrace.ToString();
        }
    }

    /// <summary>
    /// Picks Add or Update from the button text, blocks duplicate names and moves of entries under
    /// "masters", then saves through the stored procedure and closes the window.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        lblErr.Text = "";
        bool pageNameExits = false;
        string strMenuId = string.Empty;
        string strMainMenuId = string.Empty;
        bool masterPagePresent = false;
        strOldMainMenuId = "";
        try
        {
            
            // FOR XML PATH('') joins ",id" for each distinct parent of rows with this name, and
            // STUFF drops the leading comma, e.g. parents 1, 5 and 10 give "1,5,10". No match
            // gives empty text, which skips both checks below.
            string strMenuIdquery = "select stuff((select distinct ','+ cast(main_menu_id as varchar(5)) from CONTROLMASTER where name='" + EscapeSql(txtPageName.Text.ToString()) + "' for xml path('')),1,1,'')";
            strOldMainMenuId = Convert.ToString(objGen.ReturnScaler(strConn, strMenuIdquery));
            // If the sub-menu placeholder is still selected, the entry goes directly under the
            // chosen tile; otherwise it goes under the chosen sub-menu.
            if (ddlSubMenu.SelectedIndex == 0)
                strMenuId = ddlTile.SelectedItem.Value;
            else
                strMenuId = ddlSubMenu.SelectedItem.Value;
            if (!String.IsNullOrEmpty(strOldMainMenuId))
            {
                // Turns the target MenuId into its row Id so it can be compared with the parent
                // Ids in strOldMainMenuId.
                string getID = "select cast(id as int) from controlmaster where menuid='" + EscapeSql(strMenuId.ToString()) + "'";
                string strNewParentMainMenuId = Convert.ToString(objGen.ReturnScaler(strConn, getID));
                pageNameExits = checkPageNameExists(strOldMainMenuId, strNewParentMainMenuId, btnUpdate.Text);

                string strparentmaster = "select name from controlmaster where id in(select main_menu_id from controlmaster where id='" + EscapeSql(Convert.ToString(Request.QueryString["Id"])) + "')";
                String data = Convert.ToString(objGen.ReturnScaler(strConn, strparentmaster));
                // When the edited row's current parent is named "masters", any top-level rows
                // (Main_Menu_Id 0, Selected 0) under the first five characters of the target block
                // the move, e.g. target "03.07.01" gives the pattern "03.07.__%".
                if (!String.IsNullOrEmpty(data) && data.ToLower() == "masters")
                {
                    strMainMenuId = strMenuId.Substring(0, 5);
                    string mastermenu = "select count(*) from controlmaster  where menuid like '" + EscapeSql(strMainMenuId) + ".__%' and Main_Menu_Id=0 and Selected=0 ";
                    int count = Convert.ToInt32(objGen.ReturnScaler(strConn, mastermenu));
                    if (count > 0)
                    {
                        masterPagePresent = true;
                    }
                }
            }
            if (!masterPagePresent)
            {
                if (pageNameExits == false)
                {
                    // Add and Update differ only in the seventh argument (false or true) and in
                    // where the old MenuId comes from. In Add mode the field is still empty on
                    // this postback, and booleans concatenate as "True" or "False".
                    if (btnUpdate.Text == "Add")
                    {
                        strQuery = "exec [pr_AddNewMenu_Update] '" + EscapeSql(txtPageName.Text) + "','" + EscapeSql(txtPageAlias.Text) + "','" + EscapeSql(strMenuId) + "','" + chkIsFavourite.Checked +
                                   "','" + EscapeSql(txtMenuDesc.Text.ToString()) + "','" + EscapeSql(ImgUpload.FileName.ToString()) + "','" + false + "','" + EscapeSql(Convert.ToString(Request.QueryString["Id"])) +
                                   "','" + EscapeSql(ddlColorTile.SelectedItem.ToString()) + "','" + EscapeSql(txtUrl.Text.ToString()) + "','" + chkIsOperationsRights.Checked + "','" + EscapeSql(strOldMenuId) + "'";
                    }
                    else if (btnUpdate.Text == "Update")
                    {
                        // Restores the MenuId that Page_Load saved when the row was loaded.
                        strOldMenuId = (string)Session["OldMenuId"];
                        strQuery = "exec [pr_AddNewMenu_Update] '" + EscapeSql(txtPageName.Text) + "','" + EscapeSql(txtPageAlias.Text) + "','" + EscapeSql(strMenuId) + "','" + chkIsFavourite.Checked +
                                   "','" + EscapeSql(txtMenuDesc.Text.ToString()) + "','" + EscapeSql(ImgUpload.FileName.ToString()) + "','" + true + "','" + EscapeSql(Request.QueryString["Id"].ToString()) +
                                   "','" + EscapeSql(ddlColorTile.SelectedItem.ToString()) + "','" + EscapeSql(txtUrl.Text.ToString()) + "','" + chkIsOperationsRights.Checked + "','" + EscapeSql(strOldMenuId) + "'";

                       
                    }
                   
                        objGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        ClearControls();
                        if (btnUpdate.Text == "Update")
                        {
                            lblMsg.Text = "Menu details Update Successfuly..";
                        }
                        if (btnUpdate.Text == "Add")
                        {
                            lblMsg.Text = "Menu added successfuly..";
                        }
                        // Called with null arguments only to emit the window-closing script.
                        btnCancel_Click(null,null);
                }
                else
                {
                    lblErr.Text = "PageName already exits..";
                }
            }
            else
            {
                lblErr.Text = "Can not move master page..";
            }
        }
        catch (Exception ex)
        {
            objEx.WriteToLog("btnUpdate_Click", ex.StackTrace.ToString());
            lblErr.Text = ex.StackTrace.ToString();
        }
    }
    // here condition on new menu should not exist in oldmainmenu or newmainmenu
    // e.g 1,5,10 and menutomove is.. main-menu->adminmenu .So mainmenu id=0,adminmenuid=5 hene skip if found in old main menu or add new(add new)
    protected bool checkPageNameExists(string oldMainMaiuId, string newMainMenuId,string opertaionType)
    {
        // Returns true only in Add mode and only when the target parent's Id appears in the list,
        // e.g. "1,5,10" with target "5" gives true. Any other operation text always gives false,
        // so Update is never blocked by this check.
        Boolean isPageExist = false;
        string maimmenuid = oldMainMaiuId;
        string[] split = maimmenuid.Split(','); // to split id
        foreach (String disId in split)
        {
            if (disId == newMainMenuId && opertaionType.ToUpper()=="ADD")
            {
                isPageExist = true;
                break;
            }
        }
        return isPageExist;
    }
    protected void ddlTile_SelectedIndexChanged(object sender, EventArgs e)
    {
        strMainMenuId = (string)Session["MainMenuId"];
        // Reloads the sub-menu list for the newly chosen tile.
        BindddlTile();
    }

    /// <summary>
    /// Lists the children of the selected tile, meaning rows whose Main_Menu_Id equals the Id of
    /// the row holding the tile's MenuId; the placeholder is re-inserted at index 0 after binding.
    /// </summary>
    public void BindddlTile()
    {
        String strSelectedVal = ddlTile.SelectedValue.ToString();
        try
        {
            strQuery = "select Name,MenuId from CONTROLMASTER where Main_Menu_Id =(select CAST(Id as int) from CONTROLMASTER where MenuId='" + EscapeSql(strSelectedVal) + "') order by name";
            ddlSubMenu.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlSubMenu.DataTextField = "Name";
            ddlSubMenu.DataValueField = "MenuId";
            ddlSubMenu.DataBind();
            ddlSubMenu.Items.Insert(0, "Select Menu");
        }
        catch (Exception ex)
        {
            objEx.WriteToLog("BindddlTile", ex.StackTrace.ToString());
            lblErr.Text = ex.StackTrace.ToString();
        }
    }
    public void BindDropDown()
    {
        // Offers only colours already used by some row; text and value are the same "R,G,B"
        // string, which the colour handlers parse.
        strQuery = "select distinct TILE_COLOR from CONTROLMASTER where TILE_COLOR <>'' and TILE_COLOR is not null";
        ddlColorTile.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlColorTile.DataTextField = "TILE_COLOR";
        ddlColorTile.DataValueField = "TILE_COLOR";
        ddlColorTile.DataBind();
        ddlColorTile.Items.Insert(0, "Select Color");
    }
    /// <summary>
    /// Resets inputs to their placeholders; chkIsFavourite and the message labels are left as they
    /// are.
    /// </summary>
    public void ClearControls()
    {
        txtPageName.Text = "";
        txtPageAlias.Text = "";
        txtMenuDesc.Text = "";
        txtUrl.Text = "";
        ddlTile.SelectedIndex = 0;
        ddlSubMenu.SelectedIndex = 0;
        ddlColorTile.SelectedIndex = 0;
        chkIsOperationsRights.Checked = false;
    }
    /// <summary>
    /// Counts rows under the tile's prefix (text before the first '.', e.g. "03.00" gives LIKE
    /// '03.%') that have the same name, and returns false only when that count is non-zero. The
    /// alias count is fetched but does not affect the result.
    /// </summary>
    public bool Validation()
    {
        string value = ddlTile.SelectedValue.ToString();
        string strSql, subVal;
        int PageNameCount;
        String[] strColor = value.Split('.');
        strSql = "select count(name) from CONTROLMASTER where menuid like '" + EscapeSql(strColor.ElementAt(0).ToString()) + ".%' and name='" + EscapeSql(txtPageName.Text.ToString()) + "'";
        PageNameCount = Convert.ToInt32(objGen.ReturnScaler(strConn, strSql));

        strSql = "select count(name) from CONTROLMASTER where menuid like '" + EscapeSql(strColor.ElementAt(0).ToString()) + ".%' and alias='" + EscapeSql(txtPageAlias.Text.ToString()) + "'";
        subVal = Convert.ToInt32(objGen.ReturnScaler(strConn, strSql)).ToString();

        if (PageNameCount != 0)
        {
            lblErr.Text = "PageName already exits";
            return false;
        }
        return true;
    }
    /// <summary>
    /// Previews the picked "R,G,B" item text as the swatch's back colour.
    /// </summary>
    protected void ddlColorTile_SelectedIndexChanged(object sender, EventArgs e)
    {
        string dbColorVal = ddlColorTile.SelectedItem.ToString();
        string[] CustomColor = dbColorVal.Split(',');
        CustomColor.ElementAt(0);
        //Getting Selected Color
        txtSelectedColor.BackColor = Color.FromArgb(Convert.ToInt32(CustomColor.ElementAt(0)), Convert.ToInt32(CustomColor.ElementAt(1)), Convert.ToInt32(CustomColor.ElementAt(2)));
    }

    /// <summary>
    /// Deletes the entry, any master child rows and its access rights together, rolling everything
    /// back if a step throws.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcTransaction isDelete = null;
        String strMenuIdSelected=string.Empty;
        String strOldMenuId = string.Empty;
        try
        {
            // The MenuId stored by Page_Load when the row was loaded; its prefix drives the master
            // child delete.
            strOldMenuId = (string)Session["OldMenuId"];
            conn.Open();
            // check control id has parent as master
            string parentmaster = "select name from controlmaster where id in(select main_menu_id from controlmaster where id='" + EscapeSql(Request.QueryString["id"]) + "')";
            String data = Convert.ToString(objGen.ReturnScaler(strConn, parentmaster));
            isDelete = conn.BeginTransaction();
            OdbcCommand cmd = new OdbcCommand("Delete from CONTROLMASTER Where Id = ? ", conn); 
            cmd.Parameters.AddWithValue("@Id", Convert.ToString(Request.QueryString["id"]));
            // A timeout of 0 makes each delete wait without limit.
            cmd.CommandTimeout = 0;
            cmd.Transaction = isDelete;
            cmd.ExecuteNonQuery();
            // if master then
            if (!String.IsNullOrEmpty(data) && data.ToLower() == "masters")
            {
                // Same five-character prefix rule as btnUpdate_Click, e.g. "03.07.05" deletes
                // matching rows like "03.07.__%".
                strMenuIdSelected = strOldMenuId.Substring(0, 5);
                if (!string.IsNullOrEmpty(strMenuIdSelected))
                {
                    OdbcCommand cmddetail = new OdbcCommand("delete from controlmaster where menuid like '" + EscapeSql(strMenuIdSelected) + ".__%' and Main_Menu_Id=0 and Selected=0 ", conn);
                    cmddetail.CommandTimeout = 0;
                    cmddetail.Transaction = isDelete;
                    cmddetail.ExecuteNonQuery();
                }
            }

           

            OdbcCommand cmd1 = new OdbcCommand("Delete from CONTROLACCESSRIGHTS Where ControlId = ? ", conn);        
            cmd1.Parameters.AddWithValue("@ControlId", Convert.ToString(Request.QueryString["id"]));
            cmd1.CommandTimeout = 0;
            cmd1.Transaction = isDelete;
            cmd1.ExecuteNonQuery();
            // Committed only after all deletes succeed, so a failure in any of them leaves all
            // three tables unchanged.
            isDelete.Commit();


            
            btnCancel_Click(null,null);
        }
        catch (Exception ex)
        {
            if (isDelete != null)
            {
                isDelete.Rollback();
            }
            objEx.WriteToLog("Delete Records", ex.StackTrace.ToString());
            lblMsg.Text = ex.StackTrace.ToString();
        }
        finally
        {
            conn.Close();
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Writes a script into the response that closes the pop-up when the browser runs it.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
