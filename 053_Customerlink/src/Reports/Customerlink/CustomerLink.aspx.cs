/*
 * Shows a searchable, paged list of customers for linking, filtered by state or branch,
 * distributor, new or linked type, a has-sales flag, a code and a customer picked through
 * autocomplete. On first load, Page_Load fills the labels and drop-downs from settings queries. On
 * every request it reads a per-login role XML file to decide whether the Excel and text export
 * buttons are enabled. Each filter change clears the grid and rebuilds the autocomplete context
 * key. Search runs FillGrid, which calls the prCustomerLink stored procedure and caches the result
 * in session: the data set under "ds" and its first table under "dsCustomerLink". Paging rebinds
 * from that cached table, and all three exports read Session["ds"], so a search has to run first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Xml;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace Reports.Customerlink
{
    public class CustomerLink : System.Web.UI.Page
    {

        /// <summary>
        /// Helper instances and per-request state; everything that must survive a postback goes
        /// through Session, because these fields are rebuilt on each request.
        /// </summary>
        Linking customerLink = new Linking();
        GenClass objGen = new GenClass();
        string AreaId = "";
        string strQuery = string.Empty;
        DataSet dsCustomerLink = new DataSet();
        string strProcedureQuery = string.Empty;
        /// <summary>
        /// ODBC connection used only by the data adapter in FillGrid; the adapter opens and closes
        /// it around Fill when it is not already open.
        /// </summary>
        System.Data.Odbc.OdbcConnection odbcconn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        Export exp = new Export();
        private DataSet ds;
        private string strCustomerName;
        private int Oldds;
        private int PageCount;
        private string strLoginId;
        private string UserId;
        private DataView dataView;
        /// <summary>
        /// Parts of the hidden customer id after splitting on '_', set in FillGrid.
        /// </summary>
        private string[] strCustomerID;

        protected HtmlHead Head1;
        protected ScriptManager Scriptmanager1;
        protected Label lblState;
        protected DropDownList ddlState;
        protected Label lblDistributor;
        protected DropDownList cmbDistributor;
        protected Label lblCustomer;
        protected RadioButtonList rbnType;
        protected DropDownList cmbCustomer;
        protected DropDownList cmbOption;
        protected CheckBox chkHasSales;
        protected Label lblCCode;
        protected TextBox txtCode;
        protected Label lblCustomers;
        protected TextBox txtCustomerCode;
        protected AjaxControlToolkit.AutoCompleteExtender aceCname;
        protected HiddenField hdfCustomerid;
        protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
        protected Label lblErrorMsg;
        protected UpdatePanel UplCustlink;
        protected Button btSearch;
        protected Button btReset;
        protected Button btnSelectedRecord;
        protected Button Export;
        protected Button Text;
        protected Button BtnExportToCsv;
        protected DataGrid dgCustomerLink;
        protected HtmlGenericControl DIV1;
        protected Smile.net.DataGridNavigator DataGridNavigator2;
        protected Smile.net.DataGridNavigator DataGridNavigator1;
        protected Smile.net.DataGridNavigator DataGridNavigator3;
        protected ListBox lbNodes;
        protected HtmlForm Form1;

       
        /// <summary>
        /// This event handler method will be called after loading this page.This will be used to 
        /// write initial codings.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Each button disables itself on click and then posts back explicitly through the
            // postback reference, because a disabled submit button would not post itself; this
            // blocks double submits without losing the postback.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
            // User identity comes from session and is re-read on every request; AreaId is looked
            // up from it each time as well.
            strLoginId = (string)Session["LoginId"];
            string strConnKey = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (string)Session["UserId"];
            AreaId = customerLink.GetAreaId(strConnKey, UserId);

            if (!Page.IsPostBack)
            {
                lblErrorMsg.Text = "";


                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                strCustomerName = objGen.getLabelName("PARTY");
                // The last two characters of the party label are cut off before reuse; the label
                // must be at least two characters long, or Substring throws. For example, a
                // 10-character label yields its first 8 characters.
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + strCustomerName.Substring(0, strCustomerName.Length - 2) + " Name";
                rbnType.Items[0].Text = "New " + strCustomerName.Substring(0, strCustomerName.Length - 2);
                rbnType.Items[1].Text = "Linked " + strCustomerName.Substring(0, strCustomerName.Length - 2);
                lblCustomers.Text = strCustomerName;
                lblCCode.Text = strCustomerName.Substring(0, strCustomerName.Length - 2).Replace(":", "") + " Code:";
                dgCustomerLink.Columns[3].HeaderText = strCustomerName.Substring(0, strCustomerName.Length - 2);
                // Grid columns 1 and 3 are renamed here, so the grid markup must keep the
                // distributor and customer columns at those positions.
                dgCustomerLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);

                // Navigators and export buttons stay hidden until a search returns rows.
                navigatorsetting(false);

                
                ds = customerLink.FillDistributor(strConnKey, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "Id";
                cmbDistributor.DataBind();
                // Inserting a plain string makes the item's value equal to its text. FillGrid and
                // Export_Click detect "all distributors" by comparing against this same text.
                cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();

                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                // StateLabel is the area level name picked by the 'pdistributorstate' setting;
                // when it comes back empty the state/branch list is left unfilled and an error is
                // shown.
                string StateLabel = objGen.ReturnScaler(strConnKey, strQuery);

                if (StateLabel == "")
                {
                    lblErrorMsg.Text = "Required settings are blank.";
                }
                else
                {
                    strQuery = "select Name from settings where id='LinkFilter'";

                    string LinkFilter = objGen.ReturnScaler(strConnKey, strQuery);
                    // An empty or "STATE" LinkFilter filters by an area level; any other value
                    // filters by branch. FillGrid and ddlState_SelectedIndexChanged use the same
                    // test.
                    if (LinkFilter == "" || LinkFilter == "STATE")
                    {
                        lblState.Text = StateLabel + " : ";
                        // Column names are built from the level name: a level named X gives
                        // "select distinct XID as ID,X as NAME from AreaLevelMaster where XID is
                        // not null order by X".
                        strQuery = "select distinct " + StateLabel + "ID as ID," + StateLabel + " as NAME from AreaLevelMaster where " + StateLabel + "ID is not null order by " + StateLabel;
                        DataSet DSState = objGen.FillCombo(strConnKey, "State", strQuery);
                        ddlState.DataSource = DSState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        // The placeholder sits at index 0, which is why the rest of the page
                        // treats SelectedIndex > 0 as a real choice.
                        ddlState.Items.Insert(0, new ListItem("Select " + StateLabel));
                    }
                    else
                    {
                        lblState.Text = "Branch : ";
                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet Ds = objGen.FillCombo(strConnKey, "Branch", strQuery);
                        ddlState.DataSource = Ds;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new ListItem("Select Branch"));
                    }
                }

                // Sets the initial autocomplete context key from the default filter values.
                SetContextKey();
                // A missing RowCount converts to 0, which turns paging off; any positive value
                // becomes the page size.
                int rowPerPage = Convert.ToInt32(Session["RowCount"]);
                if (rowPerPage > 0)
                {
                    dgCustomerLink.AllowPaging = true;
                    dgCustomerLink.PageSize = rowPerPage;
                }
                else
                {
                    dgCustomerLink.AllowPaging = false;
                }
            }

            #region [Add Console and Export Data]

            // Runs on postbacks too, so export permissions are rechecked on every request; the
            // file name is the login id followed by "RoleAccess.XML" under treeimgs, and a missing
            // file makes Load throw.
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + @"RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;

            XmlDocument doc = new XmlDocument();

            doc.Load(reader);
            reader.Close();

            XmlNode topNode = doc.DocumentElement;

            // Fills lbNodes with every text value found in the role tree, starting at depth 1.
            AddWithChildren(topNode, 1);


            foreach (ListItem li in lbNodes.Items)
            {
                // An export button is enabled only when the role tree holds exactly one of these
                // texts.
                switch (li.ToString())
                {
                    case "Retailer Link - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Retailer Link - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

            #endregion
        }


        /// <summary>
        /// Depth-first walk that adds each node's Value to lbNodes in document order. Element nodes
        /// have a null Value and are only descended into, so the entries that appear come from
        /// their text-bearing children. intLevel grows by one per level of nesting.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string sIndent = new string(' ', 2 * intLevel);
            if (xnod.Value != null)
            {
                string sNewValue = xnod.Value;
                lbNodes.Items.Add(sNewValue);
            }
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                XmlNamedNodeMap mapAttributes = xnod.Attributes;
                foreach (XmlNode xnodAttribute in mapAttributes)
                {
                }


                if (xnod.HasChildNodes)
                {
                    XmlNode xnodWork;

                    // Siblings are walked through NextSibling, and each child is recursed into one
                    // level deeper.
                    for (xnodWork = xnod.FirstChild; xnodWork != null; xnodWork = xnodWork.NextSibling)
                    {
                        AddWithChildren(xnodWork, intLevel + 1);
                    }
                }
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Controls and event wiring must be set up before base.OnInit runs the rest of page
            // initialisation.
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
            this.cmbDistributor.SelectedIndexChanged += new System.EventHandler(this.cmbDistributor_SelectedIndexChanged);
            this.cmbCustomer.SelectedIndexChanged += new System.EventHandler(this.cmbCustomer_SelectedIndexChanged);
            this.cmbOption.SelectedIndexChanged += new System.EventHandler(this.cmbOption_SelectedIndexChanged);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.dgCustomerLink.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgCustomerLink_ItemCommand);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void cmbCustomer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
           
        }


        /// <summary>
        /// This is an user defined method used to set the visibilty of navigator buttons.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            // The three navigators and the three export buttons always share one visibility state.
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            Export.Visible = Value;
            Text.Visible = Value;
            BtnExportToCsv.Visible = Value;

        }

        /// <summary>
        /// This is an event handler method for Search button.In this method we get all customers corresponding
        /// to given search criteria.
        /// </summary>
        private void btSearch_Click(object sender, System.EventArgs e)
        {
            // A new search starts from page 0; FillGrid reads this saved index back.
            Session["CustLinkPgIndex"] = 0;
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            

            lblErrorMsg.Text = "";
            dgCustomerLink.CurrentPageIndex = 0;
           
            Export.Visible = true;
            Text.Visible = true;
            BtnExportToCsv.Visible = true;
            FillGrid();

            // Visibility depends on rows on the current page after binding, so it overrides the
            // Visible flags set just above.
            if (dgCustomerLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }

            btnSelectedRecord.Visible = true;
        }

        /// <summary>
        /// Collects the filter values, runs prCustomerLink through ODBC, caches the results in
        /// session and binds the grid at the saved page, moved back to the last page when needed.
        /// </summary>
        private void FillGrid()
        {
            string strConnKey = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string strQuery = "";
            string stateQuery = "";
            int isActiveCheck = 0;
            int hasSaleCheck = 0;
            int strxmllength = 0;

            string state = string.Empty;
            string code = string.Empty;
            string distId = string.Empty;
            string customerCodes = string.Empty;
            string retID = string.Empty;

            // for state combo
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";

                string LinkFilter = objGen.ReturnScaler(strConnKey, strQuery);
                // A state column name is sent only when a state is selected and the filter mode is
                // state; branch mode leaves it empty.
                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    stateQuery = objGen.ReturnScaler(strConnKey, strQuery);
                }
            }
            if (!String.IsNullOrEmpty(stateQuery))
            {
                // The level name gets "Id" appended to name the id column, so a level X becomes
                // "XId".
                stateQuery = stateQuery + "Id";
            }
            else
            {
                stateQuery = "";
            }
            
            if (ddlState.SelectedIndex > 0)
            {
                state = ddlState.SelectedValue;
            }
            else
            {
                state = "";
            }

            code = txtCode.Text;

            // The "All" item's value equals its text, so this comparison detects that no single
            // distributor is chosen.
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                distId = cmbDistributor.SelectedValue;
            }
            else
            {
                distId = "";
            }

            // "Linked" maps to 0 and "New" to 1; any other selection keeps the default of 0.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                isActiveCheck = 0;
            }
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                isActiveCheck = 1;
            }

            if (chkHasSales.Checked == true)
            {
                hasSaleCheck = 1;
            }
            // Clearing the text box also clears the stored autocomplete id, so a stale pick is not
            // sent.
            if (txtCustomerCode.Text.Trim() == "")
            {
                hdfCustomerid.Value = "";
            }


            // The hidden value holds a customer id, optionally followed by "_LOG". For example,
            // "123_LOG" gives @CustomerCodes "123", @RetId "LOG" and @XmlLength 2.
            strCustomerID = hdfCustomerid.Value.ToString().Split('_');

           

            if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
            {
                customerCodes = strCustomerID[0];
            }
            if (strCustomerID.Length > 1)
            {
                if (strCustomerID[1] == "LOG")
                {
                    retID = strCustomerID[1];
                }
            }

            strxmllength = strCustomerID.Length;

            // ODBC binds "?" placeholders by position, so the ten AddWithValue calls below must
            // stay in this order; their names are not used for matching.
            strProcedureQuery = "EXEC prCustomerLink ?,?,?,?,?,?,?,?,?,?";
            System.Data.Odbc.OdbcDataAdapter myCommand = new System.Data.Odbc.OdbcDataAdapter(this.strProcedureQuery, odbcconn);
            myCommand.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@StateColumn", stateQuery ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@State", state ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@DistributorId", distId ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@IsActive", isActiveCheck.ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@HasSale", hasSaleCheck.ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@Code", code ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@CustomerCodes", customerCodes ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@RetId", retID ?? "");
            myCommand.SelectCommand.Parameters.AddWithValue("@XmlLength", strxmllength.ToString());
            // A timeout of 0 lets the procedure run with no time limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(dsCustomerLink);

            // The full data set is kept for the exports; the first table is kept separately below
            // for paging.
            Session["ds"] = dsCustomerLink;
            // The procedure must return at least one result set, or Tables[0] throws.
            int RecordCount = dsCustomerLink.Tables[0].Rows.Count;
            int pg = 0;
            if (Session["CustLinkPgIndex"] != null)
            {
                pg = int.Parse(Session["CustLinkPgIndex"].ToString());
            }
            // When the saved page index lies past the last page for the current row count and page
            // size, it is moved to the last page. For example, with 20 rows, 10 per page and a
            // saved page of 2, the index becomes 1.
            int lastPage = (RecordCount > 0 && dgCustomerLink.PageSize > 0) ? (RecordCount - 1) / dgCustomerLink.PageSize : 0;
            if (pg > lastPage)
            {
                dgCustomerLink.CurrentPageIndex = lastPage;
            }
            else
            {
                dgCustomerLink.CurrentPageIndex = pg;
            }

            Session["dsCustomerLink"] = dsCustomerLink.Tables[0];
            dgCustomerLink.DataSource = dsCustomerLink.Tables[0];
            dgCustomerLink.DataBind();
        }



        /// <summary>
        /// This is an event handler method for datagrid item command event.In this method
        /// we write code for redirecting the current user to another user defined page. 
        /// </summary>	
        private void dgCustomerLink_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            // Only the "Edit" command opens the link window; other commands are ignored.
            if (e.CommandName == "Edit")
            {

                string disId = "";
                if (cmbDistributor.SelectedIndex != -1)
                {
                    disId = cmbDistributor.SelectedValue.ToString();
                }
                // Reads the code and id from the row's link button and the other values by cell
                // index 2 to 5, so the grid column order must match.
                LinkButton lb = ((LinkButton)e.Item.FindControl("Linkbutton1"));
                string custCode = lb.Text;
                string custName = e.Item.Cells[2].Text;
                string custId = lb.CommandArgument;
                string area = e.Item.Cells[3].Text;
                string lType = e.Item.Cells[4].Text;
                string lNo = e.Item.Cells[5].Text;
                // Each user value is URL-encoded. UniqueID comes from the grid's DataKeys for this
                // row, and FilterControlId carries the current state/branch value.
                String url = "NewLink.aspx?DistributorId=" + HttpUtility.UrlEncode(disId) + "&CustomerCode=" + HttpUtility.UrlEncode(custCode) + "&CustomerName=" + HttpUtility.UrlEncode(custName) + "&LicenceType=" + HttpUtility.UrlEncode(lType) + "&LicenceNo=" + HttpUtility.UrlEncode(lNo) + "&CustomerId=" + HttpUtility.UrlEncode(custId) + "&Area=" + HttpUtility.UrlEncode(area) + "&UniqueID=" + dgCustomerLink.DataKeys[e.Item.ItemIndex] + "&TableName=CUSTOMERLINK&FilterControlId=" + HttpUtility.UrlEncode(ddlState.SelectedValue);
                // The URL is JavaScript-string-encoded because it sits inside single quotes.
                // Response.Write emits the script ahead of the page markup, and it opens or reuses
                // the window named 'insert'.
                String strscript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=830,height=400,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
                Response.Write(strscript);
            }
        }

        /// <summary>
        /// This is an event handler method for reset button.Within this method we reset 
        /// all controls to its default value.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            string strConnKey = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Resets the filters and hides the results; the state/branch list keeps its current
            // selection.
            cmbDistributor.SelectedIndex = 0;
            ds = customerLink.FillDistributor(strConnKey, "CustomerMaster", AreaId, "customerdetails", "customerid",UserId);
            txtCode.Text = "";
            rbnType.SelectedValue = "New";
            cmbOption.SelectedIndex = 0;
            cmbOption.Enabled = true;
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            
            txtCustomerCode.Text = "";
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
            chkHasSales.Checked = false;
            lblErrorMsg.Text = "";

        }

        /// <summary>
        /// This is an event handler for datagrid navigator button.In this method we write
        /// the code for datagrid navigation.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The navigator passes the new page index as a boxed int; saving it lets a later
            // refresh return to the same page.
            dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
            Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
            // Rebinds from the cached table without querying the database again.
            BindGrid();
            Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
            Session["OldDataSet"] = dgCustomerLink.Items.Count;
            PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Session["Pages"] is page count times rows on the current page; for example, 5 pages
            // with 10 rows showing gives 50.
            Session["Pages"] = PageCount * Oldds;
        }


        /// <summary>
        /// Same paging steps as DataGridNavigator1_Command, for the second bottom or top navigator.
        /// </summary>
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
            Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
            BindGrid();
            Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
            Session["OldDataSet"] = dgCustomerLink.Items.Count;
            PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }
        /// <summary>
        /// Same paging steps as DataGridNavigator1_Command.
        /// </summary>
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
            Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
            BindGrid();
            Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
            Session["OldDataSet"] = dgCustomerLink.Items.Count;
            PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// Re-runs the search with the current filters and stays on the saved page; FillGrid
        /// reapplies the saved index and moves it back if the new result has fewer pages.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, EventArgs e)
        {
            dgCustomerLink.CurrentPageIndex = Convert.ToInt32(Session["CustLinkPgIndex"]);
            FillGrid();
            if (dgCustomerLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
                navigatorsetting(false);
        }


        private void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A changed option sends the next refresh back to the first page.
            Session["CustLinkPgIndex"] = 0;
        }


        /// <summary>
        /// This event handles the export to excel button .It allows 
        /// user to export data in the datagrid to MS Excel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        protected void Export_Click(object sender, EventArgs e)
        {
            Export objExport = new Export();
            String tab = "";
            string strFilter = string.Empty;
            string dtPath = string.Empty;
            string csFilename;
            string filePath;

            // The file name is user name, customer label, "Link_" and a timestamp in
            // yyyyMMMddhhmmss format (12-hour clock, abbreviated month). Parsing Now's string form
            // drops fractional seconds.
            csFilename = Session["UserName"] + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2).Replace(":", "") + "Link_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            dtPath = Server.MapPath(csFilename);
            strFilter = string.Empty;

            // strFilter builds a readable summary of the active filters for the export heading.
            if ((ddlState.SelectedIndex > 0))
            {
                strFilter = lblState.Text + " " + ddlState.SelectedItem.Text + " ";
            }

            if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                strFilter = strFilter + lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
            }
            strFilter = strFilter + " Search For :" + (rbnType.SelectedItem.Text) + ", ";

            if (txtCustomerCode.Text.Trim() != string.Empty)
            {
                strFilter = strFilter + lblCustomers.Text + " " + txtCustomerCode.Text.Trim() + ", ";
            }
            if (txtCode.Text.Trim() != string.Empty)
            {
                strFilter = strFilter + lblCCode.Text + " " + txtCode.Text.Trim() + ", ";
            }
            if (chkHasSales.Checked == true)
            {
                strFilter = strFilter + " Has Sales : True";
            }
            else
            {
                strFilter = strFilter + " Has Sales : False";
            }



            // The old file is deleted first, so AppendText below starts a new file instead of
            // adding to an old one.
            if (File.Exists(dtPath))
            {
                File.Delete(dtPath);
            }

            StringWriter stringWrite = new StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // Exports the cached search result in Session["ds"], so Search must have run in this
            // session.
            tab = objExport.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2) + " Link", "", "", strFilter, (DataSet)Session["ds"], true, true);

            StreamWriter fstrm = System.IO.File.AppendText(dtPath);
            fstrm.WriteLine(tab);
            fstrm.Close();

            // IsExcel must be set in session, or ToString throws; when true, the written file is
            // converted in place through Excel.
            bool isJavaScriptEnable = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isJavaScriptEnable)
            {
                SaveAsExcel(dtPath);
            }


            // The file is opened by its relative name in a new window, and the script is
            // registered only once per key per page.
            filePath = "<script language=JavaScript>window.open('" + csFilename + "','CustomerLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", filePath);
            }
        }

        /// <summary>
        /// Opens the file in Excel and saves it back to the same path in the workbook-normal
        /// format, with alerts off so the overwrite prompt does not block. It then closes, quits
        /// and releases the COM objects so the Excel process can exit. On failure it logs the stack
        /// trace and message and still quits and releases whatever was created.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            Excel.Application app = null;
            Excel.Workbook mybook = null;
            try
            {
                app = new Excel.ApplicationClass();
                app.SheetsInNewWorkbook = 1;

                // Create a workbook
                mybook = app.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


                app.DisplayAlerts = false;
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                mybook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
                app.DisplayAlerts = true;
                mybook.Close(true, strFilePath, Type.Missing);
                // Release the resource
                app.Workbooks.Close();

                // QuitExcel
                app.Quit();
                Marshal.ReleaseComObject(mybook);
                Marshal.ReleaseComObject(app);
                app = null;
                mybook = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
                if (mybook != null && Marshal.IsComObject(mybook))
                {
                    Marshal.ReleaseComObject(mybook);
                }
                if (app != null && Marshal.IsComObject(app))
                {
                    app.DisplayAlerts = false;
                    app.Quit();
                    Marshal.ReleaseComObject(app);
                }
            }
        }


        protected void Text_Click(object sender, EventArgs e)
        {

            string filename;
            string title;
            string option;

            filename = "CustomerLink.txt";
            title = "Customer Link";
            option = "text";

            Export obj_Export = new Export();

            // The response is cleared and marked as an attachment so the browser downloads the
            // text export instead of showing the page.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + option;

            String strTextString = "";


            strTextString = obj_Export.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);




          
            Response.Write(strTextString);

            // Response.End stops the request right after the text is written, so no page markup
            // follows it.
            Response.End();

            Export.Attributes.Add("onclick", "self.close()");
        }

        protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetContextKey();
        }

        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is the linked choice, which turns the has-sales filter off and unchecks it.
            if (rbnType.SelectedIndex == 1)
            {
                chkHasSales.Enabled = false;
                chkHasSales.Checked = false;
            }
            else
            {
                chkHasSales.Enabled = true;
            }

            SetContextKey();

        }




        /// <summary>
        /// Binds the grid from the table cached by the last FillGrid, which is how the navigators
        /// page without requerying.
        /// </summary>
        private void BindGrid()
        {
            DataTable dt = new DataTable();
            dt = (DataTable)Session["dsCustomerLink"];
            
            dgCustomerLink.DataSource = dt;
            dgCustomerLink.DataBind();
           
        }
        protected void chkHasSales_CheckedChanged(object sender, EventArgs e)
        {
            SetContextKey();

        }
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strFilter = string.Empty;
            // Single quotes are doubled because these values are pasted into SQL string literals
            // below.
            string safeUserId = (UserId ?? "").Replace("'", "''");
            // Closed distributors keep appearing but get " (Closed)" appended to their name.
            strFilter = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
            if (ddlState.SelectedIndex > 0)
            {
                string safeState = ddlState.SelectedValue.Replace("'", "''");
                strQuery = "select Name from settings where id='LinkFilter'";

                string LinkFilter = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string STAREALEVELNAME = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // In state mode with an empty level name no where clause is added, so the list
                    // is not narrowed by area.
                    if (STAREALEVELNAME != "")
                    {
                        // Keeps distributors whose area has a parent list matching, through LIKE,
                        // any area mapped to the user, plus the chosen state id.
                        strFilter = strFilter + " where pdistributor." + STAREALEVELNAME + "ID = '" + safeState + "'  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + safeUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    strFilter = strFilter + " where pdistributor.BranchID = '" + safeState + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + safeUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                strFilter = strFilter + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + safeUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            strFilter += " order by distributor";
            DataSet ds = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strFilter);
            cmbDistributor.DataSource = ds;
            cmbDistributor.DataTextField = "distributor";
            cmbDistributor.DataValueField = "distributorId";
            cmbDistributor.DataBind();
			// The "All" item is re-inserted after rebinding, because DataBind replaced the list
			// items.
			cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
			SetContextKey();
        }

        /// <summary>
        /// Clears the grid, because the filters changed, and passes the current filters to the
        /// autocomplete through its context key.
        /// </summary>
        private void SetContextKey()
        {
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            string contextKeyValue;
            // The key always has five comma-separated fields: type, has-sales as "True"/"False",
            // code, state value, distributor value. For example, "New,False,A1,,7" means no state
            // is selected and distributor 7 is chosen.
            contextKeyValue = Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + "," + Convert.ToString(txtCode.Text);
            if ((ddlState.SelectedIndex > 0))
            {
                contextKeyValue = contextKeyValue + "," + Convert.ToString(ddlState.SelectedValue);
            }
            else
            {
                contextKeyValue = contextKeyValue + ",";
            }
            if (cmbDistributor.SelectedIndex > 0)
            {
                contextKeyValue = contextKeyValue + "," + Convert.ToString(cmbDistributor.SelectedValue);
            }
            else
            {
                contextKeyValue = contextKeyValue + ",";
            }

            
            aceCname.ContextKey = contextKeyValue;
        }

        protected void BtnExportToCsv_Click(object sender, EventArgs e)
        {
            // ErrorLocation and ErrorPosition record in session how far the export got.
            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in Exporting to Excel on BtnExportToCsv_Click";
            Session["ErrorPosition"] = "Before calling Export()";
            try
            {
                Response.Clear();
                Session["ErrorPosition"] = "After calling Export()";
                string filename;
                // The CSV name follows the Excel export's pattern but keeps any ':' in the label
                // and uses ".csv".
                filename = Session["UserName"] + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                Response.AddHeader("content-disposition", "attachment;filename=" + filename);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                Session["ErrorPosition"] = "Before calling createTextFile()";
                String tab = "";
                tab = createTextFile((string)Session["CompName"], "Customer Link");
                Session["ErrorPosition"] = "After calling createTextFile()";
                Response.Write(tab);
                // Ends the response after the CSV body; only ODBC exceptions are caught and
                // logged.
                Response.End();
            }
            catch (System.Data.Odbc.OdbcException odbce)
            {
                exp.WriteToLog("btnDisplay_Click()", odbce.ToString());
            }
        }

        /// <summary>
        /// Builds CSV text from the first table of Session["ds"]: a header of quoted column names,
        /// then one quoted, comma-separated line per row, each ending in "\n".
        /// </summary>
        private string createTextFile(string CName, string ReportTitle)
        {
            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in creating Text File";
            Session["ErrorPosition"] = "Before callingStored Proceedure";
            StringBuilder TextFileData = null;
            try
            {
                TextFileData = new StringBuilder();

                DataSet ds = (DataSet)Session["ds"];
                Session["ErrorPosition"] = "After callingStored Proceedure";

                int count = ds.Tables[0].Columns.Count;
                // A row is skipped only while flag is 0. It starts at 1 and the skip branch sets
                // it back to 1, so every row is written.
                int flag = 1;



                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    TextFileData.Append("\"" + ds.Tables[0].Columns[i] + "\"");

                    if (i < ds.Tables[0].Columns.Count - 1)

                        TextFileData.Append(",");
                }

                TextFileData.Append("\n");

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (flag == 0)
                    {
                        Session["ErrorPosition"] = "if condition when flag is 0";
                        flag = 1;
                        continue;
                    }

                    for (int j = 0; j < count; j++)
                    {
                        // DBNull values are written as an empty quoted field, so every line has
                        // the same number of fields.
                        if (!Convert.IsDBNull(dr[j]))
                        {
                            Session["ErrorPosition"] = "Else part : Before Append";
                            TextFileData.Append("\"" + dr[j].ToString() + "\"");
                            Session["ErrorPosition"] = "Else part : Before Append";
                        }
                        else
                        {
                            TextFileData.Append("\"\"");
                        }

                        if (j < count - 1)
                            TextFileData.Append(",");
                    }

                    TextFileData.Append("\n");
                }
            }
            catch (System.Data.Odbc.OdbcException odbce)
            {
                exp.WriteToLog("btnDisplay_Click()", odbce.ToString());
            }
            // A Session["ds"] left unset by a search makes the table access above throw, and that
            // exception is not the ODBC type caught here.
            return TextFileData.ToString();
        }
    }
}
