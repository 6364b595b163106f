/*
 * Rebuilds treeImgs/FetchedTree.xml on every request from the vw_AreaTreeView hierarchy, ready for
 * a tree view to load. The root item "India" is queried by parent name, and every deeper level is
 * queried by the AreaId of the row above. The hand-written nesting reaches at most eleven levels
 * under the root and queries no children for the deepest level. Every query opens its own
 * connection and reader, and the reader closes that connection when it is closed. A static lock
 * lets only one request write the shared file at a time.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Data.Odbc;

public partial class ViewAreaTree : System.Web.UI.Page
{
    #region Class Objects and Variable Declaration

    /// <summary>
    /// Logs ODBC errors caught while building the tree.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// The reader for the first level, the direct children of the root name; rdr1 to rdr10 serve
    /// the deeper levels in turn.
    /// </summary>
    OdbcDataReader rdrTree;
    OdbcCommand parentcmd = new OdbcCommand();
    OdbcCommand parentcmd1 = new OdbcCommand();
    /// <summary>
    /// Replaced with a new connection before each query, so after the loops it holds only the most
    /// recently opened one.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd = new OdbcCommand();
    SqlCommand scmd = new SqlCommand();
    OdbcCommand objCmd = new OdbcCommand();
    OdbcCommand fetchCmd = new OdbcCommand();
    /// <summary>
    /// These are fields, not locals, so the finally block in createNewXml can reach any reader
    /// still open when an exception leaves the nesting.
    /// </summary>
    OdbcDataReader rdr1;
    OdbcDataReader rdr2;
    OdbcDataReader rdr3;
    OdbcDataReader rdr4;
    OdbcDataReader rdr5;
    OdbcDataReader rdr6;
    OdbcDataReader rdr7;
    OdbcDataReader rdr8;
    OdbcDataReader rdr9;
    OdbcDataReader rdr10;

    /// <summary>
    /// The root name is written as the top item and as the parent attribute of first-level items,
    /// separate from the array used to query them.
    /// </summary>
    string rootName;

    /// <summary>
    /// Static, so the lock is shared by all requests in the application and not just this page
    /// instance.
    /// </summary>
    private static readonly object treeXmlLock = new object();

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // Stored in session so an error logged further down reports where the build was.
        Session["ErrorLocation"] = "Error in AreaTreeView.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before createNewXml()";
        try
        {
            rootName = "India";
            // Splitting on commas gives one entry per top-level query; "India" has no comma, so
            // the array holds just one name.
            string[] str = rootName.Split(',');
            createNewXml(str);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Page_Load()", ex.ToString());
        }

    }

    /// <summary>
    /// Writes a tree element holding one root item, then walks the hierarchy depth-first and nests
    /// each child item inside its parent's element before closing the parent.
    /// </summary>
    public void createNewXml(string[] treeNodeArray)
    {
        // The file path is fixed, so two requests writing at once would interleave their output in
        // the same file; the lock runs them one after another.
        lock (treeXmlLock)
        {
        // A null encoding makes XmlTextWriter write UTF-8, and it creates or overwrites the file
        // at once.
        XmlTextWriter xmlWritter = new XmlTextWriter(HttpContext.Current.Server.MapPath("treeImgs\\FetchedTree.xml"), null);
        Session["ErrorLocation"] = "Error in AreaTreeView.aspx.cs:In createNewXml()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        try
        {
            xmlWritter.WriteStartDocument();
            xmlWritter.WriteWhitespace("\n");
            // The outer element carries the id "0", and the root item below gets the root name as
            // both its text and its id.
            xmlWritter.WriteStartElement("tree");
            xmlWritter.WriteAttributeString("id", "0");
            xmlWritter.WriteWhitespace("\n");
            xmlWritter.WriteStartElement("item");
            xmlWritter.WriteAttributeString("text", rootName);
            xmlWritter.WriteAttributeString("id", rootName);
            xmlWritter.WriteWhitespace("\n");

            // Every name in the array is queried as a parent, and all matches are nested under the
            // single root item opened above.
            for (int i = 0; i < treeNodeArray.Length; i++)
            {
                // The top level is matched on the Parent column with a bound name; every deeper
                // level is matched on ParentId.
                string strQuery = "SELECT * FROM vw_AreaTreeView where Parent=?";
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                conn.Open();
                cmd = new OdbcCommand(strQuery, conn);
                cmd.Parameters.AddWithValue("@Parent", treeNodeArray[i]);
                // CloseConnection ties the connection to the reader, so closing the reader also
                // closes the connection it opened.
                rdrTree = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Each depth updates this marker before it queries, so a logged error shows the
                // deepest level reached.
                Session["ErrorPosition"] = "After OdbcConnection()";
                while (rdrTree.Read())
                {
                    string strChildName = rdrTree["ChildName"].ToString();
                    string strAreaId = rdrTree["AreaId"].ToString();
                    xmlWritter.WriteStartElement("item");
                    // The text attribute holds the numeric AreaId and the id attribute holds the
                    // ChildName, so a tree control shows the id and keys on the name.
                    xmlWritter.WriteAttributeString("text", strAreaId);
                    xmlWritter.WriteAttributeString("id", strChildName);
                    // The parent is named by the root name, not by the entry in treeNodeArray.
                    xmlWritter.WriteAttributeString("parent", rootName);
                    xmlWritter.WriteWhitespace("\n");

                    Session["ErrorPosition"] = "Before SELECT Query:strQuery1";
                    // AreaId is parsed as an int and placed into the SQL; a non-numeric or null
                    // value, which ToString turns into an empty string, throws FormatException,
                    // which the OdbcException handler does not catch, so it passes to the caller
                    // after the finally block runs.
                    string strQuery1 = "SELECT * FROM vw_AreaTreeView where ParentId = "+int.Parse(strAreaId);
                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    conn.Open();
                    cmd = new OdbcCommand(strQuery1, conn);
                    rdr1 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    // For example, a row with AreaId 5 and ChildName North under India, and a row
                    // with AreaId 12 and ChildName Delhi whose ParentId is 5, give an item with
                    // text 5, id North and parent India that contains an item with text 12, id
                    // Delhi and parent North.
                    while (rdr1.Read())
                    {
                        string strChildName1 = rdr1["ChildName"].ToString();
                        string strAreaId1 = rdr1["AreaId"].ToString();
                        xmlWritter.WriteWhitespace("\t");
                        xmlWritter.WriteStartElement("item");
                        xmlWritter.WriteAttributeString("text", strAreaId1);
                        xmlWritter.WriteAttributeString("id", strChildName1);
                        // Each child records its parent's ChildName, not its AreaId, matching how
                        // the id attribute is filled.
                        xmlWritter.WriteAttributeString("parent", strChildName);
                        xmlWritter.WriteWhitespace("\n");

                        Session["ErrorPosition"] = "Before SELECT Query :strQuery2";
                        string strQuery2 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId1);
                        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                        conn.Open();
                        cmd = new OdbcCommand(strQuery2, conn);
                        rdr2 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                        // The same pattern repeats at every depth: read a row, open its item
                        // element, query its children by AreaId, then close the element.
                        while (rdr2.Read())
                        {
                            string strChildName2 = rdr2["ChildName"].ToString();
                            string strAreaId2 = rdr2["AreaId"].ToString();
                            xmlWritter.WriteWhitespace("\t");
                            xmlWritter.WriteStartElement("item");
                            xmlWritter.WriteAttributeString("text", strAreaId2);
                            xmlWritter.WriteAttributeString("id", strChildName2);
                            xmlWritter.WriteAttributeString("parent", strChildName1);

                            Session["ErrorPosition"] = "Before SELECT Query :strQuery3";
                            // Every level opens one more connection, so the depth of the current
                            // path sets how many connections are open at once.
                            string strQuery3 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId2);
                            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                            conn.Open();
                            cmd = new OdbcCommand(strQuery3, conn);
                            rdr3 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                            while (rdr3.Read())
                            {
                                string strChildName3 = rdr3["ChildName"].ToString();
                                string strAreaId3 = rdr3["AreaId"].ToString();
                                xmlWritter.WriteWhitespace("\t");
                                xmlWritter.WriteStartElement("item");
                                xmlWritter.WriteAttributeString("text", strAreaId3);
                                xmlWritter.WriteAttributeString("id", strChildName3);
                                xmlWritter.WriteAttributeString("parent", strChildName2);

                                Session["ErrorPosition"] = "Before SELECT Query :strQuery4";
                                string strQuery4 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId3);
                                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                conn.Open();
                                cmd = new OdbcCommand(strQuery4, conn);
                                rdr4 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                while (rdr4.Read())
                                {
                                    string strChildName4 = rdr4["ChildName"].ToString();
                                    string strAreaId4 = rdr4["AreaId"].ToString();
                                    xmlWritter.WriteWhitespace("\t");
                                    xmlWritter.WriteStartElement("item");
                                    xmlWritter.WriteAttributeString("text", strAreaId4);
                                    xmlWritter.WriteAttributeString("id", strChildName4);
                                    xmlWritter.WriteAttributeString("parent", strChildName3);

                                    Session["ErrorPosition"] = "Before SELECT Query :strQuery5";
                                    string strQuery5 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId4);
                                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                    conn.Open();
                                    cmd = new OdbcCommand(strQuery5, conn);
                                    rdr5 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                    while (rdr5.Read())
                                    {
                                        string strChildName5 = rdr5["ChildName"].ToString();
                                        string strAreaId5 = rdr5["AreaId"].ToString();
                                        xmlWritter.WriteWhitespace("\t");
                                        xmlWritter.WriteStartElement("item");
                                        xmlWritter.WriteAttributeString("text", strAreaId5);
                                        xmlWritter.WriteAttributeString("id", strChildName5);
                                        xmlWritter.WriteAttributeString("parent", strChildName4);

                                        Session["ErrorPosition"] = "Before SELECT Query :strQuery6";
                                        string strQuery6 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId5);
                                        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                        conn.Open();
                                        cmd = new OdbcCommand(strQuery6, conn);
                                        rdr6 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                        while (rdr6.Read())
                                        {
                                            string strChildName6 = rdr6["ChildName"].ToString();
                                            string strAreaId6 = rdr6["AreaId"].ToString();
                                            xmlWritter.WriteWhitespace("\t");
                                            xmlWritter.WriteStartElement("item");
                                            xmlWritter.WriteAttributeString("text", strAreaId6);
                                            xmlWritter.WriteAttributeString("id", strChildName6);
                                            xmlWritter.WriteAttributeString("parent", strChildName5);

                                            Session["ErrorPosition"] = "Before SELECT Query :strQuery7";
                                            string strQuery7 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId6);
                                            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                            conn.Open();
                                            cmd = new OdbcCommand(strQuery7, conn);
                                            rdr7 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                            while (rdr7.Read())
                                            {
                                                string strChildName7 = rdr7["ChildName"].ToString();
                                                string strAreaId7 = rdr7["AreaId"].ToString();
                                                xmlWritter.WriteWhitespace("\t");
                                                xmlWritter.WriteStartElement("item");
                                                xmlWritter.WriteAttributeString("text", strAreaId7);
                                                xmlWritter.WriteAttributeString("id", strChildName7);
                                                xmlWritter.WriteAttributeString("parent", strChildName6);

                                                Session["ErrorPosition"] = "Before SELECT Query :strQuery8";
                                                string strQuery8 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId7);
                                                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                                conn.Open();
                                                cmd = new OdbcCommand(strQuery8, conn);
                                                rdr8 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                                while (rdr8.Read())
                                                {
                                                    string strChildName8 = rdr8["ChildName"].ToString();
                                                    string strAreaId8 = rdr8["AreaId"].ToString();
                                                    xmlWritter.WriteWhitespace("\t");
                                                    xmlWritter.WriteStartElement("item");
                                                    xmlWritter.WriteAttributeString("text", strAreaId8);
                                                    xmlWritter.WriteAttributeString("id", strChildName8);
                                                    xmlWritter.WriteAttributeString("parent", strChildName7);

                                                    Session["ErrorPosition"] = "Before SELECT Query :strQuery9";
                                                    string strQuery9 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId8);
                                                    conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                                    conn.Open();
                                                    cmd = new OdbcCommand(strQuery9, conn);
                                                    rdr9 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                                    while (rdr9.Read())
                                                    {
                                                        string strChildName9 = rdr9["ChildName"].ToString();
                                                        string strAreaId9 = rdr9["AreaId"].ToString();
                                                        xmlWritter.WriteWhitespace("\t");
                                                        xmlWritter.WriteStartElement("item");
                                                        xmlWritter.WriteAttributeString("text", strAreaId9);
                                                        xmlWritter.WriteAttributeString("id", strChildName9);
                                                        xmlWritter.WriteAttributeString("parent", strChildName8);

                                                        Session["ErrorPosition"] = "Before SELECT Query :strQuery10";
                                                        string strQuery10 = "SELECT * FROM vw_AreaTreeView where ParentId = " + int.Parse(strAreaId9);
                                                        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                                                        conn.Open();
                                                        cmd = new OdbcCommand(strQuery10, conn);
                                                        rdr10 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                                                        // The deepest level written; no query for its
                                                        // children exists, so any deeper areas in the view
                                                        // are left out of the file.
                                                        while (rdr10.Read())
                                                        {
                                                            string strChildName10 = rdr10["ChildName"].ToString();
                                                            string strAreaId10 = rdr10["AreaId"].ToString();
                                                            // Two tabs here only indent the output and do not
                                                            // change the structure.
                                                            xmlWritter.WriteWhitespace("\t\t");
                                                            xmlWritter.WriteStartElement("item");
                                                            xmlWritter.WriteAttributeString("text", strAreaId10);
                                                            xmlWritter.WriteAttributeString("id", strChildName10);
                                                            xmlWritter.WriteAttributeString("parent", strChildName9);

                                                            xmlWritter.WriteWhitespace("\t");
                                                            // WriteFullEndElement always writes an explicit
                                                            // closing item tag, even for an item with no
                                                            // children, instead of a self-closing tag.
                                                            xmlWritter.WriteFullEndElement();
                                                            xmlWritter.WriteWhitespace("\n");

                                                        }
                                                        // Closing the reader also closes the connection
                                                        // opened for this level.
                                                        rdr10.Close();

                                                        xmlWritter.WriteWhitespace("\t");
                                                        // Closes the parent item only after all of its
                                                        // children have been written, which nests them
                                                        // inside it.
                                                        xmlWritter.WriteFullEndElement();
                                                        xmlWritter.WriteWhitespace("\n");

                                                    }
                                                    rdr9.Close();

                                                    xmlWritter.WriteWhitespace("\t");
                                                    xmlWritter.WriteFullEndElement();
                                                    xmlWritter.WriteWhitespace("\n");

                                                }
                                                rdr8.Close();

                                                xmlWritter.WriteWhitespace("\t");
                                                xmlWritter.WriteFullEndElement();
                                                xmlWritter.WriteWhitespace("\n");

                                            }
                                            rdr7.Close();

                                            xmlWritter.WriteWhitespace("\t");
                                            xmlWritter.WriteFullEndElement();
                                            xmlWritter.WriteWhitespace("\n");

                                        }
                                        rdr6.Close();

                                        xmlWritter.WriteWhitespace("\t");
                                        xmlWritter.WriteFullEndElement();
                                        xmlWritter.WriteWhitespace("\n");

                                    }
                                    rdr5.Close();

                                    xmlWritter.WriteWhitespace("\t");
                                    xmlWritter.WriteFullEndElement();
                                    xmlWritter.WriteWhitespace("\n");
                                }
                                rdr4.Close();

                                xmlWritter.WriteWhitespace("\t");
                                xmlWritter.WriteFullEndElement();
                                xmlWritter.WriteWhitespace("\n");

                            }
                            rdr3.Close();

                            xmlWritter.WriteWhitespace("\t");
                            xmlWritter.WriteFullEndElement();
                            xmlWritter.WriteWhitespace("\n");

                        }
                        rdr2.Close();

                        xmlWritter.WriteWhitespace("\t");
                        xmlWritter.WriteFullEndElement();
                        xmlWritter.WriteWhitespace("\n");

                    }
                    rdr1.Close();

                    // Closes a first-level item after its whole subtree has been written.
                    xmlWritter.WriteFullEndElement();
                    xmlWritter.WriteWhitespace("\n");
                }
                // Closed after every first-level row, before the next name in the array is
                // queried.
                rdrTree.Close();
             }

              // The two closes end the root item and then the tree element, in that order.
              xmlWritter.WriteEndElement();
              xmlWritter.WriteEndElement();
             // Ends the document, closing any element still open, before the file is closed.
             xmlWritter.WriteEndDocument();
             xmlWritter.Close();


        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged; the partly written file stays on disk.
            exp.WriteToLog("createNewXml()", ex.ToString());
        }
        finally
        {
            // Runs on success and on failure, so the file handle is released either way.
            xmlWritter.Close();
            // Readers that ran to the end are already closed; only those cut short by an exception
            // are closed here, which also closes their connections.
            OdbcDataReader[] readers = { rdrTree, rdr1, rdr2, rdr3, rdr4, rdr5, rdr6, rdr7, rdr8, rdr9, rdr10 };
            foreach (OdbcDataReader reader in readers)
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            // The connection last stored in the field is closed as well.
            if (conn != null)
                conn.Close();
        }
        }
    }
}
