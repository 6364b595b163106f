/*
 * Lets a user pick an area and tick the items of brands in a TreeView, then stores the ticked
 * items for that area in the FocusBrand table. On first load, createBrandXML writes a per-login
 * XML file of brands and their items, which XmlDataSource1 feeds to the tree. btnGo reads the
 * items already stored for the area over ODBC and ticks the matching tree nodes through
 * FindChildNodes, then enables saving. btnSave deletes the area's rows and inserts one row per
 * ticked leaf node. The tree is disabled on every load and re-enabled only after btnGo runs.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Web.UI.WebControls.WebParts;


public partial class FocusBrand :System.Web.UI.Page
{
	protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager2;
	protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.LinkButton lblArea;
	protected System.Web.UI.WebControls.TextBox txtAreaName;
	protected System.Web.UI.WebControls.Button btnGo;
	protected System.Web.UI.WebControls.Button btnSave;
	protected System.Web.UI.WebControls.Label lblErrorMsg;
	protected System.Web.UI.WebControls.TreeView TreeView1;
	    protected System.Web.UI.WebControls.XmlDataSource XmlDataSource1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divBrand;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        private string strQuery = "";
        private GenClass cmGen = new GenClass();
        private String strLoginId;
        private String strConn;
        private SqlConnection sqlCon;
        private SqlDataAdapter sqlDataAdapter;
        private SqlCommand sqlCmd;
        private GenClass objGen = new GenClass();
        private string strTablename = "";
        /// <summary>
        /// strWhereClause carries a node value across iterations of btnSave's loop and is reset
        /// when a "Brand" node is reached.
        /// </summary>
        private String ReportId1 = "", SerialNo1 = "", strWhereClause = "";
        private XmlTextWriter xmlWriterBrand;
        /// <summary>
        /// Static, so one field is shared by every instance of the page; createBrandXML uses it
        /// only to create and close an empty file.
        /// </summary>
        static FileStream writer;
        private OdbcConnection con;
        private string strAreaID;
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        private Export exp = new Export();
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            sqlCon = new SqlConnection(ConfigurationSettings.AppSettings.Get("SqlConnectionString"));
			strLoginId			= (string)Session["LoginId"];
            lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1);
            // TableName must be in the query string; a missing value throws on ToString before the
            // check below.
            strTablename = Request.QueryString["TableName"].ToString();
            if (!string.Equals(strTablename, "FocusBrand", StringComparison.OrdinalIgnoreCase))  // the one table the menu opens the page with
                throw new HttpException(400, "Unknown table name.");
            // The checked name is still bracket-quoted before it is put into SQL text.
            strTablename = QuoteTableName(strTablename);

            txtAreaName.Attributes.Add("readonly", "readonly");
            // Per-login file name, so each login builds and reads its own tree file.
            TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";

            // The file is rebuilt only on the first request; postbacks reuse the tree state that
            // is already loaded.
            if (!this.Page.IsPostBack)
            {
                if (File.Exists(Context.Server.MapPath(TextBox1.Text)))
                {
                    File.Delete(Context.Server.MapPath(TextBox1.Text));
                    createBrandXML();
                }

                else
                {
                    createBrandXML();
                }
            }
            TreeView1.Enabled = false;
        }

		protected void btnGo_Click(object sender, System.EventArgs e)
		{
            try
            {
                strConn = ConfigurationSettings.AppSettings.Get("ConnectionString");
                con = new OdbcConnection(strConn);
                OdbcCommand cmd = new OdbcCommand();

               
                // txtAreaID holds the area key, while txtAreaName is read-only and only tells
                // whether an area has been chosen.
                strAreaID = txtAreaID.Text;

                if (txtAreaName.Text != "")
                {

                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    // FOR XML PATH('') joins the area's item ids as ",A1,B2"; SUBSTRING from
                    // position 2 drops the leading comma to give "A1,B2", capped at 200000
                    // characters. Items that appear as UNKITEMID in PDistributor are left out.
                    strQuery = "SELECT SUBSTRING((SELECT ',' + PITEM.ITEMID FROM PITEM JOIN " + strTablename + " a ON PITEM.ITEMID=a.ITEMID WHERE AreaId = ? and PITEM.ITEMID NOT IN (SELECT UNKITEMID FROM PDistributor) ORDER BY BRAND FOR XML PATH('')),2,200000)";
                    cmd = new OdbcCommand(strQuery, con);
                    // ODBC binds ? placeholders by position, so the parameter name is ignored and
                    // only the order of Add calls matters.
                    cmd.Parameters.AddWithValue("@AreaId", strAreaID);
                    object item = cmd.ExecuteScalar();
                    string[] itemArray = null;

                    if (item != null && item != DBNull.Value)
                    {
                        itemArray = item.ToString().Split(new Char[] { ',' });

                        for (int i = 0; i < itemArray.Length; i++)
                        {
                            for (int j = 0; j < TreeView1.Nodes.Count; j++)
                            {
                                TreeNode objRoot = TreeView1.Nodes[j];
                                if (objRoot.ChildNodes.Count > 0)
                                {
                                    // Quote characters are stripped from each id before it is
                                    // compared with node values.
                                    FindChildNodes(TreeView1.Nodes[j], itemArray[i].Replace("'", ""));
                                }
                                else if (objRoot.Value != itemArray[i].Replace("'", ""))
                                {
                                    objRoot.Checked = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With nothing stored for the area, the XML file is rebuilt, which resets
                        // the tree to the unticked state.
                        if (File.Exists(Context.Server.MapPath(TextBox1.Text)))
                        {
                            File.Delete(Context.Server.MapPath(TextBox1.Text));
                            createBrandXML();
                        }

                        else
                        {
                            createBrandXML();
                        }
                    }

                    btnSave.Enabled = true;
                }
                else
                {
                    lblErrorMsg.Text = "Please select an Area";
                }
            }

            catch (Exception ex)
            {
                exp.WriteToLog("FocusBrand.aspx.cs :btnGo ", ex.ToString());
            }
            finally
            { if (con.State == ConnectionState.Open) { con.Close(); } }

            // Runs even after a failure, so the tree becomes editable whenever Go has been
            // pressed.
            TreeView1.Enabled = true;
        }

        /// <summary>
        /// Splits a possibly schema-qualified name on dots and bracket-quotes each part, e.g.
        /// "dbo.FocusBrand" becomes "[dbo].[FocusBrand]" and "FocusBrand" becomes "[FocusBrand]".
        /// </summary>
        private static string QuoteTableName(string name)
        {
            SqlCommandBuilder builder = new SqlCommandBuilder();
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = builder.QuoteIdentifier(parts[i]);
            return string.Join(".", parts);
        }

        /// <summary>
        /// Recursively ticks every leaf below trNode whose Value equals searchstring. A node that
        /// has a ticked leaf as a direct child is expanded, and if that node is at depth 2 its
        /// parent is expanded too. Any exception here is discarded, so btnGo continues with the
        /// next item.
        /// </summary>
        private void FindChildNodes(TreeNode trNode, string searchstring)
        {
            try
            {
                bool tnfound = false;
                for (int i = 0; i < trNode.ChildNodes.Count; i++)
                {
                    TreeNode trNode1 = trNode.ChildNodes[i];
                    if (trNode1.ChildNodes.Count == 0)
                    {
                        if (trNode1.Value == searchstring)
                        {
                            trNode1.Checked = true;
                            tnfound = true;
                        }
                    }
                    else
                    {
                        FindChildNodes(trNode1, searchstring);
                    }
                }

                if (tnfound)
                {
                    trNode.Expand();
                    if (trNode.Depth == 2)
                        trNode.Parent.Expand();
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the stored selection for the area: all its rows are deleted first, then each
        /// checked node is handled in turn.
        /// </summary>
        protected void btnSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				strAreaID		= txtAreaID.Text;

                // The delete completes before any insert, so a failure later in the loop leaves
                // the area with only the rows inserted so far; the catch message asks the user to
                // save again for this reason.
                strQuery = "DELETE FROM " + strTablename + " WHERE AREAID = @AreaId; ";
                sqlCon.Open();
                sqlCmd = new SqlCommand(strQuery, sqlCon);
                sqlCmd.Parameters.AddWithValue("@AreaId", strAreaID);
                sqlCmd.ExecuteNonQuery();
                sqlCmd.Dispose();
                sqlCon.Close();
               
                    int intCount;
                    String strValue,strName;
                    TreeNodeCollection childNodes;
                    int countNodes,j,k;

                    // CheckedNodes lists both parents and leaves; only nodes with no children lead
                    // to an insert.
                    foreach (TreeNode aNode in this.TreeView1.CheckedNodes)
                    {
                        intCount = 0;
                        strValue = aNode.Text;
                        strName = aNode.Value;

                        childNodes = aNode.ChildNodes;
                        countNodes = childNodes.Count;
                        for (j = 0; j < countNodes; j++)
                            if (childNodes[j].Checked == true)
                                intCount = intCount + 1;

                        if (strValue != "Brand")
                        {
                           for (k= 0;k< countNodes;k++)
                            {
                                if (intCount > 0)
                                {
                                    if (childNodes[k].Checked == true && strWhereClause.Contains(childNodes[k].Value) == false)
                                        strWhereClause = childNodes[k].Value;
                                }
                                else if (strWhereClause.Contains(childNodes[k].Value) == false)
                                    strWhereClause = childNodes[k].Value;
                            }

                            // A checked leaf is inserted with its Value as the item, the area id,
                            // and the AREACODE values returned by dbo.fnGetUserAreaParent for that
                            // area, each followed by a comma.
                            if (countNodes == 0 && intCount == 0)
                            {
                                strWhereClause = strName;

                                strQuery = "INSERT INTO " + strTablename + " VALUES (@Value, @AreaId, SUBSTRING((SELECT AREACODE + ',' FROM	dbo.fnGetUserAreaParent(@AreaId) FOR XML PATH('')),0,4000)); ";
                                sqlCon.Open();
                                sqlCmd = new SqlCommand(strQuery, sqlCon);
                                sqlCmd.Parameters.AddWithValue("@Value", strWhereClause);
                                sqlCmd.Parameters.AddWithValue("@AreaId", strAreaID);
                                sqlCmd.ExecuteNonQuery();
                                sqlCmd.Dispose();
                                sqlCon.Close();
                            }
                        }

                        // The root "Brand" node inserts nothing and clears strWhereClause.
                        if (strValue == "Brand")
                        {
                            strWhereClause = "";
                            continue;
                        }

                    
                        if (countNodes == 0)
                            intCount = 0;
                    }
			}	
			catch(Exception ex)
			{
				exp.WriteToLog("FocusBrand.aspx.cs :btnSave ", ex.ToString());
				lblErrorMsg.Text = "The selection could not be saved completely. Please select the items and save again.";
			}
            finally
            { if (sqlCon.State == ConnectionState.Open) { sqlCon.Close(); } }
		}

        /// <summary>
        /// Writes the tree file from scratch: a root &lt;Brand value="0"&gt;, one &lt;Brand1 name
        /// value&gt; per brand, and inside each one an &lt;Item value parentid&gt; element with the
        /// item name as text. Brands are filtered by Session["ItemClassificationCriteria"] when it
        /// is non-empty, and items listed as UNKITEMID in PDistributor are left out.
        /// </summary>
        private void createBrandXML()
        {
            TextBox1.Text = "treeImgs\\" + strLoginId + "Brand.XML";
            // Pointing the data source at the file here means the tree binds to the rebuilt
            // content.
            XmlDataSource1.DataFile = TextBox1.Text;
            // Creating and closing the file empties any previous content before the XmlTextWriter
            // opens it.
            writer = File.Create(Context.Server.MapPath(TextBox1.Text));
            writer.Close();
            xmlWriterBrand = new XmlTextWriter(Context.Server.MapPath(TextBox1.Text), null);

            DataSet ds = new DataSet();
            OdbcDataReader dr;
            OdbcDataReader dr1;
            string strSqlStr = "";
            string strKeyField, strSerialNo, strAlias, strKey, strItemCode;

            string strDB = "";
            string strQuery = "";

            strConn = ConfigurationSettings.AppSettings.Get("ConnectionString");
            strDB = ConfigurationSettings.AppSettings.Get("SqlConnectionString");

        // Distinct brand id and alias pairs from PItem drive the outer loop; each id is then
        // queried again for its name under the classification filter.
        strSqlStr = "select distinct BRANDID, BRANDalias from PItem";
        using (SqlConnection conn = new SqlConnection(strDB))
        {
            conn.Open();
            using (SqlCommand cmd = new SqlCommand(strSqlStr, conn))
            {
                sqlDataAdapter = new SqlDataAdapter(cmd);
                sqlDataAdapter.Fill(ds);
            }
        }

                DataTable THISTABLE = ds.Tables[0];
                xmlWriterBrand.WriteStartDocument();
                xmlWriterBrand.WriteWhitespace("\n");
                xmlWriterBrand.WriteStartElement("Brand");

                xmlWriterBrand.WriteAttributeString("value", "0");
                xmlWriterBrand.WriteWhitespace("\n");

                //loop for getting attributes.
                foreach (DataRow row in THISTABLE.Rows)
                {
                    ReportId1 = row[0].ToString();
                    SerialNo1 = row[1].ToString();

                    // Session["ItemClassificationCriteria"] is cast to string, so a missing value
                    // compares as null, which is not equal to "", and takes the filtered branch.
                    if (((String)Session["ItemClassificationCriteria"]) != "")
                    {
                        strSqlStr = "select distinct BRANDID Id, BRAND Name, BRANDALIAS alias from PItem where BRANDID = '" + ReportId1 + "' and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
                    }
                    else
                    {
                        strSqlStr = "select distinct BRANDID Id, BRAND Name, BRANDALIAS alias from PItem where BRANDID = '" + ReportId1 + "' ";
                    }

                    dr = objGen.SearchRecord(strConn, strSqlStr);
                    while (dr.Read())
                    {
                        strKeyField = dr["Name"].ToString();
                        strSerialNo = dr["Id"].ToString();
                        strAlias = dr["alias"].ToString();

                        xmlWriterBrand.WriteStartElement("Brand1");
                        xmlWriterBrand.WriteAttributeString("name", strKeyField);
                    xmlWriterBrand.WriteAttributeString("value", strSerialNo);
                    xmlWriterBrand.WriteWhitespace("\n");
                    xmlWriterBrand.WriteWhitespace("\t");

                    // Items are looked up by brand id and ordered by ITEMID, so each brand's
                    // children appear in id order.
                    strQuery = "SELECT DISTINCT PITEM.ITEMID AS Id, PITEM.ITEM as Name FROM PITEM WHERE BRANDID = '" + strSerialNo + "' and PITEM.ITEMID NOT IN (SELECT UNKITEMID FROM PDistributor) ORDER BY ITEMID"; 
                    dr1 = objGen.SearchRecord(strConn, strQuery);
                    while (dr1.Read())
                    {
                        strKey = dr1["Name"].ToString();
                        strItemCode = dr1["Id"].ToString();

                        xmlWriterBrand.WriteStartElement("Item");
                        xmlWriterBrand.WriteAttributeString("value", strItemCode);
                        xmlWriterBrand.WriteAttributeString("parentid", strSerialNo);
                        xmlWriterBrand.WriteString(strKey);
                        xmlWriterBrand.WriteFullEndElement();
                        xmlWriterBrand.WriteWhitespace("\n");
                    }
                    dr1.Close();

                    xmlWriterBrand.WriteFullEndElement();
                    xmlWriterBrand.WriteWhitespace("\n");
                }
                dr.Close();
            }

            // Closes the root element opened before the brand loop; the document is complete only
            // after WriteEndDocument and Close.
            xmlWriterBrand.WriteFullEndElement();
            xmlWriterBrand.WriteWhitespace("\n");
            xmlWriterBrand.WriteEndDocument();
            xmlWriterBrand.Close();

        }

        protected void TreeView1_SelectedNodeChanged2(object sender, EventArgs e)
        {

        }

        protected void TreeView1_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            
        }

        protected void MyLnkButton_Click(object sender, System.EventArgs e)
        {
            // The area id is URL-encoded, and apostrophes are turned into %27 because the URL is
            // placed inside a single-quoted JavaScript string below.
            string strPopUpUrl = "ViewAreaTreeImage.aspx?parentName=FocusBrand&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
            string strPopUpScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + strPopUpUrl + "';mywin.focus();</script>";
            Response.Write(strPopUpScript);
        }
	}
