/*
 * Lets a user upload a comma-separated file of item links and apply each row as an update to the
 * ITEMLINK table, showing rejected rows in a grid. A 'LinkingInProcess' value in SETTINGS acts as
 * a cross-request lock: Page_Load reads it to decide whether import is allowed, and
 * btnImportExcel_click sets it to '1' before processing and back to '0' afterwards, including on
 * failure. The click handler saves the upload, parses it with DataSetGet, then for each row checks
 * that the target item exists and a link exists, reads the current link, calls Update_ItemLink and
 * writes an audit entry listing only the changed columns. Rows that fail any check are collected
 * with a reason, bound to grdIssueList and kept in session state.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;

public partial class NewPartyUpdateTargetId : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected Label lblInsert;
    protected Button btnDownload;
    protected Label errCreateInsertLbl;
    protected Label lblCreateInsertMessage;
    protected Panel Panel2;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Button btnExportExcel;
    protected Label errLbl;
    protected Label lblMessage;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected HtmlGenericControl dvGrid;
    protected GridView grdIssueList;
    protected HtmlForm NewParty;

    private DataSet ds;
    private string distId;
    private string itemCode;
    private string itemName;
    private string itemId;
    private string itemBPC;
    private string tableName;
    private string fromDate;
    private string toDate;
    private string strItem;
    private string modul;
    private string strMasterId;
    private string strOldValue;
    private string strNewValue;
    private string strQuantityInCase;
    private string strUnitFromVolume;
    /// <summary>
    /// Assigned from the per-row genObj.ExecuteSQLQuery call; nothing in this class reads it
    /// afterwards.
    /// </summary>
    private Boolean successFlag;
    private double dblDealerEndConversion;
    /// <summary>
    /// Shared by every row of an import; each row replaces the command and its reader before use.
    /// </summary>
    OdbcCommand cmd;
    OdbcDataReader dataReader;

    /// <summary>
    /// New flag values parsed from the current CSV row; the Old* pair holds the values read from
    /// the existing link row.
    /// </summary>
    Boolean QuantityInCase;
    Boolean UnitFromVolume;
    Boolean OldQuantityInCase;
    Boolean OldUnitFromVolume;
    int UniqueItemID;
    int OpeningStock;
    string strCustomerName;
    int Oldds;
    int PageCount;
    string strLoginId;
    private String UserId;
    DataView dataView;
    string[] strCustomerID;
    /// <summary>
    /// Both connections use the ConnectionStringCSV setting. conn serves the settings read in
    /// Page_Load and the per-row link read; con is opened for the length of an import and closed at
    /// its end or in the finally block.
    /// </summary>
    OdbcConnection con;
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The ODBC connections use the ConnectionStringCSV key, while every genObj call in this
        // class passes the separate ConnectionString key.
        connectionString = ConfigurationSettings.AppSettings["ConnectionStringCSV"];

        con = new OdbcConnection();
        con.ConnectionString = connectionString;

        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;

        try
        {

            // The lock is checked only on the first load, not on postbacks; the click handler
            // checks it again itself.
            if (!Page.IsPostBack)
            {
                conn.Open();


                OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);

                object result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    strLinkingInProcess = result.ToString();
                }

                // Only the exact text "0" counts as idle; any other value shows the busy message
                // instead of enabling import.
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
            // Failures here are only logged, so the page still renders with the import button left
            // as it was.
            exp.WriteToLog("ItemLinkCSV.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        finally
        {
            // Guarded because an exception can occur before or after Open, and Close must only run
            // on an open connection.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Treats the first line as column names and each later line as one row, split on
    /// separatorChar. A line whose field count differs from the header's is dropped without notice:
    /// with a six-field header, "a,b,c" is skipped. The columns are untyped strings, so values keep
    /// their text form.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        StreamReader sr = new StreamReader(filename);

        string line = sr.ReadLine();
        string[] value = line.Split(separatorChar);

        DataTable dt = new DataTable();
        DataRow row;

        foreach (string dc in value)
        {
            dt.Columns.Add(new DataColumn(dc));
        }

        while (!sr.EndOfStream)
        {
            value = sr.ReadLine().Split(separatorChar);
            if (value.Length == dt.Columns.Count)
            {
                row = dt.NewRow();
                // ItemArray assigns the fields to columns by position, which is why the count must
                // match the header exactly.
                row.ItemArray = value;
                dt.Rows.Add(row);
            }
        }
        sr.Close();
        sr.Dispose();

        return dt;
    }

    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // Rechecked on every click, because another session may have started an import since this
        // page loaded.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");
        if (strLinkingInProcess == "0")
        {
            lblMessage.Text = "";
            errLbl.Text = "";
            try
            {
                string strOutput = string.Empty;
                // Taking the lock before any work makes other sessions see "in progress" until one
                // of the two resets below runs.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                // Clears results from an earlier import so a failed run leaves no stale rows on
                // screen.
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();
                con.Open();
                DataTable dtbl = new DataTable();

                // Result table for rejected rows only: it mirrors the six CSV columns plus
                // ErrorInfo with the reason.
                DataColumn dtCol = new DataColumn("DistributorId", typeof(string));
                dtbl.Columns.Add(dtCol);

                dtCol = new DataColumn("Code", typeof(string));
                dtbl.Columns.Add(dtCol);
                dtCol = new DataColumn("TargetId", typeof(string));
                dtbl.Columns.Add(dtCol);

                dtCol = new DataColumn("QuantityInCase", typeof(string));
                dtbl.Columns.Add(dtCol);

                dtCol = new DataColumn("UnitFromVolume", typeof(string));
                dtbl.Columns.Add(dtCol);

                dtCol = new DataColumn("DealerEndConversion", typeof(string));
                dtbl.Columns.Add(dtCol);

                dtCol = new DataColumn("ErrorInfo", typeof(string));
                dtbl.Columns.Add(dtCol);



                // Holds one row per audited column of the current CSV row, pairing old and new
                // values for the audit comparison.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");


                if (FileUpload1.PostedFile.FileName == "")
                {
                    lblMessage.Text = "Please select File for Upload";
                }
                else
                {


                    // The extension is forced to .csv whatever was uploaded, e.g. "links.xlsx" is
                    // saved as "links.csv", and the content is parsed as comma-separated text in
                    // either case.
                    string strFileName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");

                    //hard disk's specific Folder
                    string strDestinationFilePath = Server.MapPath("ManualExcelSheet") + "\\" + strFileName;

                    //Uploaded Here
                    FileUpload1.PostedFile.SaveAs(strDestinationFilePath);

                    DataTable dtbl2 = DataSetGet(strDestinationFilePath, ',');

                    WriteToSelsalixAuditLog("Logging in for Item Link Update Through CSV");

                    // Columns are read by position 0 to 5, so header names don't matter but the
                    // order does: distributor, code, target, QuantityInCase, UnitFromVolume,
                    // DealerEndConversion. A row with fewer fields throws and ends the whole
                    // import through the catch block.
                    for (int i = 0; i <= dtbl2.Rows.Count - 1; i++)
                    {

                        // Ids are left-padded with zeros to 15 characters, e.g. "123" becomes
                        // "000000000000123", to match the stored form.
                        distributorId = dtbl2.Rows[i][0].ToString().PadLeft(15, '0');
                        code = dtbl2.Rows[i][1].ToString();
                        targetId = dtbl2.Rows[i][2].ToString().PadLeft(15, '0');

                        // Boolean.Parse accepts only "true" or "false" in any case; "1", "yes" or
                        // a blank cell throws and aborts the remaining rows.
                        QuantityInCase = Boolean.Parse(dtbl2.Rows[i][3].ToString());
                        UnitFromVolume = Boolean.Parse(dtbl2.Rows[i][4].ToString());

                        // Reset for each row so a blank cell does not inherit the previous row's
                        // value.
                        dblDealerEndConversion = 0;
                        if (!string.IsNullOrEmpty(dtbl2.Rows[i][5].ToString()))
                        {
                            dblDealerEndConversion = double.Parse(dtbl2.Rows[i][5].ToString());
                        }

                        Query = "";

                        // Check one: the target item must exist in VW_PItem; a count of "0" sends
                        // the row to the rejected list.
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + targetId.Replace("'", "''") + "'";
                        strOutput = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        if (strOutput != "0")
                        {
                            Query = "";
                            Query = "SELECT TargetId FROM dbo.ITEMLINK WHERE DistributorId = '" + distributorId.ToString().Replace("'", "''") + "' AND Code = '" + code.ToString().Replace("'", "''") + "'";
                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                            // Check two: an empty result means no link exists for this distributor
                            // and code, so the row is rejected rather than inserted.
                            if (oldTargetId.ToString() != "")
                            {
                                // Cleared per row so the audit entry covers only this row's
                                // changes.
                                dtMasterInfo.Clear();

                                conn.Open();
                                cmd = new OdbcCommand();
                                cmd.Connection = conn;
                                // ODBC binds "?" placeholders by position, not by name, so the two
                                // AddWithValue calls must stay in this order.
                                cmd.CommandText = "select itemlink.Id,itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,/*convert(char(11),getdate(),106) as todate,*/itemlink.openingstock, QuantityInCase, UnitFromVolume from itemlink where DistributorId = ? AND Code = ?";
                                cmd.Parameters.AddWithValue("@DistributorId", distributorId.ToString());
                                cmd.Parameters.AddWithValue("@Code", code.ToString());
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
                                    if (tableName == "DATEITEMLINK")
                                    {
                                        toDate = dataReader["ToDate"].ToString();
                                    }
                                    OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());

                                    strQuantityInCase = dataReader["QuantityInCase"].ToString();
                                    strUnitFromVolume = dataReader["UnitFromVolume"].ToString();
                                    // A blank stored flag leaves OldQuantityInCase unchanged,
                                    // while strQuantityInCase keeps the raw text used as the
                                    // audit's old value.
                                    if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                                    {
                                        OldQuantityInCase = Boolean.Parse(dataReader["QuantityInCase"].ToString());
                                    }
                                    if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                                    {
                                        OldUnitFromVolume = Boolean.Parse(dataReader["UnitFromVolume"].ToString());
                                    }
                                }

                                // Audit key, e.g. "000000000000123:ABC".
                                strMasterId = distributorId + ":" + code;

                                dtMasterInfo.Rows.Add(new object[] { "TargetId", strMasterId, itemId, targetId });

                                dtMasterInfo.Rows.Add(new object[] { "QuantityInCase", strMasterId, strQuantityInCase, QuantityInCase });

                                dtMasterInfo.Rows.Add(new object[] { "UnitFromVolume", strMasterId, strUnitFromVolume, UnitFromVolume });

                                string strError = string.Empty;
                                // A blank or zero conversion is sent as 1, so a row never stores a
                                // zero conversion factor.
                                if (dblDealerEndConversion == 0)
                                {
                                    dblDealerEndConversion = 1;
                                }
                                // An empty return string is treated as success below; any other
                                // text becomes this row's ErrorInfo.
                                strError = Update_ItemLink(connectionString, distributorId, code, itemName, itemBPC, targetId, "ITEMLINK", fromDate, "", OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEndConversion);
                                exp.WriteToLog("ItemLinkCSV ", "DistId: " + distributorId + ", Code: " + code);

                                // Closing here lets the next row call conn.Open again, which would
                                // fail on a connection that is still open.
                                conn.Close();
                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                if (strError == "")
                                {
                                    strOldValue = ""; strNewValue = "";
                                    // Only columns whose old and new text differ are logged.
                                    // Example: TargetId changed from A to B with both flags
                                    // unchanged gives old "TargetId:A;" and new "TargetId:B;".
                                    for (int j = 0; j < dtMasterInfo.Rows.Count; j++)
                                    {
                                        if (dtMasterInfo.Rows[j]["OldValue"].ToString() != dtMasterInfo.Rows[j]["NewValue"].ToString())
                                        {
                                            strOldValue = strOldValue + dtMasterInfo.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[j]["OldValue"].ToString().Trim() + ";";
                                            strNewValue = strNewValue + dtMasterInfo.Rows[j]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[j]["NewValue"].ToString().Trim() + ";";
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(strOldValue))
                                    {
                                        // Drops the trailing semicolon and wraps the list, so the
                                        // example becomes "ItemLink_U_[TargetId:A]".
                                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                        strOldValue = "ItemLink_U_[" + strOldValue + "]";
                                    }
                                    if (!string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                        strNewValue = "ItemLink_U_[" + strNewValue + "]";
                                    }

                                    // When nothing changed, no update audit entry is written for
                                    // the row.
                                    if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
                                    {
                                        WriteToSelsalixAuditLog("", strMasterId, strOldValue, strNewValue, "Update");
                                    }
                                }
                                else
                                {
                                    DataRow row = dtbl.NewRow();

                                    // Rejected rows repeat the raw CSV values with the same zero
                                    // padding, so they can be compared with the file.
                                    row["DistributorId"] = dtbl2.Rows[i][0].ToString().PadLeft(15, '0');
                                    row["Code"] = dtbl2.Rows[i][1].ToString();
                                    row["TargetId"] = dtbl2.Rows[i][2].ToString().PadLeft(15, '0');
                                    row["QuantityInCase"] = dtbl2.Rows[i][3].ToString();
                                    row["UnitFromVolume"] = dtbl2.Rows[i][4].ToString();
                                    row["DealerEndConversion"] = dtbl2.Rows[i][5].ToString();
                                    row["ErrorInfo"] = strError;
                                    dtbl.Rows.Add(row);
                                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                                    exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click function", "Error while Updating dbo.Itemlink for DistributorId = " + distributorId.ToString() + " and Code = " + code.ToString() + " ,Error:" + strError);
                                }
                            }
                            else
                            {
                                DataRow row = dtbl.NewRow();

                                row["DistributorId"] = dtbl2.Rows[i][0].ToString().PadLeft(15, '0');
                                row["Code"] = dtbl2.Rows[i][1].ToString();
                                row["TargetId"] = dtbl2.Rows[i][2].ToString().PadLeft(15, '0');
                                row["QuantityInCase"] = dtbl2.Rows[i][3].ToString();
                                row["UnitFromVolume"] = dtbl2.Rows[i][4].ToString();
                                row["DealerEndConversion"] = dtbl2.Rows[i][5].ToString();
                                row["ErrorInfo"] = "Entry not exists in Link Table";
                                dtbl.Rows.Add(row);
                            }
                        }
                        else
                        {
                            DataRow row = dtbl.NewRow();
                            row["DistributorId"] = dtbl2.Rows[i][0].ToString().PadLeft(15, '0');
                            row["Code"] = dtbl2.Rows[i][1].ToString();
                            row["TargetId"] = dtbl2.Rows[i][2].ToString().PadLeft(15, '0');
                            row["QuantityInCase"] = dtbl2.Rows[i][3].ToString();
                            row["UnitFromVolume"] = dtbl2.Rows[i][4].ToString();
                            row["DealerEndConversion"] = dtbl2.Rows[i][5].ToString();
                            row["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                            dtbl.Rows.Add(row);
                        }
                    }
                    // Rows that were processed before an exception stay updated, because each row
                    // is applied on its own; the grid is bound only when the loop finishes.
                    dtbl.AcceptChanges();
                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV");
                    grdIssueList.DataSource = dtbl;
                    grdIssueList.DataBind();
                    DataSet ds1 = new DataSet();
                    ds1.Tables.Add(dtbl);
                    // Keeps the rejected-row table in session state under "dsLog" so it outlives
                    // this request.
                    Session["dsLog"] = ds1;
                    // The message wording depends only on whether any row was rejected; zero
                    // rejections gives the plain success text.
                    if (dtbl.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";
                    }
                    con.Close();

                }
                // Releases the lock even when no file was chosen, since the lock was taken before
                // that check.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");

            }
            catch (Exception ex)
            {
                // Releasing the lock here keeps a failing file from blocking all later imports.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
                WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
            }
            finally
            {
                // Runs after both the success and failure paths, covering a failure between
                // conn.Open and conn.Close inside the loop.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        else
        {
            // Another import holds the lock, so nothing is read or changed.
            errLbl.Text = "Linking in progress, please try after some time ";
            errLbl.Font.Size = 10;
        }
    }
}
