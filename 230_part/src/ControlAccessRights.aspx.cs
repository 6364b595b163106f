/*
 * Page that edits which menu controls a chosen user may open, both in the local
 * CONTROLACCESSRIGHTS table and in a remote menu service reached through proClaimzAPI. On first
 * load, Page_Load fills the user-group list; choosing a group fills cmbUser through LoadUserList.
 * btnGo_Click then loads grdControl with CONTROLMASTER rows, with the user's current rights
 * checked. It also loads the remote role list and menu grid. btnUpdate_Click saves according to
 * the tab index kept in ViewState["tabActiveIndex"]: tab 0 rewrites the local rights and
 * regenerates an XML file, while tab 2 posts the checked remote menus. chkMVP switches every load,
 * delete and insert between the Selected=1 and Selected!=1 sets of CONTROLMASTER rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;



/// <summary>
/// frmControlAccessRights class is used for Providing user access rights to links
/// </summary>
public class frmControlAccessRights : System.Web.UI.Page
{
    #region ProClaimzAPI
    /// <summary>
    /// Client for every remote call on this page: the single-sign-on user lookup and creation, the
    /// menu reads and writes, and the role search, all through GetJSON or PostJSON.
    /// </summary>
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();
    #endregion

    #region Controls
    /// <summary>
    /// Controls bound from the markup: cmbAccessFor then cmbUser pick the target user, grdControl
    /// holds local menu rows and dgProClaimzMenu remote ones, both inside tabContainerMenu whose
    /// active tab decides what btnUpdate saves.
    /// </summary>
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblAccessFor;
    protected System.Web.UI.WebControls.DropDownList cmbAccessFor;
    protected System.Web.UI.WebControls.CheckBox chkIsApplyToGroup;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.DropDownList cmbUser;
    protected System.Web.UI.WebControls.Label lblUserRole;
    protected System.Web.UI.WebControls.DropDownList ddlUserRole;
    protected System.Web.UI.HtmlControls.HtmlTableRow trUserRole;
    protected System.Web.UI.WebControls.Label lblAccessForGroup;
    protected System.Web.UI.WebControls.DropDownList cmbAccessForUserTypeName;
    protected System.Web.UI.WebControls.Label lblSuccessMsg;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnFetchAccessRight;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.WebControls.CheckBox chkMVP;
    protected System.Web.UI.WebControls.CheckBox chkAllRights;
    protected System.Web.UI.WebControls.DataGrid grdControl;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected AjaxControlToolkit.TabPanel tabSelsalixMenus;
    protected AjaxControlToolkit.TabPanel tabMVPMenus;
    protected System.Web.UI.WebControls.CheckBox chkAllProclaimzMenu;
    protected System.Web.UI.WebControls.DataGrid dgProClaimzMenu;
    protected System.Web.UI.WebControls.TextBox TextBox2;
    protected AjaxControlToolkit.TabPanel tabProclaimzMenus;
    protected AjaxControlToolkit.TabContainer tabContainerMenu;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    #endregion

    #region Global Declarations
    /// <summary>
    /// Holds the CONTROLMASTER and CONTROLACCESSRIGHTS tables built by fillDataGrid; a new page
    /// instance is created per request, so its contents do not survive postbacks, and the pager
    /// handlers replace it with Session["ds"].
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Static, so one field is shared by every request on the server; createRightsXML only uses it
    /// to create a missing file and closes it at once.
    /// </summary>
    static FileStream writer;
    Export exp = new Export();
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    string strUserAreaId = string.Empty;
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    /// <summary>
    /// Assigned in createRightsXML each time the XML file is rewritten.
    /// </summary>
    XmlTextWriter xmlWriter;
    /// <summary>
    /// Signed-in user's login ID, re-read from session on every request; it names the XML file,
    /// filters createRightsXML's query and is passed to fnGetUserChildren in LoadUserList.
    /// </summary>
    string strLoginId;
    string strMenuAccessRight = string.Empty;
    /// <summary>
    /// Audit texts handed to AddToAuditLog; valuesAfterOperation is overwritten before each audit
    /// call, so it always describes the most recent delete or insert.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Base address of the remote API; endpoint paths such as "menu/..." are appended directly with
    /// no separator added.
    /// </summary>
    string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    /// <summary>
    /// Read once per instance, but only the user query in btnUpdate_Click uses it; the other
    /// methods read AppSettings again.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    #endregion

    #region Page Events

    /// <summary>
    /// Runs on every request through the Load wiring in InitializeComponent; first-request work is
    /// guarded by IsPostBack.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // Checked outside the IsPostBack block, so the fetch and back buttons are shown on every
        // request that carries the flag, postbacks included.
        if (Request.QueryString["IsMenuAccessRight"] != null)
        {
            strMenuAccessRight = Request.QueryString["IsMenuAccessRight"].ToString();
            btnFetchAccessRight.Visible = true;
            btnBack.Visible = true;
        }

        // Dropdown items bound here persist in view state, so they are only bound on the first
        // request.
        if (!Page.IsPostBack)
        {

            string strvalue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'MVPAccess'");
            // Only the exact words "true" or "false" in any case reach bool.Parse, which would
            // throw on other text; e.g. "True" shows chkMVP, while "yes", empty or a missing row
            // hide it.
            if (!string.IsNullOrEmpty(strvalue) && (strvalue.ToUpper() == "TRUE" || strvalue.ToUpper() == "FALSE"))
            {
                chkMVP.Visible = bool.Parse(strvalue);
            }
            else
            {
                chkMVP.Visible = false;
            }
            #region AccessFor

            // DISTINCT because several user types share a group; UserType id 4 is excluded, and
            // the group name is both text and value.
            DataSet dsType = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
                "select distinct UserGroup from UserType  where id<>4 order by UserGroup");
            cmbAccessFor.DataSource = dsType;
            cmbAccessFor.DataTextField = "UserGroup";
            cmbAccessFor.DataValueField = "UserGroup";
            cmbAccessFor.DataBind();
            // Placeholder at index 0, so later tests of SelectedIndex == 0 mean no group has been
            // chosen.
            cmbAccessFor.Items.Insert(0, "Select Access For");
            cmbAccessFor.SelectedValue = "0";

            #endregion

            valuesBeforeOperation = "Before Changes In ControlAccessRights Record with User=" + cmbUser.DataTextField;
        }
    }

    /// <summary>
    /// Builds "SELECT * FROM " + tableName + " " + WhereClause + " ORDER BY name", so WhereClause
    /// must carry its own WHERE keyword or be empty and the table needs a name column; e.g.
    /// ("USERMASTER", "WHERE Type='1'") gives "SELECT * FROM USERMASTER WHERE Type='1' ORDER BY
    /// name". The result table is named after tableName. On an OdbcException the error is logged
    /// and the dataset is returned as filled so far.
    /// </summary>
    public DataSet LoadfromDB(string tableName, string WhereClause)
    {
        // Progress markers written to session before and after each step, so the last step reached
        // stays recorded for later error reporting.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, LoadfromDB Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        DataSet myDS = new DataSet();
        OdbcConnection MyConnection = new OdbcConnection(connectionString.Trim());
        try
        {
            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            string strSQL = "";
            strSQL = "SELECT * FROM " + tableName + " " + WhereClause + " ORDER BY name";
            OdbcDataAdapter MyDataAdapter = new OdbcDataAdapter(strSQL, MyConnection);
            // A CommandTimeout of 0 makes ADO.NET wait indefinitely for the query.
            MyDataAdapter.SelectCommand.CommandTimeout = 0;
            MyDataAdapter.Fill(myDS, tableName);
            Session["ErrorPosition"] = "After Filling DataSet";
            MyConnection.Close();
            DataTable RetTable = myDS.Tables[tableName];
            Session["ErrorPosition"] = "After Creating DataTable Object";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, LoadfromDB Function", ex.ToString());
        }
        finally
        {
            // An exception skips the Close above, so the connection is closed here if it is still
            // open.
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }
        return myDS;
    }

    /// <summary>
    /// InitializeComponent attaches Page_Load and the cmbUser, btnGo and btnUpdate handlers before
    /// base.OnInit runs, so they are in place before the Load event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.cmbUser.SelectedIndexChanged += new System.EventHandler(this.cmbUser_SelectedIndexChanged);
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Clears both messages and hides the role row and the menu tabs, so the grids loaded for the
    /// previous user stay hidden until btnGo_Click reloads them.
    /// </summary>
    protected void cmbUser_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        trUserRole.Style.Add("display", "none");
        tabContainerMenu.Visible = false;
    }

    #endregion

    #region User Defined Functions

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. it's becomes
    /// it''s; null is returned unchanged. Every value this page concatenates into a quoted literal
    /// goes through it.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Fills DataGrid with the values of Control Name, Menu Name and MenuID
    /// This is done to provide access to the control that is selected as 
    /// being able to view by the user
    /// </summary>
    private void fillDataGrid()
    {
        // Builds grdControl for the user chosen in cmbUser. It loads the visible CONTROLMASTER
        // rows and that user's CONTROLACCESSRIGHTS rows, then copies the rights onto the master
        // rows as Selected and IsFavoriteMenu flags for the grid's checkboxes to bind to.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection MyConnection;
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        MyConnection = new OdbcConnection(connectionString.Trim());
        try
        {
            // Clear empties the rows of any tables already in oDS before they are filled again.
            oDS.Clear();
            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter MyDataAdapter;
            string strSQL = "";

            // Session["UserId"] is the signed-in user, not the one in cmbUser; its Type decides
            // which rows may be shown, and the type is also kept in
            // Session["AccessRightUserType"].
            strSQL = "select Type from USERMASTER where ID='" + EscapeSql((string)Session["UserId"]) + "'";
            string userType = objGen.ReturnScaler(connectionString, strSQL);
            Session["AccessRightUserType"] = userType;

            //if the Mvp chekbox is checked
            if (chkMVP.Checked)
            {
                // MVP mode lists only rows with Selected=1, dropping those whose alias is '0'
                // unless menuid is null; this query already carries its ORDER BY, so no suffix is
                // added below.
                strSQL = "Select * from CONTROLMASTER where isnull(selected,0)=1 and (alias<>'0' or menuid is null) order by MenuId ";

            }//if the user is admin
            else if (userType == "0")
            {
                // A user type of "0" sees every row that has a URL, except menu IDs starting with
                // "05.".
                strSQL = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' ";
            }//for all other users
            else
            {
                // All other types also lose the LogFileViewer.aspx and QueryExecuter.aspx rows.
                strSQL = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' and Url <> 'LogFileViewer.aspx' and Url <> 'QueryExecuter.aspx' ";
            }
            if (!chkMVP.Checked)
            {
                // In non-MVP mode the Selected!=1 filter and the ordering are appended here, so
                // the two modes always show disjoint sets of CONTROLMASTER rows.
                strSQL = strSQL + " and isnull(selected,0)!=1  order by MenuId ";
            }
            MyDataAdapter = new OdbcDataAdapter(strSQL, MyConnection);
            MyDataAdapter.SelectCommand.CommandTimeout = 0;
            MyDataAdapter.Fill(oDS, "CONTROLMASTER");
            MyDataAdapter.Dispose();
            Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";

            // Joins the rights of the user bound to the ? placeholder with CONTROLMASTER; the
            // suffix below applies the same Selected split as the grid query, newest ControlId
            // first.
            strSQL = "Select ControlId,UserId,MenuId,IsFavoriteMenu From CONTROLACCESSRIGHTS,CONTROLMASTER Where userID = ? and CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id ";

            if (chkMVP.Checked)
            {
                strSQL = strSQL + " and isnull(selected,0)=1  ORDER BY ControlId DESC ";
            }
            else
            {
                strSQL = strSQL + " and isnull(selected,0)!=1  ORDER BY ControlId DESC ";
            }
            MyDataAdapter = new OdbcDataAdapter(strSQL, MyConnection);
            // ODBC placeholders are positional, so the parameter name is ignored; only the order
            // of AddWithValue calls matters.
            MyDataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", cmbUser.SelectedValue.ToString());
            MyDataAdapter.Fill(oDS, "CONTROLACCESSRIGHTS");
            MyDataAdapter.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";

            // Extra column that drives the favourite checkbox; the existing Selected column is
            // reused as the grid checkbox state.
            oDS.Tables["CONTROLMASTER"].Columns.Add("IsFavoriteMenu", System.Type.GetType("System.Boolean"));

            if (chkMVP.Checked)
            {
                // Every row is reset to 0 first, so only rows matched to a right below end up
                // checked; in MVP mode all rows were loaded with Selected=1 and would otherwise
                // all show as checked.
                for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
                }

                // For each right, finds the master row with the same Id, marks it Selected and
                // copies its favourite flag, then breaks because an Id matches one row. The cost
                // is rights times rows.
                for (int i = 0; i < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; i++)
                {
                    for (int j = 0; j <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; j++)
                    {
                        if (oDS.Tables["CONTROLMASTER"].Rows[j]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["ControlId"].ToString())
                        {
                            Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                            oDS.Tables["CONTROLMASTER"].Rows[j]["Selected"] = 1;
                            // Compares the text form with "True", so a true bit column counts as a
                            // favourite; false or null gives 0.
                            if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["IsFavoriteMenu"].ToString() == "True")
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 1;
                            }
                            else
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 0;
                            }

                            break;
                        }
                    }
                }
            }
            else
            {
                // Same reset as the MVP branch, for the non-MVP row set.
                for (int i = 0; i <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; i++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[i]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[i]["Selected"] = 0;
                }

                for (int i = 0; i < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; i++)
                {
                    for (int j = 0; j <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; j++)
                    {
                        // Rights whose MenuId has two characters or fewer, e.g. "01", are skipped
                        // and stay unchecked, while "01.02" or "01.00" are applied.
                        if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["MenuId"].ToString().Length > 2)
                        {
                            if (oDS.Tables["CONTROLMASTER"].Rows[j]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["ControlId"].ToString())
                            {
                                Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                                oDS.Tables["CONTROLMASTER"].Rows[j]["Selected"] = 1;
                                if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[i]["IsFavoriteMenu"].ToString() == "True")
                                {
                                    oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 1;
                                }
                                else
                                {
                                    oDS.Tables["CONTROLMASTER"].Rows[j]["IsFavoriteMenu"] = 0;
                                }

                                break;
                            }
                        }
                    }
                }
            }
            // Commits the flag edits so the table has no pending changes when it is bound.
            oDS.AcceptChanges();
            MyConnection.Close();


            Session["ErrorPosition"] = "After Checking CheckBox";
            // ShowFavCheckbox runs after DataBind because it reads the grid items that DataBind
            // creates.
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
            ShowFavCheckbox(grdControl);

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, FillDataGrid Function", ex.ToString());
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }

    }
    /// <summary>
    /// Iteration of the grid is done for the selected controls. 
    /// The values  loading is in the form of 
    /// ControlName_FavoritesSelected
    ///  </summary>
    private void iterateGrid()
    {
        // Collects the checked rows of grdControl into a dictionary and hands it to the save
        // method for the current chkMVP mode. Each row's controls are found by the IDs chkbox,
        // lblID and chkboxFav.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        Dictionary<string, string> DicAcessRights = new Dictionary<string, string>();
        try
        {
            foreach (DataGridItem item in grdControl.Items)
            {
                CheckBox chkbox;
                Label lblID;
                CheckBox fvrtChckbox;
                chkbox = (CheckBox)item.FindControl("chkbox");
                lblID = (Label)item.FindControl("lblID");
                fvrtChckbox = (CheckBox)item.FindControl("chkboxFav");
                if (chkbox.Checked)
                {
                    // Key is the control ID from the label; value is the checkbox text, an
                    // underscore and the favourite state, e.g. text "Reports" with the favourite
                    // ticked gives "Reports_True".
                    DicAcessRights.Add(lblID.Text.Trim(), chkbox.Text.Trim() + "_" + fvrtChckbox.Checked);

                }

                Session["ErrorPosition"] = "After Insert Into CONTROLACCESSRIGHTS";

            }
            // The same chkMVP flag chose the rows in fillDataGrid, so it has to match the set that
            // was loaded for the save to replace the right rows.
            if (!chkMVP.Checked)
            {
                UpdateControlAcess(DicAcessRights);

            }
            else
            {
                UpdateControlAcessMVP(DicAcessRights);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
        }
    }

    /// <summary>
    /// Replaces the selected user's non-MVP rights. It deletes the user's current rows, adds the
    /// parent menu entries of every checked control plus the root "00.00" entry, and then inserts
    /// each entry the user does not already have.
    /// </summary>
    private void UpdateControlAcess(Dictionary<string, string> DicAcessRights)
    {
        string strSql;
        string strMenuID = "";
        string controlID = "";
        string submenu = "";
        string isControlIdExists = "";
        OdbcConnection MyConnection;
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        MyConnection = new OdbcConnection(connectionString.Trim());
        // Ancestors are added to this copy while the loop walks the original, because adding to a
        // dictionary during its own enumeration throws.
        Dictionary<string, string> DicAcessRights1 = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> keyValuePair in DicAcessRights)
        {
            DicAcessRights1.Add(keyValuePair.Key, keyValuePair.Value);
        }
        try
        {
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // The whole set is rebuilt from scratch, so the delete comes first; if it throws, the
            // exception reaches the outer catch, the error message is shown and nothing is
            // inserted.
            DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            foreach (KeyValuePair<string, string> keyValuePair in DicAcessRights)
            {
                strMenuID = ""; submenu = "";
                // Reads the menu ID of each checked control; an empty result skips the parent
                // walk.
                strSql = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = '" + EscapeSql(keyValuePair.Key) + "'   ";

                strMenuID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

                if (strMenuID.Length > 0)
                {
                    // Walks up the dotted menu ID, adding the control at each level and that
                    // level's ".00" entry. E.g. "01.02.03" adds the control at "01.02.03", cuts to
                    // "01.02" and adds "01.02.00", then adds "01.02", cuts to "01" and adds
                    // "01.00", and stops because "01" has only 2 characters.
                    while (strMenuID.Length > 2)
                    {
                        strSql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = '" + EscapeSql(strMenuID) + "' and menuid not like '05.%'   ";
                        submenu = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        
                        // ContainsKey keeps Add from throwing on a key already present; an empty
                        // result means no control matches that menu ID.
                        if (!DicAcessRights1.ContainsKey(submenu) && submenu != "")
                        {
                            DicAcessRights1.Add(submenu, "");
                        }
                        // Drops the last ".segment", e.g. "01.02.03" becomes "01.02".
                        strMenuID = strMenuID.Substring(0, strMenuID.LastIndexOf(".", strMenuID.Length));
                        strSql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = '" + EscapeSql(strMenuID) + ".00' and menuid not like '05.%'  ";


                        submenu = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        if (!DicAcessRights1.ContainsKey(submenu) && submenu != "")
                        {
                            DicAcessRights1.Add(submenu, "");
                        }
                    }

                }        

            }
            // Root entry, added only when at least one right exists, so saving with nothing
            // checked leaves the user without rights after the delete.
            strSql = "select id from controlmaster where MenuId='00.00' ";
            isControlIdExists = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            if (DicAcessRights1.Count > 0)
            {

                if (!DicAcessRights1.ContainsKey(isControlIdExists) && isControlIdExists != "")
                {
                    DicAcessRights1.Add(isControlIdExists, "");
                }
                // This one connection serves the inserts; the existence checks go through
                // ReturnScaler with the connection string.
                MyConnection.Open();
                foreach (KeyValuePair<string, string> keyValuePair in DicAcessRights1)
                {

                    // The delete only removes rows in its own Selected set with ControlId below
                    // '600', so other rows for the user may remain and are not inserted twice.
                    strSql = "Select ControlId from ControlAccessRights where ControlId = '" + EscapeSql(keyValuePair.Key) + "' and UserID = '" + EscapeSql(cmbUser.SelectedValue.ToString()) + "'";
                    isControlIdExists = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    if (isControlIdExists == "")
                    {

                        Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";
                        strSql = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + keyValuePair.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
                        try
                        {
                            OdbcCommand MyCommand;
                            MyCommand = new OdbcCommand(strSql, MyConnection);
                            MyCommand.Parameters.AddWithValue("@ControlId", keyValuePair.Key);
                            MyCommand.Parameters.AddWithValue("@UserId", cmbUser.SelectedValue.ToString().Trim());
                            // Takes the text after the first underscore, e.g. "Reports_True" gives
                            // "True"; for ancestor entries the value is "", IndexOf returns -1 and
                            // Substring(0) passes "".
                            MyCommand.Parameters.AddWithValue("@IsFavoriteMenu", keyValuePair.Value.Substring(keyValuePair.Value.IndexOf('_') + 1));
                            MyCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            MyCommand.Dispose();

                        }
                        catch (OdbcException ex)
                        {
                            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
                            // Rethrown, so the outer catch shows the error message and the
                            // remaining entries are not inserted, while rows already inserted
                            // stay.
                            throw;
                        }
                    }
                }
       
            }

                    // Reached only when no ODBC exception escaped the steps above.
                    lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;           
			             

        }
        catch (OdbcException ex)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", ex.ToString());
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }
    }

    /// <summary>
    /// MVP counterpart of UpdateControlAcess. It deletes the user's MVP rights and inserts the
    /// checked controls plus two fixed entries, with no parent-menu walk. A failed insert is only
    /// logged, so the loop goes on and success is still reported.
    /// </summary>
    private void UpdateControlAcessMVP(Dictionary<string, string> DicAcessRights)
    {
        string strSql;
        string controlID = "";
        string isControlIdExists = "";
        OdbcConnection MyConnection;
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        MyConnection = new OdbcConnection(connectionString.Trim());
        Dictionary<string, string> DicAcessRights1 = new Dictionary<string, string>();
        Dictionary<string, string> DicAcessRights2 = new Dictionary<string, string>();

        string menuID = string.Empty;
        foreach (KeyValuePair<string, string> keyValuePair in DicAcessRights)
        {
            DicAcessRights1.Add(keyValuePair.Key, keyValuePair.Value);
        }
        try
        {
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            if (DicAcessRights1.Count > 0)
            {
                // Root "00.00" entry is added whenever anything was checked, as in the non-MVP
                // save.
                strSql = "select id from controlmaster where MenuId='00.00' ";
                menuID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (!DicAcessRights1.ContainsKey(menuID) && menuID != "")
                {
                    DicAcessRights1.Add(menuID, "");
                }

                // The control with this fixed URL value is also granted whenever anything was
                // checked.
                strSql = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
                menuID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                if (!DicAcessRights1.ContainsKey(menuID) && menuID != "")
                {
                    DicAcessRights1.Add(menuID, "");
                }
                MyConnection.Open();
                foreach (KeyValuePair<string, string> keyValuePair in DicAcessRights1)
                {

                    strSql = "Select ControlId from ControlAccessRights where ControlId = '" + EscapeSql(keyValuePair.Key) + "' and UserID = '" + EscapeSql(cmbUser.SelectedValue.ToString()) + "'";
                    isControlIdExists = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                    if (isControlIdExists == "")
                    {

                        Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";
                        strSql = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + keyValuePair.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
                        try
                        {
                            OdbcCommand MyCommand;
                            MyCommand = new OdbcCommand(strSql, MyConnection);
                            MyCommand.Parameters.AddWithValue("@ControlId", keyValuePair.Key);
                            MyCommand.Parameters.AddWithValue("@UserId", cmbUser.SelectedValue.ToString().Trim());
                            MyCommand.Parameters.AddWithValue("@IsFavoriteMenu", keyValuePair.Value.Substring(keyValuePair.Value.IndexOf('_') + 1));
                            MyCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                            MyCommand.Dispose();

                        }
                        catch (OdbcException ex)
                        {
                            // Unlike the non-MVP save, no rethrow here: the failed entry is
                            // skipped and the loop continues.
                            exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", ex.ToString());
                        }
                    }
                }
            }

                    lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;


        }
        catch (OdbcException ex)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", ex.ToString());
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }
    }

    /// <summary>
    /// Returns true when the user already has a row for the control, and false when there is none
    /// or an ODBC error occurs. Null IDs are bound as empty strings, and finally closes the
    /// connection on every return path.
    /// </summary>
    private bool searchControl(string userId, string controlId)
    {
        OdbcConnection MyConnection = null;
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            string strSql;
            strSql = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand MyCommand = new OdbcCommand(strSql, MyConnection);
            MyCommand.Parameters.AddWithValue("@ControlId", controlId ?? string.Empty);
            MyCommand.Parameters.AddWithValue("@UserId", userId ?? string.Empty);

            OdbcDataReader dr = MyCommand.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.HasRows)
            {
                return true;
            }
            MyCommand.Dispose();
            return false;
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, SearchControl Function", ex.ToString());
            return false;
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }

    }

    /// <summary>
    /// Returns the MenuID of a non-MVP control, or "" when there is no such row or on an ODBC
    /// error, which also writes the stack trace into the response. GetString expects a non-null
    /// MenuID.
    /// </summary>
    private string getMenuId(string controlId)
    {


        OdbcConnection MyConnection = null;
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetMenuId Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            string strSql;
            strSql = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?  and isnull(selected,0)!=1 ";
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand MyCommand = new OdbcCommand(strSql, MyConnection);
            MyCommand.Parameters.AddWithValue("@ControlId", controlId ?? string.Empty);

            OdbcDataReader dr = MyCommand.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            string strMenuId = "";
            if (dr.HasRows)
            {
                dr.Read();
                strMenuId = dr.GetString(0);
            }
            MyCommand.Dispose();
            return strMenuId;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, GetMenuId Function", ex.ToString());
            Response.Write(ex.StackTrace);
            return "";
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }


    }

    /// <summary>
    /// The tab index comes from ViewState, which TabContainerMenu_OnActiveTabChanged sets; it is 0
    /// until a tab change is posted, and index 1 saves nothing.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        int activeTabIndex = 0;
        if (ViewState["tabActiveIndex"] != null)
        {
            activeTabIndex = (int)ViewState["tabActiveIndex"];
        }
        if (activeTabIndex == 0)
        {
            // Saves, reloads the grid from the database so it shows what was stored, then
            // regenerates the XML file.
            iterateGrid();
            fillDataGrid();
            createRightsXML();
        }
        else if (activeTabIndex == 2)
        {
            string strURL = string.Empty;
            string strResponse = string.Empty;
            string menuId = string.Empty;
            // Role and user-group placeholders sit at index 0, so either still selected stops the
            // save with a message.
            if (ddlUserRole.SelectedIndex == 0)
            {
                lblSuccessMsg.Text = string.Empty;
                lblErrorMsg.Text = "Please select user role";
                return;
            }
            if (cmbAccessFor.SelectedIndex == 0)
            {
                lblSuccessMsg.Text = string.Empty;
                lblErrorMsg.Text = "Please select user";
                return;
            }

            string roleId = ddlUserRole.SelectedValue;
            string userId = cmbUser.SelectedValue;
            // Column aliases shape the row into the field names sent to the remote API; RoleId
            // starts at 0 and is replaced with the chosen role below.
            DataSet dsUser = objGen.FillCombo(strConnectionString, "User", @"Select Id UserId,Name as UserName,EmailId as LoginEmailId,[Password] as [Password],Telephone ContactNumber,0 as RoleId,1 as UserParentId,IsActive,AreaId,'' as Gender from UserMaster where Id='" + EscapeSql(userId) + "'");
            DataTable dtUser = dsUser.Tables[0];
            // Rows[0] requires the user to exist in UserMaster.
            dtUser.Rows[0]["RoleId"] = ddlUserRole.SelectedValue;
            string userDetils = JsonConvert.SerializeObject(dtUser);
            if (userDetils.Length > 0) {
                // SerializeObject of a table gives an array like "[{...}]"; cutting the first and
                // last characters leaves the single object "{...}" for the create call.
                userDetils = userDetils.Substring(1, userDetils.Length - 2);
            }   
            // Joins the menu IDs of the checked rows, e.g. "3,5,9,", and the trailing comma is
            // removed below to give "3,5,9".
            foreach (DataGridItem item in dgProClaimzMenu.Items)
            {
                CheckBox chkAccess = (CheckBox)item.FindControl("chkbox");
                if (chkAccess.Checked)
                {
                    Label lblmenuId = (Label)item.FindControl("menuId");
                    menuId = menuId + lblmenuId.Text + ",";
                }
            }
            if (menuId.Length > 0)
            {
                menuId = menuId.Substring(0, menuId.Length - 1);
            }

            int proClaimzUserId = 0;
            // Local user ID; Convert.ToInt32 throws if the selected value is not an integer.
            proClaimzUserId = Convert.ToInt32(cmbUser.SelectedValue);
            strURL = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + proClaimzUserId;
            strResponse = proClaimzAPI.GetJSON(strURL, "");
            proClaimzUserId = 0;
            DataTable SingleSignOnUser;
            if (!string.IsNullOrEmpty(strResponse))
            {
                // Wraps the single object in brackets so it deserializes as a one-row DataTable;
                // column 0 of that row is the remote user ID.
                strResponse = '[' + strResponse + ']';
                SingleSignOnUser = JsonConvert.DeserializeObject<DataTable>(strResponse);
                proClaimzUserId = Convert.ToInt32(SingleSignOnUser.Rows[0][0]);
            }
            Dictionary<object, object> menuParams = new Dictionary<object, object>();
            menuParams.Add("MenuId", menuId);
            menuParams.Add("UserId", proClaimzUserId);
            // A remote ID of 0 means no remote account exists, so one is created and its menus are
            // posted with AddMenu; otherwise UpdateMenu is called with the existing ID.
            if (proClaimzUserId == 0)
            {
                strURL = strAPIUrl + "menu/CreateSingleSignOnUser";
                strResponse = proClaimzAPI.PostJSON(strURL, userDetils);
                if(!string.IsNullOrEmpty(strResponse)) { 
                    strResponse = '[' + strResponse + ']';
                    DataTable dt =  JsonConvert.DeserializeObject<DataTable>(strResponse);
                    // A returned ID of "0" or an empty table counts as a failed create, and no
                    // menus are posted.
                    if (dt.Rows.Count > 0 && dt.Rows[0][0].ToString() != "0")
                    {
                        proClaimzUserId = Convert.ToInt32(dt.Rows[0][0]);
                        menuParams["UserId"] = proClaimzUserId;
                        userDetils = JsonConvert.SerializeObject(menuParams);
                        strURL = strAPIUrl + "Menu/AddMenu";
                        strResponse = proClaimzAPI.PostJSON(strURL, userDetils);
                    }
                }

            }
            else
            {
                userDetils = JsonConvert.SerializeObject(menuParams);
                strURL = strAPIUrl + "Menu/UpdateMenu";
                strResponse=proClaimzAPI.PostJSON(strURL, userDetils);
            }
            // Set without checking the API responses.
            lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;
        }
    }
    /// <summary>
    /// Writes the menu names of the signed-in user (strLoginId, not cmbUser) to
    /// treeImgs\&lt;loginId&gt;RoleAccess.XML under the site root. Only non-MVP rights whose MenuId
    /// does not end in ".00" are written, ordered by MenuId.
    /// </summary>
    public void createRightsXML()
    {
        TextBox1.Text = "treeImgs\\" + strLoginId + "RoleAccess.XML";
        // Creates an empty file when it is missing; XmlTextWriter then opens the path for writing,
        // with a null encoding meaning UTF-8.
        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
            writer.Close();
        }
        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);

        OdbcDataReader MyDataReader;
        string strSQL = "";
        string connectionString = string.Empty;
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strSQL = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM " +
            "CONTROLACCESSRIGHTS INNER JOIN " +
            " CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id WHERE " +
            "(CONTROLACCESSRIGHTS.UserId = '" + EscapeSql(strLoginId) + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00') and isnull(selected,0)!=1  order by CONTROLMASTER.MenuId";

        MyDataReader = objGen.SearchRecord(connectionString, strSQL);

        // Output shape: <root id="0"> holding one <roleaccess><name>…</name></roleaccess> per row,
        // with line breaks and tabs written explicitly.
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");
        while (MyDataReader.Read())
        {
            string strName = MyDataReader["Name"].ToString();
            string strId = MyDataReader["Id"].ToString();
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

        // Close flushes the document and releases the file.
        xmlWriter.Close();
    }

    /// <summary>
    /// Deletes the user's rights in the current chkMVP set: Selected='true' controls in MVP mode,
    /// the rest otherwise. Both are limited to ControlId below '600'. Errors are logged, written to
    /// the response and rethrown to the calling save method.
    /// </summary>
    private void DeleteFromControlAccessRights(string userID)
    {
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection MyConnection = null;
        OdbcCommand MyCommand = null;
        try
        {
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            string strSql;
            if (chkMVP.Checked)
            {
                strSql = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='true') and userID = ? AND CONTROLID < '600'";
            }
            else
            {
                strSql = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where isnull(selected,0)!=1) and userID = ? AND CONTROLID < '600'";
            }
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with userID = " + userID;
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            MyCommand = new OdbcCommand(strSql, MyConnection);
            MyCommand.Parameters.AddWithValue("@UserId", userID ?? string.Empty);
            MyCommand.ExecuteNonQuery();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            // Logs only the stack trace here, unlike the other methods, which log the whole
            // exception.
            exp.WriteToLog("ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function", ex.StackTrace);
            Response.Write(ex.StackTrace);
            throw;
        }
        finally
        {
            if (MyCommand != null)
                MyCommand.Dispose();
            if (MyConnection != null && MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }
    }

    /// <summary>
    /// Returns the Id of the first non-MVP control outside "05." whose column named by fieldName
    /// equals controlName, e.g. ("Url", "Reports.aspx"); returns 0 when none matches or on an ODBC
    /// error. fieldName is spliced into the SQL as a column name, and only the value is bound.
    /// </summary>
    private int getControlId(string fieldName, string controlName)
    {
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetControlId Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection MyConnection = null;
        try
        {

            string strSql;
            strSql = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER." +
                fieldName + " = ? and menuid not like '05.%' and isnull(selected,0)!=1  ";
            MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            MyConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand MyCommand = new OdbcCommand(strSql, MyConnection);
            MyCommand.Parameters.AddWithValue("@ControlName", controlName.Trim());

            OdbcDataReader dr = MyCommand.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            int strControlId = 0;
            if (dr.HasRows)
            {
                dr.Read();
                // GetInt32 expects an integer Id column.
                strControlId = dr.GetInt32(dr.GetOrdinal("Id"));
            }
            Session["ErrorPosition"] = "After Getting Id";
            MyCommand.Dispose();
            return strControlId;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GetControlId Function", ex.StackTrace);
            Response.Write(ex.StackTrace);
            return 0;
        }
        finally
        {
            if (MyConnection.State == ConnectionState.Open)
                MyConnection.Close();
        }
    }
    #endregion

    #region Pager
    /// <summary>
    /// Pager handler: moves grdControl to the page index carried in CommandArgument and rebinds
    /// from the dataset kept in Session["ds"].
    /// </summary>
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("dgLeftNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same paging step as dgLeftNav_Command, for the middle pager control.
    /// </summary>
    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("dgCenterNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same paging step as dgLeftNav_Command, for the right pager control.
    /// </summary>
    private void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("dgRightNav_Command Function", ex.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Loads the local grid, enables saving and shows the menu tabs; "select all" is reset to
    /// unchecked to match the freshly loaded rows.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        fillDataGrid();
        btnUpdate.Enabled = true;
        btnFetchAccessRight.Enabled = true;
        tabContainerMenu.Visible = true;
        chkAllRights.Visible = true;
        chkAllRights.Checked = false;
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;

        if (ViewState["tabActiveIndex"] != null)
        {
            int tabactiveIndex = (int)ViewState["tabActiveIndex"];
            if (tabactiveIndex == 2)
            {                      
                // Fills the role list before GetProClaimzUserDetails runs, because that method
                // selects the user's role in this list.
                BindRole();
            }
        }
        // The remote user ID is used to load the remote menu grid; a value of 0 is passed through
        // when no user is selected.
        int proClaimzUserId = GetProClaimzUserDetails();
        BindProclaimzMenu(proClaimzUserId);
    }
    /// <summary>
    /// Sets every row checkbox of grdControl to the state of chkAllRights; the two checks cover the
    /// checked and unchecked cases.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkbox;
        if (chkAllRights.Checked)
        {
            foreach (DataGridItem item in grdControl.Items)
            {
                chkbox = (CheckBox)item.FindControl("chkbox");
                chkbox.Checked = true;
            }
        }
        CheckBox chkbox1;
        if (chkAllRights.Checked == false)
        {
            foreach (DataGridItem item in grdControl.Items)
            {
                chkbox1 = (CheckBox)item.FindControl("chkbox");
                chkbox1.Checked = false;
            }
        }
    }

    /// <summary>
    /// Makes the favourite checkbox visible on rows whose ID is in the list of submenu headers; it
    /// only ever sets Visible to true.
    /// </summary>
    public void ShowFavCheckbox(DataGrid grdControl)
    {
        Label lblID;
        CheckBox fvrtChckbox;
        // FOR XML PATH('') joins the IDs as "3,7,12," and the leading ',' makes ",3,7,12,", so
        // every ID has a comma on both sides.
        string s2 = ("SELECT ','+SUBSTRING((SELECT cast(Id as varchar) + ',' from controlmaster where menuid like '%.00' and url <> '' and isnull(Main_Menu_Id,1)!=0 and isnull(selected,0)!=1  order by id FOR XML PATH('')),0,200000)");
        string strSubMenulist = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], s2);
        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem item = grdControl.Items[i];
            lblID = (Label)item.FindControl("lblID");
            fvrtChckbox = (CheckBox)item.FindControl("chkboxFav");
            // Searching with commas on both sides keeps ID 7 from matching inside 17 or 71.
            if (strSubMenulist.Contains("," + lblID.Text + ","))
            {
                fvrtChckbox.Visible = true;
            }

        }
    }

    /// <summary>
    /// Reloads cmbUser for the new group, clears both messages and hides the role row and menu tabs
    /// until btnGo_Click runs again.
    /// </summary>
    protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadUserList();
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        trUserRole.Style.Add("display", "none");
        tabContainerMenu.Visible = false;
    }

    private void LoadUserList()
    {
        string strSQL = string.Empty;
        DataSet dsTypeValues = new DataSet();
        try
        {
            // Counts whether the chosen group contains UserType id 2; that decides whether the
            // signed-in user's children are added to the list.
            strSQL = "select count(id) from UserType where UserGroup='" + EscapeSql(cmbAccessFor.SelectedValue) + "' and id = '2'";   
            string cnt = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strSQL);
            if (cnt == "0")
            {
                // Without type 2, the list is just the users whose type belongs to the chosen
                // group.
                strSQL = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSql(cmbAccessFor.SelectedValue) + "') order by Name";
            }
            else
            {
                // With type 2, the users returned by fnGetUserChildren for the signed-in user are
                // joined with the group's users; UNION drops duplicates.
                strSQL = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "')) union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSql(cmbAccessFor.SelectedValue) + "') order by Name";
            }
            dsTypeValues = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);
            cmbUser.Items.Clear();
            
            cmbUser.DataSource = dsTypeValues;
            cmbUser.DataTextField = "Name";
            cmbUser.DataValueField = "Id";
            cmbUser.DataBind();
            // Preselects the first user; any exception here is logged and the list is left as it
            // is.
            cmbUser.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, LoadUserList Function", ex.ToString());
        }
    }

    /// <summary>
    /// Opens FetchAccessRightsUsers.aspx in a pop-up for the chosen user, or for a user type when
    /// "apply to group" is ticked. The IDs and the MVP flag are passed in the query string.
    /// </summary>
    protected void btnFetchAccessRight_Click(object sender, EventArgs e)
    {
        string TypeValues = string.Empty;
        string userId = string.Empty;
        bool isMVP = chkMVP.Checked;
        string UserTypeId = string.Empty;
        bool IsApplyToGroup = chkIsApplyToGroup.Checked;
        string QueryString;
        userId = cmbAccessFor.SelectedValue;
        TypeValues = cmbUser.SelectedValue.ToString();
        if (IsApplyToGroup == true)
        {
            if (cmbAccessForUserTypeName.SelectedIndex != 0)
            {
                if (IsApplyToGroup == true)
                {
                    UserTypeId = cmbAccessForUserTypeName.SelectedItem.Value;
                    // E.g. user 15, group "Staff", MVP off and type 3 give
                    // "FetchAccessRightsUsers.aspx?UserId=15&Type=Staff&IsMVP=False&IsApplyToGroup=True&UserTypeId=3".
                    QueryString = "FetchAccessRightsUsers.aspx?UserId=" + TypeValues + "&Type=" + userId + "&IsMVP=" + isMVP + "&IsApplyToGroup=" + IsApplyToGroup + "&UserTypeId=" + UserTypeId;
                    // The script is written straight into the response; it opens a blank window
                    // and then points it at the query string URL.
                    string Script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + QueryString + "';mywin.focus()</script>";
                    Response.Write(Script);
                    return;
                }
            }
            else
            {
                // Group mode with the placeholder type still selected.
                lblErrorMsg.Text = "<b style='color:red'>" + "Please select the User Type " + "</b>";
                return;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(TypeValues))
            {
                QueryString = "FetchAccessRightsUsers.aspx?UserId=" + TypeValues + "&Type=" + userId + "&IsMVP=" + isMVP;
                string Script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + QueryString + "';mywin.focus()</script>";
                Response.Write(Script);

                return;
            }

        }
        // Reached only in single-user mode when no user is selected.
        lblErrorMsg.Text = "<b style='color:red'>" + "Please select the User" + "</b>";
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("UserAccessRights.aspx");
    }

    /// <summary>
    /// Switches between choosing one user (group and user lists) and choosing a whole user type. In
    /// type mode, Go and Update are disabled and the user selection is reset.
    /// </summary>
    protected void chkIsApplyToGroup_CheckedChanged(object sender, EventArgs e)
    {
        if (chkIsApplyToGroup.Checked == true)
        {
            cmbAccessForUserTypeName.Style.Add("display", "block");
            lblAccessForGroup.Style.Add("display", "block");
            cmbAccessFor.Style.Add("display", "none");
            cmbUser.Style.Add("display", "none");
            lblAccessFor.Style.Add("display", "none");
            Label1.Style.Add("display", "none");
            //Buttons
            btnGo.Enabled = false;
            btnUpdate.Enabled = false;
            lblErrorMsg.Text = string.Empty;
            cmbAccessFor.SelectedIndex = 0;
            // Guarded because setting SelectedIndex 0 on an empty list is out of range.
            if (cmbUser.Items.Count > 0)
            {
                cmbUser.SelectedIndex = 0;
            }

        }
        else
        {
            cmbAccessForUserTypeName.Style.Add("display", "none");
            lblAccessForGroup.Style.Add("display", "none");
            cmbAccessFor.Style.Add("display", "block");
            cmbUser.Style.Add("display", "block");
            lblAccessFor.Style.Add("display", "block");
            Label1.Style.Add("display", "block");
            //Buttons
            cmbAccessForUserTypeName.SelectedIndex = 0;
            btnGo.Enabled = true;
            btnUpdate.Enabled = true;
            lblErrorMsg.Text = string.Empty;
        }
        lblSuccessMsg.Text = string.Empty;
        // Binding null empties the grid, so rows of the previous selection cannot be saved under
        // the new mode.
        grdControl.DataSource = null;
        grdControl.DataBind();
        chkAllRights.Visible = false;

        // The type list is rebound on every toggle, which also resets its selection to the
        // placeholder.
        FillcmbAccessForUserTypeName();
    }

    /// <summary>
    /// Lists every user type with UserName as text and Id as value; the placeholder is inserted at
    /// index 0 and selected.
    /// </summary>
    protected void FillcmbAccessForUserTypeName()
    {

        DataSet dsTypeValues = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
         "select Id, Username,UserGroup from UserType  order by UserGroup");
        cmbAccessForUserTypeName.DataSource = dsTypeValues;
        cmbAccessForUserTypeName.DataTextField = "UserName";
        cmbAccessForUserTypeName.DataValueField = "Id";
        cmbAccessForUserTypeName.DataBind();
        cmbAccessForUserTypeName.Items.Insert(0, "Select Access For");
        cmbAccessForUserTypeName.SelectedIndex = 0;
    }

    /// <summary>
    /// Picking a type enables the fetch button and clears any "select the user type" message.
    /// </summary>
    protected void cmbAccessForUserTypeName_SelectedIndexChanged(object sender, EventArgs e)
    {
        btnFetchAccessRight.Enabled = true;
        lblErrorMsg.Text = "";
    }

    /// <summary>
    /// Records the active tab so that later postbacks of btnUpdate_Click and btnGo_Click know which
    /// grid is in use. Tab 2 loads the roles and shows the role row.
    /// </summary>
    protected void TabContainerMenu_OnActiveTabChanged(Object sender, EventArgs e)
    {
        DataTable dtRole = new DataTable();
        string strURL = string.Empty;
        try
        {
            AjaxControlToolkit.TabContainer tc = (AjaxControlToolkit.TabContainer)sender;
            AjaxControlToolkit.TabPanel tp1 = tc.ActiveTab;
            int intActiveTabIndex = tc.ActiveTabIndex;
            ViewState["tabActiveIndex"] = intActiveTabIndex;
            if (intActiveTabIndex == 2)
            {
                BindRole();
            }
            else
            {
                trUserRole.Style.Add("display", "none");
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, TabContainerMenu_OnActiveTabChanged Function", ex.ToString());
        }
    }

    /// <summary>
    /// Looks up the remote account for the user in cmbUser and selects its role in ddlUserRole. It
    /// returns 0 when no user is selected. Otherwise it returns column 0 of the response, or the
    /// local ID parsed from cmbUser when the response is empty.
    /// </summary>
    protected int GetProClaimzUserDetails()
    {
        DataTable dtRole = new DataTable();
        string strResponse = string.Empty;
        int proClaimzUserId = 0;

        
        if (string.IsNullOrEmpty(cmbUser.SelectedValue))
        {
            return proClaimzUserId;
        }
        proClaimzUserId = Convert.ToInt32(cmbUser.SelectedValue);
        string strURL = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + proClaimzUserId;
        strResponse = proClaimzAPI.GetJSON(strURL, "");
        if (!string.IsNullOrEmpty(strResponse))
        {
            // Wrapped in brackets so the single object deserializes as a one-row DataTable: column
            // 0 is the remote user ID, column 1 the role ID.
            strResponse = '[' + strResponse + ']';
            dtRole = JsonConvert.DeserializeObject<DataTable>(strResponse);
            // A role ID of "0" means no role, so the current selection is kept.
            if (dtRole.Rows.Count > 0&& dtRole.Rows[0][1].ToString()!="0")
            {
                ddlUserRole.SelectedValue = dtRole.Rows[0][1].ToString();
            }
            proClaimzUserId = Convert.ToInt32(dtRole.Rows[0][0]);
        }
        return proClaimzUserId;
    }
    /// <summary>
    /// Fetches the remote menu details for the given user ID and binds the menu grid from the
    /// DefaultValues array of the entry whose ValueExpr is "MenuId". Nothing changes when the
    /// response is empty.
    /// </summary>
    protected void BindProclaimzMenu(int userId)
    {
        DataTable dtUserTypeRole = new DataTable();
        ProClaimzAPI.ControlDetails obj = new ProClaimzAPI.ControlDetails();
        List<ProClaimzAPI.ProclaimzDTO> cntList = new List<ProClaimzAPI.ProclaimzDTO>();
        string strMenu = string.Empty;
        string strURLGetMenu = strAPIUrl + "menu/GetMenuAccessRightDetails/" + userId;
        strMenu = proClaimzAPI.GetJSON(strURLGetMenu, "");

        if (!string.IsNullOrEmpty(strMenu))
        {
            obj = JsonConvert.DeserializeObject<ProClaimzAPI.ControlDetails>(strMenu);
            cntList = obj.Controls;
            // The array is serialized back to JSON and then read as a DataTable, so each array
            // element becomes one grid row.
            JArray res = cntList.Where(l => l.ValueExpr == "MenuId")
                        .Select(l => l.DefaultValues).FirstOrDefault();
            string jsonStatus = JsonConvert.SerializeObject(res);
            dtUserTypeRole = JsonConvert.DeserializeObject<DataTable>(jsonStatus);

            dgProClaimzMenu.DataSource = dtUserTypeRole;
            dgProClaimzMenu.DataBind();
            chkAllProclaimzMenu.Visible = true;
        }
    }
    /// <summary>
    /// Fills ddlUserRole from the remote role search and shows the role row; errors are logged and
    /// leave the list as it was.
    /// </summary>
    protected void BindRole()
    {
        try
        {
            
            trUserRole.Style.Add("display", "content");
            DataTable dt = new DataTable();
            List<Dictionary<object, object>> listDictRoleTemp = new List<Dictionary<object, object>>();
            Dictionary<object, object> dictRoleParametersTemp = new Dictionary<object, object>();
            string[] roleFilterParameters = new string[0];
            dictRoleParametersTemp.Add("ControlId", "RoleMaster-RoleName");
            dictRoleParametersTemp.Add("Values", roleFilterParameters);
            listDictRoleTemp.Add(dictRoleParametersTemp);
            // Posts a one-filter list, [{"ControlId":"RoleMaster-RoleName","Values":[]}]; the
            // empty Values array applies no restriction on role name.
            string postTemp = JsonConvert.SerializeObject(listDictRoleTemp);
            string strUrlapi = strAPIUrl + "Role/SearchRole";
            string response = proClaimzAPI.PostJSON(strUrlapi, postTemp);
            if (!string.IsNullOrEmpty(response))
            {
                DataSet dsRole = JsonConvert.DeserializeObject<DataSet>(response);
                // The roles are read from the second table of the response (index 1), with "Role
                // Name" as text and "Id" as value.
                dt = dsRole.Tables[1];
                ddlUserRole.DataTextField = "Role Name";
                ddlUserRole.DataValueField = "Id";
                ddlUserRole.DataSource = dt;
                ddlUserRole.DataBind();
            }
            // The placeholder is inserted even when the response is empty, so index 0 always means
            // that no role is chosen, as btnUpdate_Click expects.
            ddlUserRole.Items.Insert(0, "Select Role");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, BindRole Function", ex.ToString());
        }
    }

    /// <summary>
    /// Sets every checkbox in the remote menu grid to the state of chkAllProclaimzMenu, following
    /// the same pattern as chkAllRights_CheckedChanged.
    /// </summary>
    protected void chkAllProclaimzMenu_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkbox;
        if (chkAllProclaimzMenu.Checked)
        {
            foreach (DataGridItem item in dgProClaimzMenu.Items)
            {
                chkbox = (CheckBox)item.FindControl("chkbox");
                chkbox.Checked = true;
            }
        }
        CheckBox chkbox1;
        if (chkAllProclaimzMenu.Checked == false)
        {
            foreach (DataGridItem item in dgProClaimzMenu.Items)
            {
                chkbox1 = (CheckBox)item.FindControl("chkbox");
                chkbox1.Checked = false;
            }
        }
    }
}
