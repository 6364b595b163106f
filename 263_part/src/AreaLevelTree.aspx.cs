/*
 * Builds an XML snapshot of the AreaLevelMaster hierarchy on every page load and, when a tree node
 * is clicked, opens a popup for adding an area level under that node. Page_Load takes a
 * process-wide lock and calls createNewXml, which walks the table from the fixed root id through
 * eleven nested levels of parameterised ODBC queries, writing one element per row. Each level's
 * rows are fetched by the parent row's LevelId, so the XML nesting follows the ParentId links.
 * TreeView1_SelectedNodeChanged resolves the clicked node's LevelId and ParentId, either from
 * fixed root values or by a name lookup, and writes a script that opens AddNewAreaLevel.aspx with
 * those three values.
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
using System.Security.Cryptography;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;

public partial class AreaLevelTree : System.Web.UI.Page
{
    /// <summary>
    /// Logger used only by the OdbcException handler in createNewXml to record the exception text
    /// under the method name.
    /// </summary>
    private Export exp = new Export();

    /// <summary>
    /// Helper whose SearchRecord returns the reader used for the name lookup in
    /// TreeView1_SelectedNodeChanged.
    /// </summary>
    private GenClass getRdr = new GenClass();

    /// <summary>
    /// One reader field per tree depth: rdrTree holds the root's children and rdr1 to rdr10 hold
    /// each deeper level, so eleven levels below the root are read in all.
    /// </summary>
    private OdbcDataReader rdrTree;
    private OdbcCommand parentcmd = new OdbcCommand();
    private OdbcCommand parentcmd1 = new OdbcCommand();
    private OdbcDataReader rdr;
    private OdbcDataReader rdr1;
    private OdbcDataReader rdr2;
    private OdbcDataReader rdr3;
    private OdbcDataReader rdr4;
    private OdbcDataReader rdr5;
    private OdbcDataReader rdr6;
    private OdbcDataReader rdr7;
    private OdbcDataReader rdr8;
    private OdbcDataReader rdr9;
    private OdbcDataReader rdr10;
    private OdbcDataReader rdrNext;
    /// <summary>
    /// Reassigned to a fresh connection for every query in createNewXml, so after the walk it
    /// refers only to the last connection opened.
    /// </summary>
    private OdbcConnection conn;
    private OdbcCommand cmd = new OdbcCommand();
    private SqlCommand scmd = new SqlCommand();

    private string firstParentId;
    private string firstParent;

    private string fetchTreeSql;
    private string levelId;
    private string parentId;

    private OdbcCommand objCmd = new OdbcCommand();

    private OdbcCommand fetchCmd = new OdbcCommand();

    private string strConn;
    private string str2;
    /// <summary>
    /// Relative path resolved through Server.MapPath on each call, so every request rewrites the
    /// same single file under the site's treeImgs folder.
    /// </summary>
    static string filePath = "treeImgs\\" + "AreaLevelTree.XML";
    /// <summary>
    /// Static, so one lock object is shared by every request in the application domain, and only
    /// one request at a time can rewrite the XML file.
    /// </summary>
    private static readonly object xmlFileLock = new object();

    /// <summary>
    /// Runs on every request, postbacks included, so the XML file is rebuilt before any node-click
    /// handler runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        // Fixed root of the hierarchy; TreeView1_SelectedNodeChanged checks for the same name and
        // id when the root node is clicked.
        firstParent = "World";
        firstParentId = "0000000001";
        // Serialising createNewXml stops two concurrent requests from opening the same file for
        // writing at once.
        lock (xmlFileLock)
        {
            createNewXml(firstParent, firstParentId);
        }
    }

    #region createNewXml

    /// <summary>
    /// Rewrites the XML file from scratch and nests child rows inside their parents. Example: a row
    /// Name "Asia", LevelId "0000000002" under the root becomes &lt;Asia text="0000000002"
    /// id="Asia" parent="…"&gt;, and its own children are then queried with ParentId "0000000002".
    /// Rows more than eleven levels below the root are never queried.
    /// </summary>
    public void createNewXml(String firstParent, String firstParentId)
    {
        // Progress markers kept in session state; ErrorPosition is overwritten before each level's
        // query, so its last value shows the deepest stage that was started.
        Session["ErrorLocation"] = "Error in AreaLevelTree.aspx.cs:In createNewXml()";
        Session["ErrorPosition"] = "Before OdbcConnection()";

        // XmlTextWriter creates or truncates the file at once, so an exception thrown before any
        // elements are written still leaves an emptied file.
        XmlTextWriter textWriter = new XmlTextWriter(System.Web.HttpContext.Current.Server.MapPath(filePath), null);
        try
        {
            textWriter.WriteStartDocument();
            textWriter.WriteWhitespace("\n");
            // The root element takes its name from firstParent and stays open until
            // WriteEndDocument closes it.
            textWriter.WriteStartElement(firstParent);
            textWriter.WriteAttributeString("text", str2);
            textWriter.WriteAttributeString("id", firstParentId);
            textWriter.WriteWhitespace("\n");

            // Every level runs this same query text; only the bound ParentId changes, taken from
            // the LevelId of the row one level up.
            fetchTreeSql = "SELECT * FROM AreaLevelMaster where ParentId=? order by ParentId";

            // CloseConnection ties this connection's lifetime to rdrTree, so closing the reader
            // also closes the connection.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            cmd = new OdbcCommand(fetchTreeSql, conn);
            cmd.Parameters.AddWithValue("@ParentId", firstParentId);
            rdrTree = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            Session["ErrorPosition"] = "After OdbcConnection()";

            // For each direct child of the root: write its start element, read and write all of
            // its descendants, then close it.
            while (rdrTree.Read())
            {
                // Name becomes the element name and the id attribute, while LevelId goes into the
                // text attribute and is also the key used to query the next level.
                String abc = rdrTree["Name"].ToString();
                String id1 = rdrTree["LevelId"].ToString();
                textWriter.WriteStartElement(abc);
                textWriter.WriteAttributeString("text", id1);
                textWriter.WriteAttributeString("id", abc);
                // The root's children take str2 as their parent value, while deeper rows take the
                // Name of the enclosing row.
                textWriter.WriteAttributeString("parent", str2);
                textWriter.WriteWhitespace("\n");

                Session["ErrorPosition"] = "Before SELECT Query:strQuery1";

                // A separate connection and reader is needed here because rdrTree is still open on
                // its own connection while this level is read.
                string strQuery1 = "SELECT * FROM AreaLevelMaster where ParentId =? order by ParentId";
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                conn.Open();
                cmd = new OdbcCommand(strQuery1, conn);
                cmd.Parameters.AddWithValue("@ParentId", id1);
                rdr1 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // The same pattern repeats down to rdr10: read a row, start its element, query its
                // children with its LevelId, recurse one level deeper, then close the child reader
                // and end the element.
                while (rdr1.Read())
                {
                    String abc1 = rdr1["Name"].ToString();
                    String id2 = rdr1["LevelId"].ToString();
                    textWriter.WriteWhitespace("\t");
                    textWriter.WriteStartElement(abc1);
                    textWriter.WriteAttributeString("text", id2);
                    textWriter.WriteAttributeString("id", abc1);
                    // Each level records the enclosing row's Name as its parent attribute, the
                    // same value that appears as that element's own name.
                    textWriter.WriteAttributeString("parent", abc);
                    textWriter.WriteWhitespace("\n");

                    Session["ErrorPosition"] = "Before SELECT Query :strQuery2";

                    string strQuery2 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    conn.Open();
                    cmd = new OdbcCommand(strQuery2, conn);
                    cmd.Parameters.AddWithValue("@ParentId", id2);
                    rdr2 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Third level down; each level nests one loop deeper and closes its own reader
                    // before the enclosing element is ended.
                    while (rdr2.Read())
                    {
                        String abc2 = rdr2["Name"].ToString();
                        String id3 = rdr2["LevelId"].ToString();
                        textWriter.WriteWhitespace("\t");
                        textWriter.WriteStartElement(abc2);
                        textWriter.WriteAttributeString("text", id3);
                        textWriter.WriteAttributeString("id", abc2);
                        textWriter.WriteAttributeString("parent", abc1);

                        Session["ErrorPosition"] = "Before SELECT Query :strQuery3";

                        String strQuery3 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                        conn.Open();
                        cmd = new OdbcCommand(strQuery3, conn);
                        cmd.Parameters.AddWithValue("@ParentId", id3);
                        rdr3 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                        // Fourth level: children of the row read from rdr2.
                        while (rdr3.Read())
                        {
                            String abc3 = rdr3["Name"].ToString();

                            String id4 = rdr3["LevelId"].ToString();

                            textWriter.WriteWhitespace("\t");
                            textWriter.WriteStartElement(abc3);
                            textWriter.WriteAttributeString("text", id4);
                            textWriter.WriteAttributeString("id", abc3);
                            textWriter.WriteAttributeString("parent", abc2);

                            Session["ErrorPosition"] = "Before SELECT Query :strQuery4";

                            String strQuery4 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                            conn.Open();
                            cmd = new OdbcCommand(strQuery4, conn);
                            cmd.Parameters.AddWithValue("@ParentId", id4);
                            rdr4 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                            // Fifth level: children of the row read from rdr3.
                            while (rdr4.Read())
                            {
                                String abc4 = rdr4["Name"].ToString();
                                String id5 = rdr4["LevelId"].ToString();
                                textWriter.WriteWhitespace("\t");
                                textWriter.WriteStartElement(abc4);
                                textWriter.WriteAttributeString("text", id5);
                                textWriter.WriteAttributeString("id", abc4);
                                textWriter.WriteAttributeString("parent", abc3);

                                Session["ErrorPosition"] = "Before SELECT Query :strQuery5";

                                String strQuery5 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                conn.Open();
                                cmd = new OdbcCommand(strQuery5, conn);
                                cmd.Parameters.AddWithValue("@ParentId", id5);
                                rdr5 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                // Sixth level: children of the row read from rdr4.
                                while (rdr5.Read())
                                {
                                    String abc5 = rdr5["Name"].ToString();
                                    String id6 = rdr5["LevelId"].ToString();
                                    textWriter.WriteWhitespace("\t");
                                    textWriter.WriteStartElement(abc5);
                                    textWriter.WriteAttributeString("text", id6);
                                    textWriter.WriteAttributeString("id", abc5);
                                    textWriter.WriteAttributeString("parent", abc4);

                                    Session["ErrorPosition"] = "Before SELECT Query :strQuery6";

                                    String strQuery6 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                    conn.Open();
                                    cmd = new OdbcCommand(strQuery6, conn);
                                    cmd.Parameters.AddWithValue("@ParentId", id6);
                                    rdr6 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                    // Seventh level: children of the row read from rdr5.
                                    while (rdr6.Read())
                                    {
                                        String abc6 = rdr6["Name"].ToString();
                                        String id7 = rdr6["LevelId"].ToString();
                                        textWriter.WriteWhitespace("\t");
                                        textWriter.WriteStartElement(abc6);
                                        textWriter.WriteAttributeString("text", id7);
                                        textWriter.WriteAttributeString("id", abc6);
                                        textWriter.WriteAttributeString("parent", abc5);

                                        Session["ErrorPosition"] = "Before SELECT Query :strQuery7";

                                        String strQuery7 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                        conn = new OdbcConnection("Driver={SQL Server};Server=dbserver.example;uid=<user>;pwd=<password>;Database=<database>");
                                        conn.Open();
                                        cmd = new OdbcCommand(strQuery7, conn);
                                        cmd.Parameters.AddWithValue("@ParentId", id7);
                                        rdr7 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                        // Eighth level: children of the row read from rdr6.
                                        while (rdr7.Read())
                                        {
                                            String abc7 = rdr7["Name"].ToString();
                                            String id8 = rdr7["LevelId"].ToString();
                                            textWriter.WriteWhitespace("\t");
                                            textWriter.WriteStartElement(abc7);
                                            textWriter.WriteAttributeString("text", id8);
                                            textWriter.WriteAttributeString("id", abc7);
                                            textWriter.WriteAttributeString("parent", abc6);

                                            Session["ErrorPosition"] = "Before SELECT Query :strQuery8";

                                            String strQuery8 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                            conn.Open();
                                            cmd = new OdbcCommand(strQuery8, conn);
                                            cmd.Parameters.AddWithValue("@ParentId", id8);
                                            rdr8 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                            // Ninth level: children of the row read from rdr7.
                                            while (rdr8.Read())
                                            {
                                                String abc8 = rdr8["Name"].ToString();
                                                String id9 = rdr8["LevelId"].ToString();
                                                textWriter.WriteWhitespace("\t");
                                                textWriter.WriteStartElement(abc8);
                                                textWriter.WriteAttributeString("text", id9);
                                                textWriter.WriteAttributeString("id", abc8);
                                                textWriter.WriteAttributeString("parent", abc7);

                                                Session["ErrorPosition"] = "Before SELECT Query :strQuery9";

                                                String strQuery9 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                                conn.Open();
                                                cmd = new OdbcCommand(strQuery9, conn);
                                                cmd.Parameters.AddWithValue("@ParentId", id9);
                                                rdr9 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                                // Tenth level: children of the row read from rdr8.
                                                while (rdr9.Read())
                                                {
                                                    String abc9 = rdr9["Name"].ToString();
                                                    String id10 = rdr9["LevelId"].ToString();
                                                    textWriter.WriteWhitespace("\t");
                                                    textWriter.WriteStartElement(abc9);
                                                    textWriter.WriteAttributeString("text", id10);
                                                    textWriter.WriteAttributeString("id", abc9);
                                                    textWriter.WriteAttributeString("parent", abc8);

                                                    Session["ErrorPosition"] = "Before SELECT Query :strQuery10";

                                                    String strQuery10 = "SELECT * FROM AreaLevelMaster where ParentId = ? order by ParentId";
                                                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                                    conn.Open();
                                                    cmd = new OdbcCommand(strQuery10, conn);
                                                    cmd.Parameters.AddWithValue("@ParentId", id10);
                                                    rdr10 = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                                                    // Deepest level read. No further query is run here,
                                                    // so each of these elements is closed as soon as its
                                                    // attributes are written and holds no child
                                                    // elements.
                                                    while (rdr10.Read())
                                                    {
                                                        String abc10 = rdr10["Name"].ToString();
                                                        String id11 = rdr10["LevelId"].ToString();
                                                        textWriter.WriteWhitespace("\t\t");
                                                        textWriter.WriteStartElement(abc10);
                                                        textWriter.WriteAttributeString("text", id11);
                                                        textWriter.WriteAttributeString("id", abc10);
                                                        textWriter.WriteAttributeString("parent", abc9);
                                                        textWriter.WriteWhitespace("\t");
                                                        // WriteFullEndElement always writes an explicit
                                                        // closing tag, even for elements with no children.
                                                        textWriter.WriteFullEndElement();
                                                        textWriter.WriteWhitespace("\n");
                                                    }
                                                    // Closing the reader also closes its connection
                                                    // because of CloseConnection; this happens before
                                                    // the enclosing element is ended.
                                                    rdr10.Close();
                                                    textWriter.WriteWhitespace("\t");
                                                    textWriter.WriteFullEndElement();
                                                    textWriter.WriteWhitespace("\n");
                                                }
                                                rdr9.Close();
                                                textWriter.WriteWhitespace("\t");
                                                textWriter.WriteFullEndElement();
                                                textWriter.WriteWhitespace("\n");
                                            }
                                            rdr8.Close();
                                            textWriter.WriteWhitespace("\t");
                                            textWriter.WriteFullEndElement();
                                            textWriter.WriteWhitespace("\n");
                                        }
                                        rdr7.Close();
                                        textWriter.WriteWhitespace("\t");
                                        textWriter.WriteFullEndElement();
                                        textWriter.WriteWhitespace("\n");
                                    }
                                    rdr6.Close();
                                    textWriter.WriteWhitespace("\t");
                                    textWriter.WriteFullEndElement();
                                    textWriter.WriteWhitespace("\n");
                                }
                                rdr5.Close();
                                textWriter.WriteWhitespace("\t");
                                textWriter.WriteFullEndElement();
                                textWriter.WriteWhitespace("\n");
                            }
                            rdr4.Close();
                            textWriter.WriteWhitespace("\t");
                            textWriter.WriteFullEndElement();
                            textWriter.WriteWhitespace("\n");
                        }
                        rdr3.Close();
                        textWriter.WriteWhitespace("\t");
                        textWriter.WriteFullEndElement();
                        textWriter.WriteWhitespace("\n");
                    }
                    rdr2.Close();
                    textWriter.WriteWhitespace("\t");
                    textWriter.WriteFullEndElement();
                    textWriter.WriteWhitespace("\n");
                }
                // Ends the root child's element once all of its descendants have been written.
                rdr1.Close();
                textWriter.WriteWhitespace("\t");
                textWriter.WriteFullEndElement();
                textWriter.WriteWhitespace("\n");
            }
            // Closing rdrTree releases the first connection opened in this method.
            rdrTree.Close();

            // WriteEndDocument closes any element still open, which here is only the root element.
            textWriter.WriteEndDocument();
            // Checks only the connection held in conn at this point, the last one opened during
            // the walk.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (OdbcException oe)
        {
            // Only ODBC failures are logged and swallowed; any other exception propagates to the
            // caller after the finally block runs.
            exp.WriteToLog("createNewXml()", oe.ToString());
        }
        finally
        {
            // Runs on success and on failure, so the file handle is released and whatever was
            // written so far is flushed.
            textWriter.Close();
        }
    }
    #endregion

    #region TreeView1_SelectedNodeChanged
    /// <summary>
    /// Builds the popup URL from the clicked node's level name, LevelId and ParentId and writes a
    /// script that opens it in a window named AddNewAreaLevel.
    /// </summary>
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        string levelName;

        // The root is matched by its display text and uses the same fixed values as Page_Load, so
        // no database lookup is needed.
        if (TreeView1.SelectedNode.Text == "World")
        {
            levelName = "World";
            levelId = "0000000001";
            // The root has no parent, so the literal text "null" is sent as its parentId.
            parentId = "null";
            string addNew;
            string Script;

            // Each value is URL-encoded on its own, so names with spaces or ampersands cannot
            // break the query string. Example: levelId 0000000001, levelName World gives
            // AddNewAreaLevel.aspx?levelId=0000000001&levelName=World&parentId=null.
            addNew = "AddNewAreaLevel.aspx?levelId=" + HttpUtility.UrlEncode(levelId) + "&levelName=" + HttpUtility.UrlEncode(levelName) + "&parentId=" + HttpUtility.UrlEncode(parentId);
            // The window is opened empty and then pointed at the URL; JavaScriptStringEncode
            // escapes quotes so the URL cannot end the single-quoted script string early.
            Script = "<Script language=javascript>mywin=window.open('','AddNewAreaLevel'," +
                                                    "'status=no,scrollbars=0,width=500,height=200,location=center,top=125');" +
                                                    "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(addNew) + "';mywin.focus();</script>";
            // Response.Write sends the script ahead of the page's normal markup, so it runs as
            // soon as the browser parses it.
            this.Response.Write(Script);
        }
        else
        {
            // Any node other than the root is identified only by its displayed text, so the lookup
            // depends on names being unique in AreaLevelMaster.
            levelName = TreeView1.SelectedNode.Text;
            // Doubling each single quote keeps a name such as O'Brien inside the SQL string
            // literal.
            string fetchIds = "Select LevelId,ParentId from AreaLevelMaster where Name='" + levelName.Replace("'", "''") + "'";
            rdrNext = getRdr.SearchRecord(strConn, fetchIds);

            // If several rows share the name, the values from the last row read win. If none
            // match, levelId and parentId keep their earlier values, which on a new page instance
            // are null and end up as empty query-string values.
            while (rdrNext.Read())
            {
                levelId = rdrNext["LevelId"].ToString();
                parentId = rdrNext["ParentId"].ToString();
            }
            // Closed before the script is built; the reader's connection handling is up to
            // SearchRecord.
            rdrNext.Close();

            string addNew;
            string Script;

            // Same URL shape as the root case. Example: Asia with LevelId 0000000002 under the
            // root gives levelId=0000000002&levelName=Asia&parentId=0000000001.
            addNew = "AddNewAreaLevel.aspx?levelId=" + HttpUtility.UrlEncode(levelId) + "&levelName=" + HttpUtility.UrlEncode(levelName) + "&parentId=" + HttpUtility.UrlEncode(parentId);
            Script = "<Script language=javascript>mywin=window.open('','AddNewAreaLevel'," +
                                                    "'status=no,scrollbars=0,width=500,height=200,location=center,top=125');" +
                                                    "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(addNew) + "';mywin.focus();</script>";
            // Written on the postback triggered by the node click, after Page_Load has already
            // rebuilt the XML file.
            this.Response.Write(Script);
        }
    }
    #endregion
}
