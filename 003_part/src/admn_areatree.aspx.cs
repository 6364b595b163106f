/*
 * Serves a searchable, paged list of areas, limited to the areas under the signed-in user's mapped
 * areas, with export to an Excel-style file or a text download. Page_Load first checks per-URL
 * access rights. If access is denied it redirects and sets blnAccessDenied, which
 * RaisePostBackEvent reads to stop button handlers. On first load it fills the parent and level
 * dropdowns through FillCombo. On every load it reads a per-user XML file and enables the buttons
 * whose names appear as text in it. Search results are kept in Session["ds"], and the navigator,
 * export and refresh handlers all read them back from there, together with the page index, page
 * count and criteria session keys.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Web;
using System.Runtime.InteropServices; 
using System.IO;

public partial class frmAreaTree : System.Web.UI.Page
{
    /// <summary>
    /// Read from app settings for each page instance. Convert.ToBoolean on a missing key (null
    /// string) gives false, while text other than true/false throws FormatException while the page
    /// object is being built.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Performs the filtered area search used by btnSearch_Click and btnSelectedRecord_Click.
    /// </summary>
    AreaTree areaTree = new AreaTree();
    /// <summary>
    /// Supplies the configurable area label and the page heading used in the Excel export.
    /// </summary>
    GenClass cmGen= new GenClass();
    /// <summary>
    /// Writes log entries and builds the export content from a DataSet.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Holds the criteria text only for the current request. btnSearch_Click copies it to
    /// Session["CriteriaAreaTree"] so that Export_Click can print it later.
    /// </summary>
    string  Criteria = "";  
     
    /// <summary>
    /// Latest dropdown result returned by FillCombo.
    /// </summary>
    DataSet ds;
    string strConstring = string.Empty;
    string strLoginId, strAreaId, strArea; 
    /// <summary>
    /// Replaced in Page_Load by a connection built from the configured string. Export_Click uses it
    /// to read a settings row.
    /// </summary>
    OdbcConnection con = new OdbcConnection(),odbcConn;
    /// <summary>
    /// Shared by the parent-dropdown queries in Page_Load and btnSelectedRecord_Click. It has no
    /// connection of its own; FillCombo attaches one.
    /// </summary>
    OdbcCommand odbcCommand = new OdbcCommand(),cm;
    OdbcConnection conUrl = new OdbcConnection();
    OdbcCommand cmdUrl = new OdbcCommand(); 
    /// <summary>
    /// Set when the URL access check fails, and read by RaisePostBackEvent.
    /// </summary>
    bool blnAccessDenied = false;
   
    protected void ucId_Init(object sender, System.EventArgs e)
    {
        ucId.Redirect();

    }
    private void Page_Load(object sender, System.EventArgs e)
    {
       

        //VERSION 1.4 USER RIGHTS
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // FilePath is the virtual path without the query string. Every slash is removed below,
            // so "/Admin/Page.aspx" becomes "AdminPage.aspx", and CONTROLMASTER.Url must be stored
            // in that slash-free form.
            String url = System.Web.HttpContext.Current.Request.FilePath;
            
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Returns a row only when this user has an access-right row for the first
            // CONTROLMASTER Id registered under this Url. ExecuteScalar gives null when there is
            // no row.
            String UrlStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(UrlStr, conUrl);
            // ODBC binds ? placeholders by position, so the parameters must be added in the order
            // the placeholders appear: UserId, then Url.
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.ToString().Replace("/", "");
            // Checks separately whether the URL is registered at all.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value =  url.ToString().Replace("/", "");
            
            // Access is denied only when the page is registered and the user holds no right for
            // it. A URL missing from CONTROLMASTER passes for any session, because the second
            // scalar is then null.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // With false, no thread abort is raised, and CompleteRequest skips the later
                // pipeline stages. The rest of Page_Load and the postback event handlers are
                // skipped in this request.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                // RaisePostBackEvent checks this flag; the return below only leaves Page_Load.
                blnAccessDenied = true;
                conUrl.Close();
                return;
            }
            
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conUrl.Close();

            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page Load ", "");

         }
         catch(Exception ex) 
         {
            // Any failure in the check, such as an unopenable connection, sends the user to one of
            // two login pages chosen by the configured flag. Redirect without a second argument
            // ends the response.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
           
            exp.WriteToLog("OpeningStockEntry.aspx.cs :Page Load ",ex.ToString());
         }
        
         //END VERSION 1.4 USER RIGHTS

        //      Multi Area Support
       


        strLoginId = (string)Session
["LoginId"];
        strAreaId = (string)Session
["UserAreaID"];
        // AppSettings keys are case-insensitive, so this is the same setting as
        // "ConnectionString".
        strConstring = ConfigurationSettings.AppSettings["connectionstring"];
      
         // The dropdowns, button captions and paging setup are built only on the first GET. On
         // postbacks the dropdowns keep their items through view state.
         if (!this.Page.IsPostBack)
        {
            // Removes the label's last two characters before appending a suffix. For example,
            // "Area :" (6 chars) becomes "Area", giving "Area Tree". A label shorter than two
            // characters makes Substring throw.
            strArea = cmGen.getLabelName("AREA");
            btnTree.Text = strArea.Substring(0, strArea.Length - 2) +" Tree";
            btnAreaLevel.Text = strArea.Substring(0, strArea.Length - 2) +" Levels";
            // The navigators and export buttons stay hidden until a search returns rows.
            navigatorSetting(false);        
            // These session keys record how far the request has got, and are updated before and
            // after each risky step.
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaTree.aspx.cs:In Page_Load()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for ddlParent combo()";

        //      Multi Area Support
            //      All the areas which are following in the hierarchy of user area 
            string strCommand = "";
            // Lists the distinct areas that appear as either a child or a parent in areatree and
            // are not at the excluded level. An area is kept when its AreaParentId text contains
            // any of the user's mapped area ids; DISTINCT merges the duplicates produced by the
            // union and by several mappings.
            strCommand = "select distinct AreaId as id,Area as Name from AreaParentList";
            strCommand = strCommand + ",(select areaid as id,levelid from areatree";
            strCommand = strCommand + " union select parentid as id,levelid from areatree)";
            strCommand = strCommand + " as AREATREE,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentList.AreaId = AREATREE.id and AREATREE.levelid <> '0000000007'";
            strCommand = strCommand + " and AreaParentId like ('%' + usermultiarea.UserAreaId + '%') ";
            strCommand = strCommand + "order by Area";
            odbcCommand.CommandText = strCommand;
            // Binds the one ? placeholder in the query to the login id.
            odbcCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
           
            ds = FillCombo(strConstring, "", odbcCommand);
            ddlParent.DataSource = ds;
            ddlParent.DataTextField = "Name";
            ddlParent.DataValueField = "id";
            ddlParent.DataBind();
            // The placeholder item's value is its own text. btnSearch_Click leaves index 0 out of
            // the criteria text, but Search still receives SelectedValue.
            ddlParent.Items.Insert(0,"Select Parent");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
            
            // ddlLevel (Combo containing Levels Available in the AreaTree
            strCommand = "";
            strCommand = "select AreaLevelSequence.LevelId, AreaLevelSequence.LevelName as Name from AreaLevelSequence,";
            // Lists the levels used by areas whose AreaParentid contains the user's session area
            // id. With no id in session an empty string is bound, the pattern becomes '%%', and it
            // matches any non-null AreaParentid.
            strCommand = strCommand + "(select distinct AreaTree.LevelId from AreaTree,AreaParentList where AreaTree.areaid =AreaParentList.areaid and AreaParentid like ('%' + ? + '%')) as areatree";
            strCommand = strCommand + " where AreaLevelSequence.LevelId=AreaTree.LevelId" ;
            // Created without a connection; FillCombo supplies one.
            OdbcCommand levelCommand = new OdbcCommand(strCommand);
            levelCommand.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = strAreaId ?? "";
            ds = FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", levelCommand);
            ddlLevel.DataSource = ds;
            ddlLevel.DataTextField = "Name";
            ddlLevel.DataValueField = "LevelId";
            ddlLevel.DataBind();
            ddlLevel.Items.Insert(0,"Select Level");
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
            
            
            int RowCountAsInteger;
            // Convert.ToInt32 turns a missing session value into 0, which turns paging off. A
            // value such as 20 shows 20 rows per grid page.
            RowCountAsInteger = Convert.ToInt32(Session["RowCount"]);
                if (RowCountAsInteger > 0)
                {
                    grdAreaTree.AllowPaging = true;
                    grdAreaTree.PageSize = RowCountAsInteger;
                }
                else {grdAreaTree.AllowPaging = false;}
        }

                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

                // Drops whitespace-only nodes, so lbNodes receives only real text values. Setting
                // XmlResolver to null stops external references such as a DTD from being fetched.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
            
                XmlDocument doc = new XmlDocument();
            
                doc.Load(reader);
            
                reader.Close();
            
                XmlNode rootNode = doc.DocumentElement;
            
                // Fills lbNodes with the text values of the whole document. The loop below matches
                // them against fixed strings.
                AddWithChildren(rootNode, 1);
                
                foreach (ListItem item in lbNodes.Items) 
                { 
                    // ListItem.ToString returns the item's Text. Matching is exact and
                    // case-sensitive. The loop only enables buttons; an unmatched button keeps
                    // whatever Enabled state it already had.
                    switch (item.ToString())
                    {
                        case "Area - AreaTree" :
                            btnTree.Enabled = true;
                            break; 
                        case "Area - AreaLevel" :
                            btnAreaLevel.Enabled = true;
                            break; 
                        case "Area - ExportToExcel" :
                            Export.Enabled = true;
                            break;
                        case "Area - ExportToText" :
                            Text.Enabled = true;
                            break; 
                    }
                }

                 // Clear the browser's cache so we don't get old values
                Response.Buffer = true;
                // A past absolute expiry, zero Expires and no-cache together make the browser
                // fetch the page again instead of showing stale values.
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
       
    }

        /// <summary>
        /// Walks the tree depth-first in document order. It adds every node with a non-null Value
        /// (text, CDATA, comment and processing-instruction nodes) to lbNodes, and descends only
        /// into element nodes.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string strSpacer = new string(' ', 2 * intLevel);

            string sStr = xnod.Value;
            if (sStr != null) {sStr = sStr;lbNodes.Items.Add(sStr);}

            if (xnod.NodeType == XmlNodeType.Element)
            {
            
                XmlNamedNodeMap attributes = xnod.Attributes;
                foreach (XmlNode attr in attributes)
                {
                
                }

                if (xnod.HasChildNodes == true)
                {
                    System.Xml.XmlNode xn;
                    // FirstChild/NextSibling visits the children in document order, and each
                    // recursive call goes one level deeper.
                    for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                    {
                        AddWithChildren(xn, intLevel + 1);
                    }
                }
            }
        }


       /// <summary>
       /// InitializeComponent attaches the Load and click handlers before base.OnInit raises Init,
       /// so Page_Load and the button handlers are reached through this wiring.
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
        /// ASP.NET calls this after Load on a postback to dispatch the clicked control's event.
        /// Returning early when access was denied keeps every click and navigator handler from
        /// running.
        /// </summary>
        protected override void RaisePostBackEvent(System.Web.UI.IPostBackEventHandler sourceControl, string eventArgument)
        {
            if (blnAccessDenied) { return; }
            base.RaisePostBackEvent(sourceControl, eventArgument);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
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
            this.btnAreaLevel.Click += new System.EventHandler(this.btnAreaLevel_Click);
            this.btnTree.Click += new System.EventHandler(this.btnTree_Click);

        }
        /// <summary>
        /// Writes a script block straight into the response ahead of the rendered page. The script
        /// opens AddNewArea.aspx with an empty ID in a 350x400 popup named AddNew.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
           
            string strURL = "AddNewArea.aspx?Group=AREA&ID="; 
            string script1 = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=0,width=350,height=400,top=220,left=250');mywin.location.href='"+strURL+"';mywin.focus();</script>";
            Response.Write(script1);
        }
        /// <summary>
        /// Runs a fresh search and resets the grid to page 0, so a smaller result set cannot leave
        /// the index past its last page.
        /// </summary>
        private void btnSearch_Click(object sender, System.EventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSearch_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
            btnSelectedRecord.Visible = true;
            Criteria = "Area = " + (string)Session["UserAreaName"] + ",";
            grdAreaTree.CurrentPageIndex=0;
            // Passes the trimmed text boxes, the dropdown values (the placeholder text when
            // nothing is chosen) and the session area id.
            grdAreaTree.DataSource=areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(), ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
            grdAreaTree.DataBind();
            // The page index and page count are stored so that btnSelectedRecord_Click can place
            // the grid again after a refresh.
            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            Session["AreaTreePgCount"] = grdAreaTree.PageCount;
            if(grdAreaTree.Items.Count != 0){navigatorSetting(true);}
            else{navigatorSetting(false);}
            // The criteria text starts with the area part, then the previously stored criteria are
            // appended, then the parent and level parts. On a first search with parent P chosen
            // and nothing stored, it becomes "Area = X,Parent = P," before trimming.
            Criteria = Criteria + (string)Session["CriteriaAreaTree"];
            // Keeps the result for the navigator handlers and both exports, which read it back as
            // a DataSet.
            Session["ds"] = grdAreaTree.DataSource;
            if(ddlParent.SelectedIndex  >0){ Criteria = Criteria + "Parent = " + ddlParent.SelectedItem.Text + ",";}
            if(ddlLevel.SelectedIndex   >0){ Criteria = Criteria + "Level = " + ddlLevel.SelectedItem.Text + ",";}
            // Criteria always starts with "Area = ", so this branch always runs, and Substring
            // drops the trailing comma.
            if(Criteria!="")
            {
              Session["CriteriaAreaTree"]=Criteria.Substring(0,Criteria.Length-1);
            }
        }

       private void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Search()"; 
            // The unboxing cast requires CommandArgument to hold a boxed int; any other type
            // throws InvalidCastException.
            grdAreaTree.CurrentPageIndex= (int)(e.CommandArgument);
            grdAreaTree.DataSource =(DataSet)Session["ds"];
            grdAreaTree.DataBind();
            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            Session["AreaTreePgCount"] = grdAreaTree.PageCount;
            Session["OldDataSet"] = grdAreaTree.Items.Count;
            int iNoOfPages, iCurrentDataSet, Pages;
            iNoOfPages = Convert.ToInt32(Session["AreaTreePgCount"]);
            iCurrentDataSet = Convert.ToInt32(Session["OldDataSet"]);
            // Page count times rows shown on the current page. For example, 3 pages with 4 rows on
            // the shown page gives 12. btnSelectedRecord_Click compares this with the new row
            // count.
            Pages = iNoOfPages * iCurrentDataSet;
            Session["Pages"] = Pages;
        }
    
        private void btnReset_Click(object sender, System.EventArgs e)
        {
            txtName.Text = "";
            txtAlias.Text = "";
            // Setting -1 clears the selection, so the dropdowns render with their placeholder item
            // first again.
            ddlParent.SelectedIndex = -1;
            ddlLevel.SelectedIndex = -1;
            // Binding null empties the grid.
            grdAreaTree.DataSource = null;
            grdAreaTree.DataBind();
            navigatorSetting(false); 
        }

        /// <summary>
        /// Shows or hides the three navigators and both export buttons together.
        /// </summary>
        private void navigatorSetting(Boolean bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
            Export.Visible = bVal;
            Text.Visible = bVal;
        }

        private void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgCenterNav_Command()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Search()"; 
            grdAreaTree.CurrentPageIndex= (int)(e.CommandArgument);
            grdAreaTree.DataSource =(DataSet)Session["ds"]; 
            grdAreaTree.DataBind();
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            Session["AreaTreePgCount"] = grdAreaTree.PageCount;
            Session["OldDataSet"] = grdAreaTree.Items.Count;
            int iNoOfPages, iCurrentDataSet,Pages;
            iNoOfPages = Convert.ToInt32(Session["AreaTreePgCount"]);
            iCurrentDataSet = Convert.ToInt32(Session["OldDataSet"]);
            Pages = iNoOfPages*iCurrentDataSet;
            Session["Pages"] = Pages;
        }

        private void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Search()";  
            grdAreaTree.CurrentPageIndex= (int)(e.CommandArgument);
            grdAreaTree.DataSource =(DataSet)Session["ds"];
            grdAreaTree.DataBind();
            HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
            Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;
            Session["AreaTreePgCount"] = grdAreaTree.PageCount;
            Session["OldDataSet"] = grdAreaTree.Items.Count;
            int iNoOfPages, iCurrentDataSet,Pages;
            iNoOfPages = Convert.ToInt32(Session["AreaTreePgCount"]);
            iCurrentDataSet = Convert.ToInt32(Session["OldDataSet"]);
            Pages = iNoOfPages*iCurrentDataSet;
            Session["Pages"] = Pages;
        }

        private void Export_Click(object sender, System.EventArgs e)
        {
            string ReqPgInfo="";  
            string strFileName = string.Empty;
            string filePath = string.Empty;
            
            // Builds a name from the user name and a timestamp: year, abbreviated month name, day,
            // 12-hour hour, minutes and seconds. Parsing Now.ToString() drops the sub-second part.
            strFileName = (string)Session["UserName"]  + "_" + "AreaMaster" + "_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            // MapPath of a bare name puts the file in the page's folder, and the popup opens it by
            // the same relative name.
            filePath = Server.MapPath(strFileName);
            // An existing file with the same name is removed first, since AppendText would
            // otherwise add to it.
            if (File.Exists(filePath)){File.Delete(filePath);}
            StringWriter sw = new StringWriter();
            System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);
            // Builds the export text from the company name, the page heading for this file name,
            // the stored criteria and the stored search result.
            ReqPgInfo=exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],cmGen.getPageHeading(System.IO.Path.GetFileName (Request.Path),1),(string)Session["CriteriaAreaTree"],"","",(DataSet)Session["ds"],true,true);
            StreamWriter srFile = File.AppendText(filePath); 
            srFile.WriteLine(ReqPgInfo);
            srFile.Close();

            if (con.State == System.Data.ConnectionState.Closed) { con.Open(); }
            OdbcCommand cm = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con);
            string EmailSettings = cm.ExecuteScalar().ToString();
            con.Close();
                string strScpt = "<script language=JavaScript>window.open('" + strFileName + "','AreaMaster','width=1010,height=710,top=0,left=0,toolbar=yes," +
                "scrollbars=yes,menubar=yes,location=center," + "resizable=yes,status=yes');</script>";
                // Registered once under the key "clientScript". The startup script runs when the
                // returned page loads and opens the saved file in a new window.
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) { ClientScript.RegisterStartupScript(GetType(), "clientScript", strScpt); }
   
        }

        private void Text_Click(object sender, System.EventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Text_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
            string filename="AreaMaster.txt";
            string strHeader="Area Master";
            string contentType="text";
            Export objExport =  new Export();
            // Clear discards the buffered page output, so the download holds only the exported
            // text. The attachment header makes the browser save it as AreaMaster.txt.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + contentType;
            string Str;  
            Str=objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],strHeader,"","","",(DataSet)Session["ds"],true,true);
            Response.Write(Str);
            // Ends the response so that no page HTML is appended after the text.
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");

          
        }

		/// <summary>
		/// Runs the search again and picks a grid page that keeps the user near the page they were
		/// on before rows changed, then rebuilds the parent dropdown.
		/// </summary>
		private void btnSelectedRecord_Click(object sender, System.EventArgs e)
		{
            // Search areaTree Table
            DataSet destDS;
           destDS = areaTree.Search(ConfigurationSettings.AppSettings["ConnectionString"], txtName.Text.Trim().ToString(), txtAlias.Text.Trim().ToString(),ddlParent.SelectedValue.ToString().Trim(), ddlLevel.SelectedValue.ToString().Trim(), strAreaId);
            grdAreaTree.DataSource =destDS;
            HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnSelectedRecord_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening SessiondsSELECT";
            // Requires Search to return at least one table.
            Session["SessiondsSELECT"] = destDS.Tables[0].Rows.Count;
            int SessiondsSELECT,PageBeforeInfo,RowCount,PgCount,PrevPg,RowsAffected,Pages;
            SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            PageBeforeInfo = Convert.ToInt32(Session["AreaTreePgIndex"]);
            RowCount = Convert.ToInt32(Session["RowCount"]);
            PgCount = Convert.ToInt32(Session["AreaTreePgCount"]);
            PrevPg = PgCount-1;
            // A page size of 0 means no paging; this guard also avoids a modulo by zero.
            if(RowCount == 0){RowsAffected = 0;}
            else{RowsAffected = SessiondsSELECT%RowCount;}
            Pages = Convert.ToInt32(Session["Pages"]);
            // Example with page size 10: if there were 3 pages and 24 rows, the user was on the
            // last page (index 2), and Pages was 3x4=12, then 20 rows remain. RowsAffected is
            // 20%10=0, index 2 is not below 2, and 20 is not equal to 12, so the grid shows index
            // 1. Fewer than 10 rows always shows page 0.
            if(SessiondsSELECT < RowCount)
            // All Records are Deleted - Display first page
            {grdAreaTree.CurrentPageIndex =  0;grdAreaTree.DataBind();}
            else
                
                /*If Current Page is not the last page, Then Go to the page being Displayed on Grid Currently **/
            {if(PageBeforeInfo < PrevPg){grdAreaTree.CurrentPageIndex =  Convert.ToInt32(Session["AreaTreePgIndex"]);grdAreaTree.DataBind();}
                    
                /** Current Page is the last page, Then 
                    If Records are deleted on the Last page, and
                    the last page has no records then go to the previous page
                    else go to the last page */ 
            else if (RowsAffected==0)
            {
                // When already on page 0 there is no earlier page to fall back to, so the stored
                // index is kept.
                if((PageBeforeInfo-1)<0)
                {grdAreaTree.CurrentPageIndex =  Convert.ToInt32(Session["AreaTreePgIndex"]);grdAreaTree.DataBind();}
                else
                {
                    if(SessiondsSELECT == Pages){grdAreaTree.CurrentPageIndex = PageBeforeInfo;grdAreaTree.DataBind();Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;}
                    else{grdAreaTree.CurrentPageIndex = PageBeforeInfo-1;grdAreaTree.DataBind();Session["AreaTreePgIndex"] = grdAreaTree.CurrentPageIndex;}
                }
            }
            else
                /*If Current Page is last page and , records are deleted, but the last page has few/any records, 
                    then go to the last page */
            {grdAreaTree.CurrentPageIndex =  Convert.ToInt32(Session["AreaTreePgIndex"]);grdAreaTree.DataBind();}}

            if(grdAreaTree.Items.Count != 0){navigatorSetting(true);}
            else{navigatorSetting(false);}

		    // Stores the new result so that later paging and exports read the refreshed rows.
		    Session["ds"] = grdAreaTree.DataSource;

            // Multi Area Support
            //
            HttpContext.Current.Session["ErrorPosition"] = "Before Select Query for Area";
            //Union of Parent 
            string strCommand = "";
            // Rebuilds the parent list from the parent ids that actually have children in
            // AREATREE. It keeps only AREA-group entries whose ids fall within the user's mapped
            // areas, and binds ParentId as the value.
            strCommand = "SELECT DISTINCT AREATREE.ParentId, SUBGROUPMASTER.Name ";
            strCommand = strCommand + "FROM SUBGROUPMASTER INNER ";
            strCommand = strCommand + "JOIN AREATREE ON SUBGROUPMASTER.Id = AREATREE.ParentId ";
            strCommand = strCommand + "WHERE(SUBGROUPMASTER.GroupId = 'AREA' and SUBGROUPMASTER.id in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')))";
            odbcCommand.CommandText = strCommand;
            // This handler runs only on a postback, where Page_Load skips its first-load block, so
            // this is the command's only parameter in this request.
            odbcCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
            ds = FillCombo(strConstring, "", odbcCommand);

            ddlParent.DataSource = ds;
            ddlParent.DataTextField = "Name";
            ddlParent.DataValueField = "ParentId";
            ddlParent.DataBind();
            ddlParent.Items.Insert(0,"Select Parent");
		}

         protected void btnAreaLevel_Click(object sender, System.EventArgs e)
         {
            Response.Redirect("AreaLevelListing.aspx");
         }


         protected void btnTree_Click(object sender, System.EventArgs e)
         {
            Response.Redirect("AreaTreeView.aspx");
         }
         protected void btnSearch_Click1(object sender, EventArgs e)
         {

         }

        
     
	        /// <summary>
            /// This function fills the combo.
	        /// </summary>
	        public DataSet  FillCombo(string connectionString, string tableName, OdbcCommand cmd)
	        {
                /// <params name="connectionString" type="string">
                /// Connection String to be Used
                /// </params>
                /// <params name="tableName" type="string">
                /// Name of Table to be Filled
                /// </params>
                /// <params name="cmd" type="OdbcCommand">
                /// Command to be Executed
                /// </params>
                /// <returns>returns DataSet</returns>

		        DataSet  ret = new DataSet ();

		        // Each call opens its own connection and attaches it to the given command,
		        // replacing any connection the command already had.
		        OdbcConnection cn = new OdbcConnection(connectionString);
		        try
		        {
                    HttpContext.Current.Session["ErrorLocation"] = "AreaTree Class, FillCombo Function";
                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
			        cn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

			        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
			        da.SelectCommand.Connection=cn;
                    // A CommandTimeout of 0 lets the query run without a time limit.
                    da.SelectCommand.CommandTimeout=0;
			        // With an empty name, Fill creates a table called "Table"; otherwise the table
			        // takes the given name.
			        if (tableName=="")
			        {
                        HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
				        da.Fill(ret);
			        }
			        else
			        {
                        HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
				        da.Fill(ret, tableName);
			        }
                    HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
			        cn.Close();
                }
                catch (OdbcException ex)
                {
                    // An ODBC error is logged and the DataSet is returned without the table the
                    // query would have filled. Other exception types propagate, and the finally
                    // block still closes the connection.
                    exp.WriteToLog("AreaTree Class, FillCombo Function", ex.ToString());
                }
                finally
                {
                    if (cn.State == ConnectionState.Open) { cn.Close(); }
                }

		        return ret;
	        }
    

}
