/*
 * Lets a signed-in user filter parties by state or branch, distributor, new or linked status,
 * sales flag, codes and areas. It runs the prCustomerLink stored procedure, pages the result in a
 * grid, opens a link popup for a row, and exports the result to Excel, text or CSV. Page_Load
 * checks the request URL against CONTROLMASTER and CONTROLACCESSRIGHTS, fills the dropdowns on
 * first load, and on every request enables export buttons from a per-login role XML file. FillGrid
 * caches the result in Session["ds"] and Session["dsCustomerLink"]; the navigators and every
 * export read that cache, so a search must run in the session before paging or exporting.
 * SetContextKey copies the filters into the autocomplete context key and clears the grid.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;  //add COM reference : Microsoft Excel 12.0 Object Libary
using System.Xml;
using System.IO;

namespace pridaTia
{
    /// <summary>
    /// Code-behind for the party link search page; the protected fields below are bound by name to
    /// the controls declared in the page markup.
    /// </summary>
    public class CustomerLink : System.Web.UI.Page
    {
        #region "Controls"
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager1;
        protected Label lblState;
        protected DropDownList ddlState;
        protected Label lblArea;
        protected TextBox txtAreaName;
        protected Button btnGetAreaTree;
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
        protected TextBox txtAreaID;
        protected HtmlForm Form1;
        #endregion

        #region "Declaration"
        /// <summary>
        /// Supplies the user's area id and the distributor list; Page_Load and btReset_Click are
        /// its only callers here.
        /// </summary>
        Linking customerLink = new Linking();
        #endregion

        /// <summary>
        /// Helper used for label captions, single-value setting lookups and dropdown datasets.
        /// </summary>
        GenClass objGen = new GenClass();
        #region "Variable Declaration"
        /// <summary>
        /// Recomputed from Session["UserId"] on every request, before any event handler runs, so
        /// handlers always see the current user's area.
        /// </summary>
        string AreaId = "";
        string strQuery = string.Empty;
        /// <summary>
        /// Scratch dataset that first load and reset reuse for the distributor list.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// A new page instance is built for each request, so each FillGrid call fills an empty
        /// dataset rather than adding rows to an old one.
        /// </summary>
        DataSet dsCustomerLink = new DataSet();
        string strCustomerName;
        string strProcedureQuery = string.Empty;
        #endregion
        /// <summary>
        /// Shared by FillGrid, whose data adapter opens and closes it, and by Export_Click, which
        /// opens and closes it around one settings query.
        /// </summary>
        OdbcConnection odbcconn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

        #region "ApplicationInstance & Profile"
        /// <summary>
        /// Strongly typed view of the request's profile, shadowing the base Page property.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }

        /// <summary>
        /// Strongly typed view of the running application instance, shadowing the base Page
        /// property.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance
        {
            get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Page-level export helper; this page uses it mainly through WriteToLog, and Text_Click
        /// creates its own instance.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// The excel* style fields are empty until fetchExcelCss fills them from session, so
        /// Export_To_Excel calls it before any of them is read.
        /// </summary>
        private string excelHeader;
        private string excelTitle;
        private string excelTD;
        private string excelTotal;
        private string excelMainHeader;
        /// <summary>
        /// Convert.ToBoolean returns false for a missing (null) setting, so an absent key sends
        /// failed loads to DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion
        /// <summary>
        /// Runs when the ucId user control initialises, before this page's own Load handler.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        #region "Page Load"
        /// <summary>
        /// Oldds and PageCount are temporaries that the navigator handlers use to compute
        /// Session["Pages"].
        /// </summary>
        int Oldds;
        int PageCount;
        /// <summary>
        /// Login id from session; besides the access check it names the per-login role XML file
        /// read on every load.
        /// </summary>
        string strLoginId;
        string UserId;
        /// <summary>
        /// Parts of the autocomplete hidden value after splitting on '_'; FillGrid fills and reads
        /// it.
        /// </summary>
        string[] strCustomerID;
        /// <summary>
        /// Connection and commands used only by the URL access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        #region "Page Load"
        /// <summary>
        /// Runs on every request: access check first, then button scripts, then first-load setup,
        /// then role-based export buttons. The access check stays in its own try because any
        /// failure there sends the user back to a login page.
        /// </summary>
        void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string query, routeName;
                // The path is compared with CONTROLMASTER.Url after all '/' are removed, e.g.
                // "/CustomerLink.aspx" becomes "CustomerLink.aspx" and "/app/CustomerLink.aspx"
                // becomes "appCustomerLink.aspx".
                routeName = HttpContext.Current.Request.Url.AbsolutePath;
                // State 0 is ConnectionState.Closed, so the connection is opened only when not
                // already open.
                if (conUrl.State == 0)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has an access-rights entry for the control
                // whose Url matches this page; ODBC binds the two '?' markers by position, so the
                // parameter order below must stay UserId then Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);               
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = routeName.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = routeName.Replace("/", "");
                // Redirects only when the page is registered in CONTROLMASTER but the user has no
                // right to it; pages with no CONTROLMASTER row stay open to everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false does not end the response, and CompleteRequest skips the later
                    // pipeline stages, so this method still runs to its end.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                conUrl.Close();
                exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the check, including a missing session or a database error,
                // sends the user to a login page chosen by the IsOktaLogin setting.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", ex.ToString());
            }

            // Each button disables itself on click to block repeated submissions; because a
            // disabled button is not submitted, the generated postback call is appended so the
            // server still sees which button was clicked.
            btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btSearch, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Text, "").ToString());
            btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btReset, "").ToString());

            strLoginId = (string)Session["LoginId"];
            string ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

            UserId = (string)Session["UserId"];
            // Runs before the IsPostBack test, so AreaId is set for both first loads and
            // postbacks.
            AreaId = customerLink.GetAreaId(ConnectionString, UserId);
            if (!Page.IsPostBack)
            {
                lblErrorMsg.Text = "";

                // Labels are filled once; on postbacks their text comes back from view state and
                // is reused by FillGrid and the exports.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");

                strCustomerName = objGen.getLabelName("PARTY");
                // Substring drops the caption's last two characters, e.g. "Retailer :" gives
                // "Retailer"; a caption shorter than two characters makes Substring throw.
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + strCustomerName.Substring(0, strCustomerName.Length - 2) + " Name";
                rbnType.Items[0].Text = "New " + strCustomerName.Substring(0, strCustomerName.Length - 2);
                rbnType.Items[1].Text = "Linked " + strCustomerName.Substring(0, strCustomerName.Length - 2);
                lblCustomers.Text = strCustomerName;
                // Also strips any ':' left inside the trimmed caption before adding " Code:".
                lblCCode.Text = strCustomerName.Substring(0, strCustomerName.Length - 2).Replace(":", "") + " Code:";
                // Grid columns 3 and 1 carry the party and distributor captions, so reordering the
                // grid columns in the markup requires changing these indices.
                dgCustomerLink.Columns[3].HeaderText = strCustomerName.Substring(0, strCustomerName.Length - 2);
                dgCustomerLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                // Navigators and export buttons stay hidden until a search returns rows.
                navigatorsetting(false);
                ds = customerLink.FillDistributor(ConnectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "Id";
                cmbDistributor.DataBind();
                // The first item's value equals its text, "All " plus the trimmed caption;
                // FillGrid, the export criteria and ddlState_SelectedIndexChanged compare against
                // that same string to mean no distributor filter.
                cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();

                //Areadropdown Start
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                // Reads the area level name configured for the distributor state; ReturnScaler
                // results are compared with "" to detect a missing setting.
                String lvlSeq = objGen.ReturnScaler(ConnectionString, strQuery);
                // With a blank level name the error label is set and ddlState is not filled at
                // all.
                if (lvlSeq == "")
                {
                    lblErrorMsg.Text = "Required settings are blank.";
                    
                }
                else
                {

                    strQuery = "select Name from settings where id='LinkFilter'";
                    String Linksettingname = objGen.ReturnScaler(ConnectionString, strQuery);
                    // A blank LinkFilter setting or "STATE" filters by area level; any other value
                    // filters by branch.
                    if (Linksettingname == "" || Linksettingname == "STATE")
                    {
                        lblState.Text = lvlSeq + " : ";
                        // Column names are built from the level name, e.g. level "State" selects
                        // StateID as ID and State as NAME from AreaLevelMaster.
                        strQuery = "select distinct " + lvlSeq + "ID as ID," + lvlSeq + " as NAME from AreaLevelMaster where " + lvlSeq + "ID is not null order by " + lvlSeq;
                        DataSet stateDataset = objGen.FillCombo(ConnectionString, "State", strQuery);
                        ddlState.DataSource = stateDataset;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        // The prompt item sits at index 0, which is why every reader treats
                        // SelectedIndex > 0 as a real choice.
                        ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + lvlSeq));

                    }
                    else
                    {
                        lblState.Text = "Branch : ";
                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet stateDataset = objGen.FillCombo(ConnectionString, "Branch", strQuery);
                        ddlState.DataSource = stateDataset;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Branch"));

                    }
                }
                //Areadropdown end
                SetContextKey();

                int iRowCount;
                // Convert.ToInt32 turns a missing Session["RowCount"] into 0, which leaves paging
                // off.
                iRowCount = Convert.ToInt32(Session["RowCount"]);
                if (iRowCount > 0)
                {
                    dgCustomerLink.AllowPaging = true;
                    dgCustomerLink.PageSize = iRowCount;
                }
                else
                {
                    dgCustomerLink.AllowPaging = false;
                }
            }


            // The role file is read on every request, not only the first; if it does not exist the
            // load throws here, outside any try block.
            XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlreader);
            xmlreader.Close();
            XmlNode root = doc.DocumentElement;
            // Walks the whole XML tree and adds every node's text value to lbNodes before the
            // switch below reads them.
            AddWithChildren(root, 1);
            // Only ever sets Enabled to true; any other state the buttons have comes from the
            // markup.
            foreach (System.Web.UI.WebControls.ListItem listItem in this.lbNodes.Items)
            {
                switch (listItem.ToString())
                {

                    case "Retailer Link - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Retailer Link - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

        }

        #endregion
        #endregion

        #region "Tree Creation Function"
        ///<summary>
        ///Tree Creation Function
        ///</summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            string tempStr;
            tempStr = xnod.Value;
            if (tempStr != null)
            {
                lbNodes.Items.Add(tempStr);
            }


            // Only element nodes are descended into, so a text node ends its branch of the
            // recursion.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap attrs = xnod.Attributes;
                foreach (XmlNode attr in xnod.Attributes)
                {
                }

                if (xnod.HasChildNodes)
                {
                    XmlNode xnodWorking;
                    // Visits children in document order, so list entries follow the XML's order.
                    for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                    }
                }
            }
        }
        #endregion
        #region Web Form Designer generated code

        /// <summary>
        /// Wires the event handlers before base.OnInit so they exist before the Load event fires.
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
        ///		Required method Page initializer. Do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.cmbDistributor.SelectedIndexChanged += new System.EventHandler(this.cmbDistributor_SelectedIndexChanged);
            this.cmbCustomer.SelectedIndexChanged += new System.EventHandler(this.cmbCustomer_SelectedIndexChanged);
            this.cmbOption.SelectedIndexChanged += new System.EventHandler(this.cmbOption_SelectedIndexChanged);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.dgCustomerLink.ItemCommand += new DataGridCommandEventHandler(this.dgCustomerLink_ItemCommand);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void cmbCustomer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// To set the visibility of the data navigators and export buttons
        /// </summary>
        /// <param name="Value"></param>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            Export.Visible = Value;
            Text.Visible = Value;
            BtnExportToCsv.Visible = Value;
        }
        #endregion
        #region "Function For Fill the Grid"
        /// <summary>
        /// Starts a new search at the first page: the saved page index is reset to 0 before
        /// FillGrid reads it, so an older page number does not carry over.
        /// </summary>
        private void btSearch_Click(object sender, System.EventArgs e)
        {

            Session["CustLinkPgIndex"] = 0;
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            lblErrorMsg.Text = "";
            dgCustomerLink.CurrentPageIndex = 0;
            Export.Visible = true;
            Text.Visible = true;
            BtnExportToCsv.Visible = true;
            // FillGrid binds the grid, so Items.Count reflects rows on the current page only.
            FillGrid();
            if (dgCustomerLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);

            }
            // Re-query button becomes available once any search has run, even when it returned no
            // rows.
            btnSelectedRecord.Visible = true;
        }

        /// <summary>
        /// Function to fill grid on page load and on button Query click for distributor
        /// </summary>
        private void FillGrid()
        {
            string ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            string strLinkQuery = "";
            string LinkfilterColumnname = "";
            string StrState = "";
            int intStatus = 0;
            int intHasTrans = 0;
            int customerlen = 0;
            string StrDistributorID = string.Empty;
            string StrPartyCode = string.Empty;
            string StrCustomerid = string.Empty;
            string StrLog = string.Empty;
            string AreaIdList = string.Empty;
            string StrAreaCode = "";
            // The level column is looked up only when a state or branch is chosen and the filter
            // mode is STATE; in branch mode it stays blank and the branch id is passed alone.
            if (ddlState.SelectedIndex > 0)
            {
                strLinkQuery = "select Name from settings where id='LinkFilter'";
                string Linksettingname = objGen.ReturnScaler(ConnectionString, strLinkQuery);
                if (Linksettingname == "" || Linksettingname == "STATE")
                {
                    strLinkQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    LinkfilterColumnname = objGen.ReturnScaler(ConnectionString, strLinkQuery);

                }

            }
            // The area text box holds the visible name, while txtAreaID holds the comma-separated
            // ids that are actually matched.
            if (!string.IsNullOrEmpty(txtAreaName.Text))
            {
                string AreaString = txtAreaID.Text;
                //split the mutiple idss
                string[] IdList = AreaString.Split(new Char[] { ',' });

                //loop through list and select values
                foreach (string s in IdList)
                {
                    // Builds an OR chain of LIKE tests with quotes doubled, e.g. ids "12,34" give
                    // " AreaParentId LIKE '%12%' OR AreaParentId LIKE '%34%' OR".
                    AreaIdList = AreaIdList + " AreaParentId LIKE '%" + s.Replace("'", "''") + "%' OR";

                }
                // Cutting the last two characters drops the trailing "OR", leaving the chain
                // ending in a space; an empty id list still yields one LIKE '%%' test.
                if (AreaIdList.Length > 0)
                {

                    StrAreaCode = AreaIdList.Substring(0, AreaIdList.Length - 2);
                }
            }

            if (!string.IsNullOrEmpty(LinkfilterColumnname))
            {
                // The procedure gets the id column name, e.g. level "State" becomes "StateId".
                LinkfilterColumnname = LinkfilterColumnname + "Id";
            }
            else
            {
                LinkfilterColumnname ="";
            }

            if (ddlState.SelectedIndex > 0)
            {
                StrState = ddlState.SelectedValue;
            }
            else
            {
                StrState = "";
            }

            StrPartyCode = txtCode.Text;
            // The "All ..." sentinel means no distributor filter and is sent as an empty string.
            if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                StrDistributorID = cmbDistributor.SelectedValue;
            }
            else
            {
                StrDistributorID = "";
            }

            // "Linked" maps to status 0 and "New" to 1; any other selection keeps the default 0.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                intStatus = 0;
            }
            if (Convert.ToString(rbnType.SelectedValue) == "New")
            {
                intStatus = 1;
            }

            if (chkHasSales.Checked == true)
            {
                intHasTrans = 1;
            }
            // Clearing the hidden id when the name box is empty drops an autocomplete choice the
            // user has since erased.
            if (txtCustomerCode.Text.Trim() == "")
            {
                hdfCustomerid.Value = "";
            }

            // Hidden value format is id, optionally followed by "_LOG"; e.g. "123_LOG" gives
            // CustomerId "123", Log "LOG" and CustomerLength 2, while an empty value splits to one
            // empty part, giving length 1.
            strCustomerID = hdfCustomerid.Value.ToString().Split('_');
            if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
            {
                StrCustomerid = strCustomerID[0];
            }
            if (strCustomerID.Length > 1)
            {
                if (strCustomerID[1] == "LOG")
                {
                    StrLog = strCustomerID[1];
                }
            }


            customerlen = strCustomerID.Length;

            OdbcCommand cmdDispbind = new OdbcCommand();

            // ODBC binds '?' markers by position, not by name, so the Parameters.Add calls below
            // must stay in the same order as the markers in this EXEC text.
            strProcedureQuery = "EXEC prCustomerLink @UserId=?,@StateLevelName=?,@AreaId=?,@DistributorId=?,@PartyStatus=?,@HasTransaction=?,@PartyCode=?,@CustomerId=?,@Log=?,@CustomerLength=?,@AreaCode=?";
            cmdDispbind.CommandText = strProcedureQuery;
            cmdDispbind.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = UserId;
            cmdDispbind.Parameters.Add(new OdbcParameter("@StateLevelName", OdbcType.VarChar)).Value = LinkfilterColumnname;
            cmdDispbind.Parameters.Add(new OdbcParameter("@AreaId", OdbcType.VarChar)).Value = StrState;
            cmdDispbind.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar)).Value = StrDistributorID;
            // Integer values are sent as VarChar parameters, so the procedure receives them as
            // text such as "0" or "1".
            cmdDispbind.Parameters.Add(new OdbcParameter("@PartyStatus", OdbcType.VarChar)).Value = intStatus;
            cmdDispbind.Parameters.Add(new OdbcParameter("@HasTransaction", OdbcType.VarChar)).Value = intHasTrans;
            cmdDispbind.Parameters.Add(new OdbcParameter("@PartyCode", OdbcType.VarChar)).Value = StrPartyCode;
            cmdDispbind.Parameters.Add(new OdbcParameter("@CustomerId", OdbcType.VarChar)).Value = StrCustomerid;
            cmdDispbind.Parameters.Add(new OdbcParameter("@Log", OdbcType.VarChar)).Value = StrLog;
            cmdDispbind.Parameters.Add(new OdbcParameter("@CustomerLength", OdbcType.VarChar)).Value = customerlen;
            cmdDispbind.Parameters.Add(new OdbcParameter("@AreaCode", OdbcType.VarChar)).Value = StrAreaCode;
            OdbcDataAdapter mydDataSetDispbind = new OdbcDataAdapter(cmdDispbind);

            // Fill opens the closed connection itself and closes it again afterwards.
            cmdDispbind.Connection = odbcconn;
            // A timeout of 0 lets the procedure run without a time limit.
            mydDataSetDispbind.SelectCommand.CommandTimeout = 0;
            mydDataSetDispbind.Fill(dsCustomerLink);
            // Cached for the Excel, text and CSV exports, which all read Session["ds"] instead of
            // querying again.
            Session["ds"] = dsCustomerLink;
            {
                // Tables[0] assumes the procedure returns at least one result set.
                int TotCount = dsCustomerLink.Tables[0].Rows.Count;
                int CPageIndex = 0;
                if (Session["CustLinkPgIndex"] != null)
                {
                    CPageIndex = int.Parse(Session["CustLinkPgIndex"].ToString());
                }
                // Last valid page index, e.g. 45 rows with PageSize 20 gives (45 - 1) / 20 = 2;
                // with no rows it is 0.
                int lastPage = (TotCount > 0 && dgCustomerLink.PageSize > 0) ? (TotCount - 1) / dgCustomerLink.PageSize : 0;
                // A saved index past the end, e.g. 5 after the result shrank to three pages, is
                // pulled back to the last page so DataBind does not get an out-of-range page.
                if (CPageIndex > lastPage)
                {
                    dgCustomerLink.CurrentPageIndex = lastPage;
                }
                else
                {
                    dgCustomerLink.CurrentPageIndex = CPageIndex;
                }
                // The navigators rebind from this cached table without running the procedure
                // again.
                Session["dsCustomerLink"] = dsCustomerLink.Tables[0];
                dgCustomerLink.DataSource = dsCustomerLink.Tables[0];
                dgCustomerLink.DataBind();
            }
        }
        #endregion

        #region "Getting Areacode file path"
        /// <summary>
        /// Emits a client-side call to getAreaTree, registered through the ScriptManager so it also
        /// runs after a partial (UpdatePanel) postback; only OdbcException is caught here.
        /// </summary>
        protected void btnGetAreaTree_Click(object sender, System.EventArgs e)
        {
            try
            {
                string script = "getAreaTree()";
                System.Web.UI.ScriptManager.RegisterClientScriptBlock(sender as Control, this.GetType(), "alert", script, true);
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("CustomerLink.aspx.cs btnGetAreaTree_Click()", Ex.ToString());
            }
        }
        #endregion

        #region "dgCustomerLink_ItemCommand"
        /// <summary>
        /// Only the "Edit" command is handled; any other command name leaves the page unchanged.
        /// </summary>
        private void dgCustomerLink_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                string strDistributorCode = "";

                // With the "All ..." item selected, its text is what gets passed as DistributorId.
                if (cmbDistributor.SelectedIndex != -1)
                {
                    strDistributorCode = cmbDistributor.SelectedValue;
                }
                // Values come from fixed cell positions (2 to 5) and the Linkbutton1 control in
                // the row, so the grid's column layout must match these indices.
                LinkButton lbCustomerCode = (LinkButton)e.Item.FindControl("Linkbutton1");
                string strCustomerCode = lbCustomerCode.Text;
                string strCustomerName = e.Item.Cells[2].Text;
                string strCustomerId = lbCustomerCode.CommandArgument;
                string strArea = e.Item.Cells[3].Text;
                string strLicenceType = e.Item.Cells[4].Text;
                string strLicenceNo = e.Item.Cells[5].Text;
                // Field values are concatenated into the query string as they are, without URL
                // encoding.
                string strqueryString = "NewLink.aspx?DistributorId=" + strDistributorCode + "&CustomerCode=" + strCustomerCode + "&CustomerName=" + strCustomerName + "&LicenceType=" + strLicenceType + "&LicenceNo=" + strLicenceNo + "&CustomerId=" + strCustomerId + "&Area=" + strArea;

                // The URL is JavaScript-string-encoded so a quote or backslash in a field cannot
                // end the script literal.
                String str = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=830,height=400,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strqueryString) + "';mywin.focus();</script>";

                // Response.Write puts the popup script ahead of the page's normal HTML in the
                // response.
                Response.Write(str);
            }
        }
        #endregion

        #region "btReset_Click"
        /// <summary>
        /// Puts every filter back to its default, clears the grid and hides navigators, exports and
        /// the re-query button.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e)
        {
            string ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            cmbDistributor.SelectedIndex = 0;
            ds = customerLink.FillDistributor(ConnectionString, "CustomerMaster", AreaId, "customerdetails", "customerid", UserId);
            txtCode.Text = "";

            // Setting SelectedValue requires an item whose value is "New" to exist in rbnType.
            rbnType.SelectedValue = "New";
            cmbOption.SelectedIndex = 0;
            ddlState.SelectedIndex = 0;
            cmbOption.Enabled = true;
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            txtCustomerCode.Text = "";
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
            chkHasSales.Checked = false;
            lblErrorMsg.Text = "";
            txtAreaID.Text = string.Empty; txtAreaName.Text = string.Empty;
        }
        #endregion

        #region "Datagrid navigator commands"
        /// <summary>
        /// CommandArgument carries the target page index as an int; it is saved so a later re-query
        /// returns to the same page.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
            Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;

            // Rebinds from the cached Session["dsCustomerLink"] table, so paging does not run the
            // procedure again.
            BindGrid();

            // Session["Pages"] is page count times rows on the current page, e.g. 3 pages with 20
            // rows shown gives 60; on a short last page the product is smaller.
            Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
            Session["OldDataSet"] = dgCustomerLink.Items.Count;
            PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
        }

        /// <summary>
        /// On click event for datagrid pagination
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
        /// On click event for datagrid pagination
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
        #endregion

        #region "btnSelectedRecord_Click"
        /// <summary>
        /// Runs the procedure again with the current filters at the saved page index; FillGrid
        /// clamps the index if the new result has fewer pages.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            // Convert.ToInt32 turns a missing saved index into page 0.
            dgCustomerLink.CurrentPageIndex = Convert.ToInt32(Session["CustLinkPgIndex"]);
            FillGrid();
            if (dgCustomerLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);

            }
        }
        #endregion

        #region "cmbOption_SelectedIndexChange"
        /// <summary>
        /// A changed option sends the next re-query back to the first page.
        /// </summary>
        private void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Session["CustLinkPgIndex"] = 0;
        }
        #endregion
        #region "Export To Excel"
        /// <summary>
        /// The USEEXCELOBJECT setting selects between a real workbook built through Excel
        /// automation and an HTML table saved with an .xls extension; both read Session["ds"] and
        /// open the file in a popup.
        /// </summary>
        protected void Export_Click(object sender, EventArgs e)
        {
            string attachment = string.Empty;
            string filePath = string.Empty;
            string extension = string.Empty;
            bool isExcelObject = false;
            string ReportTitle = "Customer Link";
            string CreateAudience = "";
            try
            {
                isExcelObject = false;
                odbcconn.Open();
                OdbcCommand cmdExcelobject = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'USEEXCELOBJECT'", odbcconn);
                object resultIsExcelObject = cmdExcelobject.ExecuteScalar();
                // A missing, null or empty setting keeps the HTML path; a value other than "True"
                // or "False" makes Convert.ToBoolean throw a FormatException, which the
                // OdbcException handler does not catch.
                if (resultIsExcelObject != null && resultIsExcelObject != DBNull.Value)
                {
                    string settingValue = (resultIsExcelObject).ToString();
                    if (!string.IsNullOrEmpty(settingValue))
                    {
                        isExcelObject = Convert.ToBoolean(settingValue);
                    }
                }
                odbcconn.Close();
                CreateAudience = string.Empty;
                string excelFileName = string.Empty;
                string value = null;

                if (isExcelObject)
                {
                    // The workbook extension comes from the FileExtension setting, so the saved
                    // format must match what Excel writes under that name.
                    extension = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                    // File name is user name, trimmed party caption without ':', "Link" and a
                    // timestamp down to seconds; the DateTime round trip through ToString drops
                    // fractions of a second.
                    excelFileName = Convert.ToString((string)Session["UserName"]) + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2).Replace(":", "") + "Link" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;
                    String retailerLink = Server.MapPath("~/ManualExcelsheet");
                    String fileName = excelFileName;
                    filePath = Path.Combine(retailerLink, fileName);
                    // Builds the criteria line printed in the export header from the chosen state,
                    // distributor, search type, party name, code and sales flag.
                    if (ddlState.SelectedIndex > 0)
                    {
                        CreateAudience = lblState.Text + " " + ddlState.SelectedItem.Text + " ";
                    }
                    if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                    {
                        CreateAudience = CreateAudience + lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
                    }
                    CreateAudience = CreateAudience + " Search For :" + rbnType.SelectedItem.Text + ", ";
                    if (txtCustomerCode.Text.Trim() != string.Empty)
                    {
                        CreateAudience = CreateAudience + lblCustomers.Text + " " + txtCustomerCode.Text.Trim() + ", ";
                    }
                    if (txtCode.Text.Trim() != string.Empty)
                    {
                        CreateAudience = CreateAudience + lblCCode.Text + " " + txtCode.Text.Trim() + ", ";
                    }
                    if (chkHasSales.Checked == true)
                    {
                        CreateAudience += " Has Sales" + " : " + "True";
                    }
                    else
                    {
                        CreateAudience += " Has Sales" + " : " + "False";
                    }

                    // An existing file of the same name is removed first so the workbook save does
                    // not meet an old file.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    // Relative URL of the saved workbook, opened by the popup script below.
                    attachment = "ManualExcelsheet/" + fileName;
                    GenerateExcelUsingExcelObject((DataSet)Session["ds"], filePath, (String)Session["CompName"], ReportTitle, "", "", CreateAudience, true, true, string.Empty);
                    String js = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(attachment) + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // The startup script is registered once per response under the key
                    // "clientScript".
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", js);
                    }
                }
                else
                {
                    // The HTML path always uses ".xls" and saves into the page's own folder.
                    excelFileName = Convert.ToString((string)Session["UserName"]) + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2).Replace(":", "") + "Link" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    filePath = Server.MapPath(excelFileName);
                    if (ddlState.SelectedIndex > 0)
                    {
                        CreateAudience = lblState.Text + " " + ddlState.SelectedItem.Text + " ";
                    }
                    if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                    {
                        CreateAudience = CreateAudience + lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
                    }
                    CreateAudience = CreateAudience + " Search For :" + rbnType.SelectedItem.Text + ", ";
                    if (txtCustomerCode.Text.Trim() != string.Empty)
                    {
                        CreateAudience = CreateAudience + lblCustomers.Text + " " + txtCustomerCode.Text.Trim() + ", ";
                    }
                    if (txtCode.Text.Trim() != string.Empty)
                    {
                        CreateAudience = CreateAudience + lblCCode.Text + " " + txtCode.Text.Trim() + ", ";
                    }
                    if (chkHasSales.Checked == true)
                    {
                        CreateAudience += " Has Sales" + " : " + "True";
                    }
                    else
                    {
                        CreateAudience += " Has Sales" + " : " + "False";
                    }
                    // The file is deleted first because AppendText would otherwise add this export
                    // after an older one.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    StringWriter stringobject = new StringWriter();
                    // Export_To_Excel clears the company name it is given, so the header starts
                    // with the report title.
                    value = this.Export_To_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], ReportTitle, "", "", CreateAudience, (DataSet)Session["ds"], true, true);
                    StreamWriter audienceDetailSw = System.IO.File.AppendText(filePath);
                    audienceDetailSw.WriteLine(value);
                    audienceDetailSw.Close();
                    String js = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(excelFileName) + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", js);
                    }
                }
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("btnExportExcel_Click()", Ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Prefixes a single quote to any table cell whose whole content is 15 or more digits, e.g.
        /// "&lt;td&gt;123456789012345&lt;/td&gt;" becomes "&lt;td&gt;'123456789012345&lt;/td&gt;",
        /// while 14 digits are left alone.
        /// </summary>
        public string PrependSingleQuoteToNumbers(string html)
        {
            string regex = @"(?<=<td.*?>)(\d{15,})(?=</td>)";

            // Matching stops with a RegexMatchTimeoutException after two seconds instead of
            // running on indefinitely.
            TimeSpan myTimeSpan = TimeSpan.FromSeconds(2.0);
            System.Text.RegularExpressions.Regex expression = new System.Text.RegularExpressions.Regex(regex, System.Text.RegularExpressions.RegexOptions.None, myTimeSpan);

            string result = expression.Replace(html, "'$1");

            return result;
        }
        #region "GenerateExcelUsingExcelObject"
        /// <summary>
        /// Builds the workbook through Excel automation: six merged header lines in rows 1 to 6,
        /// column names in row 7, data from row 8, all cells formatted as text, then saved to
        /// strFilePath and Excel shut down in finally. Values are collected into object arrays so
        /// each block is written to the sheet in one assignment.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            double checkNoValue;
            int columnNumber = 0;
            int rowNumber = 0;
            int row = 0;
            int rowCount = 0;
            bool checkValue = false;
            string strCheckValue = string.Empty;

            DataTable dtExportData = ds.Tables[0];
            Excel.Application excel = null;
            Excel.Workbook workbook = null;
            Excel.Worksheet worksheet = null;
            object misValue = System.Reflection.Missing.Value;
            excel = new Excel.ApplicationClass();
            // New workbooks get a single sheet, which is the one filled below.
            excel.SheetsInNewWorkbook = 1;// this settings open only one sheet in new workbook 
            workbook = excel.Workbooks.Add(misValue);
            worksheet = (Excel.Worksheet)workbook.Worksheets.get_Item(1);
            try
            {
                // Six header lines: company, title, generation time, then Control, WC and
                // Criteria, one per row.
                string[] arrRows = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
                string[,] arrRowsData = new string[arrRows.Length + 1, 1];
                // Sized one row larger than the data so it matches the target range of rows 8 to
                // Rows+8, which is Rows+1 rows tall; the extra row stays empty.
                object[,] arrExportData = new object[dtExportData.Rows.Count + 1, dtExportData.Columns.Count];
                string[,] arrExportHeader = new string[1, dtExportData.Columns.Count];
                int rowData = 0;
                int colData = 0;
                for (int i = 0; i < arrRows.Length; i++)
                {
                    var Data = arrRows[i];
                    arrRowsData[rowData, colData] = Data;
                    rowData++;
                    // Each header line is merged across as many columns as the data has, so the
                    // text spans the data width.
                    worksheet.get_Range("A" + rowData, worksheet.get_Range(worksheet.Cells[rowData, 1], worksheet.Cells[rowData, dtExportData.Columns.Count])).Merge(true);
                    worksheet.get_Range("A" + rowData, worksheet.get_Range(worksheet.Cells[rowData, 1], worksheet.Cells[rowData, dtExportData.Columns.Count])).Value2 = Data;
                }
                worksheet.get_Range("A1", worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[6, dtExportData.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);
                DateTime filterDate;
                string result = string.Empty;

                if (dtExportData.Rows.Count > 0)
                {
                    foreach (DataRow rw in dtExportData.Rows)
                    {
                        columnNumber = 0;
                        rowNumber = 0;
                        rowCount = rowCount + 1;
                        foreach (DataColumn cl in dtExportData.Columns)
                        {
                            result = string.Empty;
                            // Column names are captured only while reading the first data row, so
                            // with no rows the header array stays empty.
                            if (rowCount == 1)
                            {
                                arrExportHeader[0, columnNumber] = dtExportData.Columns[(columnNumber)].ColumnName;
                                columnNumber++;
                            }
                            if (!string.IsNullOrEmpty(rw[cl].ToString()))
                            {
                                strCheckValue = rw[cl].ToString();
                            }
                            else
                            {
                                strCheckValue = string.Empty;
                            }
                            // Numeric strings made only of digits and '.' that contain a '.' are
                            // rounded to three places, e.g. "12.34567" becomes 12.346; others such
                            // as "-5" are stored as double.
                            if (!string.IsNullOrEmpty(strCheckValue) && Double.TryParse(strCheckValue, out checkNoValue))
                            {
                                checkValue = strCheckValue.ToCharArray().All(ch => Char.IsDigit(ch) || (ch == '.'));
                                if (checkValue == true && strCheckValue.Contains("."))
                                {
                                    arrExportData[row, rowNumber] = Math.Round(Convert.ToDecimal(strCheckValue), 3);
                                }
                                else
                                {
                                    arrExportData[row, rowNumber] = Convert.ToDouble(strCheckValue);
                                }
                                // Numbers longer than 13 characters are kept as text with leading
                                // zeros removed, e.g. "0012345678901234" becomes "12345678901234",
                                // since a double would lose digits.
                                if (strCheckValue.Length > 13)
                                {
                                    arrExportData[row, rowNumber] = (strCheckValue.TrimStart('0'));
                                }
                            }
                            else if (!string.IsNullOrEmpty(strCheckValue) && DateTime.TryParse(strCheckValue, out filterDate))
                            {
                                result = filterDate.ToString("dd-MMM-yyyy HH:mm:ss");

                                arrExportData[row, rowNumber] = result.ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strCheckValue) && DateTime.TryParse(strCheckValue, out filterDate) && string.IsNullOrEmpty(strDateFormatType))
                            {
                                result = filterDate.ToString("dd-MMM-yyyy HH:mm:ss");

                                arrExportData[row, rowNumber] = result.ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strCheckValue) && DateTime.TryParse(strCheckValue, out filterDate) && !string.IsNullOrEmpty(strDateFormatType))
                            {
                                result = filterDate.ToString(strDateFormatType);

                                arrExportData[row, rowNumber] = result.ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strCheckValue))
                            {
                                arrExportData[row, rowNumber] = strCheckValue.ToString().Trim();
                            }
                            else
                            {
                                arrExportData[row, rowNumber] = "";
                            }
                            rowNumber++;
                        }
                        row++;
                    }
                }
                // Column names go into row 7 in bold with a light cyan fill, directly above the
                // data block.
                if (isColumnHeader)
                {
                    worksheet.get_Range(worksheet.Cells[7, 1], worksheet.Cells[7, dtExportData.Columns.Count]).Value2 = arrExportHeader;
                    worksheet.get_Range(worksheet.Cells[7, 1], worksheet.Cells[7, dtExportData.Columns.Count]).Font.Bold = true;
                    worksheet.get_Range(worksheet.Cells[7, 1], worksheet.Cells[7, dtExportData.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
                }
                // Applying the text format "@" before the values are written keeps long digit
                // strings and formatted dates as entered.
                worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[dtExportData.Rows.Count + 8, dtExportData.Columns.Count]).NumberFormat = "@";
                worksheet.get_Range(worksheet.Cells[8, 1], worksheet.Cells[dtExportData.Rows.Count + 8, dtExportData.Columns.Count]).Value2 = arrExportData;
                // Column widths are fitted to the data block after it is written.
                worksheet.get_Range(worksheet.Cells[8, 1], worksheet.Cells[dtExportData.Rows.Count + 8, dtExportData.Columns.Count]).EntireColumn.AutoFit();
                exp.WriteToLog("", "Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Excel downloaded failed", ex.ToString());
                exp.WriteToLog("CustomerLink.aspx.cs : GenerateExcelUsingExcelObject()", "Error at row number=" + row + " and column Number=" + columnNumber + " and value =" + strCheckValue);

            }
            finally
            {
                // Closing with true saves to strFilePath even when an exception was caught above,
                // so a partial sheet can still be written.
                workbook.Close(true, strFilePath, Type.Missing);
                excel.Workbooks.Close();
                excel.Quit();
                // Excel, workbook and worksheet COM references are each released so the Excel
                // process can exit.
                releaseObject(excel);
                releaseObject(workbook);
                releaseObject(worksheet);
            }

        }

        /// <summary>
        /// Releases one COM reference and logs a failure instead of throwing; GC.Collect runs after
        /// every call to finalise any remaining runtime wrappers.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {

                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Excel object not released", ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion
        #region "Export_To_Excel"
        /// <summary>
        /// Builds the HTML-table text for the .xls export: a title row, generation time, Control,
        /// WC and Criteria rows, then one bordered table per dataset table, walked from the last
        /// table to the first. Which cells are written depends on isColumnHeader and isSrno; this
        /// page passes true for both.
        /// </summary>
        public string Export_To_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            fetchExcelCss();
            string GeneratedOn = "";
            StringBuilder str = null;
            // The company name argument is discarded, so it never reaches the output.
            CName = "";
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                // A timestamp left in Session["GeneratedOnDateTime"] is used once; finally clears
                // it, so later exports fall back to the current time.
                if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                {
                    GeneratedOn = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
                }
                else
                {
                    DateTime currentdatetime = System.DateTime.Now;
                    GeneratedOn = currentdatetime.ToString("dd-MMM-yyyy HH:mm:ss");
                }
                StringWriter sw = new StringWriter();
                //Here we are creating a text file of excel in memory rather creating in hard disk.
                str = new StringBuilder();
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                str.Append("<table>");
                str.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + this.excelMainHeader.ToString() + ">" + ReportTitle);
                int noOfTables = oDS.Tables.Count;
                // Tables are walked from the last one to the first, so a multi-table dataset is
                // written in reverse order.
                for (int k = noOfTables - 1; k > -1; k--)
                {
                    int cols = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader)
                    {
                        str.Append("</TD></tr>");
                        str.Append("<tr><TD colspan=" + cols + " style=" + this.excelMainHeader.ToString() + "> Generated On " + GeneratedOn);
                        str.Append("</TD></tr>");
                        str.Append("<tr><TD colspan=" + cols + " style=" + this.excelTitle.ToString() + ">" + "" + Control);
                        str.Append("</TD></tr>");
                        str.Append("<tr><TD colspan=" + cols + " style=" + this.excelTitle.ToString() + ">" + "" + WC);
                        str.Append("</TD></tr>");
                        str.Append("<tr><TD colspan=" + cols + " style=" + this.excelTitle.ToString() + ">" + "" + Criteria);
                        str.Append("</TD></tr></table>");
                        str.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        str.Append("<tr style=" + this.excelHeader.ToString() + ">");
                        // Column headers are written only when both isSrno and isColumnHeader are
                        // true.
                        for (int i = 0; i <= oDS.Tables[k].Columns.Count - 1; i++)
                        {
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    str.Append("<td style=\"align=right;\"> " + oDS.Tables[k].Columns[i].ColumnName.ToString() + " </td>");
                                }
                            }
                        }

                        str.Append("</tr>");
                    }

                    for (int j = 0; j <= oDS.Tables[k].Rows.Count - 1; j++)
                    {
                        bool sumCheck = false;
                        string result1 = string.Empty;
                        str.Append("<tr style=" + this.excelTD.ToString() + ">");
                        for (int a = 0; a <= oDS.Tables[k].Columns.Count - 1; a++)
                        {
                            bool IsNumericValue = false;
                            bool IsDateValue = false;
                            // sumCheck turns true after a "GRANDTOTAL" or "AVAILABILITY" cell in
                            // the non-header modes and stops the rest of that row from being
                            // written.
                            if (!sumCheck)
                            {
                                //Add Type Check
                                IsNumericValue = IsNumeric(oDS.Tables[k].Rows[j][a].ToString());
                                string DataValue = oDS.Tables[k].Rows[j][a].ToString();
                                // Despite its name, ColumnName holds the row's second cell value,
                                // so each row needs at least two columns; a value of "TOTAL" or
                                // "GRANDTOTAL" there styles the whole row as a total.
                                string ColumnName = oDS.Tables[k].Rows[j][1].ToString();
                                // Only non-numeric values are tried as dates, so a number such as
                                // "2024" stays a number.
                                if (!string.IsNullOrEmpty(oDS.Tables[k].Rows[j][a].ToString()) && IsNumericValue == false)
                                {
                                    DateTime value;
                                    if (DateTime.TryParse(oDS.Tables[k].Rows[j][a].ToString(), out value))
                                    {
                                        result1 = value.ToString("dd-MMM-yyyy HH:mm:ss");
                                        IsDateValue = true;
                                    }
                                }
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (ColumnName == "TOTAL" || ColumnName == "GRANDTOTAL")
                                        {
                                            if (IsNumericValue) {
                                                str.Append("<td><font color='white'><b>" + oDS.Tables[k].Rows[j][a].ToString() + "</b></font></td>");
                                             }
                                            else
                                            {
                                                str.Append("<td align=left><font color='white'><b>" + oDS.Tables[k].Rows[j][a].ToString() + "</b></font></td>");
                                            }
                                        }
                                        else if (IsNumericValue)
                                        {
                                            // Numbers longer than 14 characters are emitted with a
                                            // text number format and leading zeros removed, e.g.
                                            // "000123456789012345" is written as 123456789012345
                                            // text.
                                            if (DataValue.Length > 14)
                                            {
                                            str.Append("<td style=\"mso-number-format:'\\@';\" >" + oDS.Tables[k].Rows[j][a].ToString().TrimStart('0') + "</td>");
                                            }
                                            else {
                                                str.Append("<td>" + oDS.Tables[k].Rows[j][a].ToString() + "</td>");
                                            }
                                        }
                                        else if (IsDateValue)
                                        {
                                            str.Append("<td align=left>" + result1 + "</td>");
                                        }
                                        else
                                        {
                                            str.Append("<td align=left>" + oDS.Tables[k].Rows[j][a].ToString() + "</td>");
                                        }
                                    }
                                }
                                // With isSrno set but no column header, cells are written plainly
                                // and the GRANDTOTAL column is skipped.
                                if (isSrno && !isColumnHeader && oDS.Tables[k].Columns[a].ColumnName != "GRANDTOTAL")
                                {
                                    string StrDataValue = oDS.Tables[k].Rows[j][a].ToString();
                                    if (StrDataValue == "GRANDTOTAL" || StrDataValue == "AVAILABILITY")
                                    {
                                        sumCheck = true;
                                    }
                                    else
                                    {
                                            str.Append("<td>" + oDS.Tables[k].Rows[j][a].ToString() + "</td>");
                                    }
                                }
                                // Without isSrno, the SL column is left out, and without column
                                // headers the GRANDTOTAL column is left out as well.
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[k].Columns[a].ColumnName != "SL")
                                    {
                                            str.Append("<td>" + oDS.Tables[k].Rows[j][a].ToString() + "</td>");
                                    }

                                }
                                if (!isSrno && !isColumnHeader && oDS.Tables[k].Columns[a].ColumnName != "SL" && oDS.Tables[k].Columns[a].ColumnName != "GRANDTOTAL")
                                {
                                    string StrDataValue = oDS.Tables[k].Rows[j][a].ToString();
                                    if (StrDataValue == "GRANDTOTAL" || StrDataValue == "AVAILABILITY")
                                    {
                                        sumCheck = true;
                                    }
                                    else
                                    {
                                            str.Append("<td>" + oDS.Tables[k].Rows[j][a].ToString() + "</td>");

                                    }

                                }
                            }
                        }
                        str.Append("</tr>");
                    }
                }
                str.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
            catch (OdbcException) { }
            finally
            {
                // Runs even on error so a stored generation time is used by at most one export.
                HttpContext.Current.Session["GeneratedOnDateTime"] = null;
            }

            return str.ToString();
        }

        /// <summary>
        /// output css to excel
        /// </summary>
        private void fetchExcelCss()
        {
            this.excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
            this.excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
            this.excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
            this.excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
            this.excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        }

        /// <summary>
        /// Integer parse first, then double, both culture-sensitive; "1,234" counts as numeric
        /// where the group separator is a comma, and "abc" does not.
        /// </summary>
        private Boolean IsNumeric(string NDays)
        {
            bool isNum;
            int retNum;
            isNum = Int32.TryParse(NDays.ToString(), out retNum);
            if (!isNum)
            {
                double retNumericValue;
                isNum = Double.TryParse(NDays.ToString(), out retNumericValue);
            }
            return isNum;
        }
        #endregion

        #region "SaveAsExcel"
        /// <summary>
        /// Opens the file at strFilePath and saves it over itself in the xlWorkbookNormal format,
        /// with alerts off so the overwrite raises no prompt; every error is logged and swallowed.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Application oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                oXL.SheetsInNewWorkbook = 1;
                Microsoft.Office.Interop.Excel.Workbook oWB =
                oXL.Workbooks.Open(strFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                oXL.DisplayAlerts = false;
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");

                oWB.SaveAs(strFilePath, //Save file path
                Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal,// Format
                 Missing.Value,
                 Missing.Value,
                false,
                 false,
                Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                Microsoft.Office.Interop.Excel.XlSaveConflictResolution.xlLocalSessionChanges,
                 Missing.Value,
                 Missing.Value,
                Missing.Value,
                 Missing.Value);

                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
                oXL.DisplayAlerts = true;
                oWB.Close(true, strFilePath, Missing.Value);
                oXL.Workbooks.Close();
                oXL.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWB);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oXL);
                oXL = null;
            }
            catch (Exception e)
            {
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.StackTrace.ToString());
                exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.Message.ToString());
            }
        }
        #endregion

        #region Export To Text
        /// <summary>
        /// Streams the text export as a download: the response is cleared, the attachment headers
        /// are set, the text built from Session["ds"] is written, and Response.End finishes the
        /// request.
        /// </summary>
        protected void Text_Click(object sender, System.EventArgs e)
        {
            string strFileName = "CustomerLink.txt";
            string ReportTitle = "Customer Link";
            string FileType = "text";
            Export exp = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + FileType;
            string Text = "";
            Text = exp.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"], ReportTitle, "", "", "", (DataSet)Session["ds"], true, true);
            Response.Write(Text);
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
        }
        #endregion

        /// <summary>
        /// A new distributor changes the autocomplete filter and clears the grid.
        /// </summary>
        protected void cmbDistributor_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetContextKey();
        }

        /// <summary>
        /// Index 1 is the linked option; the sales checkbox is cleared and disabled for it, and
        /// enabled again for any other choice.
        /// </summary>
        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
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
        #region "BindGrid"
        /// <summary>
        /// Rebinds the table cached by the last FillGrid; no database call is made.
        /// </summary>
        private void BindGrid()
        {
            DataTable dtSelectedIndex = new DataTable();
            dtSelectedIndex = (DataTable)Session["dsCustomerLink"];
            dgCustomerLink.DataSource = dtSelectedIndex;
            dgCustomerLink.DataBind();
        }

        /// <summary>
        /// A changed sales flag changes the autocomplete filter and clears the grid.
        /// </summary>
        protected void chkHasSales_CheckedChanged(object sender, EventArgs e)
        {
            SetContextKey();
        }
        /// <summary>
        /// Rebuilds the distributor list for the chosen state or branch, limited to areas mapped to
        /// the user, with inactive distributors marked " (Closed)", then restores the "All ..."
        /// item and refreshes the autocomplete filter.
        /// </summary>
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            string query = string.Empty;
            query = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
            OdbcCommand cmdDist = new OdbcCommand();
            cmdDist.CommandText = query;
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                String LinkState = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                if (LinkState == "" || LinkState == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    String lvlSeq = objGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                    // With a blank level name in STATE mode no WHERE clause is added, so the list
                    // is not filtered at all.
                    if (lvlSeq != "")
                    {
                        cmdDist.CommandText = query;
                        // The markers are bound by position: the state id first, then UserId,
                        // matching the order of the Parameters.Add calls below.
                        cmdDist.CommandText += " where pdistributor." + lvlSeq + "ID = ?  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                        cmdDist.Parameters.Add(new OdbcParameter("AreaValue", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                        cmdDist.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                    }
                }
                else
                {
                    // Branch mode filters on BranchID with the same user-area restriction.
                    cmdDist.CommandText = cmdDist.CommandText + " where pdistributor.BranchID = ? and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    cmdDist.Parameters.Add(new OdbcParameter("BranchID", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                    cmdDist.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                }
            }
            else
            {
                // With no state or branch chosen, only the user-area restriction applies.
                cmdDist.CommandText = cmdDist.CommandText + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
                cmdDist.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
            }
            cmdDist.CommandText = cmdDist.CommandText + " order by distributor";
            DataSet cust = ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Distributor", cmdDist);
            cmbDistributor.DataSource = cust;
            cmbDistributor.DataTextField = "distributor";
            cmbDistributor.DataValueField = "distributorId";
            cmbDistributor.DataBind();
            cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            SetContextKey();
        }

        #endregion

        /// <summary>
        /// Clears the grid, then packs type, sales flag, code, state and distributor into one
        /// comma-separated context key, always five fields with empty slots for unset filters, e.g.
        /// "New,False,,12,".
        /// </summary>
        private void SetContextKey()
        {
            dgCustomerLink.DataSource = null;
            dgCustomerLink.DataBind();
            string contextKeyString = Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + "," + Convert.ToString(txtCode.Text);
            if (ddlState.SelectedIndex > 0)
            {
                contextKeyString = contextKeyString + "," + Convert.ToString(ddlState.SelectedValue);
            }
            else { contextKeyString += ","; }
            if (cmbDistributor.SelectedIndex > 0)
            {
                contextKeyString = contextKeyString + "," + Convert.ToString(cmbDistributor.SelectedValue);
            }
            else { contextKeyString += ","; }
            aceCname.ContextKey = contextKeyString;
        }

        #region "BtnExportToCsv_Click"
        /// <summary>
        /// Streams the CSV built from Session["ds"] as an attachment named after the user, the
        /// party caption and a timestamp; only OdbcException is caught.
        /// </summary>
        protected void BtnExportToCsv_Click(object sender, EventArgs e)
        {

            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in Exporting to Excel on BtnExportToCsv_Click";
            Session["ErrorPosition"] = "Before calling Export()";
            try
            {
                Response.Clear();
                Session["ErrorPosition"] = "After calling Export()";
                // Unlike the Excel names, any ':' left in the trimmed caption is kept in this file
                // name.
                string excelTotal = Convert.ToString((string)Session["UserName"]) + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2) + "Link" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                Response.AddHeader("content-disposition", "attachment;filename=" + excelTotal);
                Response.Charset = "";
                Response.ContentType = "application/vnd.text";
                Session["ErrorPosition"] = "Before calling createTextFile()";
                string csvText = "";
                csvText = createTextFile((string)Session["CompName"], "Customer Link");
                Session["ErrorPosition"] = "After calling createTextFile()";
                Response.Write(csvText);
                Response.End();
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("btnDisplay_Click()", Ex.ToString());
            }
        }
        #endregion

        #region "ColumnCount"
        /// <summary>
        /// Writes a header line of quoted column names, then one line of quoted values per row with
        /// DBNull as "", each line ending in "\n"; e.g. columns Code and Name with row (5, null)
        /// give "Code","Name" then "5","". It needs Session["ds"] from an earlier search.
        /// </summary>
        private string createTextFile(string CName, string ReportTitle)
        {
            Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :Error in creating Text File";
            Session["ErrorPosition"] = "Before callingStored Proceedure";
            StringBuilder str = null;
         
            try
            {

                str = new StringBuilder();
                DataSet ds = (DataSet)Session["ds"];
                Session["ErrorPosition"] = "After callingStored Proceedure";
                int ColumnCount = ds.Tables[0].Columns.Count;
                // Starts at 1 and is never set to 0, so every row is written.
                int flag = 1;      

                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    str.Append("\"" + ds.Tables[0].Columns[i] + "\"");
    
                    if (i < ds.Tables[0].Columns.Count - 1)
                    {
                        str.Append(",");
                    }
                }
                str.Append("\n");

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (flag == 0)
                    {
                        Session["ErrorPosition"] = "if condition when flag is 0";
                        flag = 1;
                    }
                    else
                    {
                        string dataValue;
                        for (int i = 0; i < ColumnCount; i++)
                        {
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                Session["ErrorPosition"] = "Else part : Before Append";
                                str.Append("\"" + dr[i].ToString() + "\"");
                                dataValue = dr[i].ToString();


                                Session["ErrorPosition"] = "Else part : Before Append";
                            }
                            else
                            {
                                str.Append("\"\"");
                            }
                            if (i < ColumnCount - 1)
                            {
                                str.Append(",");
                            }
                        }
                        str.Append("\n");
                    }
                }

            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("btnDisplay_Click()", Ex.ToString());
            }
            return str.ToString();
        }
        #endregion

        #region "ReturnScaler"
        /// <summary>
        /// Runs the given command on its own connection and returns the first column of the first
        /// row as text, or "" for no row, DBNull or an ODBC error; the connection is closed in
        /// finally.
        /// </summary>
        public string ReturnScaler(string connectionString, OdbcCommand cmd)
        {
            string result = "";
            OdbcConnection OdbcConnection = new OdbcConnection(connectionString);
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                OdbcConnection.Open();
                cmd.Connection = OdbcConnection;
                cmd.CommandTimeout = 0;
                object obj = cmd.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    result = obj.ToString();
                }

            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("GenClass Class, ReturnScaler Function", oe.ToString());
            }
            finally
            {
                if (OdbcConnection.State == ConnectionState.Open)
                {
                    OdbcConnection.Close();
                }
            }
            return result;
        }
        #endregion

        #region "ExecuteSQL"
        /// <summary>
        /// Fills a new DataSet from the given command on its own connection, into the named table
        /// or the default table when the name is empty. On an ODBC error it logs and returns the
        /// dataset as filled so far, possibly with no tables.
        /// </summary>
        public DataSet ExecuteSQL(string ConnectionString, string tableName, OdbcCommand cmd)
        {
            DataSet ds = new DataSet();
            OdbcConnection OdbcConnection = new OdbcConnection(ConnectionString);

            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillDropDown Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                OdbcConnection.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                OdbcDataAdapter dadp = new OdbcDataAdapter(cmd);
                // The adapter's SelectCommand is the caller's command; its connection is set on
                // the next line, before Fill runs.
                dadp.SelectCommand = cmd;
                cmd.Connection = OdbcConnection;
                cmd.CommandTimeout = 0;
                if (tableName == "")
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                    dadp.Fill(ds);
                }
                else
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                    dadp.Fill(ds, tableName);
                }

                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
                OdbcConnection.Close();
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("GenClass Class, ExecuteSQL Function", oe.ToString());
            }
            finally
            {
                if (OdbcConnection.State == ConnectionState.Open)
                {
                    OdbcConnection.Close();
                }
            }
            return ds;
        }
        #endregion

    }
}
