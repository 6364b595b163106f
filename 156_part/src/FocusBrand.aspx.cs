/*
 * Lets a user pick an area and choose which items, grouped under brands, belong to it, storing the
 * choice in the FocusBrand table. On first load it writes a per-login XML file holding a Brand >
 * Brand1 > Item hierarchy, which XmlDataSource1 feeds to TreeView1. btnGo_Click loads the area's
 * stored item IDs and checks the matching tree leaves, expanding their parents. btnSave_Click
 * deletes the area's rows and then inserts one row for each checked node that has no children. The
 * tree stays disabled until Go has run, and Save is enabled only by Go.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using System.Data.SqlClient;

public partial class FocusBrand : System.Web.UI.Page
{
    /// <summary>
    /// Login ID from the session; it names the per-user XML file, so each login gets its own tree
    /// data.
    /// </summary>
    string strLoginId;
    String strConn;
    SqlConnection sqlCon;
    SqlDataAdapter sqlDataAdapter;
    SqlCommand sqlCmd;
    XmlTextWriter xmlWriterBrand;
    private string strQuery = "";
    GenClass cmGen = new GenClass();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Static, so one field is shared by every instance of the page; createBrandXML uses it only to
    /// create the empty file and close it.
    /// </summary>
    static FileStream writer;
    String strTablename = "";
    private OdbcConnection con;
    string ReportId1 = "";
    string SerialNo1 = "";
    String strWhereClause = "";
    String strAreaID;

    /// <summary>
    /// Used to log exceptions caught in the Go and Save handlers.
    /// </summary>
    Export exp = new Export();

    protected void Page_Load(object sender, EventArgs e)
    {
        // SQL client connection used by btnSave_Click; btnGo_Click and createBrandXML open their
        // own connections.
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = (string)Session["LoginId"];
        lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 1);
        // A missing TableName query value makes ToString throw here.
        strTablename = Request.QueryString["TableName"].ToString();
        // Characters other than word characters and dots are stripped, then only "FocusBrand" in
        // any letter case is accepted. This matters because the name is spliced into SQL text in
        // btnGo_Click and btnSave_Click.
        strTablename = System.Text.RegularExpressions.Regex.Replace(strTablename, @"[^\w\.]", "");
        if (!string.Equals(strTablename, "FocusBrand", StringComparison.OrdinalIgnoreCase))  // the one table the menu opens the page with
            throw new HttpException(400, "Unknown table name.");
        // The area name can't be typed; btnGo_Click only checks that it is not empty before using
        // txtAreaID.
        txtAreaName.Attributes.Add("readonly", "readonly");

        TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";

        if (!this.Page.IsPostBack)
        {
            // Both branches rebuild the file, so each first visit shows current PItem data; an
            // existing file is deleted first.
            if (File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
            {
                File.Delete(HttpContext.Current.Server.MapPath(TextBox1.Text));
                createBrandXML();
            }
            else
            {
                createBrandXML();
            }

        }
        // Re-enabled at the end of btnGo_Click, which runs even after a logged exception.
        TreeView1.Enabled = false;
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // Uses the ODBC connection string, not the SqlConnectionString used by Page_Load.
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection(strConn);
            OdbcCommand cmd = new OdbcCommand();
            strAreaID = txtAreaID.Text;
            if (txtAreaName.Text != "")
            {
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // FOR XML PATH('') joins the item IDs into one string with a leading comma, and
                // SUBSTRING from position 2 drops that comma: rows A1 and B2 give ",A1,B2", which
                // becomes "A1,B2". The result is capped at 200000 characters. Items listed as
                // UNKITEMID in PDistributor are left out, the same filter createBrandXML uses.
                strQuery = "SELECT SUBSTRING((SELECT ',' + PITEM.ITEMID FROM PITEM JOIN " + strTablename + " a ON PITEM.ITEMID=a.ITEMID WHERE AreaId = ? and PITEM.ITEMID NOT IN (SELECT UNKITEMID FROM PDistributor) ORDER BY BRAND FOR XML PATH('')),2,200000)";
                cmd = new OdbcCommand(strQuery, con);
                // ODBC binds the ? placeholder by position, so the name "@AreaId" has no effect;
                // only the order of parameters counts.
                cmd.Parameters.AddWithValue("@AreaId", strAreaID);
                Object ret = cmd.ExecuteScalar();

                String[] strSplitArray = null;

                // Null or DBNull means the area has no stored items, so the XML is rebuilt instead
                // and the tree shows without stored checks.
                if (ret != null && ret != DBNull.Value)
                {
                    string strWhereClause = ret.ToString();
                    strSplitArray = strWhereClause.Split(',');

                    // Each stored ID is matched against every top-level node; nodes with children
                    // are searched recursively.
                    for (int i = 0; i < strSplitArray.Length; i++)
                    {
                        TreeView1.Nodes.Count.ToString();
                        for (int TreeViewCnt = 0; TreeViewCnt < TreeView1.Nodes.Count; TreeViewCnt++)
                        {
                            TreeNode trNode = TreeView1.Nodes[TreeViewCnt];
                            if (trNode.ChildNodes.Count > 0)
                            {
                                // Apostrophes are removed from the ID before it is compared with
                                // node values.
                                FindChildNodes(trNode, strSplitArray[i].Replace("'", ""));

                            }
                            else
                            {
                                if (trNode.Value != (strSplitArray[i].Replace("'", "")))
                                    trNode.Checked = true;
                            }
                        }
                    }
                }
                else if (File.Exists(HttpContext.Current.Server.MapPath(TextBox1.Text)))
                {
                    File.Delete(HttpContext.Current.Server.MapPath(TextBox1.Text));
                    createBrandXML();
                }
                else
                {
                    createBrandXML();
                }
                // Save becomes usable only after Go runs with an area name present.
                btnSave.Enabled = true;
            }
            else
            {
                lblErrorMsg.Text = "Please select an Area";
            }
        }
        catch (Exception ex)
        {
            // The exception is only logged; no message is shown to the user.
            exp.WriteToLog("FocusBrand.aspx.cs :btnGo ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        TreeView1.Enabled = true;
    }

    /// <summary>
    /// Walks trNode's subtree depth-first and checks every leaf whose Value equals searchstring.
    /// When a direct leaf of trNode matches, trNode is expanded, and if trNode is at depth 2 its
    /// parent is expanded as well. Any exception is swallowed, which leaves checks already made in
    /// place.
    /// </summary>
    private void FindChildNodes(TreeNode trNode, string searchstring)
    {
        try
        {
            bool expandNode = false;
            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {
                TreeNode nd = trNode.ChildNodes[i];
                if (nd.ChildNodes.Count == 0)
                {
                    if (nd.Value == searchstring)
                    {
                        nd.Checked = true;
                        expandNode = true;
                    }

                }
                else
                {
                    FindChildNodes(nd, searchstring);
                }
            }
            if (expandNode == true)
            {
                trNode.Expand();
                if (trNode.Depth == 2)
                {
                    trNode.Parent.Expand();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            strAreaID = txtAreaID.Text;
            int i;
            // Every stored row for the area is deleted first, so saving replaces the whole
            // selection. The delete and each insert run as separate commands on a reopened
            // connection, so an exception after the delete leaves only the rows inserted up to
            // that point.
            strQuery = "DELETE FROM " + strTablename + " WHERE AREAID = @AreaId; ";
            sqlCon.Open();
            sqlCmd = new SqlCommand(strQuery, sqlCon);
            sqlCmd.Parameters.AddWithValue("@AreaId", strAreaID);
            sqlCmd.ExecuteNonQuery();
            sqlCmd.Dispose();
            sqlCon.Close();

            // CheckedNodes holds checked nodes from every level of the tree, not only leaves.
            foreach (TreeNode tNode in TreeView1.CheckedNodes)
            {
                i = 0;
                string rootLabel = tNode.Text;
                string rootValue = tNode.Value;
                TreeNodeCollection NoOfChildnodes = tNode.ChildNodes;
                // i counts the directly checked children of this node; count is the number of all
                // its children.
                int count = NoOfChildnodes.Count;
                for (int j = 0; j < count; j++)
                {
                    if (NoOfChildnodes[j].Checked == true)
                    {
                        i++;
                    }
                }
                // The node labelled "Brand" is skipped, and strWhereClause is reset before the
                // next node.
                if (rootLabel != "Brand")
                {
                    bool checkFlag = tNode.Checked;
                    // For a node with children, the last child value not already contained in
                    // strWhereClause is kept (only checked children when any are checked). Leaves
                    // have no children, so this loop does not run for them.
                    for (int k = 0; k < count; k++)
                    {
                        if (i > 0)
                        {
                            if (NoOfChildnodes[k].Checked == true && !(strWhereClause.Contains(NoOfChildnodes[k].Value)))
                                strWhereClause = NoOfChildnodes[k].Value;
                        }
                        else
                        {
                            if (!(strWhereClause.Contains(NoOfChildnodes[k].Value)))
                                strWhereClause = NoOfChildnodes[k].Value;
                        }
                    }
                    // Only checked leaves insert a row; the leaf's own value becomes the item ID.
                    if (count == 0 && i == 0)
                    {
                        if (strWhereClause != rootValue)
                        {
                            strWhereClause = rootValue;
                        }

                        // VALUES has no column list, so the table's column order must be item ID,
                        // area ID, then parent codes. The parent codes come from
                        // fnGetUserAreaParent, joined with trailing commas such as "N1,S2,".
                        // SUBSTRING starting at 0 with length 4000 keeps at most 3999 characters.
                        strQuery = "INSERT INTO " + strTablename + " VALUES (@ItemId,@AreaId," +
                        "SUBSTRING((SELECT AREACODE + ',' FROM\tdbo.fnGetUserAreaParent(@AreaId) FOR XML PATH('')),0,4000)); ";

                        sqlCon.Open();
                        sqlCmd = new SqlCommand(strQuery, sqlCon);
                        sqlCmd.Parameters.AddWithValue("@ItemId", strWhereClause.ToString());
                        sqlCmd.Parameters.AddWithValue("@AreaId", strAreaID);
                        sqlCmd.ExecuteNonQuery();
                        sqlCmd.Dispose();
                        sqlCon.Close();
                    }
                }
                else
                {
                    strWhereClause = "";
                    continue;
                }
                if (count == 0)
                {
                    i = 0;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FocusBrand.aspx.cs :btnSave ", ex.ToString());
            // Shown in addition to the logged exception, since the delete may already have run.
            lblErrorMsg.Text = "Unable to save the selection. Please try again.";
        }
        finally
        {
            if (sqlCon.State == ConnectionState.Open)
            {
                sqlCon.Close();
            }
        }
    }

    private void createBrandXML()
    {
        // The tree binds to this file through XmlDataSource1.
        TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";
        XmlDataSource1.DataFile = TextBox1.Text;

        // Creates or truncates the file and closes it at once, so XmlTextWriter can then open the
        // path itself.
        writer = File.Create(HttpContext.Current.Server.MapPath(TextBox1.Text));
        writer.Close();

        // A null encoding makes XmlTextWriter write UTF-8.
        xmlWriterBrand = new XmlTextWriter(HttpContext.Current.Server.MapPath(TextBox1.Text), null);

        DataSet ds1 = new DataSet();
        string strBrand1 = "";
        string strItemHierarchy = "";
        string strQuery;
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // One pass per distinct brand ID and alias pair. r[0] is the brand ID used in the
        // per-brand query; r[1] is the alias.
        strQuery = "select distinct BRANDID, BRANDalias from PItem";

        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            conn.Open();

            using (SqlCommand cmd = new SqlCommand(strQuery, conn))
            {
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds1);
            }
        }
        DataTable myDataTable = ds1.Tables[0];
        xmlWriterBrand.WriteStartDocument();
        xmlWriterBrand.WriteWhitespace("\n");
        xmlWriterBrand.WriteStartElement("Brand"); //start of Brand
        xmlWriterBrand.WriteAttributeString("value", "0");
        xmlWriterBrand.WriteWhitespace("\n");

        foreach (DataRow r in myDataTable.Rows)
        {
            ReportId1 = r[0].ToString();
            SerialNo1 = r[1].ToString();

            // The session string is added as an extra SQL condition, with double quotes turned
            // into single quotes. A missing session value makes ToString throw, so the session
            // must hold at least an empty string.
            if ((string)Session["ItemClassificationCriteria"] != "")
                strBrand1 = "select distinct BRANDID Id, BRAND Name, BRANDALIAS alias from PItem where BRANDID = '" + ReportId1 + "' and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
            else
                strBrand1 = "select distinct BRANDID Id, BRAND Name, BRANDALIAS alias from PItem where BRANDID = '" + ReportId1 + "' ";

            // Each brand row opens its own reader, and each Brand1 row inside it opens another
            // reader for its items.
            OdbcDataReader reader = objGen.SearchRecord(strConn, strBrand1);

            while (reader.Read())
            {
                string Name = reader["Name"].ToString();
                string Id = reader["Id"].ToString();
                string alias = reader["alias"].ToString();

                // Writes one Brand1 element per brand, with the item elements nested inside it,
                // under the single Brand root that has value "0".
                xmlWriterBrand.WriteStartElement("Brand1");
                xmlWriterBrand.WriteAttributeString("name", Name);
                xmlWriterBrand.WriteAttributeString("value", Id);
                xmlWriterBrand.WriteWhitespace("\n");
                xmlWriterBrand.WriteWhitespace("\t");

                strItemHierarchy = "SELECT DISTINCT PITEM.ITEMID AS Id, PITEM.ITEM as Name FROM PITEM WHERE BRANDID = '" + Id + "' and PITEM.ITEMID NOT IN (SELECT UNKITEMID FROM PDistributor) ORDER BY ITEMID";
                OdbcDataReader reader1 = objGen.SearchRecord(strConn, strItemHierarchy);
                while (reader1.Read())
                {
                    string Name1 = reader1["Name"].ToString();
                    string Id1 = reader1["Id"].ToString();

                    // Each item carries its own ID and its brand's ID as parentid; its name is the
                    // element text.
                    xmlWriterBrand.WriteStartElement("Item");
                    xmlWriterBrand.WriteAttributeString("value", Id1);
                    xmlWriterBrand.WriteAttributeString("parentid", Id);
                    xmlWriterBrand.WriteString(Name1);
                    xmlWriterBrand.WriteFullEndElement();
                    xmlWriterBrand.WriteWhitespace("\n");

                }
                reader1.Close();

                xmlWriterBrand.WriteFullEndElement();
                xmlWriterBrand.WriteWhitespace("\n");
            }
            reader.Close();
        }
        xmlWriterBrand.WriteFullEndElement();
        xmlWriterBrand.WriteWhitespace("\n");
        xmlWriterBrand.WriteEndDocument();   //End of Brand
        xmlWriterBrand.Close();
    }

    /// <summary>
    /// Handler for a tree event; its body is empty.
    /// </summary>
    protected void TreeView1_SelectedNodeChanged2(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Handler for a tree event; its body is empty.
    /// </summary>
    protected void TreeView1_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
    {

    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Builds the URL of the area picker from the session's user area and the current area ID.
        // UrlEncode leaves apostrophes unencoded, so they are turned into %27 here, because the
        // URL is placed inside a single-quoted JavaScript string.
        string parentWinId = "ViewAreaTreeImage.aspx?parentName=FocusBrand&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
        string strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + parentWinId + "';mywin.focus();</script>";
        // The script is written to the response before the page markup and opens the area picker
        // in a 500 by 610 popup.
        Response.Write(strScript);
    }
}
