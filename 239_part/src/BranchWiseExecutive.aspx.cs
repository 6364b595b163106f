/*
 * Lists a branch's executives with an activation checkbox, sends activation changes to a remote
 * API, and then copies those changes into the local selrarenclientuserlist and usermaster tables.
 * On the first request, Page_Load fills the branch and executive lists and loads the client ID and
 * the log folder from the Settings table. btnGo_Click picks a query from the status, branch and
 * executive choices, and BindGrid caches its result in Session["ds"]. Paging and saving call
 * StoreGridDataOnPageIndex, which gathers changed checkboxes into Session["GridPageData"].
 * GetSelectedRecords posts either every row or only the changed ones, and updates the local tables
 * only after the post succeeds.
 */
using System;
#region namespaces
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using System.Security.Permissions;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net;
using System.Configuration;
using System.Web.Script.Serialization;
using System.Data.Odbc;
using System.Drawing;
using System.Xml;
using Newtonsoft.Json;

#endregion

public partial class BranchWiseExecutive : System.Web.UI.Page
{
    #region Declaration

    /// <summary>
    /// strQuery holds the most recently built SQL, so the catch blocks can log the query that was
    /// running when a failure happened.
    /// </summary>
    string strQuery = string.Empty, strConn = string.Empty;
    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// The login ID is read from session on each request and picks both the role-access XML file
    /// and the branch hierarchy used in BindDDL.
    /// </summary>
    private string strLoginId;
    Export exp = new Export();
    string clientID = String.Empty;
    /// <summary>
    /// Read once per page instance; a missing key converts to false. When true, URLs and JSON
    /// bodies are logged, with passwords masked.
    /// </summary>
    bool isDebugModeOn = Convert.ToBoolean(ConfigurationSettings.AppSettings["IsDebugModeOn"]);
    /// <summary>
    /// Built by ExportDataFromSettings from the IMPORTPATH setting plus a Log subfolder, and kept
    /// in ViewState so later postbacks skip the database read.
    /// </summary>
    string logFilePath = String.Empty;
    string logFile = String.Empty;
    /// <summary>
    /// Breaks a loop: WriteToLog calls ExportDataFromSettings when no path is cached, and
    /// ExportDataFromSettings logs its own errors through WriteToLog. While this flag is set,
    /// WriteToLog does not reload the path.
    /// </summary>
    bool isLoadingLogPath;
    #endregion

    #region Page Event Methods
    /// <summary>
    /// Runs on every request; the dropdowns, client ID and log path are loaded only on the first,
    /// non-postback request.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // Disables the Go button in the browser as soon as it is clicked, then fires the postback
        // by script, because a disabled button would not submit itself. This stops double
        // submission.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        lblMessage.Text = "";
       
        strLoginId = (string)Session["LoginId"];

        if (!IsPostBack)
        {
            // Binds the branches first, because the executive list is filtered by whichever branch
            // ends up selected.
            BindDDL();
            // Drops any checkbox edits left in session from earlier use of the page.
            Session["GridPageData"] = null;
            string key = "SelrarenClientID";
            clientID = GetSettingsData(key);
            // Kept in ViewState so btnGo_Click can restore the client ID on postbacks without
            // querying Settings again.
            ViewState["ClientID"] = clientID;
            ExportDataFromSettings();
             
        }

        // Loads a per-user XML file from the treeimgs folder on every request, named by prefixing
        // the login ID to RoleAccess.XML; the page depends on that file being there.
        XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(xmlreader);
        xmlreader.Close();

        Response.Buffer = true;

        // An expiry date in the past, a zero Expires and no-cache together stop the browser from
        // showing a stale copy of this page.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);

        Response.Expires = 0;

