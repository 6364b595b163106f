/*
 * Serves a popup page that adds or edits one ReportControlMaster row over ODBC, with access checks
 * and audit logging around each write. Page_Load first runs checkAccess, which may redirect and
 * set isAccessDenied so that every later handler returns at once. On the first request it then
 * fills the form, choosing the Add or Update layout from the Mode query value, and on every
 * request it enables the Save and Update buttons from the user's role XML. In Update mode the
 * row's original values are kept in ViewState as a four-column table, so btnUpdate_Click can pair
 * them with the posted values for LogEntry. Both save paths reject duplicates, write the row, set
 * the ReportControlMaster.DicReportControlMaster entry, add audit rows to a month-named table, and
 * use script to refresh the opener window and close the popup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Xml;
using System.IO;
using System.Text;

namespace pridaTia
{
    public class ReportControlDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSystemControl;
        protected System.Web.UI.WebControls.DropDownList cmbControl;
        protected System.Web.UI.WebControls.TextBox txtControlId;
        protected System.Web.UI.WebControls.Label lblUserControlName;
        protected System.Web.UI.WebControls.TextBox txtControlName;
        protected System.Web.UI.WebControls.Label lblParameter;
        protected System.Web.UI.WebControls.TextBox txtParameter;
        protected System.Web.UI.WebControls.Label lblReference;
        protected System.Web.UI.WebControls.TextBox txtRefColumn;
        protected System.Web.UI.WebControls.CheckBox chkApplicable;        
        protected System.Web.UI.WebControls.CheckBox chkCriteria;
        protected System.Web.UI.WebControls.CheckBox chkIsInvCount;
        protected System.Web.UI.WebControls.CheckBox chkIsDateControl;
        protected System.Web.UI.WebControls.CheckBox chkIsSelrarenApp;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Helper whose FillCombo, ReturnScaler and ExecuteSQLQuery supply the combo list, the
        /// audit month string and the month-table creation.
        /// </summary>
        GenClass genObj = new GenClass();
        /// <summary>
        /// Audit rows of TableName, ColumnName, OldValue and NewValue. It holds the original values
        /// in Update mode, carried across the postback through ViewState, and the inserted values
        /// on Add.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Opened and closed inside Page_Load. cmbControl_SelectedIndexChanged reopens it if it is
        /// closed, and the save handlers replace it with new connections.
        /// </summary>
        private OdbcConnection con;
        private OdbcCommand cmd;
        string insertSql = "";
        string strQuery = "";
        /// <summary>
        /// Only the exact text "Update" selects the update layout; any other value, or none, gives
        /// the add layout.
        /// </summary>
        string Mode;
        Export exp = new Export();
        private OdbcCommand cmd1;
        OdbcDataReader rdr;
        string strLoginId;
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Read from config when the page object is built. A missing setting converts to false,
        /// which sends failed access checks to DynamicLogin.html instead of DefaultOkta.aspx.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Typed view of the request's profile; the cast fails if Context.Profile is not a
        /// DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set only by checkAccess when the user lacks a grant. Each request gets a new page
        /// instance, so it starts at false.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {
            //Check for access rights
            checkAccess();
            // Stops here so that no database work or form filling happens for a request already
            // redirected to Menu.aspx.
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Columns are added on every request, postbacks included, so btnSave_Click has a
                // table to add rows to. In Update mode btnUpdate_Click replaces this table with
                // the copy from ViewState.
                InitializeMasterInfoTable();
                cmbControl.Focus();
                strLoginId = (string)Session["LoginId"];
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();
                // Read once per request. HandlePageMode uses it only on the first request, while
                // LogEntry reads the raw query value itself.
                Mode = Request.QueryString["Mode"];
                // The Selraren flag and the form contents are filled only on the first request. On
                // a postback the form keeps the values the user posted.
                if (!Page.IsPostBack)
                {
                    HandleSelrarenAppSettings();
                    HandlePageMode();
                }
                // Runs on postbacks too, after the first-request setup, so the button enabling
                // from the role file is applied on every request.
                LoadUserRoleAccess();
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught and logged; the finally block closes the connection
                // either way.
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page_Load ", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }

        }

        private void InitializeMasterInfoTable()
        {
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
        }

        private void HandleSelrarenAppSettings()
        {
            // Reads one setting. Only the value FALSE, in any letter case, forces the Selraren
            // checkbox unchecked and disabled; any other value leaves the checkbox untouched.
            OdbcCommand settingCmd = new OdbcCommand("select Name from SETTINGS where Id= 'SelrarenApp'", con);
            string strSelrarenAppSettingValue = settingCmd.ExecuteScalar().ToString();
            if (!string.IsNullOrEmpty(strSelrarenAppSettingValue) && strSelrarenAppSettingValue.ToUpper() == "FALSE")
            {
                chkIsSelrarenApp.Checked = false;
                chkIsSelrarenApp.Enabled = false;
            }
        }

        private void HandlePageMode()
        {
            if (Mode == "Update")
            {
                SetupForUpdateMode();
            }
            else
            {
                SetupForAddMode();
            }
        }

        private void SetupForUpdateMode()
        {
            // The control id cannot change on update. The combo only shows it and supplies the key
            // that btnUpdate_Click and cmbControl_SelectedIndexChanged read from
            // SelectedItem.Text.
            cmbControl.Enabled = false;
            btnSave.Visible = false;
            btnUpdate.Visible = true;
            txtControlId.Visible = false;
            cmbControl.Visible = true;

            // Without a ControlName query value nothing is loaded, and no original values are put
            // into ViewState.
            if (!string.IsNullOrEmpty(Request.QueryString["ControlName"]))
            {
                PopulateControlData();
            }
            lblTitle.Text = "Update";
        }

        private void SetupForAddMode()
        {
            btnSave.Visible = true;
            btnUpdate.Visible = false;
            txtControlId.Visible = true;
            cmbControl.Visible = false;
            lblTitle.Text = "Add";
            // MyValidation runs in the browser before the postback; if it returns false, the Save
            // click is cancelled.
            btnSave.Attributes.Add("onclick", "return MyValidation()");
        }

        private void PopulateControlData()
        {
            string strCategory;
            DataSet DS;
            // Because DataTextField is ControlId, the combo lists control ids, ordered by their
            // names. The placeholder inserted below takes index 0.
            strCategory = "select ControlId, ControlName from reportcontrolmaster order by controlname";
            DS = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Category", strCategory);
            cmbControl.DataSource = DS;
            cmbControl.DataTextField = "ControlId";
            cmbControl.DataValueField = "";
            cmbControl.DataBind();
            cmbControl.Items.Insert(0, "Select A Group");
            // Loads the row whose name equals the ControlName query value; only the first matching
            // row is read.
            strQuery = "select * from ReportControlMaster where ControlName = ?";
            cmd1 = new OdbcCommand(strQuery, con);
            cmd1.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Request.QueryString["ControlName"];
            rdr = cmd1.ExecuteReader();
            if (rdr.Read())
            {
                PopulateMasterInfoFromReader(rdr);
                // Stored only when a row was found. It keeps the original values across the
                // postback so btnUpdate_Click can compare them with what the user submits.
                ViewState["dtMasterInfo"] = dtMasterInfo;
            }
        }

        private void PopulateMasterInfoFromReader(OdbcDataReader rdr)
        {
            txtControlName.Text = rdr["ControlName"].ToString();
            txtParameter.Text = rdr["Parameter"].ToString();
            // Selects the combo item matching this row's id, which fixes the key the later update
            // uses.
            cmbControl.SelectedValue = rdr["ControlId"].ToString();
            // Bit columns come back as booleans whose text is True or False, which bool.Parse
            // accepts. These three are parsed directly, while the two below keep the checkbox's
            // current state when the column is NULL.
            chkApplicable.Checked = bool.Parse(rdr["IsApplicable"].ToString());
            chkCriteria.Checked = bool.Parse(rdr["IsCriteria"].ToString());
            txtRefColumn.Text = rdr["ReferenceColumn"].ToString();
            chkIsInvCount.Checked = bool.Parse(rdr["IsInvCount"].ToString());

            if (rdr["IsDateControl"] != null && rdr["IsDateControl"] != DBNull.Value)
            {
                chkIsDateControl.Checked = bool.Parse(rdr["IsDateControl"].ToString());
            }

            if (rdr["IsSelrarenOrder"] != null && rdr["IsSelrarenOrder"] != DBNull.Value)
            {
                chkIsSelrarenApp.Checked = bool.Parse(rdr["IsSelrarenOrder"].ToString());
            }

            // Row order here is a contract. btnUpdate_Click writes NewValue by index 0–7 in
            // exactly this order: ControlName, IsApplicable, Parameter, IsCriteria,
            // ReferenceColumn, IsInvCount, IsDateControl, IsSelrarenOrder. Reordering or inserting
            // rows mislabels the audit.
            dtMasterInfo.Rows.Add("CompanyDetails", "ControlName", rdr["ControlName"].ToString(), "");
            dtMasterInfo.Rows.Add("CompanyDetails", "IsApplicable", rdr["IsApplicable"].ToString(), "");
            dtMasterInfo.Rows.Add("CompanyDetails", "Parameter", rdr["Parameter"].ToString(), "");
            // IsCriteria, IsDateControl and IsSelrarenOrder are passed as raw values and stored as
            // text in the string-typed column. A NULL reads back as empty text, so
            // ProcessOldNewValues logs it as changed against a posted False.
            dtMasterInfo.Rows.Add("CompanyDetails", "IsCriteria", rdr["IsCriteria"], "");
            dtMasterInfo.Rows.Add("CompanyDetails", "ReferenceColumn", rdr["ReferenceColumn"].ToString(), "");
            dtMasterInfo.Rows.Add("CompanyDetails", "IsInvCount", rdr["IsInvCount"].ToString(), "");
            dtMasterInfo.Rows.Add("CompanyDetails", "IsDateControl", rdr["IsDateControl"], "");
            dtMasterInfo.Rows.Add("CompanyDetails", "IsSelrarenOrder", rdr["IsSelrarenOrder"], "");
        }

        private void LoadUserRoleAccess()
        {
            // The role file is chosen by login id, as treeimgs\<LoginId>RoleAccess.XML; the node
            // values in it become the items of lbNodes.
            XmlTextReader tree = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            tree.WhitespaceHandling = WhitespaceHandling.None;
            tree.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(tree);
            tree.Close();
            XmlNode xnod = doc.DocumentElement;
            // Flattens the whole tree into lbNodes before the checks below scan it.
            AddWithChildren(xnod, 1);
            foreach (ListItem li in lbNodes.Items)
            {
                // Matching is on exact item text. These checks only enable the buttons; they never
                // disable them.
                if (li.ToString() == "Report Control Master - Add")
                {
                    btnSave.Enabled = true;
                }
                else if (li.ToString() == "Report Control Master - Edit")
                {
                    btnUpdate.Enabled = true;
                }
            }
        }

        private void checkAccess()
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                string strAccessQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strAccessQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // All slashes are stripped, so a FilePath of /app/ReportControlDetails.aspx is
                // matched against the Url value appReportControlDetails.aspx.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is granted when the user has a grant row for this page, or when the page
                // is not in CONTROLMASTER at all. Only a registered page without a grant is
                // refused.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user have access rights");
                }
                else
                {
                    exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", "user does not have access rights");
                    // Passing false means Redirect does not abort the thread. CompleteRequest then
                    // skips the remaining pipeline events, but checkAccess still returns to
                    // Page_Load, so isAccessDenied is set: Page_Load stops and every handler
                    // returns at once.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any exception in the check, a failed connection included, sends the user to the
                // login page that IsOktaLogin selects.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ReportControlDetails.aspx.cs :Page Load ", ex.ToString());
            }
        }
        /// <summary>
        /// Walks the XML tree depth first, in document order, and adds the Value of each node that
        /// has one. Element nodes have a null Value, so mostly text content is listed. Attributes
        /// are not visited because they are not child nodes.
        /// </summary>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            System.Xml.XmlNode xnod1;
            string strText = xnod.Value;

            if (strText != null)
            {
                lbNodes.Items.Add(strText);
            }
            // Only element nodes are descended into.
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    for (xnod1 = xnod.FirstChild; xnod1 != null; xnod1 = xnod1.NextSibling)
                    {
                        AddWithChildren(xnod1, intLevel + 1);
                    }
                }
            }
        }
        protected void btnSave_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            int intCount = 0;
            try
            {

                // The start row is written before any check, so a rejected duplicate leaves a
                // start row with no closing row.
                WriteToSelsalixAuditLog("Logging in for Report Control Master Add");

                // Duplicates are found by ControlId only. For example, a count of 1 for the typed
                // id blocks the insert and disables Save.
                strQuery = "select count(*) from ReportControlMaster where ControlId = ?";
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = txtControlId.Text;

                intCount = int.Parse(cmd.ExecuteScalar().ToString());
                if (intCount >= 1)
                {
                    lblMessage.Text = "Item Already Exist.";
                    btnSave.Enabled = false;
                }
                else
                {
                    // The insert runs on a new connection. IsAreaLevel is not on the form and is
                    // always written as 0.
                    insertSql = "insert into ReportControlMaster(ControlName,ControlId,IsApplicable,IsAreaLevel,Parameter,IsCriteria,ReferenceColumn,IsInvCount,IsDateControl,IsSelrarenOrder) values(?,?,?,?,?,?,?,?,?,?)";
                    con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    con.Open();
                    cmd = new OdbcCommand(insertSql, con);
                    cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = txtControlName.Text;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = txtControlId.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsApplicable", OdbcType.Bit)).Value = chkApplicable.Checked;
                    cmd.Parameters.Add(new OdbcParameter("IsAreaLevel", OdbcType.Int)).Value = 0;
                    cmd.Parameters.Add(new OdbcParameter("Parameter", OdbcType.VarChar)).Value = txtParameter.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsCriteria", OdbcType.Bit)).Value = chkCriteria.Checked;
                    cmd.Parameters.Add(new OdbcParameter("ReferenceColumn", OdbcType.VarChar)).Value = txtRefColumn.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsInvCount", OdbcType.Bit)).Value = chkIsInvCount.Checked;
                    cmd.Parameters.Add(new OdbcParameter("IsDateControl", OdbcType.Bit)).Value = chkIsDateControl.Checked;
                    cmd.Parameters.Add(new OdbcParameter("IsSelrarenOrder", OdbcType.Bit)).Value = chkIsSelrarenApp.Checked;
                    cmd.ExecuteNonQuery();
                    // Keeps the id-to-name lookup in step with the new row.
                    ReportControlMaster.DicReportControlMaster.Add(txtControlId.Text, txtControlName.Text);
                    Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
                    lblMessage.Text = "Save Successful";
                    #region Activity log
                    // Insert audit rows have an empty OldValue. There are nine of them here,
                    // ControlId included, against the eight kept for Update mode.
                    dtMasterInfo.Rows.Add("CompanyDetails", "ControlName", "", txtControlName.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "ControlId", "", txtControlId.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsApplicable", "", chkApplicable.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "Parameter", "", txtParameter.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsCriteria", "", chkCriteria.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "ReferenceColumn", "", txtRefColumn.Text);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsInvCount", "", chkIsInvCount.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsDateControl", "", chkIsDateControl.Checked);
                    dtMasterInfo.Rows.Add("CompanyDetails", "IsSelrarenOrder", "", chkIsSelrarenApp.Checked);
                    // An empty operation type with no Mode query value gives the insert layout
                    // CompanyDetails_I_[...]. When a Mode value is present, the rows go through
                    // the old/new comparison instead.
                    LogEntry(dtMasterInfo, "");
                    #endregion

                    WriteToSelsalixAuditLog("Logging out for Report Control Master Add");

                    // Clicks btnSearch on the opener window to refresh its list, then closes the
                    // popup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are logged here, and they also get an exception row in the
                // audit table. The finally block closes whichever connection con holds last.
                exp.WriteToLog("ReportControlDetails.aspx.cs :btnSave ", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for Report Control Master Add with Exception");
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        protected void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                WriteToSelsalixAuditLog("Logging in for Report Control Master Update");

                int intCount = 0;
                // Checks that no other control already uses the typed name. The edited row is
                // excluded by its id, so keeping the same name passes, while renaming to a name
                // held by a different id counts 1 and stops the update.
                strQuery = "select count(*) from ReportControlMaster where ControlName = ? AND ControlId <> ?";
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = txtControlName.Text;
                // The id comes from the combo's item text, which holds ControlId because of the
                // DataTextField binding.
                cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = cmbControl.SelectedItem.Text;
                intCount = int.Parse(cmd.ExecuteScalar().ToString());
                // Restores the original values saved by PopulateControlData, replacing the empty
                // table built in Page_Load.
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                if (intCount >= 1)
                {
                    lblMessage.Text = "Item Already Exist";
                    btnSave.Enabled = false;
                }
                else
                {
                    insertSql = "";
                    // ODBC parameters are positional, so the Add calls below must follow the order
                    // of the question marks, with ControlId last for the WHERE clause.
                    insertSql = "Update ReportControlMaster set ControlName = ?, isapplicable=?, Parameter=?, IsCriteria=?, ReferenceColumn=?, IsInvCount= ?,IsDateControl = ?,IsSelrarenOrder = ? where ControlId= ?";
                    con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    con.Open();
                    cmd = new OdbcCommand(insertSql, con);
                    cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = txtControlName.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsApplicable", OdbcType.Bit)).Value = chkApplicable.Checked;
                    cmd.Parameters.Add(new OdbcParameter("Parameter", OdbcType.VarChar)).Value = txtParameter.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsCriteria", OdbcType.Bit)).Value = chkCriteria.Checked;
                    cmd.Parameters.Add(new OdbcParameter("ReferenceColumn", OdbcType.VarChar)).Value = txtRefColumn.Text;
                    cmd.Parameters.Add(new OdbcParameter("IsInvCount", OdbcType.Bit)).Value = chkIsInvCount.Checked;
                    cmd.Parameters.Add(new OdbcParameter("IsDateControl", OdbcType.Bit)).Value = chkIsDateControl.Checked;
                    cmd.Parameters.Add(new OdbcParameter("IsSelrarenOrder", OdbcType.Bit)).Value = chkIsSelrarenApp.Checked;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = cmbControl.SelectedItem.Text;
                    cmd.ExecuteNonQuery();
                    // Updates the cached name for this id.
                    ReportControlMaster.DicReportControlMaster[cmbControl.SelectedItem.Text] = txtControlName.Text;
                    Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
                    lblMessage.Text = "Update Successful";
                    #region Activity log
                    // Checkbox values are stored as text such as True. An unchanged flag whose old
                    // text was True therefore compares equal in ProcessOldNewValues and is left
                    // out of the log.
                    dtMasterInfo.Rows[0]["NewValue"] = txtControlName.Text;
                    dtMasterInfo.Rows[1]["NewValue"] = chkApplicable.Checked;
                    dtMasterInfo.Rows[2]["NewValue"] = txtParameter.Text;
                    dtMasterInfo.Rows[3]["NewValue"] = chkCriteria.Checked;
                    dtMasterInfo.Rows[4]["NewValue"] = txtRefColumn.Text;
                    dtMasterInfo.Rows[5]["NewValue"] = chkIsInvCount.Checked;
                    dtMasterInfo.Rows[6]["NewValue"] = chkIsDateControl.Checked;
                    dtMasterInfo.Rows[7]["NewValue"] = chkIsSelrarenApp.Checked;
                    LogEntry(dtMasterInfo, "");
                    #endregion 
                    WriteToSelsalixAuditLog("Logging out for Report Control Master Update");

                    // Clicks btnSelectedRecord on the opener window, then closes the popup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :btnUpdate ", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for Report Control Master Update with exception");
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Closes the popup in the browser without any database work.
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        protected void cmbControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // The name and Applicable flag are cleared first, so a failed lookup leaves them
                // empty.
                txtControlName.Text = "";
                chkApplicable.Checked = false;
                strQuery = "select * from ReportControlMaster where ControlId = ?";
                // Page_Load closed con in its finally block, so it is reopened here.
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = cmbControl.SelectedItem.Text;
                rdr = cmd1.ExecuteReader();
                if (rdr.Read())
                {
                    if (rdr["ControlName"].ToString() != "")
                    {
                        txtControlName.Text = rdr["ControlName"].ToString();
                    }
                    else
                    {
                        txtControlName.Text = "";
                    }
                    if (rdr["ControlId"].ToString() != "")
                    {
                        txtParameter.Text = rdr["ControlId"].ToString();
                    }
                    else
                    {
                        txtParameter.Text = "";
                    }
                    chkApplicable.Checked = bool.Parse(rdr["IsApplicable"].ToString());
                    chkCriteria.Checked = bool.Parse(rdr["IsCriteria"].ToString());
                }
                else
                {
                    txtControlName.Text = "";
                    txtParameter.Text = "";
                }
                // Save is enabled only when a name was found for the selected id.
                if (txtControlName.Text != "")
                {
                    btnSave.Enabled = true;
                }
                else
                {
                    btnSave.Enabled = false;
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :cmbControl_SelectedIndexChanged ", ex.ToString());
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
        /// Builds old and new value strings of the form prefix[Column:value;...] from MasterData.
        /// The Mode query value and the operation type choose the update, delete or insert layout.
        /// Afterwards, a log message records whether any text resulted.
        /// </summary>
        private void LogEntry(DataTable MasterData, string strOperationType)
        {
            var strOldValue = new StringBuilder();
            var strNewValue = new StringBuilder();
            if (!string.IsNullOrEmpty(Request.QueryString["Mode"]))
            {
                HandleNonEmptyMode(MasterData, strOperationType, strOldValue, strNewValue);
            }
            else
            {
                HandleEmptyMode(MasterData, strNewValue);
            }

            // Runs after the prefix has been inserted: it drops the trailing semicolon and closes
            // the bracket. For example, ControlName old Alpha and new Beta gives
            // CompanyDetails_U_[ControlName:Alpha] and CompanyDetails_U_[ControlName:Beta].
            FinalizeStringBuilder(strOldValue);
            FinalizeStringBuilder(strNewValue);
            LogResults(strOldValue, strNewValue);
        }

        private void HandleNonEmptyMode(DataTable MasterData, string strOperationType, StringBuilder strOldValue, StringBuilder strNewValue)
        {
            // Both callers on this page pass an empty operation type, so this branch is the one
            // taken whenever Mode is present.
            if (string.IsNullOrWhiteSpace(strOperationType))
            {
                ProcessOldNewValues(MasterData, strOldValue, strNewValue);
                AddPrefixIfNotEmpty(strOldValue, "CompanyDetails_U_");
                AddPrefixIfNotEmpty(strNewValue, "CompanyDetails_U_");
            }
            else
            {
                // The delete layout records only old values, so the new string stays empty.
                strNewValue.Clear();
                ProcessOldValues(MasterData, strOldValue);
                AddPrefixIfNotEmpty(strOldValue, "CompanyDetails_D_");
            }
        }

        private void HandleEmptyMode(DataTable MasterData, StringBuilder strNewValue)
        {
            ProcessNewValues(MasterData, strNewValue);
            AddPrefixIfNotEmpty(strNewValue, "CompanyDetails_I_");
        }

        /// <summary>
        /// Only rows whose trimmed old and new text differ are appended, to both builders in the
        /// same order, so the two strings list the same columns.
        /// </summary>
        private void ProcessOldNewValues(DataTable MasterData, StringBuilder strOldValue, StringBuilder strNewValue)
        {
            foreach (DataRow dr in MasterData.Rows)
            {
                var strColumnName = dr["ColumnName"].ToString().Trim();
                var strOld = dr["OldValue"].ToString().Trim();
                var strNew = dr["NewValue"].ToString().Trim();

                // An ordinal, case-sensitive comparison of text, so true and True count as a
                // change.
                if (strOld != strNew)
                {
                    strOldValue.Append(strColumnName + ":" + strOld + ";");
                    strNewValue.Append(strColumnName + ":" + strNew + ";");
                }
            }
        }

        private void ProcessOldValues(DataTable MasterData, StringBuilder strOldValue)
        {
            // Every row is appended, whether changed or not.
            foreach (DataRow dr in MasterData.Rows)
            {
                var strColumnName = dr["ColumnName"].ToString().Trim();
                var strOld = dr["OldValue"].ToString().Trim();
                strOldValue.Append(strColumnName + ":" + strOld + ";");
            }
        }

        private void ProcessNewValues(DataTable MasterData, StringBuilder strNewValue)
        {
            // Every row is appended; the old values play no part here.
            foreach (DataRow dr in MasterData.Rows)
            {
                var strColumnName = dr["ColumnName"].ToString().Trim();
                var strNew = dr["NewValue"].ToString().Trim();
                strNewValue.Append(strColumnName + ":" + strNew + ";");
            }
        }

        /// <summary>
        /// An empty builder gets no prefix, so a comparison that finds no changes ends as an empty
        /// string.
        /// </summary>
        private void AddPrefixIfNotEmpty(StringBuilder sb, string prefix)
        {
            if (sb.Length > 0)
            {
                sb.Insert(0, prefix + "[");
            }
        }

        /// <summary>
        /// Drops the last character, which is the semicolon that ends every appended entry.
        /// </summary>
        private void FinalizeStringBuilder(StringBuilder sb)
        {
            if (sb.Length > 0)
            {
                sb.Length--;
                sb.Append("]");
            }
        }

        /// <summary>
        /// Logs a fixed message that tells whether both strings came out empty.
        /// </summary>
        private void LogResults(StringBuilder strOldValue, StringBuilder strNewValue)
        {
            if (string.IsNullOrEmpty(strOldValue.ToString()) && string.IsNullOrEmpty(strNewValue.ToString()))
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :LogEntry ", "strOldValue and strNewValue empty");
            }
            else
            {
                exp.WriteToLog("ReportControlDetails.aspx.cs :LogEntry ", "strOldValue and strNewValue not empty");
            }
        }

        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            try
            {
                // Builds a year followed by a two-digit month. Month 7 gives "07", so the audit
                // table name becomes SelsalixAuditLog_ plus the year plus "07".
                string strAuditMonthYear = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // Checks whether this month's table exists. If ReturnScaler fails, it returns an
                // empty string, which is not "0", so no creation is tried.
                string strExistingTable = "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = ?";
                OdbcCommand cmdExistingTable = new OdbcCommand(strExistingTable);
                cmdExistingTable.Parameters.Add(new OdbcParameter("TABLE_NAME", OdbcType.VarChar)).Value = "SelsalixAuditLog_" + strAuditMonthYear + "";
                string strAuditTable = ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], cmdExistingTable);
                if (strAuditTable == "0")
                {
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }
                // The table name is built from the month string the database computed, and the
                // values are passed as positional parameters in column order.
                strQuery = "insert into SelsalixAuditLog_" + strAuditMonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
                OdbcCommand cmdAudit = new OdbcCommand(strQuery);
                cmdAudit.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmdAudit.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["ID"];
                // The web server's clock supplies ChangeDateTime, while the table month comes from
                // the database clock.
                cmdAudit.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.VarChar)).Value = DateTime.Now;
                cmdAudit.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                cmdAudit.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                cmdAudit.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "''";
                cmdAudit.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "''";
                cmdAudit.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "''";
                cmdAudit.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                cmdAudit.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                // The commands here are built without a connection; ExecuteSQLQuery and
                // ReturnScaler each attach and open a new one.
                ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], cmdAudit);
            }
            catch (Exception expManual)
            {
                // Every exception is logged and swallowed here, so an audit failure does not stop
                // the save or update that called this method.
                exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", expManual.ToString()); 
            }
        }

        /// <summary>
        /// Runs a prepared command on its own connection and returns true when it completes, or
        /// false on an ODBC error. The session values ErrorLocation and ErrorPosition show how far
        /// it got.
        /// </summary>
        public bool ExecuteSQLQuery(string ConnectionString, OdbcCommand cmd)
        {
            HttpContext.Current.Session["ErrorLocation"] = "ReportControlDetails, ExecuteSQLQuery Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection con = new OdbcConnection();
            try
            {
                con.ConnectionString = ConnectionString;
                con.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                cmd.Connection = con;
                cmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
                cmd.Dispose();
                con.Close();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("ReportControlDetails, ExecuteSQLQuery Function", ex.Message.ToString());
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first column of the first row as text. It returns an empty string when there
        /// is no row, the value is NULL, or an ODBC error occurs.
        /// </summary>
        public string ReturnScaler(string connectionString, OdbcCommand cmd)
        {
            string result = "";
            OdbcConnection con = new OdbcConnection(connectionString);
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "ReportControlDetails, ReturnScaler Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                con.Open();
                // A CommandTimeout of 0 lets the command wait without limit.
                cmd.CommandTimeout = 0;
                cmd.Connection = con;
                object obj = cmd.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    result = obj.ToString();
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("ReportControlDetails, ReturnScaler Function", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return result;
        }
    }
}
