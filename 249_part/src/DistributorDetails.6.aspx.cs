/*
 * Builds and runs the inserts that create a new customer record from a change table, and builds a
 * default product change table in the same six-column shape. UpdateCustomerMaster walks the
 * distinct TableName values of its input. For each one it shapes a DataTable from that table's
 * INFORMATION_SCHEMA columns and fills rows from the entries' NewValue. At the same time it fills
 * a single flattened PCustomer row, adding subgroup names, aliases and sequence strings looked up
 * by id. It then runs, on the caller's ODBC transaction, one parameterised INSERT per built row,
 * each followed by an auditlog entry, then an optional MDM integration row, and finally one
 * PCustomer INSERT. CreateDefaultProductData seeds ITEMMASTER and ITEMDETAILS entries and fills
 * their NewValue from settings rows, default subgroups and the distributor's own entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Data.Odbc;

public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Doubles every single quote so the value stays inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil. A null value gives an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// ODBC parameters are positional, so the "?" name is ignored and values bind in list order;
    /// the list must have exactly one value per "?" in CommandText, in the same order. Clearing
    /// first matters because one command object is reused for every statement, and leftover
    /// parameters would shift the binding. A null value is sent as an empty string.
    /// </summary>
    private static void SetParameters(OdbcCommand cmd, List<string> values)
    {
        cmd.Parameters.Clear();
        foreach (string value in values)
        {
            cmd.Parameters.AddWithValue("?", value ?? string.Empty);
        }
    }

    /// <summary>
    /// Expects dtCustomerMasterInfo rows with TableName, ColumnName, GroupId, OldValue and
    /// NewValue. Each ColumnName must be a real column of its table, because the row indexer used
    /// below throws on unknown names. The caller owns dmlTran and must commit or roll it back; this
    /// method only executes commands on it. A failure is logged and rethrown wrapped, so callers
    /// see either true or an exception.
    /// </summary>
    private bool UpdateCustomerMaster(DataTable dtCustomerMasterInfo, string strCustomerUserId, string strCustomerId, OdbcTransaction dmlTran)
    {
        bool blResult = true;
        string strColumnName = string.Empty;
        string strGroupId = string.Empty;
        string strsql = string.Empty;
        // Receives one DataTable per distinct TableName, in processing order; the insert phase
        // walks these tables in that order.
        DataSet dsDistributorSetupInfo = new DataSet();
        DataTable dtAfter = new DataTable();
        string strControlName = string.Empty;
        string strFieldId = string.Empty;
        string strUserDetails = string.Empty;
        // Comma-terminated PCustomer column list. Together with strReportingUserId, its matching
        // list of "?" and inline literals, and lstPCustomerValues, it grows across every table and
        // row until the final PCustomer insert.
        string strPCustomerColumns = string.Empty;
        string strReportingUserId = string.Empty;
        string strSelectedSubgroupValue = string.Empty;
        string strSelectedSubgroupAliasSeqnValue = string.Empty;
        string strSelectedSubgroupSeqnValue = string.Empty;
        DataSet dsSubgroupNames = new DataSet();
        string strGetLicenceType = string.Empty;
        // MDM id found for the chosen branch; when it is non-empty, a
        // SelsalixCustomerMDMIntegration row is inserted after the table inserts.
        string strVendorParent = string.Empty;
        string strFieldValue = string.Empty;
        List<string> lstControlValues = new List<string>();
        List<string> lstPCustomerValues = new List<string>();

        // One command is reused for every insert, so its text and parameters are reset before each
        // ExecuteNonQuery.
        OdbcCommand cmdOdbc = new OdbcCommand();
        try
        {

            //Build Proc Data Set structure
            strsql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PCustomer'";
            // dtPCustomerData gets one untyped column per PCustomer column, so every
            // Columns.Contains guard below tests against the real PCustomer schema.
            DataSet dsGetColumns = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
            DataTable dtPCustomerData = new DataTable();
            dtPCustomerData.TableName = "PCustomer";
            for (int i = 0; i < dsGetColumns.Tables[0].Rows.Count; i++)
            {
                dtPCustomerData.Columns.Add(dsGetColumns.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
            }
            // This single row collects PCustomer values from all tables. It is attached only after
            // the loop, so later lookups can use Rows[0].
            DataRow drNewPCustomerRow = dtPCustomerData.NewRow();

            DataView dvTables = dtCustomerMasterInfo.DefaultView;
            bool bDistinct = true;
            // ToTable(true, "TableName") keeps one row per distinct name. Entries for USERMASTER,
            // CUSTOMERMASTER and CUSTOMERDETAILS give three iterations, whatever the entry count.
            DataTable dtTablesDataInfo = dvTables.ToTable(bDistinct, new String[] { "TableName" });
            for (int k = 0; k < dtTablesDataInfo.Rows.Count; k++)
            {
                // The name is upper-cased, but Select still finds the entries because a DataTable
                // compares strings case-insensitively unless CaseSensitive is set.
                strGroupId = dtTablesDataInfo.Rows[k][0].ToString().ToUpper();
                DataRow[] rows = dtCustomerMasterInfo.Select("TableName = '" + strGroupId + "'");
                strsql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + EscapeSqlLiteral(strGroupId) + "'";
                DataSet dsGetColumn = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                // A fresh table per target name, shaped from that table's live schema, so only
                // columns the table really has can be assigned.
                dtAfter = new DataTable();
                dtAfter.TableName = strGroupId;
                for (int i = 0; i < dsGetColumn.Tables[0].Rows.Count; i++)
                {
                    dtAfter.Columns.Add(dsGetColumn.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }
                if (rows.Length >= 1)
                {
                    // A table whose name contains DETAILS gets one row per changed entry, carrying
                    // that entry's value plus GroupId and CustomerId, so the table must have both
                    // columns. Entries whose trimmed OldValue equals their trimmed NewValue add
                    // nothing, so a DETAILS table can end up with no rows and no insert.
                    if (strGroupId.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow dr in rows)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                DataRow drNewRow = dtAfter.NewRow();
                                drNewRow[strColumnName] = dr["NewValue"].ToString();
                                drNewRow["GroupId"] = dr["GroupId"].ToString();
                                drNewRow["CustomerId"] = strCustomerId;
                                dtAfter.Rows.Add(drNewRow);
                                // GroupId picks the PCustomer columns. For GroupId Area and
                                // NewValue A12, AreaId gets A12, while Area and AreaAlias get the
                                // Name and Alias of subgroupmaster row A12.
                                strSelectedSubgroupValue = dr["GroupId"].ToString();
                                if (drNewPCustomerRow.Table.Columns.Contains(strSelectedSubgroupValue + "Id"))
                                {
                                    drNewPCustomerRow[strSelectedSubgroupValue + "Id"] = dr["NewValue"].ToString();
                                    if (dr["NewValue"].ToString() != "")
                                    {
                                        // Rows[0] is read, so a non-empty id that has no
                                        // subgroupmaster row raises an exception, which ends in
                                        // the catch block and fails the whole call.
                                        strsql = "Select Name,Alias from subgroupmaster where id='" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "'";
                                        dsSubgroupNames = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strsql);
                                        if (drNewPCustomerRow.Table.Columns.Contains(strSelectedSubgroupValue))
                                        {
                                            drNewPCustomerRow[strSelectedSubgroupValue] = dsSubgroupNames.Tables[0].Rows[0]["Name"].ToString();
                                        }
                                        if (drNewPCustomerRow.Table.Columns.Contains(strSelectedSubgroupValue + "Alias"))
                                        {
                                            drNewPCustomerRow[strSelectedSubgroupValue + "Alias"] = dsSubgroupNames.Tables[0].Rows[0]["Alias"].ToString();
                                        }

                                        if (drNewPCustomerRow.Table.Columns.Contains(strSelectedSubgroupValue.ToUpper() + "ALIASSEQUENCE"))
                                        {
                                            // Gives the display order padded to two digits inside
                                            // braces, followed by the alias. Display order 3 with
                                            // alias NTH gives {03}NTH, and order 12 gives {12}NTH.
                                            strsql = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) " +
                                                " end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                                                " AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlLiteral(strSelectedSubgroupValue) + "'";
                                            strSelectedSubgroupAliasSeqnValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                            drNewPCustomerRow[strSelectedSubgroupValue.ToUpper() + "ALIASSEQUENCE"] = strSelectedSubgroupAliasSeqnValue;

                                        }
                                        if (drNewPCustomerRow.Table.Columns.Contains(strSelectedSubgroupValue.ToUpper() + "SEQUENCE"))
                                        {
                                            // Same padded display-order prefix as the alias
                                            // sequence, but followed by the subgroup Name.
                                            strsql = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) " +
                                                " end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                                                " AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlLiteral(strSelectedSubgroupValue) + "'";
                                            strSelectedSubgroupSeqnValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                            drNewPCustomerRow[strSelectedSubgroupValue.ToUpper() + "SEQUENCE"] = strSelectedSubgroupSeqnValue;

                                        }
                                        // For the licence type group, ONOFF becomes OFF when the
                                        // OFFLICENCE settings Name contains the chosen id as a
                                        // LIKE substring, and ON when the lookup returns blank.
                                        if (strSelectedSubgroupValue.ToUpper() == "LICENCETYPE" && drNewPCustomerRow.Table.Columns.Contains("ONOFF"))
                                        {
                                            strsql = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "%')";
                                            strGetLicenceType = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                            if (strGetLicenceType.Trim() == "")
                                            {
                                                drNewPCustomerRow["ONOFF"] = "ON";
                                            }
                                            else
                                            {
                                                drNewPCustomerRow["ONOFF"] = "OFF";
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Tables other than DETAILS get exactly one row, built from all of their
                        // entries.
                        DataRow drNewRow = dtAfter.NewRow();
                        #region Change For Multi Area in CustomerMaster
                        // Area and branch come from the first AREA and BRANCH entries anywhere in
                        // the input, not only from USERMASTER's own entries. If no such entry
                        // exists, the column stays unset.
                        if (strGroupId.ToUpper() == "USERMASTER")
                        {
                            DataRow[] dRowns = dtCustomerMasterInfo.Select("GroupId = 'AREA'");
                            if (dRowns.Length >= 1)
                            {
                                drNewRow["AreaId"] = dRowns[0]["NewValue"].ToString();
                            }
                            DataRow[] dRownsB = dtCustomerMasterInfo.Select("GroupId = 'BRANCH'");
                            if (dRownsB.Length >= 1)
                            {
                                drNewRow["BranchId"] = dRownsB[0]["NewValue"].ToString();
                                strFieldId = dRownsB[0]["NewValue"].ToString();
                                // The MDM lookup runs only when a branch id is present. Its result
                                // is only stored here and is used after all table inserts.
                                strsql = "select MDMID from BranchDefaultMDMID where branchid='" + EscapeSqlLiteral(strFieldId) + "'";
                                if (!String.IsNullOrEmpty(strFieldId)) {
                                    strVendorParent = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strsql);
                                }
                            }
                            // The same fixed Type value goes into the user row and, when PCustomer
                            // has the column, into the flattened row.
                            drNewRow["Type"] = '4';
                            if (drNewPCustomerRow.Table.Columns.Contains("Type"))
                            {
                                drNewPCustomerRow["Type"] = '4';
                            }
                        }
                        #endregion
                        foreach (DataRow dr in rows)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            // The user id column always takes strCustomerUserId, whatever the
                            // entry's NewValue, and PCustomer UserId mirrors it.
                            if (strGroupId.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "ID")
                            {
                                drNewRow[strColumnName] = strCustomerUserId;
                                if (drNewPCustomerRow.Table.Columns.Contains("UserId"))
                                {
                                    drNewPCustomerRow["UserId"] = strCustomerUserId;
                                }
                            }
                            else if (strGroupId.ToUpper() == "CUSTOMERMASTER" && strColumnName.ToUpper() == "ID" || strColumnName.ToUpper() == "CUSTOMERID")
                            {
                                // Reached for CUSTOMERMASTER's Id or, because && binds before ||,
                                // for a CustomerId column in any table. Either one receives
                                // strCustomerId instead of the entry's NewValue.
                                drNewRow[strColumnName] = strCustomerId;
                                if (drNewPCustomerRow.Table.Columns.Contains("CustomerId"))
                                {
                                    drNewPCustomerRow["CustomerId"] = strCustomerId;
                                }
                            }
                            else if (strGroupId.ToUpper() == "CUSTOMERMASTER" && strColumnName.ToUpper() == "GROUPFIRMID")
                            {
                                // GroupFirmId itself is not copied into the customer row.
                                // PCustomer FIRMNAME takes the first entry named Name in the whole
                                // input, and it is written without a Contains guard, so PCustomer
                                // must have FIRMNAME.
                                DataRow[] drrr = dtCustomerMasterInfo.Select("ColumnName = 'Name'");
                                if (drrr.Length >= 1)
                                {
                                    drNewPCustomerRow["FIRMNAME"] = drrr[0]["NewValue"].ToString();
                                }
                            }
                            else if (strGroupId.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "NAME")
                            {
                                // The user's Name is written even when unchanged, and it also
                                // becomes PCustomer Party, which PARTYHISTORY is built from later.
                                strFieldValue = dr["NewValue"].ToString();
                                drNewRow[strColumnName] = strFieldValue;
                                if (drNewPCustomerRow.Table.Columns.Contains("Party"))
                                {
                                    drNewPCustomerRow["Party"] = strFieldValue;
                                }
                            }
                            else
                            {
                                // Every other column is written only when its trimmed value
                                // changed. It is mirrored to a same-named PCustomer column when
                                // one exists.
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {

                                    drNewRow[strColumnName] = dr["NewValue"].ToString();
                                    if (drNewPCustomerRow.Table.Columns.Contains(strColumnName))
                                    {
                                        drNewPCustomerRow[strColumnName] = dr["NewValue"].ToString();
                                    }
                                }
                            }
                        }

                        // The row is added even if only forced columns such as ids or Type were
                        // set.
                        dtAfter.Rows.Add(drNewRow);




                    }
                }
                dsDistributorSetupInfo.Tables.Add(dtAfter);

            }
            // Attaching the row here makes Rows[0] available to the PARTYHISTORY and fill loop
            // below.
            dtPCustomerData.Rows.Add(drNewPCustomerRow);
            // Every statement below joins the caller's transaction, so a rollback there undoes the
            // table inserts, audit rows, MDM row and PCustomer row together.
            cmdOdbc.Connection = dmlTran.Connection;
            cmdOdbc.Transaction = dmlTran;
            #region NewPartyMasterUpdate
            // For each built row, this pass collects a column list, a matching list of "?" or
            // inline literals, the parameter values and the audit text, then inserts that row.
            for (int i = 0; i < dsDistributorSetupInfo.Tables.Count; i++)
            {
                for (int j = 0; j < dsDistributorSetupInfo.Tables[i].Rows.Count; j++)
                {
                    strColumnName = string.Empty;
                    strControlName = string.Empty;
                    strUserDetails = string.Empty;
                    strsql = string.Empty;
                    // Only the per-row parameters are cleared. lstPCustomerValues keeps growing
                    // across all rows and tables for the single PCustomer insert at the end.
                    lstControlValues.Clear();
                    for (int k = 0; k < dsDistributorSetupInfo.Tables[i].Columns.Count; k++)
                    {

                        if (dsDistributorSetupInfo.Tables[i].TableName.ToUpper() == "USERMASTER" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID"
                            || dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID")
                        {
                            // Reached for USERMASTER's Id or, by operator precedence, for a UserId
                            // column in any table; the value is always strCustomerUserId. The
                            // PCustomer column is added only once, by the first table that
                            // supplies it, and only if it is not Id.
                            strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                            strControlName = strControlName + "?,";
                            lstControlValues.Add(strCustomerUserId);
                            if (dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" &&
                                dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName)
                                && !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                            {
                                strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                strReportingUserId = strReportingUserId + "?,";
                                lstPCustomerValues.Add(strCustomerUserId);
                            }
                        }
                        else if (dsDistributorSetupInfo.Tables[i].TableName.ToUpper() == "CUSTOMERMASTER" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID"
                            || dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CUSTOMERID")
                        {
                            // Reached for CUSTOMERMASTER's Id or, by precedence, any CustomerId
                            // column; the value is always strCustomerId, mirrored once into
                            // PCustomer.
                            strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                            strControlName = strControlName + "?,";
                            lstControlValues.Add(strCustomerId);
                            if (dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" &&
                                dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName)
                                && !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                            {
                                strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                strReportingUserId = strReportingUserId + "?,";
                                lstPCustomerValues.Add(strCustomerId);
                            }
                        }
                        else
                            if (dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // The edit date is an inline getdate() with no parameter value, so
                                // the "?" count still matches lstControlValues.
                                strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                strControlName = strControlName + "getdate(),";
                                if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                    !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                {
                                    strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                    strReportingUserId = strReportingUserId + "getdate()" + ",";
                                }

                            }
                            else
                                if (Request.QueryString["Id"] != "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                    strControlName = strControlName + "?,";
                                    // The table stores session and user together, for example
                                    // abc|U7 for session abc and user U7, while PCustomer receives
                                    // only U7.
                                    lstControlValues.Add(Session.SessionID + "|" + Session["UserId"]);
                                    if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                        !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                    {
                                        strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                        strReportingUserId = strReportingUserId + "?,";
                                        lstPCustomerValues.Add(Convert.ToString(Session["UserId"]));
                                    }

                                }
                                else
                                    if (Request.QueryString["Id"] == "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                                    {
                                        strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                        strControlName = strControlName + "?,";
                                        lstControlValues.Add(Session.SessionID + "|" + Session["UserId"]);
                                        if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                            !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                        {
                                            strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                            strReportingUserId = strReportingUserId + "?,";
                                            lstPCustomerValues.Add(Convert.ToString(Session["UserId"]));
                                        }

                                    }
                                    else
                                        if (Request.QueryString["Id"] == "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                                        {
                                            strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                            strControlName = strControlName + "getdate(),";
                                            if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                                !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                            {
                                                strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                strReportingUserId = strReportingUserId + "getdate()" + ",";
                                            }
                                        }
                                        else
                                            if (Request.QueryString["Id"] != "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                                            {
                                                strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                strControlName = strControlName + "?,";
                                                lstControlValues.Add(Session.SessionID + "|" + Session["UserId"]);
                                                if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                                    !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                                {
                                                    strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                    strReportingUserId = strReportingUserId + "?,";
                                                    lstPCustomerValues.Add(Convert.ToString(Session["UserId"]));
                                                }

                                            }
                                            else
                                                if (Request.QueryString["Id"] != "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                                                {
                                                    strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                    strControlName = strControlName + "getdate(),";
                                                    if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                                        !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                                    {
                                                        strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                        strReportingUserId = strReportingUserId + "getdate()" + ",";
                                                    }
                                                }
                                                else
                                                    if (Request.QueryString["Id"] != "" && dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                                                    {
                                                        strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                        strControlName = strControlName + "'1',";
                                                        if (dtPCustomerData.Columns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName) &&
                                        !strPCustomerColumns.Contains(dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName))
                                                        {
                                                            strPCustomerColumns = strPCustomerColumns + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                            strReportingUserId = strReportingUserId + "'1'" + ",";
                                                        }
                                                    }
                                                    else
                                                        if (dsDistributorSetupInfo.Tables[i].Rows[j][k].ToString() != "")
                                                        {

                                                            strFieldValue = dsDistributorSetupInfo.Tables[i].Rows[j][k].ToString();
                                                            strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                            strControlName = strControlName + "?,";
                                                            lstControlValues.Add(strFieldValue);
                                                            strUserDetails = strUserDetails + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + " : " + strFieldValue + ",";
                                                        }
                                                        else
                                                        {

                                                            //column with empty value can be passed to backend procedure.
                                                            //Different cases :
                                                            //Part-1 : failing silently(No message passed) while importing particular columns(whose data is not being passed by frontend.).
                                                            //reason : Frontend doesnt consider these colmns as were empty in excel.
                                                            //hence we have to save these columns as blank in the db.
                                                            strsql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                                            // The setting lists the columns that may be inserted
                                                            // blank. Wrapping it in commas makes the match exact
                                                            // on whole names: Phone,Fax becomes ,PHONE,FAX, so
                                                            // column Fax matches ,FAX, but a column named Fa
                                                            // does not. The lookup runs again for every empty
                                                            // cell.
                                                            string strMasterSpecifiedColumns = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                                            strMasterSpecifiedColumns = strMasterSpecifiedColumns.ToUpper();
                                                            if (!strMasterSpecifiedColumns.StartsWith(","))
                                                            {
                                                                strMasterSpecifiedColumns = "," + strMasterSpecifiedColumns;
                                                            }
                                                            if (!strMasterSpecifiedColumns.EndsWith(","))
                                                            {
                                                                strMasterSpecifiedColumns = strMasterSpecifiedColumns + ",";
                                                            }
                                                            if (strMasterSpecifiedColumns.Contains("," + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                                            {
                                                                strFieldValue = dsDistributorSetupInfo.Tables[i].Rows[j][k].ToString();
                                                                strColumnName = strColumnName + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + ",";
                                                                strControlName = strControlName + "?,";
                                                                lstControlValues.Add(strFieldValue);
                                                                strUserDetails = strUserDetails + dsDistributorSetupInfo.Tables[i].Columns[k].ColumnName + " : " + strFieldValue + ",";
                                                            }
                                                        }
                    }
                    // Drops the trailing comma, for example Name,Alias, becomes Name,Alias. The
                    // next two trims do the same for the markers and the audit text.
                    if (strColumnName.Length > 0)
                    {
                        strColumnName = strColumnName.Substring(0, strColumnName.Length - 1);
                    }
                    if (strControlName.Length > 0)
                    {
                        strControlName = strControlName.Substring(0, strControlName.Length - 1);
                    }
                    if (strUserDetails.Length > 0)
                    {
                        strUserDetails = strUserDetails.Substring(0, (strUserDetails.Length - 1));
                    }
                    strsql = string.Empty;
                    // A reporting-area row without AreaId, or an organization-tree row without
                    // ParentId, is skipped by blanking its column list. The test reads Rows[0], so
                    // those tables must have those columns.
                    if (dsDistributorSetupInfo.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA"
                        && dsDistributorSetupInfo.Tables[i].Rows[0]["AreaId"].ToString() == "")
                    {
                        strColumnName = "";
                    }
                    if (dsDistributorSetupInfo.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE"
                        && dsDistributorSetupInfo.Tables[i].Rows[0]["ParentId"].ToString() == "")
                    {
                        strColumnName = "";
                    }
                    if (strColumnName != "")
                    {
                        // Table and column names are concatenated from the schema-shaped table.
                        // Only the "?" markers are bound, and getdate() or '1' stay inline, so the
                        // markers and values must stay in step.
                        strsql = "Insert into " + dsDistributorSetupInfo.Tables[i].TableName + " (" + strColumnName + ") Values(" + strControlName + ") ";
                    }

                    if (strsql != "")
                    {
                        cmdOdbc.CommandText = strsql;
                        // A timeout of 0 lets the insert run without a time limit.
                        cmdOdbc.CommandTimeout = 0;
                        SetParameters(cmdOdbc, lstControlValues);
                        cmdOdbc.ExecuteNonQuery();

                        // An audit row is written only when ordinary value columns were inserted;
                        // forced ids, user stamps and dates never appear in the text. Style 120
                        // stores the time as yyyy-mm-dd hh:mi:ss.
                        if (strUserDetails != "")
                        {
                            strUserDetails = "Insert " + dsDistributorSetupInfo.Tables[i].TableName + " through DistributorDetails page with values," + strUserDetails;
                            strsql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            cmdOdbc.CommandText = strsql;
                            SetParameters(cmdOdbc, new List<string> { Session.SessionID, Convert.ToString(Session["UserId"]), strUserDetails });
                            cmdOdbc.ExecuteNonQuery();
                        }
                        strsql = string.Empty;
                    }
                }
            }
            #endregion
            #region PCustomerUpdate
            strsql = string.Empty;
            // The integration row is inserted only when the branch lookup returned an MDM id.
            if (!String.IsNullOrEmpty(strVendorParent))
            {
                strsql = "insert into SelsalixCustomerMDMIntegration(CustomerId,MDMId,MDMLastEditDate) values(?,?,getdate())";
                cmdOdbc.CommandText = strsql;
                SetParameters(cmdOdbc, new List<string> { strCustomerId, strVendorParent });
                cmdOdbc.ExecuteNonQuery();
            }


            // Adds the PCustomer columns that were not already taken from table columns. Any
            // column whose name plus comma is already in the list is skipped.
            for (int l = 0; l < dtPCustomerData.Columns.Count; l++)
            {
                if (!strPCustomerColumns.Contains(dtPCustomerData.Columns[l].ColumnName + ","))
                {
                    // PartyHistory is composed from Party, Area, LicenceType and LicenceNo, so
                    // PCustomer needs all four. A party longer than 25 characters keeps its first
                    // 12 and last 10 characters around "...". For ABCDEFGHIJKLMNOPQRSTUVWXYZ1234
                    // (30 characters) this gives ABCDEFGHIJKL...UVWXYZ1234, followed by
                    // _Area_LicenceType_LicenceNo.
                    if (dtPCustomerData.Columns[l].ColumnName.ToUpper() == "PARTYHISTORY")
                    {
                        strPCustomerColumns = strPCustomerColumns + dtPCustomerData.Columns[l].ColumnName + ",";
                        int userColumnLength = 25;
                        string strAppendAliasValue = string.Empty;
                        string strPartyName = dtPCustomerData.Rows[0]["Party"].ToString();
                        if (strPartyName.Length > userColumnLength)
                        {
                            strAppendAliasValue = strPartyName.Trim().Substring(0, userColumnLength - 13) + "..."+strPartyName.Trim().Substring(strPartyName.Trim().Length - 10, 10)+"_"
                                + dtPCustomerData.Rows[0]["Area"].ToString() + "_" + dtPCustomerData.Rows[0]["LicenceType"].ToString() + "_" + dtPCustomerData.Rows[0]["LicenceNo"].ToString();
                        }
                        else
                        {
                            strAppendAliasValue = strPartyName.Trim() + "_" + dtPCustomerData.Rows[0]["Area"].ToString() + "_" + dtPCustomerData.Rows[0]["LicenceType"].ToString() + "_" + dtPCustomerData.Rows[0]["LicenceNo"].ToString();
                        }
                        strReportingUserId = strReportingUserId + "?,";
                        lstPCustomerValues.Add(strAppendAliasValue);
                    }
                    // A non-empty accumulated value is always inserted. An empty one is inserted
                    // only when the MasterColumnWithBlankValue setting names the column.
                    if (dtPCustomerData.Rows[0][l].ToString() != "")
                    {
                        strPCustomerColumns = strPCustomerColumns + dtPCustomerData.Columns[l].ColumnName + ",";
                        strReportingUserId = strReportingUserId + "?,";
                        lstPCustomerValues.Add(dtPCustomerData.Rows[0][l].ToString());
                    }
                    else
                    {

                        //column with empty value can be passed to backend procedure.
                        //Different cases :
                        //Part-1 : failing silently(No message passed) while importing particular columns(whose data is not being passed by frontend.).
                        //reason : Frontend doesnt consider these colmns as were empty in excel.
                        //hence we have to save these columns as blank in the db.
                        strsql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        string strMasterSpecifiedColumns = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                        strMasterSpecifiedColumns = strMasterSpecifiedColumns.ToUpper();
                        if (!strMasterSpecifiedColumns.StartsWith(","))
                        {
                            strMasterSpecifiedColumns = "," + strMasterSpecifiedColumns;
                        }
                        if (!strMasterSpecifiedColumns.EndsWith(","))
                        {
                            strMasterSpecifiedColumns = strMasterSpecifiedColumns + ",";
                        }
                        if (strMasterSpecifiedColumns.Contains("," + dtPCustomerData.Columns[l].ColumnName.ToUpper() + ","))
                        {
                            strPCustomerColumns = strPCustomerColumns + dtPCustomerData.Columns[l].ColumnName + ",";
                            strReportingUserId = strReportingUserId + "?,";
                            lstPCustomerValues.Add(dtPCustomerData.Rows[0][l].ToString());
                        }
                    }
                }
            }
            // Removes the trailing commas so the column list and value list form a valid INSERT.
            if (strPCustomerColumns.Length > 0)
            {
                strPCustomerColumns = strPCustomerColumns.Substring(0, strPCustomerColumns.Length - 1);
            }
            if (strReportingUserId.Length > 0)
            {
                strReportingUserId = strReportingUserId.Substring(0, strReportingUserId.Length - 1);
            }
            // The PCustomer insert runs only if at least one column was collected. It binds every
            // value gathered since the first table, in the order its "?" markers were appended.
            if (strPCustomerColumns != "")
            {
                strsql = "Insert into PCustomer (" + strPCustomerColumns + ") Values(" + strReportingUserId + ") ";
            }
            if (strsql != "")
            {
                cmdOdbc.CommandText = strsql;
                cmdOdbc.CommandTimeout = 0;
                SetParameters(cmdOdbc, lstPCustomerValues);
                cmdOdbc.ExecuteNonQuery();
            }
            #endregion


        }
        catch (Exception ex)
        {
            // Logs the exception and the last SQL text built, which shows which statement or
            // lookup was in progress. It then rethrows with one fixed message for any failure,
            // keeping the cause as InnerException.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", strsql);
            blResult = false;
            throw new Exception("Error while creating Unknown Party for Distributor.", ex);
        }
        return blResult;
    }

    /// <summary>
    /// Returns entries in the same six columns UpdateCustomerMaster reads, for one default product.
    /// dtDistributorData must contain an Alias entry and an IsActive entry, and an ERPCode entry
    /// unless blank codes are allowed, because each lookup reads drr[0].
    /// </summary>
    private DataTable CreateDefaultProductData(DataTable dtDistributorData)
    {
        DataTable dtProductData = new DataTable();
        string strNewFieldValue = string.Empty;
        string strsql = string.Empty;
        string strColumnName = string.Empty;
        try
        {
            dtProductData.Columns.Add("TableName");
            dtProductData.Columns.Add("ColumnName");
            dtProductData.Columns.Add("GroupId");
            dtProductData.Columns.Add("ControlName");
            dtProductData.Columns.Add("OldValue");
            dtProductData.Columns.Add("NewValue");

            // The seeded NewValue is kept only for ExportCode ("") and StockNorm ("0"), the two
            // columns that reach the loop's final else. Every other row is overwritten.
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "Name", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "Volume", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "BottlePerCase", "", "", "", "1" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "Alias", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "ExportCode", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "SchemeBPC", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "ReportingQuantity", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "ErpCode", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "RateApplicability", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "IsActive", "", "", "", "1" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "TSMRelevance", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "IsDashboard", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "StockNorm", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "MRP", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "PTS", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "PTR", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "Rate", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "WeightInGrams", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "ReorderLevel", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "ReportingUOMID", "", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "NetRate", "", "", "", "0" });
            dtProductData.Rows.Add(new object[] { "ITEMMASTER", "CompanyId", "", "", "", "" });
            // Each detail row carries a group, and the loop fills it with that group's subgroup
            // marked isdefault = '1'.
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "BRAND", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "Flavour", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSize", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemType", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemClass", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemGroup", "", "", "" });
            dtProductData.Rows.Add(new object[] { "ITEMDETAILS", "SubGroupId", "ItemSubGroup", "", "", "" });

            for (int i = 0; i < dtProductData.Rows.Count; i++)
            {
                strNewFieldValue = string.Empty;
                strColumnName = dtProductData.Rows[i]["ColumnName"].ToString().ToUpper();
                // The GroupId test comes first, so all ITEMDETAILS rows take this path even though
                // they share the ColumnName SubGroupId.
                if (dtProductData.Rows[i]["GroupId"].ToString().ToUpper() != "")
                {
                    strsql = "select Id from subgroupmaster where groupid='" + EscapeSqlLiteral(dtProductData.Rows[i]["GroupId"].ToString()) + "' and isdefault ='1'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }
                else if (strColumnName == "NAME")
                {
                    // The product name is prefixed from the distributor alias, so alias D001 gives
                    // NEWPRODUCT_D001.
                    DataRow[] drr = dtDistributorData.Select("ColumnName = 'Alias'");
                    strNewFieldValue = drr[0]["NewValue"].ToString();
                    strNewFieldValue = "NEWPRODUCT_" + strNewFieldValue;
                }
                else if (strColumnName == "ERPCODE")
                {
                    // A blank BlankERPCode setting means false, which copies the distributor's
                    // ERPCode. True or False in any case is parsed, and any other text makes
                    // Convert.ToBoolean throw into the catch.
                    bool IsERPCode = false;
                    strsql = "select Name from settings where Id = 'BlankERPCode'";
                    string strAllowBlankERPCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                    if (strAllowBlankERPCode.Trim() != "")
                    {
                        IsERPCode = Convert.ToBoolean(strAllowBlankERPCode.Trim());
                    }
                    if (IsERPCode)
                    {
                        strNewFieldValue = "";
                    }
                    else
                    {
                        DataRow[] drr = dtDistributorData.Select("ColumnName = 'ERPCode'");
                        strNewFieldValue = drr[0]["NewValue"].ToString();
                    }
                }
                else if (strColumnName == "VOLUME")
                {
                    // Volume, bottles per case, scheme BPC, rate applicability and reporting
                    // quantity each come from their own settings row.
                    strsql = "select Name from settings where Id = 'UNKVOLUME'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }
                else if (strColumnName == "BOTTLEPERCASE")
                {
                    strsql = "select Name from settings where Id = 'UNKBPC'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }
                else if (strColumnName == "SCHEMEBPC")
                {
                    strsql = "select Name from settings where Id = 'UNKSCHEMEBPC'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }

                else if (strColumnName == "RATEAPPLICABILITY")
                {
                    strsql = "select Name from settings where Id = 'UNKRATEAPPLICABLE'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }
                else if (strColumnName == "REPORTINGQUANTITY")
                {
                    strsql = "select Name from settings where Id = 'UNKREPORTINGQTY'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }

                else if (strColumnName == "REPORTINGUOMID")
                {
                    // The reporting unit comes from the UOMMaster row flagged convtobase = '1'.
                    strsql = "select ID,UOMDescription from UOMMaster where convtobase ='1'";
                    strNewFieldValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                }
                else if ((strColumnName == "REORDERLEVEL" || strColumnName == "COMPANYID"))
                {
                    // Reorder level and company both get the fixed value "1".
                    strNewFieldValue = "1";
                }
                else if ((strColumnName == "MRP" || strColumnName == "PTS"
                    || strColumnName == "PTR" || strColumnName == "RATE" || strColumnName == "WEIGHTINGRAMS" || strColumnName == "NETRATE"))
                {
                    // Prices, rates and weight start at zero.
                    strNewFieldValue = "0";
                }
                else if (strColumnName == "TSMRELEVANCE" || strColumnName == "ISDASHBOARD")
                {
                    strNewFieldValue = "0";
                }
                else if (strColumnName == "ALIAS")
                {
                    DataRow[] drr = dtDistributorData.Select("ColumnName = 'Alias'");
                    strNewFieldValue = drr[0]["NewValue"].ToString();
                }
                else if (strColumnName == "ISACTIVE")
                {
                    DataRow[] drr = dtDistributorData.Select("ColumnName = 'IsActive'");
                    strNewFieldValue = drr[0]["NewValue"].ToString();
                }
                else
                {
                    // Columns with no rule of their own keep the seeded value.
                    strNewFieldValue = dtProductData.Rows[i]["NewValue"].ToString();
                }
                // Writes the computed value back into the same row, replacing the seed.
                dtProductData.Rows[i]["NewValue"] = strNewFieldValue;
            }
        }
        catch (Exception ex)
        {
            // Logs under the importing-page label, then rethrows with the same message that
            // UpdateCustomerMaster uses.
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDefaultData() ", ex.ToString());
            throw new Exception("Error while creating Unknown Party for Distributor.", ex);
        }
        return dtProductData;
    }
}
