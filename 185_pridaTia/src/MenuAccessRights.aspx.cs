/*
 * Code-behind for a page where an administrator grants menu entries (CONTROLMASTER rows) to users
 * by writing CONTROLACCESSRIGHTS rows through ODBC. Every request first passes checkAccess.
 * Page_Load then fills the group and user lists on the first load, and each handler returns at
 * once if access was denied. Go loads the grid with either one user's current rights
 * (fillDataGrid) or the bare menu list (getMenus). Update gathers the ticked rows and favourite
 * ticks into a dictionary and passes it to one of four save methods. chkMVP chooses between the
 * selected and non-selected menu sets of CONTROLMASTER for loading, deleting and saving alike,
 * while fields such as oDS and strQuery carry state between methods within one request.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.IO;
using System.Text;

namespace pridaTia
{
public partial class MenuAccessRights : System.Web.UI.Page
{
    /// <summary>
    /// Used for logging by most handlers; exp below is a second instance, used by checkAccess.
    /// </summary>
    Export export = new Export();
    /// <summary>
    /// Helper whose ReturnScaler and FillCombo run a query against a connection string and return a
    /// single value or a DataSet.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Holds the CONTROLMASTER and CONTROLACCESSRIGHTS tables that getMenus and fillDataGrid fill
    /// and bind; fillDataGrid's helpers all read and write it, so they must run in the order
    /// fillDataGrid calls them.
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Scratch field for SQL text that many methods overwrite, getStrQuery and GetStrQuery
    /// included, so its value only means something right after it is set.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Filled from Session["LoginId"] in Page_Load after the access check; the user lists and the
    /// multi-user saves pass it to fnGetUserChildren.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Read once per page instance; Convert.ToBoolean gives false when the setting is missing, and
    /// the value chooses which login page checkAccess sends the user to on an error.
    /// </summary>
    Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    Export exp = new Export();
    /// <summary>
    /// writer and xmlWriter are used only by createRightsXML.
    /// </summary>
    private FileStream writer;
    private XmlTextWriter xmlWriter;
    /// <summary>
    /// Connection and commands used by checkAccess, held in fields rather than locals.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Set by checkAccess when the user has no right to this page; Page_Load and every event
    /// handler test it first.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so a user without the right is sent to
        // Menu.aspx; isAccessDenied then ends Page_Load here and every handler returns at once.
        checkAccess();
        if (isAccessDenied)
        {
            return;
        }
        // Read after the check so that a denied request never reaches it; a missing session value
        // leaves strLoginId null.
        strLoginId = (string)Session["LoginId"];
        // The back button is shown whenever IsMenuAccessRight is present in the query string,
        // whatever its value.
        if (Request.QueryString["IsMenuAccessRight"] != null)
        {
            btnBack.Visible = true;
        }
        if (!Page.IsPostBack)
        {
            // The grid area stays hidden until Go is pressed.
            outerDiv.Visible = false;

            // chkMVP is shown only when the SETTINGS row MVPAccess holds "true" in any letter
            // case; for example "True" makes Boolean.Parse return true, while "yes", an empty
            // value or a missing row hides it.
            string skipMVPCheck = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'MVPAccess'");
            if (!string.IsNullOrEmpty(skipMVPCheck))
            {
                if (skipMVPCheck.ToUpper() == "TRUE" || skipMVPCheck.ToUpper() == "FALSE")
                {
                    chkMVP.Visible = Boolean.Parse(skipMVPCheck); ;
                    
                }
                else
                {
                    chkMVP.Visible = false;
                }
            }
            else
            {
                chkMVP.Visible = false;
            }
            // The group list leaves out UserType id 4. "All" is inserted at index 0, and the other
            // handlers treat index 0 as no group chosen.
            strQuery = "select distinct UserGroup from UserType where id<>4 order by UserGroup ";
            DataSet ds = genClass.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], string.Empty, strQuery);
            cmbAccessFor.DataSource = ds;
            cmbAccessFor.DataTextField = "UserGroup";
            cmbAccessFor.DataValueField = "UserGroup";
            cmbAccessFor.DataBind();
            cmbAccessFor.Items.Insert(0, "All");
            cmbAccessFor.SelectedIndex = 0;
            // Initial user list: active users returned by fnGetUserChildren for the logged-in
            // user, plus active users whose type is neither 2 nor 4. UNION drops duplicates, and
            // "All" at index 0 means no single user.
            strQuery = "select distinct Id,Name from usermaster where id  in (select usercode from fnGetUserChildren (?)) "
                       + "and IsActive=1 union "
                       + "select distinct Id,Name from usermaster where type in(select id from UserType where id not in(2,4)) "
                       + " and IsActive=1 order by Name";
            DataSet ds1 = new DataSet();
            using (OdbcConnection SqlCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                using (OdbcCommand SqlCom = new OdbcCommand(strQuery, SqlCon))
                {

                    // ODBC binds ? markers by position, so the name given here is not matched;
                    // only the order of parameters counts.
                    SqlCom.Parameters.AddWithValue("?", strLoginId);
                    using (OdbcDataAdapter SqlAdpt = new OdbcDataAdapter(SqlCom))
                    {
                        SqlCon.Open();
                        SqlAdpt.Fill(ds1);
                        SqlCon.Close();
                    }
                }
            }
            ddlUser.DataSource = ds1;
            ddlUser.DataTextField = "Name";
            ddlUser.DataValueField = "Id";
            ddlUser.DataBind();
            ddlUser.Items.Insert(0, "All");
            ddlUser.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Lets the request through when the logged-in user has a CONTROLACCESSRIGHTS row for the
    /// control whose Url equals this page's path, or when no CONTROLMASTER row has that Url at all.
    /// Otherwise it redirects to Menu.aspx and sets isAccessDenied.
    /// </summary>
    private void checkAccess()
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // Every "/" is removed from the path before the lookup, so "/MenuAccessRights.aspx" is
            // compared as "MenuAccessRights.aspx".
            string strUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            string sqlUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
                "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sqlUrl, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            string sqlUrl1 = "select Id from CONTROLMASTER where Url = ?";
            cmdUrl = new OdbcCommand(sqlUrl1, conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // cm returns a value only when a matching rights row exists, and cmdUrl returns null
            // when the page is not registered, which also allows access. Example: a registered
            // page with no rights row gives null from cm and an Id from cmdUrl, so the user is
            // redirected. When cm finds a row, cmdUrl is not run.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user have access rights");
            }
            else
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user does not have access rights");
                // Redirect with false does not stop page execution, so the flag set below is what
                // keeps Page_Load and the handlers from continuing; CompleteRequest skips the
                // later pipeline events.
                Response.Redirect("Menu.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;

            }
            conUrl.Close();
        }
        catch (Exception EX)
        {
            // Any exception in the check, database errors included, sends the user to the login
            // page that IsOktaLogin selects.
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", EX.ToString());
        }
    }


    /// <summary>
    /// Used when Go is pressed with a group chosen but no single user. It binds the menu list of
    /// the chosen set without reading any user's rights.
    /// </summary>
    private void getMenus()
    {
        oDS.Clear();
        OdbcConnection con;
        string strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        con = new OdbcConnection(strCon.Trim());
        con.Open();
        // With chkMVP the Selected column is forced to 0, so every box starts unticked. Otherwise
        // rows without a Url and rows whose menu id begins "05." are left out.
        if (chkMVP.Checked == true)
        {
            strQuery = "Select id,Name,cast(0 as bit) as Selected,Url,MenuId,TILE_COLOR, Main_Menu_Id,Alias,cast(0 as bit) as IsFavoriteMenu from CONTROLMASTER Where isnull(selected,0)=1 and (alias<>'0' or menuid is null)  order by MenuId";
        }
        else
        {
            strQuery = "Select id,Name,isnull(selected,0) as Selected,Url,MenuId,TILE_COLOR, Main_Menu_Id,Alias,cast(0 as bit) as IsFavoriteMenu from CONTROLMASTER Where Url != '' and menuid not like '05.%'  and isnull(selected,0)!=1  order by MenuId ";
        }
        OdbcDataAdapter oDA = new OdbcDataAdapter(strQuery, con);
        // A CommandTimeout of 0 lets the query run without a time limit.
        oDA.SelectCommand.CommandTimeout = 0;
        oDA.Fill(oDS, "CONTROLMASTER");
        con.Close();
        grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
        grdControl.DataBind();
        ShowFavCheckbox(grdControl);
        chkAllRights.Visible = true;
        chkAllRights.Checked = false;
    }

    /// <summary>
    /// Makes the favourite checkbox visible only on grid rows whose Id is in the list of top-level
    /// menus: menu id ending ".00", a Url present, Main_Menu_Id not 0, and not in the selected set.
    /// </summary>
    public void ShowFavCheckbox(DataGrid grdControl)
    {
        // FOR XML PATH('') joins "Id," for every row and the leading ',' starts the list with a
        // comma, so ids 12 and 15 give ",12,15,".
        string favMenuQuery = "SELECT ','+SUBSTRING((SELECT cast(Id as varchar) + ',' from controlmaster where menuid like '%.00' and url <> '' and isnull(Main_Menu_Id,1)!=0 and isnull(selected,0)!=1  order by id FOR XML PATH('')),0,200000)";
        string favMenuIds = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], favMenuQuery);
        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem item = grdControl.Items[i];

            Label lblID = (Label)item.FindControl("lblID");
            CheckBox chkFav = (CheckBox)item.FindControl("chkboxFav");

            // Wrapping the row id in commas prevents partial matches: ",5," is not found in
            // ",12,15,".
            if (favMenuIds.Contains("," + lblID.Text + ","))
            {
                chkFav.Visible = true;
            }
        }

    }

    /// <summary>
    /// Changing the group rebuilds the user list for that group and empties the grid, so the boxes
    /// shown never belong to an earlier selection.
    /// </summary>
    protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        outerDiv.Visible = false;
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        strQuery = string.Empty;
        DataSet ds = new DataSet();
        try
        {
            using (OdbcConnection SqlCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {

                // Index 0 is "All", which gives the same user list as the first page load.
                if (cmbAccessFor.SelectedIndex == 0)
                {
                    strQuery = "select distinct Id,Name from usermaster where id  in (select usercode from fnGetUserChildren (?)) "
                             + "and IsActive=1 union "
                             + "select distinct Id,Name from usermaster where type in(select id from UserType where id not in(2,4)) "
                             + " and IsActive=1 order by Name";
                    using (OdbcCommand SqlCom = new OdbcCommand(strQuery, SqlCon))
                    {
                        SqlCom.Parameters.AddWithValue("?", strLoginId);
                        using (OdbcDataAdapter SqlAdpt = new OdbcDataAdapter(SqlCom))
                        {
                            SqlCon.Open();
                            SqlAdpt.Fill(ds);
                            SqlCon.Close();
                        }
                    }


                }
                else
                {
                    // The count is 1 when the chosen group contains UserType id 2 and 0 otherwise;
                    // COUNT always returns a row, so ExecuteScalar is not null here.
                    strQuery = "select count(id) from UserType where UserGroup= ? and id =2";
                    string userAdmin;
                    using (OdbcCommand SqlCom = new OdbcCommand(strQuery, SqlCon))
                    {
                        SqlCom.Parameters.AddWithValue("?", cmbAccessFor.SelectedValue);
                        SqlCon.Open();
                        userAdmin = SqlCom.ExecuteScalar().ToString();
                        SqlCon.Close();
                    }
                    // For a group without type 2, every user whose type is in that group is
                    // listed, active or not.
                    if (userAdmin == "0")
                    {
                        strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup= ?) order by Name";
                        using (OdbcCommand SqlCom = new OdbcCommand(strQuery, SqlCon))
                        {
                            SqlCom.Parameters.AddWithValue("?", cmbAccessFor.SelectedValue);
                            using (OdbcDataAdapter SqlAdpt = new OdbcDataAdapter(SqlCom))
                            {
                                SqlCon.Open();
                                SqlAdpt.Fill(ds);
                                SqlCon.Close();
                            }
                        }
                    }
                    else
                    {

                        // For a group that includes type 2, type 2 is excluded from the group part
                        // and the logged-in user's children are added by the first part. The two ?
                        // markers are filled in order, login id first.
                        strQuery = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren (?)) union "
                                  + "select Id,Name from usermaster where type in(select id from UserType where UserGroup= ? and id <> 2) order by Name";



                        using (OdbcCommand SqlCom = new OdbcCommand(strQuery, SqlCon))
                        {
                            SqlCom.Parameters.AddWithValue("?", strLoginId);
                            SqlCom.Parameters.AddWithValue("?", cmbAccessFor.SelectedValue);
                            using (OdbcDataAdapter SqlAdpt = new OdbcDataAdapter(SqlCom))
                            {
                                SqlCon.Open();
                                SqlAdpt.Fill(ds);
                                SqlCon.Close();
                            }
                        }
                    }
                }
                ddlUser.Items.Clear();
                ddlUser.DataSource = ds;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();
                ddlUser.Items.Insert(0, "All");
                ddlUser.SelectedIndex = 0;
                // Unbind data from grid
                grdControl.DataSource = null;
                grdControl.DataBind();
                // The select-all box stays hidden until Go binds the grid again.
                chkAllRights.Visible = false;
                chkAllRights.Checked = false;
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, so the lists may stay as they were before the change.
            export.WriteToLog("ControlAccessRights ASPX.CS, LoadUserList Function", ex.ToString());
        }
    }
    /// <summary>
    /// With the grid emptied, Update finds no rows to save until Go is pressed again for the newly
    /// chosen user.
    /// </summary>
    protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        outerDiv.Visible = false;
        // Unbind data from grid
        grdControl.DataSource = null;
        grdControl.DataBind();
        chkAllRights.Visible = false;
        chkAllRights.Checked = false;
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
    }

    /// <summary>
    /// Deletes the user's rights rows whose control belongs to the set chosen by chkMVP (selected
    /// 'true' or 'false'), limited to ControlId below '600'; all other rows of the user are kept.
    /// </summary>
    private void DeleteFromControlAccessRights(string userID)
    {
        string strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection con = null;
        OdbcCommand cmd = null;

        try
        {
            string strQry;
            if (chkMVP.Checked == true)
            {
                strQry = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='true') and userID = ? AND CONTROLID < '600'";
            }
            else
            {
                strQry = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='false') and userID = ? AND CONTROLID < '600'";
            }
            con = new OdbcConnection(strCon.Trim());
            con.Open();
            cmd = new OdbcCommand(strQry, con);
            // ODBC ignores the name "@userID"; the value binds to the single ? by position.
            cmd.Parameters.AddWithValue("@userID", userID);
            cmd.ExecuteNonQuery();

        }
        catch (OdbcException ex)
        {
            export.WriteToLog("ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function", ex.ToString());
            // The error is logged and passed on to the caller, which is inside its own try.
            throw;
        }

        finally
        {
            if (cmd != null)
            {
                cmd.Dispose();
            }
            if (con != null)
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        Response.Redirect("UserAccessRights.aspx");
    }

    /// <summary>
    /// Keeps a breadcrumb of the last step reached in session; fillDataGrid and its helpers update
    /// ErrorPosition as they go.
    /// </summary>
    public void setErrorPosition(string ErrorLocation, string ErrorPosition)
    {
        Session["ErrorLocation"] = ErrorLocation;
        Session["ErrorPosition"] = ErrorPosition;
    }

    /// <summary>
    /// Loads one user's rights into the grid. It fills the CONTROLMASTER rows of the chosen set,
    /// then that user's CONTROLACCESSRIGHTS rows, then marks Selected and IsFavoriteMenu on the
    /// master rows before binding. The marking step reads both tables, so it must come after both
    /// fills.
    /// </summary>
    private void fillDataGrid()
    {
        OdbcConnection con = null;

        try
        {
            setErrorPosition("ControlAccessRights ASPX.CS, FillDataGrid Function", "Before OdbcConnection");
            oDS.Clear();

            con = InitializeConnection();
            FillControlMaster(con);
            FillControlAccessRights(con);
            UpdateControlMasterForFavorites();

            // AcceptChanges commits the edits made while marking, so the bound table carries no
            // pending row changes.
            oDS.AcceptChanges();
            BindDataToGrid();
            Session["ErrorPosition"] = "After Checking CheckBox";
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught and logged; any other exception reaches the caller
            // after finally has closed the connection.
            HandleException(ex);
        }
        finally
        {
            CloseConnection(con);
        }
    }

    /// <summary>
    /// The caller owns the returned open connection and closes it through CloseConnection.
    /// </summary>
    private OdbcConnection InitializeConnection()
    {
        string strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(strCon.Trim());
        con.Open();
        Session["ErrorPosition"] = "After OdbcConnection";
        return con;
    }

    private void FillControlMaster(OdbcConnection con)
    {
        // The type is read for the session user and kept in Session["AccessRightUserType"]. It
        // only decides which pages GetControlMasterQuery includes.
        string userType = GetUserType();
        Session["AccessRightUserType"] = userType;

        string strQuery = GetControlMasterQuery(userType);

        using (OdbcDataAdapter dataAdapter = new OdbcDataAdapter(strQuery, con))
        {
            dataAdapter.SelectCommand.CommandTimeout = 0;
            dataAdapter.Fill(oDS, "CONTROLMASTER");
        }

        Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
    }

    /// <summary>
    /// Uses its own connection. It returns "" when no USERMASTER row matches, and a null
    /// Session["UserId"] is sent as "".
    /// </summary>
    private string GetUserType()
    {
        string strQuery = "select Type from USERMASTER where ID= ?";
        using (OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
        {
            using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
            {
                cmd.Parameters.AddWithValue("?", (string)Session["UserId"] ?? string.Empty);
                con.Open();
                object result = cmd.ExecuteScalar();
                return result != null ? result.ToString() : string.Empty;
            }
        }
    }

    /// <summary>
    /// With chkMVP, returns the selected set ordered by MenuId. Otherwise menu ids starting "05."
    /// and rows without a Url are dropped, and only type "0" also sees LogFileViewer.aspx and
    /// QueryExecuter.aspx.
    /// </summary>
    private string GetControlMasterQuery(string userType)
    {
        if (chkMVP.Checked)
        {
            return "Select * from CONTROLMASTER where isnull(selected,0)=1 and (alias<>'0' or menuid is null) order by MenuId";
        }
        else if (userType == "0")
        {
            return "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%'";

        }
        else
        {
            return "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' and Url <> 'LogFileViewer.aspx' and Url <> 'QueryExecuter.aspx'";

        }
    }

    /// <summary>
    /// Reads the rights of the user picked in ddlUser, not of the logged-in user, joined to
    /// CONTROLMASTER to get each MenuId.
    /// </summary>
    private void FillControlAccessRights(OdbcConnection con)
    {
        string strQuery = GetControlAccessRightsQuery();

        using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
        {
            // btnGo calls fillDataGrid only when an index above 0 is chosen, so SelectedValue here
            // is a user Id rather than "All".
            cmd.Parameters.AddWithValue("?", ddlUser.SelectedValue.ToString());
            using (OdbcDataAdapter dataAdapter = new OdbcDataAdapter(cmd))
            {
                dataAdapter.Fill(oDS, "CONTROLACCESSRIGHTS");
            }
        }

        Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";
    }

    private string GetControlAccessRightsQuery()
    {
        string baseQuery = "Select ControlId,UserId,MenuId,IsFavoriteMenu From CONTROLACCESSRIGHTS,CONTROLMASTER " +
                           "Where userID = ? and CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id";

        // The selected filter mirrors GetControlMasterQuery, so only rights in the same set are
        // matched.
        return baseQuery + (chkMVP.Checked ? " and isnull(selected,0)=1  ORDER BY ControlId DESC" : " and isnull(selected,0)!=1  ORDER BY ControlId DESC");
    }

    /// <summary>
    /// Adds IsFavoriteMenu to the filled CONTROLMASTER table, clears both flags, then sets them
    /// from the rights rows. Columns.Add throws if the table already has a column of that name, so
    /// this must run once per fill.
    /// </summary>
    private void UpdateControlMasterForFavorites()
    {
        oDS.Tables["CONTROLMASTER"].Columns.Add("IsFavoriteMenu", typeof(bool));
        ResetControlMasterRows();

        if (chkMVP.Checked)
        {
            UpdateFavoritesForMVP();
        }
        else
        {
            UpdateFavoritesForNonMVP();
        }
    }
    /// <summary>
    /// Ticks or unticks every row box on the server; nothing is stored until Update is pressed.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        if (chkAllRights.Checked)
        {
            foreach (DataGridItem item in grdControl.Items)
            {
                CheckBox chk = (CheckBox)item.FindControl("chkbox");
                chk.Checked = true;
            }
        }
        if (!chkAllRights.Checked)
        {
            foreach (DataGridItem item in grdControl.Items)
            {
                CheckBox chk = (CheckBox)item.FindControl("chkbox");
                chk.Checked = false;
            }
        }
    }
    /// <summary>
    /// Clears Selected on every row first, so that only this user's rights end up ticked,
    /// overriding whatever the query returned.
    /// </summary>
    private void ResetControlMasterRows()
    {
        foreach (DataRow masterRow in oDS.Tables["CONTROLMASTER"].Rows)
        {
            masterRow["IsFavoriteMenu"] = 0;
            masterRow["Selected"] = 0;
        }
    }

    /// <summary>
    /// Marks each master row whose Id equals an access row's ControlId. Ids are compared as
    /// strings, and the inner loop stops at the first match.
    /// </summary>
    private void UpdateFavoritesForMVP()
    {
        foreach (DataRow accessRow in oDS.Tables["CONTROLACCESSRIGHTS"].Rows)
        {
            foreach (DataRow masterRow in oDS.Tables["CONTROLMASTER"].Rows)
            {
                if (masterRow["Id"].ToString() == accessRow["ControlId"].ToString())
                {
                    UpdateSelectedAndFavorite(masterRow, accessRow);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Works like the MVP case but skips access rows whose MenuId has two characters or fewer; for
    /// example "01" is ignored while "01.00" is used.
    /// </summary>
    private void UpdateFavoritesForNonMVP()
    {
        foreach (DataRow accessRow in oDS.Tables["CONTROLACCESSRIGHTS"].Rows)
        {
            if (accessRow["MenuId"].ToString().Length > 2)
            {
                foreach (DataRow masterRow in oDS.Tables["CONTROLMASTER"].Rows)
                {
                    if (masterRow["Id"].ToString() == accessRow["ControlId"].ToString())
                    {
                        UpdateSelectedAndFavorite(masterRow, accessRow);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ToString on a bool column gives "True" or "False", so a set favourite becomes 1 and anything
    /// else, DBNull included, becomes 0.
    /// </summary>
    private static void UpdateSelectedAndFavorite(DataRow masterRow, DataRow accessRow)
    {
        masterRow["Selected"] = 1;
        masterRow["IsFavoriteMenu"] = accessRow["IsFavoriteMenu"].ToString() == "True" ? 1 : 0;
    }

    /// <summary>
    /// ShowFavCheckbox must follow DataBind because it reads the grid rows that DataBind creates.
    /// </summary>
    private void BindDataToGrid()
    {
        grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
        grdControl.DataBind();
        ShowFavCheckbox(grdControl);
    }

    private void HandleException(OdbcException ex)
    {
        export.WriteToLog("ControlAccessRights ASPX.CS, FillDataGrid Function", ex.ToString());
    }

    private static void CloseConnection(OdbcConnection con)
    {
        if (con != null && con.State == ConnectionState.Open)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Leaving both lists on "All" is rejected. With a user chosen, the grid shows that user's
    /// rights; with only a group chosen, it shows the bare menu list, which Update then saves for
    /// every user of the group.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        bool isValidSelection = true;
        if (ddlUser.SelectedIndex == 0 && cmbAccessFor.SelectedIndex == 0)
        {
            isValidSelection = false;
        }

        if (isValidSelection)
        {
            if (ddlUser.SelectedIndex > 0)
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
        {
            lblErrorMsg.Text = "Please select User";
        }
        // outerDiv is shown even when the error message has been set.
        outerDiv.Visible = true;
    }

    /// <summary>
    /// Collects the ticked rows into a dictionary keyed by control Id, with the value "&lt;box
    /// text&gt;_&lt;True|False&gt;" from the favourite box. chkMVP picks the menu set, and a chosen
    /// user picks the single-user save over the multi-user one.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        string userID = string.Empty;
        string userType = string.Empty;
        Dictionary<string, string> DicAccessRights = new Dictionary<string, string>();
        foreach (DataGridItem item in grdControl.Items)
        {
            CheckBox chkBox = (CheckBox)item.FindControl("chkbox");
            Label lblID = (Label)item.FindControl("lblID");
            CheckBox chkBoxFav = (CheckBox)item.FindControl("chkboxFav");
            if (chkBox.Checked)
            {
                // Example: box text "Reports" with the favourite ticked gives "Reports_True"; the
                // save methods keep the part after the last '_', "True". Add throws if the same Id
                // occurs twice.
                DicAccessRights.Add(lblID.Text.Trim(), chkBox.Text.Trim()+"_"+chkBoxFav.Checked);
            }
        }
        if (ddlUser.SelectedIndex > 0)
        {
            userID = ddlUser.SelectedValue.ToString();
        }
        if (cmbAccessFor.SelectedIndex > 0)
        {
            // userType stays "" when the group list is on "All".
            userType = cmbAccessFor.SelectedValue.ToString();
        }

        if (chkMVP.Checked == false)
        {
            if (!string.IsNullOrEmpty(userID))
            {
                UpdateSingleUserAccessRights(DicAccessRights, userID);
            }
            else
            {
                UpdateMultipleUserAccessRights(DicAccessRights, userType);

            }
        }
        else
        {
            if (!string.IsNullOrEmpty(userID))
            {
                UpdateSingleUserAccessRightsMVP(DicAccessRights, userID);
            }
            else
            {
                UpdateMultipleUserAccessRightsMVP(DicAccessRights, userType);

            }
        }
    }


    /// <summary>
    /// Single user, non-selected set: deletes the user's rights in this set, then inserts the
    /// ticked controls, every parent menu found by walking up each menu id, and the home menu
    /// (MenuId '00.00'), skipping any pair that already has a row.
    /// </summary>
    protected void UpdateSingleUserAccessRights(Dictionary<string, string> DicAcessRights, string userId)
    {
        OdbcCommand cmd;
        string strCon, sql;
        string strMenuID, strParentID, strBaseMenuID;
        strMenuID = ""; strParentID = ""; strBaseMenuID = "";
        string controlAccessRight;
        controlAccessRight = "";
        strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(strCon.Trim());
        Dictionary<string, string> DicTemp;
        // DicTemp starts as a copy of the ticked entries and gathers parents, so the loop can
        // iterate DicAcessRights while DicTemp grows.
        DicTemp = new Dictionary<string, string>();

        foreach (KeyValuePair<string, string> Child in DicAcessRights)
        {
            DicTemp.Add(Child.Key, Child.Value);
        }

        try
        {
            //delete existing rights for the selected user
            DeleteFromControlAccessRights(userId);
            foreach (KeyValuePair<string, string> Child in DicAcessRights)
            {
                //get menu id of the control
                strMenuID = "";
                sql = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?   ";
                // Reads the ticked control's menu id on its own connection; "" when the control is
                // not found, which skips the walk.
                using (OdbcConnection con1 = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    cmd = new OdbcCommand(sql, con1);
                    cmd.Parameters.AddWithValue("@Id", Child.Key);
                    con1.Open();
                    object o = cmd.ExecuteScalar();
                    strMenuID = (o != null) ? o.ToString() : "";
                }


                if (strMenuID.Length > 0)
                {
                    // Example walk for "01.02.03": look up "01.02.03", cut to "01.02", look up
                    // "01.02.00"; the next pass looks up "01.02", cuts to "01" and looks up
                    // "01.00"; then the length is 2 and the loop stops. A menu id longer than two
                    // characters with no dot makes Substring throw, which lands in the outer
                    // catch.
                    while (strMenuID.Length > 2)
                    {
                        //get parent id of the menu
                        sql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId =  ? and menuid not like '05.%'   ";
                        cmd = new OdbcCommand(sql, con);
                        cmd.Parameters.AddWithValue("@MenuId", strMenuID);
                        con.Open();
                        object obj = cmd.ExecuteScalar();
                        con.Close();
                        if (obj != null)
                        {
                            strParentID = obj.ToString();
                        }
                        else
                        {
                            strParentID = "";
                        }

                        if (!DicTemp.ContainsKey(strParentID)
                            && strParentID != "")
                        {
                            // Parents added automatically get "" as value. Substring(LastIndexOf('_')
                            // + 1) then gives Substring(0) on "", so the favourite flag passed is
                            // an empty string.
                            DicTemp.Add(strParentID, "");
                        }
                        // loop upto lowermost level of the menu
                        strMenuID = strMenuID.Substring(0, strMenuID.LastIndexOf(".", strMenuID.Length));

                        //get parent id of the menu
                        sql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = ? and menuid not like '05.%'  ";
                        cmd = new OdbcCommand(sql, con);
                        cmd.Parameters.AddWithValue("@MenuId", strMenuID + ".00");
                        con.Open();
                        strParentID = (cmd.ExecuteScalar() != null) ? cmd.ExecuteScalar().ToString() : "";
                        con.Close();
                        if (!DicTemp.ContainsKey(strParentID)
                              && strParentID != "")
                        {
                            DicTemp.Add(strParentID, "");
                        }

                    }
                }
            }


            sql = "select id from controlmaster where MenuId='00.00' ";
            strBaseMenuID = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], sql);

            // If nothing was ticked, DicTemp is empty: the delete above has already run, and
            // nothing is inserted, not even the home menu.
            if (DicTemp.Count > 0)
            {
                //add base menu id too
                if (!DicTemp.ContainsKey(strBaseMenuID) && strBaseMenuID != "")
                {
                    DicTemp.Add(strBaseMenuID, "");
                }

                // A single connection stays open for all the checks and inserts; a failed insert
                // is logged and the loop continues, so the success message can appear with some
                // rows not written.
                con.Open();
                foreach (KeyValuePair<string, string> Child in DicTemp)
                {
                    sql = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    OdbcCommand cmd1 = new OdbcCommand(sql, con);
                    cmd1.Parameters.AddWithValue("@ControlId", Child.Key);
                    // The user comes from ddlUser rather than the userId parameter; btnUpdate
                    // passes ddlUser's value, so both hold the same Id.
                    cmd1.Parameters.AddWithValue("@UserID", ddlUser.SelectedValue.ToString());
                    controlAccessRight = (cmd1.ExecuteScalar() != null) ? cmd1.ExecuteScalar().ToString() : "";
                    if (controlAccessRight == "")
                    {
                        sql = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?) ";
                        try
                        {
                            cmd = new OdbcCommand(sql, con);
                            cmd.Parameters.AddWithValue("@ControlId", Child.Key);
                            cmd.Parameters.AddWithValue("@UserId", ddlUser.SelectedValue.ToString().Trim());
                            cmd.Parameters.AddWithValue("@IsFavoriteMenu", Child.Value.Substring(Child.Value.LastIndexOf('_') + 1));
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        catch (OdbcException ex)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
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
            // Closes the shared connection if an error left it open.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Builds one row per user and control from a cross join of CONTROLMASTER with the users of
    /// strWhereClause, where ControlId is the user's existing rights row or NULL when there is
    /// none. Both arguments are pasted into the SQL text; strControlIds is a quoted list such as
    /// "'12','15'", and when it is empty every control is joined.
    /// </summary>
    public string getStrQuery(string strControlIds, string strWhereClause)
    {
        strQuery = "select  um.Id as UserId,ca.ControlId from controlmaster cm cross join (" + strWhereClause + ") um " +
                           " left join (select userid,ControlId from CONTROLACCESSRIGHTS";
        if (!string.IsNullOrEmpty(strControlIds))
        {
            strQuery = strQuery + " where ControlId in (" + strControlIds + ")";
        }
        strQuery = strQuery + " ) as ca on ca.ControlId =cm.id and um.id=ca.UserId";
        strQuery = strQuery + " where um.Id in (" + strWhereClause + ")  ";
        if (!string.IsNullOrEmpty(strControlIds))
        {
            strQuery = strQuery + "and cm.id in(" + strControlIds + ")";
        }
        return strQuery;
    }
    /// <summary>
    /// Many users, non-selected set: for each user of the group who lacks a ticked control, queues
    /// that control, its parent menus and the home menu, then inserts each queued pair not already
    /// present. Nothing is deleted here, so this path can only add rights.
    /// </summary>
    protected void UpdateMultipleUserAccessRights(Dictionary<string, string> DicAccessRights, string userType)
    {
        StringBuilder strControlIds = new StringBuilder();
        string strWhereClause = string.Empty;
        string strMenuID = string.Empty;
        string strParentID = string.Empty;
        string strControlId = string.Empty;
        string strBaseMenuID = string.Empty;
        string controlAccessRight = string.Empty;
        string IsFavMenu = string.Empty;
        string userId = string.Empty;
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].Trim());
        OdbcCommand cmd;
        DataRow[] foundRows = null;
        Dictionary<string, string> DicTemp = new Dictionary<string, string>();
        try
        {
            foreach (KeyValuePair<string, string> Child in DicAccessRights)
            {
                DicTemp.Add(Child.Key, Child.Value);
                // Builds the quoted list for the IN clause: keys 12 and 15 give "'12','15'" once
                // the trailing comma is dropped below; single quotes inside a key are doubled.
                strControlIds.Append("'").Append(Child.Key.Replace("'", "''")).Append("',");
            }
            if (strControlIds.Length > 0)
            {
                strControlIds.Length -= 1;
            }


            // An empty list means nothing was ticked, and the method then only shows "Please
            // select menu.".
            if (!string.IsNullOrEmpty(strControlIds.ToString()))
            {

                strQuery = "select count(id) from UserType where UserGroup= ? and id =2";
                con.Open();
                OdbcCommand SqlCom1 = new OdbcCommand(strQuery, con);
                SqlCom1.Parameters.AddWithValue("@UserGroup", userType);
                // COUNT always yields a value, so userAdmin is "0" or a positive count, and any
                // nonzero count takes the children branch.
                string userAdmin = (SqlCom1.ExecuteScalar()) != null ? SqlCom1.ExecuteScalar().ToString() : "";
                con.Close();
                // Same group rule as cmbAccessFor_SelectedIndexChanged: "0" covers all users of
                // the group's types, otherwise the logged-in user's children plus the group's
                // users not of type 2.
                if (userAdmin == "0")
                {
                    strWhereClause = "select Id from usermaster where type in(select id from UserType where UserGroup='" + userType.Replace("'", "''") + "')";
                }
                else
                {
                    strWhereClause = "select Id from usermaster where id  in (select usercode from fnGetUserChildren ('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) union " +
                                     "select Id from usermaster where type in(select id from UserType where UserGroup='" + userType.Replace("'", "''") + "' and id <> 2) ";

                }


                strQuery = getStrQuery(strControlIds.ToString(), strWhereClause);

                // ds has one row per user and ticked control, so each user is visited once for
                // every ticked control.
                DataSet ds = new DataSet();
                ds = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], string.Empty, strQuery);
                DataTable dt = new DataTable();
                dt.Columns.Add("UserId");
                dt.Columns.Add("ControlId");
                dt.Columns.Add("IsFavouriteMenu");
                // Because a user comes up several times, the dt.Select checks keep queued control
                // pairs unique, and the existence check before each insert covers a home menu row
                // queued more than once.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    userId = ds.Tables[0].Rows[i]["UserId"].ToString();
                    foreach (KeyValuePair<string, string> Child in DicAccessRights)
                    {
                        strControlId = Child.Key.ToString();
                        // A match means the query found the user's rights row for this control;
                        // only controls the user lacks are queued and walked.
                        foundRows = ds.Tables[0].Select("ControlId='" + strControlId + "' and UserId='" + userId + "'");
                        if (foundRows.Length == 0)
                        {
                            foundRows = dt.Select("ControlId='" + strControlId + "' and UserId='" + userId + "'");
                            if (foundRows.Length == 0 && !string.IsNullOrEmpty(strControlId))
                            {
                                // Parents queued below get the same favourite flag as the ticked
                                // child, whereas the single-user save gives parents "".
                                dt.Rows.Add(userId, strControlId, Child.Value.Substring(Child.Value.LastIndexOf('_') + 1));
                            }
                            strMenuID = "";
                            strParentID = "";
                            //get menu id of the control
                            strQuery = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ? ";
                            cmd = new OdbcCommand(strQuery, con);
                            con.Open();
                            cmd.Parameters.AddWithValue("@Id", Child.Key);
                            strMenuID = (cmd.ExecuteScalar() != null) ? cmd.ExecuteScalar().ToString() : "";
                            con.Close();

                            // Same walk as in UpdateSingleUserAccessRights, repeated for each
                            // user, with every lookup on a freshly opened and closed connection.
                            if (strMenuID.Length > 0)
                            {
                                while (strMenuID.Length > 2)
                                {
                                    //get parent id of the menu
                                    strQuery = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId =  ? and menuid not like '05.%'   ";
                                    cmd = new OdbcCommand(strQuery, con);
                                    cmd.Parameters.AddWithValue("@MenuId", strMenuID);
                                    con.Open();
                                    strParentID = (cmd.ExecuteScalar() != null) ? cmd.ExecuteScalar().ToString() : "";
                                    con.Close();

                                    foundRows = dt.Select("ControlId='" + strParentID + "' and UserId='" + userId + "'");
                                    if (foundRows.Length == 0 && !string.IsNullOrEmpty(strParentID))
                                    {
                                        dt.Rows.Add(userId, strParentID, Child.Value.Substring(Child.Value.LastIndexOf('_') + 1));
                                    }
                                    // loop upto lowermost level of the menu
                                    strMenuID = strMenuID.Substring(0, strMenuID.LastIndexOf(".", strMenuID.Length));

                                    //get parent id of the menu
                                    strQuery = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId =  ? and menuid not like '05.%'  ";
                                    cmd = new OdbcCommand(strQuery, con);
                                    cmd.Parameters.AddWithValue("@MenuId", strMenuID + ".00");
                                    con.Open();
                                    strParentID = (cmd.ExecuteScalar() != null) ? cmd.ExecuteScalar().ToString() : "";
                                    con.Close();

                                    foundRows = dt.Select("ControlId='" + strParentID + "' and UserId='" + userId + "'");
                                    if (foundRows.Length == 0 && !string.IsNullOrEmpty(strParentID))
                                    {

                                        dt.Rows.Add(userId, strParentID, Child.Value.Substring(Child.Value.LastIndexOf('_') + 1));
                                    }
                                }
                            }
                        }
                    }
                    strQuery = "select id from controlmaster where MenuId='00.00' ";
                    strBaseMenuID = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    // The home menu is queued unless the query already shows the user holding
                    // it. Its favourite flag is "".
                    foundRows = ds.Tables[0].Select("ControlId='" + strBaseMenuID + "' and UserId='" + userId + "'");
                    if (foundRows.Length == 0 && !string.IsNullOrEmpty(strBaseMenuID))
                    {
                        dt.Rows.Add(userId, strBaseMenuID, "");
                    }
                }
                if (con.State == ConnectionState.Open) { con.Close(); }
                con.Open();
                // Insert pass on one open connection: each queued row is checked against the table
                // first, and a failed insert is logged without stopping the loop.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strParentID = dt.Rows[i]["ControlId"].ToString();
                    userId = dt.Rows[i]["UserId"].ToString();
                    IsFavMenu = dt.Rows[i]["IsFavouriteMenu"].ToString();
                    strQuery = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
                    OdbcCommand cmd1 = new OdbcCommand(strQuery, con);
                    cmd1.Parameters.AddWithValue("@ControlId", strParentID);
                    cmd1.Parameters.AddWithValue("@UserID", userId);
                    controlAccessRight = (cmd1.ExecuteScalar() != null) ? cmd1.ExecuteScalar().ToString() : "";
                    if (controlAccessRight == "")
                    {
                        strQuery = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?) ";
                        try
                        {
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.AddWithValue("@ControlId", strParentID);
                            cmd.Parameters.AddWithValue("@UserId", userId);
                            cmd.Parameters.AddWithValue("@IsFavoriteMenu", IsFavMenu);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        catch (OdbcException ex)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
                        }
                    }
                }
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
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Second menu set, one user: replaces the user's rights with the ticked entries plus the home
    /// menu and the JALTELIOPortalAccess entry. No parent walk is done here.
    /// </summary>
    protected void UpdateSingleUserAccessRightsMVP(Dictionary<string, string> DicAcessRights, string userId)
    {
        // A copy, so adding the home and portal entries does not change the caller's dictionary.
        Dictionary<string, string> DicTemp = new Dictionary<string, string>(DicAcessRights);
        string strBaseMenuID = GetBaseMenuID();
        string strPortalAccessID = GetPortalAccessId();

        AddAccessRightIfNotExists(DicTemp, strBaseMenuID);
        AddAccessRightIfNotExists(DicTemp, strPortalAccessID);

        using (OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].Trim()))
        {
            try
            {
                // The delete runs inside the try, so a database error there shows the error
                // message and no inserts are made.
                DeleteFromControlAccessRights(userId);

                if (DicTemp.Count > 0)
                {
                    con.Open();
                    foreach (KeyValuePair<string, string> item in DicTemp)
                    {
                        // The check still matters after the delete, because the delete keeps rows
                        // outside the chosen set and rows not below the '600' limit.
                        if (!ControlAccessRightExists(con, item.Key, userId))
                        {
                            InsertControlAccessRight(con, item.Key, userId, item.Value);
                        }
                    }
                }

                // Reached only when every insert succeeds; unlike the non-selected-set saves, an
                // insert error here is not caught per row and ends the loop with the error
                // message.
                ShowSuccessMessage();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
            }
        }
    }

    /// <summary>
    /// Home menu id as returned by ReturnScaler; AddAccessRightIfNotExists skips it when it is null
    /// or empty.
    /// </summary>
    private string GetBaseMenuID()
    {
        string strQuery = "select id from controlmaster where MenuId='00.00'";
        return genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
    }

    private string GetPortalAccessId()
    {
        string strQuery = "select id from controlmaster where url='JALTELIOPortalAccess'";
        return genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
    }

    /// <summary>
    /// Entries added here get "" as their value, which InsertControlAccessRight stores as an empty
    /// favourite flag.
    /// </summary>
    private static void AddAccessRightIfNotExists(Dictionary<string, string> accessRights, string accessId)
    {
        if (!string.IsNullOrEmpty(accessId) && !accessRights.ContainsKey(accessId))
        {
            accessRights.Add(accessId, "");
        }
    }

    /// <summary>
    /// The caller supplies an open connection; any row for the control and user pair counts as
    /// existing.
    /// </summary>
    private static bool ControlAccessRightExists(OdbcConnection con, string controlId, string userId)
    {
        string sql = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
        using (OdbcCommand cmd = new OdbcCommand(sql, con))
        {
            cmd.Parameters.AddWithValue("@ControlId", controlId);
            cmd.Parameters.AddWithValue("@UserID", userId);
            return cmd.ExecuteScalar() != null;
        }
    }

    private static void InsertControlAccessRight(OdbcConnection con, string controlId, string userId, string accessValue)
    {
        string strQuery = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?)";
        using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
        {
            cmd.Parameters.AddWithValue("@ControlId", controlId);
            cmd.Parameters.AddWithValue("@UserId", userId.Trim());
            // Keeps the text after the last '_': "Reports_False" gives "False", and "" gives ""
            // because LastIndexOf returns -1 and Substring(0) is the whole string.
            cmd.Parameters.AddWithValue("@IsFavoriteMenu", accessValue.Substring(accessValue.LastIndexOf('_') + 1));
            cmd.ExecuteNonQuery();
        }
    }

    private void ShowSuccessMessage()
    {
        lblSuccessMsg.Text = "Access rights saved successfully.";
        lblErrorMsg.Text = string.Empty;
    }

    private void ShowErrorMessage(Exception ex)
    {
        lblErrorMsg.Text = "Error occurred while saving record.";
        lblSuccessMsg.Text = string.Empty;
        export.WriteToLog("ControlAccessRights ASPX.CS, AddSingleUserAccessRights Function", ex.ToString());
    }

    /// <summary>
    /// Same SQL as getStrQuery, and it also writes the finished SQL to the log.
    /// </summary>
    public string GetStrQuery(string strControlIds, string strWhereClause)
    {
        strQuery = "select  um.Id as UserId,ca.ControlId from controlmaster cm cross join (" + strWhereClause + ") um " +
                           " left join (select userid,ControlId from CONTROLACCESSRIGHTS";
        if (!string.IsNullOrEmpty(strControlIds))
        {
            strQuery = strQuery + " where ControlId in (" + strControlIds + ")";
        }
        strQuery = strQuery + " ) as ca on ca.ControlId =cm.id and um.id=ca.UserId";
        strQuery = strQuery + " where um.Id in (" + strWhereClause + ")  ";
        if (!string.IsNullOrEmpty(strControlIds))
        {
            strQuery = strQuery + "and cm.id in(" + strControlIds + ")";
        }
        export.WriteToLog("ControlAccessRights ASPX.CS, GetStrQuery Function",strQuery);
        return strQuery;
    }
    /// <summary>
    /// Many users, selected set: like UpdateMultipleUserAccessRights but with no parent walk. It
    /// queues each ticked control a user lacks, the home menu and the portal access entry, then
    /// inserts the pairs not already present.
    /// </summary>
    protected void UpdateMultipleUserAccessRightsMVP(Dictionary<string, string> DicAccessRights, string userType)
    {
        StringBuilder strControlIds = new StringBuilder();
        string strWhereClause = string.Empty;
        string strParentID = string.Empty;
        string strBaseMenuID = string.Empty;
        string strPortalAccessMenuID = string.Empty;
        string controlAccessRight = string.Empty;
        string IsFavMenu = string.Empty;
        string userId = string.Empty;
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].Trim());
        OdbcCommand cmd;
        DataRow[] foundRows = null;
        Dictionary<string, string> DicTemp = new Dictionary<string, string>();
        try
        {
            foreach (KeyValuePair<string, string> Child in DicAccessRights)
            {
                DicTemp.Add(Child.Key, Child.Value);
                strControlIds.Append("'").Append(Child.Key.Replace("'", "''")).Append("',");
            }
            if (strControlIds.Length > 0)
            {
                strControlIds.Length -= 1;
            }


            if (!string.IsNullOrEmpty(strControlIds.ToString()))
            {

                // Same group rule as in UpdateMultipleUserAccessRights, deciding which users
                // strWhereClause covers.
                strQuery = "select count(id) from UserType where UserGroup= ? and id =2";
                OdbcCommand SqlCom1 = new OdbcCommand(strQuery, con);
                SqlCom1.Parameters.AddWithValue("@UserGroup", userType);
                con.Open();
                string userAdmin = (SqlCom1.ExecuteScalar()) != null ? SqlCom1.ExecuteScalar().ToString() : "";
                con.Close();
                if (userAdmin == "0")
                {
                    strWhereClause = "select Id from usermaster where type in(select id from UserType where UserGroup='" + userType.Replace("'", "''") + "')";
                }
                else
                {
                    strWhereClause = "select Id from usermaster where id  in (select usercode from fnGetUserChildren ('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) union " +
                                     "select Id from usermaster where type in(select id from UserType where UserGroup='" + userType.Replace("'", "''") + "' and id <> 2) ";

                }
                strQuery = GetStrQuery(strControlIds.ToString(), strWhereClause);

                DataSet ds = new DataSet();
                ds = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], string.Empty, strQuery);
                DataTable dt = new DataTable();
                dt.Columns.Add("UserId");
                dt.Columns.Add("ControlId");
                dt.Columns.Add("IsFavouriteMenu");
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    userId = ds.Tables[0].Rows[i]["UserId"].ToString();
                    foreach (KeyValuePair<string, string> Child in DicAccessRights)
                    {
                        strParentID = Child.Key.ToString();
                        // dt is not checked here, so a pair can be queued once for each of a
                        // user's rows; the existence check in the insert loop lets only the first
                        // insert through.
                        foundRows = ds.Tables[0].Select("ControlId='" + strParentID + "' and UserId='" + userId + "'");
                        if (foundRows.Length == 0)
                        {
                            dt.Rows.Add(userId, strParentID, Child.Value.Substring(Child.Value.LastIndexOf('_') + 1));
                        }
                    }
                    strQuery = "select id from controlmaster where MenuId='00.00' ";
                    strBaseMenuID = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    foundRows = ds.Tables[0].Select("ControlId='" + strBaseMenuID + "' and UserId='" + userId + "'");
                    if (foundRows.Length == 0 && !string.IsNullOrEmpty(strBaseMenuID))
                    {
                        dt.Rows.Add(userId, strBaseMenuID, "");
                    }
                    strQuery = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
                    strPortalAccessMenuID = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    foundRows = ds.Tables[0].Select("ControlId='" + strPortalAccessMenuID + "' and UserId='" + userId + "'");
                    if (foundRows.Length > 0)
                    {
                        dt.Rows.Add(userId, strPortalAccessMenuID, "");
                    }

                }
                if (con.State == ConnectionState.Open) { con.Close(); }
                con.Open();
                // Insert pass as in the non-selected-set save: check first, insert if missing, and
                // log insert failures without stopping.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strParentID = dt.Rows[i]["ControlId"].ToString();
                    userId = dt.Rows[i]["UserId"].ToString();
                    IsFavMenu = dt.Rows[i]["IsFavouriteMenu"].ToString();
                    strQuery = "Select ControlId from ControlAccessRights where ControlId =  ? and UserID = ?";
                    OdbcCommand cmd1 = new OdbcCommand(strQuery, con);
                    cmd1.Parameters.AddWithValue("@ControlId", strParentID);
                    cmd1.Parameters.AddWithValue("@UserID", userId);
                    controlAccessRight = (cmd1.ExecuteScalar() != null) ? cmd1.ExecuteScalar().ToString() : "";
                    if (controlAccessRight == "")
                    {
                        strQuery = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?,?,?) ";
                        try
                        {
                            cmd = new OdbcCommand(strQuery, con);
                            cmd.Parameters.AddWithValue("@ControlId", strParentID);
                            cmd.Parameters.AddWithValue("@UserId", userId);
                            cmd.Parameters.AddWithValue("@IsFavoriteMenu", IsFavMenu);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        catch (OdbcException ex)
                        {
                            export.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
                        }
                    }
                }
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
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Writes the logged-in user's non-selected-set leaf menus (MenuId not ending ".00") to
    /// treeImgs\&lt;login&gt;RoleAccess.XML under the application root, in MenuId order, as a root
    /// element with id "0" that holds one roleaccess element with a name child per row.
    /// </summary>
    public void createRightsXML()
    {
        TextBox1.Text = @"treeImgs\" + strLoginId + "RoleAccess.XML";

        // An empty file is created when the path is missing; XmlTextWriter then opens the path and
        // overwrites it, using UTF-8 because the encoding argument is null.
        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
            writer.Close();
        }

        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);

        OdbcDataReader dr;

        string strCon = "";
        strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

        strQuery = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM CONTROLACCESSRIGHTS " +
                         "INNER JOIN  CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id " +
                         "WHERE (CONTROLACCESSRIGHTS.UserId = ?) AND (CONTROLMASTER.MenuId NOT LIKE '%.00') and isnull(selected,0)!=1  "+
                         "order by CONTROLMASTER.MenuId";

        OdbcConnection conn = new OdbcConnection(strCon);
        OdbcCommand command = new OdbcCommand(strQuery, conn);
        command.Parameters.AddWithValue("@UserId", strLoginId);
        conn.Open();
        dr = command.ExecuteReader();



        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");
        // Rows are written as they are read, so the writer must stay open until the reader is
        // exhausted, and the closing root element comes after the loop.
        while (dr.Read())
        {
            string strName;
            strName = dr["Name"].ToString();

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
        xmlWriter.WriteFullEndElement();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteEndDocument();
        xmlWriter.Close();

        dr.Close();
        conn.Close();

    }
}
}
