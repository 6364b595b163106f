/*
 * Code-behind for a pop-up page that re-points a distributor's supplier code, held as a
 * SupplierLink or SupplierLog row, at a different supplier master id, or detaches it. Page_Load
 * first checks CONTROLMASTER and CONTROLACCESSRIGHTS for the current user and URL. Unless the
 * ISPOSTLINKRUNNING setting is TRUE, it then rebuilds the record's fields from the query string
 * or, when UniqueID is given, from the database. Each request gets a new page object, so the
 * Update and Delete click handlers depend on Page_Load having refilled distId, suppCode, UniqueID
 * and TableName first. Update changes the link, moves matching unlinkedpurchases rows into
 * purchases and sets supplier ids on existing purchases. Delete moves purchases back to
 * unlinkedpurchases and resets the link target.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
/// <summary>
/// A new instance serves every request, so the private fields below carry nothing between
/// postbacks; Page_Load repopulates them before any click handler reads them.
/// </summary>
public class NewSuppLink : System.Web.UI.Page
{
    protected UserControl_RedirectToLogin ucId;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.Label lblSupplierCode;
    protected System.Web.UI.WebControls.Label txtCode;
    protected System.Web.UI.WebControls.Label lblSupplierName;
    protected System.Web.UI.WebControls.Label txtName;
    protected System.Web.UI.WebControls.Label lblLicenceType;
    protected System.Web.UI.WebControls.Label txtLicenceType;
    protected System.Web.UI.WebControls.Label lblLicenceNo;
    protected System.Web.UI.WebControls.Label txtLicenceNo;
    protected System.Web.UI.WebControls.Label lblArea;
    protected System.Web.UI.WebControls.Label txtArea;
    protected System.Web.UI.WebControls.Label lblSupplier;
    /// <summary>
    /// Index 0 is the "Select Supplier" placeholder inserted in Page_Load, so SelectedIndex 0 means
    /// no supplier was chosen; btUpdate_Click and btDelete_Click both test for that.
    /// </summary>
    protected System.Web.UI.WebControls.DropDownList cmbSupplierName;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender2;
    protected System.Web.UI.WebControls.TextBox txtSupplier;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    /// <summary>
    /// When non-empty, btUpdate_Click takes this value as the new supplier id in preference to the
    /// dropdown selection.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField hdfSupplierid;
    protected System.Web.UI.WebControls.Button btUpdate;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    /// <summary>
    /// Read from the query string only when UniqueID is present; Page_Load and Update compare it
    /// case-insensitively with SUPPLIERLINK and SUPPLIERLOG to pick the table to read or write.
    /// </summary>
    private string TableName = string.Empty;
    private string strLoginId = string.Empty;
    /// <summary>
    /// Record values seeded from the query string and overwritten from the database row when
    /// UniqueID is supplied; Update receives several of them as arguments and btDelete_Click reads
    /// distId and suppCode directly.
    /// </summary>
    private string distId;
    private string suppCode;
    private string suppName;
    private string liscType;
    private string liscNo;
    private string suppId;
    private string area;
    /// <summary>
    /// Set from the ConnectionString app setting in Page_Load and passed to Update and the dropdown
    /// fill.
    /// </summary>
    private string connectionString;
    /// <summary>
    /// Id of the SupplierLink or SupplierLog row being edited; it stays 0 when the UniqueID
    /// query-string value is absent or empty.
    /// </summary>
    private int UniqueID;
    private string valuesBeforeOperation = string.Empty;
    /// <summary>
    /// Audit text built in btUpdate_Click by appending the new values to the session's before-text.
    /// </summary>
    private string valuesAfterOperation = string.Empty;
    private Addlink link = new Addlink();
    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    private AreaTree areaObj = new AreaTree();
    private string query = string.Empty;
    /// <summary>
    /// con serves the record lookup in Page_Load; conUrl, cm and cmdUrl serve only the access
    /// check.
    /// </summary>
    private OdbcConnection con;
    private OdbcConnection conUrl;
    private OdbcCommand cmdUrl;
    private OdbcCommand cm;
    private OdbcCommand cmd1;
    /// <summary>
    /// Chooses the login page used when the access check throws: DynamicLogin.html when false,
    /// DefaultOkta.aspx when true. Convert.ToBoolean turns a missing (null) setting into false and
    /// throws on text other than true or false.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Only forwards to ucId.Redirect; no page state is touched here.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Two phases in separate try blocks. The access check can redirect and end the request.
    /// Failures in the record lookup are only logged, so the page still renders with whatever
    /// fields were set before the failure.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // The access check opens its own connection and closes it on both the allowed and the
            // refused branch.
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            String strCurrentPage = HttpContext.Current.Request.Url.AbsolutePath;
            if (conUrl.State == ConnectionState.Closed) { conUrl.Open(); }
            // Returns a row only when the session's LoginId has a CONTROLACCESSRIGHTS entry for
            // the first CONTROLMASTER control whose Url equals the page key.
            query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
           "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and " +
           "CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(query, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The page key is the request path with every slash removed. For example,
            // /app/NewSuppLink.aspx becomes appNewSuppLink.aspx, and CONTROLMASTER.Url must hold
            // that form for either query to match.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strCurrentPage.Replace("/", "");
            // This second query only tells whether the page is registered in CONTROLMASTER at all.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strCurrentPage.Replace("/", "");
            // Access is granted when the user holds a right for the page or when the page is not
            // registered; only a registered page without a matching right sends the user to
            // Menu.aspx.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {
                exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User have access rights");
            }
            else
            {
                exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User do not have access rights");
                conUrl.Close();
                // Response.Redirect ends the request by throwing ThreadAbortException, so the
                // connection has to be closed before it.
                Response.Redirect("Menu.aspx");
            }
            conUrl.Close();
        }
        catch (System.Threading.ThreadAbortException)
        {
            // Rethrown so the redirect to Menu.aspx is not caught by the general handler below and
            // turned into a login redirect.
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure in the check, such as a connection error, sends the user to the
            // login page chosen by IsOktaLogin.
            if (IsOktaLogin == false)
            {
                Response.Redirect("DynamicLogin.html");
            }
            else
                Response.Redirect("DefaultOkta.aspx");
            exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load()", ex.ToString());
            
        }

        try
        {
            // The record lookup reads the same ConnectionString setting as the access check, but
            // through a separate connection.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            this.con = new OdbcConnection();
            this.con.ConnectionString = this.connectionString;
            // Kept in a field because Update writes it into the UserId column of the changed link
            // row.
            strLoginId = (string)Session["LoginId"];

            String selectString;
            String linkSelectString = "";

            // When the ISPOSTLINKRUNNING setting reads TRUE in any letter case, both buttons are
            // disabled and the method returns before the query string is read, so the fields and
            // the dropdown stay empty.
            linkSelectString = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
            selectString = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], linkSelectString);

            if (selectString.ToUpper() == "TRUE")
            {
                btUpdate.Enabled = false;
                btDelete.Enabled = false;

                errLbl.Text = "Changing Link not allowed, PostLink is Running";
                return;
            }

            // These query-string values are only defaults; a UniqueID lookup below replaces them
            // with the stored row.
            distId = Request.QueryString["DistributorId"];
            suppCode = Request.QueryString["SupplierCode"];
            suppName = Request.QueryString["SupplierName"];
            liscType = Request.QueryString["LicenceType"];
            liscNo = Request.QueryString["LicenceNo"];
            suppId = Request.QueryString["SupplierId"];
            area = Request.QueryString["Area"];          

            aceCname.ContextKey = "";

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // UniqueID must be a non-empty integer string, and TableName must accompany it.
            // Otherwise the conversion or ToString throws, the catch at the end logs it, and the
            // query-string values stay in place.
            if (Request.QueryString["UniqueID"] != null && !string.IsNullOrEmpty(Request.QueryString["UniqueID"].ToString()))
            {
                UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
                TableName = Request.QueryString["TableName"].ToString();

                con.Open();
                OdbcCommand sqlcmd = new OdbcCommand();
                OdbcDataReader reader = null;
                sqlcmd.Connection = con;


                string blk;
                // The SupplierLink_BulkUpdate setting chooses the source. When true, SupplierLink
                // is read whatever TableName says; when false, TableName picks the table.
                // Convert.ToBoolean accepts only true or false text in any case.
                blk = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'SupplierLink_BulkUpdate'");
                bool blkValue = Convert.ToBoolean(blk);
                if (blkValue)
                {
                    // Bulk mode selects FromDate as stored, while the non-bulk SupplierLink query
                    // aliases InsertDate as FromDate; only the seven fields copied below are used
                    // either way.
                    sqlcmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLink.Code, SupplierLink.Name, SupplierLink.LicenceType, SupplierLink.LicenceNo, SupplierLink.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLink.Pincode, SupplierLink.Address,FromDate, cast(Null as varchar(20)) as ToDate, HasSales,IsLinkUpdated,SupplierLink.UserId,SupplierLink.LastEditDate FROM  pSupplier, SupplierLink, pdistributor WHERE pSupplier.Supplierid=SupplierLink.targetid and SupplierLink.distributorid=pdistributor.distributorid and SupplierLink.ID = ?";
                    sqlcmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = (int)UniqueID;
                    reader = sqlcmd.ExecuteReader();
                    // Only the first row is read; when no row matches, the query-string values are
                    // kept.
                    if (reader.Read())
                    {
                        distId = reader["DistributorId"].ToString();
                        suppCode = reader["Code"].ToString();
                        suppName = reader["Name"].ToString();
                        liscType = reader["LicenceType"].ToString();
                        liscNo = reader["LicenceNo"].ToString();
                        suppId = reader["TargetId"].ToString();
                        area = reader["Area"].ToString();
                    }
                }
                else
                {
                    // Any TableName other than SUPPLIERLINK, in any letter case, falls through to
                    // the SupplierLOG query.
                    if (TableName.ToUpper() == "SUPPLIERLINK")
                    {                        
                        sqlcmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLink.Code, SupplierLink.Name, SupplierLink.LicenceType, SupplierLink.LicenceNo, SupplierLink.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLink.Pincode, SupplierLink.Address,InsertDate as FromDate, cast(Null as varchar(20)) as ToDate, HasSales,IsLinkUpdated,SupplierLink.UserId,SupplierLink.LastEditDate FROM  pSupplier, SupplierLink, pdistributor WHERE pSupplier.Supplierid=SupplierLink.targetid and SupplierLink.distributorid=pdistributor.distributorid and SupplierLink.ID = ?";
                        sqlcmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = (int)UniqueID;
                        reader = sqlcmd.ExecuteReader();
                        if (reader.Read())
                        {
                            distId = reader["DistributorId"].ToString();
                            suppCode = reader["Code"].ToString();
                            suppName = reader["Name"].ToString();
                            liscType = reader["LicenceType"].ToString();
                            liscNo = reader["LicenceNo"].ToString();
                            suppId = reader["TargetId"].ToString();
                            area = reader["Area"].ToString();
                        }
                    }
                    else //SupplierLog
                    {
                        // SupplierLOG names its licence column LicenceNumber, so the reader below
                        // uses that name instead of LicenceNo.
                        sqlcmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLOG.Code, SupplierLOG.Name, SupplierLOG.LicenceType, SupplierLOG.LicenceNumber, SupplierLOG.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLOG.Pincode, SupplierLOG.Address,FromDate, ToDate, HasSales,IsLinkUpdated,SupplierLOG.UserId,SupplierLOG.LastEditDate FROM  pSupplier, SupplierLOG, pdistributor WHERE pSupplier.Supplierid=SupplierLOG.targetid and SupplierLOG.distributorid=pdistributor.distributorid and SupplierLOG.ID = ?";
                        sqlcmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = (int)UniqueID;
                        reader = sqlcmd.ExecuteReader();
                        if (reader.Read())
                        {
                            distId = reader["DistributorId"].ToString();
                            suppCode = reader["Code"].ToString();
                            suppName = reader["Name"].ToString();
                            liscType = reader["LicenceType"].ToString();
                            liscNo = reader["LicenceNumber"].ToString();
                            suppId = reader["TargetId"].ToString();
                            area = reader["Area"].ToString();
                        }
                    }
                }

            }

            // Written on every load, postbacks included, so it describes the record as just
            // reloaded when btUpdate_Click prefixes it to the audit text.
            Session["valuesBeforeOperation"] = "BEFORE CHANGES IN SUPPLIERLINK Record with Distributorid=" + distId + ", Code=" + suppCode +
                            ", SupplierName=" + suppName + ", SupplierId=" + suppId;

            // Labels and dropdown are filled only on the first request. On postback they come back
            // from view state, which keeps the user's dropdown choice.
            if (!IsPostBack)
            {
                txtCode.Text = suppCode;
                txtName.Text = suppName;
                txtArea.Text = area;
                txtLicenceNo.Text = liscNo;
                txtLicenceType.Text = liscType;

                selectString = "Select suppliermaster.id,usermaster.name as Details from SupplierMaster,usermaster where usermaster.id=suppliermaster.userid order by usermaster.name";
                DataSet mySupplierMaster = link.FillDropDown(connectionString, "SupplierMaster", selectString);
                cmbSupplierName.DataSource = mySupplierMaster.Tables["SupplierMaster"];
                cmbSupplierName.DataTextField = ("Details");
                cmbSupplierName.DataValueField = "id";
                cmbSupplierName.DataBind();
                // Inserted after DataBind so the placeholder sits at index 0 and never carries a
                // real supplier id.
                cmbSupplierName.Items.Insert(0, "Select Supplier");
                // Preselects the current target. Setting SelectedValue to an id that is not in the
                // list throws, and the catch below logs it.
                if (suppId != null && suppId != "")
                {
                    cmbSupplierName.SelectedValue = suppId;
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewSuppLink ASPX.CS, Page_Load event", ex.ToString());
        }
    }

    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Closes the browser window by writing a script block into the response.
    /// </summary>
    private void Close()
    {
        string callingScript =
                        "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(callingScript);
    }

    /// <summary>
    /// Page_Load has already run for this postback, so distId, suppCode, suppName, UniqueID and
    /// TableName hold the reloaded values.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {        
        try
        {
            // The previous target comes from the SupplierId query-string value, not from the
            // database row, and becomes OldTargetId in a SupplierLink update.
            string oldSuppId = Request.QueryString["SupplierId"];


            // A non-empty hidden field wins over the dropdown. When neither holds a choice,
            // nothing is updated, but the window is still closed below.
            if (hdfSupplierid.Value != "")
            {
                string suppIdMatched = hdfSupplierid.Value;
                string licNo = txtLicenceNo.Text;
                string licTyp = txtLicenceType.Text;

                // An empty name on the record falls back to the txtName label text.
                if (suppName == "")
                    suppName = txtName.Text;

                Update(distId, suppCode, suppIdMatched, suppName, licNo, licTyp, connectionString, oldSuppId);

                // This branch's audit text takes the supplier name from txtSupplier, while the
                // dropdown branch uses suppName.
                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",Code=" + suppCode +
                                ",SupplierName=" + txtSupplier.Text + ",SupplierId=" + suppIdMatched;

                // Runs whenever Update returns without throwing. Update catches its own ODBC
                // errors, so this can also run after a rolled-back change; the timestamp is
                // formatted as yyyy-MM-dd HH:mm:ss.fff.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));


            }
            else if (cmbSupplierName.SelectedIndex != 0)
            {
                // This local shadows the suppId field and holds the chosen supplier master id from
                // the dropdown.
                string suppId = cmbSupplierName.SelectedValue;
                string licNo = txtLicenceNo.Text;

                string licTyp = txtLicenceType.Text;

                if (suppName == "")
                    suppName = txtName.Text;

                Update(distId, suppCode, suppId, suppName, licNo, licTyp, connectionString, oldSuppId);

                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", Code=" + suppCode +
                                ", SupplierName=" + suppName + ", SupplierId=" + suppId;

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));

            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewSuppLink ASPX.CS, btUpdate_Click event", ex.ToString());
        }

        // Outside the try, so the opener is reloaded and this window closed whether the update
        // succeeded or not.
        Response.Write("<script language='javascript'>window.opener.location.reload();window.close();</script>");
    }

    /// <summary>
    /// Runs three stages in sequence: change the link row, move matching unlinkedpurchases rows
    /// into purchases, then set supplierid on existing purchases. Each stage catches and logs its
    /// own ODBC errors, so a failed stage does not stop the next one. Besides its parameters, it
    /// also reads the UniqueID, TableName and strLoginId fields set by Page_Load.
    /// </summary>
    public void Update(string distId, string suppCode, string suppId, string suppName, string licNo, string licTyp, string connectionString, string OldTargetId)
    {
        // Set from each unlinked purchase row, so it ends up holding the last row's value; the
        // final stage uses it, and it stays empty when there were no unlinked rows.
        String suppliercode = "";
        OdbcTransaction transaction = null;
        OdbcCommand cmd;
        string query = "SELECT COUNT(*) FROM supplierlink WHERE code = ? AND distributorid = ?"; //CHECK IF SUPPLIER EXISTS

        OdbcConnection conn = null;
        conn = new OdbcConnection(connectionString);
        if (conn.State == ConnectionState.Closed) { conn.Open(); }
        try
        {
            // ReadUncommitted lets the existence count see rows that other sessions have not yet
            // committed.
            transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);

            cmd = new OdbcCommand(query, conn, transaction);
            cmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = suppCode;
            cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;

            // rows is the number of SupplierLink rows already carrying this code for this
            // distributor; zero leads to an insert, anything else to an update.
            int rows = (int)cmd.ExecuteScalar();
            string selectString;
            String sdegSelectString = "";
            sdegSelectString = "SELECT Name FROM Settings WHERE Id = 'SupplierLink_BulkUpdate'";
            selectString = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sdegSelectString);
            // Convert.ToBoolean returns false for null and throws on other text; TryParse then
            // re-reads the same text when it is non-empty.
            var blkValue = Convert.ToBoolean(selectString);
            if (!string.IsNullOrEmpty(selectString))
            {
                bool.TryParse(selectString, out blkValue);
            }

            try
            {
                // The insert writes code, distributorid, name, both dates and targetid only; the
                // licence values passed in are not stored.
                if (rows == 0) //INSERT SUPPLIER IF IT DOESN'T EXIST
                {
                    query = "INSERT INTO Supplierlink (code, distributorid, name, InsertedDate, LastEditDate, targetid) VALUES (?, ?, ?, GETDATE(), GETDATE(), ?)";
                    cmd = new OdbcCommand(query, conn, transaction);
                    cmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = suppCode;
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                    cmd.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = suppName;
                    cmd.Parameters.Add(new OdbcParameter("targetid", OdbcType.VarChar)).Value = suppId;

                }
                else
                {
                    // Bulk mode sends the change to the stored procedure through SqlClient, using
                    // the SqlConnectionString setting. That call runs outside the ODBC
                    // transaction, so the commit or rollback below does not cover it.
                    if (blkValue)
                    {
                        string systemIP = HttpContext.Current.Request.UserHostAddress;
                        exp.WriteToLog("System IP:", systemIP);
                        try
                        {
                            // Column order and types must line up with the
                            // dbo.table_IMP_BulkUpdate_SupplierLink table type, because a
                            // DataTable passed as a structured parameter is mapped by column
                            // position.
                            DataTable dtSupplierLink = new DataTable();
                            dtSupplierLink.Columns.Add("DistributorId", typeof(string));
                            dtSupplierLink.Columns.Add("Code", typeof(string));
                            dtSupplierLink.Columns.Add("TargetId", typeof(string));
                            dtSupplierLink.Columns.Add("UniqueId", typeof(decimal));
                            dtSupplierLink.Columns.Add("TableName", typeof(string));
                            dtSupplierLink.Columns.Add("GroupId", typeof(string));
                            dtSupplierLink.Columns.Add("SubGroupId", typeof(string));
                            dtSupplierLink.Columns.Add("FromDate", typeof(string));
                            dtSupplierLink.Columns.Add("ToDate", typeof(string));
                            dtSupplierLink.Columns.Add("Remark", typeof(string));
                            dtSupplierLink.Columns.Add("IsDelete", typeof(bool));

                            

                            // A single row describes this one change; group, sub-group, dates and
                            // remark are empty strings and IsDelete is false.
                            DataRow row = dtSupplierLink.NewRow();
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
                            row["IsDelete"] = false;
                            dtSupplierLink.Rows.Add(row);
                            dtSupplierLink.AcceptChanges();

                            string sqlconnectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
                            using (var sqlConnection = new System.Data.SqlClient.SqlConnection(sqlconnectionString))
                            {
                                sqlConnection.Open();
                                using (var command = new System.Data.SqlClient.SqlCommand("[dbo].[PrIMP_BulkUpdate_SupplierLink]", sqlConnection))
                                {
                                    command.CommandType = System.Data.CommandType.StoredProcedure;
                                    // Allows the procedure up to 300 seconds.
                                    command.CommandTimeout = 300;
                                    var parameter = new System.Data.SqlClient.SqlParameter();
                                    parameter.ParameterName = "@Data";
                                    parameter.SqlDbType = System.Data.SqlDbType.Structured;
                                    parameter.TypeName = "dbo.table_IMP_BulkUpdate_SupplierLink";
                                    parameter.Value = dtSupplierLink;
                                    command.Parameters.Add(parameter);
                                    // The user id, the source tag and the client address are
                                    // declared as varchar of 15, 30 and 50 characters
                                    // respectively.
                                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@UserId", System.Data.SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@UpdatedThrough", System.Data.SqlDbType.VarChar, 30)).Value = "SupplierLink";
                                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SystemIP", System.Data.SqlDbType.VarChar, 50)).Value = systemIP;                                        
                                    command.ExecuteNonQuery();
                                    exp.WriteToLog("Parameter added for @Data", dtSupplierLink.Rows.Count.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A bulk-mode failure is logged and swallowed, and the method carries
                            // on with the purchases stage.
                            exp.WriteToLog("", ex.ToString());
                        }
                    }
                    else
                    {
                        // Without bulk mode, TableName picks the table. SupplierLink also records
                        // the previous target in OldTargetId, while SupplierLog does not.
                        if (TableName.ToUpper() == "SUPPLIERLINK")
                        {
                            exp.WriteToLog("In Update Function, value of suppId", suppId);
                            exp.WriteToLog("In Update Function, value of OldTargetId", OldTargetId);
                            exp.WriteToLog("In Update Function, value of strLoginId", strLoginId);
                            exp.WriteToLog("In Update Function, value of UniqueID", UniqueID.ToString());

                            // Keyed on ID = UniqueID rather than on code and distributor, so only
                            // the row whose id is UniqueID is changed.
                            query = "UPDATE SUPPLIERLINK SET TargetId = ?, OldTargetId = ?, IsLinkUpdated = 'true', UserId = ?, LastEditDate = GETDATE() WHERE ID = ?";
                            cmd = new OdbcCommand(query, conn, transaction);
                            cmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = suppId;
                            cmd.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                            
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                        }
                        else if (TableName.ToUpper() == "SUPPLIERLOG")
                        {
                            query = "UPDATE SUPPLIERLOG SET TargetId = ?, IsLinkUpdated = 'true', UserId = ?, LastEditDate = GETDATE() WHERE ID = ?";
                            cmd = new OdbcCommand(query, conn, transaction);
                            cmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = suppId;
                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                        }
                    }
                }
                
                // Executes whichever command was assigned last: the insert, one of the updates or,
                // in bulk mode or when TableName matches neither table, the COUNT query again,
                // which changes nothing.
                cmd.ExecuteNonQuery();
                // ErrorPosition in session records how far Update got, step by step.
                Session["ErrorPosition"] = "After ExecuteScalar For Insert SupplierLink";
                transaction.Commit();
            }
            catch (OdbcException o)
            {
                exp.WriteToLog("NewSuppLink.aspx.cs, Update Function", o.Message.ToString());
                // An ODBC failure here rolls back only the link change, and processing continues
                // with the purchases stage.
                transaction.Rollback();
            }                
            // A fresh transaction on conn covers the purchases inserts and unlinkedpurchases
            // deletes, so each moved row is added and removed together.
            transaction = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            // Conn1 only reads unlinkedpurchases, and the rows are buffered in a DataSet before
            // any write happens on conn.
            using (OdbcConnection Conn1 = new OdbcConnection(connectionString))
            {
                Conn1.Open();
                Session["ErrorPosition"] = "After OdbcConnection Conn1";
                query = "SELECT * FROM unlinkedpurchases WHERE distributorid = ? AND supplierCode = ?";
                cmd = new OdbcCommand(query, Conn1);
                cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                cmd.Parameters.Add(new OdbcParameter("supplierCode", OdbcType.VarChar)).Value = suppCode;

                OdbcDataAdapter adapt = new OdbcDataAdapter(cmd);

                DataSet dsUnlinkedPurchases = new DataSet();
                // CommandTimeout 0 removes the time limit on this read.
                adapt.SelectCommand.CommandTimeout = 0;
                adapt.Fill(dsUnlinkedPurchases, "UnlinkedPurchases");
                Session["ErrorPosition"] = "After Filling DataSet For UnlinkedPurchases";
                foreach (DataRow dr in dsUnlinkedPurchases.Tables["UnlinkedPurchases"].Rows)
                {

                    // Columns 3 and 4 of the SELECT * row are taken by position and handed, with
                    // the distributor, to link.fnCheckAvailability; an empty result skips the row
                    // and leaves it in unlinkedpurchases.
                    suppliercode = dr[3].ToString();

                    string supplierCode = dr[4].ToString();
                    string Avaitest = link.fnCheckAvailability(connectionString, "SupplierLink", distId, suppliercode, supplierCode);
                    if (Avaitest != "")
                    {

                        // The result is read as fixed-width ids. Characters 0 to 14 become the
                        // supplier id and, when the result is longer than 15, characters 15 to 29
                        // become the item id. A 30-character result therefore splits into two
                        // 15-character ids, while a 15-character result is used for both.
                        string suppID = Avaitest.Substring(0, 15);

                        string itmID;
                        if (Avaitest.Length > 15)
                        {
                            itmID = Avaitest.Substring(15, 15);
                        }
                        else
                        {
                            itmID = Avaitest.Substring(0, 15);
                        }
                        // VoucherDate and BillDate must convert to DateTime; the delete below
                        // reuses the same two values, so both statements match identical dates.
                        DateTime dt = Convert.ToDateTime(dr["VoucherDate"]);
                        DateTime dt1 = Convert.ToDateTime(dr["BillDate"]);

                        Session["ErrorPosition"] = "Before Insert Purchases";

                        // Reopens conn if an earlier step left it closed.
                        if (conn.State == ConnectionState.Closed) { conn.Open(); }

                        // The row is copied field by field, except SupplierId and ItemId, which
                        // come from the split result, and BottlePerCase, which lands in txtBPC.
                        query = "INSERT INTO purchases (" +
                                 "DistributorId, VoucherNumber,VoucherDate,SupplierId, ItemId," +
                                 "PurchaseQuantity, FreeQuantity, BillNumber, BillDate, SupplierCode, ItemCode," +
                                 "PriceToStockiest, Expirydate, LastEditDate, txtBPC, PriceListId, Rate, Value" +
                                 ") VALUES (" +
                                 "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?" +
                                 ")";
                        using (cmd = new OdbcCommand(query, conn, transaction))
                        {
                            cmd.Parameters.Add(("DistributorId"), OdbcType.VarChar).Value = dr["DistributorId"].ToString();
                            cmd.Parameters.Add(("VoucherNumber"), OdbcType.VarChar).Value = dr["VoucherNumber"].ToString();
                            cmd.Parameters.Add(("VoucherDate"), OdbcType.DateTime).Value = dt;
                            cmd.Parameters.Add(("SupplierId"), OdbcType.VarChar).Value = suppID;
                            cmd.Parameters.Add(("ItemId"), OdbcType.VarChar).Value = itmID;
                            cmd.Parameters.Add(("PurchaseQuantity"), OdbcType.Numeric).Value = dr["PurchaseQuantity"].ToString();
                            cmd.Parameters.Add(("FreeQuantity"), OdbcType.Numeric).Value = dr["FreeQuantity"].ToString();
                            cmd.Parameters.Add(("BillNumber"), OdbcType.VarChar).Value = dr["BillNumber"].ToString();
                            cmd.Parameters.Add(("BillDate"), OdbcType.DateTime).Value = dt1;
                            cmd.Parameters.Add(("SupplierCode"), OdbcType.VarChar).Value = dr["SupplierCode"].ToString();
                            cmd.Parameters.Add(("ItemCode"), OdbcType.VarChar).Value = dr["ItemCode"].ToString();
                            cmd.Parameters.Add(("PriceToStockiest"), OdbcType.Numeric).Value = dr["PriceToStockiest"].ToString();
                            cmd.Parameters.Add(("Expirydate"), OdbcType.DateTime).Value = dr["Expirydate"].ToString();
                            cmd.Parameters.Add(("LastEditDate"), OdbcType.DateTime).Value = dr["LastEditDate"].ToString();
                            cmd.Parameters.Add(("txtBPC"), OdbcType.SmallInt).Value = dr["BottlePerCase"].ToString();
                            cmd.Parameters.Add(("PriceListId"), OdbcType.SmallInt).Value = dr["PriceListId"].ToString();
                            cmd.Parameters.Add(("Rate"), OdbcType.Numeric).Value = dr["Rate"].ToString();
                            cmd.Parameters.Add(("Value"), OdbcType.Numeric).Value = dr["Value"].ToString();

                            cmd.ExecuteNonQuery();
                        }
                        Session["ErrorPosition"] = "After Insert Purchases";
                        
                        // unlinkedpurchases is matched on ten of its values rather than a key, so
                        // every row identical in all ten is removed together.
                        query = @"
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

                        using (cmd = new OdbcCommand(query, conn, transaction))
                        {

                            cmd.Parameters.Add(("distributorid"), OdbcType.VarChar).Value = dr["DistributorId"].ToString();
                            cmd.Parameters.Add(("voucherNumber"), OdbcType.VarChar).Value = dr["VoucherNumber"].ToString();
                            cmd.Parameters.Add(("VoucherDate"), OdbcType.DateTime).Value = dt;
                            cmd.Parameters.Add(("SupplierCode"), OdbcType.VarChar).Value = dr["SupplierCode"].ToString();
                            cmd.Parameters.Add(("ItemCode"), OdbcType.VarChar).Value = dr["ItemCode"].ToString();
                            cmd.Parameters.Add(("PurchaseQuantity"), OdbcType.Numeric).Value = dr["PurchaseQuantity"].ToString();
                            cmd.Parameters.Add(("FreeQuantity"), OdbcType.Numeric).Value = dr["FreeQuantity"].ToString();
                            cmd.Parameters.Add(("BillNumber"), OdbcType.VarChar).Value = dr["BillNumber"].ToString();
                            cmd.Parameters.Add(("BillDate"), OdbcType.DateTime).Value = dt1;
                            cmd.Parameters.Add(("BottlePerCase"), OdbcType.VarChar).Value = dr["BottlePerCase"].ToString();

                            cmd.ExecuteNonQuery();
                        }
                        Session["ErrorPosition"] = "After Delete unlinkedpurchases";
                    }
                }
                // Commits the moves for all rows at once; an ODBC error in any row jumps to the
                // outer catch, which rolls back every move of this stage.
                transaction.Commit();
            }
        }
        catch (OdbcException o)
        {
            // This catch also covers failures of the first count and of starting the transaction.
            // The rollback is wrapped because transaction can then be null or already finished.
            exp.WriteToLog("NewSuppLink Class, Update Function", o.Message.ToString());
            try
            {
                // A rollback failure is recorded in ErrorPosition and logged with the original
                // ODBC message.
                transaction.Rollback();
            }
            catch (Exception ex)
            {
                Session["ErrorPosition"] = "Try Catch RollBack";
                exp.WriteToLog("AddLink Class, Update Function", o.Message.ToString());
            }
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            
        }
        {
             // Last stage: if purchases already hold rows for suppliercode and this distributor,
             // their supplierid is set to the new target. suppliercode here is the value taken
             // from the last unlinked row above, not the suppCode parameter.
             int suppliercodecount;
            try
            {
                query = "SELECT COUNT(*) FROM purchases WHERE suppliercode = ? AND distributorid = ?"; //CHECK IF SUPPLIER CODE EXISTS
                // The finally above closed conn, so it is reopened here for this stage.
                conn.Open();
                Session["ErrorPosition"] = "After Conection Open";
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = suppliercode;
                cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                suppliercodecount = (int)cmd.ExecuteScalar();
                Session["ErrorPosition"] = "After ExecuteScalar";
                if (suppliercodecount != 0)
                {
                    Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Purchases";
                    query = "UPDATE purchases SET supplierid = ? WHERE suppliercode = ? AND distributorid = ?"; //UPDATES PURCHASES
                    cmd = new OdbcCommand(query, conn, transaction);
                    cmd.Parameters.Add(new OdbcParameter("supplierid", OdbcType.VarChar)).Value = suppId;
                    cmd.Parameters.Add(new OdbcParameter("suppliercode", OdbcType.VarChar)).Value = suppliercode;
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                    cmd.ExecuteNonQuery();
                    Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Purchases";
                }
            }
            catch (OdbcException o)
            {
                exp.WriteToLog("AddLink Class, Update Function", o.Message.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        } // Update the Purchases with Supplier ID with SupplierCode 
    }

    /// <summary>
    /// Detaches the link. Each purchase for this distributor and supplier code is moved back to
    /// unlinkedpurchases, then the SupplierLink row UniqueID is pointed at the distributor's
    /// unkSupplierid. Nothing happens unless a real supplier is selected in cmbSupplierName.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {

        string selectstatement = string.Empty;
        System.Data.DataSet dsPurchases = new System.Data.DataSet();

        using (OdbcConnection conn = new OdbcConnection(connectionString))
        {
            try
            {
                if (cmbSupplierName.SelectedIndex != 0)
                {
                    conn.Open();

                    // First fetch purchases data
                   
                    selectstatement = @"SELECT * FROM purchases WHERE distributorid = ? AND suppliercode = ?";

                    // Purchases are buffered into a DataSet first, so the per-row transactions
                    // below work from a finished read on the same connection.
                    using (OdbcDataAdapter adapt = new OdbcDataAdapter(selectstatement, conn))
                    {
                        adapt.SelectCommand.CommandTimeout = 0;

                        adapt.SelectCommand.Parameters.Add("distributorid", OdbcType.VarChar).Value = distId;
                        adapt.SelectCommand.Parameters.Add("suppliercode", OdbcType.VarChar).Value = suppCode;
                        adapt.Fill(dsPurchases, "Purchases");
                    }

                    // Process each purchase transaction
                    foreach (DataRow data in dsPurchases.Tables["Purchases"].Rows)
                    {
                        // Each purchase row gets its own transaction, so a failed row is rolled
                        // back and logged while the others still move.
                        using (OdbcTransaction transaction = conn.BeginTransaction())
                        {
                            try
                            {
                                DateTime dt = Convert.ToDateTime(data["VoucherDate"]);
                                DateTime dt1 = Convert.ToDateTime(data["BillDate"]);

                                string itemCode = string.Empty;
                                string BottlePerCase = string.Empty;

                                // Get item code
                                
                                selectstatement = @"SELECT code, bottlepercase FROM itemlink WHERE code = ?";
                                // itemlink supplies the item code for the delete and the
                                // BottlePerCase stored in unlinkedpurchases. With no match both
                                // stay empty, and the delete then matches only purchases whose
                                // itemcode is empty.
                                using (OdbcCommand cmd = new OdbcCommand(selectstatement, conn, transaction))
                                {
                                    cmd.Parameters.Add("code", OdbcType.VarChar).Value = data["ItemCode"].ToString();

                                    using (OdbcDataAdapter adapter = new OdbcDataAdapter(cmd))
                                    {
                                        DataSet dataSet = new DataSet();
                                        adapter.Fill(dataSet, "ItemLink");

                                        if (dataSet.Tables["ItemLink"].Rows.Count > 0)
                                        {
                                            itemCode = dataSet.Tables["ItemLink"].Rows[0]["code"].ToString();
                                            BottlePerCase = dataSet.Tables["ItemLink"].Rows[0]["bottlepercase"].ToString();
                                        }
                                    }
                                }

                                // Insert into unlinkedpurchases
                                selectstatement = @"INSERT INTO unlinkedpurchases 
                                              (DistributorId, VoucherNumber, VoucherDate, SupplierCode, ItemCode, PurchaseQuantity, FreeQuantity, 
                                               BillNumber, BillDate, BottlePerCase, PriceToStockiest, ExpiryDate, LastEditDate, PriceListId, Rate, Value) 
                                              VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, getdate(), ?, ?, ?)";

                                // LastEditDate comes from getdate() rather than the purchase row,
                                // and ExpiryDate is passed as text.
                                using (OdbcCommand cmd = new OdbcCommand(selectstatement, conn, transaction))
                                {
                                    cmd.Parameters.Add(("DistributorId"), OdbcType.VarChar).Value = data["DistributorId"].ToString();
                                    cmd.Parameters.Add(("VoucherNumber"), OdbcType.VarChar).Value = data["VoucherNumber"].ToString();
                                    cmd.Parameters.Add(("VoucherDate"), OdbcType.DateTime).Value = dt;
                                    cmd.Parameters.Add(("SupplierCode"), OdbcType.VarChar).Value = data["SupplierCode"].ToString();
                                    cmd.Parameters.Add(("ItemCode"), OdbcType.VarChar).Value = data["ItemCode"].ToString();
                                    cmd.Parameters.Add(("PurchaseQuantity"), OdbcType.Numeric).Value = data["PurchaseQuantity"];
                                    cmd.Parameters.Add(("FreeQuantity"), OdbcType.Numeric).Value = data["FreeQuantity"];
                                    cmd.Parameters.Add(("BillNumber"), OdbcType.VarChar).Value = data["BillNumber"].ToString();
                                    cmd.Parameters.Add(("BillDate"), OdbcType.DateTime).Value = dt1;
                                    cmd.Parameters.Add(("BottlePerCase"), OdbcType.Numeric).Value = BottlePerCase;
                                    cmd.Parameters.Add(("PriceToStockiest"), OdbcType.Numeric).Value = data["PriceToStockiest"];
                                    cmd.Parameters.Add(("ExpiryDate"), OdbcType.VarChar).Value = data["Expirydate"].ToString();
                                    cmd.Parameters.Add(("PriceListId"), OdbcType.SmallInt).Value = data["PriceListId"];
                                    cmd.Parameters.Add(("Rate"), OdbcType.Numeric).Value = data["Rate"];
                                    cmd.Parameters.Add(("Value"), OdbcType.Numeric).Value = data["Value"];

                                    cmd.ExecuteNonQuery();
                                }

                                // Delete from purchases
                                selectstatement = @"DELETE FROM purchases 
                                              WHERE distributorid = ? AND supplierid = ? AND itemid = ? 
                                              AND vouchernumber = ? AND voucherdate = ? 
                                              AND PurchaseQuantity = ? AND FreeQuantity = ? 
                                              AND BillNumber = ? AND BillDate = ? 
                                              AND suppliercode = ? AND itemcode = ?";
                                              

                                // The purchase is matched on eleven values, including its own
                                // supplierid and itemid, so only that purchase and any exact
                                // duplicates are removed.
                                using (OdbcCommand cmd = new OdbcCommand(selectstatement, conn, transaction))
                                {
                                    cmd.Parameters.Add(("distributorid"), OdbcType.VarChar).Value = data["DistributorId"].ToString();
                                    cmd.Parameters.Add(("supplierid"), OdbcType.VarChar).Value = data["SupplierId"].ToString();
                                    cmd.Parameters.Add(("itemid"), OdbcType.VarChar).Value = data["ItemId"].ToString();
                                    cmd.Parameters.Add(("vouchernumber"), OdbcType.VarChar).Value = data["VoucherNumber"].ToString();
                                    cmd.Parameters.Add(("voucherdate"), OdbcType.DateTime).Value = dt;
                                    cmd.Parameters.Add(("purchasequantity"), OdbcType.Numeric).Value = data["PurchaseQuantity"];
                                    cmd.Parameters.Add(("freequantity"), OdbcType.Numeric).Value = data["FreeQuantity"];
                                    cmd.Parameters.Add(("billnumber"), OdbcType.VarChar).Value = data["BillNumber"].ToString();
                                    cmd.Parameters.Add(("billdate"), OdbcType.DateTime).Value = dt1;
                                    cmd.Parameters.Add(("suppliercode"), OdbcType.VarChar).Value = data["SupplierCode"].ToString();
                                    cmd.Parameters.Add(("itemcode"), OdbcType.VarChar).Value = itemCode;

                                    cmd.ExecuteNonQuery();
                                }

                                // Commit the transaction
                                transaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("NewSuppLink, Delete Function", ex.ToString());
                                transaction.Rollback();
                            }
                        }
                    }
                    // Runs after the loop, whatever the per-row outcomes were.
                    using (OdbcTransaction Conn = conn.BeginTransaction())
                    {
                        // Sets targetid to the distributor's unkSupplierid through the
                        // pdistributor join and sets IsLinkUpdated to true, for the SupplierLink
                        // row whose id is UniqueID only.
                        selectstatement = @"update supplierlink set targetid =unkSupplierid,IsLinkUpdated=? from pdistributor,supplierlink where pdistributor.distributorid = supplierlink.distributorid and supplierlink.id= ?";

                        using (OdbcCommand cmds = new OdbcCommand(selectstatement, conn, Conn))
                        {
                            cmds.Parameters.Add(("IsLinkUpdated"), OdbcType.Bit).Value = "true";
                            cmds.Parameters.Add(("supplierlink.id"), OdbcType.Int).Value = UniqueID;

                            cmds.ExecuteNonQuery();

                            // The opener is reloaded and this window closed only after this
                            // commit; any earlier exception leaves the window open, with the error
                            // logged.
                            Conn.Commit();
                            // Close the window and refresh parent
                            Response.Write("<script language='javascript'>window.opener.location.reload();window.close();</script>");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("NewSuppLink ASPX.CS, btDelete_Click event", ex.ToString());
            }
        }
    }



    /// <summary>
    /// InitializeComponent wires the button and Load handlers before base.OnInit raises Init, so
    /// they are in place for the Load and postback events.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    protected void btUpdate_Click1(object sender, EventArgs e)
    {

    }
}
