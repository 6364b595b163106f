/*
 * Lets an operator grant menu access rights, stored as CONTROLMASTER controls linked to users in
 * CONTROLACCESSRIGHTS, either to one user or to every user of a user group. When ticked, chkMVP
 * switches every query to controls flagged selected=1; otherwise the page works on the remaining
 * controls. Page_Load fills the group and user lists. btnGo_Click then loads the grid with either
 * the picked user's current rights (fillDataGrid) or unticked menus (getMenus). btnUpdate_Click
 * collects the ticked rows and passes them to one of four update methods, chosen by mode and by
 * whether a single user is picked; single-user updates delete and rebuild, while group updates
 * only insert missing rights.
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
using System.Data.OleDb;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Xml;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The page reads Session for LoginId and UserId and writes error breadcrumbs back to it, which
/// IRequiresSessionState allows.
/// </summary>
public class MenuAccessRights : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Each page instance gets its own helpers: export is used only for WriteToLog, and genClass
    /// for ReturnScaler, FillCombo and SearchRecord queries against the ConnectionString app
    /// setting.
    /// </summary>
    Export export = new Export();
    GenClass genClass = new GenClass();
    #region DeclareVariables
    /// <summary>
    /// Holds the CONTROLMASTER and CONTROLACCESSRIGHTS tables that getMenus and fillDataGrid load
    /// for the grid. Both methods clear it first, so rows from an earlier fill in the same request
    /// are not kept.
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Scratch text for SQL, shared by several methods; each method assigns it before use rather
    /// than relying on a value left by another.
    /// </summary>
    string strQuery = string.Empty;
    string strConn = "";
    /// <summary>
    /// Logged-in user's id, taken from Session["LoginId"] on every request. It scopes user lists
    /// through fnGetUserChildren and names the file written by createRightsXML.
    /// </summary>
    string strLoginId = string.Empty;
    string strMenuAccessRight = string.Empty;
    #endregion

    #region  DeclareControls 

    protected System.Web.UI.WebControls.Label lblAccessFor;
    protected System.Web.UI.WebControls.DropDownList cmbAccessFor;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.DropDownList ddlUser;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.WebControls.CheckBox chkMVP;
    protected System.Web.UI.WebControls.Label lblSuccessMsg;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.CheckBox chkAllRights;
    /// <summary>
    /// Each grid row must hold a CheckBox "chkbox" (right granted), a Label "lblID" (CONTROLMASTER
    /// Id) and a CheckBox "chkboxFav" (favourite flag). The handlers find them by these ids and
    /// cast them without null checks.
    /// </summary>
    protected System.Web.UI.WebControls.DataGrid grdControl;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected System.Web.UI.HtmlControls.HtmlTable tblMenus;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    /// <summary>
    /// Used only for the create-if-absent step in createRightsXML; the XML itself is written
    /// through xmlWriter.
    /// </summary>
    private static FileStream writer;
    private XmlTextWriter xmlWriter;

    #endregion

    #region PageLoad
    /// <summary>
    /// Typed accessors that cast the current HttpContext's profile and application instance to the
    /// site's generated types.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    /// <summary>
    /// Runs on every request to refresh strLoginId and the back button. The lists are filled only
    /// on the first load, so postbacks keep the user's selections through view state.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // The back button, which leads to UserAccessRights.aspx, is shown only when the page was
        // opened with an IsMenuAccessRight query value.
        if (Request.QueryString["IsMenuAccessRight"] != null)
        {
            strMenuAccessRight = Request.QueryString["IsMenuAccessRight"].ToString();
            btnBack.Visible = true;
        }
        if (!this.Page.IsPostBack)
        {
            // Reads the MVPAccess row of SETTINGS, which decides whether the chkMVP mode switch is
            // offered at all.
            string appSettingsValue = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'MVPAccess'");

            // Only TRUE or FALSE in any case reaches Convert.ToBoolean, so other text such as
            // "yes" or an empty value hides the checkbox instead of throwing.
            if (!string.IsNullOrEmpty(appSettingsValue) && (appSettingsValue.ToUpper() == "TRUE" || appSettingsValue.ToUpper() == "FALSE"))
            {
                chkMVP.Visible = Convert.ToBoolean(appSettingsValue);
            }
            else
            {
                chkMVP.Visible = false;
            }

            // Lists the distinct user groups, leaving out UserType id 4. "All" is inserted at
            // index 0, and every handler treats SelectedIndex 0 as no group chosen.
            DataSet dschk = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType where id<>4 order by UserGroup ");
            this.cmbAccessFor.DataSource = dschk;
            this.cmbAccessFor.DataTextField = "UserGroup";
            this.cmbAccessFor.DataValueField = "UserGroup";
            this.cmbAccessFor.DataBind();
            this.cmbAccessFor.Items.Insert(0, "All");
            this.cmbAccessFor.SelectedIndex = 0;

            // Default user list: active users returned by fnGetUserChildren for the logged-in
            // user, plus active users whose type is not 2 or 4. UNION drops duplicates, and "All"
            // at index 0 means no single user.
            strQuery = "select distinct Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and IsActive=1 " +
                       "union select distinct Id,Name from usermaster where type in(select id from UserType where id not in(2,4))  and IsActive=1 order by Name";
            DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            this.ddlUser.DataSource = ds;
            this.ddlUser.DataTextField = "Name";
            this.ddlUser.DataValueField = "Id";
            this.ddlUser.DataBind();
            this.ddlUser.Items.Insert(0, "All");
            this.ddlUser.SelectedIndex = 0;
        }
    }
    #endregion
    /// <summary>
    /// Loads menus for the group mode, where no single user is chosen, so no existing rights are
    /// read. In chkMVP mode it lists selected=1 controls whose alias is not '0' or whose menuid is
    /// null, with Selected forced to 0. Otherwise it lists controls that have a url, lie outside
    /// the 05.% branch and whose selected flag is not 1. IsFavoriteMenu is returned as a false bit
    /// so the grid can bind it.
    /// </summary>
    private void getMenus()
    {
        // Clear empties the rows but keeps the tables, so Fill below adds to the existing
        // CONTROLMASTER table.
        oDS.Clear();
        OdbcConnection cnn;
        string connString = ConfigurationSettings.AppSettings["ConnectionString"];
        cnn = new OdbcConnection(connString.Trim());
        cnn.Open();
        if (chkMVP.Checked)
        {
            strQuery = "Select id,Name,cast(0 as bit) as Selected,Url,MenuId,TILE_COLOR, Main_Menu_Id,Alias,cast(0 as bit) as IsFavoriteMenu" +
                                         " from CONTROLMASTER Where isnull(selected,0)=1 and (alias<>'0' or menuid is null)  order by MenuId";
        }
        else
        {
            strQuery = "Select id,Name,isnull(selected,0) as Selected,Url,MenuId,TILE_COLOR, Main_Menu_Id,Alias,cast(0 as bit) as IsFavoriteMenu" +
                                          " from CONTROLMASTER Where Url != '' and menuid not like '05.%'  and isnull(selected,0)!=1  order by MenuId ";
        }

        OdbcDataAdapter oDA = new OdbcDataAdapter(strQuery, cnn);
        // A CommandTimeout of 0 lets the query run without a time limit.
        oDA.SelectCommand.CommandTimeout = 0;
        oDA.Fill(oDS, "CONTROLMASTER");
        cnn.Close();
        this.grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
        grdControl.DataBind();
        // ShowFavCheckbox must run after DataBind, because it works on the grid items that binding
        // creates.
        ShowFavCheckbox(grdControl);
        // The select-all box is reset to unticked so that it matches the freshly bound checkboxes.
        chkAllRights.Visible = true;
        chkAllRights.Checked = false;
    }
    /// <summary>
    /// Makes the favourite checkbox visible on rows whose control is a menu heading: MenuId ending
    /// in .00, a non-empty url, Main_Menu_Id not 0 (null counts as allowed) and selected not 1. It
    /// never hides a checkbox, so rows that do not qualify keep the visibility set in the grid
    /// markup.
    /// </summary>
    public void ShowFavCheckbox(DataGrid grdControl)
    {
        Label lblID;
        CheckBox chkboxFav;
        // FOR XML PATH('') joins every qualifying Id, each followed by a comma, and the leading
        // ',' closes the front. For Ids 3, 7 and 12 the result is ",3,7,12,".
        string queryFixedFav = "SELECT ','+SUBSTRING((SELECT cast(Id as varchar) + ',' from controlmaster where menuid like '%.00' and url <> ''" +
            " and isnull(Main_Menu_Id,1)!=0 and isnull(selected,0)!=1  order by id FOR XML PATH('')),0,200000)";
        string FixedFav = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], queryFixedFav);
        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem Row = grdControl.Items[i];
            lblID = (Label)Row.FindControl("lblID");
            chkboxFav = (CheckBox)Row.FindControl("chkboxFav");
            // Both sides are wrapped in commas, so lblID "2" looks for ",2," and does not match
            // inside ",12,".
            if (FixedFav.Contains("," + lblID.Text + ","))
            {
                chkboxFav.Visible = true;
            }
        }
    }
    /// <summary>
    /// Rebuilds the user list for the chosen group. It also empties the grid and hides the
    /// select-all box, so rights loaded for one selection cannot be saved against another.
    /// </summary>
    protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        string query = string.Empty;
        DataSet ds = new DataSet();
        try
        {
            // "All" reuses the Page_Load list, filled through FillCombo further down; any other
            // group is read through the parameterised GetDataSet.
            if (this.cmbAccessFor.SelectedIndex == 0)
            {
                query = "select distinct Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and IsActive=1 union select distinct Id,Name from usermaster where type in(select id from UserType where id not in(2,4))  and IsActive=1 order by Name";
            }
            else
            {
                // Counts the group's UserType rows with id 2, so "0" means the group has no type
                // 2. Such a group lists every user of its types. Otherwise the list is the
                // logged-in user's children plus the group's users of types other than 2.
                query = "select count(id) from UserType where UserGroup=? and id =2";
                string superadmin = GetScalar(query, this.cmbAccessFor.SelectedValue.ToString());
                if (superadmin == "0")
                {
                    query = "select Id,Name from usermaster where type in(select id from UserType where UserGroup=?) order by Name";
                    ds = GetDataSet(query, this.cmbAccessFor.SelectedValue.ToString());
                }
                else
                {
                    query = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren (?)) union select Id,Name from usermaster where type in(select id from UserType where UserGroup=? and id <> 2) order by Name";
                    // Parameters are positional: strLoginId fills the ? of fnGetUserChildren and
                    // the group name fills UserGroup=?.
                    ds = GetDataSet(query, strLoginId, this.cmbAccessFor.SelectedValue.ToString());
                }

            }
            if (this.cmbAccessFor.SelectedIndex == 0)
            {
                ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            }
            // Items are cleared before binding, because DataBind on a list would otherwise keep
            // the previously inserted "All" item alongside the new rows.
            this.ddlUser.Items.Clear();
            this.ddlUser.DataSource = ds;
            this.ddlUser.DataTextField = "Name";
            this.ddlUser.DataValueField = "Id";
            this.ddlUser.DataBind();
            this.ddlUser.Items.Insert(0, "All");
            this.ddlUser.SelectedIndex = 0;

            this.grdControl.DataSource = null;
            this.grdControl.DataBind();
            chkAllRights.Visible = false;
            chkAllRights.Checked = false;
        }
        catch (Exception ex)
        {
            // Any failure is only logged; the lists keep whatever state they had reached.
            export.WriteToLog("ControlAccessRights ASPX.CS, LoadUserList Function", ex.ToString());
        }
    }
    /// <summary>
    /// Changing the user clears the grid and messages so that checkboxes loaded for another user
    /// cannot be saved. btnGo must be pressed again before updating.
    /// </summary>
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        grdControl.DataSource = null;
        grdControl.DataBind();
        chkAllRights.Visible = false;
        chkAllRights.Checked = false;
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
    }
    /// <summary>
    /// Removes a user's existing rights before a single-user update inserts them again. Only
    /// controls of the current mode are matched: selected='true' when chkMVP is ticked,
    /// selected='false' otherwise. ControlId must also be below '600', so rights outside those sets
    /// survive the rebuild.
    /// </summary>
    private void DeleteFromControlAccessRights(string userID)
    {
        OdbcConnection odbcCon = null;
        OdbcCommand odbcCmd = null;
        string deleteQry = string.Empty;
        try
        {
            if (chkMVP.Checked == true)
            {
                deleteQry = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='true') and userID =? AND CONTROLID < '600'";
            }
            else
            {
                deleteQry = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='false') and userID =? AND CONTROLID < '600'";
            }

            odbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            odbcCon.Open();
            odbcCmd = new OdbcCommand(deleteQry, odbcCon);
            // OdbcCommand binds by position, so this value fills the single ? mark; the name is
            // only a label.
            odbcCmd.Parameters.AddWithValue("@userID", userID);
            odbcCmd.ExecuteNonQuery();
        }
        catch (OdbcException OdbcException)
        {
            export.WriteToLog("ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function", OdbcException.StackTrace);
            Response.Write(OdbcException.StackTrace);
        }
        finally
        {
            if (odbcCmd != null)
            {
                odbcCmd.Dispose();
            }
            // The connection is closed only if it opened; a failed Open leaves nothing to close.
            if (odbcCon != null && odbcCon.State == ConnectionState.Open)
            {
                odbcCon.Close();
            }
        }
    }
    /// <summary>
    /// Runs a query with positional ? marks and returns the first column of the first row as text.
    /// It returns "" for no row or DBNull, which callers treat as "not found". Values must follow
    /// the order of the ? marks, and a null value is sent as "". Each call opens and disposes its
    /// own connection.
    /// </summary>
    private string GetScalar(string query, params object[] values)
    {
        using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim()))
        using (OdbcCommand cmd = new OdbcCommand(query, con))
        {
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? string.Empty);
            con.Open();
            object result = cmd.ExecuteScalar();
            return (result == null || result == DBNull.Value) ? string.Empty : result.ToString();
        }
    }
    /// <summary>
    /// Binds parameters the same way as GetScalar. The adapter opens and closes the connection
    /// itself, and the rows land in the DataSet's first table, which callers read as Tables[0].
    /// </summary>
    private DataSet GetDataSet(string query, params object[] values)
    {
        DataSet ds = new DataSet();
        using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim()))
        using (OdbcDataAdapter da = new OdbcDataAdapter(query, con))
        {
            for (int i = 0; i < values.Length; i++)
                da.SelectCommand.Parameters.AddWithValue("@p" + i, values[i] ?? string.Empty);
            da.Fill(ds);
        }
        return ds;
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("UserAccessRights.aspx");
    }
    #region Function
    /// <summary>
    /// Loads every menu for the current mode and ticks the ones the user picked in ddlUser already
    /// holds, with their favourite flags. The Session ErrorLocation and ErrorPosition entries
    /// record the last step reached.
    /// </summary>
    private void fillDataGrid()
    {
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection cnn;
        string connString = ConfigurationSettings.AppSettings["ConnectionString"];
        cnn = new OdbcConnection(connString.Trim());
        try
        {
            oDS.Clear();
            cnn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            string query = "";
            OdbcDataAdapter oDA;
            // Reads the type of the user in Session["UserId"], which is a different key from
            // LoginId. In non-MVP mode, type "0" sees every menu, while other types lose the
            // LogFileViewer.aspx and QueryExecuter.aspx pages. The type is also kept in Session.
            query = "select Type from USERMASTER where ID='" + (string)Session["UserId"] + "'";
            string accesRightUserType = genClass.ReturnScaler(connString, query);
            Session["AccessRightUserType"] = accesRightUserType;
            // The MVP query is complete here, including its order; the non-MVP ones get the
            // selected filter and the order appended below.
            if (chkMVP.Checked == true)
            {
                query = "Select * from CONTROLMASTER where isnull(selected,0)=1 and (alias<>'0' or menuid is null) order by MenuId ";
            }
            else
            {
                if (accesRightUserType == "0")
                {//To Display Menus according to User Type
                    query = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' ";
                }
                else
                {
                    query = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' and Url <> 'LogFileViewer.aspx' and Url <> 'QueryExecuter.aspx' ";
                }
            }
            if (chkMVP.Checked == false)
            {
                query = query + " and isnull(selected,0)!=1  order by MenuId ";
            }
            oDA = new OdbcDataAdapter(query, cnn);
            oDA.SelectCommand.CommandTimeout = 0;
            oDA.Fill(oDS, "CONTROLMASTER");
            oDA.Dispose();
            Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
            // Reads the picked user's existing rights, limited to controls of the same mode and
            // with the highest ControlId first. MenuId comes from the joined master row.
            query = "Select ControlId,UserId,MenuId,IsFavoriteMenu From CONTROLACCESSRIGHTS,CONTROLMASTER Where userID = ? and CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id ";
            if (chkMVP.Checked == true)
            {
                query = query + " and isnull(selected,0)=1  ORDER BY ControlId DESC ";
            }
            else
            {
                query = query + " and isnull(selected,0)!=1  ORDER BY ControlId DESC ";
            }
            oDA = new OdbcDataAdapter(query, cnn);
            // The selected user's Id, not the logged-in user, fills the userID ? mark.
            oDA.SelectCommand.Parameters.AddWithValue("@userID", this.ddlUser.SelectedValue.ToString());
            oDA.Fill(oDS, "CONTROLACCESSRIGHTS");
            oDA.Dispose();
            Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";

            //For Favourite menu
            oDS.Tables["CONTROLMASTER"].Columns.Add("IsFavoriteMenu", typeof(bool));
            // Select * brings no IsFavoriteMenu column, so one is added above. Both branches first
            // reset Selected and IsFavoriteMenu on every master row, then mark each row that has a
            // matching right. The break stops at the first matching Id, so each right costs at
            // most one pass over the menus.
            if (chkMVP.Checked == true)
            {
                for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
                }
                for (int j = 0; j < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; j++)
                {
                    for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                    {
                        // Ids are compared as text, so 12 on both sides matches regardless of the
                        // column types.
                        if (oDS.Tables["CONTROLMASTER"].Rows[i]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[j]["ControlId"].ToString())
                        {
                            Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                            oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 1;

                            //For Favourite menu
                            if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[j]["IsFavoriteMenu"].ToString() == "True")
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 1;
                                break;
                            }
                            else
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
                }
                for (int j = 0; j < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; j++)
                {
                    for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                    {
                        // Non-MVP only: rights whose MenuId has two characters or fewer, such as
                        // "03", never tick a row, while "03.02" can.
                        if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[j]["MenuId"].ToString().Length > 2)
                        {
                            if (oDS.Tables["CONTROLMASTER"].Rows[i]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[j]["ControlId"].ToString())
                            {
                                Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                                oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 1;

                                //For Favourite menu
                                if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[j]["IsFavoriteMenu"].ToString() == "True")
                                {
                                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 1;
                                    break;
                                }
                                else
                                {
                                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // AcceptChanges marks the edited rows as unchanged; the table is bound to the grid and
            // never written back.
            oDS.AcceptChanges();
            cnn.Close();
            Session["ErrorPosition"] = "After Checking CheckBox";
            this.grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
            ShowFavCheckbox(grdControl);
        }
        catch (OdbcException ex)
        {
            export.WriteToLog("ControlAccessRights ASPX.CS, FillDataGrid Function", ex.ToString());
        }
        finally
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }
    }
    /// <summary>
    /// Sets every row's rights checkbox to the select-all state and leaves the favourite checkboxes
    /// unchanged.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        if (this.chkAllRights.Checked == true)
        {
            foreach (DataGridItem dgItem in grdControl.Items)
            {
                CheckBox chkb = (CheckBox)dgItem.FindControl("chkbox");
                chkb.Checked = true;
            }
        }

        if (this.chkAllRights.Checked == false)
        {
            foreach (DataGridItem dgItem in grdControl.Items)
            {
                CheckBox chkb = (CheckBox)dgItem.FindControl("chkbox");
                chkb.Checked = false;
            }
        }
    }
    /// <summary>
    /// Needs a user or a group other than "All". A picked user loads that user's current rights; a
    /// group alone loads unticked menus, because getMenus reads no rights.
    /// </summary>
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        bool isValid = true;

        if (this.ddlUser.SelectedIndex == 0 && this.cmbAccessFor.SelectedIndex == 0)
            isValid = false;

        if (isValid)
        {
            if (this.ddlUser.SelectedIndex > 0)
            {
                fillDataGrid();
            }
            else
            {
                getMenus();
            }
            btnUpdate.Enabled = true;
            chkAllRights.Visible = true;
            chkAllRights.Checked = false;
        }
        else
            lblErrorMsg.Text = "Please select User";

    }
    /// <summary>
    /// The dictionary built here is the only input of the update methods; what they insert depends
    /// on the grid's current ticks, not on what was loaded.
    /// </summary>
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string userId = string.Empty;
        string userType = string.Empty;
        Dictionary<string, string> controlIDsChecked = new Dictionary<string, string>();
        #region Build Dictionary Collection of Control ID's Checked for Rights
        // The key is the row's control Id and the value is the checkbox text, "_" and the
        // favourite state, for example "Reports_True". Update methods read the flag as the text
        // after the first '_'. A repeated Id would make Add throw.
        foreach (DataGridItem dgItem in grdControl.Items)
        {
            CheckBox cb = (CheckBox)dgItem.FindControl("chkbox");
            Label lblID = (Label)dgItem.FindControl("lblID");
            CheckBox cbFav = (CheckBox)dgItem.FindControl("chkboxFav");
            if (cb.Checked == true)
                controlIDsChecked.Add(lblID.Text.Trim(), cb.Text.Trim() + "_" + cbFav.Checked);
        }
        #endregion

        // A picked user takes precedence, and the group is used only when the user is "All". If
        // both are "All", userType stays "" and the group path runs with it.
        if (this.ddlUser.SelectedIndex > 0)
            userId = this.ddlUser.SelectedValue.ToString();
        if (this.cmbAccessFor.SelectedIndex > 0)
            userType = this.cmbAccessFor.SelectedValue.ToString();
        if (chkMVP.Checked != true)
        {
            if (!string.IsNullOrEmpty(userId))
                UpdateSingleUserAccessRights(controlIDsChecked, userId);
            else
                UpdateMultipleUserAccessRights(controlIDsChecked, userType);
        }
        else
        {
            if (!string.IsNullOrEmpty(userId))
                UpdateSingleUserAccessRightsMVP(controlIDsChecked, userId);
            else
                UpdateMultipleUserAccessRightsMVP(controlIDsChecked, userType);
        }

    }
    /// <summary>
    /// Replaces the user's non-MVP rights. It deletes them, collects the parent menus of each
    /// ticked control and the root '00.00' control, then inserts whatever is still absent. With
    /// nothing ticked the delete still runs and success is shown, leaving no rights of this kind.
    /// </summary>
    protected void UpdateSingleUserAccessRights(Dictionary<string, string> DicAcessRights, string userId)
    {
        string query;
        string id = "";
        string parentId = "";
        string controlId = "";
        string exists = string.Empty;
        OdbcConnection odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        OdbcCommand odbccmd;
        // dic starts as a copy of the ticked controls so that parents can be added while the
        // original is enumerated. Adding to a dictionary during its own foreach would throw.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> pair in DicAcessRights)
            dic.Add(pair.Key, pair.Value);

        try
        {
            DeleteFromControlAccessRights(userId);
            foreach (KeyValuePair<string, string> pair in DicAcessRights)
            {
                id = ""; parentId = "";
                query = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?   ";
                id = GetScalar(query, pair.Key);
                if (id.Length > 0)
                {
                    // Walks up the menu tree. For MenuId "03.02.05", the first pass looks up
                    // "03.02.05" (the control itself), trims to "03.02" and looks up "03.02.00".
                    // The second pass looks up "03.02", trims to "03" and looks up "03.00". Length
                    // 2 then ends the loop.
                    while (id.Length > 2)
                    {

                        query = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = ? and menuid not like '05.%'   ";
                        parentId = GetScalar(query, id);
                        // A parent goes in with an empty value, which later becomes an empty
                        // IsFavoriteMenu, while an already ticked control keeps its own value. ""
                        // means no control has that MenuId.
                        if ((!dic.ContainsKey(parentId)) && parentId != "")
                            dic.Add(parentId, "");
                        // Cuts off the last .segment. A MenuId longer than two characters must
                        // contain a '.', because a LastIndexOf of -1 makes Substring throw and
                        // sends the whole update to the catch.
                        id = id.Substring(0, id.LastIndexOf(".", id.Length));
                        query = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = ? and menuid not like '05.%'  ";
                        parentId = GetScalar(query, id + ".00");
                        if ((!dic.ContainsKey(parentId)) && parentId != "")
                            dic.Add(parentId, "");

                    }
                }
            }
            // The root control, MenuId '00.00', is granted along with any other right.
            query = "select id from controlmaster where MenuId='00.00' ";
            controlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            // The root is added only when there is something to insert.
            if (dic.Count > 0)
            {
                if ((!dic.ContainsKey(controlId)) && controlId != "")
                    dic.Add(controlId, "");
                odbccon.Open();
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    // Skips pairs the user still holds, namely rights the delete left in place.
                    // ddlUser's value is the same userId that btnUpdate passed in.
                    query = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    exists = GetScalar(query, pair.Key, this.ddlUser.SelectedValue.ToString());
                    if (exists == "")
                    {
                        query = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        try
                        {
                            odbccmd = new OdbcCommand(query, odbccon);
                            odbccmd.Parameters.AddWithValue("@ControlId", pair.Key);
                            odbccmd.Parameters.AddWithValue("@UserId", this.ddlUser.SelectedValue.ToString().Trim());
                            // Takes the text after the first '_', so "Reports_True" gives "True".
                            // A parent's "" has no '_', so IndexOf returns -1, Substring(0) gives
                            // "" and the flag is stored as "".
                            odbccmd.Parameters.AddWithValue("@IsFavoriteMenu", pair.Value.Substring(pair.Value.IndexOf('_') + 1));
                            odbccmd.ExecuteNonQuery();
                            odbccmd.Dispose();
                        }
                        catch (OdbcException odbcException)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", odbcException.ToString());
                        }
                    }
                }
            }
            lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;

        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            export.WriteToLog("ControlAccessRights ASPX.CS, AddSingleUserAccessRights Function", ex.ToString());
        }
        finally
        {
            if (odbccon.State == ConnectionState.Open)
            {
                odbccon.Close();
            }
        }
    }
    /// <summary>
    /// Grants the ticked controls and their parent menus to every user of the group. It removes
    /// nothing and inserts only (control, user) pairs that are missing.
    /// </summary>
    protected void UpdateMultipleUserAccessRights(Dictionary<string, string> DicAccessRights, string userType)
    {
        string accessiblecontrolIds = string.Empty;
        string query = string.Empty;
        string id = string.Empty;
        string parentId = string.Empty;
        string controlId = string.Empty;
        string favouriteMenu = string.Empty;
        string exists = String.Empty;
        string userId = String.Empty;
        OdbcConnection odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        OdbcCommand odbccmd;
        DataRow[] dRows = null;
        Dictionary<string, string> DicControlIds = new Dictionary<string, string>();
        List<object> controlIdValues = new List<object>();
        try
        {
            #region Get the control ids list
            // Builds one ? per ticked control and keeps the Ids in controlIdValues in the same
            // order; three controls give "?,?,?". With nothing ticked the string stays empty and
            // only "Please select menu." is shown.
            foreach (KeyValuePair<string, string> pair in DicAccessRights)
            {
                DicControlIds.Add(pair.Key, pair.Value);
                accessiblecontrolIds = accessiblecontrolIds + "?,";
                controlIdValues.Add(pair.Key);
            }
            if (accessiblecontrolIds.Length > 0)
            {
                accessiblecontrolIds = accessiblecontrolIds.Substring(0, accessiblecontrolIds.Length - 1);
            }
            #endregion
            if (!string.IsNullOrEmpty(accessiblecontrolIds))
            {
                #region prepare users query based on user type
                //usertype wise added for multi user
                string superadmin;
                List<object> userParams = new List<object>();
                // Picks the user query the same way as cmbAccessFor_SelectedIndexChanged: a group
                // without type 2 means all of its users, otherwise the logged-in user's children
                // plus the group's users of other types.
                query = "select count(id) from UserType where UserGroup=? and id =2";
                superadmin = GetScalar(query, userType);
                if (superadmin == "0")
                {
                    query = "select Id from usermaster where type in(select id from UserType where UserGroup=?)";
                    userParams.Add(userType);
                }
                else
                {
                    query = "select Id from usermaster where id  in (select usercode from fnGetUserChildren (?)) union select Id from usermaster where type in(select id from UserType where UserGroup=? and id <> 2) ";
                    userParams.Add(strLoginId);
                    userParams.Add(userType);
                }
                #endregion

                #region prepare query to get the control ids for all users and join with master data
                // Parameters must follow the ? marks in text order. The user values fill the
                // cross-join subquery, the control Ids fill the rights filter, the user values
                // fill the where clause again, and the Ids fill cm.id. For a group without type 2
                // and two controls, the list is [group, c1, c2, group, c1, c2].
                List<object> queryParams = new List<object>(userParams);
                // Returns one row for each group user and each ticked control. ControlId comes
                // from the left-joined rights, so it holds the control Id when the user already
                // has that right and is null when not.
                strQuery = "select  um.Id as UserId,ca.ControlId from controlmaster cm cross join (" + query + ") um  left join (select userid,ControlId from CONTROLACCESSRIGHTS";
                if (!string.IsNullOrEmpty(accessiblecontrolIds))
                {
                    strQuery = strQuery + " where ControlId in (" + accessiblecontrolIds + ")";
                    queryParams.AddRange(controlIdValues);
                }
                strQuery = strQuery + " ) as ca on ca.ControlId =cm.id and um.id=ca.UserId";
                strQuery = strQuery + " where um.Id in (" + query + ")  ";
                queryParams.AddRange(userParams);
                if (!string.IsNullOrEmpty(accessiblecontrolIds))
                {
                    strQuery = strQuery + "and cm.id in(" + accessiblecontrolIds + ")";
                    queryParams.AddRange(controlIdValues);
                }
                #endregion

                #region each user control ids
                DataSet dscontrols = GetDataSet(strQuery, queryParams.ToArray());
                DataTable controlsAccessAdd = new DataTable();
                controlsAccessAdd.Columns.Add("UserId");
                controlsAccessAdd.Columns.Add("ControlId");
                controlsAccessAdd.Columns.Add("IsFavouriteMenu");
                // Rows are per user and control, so each user is visited once for every ticked
                // control. The Select checks on queued parents and the existence check before each
                // insert stop those repeats from being written twice.
                for (int userids = 0; userids < dscontrols.Tables[0].Rows.Count; userids++)
                {
                    userId = dscontrols.Tables[0].Rows[userids]["UserId"].ToString();
                    foreach (KeyValuePair<string, string> pair in DicAccessRights)
                    {
                        controlId = pair.Key.ToString();
                        // Matches only when this user already holds this control; no match means
                        // the right is missing and the control and its parents are queued.
                        dRows = dscontrols.Tables[0].Select("ControlId='" + controlId + "' and UserId='" + userId + "'");
                        if (dRows.Length == 0)
                        {
                            dRows = controlsAccessAdd.Select("ControlId='" + parentId + "' and UserId='" + userId + "'");
                            if (dRows.Length == 0 && !string.IsNullOrEmpty(parentId))
                                controlsAccessAdd.Rows.Add(userId, controlId, pair.Value.Substring(pair.Value.IndexOf('_') + 1));
                            id = "";
                            parentId = "";
                            query = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?   ";
                            id = GetScalar(query, pair.Key);
                            if (id.Length > 0)
                            {
                                // Same parent walk as in UpdateSingleUserAccessRights. Here each
                                // parent is queued with the ticked control's favourite flag rather
                                // than "", and only once per user.
                                while (id.Length > 2)
                                {
                                    query = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = ? and menuid not like '05.%'   ";
                                    parentId = GetScalar(query, id);
                                    dRows = controlsAccessAdd.Select("ControlId='" + parentId + "' and UserId='" + userId + "'");
                                    if (dRows.Length == 0 && !string.IsNullOrEmpty(parentId))
                                        controlsAccessAdd.Rows.Add(userId, parentId, pair.Value.Substring(pair.Value.IndexOf('_') + 1));
                                    id = id.Substring(0, id.LastIndexOf(".", id.Length));
                                    query = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = ? and menuid not like '05.%'  ";
                                    parentId = GetScalar(query, id + ".00");
                                    dRows = controlsAccessAdd.Select("ControlId='" + parentId + "' and UserId='" + userId + "'");
                                    if (dRows.Length == 0 && !string.IsNullOrEmpty(parentId))
                                        controlsAccessAdd.Rows.Add(userId, parentId, pair.Value.Substring(pair.Value.IndexOf('_') + 1));

                                }
                            }
                        }
                    }
                    query = "select id from controlmaster where MenuId='00.00' ";
                    controlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    dRows = dscontrols.Tables[0].Select("ControlId='" + controlId + "' and UserId='" + userId + "'");
                    if (dRows.Length > 0)
                        controlsAccessAdd.Rows.Add(userId, controlId, "");
                }

                #endregion

                #region update to repository
                if (odbccon.State == ConnectionState.Open)
                {
                    odbccon.Close();
                }
                odbccon.Open();
                // Works through the queued rows and inserts each pair the table does not yet hold.
                // Because earlier inserts in this loop are already visible, a repeated pair is
                // skipped.
                for (int controls = 0; controls < controlsAccessAdd.Rows.Count; controls++)
                {
                    controlId = controlsAccessAdd.Rows[controls]["ControlId"].ToString();
                    userId = controlsAccessAdd.Rows[controls]["UserId"].ToString();
                    favouriteMenu = controlsAccessAdd.Rows[controls]["IsFavouriteMenu"].ToString();

                    strQuery = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    exists = GetScalar(strQuery, controlId, userId);
                    if (exists == "")
                    {
                        strQuery = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        try
                        {
                            odbccmd = new OdbcCommand(strQuery, odbccon);
                            odbccmd.Parameters.AddWithValue("@ControlId", controlId);
                            odbccmd.Parameters.AddWithValue("@UserId", userId);
                            odbccmd.Parameters.AddWithValue("@IsFavoriteMenu", favouriteMenu);
                            odbccmd.ExecuteNonQuery();
                            odbccmd.Dispose();
                        }
                        catch (OdbcException odbcException)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", odbcException.ToString());
                        }
                    }
                }
                #endregion
                lblSuccessMsg.Text = "Access rights saved successfully.";
                lblErrorMsg.Text = string.Empty;
            }
            else
            {
                lblErrorMsg.Text = "Please select menu.";
            }

        }
        catch (Exception ex)
        {
            lblSuccessMsg.Text = string.Empty;
            lblErrorMsg.Text = "Error occurred while saving record.";
            export.WriteToLog("MenuAccessRights ASPX.CS, UpdateMultipleUserAccessRights Function", ex.ToString());
        }
        finally
        {
            if (odbccon.State == ConnectionState.Open)
            {
                odbccon.Close();
            }
        }
    }
    /// <summary>
    /// chkMVP version of the single-user update. It deletes the user's rights on selected='true'
    /// controls, then inserts the ticked controls, the root '00.00' control and the control found
    /// by its fixed url value, without walking parents. With nothing ticked only the delete runs
    /// and success is still reported.
    /// </summary>
    protected void UpdateSingleUserAccessRightsMVP(Dictionary<string, string> DicAcessRights, string userId)
    {
        string query;
        string id = "";
        string parentId = "";
        string controlId = string.Empty;
        string exists = string.Empty;
        OdbcConnection odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        OdbcCommand odbccmd;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> pair in DicAcessRights)
            dic.Add(pair.Key, pair.Value);

        try
        {
            DeleteFromControlAccessRights(userId);
            if (dic.Count > 0)
            {
                query = "select id from controlmaster where MenuId='00.00' ";
                controlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if ((!dic.ContainsKey(controlId)) && controlId != "")
                    dic.Add(controlId, "");

                // This control is added only when the lookup finds it and it is not already
                // ticked.
                query = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
                string jaltelioPortalControlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if ((!dic.ContainsKey(jaltelioPortalControlId)) && jaltelioPortalControlId != "")
                    dic.Add(jaltelioPortalControlId, "");

                odbccon.Open();
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    query = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    // Pairs kept by the delete, outside the MVP set or at '600' and above, are
                    // skipped here.
                    exists = GetScalar(query, pair.Key, this.ddlUser.SelectedValue.ToString());
                    if (exists == "")
                    {
                        query = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        try
                        {
                            odbccmd = new OdbcCommand(query, odbccon);
                            odbccmd.Parameters.AddWithValue("@ControlId", pair.Key);
                            odbccmd.Parameters.AddWithValue("@UserId", this.ddlUser.SelectedValue.ToString().Trim());
                            // Ticked controls give their "_True"/"_False" suffix; the root and
                            // url-found controls have "" and store an empty flag.
                            odbccmd.Parameters.AddWithValue("@IsFavoriteMenu", pair.Value.Substring(pair.Value.IndexOf('_') + 1));
                            odbccmd.ExecuteNonQuery();
                            odbccmd.Dispose();
                        }
                        catch (OdbcException odbcException)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", odbcException.ToString());
                        }
                    }
                }
            }
            lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;

        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            export.WriteToLog("ControlAccessRights ASPX.CS, AddSingleUserAccessRights Function", ex.ToString());
        }
        finally
        {
            if (odbccon.State == ConnectionState.Open)
            {
                odbccon.Close();
            }
        }
    }
    /// <summary>
    /// chkMVP version of the group update. It uses the same users and the same rights query, but
    /// queues each missing ticked control directly, without walking parents. Rights are only ever
    /// added.
    /// </summary>
    protected void UpdateMultipleUserAccessRightsMVP(Dictionary<string, string> DicAccessRights, string userType)
    {
        string accessiblecontrolIds = string.Empty;
        string query = string.Empty;
        string id = string.Empty;
        string parentId = string.Empty;
        string controlId = string.Empty;
        string favouriteMenu = string.Empty;
        string exists = String.Empty;
        string userId = String.Empty;
        OdbcConnection odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        OdbcCommand odbccmd;
        DataRow[] dRows = null;
        Dictionary<string, string> DicControlIds = new Dictionary<string, string>();
        List<object> controlIdValues = new List<object>();
        try
        {
            #region Get the control ids list
            foreach (KeyValuePair<string, string> pair in DicAccessRights)
            {
                DicControlIds.Add(pair.Key, pair.Value);
                accessiblecontrolIds = accessiblecontrolIds + "?,";
                controlIdValues.Add(pair.Key);
            }
            if (accessiblecontrolIds.Length > 0)
            {
                accessiblecontrolIds = accessiblecontrolIds.Substring(0, accessiblecontrolIds.Length - 1);
            }
            #endregion
            if (!string.IsNullOrEmpty(accessiblecontrolIds))
            {
                #region prepare users query based on user type
                //usertype wise added for multi user
                string superadmin;
                List<object> userParams = new List<object>();
                query = "select count(id) from UserType where UserGroup=? and id =2";
                superadmin = GetScalar(query, userType);
                if (superadmin == "0")
                {
                    query = "select Id from usermaster where type in(select id from UserType where UserGroup=?)";
                    userParams.Add(userType);
                }
                else
                {
                    query = "select Id from usermaster where id  in (select usercode from fnGetUserChildren (?)) union select Id from usermaster where type in(select id from UserType where UserGroup=? and id <> 2) ";
                    userParams.Add(strLoginId);
                    userParams.Add(userType);
                }
                #endregion

                #region prepare query to get the control ids for all users and join with master data
                List<object> queryParams = new List<object>(userParams);
                // Built with the same parameter order as in UpdateMultipleUserAccessRights: user
                // values, control Ids, user values, control Ids.
                strQuery = "select  um.Id as UserId,ca.ControlId from controlmaster cm cross join (" + query + ") um  left join (select userid,ControlId from CONTROLACCESSRIGHTS";
                if (!string.IsNullOrEmpty(accessiblecontrolIds))
                {
                    strQuery = strQuery + " where ControlId in (" + accessiblecontrolIds + ")";
                    queryParams.AddRange(controlIdValues);
                }
                strQuery = strQuery + " ) as ca on ca.ControlId =cm.id and um.id=ca.UserId";
                strQuery = strQuery + " where um.Id in (" + query + ")  ";
                queryParams.AddRange(userParams);
                if (!string.IsNullOrEmpty(accessiblecontrolIds))
                {
                    strQuery = strQuery + "and cm.id in(" + accessiblecontrolIds + ")";
                    queryParams.AddRange(controlIdValues);
                }
                #endregion

                #region each user control ids
                DataSet dscontrols = GetDataSet(strQuery, queryParams.ToArray());
                DataTable controlsAccessAdd = new DataTable();
                controlsAccessAdd.Columns.Add("UserId");
                controlsAccessAdd.Columns.Add("ControlId");
                controlsAccessAdd.Columns.Add("IsFavouriteMenu");
                for (int userids = 0; userids < dscontrols.Tables[0].Rows.Count; userids++)
                {
                    userId = dscontrols.Tables[0].Rows[userids]["UserId"].ToString();
                    foreach (KeyValuePair<string, string> pair in DicAccessRights)
                    {
                        controlId = pair.Key.ToString();
                        dRows = dscontrols.Tables[0].Select("ControlId='" + controlId + "' and UserId='" + userId + "'");
                        // The same control can be queued more than once for a user, because the
                        // user repeats across result rows. The existence check before each insert
                        // keeps it from being stored twice.
                        if (dRows.Length == 0)
                            controlsAccessAdd.Rows.Add(userId, controlId, pair.Value.Substring(pair.Value.IndexOf('_') + 1));
                    }
                    query = "select id from controlmaster where MenuId='00.00' ";
                    controlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    dRows = dscontrols.Tables[0].Select("ControlId='" + controlId + "' and UserId='" + userId + "'");
                    if (dRows.Length > 0)
                        controlsAccessAdd.Rows.Add(userId, controlId, "");

                    query = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
                    string jaltelioPortalControlId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    dRows = dscontrols.Tables[0].Select("ControlId='" + jaltelioPortalControlId + "' and UserId='" + userId + "'");
                    if (dRows.Length > 0)
                        controlsAccessAdd.Rows.Add(userId, jaltelioPortalControlId, "");
                }

                #endregion

                #region update to repository
                if (odbccon.State == ConnectionState.Open)
                {
                    odbccon.Close();
                }
                odbccon.Open();
                // Inserts only absent (control, user) pairs, logging and skipping any that fail.
                for (int controls = 0; controls < controlsAccessAdd.Rows.Count; controls++)
                {
                    controlId = controlsAccessAdd.Rows[controls]["ControlId"].ToString();
                    userId = controlsAccessAdd.Rows[controls]["UserId"].ToString();
                    favouriteMenu = controlsAccessAdd.Rows[controls]["IsFavouriteMenu"].ToString();

                    strQuery = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    exists = GetScalar(strQuery, controlId, userId);
                    if (exists == "")
                    {
                        strQuery = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        try
                        {
                            odbccmd = new OdbcCommand(strQuery, odbccon);
                            odbccmd.Parameters.AddWithValue("@ControlId", controlId);
                            odbccmd.Parameters.AddWithValue("@UserId", userId);
                            odbccmd.Parameters.AddWithValue("@IsFavoriteMenu", favouriteMenu);
                            odbccmd.ExecuteNonQuery();
                            odbccmd.Dispose();
                        }
                        catch (OdbcException odbcException)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", odbcException.ToString());
                        }
                    }
                }
                #endregion
                lblSuccessMsg.Text = "Access rights saved successfully.";
                lblErrorMsg.Text = string.Empty;
            }
            else
            {
                lblErrorMsg.Text = "Please select menu.";
            }

        }
        catch (Exception ex)
        {
            lblSuccessMsg.Text = string.Empty;
            lblErrorMsg.Text = "Error occurred while saving record.";
            export.WriteToLog("MenuAccessRights ASPX.CS, UpdateMultipleUserAccessRights Function", ex.ToString());
        }
        finally
        {
            if (odbccon.State == ConnectionState.Open)
            {
                odbccon.Close();
            }
        }
    }
    /// <summary>
    /// Writes the logged-in user's rights to non-heading menus (MenuId not ending in .00, selected
    /// not 1) to treeImgs\&lt;LoginId&gt;RoleAccess.XML under the application root, in MenuId
    /// order. The output is a root element with id="0" holding one roleaccess element, with a name
    /// child, per right. The relative path is left in TextBox1.
    /// </summary>
    public void createRightsXML()
    {
        TextBox1.Text = @"treeImgs\" + strLoginId + @"RoleAccess.XML";
        // Creates an empty file when none exists; the XmlTextWriter below opens the file in create
        // mode either way, replacing earlier contents.
        if (!File.Exists(System.Web.HttpContext.Current.Server.MapPath(TextBox1.Text)))
        {
            writer = File.Create(System.Web.HttpContext.Current.Server.MapPath(TextBox1.Text));
            writer.Close();
        }
        // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute out of
        // the declaration.
        xmlWriter = new XmlTextWriter(System.Web.HttpContext.Current.Server.MapPath(TextBox1.Text), null);
        OdbcDataReader OdbcReader;
        string query = "";
        string connString = "";
        connString = ConfigurationSettings.AppSettings["ConnectionString"];
        // strLoginId is placed inside quotes in the text, so the query matches rights stored for
        // that exact user id string.
        query = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM CONTROLACCESSRIGHTS INNER JOIN " +
                        " CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id WHERE (CONTROLACCESSRIGHTS.UserId = '" + strLoginId + "') " +
                        "AND (CONTROLMASTER.MenuId NOT LIKE '%.00') and isnull(selected,0)!=1  order by CONTROLMASTER.MenuId";
        OdbcReader = genClass.SearchRecord(connString, query);
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");
        // Writes only Name for each right. Elements nest through start and end pairs, and
        // WriteWhitespace adds the line breaks and the tab before name.
        while (OdbcReader.Read())
        {
            string strName, strId;
            strName = OdbcReader["Name"].ToString();
            strId = OdbcReader["Id"].ToString();
            xmlWriter.WriteStartElement("roleaccess");
            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteWhitespace("\t");
            xmlWriter.WriteStartElement("name");
            xmlWriter.WriteString(strName);
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
        }
        // Closes root. WriteEndDocument closes anything still open, and Close flushes and releases
        // the file.
        xmlWriter.WriteFullEndElement();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteEndDocument();
        xmlWriter.Close();
    }
    #endregion Function
}
