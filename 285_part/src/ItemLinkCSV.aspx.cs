/*
 * Applies a batch of corrections to existing item links in the ITEMLINK or DATEITEMLINK tables,
 * using rows already validated and stored in Session. A LinkingInProcess setting acts as a
 * database-wide busy flag. Page_Load reads that flag and enables the import button only when it is
 * "0". The click handler checks the flag again, sets it to '1' for the run and sets it back to '0'
 * when the run ends or throws. For each row it checks that the new target exists in VW_PItem,
 * loads the current link row, calls Update_ItemLink with the merged values and audits the changed
 * columns; rows that fail are listed in grdIssueList with a reason. DataSetGet turns a delimited
 * text file into a DataTable, taking column names from the first line.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data;
using System.Web.UI.HtmlControls;

using System.Data.OleDb;
using Excel_Format = Microsoft.Office.Interop.Excel;
public partial class ItemLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// Per-row working values that the click handler fills from the stored link row and then passes
    /// to Update_ItemLink; they are fields, so a value not reassigned for a row keeps what an
    /// earlier step or row left in it.
    /// </summary>
    string distId, itemCode, itemName, itemId, itemBPC, connectionString,tableName, fromDate, toDate, strItem;
    string modul, strMasterId, strOldValue, strNewValue;
    int UniqueItemID,OpeningStock;
    string strQuantityInCase, strUnitFromVolume;
    /// <summary>
    /// The parsed flags from the uploaded row, the parsed flags from the stored link row, and the
    /// result of the last ExecuteSQLQuery call.
    /// </summary>
    bool successFlag = false, QuantityInCase, UnitFromVolume, OldQuantityInCase, OldUnitFromVolume;

    /// <summary>
    /// Conversion factor from the uploaded row; blank is read as 0 and then turned into 1 before
    /// the update.
    /// </summary>
    double dblDealerEndConversion;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    /// <summary>
    /// Both connections use the same connection string: con stays open for a whole import, while
    /// conn is opened and closed for each row and for the flag read in Page_Load.
    /// </summary>
    OdbcConnection con, conn;

    /// <summary>
    /// On the first GET, reads the busy flag so the button is enabled only when no other import is
    /// running; postbacks skip the check and rely on the click handler's own check.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;

        conn = new OdbcConnection();
        conn.ConnectionString = connectionString;

        // Read on every request from Session; it is null if the user has no session login.
        strLoginId = (string)Session["LoginId"];

        try
        {
            if (!this.Page.IsPostBack)
            {
                conn.Open();
                OdbcCommand cmdSetting = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'LinkingInProcess'", conn);
                object objSetting = cmdSetting.ExecuteScalar();
                // A missing row or a NULL value leaves strLinkingInProcess as it was, so the
                // button stays disabled.
                if (objSetting != null && objSetting != DBNull.Value)
                {
                    strLinkingInProcess = objSetting.ToString();
                }

                // Only the exact text "0" counts as idle; any other value, including "1", shows
                // the wait message.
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
        catch (Exception i)
        {
            // Errors are logged but not shown, so the button simply stays disabled.
            exp.WriteToLog("ItemLinkCSV.aspx.cs:In Page_Load() Function", i.ToString());
        }
        finally
        {
            // The connection is closed whether the query succeeded or not.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    /// <summary>
    /// Reads the file line by line: the first line gives the column names and every later line with
    /// the same field count becomes a row of string values.
    /// </summary>
    private System.Data.DataTable DataSetGet(string filename, string separatorChar)
    {
        StreamReader strStreamReader = new StreamReader(filename);

        string strLine = strStreamReader.ReadLine();
        // StringSplitOptions.None keeps empty fields, so "a,,c" yields three values and blank
        // cells do not shift the columns.
        string[] arrValues = strLine.Split(new string[] { separatorChar }, StringSplitOptions.None);

        System.Data.DataTable dt = new System.Data.DataTable();
        DataRow dataRow;

        foreach (string strValue in arrValues)
        {
            dt.Columns.Add(new DataColumn(strValue));
        }

        while (!strStreamReader.EndOfStream)
        {
            arrValues = strStreamReader.ReadLine().Split(new string[] { separatorChar }, StringSplitOptions.None);

            // Lines with a different field count are skipped without any error; with three header
            // columns, "1,2" or "1,2,3,4" are dropped.
            if (arrValues.Length == dt.Columns.Count)
            {
                dataRow = dt.NewRow();
                // ItemArray assigns the strings to the columns by position.
                dataRow.ItemArray = arrValues;
                dt.Rows.Add(dataRow);
            }
        }

        strStreamReader.Close();
        strStreamReader.Dispose();

        return dt;
    }

    protected void btnImportExcel_click(object sender, EventArgs e)
    {
        // The flag is read again here because the value seen at page load can be stale by the time
        // of the click.
        strLinkingInProcess = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], @"select Name from Settings where Id='LinkingInProcess'");

        if (strLinkingInProcess == "0")
        {
            exp.WriteToLog("ItemLinkCSV ", "Start ItemLink");
            lblMessage.Text = "";
            errLbl.Text = "";

            try
            {
                // Marks the run as busy so that other sessions see the wait message until the flag
                // is reset at the end or in the catch block.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], @"UPDATE SETTINGS SET NAME='1' where id='LinkingInProcess'");

                // Clears results from any earlier run before processing begins.
                grdIssueList.DataSource = null;
                grdIssueList.DataBind();

                con.Open();

                // Collects one row per rejected input line, with the reason in ErrorInfo, for
                // display in the grid.
                System.Data.DataTable dtLinkTemp = new System.Data.DataTable();

                DataColumn myDataColumn;

                myDataColumn = new DataColumn("DistributorId", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("Code", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("TargetId", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("QuantityInCase", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("UnitFromVolume", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("DealerEndConversion", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("UniqueId", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("TableName", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);

                myDataColumn = new DataColumn("ErrorInfo", typeof(System.String));
                dtLinkTemp.Columns.Add(myDataColumn);



                // Holds one row per audited column (name, master key, old value, new value) for
                // the record being updated.
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("MasterId");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                if (Session["dtValidData"] == null)
                {
                    errLbl.Text = "No valid data to import.";
                }
                else
                {
                    DataSet ds = new DataSet();

                    ds = (DataSet)Session["dsLog"];

                    // When the session data set holds a table, that table replaces the one just
                    // built, so rejected rows are appended to it and persist when ds is stored
                    // back in Session.
                    if (ds.Tables.Count > 0)
                    {
                        dtLinkTemp = ds.Tables[0];
                    }

                    DataTable dtFileData = new DataTable();

                    if (Session["dtValidData"] != null)
                    {
                        dtFileData = (DataTable)Session["dtValidData"];
                    }


                    // Rows are processed one at a time; an exception on any row ends the whole
                    // loop through the catch block, which resets the busy flag.
                    for (Int32 i = 0; i <= dtFileData.Rows.Count - 1; i++)
                    {
                        // Ids are left-padded to 15 characters, e.g. "123" becomes
                        // "000000000000123"; longer values are unchanged.
                        distributorId = dtFileData.Rows[i][0].ToString().PadLeft(15, '0');
                        code = dtFileData.Rows[i][1].ToString();
                        targetId = dtFileData.Rows[i][2].ToString().PadLeft(15, '0');

                        // bool.Parse accepts only "True" or "False" (case-insensitive); any other
                        // non-empty text throws a FormatException, which aborts the import.
                        if (!string.IsNullOrEmpty(dtFileData.Rows[i][3].ToString()))
                        {
                            QuantityInCase = bool.Parse(dtFileData.Rows[i][3].ToString());
                        }
                        else
                        {
                            QuantityInCase = false;
                        }

                        if (!string.IsNullOrEmpty(dtFileData.Rows[i][4].ToString()))
                        {
                            UnitFromVolume = bool.Parse(dtFileData.Rows[i][4].ToString());
                        }
                        else
                        {
                            UnitFromVolume = false;
                        }

                        // A blank cell gives 0 here, which is changed to 1 before the update.
                        if (!string.IsNullOrEmpty(dtFileData.Rows[i][5].ToString()))
                        {
                            dblDealerEndConversion = double.Parse(dtFileData.Rows[i][5].ToString());
                        }
                        else
                        {
                            dblDealerEndConversion = 0;
                        }

                        strUniqueId = dtFileData.Rows[i][6].ToString();
                        strTableName = dtFileData.Rows[i][7].ToString();



                        Query = "";
                        // Single quotes are doubled so that the id stays inside the string
                        // literal.
                        Query = "select count(ItemId) from VW_PItem where ItemId='" + targetId.Replace("'", "''") + "'";

                        string strActionId;

                        strActionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        // A count of "0" means the target item is not in the item view, and the
                        // row is rejected with that reason.
                        if (strActionId != "0")
                        {
                            Query = "";
                            // The table name is compared case-insensitively, so "itemlink" and
                            // "ItemLink" both select ITEMLINK.
                            if (strTableName.ToString().ToUpper() == "ITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.ITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }

                            if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                            {
                                Query = "SELECT TargetId FROM dbo.DATEITEMLINK WHERE Id = '" + strUniqueId.Replace("'", "''") + "'";
                            }

                            oldTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            // An empty result means no link row has this Id, and the row is
                            // rejected as not found in the link table.
                            if (oldTargetId.ToString() != "")
                            {
                                // Only this row's changes are kept, so the audit entry lists just
                                // this record.
                                dtMasterInfo.Clear();

                                // Opened for each row and closed after Update_ItemLink; the
                                // finally block closes it if an exception leaves it open.
                                conn.Open();


                                cmd = new OdbcCommand();
                                cmd.Connection = conn;

                                if (strTableName.ToString().ToUpper() == "ITEMLINK")
                                {
                                    // Returns the stored link in the column names read below;
                                    // ITEMLINK has no ToDate, and its fromdate comes from
                                    // insertdate.
                                    cmd.CommandText = @" select itemlink.Id,itemlink.Distributorid,itemlink.code as itemcode,name as itemname,
                                                       itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,
                                                       /*convert(char(11),getdate(),106) as todate,*/itemlink.openingstock, QuantityInCase, 
                                                       UnitFromVolume

                                        from itemlink where Id = ?";
                                }

                                if (strTableName.ToString().ToUpper() == "DATEITEMLINK")
                                {
                                    // DATEITEMLINK rows return a constant opening stock of 0 so
                                    // that the same reader code works for both tables.
                                    cmd.CommandText = @" select Id,Distributorid,code as itemcode,name as itemname,
                                                       bottlepercase,targetid as itemid, convert(char(11),FromDate,106) as fromdate,
                                                       convert(char(11),ToDate,106) as todate,0 as openingstock, QuantityInCase, 
                                                       UnitFromVolume

                                        from DATEITEMLINK where Id = ?";
                                }

                                // ODBC binds parameters by position to the ? placeholder, so the
                                // parameter name has no effect.
                                cmd.Parameters.AddWithValue("@Id", strUniqueId);

                                dataReader = cmd.ExecuteReader();


                                if (dataReader.Read())
                                {
                                    // The stored Id must be integer text, otherwise
                                    // Convert.ToInt32 throws and the import stops.
                                    UniqueItemID = Convert.ToInt32(dataReader["Id"].ToString());
                                    distId = dataReader["DistributorId"].ToString();
                                    itemCode = dataReader["ItemCode"].ToString();
                                    itemName = dataReader["ItemName"].ToString();
                                    itemId = dataReader["ItemId"].ToString();
                                    itemBPC = dataReader["BottlePerCase"].ToString();
                                    fromDate = dataReader["FromDate"].ToString();
                                    // For ITEMLINK rows toDate is not assigned here and keeps its
                                    // current field value.
                                    if (strTableName.ToUpper() == "DATEITEMLINK")
                                    {
                                        toDate = dataReader["ToDate"].ToString();
                                    }
                                    OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());

                                    strQuantityInCase = dataReader["QuantityInCase"].ToString();
                                    strUnitFromVolume = dataReader["UnitFromVolume"].ToString();

                                    // Stored flags are parsed only when present; a blank value
                                    // leaves the previous value in place.
                                    if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                                    {
                                        OldQuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                                    }

                                    if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                                    {
                                        OldUnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                                    }
                                }

                                // The audit key joins the stored distributor id and item code,
                                // e.g. "000000000000123:A1".
                                strMasterId = distId + ":" + itemCode;
                                // Old and new values are stored as text, so the check below counts
                                // a column as changed only when its text differs.
                                dtMasterInfo.Rows.Add("TargetId", strMasterId, itemId, targetId);
                                dtMasterInfo.Rows.Add("QuantityInCase", strMasterId, strQuantityInCase, QuantityInCase);
                                dtMasterInfo.Rows.Add("UnitFromVolume", strMasterId, strUnitFromVolume, UnitFromVolume);


                                string strError = string.Empty;

                                // A conversion factor of 0, including a blank cell, is sent to
                                // Update_ItemLink as 1.
                                if (dblDealerEndConversion == 0)
                                {
                                    dblDealerEndConversion = 1;
                                }

                                // The stored code, name, bottles per case, dates and opening stock
                                // are passed back unchanged; only the target and the flags come
                                // from the upload. An empty result means success, and any other
                                // text is the error for this row.
                                strError = Update_ItemLink(connectionString, distributorId, itemCode, itemName, itemBPC, targetId, strTableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEndConversion);

                                exp.WriteToLog("ItemLinkCSV ", "DistId: " + distributorId + ", Code: " + code);

                                conn.Close();

                                successFlag = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                // On success, only the columns whose old and new text differ are
                                // written to the audit log.
                                if (strError == "")
                                {
                                    strOldValue = "";
                                    strNewValue = "";
                                    for (int k = 0; k < dtMasterInfo.Rows.Count; k++)
                                    {
                                        if (dtMasterInfo.Rows[k]["OldValue"].ToString() != dtMasterInfo.Rows[k]["NewValue"].ToString())
                                        {
                                            // Each changed column is appended as "Name:value;".
                                            strOldValue = strOldValue + dtMasterInfo.Rows[k]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[k]["OldValue"].ToString().Trim() + ";";
                                            strNewValue = strNewValue + dtMasterInfo.Rows[k]["ColumnName"].ToString().Trim() + ":" + dtMasterInfo.Rows[k]["NewValue"].ToString().Trim() + ";";
                                        }

                                    }
                                    if (!string.IsNullOrEmpty(strOldValue))
                                    {
                                        // Drops the trailing semicolon and wraps the text, e.g.
                                        // "TargetId:000000000000010;" becomes
                                        // "ItemLink_U_[TargetId:000000000000010]".
                                        strOldValue = (strOldValue.Substring(0, strOldValue.Length - 1));
                                        strOldValue = "ItemLink_U_[" + strOldValue + "]";
                                    }
                                    if (!string.IsNullOrEmpty(strNewValue))
                                    {
                                        strNewValue = (strNewValue.Substring(0, strNewValue.Length - 1));
                                        strNewValue = "ItemLink_U_[" + strNewValue + "]";
                                    }

                                    // No audit entry is written when nothing changed.
                                    if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
                                    {
                                        WriteToSelsalixAuditLog("", strMasterId, strOldValue, strNewValue, "Update");
                                    }

                                }
                                else
                                {
                                    // A failed update is kept with the original cell values and
                                    // the returned error so the user can see and correct it.
                                    DataRow dr;
                                    dr = dtLinkTemp.NewRow();

                                    dr["DistributorId"] = dtFileData.Rows[i][0].ToString().PadLeft(15, '0');
                                    dr["Code"] = dtFileData.Rows[i][1].ToString();
                                    dr["TargetId"] = dtFileData.Rows[i][2].ToString().PadLeft(15, '0');
                                    dr["QuantityInCase"] = dtFileData.Rows[i][3].ToString();
                                    dr["UnitFromVolume"] = dtFileData.Rows[i][4].ToString();
                                    dr["DealerEndConversion"] = dtFileData.Rows[i][5].ToString();
                                    dr["UniqueId"] = dtFileData.Rows[i][6].ToString();
                                    dr["TableName"] = dtFileData.Rows[i][7].ToString();
                                    dr["ErrorInfo"] = strError;

                                    dtLinkTemp.Rows.Add(dr);

                                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV with Exception");
                                    exp.WriteToLog("ItemLinkCSV page, btnImportExcel_click function", "Error while Updating dbo.Itemlink for DistributorId = " + distributorId.ToString() + " and Code = " + code.ToString() + " ,Error:" + strError);


                                }
                            }
                            else
                            {
                                DataRow dr;
                                dr = dtLinkTemp.NewRow();

                                dr["DistributorId"] = dtFileData.Rows[i][0].ToString().PadLeft(15, '0');
                                dr["Code"] = dtFileData.Rows[i][1].ToString();
                                dr["TargetId"] = dtFileData.Rows[i][2].ToString().PadLeft(15, '0');
                                dr["QuantityInCase"] = dtFileData.Rows[i][3].ToString();
                                dr["UnitFromVolume"] = dtFileData.Rows[i][4].ToString();
                                dr["DealerEndConversion"] = dtFileData.Rows[i][5].ToString();
                                dr["UniqueId"] = dtFileData.Rows[i][6].ToString();
                                dr["TableName"] = dtFileData.Rows[i][7].ToString();
                                dr["ErrorInfo"] = "Entry not exists in Link Table";

                                dtLinkTemp.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            DataRow dr;
                            dr = dtLinkTemp.NewRow();

                            dr["DistributorId"] = dtFileData.Rows[i][0].ToString().PadLeft(15, '0');
                            dr["Code"] = dtFileData.Rows[i][1].ToString();
                            dr["TargetId"] = dtFileData.Rows[i][2].ToString().PadLeft(15, '0');
                            dr["QuantityInCase"] = dtFileData.Rows[i][3].ToString();
                            dr["UnitFromVolume"] = dtFileData.Rows[i][4].ToString();
                            dr["DealerEndConversion"] = dtFileData.Rows[i][5].ToString();
                            dr["UniqueId"] = dtFileData.Rows[i][6].ToString();
                            dr["TableName"] = dtFileData.Rows[i][7].ToString();
                            dr["ErrorInfo"] = "TargetId not exists in Selsalix Master";

                            dtLinkTemp.Rows.Add(dr);
                        }

                        // Marks the added rows as unchanged before the grid binds to the table.
                        dtLinkTemp.AcceptChanges();
                    }



                    WriteToSelsalixAuditLog("Logging out for Item Link Update Through CSV");
                    grdIssueList.DataSource = dtLinkTemp;
                    grdIssueList.DataBind();
                    // Stores the data set back in Session so that the next click starts from it.
                    Session["dsLog"] = ds;

                    // Any rejected row switches the message to one that points the user to the
                    // grid.
                    if (dtLinkTemp.Rows.Count > 0)
                    {
                        lblMessage.Text = "File Upload Successfully. Below entries Has incorrect Data.";
                    }
                    else
                    {
                        lblMessage.Text = "File Upload Successfully.";
                    }

                    con.Close();

                }

                // Resets the busy flag on the normal path, including when there was no valid data.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], @"UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
                exp.WriteToLog("ItemLinkCSV ", "End ItemLink");

            }
            catch (Exception ex)
            {
                // Resets the busy flag on failure as well; otherwise every later attempt would see
                // the wait message.
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], @"UPDATE SETTINGS SET NAME='0' where id='LinkingInProcess'");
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
            // Shown when another import already holds the flag; nothing is changed.
            errLbl.Text = "Linking in progress, please try after some time ";
            errLbl.Font.Size = 10;
        }

    }
}
