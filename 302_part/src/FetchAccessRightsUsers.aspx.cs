/*
 * Copies one user's control access rights onto another user, or onto every user of a user type,
 * from a popup window. On first load the page reads the target user, its user group and optional
 * group-mode values from the query string. It picks a candidate list depending on whether that
 * group matches UserType id 2, and fills ddlUser with it. On update it reads the rights of the
 * user chosen in ddlUser, limited by IsMVP to controls with selected=1 or with selected null/0.
 * Inside one transaction it then deletes and reinserts rows for the target. Finally it writes
 * script that may refresh the opener and then closes the window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;


public partial class FetchAccessRightsUsers : System.Web.UI.Page
{
    #region Calling Declaration

    /// <summary>
    /// Runs every scalar and data-set query on this page; each call takes the connection string and
    /// the SQL text.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    
    /// <summary>
    /// A new page instance is created for each request, so these fields start empty on every
    /// postback and each handler refills them from the query string.
    /// </summary>
    string strSelectedUserId = string.Empty;
    string strSelectedUserType = string.Empty;
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strUserTypeId = string.Empty;
    /// <summary>
    /// IsMVP chooses which controls are copied: those with selected=1, or those with selected null
    /// or 0. IsApplyToGroup switches the copy to every member of strUserTypeId.
    /// </summary>
    bool IsMVP;
    bool IsApplyToGroup;
    #endregion

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #region pageload
    /// <summary>
    /// This is the first function that is called to load all the stuff for the page 
    /// such as Connection Object/Session Variables.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // Used only in the branch that calls fnGetUserChildren, as that function's argument.
        strLoginId = (string)(Session["LoginId"]);

        // The candidate list is built once; on postback the dropdown keeps its items and selection
        // through view state.
        if (!Page.IsPostBack)
        {
            // UserId and Type must be present, because calling ToString on a missing query-string
            // value throws.
            strSelectedUserId = Request.QueryString["UserId"].ToString();
            strSelectedUserType = Request.QueryString["Type"].ToString();
            // Group mode needs both keys present; otherwise IsApplyToGroup stays false.
            // Convert.ToBoolean accepts only text such as "true" or "false" and throws
            // FormatException on other text.
            if (!string.IsNullOrEmpty(Request.QueryString["IsApplyToGroup"]) && !string.IsNullOrEmpty(Request.QueryString["UserTypeId"]))
            {
                strUserTypeId = Request.QueryString["UserTypeId"].ToString();
                IsApplyToGroup = Convert.ToBoolean(Request.QueryString["IsApplyToGroup"].ToString());
            }
            
            //Check whether user belongs to SuperAdmin.
            strQuery = "select count(id) from UserType where UserGroup='" + EscapeSql(strSelectedUserType) + "' and id =2";
            // A count of "0" means the target's group is not the one with UserType id 2; any other
            // result takes the else branch.
            string strFromSuperAdmin = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strFromSuperAdmin == "0")
            {
                // In group mode both branches list every user of the chosen type, with nobody
                // excluded.
                if (IsApplyToGroup)
                {
                    strQuery = "select Id,Name from usermaster where type in(select id from UserType where Id='" + EscapeSql(strUserTypeId) + "') order by Name";
                }
                else
                {
                    // Lists the other users of the target's group, excluding the target itself.
                    strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSql(strSelectedUserType) + "') and id<> '" + EscapeSql(strSelectedUserId) + "' order by Name";
                }
            }
            else
            {
                if (IsApplyToGroup)
                {
                    strQuery = "select Id,Name from usermaster where type in(select id from UserType where Id='" + EscapeSql(strUserTypeId) + "') order by Name";
                }
                else
                {
                    // Union of the logged-in user's children from fnGetUserChildren and the users
                    // in the target's group, excluding type 2. Both halves drop the target. UNION
                    // removes users found by both halves.
                    strQuery = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "') where id<>'" + EscapeSql(strSelectedUserId) + "') union select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSql(strSelectedUserType) + "' and id <> 2) and id<>'" + EscapeSql(strSelectedUserId) + "' order by Name";
                }
            }
            DataSet dtSet = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // When no rows come back, the dropdown is not bound and keeps whatever the markup
            // gives it.
            if (dtSet.Tables.Count > 0 && dtSet.Tables[0].Rows.Count > 0)
            {
                ddlUser.Items.Clear();
                ddlUser.DataSource = dtSet;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();
                // Index 0 is a placeholder; btnUpdate_Click does nothing to the data while it is
                // selected.
                ddlUser.Items.Insert(0, "Select User");
                ddlUser.SelectedIndex = 0;

            }
        }
    }
    #endregion

    /// <summary>
    /// Copies the rights of the user chosen in ddlUser to the target, or to every user of
    /// strUserTypeId in group mode. It replaces the target's existing rows rather than merging with
    /// them.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        OdbcCommand objCommand = new OdbcCommand();
        OdbcTransaction objTransaction = null;
        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strTouserId = string.Empty;
        string strControlId = string.Empty;
        string strIsFavoriteMenu = string.Empty;
        int intcount = 0;
        try
        {
            // Re-read here because values set during the first load are gone on this postback.
            strSelectedUserId = Request.QueryString["UserId"].ToString();
            // A missing IsMVP converts to false, so only controls with selected null or 0 are
            // copied.
            IsMVP = Convert.ToBoolean(Request.QueryString["IsMVP"]);
            if (!string.IsNullOrEmpty(Request.QueryString["IsApplyToGroup"]) && !string.IsNullOrEmpty(Request.QueryString["UserTypeId"]))
            {
                strUserTypeId = Request.QueryString["UserTypeId"].ToString();
                IsApplyToGroup = Convert.ToBoolean(Request.QueryString["IsApplyToGroup"].ToString());
            }
          
            
            // With the placeholder selected the try block does nothing, but the finally block
            // still closes the window.
            if (ddlUser.SelectedIndex > 0)
            {
                strTouserId = ddlUser.SelectedValue.ToString();

                if (!IsMVP)
                {
                    // The rows read here are the source rows; DISTINCT drops exact duplicate rows
                    // before they are copied.
                    strQuery = "select distinct * from controlaccessrights where userid='" + EscapeSql(strTouserId) + "' and controlid in (select Id from controlmaster where isnull(selected,0)=0)";
                }
                else
                {
                    strQuery = "select distinct * from controlaccessrights where userid='" + EscapeSql(strTouserId) + "' and controlid in (select Id from controlmaster where selected=1)";
                }
                // These reads use genClass, not the transaction connection opened below.
                DataSet dsFromuser = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                
                strQuery = "select count(*) from controlaccessrights where userid='" + EscapeSql(strSelectedUserId) + "'";
                // Used only in the single-user branch, to skip the delete when the target has no
                // rows.
                intcount = Convert.ToInt32(genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));
                
                // Open a connection
                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }
                myConnection.Open();
                //Create a Transaction
                objTransaction = myConnection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                objCommand.Connection = myConnection;
                objCommand.Transaction = objTransaction;

                if (IsApplyToGroup)
                {
                    //Getting user's of the particular group.
                    strQuery = string.Empty;
                    // The member list is read through genClass, outside the transaction.
                    strQuery = "Select Id from usermaster where type='" + EscapeSql(strUserTypeId) + "'";
                    DataSet dsUserList = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                    string sUserId = string.Empty;
                    if (dsUserList.Tables.Count > 0 && dsUserList.Tables[0].Rows.Count > 0)
                    {
                        // For each member, all rows are deleted and then the source rows are
                        // inserted, so each member ends up with exactly the source's set.
                        for (int iGroup = 0; iGroup <= dsUserList.Tables[0].Rows.Count - 1; iGroup++)
                        {
                            sUserId = dsUserList.Tables[0].Rows[iGroup]["Id"].ToString();
                            //Delete the user's access rights (a user with none loses nothing).
                            strQuery = string.Empty;
                            strQuery = "delete from controlaccessrights where userid=?";
                            objCommand.CommandText = strQuery;
                            objCommand.Parameters.Clear();
                            objCommand.Parameters.AddWithValue("@UserId", sUserId);
                            // A CommandTimeout of 0 sets no time limit on the command.
                            objCommand.CommandTimeout = 0;
                            objCommand.ExecuteNonQuery();

                            // Relies on dsFromuser having a first table; when it has zero rows,
                            // each member is only cleared.
                            for (int iLoop = 0; iLoop < dsFromuser.Tables[0].Rows.Count; iLoop++)
                            {
                                strControlId = dsFromuser.Tables[0].Rows[iLoop]["ControlId"].ToString();
                                strIsFavoriteMenu = dsFromuser.Tables[0].Rows[iLoop]["IsFavoriteMenu"].ToString();
                                strQuery = string.Empty;
                                strQuery = "Insert into controlaccessrights(ControlId,UserId,IsFavoriteMenu)values(?,?,?)";
                                objCommand.CommandText = strQuery;
                                objCommand.Parameters.Clear();
                                objCommand.Parameters.AddWithValue("@ControlId", strControlId);
                                objCommand.Parameters.AddWithValue("@UserId", sUserId);
                                objCommand.Parameters.AddWithValue("@IsFavoriteMenu", strIsFavoriteMenu);
                                objCommand.CommandTimeout = 0;
                                objCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
                else
                {
                    // When the count was 0 there is nothing to delete, so only the inserts run.
                    if (intcount > 0)
                    {
                        strQuery = "delete from controlaccessrights where userid=?";
                        objCommand.CommandText = strQuery;
                        objCommand.Parameters.Clear();
                        objCommand.Parameters.AddWithValue("@UserId", strSelectedUserId);
                        objCommand.CommandTimeout = 0;
                        objCommand.ExecuteNonQuery();
                    }
                    for (int iLoop = 0; iLoop < dsFromuser.Tables[0].Rows.Count; iLoop++)
                    {
                        strControlId = dsFromuser.Tables[0].Rows[iLoop]["ControlId"].ToString();
                        strIsFavoriteMenu = dsFromuser.Tables[0].Rows[iLoop]["IsFavoriteMenu"].ToString();
                        strQuery = "Insert into controlaccessrights(ControlId,UserId,IsFavoriteMenu)values(?,?,?)";
                        objCommand.CommandText = strQuery;
                        objCommand.Parameters.Clear();
                        objCommand.Parameters.AddWithValue("@ControlId", strControlId);
                        objCommand.Parameters.AddWithValue("@UserId", strSelectedUserId);
                        objCommand.Parameters.AddWithValue("@IsFavoriteMenu", strIsFavoriteMenu);
                        objCommand.CommandTimeout = 0;
                        objCommand.ExecuteNonQuery();
                    }
                }
                //Commit the transaction and close the DB Connection
                objTransaction.Commit();
            }
        }
        catch (Exception ex)
        {
            // Undoes any deletes or inserts already made; the error is logged using the inner
            // exception's message when there is one, and nothing is shown on the page.
            if (objTransaction != null)
            {
                objTransaction.Rollback();
            }
            export.WriteToLog("FetchAccessRightsUsers page, btnUpdate_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        finally
        {
            // Runs on success, on failure and when no source user was picked, so the popup always
            // closes.
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
            if (!IsApplyToGroup)
            {
                // Clicks btnGo on the opener page so it reloads; in group mode the opener is not
                // refreshed.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
            }
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
    /// <summary>
    /// Closes the popup without changing anything.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
}
