/*
 * Imports a comma-separated upload that repoints existing item links to new target items, one row
 * at a time, and shows the rows that could not be applied. The page load and the import click both
 * read the LinkingInProcess setting and only allow an import while it is "0". The import sets that
 * setting to '1' for its whole run and puts it back to '0' at the end or in the catch. For each
 * row the click handler checks the target in VW_PItem, reads the current ITEMLINK row, calls
 * Update_ItemLink and writes an audit entry for the columns that changed. Rejected rows go into a
 * table that is bound to the grid and kept in Session["dsLog"].
 */
using CLDistributor;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using static ItemLinks;

public partial class NewPartyUpdateTargetId : System.Web.UI.Page
{
    DataSet ds;
    /// <summary>
    /// Filled from the current ITEMLINK row for each CSV row and passed on to Update_ItemLink.
    /// </summary>
    string distId, itemCode, itemName, itemId, itemBPC, tableName, fromDate, toDate;

    string strItem;
    String modul;
    String strMasterId, strOldValue, strNewValue;
    String strQuantityInCase, strUnitFromVolume;
    bool successFlag;
    /// <summary>
    /// Dealer end conversion from the current CSV row; it is reset to 0 before each row is parsed.
    /// </summary>
    double dblDealerEndConversion;

    OdbcCommand cmd;
    OdbcDataReader dataReader;
    /// <summary>
    /// New flag values parsed from the current CSV row.
    /// </summary>
    bool QuantityInCase, UnitFromVolume;
    /// <summary>
    /// Flag values read from the existing ITEMLINK row. They change only when the database column
    /// is non-empty.
    /// </summary>
    bool OldQuantityInCase, OldUnitFromVolume;
    int UniqueItemID;
    int OpeningStock;
    string strCustomerName;
    int Oldds;
    int PageCount;
    string strLoginId;
    string UserId;
    DataView dataView;
    string[] strCustomerID;

    /// <summary>
    /// con is opened once for the whole import. conn is opened and closed around the ITEMLINK read
    /// for each row, and Page_Load also uses it.
    /// </summary>
    OdbcConnection con;
    OdbcConnection conn;



