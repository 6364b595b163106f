/*
 * Scheme search page. It builds a call to the prLoadScheme stored procedure from the filter boxes,
 * binds the result to a paged DataGrid and keeps a copy in Session["ds"] for paging and exports.
 * Page_Load reads a per-login role XML file into the hidden list lbNodes and enables the area,
 * Excel and text buttons whose entries appear there. The navigators rebind from Session["ds"] and
 * record page index, page count and a size figure in session. btnSelectedRecord_Click reads those
 * values to keep the user on a valid page after re-running the search. Export_Click writes the
 * cached data to an .xls file; Text_Click streams a text export of View_SchemeInfo rows.
 */
using System;
using System.Data;
using System.Data.Odbc; 
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI; 
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Xml;

public class SchemeMaster : System.Web.UI.Page
{ 
    protected HtmlHead Head1;
    protected Label lblMsg;
    protected ScriptManager Scriptmanager2;
    protected Label lblSearchFor;
    protected TextBox txtSchemeName;
    protected Label Label2;
    protected TextBox lblFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblLicenceType;
    protected DropDownList ddlLicenceType;
    protected Label lblItem;
    protected TextBox txtItemCode;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected HiddenField hdfItemid;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected Button btnGo;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid dgScheme;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected TextBox txtAreaID;
    protected HtmlForm Form1;

    GenClass cmGen = new GenClass();
    /// <summary>
    /// Created with the page on each request; only Page_Load opens it.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);    
	OdbcCommand cm;
    CustomerClass cmCust = new CustomerClass();
    Report rpt = new Report();
    /// <summary>
    /// Readable summary of the active filters, rebuilt by GetWhereClause and handed to the Excel
    /// export through session.
    /// </summary>
    String Criteria = "";    
    String strConn;
    private Export exp = new Export();
    /// <summary>
    /// Scratch values the navigator handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    /// <summary>
    /// Overwritten by AddWithChildren with each value it collects.
    /// </summary>
    string strQuery;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // strLoginId must be set before fillCombo, which embeds it in the licence-type query,
            // and before the role file name is built below.
            strLoginId = (string)Session["LoginId"];		
            lblMsg.Text = "";
            txtAreaName.Attributes.Add("readonly", "readonly");
            // The session entry must exist: a missing one throws NullReferenceException, which the
            // OdbcException handler below does not catch.
            aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
            if (!Page.IsPostBack)
            { 
                // Labels are set before fillCombo because its prompt item is derived from
                // lblLicenceType.
                lblItem.Text = cmGen.getLabelName("ITEM");                
                lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");
                fillCombo();
                navigatorSetting(false);
                con.Open();
                // ExecuteScalar returns the first column of the first row, and the value is kept
                // in view state for later postbacks; with no matching row obj is null and ToString
                // throws.
                cm = new OdbcCommand("select distinct url from controlmaster where url like 'SchemeDetails%'  ", con);
                Object obj = cm.ExecuteScalar();
                ViewState["SchemeDet_Url"] = obj.ToString();
                // Session RowCount sets the page size; a missing or zero value converts to 0 and
                // turns paging off, so all rows show on one page.
                int iRowCount = Convert.ToInt32(Session["RowCount"]);
                if (iRowCount > 0)
                {
                    dgScheme.AllowPaging = true;
                    dgScheme.PageSize = iRowCount;
                }
                else
                {
                    dgScheme.AllowPaging = false;
                }
            }
            // The role file is read on every request, postbacks included, from treeimgs under the
            // application root, named by the login id followed by RoleAccess.XML.
            XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

            // Don't generate whitespace text node
            reader.WhitespaceHandling = WhitespaceHandling.None;

            XmlDocument doc = new XmlDocument();
            // Load the XML to the DOM object
            doc.Load(reader);
            // We must close the reader
            reader.Close();

            XmlNode node = doc.DocumentElement;

