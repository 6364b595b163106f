/*
 * Manages the rows of the distributordivisionsalesman table, each linking a distributor, a
 * division and a user, plus two mailer bit flags, from a page that runs in a child window of
 * another page. Page_Load checks the user's access to the page URL, fills per-request fields from
 * the query string or from Session, and on first load binds the distributor, division and salesman
 * lists. The add handler either inserts or updates rows straight away, or, when editing an
 * existing distributor, writes a browser confirm script whose hidden form posts txtVal back to
 * this page. Page_Load then calls Update or close with values stashed in Session. Delete, update,
 * close and cancel all finish by writing scripts that act on the opener window or close this one.
 */
namespace pridaTia
{
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;
using System.Collections.Generic;
using System.Web.Profile;

    /// <summary>
    /// Code-behind page that, besides the designer control fields, keeps its working state in
    /// per-request fields and Session keys. A new instance handles each request, so any field a
    /// click handler reads must have been filled again by Page_Load, which runs before the control
    /// events of the same postback.
    /// </summary>
    public class AddDistDivisionSalesman : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected UserControl_RedirectToLogin ucId;
        
        protected global::System.Web.UI.WebControls.Label lblDisplay;
        
        protected global::System.Web.UI.WebControls.RadioButton rbtnSalesman;
        
        protected global::System.Web.UI.WebControls.RadioButton rbtnDivision;
        
        protected global::System.Web.UI.WebControls.Label lblDistributor;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        
        protected global::System.Web.UI.WebControls.Label lblSalesman;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlSalesman;
        
        protected global::System.Web.UI.WebControls.Label lblAutoDumpMailer;
        
        protected global::System.Web.UI.WebControls.CheckBox chkAutoDumpMailer;
        
        protected global::System.Web.UI.WebControls.Label lblAutoNewPartyMailer;
        
        protected global::System.Web.UI.WebControls.CheckBox chkAutoNewPartyMailer;
        
        protected global::System.Web.UI.WebControls.Label lblDivision;
        
        protected global::System.Web.UI.WebControls.CheckBox chkAll;
        
        protected global::System.Web.UI.WebControls.ListBox lbDivision;
        
        protected global::System.Web.UI.WebControls.Button btAdd;
        
        protected global::System.Web.UI.WebControls.Button btDelete;
        
        protected global::System.Web.UI.WebControls.Button btCancel;
        
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        
        protected global::System.Web.UI.WebControls.Label lblInsertMessage;
        
        protected global::System.Web.UI.HtmlControls.HtmlForm FrmDistDiv;
        
