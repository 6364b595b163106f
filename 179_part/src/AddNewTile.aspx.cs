/*
 * Manages one menu tile record in CONTROLMASTER: on first load it fills the tile, sub menu and
 * colour lists and, when an Id is in the query string, loads that record for editing. Add, update
 * and delete then work from the same Id and from Session values saved during that load (OldMenuId,
 * MainMenuId), because page fields are rebuilt on every request. The save runs the
 * pr_AddNewMenu_Update procedure, and the delete removes the record and its access rights in one
 * transaction. Both end by writing a script that closes the browser window. The button text "Add"
 * or "Update" selects the save mode.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing;
public partial class AddNewTile : System.Web.UI.Page
{
    string constr = string.Empty;
    /// <summary>
    /// Shared scratch field: each query method overwrites it before use, so its value only holds
    /// until the next bind or save.
    /// </summary>
    string strQuery = string.Empty;
    GenClass objGen = new GenClass();
    OdbcConnection conn;
    OdbcCommand cmd;
    Export objEx = new Export();
    string strImageName = string.Empty;
    string strMainMenuId = string.Empty;
    private bool IsUpdate = new bool();
    string strOldMainMenuId = string.Empty;
    string strOldMenuId = string.Empty;
    string strSubMenu = string.Empty;
    /// <summary>
    /// Set from appSettings at the start of every Page_Load, so event handlers that run later in
    /// the same request can use it.
    /// </summary>
    string strConn = string.Empty; 

    protected void Page_Load(object sender, EventArgs e)
    {
      
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"].ToString();
        // The connection is created on every request but opened only where a handler needs it
        // directly; objGen calls get the connection string instead.
        conn = new OdbcConnection(strConn);
        string strIsFavourite = "";
        try
        {
 
            if (!IsPostBack)
            {
                // Copies the button's text before the edit branch below can change it to "Update",
                // so the label shows the mode the page started in.
                lblMode.Text = btnUpdate.Text;
                // Tiles are the rows with an empty url whose parent is the single root row (Url
                // AdvancedOptions.aspx, MenuId 00.00, Main_Menu_Id 0).
                strQuery = "Select MenuId,Name from ControlMaster where url='' and Main_Menu_Id =(select Id from CONTROLMASTER where Url = 'AdvancedOptions.aspx' and MenuId = '00.00' and Main_Menu_Id = 0) order by name";
                ddlTile.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlTile.DataTextField = "Name";
                ddlTile.DataValueField = "MenuId";
                ddlTile.DataBind();
                // Index 0 is a placeholder in both lists; btnUpdate_Click treats sub menu index 0
                // as "no sub menu chosen".
                ddlTile.Items.Insert(0, "Select Menu");
                ddlSubMenu.Items.Insert(0, "Select Menu");
                // Must run before the edit branch, because setting ddlColorTile.SelectedValue from
                // the record needs the colour items to exist already.
                BindDropDown();

                // An Id in the query string switches the page into edit mode; without one the page
                // only adds.
                if (Request.QueryString["Id"] != null && !string.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    try
                    {

                        chkIsOperationsRights.Enabled = false;

                        conn.Open();
                        cmd = new OdbcCommand();
                        cmd.Connection = conn;
                        cmd.CommandText = "SELECT * from CONTROLMASTER Where Id = ? order by name";
                        // ODBC binds parameters by position to the ? markers, so the name "@Id"
                        // has no effect on binding.
                        cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"]);
                        OdbcDataReader dr = cmd.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        if (dr.Read())
                        {
                            if (dr["Name"] != DBNull.Value)
                            {
                                txtPageName.Text = dr["Name"].ToString();
                            }
                            if (dr["Url"] != DBNull.Value)
                            {
                                txtUrl.Text = dr["Url"].ToString();
                            }
                            if (dr["TILE_COLOR"] != DBNull.Value)
                            {
                                // TILE_COLOR is stored as "R,G,B", e.g. "255,128,0" splits into
                                // 255, 128 and 0 for Color.FromArgb; fewer than three parts or
                                // non-numbers throw and end in the catch below.
                                var rgb = dr["TILE_COLOR"].ToString().Split(',');                                
                                ddlColorTile.SelectedValue = dr["TILE_COLOR"].ToString();
                                txtSelectedColor.BackColor = Color.FromArgb(Convert.ToInt32(rgb.ElementAt(0)), Convert.ToInt32(rgb.ElementAt(1)), Convert.ToInt32(rgb.ElementAt(2)));
                            }
                            if (dr["Alias"] != DBNull.Value)
                            {
                                txtPageAlias.Text = dr["Alias"].ToString();
                            }
                            if (dr["MenuDescription"] != DBNull.Value)
                            {
                                txtMenuDesc.Text = dr["MenuDescription"].ToString();
                            }
                            if (dr["MenuId"] != DBNull.Value)
                            {
                                strOldMenuId = dr["MenuId"].ToString();
                                // Kept in Session so Update and Delete on a later postback can
                                // reach the menu id the record had when it was opened.
                                Session["OldMenuId"] = strOldMenuId;
                                // The tile is taken from the first two characters of the MenuId,
                                // e.g. "03.05" gives "03.00". This local hides the field of the
                                // same name.
                                string strMainMenuId = dr["MenuId"].ToString().Substring(0, 2);
                                strMainMenuId = strMainMenuId + ".00";
                                ddlTile.SelectedValue = strMainMenuId;
                                // The sub menu list must be rebound for the chosen tile before its
                                // SelectedValue can be set on the next line.
                                BindddlTile();
                                ddlSubMenu.SelectedValue = dr["MenuId"].ToString();
                            }
                            if (dr["Main_Menu_Id"] != DBNull.Value)
                            {
                                strMainMenuId = dr["Main_Menu_Id"].ToString();
                                Session["MainMenuId"] = strMainMenuId;
                            }
                        }            
                        // Finds the MenuId of this record's parent row and selects it in the sub
                        // menu list, replacing the selection made from the record's own MenuId.
                        strQuery = "SELECT menuid from CONTROLMASTER Where id in(SELECT Main_Menu_Id from CONTROLMASTER Where Id = '" + EscapeSqlText(Request.QueryString["id"]) + "' ) ";
                        strSubMenu =  objGen.ReturnScaler(strConn, strQuery);
                        ddlSubMenu.SelectedValue = strSubMenu;

                        strQuery = "select IsFavoriteMenu from CONTROLACCESSRIGHTS where controlid='" + EscapeSqlText(Request.QueryString["id"]) + "'";
                        strIsFavourite = objGen.ReturnScaler(strConn, strQuery);
                        // The flag can come back as "True" or "1" depending on how the scalar is
                        // turned into text; an empty or any other value leaves the box unchecked.
                        if (strIsFavourite.ToUpper() == "TRUE" || strIsFavourite == "1")
                        {
                            chkIsFavourite.Checked = true;
                        }
                        else
                        {
                            chkIsFavourite.Checked = false;
                        }
                        // From here on btnUpdate_Click takes the update branch, since it tests
                        // this text.
                        btnUpdate.Text = "Update";
                    }
                    catch (Exception oErr)
                    {
                        objEx.WriteToLog("Page_Load", oErr.StackTrace.ToString());
                        lblErr.Text = oErr.StackTrace.ToString();
                    }
                    finally
                    {
                        conn.Close();
                    }

                }
                else
                {
                    // With no record loaded there is nothing to delete.
                    btnDelete.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            objEx.WriteToLog("Page_Load", ex.StackTrace.ToString());
            lblErr.Text = ex.StackTrace.ToString();
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        lblErr.Text = "";
        bool IsPageNameExists=false;
        string strMenuId = string.Empty;
        string strmenuid = string.Empty;
        bool IsMoveMaster = false;
        strOldMainMenuId = "";
        try
        {
            // Builds a comma-separated list of the distinct parents of every row with this name;
            // STUFF removes the leading comma, so ",3,7" becomes "3,7". An empty result skips the
            // duplicate and master checks.
            string strOldMainMenuIdSql = "select stuff((select distinct ','+ cast(main_menu_id as varchar(5)) " +
                    "from CONTROLMASTER where name='" + EscapeSqlText(txtPageName.Text.ToString()) + "' for xml path('')),1,1,'')";
            strOldMainMenuId = Convert.ToString(objGen.ReturnScaler(strConn, strOldMainMenuIdSql));

            // With the sub menu placeholder chosen, the menu is placed directly under the tile.
            if (ddlSubMenu.SelectedIndex == 0)
            {
                strMenuId = ddlTile.SelectedItem.Value.ToString();
            }
            else
            {
                strMenuId = ddlSubMenu.SelectedItem.Value.ToString();
            }

            if (!string.IsNullOrEmpty(strOldMainMenuId))
            {
                // The target's Id is cast to int so its text has the same form as the items in the
                // list built above.
                string strMainMenuNewOldIdSql = "select cast(id as int) from controlmaster where menuid='" + EscapeSqlText(strMenuId) + "'";
                string strMainMenuIdNew = Convert.ToString(objGen.ReturnScaler(strConn, strMainMenuNewOldIdSql));
                IsPageNameExists = checkPageNameExists(strOldMainMenuId, strMainMenuIdNew, btnUpdate.Text);
                // Reads the name of the current record's parent; in add mode the Id is empty and
                // no name is found.
                string strMenuName = "select name from controlmaster where id in(select main_menu_id from controlmaster where id='" + EscapeSqlText(Request.QueryString["Id"] ?? string.Empty) + "')";
                string strMainMenuName = Convert.ToString(objGen.ReturnScaler(strConn, strMenuName));
                if (!string.IsNullOrEmpty(strMainMenuName) && (strMainMenuName.ToLower() == "masters"))
                {
                    // Takes the first five characters of the target MenuId, e.g. "03.05" stays
                    // "03.05", so the pattern "03.05.__%" matches child ids such as "03.05.01". An
                    // id shorter than five characters throws and ends in the catch.
                    strmenuid = strMenuId.Substring(0, 5);
                    string strMasterPageSubMenuSql = "select count(*) from controlmaster  where menuid like '" + EscapeSqlText(strmenuid) + ".__%' and Main_Menu_Id=0 and Selected=0 ";
                    int iMasterCount = Convert.ToInt32(objGen.ReturnScaler(strConn, strMasterPageSubMenuSql));
                    if (iMasterCount > 0)
                    {
                        // A master parent that still has such child rows blocks the save.
                        IsMoveMaster = true;
                    }

                }
            }

            if (!IsMoveMaster)
            {
                if (!IsPageNameExists)
                {
        
                    if (btnUpdate.Text == "Add")
                    {
                        // The seventh argument tells the procedure whether this is an update
                        // (false here, true below); booleans are written into the text as "True"
                        // or "False". Only the uploaded file's name is passed.
                        strQuery = "exec [pr_AddNewMenu_Update] '" + EscapeSqlText(txtPageName.Text) + "','" + EscapeSqlText(txtPageAlias.Text) + "','" + EscapeSqlText(strMenuId) + "','" + chkIsFavourite.Checked + "','" + EscapeSqlText(txtMenuDesc.Text.ToString()) 
                            + "','" + EscapeSqlText(ImgUpload.FileName.ToString()) + "','" + false + "','" + EscapeSqlText(Request.QueryString["Id"] ?? string.Empty)  + "','" + EscapeSqlText(ddlColorTile.SelectedItem.ToString()) + "','" + EscapeSqlText(txtUrl.Text.ToString()) + "','" + chkIsOperationsRights.Checked + "','" + EscapeSqlText(strOldMenuId) + "'";
                    }
                    else if (btnUpdate.Text == "Update")
                    {
                        // Reads the MenuId the record had at load time, saved by Page_Load.
                        strOldMenuId = (string)Session["OldMenuId"];

                        strQuery = "exec [pr_AddNewMenu_Update] '" + EscapeSqlText(txtPageName.Text) + "','" + EscapeSqlText(txtPageAlias.Text) + "','" + EscapeSqlText(strMenuId) + "','" + chkIsFavourite.Checked + "','" + EscapeSqlText(txtMenuDesc.Text.ToString()) 
                            + "','" + EscapeSqlText(ImgUpload.FileName.ToString()) + "','" + true + "','" + EscapeSqlText(Request.QueryString["Id"].ToString()) + "','" + EscapeSqlText(ddlColorTile.SelectedItem.ToString())  + "','" + EscapeSqlText(txtUrl.Text.ToString()) + "','" + chkIsOperationsRights.Checked + "','" + EscapeSqlText(strOldMenuId) + "'";
                    }
                    objGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    ClearControls();
                    if (btnUpdate.Text == "Update")
                    {
                        lblMsg.Text = "Menu details Update Successfuly..";

                    }
                    if (btnUpdate.Text == "Add")
                    {
                        lblMsg.Text = "Menu added successfuly..";
                    }                   
                    // Closes the window after the save, so the messages above are set in the
                    // response that carries the close script.
                    btnCancel_Click(null, null);
                }

                else
                {
                    // Reached only in add mode, because checkPageNameExists reports a clash only
                    // for "ADD".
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

    /// <summary>
    ///     Used to check the pagename whether it exists or not for updating use.
    /// </summary>
    /// <param name="oldMainMaiuId">oldmain menu id</param>
    /// <param name="newMainMenuId">Selected Main menu id</param>
    /// <param name="opertaionType">Add or Update</param>
    /// <returns>boolean(TRUE/FALSE)</returns>
    protected bool checkPageNameExists(string oldMainMaiuId, string newMainMenuId, string opertaionType)
    {
        // Splits the comma list and reports a clash only when the operation is ADD and one item
        // equals the new parent id, e.g. "3,7" with "7" returns true; in update mode the result is
        // always false.
        bool IsPageNameExists = false;
        string[] list = oldMainMaiuId.Split(',');
        foreach (string item in list)
        {
            if (item == newMainMenuId && opertaionType.ToUpper()=="ADD")
            {
                IsPageNameExists = true;
                break;
            }
        }
        return IsPageNameExists;
    }

    protected void ddlTile_SelectedIndexChanged(object sender, EventArgs e)
    {
        strMainMenuId = (string)Session["MainMenuId"];
        // Rebinds the sub menus of the newly chosen tile, which also resets the sub menu selection
        // to the placeholder.
        BindddlTile();
    }

    /// <summary>
    /// Used to bind the sub menus of the selected tile in drop down list
    /// </summary>
    public void BindddlTile()
    {
        // On the tile placeholder the value is "Select Menu", which matches no MenuId, so the
        // subquery finds no Id and the list ends up holding only its placeholder.
        string strMenuId = ddlTile.SelectedValue.ToString();
        try
        {
            strQuery = "select Name,MenuId from CONTROLMASTER where Main_Menu_Id =(select CAST(Id as int) from CONTROLMASTER where MenuId='" + EscapeSqlText(strMenuId) + "') order by name";
            ddlSubMenu.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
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

    /// <summary>
    /// Used to bind the tile colors in drop down list
    /// </summary>
    public void BindDropDown()
    {
            // Offers every colour already used by some record, each distinct non-empty value once.
            strQuery = "select distinct TILE_COLOR from CONTROLMASTER where TILE_COLOR <>'' and TILE_COLOR is not null";
            ddlColorTile.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlColorTile.DataTextField = "TILE_COLOR";
            ddlColorTile.DataValueField = "TILE_COLOR";
            ddlColorTile.DataBind();
            // ddlColorTile_SelectedIndexChanged and ClearControls depend on this placeholder being
            // at index 0.
            ddlColorTile.Items.Insert(0, "Select Color");
    }

    /// <summary>
    /// Used to clear all the controls after updating data.
    /// </summary>
    public void ClearControls()
    {
        txtPageName.Text = "";
        txtPageAlias.Text = "";
        txtMenuDesc.Text = "";
        txtUrl.Text = "";
        // Index 0 is the placeholder in each list, so this returns the lists to their unselected
        // state.
        ddlTile.SelectedIndex = 0;
        ddlSubMenu.SelectedIndex = 0;
        ddlColorTile.SelectedIndex = 0;
        chkIsOperationsRights.Checked = false;
    }

    public bool Validation()
    {
        string Query;
        // The tile MenuId is split on '.', so "03.00" gives the prefix "03" and the pattern "03.%"
        // covers every menu under that tile.
        string[] MainMenu = ddlTile.SelectedValue.ToString().Split('.');
        Query = "select count(name) from CONTROLMASTER where menuid like '" + EscapeSqlText(MainMenu.ElementAt(0).ToString()) + ".%' and name='" + EscapeSqlText(txtPageName.Text.ToString()) + "'";
        int CountName = Convert.ToInt32(objGen.ReturnScaler(strConn, Query));
        Query = "select count(name) from CONTROLMASTER where menuid like '" + EscapeSqlText(MainMenu.ElementAt(0).ToString()) + ".%' and alias='" + EscapeSqlText(txtPageAlias.Text.ToString()) + "'";
        int CountAlias = Convert.ToInt32(objGen.ReturnScaler(strConn, Query));
        // Only a name clash stops validation; when it does, the message is shown and false is
        // returned.
        if (CountName != 0)
        {
            lblErr.Text = "PageName already exits";
            return false;
        }

        return true;
    }
    protected void ddlColorTile_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The colour item text must be "R,G,B"; the "Select Color" placeholder clears the colour.
        if (ddlColorTile.SelectedIndex == 0)
        {
            txtSelectedColor.BackColor = Color.Empty;
            return;
        }
        var rgb = ddlColorTile.SelectedItem.ToString().Split(',');
        string strColor = rgb.ElementAt(0);
        txtSelectedColor.BackColor = Color.FromArgb(Convert.ToInt32(rgb.ElementAt(0)), Convert.ToInt32(rgb.ElementAt(1)), Convert.ToInt32(rgb.ElementAt(2)));
    }

    /// <summary>
    /// Used to delete the menu details. if the parent menu is Masters then its sub pages are deleted as well.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcTransaction transaction = null;
        string strSubSQL = string.Empty;
        string strOldMenuId = string.Empty;
        try
        {
            // Depends on Page_Load having stored the record's MenuId; if it is missing, Substring
            // below throws and the catch rolls back.
            strOldMenuId = (string)Session["OldMenuId"];
            
            conn.Open();
            string strMasterSql = "select name from controlmaster where id in(select main_menu_id from controlmaster where id='" + EscapeSqlText(Request.QueryString["id"]) + "')";
            // The parent name is read through objGen before the transaction begins, so this lookup
            // is not part of it.
            string strMainMenuName = Convert.ToString(objGen.ReturnScaler(strConn, strMasterSql));
            // The record, any master child rows and the access rights are deleted together: Commit
            // makes them all permanent, and an exception rolls all of them back.
            transaction = conn.BeginTransaction();

            OdbcCommand cmd = new OdbcCommand("Delete from CONTROLMASTER Where Id = ? ", conn);
            cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? string.Empty);
            cmd.CommandTimeout = 0;
            cmd.Transaction = transaction;
            cmd.ExecuteNonQuery();
            if (!string.IsNullOrEmpty(strMainMenuName) && (strMainMenuName.ToLower() == "masters"))
            {
                // The first five characters of the old MenuId, e.g. "03.05", form the pattern
                // "03.05.__%" for child rows that are also removed.
                strSubSQL = strOldMenuId.Substring(0, 5);
                if (!string.IsNullOrEmpty(strSubSQL))
                {
                    OdbcCommand cmd1 = new OdbcCommand("delete from controlmaster where menuid like ? and Main_Menu_Id=0 and Selected=0 ", conn);
                    cmd1.Parameters.AddWithValue("@MenuId", strSubSQL + ".__%");
                    cmd1.CommandTimeout = 0;
                    cmd1.Transaction = transaction;
                    cmd1.ExecuteNonQuery();
                }
            }
            cmd = new OdbcCommand("Delete from CONTROLACCESSRIGHTS Where ControlId = ? ", conn);
            cmd.Parameters.AddWithValue("@ControlId", Request.QueryString["id"] ?? string.Empty);
            cmd.CommandTimeout = 0;
            cmd.Transaction = transaction;
            cmd.ExecuteNonQuery();
            transaction.Commit();

            btnCancel_Click(null, null);
        }
        catch (Exception ex)
        {
            if (transaction != null)
            {
                transaction.Rollback();
            }
            objEx.WriteToLog("Delete Records", ex.StackTrace.ToString());
            lblMsg.Text = ex.StackTrace.ToString();
        }

    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closing the window is the only thing this handler does; save and delete call it to
        // finish.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Doubles the single quotes of a value that is placed inside a SQL string literal.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        // Null passes through unchanged; otherwise each quote is doubled, e.g. O'Neil becomes
        // O''Neil, so the value stays inside a quoted SQL literal.
        return value == null ? null : value.Replace("'", "''");
    }
}
