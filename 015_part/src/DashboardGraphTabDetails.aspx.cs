/*
 * Edits one dashboard graph tab row in a popup window: with no Id in the query string the form
 * adds a tab, otherwise it loads that row and offers update and delete. A tab is either a page
 * tab, which stores a URL, or a graph tab, which stores the IsUOMApplicable flag instead, and
 * chkIsPage switches the form between the two layouts. Page_Load sets tabid on every request, and
 * the click handlers rely on it to choose between insert and update and to pick the row to delete.
 * After a successful save or delete the page writes script that clicks btnGo on the opener window
 * and then closes itself.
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

public partial class DashboardGraphTabDetails : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Connection string from the ConnectionString app setting, used for the ODBC reads here and
    /// for every GenClass call.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Empty means add mode; it is refilled from the query string at the start of each request,
    /// postbacks included, because a new page object is built per request.
    /// </summary>
    string tabid = string.Empty;
    string strQuery = string.Empty;
    string query = string.Empty;
    DataTable dtTabs = new DataTable();
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read before the IsPostBack check because the button handlers run after Page_Load on
            // a postback and need the same id.
            if (Request.QueryString["Id"] != null)
            {
                tabid = Request.QueryString["Id"].ToString();
            }
            if (!IsPostBack)
            {
                if (string.IsNullOrEmpty(tabid))
                {
                    lblMode.Text = "Add";
                    // In add mode the URL controls start hidden unless the checkbox is already
                    // ticked.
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
                    int id;
                    // TryParse leaves id at 0 for non-numeric text, so for example ?Id=abc queries
                    // Id = 0, and if no row matches none of the controls below are changed.
                    int.TryParse(tabid, out id);
                    query = "select * from DashboardGraphTabs where Id= " + id + "";
                    DataTable dt = GetData(connectionString, query);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        string tabUrl = string.Empty;
                        string tabName = dt.Rows[0]["TabName"].ToString();
                        tabUrl = dt.Rows[0]["URL"].ToString();
                        dt.Rows[0]["TabSequence"].ToString();
                        string sIsUOMApplicable = dt.Rows[0]["IsUOMApplicable"].ToString();
                        bool IsUOMApplicable = false;
                        // A database NULL can come back as empty text or as the text "null"; both
                        // leave the flag false, otherwise Convert.ToBoolean expects text such as
                        // "True" or "False".
                        if (!string.IsNullOrEmpty(sIsUOMApplicable) && sIsUOMApplicable != "null")
                        {
                            IsUOMApplicable = Convert.ToBoolean(sIsUOMApplicable);
                        }
                        // The page/graph choice is hidden when editing a graph tab and shown again
                        // below only for a page tab.
                        chkIsPage.Visible = false;
                        txttabName.Text = tabName;
                        // A stored URL marks a page tab: the URL controls appear with the checkbox
                        // ticked and the IsUOMApplicable checkbox hidden, since page tabs are
                        // inserted with that flag set to 0.
                        if (!string.IsNullOrEmpty(tabUrl) && tabUrl != "null")
                        {
                            lblURL.Visible = true;
                            txtURL.Visible = true;
                            IsPageDiv.Visible = true;
                            chkIsPage.Visible = true;
                            chkIsPage.Checked = true;
                            txtURL.Text = tabUrl;
                            chkIsUOMApplicable.Visible = false;
                        }
                        else
                        {
                            lblURL.Visible = false;
                            txtURL.Visible = false;
                            IsPageDiv.Visible = false;
                            chkIsUOMApplicable.Checked = IsUOMApplicable;
                        }
                        // Switches the form to update mode, which btnAdd_Click recognises through
                        // the non-empty tabid rather than through this text.
                        btnAdd.Text = "Update";
                        btnDelete.Visible = true;
                        lblMode.Text = "Update";

                    }

                }
            }
        }
        catch (Exception err)
        {
            // Errors are only logged; the form keeps whatever state it had reached.
            this.exp.WriteToLog("DashboardGraphTabDetails.aspx.cs", err.Message.ToString());
        }


    }
    /// <summary>
    /// Deletes the row for tabid inside a transaction on its own ODBC connection, then refreshes
    /// the opener and closes the popup.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;
        OdbcConnection myConnection = new OdbcConnection();
        myConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            myConnection.Open();
            // ReadUncommitted is the lowest isolation level and only affects reads made inside
            // this transaction; the single delete is committed or rolled back as one unit.
            transaction = myConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = myConnection;
            cmd.Transaction = transaction;
            // ODBC matches parameters by the position of each ? marker, so the "@Id" name given
            // below plays no part; only the order of added parameters counts.
            strQuery = "Delete from DashboardGraphTabs where Id=?";
            cmd.CommandText = strQuery;
            cmd.Parameters.AddWithValue("@Id", tabid);
            // A timeout of 0 lets the command wait without a time limit.
            cmd.CommandTimeout = 0;
            cmd.ExecuteNonQuery();
            transaction.Commit();
            // Clicking btnGo on the opener makes the parent page reload its data before this popup
            // closes.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
        catch (Exception er)
        {
            // The transaction is still null when the failure happened before BeginTransaction, for
            // example when Open throws.
            if (transaction != null)
            {
                transaction.Rollback();
            }
            lblMessage.Style.Add("color", "red");
            lblMessage.Text = "Error occurred while deleting records";
            this.exp.WriteToLog("DashboardGraphTabs.aspx.cs :btnDelete_Click()", er.Message.ToString());
        }
        finally
        {
            // Runs on success and failure alike, so the connection is released either way.
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }

    }
    /// <summary>
    /// Keeps the two kinds of tab exclusive: ticking shows the URL fields and hides the
    /// IsUOMApplicable checkbox, unticking does the reverse.
    /// </summary>
    protected void chkIsPage_CheckedChanged(object sender, EventArgs e)
    {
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
    /// Saves the form: with no tabid it inserts a row at the next TabSequence and closes the popup
    /// only when a positive new id comes back; otherwise UpdateRecord writes its own closing
    /// script.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string tabName = txttabName.Text;
        string url = txtURL.Text.ToString();
        bool IsUOMApplicable = chkIsUOMApplicable.Checked;
        try
        {
            query = "select Max(TabSequence) from DashboardGraphTabs";
            // The next sequence value is fetched on the update path too, but only InsertRecord
            // uses it.
            int tabSequence = genClass.GetNextID(connectionString, "DashboardGraphTabs", "TabSequence");
            int intTabId = 0;
            if (string.IsNullOrEmpty(tabid))
            {
                intTabId = InsertRecord(tabName, url, IsUOMApplicable, tabSequence, intTabId);
                if (intTabId > 0)
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }

            }
            else
            {
                UpdateRecord(tabName, url, IsUOMApplicable);

            }
        }
        catch (Exception err)
        {
            this.exp.WriteToLog("DashboardGraphTabDetails.aspx.cs", err.Message.ToString());
        }

    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {

        ClientScript.RegisterClientScriptBlock(this.GetType(), "Close", "self.close();", true);
    }
    /// <summary>
    /// Rewrites the name and either the URL (page tab) or URL = NULL plus IsUOMApplicable (graph
    /// tab), so unticking chkIsPage while editing a page tab turns it into a graph tab.
    /// </summary>
    private void UpdateRecord(string tabName, string Url, bool IsUOMApplicable)
    {
        if (chkIsPage.Checked)
        {
            if (tabName != "" && !string.IsNullOrEmpty(tabName) && Url != "" && !string.IsNullOrEmpty(Url))
            {
                // Single quotes are doubled before the values go into the SQL text, so a name such
                // as Tab's is written as 'Tab''s'; Convert.ToInt32 throws for a non-numeric tabid
                // and btnAdd_Click logs it.
                query = "update DashboardGraphTabs set tabName='" + tabName.Replace("'", "''") + "' ,URL='" + Url.Replace("'", "''") + "' where id= " + Convert.ToInt32(tabid) + " ";
                genClass.ExecuteSQLStmt(connectionString, query);
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnGo').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

            }
            else
            {
                if (tabName == "" && string.IsNullOrEmpty(tabName))
                {
                    lblMessage.Text = "Please enter Tab Name..";
                }

                // When both values are empty this URL prompt is assigned last and replaces the tab
                // name prompt.
                if (Url == "" && string.IsNullOrEmpty(Url))
                {
                    lblMessage.Text = "Please enter url";
                }

            }
        }
        else
        {
            if (tabName != "" && !string.IsNullOrEmpty(tabName))
            {
                // The bool is written as its text, True or False, inside a quoted literal.
                query = "update DashboardGraphTabs set tabName='" + tabName.Replace("'", "''") + "' ,URL=null ,IsUOMApplicable='" + IsUOMApplicable + "' where id= " + Convert.ToInt32(tabid) + " ";
                genClass.ExecuteSQLStmt(connectionString, query);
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
    /// Inserts a tab with DisplayOnLoad 1, an empty Filter, IsDefault 0 and IsDisplay 1 and returns
    /// the id from ReturnNewId; when validation fails it only sets a prompt and returns the
    /// intTabId passed in, which btnAdd_Click passes as 0.
    /// </summary>
    private int InsertRecord(string tabName, string Url, bool IsUOMApplicable, int tabSequence, int intTabId)
    {
        if (chkIsPage.Checked)
        {
            if (tabName != "" && !string.IsNullOrEmpty(tabName) && Url != "" && !string.IsNullOrEmpty(Url))
            {
                // Page tabs store the URL and always get IsUOMApplicable 0.
                query = "insert into DashboardGraphTabs(TabName,TabSequence,DisplayOnLoad,Filter,IsDefault,IsDisplay,URL,IsUOMApplicable) " +
                          "values('" + tabName.Replace("'", "''") + "'," + tabSequence + ",1,'',0,1,'" + Url.Replace("'", "''") + "',0)";
                intTabId = genClass.ReturnNewId(connectionString, query);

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
            if (tabName != "" && !string.IsNullOrEmpty(tabName))
            {
                // Graph tabs store URL as NULL and the checkbox value as the text True or False.
                query = "insert into DashboardGraphTabs(TabName,TabSequence,DisplayOnLoad,Filter,IsDefault,IsDisplay,URL,IsUOMApplicable) " +
                          "values ('" + tabName.Replace("'", "''") + "'," + tabSequence + ",1,'',0,1,null,'" + IsUOMApplicable + "')";
                intTabId = genClass.ReturnNewId(connectionString, query);
            }
            else
            {
                lblMessage.Text = "please enter tab name..";
            }
        }
        return intTabId;
    }
    /// <summary>
    /// Runs a query over ODBC and returns the first result table; any failure returns an empty
    /// DataTable with no rows, which Page_Load's Rows.Count check treats as no match.
    /// </summary>
    public DataTable GetData(string ConnectionString, string query)
    {

        DataSet ds = new DataSet();
        DataTable dt = new DataTable(); try
        {

            OdbcConnection myConnection = new OdbcConnection(ConnectionString);
            OdbcDataAdapter da = new OdbcDataAdapter(query, myConnection);

            // Fill opens and closes the connection itself when it starts closed, so the state
            // check below normally finds it closed.
            da.Fill(ds);
            dt = ds.Tables[0];
            // Leaves a progress marker in Session under ErrorPosition.
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
            return dt;
        }
        catch (Exception)
        {
            return dt;
        }
    }
}
