/*
 * Saves a supplier's staged field changes in two phases. First, for each table named in the staged
 * rows, it builds in-memory rows shaped by that table's live schema, and fills one flat PSupplier
 * record as it goes. Then it issues string-built INSERTs for those rows through the caller's
 * transaction, and finishes with one PSupplier insert. The flat record drSupplier and the
 * strPColName and strPColValue lists are shared across all tables, so table order decides which
 * source supplies a PSupplier column first. Audit entries are written on separate connections as
 * each insert succeeds, and EscapeSqlValue doubles quotes in every quoted value spliced into SQL,
 * while table and column names go in as they are.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CLLib;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Builds one INSERT per staged row into each table named in dtSupplierMasterInfo, then one
        /// INSERT into PSupplier gathered from every table. Only the table and PSupplier inserts
        /// use dmlTran; lookups and the audit log run on their own connections, outside it. Any
        /// failure is logged and rethrown, so the method never returns false.
        /// </summary>
        private bool UpdateSupplierMaster(System.Data.DataTable dtSupplierMasterInfo, string strSupplierUserId, string strSupplierId, System.Data.Odbc.OdbcTransaction dmlTran)
        {
            bool blnSaved = true;
            string strChangedValue = string.Empty;
            string strTableName = "";
            // strQuery is not declared in this method, so it is page-level state shared with other
            // members. It is cleared here, and whatever it holds last is what the catch block logs
            // as the failing statement.
            strQuery = "";
            // dsTablesColumns collects one DataTable per distinct staged table name. The order in
            // which they are added is the order in which their inserts run later.
            DataSet dsTablesColumns = new DataSet();
            // Replaced by a fresh table for each name in the loop below, so rows staged for one
            // table never carry over into the next.
            DataTable dtTable = new DataTable();
            string strColumnName = string.Empty;
            string strColumnValue = string.Empty;
            string strColumns = string.Empty;
            string strValues = string.Empty;
            string strPColName = string.Empty;
            string strPColValue = string.Empty;
            string strLogValue = string.Empty;
            string strLogValue1 = string.Empty;
            string strLogValue2 = string.Empty;
            DataSet dsTemp = new DataSet();
            string strSubGroupDisplayOrder = string.Empty;
            string strGroupName = string.Empty;
            string strValue = string.Empty;
            // Holds the MasterColumnWithBlankValue setting text. Before each use it is upper-cased
            // and wrapped in commas so it can be searched for whole column names.
            string strMasterColumnWithBlankValue = string.Empty;
            string strDefaultDistMDMId = string.Empty;

            // One command object serves every table insert and the PSupplier insert, and only its
            // CommandText changes. It has no connection until it is bound to dmlTran after the
            // staging phase, and a timeout of 0 means it waits without limit.
            System.Data.Odbc.OdbcCommand dmlCmd = new System.Data.Odbc.OdbcCommand();
            dmlCmd.CommandTimeout = 0;

            try
            {
                // PSupplier's column list is read from INFORMATION_SCHEMA, so drSupplier accepts
                // only columns the live table has. Each Contains check below keeps a write from
                // throwing when a column is missing.
                strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PSupplier'";
                // The schema read runs on the configured connection string rather than on dmlTran.
                // Only the COLUMN_NAME field of each returned row is used.
                DataSet dsTemp1 = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                DataTable dtSupplier = new DataTable();
                dtSupplier.TableName = "PSupplier";
                // Each column is added without a type, so it is a string column. Any PSupplier
                // column never assigned stays DBNull, whose ToString is empty, and the final loop
                // relies on that.
                for (int jack = 0; jack < dsTemp1.Tables[0].Rows.Count; jack++)
                {
                    dtSupplier.Columns.Add(dsTemp1.Tables[0].Rows[jack]["COLUMN_NAME"].ToString());
                }
                // drSupplier is the single flat record filled while the tables are processed. It
                // is attached to dtSupplier only after every table has been staged.
                DataRow drSupplier = dtSupplier.NewRow();

                // ToTable(true, ...) yields distinct table names, so each table is processed once
                // however many of its columns changed.
                DataTable dtTableName = dtSupplierMasterInfo.DefaultView.ToTable(true, "TableName");
                for (int intRowNumber = 0; intRowNumber < dtTableName.Rows.Count; intRowNumber++)
                {
                    // The name is upper-cased here, so later table-name comparisons must use upper
                    // case.
                    strTableName = dtTableName.Rows[intRowNumber][0].ToString().ToUpper();
                    // DataTable.Select compares strings case-insensitively by default, so the
                    // upper-cased name still matches rows staged in mixed case. Quotes are doubled
                    // because the filter expression uses the same quoting rule as SQL.
                    DataRow[] arrDR = dtSupplierMasterInfo.Select("TableName = '" + EscapeSqlValue(strTableName) + "'");
                    // Columns come from the live schema. A ColumnName or GroupId in
                    // dtSupplierMasterInfo that the table lacks makes the indexer throw and aborts
                    // the whole save.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + EscapeSqlValue(strTableName) + "'";
                    DataSet dsTableColumns = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    // The new table takes the upper-cased name, and that name is what the insert
                    // loop later compares against and writes into the INSERT text.
                    dtTable = new DataTable();
                    dtTable.TableName = strTableName;
                    for (int intColumnNumber = 0; intColumnNumber < dsTableColumns.Tables[0].Rows.Count; intColumnNumber++)
                    {
                        // As with PSupplier, every column is an untyped string column, so unset
                        // cells read back as empty text in the insert loop.
                        dtTable.Columns.Add(dsTableColumns.Tables[0].Rows[intColumnNumber]["COLUMN_NAME"].ToString());
                    }
                    if (arrDR.Length >= 1)
                    {
                        // Tables whose name contains DETAILS get one row per changed value, each
                        // carrying its GroupId and SupplierId. Every other table gets a single row
                        // with all of its values.
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow dtRowColumn in arrDR)
                            {
                                strColumnName = dtRowColumn["ColumnName"].ToString();
                                // Values equal after trimming count as unchanged and add no row,
                                // so an unchanged detail is never rewritten.
                                if (dtRowColumn["OldValue"].ToString().Trim() != dtRowColumn["NewValue"].ToString().Trim())
                                {
                                    // Each changed value becomes its own row holding only that
                                    // column plus the keys, so one details table can produce
                                    // several inserts in a single save.
                                    DataRow drNew = dtTable.NewRow();
                                    drNew[strColumnName] = dtRowColumn["NewValue"].ToString();
                                    drNew["GroupId"] = dtRowColumn["GroupId"].ToString();
                                    // The staged SupplierId is set here, but the insert loop
                                    // writes the passed strSupplierId into any SupplierId column
                                    // anyway.
                                    drNew["SupplierId"] = strSupplierId;
                                    dtTable.Rows.Add(drNew);
                                    // strGroupName keeps the GroupId as staged. Columns.Contains
                                    // ignores case, so GroupId plus Id or Alias matches regardless
                                    // of case, and the sequence columns are built from the
                                    // upper-cased name.
                                    strGroupName = dtRowColumn["GroupId"].ToString();
                                    // A PSupplier column named GroupId plus "Id" marks a group
                                    // that is copied into the flat record. Groups without such a
                                    // column are saved only to the details table.
                                    if (drSupplier.Table.Columns.Contains(strGroupName + "Id"))
                                    {
                                        // The Id column is written even when the new value is
                                        // blank, which clears it in the flat record. The name,
                                        // alias, sequence and licence lookups below run only for a
                                        // non-blank Id.
                                        drSupplier[strGroupName + "Id"] = dtRowColumn["NewValue"].ToString();
                                        if (dtRowColumn["NewValue"].ToString() != "")
                                        {
                                            strQuery = "Select Name,Alias from subgroupmaster where id='" + EscapeSqlValue(dtRowColumn["NewValue"].ToString()) + "'";
                                            // dsTemp is reused for every group in the loop, and
                                            // only the latest lookup result is read for the Name
                                            // and Alias copies below.
                                            dsTemp = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                                            if (drSupplier.Table.Columns.Contains(strGroupName))
                                            {
                                                // Rows[0] assumes the subgroup Id exists in
                                                // subgroupmaster. An unknown Id throws and aborts
                                                // the save.
                                                drSupplier[strGroupName] = dsTemp.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (drSupplier.Table.Columns.Contains(strGroupName + "Alias"))
                                            {
                                                drSupplier[strGroupName + "Alias"] = dsTemp.Tables[0].Rows[0]["Alias"].ToString();
                                            }
                                            if (drSupplier.Table.Columns.Contains(strGroupName.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // Builds "{NN}" plus the alias, with single-digit
                                                // display orders zero-padded so the text sorts in
                                                // display order. For example, order 7 with alias X
                                                // gives "{07}X", and order 12 gives "{12}X".
                                                strQuery = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlValue(dtRowColumn["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlValue(strGroupName) + "'";
                                                strSubGroupDisplayOrder = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                drSupplier[strGroupName.ToUpper() + "ALIASSEQUENCE"] = strSubGroupDisplayOrder;
                                            }
                                            if (drSupplier.Table.Columns.Contains(strGroupName.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same join as the alias sequence, but the subgroup
                                                // Name follows the braces. For example, display
                                                // order 7 with name Y gives "{07}Y".
                                                strQuery = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlValue(dtRowColumn["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlValue(strGroupName) + "'";
                                                strSubGroupDisplayOrder = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                drSupplier[strGroupName.ToUpper() + "SEQUENCE"] = strSubGroupDisplayOrder;
                                            }
                                            // Licence state defaults to ON. It is OFF only when
                                            // the OFFLICENCE setting's Name contains the chosen
                                            // value as a substring.
                                            if (strGroupName.ToUpper() == "LICENCETYPE" && drSupplier.Table.Columns.Contains("ONOFF"))
                                            {
                                                strQuery = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + EscapeSqlValue(dtRowColumn["NewValue"].ToString()) + "%')";
                                                // For a chosen value X the query matches any
                                                // OFFLICENCE setting whose Name contains X, so a
                                                // short value can match inside a longer setting
                                                // name.
                                                strValue = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                if (strValue.Trim() == "")
                                                {
                                                    drSupplier["ONOFF"] = "ON";
                                                }
                                                else
                                                {
                                                    drSupplier["ONOFF"] = "OFF";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // All of this table's values go into one row, so a table whose name
                            // does not contain DETAILS inserts at most one row per save.
                            DataRow drNew = dtTable.NewRow();
                            if (strTableName.ToUpper() == "USERMASTER")
                            {
                                // Area and branch are taken from their group rows, whatever table
                                // those rows belong to, and only the first match is used.
                                DataRow[] arrArea = dtSupplierMasterInfo.Select("GroupId = 'AREA'");
                                if (arrArea.Length >= 1)
                                {
                                    // AreaId and BranchId are set without any change check, so
                                    // they are written on every save in which an AREA or BRANCH
                                    // row is staged.
                                    drNew["AreaId"] = arrArea[0]["NewValue"].ToString();
                                }
                                DataRow[] arrBranch = dtSupplierMasterInfo.Select("GroupId = 'BRANCH'");
                                if (arrBranch.Length >= 1)
                                {
                                    drNew["BranchId"] = arrBranch[0]["NewValue"].ToString();
                                    String CityId = arrBranch[0]["NewValue"].ToString();
                                    strQuery = "select MDMID from BranchDefaultMDMID where branchid='" + EscapeSqlValue(CityId) + "'";
                                    // The query is built before the check but runs only when a
                                    // branch is chosen. Otherwise strDefaultDistMDMId stays empty.
                                    if (!string.IsNullOrEmpty(CityId))
                                    {
                                        strDefaultDistMDMId = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    }
                                }
                                // USERMASTER rows and the flat record both get Type 4 on every
                                // save.
                                drNew["Type"] = '4';
                                if (drSupplier.Table.Columns.Contains("Type"))
                                {
                                    drSupplier["Type"] = '4';
                                }
                            }
                            // Each staged row for this table is handled by the first matching
                            // branch below. The Id, firm and user-name branches act whether or not
                            // the value changed, while the last branch writes only changed values.
                            foreach (DataRow dtRowColumn in arrDR)
                            {
                                strColumnName = dtRowColumn["ColumnName"].ToString();
                                // Id columns take the Ids passed in, not the page's values, so the
                                // user, supplier and detail rows share one key.
                                if (strTableName.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "ID")
                                {
                                    drNew[strColumnName] = strSupplierUserId;
                                    if (drSupplier.Table.Columns.Contains("UserId"))
                                    {
                                        drSupplier["UserId"] = strSupplierUserId;
                                    }
                                }
                                else if (strTableName.ToUpper() == "SUPPLIERMASTER" && strColumnName.ToUpper() == "ID" || strColumnName.ToUpper() == "SUPPLIERID")
                                {
                                    drNew[strColumnName] = strSupplierId;
                                    if (drSupplier.Table.Columns.Contains("SupplierId"))
                                    {
                                        drSupplier["SupplierId"] = strSupplierId;
                                    }
                                }
                                else if (strTableName.ToUpper() == "SUPPLIERMASTER" && strColumnName.ToUpper() == "GROUPFIRMID")
                                {
                                    // FIRMNAME comes from the first row whose ColumnName is Name,
                                    // in any table. GROUPFIRMID itself is not written to drNew.
                                    DataRow[] arrFirmName = dtSupplierMasterInfo.Select("ColumnName = 'Name'");
                                    if (arrFirmName.Length >= 1)
                                    {
                                        // This write has no Contains check, unlike the other
                                        // drSupplier writes, so a PSupplier without a FIRMNAME
                                        // column makes it throw and aborts the save.
                                        drSupplier["FIRMNAME"] = arrFirmName[0]["NewValue"].ToString();
                                    }
                                }
                                // Added the column Party by coping the Name
                                else if (strTableName.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "NAME")
                                {
                                    // The user name is copied whether or not it changed, and it
                                    // also feeds the Party column of the flat record.
                                    strValue = dtRowColumn["NewValue"].ToString();
                                    drNew[strColumnName] = strValue;
                                    if (drSupplier.Table.Columns.Contains("Party"))
                                    {
                                        drSupplier["Party"] = strValue;
                                    }
                                }
                                else if (dtRowColumn["OldValue"].ToString().Trim() != dtRowColumn["NewValue"].ToString().Trim())
                                {
                                    drNew[strColumnName] = dtRowColumn["NewValue"].ToString();
                                    if (drSupplier.Table.Columns.Contains(strColumnName))
                                    {
                                        drSupplier[strColumnName] = dtRowColumn["NewValue"].ToString();
                                    }
                                }
                            }
                            // The row is added even when nothing in it changed. The insert loop
                            // can still write its key and audit columns for it.
                            dtTable.Rows.Add(drNew);
                        }
                    }
                    // Tables with no staged rows are still added. They have no rows, so the insert
                    // loop skips them.
                    dsTablesColumns.Tables.Add(dtTable);
                }
                // Attaching the row here lets the final PSupplier loop read it as Rows[0].
                dtSupplier.Rows.Add(drSupplier);

                // Binding to dmlTran makes the table inserts and the PSupplier insert commit or
                // roll back with the caller's transaction.
                dmlCmd.Connection = dmlTran.Connection;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.CommandTimeout = 0;
                // Tables are inserted in the order their names first appear in the staged data,
                // because ToTable keeps the view's row order.
                for (int intTableNumber = 0; intTableNumber < dsTablesColumns.Tables.Count; intTableNumber++)
                {
                    for (int intRowNumber = 0; intRowNumber < dsTablesColumns.Tables[intTableNumber].Rows.Count; intRowNumber++)
                    {
                        strColumns = string.Empty;
                        strValues = string.Empty;
                        // strColumns, strValues and the log text are reset for each row.
                        // strPColName and strPColValue build up across all tables, so the first
                        // table that supplies a PSupplier column wins.
                        strLogValue1 = "";    // remove any previous logs remaining from other tables
                        strQuery = string.Empty;
                        // Columns are walked in live-schema order, and the first matching branch
                        // decides each column. A column that matches no branch and holds no value
                        // is left out, so the database default applies to it.
                        for (int jintColumnNumber = 0; jintColumnNumber < dsTablesColumns.Tables[intTableNumber].Columns.Count; jintColumnNumber++)
                        {
                            // Key and audit columns are filled from the passed Ids, the session or
                            // getdate() whatever the staged row holds. Because of operator
                            // precedence, USERID matches in any table.
                            if (dsTablesColumns.Tables[intTableNumber].TableName.ToUpper() == "USERMASTER" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "ID" || dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "USERID")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'" + EscapeSqlValue(strSupplierUserId) + "',";
                                // strPColName.Contains is a plain substring test, so a column
                                // whose name is part of one already listed is skipped.
                                if (dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() != "ID" && drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'" + EscapeSqlValue(strSupplierUserId) + "',";
                                }
                            }
                            else if (dsTablesColumns.Tables[intTableNumber].TableName.ToUpper() == "SUPPLIERMASTER" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "ID" || dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "SUPPLIERID")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'" + EscapeSqlValue(strSupplierId) + "',";
                                if (dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() != "ID" && drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'" + EscapeSqlValue(strSupplierId) + "',";
                                }
                            }
                            else if (dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "getdate(),";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                // Table rows record SessionID|UserId, while PSupplier records only
                                // the UserId.
                                strValues = strValues + "'" + EscapeSqlValue(Session.SessionID + "|" + (string)Session["UserId"]) + "',";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'" + EscapeSqlValue((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'" + EscapeSqlValue(Session.SessionID + "|" + (string)Session["UserId"]) + "',";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'" + EscapeSqlValue((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "getdate(),";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'" + EscapeSqlValue(Session.SessionID + "|" + (string)Session["UserId"]) + "',";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'" + EscapeSqlValue((string)Session["UserId"]) + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "getdate(),";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'1',";
                                if (drSupplier.Table.Columns.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName) && (!strPColName.Contains(dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName)))
                                {
                                    strPColName = strPColName + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strPColValue = strPColValue + "'1',";
                                }
                            }
                            else if (dsTablesColumns.Tables[intTableNumber].Rows[intRowNumber][jintColumnNumber].ToString() != "")
                            {
                                strValue = dsTablesColumns.Tables[intTableNumber].Rows[intRowNumber][jintColumnNumber].ToString();
                                strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                strValues = strValues + "'" + EscapeSqlValue(strValue) + "',";
                                // Only these staged values go into the audit text. The forced key
                                // and audit columns above are never logged.
                                strLogValue1 = strLogValue1 + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + " : " + strValue + ",";
                            }
                            else
                            {
                                strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                // The setting is fetched on a separate connection each time a
                                // blank column is met, so its value can change in the middle of a
                                // save.
                                strMasterColumnWithBlankValue = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.
                                   AppSettings["ConnectionString"], strQuery);
                                // The setting is wrapped in commas so matching is on whole names.
                                // For example, "A,B" becomes ",A,B," and matches ",B," but not a
                                // column named AB. The setting is read again for every blank
                                // column.
                                strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                                if (!strMasterColumnWithBlankValue.StartsWith(","))
                                {
                                    strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                                }
                                if (!strMasterColumnWithBlankValue.EndsWith(","))
                                {
                                    strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                                }
                                // A listed blank column is inserted as the empty literal ''
                                // instead of being left to the default. For example, with the
                                // setting "col" and a blank COL, ",COL," is found and COL gets ''.
                                if (strMasterColumnWithBlankValue.Contains("," + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName.ToUpper() + ","))
                                {
                                    strValue = dsTablesColumns.Tables[intTableNumber].Rows[intRowNumber][jintColumnNumber].ToString();

                                    strColumns = strColumns + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + ",";
                                    strValues = strValues + "'" + EscapeSqlValue(strValue) + "',";
                                    strLogValue1 = strLogValue1 + dsTablesColumns.Tables[intTableNumber].Columns[jintColumnNumber].ColumnName + " : " + strValue + ",";
                                }
                            }
                        }
                        // Each list is built with a trailing comma, which is dropped here.
                        if (strColumns.Length > 0)
                        {
                            // Drops the trailing comma, so "Id,Name," becomes "Id,Name".
                            strColumns = strColumns.Substring(0, strColumns.Length - 1);
                        }
                        if (strValues.Length > 0)
                        {
                            strValues = strValues.Substring(0, strValues.Length - 1);
                        }
                        if (strLogValue1.Length > 0)
                        {
                            strLogValue1 = strLogValue1.Substring(0, strLogValue1.Length - 1);
                        }

                        strQuery = string.Empty;
                        // Rows[0] is checked, not the current row. USERREPORTINGAREA without an
                        // area and ORGANIZATIONTREE without a parent insert nothing.
                        if (dsTablesColumns.Tables[intTableNumber].TableName.ToUpper() == "USERREPORTINGAREA" && dsTablesColumns.Tables[intTableNumber].Rows[0]["AreaId"].ToString() == "")
                        {
                            // Clearing strColumns suppresses the insert, because strQuery was
                            // emptied above and is set only when strColumns is not empty.
                            strColumns = "";
                        }
                        // Skip the insert if the value is blank
                        if (dsTablesColumns.Tables[intTableNumber].TableName.ToUpper() == "ORGANIZATIONTREE" && dsTablesColumns.Tables[intTableNumber].Rows[0]["ParentId"].ToString() == "")
                        {
                            strColumns = "";
                        }
                        if (strColumns != "")
                        {
                            // The table name goes in unescaped. The values were escaped as they
                            // were added.
                            strQuery = "Insert into " + dsTablesColumns.Tables[intTableNumber].TableName + " " + "(" + strColumns + ") " + "Values(" + strValues + ") ";
                        }
                        if (strQuery != "")
                        {
                            dmlCmd.CommandText = strQuery;
                            dmlCmd.CommandTimeout = 0;
                            // Runs inside dmlTran. A failure here jumps to the catch, which skips
                            // this row's audit entry and every later insert.
                            dmlCmd.ExecuteNonQuery();
                            // Add to Log.
                            if (strLogValue1 != "")
                            {
                                strLogValue2 = "";
                                strLogValue2 = "Insert " + dsTablesColumns.Tables[intTableNumber].TableName + " through DistributorDetails page with values,";

                                strLogValue2 = strLogValue2 + strLogValue1;

                                // Unlike the table inserts, the audit insert binds its values as
                                // ODBC positional parameters, matched to the ? marks in the order
                                // they are added below.
                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,?)";


                                // The audit log opens its own connection, so its entry stays even
                                // if dmlTran is rolled back later.
                                System.Data.Odbc.OdbcConnection objConn = new System.Data.Odbc.OdbcConnection();
                                System.Data.Odbc.OdbcCommand objCmd = new System.Data.Odbc.OdbcCommand();
                                objCmd.CommandTimeout = 0;
                                DateTime date;
                                date = System.DateTime.Now;
                                string strDate;
                                // The time comes from the web server's clock as yyyy-MM-dd
                                // HH:mm:ss text, while the inserted rows use the database's
                                // getdate().
                                strDate = date.ToString("yyyy-MM-dd HH:mm:ss");

                                // The key is lower-case, but AppSettings lookups ignore case, so
                                // this reads the same connection string used elsewhere. strCon is
                                // page-level state, not a local.
                                strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                                objConn = new System.Data.Odbc.OdbcConnection(strCon);
                                objConn.Open();
                                objCmd = new System.Data.Odbc.OdbcCommand(strQuery, objConn);

                                objCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("SessionId", System.Data.Odbc.OdbcType.VarChar)).Value = Session.SessionID;

                                objCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["UserId"];

                                objCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("LogOfChanges", System.Data.Odbc.OdbcType.VarChar)).Value = strLogValue2;
                                objCmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("TimeOfChanges", System.Data.Odbc.OdbcType.SmallDateTime)).Value = strDate;
                                objCmd.ExecuteNonQuery();

                                if (objConn.State == System.Data.ConnectionState.Open)
                                {
                                    objConn.Close();
                                }
                            }
                            // Cleared so that the next row, or the PSupplier step, starts from an
                            // empty query.
                            strQuery = string.Empty;
                        }
                    }
                }
                strQuery = string.Empty;
                // PSupplier columns not yet supplied take their flat-record value. Blank values
                // are included only if MasterColumnWithBlankValue lists them.
                for (int jintColumnNumber = 0; jintColumnNumber < dtSupplier.Columns.Count; jintColumnNumber++)
                {
                    // Matching between commas avoids partial hits on a name already listed.
                    if (!(("," + strPColName).Contains("," + dtSupplier.Columns[jintColumnNumber].ColumnName + ",")))
                    {
                        // Flat-record columns that were never set are DBNull and read as "", so
                        // they go through the blank-value rule below.
                        if (dtSupplier.Rows[0][jintColumnNumber].ToString() != "")
                        {
                            strPColName = strPColName + dtSupplier.Columns[jintColumnNumber].ColumnName + ",";
                            strPColValue = strPColValue + "'" + EscapeSqlValue(dtSupplier.Rows[0][jintColumnNumber].ToString()) + "',";
                        }
                        else
                        {
                            strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strMasterColumnWithBlankValue = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.
                               AppSettings["ConnectionString"], strQuery);
                            strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                            if (!strMasterColumnWithBlankValue.StartsWith(","))
                            {
                                strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                            }
                            if (!strMasterColumnWithBlankValue.EndsWith(","))
                            {
                                strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                            }
                            // Same whole-name rule as in the table inserts, so a blank-allowed
                            // PSupplier column is written as ''.
                            if (strMasterColumnWithBlankValue.Contains("," + dtSupplier.Columns[jintColumnNumber].ColumnName.ToUpper() + ","))
                            {
                                strPColName = strPColName + dtSupplier.Columns[jintColumnNumber].ColumnName + ",";
                                strPColValue = strPColValue + "'" + EscapeSqlValue(dtSupplier.Rows[0][jintColumnNumber].ToString()) + "',";
                            }
                        }
                    }
                }
                if (strPColName.Length > 0)
                {
                    // Names and values were always appended in pairs, so after the trailing commas
                    // are dropped the two lists still line up position by position.
                    strPColName = strPColName.Substring(0, strPColName.Length - 1);
                }
                if (strPColValue.Length > 0)
                {
                    strPColValue = strPColValue.Substring(0, strPColValue.Length - 1);
                }
                // strQuery may still hold the settings lookup. An empty strPColName leaves that
                // lookup text as the command, so the closing check passes and it runs on dmlCmd.
                if (strPColName != "")
                {
                    strQuery = "Insert into PSupplier" + " " + "(" + strPColName + ") " + "Values(" + strPColValue + ")";
                }
                if (strQuery != "")
                {
                    dmlCmd.CommandText = strQuery;
                    dmlCmd.CommandTimeout = 0;
                    // The PSupplier insert is the last statement run on dmlTran, and committing it
                    // is left to the caller.
                    dmlCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The second entry logs the last SQL built, to pinpoint the failing statement.
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", ex.ToString());
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", strQuery);
                blnSaved = false;
                // The exception is rethrown, so the caller has to roll back dmlTran. The false
                // value set above is never returned.
                throw new Exception("Error while creating Unknown Supplier for Distributor.", ex);
            }
            // Reached only when every statement succeeded, so blnSaved is still true here.
            return blnSaved;
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its literal, for example O'Brien becomes
        /// O''Brien. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string strRawValue)
        {
            if (strRawValue == null)
            {
                return strRawValue;
            }
            // Only single quotes change. Every other character, backslashes included, passes
            // through as it is.
            return strRawValue.Replace("'", "''");
        }
    }
}
