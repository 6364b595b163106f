/*
 * Builds a template of column-by-column values for a new user, a
 * DistributorSalesRepresentativeMaster row and a DistributorSalesRepresentativeCustomerMapping
 * row, then inserts change tables of that shape into the database, and turns them into audit
 * strings. CreateDBSR, UpdateDBSRUserMaster and LogEntry all work on a DataTable with TableName,
 * ColumnName, GroupId, OldValue and NewValue columns, so the table CreateDBSR returns has the
 * shape the other two read. The methods share Session keys (LoginId, UserId, DistributorId,
 * CustomerId, DBSRId), and they read Request.QueryString["Id"], which decides between insert and
 * edit handling. Inside CreateDBSR the master ID row must be processed before the mapping rows,
 * because it stores Session["DBSRId"] and the mapping rows read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Fills a fixed template of change rows from the distributor's change table and the current
    /// session, and returns it with every NewValue filled in. OldValue is left as "", so any row
    /// with a non-empty NewValue will count as changed when the result is compared old-to-new.
    /// </summary>
    private DataTable CreateDBSR(DataTable dtDistributorData)
    {
        DataTable dtUnknowDBSR = new DataTable();
        DataTable dtCreateCusDtl = new DataTable();
        string strValue = string.Empty;
        string strSql = string.Empty;
        string strColumnName = string.Empty;
        string strControlName = string.Empty;
        int newId = 0;
        int Count = 0;
        try
        {
            // These five columns give the table the same shape as dtDistributorData, which the
            // insert and logging methods expect.
            dtCreateCusDtl.Columns.Add("TableName");
            dtCreateCusDtl.Columns.Add("ColumnName");
            dtCreateCusDtl.Columns.Add("GroupId");
            dtCreateCusDtl.Columns.Add("ControlName");
            dtCreateCusDtl.Columns.Add("OldValue");
            dtCreateCusDtl.Columns.Add("NewValue");

            // The presets in the last column ("9", "0", "1") are overwritten by the switch below.
            // The rows are processed in the order they are added.
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Name", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Address", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Pin", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Telephone", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Fax", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Login", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Password", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "Type", "", "", "", "9" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "BranchId", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "LoginStatus", "", "", "", "0" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "AreaId", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "LoginDateTime", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "", "", "1" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "LASTEDITDATE", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "CreatedBy", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "CreatedDate", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "EditedBy", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "DeletedBy", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "DeletedDate", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "DeleteFlag", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "", "", "" });

            // The ID row here must stay ahead of the mapping rows, because its case stores
            // Session["DBSRId"] and the DISTRIBUTORSALESREPRESENTATIVEMASTERID case reads it later
            // in the same loop.
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "ID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "DistributorID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "UserID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "IsActive", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "CreatedByID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "CreatedDateTime", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "EditedByID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeMaster", "EditedDateTime", "", "", "", "" });

            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "ID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "DistributorSalesRepresentativeMasterID", "", "", "", "" });
            dtCreateCusDtl.Rows.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "CustomerID", "", "", "", "" });

            // Each template row gets exactly one value, written back to NewValue at the end of the
            // iteration.
            for (int i = 0; i < dtCreateCusDtl.Rows.Count; i++)
            {
                strValue = string.Empty;
                // Upper-casing lets the switch match whatever casing the template uses.
                strColumnName = dtCreateCusDtl.Rows[i]["ColumnName"].ToString().ToUpper();
                // Despite its name, this holds the upper-cased table name, which the ID case uses
                // to tell the two ID columns apart.
                strControlName = dtCreateCusDtl.Rows[i]["TableName"].ToString().ToUpper();

                // A row that carries a GroupId takes the Id of that group's default subgroup
                // instead of going through the switch.
                if (dtCreateCusDtl.Rows[i]["GroupId"].ToString().ToUpper() != "")
                {
                    strSql = "select Id from subgroupmaster where groupid='" + dtCreateCusDtl.Rows[i]["GroupId"].ToString() + "' and isdefault ='1'";
                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }
                else
                {
                    switch (strColumnName)
                    {
                        case "NAME":
                            // Select returns an empty array when there is no Alias row, so index 0
                            // throws. The catch below wraps that as a DBSR creation error.
                            DataRow[] foundRowsName = dtDistributorData.Select("ColumnName = 'Alias'");
                            strValue = foundRowsName[0]["NewValue"].ToString();
                            // Example: an Alias of "D001" gives the name "NEWDBSR_D001". ERPCode
                            // below uses the same rule, so both columns get the same text.
                            strValue = "NEWDBSR_" + strValue;
                            break;

                        case "ADDRESS":
                            DataRow[] foundRowsAdd = dtDistributorData.Select("ColumnName = 'Address'");
                            strValue = foundRowsAdd[0]["NewValue"].ToString();
                            break;

                        case "PIN":
                        case "TELEPHONE":
                        case "FAX":
                            strValue = "";
                            break;

                        case "LOGIN":
                            strValue = "";
                            break;

                        case "PASSWORD":
                            strValue = "";
                            break;

                        case "TYPE":
                            strValue = "9";
                            break;

                        case "EMAILID":
                            strValue = "";
                            break;

                        case "BRANCHID":
                            // The branch and area come from the distributor rows whose GroupId is
                            // BRANCH or AREA, not from ColumnName. As with Alias, a missing row
                            // throws.
                            DataRow[] foundRowsBranch = dtDistributorData.Select("GroupId = 'BRANCH'");
                            strValue = foundRowsBranch[0]["NewValue"].ToString();
                            break;

                        case "LOGINSTATUS":
                            strValue = "0";
                            break;

                        case "AREAID":
                            DataRow[] foundRowsArea = dtDistributorData.Select("GroupId = 'AREA'");
                            strValue = foundRowsArea[0]["NewValue"].ToString();
                            break;

                        case "ERPCODE":
                            DataRow[] foundRowsERPCode = dtDistributorData.Select("ColumnName = 'Alias'");
                            strValue = foundRowsERPCode[0]["NewValue"].ToString();
                            strValue = "NEWDBSR_" + strValue;
                            break;

                        case "LOGINDATETIME":
                            strValue = "";
                            break;

                        case "ISACTIVE":
                            strValue = "1";
                            break;

                        case "LASTEDITDATE":
                            strValue = "";
                            break;

                        case "CREATEDBY":
                            // Session values are read with ToString(), so a missing key throws
                            // NullReferenceException, which surfaces through the catch below.
                            strValue = Session["LoginId"].ToString();
                            break;

                        case "CREATEDDATE":
                            // "HH" is a 24-hour clock, so 14:05 and 02:05 produce different
                            // text. The format also follows the server culture's
                            // date separator.
                            strValue = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                            break;

                        case "EDITEDBY":
                            strValue = "";
                            break;

                        case "DELETEDBY":
                            strValue = "";
                            break;

                        case "DELETEDDATE":
                            strValue = "";
                            break;

                        case "DELETEFLAG":
                            strValue = "0";
                            break;

                        case "GSTNUMBER":
                            strValue = "";
                            break;

                        case "ID":
                            if (strControlName == "DISTRIBUTORSALESREPRESENTATIVEMASTER")
                            {
                                strSql = "select max(Id) from  DistributorSalesRepresentativeMaster";
                                // GetIntID is passed the result of select max(Id). The integer it
                                // returns is then zero-padded to 15 characters, so 42 becomes
                                // "000000000000042".
                                newId = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                                strValue = newId.ToString().Trim().PadLeft(15, '0');
                                // Stored so the mapping row's
                                // DISTRIBUTORSALESREPRESENTATIVEMASTERID column, handled later in
                                // this loop, gets the same padded Id.
                                Session["DBSRId"] = strValue.ToString();
                            }
                            else if (strControlName == "DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING")
                            {
                                strSql = "select max(Id) from  DistributorSalesRepresentativeCustomerMapping";
                                Count = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                                // The mapping table's Id is padded to 15 characters in the same
                                // way, but it is not stored in the session.
                                strValue = Count.ToString().Trim().PadLeft(15, '0');
                            }
                            else
                            {
                                // An ID column of any other table keeps the value preset in the
                                // template.
                                strValue = dtCreateCusDtl.Rows[i]["NewValue"].ToString();
                            }
                            break;

                        case "DISTRIBUTORID":
                            strValue = Session["DistributorId"].ToString();
                            break;

                        case "USERID":
                            strValue = Session["UserId"].ToString();
                            break;

                        case "CREATEDBYID":
                            strValue = Session["LoginId"].ToString();
                            break;

                        case "CREATEDDATETIME":
                            // "hh" is a 12-hour clock with no AM/PM marker, so 14:05:00 is written
                            // as 02:05:00, unlike the "HH" used for CreatedDate.
                            strValue = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss");
                            break;

                        case "EDITEDBYID":
                            strValue = "0";
                            break;

                        case "EDITEDDATETIME":
                            strValue = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss");
                            break;

                        case "DISTRIBUTORSALESREPRESENTATIVEMASTERID":
                            // This relies on the master ID case having run earlier in this loop.
                            // Otherwise the key may be missing and ToString() throws.
                            strValue = Session["DBSRId"].ToString();
                            break;

                        case "CUSTOMERID":
                            strValue = Session["CustomerId"].ToString();
                            break;

                        default:
                            // Any column without a case of its own keeps its preset NewValue.
                            strValue = dtCreateCusDtl.Rows[i]["NewValue"].ToString();
                            break;
                    }
                }
                dtCreateCusDtl.Rows[i]["NewValue"] = strValue;
            }
        }
        catch (Exception ex)
        {
            // The error is logged, then rethrown with the original exception as the inner
            // exception, so the caller still stops.
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDBSR() ", ex.ToString());
            throw new Exception("Error while creating Unknown DBSR for Distributor.", ex);
        }
        return dtCreateCusDtl;
    }

    /// <summary>
    /// Inserts one or more rows for each distinct TableName in the change table, using the caller's
    /// transaction, and writes an audit row after each insert that carries values. The columns come
    /// from the live schema of each table. Committing or rolling back is left to the caller.
    /// </summary>
    private bool UpdateDBSRUserMaster(DataTable dtDBSRMasterInfo, string strUserId, OdbcTransaction dmlTran)
    {
        bool IsSave = true;
        string strSql = string.Empty;
        string strTableName = string.Empty;
        string strPreDictQry = string.Empty;
        DataSet dsMasterScema = new DataSet();
        DataTable dtMstData = new DataTable();
        string strColumnName = string.Empty;
        string strInsertColumn = string.Empty;
        string strInsertValue = string.Empty;
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        string strLogValues = string.Empty;
        DataSet dsMasterData = new DataSet();
        string strCustomerId = string.Empty;
        string strGSTName = string.Empty;
        string strValue = string.Empty;
        string strStopAddInExcelExpInfo = string.Empty;
        string strExcelExceptionInfo = string.Empty;
        List<string> lstInsertParams = new List<string>();
        OdbcCommand odbcCmd = new OdbcCommand();
        try
        {
            // ToTable with distinct set to true gives one row per TableName, so each table is
            // handled once.
            DataView view = dtDBSRMasterInfo.DefaultView;
            bool disCol = true;
            DataTable distinctTables = view.ToTable(disCol, "TableName");
            for (int i = 0; i < distinctTables.Rows.Count; i++)
            {
                strTableName = distinctTables.Rows[i][0].ToString().ToUpper();
                // The name is upper-cased here, but DataTable.Select compares strings
                // case-insensitively unless the table's CaseSensitive is set, so mixed-case names
                // such as DistributorSalesRepresentativeMaster still match.
                DataRow[] dricMasterDataInfo = dtDBSRMasterInfo.Select("TableName = '" + strTableName + "'");
                strPreDictQry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                dsMasterScema = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strPreDictQry);
                dtMstData = new DataTable();
                dtMstData.TableName = strTableName;
                // dtMstData gets exactly the database table's columns. A ColumnName in the change
                // table that is not a real column makes the indexer assignment below throw, and
                // the catch turns that into a failed save.
                for (int j = 0; j < dsMasterScema.Tables[0].Rows.Count; j++)
                {
                    dtMstData.Columns.Add(dsMasterScema.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                }
                if (dricMasterDataInfo.Length >= 1)
                {
                    // For a table whose name contains DETAILS, each changed column becomes its own
                    // row carrying GroupId and CustomerId. That requires the table to have both
                    // columns.
                    if (strTableName.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow dr in dricMasterDataInfo)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                DataRow dNewRowDetail = dtMstData.NewRow();
                                dNewRowDetail[strColumnName] = dr["NewValue"].ToString();
                                dNewRowDetail["GroupId"] = dr["GroupId"].ToString();
                                dNewRowDetail["CustomerId"] = strUserId;
                                dtMstData.Rows.Add(dNewRowDetail);
                            }
                        }
                    }
                    else
                    {
                        // Every other table gets a single row that collects all of its changed
                        // columns.
                        DataRow dNewRow = dtMstData.NewRow();
                        if (strTableName.ToUpper() == "USERMASTER")
                        {
                            // Type is preset to '9'. A Type change row whose NewValue differs from
                            // OldValue overwrites it in the loop below.
                            dNewRow["Type"] = Convert.ToChar('9');
                        }
                        foreach (DataRow dr in dricMasterDataInfo)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            // For USERMASTER, ID is always the caller's user id and Name is always
                            // written, even when unchanged. Other columns are written only when
                            // the trimmed new value differs from the old one.
                            if (strTableName.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "ID")
                            {
                                dNewRow[strColumnName] = strUserId;
                            }
                            else if (strTableName.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "NAME")
                            {
                                strGSTName = dr["NewValue"].ToString();
                                dNewRow[strColumnName] = strGSTName;
                            }
                            else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                dNewRow[strColumnName] = dr["NewValue"].ToString();
                            }
                        }
                        dtMstData.Rows.Add(dNewRow);
                    }
                }
                // A table with no matching change rows is still added, but it has no rows, so the
                // insert loop does nothing for it.
                dsMasterData.Tables.Add(dtMstData);
            }

            // The command runs on the caller's transaction connection, so all inserts and audit
            // rows commit or roll back together.
            odbcCmd.Connection = dmlTran.Connection;
            odbcCmd.Transaction = (OdbcTransaction)dmlTran;
            for (int i = 0; i < dsMasterData.Tables.Count; i++)// table loop
            {
                for (int j = 0; j < dsMasterData.Tables[i].Rows.Count; j++)
                {
                    strInsertColumn = string.Empty;
                    strInsertValue = string.Empty;
                    // The column, placeholder and parameter lists are reset for each row. ODBC
                    // binds "?" markers by position, so parameters must be added in the same order
                    // the "?" markers are appended.
                    lstInsertParams.Clear();
                    strLogValues = "";
                    strSql = "";
                    for (int k = 0; k < dsMasterData.Tables[i].Columns.Count; k++)//column loop Start
                    {
                        // The else-if order matters: a column is handled by the first branch that
                        // matches. An ID or USERID column always takes the caller's user id,
                        // whatever the row holds.
                        if ((dsMasterData.Tables[i].TableName.ToUpper() == "USERMASTER" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            lstInsertParams.Add(strUserId);
                        }
                        else if (dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate(),";
                        }
                        else if (Request.QueryString["Id"] != "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            lstInsertParams.Add(Session.SessionID + "|" + (string)Session["UserId"]);
                        }
                        else if (Request.QueryString["Id"] == "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            lstInsertParams.Add(Session.SessionID + "|" + (string)Session["UserId"]);
                        }
                        else if (Request.QueryString["Id"] == "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate(),";
                        }
                        else if (Request.QueryString["Id"] != "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            lstInsertParams.Add(Session.SessionID + "|" + (string)Session["UserId"]);
                        }
                        else if (Request.QueryString["Id"] != "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate(),";
                        }
                        else if (Request.QueryString["Id"] != "" && dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                        {
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "'" + "1" + "',";
                        }
                        else if (dsMasterData.Tables[i].Rows[j][k].ToString() != "")
                        {
                            strValue = dsMasterData.Tables[i].Rows[j][k].ToString();
                            strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            lstInsertParams.Add(strValue);
                            strLogValues = strLogValues + dsMasterData.Tables[i].Columns[k].ColumnName + " : " + strValue + ",";
                        }
                        else
                        {
                            // To insert blank value also
                            // Eg: Invoice Header table will have broker name which are optional.
                            // Give the comma separated column name in setting master.
                            string sql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";

                            // The setting is read again for every empty cell. It is normalised to
                            // have commas at both ends, so "BrokerName,Remarks" becomes
                            // ",BROKERNAME,REMARKS,", and the search for ",REMARK," cannot match
                            // inside REMARKS.
                            string dbValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sql);
                            dbValue = dbValue.ToUpper();
                            if (!dbValue.StartsWith(","))
                            {
                                dbValue = "," + dbValue;
                            }
                            if (!dbValue.EndsWith(","))
                            {
                                dbValue = dbValue + ",";
                            }
                            if (dbValue.Contains("," + dsMasterData.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                            {
                                strValue = dsMasterData.Tables[i].Rows[j][k].ToString();
                                strInsertColumn = strInsertColumn + dsMasterData.Tables[i].Columns[k].ColumnName + ",";
                                strInsertValue = strInsertValue + "?,";
                                lstInsertParams.Add(strValue);
                                strLogValues = strLogValues + dsMasterData.Tables[i].Columns[k].ColumnName + " : " + strValue + ",";
                            }
                        }
                    }//column loop end

                    // Each list was built with a trailing comma, so the last character is dropped,
                    // turning "Name,Type," into "Name,Type".
                    if (strInsertColumn.Length > 0)
                    {
                        strInsertColumn = strInsertColumn.Substring(0, strInsertColumn.Length - 1);
                    }
                    if (strInsertValue.Length > 0)
                    {
                        strInsertValue = strInsertValue.Substring(0, strInsertValue.Length - 1);
                    }
                    if (strLogValues.Length > 0)
                    {
                        strLogValues = strLogValues.Substring(0, strLogValues.Length - 1);
                    }
                    strSql = String.Empty;

                    if (strInsertColumn != "")
                    {
                        // When no column qualified, strSql stays empty and the row is skipped
                        // without any statement being run.
                        strSql = "Insert into " + dsMasterData.Tables[i].TableName + " (" + strInsertColumn + ") Values(" + strInsertValue + ") ";
                    }

                    if (strSql != "")
                    {
                        odbcCmd.CommandText = strSql;
                        // A CommandTimeout of zero sets no time limit on the insert.
                        odbcCmd.CommandTimeout = 0;
                        odbcCmd.Parameters.Clear();
                        foreach (string strParam in lstInsertParams)
                        {
                            // Null parameter values are bound as empty strings.
                            odbcCmd.Parameters.AddWithValue("?", strParam ?? string.Empty);
                        }
                        odbcCmd.ExecuteNonQuery();
                        // The audit row is written only when at least one column supplied a logged
                        // value. ID, date and flag columns do not add to strLogValues.
                        if (strLogValues != "")
                        {
                            strLogValues = "Insert " + dsMasterData.Tables[i].TableName + " through DistributorDetails page with values," + strLogValues;
                            // SQL Server style 120 formats the time as yyyy-mm-dd hh:mi:ss.
                            strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            odbcCmd.CommandText = strSql;
                            odbcCmd.Parameters.Clear();
                            odbcCmd.Parameters.AddWithValue("?", Session.SessionID ?? string.Empty);
                            odbcCmd.Parameters.AddWithValue("?", (string)Session["UserId"] ?? string.Empty);
                            odbcCmd.Parameters.AddWithValue("?", strLogValues);
                            odbcCmd.ExecuteNonQuery();
                        }
                        strSql = string.Empty;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The last statement text is logged as well, to show which insert failed. Because the
            // exception is rethrown, callers get either true or an exception.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", strSql);
            IsSave = false;
            throw new Exception("Error while creating DBSR for Distributor.", ex);
        }
        return IsSave;
    }

    /// <summary>
    /// Builds old/new value strings from the change table and writes them through
    /// WriteToSelsalixAuditLog. Failures are logged and swallowed, so a logging error never stops the
    /// caller.
    /// </summary>
    private void LogEntry(DataTable MasterData, String MasterId, String strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            // An empty Id means insert. A non-empty or missing Id goes to the update branch, or to
            // the other branch when the caller passes an operation type.
            if (Request.QueryString["Id"] != "")
            {
                // With no operation type given, the type becomes Update and both old and new
                // values are recorded for each row whose trimmed old and new values differ.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            // Entries are keyed by GroupId when there is one, otherwise by
                            // ColumnName. Example: Name changing from A to B gives "Name:A;" and
                            // "Name:B;".
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "DistributorDetails_U_[" + strOldValue;
                    }
                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "DistributorDetails_U_[" + strNewValue;
                    }
                }
                else
                {
                    // When the caller passes an operation type, only old values are recorded,
                    // under the _D_ prefix, and the new-value string stays empty.
                    strNewValue = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "DistributorDetails_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                // In insert mode only new values are recorded. Rows whose new value equals the old
                // one are left out.
                strOperationType = "Insert";
                strOldValue = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValue = strNewValue + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "DistributorDetails_I_[" + strNewValue;
                }
            }
            // The trailing ";" becomes "]". For example, "DistributorDetails_U_[Name:A;" becomes
            // "DistributorDetails_U_[Name:A]".
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue = strOldValue + "]";
            }

            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue = strNewValue + "]";
            }

            // When no row changed, nothing is written.
            if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the caller carries on even if the audit entry
            // was lost.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
}
