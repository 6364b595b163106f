/*
 * Lets a user reorder the areas of one area level and save that order as each area's DisplayOrder.
 * Page_Load fills the level combo and the area list, then applies a pending move passed in the
 * query string, and finally enables the Save and Change Order buttons from a per-login role XML
 * file. The up and down buttons reorder the list in place, btAdd_Click writes positions 1..n back
 * to areatree with audit entries, and btnUpdateDisp_Click opens a popup for the selected area. The
 * chosen level travels between requests in Session["sessLevel"], and every list query goes through
 * FillDropDown with positional ODBC parameters.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using CL;

 /// <summary>
 /// Code-behind for the area sequence page; every list query limits areas to those whose
 /// AreaParentId text contains one of the login's mapped UserAreaId values.
 /// </summary>
 public class AreaSequence : System.Web.UI.Page
 {
     #region private data block
     /// <summary>
     /// Provides the area label text and GetNextID.
     /// </summary>
     private GenClass cmGen =new GenClass();
     /// <summary>
     /// Its reorderList moves the selected list item; the bool picks the direction, with true used
     /// by the up button.
     /// </summary>
     private Report Move = new Report();
     /// <summary>
     /// Holds "Up" or "Down" only inside a click handler, which then copies it to
     /// Session["sessbuttonClick"].
     /// </summary>
     private string buttonClick="";
     private int maxCount;
     private int firstAdd;
     private string strConn;
     private string strsql;
     private OdbcConnection conn = new OdbcConnection();
     /// <summary>
     /// DispOrder and areaId are set by btnUpdateDisp_Click from its reader loop; a new page object
     /// is built for each request, so they are null until that loop reads a row.
     /// </summary>
     private string DispOrder;
     private string areaId;
     private OdbcDataReader rdr;
     private OdbcCommand cmd;
     private Export exp = new Export();
     /// <summary>
     /// Area name shown at the target position before a query-string move; stays null on requests
     /// that do not apply one.
     /// </summary>
     private string oldArea;
     private string strLoginId;
     private string strAreaId;
     private string strAreaName;
     /// <summary>
     /// Audit text written before each row update in btAdd_Click; Page_Load rebuilds it on every
     /// request.
     /// </summary>
     private string valuesBeforeOperation = "";
        private string valuesAfterOperation = "";
     /// <summary>
     /// Used only for AddToAuditLog calls.
     /// </summary>
     private AreaTree areaObj = new AreaTree();
     #endregion

     #region controls
     protected HtmlHead Head1;
     protected Label lblAreaLevel;
     protected DropDownList cmbLevel;
     protected Label lblAreaList;
     protected ListBox lbAreaSequence;
     protected Button btnRowsUP;
     protected Button btnRowDown;
     protected Label lblErrorMsg;
     protected Button btAdd;
     protected Button btnUpdateDisp;
     /// <summary>
     /// Receives the role XML node values and is read back to decide which buttons are enabled.
     /// </summary>
     protected ListBox lbNodes;
     protected HtmlForm Form1;
     #endregion

     /// <summary>
     /// Runs on every request; the list binding and query-string move happen only on the first
     /// load, while the role check runs every time.
     /// </summary>
     protected void Page_Load(object sender, EventArgs e)
     {
     
         // ErrorLocation and ErrorPosition are breadcrumbs updated as the page progresses,
         // presumably read by a shared error handler.
         Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In Page_Load()";
         Session["ErrorPosition"] = "Before call to fillCombo()";
         strConn = ConfigurationSettings.AppSettings["connectionstring"];
         strLoginId = (string)Session["LoginId"];
         strAreaId = (string)Session["UserAreaID"];
         //'*-- These properties for securing the controls
            #region Initialize
         btAdd.Enabled = false;
         // Both buttons start disabled and are turned on only by the role check at the end of this
         // method.
         btnUpdateDisp.Enabled = false;
            #endregion
         try
         {
             if (!Page.IsPostBack)
             {

                 #region FillCombo
                 fillCombo();
                 strAreaName = cmGen.getLabelName("AREA");
                 // Drops the last two characters of the configured area label before adding the
                 // suffix, so the label must be at least two characters long.
                 lblAreaLevel.Text = strAreaName.Substring(0, strAreaName.Length - 2) + " Level :";
                 lblAreaList.Text = strAreaName.Substring(0, strAreaName.Length - 2) + " List :";
                 #endregion

                 #region For Display Order
                 // These parameters describe a move of one list item from position oldDispOrder to
                 // newDispOrder, both 1-based.
                 string parOldOrder = Request.QueryString["oldDispOrder"];
                 string parNewDisplayOrder = Request.QueryString["newDispOrder"];
                 string parAreaId = Request.QueryString["areaId"];
                 if (parNewDisplayOrder != null)
                 {
                     // A target beyond the list length is rejected; the count here comes from the
                     // list that fillCombo just bound.
                     if (int.Parse(parNewDisplayOrder) > lbAreaSequence.Items.Count)
                         lblErrorMsg.Text = "Display order should not greater than the number of Area level Sequences";
                     else
                     {
                         string parAreaName = "";
                         // Rebinds the list for the level stored in the session, so the positions
                         // refer to that level's current order.
                         lbAreaSequence.DataSource = this.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
                             "SELECT Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name," +
                             "AreaId AS Id, DisplayOrder from areatree,subgroupmaster,arealevelsequence " +
                             "where subgroupmaster.id=areatree.areaid " +
                             " and areatree.levelid=arealevelsequence.levelid "+
                             "and areatree.levelid=? " +
                             "and AreaId in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping "+ 
                                             "where UserId = ? ) "+
                                             "as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') "+
                             "order by case when DisplayOrder = 0 then 9999 else DisplayOrder end, name",
                             Convert.ToString(Session["sessLevel"]), strLoginId ?? "");
                         lbAreaSequence.DataTextField = "Name";
                         lbAreaSequence.DataValueField = "id";
                         lbAreaSequence.DataBind();
                         Session["ErrorPosition"] = "After binding lbAreaSequence";
                         // Strips the trailing " (n)" suffix by cutting at the last space, e.g.
                         // "North Zone (3)" gives "North Zone".
                         parAreaName = lbAreaSequence.Items[int.Parse(parOldOrder) - 1].Text.
                                                                Remove(lbAreaSequence.Items[int.Parse(parOldOrder) - 1].Text.
                                                                                    LastIndexOf(' '));
                   
                                                 // New item keeps the moved area's id as its value
                                                 // but shows the requested order, e.g. "North Zone
                                                 // (4)".
                                                 ListItem listAreaName = new ListItem(parAreaName + " (" + parNewDisplayOrder + ")", lbAreaSequence.Items[int.Parse(parOldOrder) - 1].Value);
                                               // Records the name currently at the target position
                                               // for the audit text.
                                               oldArea = lbAreaSequence.Items[int.Parse(parNewDisplayOrder) - 1].Text.
                                                                                Remove(lbAreaSequence.Items[int.Parse(parNewDisplayOrder) - 1].Text.
                                                                                            LastIndexOf(' '));

                     // Moving down (old less than new) inserts first and removes after, because
                     // removing first would shift the target index. Example with A,B,C,D,E, old 2,
                     // new 4: insert at index 4 gives A,B,C,D,X,E, then removing index 1 gives
                     // A,C,D,X,E, so X sits at position 4.
                     if ((int.Parse(parOldOrder) - int.Parse(parNewDisplayOrder)) < 0)
                     {
                        lbAreaSequence.Items.Insert(int.Parse(parNewDisplayOrder),listAreaName);
                        lbAreaSequence.Items.RemoveAt(int.Parse(parOldOrder) - 1);
                     }
                     else if ((int.Parse(parOldOrder) - int.Parse(parNewDisplayOrder)) > 0)
					 {
					    // Moving up removes first, then inserts at the 0-based target. Example
					    // with old 4, new 2: removing D gives A,B,C,E, and inserting at index 1
					    // gives A,X,B,C,E. When old equals new, nothing changes.
					    lbAreaSequence.Items.RemoveAt(int.Parse(parOldOrder) - 1);
                        lbAreaSequence.Items.Insert(int.Parse(parNewDisplayOrder)-1, listAreaName);

					 }
                                        // The role check further down resets this button and
                                        // decides its final state.
                                        btAdd.Enabled = true;
					
                     }
                 }
                 #endregion
                 Session["ErrorPosition"] = "After call to fillCombo()";
                 // Selects the first item so the up, down and popup actions have a starting
                 // selection.
                 lbAreaSequence.SelectedIndex = 0;
             }
             // On requests without a query-string move, oldArea is null and the text simply ends
             // in "Area".
             valuesBeforeOperation = "Before Changes in AreaSequence Record with Area" + oldArea;
         }
         catch (OdbcException optException)
         {
             // Only ODBC errors are caught and logged; other exceptions leave this try block
             // unhandled.
             exp.WriteToLog("AreaSequence.aspx.cs:In Page_Load() Function", optException.ToString());
         }
         //'*-- Code for securing the controls.
         XmlTextReader myXmlTextReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
         // The role file path is built from the login id under treeimgs; whitespace nodes are
         // skipped so they do not reach lbNodes.
         myXmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
         // Without a resolver, external DTDs and entities referenced by the file are not fetched.
         myXmlTextReader.XmlResolver = null;

         // Create a new 'XmlDocument' object.
         XmlDocument myXmlDocument = new XmlDocument();
         myXmlDocument.Load(myXmlTextReader);
         // Close XmlTextReader
         myXmlTextReader.Close();

         // Call the recursive function to traverse the Xml Document.
         XmlNode nodTop = myXmlDocument.DocumentElement;
         // Walks the whole document and collects every node value, which means text and
         // attribute-free content such as permission captions.
         AddWithChildren(nodTop, 1);
         // Overrides any earlier enabling, so only the role file decides whether Save is
         // available.
         btAdd.Enabled = false;
         // Each collected caption is matched exactly; "Area Sequence - Update" enables Save and
         // "Area Sequence - UpdateOrder" enables the popup button.
         foreach (ListItem addItem in lbNodes.Items)
         {  switch (addItem.ToString())
                {
                    case "Area Sequence - Update":
                        btAdd.Enabled = true;
                        break;
                    case "Area Sequence - UpdateOrder":
                        btnUpdateDisp.Enabled = true;
                        break;
                }
            }
   }

     /// <summary>
     /// Depth-first walk: a node's own value is added before its children, in document order.
     /// </summary>
     private void AddWithChildren(XmlNode xnod, int intLevel)
     {
         // Elements have a null Value, so only text-like nodes reach the list.
         if (xnod.Value != null)
         {
             string strNode = xnod.Value;
             lbNodes.Items.Add(strNode);
         }
         // Open up the element node.
         if (xnod.NodeType == XmlNodeType.Element)
         {
             // Recursive call to add on child nodes.
             if (xnod.HasChildNodes)
             {
                 XmlNode xnodWorking;
                 // Follows sibling links from the first child, so the children are visited in
                 // document order.
                 for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                 {
                     AddWithChildren(xnodWorking, intLevel + 1);
                 }
             }
         }
     }

     /// <summary>
     /// Binds the level combo and the area list for the current session level; an unset level gives
     /// an empty parameter, so the area list normally starts empty.
     /// </summary>
     private void fillCombo()
     {
         Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In Page_Load()";
         Session["ErrorPosition"] = "Before binding lbAreaSequence";
         try
         {

             // Lists the distinct levels that contain at least one area the login may see, ordered
             // by level id.
             cmbLevel.DataSource = this.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
                 "select distinct AreaLevelSequence.LevelName as Name,AreaTree.LevelId as id from AreaTree,AreaLevelSequence where AreaLevelSequence.LevelId=AreaTree.LevelId and AreaTree.areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by id",
                 strLoginId ?? "");
             cmbLevel.DataTextField = "Name";
             cmbLevel.DataValueField = "id";
             cmbLevel.DataBind();
             // Placeholder at index 0, added after binding so that it does not come from the data.
             cmbLevel.Items.Insert(0, "Select Level");
             Session["ErrorPosition"] = "After binding cmbLevel";
             // Shows each area as "Name (DisplayOrder)"; order 0 sorts last as 9999, and ties sort
             // by name, so unordered areas end up at the bottom alphabetically.
             lbAreaSequence.DataSource = this.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
                 "SELECT Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name," +
                 "AreaId AS Id, DisplayOrder from areatree,subgroupmaster,arealevelsequence " +
                 "where subgroupmaster.id=areatree.areaid " +
                 " and areatree.levelid=arealevelsequence.levelid "+
                 "and areatree.levelid=? " +
                 "and AreaId in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping "+ 
                                             "where UserId = ? ) "+
                                             "as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') "+
                 "order by case when DisplayOrder = 0 then 9999 else DisplayOrder end, name",
                 Convert.ToString(Session["sessLevel"]), strLoginId ?? "");
             lbAreaSequence.DataTextField = "Name";
             lbAreaSequence.DataValueField = "id";
             lbAreaSequence.DataBind();
             Session["ErrorPosition"] = "After binding lbAreaSequence";
         }
         catch (OdbcException optException)
         {
             exp.WriteToLog("AreaSequence.aspx.cs:In fillCombo() Function", optException.ToString());
         }
     }

     /// <summary>
     /// Overload for queries that take no parameters.
     /// </summary>
     public DataSet FillDropDown(string connectionString, string TableName)
     {
         return FillDropDown(connectionString, TableName, new object[0]);
     }

     /// <summary>
     /// Runs a SELECT and returns its rows in a DataSet; the values bind in order to the ?
     /// placeholders.
     /// </summary>
     private DataSet FillDropDown(string connectionString, string TableName, params object[] values)
     {
         Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
         Session["ErrorPosition"] = "Before OdbcConnection";
         DataSet ds = new DataSet();
         // Each call opens and closes its own connection, separate from the page's conn field.
         OdbcConnection con = new OdbcConnection(connectionString);
         try
         {
             con.Open();
             OdbcDataAdapter da = new OdbcDataAdapter(TableName, con);
             // A timeout of 0 lets the query run without a time limit.
             da.SelectCommand.CommandTimeout = 0;
             foreach (object value in values)
                 da.SelectCommand.Parameters.AddWithValue("?", value);
             // The table is named after the SQL text itself; callers bind to the DataSet and do
             // not look the table up by name.
             da.Fill(ds, TableName);
             Session["ErrorPosition"] = "After da.Fill()";
             con.Close();
         }
         catch (OdbcException optException)
         {
             // On an ODBC error the exception is logged and the DataSet is still returned,
             // possibly without tables, so callers get no exception.
             exp.WriteToLog("AreaSequence.aspx.cs:In FillDropDown() Function", optException.ToString());
         }
         finally
         {
             if (con.State == System.Data.ConnectionState.Open)
                 con.Close();
         }
         return ds;
     }

     protected void btnRowsUP_Click(object sender, EventArgs e)
     {
     
         // Button states are recomputed from lbNodes because Page_Load disabled them, and the same
         // role captions apply here.
         this.btAdd.Enabled = lbNodes.Items.FindByText("Area Sequence - Update") != null;
         this.btnUpdateDisp.Enabled = lbNodes.Items.FindByText("Area Sequence - UpdateOrder") != null;
         // Only the in-page list changes; nothing is saved until btAdd_Click.
         Move.reorderList(lbAreaSequence, true);
         buttonClick = "Up";
         Session["sessbuttonClick"] = buttonClick;
     }
     protected void btnRowDown_Click(object sender, EventArgs e)
     {
     
         btAdd.Enabled = lbNodes.Items.FindByText("Area Sequence - Update") != null;
         this.btnUpdateDisp.Enabled = lbNodes.Items.FindByText("Area Sequence - UpdateOrder") != null;
         Move.reorderList(lbAreaSequence, false);
         buttonClick = "Down";
         Session["sessbuttonClick"] = buttonClick;
     }

     /// <summary>
     /// Saves the list's current order: the item at index j gets DisplayOrder j+1, e.g. a list
     /// showing X (3), Y (1), Z (0) stores X=1, Y=2, Z=3.
     /// </summary>
     protected void btAdd_Click(object sender, EventArgs e)
     {
         Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In btAdd_Click()";
         Session["ErrorPosition"] = "Before Updation in areamaster Table";
         // An empty list means no level has been chosen or the level has no visible areas.
         if (lbAreaSequence.Items.Count == 0)
         {
             lblErrorMsg.Text = "Select Area Level First";
             return;
         }
         try
         {
             maxCount = 0;
             // Reads the next id for DisplayOrder from areatree; the renumbering below starts from
             // 1 regardless.
             maxCount = cmGen.GetNextID(this.strConn, "Areatree", "DisplayOrder");
             firstAdd = maxCount + 1;
             int i = 1;
             this.conn = new OdbcConnection(strConn);
             conn.Open();
             for (int j = 0; j < lbAreaSequence.Items.Count; j++)
             {
                 // One audit entry goes in before and one after each row's update, both stamped
                 // with the current local time.
                 areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                             Session.SessionID, (string)Session["UserId"],
                                             valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                 this.strsql = "Update areatree set Displayorder=? " +
                                     "where areaid =?";

                 valuesAfterOperation = "After Updated Record From Areamaster with Displayorder " + i + " And Name=" + lbAreaSequence.Items[j].Text;
                             // A new command is created for each row on the one open connection;
                             // each update runs on its own, with no transaction around the loop.
                             cmd = new OdbcCommand(strsql, this.conn);
                cmd.Parameters.AddWithValue("?", i.ToString());
                cmd.Parameters.AddWithValue("?", lbAreaSequence.Items[j].Value);
                cmd.ExecuteNonQuery();
                             areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                                         Session.SessionID, (string)Session["UserId"],
                                                         valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                 i++;
             }
             // Restores the combo to the session level, since a postback from the button does not
             // rebind it.
             cmbLevel.SelectedValue = (string)Session["sessLevel"];
             // Rebinding shows the saved numbers in the " (n)" suffixes.
             lbAreaSequence.DataSource = this.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
                 "SELECT Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name," +
                 "AreaId AS Id, DisplayOrder from areatree,subgroupmaster,arealevelsequence " +
                 "where subgroupmaster.id=areatree.areaid" +
                 " and areatree.levelid=arealevelsequence.levelid "+
                 "and areatree.levelid=? " +
                 "and AreaId in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping "+ 
                                             "where UserId = ? ) "+
                                             "as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') "+
                 "order by case when DisplayOrder = 0 then 9999 else DisplayOrder end, name",
                 Convert.ToString(Session["sessLevel"]), strLoginId ?? "");
             lbAreaSequence.DataTextField = "Name";
             lbAreaSequence.DataValueField = "id";
             lbAreaSequence.DataBind();
             Session["ErrorPosition"] = "After binding lbAreaSequence";
             lbAreaSequence.SelectedIndex = 0;
         }
         catch (OdbcException optException)
         {
             exp.WriteToLog("AreaSequence.aspx.cs:In btAdd_Click() Function", optException.ToString());
         }
         finally
         {
             // Closes the shared connection even if an update failed part way through the list.
             if (conn.State == System.Data.ConnectionState.Open)
                 conn.Close();
         }
     }

     protected void btnUpdateDisp_Click(object sender, EventArgs e)
     {
         if (lbAreaSequence.Items.Count == 0)
         {
             lblErrorMsg.Text = "Select Area Level First";
             return;
         }
         Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In btnUpdateDisp_Click()";
         Session["ErrorPosition"] = "Before Select Query";
         // No selection means there is nothing to open, so the handler exits without a message.
         if (lbAreaSequence.SelectedIndex < 0)
         {
             return;
         }
         // Uses the display name without its " (n)" suffix as the lookup key.
         string stringAreaName = lbAreaSequence.Items[lbAreaSequence.SelectedIndex].Text.Remove(lbAreaSequence.Items[lbAreaSequence.SelectedIndex].Text.
                                                           LastIndexOf(' '));
         try
         {
             // Looks the area up by name across all levels; if several rows match, the loop keeps
             // the last one read.
             strsql = "select AreaId,Displayorder from areatree,subgroupmaster where " +
                              "areatree.areaid=subgroupmaster.id " +
                              "and subgroupmaster.Name =?";
             conn = new OdbcConnection(strConn);
             conn.Open();
             cmd = new OdbcCommand(strsql, conn);
             cmd.Parameters.AddWithValue("?", stringAreaName);
             rdr = cmd.ExecuteReader();
             Session["ErrorPosition"] = "After cmd.ExecuteReader()";
                     while (rdr.Read())
                     {
                         areaId = rdr["areaid"].ToString();
                         DispOrder = rdr["DisplayOrder"].ToString();
                     }
             if (conn.State == System.Data.ConnectionState.Open)
                 conn.Close();
         }
         catch (OdbcException optException)
         {
             exp.WriteToLog("AreaSequence.aspx.cs:In btnUpdateDisp_Click() Function", optException.ToString());
         }
         finally
         {
             if (conn.State == System.Data.ConnectionState.Open)
                 conn.Close();
         }
         // If no row matched, both values are empty and the popup URL carries empty parameters.
         string openWindow = "AreaSequenceDetails.aspx?DispOrder=" + DispOrder + "&areaId=" +

                                     areaId;

         // The script opens a fixed-size named window and then points it at the details page, so
         // repeated clicks reuse the same window.
         string onScript = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','" +
                                 "status=no,scrollbars=0,width=500,height=300,location=centre," +
                                 "top=200');mywin.location.href='" + openWindow + "';mywin.focus();</script>";
   
         // Written straight into the response stream ahead of the page markup.
         Response.Write(onScript);
     }
     /// <summary>
     /// Stores the chosen level in the session so the first-load, query-string and save paths
     /// rebind the same level.
     /// </summary>
     protected void cmbLevel_SelectedIndexChanged(object sender, EventArgs e)
     {
         Session["sessLevel"] = cmbLevel.SelectedValue;
         // Uses the combo value directly; choosing "Select Level" passes that text as the level
         // id, which matches no rows.
         lbAreaSequence.DataSource = this.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],
             "SELECT Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name," +
             "AreaId AS Id, DisplayOrder from areatree,subgroupmaster,arealevelsequence " +
             "where subgroupmaster.id=areatree.areaid " +
             " and areatree.levelid=arealevelsequence.levelid "+
             "and areatree.levelid=? " +
             "and AreaId in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping "+ 
                                             "where UserId = ? ) "+
                                             "as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') "+
             "order by case when DisplayOrder = 0 then 9999 else DisplayOrder end, name",
             cmbLevel.SelectedValue, strLoginId ?? "");
         lbAreaSequence.DataTextField = "Name";
         lbAreaSequence.DataValueField = "id";
         lbAreaSequence.DataBind();
         Session["ErrorPosition"] = "After binding lbAreaSequence";
         // Selects the first item only when there is one, since setting index 0 on an empty list
         // would fail.
         if (lbAreaSequence.Items.Count > 0)
             lbAreaSequence.SelectedIndex = 0;
     }
 }
