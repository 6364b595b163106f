/*
 * Lets a user grant or withdraw access for the users beneath them, recording each change as a new
 * row in AssetActivityDetails instead of editing earlier rows. On first load the grant activity id
 * is read from ActivityMaster and kept in ViewState, since the page's fields are rebuilt on every
 * request and only ViewState carries it to the button handlers. populateCheckBox splits the child
 * users into two lists by the result of a stored procedure: allocated users go to chkUserAllocated
 * already ticked, the rest go to chkUser. Assign writes grant rows for users ticked in chkUser,
 * Deallocate writes removal rows for users unticked in chkUserAllocated, and both then clear and
 * rebuild the two lists.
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
using System.Data.Odbc;

public partial class AssetActivityProvider : System.Web.UI.Page
{
    #region "Variables/Objects"
    string strconnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
    string strCmd = string.Empty;
    string strUserId = string.Empty;
    string strAccessprovided = string.Empty;
    string strAccessRemoved = string.Empty;
    DataSet oDS = new DataSet();
    OdbcConnection ConnOdbc;
    Export export = new Export();
    GenClass gen = new GenClass();

    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            strAccessprovided = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='Accessprovided'");
            strAccessRemoved = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='AccessRemoved'");
            // The grant id is stored here because the strAccessprovided field starts empty again
            // on each postback; both button handlers read it back from ViewState.
            this.ViewState["ActivityId"] = strAccessprovided;
            populateCheckBox();
        }
    }
    protected void btnAssign_Click(object sender, EventArgs e)
    {
        string strInsertQuery = "";
        try
        {
            foreach (ListItem li in chkUser.Items)
            {
                if (li.Selected == true)
                {
                    // Round-tripping the ViewState value through Int64 puts only digits into the
                    // SQL below; a non-numeric value throws FormatException, which is logged by
                    // the catch, and the lists are then not rebuilt.
                    strAccessprovided = Convert.ToInt64((string)this.ViewState["ActivityId"]).ToString();
                    // Single quotes are doubled so the id stays inside its SQL string literal.
                    string strSelectedUserId = li.Value.Replace("'", "''");
                    string strEditorId = Convert.ToString(Session["UserId"]).Replace("'", "''");
                    // Matches a grant for this user that has no removal at the same time or later.
                    // Example: grant at 10:00 and removal at 11:00 finds nothing, so a fresh grant
                    // is inserted; a grant with no later removal blocks a duplicate.
                    if (!gen.isRecordExists(strconnectionString, "select a.Id from AssetActivityDetails a where a.UserId='" + strSelectedUserId + "' and a.ActivityId=" + strAccessprovided + " and not exists (select r.Id from AssetActivityDetails r where r.UserId=a.UserId and r.ActivityId=(Select Id from ActivityMaster where Name='AccessRemoved') and r.DateTime>=a.DateTime) "))
                    {
                        strInsertQuery = "insert into AssetActivityDetails(UserId,ActivityId,DateTime,LastEditedBYId)values('" + strSelectedUserId + "'," + strAccessprovided + ",getdate(),'" + strEditorId + "')";
                        gen.ExecuteSQLQuery(strconnectionString, strInsertQuery);
                    }
                }
            }
            // Both lists are cleared first because populateCheckBox only appends items.
            chkUser.Items.Clear();
            chkUserAllocated.Items.Clear();
            populateCheckBox();
        }
        catch (Exception ex)
        {
            export.WriteToLog("In btnAssign_Click of AssetActivityProvider page", ex.Message);
        }
    }
    protected void btnDeallocate_Click(object sender, EventArgs e)
    {
        // The removal id is looked up again here because the value found in Page_Load is not kept
        // between requests.
        strAccessRemoved = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='AccessRemoved'");
        strAccessprovided = (string)this.ViewState["ActivityId"];
        try
        {
            foreach (ListItem li in chkUserAllocated.Items)
            {
                // In the allocated list an item the user has unticked is one whose access is to be
                // withdrawn.
                if (li.Selected == false)
                {
                    strAccessprovided = Convert.ToInt64((string)this.ViewState["ActivityId"]).ToString();
                    string strSelectedUserId = li.Value.Replace("'", "''");
                    string strEditorId = Convert.ToString(Session["UserId"]).Replace("'", "''");
                    // This check matches any grant row for the user, whether or not a removal row
                    // already follows it.
                    if (gen.isRecordExists(strconnectionString, "select userId from AssetActivityDetails where UserId='" + strSelectedUserId + "' and ActivityId=" + strAccessprovided + " "))
                    {
                        string strInsertQuery = "insert into AssetActivityDetails(UserId,ActivityId,DateTime,LastEditedBYId)values('" + strSelectedUserId + "'," + strAccessRemoved + ",getdate(),'" + strEditorId + "')";
                        gen.ExecuteSQLQuery(strconnectionString, strInsertQuery);
                    }
                }
            }
            chkUser.Items.Clear();
            chkUserAllocated.Items.Clear();
            populateCheckBox();
        }
        catch (Exception ex)
        {
            export.WriteToLog("In btnAssign_Click of AssetActivityProvider page", ex.Message);
        }
    }
    public void populateCheckBox()
    {
        string strActiveQuery = "";
        bool IsActive = false;
        try
        {
            // If Session["UserId"] is null this throws; the catch logs it and both lists stay
            // empty.
            strUserId = Session["UserId"].ToString();
            ConnOdbc = new OdbcConnection(strconnectionString);
            // Candidates are the session user's children from fnGetUserChildren, limited to active
            // users of type 2 and sorted by name.
            strCmd = "select Id,Name from Usermaster where id in(select USERCODE from fnGetUserChildren('" + strUserId.Replace("'", "''") + "'))and Type='2' and isActive='true'  order by Name";
            using (OdbcCommand cmd = new OdbcCommand())
            {
                cmd.CommandText = strCmd;
                cmd.Connection = ConnOdbc;
                ConnOdbc.Open();
                using (OdbcDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ListItem li = new ListItem();
                        li.Text = reader["Name"].ToString();
                        li.Value = reader["Id"].ToString();
                        strActiveQuery = "exec [SP_CheckIsActiveSelsalixMini] '" + li.Value.Replace("'", "''") + "'";
                        // Each user gets a second connection, opened and closed around one scalar
                        // call, so the first connection stays dedicated to the open reader.
                        OdbcConnection Conn1 = new OdbcConnection(strconnectionString);
                        OdbcCommand cmd1 = new OdbcCommand(strActiveQuery, Conn1);
                        Conn1.Open();
                        // If the procedure returns no row, ExecuteScalar gives null,
                        // Convert.ToBoolean gives false, and the user lands in the unallocated
                        // list.
                        IsActive = Convert.ToBoolean(cmd1.ExecuteScalar());
                        Conn1.Close();
                        // Allocated users are shown ticked, so unticking one is what
                        // btnDeallocate_Click treats as a removal.
                        if (IsActive)
                        {
                            li.Selected = true;
                            chkUserAllocated.Items.Add(li);
                        }
                        else
                        {
                            li.Selected = false;
                            chkUser.Items.Add(li);
                        }
                    }
                }
                ConnOdbc.Close();
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("In Page_Load of AssetActivityProvider page", ex.Message);
        }
    }
}