            // Collects the file's values into lbNodes; the switch then matches whole entries
            // exactly, so an entry with different spacing or case enables nothing.
            AddWithChildren(node, 1);
            foreach (ListItem s in lbNodes.Items)
            {
                switch (s.ToString())
                {
                    case "Scheme - AddArea":
                        MyLnkButton.Enabled = true;
                        break;
                    case "Scheme - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Scheme - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }
            // Marks the response as already expired and uncacheable, so navigating back refetches
            // the page instead of showing stored results.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeMaster.aspx.cs :Page_Load()", err.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    
    /// <summary>
    /// Depth-first walk that adds the Value of each node that has one to lbNodes. Element nodes
    /// have a null Value and attribute values are not added, so text content is what gets
    /// collected. For &lt;a&gt;&lt;b&gt;Scheme - AddArea&lt;/b&gt;&lt;/a&gt; the walk visits a,
    /// then b, then the text node, and adds only "Scheme - AddArea".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strToPrint = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            strQuery = xnod.Value;
            lbNodes.Items.Add(strQuery);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapNodeAttributes = xnod.Attributes;
            foreach (XmlNode nodeAttribute in mapNodeAttributes)
            {
            }

            if (xnod.HasChildNodes)
            {
                // Cycle through all childnodes until none are left
                for (XmlNode node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    AddWithChildren(node, intLevel + 1);
                }
            }
        }

    }

