/*
 * Serves a search page for item-group records. The two text boxes are passed to brands.Search with
 * the fixed group "ITEMGROUP", the returned "subgroupmaster" table is bound to a paged grid, and
 * the DataSet is kept in Session["ds"] for the Excel and text exports. Page_Load reads the login's
 * role XML into lbNodes and enables each export button only when its exact permission text appears
 * there. The three navigators re-run Search for a new page and save page index, page count and a
 * row product in Session. btnSelectedRecord_Click later reads those values to choose the page to
 * show after rows were added or removed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Data.OleDb;
using InventorysoftwareNamespace;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.VisualBasic;
using Microsoft.Web.UI.WebControls;
using System.Xml;
using Smile.net;
using Microsoft.VisualBasic.CompilerServices;

    
public class ItemGroup : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

		/// <summary>
		/// Helpers created with each page instance: brands runs the search, exp writes the exports
		/// and the error log, and objGen is given the criteria key that Export_Click later reads
		/// from Session.
		/// </summary>
		Brands brands =  new  Brands();
		Export exp =  new  Export();
		GenClass objGen =  new  GenClass();
			
		public ItemGroup() : base()
		{
		}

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
    
    protected System.Web.UI.WebControls.DataGrid dgItemGroup;
    
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    
    protected System.Web.UI.WebControls.ListBox lbNodes;
    
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    /// <summary>
    /// Typed views of the request's profile and application instance, cast from the current
    /// Context.
    /// </summary>
    new protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    new protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    /// <summary>
    /// Read again from AppSettings on each search, because page fields start fresh on every
    /// request.
    /// </summary>
    string connectionString;

    /// <summary>
    /// These hold values only while one navigator command runs; the copies that last between
    /// requests are kept in Session.
    /// </summary>
    int Oldds, PageCount;	
    string strLoginId;

    private void Page_Load(System.Object sender, System.EventArgs e)
    {
        // Each button disables itself on click and then posts back through its generated postback
        // reference, so a second click is ignored while the request is pending.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());
		// The login id selects which role-access XML file is read further down.
		strLoginId = ((string)Session["LoginId"]);
		
        if (IsPostBack == false)
        {
            // On first load the grid is empty, so the pagers and export buttons stay hidden until
            // a search returns rows.
            navigatorsetting(false);
            int rowcnt;
            // Session RowCount sets the page size. A missing value converts to 0, and 0 or less
            // turns paging off so all rows show on one page.
            rowcnt = System.Convert.ToInt32(Session["RowCount"]);
            if (rowcnt > 0)
            {
                dgItemGroup.AllowPaging = true;
                dgItemGroup.PageSize = rowcnt;
            }
            else
            {
                dgItemGroup.AllowPaging = false;
            }			
        }
        XmlTextReader xtr;
		// The file is the login id followed by RoleAccess.XML in the treeimgs folder. It is read
		// on every request, postbacks included.
		xtr = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
		xtr.WhitespaceHandling = WhitespaceHandling.None;

		XmlDocument doc;
		doc = new XmlDocument();


		// Because the reader skips whitespace-only nodes, only nodes with real values reach
		// lbNodes.
		doc.Load(xtr);
		xtr.Close();

			XmlNode xnod;

		//selects the root node
		xnod = doc.DocumentElement;

		//recursive loop to read the complete tree
		AddWithChildren(xnod, 1);
		// This loop only ever sets Enabled to true. A button whose permission text is absent keeps
		// whatever Enabled state it already had.
		foreach (System.Web.UI.WebControls.ListItem item in lbNodes.Items)
		{
			switch (item.ToString())
			{
				case "Item Group - ExportToExcel":
					this.Export.Enabled = true;
					break;
				case "Item Group - ExportToText":
					this.Text.Enabled = true;
					break;
				default:
					break;
			}
		
			
		}
		
    }
    /// <summary>
    /// Walks the tree depth first. Any node with a non-null Value, such as text, is added to
    /// lbNodes as a list item, and element children are visited in document order. For example,
    /// &lt;a&gt;x&lt;b&gt;y&lt;/b&gt;&lt;/a&gt; adds "x" and then "y".
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        XmlNode xnodWorking;
        if ((xnod.Value != null))
        {
            string tvNode;
            tvNode = xnod.Value;
            this.lbNodes.Items.Add(tvNode);
        }
        if ((xnod.NodeType == XmlNodeType.Element))
        {
            XmlNamedNodeMap attribCollection;
            attribCollection = xnod.Attributes;
            foreach (XmlNode n in attribCollection)
            {
            }
            if ((xnod.HasChildNodes == true))
            {
                xnodWorking = xnod.FirstChild;
                while ((xnodWorking != null))
                {
                    AddWithChildren(xnodWorking, (intLevel + 1));
                    //recursive call
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }
    /// <summary>
    /// InitializeComponent wires every event handler, Page_Load included, so none of the handlers
    /// below run without this call.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
	
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgItemGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItemGroup_ItemCommand);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Queries the database on every call, so paging re-runs the query too. Callers set
    /// CurrentPageIndex before calling so that DataBind shows that page. The ErrorLocation and
    /// ErrorPosition session keys mark how far the method got.
    /// </summary>
    public void Search()
    {
        Session["ErrorLocation"] = "Error in ItemGroup.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before binding datagrid";
        try
        {
            // Old criteria are dropped first, so a failed search leaves no stale filter text for
            // the export heading.
            Session.Remove("ItemGroupCriteria");
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string brandname, branddesc, recGroup, filterString;
            brandname = txtBrandName.Text;
            branddesc = txtBrandAlias.Text;
            recGroup = "ITEMGROUP";
            DataSet dsItemGroup;
            dsItemGroup = brands.Search(connectionString, brandname, branddesc, recGroup);
            // Only the table named subgroupmaster is shown. If the DataSet lacks that table, the
            // indexer returns null and the grid binds empty.
            dgItemGroup.DataSource = dsItemGroup.Tables["subgroupmaster"];
            dgItemGroup.DataBind();
            objGen.GetFilterString(brandname, branddesc, "ItemGroupCriteria");
            Session["ErrorPosition"] = "After binding datagrid dgItemGroup";
            // Items.Count counts only the rows on the current page, so any non-empty page shows
            // the pagers and export buttons.
            if (dgItemGroup.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Both export handlers read this stored DataSet, so exports contain the whole last
            // search result, not just the grid's current page.
            Session["ds"] = dsItemGroup;
        }
        catch (OdbcException Ex)
        {
            // Only OdbcException is caught and logged; any other exception propagates to the page.
            exp.WriteToLog("ItemGroup.aspx.cs:In Search() Function", Ex.ToString());
        }
    }
	
    /// <summary>
    /// Shows or hides the export buttons together with the pagers. This is separate from the
    /// permission-based Enabled flag set in Page_Load.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Starts from the first page, so a new and shorter result does not begin on a page index
        // that no longer exists.
        dgItemGroup.CurrentPageIndex = 0;
        Session["ItemGroupPgIndex"] = 0;
        Search();
		btnSelectedRecord.Visible = true;
    }
    private void dgItemGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if ((e.CommandName == "Add"))
        {
            // Opens AddNew.aspx in a small popup for the clicked row, passing the group ITEMGROUP
            // and the row's command argument as ID. The script is written straight into the
            // response, ahead of the page markup.
            string strOpenNewWindow = "AddNew.aspx?Group=" + "" + "ITEMGROUP" + "" + "&ID=" + e.CommandArgument;
            string strOpenWindow;
            strOpenWindow = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + strOpenNewWindow + "';mywin.focus();</script>";
            Response.Write(strOpenWindow);
        }
    }
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtBrandAlias.Text = "";
        txtBrandName.Text = "";
        // Binding a null source clears the grid's rows.
        dgItemGroup.DataSource = null;
        dgItemGroup.DataBind();
        navigatorsetting(false);
		btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument is the target page index from the navigator. The cast requires it to be
        // a boxed int.
        dgItemGroup.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
		// After the search, these values describe the page just shown: its index, the page count
		// and that page's row count. Pages is the page count times that row count. For example,
		// viewing a full page of 10 in 3 pages gives 30, while viewing a last page of 4 in 3 pages
		// gives 12. btnSelectedRecord_Click compares this value with the new total.
		Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
		Session["ItemGroupPgCount"] = dgItemGroup.PageCount;
		Session["OldDataSet"] = dgItemGroup.Items.Count;
		PageCount = System.Convert.ToInt32(Session["ItemGroupPgCount"]);
		Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, so all three pagers behave identically.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
		Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
		Session["ItemGroupPgCount"] = dgItemGroup.PageCount;
		Session["OldDataSet"] = dgItemGroup.Items.Count;
		PageCount = System.Convert.ToInt32(Session["ItemGroupPgCount"]);
		Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = ((int)(e.CommandArgument));
        Search();
		Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
		Session["ItemGroupPgCount"] = dgItemGroup.PageCount;
		Session["OldDataSet"] = dgItemGroup.Items.Count;
		PageCount = System.Convert.ToInt32(Session["ItemGroupPgCount"]);
		Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
		Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Writes the export text to a time-stamped file in the page's folder. When Session IsExcel is
    /// true, objGen.SaveAsExcel processes that file. The file is then opened in a new browser
    /// window through a startup script.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strData = "";
        string relativeFileName = System.String.Empty, fileName = System.String.Empty, strOpenWindow=System.String.Empty;
        // The name joins Session UserName, ItemGroupMaster and the current time in the format
        // yyyyMMMddhhmmss, where hh is the 12-hour clock hour.
        relativeFileName = Session["UserName"] + "_ItemGroupMaster_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        fileName = Server.MapPath(relativeFileName);

        // Any existing file with this name is deleted first, because AppendText below would
        // otherwise add to its old content.
        if (System.IO.File.Exists(fileName))
        {
            System.IO.File.Delete(fileName);
        }
        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);

        // The heading comes from the page's file name via getPageHeading, and the criteria from
        // the text stored after Search. Session ds must already hold a search result.
        strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path),1), (string)Session["ItemGroupCriteria"],"","",(DataSet) Session["ds"],true,true);
        
        System.IO.StreamWriter MyFile;
        MyFile = System.IO.File.AppendText(fileName);
        MyFile.WriteLine(strData);
        MyFile.Close();
        // Session IsExcel must be set: ToString on a missing value throws, and Convert.ToBoolean
        // throws on text other than True or False.
        bool response=Convert.ToBoolean(Session["IsExcel"].ToString());
		
		if(response==true)
		{
		objGen.SaveAsExcel(fileName);
		}
        strOpenWindow = "<script language=JavaScript>window.open('" + relativeFileName + "','ItemGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        //To register startup script
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpenWindow);
        }

    }
    /// <summary>
    /// Sends the text export as a download named ItemGroup.txt; strDelimiter holds that file name,
    /// not a delimiter. Response.End stops the page after the data is written, so no page markup
    /// follows the text.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strDelimiter = "ItemGroup.txt";
        
		string rpttitle = "Item Group";
        string contenttype = "text";
        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strDelimiter);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + contenttype;
        string strData = "";
        strData = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], rpttitle, "", "", "",(DataSet) Session["ds"],true,true);
        Response.Write(strData);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
/// <summary>
/// Re-runs the same search and, from the paging values the navigators saved, picks which page to
/// show after rows were added or removed. The user stays on or near the page they last viewed.
/// </summary>
private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
    Session["ErrorLocation"] = "Error in ItemGroup.aspx.cs:In btnSelectedRecord_Click()";
    Session["ErrorPosition"] = "Before binding datagrid";
    try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string brandname, branddesc, recGroup;
            brandname = txtBrandName.Text;
            branddesc = txtBrandAlias.Text;
            recGroup = "ITEMGROUP";
            DataSet dsItemGroup;
            dsItemGroup = brands.Search(connectionString, brandname, branddesc, recGroup);
            dgItemGroup.DataSource = dsItemGroup.Tables["subgroupmaster"];
            Session["SessiondsSELECT"] = dsItemGroup.Tables["subgroupmaster"].Rows.Count;
            int sessionDS;
            sessionDS = Convert.ToInt32(Session["SessiondsSELECT"]);
            int Oldds;
            Oldds = Convert.ToInt32(Session["ItemGroupPgIndex"]);
            int rowcnt;
            rowcnt = Convert.ToInt32(Session["RowCount"]);
            int pgcnt;
            pgcnt = Convert.ToInt32(Session["ItemGroupPgCount"]);
            int a, rem1;
            // a is the last page index as it stood at the last navigation. rem1 is the row count
            // on the new last page, and is 0 when rows divide evenly or paging is off.
            a = pgcnt - 1;
            if (rowcnt == 0)
            {
                rem1 = 0;
            }
            else
            {
                rem1 = (sessionDS % rowcnt);
            }
            int pages;
            pages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means only page 0 exists.
            if (sessionDS < rowcnt)
            {
                dgItemGroup.CurrentPageIndex = 0;
                dgItemGroup.DataBind();
                Session["ErrorPosition"] = "After binding datagrid dgItemGroup";
            }
            else if (Oldds < a)
            {
                dgItemGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemGroupPgIndex"]);
                dgItemGroup.DataBind();
            }
            else if (rem1 == 0)
            {
                //For deletion of last page record
                int b;
                b = Oldds - 1;
				// b below zero means the saved index is 0, so page 0 is kept.
				if(b<0)
				{
					dgItemGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemGroupPgIndex"]);
					dgItemGroup.DataBind();
					Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
				}
				else if(sessionDS==pages)
                {
                    dgItemGroup.CurrentPageIndex = Oldds;
                    dgItemGroup.DataBind();
                    Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
                }
				else
				{
					dgItemGroup.CurrentPageIndex = Oldds - 1;
					dgItemGroup.DataBind();
					Session["ItemGroupPgIndex"] = dgItemGroup.CurrentPageIndex;
				}
            }
            else
            {
                //Records inserted in the last page start
                dgItemGroup.CurrentPageIndex = Convert.ToInt32(Session["ItemGroupPgIndex"]);
                dgItemGroup.DataBind();
            }

            if (dgItemGroup.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Stores the fresh result for the export handlers.
            Session["ds"] = dsItemGroup;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("ItemGroup.aspx.cs:In btnSelectedRecord_Click() Function", Ex.ToString());
        }
    }
}