        Response.CacheControl = "no-cache";
    }
    #endregion

    #region User Defined Methods 
    public void BindDDL()
    {
        strLoginId = (string)Session["LoginId"];
        // Only branches of users returned by fnGetUserChildren for the current login are offered.
        // Each login is escaped before it goes into the SQL literal.
        strQuery = "select Distinct Branch Name, BranchID ID from puser where userid in (select usercode from fnGetUserChildren('"+ EscapeSql(strLoginId) + "')) order by Branch";
        WriteToLog("BindDDL()-ddlBranch:-" + strQuery, null);
        ddlBranch.DataSource = cmGen.ExecuteSQL(strConn,strQuery);
        ddlBranch.DataValueField = "Id";
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataBind();
        // The placeholder is added only when there is more than one branch. With a single branch,
        // that branch stays selected, so the executive query below is filtered by it straight
        // away.
        if (ddlBranch.Items.Count > 1)
        {
            ddlBranch.Items.Insert(0, "Select Branch");
        }
        // Uses the branch selected at this point. With several branches that is the "Select
        // Branch" placeholder, whose value is its own text, so the filter compares BranchId with
        // that text.
        strQuery = "select Id, Name from usermaster where type in(2,6) and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString()) + "' order by Name";
        WriteToLog("BindDDL()-ddlExecutive:-" + strQuery, null);
        ddlExecutive.DataSource = cmGen.ExecuteSQL(strConn,strQuery);
        ddlExecutive.DataValueField = "Id";
        ddlExecutive.DataTextField = "Name";
        ddlExecutive.DataBind();
        // Same rule as for branches: a lone executive is left selected without a placeholder.
        if (ddlExecutive.Items.Count > 1)
        {
            ddlExecutive.Items.Insert(0, "Select User");
        }
    }

    /// <summary>
    /// Doubles every single quote so a value can sit inside a single-quoted SQL literal; for
    /// example, O'Neil becomes O''Neil. Null is returned as null, and concatenating null adds
    /// nothing.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Masks the value of every "Password" key in a JSON string before it is logged. The pattern
    /// allows escaped characters inside the value, so {"Password":"a\"b"} becomes
    /// {"Password":"********"}. It expects no space after the colon, which matches what
    /// JavaScriptSerializer writes.
    /// </summary>
    private static string HidePassword(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return json;
        }
        return Regex.Replace(json, "\"Password\":\"(?:[^\"\\\\]|\\\\.)*\"", "\"Password\":\"********\"");
    }

    #endregion

    #region Page Control Events

    /// <summary>
    /// Calls the designer hook before the base OnInit, so any wiring added there is in place before
    /// the page's Init event is raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
    }

    #endregion

    #region Control Events

    /// <summary>
    /// Button Report Go Clicked
    /// </summary>
    public void btnGo_Click(object sender, EventArgs e)
    {
        // Clears the cached result set and any pending checkbox edits, so changes made on an
        // earlier search are not sent with this one.
        btnUpdate.Visible = true;
        Session["ds"] = null;
        Session["GridPageData"] = null;
        clientID = (string)ViewState["ClientID"];
        // The status text picks one of three filters: "All", "Activated", and any other text,
        // which filters on inactive flags.
        if ((ddlStatus.SelectedItem.Text.ToString() == "All"))
        {
            // Index 0 is the "Select User" placeholder and -1 means the list is empty; either way
            // the query covers the whole branch instead of one executive.
            if (((ddlExecutive.SelectedIndex == 0 || ddlExecutive.SelectedIndex == -1)))
            {
                // The LEFT JOIN keeps users that have no selrarenclientuserlist row and shows them
                // as 'false'. Users with an empty or null login or password are left out.
                strQuery = "select distinct um.id,um.Name,case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null  order by um.Name";
                BindGrid(strQuery);
            }
            else
            {
                // Selects the executive by display name, not by ID, so every user who shares that
                // name is listed.
                strQuery = "select distinct um.id,um.Name, case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and um.name='" + EscapeSql(ddlExecutive.SelectedItem.ToString().Trim()) + "' and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null order by um.Name";
                BindGrid(strQuery);

            }


        }

        else if ((ddlStatus.SelectedItem.Text.ToString() == "Activated"))
        {
            if (((ddlExecutive.SelectedIndex == 0 || ddlExecutive.SelectedIndex == -1)))
            {
                if (ddlBranch.SelectedValue != null && ddlBranch.SelectedIndex >= 0)
                {
                    // Requires both the client-list flag and the usermaster flag to be 1, so users
                    // with no client-list row drop out even though the join is a LEFT JOIN.
                    strQuery = "select distinct um.id,um.Name, CL.IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and CL.IsActive is not null and CL.IsActive=1 and cl.isactive=1 and um.isactive=1  and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' order by um.Name";
                    BindGrid(strQuery);
                }
                else
                {
                    strQuery = "select distinct um.id,um.Name,case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and um.IsActive=1 and cl.isactive=1  and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null  order by um.Name";
                    BindGrid(strQuery);
                }
            }

            else
            {
                if (ddlBranch.SelectedValue != null && ddlBranch.SelectedIndex >= 0)
                {
                    strQuery = "select distinct um.id,um.Name, CL.IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and CL.IsActive is not null and CL.IsActive=1 and um.isactive=1 and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' and um.name='" + EscapeSql(ddlExecutive.SelectedItem.ToString().Trim()) + "' order by um.Name";
                    BindGrid(strQuery);
                }
                else { 
                    strQuery= "select distinct um.id,um.Name,case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and and um.IsActive=1 and cl.isactive=1 and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null  order by um.Name";
                BindGrid(strQuery);
                }
            }
        }

        else
        {
            if ((ddlExecutive.SelectedIndex == 0 || ddlExecutive.SelectedIndex == -1))
            {
                if (ddlBranch.SelectedValue != null && ddlBranch.SelectedIndex >= 0)
                {
                    // CL.IsActive=0 fails when the joined row is missing (NULL), so only users
                    // that already have a client-list row marked 0 and a usermaster flag of 0 are
                    // listed.
                    strQuery = "select distinct um.id,um.Name, CL.IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and CL.IsActive=0 and um.isactive=0 and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' order by um.Name";
                    BindGrid(strQuery);
                }
                else
                {
                    strQuery = "select distinct um.id,um.Name,case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and um.IsActive=0 and cl.isactive=0 and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null  order by um.Name";
                    BindGrid(strQuery);
                }
               
            }
            else if(ddlBranch.SelectedValue != null && ddlBranch.SelectedIndex >= 0)
                {
                // Narrows the inactive filter to one branch and one executive name.
                strQuery = "select distinct um.id,um.Name, CL.IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and CL.IsActive=0 and um.isactive=0 and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' and um.name='" + EscapeSql(ddlExecutive.SelectedItem.ToString().Trim()) + "' order by um.Name";
                BindGrid(strQuery);
            }
        else
        {
                strQuery = "select distinct um.id,um.Name,case  when CL.IsActive is null then 'false' else CL.IsActive end as IsActive from usermaster um Left Join SelrarenClientUserList CL ON  CL.UserID=um.Id where type in(2,6) and um.IsActive=0 and cl.isactive=0 and um.login!='' and um.Password!='' and um.login is not null and um.Password is not null  order by um.Name";
                BindGrid(strQuery);
            }


        }
    }

    public void navigatorSetting(bool bVal)
    {
      
    }

    /// <summary>
    /// Every search goes through this method, so the grid and Session["ds"] always hold the same
    /// result.
    /// </summary>
    public void BindGrid(string query)
    {
        try
        {
            
            
            // Resets to the first page so a new, possibly smaller, result is not shown at a page
            // index beyond its end.
            dgAllExecutives.PageIndex = 0;

           
            dgAllExecutives.DataSource = cmGen.ExecuteSQL(strConn, query);
            dgAllExecutives.DataBind();


            // The cached source is later cast to DataSet by the paging handler, by
            // StoreGridDataOnPageIndex and by the select-all path in GetSelectedRecords.
            Session["ds"] = dgAllExecutives.DataSource;


            
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    #endregion

    public void ddlExecutive_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    public void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Reloads the executives for the newly chosen branch, with the same single-item rule for
        // the placeholder as BindDDL.
        strQuery = "select id,name from usermaster where type in(2,6) and BranchId='" + EscapeSql(ddlBranch.SelectedValue.ToString().Trim()) + "' order by Name";
        ddlExecutive.DataSource = cmGen.ExecuteSQL(strConn, strQuery);
        ddlExecutive.DataValueField = "Id";
        ddlExecutive.DataTextField = "Name";
        ddlExecutive.DataBind();
        if (ddlExecutive.Items.Count > 1)
        {
            ddlExecutive.Items.Insert(0, "Select User");
        }
    }

    private void btnReset_Click(object sender, EventArgs e)
    {

        // Empties only the grid; Session["ds"] and Session["GridPageData"] keep their values.
        dgAllExecutives.DataSource = null;

        dgAllExecutives.DataBind();

        navigatorSetting(false);

    }

    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        int iRecordCount = Convert.ToInt32(
        Session["SessiondsSELECT"]);
        int iPageIndex = Convert.ToInt32(
        Session["CustMasterPgIndex"]);

        int iCurPageRecords = Convert.ToInt32(
        Session["RowCount"]);

        int iPageCount = Convert.ToInt32(
        Session["CustMasterPgCount"]);

        // The zero check prevents a divide-by-zero in the modulo; for example, 23 records with 10
        // per page leave 3.
        if (iCurPageRecords != 0)
        {
            int iRemainingRecords = iRecordCount % iCurPageRecords;
        }
        int iPages = Convert.ToInt32(Session["Pages"]);
    }

    /// <summary>
    /// Function for getting User data from Grid 
    /// </summary>
    protected void GetSelectedRecords(object sender, EventArgs e)
    {
        try
        {

            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            DataTable dtTable = new DataTable();
            List<ClientUserList> lstSelrarenClientUserList = new List<ClientUserList>();
            String key = "SelrarenClientID";
            string clientID = string.Empty;
            // Reads the client ID fresh from Settings; if it is empty, nothing is sent and no
            // message is shown.
            clientID = GetSettingsData(key);
            if (!string.IsNullOrEmpty(clientID))
            {
                // An empty hidden field counts as "not all", which routes the request to the
                // changed-rows path.
                if (string.IsNullOrEmpty(hdnFieldIsAll.Value))
                {
                    hdnFieldIsAll.Value = "false";
                }
                bool IsAll = Convert.ToBoolean(hdnFieldIsAll.Value);
                // In the select-all path, the grid is rebound from the cached set with paging
                // turned off, so Rows holds every result row rather than only the current page.
                if (IsAll)
                {
                    DataSet centerdataSet = new DataSet();
                    if (Session["ds"] != null)
                    {
                        centerdataSet = (DataSet)Session["ds"];

                        dgAllExecutives.AllowPaging = false;

                        dgAllExecutives.DataSource = centerdataSet;
                        dgAllExecutives.DataBind();
                    }

                    foreach (GridViewRow row in dgAllExecutives.Rows)
                    {
                        CheckBox chkIsActive = (CheckBox)row.FindControl("chkIsActive");
                        Label lblExecutiveName = (Label)row.FindControl("lblExecutiveName");
                        String Name = lblExecutiveName.Text.ToString();
                        ClientUserList SelrarenClientUserList = new ClientUserList();

                        // Looks up the user by display name; when several users share a name, the
                        // first returned row is used.
                        strQuery = "select um.id,um.name,um.login,um.password,um.AreaID from usermaster um where name='" + EscapeSql(Name) + "'";

                        // Only a null DataSet is skipped; an empty table makes Rows[0] throw, and
                        // the outer catch then aborts the whole batch.
                        ds = cmGen.FillDictionary(strConn, strQuery);
                        if (ds != null)
                        {
                            dt = ds.Tables[0];
                            SelrarenClientUserList.UserID = Convert.ToInt32(dt.Rows[0]["id"].ToString());
                            SelrarenClientUserList.Name = Name;
                            SelrarenClientUserList.LoginID = dt.Rows[0]["login"].ToString();
                            SelrarenClientUserList.Password = dt.Rows[0]["password"].ToString();
                            SelrarenClientUserList.AreaID = Convert.ToInt32(dt.Rows[0]["AreaID"]);
                            SelrarenClientUserList.DeviceID = "";
                            SelrarenClientUserList.ClientID = clientID;
                            // IsAll is always true inside this branch, so every user is sent with
                            // IsActive 1 whatever the row's checkbox shows.
                            if (IsAll)
                            {
                                SelrarenClientUserList.IsActive = Convert.ToByte(IsAll);
                            }
                            else
                            {
                                SelrarenClientUserList.IsActive = Convert.ToByte(chkIsActive.Checked);
                            }

                            lstSelrarenClientUserList.Add(SelrarenClientUserList);
                        }
                    }

                }
                else
                {
                    String userId = string.Empty;
                    Boolean isActive = false;
                    // Captures the checkboxes on the page now on screen first; paging has stored
                    // only the pages that were left, so without this call the current page's edits
                    // would be lost.
                    StoreGridDataOnPageIndex();

                    DataTable gridData = new DataTable();
                    if (Session["GridPageData"] != null)
                    {
                        gridData = Session["GridPageData"] as DataTable;
                    }

                    foreach (DataRow row in gridData.Rows)
                    {
                        // The cast to string matches the ID column type that
                        // StoreGridDataOnPageIndex gives the table.
                        userId = (string)row["ID"];
                        isActive = (bool)row["IsActive"];
                        ClientUserList SelrarenClientUserList = new ClientUserList();

                        // Unlike the select-all path, this one looks the user up by ID, so the
                        // name comes from the database row.
                        strQuery = "select um.id,um.name,um.login,um.password,um.AreaID from usermaster um where ID='" + EscapeSql(userId) + "'";

                        ds = cmGen.FillDictionary(strConn, strQuery);
                        if (ds != null)
                        {
                            dt = ds.Tables[0];
                            SelrarenClientUserList.UserID = Convert.ToInt32(dt.Rows[0]["id"].ToString());
                            SelrarenClientUserList.Name = dt.Rows[0]["name"].ToString();
                            SelrarenClientUserList.LoginID = dt.Rows[0]["login"].ToString();
                            SelrarenClientUserList.Password = dt.Rows[0]["password"].ToString();
                            SelrarenClientUserList.AreaID = Convert.ToInt32(dt.Rows[0]["AreaID"]);
                            SelrarenClientUserList.DeviceID = "";
                            SelrarenClientUserList.ClientID = clientID;
                            SelrarenClientUserList.IsActive = Convert.ToByte(isActive);
                            lstSelrarenClientUserList.Add(SelrarenClientUserList);
                        }
                    }

                }

                JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                // The list is serialized as a JSON array of ClientUserList objects, one per user.
                String JSONResults = json_serializer.Serialize(lstSelrarenClientUserList);

                if (isDebugModeOn)
                {
                    WriteToLog("GetSelectedRecords() Json Data to Activate Deactivate  :", HidePassword(JSONResults));
                }
            
                // Local tables are changed only when the API reports "Success", so a failed call
                // leaves the database unchanged.
                var postResult = putIsActiveDeactiveData(JSONResults);

                if (postResult == "Success")
                {
                    foreach (ClientUserList lstSelrarenClientUserList1 in lstSelrarenClientUserList)
                    {
                        // Each user is upserted into selrarenclientuserlist and has the usermaster
                        // flag set, one user at a time.
                        ActivateDeactivateUser(lstSelrarenClientUserList1, strConn);
                    }

                    lblMessage.ForeColor = System.Drawing.Color.Green;
                    lblMessage.Text = "User data updated successfully !";
                }
                else {
                    // A non-"Success" result is the empty string, so the log entry's message part
                    // is blank.
                    WriteToLog("Updation Failed!!!",postResult);
                }
                


            }


        }
        catch (Exception ex)
        {
            WriteToLog("GetSelectedRecords() Error Message : ", ex.Message + ", SQL Query : " + strQuery);

        }

    }

    /// <summary>
    /// Returns "Success" when the POST completes and the body is not null. Any exception, including
    /// a WebException for an error status code, is logged and yields an empty string. The response
    /// body itself is never checked.
    /// </summary>
    public string putIsActiveDeactiveData(Object JSONResults)
    {

        string response = string.Empty;
        string parsedContent = string.Empty;
        using (WebClient wc = new WebClient())
        {
            try
            {
                string baseAddress = ConfigurationSettings.AppSettings["SelrarenApiUrl"];
                string dpsAPIName = "ActivateDeactivateUser";
                // The setting is joined to the endpoint name without a separator, so the
                // configured base URL must already end with '/'.
                string Url = baseAddress + dpsAPIName;
                
                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() URL : ", Url.ToString());
                }
                wc.Headers["content-type"] = "application/json";
                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() Request JSON : ", HidePassword(JSONResults.ToString()));
                }
                // UploadString sends the JSON as the request body with the content type set above
                // and returns the response body as text.
                string result = wc.UploadString(Url, "post", JSONResults.ToString());
                if (isDebugModeOn)
                {
                    WriteToLog("putIsActiveDeactiveData() Result JSON : ", result.ToString());
                }

                if ((result != null))
                {
                    parsedContent = result.ToString();
                    response = "Success";
                }

                return response;
            }

            catch (Exception ex)
            {
                WriteToLog("putIsActiveDeactiveData() Error Message : ", ex.Message + ", Response : " + parsedContent);
            }
            return response;
        }
    }

    /// <summary>
    /// Returns the Name column of the first Settings row whose Id matches. It returns an empty
    /// string when there is no row, when Name is null or empty, or when the lookup throws.
    /// </summary>
    protected string GetSettingsData(string Id)
    {
        string settingName = string.Empty;
        try
        {
            DataSet settingsData = new DataSet();


            settingsData = cmGen.LoadfromDB(strConn, "Settings", "Where Id='" + EscapeSql(Id) + "'");


            if ((settingsData != null && settingsData.Tables[0].Rows.Count > 0) && (settingsData.Tables[0].Rows[0]["Name"] != null && !string.IsNullOrEmpty(settingsData.Tables[0].Rows[0]["Name"].ToString())))
            {
                settingName = settingsData.Tables[0].Rows[0]["Name"].ToString();
            }


            return settingName;
        }
        catch (Exception ex)
        {
            WriteToLog("GetSettingsData() Error Message : ", ex.Message + ", Where Id= : " + Id);
        }
        return settingName;
    }

    /// <summary>
    /// Clears the device ID of one active user, first through the API and then in the local client
    /// list.
    /// </summary>
    protected void btnClearDeviceId_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        DataTable dtTable = new DataTable();
        System.Web.UI.Control theButton = (System.Web.UI.Control)sender;
        // Acts only when the sender's ID is not "btnClearDeviceId"; the sender is then treated as
        // a control inside a grid row, and that row's controls are read.
        if (theButton.ID != "btnClearDeviceId")
        {
            GridViewRow row = (GridViewRow)theButton.NamingContainer;

            CheckBox chkIsActive = (CheckBox)row.FindControl("chkIsActive");
            Label lblExecutiveName = (Label)row.FindControl("lblExecutiveName");
            String Name = lblExecutiveName.Text.ToString();                
            if (chkIsActive != null)
            {
                // Unchecked rows are ignored, so only users marked active can have their device ID
                // cleared.
                if ((chkIsActive.Checked))
                {
                    ClientUserList SelrarenClientUserList = new ClientUserList();

                    strQuery = "select um.id,um.name,um.login,um.password,um.AreaID from usermaster um where name='" + EscapeSql(Name) + "'";
                    ds = cmGen.FillDictionary(strConn,strQuery);
                    if (ds!=null)
                    {
                        String keyClientID = "SelrarenClientID";
                        string strClientID = string.Empty;
                        strClientID = GetSettingsData(keyClientID);
                        if (!string.IsNullOrEmpty(strClientID))
                        {
                            dtTable = ds.Tables[0];
                            SelrarenClientUserList.UserID = Convert.ToInt32(dtTable.Rows[0]["id"].ToString());
                            SelrarenClientUserList.Name = Name;
                            SelrarenClientUserList.LoginID = dtTable.Rows[0]["login"].ToString();
                            SelrarenClientUserList.Password = dtTable.Rows[0]["password"].ToString();
                            SelrarenClientUserList.AreaID = Convert.ToInt32(dtTable.Rows[0]["AreaID"]);
                            SelrarenClientUserList.DeviceID = "";
                            SelrarenClientUserList.ClientID = strClientID;
                            SelrarenClientUserList.IsActive = Convert.ToByte(chkIsActive.Checked);
                            JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                            String JSONResults = json_serializer.Serialize(SelrarenClientUserList);
                            // The API response is parsed into Container; the local device ID is
                            // cleared only when data.erroeMsg is null.
                            var postResult = ClearDeciveIdFromONGO(JSONResults);
                            Container JSON_DATA = JsonConvert.DeserializeObject<Container>(postResult);
                            if (JSON_DATA != null)
                            {
                                if (JSON_DATA.data.erroeMsg == null)
                                {
                                    ClearDeviceIDFromClientDB(SelrarenClientUserList, strConn);
                                    lblMessage.ForeColor = System.Drawing.Color.Green;
                                    lblMessage.Text = "DeviceId cleared  successfuly";
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the log folder from the IMPORTPATH setting and caches it in ViewState. While it runs,
    /// isLoadingLogPath is set, so the WriteToLog call in the catch block does not recurse into
    /// this method.
    /// </summary>
    public void ExportDataFromSettings()
    {
        OdbcConnection myODBCConnection;

        string strMstCon = "";

        strMstCon = ConfigurationSettings.AppSettings["ConnectionString"];

        myODBCConnection = new OdbcConnection(strMstCon);

        try
        {
            isLoadingLogPath = true;
            myODBCConnection.Open();

            OdbcCommand myODBCCommand = new OdbcCommand("select name from settings where id='REPORTPATH'", myODBCConnection);
            // Reads the REPORTPATH setting; the value is not stored.
            myODBCCommand.ExecuteScalar().ToString();

            myODBCCommand = new OdbcCommand("select name from settings where id='IMPORTPATH'", myODBCConnection);
            // If the IMPORTPATH row is missing, ExecuteScalar returns null and ToString throws a
            // NullReferenceException. The catch handles only OdbcException, so that error leaves
            // this method, although the finally block still runs.
            logFilePath = myODBCCommand.ExecuteScalar().ToString();
            // For example, an import path of D:\Data becomes D:\Data\Log\ and the daily log file
            // is created there.
            logFilePath += "\\Log\\";
            this.ViewState["logFilePath"] = logFilePath.ToString();
        }
        catch (OdbcException myTypeException)
        {
            WriteToLog("Export Class, Export Constructor", myTypeException.ToString());
        }
        finally
        {
            isLoadingLogPath = false;
            if (myODBCConnection.State == ConnectionState.Open)
            {

                myODBCConnection.Close();

            }
        }

    }

    /// <summary>
    /// Appends a blank line, a dashed separator, the current time and "FunctionName ### message" to
    /// a daily log file. Any exception while writing is swallowed, so logging never breaks the
    /// caller.
    /// </summary>
    public void WriteToLog(string FunctionName, string message)
    {
        // One file per day, named with a fixed prefix and the eight-digit yyyyMMdd date.
        logFile = "log_SelrarenBranh_ReportsAndMail_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";

        if (this.ViewState["logFilePath"] != null)
        {
            logFilePath = this.ViewState["logFilePath"].ToString();
        }
        else if (!isLoadingLogPath)
        {
            ExportDataFromSettings();
        }


        // CreateDirectory does nothing when the folder already exists, so it is safe to call
        // before each write.
        System.IO.Directory.CreateDirectory(logFilePath);
        try
        {
            // The file is created empty first, and the StreamWriter then opens it in append mode.
            if (!(File.Exists(logFilePath + logFile)))
            {
                FileStream fstream = System.IO.File.Create(logFilePath + logFile);
                fstream.Close();
            }
            TextWriter tw = new StreamWriter(logFilePath + logFile, true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(System.DateTime.Now);
            tw.WriteLine(FunctionName + " ### " + message);
            tw.Close();
        }
        catch (Exception ex)
        {
            string strMsg = ex.Message;
        }
    }

    /// <summary>
    /// Sends the user JSON with a PUT to the ClearDeviceID endpoint and returns the raw response
    /// body. On any exception it logs the error and returns an empty string.
    /// </summary>
    public string ClearDeciveIdFromONGO(Object JSONResults)
    {
        string strResult = string.Empty;
        try
        {

            string baseAddress = ConfigurationSettings.AppSettings["SelrarenApiUrl"];
            string dpsAPIName = "ClearDeviceID";

            string url = baseAddress + dpsAPIName;
            if (isDebugModeOn)
            {
                WriteToLog("ClearDeciveIdFromONGO() baseAddress URL  : ", url);
            }

            HttpWebRequest httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
            httpWebRequest.Accept = "application/json";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";

            var parsedContentJson = JSONResults.ToString();
            if (isDebugModeOn)
            {
                WriteToLog("ClearDeciveIdFromONGO() parsedContent  Request PUT JSON  : ", HidePassword(parsedContentJson));
            }

            // ASCII encoding turns any non-ASCII character in names or passwords into '?' in the
            // request body.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] bytes = encoding.GetBytes(parsedContentJson);

            Stream newStream = httpWebRequest.GetRequestStream();
            newStream.Write(bytes, 0, bytes.Length);
            newStream.Close();

            WebResponse response = httpWebRequest.GetResponse();
            Stream stream1 = response.GetResponseStream();
            StreamReader sr = new StreamReader(stream1);
            string content = sr.ReadToEnd();
            strResult = content.ToString();
            if (isDebugModeOn)
            {
                WriteToLog("ClearDeciveIdFromONGO() parsedContent  Response JSON  : ", strResult);
            }
            return content.ToString();
        }
        catch (Exception ex)
        {
            WriteToLog("ClearDeciveIdFromONGO() Error Message : ", ex.Message + ", Response : " + strResult);
        }
        return strResult;
    }

    /// <summary>
    /// Blanks DeviceID and stamps LastEditDate on the client-list row that matches the client, user
    /// and login. It runs only when DeviceID is empty and ClientID is set; the UserID check always
    /// passes, because an int never converts to an empty string.
    /// </summary>
    public void ClearDeviceIDFromClientDB(ClientUserList clientUserList, string strConnectionString)
    {
        string strInserClientQuery = string.Empty;

        try
        {
            if (string.IsNullOrEmpty(clientUserList.DeviceID) && !string.IsNullOrEmpty(clientUserList.ClientID) && !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
            {
                strInserClientQuery = string.Empty;
                DateTime dt = System.Convert.ToDateTime(System.DateTime.Now);
                string dtStr = dt.ToString("yyyy-MM-dd HH:mm:ss");
                strInserClientQuery = "update   selrarenclientuserlist   set  [DeviceID] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                // Placeholder order follows the arguments, not the text order: {0} the empty
                // device ID, {1} the client, {2} the user, {3} the login and {4} the timestamp.
                strInserClientQuery = string.Format(strInserClientQuery, "", EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID), dtStr);
               
                cmGen.ExecuteSQLQuery(strConnectionString, strInserClientQuery);
            }

        }
        catch (Exception ex)
        {
            WriteToLog("ClearDeviceIDFromClientDB() Error Message : ", ex.Message + ", SQL Query : " + strInserClientQuery);
        }
    }

    /// <summary>
    /// Inserts the client-list row if it is missing or updates its IsActive flag if it exists, then
    /// sets the same flag on usermaster so both tables agree. Errors are logged with the password
    /// masked.
    /// </summary>
    public void ActivateDeactivateUser(ClientUserList clientUserList, string strConnectionString)
    {
        string strInserClientQuery = string.Empty;
        try
        {
            var TotalCount = "";
            if (!string.IsNullOrEmpty(clientUserList.ClientID) && !string.IsNullOrEmpty(Convert.ToString(clientUserList.UserID)))
            {
                strInserClientQuery = string.Empty;
                strInserClientQuery = "select 1 from " + " selrarenclientuserlist" + " where ClientID='{0}' and userid='{1}' and LoginID='{2}'";
                strInserClientQuery = string.Format(strInserClientQuery, EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID));
                // An empty scalar result means no matching row, so the insert branch runs. Any
                // non-empty result means the row exists, so only IsActive and LastEditDate change.
                TotalCount = cmGen.ReturnScaler(strConnectionString, strInserClientQuery);
                if (string.IsNullOrEmpty(TotalCount))
                {
                    strInserClientQuery = string.Empty;
                    
                    DateTime currunetdt = System.Convert.ToDateTime(System.DateTime.Now);
                    string currunetdtStr = currunetdt.ToString("yyyy-MM-dd HH:mm:ss");
                   
                    strInserClientQuery = "Insert into selrarenclientuserlist(UserID,Name,LoginID,Password,DeviceID,ClientID,AreaID,IsActive,InsertedDate)Values({0},'{1}','{2}','{3}','{4}','{5}',{6},'{7}','{8}')";
                    strInserClientQuery = string.Format(strInserClientQuery, clientUserList.UserID, EscapeSql(clientUserList.Name), EscapeSql(clientUserList.LoginID), EscapeSql(clientUserList.Password), EscapeSql(clientUserList.DeviceID), EscapeSql(clientUserList.ClientID), clientUserList.AreaID, clientUserList.IsActive, currunetdtStr);
                   
                    cmGen.ExecuteSQLQuery(strConnectionString, strInserClientQuery);
                }
                else
                {
                    DateTime dt = System.Convert.ToDateTime(System.DateTime.Now);
                    string dtStr = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    strInserClientQuery = string.Empty;
                    strInserClientQuery = "update  selrarenclientuserlist set  [IsActive] ='{0}',[LastEditDate]='{4}' where  ClientID='{1}' and userid='{2}' and LoginID='{3}'";
                    strInserClientQuery = string.Format(strInserClientQuery, clientUserList.IsActive, EscapeSql(clientUserList.ClientID), clientUserList.UserID, EscapeSql(clientUserList.LoginID), dtStr);
                    
                    cmGen.ExecuteSQLQuery(strConnectionString, strInserClientQuery);
                }
                
                DateTime useredt = System.Convert.ToDateTime(System.DateTime.Now);
                string useredtStr = useredt.ToString("yyyy-MM-dd HH:mm:ss");
                strInserClientQuery = string.Empty;
                strInserClientQuery = "update  usermaster set  [IsActive] ={0},[LASTEDITDATE]='{3}' where  Id={1} and Login='{2}'";
                // IsActive is a byte and formats as 0 or 1. For example, user 42 with login jdoe
                // becomes "update usermaster set [IsActive] =1,... where Id=42 and Login='jdoe'".
                strInserClientQuery = string.Format(strInserClientQuery, clientUserList.IsActive, clientUserList.UserID, EscapeSql(clientUserList.LoginID), useredtStr);
                
                cmGen.ExecuteSQLQuery(strConnectionString, strInserClientQuery);
            }

        }
        catch (Exception ex)
        {
            string loggedQuery = strInserClientQuery;
            if (clientUserList != null && !string.IsNullOrEmpty(clientUserList.Password))
            {
                // The password was escaped when it went into the SQL, so its escaped form is what
                // gets replaced with asterisks in the logged query.
                loggedQuery = loggedQuery.Replace(EscapeSql(clientUserList.Password), "********");
            }
            WriteToLog("ActivateDeactivateUser() Error Message : ", ex.Message + ", SQL Query : " + loggedQuery);
        }
    }
    #region Pager Code Begins

    


    /// <summary>
    /// Saves the checkbox edits of the page being left before rebinding, because rebinding from
    /// Session["ds"] resets the checkboxes to the cached values.
    /// </summary>
    protected void dgAllExecutives_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        StoreGridDataOnPageIndex();


        dgAllExecutives.PageIndex = e.NewPageIndex;


        DataSet ds = new DataSet();
        if (Session["ds"] != null)
        {
            ds = (DataSet)Session["ds"];

            dgAllExecutives.DataSource = ds;
            dgAllExecutives.DataBind();
        }
    }

    #endregion Pager Code Ends

    protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Index 0 is the status placeholder and -1 means nothing is selected; both set a message and
    /// return false.
    /// </summary>
    private bool Validation()
    {

        bool blnValid = true;

        if (ddlStatus.SelectedIndex < 1)
        {
            lblMessage.Text = "Please select status.";
            return false;
        }

        return blnValid;
    }

    protected void btnStatus_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Compares each visible row's checkbox with the cached result set and appends the rows whose
    /// value differs to Session["GridPageData"]. The table is created with ID, Name and IsActive
    /// columns when the session holds none.
    /// </summary>
    public void StoreGridDataOnPageIndex()
    {
        DataTable gridData = new DataTable();

        if (Session["GridPageData"] != null)
        {
            gridData = Session["GridPageData"] as DataTable;
        }
        else
        {
            gridData.Columns.Add("ID", typeof(string));
            gridData.Columns.Add("Name", typeof(string));
            gridData.Columns.Add("IsActive", typeof(bool));
        }

        DataSet ds = (DataSet)Session["ds"];
        CheckBox chkIsActive;
        Label lblExecutiveName;
        HiddenField hdfid;
        foreach (GridViewRow row in dgAllExecutives.Rows)
        {
            chkIsActive = (CheckBox)row.FindControl("chkIsActive");
            lblExecutiveName = (Label)row.FindControl("lblExecutiveName");
            hdfid = (HiddenField)row.FindControl("hdfid");

            // bool.ToString gives "True" or "False"; for example, a checked row with ID 17 builds
            // the filter "ID = '17' and IsActive = 'True'". No match means the checkbox was
            // changed.
            DataRow[] rowcheckFalse = ds.Tables[0].Select("ID = '" + EscapeSql(hdfid.Value) + "' and IsActive = '" + chkIsActive.Checked + "'");
            DataRow[] rowRemove = ds.Tables[0].Select("ID = '" + EscapeSql(hdfid.Value) + "'");

            var countRows = rowcheckFalse.Count();
            if (countRows == 0)
            {
                // Records the row's ID, name and current checkbox state for the next save.
                gridData.Rows.Add(hdfid.Value, lblExecutiveName.Text, chkIsActive.Checked);

                int Oldds = ds.Tables[0].Rows.IndexOf(rowRemove[0]);
                // Column 2 is IsActive in every grid query; this cached value is set to false, and
                // AcceptChanges commits the edit.
                ds.Tables[0].Rows[Oldds][2] = false;
                ds.AcceptChanges();
            }
        }

        // Both tables go back into session, so later pages and GetSelectedRecords see the
        // accumulated edits.
        Session["GridPageData"] = gridData;
        Session["ds"] = ds;
    }

    #region Nested type: ClientUserList
    /// <summary>
    /// Holds one user as sent to the API. The property names become the JSON keys, and IsActive is
    /// sent as 0 or 1.
    /// </summary>
    public class ClientUserList
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string LoginID { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string ClientID { get; set; }
        public int AreaID { get; set; }
        public byte IsActive { get; set; }
    }
    #endregion

    /// <summary>
    /// Top-level shape of the ClearDeviceID response, with the result nested under a "data" key.
    /// </summary>
    public class Container
    {
        public Data data { get; set; }
    }

    /// <summary>
    /// Fields read from the response's data object; Newtonsoft matches names regardless of case, so
    /// erroeMsg must otherwise match the response's key spelling.
    /// </summary>
    public class Data
    {
        public string strMsg { get; set; }
        public string erroeMsg { get; set; }
        public string statusCode { get; set; }

    }
}