    /// <summary>
    /// Lists only licence types of customers returned by fnGetCustomersOfUser for the login. The
    /// prompt at index 0 is "Select " plus the label minus its last two characters, which is why
    /// GetWhereClause treats index 0 as no filter.
    /// </summary>
    private void fillCombo()
    {
        ddlLicenceType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct LICENCETYPEID as Id,LICENCETYPE as Name from PCustomer inner join (select distinct customerid as CustId from fnGetCustomersOfUser('"+ strLoginId + "')) as Customers on PCustomer.CustomerId = Customers.CustId order by LICENCETYPE");
        ddlLicenceType.DataTextField = "Name";
        ddlLicenceType.DataValueField = "id";
        ddlLicenceType.DataBind();
        ddlLicenceType.Items.Insert(0, "Select " + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2));
    }

    /// <summary>
    /// Both branches run the same search; a non-empty date must first pass ValidateDate, otherwise
    /// the grid is cleared and a message is shown.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
	{        
        if (lblFromDt.Text != "")          
        {
        bool DateFlg=true;

        // The format is chosen by length: exactly 11 characters is checked as a two-digit day, and
        // anything else as a one-or-two-digit day.
        if(lblFromDt.Text.Length==11)
        DateFlg=rpt.ValidateDate(lblFromDt.Text,"dd-MMM-yyyy");	       
		else
        DateFlg=rpt.ValidateDate(lblFromDt.Text,"d-MMM-yyyy");	
         if(DateFlg)   
         {   
          String WHERECLAUSE=GetWhereClause();//where clause 
          exp.WriteToLog("SchemeMaster.aspx.cs :btnGo_Click","whereClause -> "+WHERECLAUSE);
          // Page index is reset to 0 because the new result may have fewer pages than the one last
          // shown.
          dgScheme.CurrentPageIndex = 0;
		  dgScheme.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);
          dgScheme.DataBind();
          // Navigators and export buttons are shown only when the current page has items.
          if (dgScheme.Items.Count != 0)
		  {
                navigatorSetting(true);
		  }
		  else
		  {
                navigatorSetting(false);
		  }
		  // The search runs again to fill Session["ds"], which paging and both exports read; the
		  // grid itself was bound to the first call's result.
		  Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);		  
          // Set visible even for an empty result, which overrides the navigatorSetting(false) call
          // above for Export and Text.
          Export.Visible=true;
          Text.Visible=true;
          btnSelectedRecord.Visible=true;
         }
         else
         {
          lblMsg.Text="Invalid Date, Enter date in 'dd-MMM-yyyy' format";
          dgScheme.DataSource=null;
          dgScheme.DataBind();
         }
        }
        else
        {
               String WHERECLAUSE=GetWhereClause();                         
               exp.WriteToLog("SchemeMaster.aspx.cs :btnGo_Click","whereClause -> "+WHERECLAUSE);
               dgScheme.CurrentPageIndex = 0;
		       dgScheme.DataSource = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);
               dgScheme.DataBind();
               if (dgScheme.Items.Count != 0)
		       {
                     navigatorSetting(true);
		       }
		       else
		       {
                     navigatorSetting(false);
		       }
		       Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);		       
               Export.Visible=true;
               Text.Visible=true;
               btnSelectedRecord.Visible=true;
         }
		 }
		
	/// <summary>
	/// Returns a batch that calls prLoadScheme rather than a WHERE clause. As a side effect it
	/// rebuilds Criteria and Session["SchemeMasterCriteria"].
	/// </summary>
	private String GetWhereClause()
	{        
        // Removed first so that a search with no filters leaves no stale criteria for the Excel
        // export.
        Session.Remove("SchemeMasterCriteria");
        string WHERESTRING="";
        Criteria = "";
        string strAreaName = "";
        strLoginId= (string)Session["LoginId"];
        if (txtAreaName.Text.Trim() != "")
		{		
			// The area filter uses the id in txtAreaID, and only when the read-only display box
			// txtAreaName has text.
			strAreaName = txtAreaID.Text;
		}

        string sWhere="";
         if (txtSchemeName.Text != "")
         {
             sWhere = " and SchemeMaster.Name Like '%" + txtSchemeName.Text + "%'";
             // Each active filter appends a phrase and a comma to Criteria; name abc plus licence
             // type L gives "Scheme Name Like abc,Licence type = L,".
             Criteria = Criteria + "Scheme Name Like " + txtSchemeName.Text + ",";
         }

         if (lblFromDt.Text != "")
         {
             sWhere = sWhere + " and Convert(DateTime,'" + lblFromDt.Text + "',23) Between SchemeMaster.FromDate and SchemeMaster.ToDate";
             Criteria = Criteria + lblFromDt.Text + " Between FromDate and ToDate" + ",";
         }
		
		if (ddlLicenceType.SelectedIndex != 0)
        {
            sWhere = sWhere + "and schememaster.id in (select schemeid from schemedetails where controlid='LICENCETYPE' and controlvalue like ('%" + ddlLicenceType.SelectedValue + "%'))";
            Criteria = Criteria + "Licence type = " + ddlLicenceType.SelectedItem.Text+ ",";
        }
		
		if (strAreaName != "")
        {
            sWhere = sWhere + " and AreaParentid like '%" + strAreaName + "%' ";
            Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
        }

        if (txtItemCode.Text.Trim().Length > 0)
        {
            sWhere = sWhere + "and schememaster.id in (select schemeid from schemedetails where controlid='ITEM' and controlvalue like ('%" + hdfItemid.Value + "%'))";
            Criteria = Criteria + "Item = " + txtItemCode.Text.Trim() + ",";
        }


        // Passes the login, scheme name, date and area id, with empty strings in the other slots
        // and 0 last; quotes are doubled in the name, date and area. Login u1 with name abc gives
        // SET QUOTED_IDENTIFIER OFF EXEC prLoadScheme 'u1','abc','','','','','',0.
        WHERESTRING = "SET QUOTED_IDENTIFIER OFF "+
                      "EXEC prLoadScheme '" + strLoginId + "'," +
                      "'" + txtSchemeName.Text.Replace("'", "''") + "'," +
                      "'" + lblFromDt.Text.Replace("'", "''") + "'," +
                      "'','" + strAreaName.Replace("'", "''") + "','','',0";
        if (Criteria != "")
        {
            // The trailing comma is cut off before storing.
            Session["SchemeMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
        }
        return WHERESTRING;
	}
    
    /// <summary>
    /// Rebinds from the cached result so paging needs no new query; Session["ds"] must already hold
    /// a search result.
    /// </summary>
    private void BindGrid()
	{        
         dgScheme.DataSource = (DataSet)Session["ds"];
         dgScheme.DataBind();
	}

    /// <summary>
    /// Shows or hides all three navigators together with the Excel and text buttons.
    /// </summary>
    private void navigatorSetting(bool bVal)
	{
        System.Web.UI.Control Control1 = dgCenterNav;
        Control1.Visible = bVal;

        System.Web.UI.Control Control2 = dgLeftNav;
        Control2.Visible = bVal;
        
        System.Web.UI.Control Control3 = dgRightNav;
        Control3.Visible = bVal;

        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Re-runs the current search and picks a page index from the paging values stored by the
    /// navigator handlers, so the user stays near the page they were on even if the row count
    /// changed.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
        {
            String WHERECLAUSE=GetWhereClause();//where clause 
            DataSet srcDataSet = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);
            this.dgScheme.DataSource = srcDataSet;
            // ctr is the fresh row count, bind the page size from Session RowCount, and
            // lastPageIndex the page count saved at the last navigation.
            Session["SessiondsSELECT"]  = srcDataSet.Tables[0].Rows.Count;
            int ctr = Convert.ToInt32(Session["SessiondsSELECT"]);
            int currPageIndex=Convert.ToInt32 (Session["SchMasterPgIndex"]);
            int bind=Convert.ToInt32(Session["RowCount"]);
            int lastPageIndex= Convert.ToInt32 (Session["SchMasterPgCount"]);             
            int diff= lastPageIndex-1 ;
            int abc;
            // abc is the row count modulo the page size, 0 when it divides evenly; a page size of
            // 0 maps straight to 0, which avoids dividing by zero.
            if (bind==0)
            {
                abc=0;
            }
            else
            {
                abc = ctr % bind;
            }

            int pgs=Convert.ToInt32(Session["Pages"]);
           
            
            // Fewer rows than one page, so page 0 is shown.
            if (ctr < bind)
			{
                this.dgScheme.CurrentPageIndex = 0;	
                this.dgScheme.DataBind();	
            }
            else
            {
                // The saved page comes before the last saved page, so it still exists and is kept.
                if(currPageIndex<diff)
                 {
                  this.dgScheme.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);	
                    this.dgScheme.DataBind();
               }
                else if (abc == 0)
                {
                    // Last page with an evenly dividing count. With page size 10, saved page count
                    // 4, saved index 3 and now 30 rows, abc is 0 and xyz is 2. Unless
                    // Session["Pages"] equals 30, the index steps back to 2, the last page that
                    // still exists.
                    int xyz = currPageIndex - 1;
                    if (xyz < 0)
                    {
                        this.dgScheme.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]);
                        this.dgScheme.DataBind();
                    }
                    else if (ctr == pgs)
                    {
                        this.dgScheme.CurrentPageIndex = currPageIndex;
                        this.dgScheme.DataBind();
                        Session["SchMasterPgIndex"] = this.dgScheme.CurrentPageIndex;
                    }
                    else
                    {
                        this.dgScheme.CurrentPageIndex = currPageIndex - 1;
                        this.dgScheme.DataBind();
                        Session["SchMasterPgIndex"] = this.dgScheme.CurrentPageIndex;
                    }
                }
                else
                {
                    // The count leaves a partial last page, so the saved index is kept.
                    this.dgScheme.CurrentPageIndex = Convert.ToInt32(Session["SchMasterPgIndex"]); 
                    this.dgScheme.DataBind();
                }
            }
            if (dgScheme.Items.Count != 0)
			{
                navigatorSetting(true);
			}
			else
			{
                navigatorSetting(false);
			}
			// Searches again to refresh the cache used by later paging and exports.
			Session["ds"] = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"],WHERECLAUSE);		
            Export.Visible=true;
            Text.Visible=true;
        }
    /// <summary>
    /// Joins the first column of the cached result with " , ", so values 4 and 7 give "4 , 7". It
    /// then loads the View_SchemeInfo rows whose SchemeId is in that unquoted list.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {        
	    DataSet srcDataSet = (DataSet)Session["ds"];
            int rws = srcDataSet.Tables.Count;
            String str = "";
            for (int i = 0; i <= srcDataSet.Tables[0].Rows.Count - 1; i++)
            {
                if (str != "")
                {
                    str = str + " , ";
                }
                str = str + srcDataSet.Tables[0].Rows[i][0].ToString();
            }
            DataSet ds = new DataSet();
            OdbcConnection Conn2 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            Conn2.Open();
            String Aqry = "Select * from View_SchemeInfo where SchemeId in (" + str + ")";
            OdbcDataAdapter myCommand12 = new OdbcDataAdapter(Aqry, Conn2);
            myCommand12.SelectCommand.CommandTimeout = 0;
            myCommand12.Fill(ds);
            Conn2.Close();

            string fname = "SchemeMaster.txt";
            string title = "Scheme Master";
            string type = "text";
            Export objExport = new Export();
            // Clears the response and sends the text as a download named SchemeMaster.txt;
            // Response.End stops the page so no page markup follows.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fname);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + type;
            string strvalue = "";
            strvalue = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", ds, true, true);
            Response.Write(strvalue);
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
	}
    /// <summary>
    /// Writes the cached result to an .xls file beside the page, named by the session user name and
    /// the current time, then opens it in a popup through a startup script.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
        {
              DataSet srcDataSet = (DataSet)Session["ds"];
              Export localExport=new Export();
              String ExportValue=""; 
              string fileName=string.Empty;
              string strFilePath=string.Empty;
              String ExcelFileExtension=Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            fileName = (string)Session["UserName"] + "_SchemeMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strFilePath = Server.MapPath(fileName);
            // A file of the same name is deleted first because File.AppendText would otherwise add
            // to its end.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);


            // The heading comes from the page's file name and the criteria from GetWhereClause's
            // session entry, which is null when no filter was set.
            ExportValue = localExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["SchemeMasterCriteria"], "", "", srcDataSet, true, true);
            StreamWriter oWrite = File.AppendText(strFilePath);
            oWrite.WriteLine(ExportValue);
            oWrite.Close();
            String strpopUpStr = "<script language=JavaScript>window.open('" + fileName + "','SchemeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the popup script once per response under the key clientScript.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strpopUpStr);
            }
            Export.Visible=true;
            Text.Visible=true;
        }

    /// <summary>
    /// Moves to the page in CommandArgument and rebinds from the cache. It records the index, the
    /// page count and the current page's row count; Session["Pages"] is page count times that row
    /// count, so 4 pages with 10 rows shown gives 40.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
 {
     
     dgScheme.CurrentPageIndex = (int)e.CommandArgument;
     BindGrid();
     Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
     Session["SchMasterPgCount"] = dgScheme.PageCount;
     Session["OldDataSet"] =  dgScheme.Items.Count;
     PageCount = Convert .ToInt32 (Session["SchMasterPgCount"]);
      Oldds =Convert.ToInt32 (Session["OldDataSet"]);
     Session["Pages"] = PageCount * Oldds;
 }

 /// <summary>
 /// Same steps as dgRightNav_Command.
 /// </summary>
 protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
 {
     dgScheme.CurrentPageIndex = (int)e.CommandArgument;
     BindGrid();
     Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
     Session["SchMasterPgCount"] = dgScheme.PageCount;
     Session["OldDataSet"] =  dgScheme.Items.Count;
     PageCount = Convert .ToInt32 (Session["SchMasterPgCount"]);
      Oldds =Convert.ToInt32 (Session["OldDataSet"]);
     Session["Pages"] = PageCount * Oldds;
 }

 /// <summary>
 /// Same steps as dgRightNav_Command.
 /// </summary>
 protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
 {
     dgScheme.CurrentPageIndex = (int)e.CommandArgument;
     BindGrid();
     Session["SchMasterPgIndex"] = dgScheme.CurrentPageIndex;
     Session["SchMasterPgCount"] = dgScheme.PageCount;
     Session["OldDataSet"] =  dgScheme.Items.Count;
     PageCount = Convert .ToInt32 (Session["SchMasterPgCount"]);
      Oldds =Convert.ToInt32 (Session["OldDataSet"]);
     Session["Pages"] = PageCount * Oldds;
	
 }
 /// <summary>
 /// Clears every filter and the grid; Session["ds"] keeps the last result.
 /// </summary>
 protected void btnReset_Click(object sender, EventArgs e) 
 { 
   
   txtAreaName.Text = ""; 
   txtAreaID.Text = "";
   txtSchemeName.Text = "";
   lblFromDt.Text = "";
   hdfItemid.Value = string.Empty;
   txtItemCode.Text = string.Empty;
   ddlLicenceType.SelectedIndex = 0;
   dgScheme.DataSource = null;
   dgScheme.DataBind();
   navigatorSetting(false);

   Export.Visible=false;
   Text.Visible=false;
   btnSelectedRecord.Visible=false;
 }
 /// <summary>
 /// The grid's own pager also rebinds from the cache but leaves the session paging values
 /// untouched.
 /// </summary>
 protected void dgScheme_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
 {
     dgScheme.CurrentPageIndex = e.NewPageIndex; 
     BindGrid();
 }
 /// <summary>
 /// Hides the first cell of every item the grid binds, header included.
 /// </summary>
 protected void dgScheme_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        e.Item.Cells[0].Visible = false;
    }}
