/*
 * Lets a user upload a CSV that re-points existing item links to new target items, one link row
 * per CSV line, while a database flag keeps two imports from running at once. Page_Load reads the
 * LinkingInProcess value from SETTINGS and enables the import button only when it is "0". The
 * click handler checks that flag again and sets it to "1". It saves the upload, parses it with
 * DataSetGet, and then, for each row, checks the target in VW_PItem, reads the current link from
 * ITEMLINK or DATEITEMLINK, calls Update_ItemLink and writes an audit entry for the columns that
 * changed. Rows that fail collect in an error table, which is bound to the grid and kept in
 * Session["dsLog"], and the flag returns to "0" at the end or on an exception. The per-row values
 * live in page fields that every row overwrites.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;
using System.Security.AccessControl;
using AltaTec.AppCode.BrandMarketing;
using AltaTec.AppCode.BrandMarketing.Payer;

public partial class ItemLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// Read once per request in Page_Load and passed to Update_ItemLink; the other queries read the
    /// same AppSettings key directly.
    /// </summary>
    string connectionString;
    /// <summary>
    /// Per-row scratch values filled from the existing link row. Because they are fields, any value
    /// not reassigned for a row keeps what the previous row left, such as toDate for ITEMLINK rows.
    /// </summary>
    string distId, itemCode, itemName, itemId, itemBPC, tableName, fromDate, toDate, strItem, modul;
    string strQuantityInCase, strUnitFromVolume;
    string strMasterId, strOldValue = "", strNewValue = "";
    bool successFlag;

    /// <summary>
    /// QuantityInCase and UnitFromVolume come from the CSV row, and the Old* pair from the database
    /// row.
    /// </summary>
    bool QuantityInCase, UnitFromVolume, OldQuantityInCase, OldUnitFromVolume;
    int UniqueItemID;
    int OpeningStock;
    /// <summary>
    /// A blank or zero CSV value ends up as 0 here and is replaced by 1 just before the update.
    /// </summary>
    double dblDealerEndConversion = 0;

    /// <summary>
    /// con stays open for the whole import, while conn is opened and closed around each row's
    /// reader and around the flag check in Page_Load.
    /// </summary>
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    OdbcConnection con;
    OdbcConnection conn;

    /// <summary>
    /// Builds both connections on every request, postbacks included, because the click handler
    /// relies on them.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;

        strLoginId = (string)Session["LoginId"];

        try
        {
            if (!Page.IsPostBack)
            {
                // ExecuteScalar returns null when there is no SETTINGS row and DBNull when NAME is
                // null; in either case strLinkingInProcess is left unassigned here.
                conn.Open();
                OdbcCommand cmdLIP = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
                Object L = cmdLIP.ExecuteScalar();
                if ((L != null) && (L != DBNull.Value))
                {
                    strLinkingInProcess = L.ToString();
                }
                // Only the exact text "0" enables the import; "1" or any other value shows the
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
        catch (Exception m)
        {
            // The exception is logged and swallowed, so the page still renders.
            exp.WriteToLog("ItemLinkCSV.aspx.cs:In Page_Load() Function", m.ToString());
        }
        finally
        {
            // Runs whether or not Open succeeded, so the state is checked before closing.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }



    }
    /// <summary>
    /// Treats the first line as column names and splits every line on the exact separator, with no
    /// handling of quotes. Lines whose field count differs from the header are dropped without
    /// notice: with an 8-field header, "a,b,c" gives 3 fields and a value containing a comma gives
    /// 9, so both are skipped. An empty file makes ReadLine return null, and the Split call then
    /// throws.
    /// </summary>
    DataTable DataSetGet(string filename, string separatorChar)
    {
        StreamReader content = new StreamReader(filename);
        string line = content.ReadLine();
        string[] columns = line.Split(new string[] { separatorChar }, StringSplitOptions.None);
        DataTable dtable = new DataTable();
        foreach (string col in columns)
        {
            dtable.Columns.Add(new DataColumn(col));
        }

        DataRow dr;
        while (!content.EndOfStream)
        {
            // StringSplitOptions.None keeps empty fields, so "a,,c" yields three values with an
            // empty middle one; the blank-column defaults in the click handler depend on that.
            columns = content.ReadLine().Split(new string[] { separatorChar }, StringSplitOptions.None);
            if (columns.Length == dtable.Columns.Count)
            {
                dr = dtable.NewRow();
                dr.ItemArray = columns;
                dtable.Rows.Add(dr);
            }
        }
        content.Close();
        content.Dispose();
        return dtable;

    }



    /// <summary>
    /// Processes rows one by one, so rows updated before an exception stay updated and the rows
    /// after it are not processed.
    /// </summary>
    protected void btnImportExcel_click(object sender, System.EventArgs e)
    {
        // Checked again at click time because another import may have set the flag after this page
        // was loaded.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where Id='LinkingInProcess'");
        if (strLinkingInProcess == "0")
        {
            exp.WriteToLog("ItemLinkCSV ", "Start ItemLink");
            lblMessage.Text = "";
            errLbl.Text = "";
            string sqlquery = string.Empty;

            try
            {
                // Set before any work so that other sessions see linking in progress; both the
                // normal end of the try and the catch set it back to "0".
                genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                // Clears the previous result so that no stale errors remain on screen if this
                // import fails.
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();
                con.Open();

                // Holds the CSV row's eight values plus ErrorInfo for every line that is rejected
                // or whose update fails.
                DataTable dtErrorRow = new DataTable();

                DataColumn dcSerInvoice = new DataColumn("DistributorId", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("Code", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("TargetId", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("QuantityInCase", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("UnitFromVolume", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("DealerEndConversion", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("UniqueId", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("TableName", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);

                dcSerInvoice = new DataColumn("ErrorInfo", typeof(string));
                dtErrorRow.Columns.Add(dcSerInvoice);


                // Per-row change list (column, master id, old value, new value), cleared for each
                // row before it is filled.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");




                // With no file chosen only a message is shown, and the flag is still reset below.
                if (FileUpload1.PostedFile.FileName == "")
                {
                    lblMessage.Text = "Please select File for Upload";
                }

                else
                {
                    // Keeps the client's file name but forces a .csv extension, so "links.xlsx" is
                    // saved as "links.csv" in the ManualExcelSheet folder and parsed as
                    // comma-separated text.
                    string fileName = Path.ChangeExtension(Path.GetFileName(FileUpload1.PostedFile.FileName), ".csv");
                    string filePath = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
                    FileUpload1.PostedFile.SaveAs(filePath);

                    DataTable ExcelDataTable = DataSetGet(filePath, ",");
                    // Opens the audit session; the matching "Logging out" entry is written after
                    // the loop or in the catch.
                    WriteToSelsalixAuditLog("Logging in for Item Link Update Through CSV");
                    // The columns are used by position: 0 distributor id, 1 code, 2 target id, 3
                    // QuantityInCase, 4 UnitFromVolume, 5 DealerEndConversion, 6 link row Id, 7
                    // table name. A file with fewer than eight columns throws on the first row.
                    for (int rowIndex = 0; rowIndex <= ExcelDataTable.Rows.Count - 1; rowIndex++)
                    {

                        // Zero-pads to 15 characters, so "1234" becomes "000000000001234"; values
                        // of 15 or more characters are left unchanged.
                        distributorId = ExcelDataTable.Rows[rowIndex][0].ToString().PadLeft(15, '0');
                        code = ExcelDataTable.Rows[rowIndex][1].ToString();
                        targetId = ExcelDataTable.Rows[rowIndex][2].ToString().PadLeft(15, '0');

                        // bool.Parse accepts "true" or "False" in any case; text such as "1" or
                        // "yes" throws and ends the whole import through the catch. An empty cell
                        // means false.
                        if (!string.IsNullOrEmpty(ExcelDataTable.Rows[rowIndex][3].ToString()))
                        {
                            QuantityInCase = bool.Parse(ExcelDataTable.Rows[rowIndex][3].ToString());
                        }
                        else
                        {
                            QuantityInCase = false;
                        }

                        if (!string.IsNullOrEmpty(ExcelDataTable.Rows[rowIndex][4].ToString()))
                        {
                            UnitFromVolume = bool.Parse(ExcelDataTable.Rows[rowIndex][4].ToString());
                        }
                        else
                        {
                            UnitFromVolume = false;
                        }

                        // double.Parse uses the current culture, and any text it cannot read ends
                        // the import.
                        if (!string.IsNullOrEmpty(ExcelDataTable.Rows[rowIndex][5].ToString()))
                        {
                            dblDealerEndConversion = double.Parse(ExcelDataTable.Rows[rowIndex][5].ToString());
                        }
                        else
                        {
                            dblDealerEndConversion = 0;
                        }

                        strUniqueId = ExcelDataTable.Rows[rowIndex][6].ToString();
                        strTableName = ExcelDataTable.Rows[rowIndex][7].ToString();

                        Query = "";
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + targetId.Replace("'", "''") + "'";
                        string result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        // A count of "0" means the target is not in VW_PItem, and the row is
                        // recorded as an error.
                        if (result != "0")
                        {
                            Query = "";
                            // The table name is compared in upper case, so "itemlink" and
                            // "DateItemLink" both match; any other name leaves Query empty.
                            if (strTableName.ToString().ToUpper() == "ITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.ITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }
                            if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.DATEITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }
                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            // A non-empty TargetId shows that the link row exists; otherwise the
                            // row is recorded as "Entry not exists in Link Table".
                            if (oldTargetId.ToString() != "")
                            {
                                // Cleared so that the audit entry covers only this row's changes.
                                dtMasterInfo.Clear();

                                conn.Open();
                               
                                cmd = new OdbcCommand();
                                cmd.Connection = conn;
                                // Both SELECTs expose the same column aliases so that the reads
                                // below work for either table. ITEMLINK gives its insert date as
                                // fromdate, and DATEITEMLINK gives FromDate, ToDate and a constant
                                // 0 opening stock. Style 106 formats dates as "dd mon yyyy".
                                if (strTableName.ToString().ToUpper() == "ITEMLINK")
                                {
                                    cmd.CommandText = "select itemlink.Id,itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate," +
                                     "itemlink.openingstock, QuantityInCase, UnitFromVolume from itemlink where Id = ?";
                                }
                                if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                                {
                                    cmd.CommandText = "select Id,Distributorid,code as itemcode,name as itemname,bottlepercase,targetid as itemid, convert(char(11),FromDate,106) as fromdate,convert(char(11),ToDate,106) as todate,0 as openingstock, QuantityInCase, UnitFromVolume from DATEITEMLINK where Id = ?";
                                }
                                // ODBC binds ? placeholders by position, so the parameter name has
                                // no effect and only the order matters.
                                cmd.Parameters.AddWithValue("@Id", strUniqueId);
                                dataReader = cmd.ExecuteReader();
                                // If no row is read, the fields below keep the previous row's
                                // values.
                                if (dataReader.Read())
                                {
                                    // Id and OpeningStock must be integer text, otherwise
                                    // Convert.ToInt32 throws and the import stops.
                                    UniqueItemID = Convert.ToInt32(dataReader["Id"].ToString());
                                    distId = dataReader["DistributorId"].ToString();
                                    itemCode = dataReader["ItemCode"].ToString();
                                    itemName = dataReader["ItemName"].ToString();
                                    itemId = dataReader["ItemId"].ToString();
                                    itemBPC = dataReader["BottlePerCase"].ToString();
                                    fromDate = dataReader["FromDate"].ToString();
                                    if (strTableName.ToUpper() == "DATEITEMLINK")
                                    {
                                        toDate = dataReader["ToDate"].ToString();
                                    }
                                    OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());
                                    strQuantityInCase = dataReader["QuantityInCase"].ToString();
                                    strUnitFromVolume = dataReader["UnitFromVolume"].ToString();

                                    // A database NULL gives an empty string here, so the parse is
                                    // skipped and the Old* field keeps its earlier value.
                                    if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                                    {
                                        OldQuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                                    }
                                    if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                                    {
                                        OldUnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                                    }

                                }

                                // The audit key combines the padded distributor id and the code,
                                // for example "000000000001234:ABC".
                                strMasterId = distributorId + ":" + code;
                                // Old values come from the database row and new values from the
                                // CSV. The untyped NewValue column stores the bools as "True" or
                                // "False", which is how they are compared at the audit step.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, itemId, targetId);

                                dtMasterInfo.Rows.Add("QuantityInCase", strMasterId, strQuantityInCase, QuantityInCase);

                                dtMasterInfo.Rows.Add("UnitFromVolume", strMasterId, strUnitFromVolume, UnitFromVolume);

                                String UpdateResult = String.Empty;
                                if (dblDealerEndConversion == 0)
                                {
                                    dblDealerEndConversion = 1;
                                }
                                // The distributor id, target and flags come from the CSV, while
                                // the code, name, bottles per case, dates and opening stock come
                                // from the existing link row. An empty return means success, and
                                // any other text becomes the row's ErrorInfo.
                                UpdateResult = Update_ItemLink(connectionString, distributorId, itemCode, itemName, itemBPC, targetId, strTableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEndConversion);
                                exp.WriteToLog("ItemLinkCSV ", "DistId: " + distributorId + ", Code: " + code);
                                // Closed so that the next row's conn.Open succeeds.
                                conn.Close();

                                // At this point Query still holds the TargetId SELECT built above
                                // for this row.
                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                if (UpdateResult == "")
                                {
                                    strOldValue = "";
                                    strNewValue = ""; ;
                                    // Only columns whose old and new text differ are listed. If
                                    // the target changed from A to B and nothing else did, the old
                                    // value is "TargetId:A;" and the new value is "TargetId:B;".
                                    for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                                    {
                                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != dtMasterInfo.Rows[i]["NewValue"].ToString())
                                        {
                                            strOldValue = strOldValue + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["OldValue"].ToString().Trim() + ";";
                                            strNewValue = strNewValue + dtMasterInfo.Rows[i]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[i]["NewValue"].ToString().Trim() + ";";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strOldValue))
                                    {
                                        // Drops the trailing semicolon and wraps the list, giving
                                        // for example "ItemLink_U_[TargetId:A]".
                                        strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                                        strOldValue = "ItemLink_U_[" + strOldValue + "]";
                                    }
                                    if (!string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                                        strNewValue = "ItemLink_U_[" + strNewValue + "]";
                                    }
                                    // No audit entry is written for a row where nothing changed.
                                    if (!String.IsNullOrEmpty(strOldValue) || !String.IsNullOrEmpty(strNewValue))
                                    {
                                        WriteToSelsalixAuditLog("", strMasterId, strOldValue, strNewValue, "Update");
                                    }
                                }
                                else
                                {
                                    // Records the raw CSV values, with both ids padded again,
                                    // together with the update's error text.
                                    DataRow drErrorRow = dtErrorRow.NewRow();
                                    drErrorRow["DistributorId"] = ExcelDataTable.Rows[rowIndex][0].ToString().PadLeft(15, '0');
                                    drErrorRow["Code"] = ExcelDataTable.Rows[rowIndex][1].ToString();
                                    drErrorRow["TargetId"] = ExcelDataTable.Rows[rowIndex][2].ToString().PadLeft(15, '0');
                                    drErrorRow["QuantityInCase"] = ExcelDataTable.Rows[rowIndex][3].ToString();
                                    drErrorRow["UnitFromVolume"] = ExcelDataTable.Rows[rowIndex][4].ToString();
                                    drErrorRow["DealerEndConversion"] = ExcelDataTable.Rows[rowIndex][5].ToString();
                                    drErrorRow["UniqueId"] = ExcelDataTable.Rows[rowIndex][6].ToString();
                                    drErrorRow["TableName"] = ExcelDataTable.Rows[rowIndex][7].ToString();
                                    drErrorRow["ErrorInfo"] = UpdateResult;
                                    dtErrorRow.Rows.Add(drErrorRow);
                                    // Written for each failed row while the loop goes on with the
                                    // next one.
                                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                                    exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click function", "Error while Updating dbo.Itemlink for DistributorId = " + distributorId.ToString() + " and Code = " + code.ToString() + " ,Error:" + UpdateResult);
                                }
                            }
                            else
                            {
                                DataRow drErrorRow = dtErrorRow.NewRow();
                                drErrorRow["DistributorId"] = ExcelDataTable.Rows[rowIndex][0].ToString().PadLeft(15, '0');
                                drErrorRow["Code"] = ExcelDataTable.Rows[rowIndex][1].ToString();
                                drErrorRow["TargetId"] = ExcelDataTable.Rows[rowIndex][2].ToString().PadLeft(15, '0');
                                drErrorRow["QuantityInCase"] = ExcelDataTable.Rows[rowIndex][3].ToString();
                                drErrorRow["UnitFromVolume"] = ExcelDataTable.Rows[rowIndex][4].ToString();
                                drErrorRow["DealerEndConversion"] = ExcelDataTable.Rows[rowIndex][5].ToString();
                                drErrorRow["UniqueId"] = ExcelDataTable.Rows[rowIndex][6].ToString();
                                drErrorRow["TableName"] = ExcelDataTable.Rows[rowIndex][7].ToString();
                                drErrorRow["ErrorInfo"] = "Entry not exists in Link Table";
                                dtErrorRow.Rows.Add(drErrorRow);
                            }
                        }
                        else
                        {
                            DataRow drErrorRow = dtErrorRow.NewRow();
                            drErrorRow["DistributorId"] = ExcelDataTable.Rows[rowIndex][0].ToString().PadLeft(15, '0');
                            drErrorRow["Code"] = ExcelDataTable.Rows[rowIndex][1].ToString();
                            drErrorRow["TargetId"] = ExcelDataTable.Rows[rowIndex][2].ToString().PadLeft(15, '0');
                            drErrorRow["QuantityInCase"] = ExcelDataTable.Rows[rowIndex][3].ToString();
                            drErrorRow["UnitFromVolume"] = ExcelDataTable.Rows[rowIndex][4].ToString();
                            drErrorRow["DealerEndConversion"] = ExcelDataTable.Rows[rowIndex][5].ToString();
                            drErrorRow["UniqueId"] = ExcelDataTable.Rows[rowIndex][6].ToString();
                            drErrorRow["TableName"] = ExcelDataTable.Rows[rowIndex][7].ToString();
                            drErrorRow["ErrorInfo"] = "TargetId not exists in Selsalix Master";
                            dtErrorRow.Rows.Add(drErrorRow);
                        }

                    }//Loop for ExceslDataTable.Rows

                    // Marks the error rows as unchanged before they are bound and stored.
                    dtErrorRow.AcceptChanges();
                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV");

                    grdIssueList.DataSource = dtErrorRow;
                    grdIssueList.DataBind();

                    // A new DataSet each click, because a DataTable can belong to only one
                    // DataSet; it is stored under "dsLog" for use on later requests.
                    DataSet dsLog = new DataSet();
                    dsLog.Tables.Add(dtErrorRow);
                    Session["dsLog"] = dsLog;

                    // The upload is reported as successful even when some rows were rejected; the
                    // grid lists those rows.
                    if (dtErrorRow.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";
                    }

                    con.Close();

                }

                // Reached after both the no-file path and a completed loop, so the next import is
                // allowed.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");

                exp.WriteToLog("ItemLinkCSV ", "End ItemLink");
            }

            catch (Exception ex)
            {
                // Resets the flag here as well so that a failed import does not leave linking
                // blocked for every user.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], "UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click method", ex.Message);
                errLbl.Text = "Error While Imporing Excel Sheet.";
                WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
            }
            finally
            {
                // Closes the per-row connection and the import's own if an exception left them
                // open.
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
            // The flag was not "0", so nothing is saved or imported.
            errLbl.Text = "Linking in progress, please try after some time ";
            errLbl.Font.Size = 10;
        }
    } //btnImportExcel
}
