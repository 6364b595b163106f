/*
 * Web page for searching suppliers, filtered by distributor, supplier, link status and whether
 * they have sales, then opening a linking popup or exporting the results. Page_Load first checks
 * the user's role access to this page and sets isAccessDenied; every event handler returns early
 * when it is set. On the first load it fills the distributor and supplier lists, and on every
 * request it reads the login's role XML to decide whether Excel export is enabled. The search
 * button runs FillGrid, which calls the prSupplierLink procedure and caches the result in Session.
 * The pager handlers and the selected-record button only rebind that cached table, and
 * Export_Click writes the cached DataSet to a file, so a search must run before paging or
 * exporting have data to use.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using System.Xml;
using System.Configuration;
using Smile.net;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia
{
    public class SupplierLink : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected Label lblDistributor;
        protected DropDownList cmbDistributor;
        protected Label lblSupplier;
        protected DropDownList cmbSupplier;
        protected Label lblOptions;
        protected RadioButtonList rbnType;
        protected CheckBox chkHasSales;
        protected Label lblErrorMsg;
        protected Button Export;
        protected Button btSearch;
        protected Button btReset;
        protected Button btnSelectedRecord;
        protected DataGrid dgSupplierLink;
        protected HtmlGenericControl DIV1;
        protected DataGridNavigator DataGridNavigator2;
        protected DataGridNavigator DataGridNavigator1;
        protected DataGridNavigator DataGridNavigator3;
        protected ListBox lbNodes;
        protected HtmlForm Form1;

        /// <summary>
        /// Helper used both to look up the user's area and to load the distributor and supplier
        /// lists.
        /// </summary>
        Linking supplierLink = new Linking();
        /// <summary>
        /// Supplies the display text for labels; the grid headers and placeholder items are built
        /// from that text.
        /// </summary>
        GenClass objGen = new GenClass();
        string strLoginId = System.String.Empty;
        string UserId = System.String.Empty;
        string AreaId = System.String.Empty;
        /// <summary>
        /// ASP.NET creates a new page instance for each request, so this DataSet starts out empty
        /// each time FillGrid fills it.
        /// </summary>
        DataSet dsSupplierLink = new DataSet();
        /// <summary>
        /// Used both for log writing and for building the Excel export text; Export_Click replaces
        /// it with a new instance.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Convert.ToBoolean returns false for a null string, so a missing IsOktaLogin setting
        /// selects the DynamicLogin.html redirect in Page_Load's catch block.
        /// </summary>
        bool IsOktaLogin = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);        
        /// <summary>
        /// Reused for the distributor list and then the supplier list during the first load.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// Only a temporary for the pager handlers: the item count of the page just bound.
        /// </summary>
        int Oldds;
        /// <summary>
        /// Only a temporary for the pager handlers: the grid's page count after rebinding.
        /// </summary>
        int PageCount;
        string strArea;
        string strLicenceNo;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Stays false unless Page_Load finds the page registered and the user without a right to
        /// it; each handler checks this flag first.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(System.Object sender, System.EventArgs e)
        {
            OdbcConnection conUrl;
            OdbcCommand cm;
            OdbcCommand cmdUrl;
            string pageUrl;
            string selectQry;

            try
            {
                // The connection is opened only for the two access queries and is closed on both
                // the denied and the allowed path.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // Replace removes every slash from the request path, so "/supplierlink.aspx" is
                // matched as "supplierlink.aspx", and a nested path such as
                // "/app/supplierlink.aspx" becomes "appsupplierlink.aspx".
                pageUrl = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed) conUrl.Open();

                // check if user has access to the page through role 
                selectQry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(selectQry, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
                // Checks only whether the page is registered in CONTROLMASTER at all, whoever the
                // user is.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");

                // Access is denied only when the page is registered and the user has no matching
                // right. A page with no CONTROLMASTER row is allowed through even though cm
                // returns nothing.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // With endResponse false no ThreadAbortException is raised, so the rest of
                    // Page_Load would still run for this request after the redirect is queued:
                    // isAccessDenied is set and Page_Load returns here, and every handler returns
                    // at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                else
                {
                    exp.WriteToLog("SupplierLink.aspx.cs :Page_Load() ", "User have access rights");
                }

                conUrl.Close();
                exp.WriteToLog("SupplierLink.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check sends the user to a login page, and IsOktaLogin
                // decides which one.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SupplierLink.aspx.cs :Page Load ", ex.ToString());
                
            }
            // Each button is disabled in the browser as soon as it is clicked, which blocks a
            // second click. Because a disabled button would not submit itself, the explicit
            // postback reference is what still raises the server Click event.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());

            string strCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            strLoginId = (System.String)Session["LoginId"];
            UserId = (System.String)Session["UserId"];
            // get the login user's area id to filter distributor list (company zone)
            AreaId = supplierLink.GetAreaId(strCon, UserId);

            if (!this.Page.IsPostBack)
            {
                // The trimmed label text built from this also forms the placeholder item's value,
                // and FillGrid compares against that value to detect "no distributor chosen".
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                strArea = objGen.getLabelName("AREA");
                strLicenceNo = objGen.getLabelName("LICENCENO");

                //Distributor grid  header text 
                dgSupplierLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                dgSupplierLink.Columns[4].HeaderText = strArea.Substring(0, strArea.Length - 2);
                dgSupplierLink.Columns[5].HeaderText = strLicenceNo.Substring(0, strLicenceNo.Length - 2);

                //fill Active distributor list
                ds = supplierLink.FillDistributor(strCon, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                this.cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                this.cmbDistributor.DataTextField = "ContactPerson";
                this.cmbDistributor.DataValueField = "Id";
                this.cmbDistributor.DataBind();
                // The placeholder sits at index 0 and uses the same string for its text and its
                // value, so SelectedIndex 0 and this value both mean no distributor is chosen.
                cmbDistributor.Items.Insert(0, new ListItem("Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2), "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)));
                ds.Dispose();

                //fill Supplier list
                ds = supplierLink.FillDistributor(strCon, "SupplierMaster", AreaId, "supplierdetails", "supplierid", UserId);
                cmbSupplier.DataSource = ds.Tables["SupplierMaster"];
                cmbSupplier.DataTextField = "ContactPerson";
                cmbSupplier.DataValueField = "Id";
                cmbSupplier.DataBind();
                cmbSupplier.Items.Insert(0, new ListItem("Select Supplier", "Select Supplier"));

                // The pager controls stay hidden until a search returns rows.
                navigatorsetting(false);
                // Convert.ToInt32 turns a missing session value into 0, so without a RowCount the
                // grid shows every row on one page. For example, a RowCount of 25 gives pages of
                // 25 rows.
                int intRowCount = Convert.ToInt32(Session["RowCount"]);
                if (intRowCount > 0)
                {
                    this.dgSupplierLink.AllowPaging = true;
                    this.dgSupplierLink.PageSize = intRowCount;
                }
                else
                {
                    this.dgSupplierLink.AllowPaging = false;
                }
            }
            // The role file is chosen by login id, so each login reads its own XML. Load throws if
            // the file does not exist.
            System.Xml.XmlTextReader rdr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

            rdr.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external references in the file are not fetched while it loads.
            rdr.XmlResolver = null;
            System.Xml.XmlDocument doc = new XmlDocument();
            doc.Load(rdr);
            rdr.Close();
            System.Xml.XmlNode node = doc.DocumentElement;

            // Flattens the node values of the whole document into lbNodes so the switch below can
            // match role entries by their text.
            AddWithChildren(node, 1);

            foreach (System.Web.UI.WebControls.ListItem item in this.lbNodes.Items)
            {
                switch (item.ToString())
                {
                    // This entry is the only one that turns the Excel export button on. The
                    // ExportToText entry is matched but changes nothing.
                    case "Supplier Link - ExportToExcel":
                        this.Export.Enabled = true;
                        break;
                    case "Supplier Link - ExportToText":
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the XML depth-first. Element nodes have a null Value, so only text-bearing nodes
        /// such as text and CDATA are added, in document order. Children are visited only below
        /// element nodes.
        /// </summary>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            string nodeValue = xnod.Value;
            if (nodeValue != null)
            {
                this.lbNodes.Items.Add(nodeValue);
            }
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    for (System.Xml.XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                    {
                        AddWithChildren(xn, intLevel + 1);
                    }
                }
            }
        }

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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.cmbSupplier.SelectedIndexChanged += new System.EventHandler(this.cmbSupplier_SelectedIndexChanged);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.dgSupplierLink.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSupplierLink_ItemCommand);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Sets the saved page index back to 0, so the next FillGrid starts on the first page.
        /// </summary>
        private void rdoNewSupplier_OnCheckedChanged(System.Object sender, System.EventArgs e)
        {
            Session["SupplierLinkPgIndex"] = 0;
        }

        private void rdoUnlinkedSupplier_OnCheckedChanged(System.Object sender, System.EventArgs e)
        {
            Session["SupplierLinkPgIndex"] = 0;
        }

        private void cmbSupplier_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Picking a real supplier (index above 0) switches the search to "Linked", and going
            // back to the placeholder switches it to "New".
            if (cmbSupplier.SelectedIndex > 0)
                rbnType.SelectedValue = "Linked";
            else
                rbnType.SelectedValue = "New";
        }


        /// The Below Function Is DataGrid Navigation Settings 
        public void navigatorsetting(bool Value)
        {
            this.DataGridNavigator1.Visible = Value;
            this.DataGridNavigator2.Visible = Value;
            this.DataGridNavigator3.Visible = Value;
        }

        /// <summary>
        /// Runs a new search from the first page. Session["ds"] is cleared first, so if FillGrid
        /// fails, Export has no results left over from an earlier search.
        /// </summary>
        private void btSearch_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                /// The Below Function Reloads The Navigator to the Beggining 
                Session["SupplierLinkPgIndex"] = 0;
                /// *******************
                this.dgSupplierLink.DataSource = null;
                this.dgSupplierLink.DataBind();
                lblErrorMsg.Text = "";
                this.dgSupplierLink.CurrentPageIndex = 0;
                Export.Visible = true;
                Session["ds"] = null;
                FillGrid();
                // The pagers are shown only when the search produced at least one row on the
                // current page.
                if (this.dgSupplierLink.Items.Count > 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }
                this.btnSelectedRecord.Visible = false;
            }
            catch (Exception Ex)
            {

                exp.WriteToLog("SupplierLink.aspx.cs :btSearch_Click()", Ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :btSearch_Click()", Ex.Message.ToString());
            }
        }
        //Filling in The DataGrid 
        private void FillGrid()
        {
            string strCon;
            int intPartyStatus = 0;
            int hastrans = 0;
            string distid = string.Empty;
            string suppid = string.Empty;

            // Turns the filter controls into parameters for prSupplierLink, runs it, caches the
            // result in Session and binds the grid. Any failure is logged, and the grid keeps
            // whatever it was bound to before.
            try
            {
                //added if empty for  select - is selected
                if (cmbDistributor.SelectedValue != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                {
                    distid = cmbDistributor.SelectedValue;
                }
                else
                {
                    distid = "";
                }
                //added if empty for  select is selected
                if (cmbSupplier.SelectedValue != "Select " + lblSupplier.Text.Substring(0, lblSupplier.Text.Length - 2))
                {
                    suppid = cmbSupplier.SelectedValue;
                }
                else
                {
                    suppid = "";
                }
                // "Linked" maps to status 0 and "New" to 1. Any other value, or no selection,
                // leaves the default 0.
                if (Convert.ToString(rbnType.SelectedValue) == "Linked")
                {
                    intPartyStatus = 0;
                }
                if (Convert.ToString(rbnType.SelectedValue) == "New")
                {
                    intPartyStatus = 1;
                }
                // Only a checked box sends 1. An unchecked or disabled box sends 0.
                if (chkHasSales.Checked == true)
                {
                    hastrans = 1;
                }

                // The six ? markers are positional ODBC parameters, so the Add calls below have to
                // stay in this order: user, distributor, status, has-transaction, supplier, log.
                string selectQry = "EXEC prSupplierLink @UserId = ?, @DistributorId = ?, @PartyStatus = ?, @HasTransaction = ?, @SupplierId = ?, @Log = ?";
                strCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                using (OdbcConnection cn = new OdbcConnection(strCon))
                {
                    using (OdbcCommand cmd = new OdbcCommand(selectQry, cn))
                    {
                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
                        cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar)).Value = distid;
                        cmd.Parameters.Add(new OdbcParameter("@PartyStatus", OdbcType.SmallInt)).Value = intPartyStatus;
                        cmd.Parameters.Add(new OdbcParameter("@HasTransaction", OdbcType.SmallInt)).Value = hastrans;
                        cmd.Parameters.Add(new OdbcParameter("@SupplierId", OdbcType.VarChar)).Value = suppid;
                        cmd.Parameters.Add(new OdbcParameter("@Log", OdbcType.VarChar)).Value = "";

                        cn.Open();
                        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                        // A timeout of 0 lets the procedure run without a time limit.
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(dsSupplierLink);
                        // This DataSet is what Export_Click writes out, so exports always reflect
                        // the last completed search.
                        Session["ds"] = dsSupplierLink;
                        cn.Close();
                    }
                }

                int iRows = dsSupplierLink.Tables[0].Rows.Count;
                int gridCount = 0;

                if (Session["SupplierLinkPgIndex"] != null)
                {
                    gridCount = int.Parse(Session["SupplierLinkPgIndex"].ToString());
                }
                // The saved index moves back by one only when the row count is a non-zero multiple
                // of 10 and the index is above 0. For example, 20 rows with saved index 2 gives
                // page 1, while 25 rows with index 2 stays on page 2.
                if (((iRows % 10) == 0) && (iRows > 0) && (gridCount > 0))
                {
                    dgSupplierLink.CurrentPageIndex = gridCount - 1;
                }
                else
                {
                    dgSupplierLink.CurrentPageIndex = gridCount;
                }
                // The first table is cached separately so BindGrid can rebind it on later
                // postbacks without running the procedure again.
                Session["dgSupplierLink"] = dsSupplierLink.Tables[0];
                dgSupplierLink.DataSource = dsSupplierLink.Tables[0];
                dgSupplierLink.DataBind();
            }
            catch (Exception Ex)
            {

                exp.WriteToLog("SupplierLink.aspx.cs :FillGrid()", Ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :FillGrid()", Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Rebinds the grid from the table cached by FillGrid. The caller sets CurrentPageIndex
        /// first, and binding then shows that page of the cached rows. Errors are logged and not
        /// rethrown.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                DataTable dt = new DataTable();
                dt = (DataTable)Session["dgSupplierLink"]; ;
                dgSupplierLink.DataSource = dt;
                dgSupplierLink.DataBind();
            }
            catch (Exception Ex)
            {

                exp.WriteToLog("SupplierLink.aspx.cs :BindGrid()", Ex.StackTrace.ToString());
                exp.WriteToLog("SupplierLink.aspx.cs :BindGrid()", Ex.Message.ToString());
            }
        }

        //Do Link Distributor and Supplier on Click
        private void dgSupplierLink_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Only the "Edit" command is handled. It opens NewSuppLink.aspx in a popup with the
            // clicked row's supplier details and the chosen distributor in the query string.
            if (e.CommandName == "Edit")
            {
                string distributorid = "";
                // Whatever item is selected supplies the value, and at index 0 that is the
                // placeholder string.
                if (cmbDistributor.SelectedIndex != -1)
                {
                    distributorid = cmbDistributor.SelectedValue;
                }

                // The supplier code is the link's text and the supplier id is its CommandArgument.
                // The other fields are read from fixed cell positions 2 to 5, so changing the
                // grid's column order changes what gets sent.
                LinkButton lnk = (LinkButton)e.Item.FindControl("Linkbutton1");
                string SupplierCode = lnk.Text;
                string Suppliername = e.Item.Cells[2].Text;
                string supplierid = lnk.CommandArgument;
                string areaname = e.Item.Cells[3].Text;
                string LicenceType = e.Item.Cells[4].Text;
                string LicenceNo = e.Item.Cells[5].Text;

                string strPath = "NewSuppLink.aspx?DistributorId=" + distributorid
                                + "&SupplierCode=" + SupplierCode + "&SupplierName=" + Suppliername
                                + "&LicenceType=" + LicenceType + "&LicenceNo=" + LicenceNo + ""
                                + "&SupplierId=" + supplierid + "&Area=" + areaname;

                // JavaScriptStringEncode escapes the URL so it can sit inside the single-quoted
                // JavaScript string.
                string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=650,height=500,location=center,top=125');"
                                    + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strPath) + "';"
                                    + "mywin.focus();</script>";
                // Response.Write puts the script ahead of the page markup, so the popup opens when
                // the returned page loads.
                Response.Write(strScript);
            }
        }

        private void btReset_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Returns both lists to their placeholders and the type to "New", and clears the grid.
            // The results cached in Session are left as they are.
            cmbDistributor.SelectedIndex = 0;
            cmbSupplier.SelectedIndex = 0;
            rbnType.SelectedValue = "New";
            dgSupplierLink.DataSource = null;
            dgSupplierLink.DataBind();
            navigatorsetting(false);
            this.btnSelectedRecord.Visible = false;
        }
        //Click First Navigator
        private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The navigator's CommandArgument is cast straight to int, so it must carry a boxed
            // integer page index.
            dgSupplierLink.CurrentPageIndex = ((int)e.CommandArgument);
            BindGrid();
            // The new index is saved so that btnSelectedRecord_Click and FillGrid can go back to
            // this page.
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Stores page count times the item count of the current page. For example, 5 pages
            // with 10 items on the current page stores 50.
            Session["Pages"] = PageCount * Oldds;
        }
        //Click Third Navigator
        private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same steps as the first navigator, for the third pager control.
            dgSupplierLink.CurrentPageIndex = ((int)e.CommandArgument);
            BindGrid();
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
        //Click Second Navigator
        private void DataGridNavigator2_Command(System.Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same steps as the first navigator, for the second pager control.
            dgSupplierLink.CurrentPageIndex = ((int)e.CommandArgument);
            BindGrid();
            Session["SupplierLinkPgIndex"] = dgSupplierLink.CurrentPageIndex;
            Session["SupplierLinkPgCount"] = dgSupplierLink.PageCount;
            Session["OldDataSet"] = dgSupplierLink.Items.Count;
            PageCount = Convert.ToInt32(Session["SupplierLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        private void cmbSupplier_SelectedIndexChanged_1(System.Object sender, System.EventArgs e)
        {
        }

        /// ********Below Function Shows The Selected Record in The Grid*****

        private void btnSelectedRecord_Click(System.Object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Shows the page saved by the last pager click from the cached table again; with no
            // saved index, Convert.ToInt32 gives page 0.
            dgSupplierLink.CurrentPageIndex = Convert.ToInt32(Session["SupplierLinkPgIndex"]);
            BindGrid();
            if (this.dgSupplierLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        }

        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Choosing the item at index 1 disables and unchecks "has sales", so FillGrid then
            // sends HasTransaction 0.
            if (rbnType.SelectedIndex == 1)
            {
                chkHasSales.Enabled = false;
                chkHasSales.Checked = false;
            }
            else
            {
                chkHasSales.Enabled = true;
            }
        }

        protected void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            exp = new Export();
            string strCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection conn = new OdbcConnection(strCon);

            string strExport = "";
            string strFileName = string.Empty;
            string strFilePath = string.Empty;
            string strScript = string.Empty;

            // The file name joins the session user name, the current time and ".xls", so each
            // export normally gets a new file in the page's folder.
            strFileName = (string)Session["UserName"] + "_SupplierLink_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strFilePath = Server.MapPath(strFileName);
            string msgHead = string.Empty;

            // The distributor and supplier parts are added to the header only when the selected
            // text differs from "All " plus the trimmed label. The search type and the has-sales
            // flag are always added.
            if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                msgHead = msgHead + lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", " ;
            }
            if (cmbSupplier.SelectedItem.Text != "All " + lblSupplier.Text.Substring(0, lblSupplier.Text.Length - 2))
            {
                msgHead = msgHead + lblSupplier.Text + " " + cmbSupplier.SelectedItem.ToString() + ", ";
            }
            msgHead = msgHead + " Search For :" + rbnType.SelectedItem.Text + ", ";
            if (chkHasSales.Checked)
            {
                msgHead = msgHead + " Has Sales : True";
            }
            else
            {
                msgHead = msgHead + " Has Sales : False";               
            }

            // Any file with the same name is removed first, because AppendText below would
            // otherwise add to its end.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }

            System.IO.StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            //Export Title
            strExport = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "Supplier Link", "", "", msgHead, (DataSet)Session["ds"], true, true);

            StreamWriter objStreamWriter;
            // AppendText creates the file if it does not exist, and the writer is closed before
            // Excel opens the file.
            objStreamWriter = File.AppendText(strFilePath);

            objStreamWriter.WriteLine(strExport);
            objStreamWriter.Close();

            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            OdbcCommand cmd = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", conn);
            // bool.Parse accepts only "True" or "False", in any letter case, so any other setting
            // value, or a missing row, throws here.
            bool UseEy = bool.Parse(cmd.ExecuteScalar().ToString());

            if (UseEy == true)//Excel sheet cannot opened directly need to save as excel format then it can opened properly
            {
                // The file is re-saved through Excel only when the setting is true. Otherwise the
                // browser gets the text exactly as written above.
                SaveAsExcel(strFilePath);
            }

            // The window opens the file by its bare name, a URL relative to this page, which
            // matches the folder MapPath wrote it to.
            strScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFileName) + "','SupplierLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);//To make excel content file downloaded
            }
        }

        /// <summary>
        /// Opens the written file in Excel through COM interop and saves it back to the same path
        /// as a workbook in the normal Excel format. Any failure is logged, and the file is left as
        /// first written.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                object objOpt = Missing.Value;
                Excel.ApplicationClass oApp;
                Excel.Workbook oWkBook;
                oApp = new Excel.ApplicationClass();
                // Sets up the Excel instance before the file is opened.
                oApp.SheetsInNewWorkbook = 1;
                oWkBook = oApp.Workbooks.Open(strFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                // Alerts are turned off so that SaveAs over the file Excel has open does not stop
                // on a prompt.
                oApp.DisplayAlerts = false;


                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                oWkBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, objOpt, objOpt, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, objOpt, objOpt, objOpt, objOpt);

                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", " After Excel Saving");

                oApp.DisplayAlerts = true;
                // Excel is then shut down and both COM references are released so that no Excel
                // process stays in memory after the request.
                oWkBook.Close(true, strFilePath, Missing.Value);
                oApp.Workbooks.Close();
                oApp.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWkBook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oApp);
            }
            catch (Exception Ex)
            {

                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + Ex.StackTrace.ToString());
                exp.WriteToLog(" SupplierLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + Ex.Message.ToString());
            }

        }
    }
}
