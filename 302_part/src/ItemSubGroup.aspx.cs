/*
 * Searches subgroup records by the name and alias text boxes, shows them in a grid that three
 * navigator controls page through, and exports the last result as an Excel-style file or as a text
 * download. On every request the page reads an XML file named after the login id, walks it into
 * lbNodes, and enables each export button only when an entry with its exact text is present. Each
 * search stores its DataSet in Session["ds"], which both exports read, so an export needs a search
 * earlier in the same session. The navigator handlers keep page index, page count and a row figure
 * in session, and btnSelectedRecord_Click reads them to pick which page to show after searching
 * again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.Office.Interop.Excel;
using Smile.net;
using Mis6.Common.EFramework;
public class ItemSubGroup : System.Web.UI.Page
{

    #region Declaration
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblItemGroup;
    protected System.Web.UI.WebControls.TextBox txtBrandName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtBrandAlias;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgItemSubGroup;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    
    /// <summary>
    /// brands runs the search query, exp builds export text and writes error logs, and objGen
    /// supplies the page heading and the Excel save-as step.
    /// </summary>
    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();


    /// <summary>
    /// Read again from configuration each time a search runs, so it holds no value between
    /// requests.
    /// </summary>
    string connectionString;
    /// <summary>
    /// PageCount and Oldds are only scratch values for the navigator handlers; what lasts between
    /// requests is kept in session.
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    #endregion

    private void Page_Load(object sender, System.EventArgs e)
    {
        #region XMLDoubt
        // The login id names the role file loaded below; if the session has none, string
        // concatenation treats the null as empty.
        strLoginId = (string)Session["LoginId"]; 
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // Convert.ToInt32 turns a missing session value into 0, so without RowCount, or with a
            // value of zero or less, the grid shows every row on a single page.
            int rowCount = System.Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 0)
            {
                dgItemSubGroup.AllowPaging = true;
                dgItemSubGroup.PageSize = rowCount;
            }
            else
            {
                dgItemSubGroup.AllowPaging = false;
            }

        }
        #endregion
        //Reading xml File
       
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
         
        // Whitespace-only nodes are skipped so they do not become empty entries in lbNodes.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external resources the file refers to are not fetched while it loads.
        reader.XmlResolver = null;
        // Create an empty XML document
        XmlDocument doc = new XmlDocument();
        // Load the file in the reader into the document
        doc.Load(reader);
        // The reader is closed once doc holds the whole tree, so later steps use only the
        // in-memory document.
        reader.Close();

        // The walk starts at the root element at depth 1.
        XmlNode node = doc.DocumentElement;

        // And recursively to add the contents
        AddWithChildren(node, 1);

        // Matching is on the exact entry text. This only ever sets Enabled to true, so a button
        // without a matching entry keeps whatever state the markup gives it.
        foreach (System.Web.UI.WebControls.ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "ItemSubgroup - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "ItemSubgroup - ExportToText":
                    Text.Enabled = true;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Walks the tree depth first, parent before children, and adds the Value of each node that has
    /// one to lbNodes. Element nodes have a null Value, so an element contributes only through its
    /// text children; for example, &lt;a&gt;&lt;b&gt;ItemSubgroup -
    /// ExportToExcel&lt;/b&gt;&lt;/a&gt; adds one entry with that text. Attributes are read but are
    /// not children, so their values never reach the list. intLevel grows by one at each depth and
    /// only sets the width of the indent string.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Insert the appropriate number of spaces to make the output
        // easier to read.
        string str = new string(' ', 2 * intLevel);

        // Create variable 'node' for looping
        XmlNode node;

        // Need to check for Null as the Value returns Null of the node is of
        // type that cannot have a value.
        if (xnod.Value != null)
        {
            string ss = xnod.Value;
            ss = ss.ToString();
            lbNodes.Items.Add(ss);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Retrieve a collection of attributes
            XmlNamedNodeMap attrib_collect = xnod.Attributes;

            // Loop through the Names and Values
            foreach (XmlNode attributes in attrib_collect)
            {
                string value = attributes.Value;
            }

            // If it is a element node that has children then process them 
            if (xnod.HasChildNodes)
            {
                // Children are visited by following sibling links from the first child, which
                // keeps document order.
                for (node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    this.AddWithChildren(node, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit so the Load handler and the button handlers are
    /// attached before those events fire.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgItemSubGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItemSubGroup_ItemCommand);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    #region functions
    //============================================================================================================================
    //Function Name   : Search()
    //Purpose         : Use to Search Records from Database.
    //Example         : Used when Search button is clicked.
    //Parameters      : None.
    //Return Type     : Void.
    //============================================================================================================================
    public void Search()
    {
        // These session values record the last step reached, so an error can be traced to a point
        // inside this method.
        Session["ErrorLocation"] = "Error in ItemSubGroup.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before binding datagrid";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // Passing value to proc through Brands class
            string ItemSubGroup        = txtBrandName.Text;             //Search Based On Brand Name
            string Alias        = txtBrandAlias.Text;       //Search Based On Alias
            // The flag tells the shared Brands.Search which master to query; the same call with
            // the same flag is repeated in btnSelectedRecord_Click.
            string flag ="ItemSubGroup";
            DataSet ds = brands.Search(connectionString,ItemSubGroup,Alias,flag );   //Returns Dataset - ds

            // The grid binds to the table named subgroupmaster in the returned set, at whatever
            // CurrentPageIndex the caller has already set.
            dgItemSubGroup.DataSource = ds.Tables["subgroupmaster"];  //Filling DataGrid with Returned DataSet
            dgItemSubGroup.DataBind();
            Session["ErrorPosition"] = "After binding datagrid dgItemSubGroup";   

            // The navigators and export buttons are shown only when the bound page has rows, so an
            // empty search hides the exports.
            if(dgItemSubGroup.Items.Count!=0)
            {
                navigatorsetting(true);
            
            }
            else
            {
                navigatorsetting(false);
           
            }
            // The set is saved only after binding succeeds; if an OdbcException occurs first,
            // Session["ds"] keeps the previous search.
            Session["ds"]    = ds;                    //Remember filled dataset as Session.
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("ItemSubGroup.aspx.cs:In Search() Function", Err.ToString());
        }  
    }
    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value; 
        Text.Visible = Value;
    }
    #endregion

    #region Button Events
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search always starts on page 0, so a page index left from earlier results cannot
        // point past the new page count.
        dgItemSubGroup.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true ; 	
    }

    /// <summary>
    /// For the Add command, writes script straight into the response that opens a 400 by 220 popup
    /// on AddNew.aspx, passing the row's CommandArgument as ID.
    /// </summary>
    private void dgItemSubGroup_ItemCommand(object source, DataGridCommandEventArgs e)
    {   
        if(e.CommandName=="Add")
        {
            string addNewUrl ="AddNew.aspx?Group=ItemSubGroup&ID="+e.CommandArgument;
            string strscript = "<Script language=javascript>"+ "" +
                "mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=220,left=270,top=220');"+ "" +
                "mywin.location.href='"+addNewUrl+"';"+ "" +
                "mywin.focus();</script>";
            Response.Write(strscript);
        }
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtBrandAlias.Text = "";
        txtBrandName.Text     = "";
        // Binding to null empties the grid before the navigators and exports are hidden.
        dgItemSubGroup.DataSource = null;
        dgItemSubGroup.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false; 
       
        
    }
    
    //============================================================================================================================
    //Event Name    : DataGridNavigator1_Command()
    //Event on      : DataGridNavigator1.
    //Purpose       : For moving to other page of DataGrid.
    //Parameters    : sender (Object) Object that fired event.
    //Default       :        e (EventArgs) Arguments passed with event.
    //Return Type   : Not Applicable.
    //Modifications : Remember current page index and refill datagrid with same page
    //============================================================================================================================
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument carries the target page index as an int, and Search rebinds the grid at
        // that page. The page reached, the page count and the rows on that page are then saved.
        // Pages is the page count times the rows on the page just shown: with 3 pages, a full page
        // of 10 gives 30 and a last page of 4 gives 12. btnSelectedRecord_Click compares Pages
        // with a fresh row count.
        dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search ();
        Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
        Session["ItemSubGroupPgCount"]=dgItemSubGroup.PageCount;
        Session["OldDataSet"]=dgItemSubGroup.Items.Count;
        PageCount = System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = Convert.ToInt32(PageCount * Oldds);
 
    }
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, so all three navigators leave the same session
        // state.
        dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search ();
        Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
        Session["ItemSubGroupPgCount"]=dgItemSubGroup.PageCount;
        Session["OldDataSet"]=dgItemSubGroup.Items.Count;
        PageCount = System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = Convert.ToInt32(PageCount * Oldds);
     
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the other two navigator handlers.
        dgItemSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search ();
        Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
        Session["ItemSubGroupPgCount"]=dgItemSubGroup.PageCount;
        Session["OldDataSet"]=dgItemSubGroup.Items.Count;
        PageCount = System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = Convert.ToInt32(PageCount * Oldds);
      
    }
    private void Export_Click(object sender, System.EventArgs e)
    {
        //Create Temp file Name
        string   fstring = "";
        string   fstringpath = string.Empty;
        string   FileName = string.Empty;
        Session["ErrorLocation"] = "Error in ItemSubGroup.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            // The name joins the session user name with a timestamp in yyyyMMMddhhmmss format; hh
            // is the 12-hour clock, so morning and evening at the same clock time give the same
            // name.
            FileName = (string)Session["UserName"] + "_ItemSubGroupMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            fstringpath = Server.MapPath(FileName);
            // An existing file is deleted first because AppendText below would otherwise add to
            // its end.
            if (File.Exists(fstringpath))
            {
                File.Delete(fstringpath);
            }
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            // The text comes from the DataSet left in Session["ds"] by the last search, with a
            // heading that objGen looks up from this page's file name.
            fstring = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
            StreamWriter sw1 = File.AppendText(fstringpath);
            sw1.WriteLine(fstring);
            sw1.Close();
           
            //Call to Save as format in excel
            bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (blnIsExcel == true)
            {
                objGen.SaveAsExcel(fstringpath);
            }

            string str = "<script language=JavaScript>window.open('" + FileName + "','ItemSubGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script opens the written file in a new window, and it is registered only once
            // per request under the key clientScript.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("ItemSubGroup.aspx.cs :btnExcel_Click()", Err.ToString());
        }   
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        // Builds the file from Session["ds"], the same source the Excel export uses.
        string FileName = "ItemSubGroup.txt";
        string strheader = "Item Group";
        string FileType = "text";
        Export exp = new Export();
        // Clear drops page output already buffered, so the download holds only the export text,
        // and Response.End then stops the rest of page processing.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + FileType;
        string strtoprint = "";
        strtoprint = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strheader, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strtoprint);
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Runs the search again and tries to return to the page last reached through a navigator,
    /// using the index, page count and Pages kept in session.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        
        Session["ErrorLocation"] = "Error in ItemSubGroup.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before binding datagrid";
        try
        {
                               
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string ItemSubGroup        = txtBrandName.Text;             //Search Based On Brand Name
            string Alias        = txtBrandAlias.Text;       //Search Based On Alias
            string flag =  "ItemSubGroup";
            DataSet ds = brands.Search(connectionString,ItemSubGroup,Alias,flag );   //Returns Dataset - ds

            //for remembering page
            dgItemSubGroup.DataSource = ds.Tables["subgroupmaster"];
            
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int SessiondsSELECT = System.Convert.ToInt32(Session["SessiondsSELECT"]);
           
            int ItemGroupPgIndex = System.Convert.ToInt32(Session["ItemSubGroupPgIndex"]);
            
            int RowCount = System.Convert.ToInt32(Session["RowCount"]);
            // Pulls the saved index back to the last page the new row count allows: 25 rows at 10
            // per page allow pages 0 to 2 ((25 - 1) / 10 = 2), so a saved index of 4 becomes 2 and
            // is saved again.
            if (RowCount > 0 && SessiondsSELECT > 0 && ItemGroupPgIndex > (SessiondsSELECT - 1) / RowCount)
            {
                ItemGroupPgIndex = (SessiondsSELECT - 1) / RowCount;
                Session["ItemSubGroupPgIndex"] = ItemGroupPgIndex;
            }

            int ItemGroupPgCount = System.Convert.ToInt32(Session["ItemSubGroupPgCount"]);
            // If no navigator has been used, the stored count reads as 0 and LastPage is -1, so
            // the check further down falls through to the last-page branch.
            int LastPage = ItemGroupPgCount - 1;
        
            int Remainder ;

            if(RowCount == 0)
            {
                Remainder = 0;
            }

            else
            {
                // Remainder is the number of rows on a partial last page; it is 0 when the rows
                // fill whole pages, and it is set to 0 when paging is off to avoid dividing by
                // zero.
                Remainder = (SessiondsSELECT % RowCount) ;
            }
            int Pages = Convert.ToInt32(Session["Pages"]);
            
            // A result smaller than one page is always shown from page 0.
            if(SessiondsSELECT < RowCount)
            {
                dgItemSubGroup.CurrentPageIndex = 0;
                dgItemSubGroup.DataBind();
                Session["ErrorPosition"] = "After binding datagrid dgItemSubGroup";	
 
            }
            else
            {   
               // A page before the last stored page is reopened at the saved index.
               if(ItemGroupPgIndex < LastPage) 
                {
                    dgItemSubGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemSubGroupPgIndex"]);	
                    dgItemSubGroup.DataBind();
                }
                else
                {

                    // When the rows fill whole pages, Pages decides the page. Example with 10 rows
                    // per page and 20 rows: the last visit was page 1 of 2 with 10 rows, so Pages
                    // is 20, which matches and page 1 stays; had that page shown 5 rows, Pages
                    // would be 10 and the grid moves back to page 0.
                    if(Remainder == 0)
                    {
                        int Index = ItemGroupPgIndex - 1 ;	
                        if ( Index < 0 )
                        {
                            dgItemSubGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemSubGroupPgIndex"]);	
                            dgItemSubGroup.DataBind();	
                            Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
                        }
                        else
                        {   
                            if(SessiondsSELECT == Pages)
                            {	
                                dgItemSubGroup.CurrentPageIndex = ItemGroupPgIndex;	
                                dgItemSubGroup.DataBind();
                                Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
                            }

                            else
                            {
                                dgItemSubGroup.CurrentPageIndex = ItemGroupPgIndex - 1; 
                                dgItemSubGroup.DataBind();
                                Session["ItemSubGroupPgIndex"]=dgItemSubGroup.CurrentPageIndex;
                            }
                        }
                    }
                    else
                    {
                        // A partial last page reopens at the saved index.
                        dgItemSubGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemSubGroupPgIndex"]);	
                        dgItemSubGroup.DataBind();
                    }
                }

            }
            if(dgItemSubGroup.Items.Count!=0)
            {
                navigatorsetting(true);
            
            }
            else
            {
                navigatorsetting(false);
           
            }
            // As in Search, the new set replaces Session["ds"] for the exports.
            Session["ds"]    = ds;                    //Remember filled dataset as Session.
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("ItemSubGroup.aspx.cs:In btnSelectedRecord_Click() Function", Err.ToString());
        }  
        
    }

    #endregion
}
