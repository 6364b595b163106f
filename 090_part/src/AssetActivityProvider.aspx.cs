/*
 * Lets a logged-in user grant or withdraw an activity for the users under them by adding rows to
 * AssetActivityDetails. On first load, Page_Load looks up the two ActivityMaster ids and keeps the
 * granting id in ViewState. populateCheckBox then splits the child users between chkUser and
 * chkUserAllocated, using a stored procedure's answer for each user. btnAssign_Click and
 * btnDeallocate_Click write rows, then clear and rebuild both lists so the page shows the state
 * after the write. The queries and the lists all need Session["UserId"] to be set before the page
 * runs.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class AssetActivityProvider : System.Web.UI.Page
{
    /// <summary>
    /// This initializer runs on every request; ToString on the AppSettings lookup throws
    /// NullReferenceException when the ConnectionString key is absent, which fails page
    /// construction.
    /// </summary>
    private string strconnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
    private string strCmd = string.Empty;
    private string strUserId = string.Empty;
    /// <summary>
    /// A new page object is built per request, so these fields start empty on every postback; only
    /// the value copied into ViewState survives, which is why the handlers reread
    /// ViewState["ActivityId"].
    /// </summary>
    private string strAccessprovided = string.Empty;
    private string strAccessRemoved = string.Empty;
    private OdbcConnection ConnOdbc;

    DataSet oDS = new DataSet();    
    Export export = new Export();
    GenClass gen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack == false)
        {
            strAccessprovided = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='Accessprovided'");
            strAccessRemoved = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='AccessRemoved'");
            // Only the granting id is persisted; the removal id read above lives just for this
            // request.
            ViewState["ActivityId"] = strAccessprovided;            
            populateCheckBox();            
        }
    }
    protected void btnAssign_Click(object sender, EventArgs e)
    {
        string strQuery = "";
        try
        {
            // Each ticked user in the unallocated list gets at most one insert with the granting
            // id, stamped with the server time from getdate() and the session user as editor.
            foreach(ListItem li in chkUser.Items)
            {
                if (li.Selected==true)
                {
                    strAccessprovided = (string)ViewState["ActivityId"];
                    // The insert runs only when gen.isRecordExists reports no row for this user
                    // with the granting id, so pressing Assign twice for the same user does not
                    // add a second grant.
                    bool isExists= gen.isRecordExists(strconnectionString, "select Id from AssetActivityDetails where UserId='" + li.Value + "' and ActivityId=" + strAccessprovided + " ");
                    if (isExists == false)
                    {
                        strQuery = "insert into AssetActivityDetails" +
                                "(UserId,ActivityId,DateTime,LastEditedBYId)" +
                                "values('" + li.Value + "'," + strAccessprovided +
                                ",getdate(),'" + (string)Session["UserId"] + "')";
                       gen.ExecuteSQLQuery(strconnectionString, strQuery);
                    }                    
                }                
            }
            // Both lists are cleared first because populateCheckBox only adds items and would
            // otherwise list every user twice.
            chkUser.Items.Clear();
            chkUserAllocated.Items.Clear();
            populateCheckBox();
        }
        catch (Exception err)
        {
            export.WriteToLog("In btnAssign_Click of AssetActivityProvider page", err.Message);
        }
    }
    protected void btnDeallocate_Click(object sender, EventArgs e)
    {
        // Looked up again because the value read in Page_Load was not kept across the postback.
        strAccessRemoved = gen.ReturnScaler(strconnectionString, "Select Id from ActivityMaster where Name='AccessRemoved'");
        strAccessprovided = (string)ViewState["ActivityId"];
        try
        {
            foreach (ListItem li in chkUserAllocated.Items)
            {
                // Items in the allocated list start ticked, so an item the operator unticked
                // (Selected false) marks a user to remove.
                if (li.Selected==false)
                {
                    strAccessprovided = (string)ViewState["ActivityId"];
                    bool isExists = gen.isRecordExists(strconnectionString, "select userId from AssetActivityDetails where UserId='" + li.Value + "' and ActivityId=" + strAccessprovided + " ");
                    if (isExists == true)
                    {
                        // Removal is recorded as a further row carrying the removal id; the
                        // existing granting row stays in place.
                        string strQuery = "insert into AssetActivityDetails" +
                            "(UserId,ActivityId,DateTime,LastEditedBYId)" +
                            "values('" + li.Value + "'," + strAccessRemoved +
                            ",getdate(),'" + (string)Session["UserId"] + "')";
                        gen.ExecuteSQLQuery(strconnectionString, strQuery);
                    }                                            
                }                
            }
            chkUser.Items.Clear();
            chkUserAllocated.Items.Clear();
            populateCheckBox();
        }
        catch (Exception err)
        {
            export.WriteToLog("In btnAssign_Click of AssetActivityProvider page", err.Message);
        }
    }
    /// <summary>
    /// Reads the active child users of the session user (Type '2') through fnGetUserChildren and
    /// asks SP_CheckIsActiveSelsalixMini about each one on a second connection, since the first is
    /// still streaming the reader. A true answer puts the item, ticked, in chkUserAllocated;
    /// anything else puts it, unticked, in chkUser.
    /// </summary>
    public void populateCheckBox()
    {
        string strProRec = "";
        bool isActive = false;
        try
        {
            strUserId = Session["UserId"].ToString();
            ConnOdbc = new OdbcConnection(strconnectionString);
            strCmd = "select Id,Name from Usermaster where id in(select USERCODE from fnGetUserChildren(?))and Type='2' and isActive='true'  order by Name";
            using (OdbcCommand cmd = new OdbcCommand())
            {
                cmd.CommandText = strCmd;
                cmd.Connection = this.ConnOdbc;
                // ODBC binds by position, so this value fills the single ? whatever name it is
                // given.
                cmd.Parameters.AddWithValue("@UserId", strUserId);
                ConnOdbc.Open();
                using (OdbcDataReader rdrdate = cmd.ExecuteReader())
                {
                    while (rdrdate.Read())
                    {
                        ListItem li = new ListItem();
                        li.Text = rdrdate["Name"].ToString();
                        li.Value = rdrdate["Id"].ToString();

                        strProRec = "exec [SP_CheckIsActiveSelsalixMini] ?";
                        using (OdbcConnection con1 = new OdbcConnection(strconnectionString))
                        using (OdbcCommand cmd1 = new OdbcCommand(strProRec, con1))
                        {
                            cmd1.Parameters.AddWithValue("@UserId", li.Value);
                            con1.Open();
                            // ExecuteScalar returns null when the procedure yields no row, and
                            // Convert.ToBoolean(null) is false, so such a user lands in chkUser.
                            isActive = Convert.ToBoolean(cmd1.ExecuteScalar());
                        }

                        if (isActive == true)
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
        catch (Exception err)
        {
            export.WriteToLog("In Page_Load of AssetActivityProvider page", err.Message);
        }
    }
}
