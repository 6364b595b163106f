/*
 * Runs a popup page that creates a template record and can delete one. On first load, an "id" in
 * the query string puts the page in update mode by reading that master row; otherwise it starts in
 * add mode. Column, relation and post-process tables are written to Session by other popup pages
 * and read back here. The Add button checks the form and, when column data exists, calls
 * UpdateTables, which inserts the master, detail, validation, relation and post-process rows in
 * one SQL Server transaction and then writes audit entries. The Delete/Reset button calls a
 * database function before it deletes inside an ODBC transaction.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

public class SelsalixTemplateDetails : System.Web.UI.Page 
{

    #region Global Declarations
    /// <summary>
    /// Helper used for the max-Id lookups, the schema query and the audit-log queries. Each call
    /// passes a connection string, not an open connection.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Logger that every catch block in this page writes the exception text to.
    /// </summary>
    Export exp = new Export();

    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Opened in btnAdd_Click and UpdateTables around the max-Id lookups. UpdateTables leaves it
    /// open, and the finally block of btnAdd_Click closes it if it is still open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Gets its four string columns in Page_Load on every request. btnAdd_Click adds one row built
    /// from the form controls.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Holds the result of the master lookup in update mode. Only Tables[0] is read.
    /// </summary>
    DataSet dsTableInfo = new DataSet();
    CustomerClass cmCust = new CustomerClass();
    bool loginStatus;
    string strConn = null, strSqlConn = null;
    OdbcCommand cm = null;
    string strLoginId;
    /// <summary>
    /// Static, so one value is shared by every request and user of this page. btnAdd_Click sets it
    /// to the highest SelsalixTemplateMaster Id before saving.
    /// </summary>
    public static int masterId;
    /// <summary>
    /// Replaced in Page_Load by the session table when one exists. An empty table with no columns
    /// makes UpdateTables skip the relation inserts.
    /// </summary>
    DataTable dttableRelation = new DataTable();

    /// <summary>
    /// Taken straight from Session in Page_Load, so it is null until the column popup has stored a
    /// table.
    /// </summary>
    DataTable dtColumnDetails = new DataTable();
    DataTable dtPPExecutableDetails = new DataTable();
    DataTable dtMasterDetails = new DataTable();
    bool IsActive, IsConSale;
    /// <summary>
    /// Collects audit messages during UpdateTables. The messages are written only after the
    /// transaction commits.
    /// </summary>
    DataTable dtWriteToSelsalixAuditLog = new DataTable();
    DataTable PPES;

    protected Label lblMode;
    protected Label lblTemplateName;
    protected TextBox txtTemplateName;
    protected HiddenField hdfTemplateMasterId;
    protected Label lblTemplateType;
    protected DropDownList ddlTemplateType;
    protected RadioButton rbtInsertTemplate;
    protected RadioButton rbtUpdateTemplate;
    protected CheckBox chkVisible;
    protected Button btnAddNewColumn;
    protected Button btnAddPostProcExecutable;
    protected Button btnAddTableRelations;
    protected HtmlGenericControl PopUps;
    protected HiddenField hdValue;
    protected Button Button1;
    protected ListBox lbNodes;
    protected Label lblErrorMsg;
    protected ValidationSummary ValidationSummary1;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected Panel Panel1;
    protected HtmlForm Form1;
    #endregion
    #region Page Load Event Function

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // strSqlConn is read here on every request. btnDelete_Click and UpdateTables build their
        // SqlConnection from it, and Load runs before the click handlers.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // This connection is opened only to be attached to myCommand. The finally block at the end
        // of the method closes it.
        OdbcConnection myConnection = new OdbcConnection(strConn);
        // These tables are filled by the popup pages. Until its popup has saved something, the
        // relations and post-process tables stay empty (optional), the column table null.
        dttableRelation = (DataTable)Session["TableRelationDetails"] ?? dttableRelation;
        dtColumnDetails = (DataTable)Session["ColumnDetails"];
        dtPPExecutableDetails = (DataTable)Session["PPExecutableDetails"] ?? dtPPExecutableDetails;

        // The page object is new for each request, so these columns are added every time.
        // btnAdd_Click fills a row using these exact names.
        dtMasterInfo.Columns.Add("TemplateName");
        dtMasterInfo.Columns.Add("TemplateType");
        dtMasterInfo.Columns.Add("Visible");
        dtMasterInfo.Columns.Add("IsUpdate");

        dtWriteToSelsalixAuditLog.Columns.Add("AuditLogMsg");
        try
        {
            // strLoginId is stored but not read anywhere else in this page.
            strLoginId = (string)Session["LoginId"];
            myConnection.Open();
            OdbcCommand myCommand = new OdbcCommand();

            // Mode, labels and the name box are set only on the first request. Later postbacks
            // keep their values through view state.
            if (!this.Page.IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    try
                    {
                        Session["ErrorLocation"] = "SelsalixTemplateDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        myCommand.Connection = myConnection;
                        int templateId;
                        // A non-numeric id leaves templateId at 0. If no row has that Id, Rows[0]
                        // below throws an exception that is not an OdbcException. The outer catch
                        // then logs it, and the Update labels are not set.
                        int.TryParse(Request.QueryString["id"], out templateId);
                        // Only the parsed integer goes into the text, so the query stays numeric
                        // whatever the query string holds.
                        string strSQL = "select * from SelsalixTemplateMaster where id=" + templateId;

                        dsTableInfo = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                        // The raw query-string text is stored here. The three popup buttons read
                        // it back to pass as the ID of the child page.
                        Session["TemplateMasterId"] = Request.QueryString["id"];
                        Session["TemplateMasterdetails"] = dsTableInfo.Tables[0];

                        txtTemplateName.Text = dsTableInfo.Tables[0].Rows[0]["TemplateName"].ToString();
                        hdfTemplateMasterId.Value = Request.QueryString["id"].ToString();

                        Session["ErrorPosition"] = "After ExecuteReader";
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("SelsalixTemplateDetails ASPX.CS Class, Page_load Event", ex.ToString());
                    }
                    // These lines sit outside the inner try. An ODBC failure is logged and the
                    // page still shows update mode, possibly with an empty name.
                    btnAdd.Text = "Update";
                    lblMode.Text = "Update: " + txtTemplateName.Text.ToString();

                }
                else
                {
                    // Add mode turns the delete button into "Reset". btnDelete_Click runs its
                    // database branch only when the button shows that text.
                    btnDelete.Enabled = true;
                    btnDelete.Text = "Reset";
                    btnAdd.Text = "Add";
                    lblMode.Text = "Add: New ";
                    // In add mode the empty-schema master table goes into Session; in update mode
                    // the fetched master rows go there.
                    Session["TemplateMasterdetails"] = dtMasterInfo;
                }


            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
                myConnection.Close();
        }
    }


    /// <summary>
    /// Walks an XML node depth-first in document order and adds each non-null node Value to
    /// lbNodes. intLevel grows by one per level. Element nodes have a null Value, so only text-like
    /// nodes (text, CDATA, comments and similar) produce items; elements just pass the walk on to
    /// their children.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPad = new string(' ', intLevel * 2);

        if (xnod.Value != null)
        {
            string strValue = xnod.Value;

            if (strValue != null)
            {
                lbNodes.Items.Add(strValue);
            }
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap myAttributes = xnod.Attributes;
            foreach (XmlNode myAttribute in myAttributes)
            {

            }

            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                // Children are visited first to last through NextSibling, so list items follow
                // document order.
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }

    }
    #endregion

    /// <summary>
    /// InitializeComponent wires the button and Load handlers before base.OnInit runs, so those
    /// handlers are in place for the Load and postback events.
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
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #region btnAdd_Click
    /// <summary>
    /// Saves a new template from the popup. It reads the highest master Id into masterId, checks
    /// the name, and builds a master row. When column data is present it calls UpdateTables; after
    /// a successful save it clears the session tables and closes the window. If no error text was
    /// set, the finally block clicks btnSelectedRecord on the opener page.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        string strMssg = null;
        string strScript = null;
        lblErrorMsg.Text = "";

        try
        {
            con.Open();
            string strSQL = "select max(Id) from SelsalixTemplateMaster";
            // GetIntID is called with the configured connection string, so it does not depend on
            // con being open.
            masterId = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQL, false);

            con.Close();


            // The name is trimmed before the check, so a name made only of spaces counts as
            // missing and stops here with an alert.
            if (!string.IsNullOrEmpty(txtTemplateName.Text.Trim().ToString()) && txtTemplateName.Text.Trim().ToString() != "")
            {
                // The flags are stored as the strings "True" and "False". This row is not read
                // again in this method; UpdateTables takes its values from the controls directly.
                DataRow drow = dtMasterInfo.NewRow();
                drow["TemplateName"] = txtTemplateName.Text.Trim().ToString();
                drow["TemplateType"] = ddlTemplateType.SelectedItem.ToString();
                if (chkVisible.Checked)
                {
                    drow["Visible"] = "True";
                }
                else
                {
                    drow["Visible"] = "False";
                }
                if (rbtUpdateTemplate.Checked)
                {
                    drow["IsUpdate"] = "True";
                }
                else
                {
                    drow["IsUpdate"] = "False";
                }
                dtMasterInfo.Rows.Add(drow);
                dtMasterInfo.AcceptChanges();
            }
            else
            {
                strMssg = "Please enter Template Name";
                strScript = String.Format("alert('{0}');", strMssg);
                // The return below still runs the finally block. Because lblErrorMsg is empty
                // there, the opener's btnSelectedRecord is clicked even when the name was missing.
                this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "msgbox", strScript, true);
                return;
            }

            if (dtMasterInfo.Rows.Count >= 0)
            {
                // If the column popup has not stored a table, dtColumnDetails is null and this
                // line throws. The catch then sets lblErrorMsg, so the opener is not refreshed and
                // the window stays open.
                if (dtColumnDetails.Columns.Count > 0)
                {
                    if (UpdateTables() == true)
                    {
                        // The session tables are cleared only after a successful save. A failed
                        // save keeps them for another try.
                        Session["PPExecutableDetails"] = null;
                        Session["ColumnDetails"] = null;
                        Session["TableRelationDetails"] = null;
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }



            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplateDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            // A non-empty error label is what stops the finally block from refreshing the opener.
            lblErrorMsg.Text = "Error while creating Selsalix Template Detail.";

        }
        finally
        {
            // This also closes con when UpdateTables opened it and returned without closing it.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (lblErrorMsg.Text == "")
            {
                // This runs whenever no exception reached the catch, including when UpdateTables
                // returned false or when there was no column data to save.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            }
        }
    }
    #endregion

    /// <summary>
    /// Closes the popup without saving. Only the "valuesBeforeOperation" session key is removed;
    /// the column, relation and post-process tables stay in Session.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }


    #region btnDelete
    //**************** To DELETE a Particular Record  ************// 


    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        // The database work below runs only while the button text is "Reset". In every case, the
        // closing script at the end runs whenever lblErrorMsg is empty.
        OdbcConnection myConn = null;
        OdbcCommand myCommand = null;
        OdbcTransaction myTrans = null;
        if (btnDelete.Text == "Reset")
        {
            try
            {
                Session["ErrorLocation"] = "SelsalixTemplateDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                myConn = new OdbcConnection();
                myConn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                myConn.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                myCommand = new OdbcCommand();
                myTrans = myConn.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";
                myCommand.Connection = myConn;
                myCommand.Transaction = myTrans;
                string strSQL;

                // The usage check runs on its own SqlConnection, outside the ODBC transaction that
                // the delete uses.
                SqlConnection con1 = new SqlConnection(strSqlConn);
                con1.Open();
                SqlCommand sccm1 = new SqlCommand("select dbo.DELETECUSTOMERRECORD(@Id)", con1);
                // A missing Id query-string value is sent as an empty string rather than as null.
                sccm1.Parameters.AddWithValue("@Id", (object)Request.QueryString["Id"] ?? string.Empty);

                SqlDataReader mydata1 = sccm1.ExecuteReader();
                // ID starts at 1, so an empty result from the function counts as "in use" and
                // blocks the delete. If several rows come back, the last one wins.
                int ID = 1;
                while (mydata1.Read())
                {
                    ID = int.Parse(mydata1[0].ToString());

                }
                if (con1.State == ConnectionState.Open)
                {
                    con1.Close();
                }
                // Only a result of exactly 1 blocks the delete; any other value goes ahead. The
                // message that is set keeps the popup open, because the closing script below needs
                // an empty label.
                if (ID == 1)
                {
                    lblErrorMsg.Text = "SelsalixTemplate Already Exist in Other Tables.";
                }
                else
                {
                    // Audit entries are written through cmGen on a separate connection, not inside
                    // myTrans. This entry remains even if the delete is rolled back.
                    WriteToSelsalixAuditLog("Logging in for SelsalixTemplate Delete");//Audit Trail(Delete)
                    // ODBC binds ? markers by position, so the parameter name added below does not
                    // matter; only the order does.
                    strSQL = "DELETE FROM PCUSTOMER WHERE CUSTOMERID= ?";
                    myCommand.CommandText = strSQL;
                    myCommand.Parameters.AddWithValue("@Id", (object)Request.QueryString["Id"] ?? string.Empty);
                    myCommand.ExecuteNonQuery();
                    myTrans.Commit();
                    WriteToSelsalixAuditLog("Logging out for SelsalixTemplate Delete");//Audit Trail(Delete)
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SelsalixTemplate ASPX.CS Class, btnDelete_Click Event", ex.ToString());
                if (myTrans != null)
                    myTrans.Rollback();

                WriteToSelsalixAuditLog("Logging out for SelsalixTemplate Delete with Exception");//Audit Trail(Delete)
                Response.Write("Can't Delete Record !" + ex.Message.ToString());
            }
            finally
            {
                if (myConn.State == ConnectionState.Open)
                {
                    myConn.Close();
                }
                Session.Remove("valuesBeforeOperation");
            }
        }
        // This is reached after a delete, after a skipped Reset branch, or after an ODBC failure
        // (which sets no label text). In those cases the opener is refreshed and the popup closes.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }

    }

    #endregion
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example, it's
    /// becomes it''s. A null input returns null, which string concatenation treats as empty.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes one audit row to a month-specific table named SelsalixAuditLog_ followed by the year
    /// and a two-digit month. If that table does not exist yet, it first calls
    /// prCreateMonthWiseTables. Any failure is logged here and does not reach the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;

        try
        {



            // The month is left-padded to two digits: month 3 gives '0' + '3' = "03", and month 11
            // keeps "11". The result is the four-digit year followed by those two digits.
            string yearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // The count comes back as text, so the check below compares it with the string "0".
            string tableExist = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");

            if (tableExist == "0")
            {
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
            }

            // MasterId, OperationType, BeforeValue and AfterValue are written as empty strings.
            // ControlName holds the page file name taken from the request path, and each text
            // value goes through SqlText before it is concatenated.
            strQry = "insert into SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(" + "'" + SqlText((string)Session["UserId"]) + "'," + "''" + ",getdate()" + ",'" + SqlText(System.IO.Path.GetFileName(Request.Path)) + "'" + ",'" + SqlText(ChangeDescription) + "'" + ",''" + ",''" + ",''" + ",'" + SqlText((string)Session["IPAddress"]) + "'" + ",'" + SqlText(Session.SessionID) + "')";

            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixTemplate ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }

    }
    /// <summary>
    /// Writes the whole template in one SQL Server transaction: the master row, one detail row and
    /// one validation row per session column row, and then any relation and post-process rows. It
    /// returns true only after the commit. Any failure inside the transaction rolls back and
    /// returns false; a failure before the transaction is logged together with the last SQL text.
    /// </summary>
    private bool UpdateTables()
    {
        string strSQL = null;

        string[] SourceTableColumnDeatilColum;
        string insert;
        SqlCommand scCmd;
        DataRow dr = null;
        List<string> listColumns = new List<string>();
        int ttRelationId;

        try
        {
            // con is opened here but not closed in this method. btnAdd_Click closes it in its
            // finally block.
            con.Open();
            strSQL = "select max(Id) from SelsalixTemplateMaster";
            // ttRelationId is the highest Id in SelsalixTemplateMaster, read before the insert
            // below. It becomes the TemplateMasterId and TemplateId default for every child row
            // written in this save.
            ttRelationId = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQL, false);
            // The table is read again from Session. When none is stored, the DataView below fails
            // and the outer catch returns false.
            dtColumnDetails = (DataTable)Session["ColumnDetails"];

            DataSet dsColumn = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT COLUMN_NAME as Name FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'SelsalixTemplateDetailsvalidation'");
            // Each column name of SelsalixTemplateDetailsvalidation becomes the projection list for
            // dtColumns. TemplateDetailsId is dropped because it is numbered locally further down.
            listColumns = dsColumn.Tables[0].Rows.Cast<DataRow>().Select(li => li.ItemArray[0].ToString()).ToList();
            listColumns.Remove("TemplateDetailsId");
            SourceTableColumnDeatilColum = listColumns.ToArray();

            strSQL = "select max(Id) from SelsalixTemplateDetails";

            // ttDetailId is the highest SelsalixTemplateDetails Id, read before any detail row is
            // inserted. It seeds the local TemplateDetailsId numbering.
            int ttDetailId = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQL, false);
            DataView dv = new DataView(dtColumnDetails);
            // Every name in the list must exist as a column in dtColumnDetails, or ToTable throws.
            // Passing false keeps every row, so row k of dtColumns matches row k of
            // dtColumnDetails.
            DataTable dtColumns = dv.ToTable(false, SourceTableColumnDeatilColum);

            // The using blocks dispose the connection and the transaction even when the inner
            // catch returns early.
            using (SqlConnection Dcon = new SqlConnection(strSqlConn))
            {
                Dcon.Open();
                using (SqlTransaction myTrans = Dcon.BeginTransaction())
                {
                    try
                    {
                        //Insert into MasterTable
                        SqlCommand myCommand = new SqlCommand("Insert into SelsalixTemplateMaster(TemplateName,TemplateType,Visible,IsUpdate)values(@TemplateName,@TemplateType,@Visible,@IsUpdate)", Dcon);
                        myCommand.Transaction = myTrans;
                        myCommand.Parameters.AddWithValue("@TemplateName", txtTemplateName.Text.Trim().ToString());
                        myCommand.Parameters.AddWithValue("@TemplateType", ddlTemplateType.SelectedItem.Text.Trim());
                        // The checkbox and radio button are stored as 1 or 0 rather than the
                        // "True"/"False" text used in dtMasterInfo.
                        if (chkVisible.Checked)
                        {
                            myCommand.Parameters.AddWithValue("@visible", 1);
                        }
                        else
                        {
                            myCommand.Parameters.AddWithValue("@visible", 0);
                        }
                        if (rbtUpdateTemplate.Checked)
                        {
                            myCommand.Parameters.AddWithValue("@IsUpdate", 1);
                        }
                        else
                        {
                            myCommand.Parameters.AddWithValue("@IsUpdate", 0);
                        }

                        myCommand.ExecuteNonQuery();

                        // Audit messages are only collected here. They are written after the
                        // commit, so a rollback leaves no audit rows for this save.
                        dr = dtWriteToSelsalixAuditLog.NewRow();
                        dr["AuditLogMsg"] = "Insert data into SelsalixTemplateMaster";
                        dtWriteToSelsalixAuditLog.Rows.Add(dr);

                        //this process is to move data in webgrid to the details table
                        DataColumn colMasterId = new DataColumn("TemplateMasterId", typeof(Int32));
                        // A column added with a DefaultValue fills that value into rows already in
                        // the table. That is how each existing session row gets ttRelationId.
                        colMasterId.DefaultValue = ttRelationId;
                        dtColumnDetails.Columns.Add(colMasterId);
                        dtColumnDetails.AcceptChanges();
                        for (int k = 0; k < dtColumnDetails.Rows.Count; k++)
                        {
                            insert = "insert into SelsalixTemplateDetails (TemplateMasterId, ColumnName, ReferenceTable,ReferenceColumn,GroupId,CriteriaClause,Sequence,BaseTable,BaseTableColumn,DefaultValue,Visible,IsPrimary) values(@TemplateMasterId,@ColumnName,@ReferenceTable,@ReferenceColumn,@GroupId,@CriteriaClause,@Sequence,@BaseTable,@BaseTableColumn,@DefaultValue,@Visible,@IsPrimary)";
                            scCmd = new SqlCommand(insert, Dcon);
                            scCmd.Transaction = myTrans;
                            scCmd.Parameters.AddWithValue("@TemplateMasterId", Convert.ToInt32(dtColumnDetails.Rows[k]["TemplateMasterId"]));
                            scCmd.Parameters.AddWithValue("@ColumnName", dtColumnDetails.Rows[k]["ColumnName"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@ReferenceTable", dtColumnDetails.Rows[k]["ReferenceTable"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@ReferenceColumn", dtColumnDetails.Rows[k]["ReferenceColumn"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@GroupId", dtColumnDetails.Rows[k]["GroupId"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@CriteriaClause", dtColumnDetails.Rows[k]["CriteriaClause"].ToString().Trim());
                            // Convert.ToInt32 and Convert.ToBoolean throw on DBNull or on text
                            // that cannot be converted. Such a throw rolls back every insert made
                            // so far.
                            scCmd.Parameters.AddWithValue("@Sequence", Convert.ToInt32(dtColumnDetails.Rows[k]["Sequence"]));
                            scCmd.Parameters.AddWithValue("@BaseTable", dtColumnDetails.Rows[k]["BaseTable"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@BaseTableColumn", dtColumnDetails.Rows[k]["BaseTableColumn"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@DefaultValue", dtColumnDetails.Rows[k]["DefaultValue"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@Visible", Convert.ToBoolean(dtColumnDetails.Rows[k]["Visible"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@IsPrimary", Convert.ToBoolean(dtColumnDetails.Rows[k]["IsPrimary"]) == true ? 1 : 0);
                            scCmd.ExecuteNonQuery();
                        }
                        dr = dtWriteToSelsalixAuditLog.NewRow();
                        dr["AuditLogMsg"] = "Insert data into SelsalixTemplateDetails";
                        dtWriteToSelsalixAuditLog.Rows.Add(dr);
                        //Insert into template Validation
                        DataColumn colDetailId = new DataColumn("TemplateDetailsId", typeof(Int32));
                        dtColumns.Columns.Add(colDetailId);
                        foreach (DataRow drow in dtColumns.Rows)
                            drow.SetField<Int32>(colDetailId, ttDetailId++);
                        insert = "";
                        dtColumns.AcceptChanges();
                        // Row k here comes from row k of dtColumnDetails, so each validation row
                        // takes the number assigned to its column's position.
                        for (int k = 0; k < dtColumns.Rows.Count; k++)
                        {
                            insert = "insert into SelsalixTemplateDetailsvalidation (TemplateDetailsId, IsCompulsory, IsDuplicate,IsBit,IsIDValidation,ValidationMessage,IsNumericValidation,ColumnWidth,RuleId) values(@TemplateDetailsId,@IsCompulsory,@IsDuplicate,@IsBit,@IsIDValidation,@ValidationMessage,@IsNumericValidation,@ColumnWidth,@RuleId)";
                            scCmd = new SqlCommand(insert, Dcon);
                            scCmd.Transaction = myTrans;
                            scCmd.Parameters.AddWithValue("@TemplateDetailsId", Convert.ToInt32(dtColumns.Rows[k]["TemplateDetailsId"]));
                            scCmd.Parameters.AddWithValue("@IsCompulsory", Convert.ToBoolean(dtColumns.Rows[k]["IsCompulsory"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@IsDuplicate", Convert.ToBoolean(dtColumns.Rows[k]["IsDuplicate"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@IsBit", Convert.ToBoolean(dtColumns.Rows[k]["IsBit"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@IsIDValidation", Convert.ToBoolean(dtColumns.Rows[k]["IsIDValidation"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@ValidationMessage", dtColumns.Rows[k]["ValidationMessage"].ToString().Trim());
                            scCmd.Parameters.AddWithValue("@IsNumericValidation", Convert.ToBoolean(dtColumns.Rows[k]["IsNumericValidation"]) == true ? 1 : 0);
                            scCmd.Parameters.AddWithValue("@ColumnWidth", Convert.ToInt32(dtColumns.Rows[k]["ColumnWidth"]));
                            scCmd.Parameters.AddWithValue("@RuleId", Convert.ToInt32(dtColumns.Rows[k]["RuleId"]));
                            scCmd.ExecuteNonQuery();
                        }
                        dr = dtWriteToSelsalixAuditLog.NewRow();
                        dr["AuditLogMsg"] = "Insert data into SelsalixTemplateDetailsvalidation";
                        dtWriteToSelsalixAuditLog.Rows.Add(dr);
                        // The default table from Page_Load has no columns, so the relation inserts
                        // are skipped until the relations popup has stored a table. A table with
                        // columns but no rows inserts nothing.
                        if (dttableRelation.Columns.Count > 0)
                        {
                            DataColumn columnRule = new DataColumn("TemplateId", typeof(Int32));
                            columnRule.DefaultValue = ttRelationId;
                            dttableRelation.Columns.Add(columnRule);
                            insert = "";
                            dttableRelation.AcceptChanges();
                            for (int k = 0; k < dttableRelation.Rows.Count; k++)
                            {
                                // The column and parameter names use the spelling RefrenceTable,
                                // which has to match both the session table and the database
                                // column.
                                insert = "insert into SelsalixMasterRelation (TemplateId,BaseTable,BaseTableColumn,RefrenceTable,ReferenceColumn) values(@TemplateId,@BaseTable,@BaseTableColumn,@RefrenceTable,@ReferenceColumn)";
                                scCmd = new SqlCommand(insert, Dcon);
                                scCmd.Transaction = myTrans;
                                scCmd.Parameters.AddWithValue("@TemplateId", Convert.ToInt32(dttableRelation.Rows[k]["TemplateId"]));
                                scCmd.Parameters.AddWithValue("@BaseTable", dttableRelation.Rows[k]["BaseTable"].ToString().Trim());
                                scCmd.Parameters.AddWithValue("@BaseTableColumn", dttableRelation.Rows[k]["BaseTableColumn"].ToString().Trim());
                                scCmd.Parameters.AddWithValue("@RefrenceTable", dttableRelation.Rows[k]["RefrenceTable"].ToString().Trim());
                                scCmd.Parameters.AddWithValue("@ReferenceColumn", dttableRelation.Rows[k]["ReferenceColumn"].ToString().Trim());
                                scCmd.ExecuteNonQuery();
                            }
                        }
                        // This message is added whether or not any relation rows were inserted.
                        dr = dtWriteToSelsalixAuditLog.NewRow();
                        dr["AuditLogMsg"] = "Insert data into SelsalixMasterRelation";
                        dtWriteToSelsalixAuditLog.Rows.Add(dr);
                        // The same column-count test lets a save go through without post-process
                        // rows.
                        if (dtPPExecutableDetails.Columns.Count > 0)
                        {
                            colMasterId = new DataColumn("TemplateMasterId", typeof(Int32));
                            colMasterId.DefaultValue = ttRelationId;
                            dtPPExecutableDetails.Columns.Add(colMasterId);
                            insert = "";
                            dtPPExecutableDetails.AcceptChanges();
                            for (int k = 0; k < dtPPExecutableDetails.Rows.Count; k++)
                            {
                                insert = "insert into SelsalixTemplatePostProcess (TemplateMasterId,PostProcessExecutable,Sequence) values(@TemplateMasterId,@PostProcessExecutable,@Sequence)";
                                scCmd = new SqlCommand(insert, Dcon);
                                scCmd.Transaction = myTrans;
                                scCmd.Parameters.AddWithValue("@TemplateMasterId", Convert.ToInt32(dtPPExecutableDetails.Rows[k]["TemplateMasterId"]));
                                scCmd.Parameters.AddWithValue("@PostProcessExecutable", dtPPExecutableDetails.Rows[k]["PostProcessExecutable"].ToString().Trim());
                                scCmd.Parameters.AddWithValue("@Sequence", Convert.ToInt32(dtPPExecutableDetails.Rows[k]["Sequence"]));
                                scCmd.ExecuteNonQuery();
                            }
                        }
                        dr = dtWriteToSelsalixAuditLog.NewRow();
                        dr["AuditLogMsg"] = "Insert data into SelsalixMasterRelation";
                        dtWriteToSelsalixAuditLog.Rows.Add(dr);
                        // The commit happens before the audit rows are written. Audit writes use
                        // their own connection, and their failures do not undo the saved template.
                        myTrans.Commit();
                        foreach (DataRow row in dtWriteToSelsalixAuditLog.Rows)
                        {
                            WriteToSelsalixAuditLog(row["AuditLogMsg"].ToString());//Audit Trail(Insert)
                        }
                    }


                    catch (Exception ex)
                    {
                        exp.WriteToLog("SelsalixTemplateDetails ASPX.CS, UpdateMaster function", ex.ToString());
                        // The rollback undoes every insert in this method, including the master
                        // row. The caller then gets false, and the session tables are kept.
                        if (myTrans != null)
                            myTrans.Rollback();
                        return false;
                    }
                }
            }
            return true;

        }
        catch (Exception ex)
        {
            // This catch handles failures before the transaction starts, such as the max-Id
            // lookups, the schema query or the ToTable projection.
            exp.WriteToLog("SelsalixTemplateDetails ASPX.CS, UpdateMaster function", ex.ToString());
            exp.WriteToLog("SelsalixTemplateDetails ASPX.CS, UpdateMaster function", strSQL);
            return false;
        }
    }
    /// <summary>
    /// Adds an Int32 column with no name set and fills the rows already in the table with 0, 1, 2
    /// and so on in row order. For example, three rows get 0, 1 and 2. The loop is needed because
    /// the AutoIncrement settings only apply to rows added after the column.
    /// </summary>
    public void AddAutoIncrementColumn(DataTable dt)
    {
        DataColumn autoincrementcolumn = new DataColumn();
        autoincrementcolumn.DataType = System.Type.GetType("System.Int32");
        autoincrementcolumn.AutoIncrement = true;
        autoincrementcolumn.AutoIncrementSeed = 0;
        autoincrementcolumn.AutoIncrementStep = 1;
        dt.Columns.Add(autoincrementcolumn);
        int intIndex = -1;
        foreach (DataRow drrow1 in dt.Rows)
        {
            drrow1.SetField<int>(autoincrementcolumn, ++intIndex);
        }
    }
    #region btnAddNewColumn_Click
    /// <summary>
    /// Opens the column-details popup. The ID comes from Session, so in add mode, where no
    /// TemplateMasterId was stored, the URL ends with an empty "ID=".
    /// </summary>
    protected void btnAddNewColumn_Click(object sender, System.EventArgs e)
    {
        hdfTemplateMasterId.Value = (string)Session["TemplateMasterId"];
        string pageurl = "SelsalixTemplateColumnDetails.aspx?ID=" + HttpUtility.UrlEncode(hdfTemplateMasterId.Value);
        // A blank window opens first and its location is set afterwards. JavaScriptStringEncode
        // keeps the URL valid inside the single-quoted script literal.
        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=1350,height=670');" + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(pageurl) + "';mywin.focus()</script>";
        Response.Write(s);
    }
    #endregion
    #region btnAddTableRelations_Click
    /// <summary>
    /// Opens the table-relations popup with the same session-based ID; only the target page and
    /// window size differ from the column popup.
    /// </summary>
    public void btnAddTableRelations_Click(object sender, System.EventArgs e)
    {
        hdfTemplateMasterId.Value = (string)Session["TemplateMasterId"];
        string pageurl = "SelsalixTemplateTableRelations.aspx?ID=" + HttpUtility.UrlEncode(hdfTemplateMasterId.Value);
        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=650,height=350,left=280,top=220');" + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(pageurl) + "';mywin.focus()</script>";
        Response.Write(s);
    }
    #endregion

    #region btnAddPostProcExecutable_Click

    /// <summary>
    /// Opens the post-process popup the same way as the other two buttons, with its own page and
    /// window size.
    /// </summary>
    protected void btnAddPostProcExecutable_Click(object sender, System.EventArgs e)
    {
        hdfTemplateMasterId.Value = (string)Session["TemplateMasterId"];
        string pageurl = "SelsalixTemplatePostExecStat.aspx?ID=" + HttpUtility.UrlEncode(hdfTemplateMasterId.Value);
        string s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=450,height=400,left=280,top=220');" + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(pageurl) + "';mywin.focus()</script>";
        Response.Write(s);

    }

    #endregion
    protected void gvTemplateDetails_RowEditing(object sender, GridViewEditEventArgs e)
    {
    }
    private void BindGrid()
    {
    }

    protected void gvTemplateDetails_RowDataBound(object sender, GridViewRowEventArgs e)
    {
    }
    protected void gvTemplateDetails_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {

    }
    protected void gvTemplateDetails_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
    }
    protected void gvTemplateDetails_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
    }

}
