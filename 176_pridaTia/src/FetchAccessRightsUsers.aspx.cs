/*
 * Lets an administrator copy one user's control access rights onto another user, or onto every
 * user of a user type, from a pop-up page. Page_Load first checks that the logged-in user holds a
 * right on this page's CONTROLMASTER entry. On first load it then fills ddlUser with candidate
 * source users, chosen by the group given in the query string. btnUpdate_Click reads the chosen
 * source user's CONTROLACCESSRIGHTS rows, then deletes and reinserts rights for the target user,
 * or for each user of the type, inside one transaction. In single-user mode it then clicks btnGo
 * on the opener window, and the cancel button closes the pop-up.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace pridaTia
{
    public partial class FetchAccessRightsUsers : System.Web.UI.Page
    {
        /// <summary>
        /// Logger used by the outer catch of btnUpdate_Click; exp below is a second Export instance
        /// used for the other log calls.
        /// </summary>
        Export export = new Export();
        /// <summary>
        /// Target user id, read from the UserId query string on the first load and again on save,
        /// because a new page instance does not keep field values between requests.
        /// </summary>
        private string strSelectedUserId = string.Empty;
        private string strSelectedUserType = string.Empty;

        string strQuery = string.Empty;
        string strLoginId = string.Empty;
        /// <summary>
        /// Set only when both IsApplyToGroup and UserTypeId are present in the query string; in
        /// group mode it selects the usermaster rows whose type equals it.
        /// </summary>
        string strUserTypeId = string.Empty;
        /// <summary>
        /// Read from the IsMVP query string; Convert.ToBoolean gives false when the key is missing,
        /// which selects the controls whose selected flag is null or 0.
        /// </summary>
        private bool IsMVP;
        private bool IsApplyToGroup;
        Export exp = new Export();
        /// <summary>
        /// A missing IsOktaLogin setting converts to false, so a failed access check then falls
        /// back to DynamicLogin.html.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        OdbcConnection conUrl;
        OdbcCommand cmdUrl, cm;
        /// <summary>
        /// Set by Page_Load when the access check redirects; Page_Load runs before postback event
        /// handlers in the same request, so btnUpdate_Click can use it to skip saving.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            string strUrl, url;
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath with every slash removed is compared with CONTROLMASTER.Url; for
                // example /FetchAccessRightsUsers.aspx becomes FetchAccessRightsUsers.aspx.
                strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the Session LoginId holds a CONTROLACCESSRIGHTS entry
                // for the first CONTROLMASTER row matching this page's Url. ODBC parameters are
                // positional, so UserId must be added before Url.
                url = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(url, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is refused only when the page is registered in CONTROLMASTER but the user
                // has no right to it; a page with no CONTROLMASTER row is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false does not end the request, so CompleteRequest skips the
                    // rest of the pipeline and the return skips the list loading below.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("FetchAccessRightsUsers.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure of the access check, such as a missing session value or a database
                // error, sends the user to the login page chosen by IsOktaLogin.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("FetchAccessRightsUsers.aspx.cs :Page Load ", ex.ToString());
            }

            // Runs whenever the access check passed or threw. On the first load UserId and Type
            // must be in the query string, since ToString on a missing key throws.
            strLoginId = (string)Session["LoginId"];
            string strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            if (!this.Page.IsPostBack)
            {
                strSelectedUserId = Request.QueryString["UserId"].ToString();
                strSelectedUserType = Request.QueryString["Type"].ToString();
                // Group mode is turned on only when both keys are non-empty; otherwise
                // IsApplyToGroup stays false and strUserTypeId stays empty.
                if (!string.IsNullOrEmpty(Request.QueryString["IsApplyToGroup"]) && !string.IsNullOrEmpty(Request.QueryString["UserTypeId"]))
                {
                    strUserTypeId = Request.QueryString["UserTypeId"].ToString();
                    IsApplyToGroup = Convert.ToBoolean(Request.QueryString["IsApplyToGroup"].ToString());
                }
                // Counts UserType rows with id 2 in the selected group, so IsNegConAdmin is "0"
                // when the group has no type 2 and non-zero otherwise; that picks between the two
                // branches below.
                strQuery = "SELECT COUNT(id) FROM UserType WHERE UserGroup = ? AND id = 2";
                OdbcConnection myConnection;
                OdbcCommand myCommand;

                myConnection = new OdbcConnection(strConnectionString);
                myCommand = new OdbcCommand(strQuery, myConnection);
                myCommand.Parameters.Add(new OdbcParameter("UserGroup", OdbcType.VarChar)).Value = strSelectedUserType;
                myConnection.Open();
                string IsNegConAdmin = myCommand.ExecuteScalar().ToString();
                string strTypeId = "select id from UserType where UserName = ?";
                OdbcCommand myTypeCommand = new OdbcCommand(strTypeId, myConnection);
                myTypeCommand.Parameters.AddWithValue("?", strSelectedUserType);
                // Without type 2 in the group, the list holds every user whose type belongs to the
                // group. The target user is left out unless the rights are being applied to a
                // whole group.
                if (IsNegConAdmin == "0")
                {
                    if (IsApplyToGroup)
                    {
                        strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup = ?) order by Name";
                        myConnection = new OdbcConnection(strConnectionString);
                        myCommand = new OdbcCommand(strQuery, myConnection);
                        myCommand.Parameters.AddWithValue("?", strSelectedUserType);
                    }
                    else
                    {
                        strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup = ?) and id<> ? order by Name";
                        myConnection = new OdbcConnection(strConnectionString);
                        myCommand = new OdbcCommand(strQuery, myConnection);
                        myCommand.Parameters.AddWithValue("?", strSelectedUserType);
                        myCommand.Parameters.AddWithValue("?", strSelectedUserId);
                    }

                }
                else
                {
                    if (IsApplyToGroup)
                    {
                        strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup=?) order by Name";
                        myConnection = new OdbcConnection(strConnectionString);
                        myCommand = new OdbcCommand(strQuery, myConnection);
                        myCommand.Parameters.AddWithValue("?", strSelectedUserType);

                    }
                    else
                    {
                        // Unions the users from fnGetUserChildren for the logged-in user, except
                        // the target, with the group's users whose type is not 2, also except the
                        // target. The four positional parameters must be added as LoginId, target
                        // id, group, target id.
                        strQuery = "select Id,Name from usermaster where id  in (select usercode from fnGetUserChildren (?) where id<> ?) union select Id,Name from usermaster where type in(select id from UserType where UserGroup= ? and id <> 2) and id<> ? order by Name";
                        myConnection = new OdbcConnection(strConnectionString);
                        myCommand = new OdbcCommand(strQuery, myConnection);
                        myCommand.Parameters.Add(new OdbcParameter("LoginId", OdbcType.VarChar)).Value = strLoginId;
                        myCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strSelectedUserId;
                        myCommand.Parameters.Add(new OdbcParameter("UserGroup", OdbcType.VarChar)).Value = strSelectedUserType;
                        myCommand.Parameters.Add(new OdbcParameter("selectedId", OdbcType.VarChar)).Value = strSelectedUserId;
                    }

                }
                // Each branch above gave the command a new, unopened connection, so this opens it
                // before the adapter fills.
                if (myConnection.State != ConnectionState.Open)
                {
                    myConnection.Open();
                }
                OdbcDataAdapter myAdapter = new OdbcDataAdapter(myCommand);
                DataSet myDataSet = new DataSet();
                myAdapter.Fill(myDataSet);
                // The list is bound only when the query returns at least one row; otherwise
                // ddlUser is left as it was.
                if (myDataSet.Tables.Count > 0)
                {
                    if (myDataSet.Tables[0].Rows.Count > 0)
                    {
                        ddlUser.Items.Clear();
                        ddlUser.DataSource = myDataSet;
                        ddlUser.DataTextField = "Name";
                        ddlUser.DataValueField = "Id";
                        ddlUser.DataBind();
                        // The placeholder sits at index 0 after binding, which is why
                        // btnUpdate_Click treats SelectedIndex 0 as no source user chosen.
                        ddlUser.Items.Insert(0, "Select User");
                        ddlUser.SelectedIndex = 0;
                    }
                }
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcCommand myCommand;
            OdbcTransaction myTransaction = null;
            OdbcConnection myConnection = new OdbcConnection();
            myConnection.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string strUserId = string.Empty, strControlId = string.Empty, strIsFavoriteMenu = string.Empty;

            int iCountRows = 0;
            try
            {
                strSelectedUserId = Request.QueryString["UserId"].ToString();
                IsMVP = Convert.ToBoolean(Request.QueryString["IsMVP"]);
                if (!string.IsNullOrEmpty(Request.QueryString["IsApplyToGroup"]) && !string.IsNullOrEmpty(Request.QueryString["UserTypeId"]))
                {
                    strUserTypeId = Request.QueryString["UserTypeId"].ToString();
                    IsApplyToGroup = Convert.ToBoolean(Request.QueryString["IsApplyToGroup"].ToString());
                }

                // Nothing is saved and no message is set while the placeholder is selected, though
                // the finally block still runs.
                if (ddlUser.SelectedIndex > 0)
                {
                    strUserId = ddlUser.SelectedValue.ToString();

                    // Only the source user's rights on controls matching the MVP flag are copied:
                    // selected = 1 for MVP, selected null or 0 otherwise.
                    if (!IsMVP)
                    {
                        strQuery = "select distinct * from controlaccessrights where userid= ? and controlid in (select Id from controlmaster where isnull(selected,0)=0)";
                    }
                    else
                    {
                        strQuery = "select distinct * from controlaccessrights where userid= ? and controlid in (select Id from controlmaster where selected=1)";
                    }
                    myCommand = new OdbcCommand(strQuery, myConnection);
                    myCommand.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = strUserId;
                    myConnection.Open();
                    OdbcDataAdapter myAdopter = new OdbcDataAdapter(myCommand);
                    DataSet myDataSet = new DataSet();
                    // The source rows are held in memory before any delete, so the copy still
                    // works when the source user is also one of the users whose rights are deleted
                    // below.
                    myAdopter.Fill(myDataSet);

                    // iCountRows is the target user's current number of rights and decides below
                    // whether the single-user delete is issued.
                    strQuery = "select count(*) from controlaccessrights where userid = ?";
                    myCommand = new OdbcCommand(strQuery, myConnection);
                    myCommand.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = strSelectedUserId;
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    iCountRows = Convert.ToInt32(myCommand.ExecuteScalar());
                    if (myConnection.State == ConnectionState.Open)
                    {
                        myConnection.Close();
                    }
                    // The transaction starts on a freshly reopened connection, and myCommand is
                    // attached to it so each delete and insert below commits or rolls back
                    // together.
                    myConnection.Open();
                    myTransaction = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    myCommand.Connection = myConnection;
                    myCommand.Transaction = myTransaction;

                    if (IsApplyToGroup)
                    {

                        strQuery = string.Empty;
                        // In group mode each usermaster row whose type equals UserTypeId is a
                        // target. The query is given the transaction because an OdbcCommand on a
                        // connection with a pending transaction must be enlisted in it.
                        strQuery = "SELECT Id FROM usermaster WHERE type = ?";
                        OdbcDataAdapter oAdapt;
                        DataSet oDs = new DataSet();
                        using (OdbcCommand OCmd = new OdbcCommand(strQuery, myConnection))
                        {
                            OCmd.Parameters.Add(new OdbcParameter("type", OdbcType.VarChar)).Value = strUserTypeId;
                            if (myConnection.State == ConnectionState.Closed)
                            {
                                myConnection.Open();
                            }
                            OCmd.Transaction = myTransaction;
                            using (oAdapt = new OdbcDataAdapter(OCmd))
                            {
                                oAdapt.Fill(oDs);
                            }
                        }

                        string strUser = string.Empty;
                        if (oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            for (int j = 0; j <= oDs.Tables[0].Rows.Count - 1; j++)
                            {
                                strUser = oDs.Tables[0].Rows[j]["Id"].ToString();

                                // Each target loses all of its rights, across every control,
                                // before the source user's filtered rights are inserted. Rights on
                                // controls outside the MVP filter are therefore not kept.
                                strQuery = "DELETE FROM controlaccessrights WHERE userid = ?";
                                myCommand.CommandText = strQuery;
                                myCommand.CommandTimeout = 0;
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUser;
                                myCommand.ExecuteNonQuery();

                                for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                                {
                                    strControlId = myDataSet.Tables[0].Rows[i]["ControlId"].ToString();
                                    strIsFavoriteMenu = myDataSet.Tables[0].Rows[i]["IsFavoriteMenu"].ToString();

                                    strQuery = string.Empty;
                                    strQuery = "INSERT INTO controlaccessrights (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?)";
                                    myCommand.CommandText = strQuery;
                                    myCommand.CommandTimeout = 0;
                                    myCommand.Parameters.Clear();
                                    myCommand.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = strControlId;
                                    myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUser;
                                    // Here the raw IsFavoriteMenu text is passed to the Bit
                                    // parameter, while the single-user branch converts it to a
                                    // Boolean first.
                                    myCommand.Parameters.Add(new OdbcParameter("IsFavoriteMenu", OdbcType.Bit)).Value = strIsFavoriteMenu;
                                    myCommand.ExecuteNonQuery();
                                }
                            }
                        }

                        lblSuccessMsg.Text = "Access rights saved successfully.";
                        lblErrorMsg.Text = string.Empty;
                    }
                    else
                    {
                        try
                        {
                            // The delete is skipped when the target had no rights, since there is
                            // nothing to remove.
                            if (iCountRows > 0)
                            {
                                strQuery = "delete from controlaccessrights where userid= ?";
                                myCommand.CommandText = strQuery;
                                myCommand.CommandTimeout = 0;
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strSelectedUserId;
                                myCommand.ExecuteNonQuery();
                            }
                            for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                            {
                                strControlId = myDataSet.Tables[0].Rows[i]["ControlId"].ToString();
                                strIsFavoriteMenu = myDataSet.Tables[0].Rows[i]["IsFavoriteMenu"].ToString();

                                Boolean bFavorite = false;
                                // Empty or whitespace values count as not favourite; for example
                                // "True", "0" and "" give true, false and false.
                                if (!string.IsNullOrWhiteSpace(strIsFavoriteMenu))
                                {
                                    bFavorite = strIsFavoriteMenu == "1" || strIsFavoriteMenu == "True";
                                }
                                strQuery = "INSERT INTO controlaccessrights (ControlId, UserId, IsFavoriteMenu) VALUES (?, ?, ?)";
                                myCommand.CommandText = strQuery;
                                myCommand.CommandTimeout = 0;
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = strControlId;
                                myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strSelectedUserId;
                                myCommand.Parameters.Add(new OdbcParameter("IsFavoriteMenu", OdbcType.Bit)).Value = bFavorite;
                                myCommand.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors here are only logged, so the success message is still shown
                            // and the transaction is still committed with whatever statements had
                            // already run.
                            exp.WriteToLog("", ex.Message);
                        }
                        lblSuccessMsg.Text = "Access rights saved successfully.";
                        lblErrorMsg.Text = string.Empty;
                    }
                    // In group mode an exception skips this commit and reaches the outer catch,
                    // which rolls back instead.
                    myTransaction.Commit();
                }
            }
            catch (Exception ex)
            {
                lblErrorMsg.Text = "Error occurred while saving record.";
                lblSuccessMsg.Text = string.Empty;
                if (myTransaction != null)
                {
                    // myTransaction is still null when the failure came before BeginTransaction,
                    // and then there is nothing to roll back.
                    myTransaction.Rollback();
                }
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own message.
                export.WriteToLog("FetchAccessRightsUsers page, btnUpdate_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
                // In single-user mode this clicks btnGo on the window that opened the pop-up so it
                // reloads. It runs even when saving failed or no user was chosen.
                if (!IsApplyToGroup)
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                }
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Writes a script that closes the pop-up window without saving anything.
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
}
