/*
 * Backs a pop-up page that shows one supplier link record for a distributor and lets the user
 * point it at another supplier or undo the link. Page_Load first checks the user's rights against
 * CONTROLMASTER and CONTROLACCESSRIGHTS. It then blocks editing while the ISPOSTLINKRUNNING
 * setting is TRUE, and otherwise fills the instance fields from the query string or, when a
 * UniqueID is given, from SupplierLink or SupplierLOG. Those fields, UniqueID and TableName are
 * rebuilt on every request, because the update and delete click handlers run after Page_Load on a
 * postback and read them. The SupplierLink_BulkUpdate setting chooses between two paths: passing
 * one row to a SQL Server stored procedure, or running ODBC statements that move rows between
 * purchases and unlinkedpurchases.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using System.Data.SqlClient;


namespace pridaTia
{
    /// <summary>
    /// Marks the page as needing session state; Page_Load reads LoginId from Session and stores
    /// valuesBeforeOperation there for the click handlers to put into the audit text.
    /// </summary>
    public class NewSuppLink : System.Web.UI.Page, IRequiresSessionState
    {

        #region Controls
        /// <summary>
        /// Its Init handler calls Redirect before Page_Load runs, so that call happens ahead of the
        /// rights check below.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected Label errLbl;
        protected Label lblSupplierCode;
        protected Label txtCode;
        protected Label lblSupplierName;
        protected Label txtName;
        protected Label lblLicenceType;
        protected Label txtLicenceType;
        protected Label lblLicenceNo;
        protected Label txtLicenceNo;
        protected Label lblArea;
        protected Label txtArea;
        protected Label lblSupplier;
        /// <summary>
        /// Bound on the first request to SupplierMaster ids with the user name as text; index 0 is
        /// the inserted "Select Supplier" prompt, which both handlers treat as no choice.
        /// </summary>
        protected DropDownList cmbSupplierName;
        protected TextBoxWatermarkExtender TextBoxWatermarkExtender2;
        protected TextBox txtSupplier;
        protected AutoCompleteExtender aceCname;
        /// <summary>
        /// When it holds any value, btUpdate_Click uses it as the new target supplier id in
        /// preference to the drop-down.
        /// </summary>
        protected HiddenField hdfSupplierid;
        protected Button btUpdate;
        protected Button btDelete;
        protected Button btCancel;
        protected HtmlForm Form1;
        #endregion Controls

        #region Members
        /// <summary>
        /// Values of the record being edited. They start from the query string and are overwritten
        /// from the database row when UniqueID is present. As instance fields they are lost between
        /// requests, so Page_Load must rebuild them before a click handler reads them.
        /// </summary>
        string distId, suppCode, suppName, liscType, liscNo, suppId, area;
        string connectionString;
        /// <summary>
        /// Id of the SupplierLink or SupplierLOG row; it stays 0 when the query string has no
        /// UniqueID, and that 0 is what Update and the delete handler then send.
        /// </summary>
        int UniqueID;
        /// <summary>
        /// Opened in Page_Load only when a UniqueID is given; the delete and update paths create
        /// their own connections from connectionString.
        /// </summary>
        OdbcConnection con;
        Addlink link = new Addlink();
        Export exp = new Export();
        GenClass genObj = new GenClass();
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Used only for the rights check at the top of Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Decides which table's row is read and updated; compared upper-cased with SUPPLIERLINK
        /// and SUPPLIERLOG.
        /// </summary>
        string TableName = string.Empty;
        /// <summary>
        /// Session LoginId of the current user, written into UserId by the non-bulk UPDATE
        /// statements.
        /// </summary>
        string strLoginId = string.Empty;
        string valuesAfterOperation = string.Empty;
        OdbcCommand cm;
        string query = string.Empty;
        /// <summary>
        /// Read from app settings when the page object is built; Convert.ToBoolean gives false for
        /// a missing key and throws for text other than true or false.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Set only on the redirect path of the rights check; both click handlers return at once
        /// when it is true.
        /// </summary>
        bool _accessDenied = false;
        #endregion
        #region Web Events
        /// <summary>
        /// Hides Page.Profile with a typed cast of the current context profile.
        /// </summary>
        protected new DefaultProfile Profile
        {
            get { return (DefaultProfile)(HttpContext.Current.Profile); }
        }
        /// <summary>
        /// Hides Page.ApplicationInstance with a typed cast of the current application object.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)(HttpContext.Current.ApplicationInstance); }
        }

        #endregion Web Events

        #region Event Handlers
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Runs on every request, including postbacks. It gates access, checks the post-link lock,
        /// and restores the record fields that the click handlers need, since they run after Load.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Opened per request and closed after the check succeeds.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string PagePath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the Session LoginId user has a rights row for the
                // CONTROLMASTER entry whose Url equals this page's path with every slash removed.
                // For example, /NewSuppLink.aspx becomes NewSuppLink.aspx, and
                // /app/NewSuppLink.aspx becomes appNewSuppLink.aspx.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                                "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? " +
                                "and CONTROLACCESSRIGHTS.ControlId = " +
                                "(select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PagePath.Replace("/", "");


                // A null result here means the page has no CONTROLMASTER row at all, so it is not
                // a controlled page.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = PagePath.Replace("/", "");

                // Because || short-circuits, cmdUrl runs only when cm found no rights row. Access
                // is refused only when the page is registered and the user has no row for it.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                //The user has rights on this control, or the page is not a security control
                {
                    //Continue with existing page operation
                    exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User have access rights");
                }
                else
                //This involves security control and the user does not have rights
                {
                    exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User do not have access rights");
                    _accessDenied = true;
                    // Passing false avoids ending the request with a thread abort. CompleteRequest
                    // skips the later pipeline stages, but the page's own events still run, which
                    // is why _accessDenied is checked afterwards and in each click handler.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any exception during the rights check sends the user to a login page chosen by
                // the login-mode setting; the one-argument Redirect ends the response.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load()", ex.ToString());
            }

            // Stops before any data is loaded; the flag also keeps the click handlers from doing
            // work later in this request.
            if (_accessDenied)
            {
                return;
            }

           
            
           
            try
            {
                // Kept in a field because Update and btDelete_Click build their ODBC connections
                // from it.
                connectionString = ConfigurationManager.AppSettings["ConnectionString"];
                con = new OdbcConnection();
                con.ConnectionString = connectionString;
                strLoginId = (string)Session["LoginId"];
                string TimePerFormBackup;
                string backupPeriodSql = "";

                
                // Editing is blocked while this setting reads TRUE in any letter case.
                backupPeriodSql = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
                TimePerFormBackup = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], backupPeriodSql);
                string whereclause = string.Empty;

                // When blocked, both action buttons are disabled and Page_Load returns before the
                // fields are filled, so the labels and drop-down stay empty on a first request.
                if (TimePerFormBackup.ToUpper() == "TRUE")
                {
                    btUpdate.Enabled = false;
                    btDelete.Enabled = false;
                    errLbl.Text = "Changing Link not allowed, PostLink is Running";
                    return;
                }

                // Query-string values are the defaults; a row found by UniqueID below replaces
                // them. On a postback the form posts to the same URL, so these keys are still
                // present.
                distId = Request.QueryString["DistributorId"];
                suppCode = Request.QueryString["SupplierCode"];
                suppName = Request.QueryString["SupplierName"];
                liscType = Request.QueryString["LicenceType"];
                liscNo = Request.QueryString["LicenceNo"];
                suppId = Request.QueryString["SupplierId"];
                area = Request.QueryString["Area"];
                // Clears the context key sent with the auto-complete requests of aceCname.
                aceCname.ContextKey = "";

                connectionString = ConfigurationManager.AppSettings["ConnectionString"];


                // UniqueID must parse as an Int32 and TableName must be present whenever UniqueID
                // is; otherwise Convert or ToString throws, and the catch at the end of Page_Load
                // logs it before any label is filled.
                if (Request.QueryString["UniqueID"] != null &&
                Request.QueryString["UniqueID"].ToString() != string.Empty)
                {
                    UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
                    TableName = Request.QueryString["TableName"].ToString();
                    con.Open();
                    OdbcCommand cmd = new OdbcCommand();
                    OdbcDataReader dr = null;
                    cmd.Connection = con;

                    // The setting must read true or false; Convert.ToBoolean throws for other
                    // text, which skips the rest of the loading.
                    string BulkUpdateOption = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'SupplierLink_BulkUpdate'");
                    bool blkUpdateOption = Convert.ToBoolean(BulkUpdateOption);
                    if (blkUpdateOption)
                    {
                        // In bulk mode the row is always read from SupplierLink, whatever
                        // TableName says; FromDate comes straight from the column and ToDate is
                        // always null.
                        cmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLink.Code, SupplierLink.Name, " +
                                  "SupplierLink.LicenceType, SupplierLink.LicenceNo, " +
                                  "SupplierLink.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLink.Pincode, SupplierLink.Address,FromDate, " +
                                  "cast(Null as varchar(20)) as ToDate, HasSales,IsLinkUpdated,SupplierLink.UserId,SupplierLink.LastEditDate " +
                                  "FROM  pSupplier, SupplierLink, pdistributor " +
                                  "WHERE pSupplier.Supplierid=SupplierLink.targetid " +
                                  "and SupplierLink.distributorid=pdistributor.distributorid " +
                                  "and SupplierLink.ID = ?";
                        cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                        dr = cmd.ExecuteReader();
                        // If no row matches UniqueID, the query-string values stay in place.
                        if (dr.Read())
                        {
                            distId = dr["DistributorId"].ToString();
                            suppCode = dr["Code"].ToString();
                            suppName = dr["Name"].ToString();
                            liscType = dr["LicenceType"].ToString();
                            liscNo = dr["LicenceNo"].ToString();
                            suppId = dr["TargetId"].ToString();
                            area = dr["Area"].ToString();
                        }
                    }
                    else
                    {
                        // Without bulk mode, SupplierLink rows report InsertDate as FromDate, and
                        // any TableName other than SUPPLIERLINK reads SupplierLOG instead.
                        if (TableName.ToUpper() == "SUPPLIERLINK")
                        {
                            cmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLink.Code, SupplierLink.Name, " +
                                      "SupplierLink.LicenceType, SupplierLink.LicenceNo, " +
                                      "SupplierLink.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLink.Pincode, SupplierLink.Address,InsertDate as FromDate, " +
                                      "cast(Null as varchar(20)) as ToDate, HasSales,IsLinkUpdated,SupplierLink.UserId,SupplierLink.LastEditDate " +
                                      "FROM  pSupplier, SupplierLink, pdistributor " +
                                      "WHERE pSupplier.Supplierid=SupplierLink.targetid " +
                                      "and SupplierLink.distributorid=pdistributor.distributorid " +
                                      "and SupplierLink.ID = ?";
                            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                            dr = cmd.ExecuteReader();
                            if (dr.Read())
                            {
                                distId = dr["DistributorId"].ToString();
                                suppCode = dr["Code"].ToString();
                                suppName = dr["Name"].ToString();
                                liscType = dr["LicenceType"].ToString();
                                liscNo = dr["LicenceNo"].ToString();
                                suppId = dr["TargetId"].ToString();
                                area = dr["Area"].ToString();
                            }
                        }
                        else
                        {
                            // SupplierLOG names its licence column LicenceNumber and has its own
                            // ToDate column, unlike SupplierLink.
                            cmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLOG.Code, SupplierLOG.Name, " +
                              "SupplierLOG.LicenceType, SupplierLOG.LicenceNumber, " +
                              "SupplierLOG.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLOG.Pincode, SupplierLOG.Address,FromDate, " +
                              "ToDate, HasSales,IsLinkUpdated,SupplierLOG.UserId,SupplierLOG.LastEditDate " +
                              "FROM  pSupplier, SupplierLOG, pdistributor " +
                              "WHERE pSupplier.Supplierid=SupplierLOG.targetid " +
                              "and SupplierLOG.distributorid=pdistributor.distributorid " +
                              "and SupplierLOG.ID = ?";

                            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                            dr = cmd.ExecuteReader();
                            if (dr.Read())
                            {
                                distId = dr["DistributorId"].ToString();
                                suppCode = dr["Code"].ToString();
                                suppName = dr["Name"].ToString();
                                liscType = dr["LicenceType"].ToString();
                                liscNo = dr["LicenceNumber"].ToString();
                                suppId = dr["TargetId"].ToString();
                                area = dr["Area"].ToString();
                            }
                        }

                    }
                }

                // Rebuilt on every request, so on the postback that runs a click handler it
                // reflects the record as read just before the change. Example: "BEFORE CHANGES IN
                // SUPPLIERLINK Record with Distributorid=D1, Code=S9, SupplierName=ABC,
                // SupplierId=12".
                Session["valuesBeforeOperation"] = "BEFORE CHANGES IN SUPPLIERLINK Record with Distributorid=" + distId +
                                ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + suppId;

                // Labels and the list are filled only on the first request; on postback view state
                // restores them, and rebinding here would discard the user's drop-down choice.
                if (!Page.IsPostBack)
                {
                    //populate the updated contents into text box
                    txtCode.Text = suppCode;
                    txtName.Text = suppName;
                    txtArea.Text = area;
                    txtLicenceNo.Text = liscNo;
                    txtLicenceType.Text = liscType;

                    // Lists every SupplierMaster id with its user name as the display text, sorted
                    // by that name.
                    string strquery = "Select suppliermaster.id," +
                                      "usermaster.name as Details " + 
                                        "from SupplierMaster,usermaster " + 
                                        "where usermaster.id=suppliermaster.userid " + 
                                        "order by usermaster.name";
                    DataSet ds;
                    // The returned table is read by the name "SupplierMaster" passed to
                    // FillDropDown.
                    ds = link.FillDropDown(connectionString, "SupplierMaster", strquery);
                    cmbSupplierName.DataSource = ds.Tables["SupplierMaster"];
                    cmbSupplierName.DataTextField = "Details";
                    cmbSupplierName.DataValueField = "id";
                    cmbSupplierName.DataBind();
                    // Inserted after DataBind so the prompt sits at index 0; both handlers test
                    // SelectedIndex != 0.
                    cmbSupplierName.Items.Insert(0, "Select Supplier");

                    // Preselects the current target supplier. A suppId with no matching item makes
                    // the SelectedValue setter throw, and the catch below logs it.
                    if (suppId != null && suppId != "")
                    {
                        cmbSupplierName.SelectedValue = suppId;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the page still renders with whatever was filled so far.
                exp.WriteToLog("NewSuppLink ASPX.CS, Page_Load event", ex.ToString());
            }
        }
    
        /// <summary>
        /// Closes the pop-up without saving anything.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion Event Handlers

        #region Functions
        /// <summary>
        /// Writes the script tag straight into the response ahead of the page markup, so the
        /// browser runs window.close as it parses the reply.
        /// </summary>
        private void Close()
        {
            string str = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(str);
        }

        /// <summary>
        /// Picks the new target supplier id, calls Update, then writes an audit entry built on the
        /// before-text from Session.
        /// </summary>
        private void btUpdate_Click(object sender, EventArgs e)
        {
            // Skips all work when Page_Load refused access earlier in this same request.
            if (_accessDenied)
            {
                return;
            }
            try
            {
                // The query-string SupplierId, not the suppId field that may have been reloaded
                // from the database, is passed to Update as the old target id.
                string SupplierId = Request.QueryString["SupplierId"];
                string liscNo, liscTyp;
                string batchId;
                string suppCode_01;
                // The hidden field wins when it holds any value. Otherwise the drop-down is used,
                // and with the prompt still selected nothing is updated or logged, though the
                // closing script below is still written.
                if (hdfSupplierid.Value != "")
                {
                    batchId = hdfSupplierid.Value;
                    liscNo = txtLicenceNo.Text;
                    liscTyp = txtLicenceType.Text;

                    // An empty suppName falls back to the name label, whose text was set on the
                    // first request and carried back by view state.
                    if (suppName == "")
                    {
                        suppName = txtName.Text;
                    }
                    suppCode_01 = suppCode;
                    Update(distId, suppCode_01, batchId, suppName, liscNo, liscTyp, connectionString, SupplierId);

                    // This branch reports txtSupplier.Text as the new name, while the drop-down
                    // branch reports suppName.
                    valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId +
                        ",Code=" + suppCode + ",SupplierName=" + txtSupplier.Text + ",SupplierId=" + batchId;
                    // The timestamp is sent as text in 24-hour form with milliseconds.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"],
                        Session.SessionID, (string)Session["UserId"], valuesAfterOperation,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                }
                else
                {
                    // Index 0 is the "Select Supplier" prompt, so only a real supplier choice
                    // reaches Update.
                    if (cmbSupplierName.SelectedIndex != 0)
                    {
                        batchId = cmbSupplierName.SelectedValue;
                        liscNo = txtLicenceNo.Text;
                        liscTyp = txtLicenceType.Text;
                        if (suppName == "")
                        {
                            suppName = txtName.Text;
                        }
                        suppCode_01 = suppCode;
                        Update(distId, suppCode_01, batchId, suppName, liscNo, liscTyp, connectionString, SupplierId);

                        valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId +
                        ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + batchId;
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"],
                            Session.SessionID, (string)Session["UserId"], valuesAfterOperation,
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("NewSuppLink ASPX.CS, btUpdate_Click event", ex.ToString());
            }
            // Runs even after a logged failure, so the opener reloads and the pop-up closes either
            // way.
            Response.Write("<script language='javascript'>window.opener.location.reload();window.close();</script>");
        }

        /// <summary>
        /// Relinks the record to suppId, which here is the new target chosen by btUpdate_Click. In
        /// bulk mode it passes one row to a stored procedure and leaves all work to it. Otherwise
        /// it inserts or updates the link row, moves matching unlinkedpurchases rows into
        /// purchases, and finally sets supplierid on purchases for the last supplier code seen.
        /// </summary>
        public void Update(string distId, string suppCode, string suppId, string suppName, string licNo, string licTyp, string connectionString, string OldTargetId)
        {
            // Holds the fourth column of the last unlinkedpurchases row processed. It stays empty
            // when there are none, and the final purchases count and update then match an empty
            // supplier code.
            string BularSupplierCode = "";
            OdbcTransaction trans = null;
            OdbcCommand comm;

            // Read again here because the setting is not kept between Page_Load and the click
            // handlers.
            string BulkUpdateOption = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'SupplierLink_BulkUpdate'");
            bool blkUpdateOption = Convert.ToBoolean(BulkUpdateOption);

            if (blkUpdateOption)
            {
                string ipAddress;
                // The client address as seen by the server, sent to the procedure as @SystemIP and
                // logged.
                ipAddress = HttpContext.Current.Request.UserHostAddress;
                exp.WriteToLog("System IP:", ipAddress);

                try
                {
                    // 1. Define a DataTable to hold the row(s) – matches your UDT exactly
                    DataTable dt = new DataTable();
                    // A DataTable passed as a table-valued parameter is matched to the table type
                    // by column position, so the order and types here must follow
                    // dbo.table_IMP_BulkUpdate_SupplierLink.
                    dt.Columns.Add("DistributorId", typeof(string));
                    dt.Columns.Add("Code", typeof(string));
                    dt.Columns.Add("TargetId", typeof(string));
                    // The int UniqueID field is stored widened to decimal in this column.
                    dt.Columns.Add("UniqueId", typeof(decimal));
                    dt.Columns.Add("TableName", typeof(string));
                    dt.Columns.Add("GroupId", typeof(string));
                    dt.Columns.Add("SubGroupId", typeof(string));
                    dt.Columns.Add("FromDate", typeof(string));
                    dt.Columns.Add("ToDate", typeof(string));
                    dt.Columns.Add("Remark", typeof(string));
                    dt.Columns.Add("IsDelete", typeof(bool));

                    // 2. Add a row
                    DataRow row = dt.NewRow();
                    row["DistributorId"] = distId;
                    row["Code"] = suppCode;
                    row["TargetId"] = suppId;
                    // UniqueID and TableName come from the fields Page_Load set in this request;
                    // without a UniqueID in the query string this sends 0 and an empty table name.
                    row["UniqueId"] = UniqueID;
                    row["TableName"] = TableName;
                    row["GroupId"] = string.Empty;
                    row["SubGroupId"] = string.Empty;
                    row["FromDate"] = string.Empty;
                    row["ToDate"] = string.Empty;
                    row["Remark"] = string.Empty;
                    // false marks the row as a relink; btDelete_Click sends the same row shape
                    // with true.
                    row["IsDelete"] = false;
                    dt.Rows.Add(row);
                    dt.AcceptChanges();

                    // 3. SQL stored procedure call
                    string constr = ConfigurationManager.AppSettings["SqlConnectionString"];
                    using (SqlConnection mconn = new SqlConnection(constr))
                    {
                        mconn.Open();
                        using (SqlCommand cmd = new SqlCommand("[dbo].[PrIMP_BulkUpdate_SupplierLink]", mconn))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            // Allows the procedure up to 300 seconds instead of the 30-second
                            // default.
                            cmd.CommandTimeout = 300; 

                            // 4. Pass the DataTable as a Structured parameter
                            SqlParameter sqlParam = new SqlParameter
                            {
                                ParameterName = "@Data",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = "dbo.table_IMP_BulkUpdate_SupplierLink",
                                Value = dt
                            };
                            cmd.Parameters.Add(sqlParam);

                            // 5. Other stored procedure parameters
                            cmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                            cmd.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "SupplierLink";
                            cmd.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = ipAddress;

                            // 6. Execute
                            cmd.ExecuteNonQuery();

                            // 7. Log the row count for debugging row 
                            exp.WriteToLog("Parameter added for @Data", dt.Rows.Count.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only logged; Update returns normally, so btUpdate_Click still
                    // writes its audit entry and closes the window.
                    exp.WriteToLog("", ex.ToString());
                }
            }
            else
            {

                // The count decides between inserting a new link and updating the existing row.
                string sql = "SELECT COUNT(*) FROM supplierlink WHERE code = ? AND distributorid = ?";
                OdbcConnection con;

                con = null;
                // This local connection hides the con field for the rest of the method.
                con = new OdbcConnection(connectionString);
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }


                try
                {
                    // Progress markers are kept in Session; each step overwrites ErrorPosition, so
                    // the last step reached stays readable after a failure.
                    HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update Function";
                    HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                    // ReadUncommitted lets reads in this transaction see rows other sessions have
                    // not yet committed.
                    trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);

                    HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
                    comm = new OdbcCommand(sql, con, trans);
                    comm.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = suppCode;
                    comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;

                    int duplicateCodeID;
                    // The (int) unbox needs the count to arrive as Int32, which COUNT(*) returns.
                    duplicateCodeID = (int)comm.ExecuteScalar();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";

                    try
                    {
                        // With no link for this code and distributor, a new one is inserted with
                        // both dates set to the server time.
                        if (duplicateCodeID == 0)
                        {
                            sql = "INSERT INTO Supplierlink (code, " +
                                  "distributorid, name, InsertedDate, " +
                                  "LastEditDate, targetid) " +
                                  "VALUES (?, ?, ?, GETDATE(), GETDATE(), ?)";

                            comm = new OdbcCommand(sql, con, trans);
                            comm.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = suppCode;
                            comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                            comm.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = suppName;
                            comm.Parameters.Add(new OdbcParameter("targetid", OdbcType.VarChar)).Value = suppId;
                            comm.ExecuteNonQuery();
                        }
                        else
                        {
                            // An existing link is updated by UniqueID, not by code, in the table
                            // TableName names. SUPPLIERLINK also keeps the previous target in
                            // OldTargetId.
                            if (TableName.ToUpper() == "SUPPLIERLINK")
                            {
                                sql = "UPDATE SUPPLIERLINK SET TargetId = ?, OldTargetId = ?, IsLinkUpdated = 'true', UserId = ?, LastEditDate = GETDATE() WHERE ID = ?";
                                comm = new OdbcCommand(sql, con, trans);
                                comm.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = suppId;
                                comm.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                                comm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                                comm.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                            }
                            else if (TableName.ToUpper() == "SUPPLIERLOG")
                            {
                                sql = "UPDATE SUPPLIERLOG SET TargetId = ?, IsLinkUpdated = 'true', UserId = ?, LastEditDate = GETDATE() WHERE ID = ?";
                                comm = new OdbcCommand(sql, con, trans);
                                comm.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = suppId;
                                comm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                                comm.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                            }
                        }

                        comm.ExecuteNonQuery();

                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar For Insert SupplierLink";
                        // Commits the link change before the purchases are moved, so a later
                        // failure does not undo it.
                        trans.Commit();
                    }
                    catch (OdbcException oe)
                    {
                        // An ODBC error rolls back only this first transaction; the purchase move
                        // below still runs.
                        exp.WriteToLog("NewSuppLink.aspx.cs, Update Function", oe.Message.ToString());
                        trans.Rollback();
                    }

                    // Move to next table
                    trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // The unlinked rows are read through a second connection outside the
                    // transaction and buffered in the DataSet before the loop writes through con.
                    OdbcConnection myConn = new OdbcConnection(connectionString);
                    myConn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Conn1";
                    sql = "SELECT * FROM unlinkedpurchases WHERE distributorid = ? AND supplierCode = ?";
                    comm = new OdbcCommand(sql, myConn);
                    comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                    comm.Parameters.Add(new OdbcParameter("supplierCode", OdbcType.VarChar)).Value = suppCode;
                    OdbcDataAdapter myAdpt;
                    myAdpt = new OdbcDataAdapter(comm);
                    DataSet ds = new DataSet();
                    // A timeout of 0 lets the fill run without a time limit.
                    myAdpt.SelectCommand.CommandTimeout = 0;
                    myAdpt.Fill(ds, "UnlinkedPurchases");

                    HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For UnlinkedPurchases";

                    foreach (DataRow dr in ds.Tables["UnlinkedPurchases"].Rows)
                    {
                        // Columns are read by position here, so the column order of
                        // unlinkedpurchases fixes which values become the supplier and item codes.
                        BularSupplierCode = dr[3].ToString();
                        string itemCode = dr[4].ToString();

                        //check the item code is already exist in link table
                        string checkItemCode = link.fnCheckAvailability(connectionString, "SupplierLink", distId, BularSupplierCode, itemCode);

                        if (checkItemCode != "")
                        {
                            checkItemCode.Substring(0, 15);
                            string itemid;
                            // The item id is 15 characters taken from position 15 when the result
                            // is longer than 15, or from the start otherwise; a 30-character
                            // result gives its second half. Shorter results make Substring throw
                            // ArgumentOutOfRangeException, which the OdbcException handler does
                            // not catch.
                            if (checkItemCode.Length > 15)
                            {
                                itemid = checkItemCode.Substring(15, 15);
                            }
                            else
                            {
                                itemid = checkItemCode.Substring(0, 15);
                            }
                            dr["VoucherDate"].ToString();

                            //date time datatype conversion
                            DateTime voucherDate = Convert.ToDateTime(dr["VoucherDate"]);
                            DateTime billDate = Convert.ToDateTime(dr["BillDate"]);

                            OdbcConnection sqlCon_01 = new OdbcConnection(connectionString);
                            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Purchases";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            // ODBC placeholders are positional, so the 24 parameters below must be
                            // added in exactly this column order; their names are ignored.
                            sql = @"INSERT INTO purchases (UniqueId, DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId,PurchaseQuantity, FreeQuantity, BillNumber, BillDate, SupplierCode, ItemCode,
        PriceToStockiest, Expirydate, LastEditDate, txtBPC, PriceListId, Rate, Value,
        InsertedDate, FileType, TextPurchaseQuantity, TextFreeQuantity, HashKey
    ) VALUES (
        ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?
    )";

                            using (comm = new OdbcCommand(sql, con, trans))
                            {
                                comm.Parameters.Add(new OdbcParameter("UniqueId", OdbcType.BigInt)).Value = dr["UniqueId"].ToString();
                                comm.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = dr["DistributorId"].ToString();
                                comm.Parameters.Add(new OdbcParameter("VoucherNumber", OdbcType.VarChar)).Value = dr["VoucherNumber"].ToString();
                                comm.Parameters.Add(new OdbcParameter("VoucherDate", OdbcType.DateTime)).Value = voucherDate;
                                comm.Parameters.Add(new OdbcParameter("SupplierId", OdbcType.VarChar)).Value = dr["SupplierId"].ToString();
                                // The item id comes from the link lookup above, not from the
                                // unlinked row.
                                comm.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = itemid;
                                comm.Parameters.Add(new OdbcParameter("PurchaseQuantity", OdbcType.Numeric)).Value = dr["PurchaseQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("FreeQuantity", OdbcType.Numeric)).Value = dr["FreeQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("BillNumber", OdbcType.VarChar)).Value = dr["BillNumber"].ToString();
                                comm.Parameters.Add(new OdbcParameter("BillDate", OdbcType.DateTime)).Value = billDate;
                                comm.Parameters.Add(new OdbcParameter("SupplierCode", OdbcType.VarChar)).Value = dr["SupplierCode"].ToString();
                                comm.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = dr["ItemCode"].ToString();
                                comm.Parameters.Add(new OdbcParameter("PriceToStockiest", OdbcType.Numeric)).Value = dr["PriceToStockiest"].ToString();
                                comm.Parameters.Add(new OdbcParameter("Expirydate", OdbcType.VarChar)).Value = dr["Expirydate"].ToString();
                                comm.Parameters.Add(new OdbcParameter("LastEditDate", OdbcType.SmallDateTime)).Value = dr["LastEditDate"].ToString();
                                comm.Parameters.Add(new OdbcParameter("txtBPC", OdbcType.SmallInt)).Value = dr["txtBPC"].ToString();
                                comm.Parameters.Add(new OdbcParameter("PriceListId", OdbcType.SmallInt)).Value = dr["PriceListId"].ToString();
                                comm.Parameters.Add(new OdbcParameter("Rate", OdbcType.Numeric)).Value = dr["Rate"].ToString();
                                comm.Parameters.Add(new OdbcParameter("Value", OdbcType.Numeric)).Value = dr["Value"].ToString();
                                comm.Parameters.Add(new OdbcParameter("InsertedDate", OdbcType.DateTime)).Value = dr["InsertedDate"].ToString();
                                comm.Parameters.Add(new OdbcParameter("FileType", OdbcType.VarChar)).Value = dr["FileType"].ToString();
                                comm.Parameters.Add(new OdbcParameter("TextPurchaseQuantity", OdbcType.Numeric)).Value = dr["TextPurchaseQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("TextFreeQuantity", OdbcType.Numeric)).Value = dr["TextFreeQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("HashKey", OdbcType.Binary)).Value = dr["HashKey"].ToString();

                                comm.ExecuteNonQuery();
                            }



                            HttpContext.Current.Session["ErrorPosition"] = "After Insert Purchases";

                            // Delete unlinkedpurchases by below query
                            sql = @"
    DELETE FROM unlinkedpurchases
    WHERE distributorid = ? 
    AND voucherNumber = ? 
    AND VoucherDate = ? 
    AND SupplierCode = ? 
    AND ItemCode = ? 
    AND PurchaseQuantity = ? 
    AND FreeQuantity = ? 
    AND BillNumber = ? 
    AND BillDate = ? 
    AND BottlePerCase = ?";
                            using (comm = new OdbcCommand(sql, con, trans))
                            {
                                comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = dr["DistributorId"].ToString();
                                comm.Parameters.Add(new OdbcParameter("voucherNumber", OdbcType.VarChar)).Value = dr["VoucherNumber"].ToString();
                                comm.Parameters.Add(new OdbcParameter("VoucherDate", OdbcType.DateTime)).Value = voucherDate;
                                comm.Parameters.Add(new OdbcParameter("SupplierCode", OdbcType.VarChar)).Value = dr["SupplierCode"].ToString();
                                comm.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = dr["ItemCode"].ToString();
                                comm.Parameters.Add(new OdbcParameter("PurchaseQuantity", OdbcType.Numeric)).Value = dr["PurchaseQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("FreeQuantity", OdbcType.Numeric)).Value = dr["FreeQuantity"].ToString();
                                comm.Parameters.Add(new OdbcParameter("BillNumber", OdbcType.VarChar)).Value = dr["BillNumber"].ToString();
                                comm.Parameters.Add(new OdbcParameter("BillDate", OdbcType.Date)).Value = billDate;
                                comm.Parameters.Add(new OdbcParameter("BottlePerCase", OdbcType.VarChar)).Value = dr["BottlePerCase"].ToString();

                                comm.ExecuteNonQuery();
                            }

                            HttpContext.Current.Session["ErrorPosition"] = "After Delete unlinkedpurchases";
                        }
                    }
                    // One commit covers every row moved in the loop, so an ODBC error on any row
                    // rolls back all of them.
                    trans.Commit();
                }
                catch (OdbcException oe)
                {
                    exp.WriteToLog("NewSuppLink Class, Update Function", oe.Message.ToString());
                    oe.Message.ToString();
                    try
                    {
                        trans.Rollback();
                    }
                    catch (Exception e)
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Try Catch RollBack";
                        exp.WriteToLog("AddLink Class, Update Function", oe.Message.ToString());
                        e.Message.ToString();
                    }
                }
                finally
                {
                    // Closing here means the last step must reopen con.
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }


                // The last step reopens con and gives every purchase with the last supplier code
                // seen the new target supplier id.
                try
                {
                    //Finally update supplierid as targetid from supplierlink table.
                    sql = "SELECT COUNT(*) FROM purchases WHERE suppliercode = ? AND distributorid = ?";

                    con.Open();

                    HttpContext.Current.Session["ErrorPosition"] = "After Conection Open";
                    comm = new OdbcCommand(sql, con);
                    comm.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = BularSupplierCode;
                    comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;

                    int duplicateCodeID2;
                    duplicateCodeID2 = (int)comm.ExecuteScalar();

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";

                    // supplierid is overwritten only when at least one purchase exists for that
                    // supplier code and distributor.
                    if (duplicateCodeID2 != 0)
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Purchases";
                        sql = "UPDATE purchases SET supplierid = ? WHERE suppliercode = ? AND distributorid = ?";
                        comm = new OdbcCommand(sql, con, trans);
                        comm.Parameters.Add(new OdbcParameter("supplierid", OdbcType.VarChar)).Value = suppId;
                        comm.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = BularSupplierCode;
                        comm.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                        comm.ExecuteNonQuery();

                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Purchases";
                    }
                }
                catch (OdbcException oe)
                {
                    // Errors here are only logged, and the link change committed earlier stays in
                    // place.
                    exp.WriteToLog("AddLink Class, Update Function", oe.Message.ToString());
                }
                finally
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }

            }
        }

        #endregion

        #region Web Form Events

        /// <summary>
        /// InitializeComponent attaches the Click and Load handlers before base.OnInit, so
        /// Page_Load is registered well before the Load stage fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btUpdate.Click += new EventHandler(this.btUpdate_Click);
            this.btDelete.Click += new EventHandler(this.btDelete_Click);
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            this.Load += new EventHandler(this.Page_Load);
        }

        #endregion Web Form Events

        protected void btUpdate_Click1(object sender, EventArgs e)
        {

        }

        #region deletion
        /// <summary>
        /// Undoes the link. Bulk mode sends the same one-row table as Update with IsDelete true.
        /// Otherwise every purchase for the distributor and supplier code is moved back to
        /// unlinkedpurchases, and the link's target is reset from unkSupplierid.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            // Skips all work when Page_Load refused access earlier in this same request.
            if (_accessDenied)
            {
                return;
            }
            string sql = string.Empty;
            DataSet ds = new DataSet();

            string BulkUpdateOption = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'SupplierLink_BulkUpdate'");
            bool blkUpdateOption = Convert.ToBoolean(BulkUpdateOption);

            // Built from the connectionString field that Page_Load set in this request; the using
            // block closes and disposes it when the handler ends.
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                // only Bulk Update
                if (blkUpdateOption)
                {
                    string ipAddress;
                    ipAddress = HttpContext.Current.Request.UserHostAddress;
                    exp.WriteToLog("System IP:", ipAddress);

                    try
                    {
                        // 1. Define a DataTable to hold the row(s) – matches your UDT exactly
                        DataTable dt = new DataTable();
                        dt.Columns.Add("DistributorId", typeof(string));
                        dt.Columns.Add("Code", typeof(string));
                        dt.Columns.Add("TargetId", typeof(string));
                        dt.Columns.Add("UniqueId", typeof(decimal));
                        dt.Columns.Add("TableName", typeof(string));
                        dt.Columns.Add("GroupId", typeof(string));
                        dt.Columns.Add("SubGroupId", typeof(string));
                        dt.Columns.Add("FromDate", typeof(string));
                        dt.Columns.Add("ToDate", typeof(string));
                        dt.Columns.Add("Remark", typeof(string));
                        dt.Columns.Add("IsDelete", typeof(bool));

                        // 2. Add a row
                        DataRow row = dt.NewRow();
                        row["DistributorId"] = distId;
                        row["Code"] = suppCode;
                        row["TargetId"] = suppId;
                        row["UniqueId"] = UniqueID;
                        row["TableName"] = TableName;
                        row["GroupId"] = string.Empty;
                        row["SubGroupId"] = string.Empty;
                        row["FromDate"] = string.Empty;
                        row["ToDate"] = string.Empty;
                        row["Remark"] = string.Empty;
                        // true marks this call to the procedure as a removal rather than a relink.
                        row["IsDelete"] = true;
                        dt.Rows.Add(row);
                        dt.AcceptChanges();

                        // 3. SQL stored procedure call
                        string constr = ConfigurationManager.AppSettings["SqlConnectionString"];
                        using (SqlConnection mconn = new SqlConnection(constr))
                        {
                            mconn.Open();
                            using (SqlCommand cmd = new SqlCommand("[dbo].[PrIMP_BulkUpdate_SupplierLink]", mconn))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.CommandTimeout = 300; 

                                // 4. Pass the DataTable as a Structured parameter
                                SqlParameter sqlParam = new SqlParameter
                                {
                                    ParameterName = "@Data",
                                    SqlDbType = SqlDbType.Structured,
                                    TypeName = "dbo.table_IMP_BulkUpdate_SupplierLink",
                                    Value = dt
                                };
                                cmd.Parameters.Add(sqlParam);

                                // 5. Other stored procedure parameters
                                cmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                                cmd.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "SupplierLink";
                                cmd.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = ipAddress;

                                // 6. Execute
                                cmd.ExecuteNonQuery();

                                // 7. Log the row count for debugging row 
                                exp.WriteToLog("Parameter added for @Data", dt.Rows.Count.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only logged; the bulk path writes no closing script, so the pop-up stays
                        // open afterwards.
                        exp.WriteToLog("", ex.ToString());
                    }
                }
                else
                {

                    // Proceeds only when the drop-down shows a supplier rather than the prompt.
                    if (cmbSupplierName.SelectedIndex != 0)
                    {
                        try
                        {
                            conn.Open();

                            // All matching purchases are loaded into memory before the loop starts
                            // writing through the same connection.
                            sql = "SELECT * FROM purchases WHERE distributorid = ? AND suppliercode = ?";
                            using (var da = new OdbcDataAdapter(sql, conn))
                            {
                                da.SelectCommand.CommandTimeout = 0;
                                da.SelectCommand.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                                da.SelectCommand.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = suppCode;
                                da.Fill(ds, "Purchases");
                            }

                            foreach (DataRow dr in ds.Tables["Purchases"].Rows)
                            {
                                // Each purchase gets its own transaction, so a failure on one row
                                // rolls back only that row's insert and delete, and the loop moves
                                // on.
                                using (OdbcTransaction trans = conn.BeginTransaction())
                                {
                                    try
                                    {
                                        DateTime voucherDate = Convert.ToDateTime(dr["VoucherDate"]);
                                        DateTime billDate = Convert.ToDateTime(dr["BillDate"]);
                                        string itemCode = string.Empty;
                                        string bottlePerCase = string.Empty;

                                        // Looks up the item by code alone; when no itemlink row
                                        // matches, itemCode and bottlePerCase stay empty strings,
                                        // and those empty values go into the insert and delete
                                        // below.
                                        sql = "SELECT code, bottlepercase FROM itemlink WHERE code = ?";
                                        using (var cmdItem = new OdbcCommand(sql, conn, trans))
                                        {
                                            cmdItem.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = dr["ItemCode"].ToString();

                                            using (var daItem = new OdbcDataAdapter(cmdItem))
                                            {
                                                var dsItem = new DataSet();
                                                daItem.Fill(dsItem, "ItemLink");
                                                if (dsItem.Tables["ItemLink"].Rows.Count > 0)
                                                {
                                                    itemCode = dsItem.Tables["ItemLink"].Rows[0]["code"].ToString();
                                                    bottlePerCase = dsItem.Tables["ItemLink"].Rows[0]["bottlepercase"].ToString();
                                                }
                                            }
                                        }

                                        // LastEditDate is set by the server's getdate(), not
                                        // copied from the purchase row.
                                        sql = @"INSERT INTO unlinkedpurchases 
                                      (DistributorId, VoucherNumber, VoucherDate, SupplierCode, ItemCode, PurchaseQuantity, FreeQuantity, 
                                       BillNumber, BillDate, BottlePerCase, PriceToStockiest, ExpiryDate, LastEditDate, PriceListId, Rate, Value) 
                                      VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, getdate(), ?, ?, ?)";
                                        using (var cmdInsert = new OdbcCommand(sql, conn, trans))
                                        {
                                            cmdInsert.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = dr["DistributorId"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("VoucherNumber", OdbcType.VarChar)).Value = dr["VoucherNumber"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("VoucherDate", OdbcType.DateTime)).Value = voucherDate;
                                            cmdInsert.Parameters.Add(new OdbcParameter("SupplierCode", OdbcType.VarChar)).Value = dr["SupplierCode"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = dr["ItemCode"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("PurchaseQuantity", OdbcType.Numeric)).Value = dr["PurchaseQuantity"];
                                            cmdInsert.Parameters.Add(new OdbcParameter("FreeQuantity", OdbcType.Numeric)).Value = dr["FreeQuantity"];
                                            cmdInsert.Parameters.Add(new OdbcParameter("BillNumber", OdbcType.VarChar)).Value = dr["BillNumber"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("BillDate", OdbcType.DateTime)).Value = billDate;
                                            cmdInsert.Parameters.Add(new OdbcParameter("BottlePerCase", OdbcType.Numeric)).Value = bottlePerCase;
                                            cmdInsert.Parameters.Add(new OdbcParameter("PriceToStockiest", OdbcType.Numeric)).Value = dr["PriceToStockiest"];
                                            cmdInsert.Parameters.Add(new OdbcParameter("ExpiryDate", OdbcType.VarChar)).Value = dr["Expirydate"].ToString();
                                            cmdInsert.Parameters.Add(new OdbcParameter("PriceListId", OdbcType.SmallInt)).Value = dr["PriceListId"];
                                            cmdInsert.Parameters.Add(new OdbcParameter("Rate", OdbcType.Numeric)).Value = dr["Rate"];
                                            cmdInsert.Parameters.Add(new OdbcParameter("Value", OdbcType.Numeric)).Value = dr["Value"];
                                            cmdInsert.ExecuteNonQuery();
                                        }

                                        // Removes the purchase by matching eleven column values,
                                        // so every identical duplicate row is removed with it.
                                        sql = @"DELETE FROM purchases 
                                      WHERE distributorid = ? AND supplierid = ? AND itemid = ? 
                                      AND vouchernumber = ? AND voucherdate = ? 
                                      AND PurchaseQuantity = ? AND FreeQuantity = ? 
                                      AND BillNumber = ? AND BillDate = ? 
                                      AND suppliercode = ? AND itemcode = ?";
                                        using (var cmdDelete = new OdbcCommand(sql, conn, trans))
                                        {
                                            cmdDelete.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = dr["DistributorId"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("supplierid", OdbcType.VarChar)).Value = dr["SupplierId"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = dr["ItemId"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("vouchernumber", OdbcType.VarChar)).Value = dr["VoucherNumber"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("voucherdate", OdbcType.DateTime)).Value = voucherDate;
                                            cmdDelete.Parameters.Add(new OdbcParameter("purchasequantity", OdbcType.Numeric)).Value = dr["PurchaseQuantity"];
                                            cmdDelete.Parameters.Add(new OdbcParameter("freequantity", OdbcType.Numeric)).Value = dr["FreeQuantity"];
                                            cmdDelete.Parameters.Add(new OdbcParameter("billnumber", OdbcType.VarChar)).Value = dr["BillNumber"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("billdate", OdbcType.DateTime)).Value = billDate;
                                            cmdDelete.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = dr["SupplierCode"].ToString();
                                            cmdDelete.Parameters.Add(new OdbcParameter("itemcode", OdbcType.VarChar)).Value = itemCode;
                                            cmdDelete.ExecuteNonQuery();
                                        }

                                        trans.Commit();
                                    }
                                    catch (Exception rowEx)
                                    {
                                        exp.WriteToLog("NewSuppLink, Delete Function", rowEx.ToString());
                                        trans.Rollback();
                                    }
                                }
                            }

                            // After the loop, one more transaction resets the link's target from
                            // the unkSupplierid column of the joined rows and flags the link as
                            // updated; the link row is chosen by UniqueID.
                            OdbcTransaction trans1 = conn.BeginTransaction();
                            sql = "update supplierlink set targetid =unkSupplierid,IsLinkUpdated=? from pdistributor,supplierlink where pdistributor.distributorid = supplierlink.distributorid and supplierlink.id= ?";
                            OdbcCommand cmdLink = new OdbcCommand(sql, conn, trans1);
                            // The bit parameter is given the text "true" for the provider to
                            // convert.
                            cmdLink.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = "true";
                            cmdLink.Parameters.Add(new OdbcParameter("supplierlink.id", OdbcType.Int)).Value = UniqueID;
                            cmdLink.ExecuteNonQuery();
                            trans1.Commit();
                            // The closing script is written only after every step above has
                            // finished without an exception.
                            Response.Write("<script language='javascript'>window.opener.location.reload();window.close();</script>");
                        }
                        catch (Exception ex)
                        {
                            // Any error before this point is only logged; the window stays open
                            // and row transactions that already committed stay in place.
                            exp.WriteToLog("NewSuppLink ASPX.CS, btDelete_Click event", ex.ToString());
                        }
                    }
                }
            }
        }
        #endregion
    }
}
