/*
 * Lets an operator choose a user group and a user, then view and save which menu controls,
 * external menu entries and templates that user may reach. Page_Load fills the group list, a group
 * change fills cmbUser, and btnGo_Click loads the CONTROLMASTER grid with the user's
 * CONTROLACCESSRIGHTS rows ticked, plus the role list, external menus and template checkboxes.
 * btnUpdate_Click branches on the tab index kept in ViewState: tab 0 deletes and reinserts the
 * user's control rights, tab 2 posts the user and menu choice to the HTTP API, and template rights
 * are saved on every click. The chkMVP checkbox splits most queries between CONTROLMASTER rows
 * with selected=1 and all other rows. Session["ErrorLocation"] and Session["ErrorPosition"] are
 * updated as breadcrumbs, and failures are mostly logged through exp.WriteToLog rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.SqlClient; 
using System.Web;
using System.Web.UI.WebControls;
using System.IO;
using System.Xml;
using System.Data.Odbc;
using AjaxControlToolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class frmControlAccessRights : System.Web.UI.Page
{
    /// <summary>
    /// Client for the external HTTP API; every GetJSON and PostJSON call in btnUpdate_Click,
    /// GetProClaimzUserDetails, BindProclaimzMenu and BindRole goes through this one instance.
    /// </summary>
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();

    /// <summary>
    /// Page-level DataSet shared by fillDataGrid and BindTemplateMasterMenus, which both Clear it
    /// before filling; the paging handlers replace it with the DataSet held in Session["ds"].
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Logger used by nearly every catch block to record the exception text under a location
    /// string.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Helper for scalar lookups (ReturnScaler), dropdown fills (FillCombo) and data readers
    /// (SearchRecord); most queries here go through it, each call with the configured connection
    /// string.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Used here only for AddToAuditLog, which records the session id, the acting user and a
    /// before/after text for each change.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    String strUserAreaId = string.Empty;
    /// <summary>
    /// Static, so one reference is shared by all page instances; createRightsXML uses it only to
    /// create an empty XML file and close it at once.
    /// </summary>
    static FileStream writer;
    XmlTextWriter xmlWriter;
    /// <summary>
    /// Login id of the signed-in operator, read from Session on every request; it names the XML
    /// file, filters template rights by InsertedBy and is passed to prGetUserChildrenOnly.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Holds the IsMenuAccessRight query-string value when the page is opened with it.
    /// </summary>
    string strMenuAccessRight = string.Empty;
    /// <summary>
    /// Assigned only on the first, non-postback load; save handlers run on postbacks, where this
    /// field keeps its empty initial value because fields are rebuilt for each request.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    /// <summary>
    /// Base address of the HTTP API; paths such as "menu/GetSingleSignOnUserDetails" are appended
    /// directly, so the configured value has to end with a path separator.
    /// </summary>
    private string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    private string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    /// <summary>
    /// This function execute when page load
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Read on every request, because the click handlers run after Load and rely on strLoginId
        // being filled.
        strLoginId = (string)Session["LoginId"];
        // Opening the page with IsMenuAccessRight in the query string reveals the fetch and back
        // buttons; without it, their visibility stays as the markup sets it.
        if (Request.QueryString["IsMenuAccessRight"] != null)
        {
            strMenuAccessRight = Request.QueryString["IsMenuAccessRight"].ToString();
            btnFetchAccessRight.Visible = true;
            btnBack.Visible = true;
        }

        // The dropdown contents are restored from view state on postbacks, so the lists are built
        // only on the first load.
        if (!Page.IsPostBack)
        {
            //Checking MVP Access
            string strMVPAccess = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'MVPAccess'");
            // Only the values TRUE or FALSE, in any case, are passed to Boolean.Parse, which would
            // throw on anything else; a missing or other value hides chkMVP.
            if (!string.IsNullOrEmpty(strMVPAccess) && (strMVPAccess.ToUpper() == "TRUE" || strMVPAccess.ToUpper() == "FALSE"))
            {
                chkMVP.Visible = Boolean.Parse(strMVPAccess);
            }
            else
            {
                chkMVP.Visible = false;
            }

            // Distinct user groups, sorted by name, taken from UserType rows other than id 4.
            DataSet dsUserType = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct UserGroup from UserType  where id<>4 order by UserGroup");
            cmbAccessFor.DataSource = dsUserType;
            cmbAccessFor.DataTextField = "UserGroup";
            cmbAccessFor.DataValueField = "UserGroup";
            cmbAccessFor.DataBind();
            // Placeholder at index 0; btnGo_Click rejects a selection with SelectedIndex <= 0 and
            // btnUpdate_Click rejects index 0.
            cmbAccessFor.Items.Insert(0, "Select Access For");
            cmbAccessFor.SelectedValue = "0";
            valuesBeforeOperation = "Before Changes In ControlAccessRights Record with User=" + cmbUser.DataTextField;
        }
    }

    /// <summary>
    /// This function execute to load data from database filter through where clause.
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="WhereClause"></param>
    /// <returns></returns>
    public DataSet LoadfromDB(string tableName, string WhereClause)
    {
        // Breadcrumbs kept in Session so later logging can report where a failure happened; each
        // step below overwrites ErrorPosition.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, LoadfromDB Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet oDS = new DataSet();
        //Retrive the connection string from Web.Config file.
        string strAccessConnStr;
        strAccessConnStr = ConfigurationSettings.AppSettings["ConnectionString"];

        //Create the connection
        OdbcConnection myConnection = new OdbcConnection(strAccessConnStr.Trim());
        try
        {

            //Open the connection
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            //to get all data from a specific database table
            String strSelectCmd = "";
            // The table name and where clause are placed into the text as given, so WhereClause
            // must be empty or begin with WHERE, and the table needs a name column. Example:
            // "CONTROLMASTER" and "WHERE Url != ''" give "SELECT * FROM CONTROLMASTER WHERE Url !=
            // '' ORDER BY name".
            strSelectCmd = "SELECT * FROM " + tableName + " " + WhereClause + " ORDER BY name";

            //Create new DataAdapter
            OdbcDataAdapter myCommand = new OdbcDataAdapter(strSelectCmd, myConnection);
            // A CommandTimeout of 0 lets the query run without a time limit.
            myCommand.SelectCommand.CommandTimeout = 0;

            //Fill the DataSet with the Recordset
            myCommand.Fill(oDS, tableName);
            Session["ErrorPosition"] = "After Filling DataSet";

            //Close the connection
            myConnection.Close();

            //Create new Table
            DataTable myTable = oDS.Tables[tableName];
            Session["ErrorPosition"] = "After Creating DataTable Object";

            //Return the DataSet
            return oDS;
        }
        catch (OdbcException oexp)
        {
            // Only ODBC errors are caught; they are logged and the method falls through to return
            // the DataSet, which may then be empty, so callers get no exception.
            exp.WriteToLog("ControlAccessRights ASPX.CS, LoadfromDB Function", oexp.ToString());
        }
        finally
        {
            // Closes the connection on every path, including the early return inside the try.
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        return oDS;
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Override this function to initilize this page.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs first so the Load and click handlers are attached before the
        // base Init processing; Page_Load is private and is attached only there.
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
    #endregion

    /// <summary>
    /// This function execute when cmbUser index changed for loading the details of selected user
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void cmbUser_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Switching user clears old messages and hides the tab container, so rights of the
        // previous user stay hidden until btnGo_Click reloads them.
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        // Hides the role row; BindRole shows it again when tab 2 becomes active.
        this.trUserRole.Style.Add("display", "none");
        tabContainerMenu.Visible = false;
    }
    #region FillDataGrid Function
    //to fill data grid with form name and their id which are listed in control master

    /// <summary>
    /// This function execute to fill datagrid with form name and their id which are listed in control master
    /// </summary>
    private void fillDataGrid()
    {
        // fillDataGrid puts CONTROLMASTER rows in the grid and sets Selected and IsFavoriteMenu
        // from the chosen user's CONTROLACCESSRIGHTS rows, matching on Id and ControlId.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        //Create the connection
        OdbcConnection conn;

        //Retrive the connection string from Web.Config file.
        String strAccessConnStr;
        strAccessConnStr = ConfigurationSettings.AppSettings["ConnectionString"];

        //Create the connection
        conn = new OdbcConnection(strAccessConnStr.Trim());
        try
        {
            // Clear removes the rows of every table but keeps the tables and their columns.
            oDS.Clear();
            //Open the connection
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            String strSelectCmd = "";

            String userType = "";

            // Looks up the type of the signed-in operator (Session["UserId"]), not the user chosen
            // in cmbUser; that type decides which controls are listed.
            strSelectCmd = "select Type from USERMASTER where ID='" + EscapeSqlValue((string)Session["UserId"]) + "'";

            userType = objGen.ReturnScaler(strAccessConnStr, strSelectCmd);

            // Kept in Session so other requests can read the operator type.
            Session["AccessRightUserType"] = userType;

            //MVP Check
            if (chkMVP.Checked == true)
            {
                // MVP mode lists only rows with selected=1 whose alias is not '0' or whose menuid
                // is null, already ordered by MenuId.
                strSelectCmd = "Select * from CONTROLMASTER where isnull(selected,0)=1 and (alias<>'0' or menuid is null) order by MenuId ";


            }
            else if (userType == "0")
            {

                // Operators of type "0" see every control with a Url outside menu ids starting
                // "05.".
                strSelectCmd = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' ";


            }
            else
            {
                // Other operators get the same list minus the LogFileViewer.aspx and
                // QueryExecuter.aspx pages.
                strSelectCmd = "Select * from CONTROLMASTER Where Url != '' and menuid not like '05.%' and Url <> 'LogFileViewer.aspx' and Url <> 'QueryExecuter.aspx' ";

            }
            // The two non-MVP queries have no ORDER BY yet, so the selected filter and ordering
            // are appended only for them; the MVP query already ends with its own ORDER BY.
            if (chkMVP.Checked == false)
                strSelectCmd = strSelectCmd + " and isnull(selected,0)!=1  order by MenuId ";


            OdbcDataAdapter Command1 = new OdbcDataAdapter(strSelectCmd, conn);
            Command1.SelectCommand.CommandTimeout = 0;
            Command1.Fill(oDS, "CONTROLMASTER");
            Command1.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";

            // Rights of the user in cmbUser joined to CONTROLMASTER; the single ? is bound by
            // position to cmbUser.SelectedValue.
            strSelectCmd = "Select ControlId,UserId,MenuId,IsFavoriteMenu From CONTROLACCESSRIGHTS,CONTROLMASTER Where userID = ? and CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id ";
            if (chkMVP.Checked == true)
                strSelectCmd = strSelectCmd + " and isnull(selected,0)=1  ORDER BY ControlId DESC ";
            else
                strSelectCmd = strSelectCmd + " and isnull(selected,0)!=1  ORDER BY ControlId DESC ";

            Command1 = new OdbcDataAdapter(strSelectCmd, conn);
            Command1.SelectCommand.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString());
            Command1.Fill(oDS, "CONTROLACCESSRIGHTS");
            Command1.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";
            // Adds a bool IsFavoriteMenu column to the master table; the loops below write 0 or 1
            // into it and into the existing Selected column, which SELECT * must return.
            oDS.Tables["CONTROLMASTER"].Columns.Add("IsFavoriteMenu", typeof(bool));

            if (chkMVP.Checked == true)
            {
                // Every row starts unticked and not a favourite; only rows matched by a rights row
                // are set below.
                for (int iCounter = 0; iCounter <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; iCounter++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[iCounter]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[iCounter]["Selected"] = 0;
                }
                // For each rights row, scans the master rows for Id equal to ControlId, ticks the
                // first match and copies its favourite flag, then breaks. Example: a rights row
                // with ControlId 12 and IsFavoriteMenu True sets master row 12 to Selected 1 and
                // IsFavoriteMenu 1.
                for (int iMemoryLimit = 0; iMemoryLimit < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; iMemoryLimit++)
                {

                    for (int iFlushCount = 0; iFlushCount <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; iFlushCount++)
                    {
                        if (oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[iMemoryLimit]["ControlId"].ToString())
                        {
                            Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                            oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["Selected"] = 1;
                            // A bool column prints as "True" or "False" and DBNull prints as an
                            // empty string, so only a stored true makes a favourite.
                            if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[iMemoryLimit]["IsFavoriteMenu"].ToString() == "True")
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["IsFavoriteMenu"] = 1;
                            }
                            else
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["IsFavoriteMenu"] = 0;
                            }
                            break;
                        }

                    }
                }

            }
            else
            {

                for (int iCounter = 0; iCounter <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; iCounter++)
                {
                    oDS.Tables["CONTROLMASTER"].Rows[iCounter]["IsFavoriteMenu"] = 0;
                    oDS.Tables["CONTROLMASTER"].Rows[iCounter]["Selected"] = 0;
                }

                for (int iMemoryLimit = 0; iMemoryLimit < oDS.Tables["CONTROLACCESSRIGHTS"].Rows.Count; iMemoryLimit++)
                {

                    for (int iFlushCount = 0; iFlushCount <= oDS.Tables["CONTROLMASTER"].Rows.Count - 1; iFlushCount++)
                    {
                        // In non-MVP mode a rights row counts only when its MenuId is longer than
                        // two characters. Example: MenuId "01" is skipped, while "01.01" ticks the
                        // matching master row.
                        if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[iMemoryLimit]["MenuId"].ToString().Length > 2 && oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["Id"].ToString() == oDS.Tables["CONTROLACCESSRIGHTS"].Rows[iMemoryLimit]["ControlId"].ToString())
                        {
                            Session["ErrorPosition"] = "Inside Nested For and If Before Checking CheckBox";
                            oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["Selected"] = 1;
                            if (oDS.Tables["CONTROLACCESSRIGHTS"].Rows[iMemoryLimit]["IsFavoriteMenu"].ToString() == "True")
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["IsFavoriteMenu"] = 1;
                            }
                            else
                            {
                                oDS.Tables["CONTROLMASTER"].Rows[iFlushCount]["IsFavoriteMenu"] = 0;
                            }
                            break;
                        }

                    }
                }
            }

            // Marks every row unchanged so the edits above do not show as pending changes in the
            // DataSet.
            oDS.AcceptChanges();
            //Closing the connection
            conn.Close();
            Session["ErrorPosition"] = "After Checking CheckBox";
            // The grid is bound to the marked master table; ShowFavCheckbox runs after DataBind
            // because it needs the built grid items.
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
            ShowFavCheckbox(grdControl);

        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, FillDataGrid Function", oexp.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    #endregion
    #region BindTemplateMaster
    //to fill data grid with the template names and mark those assigned to the selected user

    private void BindTemplateMasterMenus()
    {
        // Binds visible templates into grdTemplateMasterMenu and ticks those already assigned to
        // the chosen user by the signed-in operator.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, BindTemplateMasterMenus Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        //Create the connection
        OdbcConnection conn;

        //Retrive the connection string from Web.Config file.
        String strAccessConnStr;
        strAccessConnStr = ConfigurationSettings.AppSettings["ConnectionString"];

        //Create the connection
        conn = new OdbcConnection(strAccessConnStr.Trim());
        try
        {
            // Clears rows in every table of the shared DataSet, including CONTROLMASTER filled by
            // fillDataGrid earlier in btnGo_Click; grdControl was bound before this runs, so its
            // items are already built.
            oDS.Clear();
            //Open the connection
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            String strSelectCmd = "";
            System.Data.Odbc.OdbcCommand accessCmd;
            System.Data.Odbc.OdbcDataReader accessDataReader;
            // Only templates with visible=1 are listed, sorted by TemplateName.
            strSelectCmd = "Select * from SelsalixTemplateMaster where visible=1 order by TemplateName";
            OdbcDataAdapter Command1 = new OdbcDataAdapter(strSelectCmd, conn);
            Command1.SelectCommand.CommandTimeout = 0;
            Command1.Fill(oDS, "TEMPLATEMASTER");
            Command1.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet TEMPLATEMASTER";


            Command1.Dispose();
            Session["ErrorPosition"] = "After Filling DataSet CONTROLACCESSRIGHTS";

            oDS.AcceptChanges();
            Session["ErrorPosition"] = "After Checking CheckBox";
            grdTemplateMasterMenu.DataSource = oDS.Tables["TEMPLATEMASTER"];
            grdTemplateMasterMenu.DataBind();
            List<Int32> lst = new List<Int32>();
            string strSelectCmd1 = "";
            // The positional parameters are UserId then InsertedBy, so only rows inserted by the
            // current operator tick a box; assignments made by another operator stay unticked
            // here.
            strSelectCmd1 = "Select SelsalixTemplateMasterId From SelsalixTemplateMasterAccessRights Where UserId=? AND InsertedBy= ?";
            accessCmd = new System.Data.Odbc.OdbcCommand(strSelectCmd1, conn);
            accessCmd.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString().Trim());
            // A missing login id is bound as an empty string, which matches only rows whose
            // InsertedBy is empty.
            accessCmd.Parameters.AddWithValue("?", strLoginId ?? string.Empty);
            accessDataReader = accessCmd.ExecuteReader();
            int ZylemtemplateMasterId;
            // Reads every assigned template id into a list; GetInt32 needs the
            // SelsalixTemplateMasterId column to be an integer.
            while (accessDataReader.Read())
            {
                ZylemtemplateMasterId = accessDataReader.GetInt32(accessDataReader.GetOrdinal("SelsalixTemplateMasterId"));
                lst.Add(ZylemtemplateMasterId);
            }

            CheckBox cb;
            Int32 mtId = 0;
            // Header and footer items are skipped; each data row reads its hidden Id label and is
            // ticked only when that id is in the list. Example: list {3, 7} ticks row 7 and
            // unticks row 5.
            foreach (DataGridItem itm in grdTemplateMasterMenu.Items)
            {

                if (itm.ItemType == ListItemType.Item || itm.ItemType == ListItemType.AlternatingItem)
                {
                    cb = (CheckBox)itm.FindControl("chkboxTemp");

                    mtId = Convert.ToInt32(((Label)itm.FindControl("Id")).Text);
                    if (lst.Contains(mtId))
                    {
                        cb.Checked = true;
                    }
                    else
                    {
                        cb.Checked = false;
                    }
                }
            }

        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, BindTemplateMasterMenus Function", oexp.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    #endregion

    #region iterateGrid Function

    /// <summary>
    /// This function execute to Insert selected checkbox into Database
    /// </summary>
    private void iterateGrid()
    {
        // iterateGrid gathers ticked grid rows into a dictionary and hands it to the MVP or
        // non-MVP save routine.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";

        // Key is the control id from lblID; value is the checkbox text, an underscore, then the
        // favourite flag. Example: text "Orders" with the favourite box ticked gives
        // "Orders_True", and the insert later keeps only "True".
        Dictionary<string, string> DicAcessRights = new Dictionary<string, string>();
        try
        {

            foreach (DataGridItem oIterator in grdControl.Items)
            {
                CheckBox chkBox = (CheckBox)oIterator.FindControl("chkbox");
                Label lblId = (Label)oIterator.FindControl("lblID");
                CheckBox chkBoxFav = (CheckBox)oIterator.FindControl("chkboxFav");
                if (chkBox.Checked == true)
                {
                    // A duplicate control id would make Add throw ArgumentException, which the
                    // OdbcException handler below does not catch.
                    DicAcessRights.Add(lblId.Text.Trim(), chkBox.Text.Trim() + "_" + chkBoxFav.Checked);
                }
                Session["ErrorPosition"] = "After Insert Into CONTROLACCESSRIGHTS";
            }
            // The chkMVP state chooses the save routine, and DeleteFromControlAccessRights reads
            // the same checkbox to pick which rows to remove.
            if (!chkMVP.Checked)
            {
                UpdateControlAcess(DicAcessRights);
            }
            else
            {
                UpdateControlAcessMVP(DicAcessRights);
            }
        }

        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", oexp.ToString());
        }
    }

    /// <summary>
    /// Replaces the user's non-MVP rights: deletes the existing rows, adds the menu ancestors of
    /// each ticked control and the '00.00' control, then inserts each id that has no row yet.
    /// </summary>
    private void UpdateControlAcess(Dictionary<string, string> DicAcessRights)
    {
        string strMenuId;
        string strPMenuId = "";
        string strPMenuId1 = "";
        string strPMenuId2 = "";
        string strId = "";
        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        System.Data.Odbc.OdbcCommand myCmd;
        // A copy is taken because ancestor ids are added while the original dictionary is being
        // enumerated, and changing a Dictionary during enumeration throws.
        Dictionary<string, string> takeAllIds = new Dictionary<string, string>();
        foreach (var item in DicAcessRights)
        {
            takeAllIds.Add(item.Key, item.Value);
        }
        try
        {
            // Audit entry before the delete, then another after it, so the log shows the removal
            // as a separate step.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // The delete runs on its own connection and completes before any insert; if a later
            // insert fails, the user keeps only the rows inserted up to that point.
            DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            foreach (var item in DicAcessRights)
            {
                strPMenuId1 = ""; strMenuId = ""; strPMenuId2 = "";
                // Looks up the MenuID of the ticked control; the key is quote-escaped because it
                // is placed inside a quoted literal.
                strPMenuId = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = '" + EscapeSqlValue(item.Key) + "'   ";
                strPMenuId1 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strPMenuId);

                // An empty result, when the control has no row, skips the ancestor walk for that
                // control.
                if (strPMenuId1.Length > 0)
                {
                    // Walks up the dotted menu id. Example "01.02.03": adds the ids for MenuId
                    // '01.02.03' and '01.02.00', trims to "01.02", adds '01.02' and '01.00', trims
                    // to "01", and stops because "01" has length 2; missing rows and '05.' ids add
                    // nothing.
                    while (strPMenuId1.Length > 2)
                    {
                        //The Master Menu Id..!
                        strMenuId = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = '" + EscapeSqlValue(strPMenuId1) + "' and menuid not like '05.%'   ";
                        strPMenuId2 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
                        // ContainsKey prevents the ArgumentException a second Add would raise, and
                        // an empty result is treated as no row.
                        if (!takeAllIds.ContainsKey(strPMenuId2) && strPMenuId2 != "")
                            takeAllIds.Add(strPMenuId2, "");
                        //End
                        //To Get Previous menuid eg- if 01.01.02 is passed then submenuId will be 01.01
                        strPMenuId1 = strPMenuId1.Substring(0, strPMenuId1.LastIndexOf(".", strPMenuId1.Length));
                        //End
                        //The sub master Id
                        strMenuId = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER.MenuId = '" + EscapeSqlValue(strPMenuId1) + ".00' and menuid not like '05.%'  ";
                        strPMenuId2 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
                        if (!takeAllIds.ContainsKey(strPMenuId2) && strPMenuId2 != "")
                            takeAllIds.Add(strPMenuId2, "");
                        //End

                    }

                }
            }

            // The '00.00' control is added only when at least one id is present, so saving with
            // nothing ticked leaves the user with no non-MVP rows.
            strMenuId = "select id from controlmaster where MenuId='00.00' ";
            strId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
            if (takeAllIds.Count > 0)
            {
                //Landing Page
                if (!takeAllIds.ContainsKey(strId) && strId != "")
                {
                    takeAllIds.Add(strId, "");
                }
                // This connection is used only for the inserts; each existence check goes through
                // objGen.ReturnScaler on its own connection.
                myConnection.Open();
                foreach (var item in takeAllIds)
                {
                    // Skips ids that already have a row for this user, such as rows the delete
                    // left in place, so no duplicate is inserted.
                    strMenuId = "Select ControlId from ControlAccessRights where ControlId = '" + EscapeSqlValue(item.Key) + "' and UserID = '" + EscapeSqlValue(cmbUser.SelectedValue.ToString()) + "'";
                    strId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);

                    if (strId == "")
                    {
                        Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";
                        strMenuId = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + item.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
                        try
                        {
                            myCmd = new System.Data.Odbc.OdbcCommand(strMenuId, myConnection);
                            myCmd.Parameters.AddWithValue("?", item.Key);
                            myCmd.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString().Trim());
                            // The favourite flag is the text after the first underscore. Example:
                            // "Orders_False" gives "False"; ancestor ids carry "", where IndexOf
                            // returns -1 and Substring(0) yields "".
                            myCmd.Parameters.AddWithValue("?", item.Value.Substring(item.Value.IndexOf('_') + 1));
                            myCmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            myCmd.Dispose();
                        }
                        catch (OdbcException oexp)
                        {
                            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", oexp.ToString());
                            // Rethrown so the outer handler shows the error message; the loop
                            // stops at the first failed insert.
                            throw;
                        }
                    }
                }
            }
            // Shown whenever no ODBC error occurred, even when nothing was inserted.
            lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;
        }
        catch (OdbcException oexp)
        {
            // Any ODBC failure, including one rethrown by the delete or an insert, ends here with
            // the error text shown and the success text cleared.
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", oexp.ToString());
        }
        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }

    }
    /// <summary>
    /// MVP counterpart of UpdateControlAcess: same delete and insert steps, but extra ids come from
    /// each control's tile_color list instead of the menu hierarchy.
    /// </summary>
    private void UpdateControlAcessMVP(Dictionary<string, string> DicAcessRights)
    {
        string strMenuId;
        string strPMenuId = "";
        string strPMenuId1 = "";
        string strPMenuId2 = "";
        string strId = "";
        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        System.Data.Odbc.OdbcCommand myCmd;
        Dictionary<string, string> takeAllIds = new Dictionary<string, string>();
        // Distinct non-empty tile_color values of the ticked controls; the keys are used and the
        // values stay empty.
        Dictionary<string, string> takeTileColor = new Dictionary<string, string>();
        String TileColor = string.Empty;

        foreach (var item in DicAcessRights)
        {
            takeAllIds.Add(item.Key, item.Value);
        }
        try
        {
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            DeleteFromControlAccessRights(cmbUser.SelectedValue.ToString().Trim());
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with User" + cmbUser.SelectedItem.Text;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // With nothing ticked, nothing is inserted, not even the '00.00' control.
            if (takeAllIds.Count > 0)
            {
                foreach (var item in takeAllIds)
                {
                    strPMenuId1 = ""; strMenuId = ""; strPMenuId2 = ""; TileColor = "";
                    // Reads tile_color for each ticked control; the loop adds only to
                    // takeTileColor, so enumerating takeAllIds here is safe from modification.
                    strPMenuId = "select tile_color from CONTROLMASTER where id='" + EscapeSqlValue(item.Key) + "'";
                    TileColor = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strPMenuId);
                    if (!takeTileColor.ContainsKey(TileColor) && TileColor != "")
                        takeTileColor.Add(TileColor, "");

                }
                foreach (var item in takeTileColor)
                {
                    // Each tile_color value is split on commas and every non-empty part is added
                    // as another control id. Example: tile_color "14,15" adds ids 14 and 15 if
                    // they are not already present.
                    string[] tileArray = item.Key.Split(',');
                    for (int idx = 0; idx < tileArray.Length; idx++)
                    {
                        if (!takeAllIds.ContainsKey(tileArray[idx]) && tileArray[idx] != "")
                            takeAllIds.Add(tileArray[idx], "");
                    }
                }

                //Landing Page
                strMenuId = "select id from controlmaster where MenuId='00.00' ";
                // The control with MenuId '00.00' and the control whose url is the fixed value
                // below are always added in MVP saves, when they exist.
                strPMenuId1 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
                if (!takeAllIds.ContainsKey(strPMenuId1) && strPMenuId1 != "")
                    takeAllIds.Add(strPMenuId1, "");

                strMenuId = "select id from controlmaster where url=  'JALTELIOPortalAccess'";
                strPMenuId1 = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
                if (!takeAllIds.ContainsKey(strPMenuId1) && strPMenuId1 != "")
                    takeAllIds.Add(strPMenuId1, "");
                myConnection.Open();
                foreach (var item in takeAllIds)
                {
                    // As in the non-MVP path, ids that still have a row, such as rows outside the
                    // MVP delete's CONTROLID bound, are skipped.
                    strMenuId = "Select ControlId from ControlAccessRights where ControlId = '" + EscapeSqlValue(item.Key) + "' and UserID = '" + EscapeSqlValue(cmbUser.SelectedValue.ToString()) + "'";
                    strId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strMenuId);
                    if (strId == "")
                    {
                        Session["ErrorPosition"] = "Before Insert Into CONTROLACCESSRIGHTS";
                        strMenuId = "INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?) ";
                        valuesAfterOperation = "After Inserted Record From ControlAccessRights With ControlId=" + item.Key + ", and Userid" + cmbUser.SelectedValue.ToString().Trim();
                        try
                        {
                            myCmd = new System.Data.Odbc.OdbcCommand(strMenuId, myConnection);
                            myCmd.Parameters.AddWithValue("?", item.Key);
                            myCmd.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString().Trim());
                            myCmd.Parameters.AddWithValue("?", item.Value.Substring(item.Value.IndexOf('_') + 1));
                            myCmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            myCmd.Dispose();
                        }
                        catch (OdbcException oexp)
                        {
                            exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", oexp.ToString());
                            // Rethrown so the outer handler reports the failure and no further ids
                            // are inserted.
                            throw;
                        }


                    }
                }
            }
            lblSuccessMsg.Text = "Access rights saved successfully.";
            lblErrorMsg.Text = string.Empty;
        }
        catch (OdbcException oexp)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            exp.WriteToLog("ControlAccessRights ASPX.CS, UpdateControlAcessMVP Function", oexp.ToString());
        }
        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
    #endregion

    #region searchControl Function

    /// <summary>
    /// This function return boolen value after checking that the control is present in database or not
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="controlId"></param>
    /// <returns></returns>

    private bool searchControl(string userId, string controlId)
    {
        // Returns true when any CONTROLACCESSRIGHTS row exists for the user and control pair, and
        // false on no rows or on a logged ODBC error.
        OdbcConnection myConnection = null;
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, SearchControl Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        try
        {
            // Parameters are positional, so controlId is bound before userId to match the order of
            // the placeholders.
            String strSelectCmd = "Select ControlId from ControlAccessRights where ControlId = ? and UserID = ?";

            //Create the connection
            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            //Open the connection
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            //Create Command Object
            System.Data.Odbc.OdbcCommand accessCmd = new System.Data.Odbc.OdbcCommand(strSelectCmd, myConnection);
            accessCmd.Parameters.AddWithValue("?", controlId ?? string.Empty);
            accessCmd.Parameters.AddWithValue("?", userId ?? string.Empty);

            //Get the data
            System.Data.Odbc.OdbcDataReader accessDataReader = accessCmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";

            //check data reader contain any rows
            if (accessDataReader.HasRows)
            {
                return true;
            }
            else
            {
                accessCmd.Dispose();
                return false;
            }
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, SearchControl Function", oexp.ToString());
            return false;
        }
        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
    #endregion

    #region getMenuId Function

    /// <summary>
    /// This function return the menuId of selected control
    /// </summary>
    /// <param name="controlId"></param>
    /// <returns></returns>
    private string getMenuId(string controlId)
    {
        OdbcConnection myConnection = null;
        System.Data.Odbc.OdbcCommand accessCmd;
        System.Data.Odbc.OdbcDataReader accessDataReader;
        String strSelectCmd;
        string strMenuId = "";
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetMenuId Function";
            Session["ErrorPosition"] = "Before OdbcConnection";

            // Returns the MenuID of a non-MVP control, or an empty string when no row matches or
            // an ODBC error is logged.
            strSelectCmd = "Select CONTROLMASTER.MenuID FROM CONTROLMASTER WHERE CONTROLMASTER.Id = ?  and isnull(selected,0)!=1 ";

            //Create the connection
            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            //Open the connection
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            //Create Command Object
            accessCmd = new System.Data.Odbc.OdbcCommand(strSelectCmd, myConnection);
            accessCmd.Parameters.AddWithValue("?", controlId ?? string.Empty);

            //Get the data
            accessDataReader = accessCmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";

            //check data reader contain rows
            if (accessDataReader.HasRows)
            {
                // Only the first row is read; GetString(0) needs a non-null MenuID.
                accessDataReader.Read();
                //retrive the value of menuId field
                strMenuId = accessDataReader.GetString(0);
            }
            accessCmd.Dispose();
            return strMenuId;
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, GetMenuId Function", oexp.ToString());
            Response.Write(oexp.StackTrace);
            return "";
        }
        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
    #endregion

    /// <summary>
    /// This function execute when btnUpdate button is click for saving selected menus in database.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param> 
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {

        // Tab index saved by TabContainerMenu_OnActiveTabChanged; when it is absent the first tab
        // is assumed.
        int iCounter = 0;
        if (ViewState["tabActiveIndex"] != null)
            iCounter = (int)ViewState["tabActiveIndex"];

        // Tab 0 saves control rights, reloads the grid so it shows the stored state, then rewrites
        // the XML for the signed-in operator; other tab indexes skip this branch and only
        // templates are saved.
        if (iCounter == 0)
        {
            iterateGrid();
            fillDataGrid();
            createRightsXML();
        }
        else if (iCounter == 2)
        {
            string eURL = string.Empty;
            string jsonRes = string.Empty;
            string menuId = string.Empty;
            // Both checks test index 0, the placeholder items inserted by BindRole and Page_Load.
            if (ddlUserRole.SelectedIndex == 0)
            {
                lblSuccessMsg.Text = string.Empty;
                lblErrorMsg.Text = "Please select user role";
            }
            else if (cmbAccessFor.SelectedIndex == 0)
            {
                lblSuccessMsg.Text = string.Empty;
                lblErrorMsg.Text = "Please select user";
            }
            else
            {
                string roleId = ddlUserRole.SelectedValue;
                string userId = cmbUser.SelectedValue;

                // Reads the chosen user as a one-row table with columns aliased to the field names
                // the API expects; RoleId is selected as 0 and replaced on the next line with the
                // chosen role.
                DataSet dsRole = objGen.FillCombo(strConnectionString, "User", "Select Id UserId,Name as UserName,EmailId as LoginEmailId,[Password] as [Password],Telephone ContactNumber,0 as RoleId,1 as UserParentId,IsActive,AreaId,'' as Gender from UserMaster where Id='" + EscapeSqlValue(userId) + "'");

                DataTable tblCardData = dsRole.Tables[0];
                tblCardData.Rows[0]["RoleId"] = ddlUserRole.SelectedValue;

                // Serializing a DataTable gives a JSON array, so the outer brackets are stripped
                // to post a single object. Example: [{"UserId":"5",...}] becomes
                // {"UserId":"5",...}.
                string jsonUserDetail = JsonConvert.SerializeObject(tblCardData);
                if (jsonUserDetail.Length > 0)
                {
                    jsonUserDetail = jsonUserDetail.Substring(1, jsonUserDetail.Length - 2);
                }

                // Builds a comma-separated list of ticked menu ids; the trailing comma is then
                // removed. Example: ticked ids 3 and 8 give "3,8".
                foreach (DataGridItem itm in dgProClaimzMenu.Items)
                {
                    CheckBox chkbox = (CheckBox)itm.FindControl("chkbox");
                    if (chkbox.Checked)
                    {
                        Label lblMenuID = (Label)itm.FindControl("menuId");
                        menuId = menuId + lblMenuID.Text + ",";
                    }
                }

                if (menuId.Length > 0)
                {
                    menuId = menuId.Substring(0, menuId.Length - 1);
                }
                int sUserId = 0;
                // The user id must be numeric, since Convert.ToInt32 throws on other text.
                sUserId = Convert.ToInt32(cmbUser.SelectedValue);
                eURL = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + sUserId + "";

                // Asks the API for its user matching this client user id; the reply is wrapped in
                // brackets so a single object can be read as a DataTable, and column 0 is taken as
                // the API user id.
                jsonRes = proClaimzAPI.GetJSON(eURL, "");
                // Reset so that an empty reply means the API has no such user.
                sUserId = 0;
                if (!string.IsNullOrEmpty(jsonRes))
                {
                    #region Added Username

                    jsonRes = "[" + jsonRes + "]";
                    DataTable dtUser = JsonConvert.DeserializeObject<DataTable>(jsonRes);
                    sUserId = Convert.ToInt32(dtUser.Rows[0][0]);

                    #endregion
                }
                Dictionary<object, object> objMenu = new Dictionary<object, object>();

                objMenu.Add("MenuId", menuId);
                objMenu.Add("UserId", sUserId);

                // With no API user, the user is created first and menus are added only if creation
                // returned a non-zero id; otherwise the existing API user's menus are replaced.
                if (sUserId == 0)
                {
                    #region new user

                    eURL = strAPIUrl + "menu/CreateSingleSignOnUser";
                    jsonRes = proClaimzAPI.PostJSON(eURL, jsonUserDetail);
                    if (!string.IsNullOrEmpty(jsonRes))
                    {
                        jsonRes = "[" + jsonRes + "]";
                        DataTable dtUser = JsonConvert.DeserializeObject<DataTable>(jsonRes);

                        if (dtUser.Rows.Count > 0 && dtUser.Rows[0][0].ToString() != "0")
                        {
                            sUserId = Convert.ToInt32(dtUser.Rows[0][0]);
                            objMenu["UserId"] = sUserId;
                            // The same dictionary, now with the new id, is posted. Example:
                            // {"MenuId":"3,8","UserId":42}.
                            jsonUserDetail = JsonConvert.SerializeObject(objMenu);

                            eURL = strAPIUrl + "Menu/AddMenu";
                            jsonRes = proClaimzAPI.PostJSON(eURL, jsonUserDetail);
                        }
                    }
                    #endregion
                }
                else
                {
                    #region existing user
                    jsonUserDetail = JsonConvert.SerializeObject(objMenu);
                    eURL = strAPIUrl + "Menu/UpdateMenu";
                    jsonRes = proClaimzAPI.PostJSON(eURL, jsonUserDetail);
                    #endregion
                }
                // Set once validation passes, whatever the API replies contain.
                lblSuccessMsg.Text = "Access rights saved successfully.";
                lblErrorMsg.Text = string.Empty;
            }
        }
        // Runs after every update click, on any tab, even after a validation message was shown.
        UpdateTemplateMaster();
    }
    #region UpdateTemplateMaster

    /// <summary>
    /// This function execute to Insert selected checkbox into Database
    /// </summary>
    public void UpdateTemplateMaster()
    {
        // UpdateTemplateMaster inserts or touches a template access row for each ticked template;
        // unticked templates are not removed.
        String strMenuId;
        OdbcConnection myConnection = new OdbcConnection();
        myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        // Opened before the try block, so a failure to open is not handled by the catch below.
        myConnection.Open();
        // Holds the ID of an existing row for the current template; it is reset to 0 after each
        // insert or update so the next template starts clean.
        int result = 0;
        try
        {

            foreach (DataGridItem itm in grdTemplateMasterMenu.Items)
            {
                CheckBox cb = (CheckBox)itm.FindControl("chkboxTemp");

                // Only ticked rows are processed; an unticked template keeps any row it already
                // has.
                if (cb != null && cb.Checked == true)
                {
                    Label lblId = (Label)itm.FindControl("Id");
                    string strLabel;
                    strLabel = lblId.Text;


                    Session["ErrorPosition"] = "Before Insert Into TEMPLATEACCESSRIGHTS";
                    // Looks for a row with the same user, inserting operator and template; the
                    // parameter order matches the three placeholders.
                    strMenuId = "Select ID from SelsalixTemplateMasterAccessRights where UserId=? AND InsertedBy= ? AND SelsalixTemplateMasterId=?";
                    //Create Command Object
                    System.Data.Odbc.OdbcCommand accessCmd;
                    System.Data.Odbc.OdbcDataReader accessDataReader = null;

                    accessCmd = new System.Data.Odbc.OdbcCommand(strMenuId, myConnection);
                    accessCmd.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString().Trim());
                    accessCmd.Parameters.AddWithValue("?", strLoginId ?? string.Empty);
                    accessCmd.Parameters.AddWithValue("?", strLabel ?? string.Empty);
                    accessDataReader = accessCmd.ExecuteReader();
                    if (accessDataReader.Read())
                    {
                        result = accessDataReader.GetInt32(0);

                    }
                    // The reader is closed before the next command runs on the same connection.
                    accessDataReader.Close();


                    if (result == 0)
                    {
                        Session["ErrorPosition"] = "Before Insert Into SelsalixTemplateMasterAccessRights";
                        // InsertedDate is written into the SQL text as yyyy-MM-dd HH:mm:ss in the
                        // web server's local time, while EditedBy and EditedDate start as null.
                        strMenuId = "Insert Into SelsalixTemplateMasterAccessRights (SelsalixTemplateMasterId, UserId, InsertedBy,InsertedDate,EditedBy,EditedDate) VALUES (?, ?, ?, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', null,null) ";
                        valuesAfterOperation = "After Inserted Record From SelsalixTemplateMasterAccessRights With SelsalixTemplateMasterId='" + strLabel + "', and UserId='" + cmbUser.SelectedValue.ToString().Trim() + "', InsertedBy= '" + strLoginId + "',InsertedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', null,null";
                        // Create Command Object
                        accessCmd = new System.Data.Odbc.OdbcCommand(strMenuId, myConnection);
                        accessCmd.Parameters.AddWithValue("?", strLabel ?? string.Empty);
                        accessCmd.Parameters.AddWithValue("?", cmbUser.SelectedValue.ToString().Trim());
                        accessCmd.Parameters.AddWithValue("?", strLoginId ?? string.Empty);
                        accessCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        accessCmd.Dispose();
                        result = 0;
                    }
                    else
                    {
                        // An existing row keeps its insert data and gets only EditedBy and
                        // EditedDate; the integer ID read above is placed into the text.
                        strMenuId = "UPDATE SelsalixTemplateMasterAccessRights SET EditedBy=?,EditedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE ID=" + result + "  ";
                        valuesAfterOperation = "After Inserted Record From SelsalixTemplateMasterAccessRights With SelsalixTemplateMasterId'=" + strLabel + "', and UserId='" + cmbUser.SelectedValue.ToString().Trim() + "', InsertedBy= '" + strLoginId + "',InsertedDate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', null,null";
                        // Create Command Object
                        accessCmd = new System.Data.Odbc.OdbcCommand(strMenuId, myConnection);
                        accessCmd.Parameters.AddWithValue("?", strLoginId ?? string.Empty);
                        accessCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        accessCmd.Dispose();
                        result = 0;
                    }
                }

            }
        }

        catch (OdbcException oexp)
        {
            lblErrorMsg.Text = "Error occurred while saving record.";
            lblSuccessMsg.Text = string.Empty;
            exp.WriteToLog("ControlAccessRights ASPX.CS, IterateGrid Function", oexp.ToString());
        }

        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }

    #endregion

    #region createRightsXML Function
    /// <summary>
    /// This function write the names of the menus assigned to the logged in user into an XML file
    /// </summary>
    public void createRightsXML()
    {
        TextBox1.Text = "treeImgs\\" + strLoginId + "RoleAccess.XML";
        // Creates an empty file when none exists; XmlTextWriter then writes the whole file from
        // the start.
        if (!File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
        {
            writer = File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
            writer.Close();
        }
        xmlWriter = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);
        String strConnectionString;
        OdbcDataReader myDataReader;
        String strSelectCmd = "";

        //Retrive the connection string from Web.Config file.
        strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Rights of the signed-in operator, not of the user chosen in cmbUser, excluding header
        // menus ending in ".00" and MVP rows, ordered by MenuId.
        strSelectCmd = "SELECT CONTROLMASTER.Name, CONTROLMASTER.Id, CONTROLMASTER.MenuId FROM CONTROLACCESSRIGHTS INNER JOIN  CONTROLMASTER ON CONTROLACCESSRIGHTS.ControlId = CONTROLMASTER.Id WHERE (CONTROLACCESSRIGHTS.UserId = '" + EscapeSqlValue(strLoginId) + "') AND (CONTROLMASTER.MenuId NOT LIKE '%.00') and isnull(selected,0)!=1  order by CONTROLMASTER.MenuId";
        myDataReader = objGen.SearchRecord(strConnectionString, strSelectCmd);
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteWhitespace("\n");
        // Output shape: a root element with id="0" holding one roleaccess element per row, each
        // wrapping a name element with the control's Name.
        xmlWriter.WriteStartElement("root");
        xmlWriter.WriteAttributeString("id", "0");
        xmlWriter.WriteWhitespace("\n");
        while (myDataReader.Read())
        {
            string name = myDataReader["Name"].ToString();
            string id = myDataReader["Id"].ToString();
            xmlWriter.WriteStartElement("roleaccess");
            xmlWriter.WriteWhitespace("\n");


            xmlWriter.WriteWhitespace("\t");
            xmlWriter.WriteStartElement("name");
            xmlWriter.WriteString(name);
            xmlWriter.WriteFullEndElement();

            xmlWriter.WriteWhitespace("\n");
            xmlWriter.WriteFullEndElement();
            xmlWriter.WriteWhitespace("\n");
        }
        myDataReader.Close();
        xmlWriter.WriteFullEndElement();
        xmlWriter.WriteWhitespace("\n");
        xmlWriter.WriteEndDocument();
        // Closing the writer flushes and releases the file; an exception before this point escapes
        // without reaching it.
        xmlWriter.Close();


    }
    #endregion

    #region DeleteFromControlAccessRights function
    /// <summary>
    /// This function execute to delete control whose checkbox is not check but is already exist in database.
    /// </summary>
    /// <param name="userID"></param>
    private void DeleteFromControlAccessRights(string userID)
    {
        // DeleteFromControlAccessRights removes the user's rights for the active partition so the
        // save routines can insert the new set.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection myConnection = null;
        System.Data.Odbc.OdbcCommand myCmd = null;
        try
        {
            // Audit entry written before the delete; the caller also writes one of its own.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            String strSelectCmd;
            if (chkMVP.Checked)
            {
                // MVP mode removes only rights on controls whose selected is 'true' and whose
                // CONTROLID is below '600'; other rows stay and are skipped by the existence check
                // during inserts.
                strSelectCmd = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where selected='true') and userID = ? AND CONTROLID < '600'";
            }
            else
            {
                // Non-MVP mode removes every right on controls where selected is not 1, leaving
                // MVP rights untouched.
                strSelectCmd = "Delete FROM CONTROLACCESSRIGHTS WHERE ControlId in(select Id from controlmaster where isnull(selected,0)!=1) and userID = ? ";
            }
            valuesAfterOperation = "After Deleted Record From ControlAccessRights with userID = " + userID;

            //Create the connection
            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
            //Open the connection
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            //Create Command Object
            myCmd = new System.Data.Odbc.OdbcCommand(strSelectCmd, myConnection);
            myCmd.Parameters.AddWithValue("?", userID ?? string.Empty);

            // Execute  the Non Query
            myCmd.ExecuteNonQuery();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            Session["ErrorPosition"] = "After ExecuteNonQuery";

        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, DeleteFromControlAccessRights Function", oexp.StackTrace);
            Response.Write(oexp.StackTrace);
            // Rethrown so the calling save routine reports the failure and inserts nothing.
            throw;
        }
        finally
        {
            // Disposes the command and closes the connection on every path, including the rethrow.
            if (myCmd != null)
            {
                myCmd.Dispose();
            }
            if (myConnection != null && myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
    #endregion


    #region getControlId Function

    /// <summary>
    /// This function return the control Id for corresponding fieldname 
    /// </summary>
    /// <param name="fieldName"></param>
    /// <param name="controlName"></param>
    /// <returns></returns>
    private int getControlId(string fieldName, string controlName)
    {
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, GetControlId Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection myConnection = null;
        System.Data.Odbc.OdbcCommand accessCmd;
        System.Data.Odbc.OdbcDataReader accessDataReader;
        string strSelectCmd;
        int retVal = 0;
        try
        {

            // fieldName is placed into the text as a column name, while controlName is bound.
            // Example: "Url" with "Home.aspx" returns the Id of that non-MVP control outside
            // '05.', or 0 when there is none.
            strSelectCmd = "Select CONTROLMASTER.ID FROM CONTROLMASTER WHERE CONTROLMASTER." + fieldName + " = ? and menuid not like '05.%' and isnull(selected,0)!=1  ";


            //Create the connection
            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

            //Open the connection
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            //Create Command Object
            accessCmd = new System.Data.Odbc.OdbcCommand(strSelectCmd, myConnection);
            accessCmd.Parameters.AddWithValue("?", controlName.Trim());

            //Get the data
            accessDataReader = accessCmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";

            //check datareader contain rows
            if (accessDataReader.HasRows)
            {
                accessDataReader.Read();

                //Get the Id field value
                retVal = accessDataReader.GetInt32(accessDataReader.GetOrdinal("Id"));
            }
            Session["ErrorPosition"] = "After Getting Id";
            accessCmd.Dispose();
            return retVal;
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("GetControlId Function", oexp.StackTrace);
            Response.Write(oexp.StackTrace);
            // An ODBC error gives 0, the same value as no match.
            return 0;
        }
        finally
        {
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
    }
	#endregion
	
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";
            // CommandArgument must hold a boxed int; the grid is rebound from the DataSet kept in
            // Session["ds"] so it shows the new page index.
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
            Session["ErrorPosition"] = "After DataBinding";
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("dgLeftNav_Command Function", oexp.ToString());
        }
    }
    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {

        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Same paging step as dgLeftNav_Command, differing only in the breadcrumb and log
            // text.
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("dgCenterNav_Command Function", oexp.ToString());
        }
    }
    private void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Same paging step again, for the right-hand navigation command.
            grdControl.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["ds"];
            grdControl.DataSource = oDS.Tables["CONTROLMASTER"];
            grdControl.DataBind();
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("dgRightNav_Command Function", oexp.ToString());
        }
    }
    /// <summary>
    /// This function execute when  btbGo button is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnGo_Click(object sender, EventArgs e)
    {

        try
        {
            // Index 0 is the placeholder; the user check below then catches an empty user list,
            // where SelectedIndex is -1.
            if (cmbAccessFor.SelectedIndex <= 0)
            {
                lblErrorMsg.Text = "<b style='color:red'>Please select the User Type</b>";
            }
            else if (cmbUser.SelectedIndex < 0)
            {
                lblErrorMsg.Text = "<b style='color:red'>Please select the User</b>";
            }
            else
            {
                // Order matters: the grid is bound first, BindRole fills the role list when tab 2
                // is active, and only then can GetProClaimzUserDetails select the user's role in
                // it; BindTemplateMasterMenus clears the shared DataSet, so it runs after the grid
                // is bound.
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
                    int iCounter = 0;
                    iCounter = (int)ViewState["tabActiveIndex"];
                    if (iCounter == 2)
                    {
                        BindRole();
                    }
                }

                //Bind proclaimz menu
                int intUserId = GetProClaimzUserDetails();
                BindProclaimzMenu(intUserId);
                BindTemplateMasterMenus();
            }
        }
        catch (OdbcException oexp)
        {
            // Only ODBC errors are caught here; exceptions of other types from the called methods
            // propagate.
            exp.WriteToLog("btnGo_Click Function", oexp.ToString());
        }
    }

    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        // Ticks or unticks the access checkbox of every grid row; favourite checkboxes are left as
        // they are.
        if (chkAllRights.Checked == true)
        {
            //Checking All Checkbox
            foreach (DataGridItem oIterator in grdControl.Items)
            {
                CheckBox chkBox = (CheckBox)oIterator.FindControl("chkbox");
                chkBox.Checked = true;
            }
        }
        if (chkAllRights.Checked == false)
        {
            //Unchecking All Checkbox
            foreach (DataGridItem oIterator in grdControl.Items)
            {
                CheckBox chkBox = (CheckBox)oIterator.FindControl("chkbox");
                chkBox.Checked = false;
            }
        }
    }

    public void ShowFavCheckbox(DataGrid grdControl)
    {
        string strSelectCmd = "";
        Label lblMenuID;
        CheckBox chkBoxFav;
        // Builds one string ",id1,id2,...," of header menus (menuid ending ".00", non-empty url,
        // Main_Menu_Id not 0 with null counted as 1, non-MVP) using FOR XML PATH, and keeps at
        // most 200000 characters.
        strSelectCmd = "SELECT ','+SUBSTRING((SELECT cast(Id as varchar) + ',' from controlmaster where menuid like '%.00' and url <> '' and isnull(Main_Menu_Id,1)!=0 and isnull(selected,0)!=1  order by id FOR XML PATH('')),0,200000)";
        string ids = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSelectCmd); ;

        for (int i = 0; i < grdControl.Items.Count; i++)
        {
            DataGridItem ItemIndex = grdControl.Items[i];
            lblMenuID = (Label)(ItemIndex.FindControl("lblID"));
            chkBoxFav = (CheckBox)(ItemIndex.FindControl("chkboxFav"));

            // The surrounding commas prevent partial matches. Example: with ",4,19," the label
            // "19" matches ",19," but "9" does not; matched rows get a visible favourite box, and
            // other rows are left as they are.
            if (ids.Contains("," + lblMenuID.Text + ","))
            {
                chkBoxFav.Visible = true;
            }

        }
    }
    protected void cmbAccessFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A group change rebuilds the user list and hides the tabs, so rights of the earlier
        // selection stay hidden until btnGo_Click.
        LoadUserList();
        lblErrorMsg.Text = string.Empty;
        lblSuccessMsg.Text = string.Empty;
        this.trUserRole.Style.Add("display", "none");
        tabContainerMenu.Visible = false;
    }
    #region LoadUserList Function

    /// <summary>
    /// This function execute to list out all user in drop down list. cmbUser.
    /// </summary>
    private void LoadUserList()
    {
        string strSelectCmd = string.Empty;
        DataSet otDataSet = new DataSet();

        try
        {
            // Counts UserType rows that have this group and id 2; the result decides which user
            // query runs below.
            strSelectCmd = "select count(id) from UserType where UserGroup='" + EscapeSqlValue(cmbAccessFor.SelectedValue) + "' and id = '2'";
            string strAccessRightUserType = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSelectCmd);

            // "0" means the group has no type 2, so the list is simply the active users of the
            // group's types, sorted by name.
            if (strAccessRightUserType == "0")
            {
                strSelectCmd = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSqlValue(cmbAccessFor.SelectedValue) + "') and IsActive = 1 order by Name";

            }
            else
            {
                // One batch: drop the temp table if it exists, create it, fill it from
                // prGetUserChildrenOnly for the signed-in operator, select those users united with
                // the group's active users, then drop it. UNION removes users found by both
                // queries.
                strSelectCmd = "IF OBJECT_ID('tempdb..#UserIdOfCAR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfCAR\r\n                          \r\n                            CREATE TABLE #UserIdOfCAR\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
                strSelectCmd = strSelectCmd + " Insert into #UserIdOfCAR exec prGetUserChildrenOnly '" + EscapeSqlValue(strLoginId) + "' ";
                strSelectCmd = strSelectCmd + "select Id,Name from usermaster,#UserIdOfCAR where usermaster.id = #UserIdOfCAR.UserCode and IsActive=1 union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSqlValue(cmbAccessFor.SelectedValue) + "') and IsActive=1 order by Name ";
                strSelectCmd = strSelectCmd + "IF OBJECT_ID('tempdb..#UserIdOfCAR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfCAR ";

            }


            // The old items are cleared only after the query succeeds, so a failure keeps the
            // previous list.
            otDataSet = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSelectCmd);
            cmbUser.Items.Clear();
            cmbUser.DataSource = otDataSet;
            cmbUser.DataTextField = "Name";
            cmbUser.DataValueField = "Id";
            cmbUser.DataBind();
            // Selects the first user so cmbUser.SelectedValue is usable for btnGo_Click.
            cmbUser.SelectedIndex = 0;
        }
        catch (Exception oexp)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, LoadUserList Function", oexp.ToString());

        }
    }
    #endregion
    protected void btnFetchAccessRight_Click(object sender, EventArgs e)
    {
        string userId = string.Empty;
        string type = string.Empty;
        bool isMVP = chkMVP.Checked;
        string UserTypeId = string.Empty;
        bool IsApplyToGroup = chkIsApplyToGroup.Checked;
        string url = string.Empty;

        type = cmbAccessFor.SelectedValue;
        userId = cmbUser.SelectedValue.ToString();

        // Group mode needs a group type chosen in cmbAccessForUserTypeName; user mode needs a
        // user. Either way a popup opens FetchAccessRightsUsers.aspx with the choices in its query
        // string.
        if (IsApplyToGroup)
        {
            if (cmbAccessForUserTypeName.SelectedIndex != 0)
            {
                if (IsApplyToGroup == true)
                {
                    UserTypeId = cmbAccessForUserTypeName.SelectedItem.Value.ToString();
                    // Values are concatenated as they are and the bools print as True or False.
                    // Example:
                    // "FetchAccessRightsUsers.aspx?UserId=12&Type=Admin&IsMVP=False&IsApplyToGroup=True&UserTypeId=3".
                    url = "FetchAccessRightsUsers.aspx?UserId=" + userId + "&Type=" + type + "&IsMVP=" + isMVP + "&IsApplyToGroup=" + IsApplyToGroup + "&UserTypeId=" + UserTypeId;
                    string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + url + "';mywin.focus()</script>";
                    // Response.Write places the script ahead of the page markup, and the browser
                    // runs it while loading the page to open the popup.
                    Response.Write(script);
                }
            }
            else
            {

                lblErrorMsg.Text = "<b style='color:red'>Please select the User Type </b>";
            }
        }
        else
        {
            if (userId != "")
            {
                url = "FetchAccessRightsUsers.aspx?UserId=" + userId + "&Type=" + type + "&IsMVP=" + isMVP;
                string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=600,height=250,resizable=no');mywin.location.href='" + url + "';mywin.focus()</script>";
                Response.Write(script);
            }
            else
            {
                lblErrorMsg.Text = "<b style='color:red'>Please select the User</b>";
            }
        }



    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Goes back to UserAccessRights.aspx with a redirect.
        Response.Redirect("UserAccessRights.aspx");
    }

    protected void chkIsApplyToGroup_CheckedChanged(object sender, EventArgs e)
    {

        // Group mode hides the group and user lists and shows the group-type list; Go and Update
        // are disabled so only the fetch popup can act on a whole group.
        if (chkIsApplyToGroup.Checked == true)
        {
            cmbAccessForUserTypeName.Style.Add("display", "block");

            lblAccessForGroup.Style.Add("display", "block");
            cmbAccessFor.Style.Add("display", "none");
            cmbUser.Style.Add("display", "none");
            lblAccessFor.Style.Add("display", "none");
            Label1.Style.Add("display", "none");
            btnGo.Enabled = false;
            btnUpdate.Enabled = false;
            lblErrorMsg.Text = string.Empty;
            // Resets the user mode choices so that switching back starts from the placeholder.
            cmbAccessFor.SelectedIndex = 0;
            if (cmbUser.Items.Count > 0)
                cmbUser.SelectedIndex = 0;
        }
        else
        {
            cmbAccessForUserTypeName.Style.Add("display", "none");

            lblAccessForGroup.Style.Add("display", "none");
            cmbAccessFor.Style.Add("display", "block");
            cmbUser.Style.Add("display", "block");
            lblAccessFor.Style.Add("display", "block");
            Label1.Style.Add("display", "block");
            // Leaving group mode resets the group-type choice and re-enables Go and Update.
            cmbAccessForUserTypeName.SelectedIndex = 0;
            btnGo.Enabled = true;
            btnUpdate.Enabled = true;
            lblErrorMsg.Text = string.Empty;
        }
        lblSuccessMsg.Text = string.Empty;
        // In both modes the grid is emptied by binding null and the select-all box hidden, so no
        // stale rights remain shown.
        grdControl.DataSource = null;
        grdControl.DataBind();
        chkAllRights.Visible = false;
        // The group-type list is refilled on every toggle, which also resets its selection to the
        // placeholder.
        FillcmbAccessForUserTypeName();
    }

    protected void FillcmbAccessForUserTypeName()
    {
        // Lists every UserType row; the text comes from the Username column and the value is the
        // type Id later sent as UserTypeId.
        DataSet otDataSet = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id, Username,UserGroup from UserType  order by UserGroup");
        cmbAccessForUserTypeName.DataSource = otDataSet;
        cmbAccessForUserTypeName.DataTextField = "UserName";
        cmbAccessForUserTypeName.DataValueField = "Id";
        cmbAccessForUserTypeName.DataBind();
        // Placeholder at index 0, which btnFetchAccessRight_Click treats as no group type chosen.
        cmbAccessForUserTypeName.Items.Insert(0, "Select Access For");
        cmbAccessForUserTypeName.SelectedIndex = 0;

    }

    protected void cmbAccessForUserTypeName_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Choosing a group type enables the fetch button and clears the old message.
        btnFetchAccessRight.Enabled = true;
        lblErrorMsg.Text = "";
    }


    /// <summary>
    /// This function Used to bind the Role/// </summary>
    protected void TabContainerMenu_OnActiveTabChanged(object sender, EventArgs e)
    {

        // check if it is the User tab
        DataTable dt = new DataTable();
        string eURL = string.Empty;

        try
        {
            // The sender is cast to the AjaxControlToolkit TabContainer to read which tab is now
            // active.
            TabContainer img = (TabContainer)sender;
            TabPanel tabPanelPanelUse = img.ActiveTab;

            int iCounter = img.ActiveTabIndex;

            // Stored in ViewState so btnGo_Click and btnUpdate_Click on later postbacks know the
            // active tab.
            ViewState["tabActiveIndex"] = iCounter;
            // Tab 2 needs the role list, so BindRole fills it and shows the role row; other tabs
            // hide that row.
            if (iCounter == 2)
            {
                BindRole();
            }
            else
            {
                this.trUserRole.Style.Add("display", "none");

            }
        }
        catch (Exception oex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, TabContainerMenu_OnActiveTabChanged Function", oex.ToString());

        }
    }

    /// <summary>
    /// This function used To get ProClaimz User Details.
    /// </summary>
    /// <returns></returns>
    protected int GetProClaimzUserDetails()
    {
        DataTable dtUserDetail = new DataTable();
        string strDisplayMessage = string.Empty;
        string eURL = string.Empty;
        int singleUserID = 0;
        // Starts as the client user id, so that value is returned when the API gives nothing back
        // or fails before the last assignment.
        singleUserID = Convert.ToInt32(cmbUser.SelectedValue);
        eURL = strAPIUrl + "menu/GetSingleSignOnUserDetails?clientUserId=" + singleUserID + "";

        try
        {
            strDisplayMessage = proClaimzAPI.GetJSON(eURL, "");
            if (!string.IsNullOrEmpty(strDisplayMessage))
            {
                // The reply is wrapped in brackets so a single object reads as a one-row
                // DataTable; column 1 is the role id and column 0 the API user id. Example: values
                // 42 and 3 select role 3 and return 42.
                strDisplayMessage = "[" + strDisplayMessage + "]";
                dtUserDetail = JsonConvert.DeserializeObject<DataTable>(strDisplayMessage);

                // A role of "0" leaves the role list unchanged.
                if (dtUserDetail.Rows.Count > 0 && dtUserDetail.Rows[0][1].ToString() != "0")
                {
                    ddlUserRole.SelectedValue = dtUserDetail.Rows[0][1].ToString();
                }

                singleUserID = Convert.ToInt32(dtUserDetail.Rows[0][0]);
            }
        }

        catch (Exception oex)
        {
            // Any exception is logged, and the id is returned with whatever value it had reached.
            exp.WriteToLog("ControlAccessRights ASPX.CS, GetProClaimzUserDetails method", oex.ToString());

        }

        return singleUserID;
    }

    /// <summary>
    /// This function used to Bind the ProclaimzMenu
    /// </summary>
    /// <param name="userId"></param>
    protected void BindProclaimzMenu(int userId)
    {
        DataTable dt = new DataTable();
        ProClaimzAPI.ControlDetails cDetails = new ProClaimzAPI.ControlDetails();
        List<ProClaimzAPI.ProclaimzDTO> lstProclaimzDTO = new List<ProClaimzAPI.ProclaimzDTO>();
        string eMenuAccessRightURL = string.Empty;
        string strDisplayMessage = string.Empty;

        // Get the Menu Details
        eMenuAccessRightURL = strAPIUrl + "menu/GetMenuAccessRightDetails/" + userId + "";
        strDisplayMessage = proClaimzAPI.GetJSON(eMenuAccessRightURL, "");
        if (!string.IsNullOrEmpty(strDisplayMessage))
        {
            cDetails = JsonConvert.DeserializeObject<ProClaimzAPI.ControlDetails>(strDisplayMessage);
            lstProclaimzDTO = cDetails.Controls;
            // Takes the DefaultValues array of the first control whose ValueExpr is "MenuId", then
            // turns it back into JSON and into a DataTable for binding.
            JArray nallMenu = lstProclaimzDTO.Where(l => l.ValueExpr == "MenuId").Select(l => l.DefaultValues).FirstOrDefault();
            string nMenu = JsonConvert.SerializeObject(nallMenu);
            dt = JsonConvert.DeserializeObject<DataTable>(nMenu);
            dgProClaimzMenu.DataSource = dt;
            dgProClaimzMenu.DataBind();
            // The select-all box appears only when the API returned menu data.
            chkAllProclaimzMenu.Visible = true;
        }
    }

    /// <summary>
    /// This function used to Bind the role
    /// </summary>
    protected void BindRole()
    {
        try
        {
            // Shows the role row that other tabs hide.
            this.trUserRole.Style.Add("display", "content");
            DataTable dt = new DataTable();
            List<Dictionary<object, object>> lstValuePair = new List<Dictionary<object, object>>();
            Dictionary<object, object> dict = new Dictionary<object, object>();
            string[] strArray = { };
            // Request body is a one-item list: [{"ControlId":"RoleMaster-RoleName","Values":[]}],
            // a search with no filter values.
            dict.Add("ControlId", "RoleMaster-RoleName");
            dict.Add("Values", strArray);
            lstValuePair.Add(dict);



            string jsonRole = JsonConvert.SerializeObject(lstValuePair);
            string eURL = strAPIUrl + "Role/SearchRole";
            string jsonRes = proClaimzAPI.PostJSON(eURL, jsonRole);
            if (!string.IsNullOrEmpty(jsonRes))
            {
                DataSet ds = JsonConvert.DeserializeObject<DataSet>(jsonRes);
                // The reply deserializes to a DataSet and its second table holds the roles, with
                // "Role Name" as text and Id as value.
                dt = ds.Tables[1];

                ddlUserRole.DataTextField = "Role Name";
                ddlUserRole.DataValueField = "Id";
                ddlUserRole.DataSource = dt;
                ddlUserRole.DataBind();
            }
            // The placeholder is inserted even when the API returned nothing; btnUpdate_Click
            // treats index 0 as no role chosen.
            ddlUserRole.Items.Insert(0, "Select Role");
        }
        catch (Exception oex)
        {
            exp.WriteToLog("ControlAccessRights ASPX.CS, BindRole Function", oex.ToString());

        }
    }

    protected void chkAllProclaimzMenu_CheckedChanged(object sender, EventArgs e)
    {
        // Ticks or unticks every menu checkbox in dgProClaimzMenu to match the select-all box.
        if (chkAllProclaimzMenu.Checked == true)
        {
            //Checking All Checkbox
            foreach (DataGridItem oIterator in dgProClaimzMenu.Items)
            {
                CheckBox chkBox = (CheckBox)oIterator.FindControl("chkbox");
                chkBox.Checked = true;
            }
        }
        if (chkAllProclaimzMenu.Checked == false)
        {
            //Unchecking All Checkbox
            foreach (DataGridItem oIterator in dgProClaimzMenu.Items)
            {
                CheckBox chkBox = (CheckBox)oIterator.FindControl("chkbox");
                chkBox.Checked = false;
            }
        }
    }

    /// <summary>
    /// This function double the quotes of a value before it is placed inside a quoted query literal
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string EscapeSqlValue(string value)
    {
        // Doubles each single quote so the value reads back unchanged inside a quoted SQL literal;
        // null stays null. Example: O'Neil becomes O''Neil.
        return value == null ? null : value.Replace("'", "''");
    }
}
