/*
 * Shows the organisation hierarchy above the session user as a checkbox tree and records the name
 * and id of the checked user in the session. PopulateTree loads the rows returned by
 * fnGetParentTree and links them through a DataRelation from USERCODE to PARENTCODE. It adds each
 * row with a null PARENTCODE as a root, and PopulateChildTree recursively attaches children.
 * tvCategories_CheckChanged rejects users of type 6 through a client script.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI.WebControls;

public partial class OrgTree : System.Web.UI.Page
{
    OdbcConnection conn;
    private String connectionString;
    Export exp = new Export();

	GenClass umGen=new GenClass();

	protected void Page_Load(object sender, System.EventArgs e)
	{
        // The connection opened for this page is used only to be closed in finally, since tree
        // data comes through umGen.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["connectionString"].ToString();
        conn = new OdbcConnection(connectionString);
        try
        {
            if (!Page.IsPostBack)
            {
                tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                PopulateTree();
            }
        }
        catch (OdbcException SQLexc)
        {
            exp.WriteToLog("Page_Load()", SQLexc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // Set in finally, so every response, including one after an error, has an expiry in
            // the past and no-cache, and the browser reloads the tree instead of showing a cached
            // copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
       
    }

    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    public void PopulateTree()
    {
        DataSet ds = umGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct *  from dbo.fnGetParentTree('"+SqlText((string)this.Session["UserId"])+"')");
        // The relation makes GetChildRows on a row return every row whose PARENTCODE equals that
        // row's USERCODE.
        ds.Relations.Add("rsParentChild", ds.Tables[0].Columns["USERCODE"], ds.Tables[0].Columns["PARENTCODE"]);

        if (ds.Tables.Count > 0)
        {
            TreeNode tn;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["PARENTCODE"] == System.DBNull.Value)
                {
                    tn = new TreeNode(dr["USERNAME"].ToString(), dr["USERCODE"].ToString());
                    tn.PopulateOnDemand = false;

                    tn.ToggleExpandState();
                    tvCategories.Nodes.Add(tn);

                    if (dr.GetChildRows("rsParentChild").Length > 0)
                    {
                        // A root is expanded only if it has children, but PopulateChildTree then
                        // calls Collapse on it once for each child, so such a root ends collapsed.
                        tn.Expand();
                        PopulateChildTree(dr, tn);

                    }
                    
                }
            }
        }
    }


    /// <summary>
    /// Adds each child row under pNode depth-first, calling Collapse on pNode for every child, and
    /// leaves nodes with no child rows as leaves.
    /// </summary>
    private void PopulateChildTree(DataRow dr, TreeNode pNode)
    {
        TreeNode tn;
        foreach (DataRow drChild in dr.GetChildRows("rsParentChild"))
        {
            tn = new TreeNode(drChild["USERNAME"].ToString(), drChild["USERCODE"].ToString());
            pNode.ChildNodes.Add(tn);
            pNode.Collapse();
            PopulateChildTree(drChild, tn);
        }
    }

   
    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        string intUserType = string.Empty;
        
        int Isexctype;
        if (Session["UserTypeId"] != null)
            Isexctype = Convert.ToInt32(Session["UserTypeId"]);

        // For each checked node, the user type is read from Usermaster, and a non-numeric result
        // makes Convert.ToInt32 throw.
        foreach (TreeNode chknode in tvCategories.CheckedNodes)
        {

            intUserType = umGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select type  from dbo.Usermaster where id = '" + SqlText(chknode.Value) + "'").ToString();

            if (Convert.ToInt32(intUserType) == 6)
            {
                // Calls checkType6User in the browser, unchecks the node and stops the loop, so no
                // type 6 user is stored in the session.
                ClientScript.RegisterStartupScript(GetType(), "alert", "checkType6User();", true);
                if (chknode.Checked == true)
                {
                    chknode.Checked = false;
                    break;
                }
                
            }

            // When several nodes are checked, the last one processed is what stays in the session.
            Session["popusername"] = chknode.Text;
            Session["popuserid"] = chknode.Value;
        }
        // Uses the same type and key alert as the type 6 script, and ASP.NET keeps only the first
        // startup script registered under a key, so toCheck is not sent when a type 6 user was
        // rejected.
        ClientScript.RegisterStartupScript(GetType(), "alert", "toCheck();", true);
    }
}
