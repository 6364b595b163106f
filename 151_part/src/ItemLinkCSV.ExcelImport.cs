/*
 * Imports rows from a validated table held in session (Session["dtValidData"]) and updates
 * existing item links in ITEMLINK or DATEITEMLINK, one row at a time. Page_Load first checks the
 * user's rights for this page against CONTROLMASTER and CONTROLACCESSRIGHTS and redirects to
 * Menu.aspx if they are denied. On first load it reads the SETTINGS 'LinkingInProcess' flag and
 * enables the import button only when the flag is "0". The import click sets that flag to '1'
 * while it works and resets it to '0' at the end or on error. For each row it checks the target
 * item, finds the link row, calls Update_ItemLink, audits the changed values, and appends each
 * failing row to a log table that is shown in the grid.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.OleDb;
using System.Xml;
using System.Data.Odbc;
using BeltaVex.DButility;
using static ItemLinks;


public partial class ItemLinkCSV : System.Web.UI.Page
{
    #region All Variables declaration
    string distId, itemCode, itemName, itemId, itemBPC;
    string connectionString;
    string tableName = "";
    string fromDate = "";
    string toDate = "";
    string strItem = "";
    string modul = "";
    string strMasterId = "";
    string strOldValue = "";
    string strNewValue = "";
    string strQuantityInCase = "";
    string strUnitFromVolume = "";
    bool isItemlinkBulkUpdate;
    bool successFlag = false;
    double dblDealerEndConversion = 0;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    /// <summary>
    /// Hold the new flags parsed from the current file row; the Old* pair holds the flags read from
    /// the stored link row.
    /// </summary>
    bool QuantityInCase, UnitFromVolume;
    bool OldQuantityInCase, OldUnitFromVolume;
    /// <summary>
    /// UniqueItemID is the link row's Id parsed as an int; OpeningStock comes from the link row,
    /// and DATEITEMLINK rows supply a constant 0.
    /// </summary>
    int UniqueItemID, OpeningStock;
    /// <summary>
    /// All three are built from the same connection string. conUrl is used only for the access
    /// check, con stays open for the whole import, and conn is opened once per row for the data
    /// reader.
    /// </summary>
    OdbcConnection con, conn, conUrl;
    OdbcCommand cmdUrl;
    OdbcCommand cm;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    #endregion

    #region Page Load
    /// <summary>
    /// Set only on the denied path. With Redirect(url, false) and CompleteRequest the page still
    /// runs its postback events, so the click handler checks this flag and returns without
    /// importing.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            string pageUrl = HttpContext.Current.Request.FilePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            // Returns a row only when the logged-in user has a rights entry for the control whose
            // Url matches this page. The path has its slashes stripped, so "/ItemLinkCSV.aspx" is
            // matched as "ItemLinkCSV.aspx".
            query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(query, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
            // Checks whether the page is registered in CONTROLMASTER at all, whatever the user's
            // rights.
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = pageUrl.Replace("/", "");
            // Access is allowed when the user holds the right, or when the page has no
            // CONTROLMASTER entry. Access is denied only when the page is registered and the user
            // has no matching right.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {

                exp.WriteToLog("PostLink.aspx.cs :Page_Load() ", "User have access rights");
            }
            else
            {
                exp.WriteToLog("PostLink.aspx.cs :Page_Load() ", "User do not have access rights");
                // Passing false and then calling CompleteRequest ends the request without the
                // ThreadAbortException that Redirect(url) raises. The return below skips the rest
                // of this method.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
        }
        catch (Exception ex)
        {
            // Any exception during the access check, such as a database failure, sends the user to
            // one of two login pages, chosen by _IsOktaLogin.
            if (_IsOktaLogin) {
            Response.Redirect("DefaultOkta.aspx");
            } else {
            Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("PostLink.aspx.cs :Page_Load()", ex.ToString());
        }

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // con and conn are separate connections, so a reader can be open on conn while con is also
        // open.
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;
        strLoginId = (string)Session["LoginId"];

        #region Page IsPostBack Condition
        try
        {
            // The flag is checked only on the first request. On postbacks the button keeps the
            // Enabled state stored in view state, and the click handler checks the flag again
            // itself.
            if (!this.Page.IsPostBack)
            {
                conn.Open();
                OdbcCommand gvCmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
                object gvResult = gvCmd.ExecuteScalar();

                // If the SETTINGS row is missing or NULL, strLinkingInProcess keeps its previous
                // value and only the comparison below decides the button state.
                if (gvResult != null && gvResult != DBNull.Value)
                {
                    strLinkingInProcess = gvResult.ToString();
                }

                // Only the exact string "0" enables the button; "1" or any other value shows the
                // busy message instead.
                if (strLinkingInProcess == "0")
                {
                    btnImportExcel.Enabled = true;
                }
                else
                {
                    errLbl.Text = "Linking in progress, please try after some time ";
                    errLbl.Font.Size = 10;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ItemLinkCSV.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        finally
        { if (conn.State == ConnectionState.Open) { conn.Close(); } }
        #endregion
    }
    #endregion

    #region DATAtABLE
    /// <summary>
    /// Reads a delimited text file into a DataTable and uses the first line as the column names, so
    /// the file must have at least a header line. The separator is a string, so separators of more
    /// than one character work. Quotes get no special handling.
    /// </summary>
    private DataTable DataSetGet(string filename, string separatorChar)
    {
        StreamReader sr = new StreamReader(filename);
        string line = sr.ReadLine();
        // StringSplitOptions.None keeps empty fields, so "a,,b" gives three values and the header
        // count stays stable.
        string[] value = line.Split(new string[] { separatorChar }, StringSplitOptions.None); ;
        DataTable dt = new DataTable();
        DataRow row;
        foreach (string dc in value)
        {
            dt.Columns.Add(new DataColumn(dc));
        }

        while (!sr.EndOfStream)
        {
            value = sr.ReadLine().Split(new string[] { separatorChar }, StringSplitOptions.None);
            // A line whose field count differs from the header is dropped without notice. With an
            // 8-column header, a line of 7 values is skipped.
            if (value.Length == dt.Columns.Count)
            {
                row = dt.NewRow();
                row.ItemArray = value;
                dt.Rows.Add(row);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }

    #endregion

    #region Import Click
    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // Stops the import when Page_Load denied access in this same request.
        if (isAccessDenied)
        {
            return;
        }
        // The flag is read from the database again, because another session may have started a run
        // after this page was loaded.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");

        if (strLinkingInProcess == "0")
        {
            exp.WriteToLog("ItemLinkCSV ", "Start ItemLink");
            lblMessage.Text = "";
            errLbl.Text = "";
            string a = string.Empty;
            try
            {
                // Marks the run as busy before any work, so other sessions see '1'. It is reset at
                // the end of the try block or in the catch.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();
                con.Open();
                // A default log table with the error columns. It is replaced below by the session
                // log table when that DataSet holds a table.
                DataTable _dtLogInfo = new DataTable();
                #region DataTable Column Defination
                DataColumn col;
                col = new DataColumn("DistributorId", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("Code", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("TargetId", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("QuantityInCase", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("UnitFromVolume", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("DealerEndConversion", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("UniqueId", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("TableName", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("FromDate", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("ToDate", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("OpeningQty", typeof(decimal));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("Remark", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("IsDelete", typeof(bool));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("SystemIP", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                col = new DataColumn("ErrorInfo", typeof(System.String));
                _dtLogInfo.Columns.Add(col);
                #endregion
                #region Adding columns to the dtMasterInfo
                // dtMasterInfo collects column, link key, old value and new value pairs for the
                // audit entry of a single row.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");
                #endregion
                // With no validated data nothing is imported, and the flag is still reset to '0'
                // after this if/else.
                if (Session["dtValidData"] == null) { errLbl.Text = "No valid data to import."; }
                else
                {
                    #region ELSE..Condition
                    DataSet _dslog = new DataSet();
                    _dslog = (DataSet)Session["dsLog"];
                    if (_dslog.Tables.Count > 0)
                    {
                        // Failing rows are appended to the session's own table, which is written
                        // back to Session["dsLog"] after the loop.
                        _dtLogInfo = _dslog.Tables[0];
                    }

                    DataTable dt = new DataTable();
                    if (Session["dtValidData"] != null)
                    {
                        dt = (DataTable)Session["dtValidData"];
                    }
                    DataRow _drt;

                    // Each row is read by position: 0 DistributorId, 1 Code, 2 TargetId, 3
                    // QuantityInCase, 4 UnitFromVolume, 5 DealerEndConversion, 6 UniqueId, 7
                    // TableName.
                    for (int fileRowCount = 0; fileRowCount <= dt.Rows.Count - 1; fileRowCount++)
                    {
                        // Ids are left-padded with zeros to 15 characters, so "1234" becomes
                        // "000000000001234". A longer value is left as it is.
                        distributorId = dt.Rows[fileRowCount][0].ToString().PadLeft(15, '0');
                        code = dt.Rows[fileRowCount][1].ToString();
                        targetId = dt.Rows[fileRowCount][2].ToString().PadLeft(15, '0');
                        #region QuantityInCase & UnitFromVolume Validation
                        // Boolean.Parse accepts "true" or "false" in any case, with surrounding
                        // spaces, and a blank cell means false. A value such as "1" throws, which
                        // ends the whole loop in the catch; rows already processed stay updated.
                        if (!string.IsNullOrEmpty(dt.Rows[fileRowCount][3].ToString()))
                        {
                            QuantityInCase = Boolean.Parse(dt.Rows[fileRowCount][3].ToString());
                        }
                        else
                        {
                            QuantityInCase = false;
                        }
                        if (!string.IsNullOrEmpty(dt.Rows[fileRowCount][4].ToString()))
                        {
                            UnitFromVolume = Boolean.Parse(dt.Rows[fileRowCount][4].ToString());
                        }
                        else
                        {
                            UnitFromVolume = false;
                        }
                        // Reset for each row, so a blank cell never inherits the previous row's
                        // value. double.Parse follows the current culture's number format.
                        dblDealerEndConversion = 0;
                        if (!string.IsNullOrEmpty(dt.Rows[fileRowCount][5].ToString()))
                        {
                            dblDealerEndConversion = double.Parse(dt.Rows[fileRowCount][5].ToString());
                        }
                        #endregion
                        strUniqueId = dt.Rows[fileRowCount][6].ToString();
                        strTableName = dt.Rows[fileRowCount][7].ToString();

                        Query = "";
                        // Counts the target in VW_PItem, with apostrophes doubled so the value
                        // fits inside the SQL literal. A result of "0" sends the row to the
                        // "TargetId not exists" log entry.
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + targetId.Replace("'", "''") + "'";
                        a = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        if (a != "0")
                        {
                            Query = "";
                            // Only ITEMLINK and DATEITEMLINK, compared case-insensitively, build a
                            // lookup query. The stored TargetId found this way tells whether the
                            // link row exists.
                            if (strTableName.ToString().ToUpper() == "ITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.ITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }
                            if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.DATEITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }
                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            // An empty result means no link row has that Id, and the row is logged
                            // as "Entry not exists in Link Table".
                            if (oldTargetId.ToString() != "")
                            {
                                // Cleared so that the audit covers only the current row.
                                dtMasterInfo.Clear();
                                // Opened for this row and closed after the update. The finally
                                // block closes it if an exception occurs in between.
                                conn.Open();

                                cmd = new OdbcCommand();
                                cmd.Connection = conn;

                                #region  To update the Item link table
                                if (strTableName.ToString().ToUpper() == "ITEMLINK")
                                {
                                    // Both queries alias their columns to the same names, so one
                                    // reader block serves both tables. ITEMLINK uses insertdate as
                                    // the from date and has no to date; style 106 formats dates as
                                    // "dd mon yyyy".
                                    cmd.CommandText = "select itemlink.Id,itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,/*convert(char(11),getdate(),106) as todate,*/itemlink.openingstock, QuantityInCase, UnitFromVolume from itemlink where Id = ?";
                                }
                                if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                                {
                                    cmd.CommandText = "select Id,Distributorid,code as itemcode,name as itemname,bottlepercase,targetid as itemid, convert(char(11),FromDate,106) as fromdate,convert(char(11),ToDate,106) as todate,0 as openingstock, QuantityInCase, UnitFromVolume from DATEITEMLINK where Id = ?";
                                }
                                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = strUniqueId;
                                dataReader = cmd.ExecuteReader();
                                if (dataReader.Read())
                                {
                                    UniqueItemID = int.Parse(dataReader["Id"].ToString());
                                    distId = dataReader["DistributorId"].ToString();
                                    itemCode = dataReader["ItemCode"].ToString();
                                    itemName = dataReader["ItemName"].ToString();
                                    itemId = dataReader["ItemId"].ToString();
                                    itemBPC = dataReader["BottlePerCase"].ToString();
                                    fromDate = dataReader["FromDate"].ToString();

                                    // ToDate is read only for DATEITEMLINK, because the ITEMLINK
                                    // query returns no such column.
                                    if (strTableName.ToUpper() == "DATEITEMLINK")
                                    {
                                        toDate = dataReader["ToDate"].ToString();
                                    }
                                    OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());
                                    strQuantityInCase = dataReader["QuantityInCase"].ToString();
                                    strUnitFromVolume = dataReader["UnitFromVolume"].ToString();

                                    // A NULL column comes back as DBNull, whose ToString is "", so
                                    // the empty-string test also covers NULL before Boolean.Parse.
                                    if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                                    {
                                        OldQuantityInCase = Boolean.Parse(dataReader["QuantityInCase"].ToString());
                                    }
                                    if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                                    {
                                        OldUnitFromVolume = Boolean.Parse(dataReader["UnitFromVolume"].ToString());
                                    }
                                }
                                // The audit key joins the stored distributor and code, for example
                                // "000000000001234:ABC".
                                strMasterId = distId + ":" + itemCode;
                                // Old values come from the database and new values from the file.
                                // The new flags are bools, so they format as "True" or "False" for
                                // the string comparison made later.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, itemId, targetId);
                                dtMasterInfo.Rows.Add("QuantityInCase", strMasterId, strQuantityInCase, QuantityInCase);
                                dtMasterInfo.Rows.Add("UnitFromVolume", strMasterId, strUnitFromVolume, UnitFromVolume);

                                a = "";
                                // A blank or zero DealerEndConversion is sent as 1.
                                if(dblDealerEndConversion == 0)
                                {
                                    dblDealerEndConversion = 1;
                                }
                                #region Updating the Itemlink
                                // The update gets the file's distributor and target ids but the
                                // stored code, name, bottles per case, dates, opening stock, Id
                                // and old item id. An empty result means success; any other text
                                // is treated as the error message.
                                a = Update_ItemLink(connectionString, distributorId, itemCode, itemName, itemBPC, targetId, strTableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEndConversion);
                                #endregion
                                #endregion

                                #region Write Log Info
                                exp.WriteToLog("ItemLinkCSV ", "DistId: " + distributorId + ", Code: " + code);
                                #endregion

                                conn.Close();
                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                // On success, only the pairs whose old and new strings differ go
                                // into the audit entry.
                                if (a == "")
                                {
                                    #region Insert/Update
                                    strOldValue = "";
                                    strNewValue = "";
                                    #region ......Edit during AccessRights (16-11-2016)......
                                    // Example: TargetId changes from "…111" to "…222" while
                                    // QuantityInCase stays "False". The only pair recorded is then
                                    // "TargetId:…111;" against "TargetId:…222;".
                                    for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                                    {
                                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != dtMasterInfo.Rows[i]["NewValue"].ToString())
                                        {
                                            strOldValue += dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["OldValue"].ToString().Trim() + ";";
                                            strNewValue += dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["NewValue"].ToString().Trim() + ";";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strOldValue))
                                    {
                                        // Drops the trailing ";" and wraps the list, giving for
                                        // example "ItemLink_U_[TargetId:…111]".
                                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                        strOldValue = "ItemLink_U_[" + strOldValue + "]";
                                    }
                                    if (!string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                        strNewValue = "ItemLink_U_[" + strNewValue + "]";
                                    }
                                    // An audit entry is written only when at least one value
                                    // changed.
                                    if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
                                    {
                                        #region Audit Logs
                                        WriteToSelsalixAuditLog("", strMasterId, strOldValue, strNewValue, "Update");
                                        #endregion
                                    }
                                    #endregion ......Edit during AccessRights (16-11-2016)......
                                    #endregion
                                }
                                else
                                {
                                    #region Insert Data into Log DataTable for Error
                                    // The log row copies the raw file values, with the same zero
                                    // padding, and adds the error text returned by the update.
                                    _drt = _dtLogInfo.NewRow();
                                    _drt["DistributorId"] = dt.Rows[fileRowCount][0].ToString().PadLeft(15, '0');
                                    _drt["Code"] = dt.Rows[fileRowCount][1].ToString();
                                    _drt["TargetId"] = dt.Rows[fileRowCount][2].ToString().PadLeft(15, '0');
                                    _drt["QuantityInCase"] = dt.Rows[fileRowCount][3].ToString();
                                    _drt["UnitFromVolume"] = dt.Rows[fileRowCount][4].ToString();
                                    _drt["DealerEndConversion"] = dt.Rows[fileRowCount][5].ToString();
                                    _drt["UniqueId"] = dt.Rows[fileRowCount][6].ToString();
                                    _drt["TableName"] = dt.Rows[fileRowCount][7].ToString();
                                    _drt["ErrorInfo"] = a;
                                    _dtLogInfo.Rows.Add(_drt);

                                    #region Write Audit Log
                                    // Each failed update also writes its own audit entry.
                                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                                    #endregion
                                    #region Write Log Info
                                    exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click function", "Error while Updating dbo.Itemlink for DistributorId = " + distributorId.ToString() + " and Code = " + code.ToString() + " ,Error:" + a);
                                    #endregion
                                    #endregion
                                }
                            }
                            else
                            {
                                #region Entry not exists in Linking table.
                                #region Insert Data into Log DataTable for Error
                                _drt = _dtLogInfo.NewRow();
                                _drt["DistributorId"] = dt.Rows[fileRowCount][0].ToString().PadLeft(15, '0');
                                _drt["Code"] = dt.Rows[fileRowCount][1].ToString();
                                _drt["TargetId"] = dt.Rows[fileRowCount][2].ToString().PadLeft(15, '0');
                                _drt["QuantityInCase"] = dt.Rows[fileRowCount][3].ToString();
                                _drt["UnitFromVolume"] = dt.Rows[fileRowCount][4].ToString();
                                _drt["DealerEndConversion"] = dt.Rows[fileRowCount][5].ToString();
                                _drt["UniqueId"] = dt.Rows[fileRowCount][6].ToString();
                                _drt["TableName"] = dt.Rows[fileRowCount][7].ToString();
                                _drt["ErrorInfo"] = "Entry not exists in Link Table";
                                _dtLogInfo.Rows.Add(_drt);
                                #endregion
                                #endregion
                            }
                        }
                        else
                        {
                            #region TargetId not exists in Master
                            // The target id is not in the item master, so no lookup or update is
                            // attempted for this row.
                            _drt = _dtLogInfo.NewRow();
                            _drt["DistributorId"] = dt.Rows[fileRowCount][0].ToString().PadLeft(15, '0');
                            _drt["Code"] = dt.Rows[fileRowCount][1].ToString();
                            _drt["TargetId"] = dt.Rows[fileRowCount][2].ToString().PadLeft(15, '0');
                            _drt["QuantityInCase"] = dt.Rows[fileRowCount][3].ToString();
                            _drt["UnitFromVolume"] = dt.Rows[fileRowCount][4].ToString();
                            _drt["DealerEndConversion"] = dt.Rows[fileRowCount][5].ToString();
                            _drt["UniqueId"] = dt.Rows[fileRowCount][6].ToString();
                            _drt["TableName"] = dt.Rows[fileRowCount][7].ToString();
                            _drt["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                            _dtLogInfo.Rows.Add(_drt);
                            #endregion
                        }
                    }


                    #endregion
                    // Marks all log rows as unchanged before they are bound to the grid and stored
                    // in session.
                    _dtLogInfo.AcceptChanges();
                    // One summary audit entry is written for the whole import.
                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV");
                    grdIssueList.DataSource = _dtLogInfo;
                    grdIssueList.DataBind();

                    // When the DataSet held a table, _dtLogInfo is that same table object, so the
                    // rows appended in the loop are stored in session.
                    Session["dsLog"] = _dslog;

                    // The count includes every row in the log table, including rows that were
                    // already in the session table before this run.
                    if (_dtLogInfo.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";

                    }
                    con.Close();
                }
                // Frees the flag on the normal path; the catch does the same, so a failed run does
                // not leave the flag at '1'.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink");
            }
            catch (Exception ex)
            {
                // Any exception in the loop ends the whole import. Rows already updated stay
                // updated, and only the exception message is logged.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
                #region Write Audit Log                
                WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                #endregion
            }
            finally
            { if (conn.State == ConnectionState.Open) { conn.Close(); } if (con.State == ConnectionState.Open) { con.Close(); } }
        }
        else
        {
            // Shown when another run holds the flag, and nothing is changed.
            errLbl.Text = "Linking in progress, please try after some time ";
            errLbl.Font.Size = 10;
        }
    }
    #endregion
}