        protected DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Runs when the ucId user control initialises, before Page_Load, and hands control to that
        /// control's Redirect method.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e) {
            this.ucId.Redirect();
        }

        private string connectionString;
        
        private string query;
        
        /// <summary>
        /// Set by Page_Load from the query string, or from Session when the confirm form posts
        /// back. On first load in Linked mode it is replaced with the distributor's display name
        /// once the lists are bound.
        /// </summary>
        private string DistributorId;
        
        private string DivisionId;
        
        private string SalesmanId;
        
        /// <summary>
        /// Copied from Session["Option"]; the value "Linked" selects the edit flows in Page_Load
        /// and btAdd_Click, and any other value selects the plain add flow.
        /// </summary>
        private string Option;
        
        private string strLoginId;
        
        private OdbcDataReader reader;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        
        /// <summary>
        /// Holds an extra filter clause built from Session["ItemClassificationCriteria"] for the
        /// division query; it stays empty when that criteria string is empty.
        /// </summary>
        private string strSelDivision = "";
        private string AutoDumpMailer = string.Empty;
        private string AutoNewPartyMailer = string.Empty;
        /// <summary>
        /// Shared command field, reused for the access check and the user-type lookup, so each use
        /// replaces the previous command.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        Export exp = new Export();
        /// <summary>
        /// Page-wide connection used by Page_Load, the click handlers, Update and btDelete_Click.
        /// Some callers open it only when it is closed, while others call Open directly, so the
        /// order of use within one request matters.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        AreaTree areaObj = new AreaTree();
        GenClass cmGen = new GenClass();
        string type = string.Empty;
        /// <summary>
        /// Read once per page instance. A missing setting gives a null string, and
        /// Convert.ToBoolean returns false for null, which sends failed loads to DynamicLogin.html.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        
        /// <summary>
        /// Runs on every request, including postbacks, before the button handlers. It first
        /// enforces page access, then restores the ids and flags the handlers rely on, and binds
        /// the lists only on the first load.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
            try
            {
                // Access check on its own connection: the first query finds a CONTROLMASTER row
                // only if the logged-in user holds a right for this page's URL, and the second
                // only tells whether the URL is registered at all.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string urlName = (HttpContext.Current.Request.Url.AbsolutePath);

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                query = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The URL is matched with every slash removed: a path of
                // /AddDistDivisionSalesman.aspx becomes AddDistDivisionSalesman.aspx, and a path
                // under a virtual folder such as /app/Page.aspx becomes appPage.aspx.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlName.Replace(@"/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlName.Replace(@"/", "");

                // Redirects only when the page is registered and the user has no right to it; a
                // URL missing from CONTROLMASTER lets every user through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false leaves the rest of Page_Load to run; CompleteRequest then
                    // skips the later pipeline stages once the page handler returns.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                }

                conUrl.Close();
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs :Page Load ", "");

            }
            catch (Exception ex)
            {
                // Any exception in the access check, including a failed connection or a missing
                // LoginId, sends the browser to the login page chosen by the IsOktaLogin setting.
                if (_IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs :Page Load ", ex.ToString());
            }

            // ErrorLocation and ErrorPosition act as breadcrumbs in Session; each later step
            // overwrites them, so they show the last step reached before a failure.
            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:Page_Load method";
            // txtVal is only posted by the hidden form that btAdd_Click writes with its overwrite
            // confirm. Its presence marks the postback that answers the prompt: "1" means the user
            // chose OK and runs Update, and any other value runs close.
            string[] cntArray = Request.Form.GetValues("txtVal");
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];

            // Session must already hold Option; if it is null, ToString throws here, outside the
            // try blocks.
            Option = Session["Option"].ToString();
            strLoginId = (string)Session["LoginId"];

            if (cntArray != null)
            {
                // On the confirm postback the ids and mailer flags come from the Session keys
                // btAdd_Click stored, and SalesmanId then holds the newly chosen salesman rather
                // than the original one.
                DistributorId = (string)Session["DistributorId"];
                DivisionId = (string)Session["DivisionId"];
                SalesmanId = (string)Session["SalesmanId"];
                AutoDumpMailer = (string)Session["AutoDumpMailer"];
                AutoNewPartyMailer = (string)Session["AutoNewPartyMailer"];
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = cmGen.getLabelName("DIVISION");
                lblSalesman.Text = cmGen.getLabelName("SALESMAN");
                // The label names are filled before Update or close so the label text is set on
                // this path too.
                if (cntArray[0] == "1")
                {
                    Update();

                }
                else
                {
                    close();
                }
            }
            else
            {
                // Normal path: ids come from the query string. A parameter that is absent gives
                // null, not an empty string, which matters for the later comparisons with "".
                DistributorId = Request.QueryString["DistributorId"];
                DivisionId = Request.QueryString["DivisionId"];
                SalesmanId = Request.QueryString["SalesmanId"];
                AutoDumpMailer = Request.QueryString["AutoDumpMailer"];
                AutoNewPartyMailer = Request.QueryString["AutoNewPartyMailer"];
                lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = cmGen.getLabelName("DIVISION");
                lblSalesman.Text = cmGen.getLabelName("SALESMAN");
            }

            // Lists are bound only on the first GET; on postbacks their items and selections come
            // back from view state, so the click handlers read what the user chose.
            if (!IsPostBack)
            {
                Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:if (!IsPostBack) method";
                Session["ErrorPosition"] = "Before Select Query of distributor";
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                OdbcConnection MyConnection = new OdbcConnection(connectionString);
                MyConnection.Open();

                try
                {
                    // Lists only distributors whose area appears in AreaParentList under a parent
                    // path containing one of the user's mapped area ids. The LIKE test is a
                    // substring match on AreaParentId.
                    query = "select distributorid as id,RTRIM(DISTRIBUTOR) + ', ' + AREA as Name from dbo.pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by Name";

                    OdbcCommand cmd = new OdbcCommand(query, MyConnection);
                    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                    DataSet mySqlQ = new DataSet();
                    OdbcDataAdapter MyDataAdapter = new OdbcDataAdapter(cmd);
                    MyDataAdapter.SelectCommand.CommandTimeout = 0;
                    MyDataAdapter.Fill(mySqlQ);
                    ddlDistributor.DataSource = mySqlQ;
                    ddlDistributor.DataTextField = "Name";
                    ddlDistributor.DataValueField = "id";
                    ddlDistributor.DataBind();
                    // Puts a prompt item at index 0, so SelectedIndex > 0 later means a real
                    // distributor was picked. The label text loses its last two characters, so a
                    // 14-character label yields its first 12; the label must hold at least two
                    // characters.
                    ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                   
                    Session["ErrorPosition"] = "Before Select Query for DIVISION";

                 
                    // Session["ItemClassificationCriteria"] must be non-null. Double quotes in the
                    // criteria are turned into single quotes before it is used for the division
                    // list.
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                        strSelDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"","'");

                    // Lists each distinct division id and name from Pitem, leaving out rows where
                    // either is null or blank, sorted by name.
                    query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem where isnull(DIVISIONID,'')!='' and isnull(DIVISION,'')!='' " + ((strSelDivision != "") ? "AND ? " : "") + " order by name";
                    cmd = new OdbcCommand(query, MyConnection);
                    cmd.Parameters.Clear();
                    if (strSelDivision != "")
                        cmd.Parameters.Add(new OdbcParameter("strDivision", OdbcType.VarChar)).Value = strSelDivision;
                    mySqlQ = new DataSet();
                    MyDataAdapter = new OdbcDataAdapter(cmd);
                    MyDataAdapter.SelectCommand.CommandTimeout = 0;
                    MyDataAdapter.Fill(mySqlQ, "subgroupmaster");
                    lbDivision.DataSource = mySqlQ;
                    lbDivision.DataTextField = "Name";
                    lbDivision.DataValueField = "id";
                    lbDivision.DataBind();
                    // Preselects the first division so at least one division is selected by
                    // default; this assumes the division query returned at least one row.
                    lbDivision.Items[0].Selected = true;
                    
                    if(con.State != System.Data.ConnectionState.Open)
                    {
                        con.Open();
                    }
                    // Looks up the logged-in user's type in usermaster. If no row exists, type
                    // stays empty and the restricted salesman query below is used.
                    cm = new OdbcCommand("select type from usermaster where id = ?",con);
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    
                    if(cm.ExecuteScalar() !=null)
                    {
                    type = cm.ExecuteScalar().ToString();  
                    }
                    con.Close();
                    
                    Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";

                    // Users of type "0" may pick salesmen of every type in the named user group;
                    // all others cannot pick users whose type id is 0. Both lists are limited to
                    // active users returned by fnGetUserChildren for the logged-in user.
                    if ( type == "0")
                    {
                        
                        query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users') and IsActive = 1 and id in (select usercode from fnGetUserChildren (?))order by name";
                    }
                    else
                    {
                        
                        query = "select name,id from usermaster where type in(select id from UserType where UserGroup = 'Selsalix Users' and id != 0) and IsActive = 1 and id in (select usercode from fnGetUserChildren (?))order by name";
                    }

                    cmd = new OdbcCommand(query, MyConnection);
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;

                    mySqlQ = new DataSet();
                    MyDataAdapter = new OdbcDataAdapter(cmd);
                    MyDataAdapter.SelectCommand.CommandTimeout = 0;
                    MyDataAdapter.Fill(mySqlQ, "subgroupmaster");
                    ddlSalesman.DataSource = mySqlQ;
                    ddlSalesman.DataTextField = "Name";
                    ddlSalesman.DataValueField = "id";
                    ddlSalesman.DataBind();

                    ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));


                    // When the add button's text reads Update, the salesman label and list are
                    // forced visible before the Linked-mode checks below hide them again where
                    // needed.
                    if (btAdd.Text == "Update")
                    {
                        lblSalesman.Visible = true;
                        ddlSalesman.Visible = true;
                    }
                    // Editing an existing link. The lists are bound first so the query-string ids
                    // can be preselected; the controls are then locked so only the mailer flags
                    // and the salesman can change.
                    if (Option == "Linked")
                    {
                        if (DistributorId != "")
                        {
                            con.Open();
                            OdbcCommand myDistCom = new OdbcCommand("select UserId from PDistributor where DistributorId= ?", con);
                            myDistCom.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                            // Fetches the distributor's own UserId from PDistributor; it must
                            // return a row, or ToString on a null result throws.
                            string DSm = myDistCom.ExecuteScalar().ToString();
                            // When the row's salesman is the distributor's own UserId, the link is
                            // a division-only link: salesman controls are hidden and the Division
                            // radio button is checked.
                            if (DSm == SalesmanId)
                            {
                                ddlDistributor.SelectedValue = DistributorId;
                                lbDivision.SelectedValue = DivisionId;
                                ddlSalesman.SelectedValue = SalesmanId;

                                lblDistributor.Visible = false;
                                lblSalesman.Visible = false;
                                ddlSalesman.Visible = false;
                                rbtnDivision.Checked = true;
                                lbDivision.Enabled = false;
                                chkAll.Enabled = false;
                            }
                            else
                            {
                                // The salesman differs from the distributor's own user, so the
                                // salesman list stays visible for choosing a new salesman while
                                // distributor and divisions stay fixed.
                                ddlDistributor.SelectedValue = DistributorId;
                                lbDivision.SelectedValue = DivisionId;
                               
                                ddlSalesman.SelectedValue = SalesmanId;
                                lblDistributor.Visible = false;
                                lblSalesman.Visible = true;
                                lbDivision.Enabled = false;
                                chkAll.Enabled = false;
                            }

                            // Convert.ToBoolean accepts "True" or "False" in any letter case;
                            // other text throws FormatException, which the OdbcException handler
                            // below does not catch.
                            if (!String.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                            {
                                chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                            }

                            if (!String.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                            {
                                chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                            }

                            Session["ErrorPosition"] = "Before OdbcConnection";
                            MyConnection = new OdbcConnection(connectionString);
                            MyConnection.Open();

                            // Reads the display name ("DISTRIBUTOR, AREA") used in the heading;
                            // Read is assumed to find a row.
                            String strr = "select RTRIM(DISTRIBUTOR) + ', ' + AREA as name from pdistributor where distributorid = ?";

                            cmd = new OdbcCommand(strr, MyConnection);
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = DistributorId;
                            reader = cmd.ExecuteReader();
                            reader.Read();
                            Session["ErrorPosition"] = "After SELECT Query";
                            // Reuses DistributorId to hold the display name, so after this line it
                            // no longer holds the id for the rest of this request.
                            DistributorId = reader["Name"].ToString();
                            // The heading includes the salesman only when the salesman controls
                            // are shown, that is, in the branch where the salesman differs from
                            // the distributor's own user.
                            if (lblSalesman.Visible == true)
                            {
                                lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId + "  " + lblSalesman.Text + ":  " + ddlSalesman.SelectedItem.Text;
                            }
                            else
                            {
                                lblDisplay.Text = lblDistributor.Text + ":  " + DistributorId;
                                rbtnDivision.Text = DistributorId;
                            }

                            // The distributor is shown only in the heading from here on, and
                            // Delete becomes available for existing links.
                            ddlDistributor.Visible = false;
                            btDelete.Visible = true;
                        }
                    }
                    else if (DistributorId != "")
                    {
                        ddlDistributor.SelectedValue = DistributorId;
                        btDelete.Visible = false;
                        lblDistributor.Enabled = false;
                        ddlDistributor.Enabled = false;

                        if (!String.IsNullOrEmpty(Request.QueryString["AutoDumpMailer"]))
                        {
                            chkAutoDumpMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoDumpMailer"]);
                        }

                        if (!String.IsNullOrEmpty(Request.QueryString["AutoNewPartyMailer"]))
                        {
                            chkAutoNewPartyMailer.Checked = Convert.ToBoolean(Request.QueryString["AutoNewPartyMailer"]);
                        }

                        lblDisplay.Text = lblDistributor.Text + ":  " + ddlDistributor.SelectedItem.Text;
                        ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                    }

                    // An empty heading means no existing record was loaded, so the page is treated
                    // as a new entry and the button reads Add.
                    if (lblDisplay.Text == "")
                    {
                        
                        lblDisplay.Text = "Add New";
                        btAdd.Text = "Add";
                    }
                }
                catch (OdbcException ex)
                {
                    // Only ODBC errors are logged here; other exceptions from this block propagate
                    // out of Page_Load.
                    exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Page_Load()", ex.ToString());
                }

            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent wires the button Click handlers and Page_Load to Load, so it must
        /// run during init, before the Load event fires.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        /// <summary>
        /// Saves the selections. In Linked mode it takes one of four paths: new distributor and
        /// salesman, new distributor with Division mode, existing distributor with a salesman
        /// (prompts to overwrite), or existing distributor without one. Outside Linked mode it
        /// inserts new rows only.
        /// </summary>
        private void btAdd_Click(object sender, System.EventArgs e)
        {
            query = "";
            int result = 0;
            String description = "";

            lblInsertMessage.Text = "";
            lblErrorMsg.Text = "";
            Option = Session["Option"].ToString();
            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btAdd_Click()";

            try
            {
                StringBuilder divsb = new StringBuilder();

                // Builds a quoted list with a trailing comma: selected divisions A and B give
                // "'A','B',". Every split of this string below therefore yields one extra empty
                // element.
                foreach (ListItem item in lbDivision.Items)
                    if (item.Selected)
                        divsb.Append("'").Append(item.Value).Append("',");

                description = divsb.ToString();

                OdbcConnection MyConnection;
                string[] res;
                List<string> strList;
                String typeName;
                OdbcCommand cmd;

                #region
                // Linked mode: DistributorId tells a new entry (empty) from an edit of an existing
                // distributor (non-empty), as restored by Page_Load for this postback.
                if (Option == "Linked")
                {
                    MyConnection = new OdbcConnection(connectionString);
                    MyConnection.Open();
                    // Only an empty DistributorId parameter selects the new-entry paths; a missing
                    // parameter gives null and falls through to the edit branches.
                    if (DistributorId == "")
                    {
                        // A new link needs both a real distributor and a real salesman, since
                        // index 0 in each list is the prompt item.
                        if (ddlDistributor.SelectedIndex > 0 && ddlSalesman.SelectedIndex > 0)
                        {
                            Session["ErrorPosition"] = "Before Select Query 1";
                            // One placeholder is added per element of the split list: "'A','B',"
                            // splits into "'A'", "'B'" and "", giving "?,?,?" and three division
                            // parameters, the last one empty.
                            query = "select count(1) from dbo.distributordivisionsalesman where distributorid = ? and divisionid in ({0})";
                            res = description.Split(',');
                            strList = new List<string>();
                            for (int i = 0; i < res.Length; i++)
                            {
                                strList.Add("?");
                            }
                            typeName = string.Format(query, string.Join(",", strList));

                            cmd = new OdbcCommand(typeName, MyConnection);
                            cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                            for (int i = 0; i < res.Length; i++)
                            {
                                cmd.Parameters.Add(new OdbcParameter("Division" + i, OdbcType.VarChar)).Value = res[i].Trim();
                            }
                            result = Convert.ToInt32(cmd.ExecuteScalar());
                           
                            // No row for this distributor and any selected division: every
                            // selected division is inserted for the chosen salesman with the two
                            // mailer flags.
                            if (result == 0)
                            {
                                // Stripping the quotes turns "'A','B'," into "A,B,", and the empty
                                // last element is skipped by the check inside the loop.
                                description = description.Replace("'", "");

                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                foreach (String val in description.Split(','))
                                {
                                    if (val.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before insert Query 1";
                                        query = "INSERT INTO distributordivisionsalesman (DistributorId, DivisionId, UserId, AutoDumpMailer, AutoNewPartyMailer) VALUES (?, ?, ?, ?, ?)";
                                        cmd = new OdbcCommand(query, MyConnection);
                                        cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString();
                                        cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = ddlSalesman.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                        cmd.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked; ;
                                        cmd.ExecuteNonQuery();
                                    }

                                }

                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                            else
                            {
                                #region Valid Data
                                // Some rows already exist, so each division is checked on its own:
                                // a division not yet linked to this distributor and salesman is
                                // inserted, and one that is linked has only its mailer flags
                                // updated.
                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                bool istrue1 = false, istrue2 = false;
                                foreach (String val in description.Split(','))
                                {
                                    if (val.ToString() != "")
                                    {
                                        Session["ErrorPosition"] = "Before Select Query 2";
                                        query = "SELECT count(1) FROM distributordivisionsalesman WHERE distributorid = ? AND UserId = ? AND divisionid IN (?)";
                                        cmd = new OdbcCommand(query, MyConnection);
                                        cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = ddlSalesman.SelectedValue;
                                        cmd.Parameters.Add(new OdbcParameter("@DivisionId", OdbcType.VarChar)).Value = val.Trim();
                                        result = Convert.ToInt32(cmd.ExecuteScalar());

                                        if (result == 0)
                                        {
                                            Session["ErrorPosition"] = "Before insert Query 2";
                                            query = "INSERT INTO distributordivisionsalesman (DistributorId, DivisionId, UserId, AutoDumpMailer, AutoNewPartyMailer) VALUES (?, ?, ?, ?, ?)";
                                            cmd = new OdbcCommand(query, MyConnection);
                                            cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                            cmd.Parameters.Add(new OdbcParameter("@DivisionId", OdbcType.VarChar)).Value = val.ToString().Replace("'", "");
                                            cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = ddlSalesman.SelectedValue;
                                            cmd.Parameters.Add(new OdbcParameter("@AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                            cmd.Parameters.Add(new OdbcParameter("@AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                            cmd.ExecuteNonQuery();
                                            // istrue1 records that at least one insert ran and
                                            // istrue2 that at least one update ran; together they
                                            // choose the message below.
                                            istrue1 = true;
                                        }
                                        else
                                        {
                                            Session["ErrorPosition"] = "Before update Query 1";
                                            query = "UPDATE dbo.distributordivisionsalesman SET AutoDumpMailer = ?, AutoNewPartyMailer = ? WHERE distributorid = ? AND UserId = ? AND divisionid = ?";
                                            cmd = new OdbcCommand(query, MyConnection);
                                            cmd.Parameters.Add(new OdbcParameter("@AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                            cmd.Parameters.Add(new OdbcParameter("@AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                            cmd.Parameters.Add(new OdbcParameter("@DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                            cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = ddlSalesman.SelectedValue;
                                            cmd.Parameters.Add(new OdbcParameter("@DivisionId", OdbcType.VarChar)).Value = val.ToString().Replace("'", "");
                                            cmd.ExecuteNonQuery();
                                            istrue2 = true;
                                        }

                                    }
                                }
                                // Both flags set gives "Insert/Update"; only one gives "Insert" or
                                // "Update". If neither was set, the message stays empty.
                                if (istrue1 == true && istrue2 != false)
                                {
                                    lblInsertMessage.Text = "Insert/Update Succesfull";
                                }
                                else if (istrue1 == true)
                                {
                                    lblInsertMessage.Text = "Insert Succesfull";
                                }
                                else if (istrue2 == true)
                                {
                                    lblInsertMessage.Text = "Update Succesfull";
                                }

                                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                #endregion
                            }

                        }
                        else if (rbtnDivision.Checked && ddlDistributor.SelectedIndex > 0)
                        {
                            con.Open();
                            OdbcCommand myDistCom = new OdbcCommand("select UserId from PDistributor where DistributorId= ?", con);
                            myDistCom.Parameters.Add(new OdbcParameter("", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                            // ExecuteScalar must return a row; an empty UserId is handled by the
                            // error message branch below.
                            String DSm = myDistCom.ExecuteScalar().ToString();

                            if (ddlDistributor.SelectedIndex > 0 && DSm != "")
                            {

                                Session["ErrorPosition"] = "Before Select Query 1";
                                query = "SELECT COUNT(1) FROM dbo.distributordivisionsalesman WHERE distributorid = ? AND divisionid IN (?)";

                                OdbcCommand cmd1 = new OdbcCommand(query, con);
                                cmd1.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                string[] values = description.Split(',');
                                string newContent = string.Join(",", values.Select(d => string.Format("'{0}'", d.Trim())));
                                cmd1.Parameters.Add(new OdbcParameter("divisionid", OdbcType.VarChar)).Value = newContent;

                                result = Convert.ToInt32(cmd1.ExecuteScalar());

                                // No existing rows: insert every selected division under the
                                // distributor's own user, as in the salesman path above.
                                if (result == 0)
                                {
                                    #region  result=0
                                    description = description.Replace("'", "");
                                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    foreach (String val in description.Split(','))
                                    {

                                        if (val.ToString() != "")
                                        {
                                            Session["ErrorPosition"] = "Before insert Query 1";
                                            query = "INSERT INTO distributordivisionsalesman (DistributorId, DivisionId, UserId, AutoDumpMailer, AutoNewPartyMailer) VALUES (?, ?, ?, ?, ?)";
                                            cmd1 = new OdbcCommand(query, con);
                                            cmd1.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                            cmd1.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString();
                                            cmd1.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = DSm;
                                            cmd1.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                            cmd1.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                            cmd1.ExecuteNonQuery();
                                        }

                                    }
                                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    lblInsertMessage.Text = "Insert Succesfull";
                                    #endregion
                                }
                                else
                                {
                                    #region result=
                                    // Existing rows: each selected division is inserted or has its
                                    // mailer flags updated under the distributor's own user, and
                                    // the same istrue1/istrue2 rules pick the message.
                                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    bool istrue1 = false, istrue2 = false;
                                    foreach (String val in description.Split(','))
                                    {
                                        if (val.ToString() != "")
                                        {

                                            Session["ErrorPosition"] = "Before Select Query 2";
                                            query = "SELECT COUNT(1) FROM distributordivisionsalesman WHERE distributorid = ? AND UserId = ? AND divisionid IN (?)";
                                            cmd = new OdbcCommand(query, con);
                                            cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = DSm;
                                            string sdivid2 = string.Join(",", description.Split(',').Select(d => "'" + d + "'"));
                                            cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = sdivid2;

                                            object ocmd = cmd.ExecuteScalar();


                                            result = Convert.ToInt32(ocmd);

                                            if (result == 0)
                                            {
                                                Session["ErrorPosition"] = "Before insert Query 2";
                                                query = "INSERT INTO distributordivisionsalesman (DistributorId, DivisionId, UserId, AutoDumpMailer, AutoNewPartyMailer) VALUES (?, ?, ?, ?, ?)";
                                                cmd = new OdbcCommand(query, con);
                                                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                                cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString().Replace("'", "");
                                                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = DSm;
                                                cmd.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                                cmd.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                                cmd.ExecuteNonQuery();
                                                istrue1 = true;
                                            }
                                            else
                                            {

                                                Session["ErrorPosition"] = "Before update Query 1";
                                                query = "UPDATE dbo.distributordivisionsalesman SET AutoDumpMailer = ?, AutoNewPartyMailer = ? WHERE distributorid = ? AND UserId = ? AND divisionid IN (?)";
                                                cmd = new OdbcCommand(query, con);
                                                cmd.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                                cmd.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                                cmd.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = DSm;
                                                cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString().Replace("'", "");
                                                cmd.ExecuteNonQuery();
                                                istrue2 = true;
                                            }

                                        }

                                    }
                                    if (istrue1 == true && istrue2 != false)
                                    {
                                        lblInsertMessage.Text = "Insert/Update Succesfull";
                                    }
                                    else if (istrue1 == true)
                                    {
                                        lblInsertMessage.Text = "Insert Succesfull";
                                    }
                                    else if (istrue2 == true)
                                    {
                                        lblInsertMessage.Text = "Update Succesfull";
                                    }
                                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into distributordivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                                    #endregion
                                }
                            }
                            else
                            {
                                // Reached when the distributor's own UserId is empty; both the
                                // distributor and the salesman label names are trimmed by two
                                // characters for the message.
                                lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                            }
                        }
                    }
                    else if (ddlSalesman.SelectedIndex > 0)
                    {
                        con.Open();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Distributordivisionsalesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before Select Query 3";
                        // Drops the trailing comma before splitting: "'A','B'," becomes "'A','B'",
                        // which splits into "'A'" and "'B'", and Trim('\'') then binds A and B. At
                        // least one division must be selected, or the Substring length becomes -1
                        // and throws.
                        string[] selectedDivisions = description.Substring(0, description.Length - 1).Split(',');
                        query = "SELECT COUNT(1) FROM distributordivisionsalesman WHERE DistributorId = ? AND divisionid in(" + string.Join(",", selectedDivisions.Select(_ => "?")) + ")";
                        OdbcCommand cmd1 = new OdbcCommand(query, con);
                        cmd1.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                        foreach (string division in selectedDivisions)
                        {
                            cmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = division.Trim('\'');
                        }
                        result = Convert.ToInt32(cmd1.ExecuteScalar());

                        // When matching rows exist, a hidden form and a confirm script are written
                        // into the response. The answer posts txtVal as "1" or "0" back to this
                        // page, and the form has no action, so the post keeps the current query
                        // string.
                        if (result > 0)
                        {
                            string pagedivy = @"<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                            Response.Write(pagedivy);
                            // Stashes what Update needs, since the confirm postback is a new
                            // request. SalesmanId here is the new salesman, while the original one
                            // stays in the query string.
                            Session["DistributorId"] = DistributorId;
                            Session["DivisionId"] = DivisionId;
                            Session["SalesmanId"] = ddlSalesman.SelectedValue;
                            Session["Salesman"] = ddlSalesman.SelectedItem.Text;

                            Session["AutoDumpMailer"] = chkAutoDumpMailer.Checked.ToString();
                            Session["AutoNewPartyMailer"] = chkAutoNewPartyMailer.Checked.ToString();

                            if (chkAll.Checked == true)
                            {
                                // Both branches store the same quoted division list; Update reads
                                // it back from Session under the key DivisionId1, and Session keys
                                // are matched without regard to case.
                                Session["Divisionid1"] = description.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = description.ToString();
                            }
                        }

                    }
                    else if (ddlDistributor.SelectedIndex > 0)
                    {
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Distributordivisionsalesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before Select Query 3";
                        con.Open();
                        string[] values = description.Split(',');
                        query = "SELECT count(1) FROM distributordivisionsalesman WHERE DistributorId = ? AND divisionid IN (" + string.Join(",", values.Select(_ => "?")) + ")";
                        OdbcCommand cmd1 = new OdbcCommand(query, con);
                        cmd1.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                        foreach (string value in values)
                        {
                            cmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = value.Trim();
                        }

                        result = Convert.ToInt32(cmd1.ExecuteScalar());

                        // Finds the distributor's own UserId to store as the salesman for the
                        // later Update; a missing PDistributor row makes ToString throw.
                        OdbcCommand myDistCom = new OdbcCommand("select UserId from PDistributor where DistributorId=?", con);
                        myDistCom.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                        String DSm = myDistCom.ExecuteScalar().ToString();

                        if (result > 0)
                        {
                            string pagedivy = @"<FORM NAME='FrmDistDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmDistDiv.txtVal.value='1';FrmDistDiv.submit()}else{FrmDistDiv.txtVal.value='0';FrmDistDiv.submit()}</script>";
                            Response.Write(pagedivy);
                            Session["DistributorId"] = DistributorId;
                            Session["DivisionId"] = DivisionId;
                            Session["SalesmanId"] = DSm;
                            // Stores the distributor's list text under the Salesman key, because
                            // in this path the distributor's own user stands in the salesman's
                            // place.
                            Session["Salesman"] = ddlDistributor.SelectedItem.Text;

                            Session["AutoDumpMailer"] = chkAutoDumpMailer.Checked.ToString();
                            Session["AutoNewPartyMailer"] = chkAutoNewPartyMailer.Checked.ToString();

                            if (chkAll.Checked == true)
                            {
                                Session["Divisionid1"] = description.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = description.ToString();
                            }
                        }

                    }
                    else
                    {
                        // Linked mode, an existing distributor, and no distributor or salesman
                        // chosen in the lists.
                        lblErrorMsg.Text = "Please select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " ";
                    }
                }
                #endregion
                else if (ddlDistributor.SelectedIndex > 0 && ddlSalesman.SelectedIndex != 0 && lbDivision.Rows != 0)
                {

                    Session["ErrorPosition"] = "Before Select Query 4";
                    res = description.Split(',');
                    query = "SELECT COUNT(1) FROM distributordivisionsalesman WHERE distributorid = ? AND divisionid IN (" + string.Join(",", res.Select(_ => "?")) + ")";
                    con.Open();
                    OdbcCommand cmd2 = new OdbcCommand(query, con);
                    cmd2.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                    foreach (string re in res)
                    {
                        cmd2.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = re.Trim();
                    }
                    result = Convert.ToInt32(cmd2.ExecuteScalar());
                    // With a zero count, every selected non-empty division is inserted for the
                    // chosen salesman; with existing rows nothing is written and no message is
                    // set.
                    if (result == 0)
                    {
                        description = description.Replace("'", "");
                        foreach (String val in description.Split(','))
                        {
                            if (val.ToString() != "")
                            {
                                Session["ErrorPosition"] = "Before Select Query 3";
                                query = "INSERT INTO distributordivisionsalesman (DistributorId, DivisionId, UserId, AutoDumpMailer, AutoNewPartyMailer) VALUES (?, ?, ?, ?, ?)";
                                cmd2 = new OdbcCommand(query, con);
                                cmd2.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
                                cmd2.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString();
                                cmd2.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = ddlSalesman.SelectedValue;
                                cmd2.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = chkAutoDumpMailer.Checked;
                                cmd2.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = chkAutoNewPartyMailer.Checked;
                                cmd2.ExecuteNonQuery();
                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                        }
                    }
                }
                else
                {
                    // Shown when a distributor, a division and a salesman have not all been
                    // supplied; each label name is trimmed by two characters.
                    lblErrorMsg.Text = "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + "," + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
                }
            }
            catch (OdbcException er)
            {
                // Database failures clear the success text; the message wording follows the same
                // empty DistributorId test that chose between new entry and edit.
                lblInsertMessage.Text = "";
                if (DistributorId == "")
                    lblErrorMsg.Text = "Error while Insering";
                else
                    lblErrorMsg.Text = "Error while Updating";

                exp.WriteToLog("AddDistDiviisionSalesman.aspx.cs:btAdd_Click()", er.ToString());
            }
        }
        /// <summary>
        /// Called from Page_Load when the user confirms the overwrite prompt. It moves the stashed
        /// divisions from the original salesman, read from the query string, to the stashed
        /// SalesmanId and sets the stashed mailer flags, then reloads the opener and closes this
        /// window.
        /// </summary>
        public void Update()
        {
            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In Update()";
            // The connection is opened before the try block, so a failed open is not caught by the
            // OdbcException handler below.
            con.Open();
            try
            {

                // Reads the quoted list saved by btAdd_Click; removing quotes turns "'A','B',"
                // into A, B and a trailing empty element that the loop skips.
                string deid = (string)Session["DivisionId1"];
                deid = deid.Replace("'", "");
                foreach (String val in deid.Split(','))
                {
                    if (val.ToString() != "")
                    {
                        Session["ErrorPosition"] = "Before Update query in  Update()";
                        // Rows are matched on the original salesman, so the SET and WHERE clauses
                        // bind two different user ids: the new one from Session and the old one
                        // from the query string.
                        query = "UPDATE dbo.distributordivisionsalesman SET UserId = ?, AutoDumpMailer = ?, AutoNewPartyMailer = ? WHERE DistributorId = ? AND DivisionId = ? AND UserId = ?";
                        OdbcCommand mysqlcom = new OdbcCommand(query, con);
                        mysqlcom.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = SalesmanId;
                        // The flags were stored as the strings "True" or "False" by btAdd_Click
                        // and are passed as Bit parameters.
                        mysqlcom.Parameters.Add(new OdbcParameter("AutoDumpMailer", OdbcType.Bit)).Value = AutoDumpMailer;
                        mysqlcom.Parameters.Add(new OdbcParameter("AutoNewPartyMailer", OdbcType.Bit)).Value = AutoNewPartyMailer;
                        mysqlcom.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                        mysqlcom.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString();
                        mysqlcom.Parameters.Add(new OdbcParameter("RequestUserId", OdbcType.VarChar)).Value = Request.QueryString["SalesmanId"];
                        mysqlcom.ExecuteNonQuery();
                    }
                }

                // The opener page is reloaded to show the new rows before this popup closes
                // itself.
                Response.Write("<script language='javascript' type='text/javascript'>window.opener.location.reload();</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Update()", ex.ToString());
            }

        }
        /// <summary>
        /// Runs when the user cancels the overwrite prompt: the Session values stashed for Update
        /// are cleared and the window closes with no database change.
        /// </summary>
        public void close()
        {
            Session["DistributorId"] = null;
            Session["DivisionId"] = null;
            Session["SalesmanId"] = null;
            Session["Divisionid1"] = null;
            Session["AutoDumpMailer"] = null;
            Session["AutoNewPartyMailer"] = null;
            string pagedivy = "<SCRIPT language=javascript>window.close();</SCRIPT>";

            Response.Write(pagedivy);
        }


        /// <summary>
        /// Deletes, for the distributor and salesman given by the query string, one row per
        /// selected division, then reloads the opener and closes this window. The ids are the ones
        /// Page_Load restored for this postback.
        /// </summary>
        public void btDelete_Click(object sender, EventArgs e)
        {
            String description = "";
            StringBuilder divsb = new StringBuilder();

            foreach (ListItem item in lbDivision.Items)
                if (item.Selected)
                    divsb.Append("'").Append(item.Value).Append("',");

            // Same quoted list as in btAdd_Click: "'A','B',"; after the quotes are removed, the
            // empty last element is skipped.
            description = divsb.ToString();

            Session["ErrorLocation"] = "Error in AddDistDivisionSalesman.aspx.cs:In btDelete_Click()";
            Session["ErrorPosition"] = "Before delete Query";

            try
            {
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                String deid1 = description;
                deid1 = deid1.Replace("'", "");
                foreach (String val in deid1.Split(','))
                {
                    if (val.ToString() != "")
                    {
                        // A row is removed only when distributor, division and user all match, so
                        // other salesmen linked to the same distributor and division keep their
                        // rows.
                        query = "DELETE FROM distributordivisionsalesman WHERE DistributorId = ? AND DivisionId = ? AND UserId = ?";
                        OdbcCommand mysqlcom = new OdbcCommand(query, con);
                        mysqlcom.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = DistributorId;
                        mysqlcom.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.VarChar)).Value = val.ToString();
                        mysqlcom.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = SalesmanId;
                        mysqlcom.ExecuteNonQuery();
                    }
                }

                Response.Write("<script language='javascript' type='text/javascript'>window.opener.location.reload();</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are logged; the window stays open in that case because the
                // closing scripts are never written.
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:Delete()", ex.ToString());
            }

        }
        /// <summary>
        /// Clicks the opener's btnSelectedRecord button, reloads the opener, then closes this
        /// popup; no data is changed.
        /// </summary>
        private void btCancel_Click(object sender, System.EventArgs e)
        {
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'>window.opener.location.reload();</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }

        /// <summary>
        /// Selecting all divisions needs no database work. Unchecking clears every item and then
        /// selects the first again, keeping at least one division selected, which assumes the list
        /// is not empty.
        /// </summary>
        protected void chkAll_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkAll.Checked == true)
                {
                    foreach (ListItem item in lbDivision.Items)
                    {
                        item.Selected = true;
                    }
                }
                else
                    if (chkAll.Checked == false)
                    {
                        foreach (ListItem item in lbDivision.Items)
                        {
                            item.Selected = false;
                        }
                        lbDivision.Items[0].Selected = true;
                    }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("AddDistDivisionSalesman.aspx.cs:chkAll_CheckedChanged()", ex.ToString());
            }
        }

        /// <summary>
        /// Division mode hides the salesman controls, matching btAdd_Click, where a checked
        /// Division button writes rows under the distributor's own user.
        /// </summary>
        protected void rbtnDivision_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnDivision.Checked)
            {
                lblSalesman.Visible = false;
                ddlSalesman.Visible = false;
            }
        }

        /// <summary>
        /// Salesman mode shows the salesman controls again so a salesman can be chosen.
        /// </summary>
        protected void rbtnSalesman_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtnSalesman.Checked)
            {
                lblSalesman.Visible = true;
                ddlSalesman.Visible = true;
            }
        }

        /// <summary>
        /// While the salesman controls are hidden (Division mode), the Division radio button's text
        /// mirrors the chosen distributor, as Page_Load does for existing division-only links.
        /// </summary>
        protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!lblSalesman.Visible)
                rbtnDivision.Text = ddlDistributor.SelectedItem.Text;
        }
    }
}
