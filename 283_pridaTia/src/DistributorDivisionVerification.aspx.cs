/*
 * Lists distributor–division verification records filtered by distributor and division, shows them
 * in a paged grid, and exports them to Excel or plain text. Page_Load first checks the user's
 * right to this page's URL; a denial sets isAccessDenied, which each click and navigation handler
 * tests before doing anything. On first load it fills both dropdowns and sets the grid's paging
 * from Session["RowCount"], and on each load it reads the user's role XML into lbNodes to enable
 * the export buttons. btnGo_Click runs the query built by getWhereclausequery and saves the result
 * in Session["ds"], which BindGrid, the three navigators and both exports reuse.
 * btnSelectedRecord_Click reruns the inlined query kept in Session["whereClause"] and restores the
 * page index from the paging values the navigators left in session.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Xml;


namespace pridaTia
{
    public partial class DistributorDivisionVerification : System.Web.UI.Page
    {
        /// <summary>
        /// Shared helpers: label lookup and dropdown filling, the inlined-query search, and the
        /// export and logging routines.
        /// </summary>
        GenClass dmGen = new GenClass();
        DistributorClass dmDistributor = new DistributorClass();
        Export exp = new Export();
        /// <summary>
        /// Collects "label = value," pairs while getWhereclausequery adds filters; btnGo_Click
        /// clears it first and saves it without its trailing comma as
        /// Session["DistMasterCriteria"], which becomes the criteria text of the Excel export.
        /// </summary>
        private string Criteria = "";
        /// <summary>
        /// Chooses which login page the Page_Load catch block redirects to.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(Convert.ToString(ConfigurationManager.AppSettings["IsOktaLogin"]));
        //variables Declared For User Role
        private int Oldds;
        /// <summary>
        /// PageCount and Oldds are per-request working values, used only to compute
        /// Session["Pages"] in the navigator handlers.
        /// </summary>
        private int PageCount;
        /// <summary>
        /// Access-rights query: it returns a row only when the user holds a right on the
        /// CONTROLMASTER entry for this page.
        /// </summary>
        OdbcCommand cm;
        string strLoginId;
        private string areaViewId;
        /// <summary>
        /// conUrl and cmdUrl serve only the access check in Page_Load and are closed before it
        /// continues.
        /// </summary>
        OdbcConnection conUrl ;
        OdbcCommand cmdUrl;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// A new page object is created for each request, so this starts false every time and is
        /// set only by the denial branch in Page_Load.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
           
            //For User Role
            try 
            { 
                
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strPath = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // The subquery picks the first CONTROLMASTER Id whose Url matches, and the outer
                // join then requires a CONTROLACCESSRIGHTS row for that Id and this user.
                string strSQL = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strSQL, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the request path, so
                // "/DistributorDivisionVerification.aspx" is matched as
                // "DistributorDivisionVerification.aspx", and "/a/Page.aspx" would be matched as
                // "aPage.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/","");
                // Finds out whether the page is registered at all, independent of the user.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                // ExecuteScalar returns null when no row comes back. Access is denied only when
                // the page is registered and the user has no right to it; a page with no
                // CONTROLMASTER entry is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false avoids the ThreadAbortException that Response.Redirect would
                    // otherwise raise. CompleteRequest then skips the rest of the pipeline, but
                    // the remaining code in this method would still run, so isAccessDenied is set
                    // and Page_Load returns here; every handler then returns at once.
                    this.Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the check, including a failed connection or a missing
                // LoginId, sends the user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("ItemDetails.aspx.cs :Page Load ", ex.ToString());
            }

            //End
            //To Prevent DoubleClick
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            // The explicit postback call is appended because a button disabled inside its own
            // click handler would not otherwise submit the form; disabling it stops a second click
            // while the request is running.
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
            //End

            strLoginId = (string)Session["LoginId"];
            // Dropdown items and grid paging settings persist in view state, so they are set only
            // on the first request.
            if (!Page.IsPostBack)
            {
                // For Label Change
                lblDistributor.Text = dmGen.getLabelName("DISTRIBUTOR");
                // fillCombo and getWhereclausequery cut the last two characters off these label
                // texts, so each label needs at least two characters. For example, a label
                // "Division :" becomes "Division".
                lblDivision.Text = dmGen.getLabelName("DIVISION");


                //Fill Combo
                fillCombo();
                //To hide The Navigator Panel
                navigatorSetting(false);
                // A missing session value converts to 0, and 0 or a negative value turns paging
                // off, so the grid shows every row on one page.
                int rowLimit = Convert.ToInt32(Session["RowCount"]);
                if (rowLimit > 0)
                {
                    dgDistributors.AllowPaging = true;
                    dgDistributors.PageSize = rowLimit;
                }
                else
                {
                    dgDistributors.AllowPaging = false;
                }
            }

            //Reading TreeMenu Xml File
            XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // With no resolver, the reader does not fetch external resources that the file refers
            // to.
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.None;

            //Loading Xml File..
            XmlDocument doc = new XmlDocument();
            // The file is named after the login id and is loaded on every request, postbacks
            // included, because the enable checks below rely on its entries.
            doc.Load(reader);
            reader.Close();

            //Root Node
            XmlNode xnod = doc.DocumentElement;

            //To Add Text(Node Name) in XML file to ListBox.(Recursively)
            AddWithChildren(xnod, 1);

            //To Enable/Disable Export Button
            foreach (ListItem li in lbNodes.Items)
            {
                // Each entry is compared as exact text. A button whose entry is absent keeps
                // whatever Enabled state the markup gives it.
                switch (li.ToString())
                {
                    case "DistributorDivisionVerification - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "DistributorDivisionVerification - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }
            Response.Buffer = true;
            // An expiry in the past together with no-cache asks the browser not to reuse a cached
            // copy, so Back does not show stale results.
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        #region AddWithChildren
        /// <summary>
        /// Walks the XML depth first, parent before children. Elements have a null Value, so only
        /// text-bearing nodes such as text, CDATA and comments add list items. For example,
        /// &lt;Root&gt;&lt;A&gt;DistributorDivisionVerification -
        /// ExportToExcel&lt;/A&gt;&lt;/Root&gt; adds one item, the inner text. Attributes are not
        /// visited because only child nodes are followed.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            if (xnod.Value != null)
            {
                this.lbNodes.Items.Add(xnod.Value);
            }

            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    for (XmlNode nod = xnod.FirstChild; nod != null; nod = nod.NextSibling)
                    {
                        AddWithChildren(nod, intLevel + 1);
                    }
                }
            }
        }
        #endregion

        #region fillCombo
        /// <summary>
        /// Binds the division list from SUBGROUPMASTER and a distributor list limited to the areas
        /// mapped to the logged-in user. Each list gets a "Select …" entry at index 0, which the
        /// search handlers treat as "no filter".
        /// </summary>
        private void fillCombo()
        {
            

            try
            {
                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select Id, Name from SUBGROUPMASTER where GroupId = 'DIVISION' order by Name");
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataValueField = "id";
                ddlDivision.DataBind();
                // Inserted after DataBind so the binding does not overwrite it. For example,
                // "Division :" gives "Select Division".
                ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
               
                string strSQL;
                // A distributor is listed when its area's AreaParentId contains any of the user's
                // UserAreaId values as a substring, through LIKE '%id%'. DISTINCT removes
                // duplicates that arise when several mapped areas match the same distributor.
                strSQL = "select distinct DistributorId as id,Distributor as name from PDistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name";
                DataSet ds = new DataSet();
                using (OdbcConnection oConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    OdbcDataAdapter oCommand = new OdbcDataAdapter(strSQL, oConnection);
                    // ODBC binds parameters by position, so the "?" name has no effect; this
                    // single value fills the UserId placeholder.
                    oCommand.SelectCommand.Parameters.AddWithValue("?", strLoginId);
                    // Fill opens the closed connection and closes it again; the using block then
                    // disposes it.
                    oCommand.Fill(ds);
                }
                ddlDistributor.DataSource = ds;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught and logged. A failure after the division list is
                // bound leaves the distributor list unbound.
                exp.WriteToLog("DistributorDivisionVerification.aspx.cs :fillCombo()", ex.ToString());
            }

        }
        #endregion
        #region BindGrid
        /// <summary>
        /// The DataGrid needs the whole data source on each bind to page it, so the last result set
        /// saved in session is bound again rather than queried anew.
        /// </summary>
        private void BindGrid()
        {
            dgDistributors.DataSource = (DataSet)(Session["ds"]);
            dgDistributors.DataBind();
        }
        #endregion

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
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
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.Export.Click += new System.EventHandler(this.Export_Click);
            this.Text.Click += new System.EventHandler(this.Text_Click);
            this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
            this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
            this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgRightNav_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region DataGridEvents
        /// <summary>
        /// The three navigator handlers do the same work. CommandArgument must hold a boxed int,
        /// otherwise the cast throws, and the index must be below the grid's page count for
        /// DataBind to succeed.
        /// </summary>
        private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);
            /* Obtain a DataSet that contains all the data. */
            BindGrid();

            //To Bind The DataGrid With Navigational Values
            Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            // PageCount is known only after DataBind; these values let btnSelectedRecord_Click
            // restore the position after its refresh.
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;

            //For Delete Select Option in Condion
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages times rows on the current page. For example, 3 pages at 10 rows gives 30 on a
            // full page, but 12 when the last page shows 4 rows. btnSelectedRecord_Click compares
            // it with the refreshed row count.
            Session["Pages"] = (PageCount) * (Oldds);

        }
        /// <summary>
        /// Same page change and session bookkeeping as dgLeftNav_Command, followed by a log entry.
        /// </summary>
        private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);//assign pageindex to grid
            /* Obtain a DataSet that contains all the data. */
            BindGrid();

            //To Bind The DataGrid With Navigational Values
            Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;

            //For Delete Select Option in Condion
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount) * (Oldds);

            exp.WriteToLog("DistributorDivisionVerification.aspx.cs :dgCenterNav_Command()", "");
        }
        /// <summary>
        /// Same page change and session bookkeeping as dgLeftNav_Command, followed by a log entry.
        /// </summary>
        private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgDistributors.CurrentPageIndex = (int)(e.CommandArgument);
            /* Obtain a DataSet that contains all the data. */
            BindGrid();
            //To Bind The DataGrid With Navigational Values
            Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
            Session["DistMasterPgCount"] = dgDistributors.PageCount;
            Session["OldDataSet"] = dgDistributors.Items.Count;

            //For Delete Select Option in Condion
            PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount) * (Oldds);


            exp.WriteToLog("DistributorDivisionVerification.aspx.cs :dgRightNav_Command()", "");

        }
        #endregion
        #region navigatorSetting
        /// <summary>
        /// Shows or hides the three navigators together. They are shown only when a bind leaves
        /// rows on the current page.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            this.dgCenterNav.Visible = bVal;
            this.dgLeftNav.Visible = bVal;
            this.dgRightNav.Visible = bVal;
        }
        #endregion

        #region btnReset_Click

        /// <summary>
        /// Clears both filters and the grid and hides the export and refresh buttons until the next
        /// search. Session["ds"] and the saved query stay in session.
        /// </summary>
        private void btnReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Setting -1 clears the selection, so the list renders with its index-0 placeholder
            // selected.
            ddlDistributor.SelectedIndex = -1;
            ddlDivision.SelectedIndex = -1;
            dgDistributors.DataSource = null;
            dgDistributors.DataBind();
            navigatorSetting(false);
            Export.Visible = false;
            Text.Visible = false;
            btnSelectedRecord.Visible = false;
            txtAreaID.Text = "";
        }
        #endregion

        #region Export
        /// <summary>
        /// Builds an Excel file from the last result set in Session["ds"] on the server and opens
        /// it in a new browser window through a startup script.
        /// </summary>
        private void Export_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strFileName = string.Empty;


            string ExportFilePath = String.Empty;
            string strExcelFileExtension = String.Empty;
            // These session values record where processing has reached, so later error handling
            // can report the step.
            Session["ErrorLocation"] = "Error in DistributorDivisionVerification.aspx.cs :Export_Click";
            Session["ErrorPosition"] = "Before calling Export_Click";
            try
            {
                strExcelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                // The name joins the user name, a fixed title, a timestamp using a 12-hour clock
                // (hh) and the lower-cased extension from session, so different users and moments
                // get different files.
                strFileName = Convert.ToString(Session["UserName"]) + "_DistributorDivisionVerificationMaster_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strExcelFileExtension;
                //******** Start Code to export******
                string Criterias = string.Empty;

                // The returned string carries the company name, the page heading, the saved filter
                // criteria and the grid data, and is passed to AddExcelObject to write the file.
                Criterias = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["DistMasterCriteria"], "", "", ((DataSet)Session["ds"]), true, true);
                Session["ErrorPosition"] = "After calling Button2_Click()";
                // The same relative name serves as the file path here and as the URL in
                // window.open, so the file must sit where the page's folder is served.
                ExportFilePath = Server.MapPath(strFileName);
                exp.AddExcelObject(ExportFilePath, Criterias, strExcelFileExtension);
                string strScript = "<script language=JavaScript>window.open('" + strFileName + "','DistributorDivisionVerificationMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key means the script is registered at most once per request.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorDivisionVerification.aspx.cs :btnExcel_Click()", ex.ToString());
            }

        }
        #endregion

        #region Text

        /// <summary>
        /// Streams the last result set as a text attachment in place of the page. Response.End
        /// stops the request once the data is written.
        /// </summary>
        private void Text_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string sFileName, FileType;
            FileType = "text";
            sFileName = "DistributorDivisionVerificationMaster" + ".txt";

            //****** Start Code to export******
            string sFullCriteria = "Distributor Division Verification Master";
            Export eTxt = new Export();
            // Page_Load turned buffering on, so this discards any page output buffered so far and
            // the download holds only the export text.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + sFileName);
            Response.Charset = "";
            // With FileType "text" the header becomes "application/vnd.text"; the
            // content-disposition header is what makes the browser save it as a file.
            Response.ContentType = "application/vnd." + FileType;
            String data = "";
            data = eTxt.Export_To_Text(ConfigurationManager.AppSettings["CompName"], sFullCriteria, "", "", "", ((DataSet)Session["ds"]), true, true);
            Response.Write(data);
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");


        }
        #endregion


        #region getWhereclausequery
        /// <summary>
        /// Builds the search query twice. The returned version uses ? placeholders and is bound by
        /// btnGo_Click. The second version has the values inlined with single quotes doubled and is
        /// saved to Session["whereClause"], because btnSelectedRecord_Click passes Search a
        /// finished SQL string. It also appends the chosen filters to Criteria.
        /// </summary>
        public string getWhereclausequery()
        {
            // Joins verification rows to active distributors and active items by division. Date
            // style 106 gives day, short month name and four-digit year separated by spaces, and
            // the replace turns the spaces into hyphens.
            string strSQL = "select distinct PDistributor.DistributorId as ID, Distributor as Name, PItem.DIVISIONID, DIVISION , DDV.IsValidated, replace(convert(NVARCHAR, DDV.ValidatedFromDate, 106), ' ', '-') as ValidatedFromDate  from DistributorDivisionVerification as DDV, PDistributor  , PItem where " +
                                       "  DDV.DistributorId = PDistributor.DistributorId and PDistributor.IsActive='true' and PItem.DIVISIONID = DDV.DivisionId and PItem.IsActive = 'true' ";


            string strSQL1 = "";
            // Index 0 is the placeholder, so only a real choice adds a filter. btnGo_Click tests
            // the same conditions in the same order when it adds parameters, keeping placeholders
            // and values aligned.
            if (ddlDistributor.SelectedIndex != 0)
            {
                strSQL1 = " and PDistributor.DistributorId = '" + ddlDistributor.SelectedValue.Replace("'", "''") + "' ";
                strSQL = strSQL + " and PDistributor.DistributorId =  ?";
                // For example, label "Distributor :" and choice "D1" append "Distributor = D1," to
                // Criteria.
                Criteria = Criteria + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " = " + ddlDistributor.SelectedItem.Text + ",";
            }
            if (ddlDivision.SelectedIndex != 0)
            {
                strSQL1 = strSQL1 + " and PItem.DIVISIONID ='" + ddlDivision.SelectedValue.Replace("'", "''") + "' ";
                strSQL = strSQL + " and PItem.DIVISIONID = ? ";
                Criteria = Criteria + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " = " + ddlDivision.SelectedItem.Text + ",";
            }


            // The inlined conditions collected so far are appended to a fresh copy of the base
            // query.
            strSQL1 = "select distinct PDistributor.DistributorId as ID, Distributor as Name, PItem.DIVISIONID, DIVISION , DDV.IsValidated, replace(convert(NVARCHAR, DDV.ValidatedFromDate, 106), ' ', '-') as ValidatedFromDate  from DistributorDivisionVerification as DDV, PDistributor  , PItem where " +
                           " DDV.DistributorId = PDistributor.DistributorId and PDistributor.IsActive='true' and PItem.DIVISIONID = DDV.DivisionId and PItem.IsActive = 'true' " + strSQL1;


            strSQL1 = strSQL1 + " Order by name";
            // "name" resolves to the Name alias, so rows sort by distributor name.
            strSQL = strSQL + " Order by name";
            Session["whereClause"] = strSQL1;
            return strSQL;
        }
        #endregion

        #region btnGo_Click

        /// <summary>
        /// Runs a new search, binds it from the first page and stores the results and criteria in
        /// session for paging, export and refresh.
        /// </summary>
        private void btnGo_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Criteria and the saved criteria are cleared so filters from an earlier search do not
            // carry into this one.
            Session.Remove("DistMasterCriteria");
            areaViewId = "";
            Criteria = "";
            areaViewId = txtAreaID.Text;
            Session["areaViewId"] = areaViewId;

            Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :btnGo_Click()";
            Session["ErrorPosition"] = "Before Select Branch";
            try
            {
                DataSet ds = new DataSet();

                using (OdbcConnection oConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    // Calling getWhereclausequery here also refills Criteria and
                    // Session["whereClause"] as side effects.
                    using (OdbcCommand oCommand = new OdbcCommand(getWhereclausequery(), oConnection))
                    {
                        if (ddlDistributor.SelectedIndex != 0)
                        {
                            // Parameters are positional, so the distributor value must be added
                            // before the division value, matching the order of the placeholders.
                            oCommand.Parameters.AddWithValue("DistributorId", ddlDistributor.SelectedValue);
                        }
                        if (ddlDivision.SelectedIndex != 0)
                        {
                            oCommand.Parameters.AddWithValue("DIVISIONID", ddlDivision.SelectedValue);
                        }
                        using (OdbcDataAdapter adapter = new OdbcDataAdapter(oCommand))
                        {
                            // Opened explicitly; Fill leaves an open connection open, and the
                            // using block closes it.
                            oConnection.Open();
                            adapter.Fill(ds);
                        }
                    }
                }


                // A new result may have fewer pages than the old one, and an index past the last
                // page would make DataBind throw, so binding starts at page 0.
                dgDistributors.CurrentPageIndex = 0; //set default pageindex to grid
                dgDistributors.DataSource = ds;
                dgDistributors.DataBind();
                // Items.Count counts only the rows on the current page, which is enough to know
                // whether anything came back.
                if (dgDistributors.Items.Count != 0)
                {
                    navigatorSetting(true);

                }
                else
                {
                    navigatorSetting(false);
                }


                Session["ErrorPosition"] = "Before Search";
                // DataSource still holds the DataSet that was just filled, which the navigators
                // and exports bind again later.
                Session["ds"] = dgDistributors.DataSource;
                if (Criteria != "")
                {
                    // Removes the trailing comma, so "Distributor = D1,Division = V2," is saved as
                    // "Distributor = D1,Division = V2". With no filters the key stays removed.
                    Session["DistMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);
                }

                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = true;

            }

            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
            }

        }
        #endregion

        #region btnSelectedRecord_Click
        /// <summary>
        /// Reruns the last search and tries to keep the user on the page they had reached,
        /// adjusting for a row count that may have changed since then.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                String strSQL1 = "";
                strSQL1 = (string)Session["whereClause"];
                DataSet ds = dmDistributor.Search(ConfigurationManager.AppSettings["ConnectionString"], strSQL1);
                dgDistributors.DataSource = ds;

                Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;  //Record Count in old dataset
                int pagecount = (Convert.ToInt32(Session["SessiondsSELECT"]));
                int index = (Convert.ToInt32(Session["DistMasterPgIndex"]));
                int rowcount = (Convert.ToInt32(Session["RowCount"]));
                // Index of the last page, i.e. ceiling(rows / page size) − 1 with a floor of 0.
                // For example, 25 rows at 10 per page gives (25+9)/10−1 = 2, and 0 rows gives 0.
                // With paging off (size 0) it is 0.
                int lastPage = rowcount == 0 ? 0 : Math.Max((pagecount + rowcount - 1) / rowcount - 1, 0);
                // dpage is the last valid page index from the previous navigation. The refreshed
                // result may have fewer pages, so each branch keeps the index within lastPage.
                int dpage = (Convert.ToInt32(Session["DistMasterPgCount"]) - 1);
                // mod is 0 when the rows fill whole pages exactly, e.g. 20 rows at 10 per page,
                // and also when paging is off.
                int mod;
                if (rowcount == 0)
                {
                    mod = 0;
                }
                else
                {
                    mod = pagecount % rowcount;
                }
                int test = (Convert.ToInt32(Session["Pages"]));
                // The refreshed result fits on one page, so page 0 is the only valid index.
                if (pagecount < rowcount)
                {
                    dgDistributors.CurrentPageIndex = 0;
                    dgDistributors.DataBind();
                }
                else if (index < dpage)
                {
                    // The previous page was not the last, so the same index is kept, capped at the
                    // new last page in case rows were removed.
                    dgDistributors.CurrentPageIndex = Math.Min(index, lastPage);
                    dgDistributors.DataBind();
                }
                else if (mod == 0)
                {
                    // Whole pages only: a shrink of exactly one page would remove the page the
                    // user was on.
                    int i = index - 1;
                    if (i < 0)
                    {
                        // The index is 0 here, which is always a valid page.
                        dgDistributors.CurrentPageIndex = (Convert.ToInt32(Session["DistMasterPgIndex"]));
                        dgDistributors.DataBind();
                    }
                    else
                    {
                        // An unchanged total, such as 30 rows before and after at 3 pages of 10,
                        // keeps the index. Otherwise it moves back one page, so 30 rows dropping
                        // to 20 moves from page 2 to page 1. The new index is saved for the next
                        // refresh.
                        if (pagecount == test)
                        {
                            dgDistributors.CurrentPageIndex = Math.Min(index, lastPage);
                            dgDistributors.DataBind();
                            Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                        }
                        else
                        {
                            dgDistributors.CurrentPageIndex = Math.Min(index - 1, lastPage);
                            dgDistributors.DataBind();
                            Session["DistMasterPgIndex"] = dgDistributors.CurrentPageIndex;
                        }
                    }
                }
                else
                {
                    // The last page is partly filled, so the index is kept but capped at lastPage.
                    dgDistributors.CurrentPageIndex = Math.Min(index, lastPage);
                    dgDistributors.DataBind();
                }
                if (dgDistributors.Items.Count != 0)
                {
                    navigatorSetting(true);

                }
                else
                {
                    navigatorSetting(false);
                }


                Session["ErrorPosition"] = "Before Search";
                // Stores the refreshed rows so later navigation and exports use them.
                Session["ds"] = ds;

                Export.Visible = true;
                Text.Visible = true;
                btnSelectedRecord.Visible = true;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorMaster.aspx.cs :btnSelectedRecord_Click()", ex.ToString());
            }
        }
        #endregion
    }
}
