/*
 * Controls adding and editing an area node. On each request it reads the logged-in user's
 * role-access XML file into the list lbNodes, and enables the Add and Edit buttons when that list
 * holds their permission text. The Add and Edit handlers each write a script that opens the
 * AddNewArea page in a pop-up, passing the node's id, name, parent, alias and level in its query
 * string. The query-string values are copied into fields in Page_Load, so both handlers rely on it
 * having run earlier in the same request.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

public partial class AddEditNode : System.Web.UI.Page
{
    /// <summary>
    /// id, Name and ParentId come from the query string on every request, including postbacks.
    /// levelName and Alias are set only by btnEdit_Click.
    /// </summary>
    string id;
    string ParentId;
    string Name;
    string levelName;
    string strConn;
    string Alias;
    OdbcDataReader rdr;
    OdbcDataReader rdr1;
    GenClass getRdr = new GenClass();
    string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId =(string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        id = Request.QueryString["ID"];
        Name = Request.QueryString["Name"];
        ParentId = Request.QueryString["ParentId"];
        
        // The file name is the login id followed by RoleAccess.XML, inside treeimgs. A missing
        // session value leaves a file name of just RoleAccess.XML.
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));

        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument theXmlDoc = new XmlDocument();
        theXmlDoc.Load(reader);
        reader.Close();
        XmlNode xnod = theXmlDoc.DocumentElement;
       
        AddWithChildren(xnod, 1);
       
        // Entries must match the button captions exactly. For example, a text node "AreaTree -
        // Edit" turns on btnEdit, and any other text leaves the buttons as the markup set them.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "AreaTree - Add" :
                btnAdd.Enabled=true;
                break;
                case "AreaTree - Edit" :
                btnEdit.Enabled=true;
                break;
            }

        }
        // This check runs after the permission loop, so the INDIA node cannot be edited even when
        // the role grants Edit.
        if (Name == "INDIA")
        {
            btnEdit.Enabled = false;
        }
    }
    /// <summary>
    /// Walks the node and its descendants depth first and adds each node that carries a Value, such
    /// as a text node, to lbNodes. Element nodes have no Value, and recursion continues only below
    /// elements.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
         string prefix = new String(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            string strNodeVal = xnod.Value;
            lbNodes.Items.Add(strNodeVal);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnodattrs = xnod.Attributes;

            foreach (XmlNode xattr in xnodattrs)
            {
            }

            if (xnod.HasChildNodes)
            {
                for (XmlNode xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                {
                    AddWithChildren(xchild, intLevel + 1);
                }
            }
        }
    }
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        // Doubles each single quote so the id stays inside the quoted SQL literals below. A null
        // id becomes an empty string.
        string safeId = (id ?? "").Replace("'", "''");
        string Sql = "Select LevelName from AreaLevelSequence where LevelId = (select levelId from AREATREE where AreaId='" + safeId + "')";
        rdr = getRdr.SearchRecord(strConn, Sql);
        // If several rows come back, the last one wins. With no rows, levelName stays null and
        // adds nothing to the URL.
        while (rdr.Read())
        {
            levelName = rdr["LevelName"].ToString();
        }
        rdr.Close();
        Sql="";

        Sql = "Select Alias from subgroupmaster where id='" + safeId + "'";
        rdr1 = getRdr.SearchRecord(strConn, Sql);
        while (rdr1.Read())
        {
            Alias = rdr1["Alias"].ToString();
        }
        rdr1.Close();
        // AddNewArea receives the raw query values. JavaScriptStringEncode then escapes the whole
        // URL for the single-quoted script string.
        string Loc = "AddNewArea.aspx?ID=" + id + "&Name=" + Name + "&ParentId=" + ParentId + "&Alias=" + Alias + "&LevelId=" + levelName;
        // A blank window is opened first and its location set afterwards, so an already open
        // window named AddNewArea is reused.
        string s = @"<Script language=javascript>mywin=window.open('','AddNewArea','status=no,scrollbars=0,width=500,height=200,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Loc) + "';mywin.focus();</script>";
        Response.Write(s);
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Alias = "";
        Name = "";
        // The current node becomes the parent of the new one, and ID, Name and Alias are blank.
        // levelName is null here because only btnEdit_Click fills it, on its own request.
        string Loc = "AddNewArea.aspx?ID=&Name=" + Name + "&ParentId=" + id + "&Alias=" + Alias + "&LevelId=" + levelName;
        string s = @"<Script language=javascript>mywin=window.open('','AddNewArea','status=no,scrollbars=0,width=500,height=200,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Loc) + "';mywin.focus();</script>";
        Response.Write(s);

    }
    protected void btnExit_Click(object sender, EventArgs e)
    {
        // Closes the pop-up and reloads the page that opened it.
        Response.Write("<script language='javascript'> {;self.window.close();window.opener.location.reload();} </script>");
    }
}
