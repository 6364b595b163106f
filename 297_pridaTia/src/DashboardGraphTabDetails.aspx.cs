/*
 * An ASP.NET page, likely shown as a popup, that adds, edits or deletes one row of the
 * DashboardGraphTabs table. Page_Load first checks the user's rights against CONTROLMASTER and
 * CONTROLACCESSRIGHTS. On denial it redirects to Menu.aspx and sets isAccessDenied, which every
 * click handler checks before doing anything. It then reads the tab Id from the query string: an
 * empty Id means add mode, and a present Id loads the row for editing. After a successful insert,
 * update or delete, script written to the response clicks btnGo in the opener window and closes
 * this window. conUrl, cm, query and tabid are fields set during Page_Load and reused by the
 * handlers and by InsertRecord and UpdateRecord, so those depend on Page_Load having run in the
 * same request.
 */
using Microsoft.Win32;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Web.Configuration;
using eClub.Administration;
using Administration;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class DashboardGraphTabDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Used only to get the next TabSequence value when adding a tab.
        /// </summary>
        GenClass genClass = new GenClass();
        /// <summary>
        /// Logging helper; nearly every path, including success, writes through its WriteToLog.
        /// </summary>
        Export exp = new Export();
        private string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Filled from the "Id" query string value on every request, including postbacks; empty
        /// means add mode, otherwise it is the key of the row being edited or deleted.
        /// </summary>
        string tabid = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Protected so the markup can read it; holds the loaded tab's TabSequence as text, and
        /// stays empty in add mode.
        /// </summary>
        protected string strTabSequence = string.Empty;
        protected DataTable dtTabs = new DataTable();
        /// <summary>
        /// Chooses the login page used when the access check throws; Convert.ToBoolean of a missing
        /// setting gives false, which selects DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected string query;
        /// <summary>
        /// True while a delete is in progress and after it succeeds; reset to false when the delete
        /// fails.
        /// </summary>
        protected bool IsDeleted;
        private OdbcCommand cm;
        /// <summary>
        /// Opened and closed by Page_Load, then reused by UpdateRecord and InsertRecord, which
        /// reopen it when it is closed.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        /// <summary>
        /// Runs at control Init, which happens before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the access check fails; Redirect with false and CompleteRequest do not
        /// stop the page's event handlers, so each handler tests this flag and returns early.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Uses a new connection on every request, so conUrl is never shared across
                // requests.
                conUrl = new System.Data.Odbc.OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string myPath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the user in Session["LoginId"] has a rights entry for
                // the control whose Url matches this page; "top 1" picks one control if several
                // share the Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
                    "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";


                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the request path, so
                // "/DashboardGraphTabDetails.aspx" becomes "DashboardGraphTabDetails.aspx", but
                // "/app/Page.aspx" would become "appPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myPath.Replace("/", "");

                // Checks whether this page is registered as a control at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myPath.Replace("/", "");

                //if the user has access rights for the form
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                    exp.WriteToLog("DashboardGraphTabDetails.aspx.cs :Page Load ", "User have access rights");
                else
                {
                    // Access is denied only when the page is registered and the user has no rights
                    // entry for it; an unregistered page is open to every user.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("DashboardGraphTabDetails.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("DashboardGraphTabDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a missing session value or a database
                // error, sends the user to a login page instead.
                if (IsOktaLogin) { Response.Redirect("DefaultOkta.aspx"); }
                else { Response.Redirect("DynamicLogin.html"); }
                exp.WriteToLog("DashboardGraphTabDetails.aspx.cs :Page Load ", ex.ToString());
            }
            try
            {
                if (Request.QueryString["Id"] != null)
                {
                    tabid = Request.QueryString["Id"].ToString();
                }
                // Form fields are filled only on the first GET; on postbacks the posted control
                // values are kept, so user edits are not overwritten.
                if (!IsPostBack)
                {
                    if (string.IsNullOrEmpty(tabid))
                    {
                        lblMode.Text = "Add";
                        // On a fresh add form the checkbox starts unchecked, so the URL field is
                        // hidden until chkIsPage_CheckedChanged shows it.
                        if (!chkIsPage.Checked)
                        {
                            IsPageDiv.Visible = false;
                            txtURL.Visible = false;
                            lblURL.Visible = false;

                        }
                        else
                        {
                            IsPageDiv.Visible = true;
                        }
                    }
                    else
                    {
                        // Convert.ToInt32 throws on a non-numeric Id, and the outer catch logs it,
                        // leaving the form in its default state.
                        query = "select * from DashboardGraphTabs where Id= " + Convert.ToInt32(tabid);
                        DataTable dtInfo = GetData(connectionString, query);
                        // GetData returns an empty table on error, so an unknown Id or a failed
                        // query simply leaves the form unfilled.
                        if (dtInfo != null && dtInfo.Rows.Count > 0)
                        {
                            string Url = string.Empty;
                            string TabName = dtInfo.Rows[0]["TabName"].ToString();
                            Url = dtInfo.Rows[0]["URL"].ToString();
                            strTabSequence = dtInfo.Rows[0]["TabSequence"].ToString();
                            // A bit column turns into "True" or "False" and a NULL into "", so
                            // only real values reach Convert.ToBoolean; the literal "null" text is
                            // skipped as well.
                            string isUOMApplicable = dtInfo.Rows[0]["IsUOMApplicable"].ToString();
                            bool IsUOMApplicable = false;
                            if (!string.IsNullOrEmpty(isUOMApplicable) && isUOMApplicable != "null")
                            {
                                IsUOMApplicable = Convert.ToBoolean(isUOMApplicable);
                            }

                            // Hidden by default in edit mode and shown again only for URL tabs, so
                            // the page/non-page type can be switched only from a URL tab.
                            chkIsPage.Visible = false;
                            txttabName.Text = TabName;
                            if (!string.IsNullOrEmpty(Url) && Url != "null")
                            {
                                lblURL.Visible = true;
                                txtURL.Visible = true;
                                IsPageDiv.Visible = true;
                                chkIsPage.Visible = true;
                                chkIsPage.Checked = true;
                                txtURL.Text = Url;
                                // The UOM checkbox is hidden for URL tabs, because inserts store
                                // IsUOMApplicable as 0 for them and URL updates do not change it.
                                chkIsUOMApplicable.Visible = false;
                            }
                            else
                            {
                                lblURL.Visible = false;
                                txtURL.Visible = false;
                                IsPageDiv.Visible = false;
                                chkIsUOMApplicable.Checked = IsUOMApplicable;
                            }
                            btnAdd.Text = "Update";
                            btnDelete.Visible = true;
                            lblMode.Text = "Update";
                        }
                    }
                }
            }
            catch (Exception er)
            {
                exp.WriteToLog("DashboardGraphTabDetails.aspx.cs", er.Message.ToString());
            }
        }

        /// <summary>
        /// Deletes the row named by tabid and then refreshes the opener and closes the window; on
        /// failure the window stays open with an error message.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            IsDeleted = true;
            OdbcCommand cmd = new OdbcCommand();
            OdbcTransaction myTrans = null;
            OdbcConnection myCon = new OdbcConnection();
            myCon.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            try
            {
                if (myCon.State == ConnectionState.Open)
                {
                    myCon.Close();
                }
                myCon.Open();
                // The delete runs inside a transaction so it can be rolled back on error, then
                // committed before the closing script is written.
                myTrans = myCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                cmd.Connection = myCon;
                cmd.Transaction = myTrans;

                //Delete from details table
                strQuery = "Delete from DashboardGraphTabs where Id=?";
                cmd.CommandText = strQuery;
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = tabid;
                // A timeout of 0 means the command waits without limit.
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
                myTrans.Commit();
               
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
            catch (Exception ex)
            {
                if (myTrans != null)
                    myTrans.Rollback();
                IsDeleted = false;
                lblMessage.Style.Add("color", "red");
                lblMessage.Text = "Error occurred while deleting records";
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own message.
                exp.WriteToLog("DashboardGraphTabs.aspx.cs :btnDelete_Click()", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
            }
            finally
            {
                // Runs on success and on failure, so the connection opened for the delete is
                // always released.
                if (myCon.State == ConnectionState.Open)
                {
                    myCon.Close();
                }
            }
        }

        /// <summary>
        /// Keeps the two tab types exclusive: a page tab shows the URL field and hides the UOM
        /// checkbox, and a non-page tab does the opposite.
        /// </summary>
        protected void chkIsPage_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (chkIsPage.Checked)
            {
                lblURL.Visible = true;
                txtURL.Visible = true;
                IsPageDiv.Visible = true;
                chkIsUOMApplicable.Visible = false;
            }
            else
            {
                lblURL.Visible = false;
                txtURL.Visible = false;
                IsPageDiv.Visible = false;
                chkIsUOMApplicable.Visible = true;
            }
        }

        /// <summary>
        /// Adds a tab when tabid is empty, otherwise updates it; the validation messages come from
        /// InsertRecord and UpdateRecord.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string tabName = txttabName.Text;
            string Url = txtURL.Text.ToString();
            bool IsUOMApplicable = chkIsUOMApplicable.Checked;
            try
            {
                query = "select Max(TabSequence) from DashboardGraphTabs";
                // The sequence is fetched before the mode is known, so it is obtained even on
                // updates, where nothing uses it.
                int tabSequence = genClass.GetNextID(connectionString, "DashboardGraphTabs", "TabSequence");
                int intTabId = 0;
                if (string.IsNullOrEmpty(tabid))
                {
                    intTabId = InsertRecord(tabName, Url, IsUOMApplicable, tabSequence, intTabId);
                    // InsertRecord returns 0 when validation fails, so the window stays open and
                    // lblMessage shows the reason.
                    if (intTabId > 0)
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
                else
                {
                    UpdateRecord(tabName, Url, IsUOMApplicable);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DashboardGraphTabDetails.aspx.cs", ex.Message.ToString());
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Closes the window on the client without refreshing the opener.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "Close", "self.close();", true);
        }


        /// <summary>
        /// Updates the row named by tabid; the chkIsPage state selects which columns change, and
        /// the window closes only when the required fields are present.
        /// </summary>
        private void UpdateRecord(string tabName, string Url,bool IsUOMApplicable)
        {
            if (chkIsPage.Checked == true)
            {
                // A page tab needs both a name and a URL; its IsUOMApplicable column is left as it
                // was.
                if (((tabName != "") && (!string.IsNullOrEmpty(tabName))) && ((Url != "") && (!string.IsNullOrEmpty(Url))))
                {
                    query = "update DashboardGraphTabs set tabName=? ,URL=? where id= ? ";

                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TabName", OdbcType.VarChar)).Value = tabName;
                    cm.Parameters.Add(new OdbcParameter("URL", OdbcType.VarChar)).Value = Url;
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = Convert.ToInt32(tabid);
                    if (conUrl.State == ConnectionState.Closed)
                        conUrl.Open();
                    cm.ExecuteNonQuery();
                    conUrl.Close();

                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                else
                {
                    // Both checks write the same label, so when both fields are empty the URL
                    // message replaces the tab-name message.
                    if (tabName == "" && string.IsNullOrEmpty(tabName))
                    {
                        lblMessage.Text = "Please enter Tab Name..";
                    }
                    if (Url == "" && string.IsNullOrEmpty(Url))
                    {
                        lblMessage.Text = "Please enter url";
                    }
                }

            }
            else
            {
                if ((tabName != "") && (!string.IsNullOrEmpty(tabName)))
                {
                    // Turning a tab into a non-page tab clears its URL to NULL and stores the UOM
                    // checkbox value.
                    query = "update DashboardGraphTabs set tabName=? ,URL=null ,IsUOMApplicable=? where id= ? ";

                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TabName", OdbcType.VarChar)).Value = tabName;
                    cm.Parameters.Add(new OdbcParameter("IsUOMApplicable", OdbcType.Bit)).Value = IsUOMApplicable;
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = Convert.ToInt32(tabid);
                    if (conUrl.State == ConnectionState.Closed)
                        conUrl.Open();
                    cm.ExecuteNonQuery();
                    conUrl.Close();

                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
                else
                {

                    lblMessage.Text = "Please enter tab name..";
                }

            }
        }
        /// <summary>
        /// Keeps its value between calls on the same page instance; if the reader returns no rows
        /// it is not assigned, and the earlier value (0 on a new request) is returned.
        /// </summary>
        protected int newRowID;
        /// <summary>
        /// Inserts a new tab and returns its identity value, or returns the given intTabId (0 from
        /// btnAdd_Click) when validation fails.
        /// </summary>
        private int InsertRecord(string tabName, string Url, bool IsUOMApplicable, int tabSequence, int intTabId)
        {
            if (chkIsPage.Checked == true)
            {
                if ((tabName != "") && (!string.IsNullOrEmpty(tabName)) && (Url != "") && (!string.IsNullOrEmpty(Url)))
                {
                    // The batch inserts the row and then selects SCOPE_IDENTITY, so ExecuteReader
                    // is used to read the new Id back in the same call.
                    query = "insert into DashboardGraphTabs(TabName,TabSequence,DisplayOnLoad,Filter,IsDefault,IsDisplay,URL,IsUOMApplicable) values(?,?,?,?,?,?,?,?) ; SELECT SCOPE_IDENTITY () As NewID";

                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TabName", OdbcType.VarChar)).Value = tabName;
                    cm.Parameters.Add(new OdbcParameter("TabSequence", OdbcType.Int)).Value = tabSequence;
                    // Every new tab gets fixed defaults: DisplayOnLoad 1, an empty Filter,
                    // IsDefault 0 and IsDisplay 1.
                    cm.Parameters.Add(new OdbcParameter("DisplayOnLoad", OdbcType.Bit)).Value = 1;
                    cm.Parameters.Add(new OdbcParameter("Filter", OdbcType.VarChar)).Value = "";
                    cm.Parameters.Add(new OdbcParameter("IsDefault", OdbcType.Bit)).Value = 0;
                    cm.Parameters.Add(new OdbcParameter("IsDisplay", OdbcType.Bit)).Value = 1;
                    cm.Parameters.Add(new OdbcParameter("URL", OdbcType.VarChar)).Value = Url;
                    // Page tabs are always stored with IsUOMApplicable 0, whatever the hidden
                    // checkbox holds.
                    cm.Parameters.Add(new OdbcParameter("IsUOMApplicable", OdbcType.Bit)).Value = 0;


                    if (conUrl.State == ConnectionState.Closed)
                        conUrl.Open();

                    OdbcDataReader l = cm.ExecuteReader();

                    if (l.HasRows)
                    {
                        l.Read();
                        // A NULL identity is turned into 1, so the caller's intTabId > 0 check
                        // still passes and the window closes.
                        if (l["NewID"] == System.DBNull.Value)
                        {
                            newRowID = 1;
                        }
                        else
                        {
                            newRowID = Convert.ToInt32(l["NewID"]);
                        }
                    }
                    l.Close();

                    // Records a progress marker in session even though ExecuteReader was the call
                    // used.
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

                    cm.Dispose();
                    conUrl.Close();

                    intTabId = newRowID;
                }
                else
                {
                    if (tabName == "" && string.IsNullOrEmpty(tabName))
                    {
                        lblMessage.Text = "Please enter Tab Name..";
                    }
                    if (Url == "" && string.IsNullOrEmpty(Url))
                    {
                        lblMessage.Text = "Please enter Url";
                    }
                }

            }
            else
            {
                // A non-page tab needs only a name; its URL is stored as NULL and IsUOMApplicable
                // comes from the checkbox.
                if ((tabName != "") && (!string.IsNullOrEmpty(tabName)))
                {

                    query = "insert into DashboardGraphTabs(TabName,TabSequence,DisplayOnLoad,Filter,IsDefault,IsDisplay,URL,IsUOMApplicable) values(?,?,?,?,?,?,?,?) ; SELECT SCOPE_IDENTITY () As NewID";

                    cm = new OdbcCommand(query, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TabName", OdbcType.VarChar)).Value = tabName;
                    cm.Parameters.Add(new OdbcParameter("TabSequence", OdbcType.Int)).Value = tabSequence;
                    cm.Parameters.Add(new OdbcParameter("DisplayOnLoad", OdbcType.Bit)).Value = 1;
                    cm.Parameters.Add(new OdbcParameter("Filter", OdbcType.VarChar)).Value = "";
                    cm.Parameters.Add(new OdbcParameter("IsDefault", OdbcType.Bit)).Value = 0;
                    cm.Parameters.Add(new OdbcParameter("IsDisplay", OdbcType.Bit)).Value = 1;
                    cm.Parameters.Add(new OdbcParameter("URL", OdbcType.VarChar)).Value = DBNull.Value;
                    cm.Parameters.Add(new OdbcParameter("IsUOMApplicable", OdbcType.Bit)).Value = IsUOMApplicable;
                    if (conUrl.State == ConnectionState.Closed)
                        conUrl.Open();

                    OdbcDataReader l = cm.ExecuteReader();

                    if (l.HasRows)
                    {
                        l.Read();
                        // Same as the page-tab branch: a NULL identity becomes 1.
                        if (l["NewID"] == System.DBNull.Value)
                        {
                            newRowID = 1;
                        }
                        else
                        {
                            newRowID = Convert.ToInt32(l["NewID"]);
                        }
                    }
                    l.Close();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

                    cm.Dispose();
                    conUrl.Close();

                    intTabId = newRowID;
                }
                else
                {
                    lblMessage.Text = "please enter tab name..";
                }
            }

            return intTabId;

        }

        /// <summary>
        /// Runs a query string as given and returns the first result table, or an empty table when
        /// anything fails, so callers can check Rows.Count without null handling.
        /// </summary>
        public DataTable GetData(string ConnectionString, string query)
        {
            DataSet dStore = new DataSet();
            DataTable dtbl = new DataTable();
            try
            {
                //Open connection 
                System.Data.Odbc.OdbcConnection conCL = new System.Data.Odbc.OdbcConnection(ConnectionString);

                System.Data.Odbc.OdbcDataAdapter objDA = new System.Data.Odbc.OdbcDataAdapter(query, conCL);

                // Fill opens the closed connection itself and closes it again, so the state check
                // below normally finds it already closed.
                objDA.Fill(dStore);
                // Tables[0] is the first result set; a query that returns no result set throws
                // here and ends in the catch.
                dtbl = dStore.Tables[0];
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                if (conCL.State == ConnectionState.Open)
                {
                    conCL.Close();
                }
                return dtbl;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the empty table created above is returned.
                exp.WriteToLog("DashboardGraphTabDetails.aspx.cs", ex.Message.ToString());
                return dtbl;
            }
        }
    }
}
