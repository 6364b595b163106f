/*
 * Serves a filtered, paged list of branch–division–item mappings. Every load first checks the
 * session login against CONTROLMASTER and CONTROLACCESSRIGHTS for this page's URL. If access is
 * refused, it redirects to Menu.aspx and sets isAccessDenied, which the search, reset, check-box,
 * navigator and selected-record handlers test before doing anything. The first load fills the
 * branch, division and brand drop-downs, each with a prompt at index 0 that means no filter. A
 * search passes the selections and session values to FillGrid, which merges lookup tables and
 * mapping rows into one flat DataView. That view is kept in Session["Data"] so the navigators can
 * page through it without querying again, and the paging state they store in session is what
 * btnSelectedRecord_Click reads to choose a page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO.Compression;
using Smile.net;
using System.Configuration;

namespace pridaTia
{
	/// <summary>
	/// Code-behind page. Control fields are filled by ASP.NET from the markup, and the handlers are
	/// attached in InitializeComponent.
	/// </summary>
	public class BranchDivisionItem : System.Web.UI.Page
	{
        #region WebControls

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        /// <summary>
        /// User control whose Init handler calls Redirect. That runs during control initialisation,
        /// before Page_Load.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;

        protected System.Web.UI.WebControls.Label lblBranch;
        protected System.Web.UI.WebControls.DropDownList cmbBranch;
        protected System.Web.UI.WebControls.Label lblDivision;
        protected System.Web.UI.WebControls.DropDownList cmbDivision;
        protected System.Web.UI.WebControls.Label lblBrand;
        protected System.Web.UI.WebControls.DropDownList cmbBrand;
        protected System.Web.UI.WebControls.CheckBox chkOwnItem;
        protected System.Web.UI.WebControls.Button btSearch;
        protected System.Web.UI.WebControls.Button btReset;

        protected System.Web.UI.WebControls.LinkButton lnkBtnBranchDivItem;

        protected System.Web.UI.WebControls.Button btnSelectedRecord;

        /// <summary>
        /// Result grid. Its page size comes from Session["RowCount"], and its data source is the
        /// DataView that FillGrid builds.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid dgItem;

        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        /// <summary>
        /// The three navigators have matching Command handlers. Each one rebinds the cached
        /// Session["Data"] at the page index carried in its command argument.
        /// </summary>
        protected Smile.net.DataGridNavigator DataGridNavigator2;
        protected Smile.net.DataGridNavigator DataGridNavigator1;
        protected Smile.net.DataGridNavigator DataGridNavigator3;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        #endregion

        #region Data Members
        /// <summary>
        /// Reused as a SQL fragment in fillCombo: first as the extra condition of the division
        /// query, then as the WHERE or join clause of the brand query. It starts as "" on each
        /// request, because a new page instance is built per request.
        /// </summary>
        string strDivision = "";
        /// <summary>
        /// query is shared by fillCombo and FillGrid, and each step overwrites it before use.
        /// connectionString is set in Page_Load on every request, so postback handlers can use it.
        /// </summary>
        string connectionString, query, strItem;
        /// <summary>
        /// Scratch values for the navigator handlers. Their product is stored as Session["Pages"].
        /// </summary>
        int Oldds, PageCount;
        /// <summary>
        /// Used only for its FillDropDown method, which returns the data source for the division
        /// and brand lists.
        /// </summary>
        BranchDivItem Branchdivitem = new BranchDivItem();
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        Export exp = new Export();
        GenClass objGen = new GenClass();
        /// <summary>
        /// Evaluated when the page object is constructed, so once per request. A missing setting
        /// converts to false. The flag picks which login page the access-check failure path
        /// redirects to.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        #endregion

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// False at the start of each request. It becomes true only when the access check in
        /// Page_Load refuses the user. Postback event handlers run after Load in the same request,
        /// so they can test it and return early.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {

                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strPageUrl = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Yields a row only if the user has an access-right record for the control whose
                // Url equals this page's path. The path has every slash removed, so
                // "/app/BranchDivisionItem.aspx" is compared as "appBranchDivisionItem.aspx".
                string strMenuAccess = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strMenuAccess, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPageUrl.Replace("/", "");

                // Redirect to the menu page if the user has no access right for this page.
                string strGetID = "select Id from CONTROLMASTER where Url = ?";
                cmdUrl = new OdbcCommand(strGetID, conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPageUrl.Replace("/", "");

                // Access is refused only when the page is registered (cmdUrl finds an Id) and the
                // user has no matching right (cm finds nothing). A page with no CONTROLMASTER
                // entry passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false does not end the response. CompleteRequest skips later
                    // pipeline stages, and the return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    // Set before returning, because the event handlers for this postback still run
                    // after Page_Load.
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, such as a failed connection, sends the user
                // to one of two login pages chosen by the configured login flag.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ItemMaster.aspx.cs :Page Load ", ex.ToString());
            }

            // Disables each button on click to stop double submission. The postback reference is
            // appended because a disabled button does not submit itself, so without that script
            // the click would never reach the server.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

            // Breadcrumb values in session. Later steps overwrite ErrorPosition as they finish, so
            // the last value shows how far processing got.
            Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In Page_Load(()";
            Session["ErrorPosition"] = "Before binding of the Combo Boxes";

            try
            {
                connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                // The drop-downs and grid settings are set up only on the first request. On
                // postbacks, view state keeps the list items and the current selections.
                if (!Page.IsPostBack)
                {
                    fillCombo();
                    navigatorsettings(false);

                    // A missing or zero Session["RowCount"] converts to 0 and turns paging off.
                    // For example, a value of 10 gives pages of 10 rows.
                    int iRowCount = Convert.ToInt32(Session["RowCount"]);
                    if (iRowCount > 0)
                    {
                        dgItem.AllowPaging = true;
                        dgItem.PageSize = iRowCount;
                    }
                    else
                    {
                        dgItem.AllowPaging = false;
                    }
                }
            }
            catch (OdbcException sqlexception)
            {
                exp.WriteToLog("BranchDivisionitem Function", sqlexception.ToString());
            }
        }

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler and the control event
		/// handlers are attached before those events can fire.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lnkBtnBranchDivItem.Click += new System.EventHandler(this.lnkBtnBranchDivItem_Click);
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.dgItem.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItem_ItemCommand);
            this.dgItem.SelectedIndexChanged += new System.EventHandler(this.dgItem_SelectedIndexChanged);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);

        }
		#endregion

        /// <summary>
        /// Shows or hides all three navigators together. They are hidden until a search or
        /// selected-record refresh produces results, and hidden again on reset.
        /// </summary>
        public void navigatorsettings(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }

        private void cmbBrand_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }


		/// <summary>
		/// The page index goes back to 0 before binding because the grid may still hold an index
		/// from an earlier, larger result. An index past the new page count would be out of range
		/// when bound with paging on.
		/// </summary>
		private void btSearch_Click(object sender, System.EventArgs e)
		{
            if (isAccessDenied)
            {
                return;
            }
            dgItem.CurrentPageIndex = 0;
            BindGrid();
            navigatorsettings(true);
            btnSelectedRecord.Visible = true;
		}

        /// <summary>
        /// Collects the filter values from the page, runs FillGrid, binds the result and caches it
        /// in Session["Data"]. btnSelectedRecord_Click repeats the same collection of filter
        /// values.
        /// </summary>
        public void BindGrid()
        {
            DataView ds = null;
            string branch = "", division = "", brand = "";
            Boolean flagownitem = false;

            //---Check Branch Selected Value---

            if (cmbBranch.SelectedIndex == 0)
            {
                branch = "";
            }
            else
            {
                branch = cmbBranch.SelectedValue;
            }

            //---Check Division Selected Value---

            if (cmbDivision.SelectedIndex == 0)
            {
                division = "";
            }
            else
            {
                division = cmbDivision.SelectedValue;
            }

            //---Check Brand Selected Value---

            if (cmbBrand.SelectedIndex == 0)
            {
                brand = "";
            }
            else
            {
                brand = cmbBrand.SelectedValue;
            }

            if (chkOwnItem.Checked)
            {
                flagownitem = true;
            }
            else
            {
                flagownitem = false;
            }


            // Session["UserAreaID"] limits branches when none is chosen. Session["SelDevision"]
            // limits divisions and item types. Either can be null, and FillGrid tests SelDevision
            // for null or empty.
            ds = FillGrid(connectionString, branch, division, brand, (string)Session["UserAreaID"], (string)Session["SelDevision"], flagownitem);
            dgItem.DataSource = ds;
            dgItem.DataBind();
            // The cached view is what the navigators rebind. If FillGrid failed, it returned null,
            // and null is both bound and cached.
            Session["Data"] = ds;
        }
        /// <summary>
        /// The division and brand queries depend on the check box, so the lists are rebuilt. The
        /// reset then puts every list back to its prompt and clears the grid.
        /// </summary>
        protected void chkOwnItem_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            fillCombo();
            btReset_Click(sender, e);
        }

        /// <summary>
        /// Builds the three filter lists. Branches come from a parameterised query on the login's
        /// area mapping. Divisions and brands come from queries built from the session
        /// classification criterion and the own-item check box.
        /// </summary>
        private void fillCombo()
        {
            Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In fillCombo()";
            Session["ErrorPosition"] = "Before binding dropdownlists";
            string strItemClassification = string.Empty;
            try
            {
                // Dynamic label names
                lblBranch.Text = objGen.getLabelName("BRANCH");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblDivision.Text = objGen.getLabelName("DIVISION");
                strItem = objGen.getLabelName("ITEM");

                // Column headers reuse the configured label text without its last two characters.
                // For a label such as "Branch :", the header becomes "Branch". Columns 1 to 3 must
                // exist in the grid markup.
                dgItem.Columns[1].HeaderText = lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);
                dgItem.Columns[2].HeaderText = lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
                dgItem.Columns[3].HeaderText = strItem.Substring(0, strItem.Length - 2) + " Name";


                // Lists branches whose users sit in areas whose AreaParentId contains one of the
                // login's mapped UserAreaId values. The match is a substring LIKE ('%' + id +
                // '%'), not an equality.
                query = "select name,id from subgroupmaster where groupid='BRANCH' and id in(select distinct branchid from usermaster where areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId =  ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by name";
                DataSet apset = new DataSet();
                using (OdbcConnection sqlcon = new OdbcConnection(connectionString))
                {
                    sqlcon.Open();
                    using (OdbcCommand cmd = new OdbcCommand(query, sqlcon))
                    {
                        cmd.Parameters.AddWithValue("?", (string)Session["LoginId"]);
                        using (OdbcDataAdapter sda = new OdbcDataAdapter(cmd))
                        {
                            sda.Fill(apset);
                        }
                    }
                }
                cmbBranch.DataSource = apset;
                cmbBranch.DataTextField = "Name";
                cmbBranch.DataValueField = "id";
                cmbBranch.DataBind();
                // The prompt goes in after DataBind, so it sits at index 0. BindGrid, btSearch and
                // btReset all rely on index 0 meaning "no filter".
                cmbBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
                Session["ErrorPosition"] = "After binding of the cmbBranch Combo Box";
                //-------------------------------------------------------------------------

                //--------For Binding the Division----------------------


                if ((string)Session["ItemClassificationCriteria"] != "")
                {
                    strItemClassification = (string)Session["ItemClassificationCriteria"];

                    if (strItemClassification.Contains("Pitem"))
                    {
                        strItemClassification = strItemClassification.Replace("Pitem", "VW_PItem");
                        strItemClassification = strItemClassification.Replace('\"', '\'');
                    }
                }
                // With an empty criterion, strDivision stays "", and every DIVISION row in
                // subgroupmaster is listed.
                if ((string)Session["ItemClassificationCriteria"] != "")
                {
                    if (chkOwnItem.Checked == true)
                    {

                        // Own items only: a division is kept if it has a mapped item that meets
                        // the criterion and belongs to a company with IsCompetitor = 0.
                        strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in " +
                                                 "(select itemid from VW_PItem,CompanyMaster where " +
                                                 "VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) " +
                                                 "and  " + strItemClassification + "))";
                    }
                    else
                    {
                        strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in " +
                                                   "(select itemid from VW_PItem where " + strItemClassification + "))";
                    }
                }

                // The resulting query has the form "select name,id from subgroupmaster where
                // groupid='DIVISION' and id in (…) order by name". It is logged on the next line.
                query = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivision + " order by name";

                exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", query);
                cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                cmbDivision.DataTextField = "Name";
                cmbDivision.DataValueField = "id";
                cmbDivision.DataBind();
                cmbDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
                Session["ErrorPosition"] = "After binding of the cmbDivision Combo Box";

                //-------------------------------------------------------------------------

                //--------For Binding the Brand----------------------

                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    // strDivision now changes role and becomes the brand query's WHERE clause.
                    // With an empty criterion, it keeps whatever the division step left, which is
                    // "" in that case.
                    strDivision = " where " + strItemClassification;
                }

                query = "SELECT distinct BRANDId as Id, BRAND as Name FROM VW_PItem ";

                // The fragment begins with a comma, so it adds CompanyMaster to the FROM list. For
                // criterion X the query becomes "FROM VW_PItem ,CompanyMaster where
                // VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) and X". With no
                // criterion, the trailing "and" is left out.
                if (chkOwnItem.Checked == true)
                {
                    // When the own-item box is checked, the brand list is filtered by non-competitor
                    // companies as well as by the classification criterion.
                    strDivision = ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) " + (string.IsNullOrEmpty(strItemClassification) ? "" : " and " + strItemClassification);
                }

                query = query + strDivision + " order by name";

                cmbBrand.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                cmbBrand.DataTextField = "Name";
                cmbBrand.DataValueField = "id";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
                Session["ErrorPosition"] = "After binding of the cmbBrand Combo Box";

                //-------------------------------------------------------------------------
            }
            catch (OdbcException sqlexception)
            {
                exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", sqlexception.ToString());
            }
        }

        /// <summary>
        /// Loads three tables into one DataSet: all branches, divisions (optionally limited by
        /// SelDevision) and filtered item mappings. It joins them through two DataRelations and
        /// copies each mapping row into a six-column table, with names first and ids last, for the
        /// grid. It returns null if anything fails.
        /// </summary>
        public DataView FillGrid(string connectionString, string Branch, string Division, string Brand, string areaId, string SelDevision, bool flagOwnItems)
        {
            HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, FillGrid Function";

            DataView ds = null;
            // This connection serves only the branch adapter. The division and mapping queries
            // open their own connections in using blocks, and the finally block closes this one.
            OdbcConnection con = new OdbcConnection(connectionString);
            try
            {
                DataTable table = new DataTable();
                DataRow Row;
                DataSet Item = new DataSet();

                HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";
                table.Columns.Add(new DataColumn("BranchName", typeof(string)));
                table.Columns.Add(new DataColumn("DivisionName", typeof(string)));
                table.Columns.Add(new DataColumn("ItemName", typeof(string)));
                table.Columns.Add(new DataColumn("BranchId", typeof(string)));
                table.Columns.Add(new DataColumn("DivisionId", typeof(string)));
                table.Columns.Add(new DataColumn("ItemId", typeof(string)));
                HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";

                con.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                query = "select id,name from subgroupmaster where groupid='BRANCH'";
                OdbcDataAdapter CommandBrand = new OdbcDataAdapter(query, con);
                // A CommandTimeout of 0 means the query is not limited by time.
                CommandBrand.SelectCommand.CommandTimeout = 0;
                // Branches are loaded unfiltered, so any branchid that appears in the mapping rows
                // can find its name.
                CommandBrand.Fill(Item, "Branch");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Branch";
                // Get divisions for the selected device type
                query = "select name,id from subgroupmaster where groupid='DIVISION'";

                // When a device subgroup is in session, only divisions that have a mapped item in
                // that subgroup are loaded. The same value is bound to the ? marker below.
                if (SelDevision != null && SelDevision != "")
                {
                    query += " AND id IN (SELECT DivisionId FROM branchdivisionitem WHERE itemid IN (SELECT itemid FROM itemdetails WHERE subgroupid = ?))";
                }

                query += " ORDER BY name";

                using (OdbcConnection sqlcon = new OdbcConnection(connectionString))
                {
                    sqlcon.Open();
                    using (OdbcCommand cmd = new OdbcCommand(query, sqlcon))
                    {
                        if (SelDevision != null && SelDevision != "")
                        {
                            cmd.Parameters.AddWithValue("?", SelDevision);
                        }

                        using (OdbcDataAdapter curr_item_mapping = new OdbcDataAdapter(cmd))
                        {
                            curr_item_mapping.SelectCommand.CommandTimeout = 0;
                            curr_item_mapping.Fill(Item, "Division");
                        }
                    }
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Division";

				// One row per mapping, with the display name built as ITEM + '-' + itemalias from
				// VW_PItem. The filters below are appended as AND clauses.
				query = "select branchid,branchdivisionitem.DivisionId,branchdivisionitem.itemid,ITEM +'-' + itemalias as name from branchdivisionitem,VW_PItem where branchdivisionitem.ItemId = VW_PItem.itemid ";

				// ODBC binds ? markers by position, so the parameters are collected in the same
				// order as their markers are appended to the query.
				List<OdbcParameter> parameters = new List<OdbcParameter>();

				if (!string.IsNullOrEmpty(Branch))
				{
					query += " AND branchid = ?";
					parameters.Add(new OdbcParameter("branchid", Branch));
				}
				else
				{
					// With no branch chosen, the list is limited to branches of users whose area's
					// parent list contains areaId. For example, areaId "12" gives the pattern
					// "%12%", and a null areaId gives "%%".
					query += " and branchid in(select distinct branchid from usermaster,AreaParentList where USERMASTER.AreaId = AreaParentList.Areaid and AreaParentId like ?)";
					parameters.Add(new OdbcParameter("AreaParentId", "%" + areaId + "%"));

				}

				// A chosen brand takes precedence: the division and item-type filters are applied
				// only when no brand is selected.
				if (Brand != "")
				{
					query += " AND Brandid = ?";
					parameters.Add(new OdbcParameter("Brandid", Brand));
				}
				else
				{
					if (Division != "")
					{
						query += " AND branchdivisionitem.divisionid = ?";
						parameters.Add(new OdbcParameter("divisionid", Division));
					}

					if (SelDevision != null && SelDevision != "")
					{
						query += " AND itemtypeid = ?";
						parameters.Add(new OdbcParameter("itemtypeid", SelDevision));
					}

                }

                // Own items only: keeps items whose company is not marked as a competitor. This
                // needs no parameter, so the order of the parameter list is unchanged.
                if (flagOwnItems)
                {
                    query += " AND VW_PItem.CompanyId IN (SELECT id FROM CompanyMaster WHERE IsCompetitor = 0)";
                }

                using (OdbcConnection sqlcon = new OdbcConnection(connectionString))
                {
                    sqlcon.Open();
                    using (OdbcCommand cmd = new OdbcCommand(query, sqlcon))
                    {
                        // Added in list order so each value lands on its matching ? marker.
                        foreach (var param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }

                        using (OdbcDataAdapter curr_item_mapping = new OdbcDataAdapter(cmd))
                        {
                            curr_item_mapping.SelectCommand.CommandTimeout = 0; 
                            curr_item_mapping.Fill(Item, "BranchDivisionItem");
                        }
                    }
                }

                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For BranchDivisionItem";
                // Passing false creates no unique or foreign-key constraints. Mapping rows whose
                // branchid has no Branch row, or duplicate ids, do not throw; the branch name is
                // simply left empty.
                DataRelation BrandRel = Item.Relations.Add("BrandRelDesc", Item.Tables["Branch"].Columns["id"], Item.Tables["BranchDivisionItem"].Columns["branchid"], false);
                HttpContext.Current.Session["ErrorPosition"] = "After Adding Brand Relation";
                // Built without constraints too: with a device subgroup in session the Division
                // table holds only that subgroup's divisions, while a chosen brand lists items of
                // any division, so such an item is listed with an empty division name.
                DataRelation DivisionRel = Item.Relations.Add("DivisionRelDesc", Item.Tables["Division"].Columns["id"], Item.Tables["BranchDivisionItem"].Columns["divisionid"], false);
                HttpContext.Current.Session["ErrorPosition"] = "After Adding Division Relation";

                // Flattens each mapping row. A missing parent leaves the name cell as DBNull, and
                // if several parents match, the last one's name is kept.
                foreach (DataRow CurrentRow in Item.Tables["BranchDivisionItem"].Rows)
                {
                    Row = table.NewRow();
                    foreach (DataRow myRow in CurrentRow.GetParentRows(BrandRel))
                    {
                        Row[0] = myRow["name"].ToString();
                    }
                    foreach (DataRow myAdvRow in CurrentRow.GetParentRows(DivisionRel))
                    {
                        Row[1] = myAdvRow["name"].ToString();
                    }
                    Row[2] = CurrentRow["Name"];
                    Row[3] = CurrentRow["branchid"];
                    Row[4] = CurrentRow["divisionid"];
                    Row[5] = CurrentRow["itemid"];
                    table.Rows.Add(Row);
                }
                // The view is unsorted, so grid rows follow the order the mapping query returned.
                ds = new DataView(table);
                HttpContext.Current.Session["ErrorPosition"] = "After Creting Dataview Object";
            }
            catch (Exception e)
            {
                // Every exception ends here, and ds stays null. Callers bind that null, which
                // shows an empty grid.
                exp.WriteToLog("BranchDivItem Class, Update ", e.Message);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// Writes a script into the response that opens the add page in a pop-up window. The ids
        /// are empty, and the flag is the check box state written as "True" or "False".
        /// </summary>
        private void lnkBtnBranchDivItem_Click(object sender, System.EventArgs e)
        {
            string path = "AddBranchDivItem.aspx?Itemid=&BranchId=&DivisionId=&flagOwnItems=" + chkOwnItem.Checked;
            string script = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=780,left=100,height=270,top=220');mywin.location.href='" + path + "';mywin.focus();</script>";
            Response.Write(script);
        }

        private void dgItem_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        private void dgItem_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {

        }

        /// <summary>
        /// Puts every list back to its "Select …" prompt, empties the grid and hides the paging
        /// controls. The own-item check box keeps its state.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            cmbBrand.SelectedIndex = 0;
            cmbBranch.SelectedIndex = 0;
            cmbDivision.SelectedIndex = 0;
            dgItem.DataSource = null;
            dgItem.DataBind();
            navigatorsettings(false);
            btnSelectedRecord.Visible = false;
        }

        /// <summary>
        /// Pages through the cached view without querying again; CommandArgument must be a boxed
        /// int. The page index, page count and row count of the shown page are stored for
        /// btnSelectedRecord_Click. For example, 3 pages with 10 rows shown gives Session["Pages"]
        /// = 30.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgItem.CurrentPageIndex = (int)e.CommandArgument;
            dgItem.DataSource = (DataView)Session["Data"];
            dgItem.DataBind();
            
            // Get total number of rows
            Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
            Session["BranchDivItPageCount"] = dgItem.PageCount;
            Session["OldDataSet"] = dgItem.Items.Count;
            PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Same paging as DataGridNavigator1_Command, followed by a log entry.
        /// </summary>
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgItem.CurrentPageIndex = (int)e.CommandArgument;
            dgItem.DataSource = (DataView)Session["Data"];
            dgItem.DataBind();
            
            // Get total number of rows
            Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
            Session["BranchDivItPageCount"] = dgItem.PageCount;
            Session["OldDataSet"] = dgItem.Items.Count;
            PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator2_Command", "");
        }

        /// <summary>
        /// Same paging as DataGridNavigator1_Command, followed by a log entry.
        /// </summary>
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgItem.CurrentPageIndex = (int)e.CommandArgument;
            dgItem.DataSource = (DataView)Session["Data"];
            dgItem.DataBind();
            
            // Get total number of rows
            Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
            Session["BranchDivItPageCount"] = dgItem.PageCount;
            Session["OldDataSet"] = dgItem.Items.Count;
            PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("DataGridNavigator3_Command", "");
        }

        /// <summary>
        /// Reruns the search with the current selections, then picks a page index using the paging
        /// values the navigators left in session, so the user stays near the page they were
        /// viewing.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In btnSelectedRecord_Click(()";
            Session["ErrorPosition"] = "While getting the selected record";

            DataView ds = new DataView();
            string branch = "", division = "", brand = "";
            Boolean flagownitem = false;

            //---Check Branch Selected Value---

            if (cmbBranch.SelectedIndex == 0)
            {
                branch = "";
            }
            else
            {
                branch = cmbBranch.SelectedValue;
            }

            //---Check Division Selected Value---

            if (cmbDivision.SelectedIndex == 0)
            {
                division = "";
            }
            else
            {
                division = cmbDivision.SelectedValue;
            }

            //---Check Brand Selected Value---

            if (cmbBrand.SelectedIndex == 0)
            {
                brand = "";
            }
            else
            {
                brand = cmbBrand.SelectedValue;
            }

            if (chkOwnItem.Checked)
            {
                flagownitem = true;
            }
            else
            {
                flagownitem = false;
            }

            try
            {
                ds = FillGrid(connectionString, branch, division, brand, (string)Session["UserAreaID"], (string)Session["SelDevision"], flagownitem);
                dgItem.DataSource = ds;
                Session["Data"] = ds;
            }
            catch (OdbcException sqlexception)
            {
                exp.WriteToLog("BranchDivisionitem Function", sqlexception.ToString());
            }

            // Get total number of rows
            Session["SessiondsSELECT"] = ds == null ? 0 : ds.Table.Rows.Count;
            int iLen = Convert.ToInt32(Session["SessiondsSELECT"]);
            int iPage = Convert.ToInt32(Session["BranchDivItPgIndex"]);
            int iRowCount = Convert.ToInt32(Session["RowCount"]);
            int iPageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
            // iLastPage is the last index of the earlier result. It is -1 when no navigator has
            // stored a page count.
            int iLastPage = iPageCount - 1;
            int iRem;
            // Rows on a partial last page. For example, 25 rows at 10 per page gives 5, and 0
            // means the pages are full. With paging off (RowCount 0), it is set to 0.
            if (iRowCount == 0) iRem = 0; else iRem = (iLen % iRowCount);
            int iPages = Convert.ToInt32(Session["Pages"]);
            // A new search or deletions can leave fewer pages than the stored index expects.
            if (iRowCount > 0 && iPage > (iLen - 1) / iRowCount)
            {
                // Example: 25 rows at 10 per page gives a last index of (25-1)/10 = 2, so a stored
                // index of 4 becomes 2. With 0 rows, (0-1)/10 truncates to 0.
                iPage = Math.Max((iLen - 1) / iRowCount, 0);
                Session["BranchDivItPgIndex"] = iPage;
            }
            // Fewer rows than one page means a single page at index 0.
            if (iLen < iRowCount)
            {
                dgItem.CurrentPageIndex = 0;
                dgItem.DataBind();
            }
            else if (iPage < iLastPage)
            {

                dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
                dgItem.DataBind();

            }
            else if (iRem == 0)
            {
                int iDPage = iPage - 1;
                if (iDPage < 0)
                {
                    dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
                    dgItem.DataBind();
                }
                else
                {
                    if (iLen == iPages)
                    {
                        dgItem.CurrentPageIndex = iPage;
                        dgItem.DataBind();
                        Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
                    }
                    else
                    {
                        dgItem.CurrentPageIndex = iPage - 1;
                        dgItem.DataBind();
                        Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
                    }
                }
            }
            else
            {
                dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
                dgItem.DataBind();
            }
            // The grid now has data to page through, so the record button and navigators are
            // shown.
            btnSelectedRecord.Visible = true;
            navigatorsettings(true);
        }

    }
}
