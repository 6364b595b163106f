/*
 * Searches the product hierarchy by name prefix, alias prefix, parent and level, and shows the
 * result in a paged grid with Excel and text export. On the first request Page_Load fills the
 * parent and level lists and sets the page size; on every request it reads the login's role XML to
 * enable the export buttons. A search keeps its DataSet in Session["ds"], which the pager handlers
 * and both exports rebind from. The pager handlers save page state in Session so
 * btnSelectedRecord_Click can re-run the search and choose a page that still exists.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Sql;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Data.Common;
using Smile.net;
    
public partial class ProductTree : System.Web.UI.Page
        {
            private Export exp = new Export();
            private AreaTree areaTree = new AreaTree();
            GenClass cmGen = new GenClass();
            /// <summary>
            /// Shared by the dropdown loads and ProductSearch. Each of them reassigns it, so it
            /// holds only the latest query result.
            /// </summary>
            private DataSet ds;
           
            String strLoginId = "";
            String strAreaId = "";
            String strArea;
            /// <summary>
            /// Like every field here, it starts afresh on each request because a page instance
            /// serves one request. The text carries over between requests only through
            /// Session["CriteriaProductTree"].
            /// </summary>
            String Criteria = "";
            private OdbcConnection conn;
            private OdbcCommand cmd;
            private OdbcDataReader reader;
            private OdbcDataAdapter adapter;
         #region "EventHandlers"
        // EVENTHANDLERS SECTION.
            
        protected void Page_Load(object sender, EventArgs e)
        {
            // strAreaId is passed to ProductSearch, and strLoginId selects the role XML file read
            // further down.
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            if(!this.Page.IsPostBack)
            {
                String strDBCmd;
                String strWhere;
                int intDispRecords;
                strWhere = String.Empty;
                strArea = cmGen.getLabelName("Product");
                navigatorSetting(false); 
           // ParentNode Combo.
                 HttpContext.Current.Session["ErrorLocation"] = "Error in ProductTree.aspx.cs:In Page_Load()";
                 HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for ddlParent combo()";               
                // Offers only nodes above the last two levels. With levels 1 to 5 in
                // ProductLevelSequence, max(levelid) - 1 is 4, so nodes on levels 1 to 3 are
                // listed. Each entry shows the name followed by its level name in brackets.
                strDBCmd = "select ChildId as Id,name + '(' + LevelName + ')' as Name from VW_PRODUCTTREE where levelid < (select max(levelid) - 1 from ProductLevelSequence) order by Name";
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",strDBCmd); 
                ddlParent.DataSource = ds;
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "id";
                ddlParent.DataBind();
                // The placeholder item has both text and value Select Parent, and ProductSearch
                // treats exactly that value as no parent filter. The level list works the same way
                // with Select Level.
                ddlParent.Items.Insert(0, "Select Parent");
               HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
               strDBCmd = "";
              //LevelId Combo.
                strDBCmd = "select distinct ProductHierarchy.LevelId, ProductLevelSequence.LevelName as Name from ProductHierarchy,ProductLevelSequence where ProductLevelSequence.LevelId=ProductHierarchy.LevelId order by LevelId";
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", strDBCmd);
                ddlLevel.DataSource = ds;
                ddlLevel.DataTextField = "Name";
                ddlLevel.DataValueField = "LevelId";
                ddlLevel.DataBind();
                ddlLevel.Items.Insert(0, "Select Level"); 
                HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
               //DataSource Paging
                intDispRecords =  Convert.ToInt32(Session["RowCount"]);
                if(intDispRecords>0)
                {
                   grdProductTree.AllowPaging = true;
                   grdProductTree.PageSize = intDispRecords;
                }
                else
                {
                    grdProductTree.AllowPaging = false;
                }
           }//End of !isPostBack
          

//***********************************************************Tree View*******************************************************//
        XmlTextReader reader1  =new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + @"RoleAccess.XML"));
        // Runs on every request, postbacks included. The file treeimgs\<login id>RoleAccess.XML is
        // loaded, and all of its text is flattened into lbNodes, whose entries decide which export
        // buttons are enabled.
        reader1.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader1);
        reader1.Close();
        XmlNode docNode = doc.DocumentElement;
        AddWithChildren(docNode, 1);
        foreach(ListItem oItem  in lbNodes.Items)
        {
            // Entries are matched by exact text. Enabled is set here, while Visible is set by
            // navigatorSetting from the search result, so a button works only when both are true.
            switch(oItem.ToString()) 
            {
                case "Product - ExportToExcel":
                    Export.Enabled = true;
                	break;
                case "Product - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
//***********************************************************Tree View*******************************************************//

        Response.Buffer = true;
        // Marks the response as already expired and not cacheable, so the browser requests the
        // page again instead of showing a stored copy.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
     }

        /// <summary>
        /// Walks the XML tree depth first in document order and adds the Value of each node that
        /// has one. Elements have a null Value, so element names never reach lbNodes; their text
        /// children do.
        /// </summary>
        private void AddWithChildren(XmlNode xnod , int intLevel)
        {
                string str = new string(' ', 2 * intLevel);
                if (xnod.Value != null)
                {
                    string test = xnod.Value;
                    lbNodes.Items.Add(test);
                }    
                if (xnod.NodeType == XmlNodeType.Element)
                {
                    
                    XmlNamedNodeMap mapAttributes = xnod.Attributes;
                    foreach (XmlNode anode in mapAttributes)
                {
                }
                    if (xnod.HasChildNodes)
                       {
                            XmlNode node;
                            for (node = xnod.FirstChild; node != null; node = node.NextSibling)
                            {
                         // Recursive call.
                                AddWithChildren(node, intLevel + 1);
                            }
                     }        
            }
        }

            /// <summary>
            /// Shows or hides the three pager controls and both export buttons together; callers
            /// pass true only when the grid has rows.
            /// </summary>
            private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
            Export.Visible = bVal;
            Text.Visible = bVal;
        }

        /// <summary>
        /// The handlers are attached before base.OnInit, so they are in place when the page raises
        /// Load and the postback events.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {    
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.Export.Click += new System.EventHandler(this.Export_Click);
            this.Text.Click += new System.EventHandler(this.Text_Click);
            this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
            this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
            this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }       
        //EVENT HANDLER FOR SEARCH BUTTON
        private void btnSearch_Click(object sender, System.EventArgs e)
        {   
             HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSearch_Click()";
             HttpContext.Current.Session["ErrorPosition"] = "Before Search()"; 
             btnSelectedRecord.Visible = true;                   
             // A new result starts on the first page; keeping the old index could point past the
             // end of a smaller result.
             grdProductTree.CurrentPageIndex=0;
             grdProductTree.DataSource = ProductSearch(ConfigurationSettings.AppSettings["ConnectionString"],txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(),ddlParent.SelectedValue.ToString().Trim(),ddlLevel.SelectedValue.ToString().Trim(),strAreaId);
             grdProductTree.DataBind();            
             if(grdProductTree.Items.Count !=0)
             {
                 navigatorSetting(true);
             }
             else
             {
                 navigatorSetting(false);
             }
             // ProductSearch has already added the name and alias parts to this field and saved it
             // to Session; the Session text is appended here, and the parent and level parts added
             // below stay in the field for this request only.
             Criteria +=(string)Session["CriteriaProductTree"];
             // Kept in Session so paging and export can rebind without running the query again.
             Session["ds"] = grdProductTree.DataSource;
             if (ddlParent.SelectedIndex > 0)
             {
                 Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";
             }
               if (ddlLevel.SelectedIndex > 0)
             {
                 Criteria = Criteria + "Level = " + ddlLevel.SelectedItem.Text + ",";
             }
        }
        // EVENT HANDLER FOR RESET BUTTON
        private void btnReset_Click(object sender, System.EventArgs e)
        {        
        // It will Reset The Screen.
             txtName.Text = "";
             txtAlias.Text = "";
             ddlParent.SelectedIndex = -1;
             ddlLevel.SelectedIndex = -1;
             grdProductTree.DataSource=null;
             grdProductTree.DataBind();
             navigatorSetting(false);
        }
        
        private void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
             HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgCenterNav_Command()";
             HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
             // The cast requires CommandArgument to hold a boxed int.
             grdProductTree.CurrentPageIndex = (int)e.CommandArgument;
             grdProductTree.DataSource = (DataSet) Session["ds"];
             grdProductTree.DataBind();
             HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
             Session["AreaTreePgIndex"] = grdProductTree.CurrentPageIndex;
             Session["AreaTreePgCount"] = grdProductTree.PageCount;
             // Saves the state that btnSelectedRecord_Click reads. Pages is page count times rows
             // on the page just shown: 3 pages with 10 rows on page 0 gives 30, and 3 pages with 1
             // row on the last page gives 3.
             Session["OldDataSet"] = grdProductTree.Items.Count;
             int intAreaTreePgCount = Convert.ToInt32(Session["AreaTreePgCount"]);
             int intOldDataSet = Convert.ToInt32(Session["OldDataSet"]);
             Session["Pages"] = intAreaTreePgCount * intOldDataSet;
        }

        private void dgRightNav_Command(object sender, CommandEventArgs e)
        {
             HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()";
             HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
             // Same steps as dgCenterNav_Command, including the Session values kept for
             // btnSelectedRecord_Click.
             grdProductTree.CurrentPageIndex = (int)e.CommandArgument;
             grdProductTree.DataSource = (DataSet) Session["ds"];
             grdProductTree.DataBind();
             HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
             Session["AreaTreePgIndex"] = grdProductTree.CurrentPageIndex;
             Session["AreaTreePgCount"] = grdProductTree.PageCount;
             Session["OldDataSet"] = grdProductTree.Items.Count;
             int intAreaTreePgCount = Convert.ToInt32(Session["AreaTreePgCount"]);
             int intOldDataSet = Convert.ToInt32(Session["OldDataSet"]);
             Session["Pages"] = intAreaTreePgCount * intOldDataSet;
         }
    
        private void dgLeftNav_Command(object sender, CommandEventArgs e)
        {   
               HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()";
               HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
               // Same steps as the other two pager handlers.
               grdProductTree.CurrentPageIndex = (int)e.CommandArgument;
               grdProductTree.DataSource = (DataSet)Session["ds"];
               grdProductTree.DataBind();
               Session["AreaTreePgIndex"] = grdProductTree.CurrentPageIndex;
               Session["AreaTreePgCount"] = grdProductTree.PageCount;
               Session["OldDataSet"] = grdProductTree.Items.Count;
               int intAreaTreePgCount = Convert.ToInt32(Session["AreaTreePgCount"]);
               int intOldDataSet = Convert.ToInt32(Session["OldDataSet"]);
               Session["Pages"] = intAreaTreePgCount * intOldDataSet;
        }
    //Selected Record.
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {   
	           DataSet  oDS;
               // Re-runs the search with the current filters so the grid shows rows changed since
               // the last search. It then chooses a page from the state the pager handlers saved.
               oDS = ProductSearch(ConfigurationSettings.AppSettings["ConnectionString"],txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(),strAreaId);
              grdProductTree.DataSource = oDS;
              Session["SessiondsSELECT"] = oDS.Tables[0].Rows.Count;
              int intSessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);

              int intAreaTreePgIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
              int intRowCount = Convert.ToInt32(Session["RowCount"]);
              int intAreaTreePgCount = Convert.ToInt32(Session["AreaTreePgCount"]);

              // Index of the last page as it was when the user last paged.
              int intValue = intAreaTreePgCount - 1;
              int intModulus;
              // With paging off, RowCount is 0, and this guard avoids a division by zero.
              if (intRowCount == 0)
              {
                  intModulus = 0;
              }
              else
              {
                  intModulus = intSessiondsSELECT % intRowCount;
              }
              int intPages = Convert.ToInt32(Session["Pages"]);
              int Pageindex1;
              // With page size 10: fewer than 10 rows always go to page 0; a page before the old
              // last page is kept; on the last page the index is kept unless the new total divides
              // evenly by 10, which is handled in the next branch.
              if (intSessiondsSELECT < intRowCount)
              {
                  grdProductTree.CurrentPageIndex = 0;
                  grdProductTree.DataBind();
              }
              else if (intAreaTreePgIndex < intValue)
              {
                  grdProductTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
                  grdProductTree.DataBind();
              }
              else if (intModulus == 0)
              {
                  // At page 0 there is no earlier page to fall back to, so the index stays.
                  Pageindex1 = intAreaTreePgIndex - 1;
                  if (Pageindex1 < 0)
                  {
                      grdProductTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
                      grdProductTree.DataBind();
                  }
                  else if (intSessiondsSELECT == intPages)
                  {
                      grdProductTree.CurrentPageIndex = intAreaTreePgIndex;
                      grdProductTree.DataBind();
                      Session["AreaTreePgIndex"] = grdProductTree.CurrentPageIndex;
                  }
                  else
                  {
                      // Example: 21 rows and the user on page 2 with 1 row, so Pages is 3. After a
                      // reload there are 20 rows, so 20 % 10 is 0 and 20 differs from 3, and the
                      // grid moves back to page 1, the new last page. Had the total equalled
                      // Pages, the branch above would keep page 2.
                      grdProductTree.CurrentPageIndex = intAreaTreePgIndex - 1;
                      grdProductTree.DataBind();
                      Session["AreaTreePgIndex"] = grdProductTree.CurrentPageIndex;
                  }
              }
              else
              {
                  grdProductTree.CurrentPageIndex = Convert.ToInt32(Session["AreaTreePgIndex"]);
                  grdProductTree.DataBind();

              }
              if (grdProductTree.Items.Count != 0)
              {
                  navigatorSetting(true);
              }
              else
              {
                  navigatorSetting(false);
              }

              // Stores the new result so later paging and export use it.
              Session["ds"] = grdProductTree.DataSource;

              String strDBCmd = "";
              // Rebuilds the parent list from parents present in ProductHierarchy, showing plain
              // names rather than the level-tagged names from the first load. The placeholder is
              // inserted again so ProductSearch still recognises no selection.
              strDBCmd = "SELECT DISTINCT ProductHierarchy.ParentId, SUBGROUPMASTER.Name FROM SUBGROUPMASTER INNER JOIN ProductHierarchy ON SUBGROUPMASTER.Id = ProductHierarchy.ParentId";
              ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strDBCmd);
              ddlParent.DataSource = ds;
              ddlParent.DataTextField = "Name";
              ddlParent.DataValueField = "ParentId";
              ddlParent.DataBind();
              ddlParent.Items.Insert(0, "Select Parent");

        }

    private void Export_Click(object sender, System.EventArgs e)
    {   
         HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
         HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx"; 
        Export export =new Export();
        string strData = "";
        string sPath = string.Empty;
        string FileName = string.Empty;
        // Joins the user name, a fixed label and a timestamp; Server.MapPath resolves the name
        // against the current request's folder. hh is the 12-hour clock, so the same name can
        // recur twelve hours apart, and the delete below clears such a file because AppendText
        // would otherwise add to it.
        sPath = (string)Session["UserName"] + "_ProductSequenceMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        FileName = Server.MapPath(sPath);
        if (File.Exists(FileName))
        {
            File.Delete(FileName);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        
        // Builds the export from the DataSet saved by the last search or paging, together with the
        // criteria text saved in Session.
        strData = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],   cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),1), (string)Session["CriteriaProductTree"], "","", (DataSet)Session["ds"],true,true);
        StreamWriter w = File.AppendText(FileName);
        w.WriteLine(strData);
        w.Close();
        // IsExcel must be in Session as text that Convert.ToBoolean accepts, such as True or
        // False; a missing value throws at ToString.
        bool bval = Convert.ToBoolean(Session["IsExcel"].ToString());
        if(bval)
        {
            cmGen.SaveAsExcel(FileName);
        }       
        // Opens the written file in a new browser window when the page reloads. The key check
        // stops the script from being registered twice on one response.
        String cstext1 = "<script language=JavaScript>window.open('" + sPath + "','ProductSequenceMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", cstext1);
        }
    }
    
     private void Text_Click(object sender, System.EventArgs e)
      {
         HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";            
         string sFileName; string sheading; string stype; string strData;          
         sFileName = "ProductSequenceMaster.txt"; sheading = "Product Sequence Master";stype = "text";   
         Export export =new Export();
         // Replaces the page output with the text export, sent as a download named
         // ProductSequenceMaster.txt. Response.End stops normal page processing after the write.
         Response.Clear();
         Response.AddHeader("content-disposition", "attachment;filename=" + sFileName);
         Response.Charset = "";
         Response.ContentType = "application/vnd." + stype;
          strData = "";
          strData = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],   sheading, "","", "", (DataSet)Session["ds"], true, true);
         Response.Write(strData);    
         Response.End(); 
         
         Export.Attributes.Add("onclick", "self.close()");    
     }

        /// <summary>
        /// Builds one SELECT that joins each hierarchy row to its child, its level and its parent.
        /// It adds one positional ? parameter for each filter that is set and fills a new DataSet.
        /// </summary>
        private DataSet ProductSearch(string connectionString, string Name, string Alias, string parentID,string levelID,string strAreaId)
		{

				string strDBCmd = "";
                ArrayList parameters = new ArrayList();
                strDBCmd = "SELECT SUBGROUPMASTER.Id,SUBGROUPMASTER.Name,SUBGROUPMASTER.Alias, ProductLevelSequence.LevelName , ProductHierarchy.LevelId, ProductHierarchy.ParentId, SUBGROUPMASTER_1.Name AS ParentName, SUBGROUPMASTER_1.Alias AS ParentAlias,SUBGROUPMASTER.ERPCode FROM ProductHierarchy INNER JOIN ProductLevelSequence ON ProductHierarchy.LevelId = ProductLevelSequence.LevelId INNER JOIN SUBGROUPMASTER ON ProductHierarchy.ChildId = SUBGROUPMASTER.Id INNER JOIN SUBGROUPMASTER SUBGROUPMASTER_1 ON ProductHierarchy.ParentId = SUBGROUPMASTER_1.Id ";
				try
				{
                    // Conditions are appended with AND to the ON clause of the last inner join,
                    // which for an inner join filters rows the same way a WHERE clause would.
                    if (Name != "")
                    {
                        strDBCmd = strDBCmd + " and SUBGROUPMASTER.Name like ? ";
                        // Prefix match: Ab becomes Ab% and matches names that start with Ab.
                        parameters.Add(Name + "%");
                        Criteria = Criteria + "Name Like " + Name + ",";
                    }

                    if (Alias != "")
                    {
                        strDBCmd = strDBCmd + " and SUBGROUPMASTER.Alias like ? ";
                        parameters.Add(Alias + "%");
                        Criteria = Criteria + "Alias Like " + Alias + ",";
                    }
                    // The dropdown placeholder text means no filter on this column.
                    if (parentID != "Select Parent")
                    {
                        strDBCmd = strDBCmd + " AND ProductHierarchy.ParentId = ? ";
                        parameters.Add(parentID);
                    }

                    if (levelID != "Select Level")
                    {
                        strDBCmd = strDBCmd + " AND ProductHierarchy.LevelId = ? ";
                        parameters.Add(levelID);
                    }
                    strDBCmd += " ORDER BY SUBGROUPMASTER.Name";
                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                    ds = new DataSet();
                    conn = new OdbcConnection(connectionString);
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                    adapter = new OdbcDataAdapter(strDBCmd,conn);
                    adapter.SelectCommand.CommandTimeout = 0;
                    // ODBC parameters are positional, so they must be added in the order the ?
                    // markers were appended; the ArrayList keeps that order.
                    foreach (string parameter in parameters)
                    {
                        adapter.SelectCommand.Parameters.AddWithValue("?", parameter);
                    }
					adapter.Fill(ds);
                    HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
					
					// Criteria is saved only when the query succeeds.
					Session["CriteriaProductTree"] = Criteria;
				}
				catch(OdbcException e)
				{
					// Only ODBC errors are caught. In that case the empty DataSet created above is
					// returned with no tables.
					exp.WriteToLog("ProductTree Class, Search Function",e.ToString());
				}
				finally
				{
					if (conn.State == ConnectionState.Open)
					{
						conn.Close();
					}
				}

			
			return ds;
		}
		#endregion            
}
