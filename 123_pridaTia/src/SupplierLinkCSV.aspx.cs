/*
 * Runs a page that lets a user download a five-column CSV template, upload a filled-in CSV that
 * points supplier link or log rows at a new target supplier, and download the rows that failed. On
 * every request Page_Load checks access against the control tables and sets a flag that each
 * button handler checks before doing anything. The import parses the file into a string table and
 * checks and updates each row on its own. It collects failed rows into a grid and into
 * Session["dsLog"], which the export button reads, and writes before/after values to a month-named
 * audit table. Depending on a Settings value, it then hands the whole batch to a stored procedure
 * and runs prPostLinkSupplier.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;

namespace pridaTia
{
    public partial class SupplierLinkCSV : System.Web.UI.Page
    {
        #region --Variables

        /// <summary>
        /// Helper objects shared by the handlers: genObj runs scalar and non-query SQL, exp writes
        /// the file log and builds the export text, and areaObj adds per-row audit entries.
        /// </summary>
        GenClass genObj = new GenClass();
        Export exp = new Export();
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Per-row working values for the import loop; they are overwritten for each CSV row, so
        /// they only hold meaning inside one pass.
        /// </summary>
        string targetId = string.Empty;
        string distributorId = string.Empty;
        string code = string.Empty;
        string Query = string.Empty;
        string oldTargetId = string.Empty;
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        string strMasterId = string.Empty;
        /// <summary>
        /// Change list filled during the import with one row per updated link (column name,
        /// "distributor:code" key, old and new target), and read afterwards for the audit pass.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        string query = string.Empty;
        /// <summary>
        /// Read when the page object is built; a missing setting gives a null string, which
        /// Convert.ToBoolean turns into false, so the non-Okta login page is used.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        bool successFlag;
        bool isItemlinkBulkUpdate;
        /// <summary>
        /// ODBC objects used only by the access check in Page_Load, which closes the connection on
        /// both the granted and the denied path.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;

        #endregion


        #region --Events
        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during the user control's Init, so it happens before Page_Load and the access
            // check.
            ucId.Redirect();
        }
        /// <summary>
        /// Set only when the access check denies the user. The page still runs its events after the
        /// non-ending redirect, so each button handler returns early when this is true.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The access check runs on every request, postbacks included, and needs
                // Session["LoginId"] to match the rights table.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string currenttUrl = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only if the logged-in user has a rights entry for the control
                // whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
                        "where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId " +
                        "and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The page key is the request file path with every slash removed, e.g.
                // "/app/SupplierLinkCSV.aspx" becomes "appSupplierLinkCSV.aspx", and it must match
                // CONTROLMASTER.Url exactly.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = currenttUrl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = currenttUrl.Replace("/", "");

                // Access is granted when the user has a rights row, or when the page is not
                // registered in CONTROLMASTER at all; only a registered page without a rights row
                // for this user is denied.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User have access rights");
                }
                else
                {
                    exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load() ", "User do not have access rights");
                    // Redirect with endResponse false plus CompleteRequest skips the rest of the
                    // pipeline without throwing, which is why isAccessDenied is also needed to
                    // stop the button handlers.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception Ex)
            {
                // Any failure in the check, such as a bad connection or a missing session, sends
                // the user to the login page chosen by the Okta setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("NewSuppLink.aspx.cs :Page_Load()", Ex.ToString());
            }
            // The status label is cleared only on the first load, so messages set by a handler
            // stay visible after that postback.
            if (!Page.IsPostBack)
            {
                lblMessage.Text = "";
            }

        }
        /// <summary>
        /// This function created to Get CSV Entries In data table
        /// </summary>
        private DataTable DataSetGet(string filename, char separatorChar)
        {
            // Reads the file as plain text: the first line gives the column names, and every value
            // stays a string.
            using (StreamReader csvFile = new StreamReader(filename))
            {
                // An empty file gives a null first line, so the Split call throws and the caller's
                // catch handles it.
                string strLineReader = (csvFile.ReadLine());
                // The split is a plain character split with no quote handling, so a value
                // containing the separator gives an extra field.
                string[] Columns = strLineReader.Split(separatorChar);
                DataTable Dt = new DataTable();
                DataRow Row;
                foreach (string colName in Columns)
                {
                    Dt.Columns.Add(new DataColumn(colName));
                }
                // With the template header "Distributorid,Code,Targetid,UniqueId,TableName", the
                // table gets 5 columns, and each later line is read until the end of the stream.
                while (!csvFile.EndOfStream)
                {
                    string strLine = (csvFile.ReadLine()); //readings from CSv file
                    Columns = strLine.Split(separatorChar);   //readings from coulms of csv file
                    // Lines whose field count differs from the header are dropped without notice:
                    // "12,A1,77,5,SupplierLink" is kept, while "12,A1" or a blank line is skipped.
                    if (Columns.Length == Dt.Columns.Count)
                    {
                        Row = Dt.NewRow();
                        Row.ItemArray = Columns;
                        Dt.Rows.Add(Row);
                    }
                }
                return Dt;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. ab'c
        /// becomes ab''c; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            // Set by Page_Load when access is denied for this request.
            if (isAccessDenied)
            {
                return;
            }
            string dataToSend = "";
            string strFileName = string.Empty;
            string physicalFileName = string.Empty;
            string strScript = string.Empty;

            try
            {
                if (Session["dsLog"] != null)
                {
                    // The name is the session user name plus a timestamp (four-digit year, short
                    // month name, day, 12-hour hour, minutes, seconds); because hh is 12-hour, a
                    // name can repeat, which the delete below handles.
                    strFileName = (string)Session["UserName"] + "_SupplierLinkCSVInvalidEntries_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    physicalFileName = Server.MapPath(strFileName);

                    // The file is removed first because AppendText below would otherwise add to an
                    // old file with the same name.
                    if (File.Exists(physicalFileName))
                    {
                        File.Delete(physicalFileName);
                    }

                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                    // Session["dsLog"] holds the failed rows of the last import, as shown in the grid.
                    dataToSend = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], "Log", "", "", "", (DataSet)Session["dsLog"], true, true);

                    // Writes the text built by Export_Master_Excel from the failed-row DataSet
                    // into a file in the page's folder, so the browser can open it by its relative
                    // name.
                    StreamWriter objStreamWriter1 = File.AppendText(physicalFileName);
                    objStreamWriter1.WriteLine(dataToSend);
                    objStreamWriter1.Close();
                    // Session["IsExcel"] must be set; if it is missing, ToString throws and the
                    // catch only logs the error.
                    bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (flag)
                    {
                        genObj.SaveAsExcel(physicalFileName);
                    }
                    // Opens the written file in a new browser window through a startup script that
                    // runs when the postback response loads.
                    strScript = "<script language=JavaScript>window.open('" + strFileName + "','SupplierLinkCSVInvalidEntries','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // The key "clientScript" is also used by the template download, so only one
                    // such script is registered per response.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLinkCSV  :Export to Excel Click", ex.Message);
            }
        }
        protected void btnImportExcel_click(object sender, EventArgs e)
        {
            // The import does nothing for a user who failed the access check in Page_Load.
            if (isAccessDenied)
            {
                return;
            }
            lblMessage.Text = "";
            errLbl.Text = "";
            string strCount = string.Empty;
            string strId = string.Empty;
            string strTableName = string.Empty;
            string strLogTableName = string.Empty;
            SqlConnection objConnection = new SqlConnection();
            objConnection.ConnectionString = ConfigurationManager.AppSettings["SqlConnectionString"];
            SqlCommand objSQLCmd = new SqlCommand();
            DataSet dscompany = new DataSet();
            try
            {
                //Binding grid with Data in empty
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();
                //Defining DataTable
                DataTable dtIssueList = new DataTable();

                // The issue table has the same five columns as the CSV, in the same order, plus
                // ErrorInfo for the reason a row was rejected.
                DataColumn dtCol = new DataColumn("DistributorId", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);
                dtCol = new DataColumn("Code", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);
                dtCol = new DataColumn("TargetId", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);
                dtCol = new DataColumn("UniqueId", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);
                dtCol = new DataColumn("TableName", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);
                dtCol = new DataColumn("ErrorInfo", typeof(System.String));
                dtIssueList.Columns.Add(dtCol);

                // Columns are added here on each click; this works because every request gets a
                // new page object with an empty dtMasterInfo.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                //Checking the File is not selected
                if (FileUpload1.PostedFile.FileName == "")
                {
                    // With no file chosen, nothing is parsed or written.
                    lblMessage.Text = "Please select File for Upload";
                }
                else
                {
                    string strPath = FileUpload1.PostedFile.FileName;
                    // The uploaded name keeps its base name but always gets a .csv extension, and
                    // it is saved in the ManualExcelSheet folder; a later upload with the same
                    // name overwrites it.
                    string strFlName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(strPath), ".csv");
                    string strFolderLocation = Server.MapPath("ManualExcelSheet") + "\\" + strFlName;

                    //Saving the File into Location
                    try
                    {
                        // A failed save only sets the label; parsing still runs on whatever file
                        // is at strFolderLocation.
                        FileUpload1.PostedFile.SaveAs(strFolderLocation);
                    }
                    catch (Exception ex)
                    {
                        lblMessage.Text = ex.Message;
                    }
                    //Getting the Entry from the Saved File
                    DataTable Dt = DataSetGet(strFolderLocation, ',');

                    // A marker entry opens this import in the audit table; a matching closing
                    // marker is written after the loop, or from the catch on failure.
                    WriteToSelsalixAuditLog("Logging in for Supplier Link Update Through CSV ");
                    // Each row is checked and updated on its own, so earlier rows stay updated
                    // even if a later row fails.
                    for (int intCounter = 0; intCounter <= Dt.Rows.Count - 1; intCounter++)
                    {
                        // Columns are read by position: 0 distributor, 1 code, 2 target, 3 row id,
                        // 4 table name. Ids are left-padded with zeros to 15 characters, e.g.
                        // "123" becomes "000000000000123"; longer values stay as they are.
                        distributorId = Dt.Rows[intCounter][0].ToString().PadLeft(15, '0'); ;
                        code = Dt.Rows[intCounter][1].ToString();
                        targetId = Dt.Rows[intCounter][2].ToString().PadLeft(15, '0');
                        strId = Dt.Rows[intCounter][3].ToString();
                        strTableName = Dt.Rows[intCounter][4].ToString();
                        Query = "";
                        // First check: the padded target must exist as a SupplierId in PSupplier.
                        Query = "select count(SupplierId) from PSupplier where SupplierId='" + EscapeSql(targetId) + "'";

                        strCount = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], Query);
                        // ReturnScaler gives the count as text, so any result other than "0"
                        // counts as found.
                        if (strCount != "0")
                        {
                            Query = "";
                            // The table name is matched without regard to case, and only
                            // SupplierLink and SupplierLog select a query.
                            if (strTableName.ToUpper() == "SUPPLIERLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.SupplierLINK where id = '" + EscapeSql(strId) + "'";
                            }
                            if (strTableName.ToUpper() == "SUPPLIERLOG")
                            {
                                Query = "SELECT TargetId FROM dbo.SupplierLOG where id = '" + EscapeSql(strId) + "'";
                            }
                            // Second check: the row id must exist in the chosen table; its current
                            // TargetId becomes the old value for the audit.
                            oldTargetId = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], Query);
                            // An empty old value is treated as "row not found" and reported as
                            // such.
                            if (oldTargetId.ToString() != "")
                            {
                                // The audit key joins distributor and code, e.g.
                                // "000000000000012:A1".
                                strMasterId = distributorId.ToString() + ":" + code.ToString();
                                // The change is recorded before the update runs, so the audit pass
                                // after the loop also covers rows whose update returned false.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, oldTargetId, targetId);
                                Query = "";
                                if (strTableName.ToUpper() == "SUPPLIERLINK")
                                {
                                    Query = "update dbo.SupplierLINK set TargetId = '" + EscapeSql(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + EscapeSql((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + EscapeSql(strId) + "'";
                                }
                                if (strTableName.ToUpper() == "SUPPLIERLOG")
                                {
                                    Query = "update dbo.SupplierLOG set TargetId = '" + EscapeSql(targetId.ToString()) + "',IsLinkUpdated='true',UserId='" + EscapeSql((string)Session["UserId"]) + "',LastEditDate = getdate() where id = '" + EscapeSql(strId) + "'";
                                }
                                // The audit prefix is SupplierLINK for every row, including rows
                                // updated in SupplierLog.
                                strLogTableName = "SupplierLINK"; //By Default Link table Id will be updated
                                // The update also sets IsLinkUpdated, the acting Session["UserId"]
                                // and the edit time.
                                successFlag = genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], Query);
                                if (successFlag)
                                {
                                    // Only a successful update adds a free-text audit line with
                                    // the old and new target.
                                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "SupplierLinkCSV : DistributorId : " + distributorId.ToString() + ",Code : " + code.ToString() + ",OldTargetId : " + oldTargetId + ",NewTargetId : " + targetId + " ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                }
                                else
                                {
                                    // A failed update is listed in the grid and written with its
                                    // SQL to the file log.
                                    DataRow dr = dtIssueList.NewRow();
                                    dr["DistributorId"] = Dt.Rows[intCounter][0].ToString().PadLeft(15, '0');
                                    dr["Code"] = Dt.Rows[intCounter][1].ToString();
                                    dr["TargetId"] = Dt.Rows[intCounter][2].ToString().PadLeft(15, '0');
                                    dr["UniqueId"] = Dt.Rows[intCounter][3].ToString();
                                    dr["TableName"] = Dt.Rows[intCounter][4].ToString();
                                    dr["ErrorInfo"] = "Error while adding/updating in SupplierLink.";
                                    dtIssueList.Rows.Add(dr);
                                    exp.WriteToLog("SupplierLinkCSV ExcelSheet page, SaveData function", "Error while Inserting dbo.SupplierLink");
                                    exp.WriteToLog("SupplierLinkCSV ExcelSheet page, SaveData function", Query);
                                }
                            }
                            else
                            {
                                // The target exists, but the given row id was not found in the
                                // named table.
                                DataRow dr = dtIssueList.NewRow();
                                dr["DistributorId"] = Dt.Rows[intCounter][0].ToString().PadLeft(15, '0');
                                dr["Code"] = Dt.Rows[intCounter][1].ToString();
                                dr["TargetId"] = Dt.Rows[intCounter][2].ToString().PadLeft(15, '0');
                                dr["UniqueId"] = Dt.Rows[intCounter][3].ToString();
                                dr["TableName"] = Dt.Rows[intCounter][4].ToString();
                                dr["ErrorInfo"] = "Entry not exists in Link Table";
                                dtIssueList.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // The target supplier is not in PSupplier, so the row is neither
                            // looked up nor updated.
                            DataRow dr = dtIssueList.NewRow();
                            dr["DistributorId"] = Dt.Rows[intCounter][0].ToString().PadLeft(15, '0');
                            dr["Code"] = Dt.Rows[intCounter][1].ToString();
                            dr["TargetId"] = Dt.Rows[intCounter][2].ToString().PadLeft(15, '0');
                            dr["UniqueId"] = Dt.Rows[intCounter][3].ToString();
                            dr["TableName"] = Dt.Rows[intCounter][4].ToString();
                            dr["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                            dtIssueList.Rows.Add(dr);
                        }
                    }

                    // Audit pass: one entry per recorded change where the target really differs,
                    // e.g. old "000000000000077" and new "000000000000078" give BeforeValue
                    // "SupplierLINK_U_[TargetId:000000000000077]".
                    for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                    {
                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != dtMasterInfo.Rows[i]["NewValue"].ToString())
                        {
                            strOldValue = strLogTableName + "_U_[" + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["OldValue"].ToString() + "]";
                            strNewValue = strLogTableName + "_U_[" + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["NewValue"].ToString() + "]";
                            WriteToSelsalixAuditLog("", dtMasterInfo.Rows[i]["MasterId"].ToString(), strOldValue, strNewValue, "Update");
                        }
                    }
                    // Closing marker for a run that reached the end of the loop.
                    WriteToSelsalixAuditLog("Logging out for Supplier Link Update Through CSV");
                    dtIssueList.AcceptChanges();
                    grdIssueList.DataSource = dtIssueList;
                    grdIssueList.DataBind();

                    DataSet dsIssueList = new DataSet();
                    dsIssueList.Tables.Add(dtIssueList);
                    // Replaces the previous run's failed rows, so the export button always shows
                    // the latest import.
                    Session["dsLog"] = dsIssueList;

                    string islinkBulkUpdate = string.Empty;
                    DataTable dtItemLink = new DataTable();
                    DataSet dsItemLink = Session["dsLog"] as DataSet;

                    //check whether to use bulk update proc or not
                    islinkBulkUpdate = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where Id='SupplierLink_BulkUpdate'");
                    // Only a Settings value that bool.TryParse reads as true (case-insensitive
                    // "true") sets BlockImportingProcess to '1', with a remark holding the login
                    // id and a progress note.
                    if (!string.IsNullOrEmpty(islinkBulkUpdate) && bool.TryParse(islinkBulkUpdate, out isItemlinkBulkUpdate) && isItemlinkBulkUpdate == true)
                    {
                        string loggedUserID = (string)Session["LoginId"] + "|" + "Linking in progress From ItemlinkCSV.aspx page";
                        genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1', Remark ='" + EscapeSql(loggedUserID) + "' where id='BlockImportingProcess'");
                    }
                    // Any non-empty Settings value sends the batch to a stored procedure; an empty
                    // or missing value skips this step.
                    if (!string.IsNullOrEmpty(islinkBulkUpdate))
                    {
                        dtItemLink = Dt;
                        // The batch is a copy of the parsed CSV, so Dt is left unchanged; the
                        // added columns extend it to the shape the procedures receive.
                        DataTable excel_datatable_Batch = dtItemLink.Copy();
                        excel_datatable_Batch.Columns.Add("GroupId", typeof(string));
                        excel_datatable_Batch.Columns.Add("SubGroupId", typeof(string));
                        excel_datatable_Batch.Columns.Add("FromDate", typeof(string));
                        excel_datatable_Batch.Columns.Add("ToDate", typeof(string));
                        excel_datatable_Batch.Columns.Add("Remark", typeof(string));
                        // IsDelete defaults to "0" for rows added to the table after this point.
                        DataColumn DC = new DataColumn("IsDelete", typeof(System.String));
                        DC.DefaultValue = "0";
                        excel_datatable_Batch.Columns.Add(DC);
                        DataRow dr = excel_datatable_Batch.NewRow();
                        dr["GroupId"] = string.Empty;
                        dr["SubGroupId"] = string.Empty;
                        dr["FromDate"] = null;
                        dr["ToDate"] = null;
                        dr["Remark"] = null;
                        dtItemLink = excel_datatable_Batch;
                    //Inserting data into Selsalix tables
                    objSQLCmd.CommandType = CommandType.StoredProcedure;
                    // The same test as above chooses the procedure: "true" uses the bulk-update
                    // procedure, and any other non-empty value, e.g. "1" or "false", uses
                    // prImportItemLinkCSV.
                    if (!string.IsNullOrEmpty(islinkBulkUpdate) && bool.TryParse(islinkBulkUpdate, out isItemlinkBulkUpdate) && isItemlinkBulkUpdate == true)
                    {

                        var System_IPAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
                        // The bulk procedure gets the login id, a fixed "CSV" source tag and the
                        // client address from the request.
                        objSQLCmd.CommandText = "[dbo].[PrIMP_BulkUpdate_SupplierLink]";
                        objSQLCmd.Connection = objConnection;

                        // Pass in the datatable as a table valued parameter
                        SqlParameter tvpParam = new SqlParameter();
                        tvpParam.ParameterName = "@Data";
                        tvpParam.SqlDbType = SqlDbType.Structured;
                        // A structured parameter passes the DataTable as a table-valued parameter,
                        // which maps columns by position, so the column order here must match the
                        // table type the procedure declares.
                        tvpParam.Value = dtItemLink;
                        objSQLCmd.Parameters.Add(tvpParam);
                        // Pass in your other normal named parameters here
                        objSQLCmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                        objSQLCmd.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CSV";
                        objSQLCmd.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = System_IPAddress;
                    }
                    else
                    {
                        // This procedure gets the session user id, the IP address stored in
                        // session and the session id, instead of the login id and request address
                        // used above.
                        objSQLCmd.CommandText = "[dbo].[prImportItemLinkCSV]";
                        objSQLCmd.Connection = objConnection;
                        // Pass in the datatable as a table valued parameter
                        SqlParameter tvpParam = new SqlParameter();
                        tvpParam.ParameterName = "@Data";
                        tvpParam.SqlDbType = SqlDbType.Structured;
                        tvpParam.Value = dtItemLink;
                        objSQLCmd.Parameters.Add(tvpParam);
                        // Pass in your other normal named parameters here
                        objSQLCmd.Parameters.AddWithValue("@UserId", (string)Session["UserId"]);
                        objSQLCmd.Parameters.AddWithValue("@IpAddress", (string)Session["IPAddress"]);
                        objSQLCmd.Parameters.AddWithValue("@SessionId", Session.SessionID);
                    }

                    // A timeout of zero means the command waits without limit, so large files are
                    // not cut off.
                    objSQLCmd.CommandTimeout = 0;
                    SqlDataAdapter dsAdp = new SqlDataAdapter();
                    // Fill opens the closed connection itself and closes it again, which is why
                    // objConnection is never opened here.
                    dsAdp.SelectCommand = objSQLCmd;

                    try
                    {
                        // A failure in the procedure is shown in errLbl, but the code goes on:
                        // prPostLinkSupplier runs, and the message still reports success.
                        dsAdp.Fill(dscompany);
                    }
                    catch (Exception ex)
                    {
                        errLbl.Text = ex.Message;
                    }
                    } // the batch goes to the procedures only when SupplierLink_BulkUpdate is set
                    DataSet dsData = new DataSet();
                    dsData.Tables.Add(dtItemLink);

                    // prPostLinkSupplier runs after every upload that reaches this point, whether
                    // or not a batch procedure ran.
                    Query = "EXEC prPostLinkSupplier ";
                    bool IsSQLExecuted = genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], Query);
                    // The message names the grid only when at least one row was rejected.
                    if (dtIssueList.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";
                    }
                }

            }
            catch (Exception ex)
            {
                // Any error not caught above ends the import, logs the message, and writes an
                // exceptional closing marker to the audit table.
                exp.WriteToLog("SupplierLinkCSV page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
                WriteToSelsalixAuditLog("Logging out for Supplier Link Update Through CSV with exception");
            }
        }
        /// <summary>
        /// Builds audit strings from a change table shaped like dtMasterInfo. It lists only rows
        /// whose trimmed old and new values differ, as "Column:Value;" pairs with a SupplierDetails
        /// prefix, and passes them to the detailed audit overload.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            strOldValue = string.Empty;
            strNewValue = string.Empty;
            try
            {
                strOldValue = "";
                strNewValue = "";

                // A missing Id gives null, which is not "", so only an Id that is present and
                // empty selects the insert branch.
                if (Request.QueryString["Id"] != "")
                {
                    // An empty operation type means update, e.g. rows (Name, a, b) and (City, x,
                    // x) give old "SupplierDetails_U_[Name:a]" and new
                    // "SupplierDetails_U_[Name:b]".
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        if (strOldValue != "")
                            strOldValue = "SupplierDetails_U_[" + strOldValue;
                        if (strNewValue != "")
                            strNewValue = "SupplierDetails_U_[" + strNewValue;
                    }
                    else
                    {
                        // Any other operation type is logged as given, with only the old values
                        // under a _D_ prefix.
                        strNewValue = "";
                        for (int i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        if (strOldValue != "")
                            strOldValue = "SupplierDetails_D_[" + strOldValue;
                    }
                }
                else
                {
                    // Insert records only the new values of changed rows, under an _I_ prefix.
                    strOperationType = "Insert";
                    strOldValue = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    if (strNewValue != "")
                        strNewValue = "SupplierDetails_I_[" + strNewValue;


                }
                // Removes the last ";" and closes the bracket; a string with no changed rows stays
                // empty, and the entry is still written with empty values.
                if (strOldValue.Length > 0)
                {
                    strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                    strOldValue += "]";
                }
                if (strNewValue.Length > 0)
                {
                    strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                    strNewValue += "]";
                }
                // Errors here are logged to file and not rethrown, so auditing never stops the
                // caller.
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLinkCSV ASPX.CS, LogEntry function", ex.ToString());
            }

        }
        /// <summary>
        /// Writes a marker entry with no master id or values into this month's audit table. The
        /// table name ends in year and month, for example SelsalixAuditLog_202403. The table is
        /// created through prCreateMonthWiseTables when it does not exist yet.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            // Writes only the session user, page file name, description, IP address and session
            // id; MasterId, OperationType and the value columns are stored as empty strings.
            string newsql = string.Empty;
            try
            {

                // Asks the database for the current year and month so the table name follows the
                // server clock rather than the web server's.
                string strMonth = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strTableExits = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strMonth + "'");
                if (strTableExits == "0")
                {
                    newsql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], newsql);
                }
                // ControlName is the page's file name taken from the request path.
                newsql = "insert into SelsalixAuditLog_" + strMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "','" + EscapeSql(Session.SessionID) + "')";
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], newsql);
            }
            catch (Exception ex)
            {
                // Failures are logged to file only, so a missing audit table or procedure does not
                // interrupt the import.
                exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
            }

        }
        /// <summary>
        /// Same month-table lookup and creation as the overload above, but it stores the master id,
        /// operation type and before/after values given by the caller.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string newsql = string.Empty;
            try
            {

                string strMonth = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string strTableExits = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strMonth + "'");
                if (strTableExits == "0")
                {
                    newsql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], newsql);
                }
                // A null argument stays null after EscapeSql, and string concatenation turns it
                // into an empty quoted literal.
                newsql = "insert into SelsalixAuditLog_" + strMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + EscapeSql((string)Session["IPAddress"]) + "','" + EscapeSql(Session.SessionID) + "')";
                genObj.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], newsql);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLinkCSV ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }

        }
        #endregion

        #region CSV
        /// <summary>
        /// Gives the user an empty CSV with only the header row that the import expects.
        /// </summary>
        protected void btnInsertDownload_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strFileName = string.Empty;
            string strPhysicalFile = string.Empty;
            string strData = string.Empty;
            string strScript = string.Empty;
            lblCreateInsertMessage.Text = "";
            errCreateInsertLbl.Text = "";
            try
            {
                // The file name uses the same user-name and 12-hour timestamp pattern as the
                // export.
                strFileName = (string)Session["UserName"] + "_ImportSupplierLinkCSVTemplate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

                strPhysicalFile = Server.MapPath(strFileName);
                // Append false overwrites any file that already has this name.
                StreamWriter sw = new StreamWriter(strPhysicalFile, false);

                // The header order matches the positions the import reads: distributor, code,
                // target, row id, table name.
                strData = "Distributorid,Code,Targetid,UniqueId,TableName";
                if (strData.Length > 0)
                {
                    sw.Write(strData);
                    sw.Write(sw.NewLine);
                }
                sw.Close();
                strScript = "<script language=JavaScript>window.open('" + strFileName + "','ImportSupplierLinkCSVTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // Opens the template in a new window through the same script key as the export, so
                // one script is registered per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
                // On success the template message is shown, and any failure is logged and shown in
                // the error label.
                lblCreateInsertMessage.Text = "Supplier Link template downloded succesfully.";
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierLinkCSV.aspx.cs :btnInsertDownload_Click()", ex.ToString());
                errCreateInsertLbl.Text = "Error while creating Item Link template";
            }
        }

        #endregion
    }
}