    protected void Page_Load(object sender, EventArgs e)
    {
        // Both connections use the ConnectionStringCSV setting, while the genObj calls in the
        // click handler use the ConnectionString setting.
        connectionString = ConfigurationSettings.AppSettings["ConnectionStringCSV"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;
        try
        {
            // The flag is checked only on the first request; postbacks keep the button state from
            // the previous render.
            if (!Page.IsPostBack)
            {
                conn.Open();
                OdbcCommand Cmd1 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
                object Flag = Cmd1.ExecuteScalar();
                // If the query returns no row or a NULL, strLinkingInProcess keeps its previous
                // value, and the button is enabled only when that value is "0".
                if (Flag != null && Flag != System.DBNull.Value)
                {
                    strLinkingInProcess = Flag.ToString();
                }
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
            // Errors are only logged here, so a failed check leaves the button in its default
            // state and shows no message.
            exp.WriteToLog("ItemLinkCSV.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Builds a string-only DataTable from a delimited text file, taking the column names from the
    /// first line. The file must have a header line: with none, line is null, Split throws and the
    /// exception reaches the caller.
    /// </summary>
    private DataTable DataSetGet(string filename, char separatorChar)
    {
        var sr = new StreamReader(filename);
        var line = sr.ReadLine();

        var value = line;
        var headers = value.Split(separatorChar);
        var dt = new DataTable();

        //get columns
        foreach (string header in headers)
        {
            dt.Columns.Add(new DataColumn(header));
        }

        while (!sr.EndOfStream)
        {
            value = sr.ReadLine();
            // The split ignores quotes, so a field that contains the separator produces extra
            // values.
            var rows = value.Split(separatorChar);
            // A line whose value count differs from the header count is dropped without notice.
            // For example, with the header "A,B,C" the line "1,2" is skipped.
            if (rows.Length == dt.Columns.Count)
            {
                DataRow dr = dt.NewRow();
                dr.ItemArray = rows;
                dt.Rows.Add(dr);
            }
        }
        sr.Close();
        sr.Dispose();
        return dt;
    }

    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // Re-reads the flag from the database at click time, because another user may have started
        // an import after this page was rendered.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");
        if (strLinkingInProcess == "0")
        {
            lblMessage.Text = "";
            errLbl.Text = "";
            string strMsg = string.Empty;
            try
            {
                // Marks an import as running so other sessions see "Linking in progress" until the
                // flag is reset.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();

                con.Open();

                // Holds only the rejected CSV rows, each with its reason in ErrorInfo. It is shown
                // in the grid and saved to the session at the end.
                DataTable dtSheet = new DataTable();
                DataColumn newCol = new DataColumn("DistributorId", typeof(string));
                dtSheet.Columns.Add(newCol);
                newCol = new DataColumn("Code", typeof(string));
                dtSheet.Columns.Add(newCol);
                newCol = new DataColumn("TargetId", typeof(string));
                dtSheet.Columns.Add(newCol);
                newCol = new DataColumn("QuantityInCase", typeof(string));
                dtSheet.Columns.Add(newCol);
                newCol = new DataColumn("UnitFromVolume", typeof(string));
                dtSheet.Columns.Add(newCol);

                newCol = new DataColumn("DealerEndConversion", typeof(string));
                dtSheet.Columns.Add(newCol);
                newCol = new DataColumn("ErrorInfo", typeof(string));
                dtSheet.Columns.Add(newCol);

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
                    // Only the name is changed: "links.xlsx" is saved as "links.csv" under
                    // ManualExcelSheet, and its contents are still read as comma-separated text.
                    string strFile = Path.ChangeExtension(Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
                    string strPath = Server.MapPath("ManualExcelSheet") + "\\" + strFile;
                    FileUpload1.PostedFile.SaveAs(strPath);

                    DataTable dtExcelData = DataSetGet(strPath, ',');

                    WriteToSelsalixAuditLog("Logging in for Item Link Update Through CSV");
                    // Columns are taken by position, not by header name: 0 distributor, 1 code, 2
                    // target, 3 and 4 flags, 5 conversion. The header must therefore have at least
                    // six columns.
                    for (int index = 0; index < dtExcelData.Rows.Count; index++)
                    {
                        // Ids are left-padded to 15 characters, so "123" becomes
                        // "000000000000123".
                        distributorId = dtExcelData.Rows[index][0].ToString().PadLeft(15, '0');
                        code = dtExcelData.Rows[index][1].ToString();
                        targetId = dtExcelData.Rows[index][2].ToString().PadLeft(15, '0');
                        // bool.Parse accepts only "True" or "False" in any letter case. Any other
                        // text, such as "1", throws and sends the whole import to the catch, and
                        // rows already processed stay updated.
                        QuantityInCase = bool.Parse(dtExcelData.Rows[index][3].ToString());
                        UnitFromVolume = bool.Parse(dtExcelData.Rows[index][4].ToString());
                        dblDealerEndConversion = 0;
                        if (!string.IsNullOrEmpty(dtExcelData.Rows[index][5].ToString()))
                        {
                            dblDealerEndConversion = double.Parse(dtExcelData.Rows[index][5].ToString());
                        }

                        Query = "";
                        // Single quotes are doubled so the value can sit inside the SQL string
                        // literal.
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + targetId.Replace("'", "''") + "'";
                        strMsg = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        // Any count other than "0" means the target item exists in VW_PItem.
                        if (strMsg != "0")
                        {
                            Query = "";

                            Query = "SELECT TargetId FROM dbo.ITEMLINK WHERE DistributorId = '" + distributorId.ToString().Replace("'", "''") + "' AND Code = '" + code.ToString().Replace("'", "''") + "'";

                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            // An empty result means there is no ITEMLINK row for this distributor
                            // and code, and the row is rejected as "Entry not exists in Link
                            // Table".
                            if (oldTargetId.ToString() != "")
                            {
                                // Cleared for each row so the audit entry covers only this row's
                                // changes.
                                dtMasterInfo.Clear();

                                conn.Open();
                                cmd = new OdbcCommand();
                                cmd.Connection = conn;

                                // ODBC binds the ? placeholders by position, so the two parameters
                                // must be added in the order DistributorId, Code. The parameter
                                // names are ignored.
                                cmd.CommandText = "select itemlink.Id,itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, " +
                                                    "convert(char(11),itemlink.insertdate,106) as fromdate,/*convert(char(11),getdate(),106) as todate," +
                                                    "*/itemlink.openingstock, QuantityInCase, UnitFromVolume from itemlink where DistributorId = ? AND Code = ?";
                                cmd.Parameters.AddWithValue("@DistributorId", distributorId.ToString());
                                cmd.Parameters.AddWithValue("@Code", code.ToString());

                                dataReader = cmd.ExecuteReader();
                                if (dataReader.Read())
                                {
                                    // itemId holds the link's current targetid, which the query
                                    // returns under the alias itemid.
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
                                    // A NULL OpeningStock becomes an empty string, and
                                    // Convert.ToInt32 rejects that with a FormatException.
                                    OpeningStock = System.Convert.ToInt32(dataReader["OpeningStock"].ToString());
                                    strQuantityInCase = dataReader["QuantityInCase"].ToString();
                                    strUnitFromVolume = dataReader["UnitFromVolume"].ToString();
                                    // The reader returns DBNull, not null, for a SQL NULL.
                                    // DBNull's ToString is empty, so the empty-string test is the
                                    // one that skips NULLs.
                                    if ((dataReader["QuantityInCase"] != null) && (dataReader["QuantityInCase"].ToString() != ""))
                                    {
                                        OldQuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                                    }
                                    if ((dataReader["UnitFromVolume"] != null) && (dataReader["UnitFromVolume"].ToString() != ""))
                                    {
                                        OldUnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                                    }
                                }
                                // Audit key in the form distributor:code, for example
                                // "000000000000123:ABC".
                                strMasterId = distributorId + ":" + code;
                                // Each row pairs the current database value with the value from
                                // the CSV. The bool flags are stored as text ("True"/"False") so
                                // they can be compared with the database text.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, itemId, targetId);
                                dtMasterInfo.Rows.Add("QuantityInCase", strMasterId, strQuantityInCase, QuantityInCase);
                                dtMasterInfo.Rows.Add("UnitFromVolume", strMasterId, strUnitFromVolume, UnitFromVolume);

                                strMsg = string.Empty;

                                // A conversion of zero is stored as 1 before it is passed to
                                // Update_ItemLink. An empty cell for this row also gives 1.
                                if (dblDealerEndConversion == 0)
                                {
                                    dblDealerEndConversion = 1;
                                }

                                // The empty string is passed as the to-date. An empty return is
                                // treated as success, and any other text is taken as the error
                                // message for this row.
                                strMsg = Update_ItemLink(connectionString, distributorId, code, itemName,
                                           itemBPC, targetId, "ITEMLINK", fromDate, "", OpeningStock, UniqueItemID, itemId,
                                            QuantityInCase, UnitFromVolume, dblDealerEndConversion);
                                // Logged for every row that reaches Update_ItemLink, whether or
                                // not the update succeeded.
                                exp.WriteToLog("ItemLinkCSV ", "DistId: " + distributorId + ", Code: " + code);
                                conn.Close();


                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                                if (strMsg == "")
                                {
                                    strOldValue = "";
                                    strNewValue = "";
                                    for (int intRow = 0; intRow < dtMasterInfo.Rows.Count; intRow++)
                                    {
                                        // Only columns whose text differs are audited. For
                                        // example, old target "000000000000045" and new target
                                        // "000000000000123" give "TargetId:000000000000045;" and
                                        // "TargetId:000000000000123;".
                                        if (dtMasterInfo.Rows[intRow]["OldValue"].ToString() != dtMasterInfo.Rows[intRow]["NewValue"].ToString())
                                        {
                                            strOldValue = strOldValue + dtMasterInfo.Rows[intRow]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[intRow]["OldValue"].ToString().Trim() + ";";
                                            strNewValue = strNewValue + dtMasterInfo.Rows[intRow]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[intRow]["NewValue"].ToString().Trim() + ";";
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(strOldValue))
                                    {
                                        // Drops the trailing ";" and wraps the list, giving for
                                        // example "ItemLink_U_[TargetId:000000000000045]".
                                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                        strOldValue = "ItemLink_U_" + "[" + strOldValue + "]";
                                    }

                                    if (!string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                        strNewValue = "ItemLink_U_" + "[" + strNewValue + "]";
                                    }

                                    // When no column changed, no audit entry is written for the
                                    // row.
                                    if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
                                    {
                                        WriteToSelsalixAuditLog("", strMasterId, strOldValue, strNewValue, "Update");
                                    }
                                }
                                else
                                {
                                    DataRow dr = dtSheet.NewRow();
                                    // Rejected rows keep the raw CSV text, re-padding only the
                                    // ids, so the user can correct them and upload them again.
                                    dr["DistributorId"] = dtExcelData.Rows[index][0].ToString().PadLeft(15, '0');
                                    dr["Code"] = dtExcelData.Rows[index][1].ToString();
                                    dr["TargetId"] = dtExcelData.Rows[index][2].ToString().PadLeft(15, '0');
                                    dr["QuantityInCase"] = dtExcelData.Rows[index][3].ToString();
                                    dr["UnitFromVolume"] = dtExcelData.Rows[index][4].ToString();
                                    dr["DealerEndConversion"] = dtExcelData.Rows[index][5].ToString();
                                    dr["ErrorInfo"] = strMsg;
                                    dtSheet.Rows.Add(dr);

                                    // Written for each failed row while the loop carries on with
                                    // the next row.
                                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                                    exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click function", "Error while Updating dbo.Itemlink for DistributorId = " + distributorId.ToString() + " and Code = " + code.ToString() + " ,Error:" + strMsg);
                                }
                            }
                            else
                            {
                                DataRow dr = dtSheet.NewRow();
                                dr["DistributorId"] = dtExcelData.Rows[index][0].ToString().PadLeft(15, '0');
                                dr["Code"] = dtExcelData.Rows[index][1].ToString();
                                dr["TargetId"] = dtExcelData.Rows[index][2].ToString().PadLeft(15, '0');
                                dr["QuantityInCase"] = dtExcelData.Rows[index][3].ToString();
                                dr["UnitFromVolume"] = dtExcelData.Rows[index][4].ToString();
                                dr["DealerEndConversion"] = dtExcelData.Rows[index][5].ToString();
                                dr["ErrorInfo"] = "Entry not exists in Link Table";
                                dtSheet.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            DataRow dr = dtSheet.NewRow();
                            dr["DistributorId"] = dtExcelData.Rows[index][0].ToString().PadLeft(15, '0');
                            dr["Code"] = dtExcelData.Rows[index][1].ToString();
                            dr["TargetId"] = dtExcelData.Rows[index][2].ToString().PadLeft(15, '0');
                            dr["QuantityInCase"] = dtExcelData.Rows[index][3].ToString();
                            dr["UnitFromVolume"] = dtExcelData.Rows[index][4].ToString();
                            dr["DealerEndConversion"] = dtExcelData.Rows[index][5].ToString();
                            dr["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                            dtSheet.Rows.Add(dr);
                        }
                    }
                    // Marks all rejected rows as unchanged before the table is bound and stored.
                    dtSheet.AcceptChanges();
                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV");
                    grdIssueList.DataSource = dtSheet;
                    grdIssueList.DataBind();
                    ds = new DataSet();
                    ds.Tables.Add(dtSheet);
                    // Only the rejected rows are kept in the session, wrapped in a new DataSet
                    // each time.
                    Session["dsLog"] = ds;
                    // The upload is reported as successful even when rows were rejected; the grid
                    // then lists them.
                    if (dtSheet.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";
                    }
                    con.Close();
                }
                // Reached both after a finished import and when no file was chosen, so the flag is
                // reset in both cases.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
            }
            catch (Exception ex)
            {
                // Resets the flag after any exception so later imports are not blocked. Rows
                // updated before the failure are not rolled back.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
                WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
            }
            finally
            {
                // Both conn and con are closed here if still open.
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
            // Reached when another import holds the flag; nothing is read or saved.
            errLbl.Text = "Linking in progress, please try after some time ";
            errLbl.Font.Size = 10;
        }
    }
}
