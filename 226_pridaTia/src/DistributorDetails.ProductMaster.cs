/*
 * Creates a product record for a distributor from a table of column-level changes, inside an ODBC
 * transaction the caller supplies. UpdateProductMaster groups the change rows by target table and
 * builds an in-memory row for each table, shaped from INFORMATION_SCHEMA.COLUMNS. At the same time
 * it fills one flat row for the PItem column set with names, aliases, sequence strings,
 * reporting-unit text and bottles-per-case values gathered from every table. It then writes each
 * child row as an INSERT on the transaction and an auditlog row on a separate connection, and
 * finally inserts the flat row into both PItem and PItemMaster.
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
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Configuration;
using AjaxControlToolkit;


namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
    {
        /// <summary>
        /// Expects dtItemMasterInfo rows with TableName, ColumnName, OldValue and NewValue columns,
        /// plus GroupId for tables whose name contains DETAILS. It also needs an ITEMMASTER group
        /// with a BottlePerCase column whenever no ITEMBPC rows are given. Child inserts and both
        /// PItem inserts run on dmlTran, so commit or rollback is left to the caller. It returns
        /// true when every step runs; a failure is logged and rethrown wrapped, so the caller sees
        /// an exception rather than false.
        /// </summary>
        private bool UpdateProductMaster(DataTable dtItemMasterInfo, String strItemMasterId, OdbcTransaction dmlTran)
        {
            bool bIsSubmit = true;
            string strTableName = string.Empty;
            string strSubClassType = string.Empty;
            // strQuery is also read by the catch block, which logs whatever statement was last
            // assigned, so each step stores its SQL here before running it.
            strQuery = string.Empty;
            DataSet dsChildTable = new DataSet();
            DataTable dtChildInfo = new DataTable();
            string strChildColumnName = string.Empty;
            string strValue = string.Empty;
            string strColumnNames = string.Empty;
            string strColumnValue = string.Empty;
            string strColumnName = string.Empty;
            string strCellValue = string.Empty;
            // Declared outside the loops: when the unit lookup finds no description, the value
            // from an earlier lookup, or empty, is what reaches REPORTINGUOM.
            string strReportingUom = string.Empty;
            string strRecordCount = string.Empty;
            string datetimeformat = string.Empty;
            string strSubGrpId = string.Empty;
            string strShortFormView = string.Empty;
            string strSeqPaddingLength = string.Empty;
            string strValuePaddingLength = string.Empty;
            string strMax = string.Empty;
            DataSet dsSubGrpMaster = new DataSet();
            string strSubGroupName = string.Empty;
            string strAlias = string.Empty;
            string strSub = string.Empty;
            // Digit count of the largest numeric item id, used as the RIGHT() width that zero-pads
            // every sequence string built below.
            int seqlength = 0;
            List<string> valuestring = new List<string>();
            OdbcCommand odbcCmd = new OdbcCommand();
            string dispOrder = string.Empty;
            // Display order for the new item: one past the current maximum, or 1 when the scalar
            // comes back empty.
            int MaxDisplayOrder = 1;
            try
            {
                // Example: if the largest id is 457, len() gives 3, so seqlength is 3 and sequence
                // prefixes come out three characters wide; when the scalar is empty seqlength
                // stays 0.
                strQuery = "select len(max(cast(id as int))) from itemmaster";
                strMax = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                if (strMax != "" && strMax != null)
                {
                    seqlength = Convert.ToInt32(strMax);
                }

                strQuery = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
                dispOrder = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                if (dispOrder != "")
                {
                    // Example: a current maximum of 41 makes the new item's display order 42.
                    MaxDisplayOrder = Convert.ToInt32(dispOrder);
                    MaxDisplayOrder += 1;
                }
                else
                {
                    MaxDisplayOrder = 1;
                }
                // Get Column

                strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PItem'";
                DataSet dsInsertColumnFill = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                // dtInsert gets one untyped column per PItem column; drInsert, its single row,
                // collects values from every child table and is only written after all child
                // inserts.
                DataTable dtInsert = new DataTable();
                dtInsert.TableName = "PItem";
                for (int i = 0; i < dsInsertColumnFill.Tables[0].Rows.Count; i++)
                {
                    dtInsert.Columns.Add(dsInsertColumnFill.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }
                DataRow drInsert = dtInsert.NewRow();

                DataView view = dtItemMasterInfo.DefaultView;
                // One pass per distinct TableName, so all change rows for a table are merged into
                // that table's rows before anything is inserted.
                DataTable distinctValues = view.ToTable(true, "TableName");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    strTableName = distinctValues.Rows[i][0].ToString().ToUpper();
                    // The name is upper-cased before filtering; DataTable.Select compares text
                    // case-insensitively unless CaseSensitive is set on dtItemMasterInfo, so the
                    // original rows still match.
                    DataRow[] drs = dtItemMasterInfo.Select("TableName = '" + strTableName.Replace("'", "''") + "'");

                    // The child table gets one string column per database column, so every
                    // ColumnName in the change rows must exist in that table, or assigning it
                    // throws.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName.Replace("'", "''") + "'";
                    DataSet dsColumnFill = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    dtChildInfo = new DataTable();
                    dtChildInfo.TableName = strTableName;
                    for (int j = 0; j < dsColumnFill.Tables[0].Rows.Count; j++)
                    {
                        dtChildInfo.Columns.Add(dsColumnFill.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                    }
                    if (drs.Length >= 1)
                    {
                        // Tables whose name contains DETAILS get one row per changed column, each
                        // tagged with its GroupId; unchanged values add no row at all.
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow drCol in drs)
                            {
                                strChildColumnName = drCol["ColumnName"].ToString();
                                // Comparison is on trimmed text, so a value that differs only by
                                // surrounding spaces counts as unchanged.
                                if (drCol["OldValue"].ToString().Trim() != drCol["NewValue"].ToString().Trim())
                                {
                                    DataRow drDetails = dtChildInfo.NewRow();
                                    drDetails[strChildColumnName] = drCol["NewValue"].ToString();
                                    drDetails["GroupId"] = drCol["GroupId"].ToString().ToUpper();
                                    drDetails["ItemId"] = strItemMasterId;
                                    dtChildInfo.Rows.Add(drDetails);
                                    strSubGrpId = drCol["GroupId"].ToString().Trim();

                                    // The GroupId names a family of PItem columns: for GroupId
                                    // ItemSize the subgroup id goes to ItemSizeId, its name to
                                    // ItemSize and its alias to ItemSizeAlias, each only if the
                                    // PItem column set contains it.
                                    if (drInsert.Table.Columns.Contains(strSubGrpId + "Id"))
                                    {
                                        drInsert[strSubGrpId + "Id"] = drCol["NewValue"].ToString();
                                        if (drCol["NewValue"].ToString() != "")
                                        {
                                            // Only a non-empty subgroup id is looked up; the first
                                            // returned row supplies Name and Alias for all the
                                            // columns below.
                                            strQuery = "Select Name,Alias from subgroupmaster where id='" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                            dsSubGrpMaster = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                                            if (drInsert.Table.Columns.Contains(strSubGrpId ))
                                            {
                                                drInsert[strSubGrpId ] = dsSubGrpMaster.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (drInsert.Table.Columns.Contains(strSubGrpId + "Alias"))
                                            {
                                                drInsert[strSubGrpId + "Alias"] = dsSubGrpMaster.Tables[0].Rows[0]["Alias"].ToString();
                                            }
                                            // Size subgroups take their sequence number from
                                            // SIZESEQUENCE; every other group reuses a sequence
                                            // already stored on PITEM or builds one from
                                            // MaxDisplayOrder.
                                            if (strSubGrpId.ToUpper() == "ITEMSIZE")
                                            {
                                                if (drInsert.Table.Columns.Contains("SIZESEQUENCE"))
                                                {
                                                    // SIZESEQUENCE receives the raw sequence number
                                                    // stored for the chosen size subgroup.
                                                    strQuery = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                                    strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    drInsert["SIZESEQUENCE"] = strShortFormView;
                                                }
                                                if (drInsert.Table.Columns.Contains(strSubGrpId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    // The SQL repeats '00000' plus the number three
                                                    // times and keeps the rightmost seqlength
                                                    // characters. Example with sequence 7 and seqlength
                                                    // 3: '000007' repeated ends in '007', so the result
                                                    // is '{007}' followed by the alias.
                                                    strQuery = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + seqlength + ") + '}' + '" + dsSubGrpMaster.Tables[0].Rows[0]["Alias"].ToString().Replace("'", "''") + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                                    strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    drInsert[strSubGrpId.ToUpper() + "ALIASSEQUENCE"] = strShortFormView;
                                                }
                                                if (drInsert.Table.Columns.Contains(strSubGrpId.ToUpper() + "SEQUENCE"))
                                                {
                                                    strQuery = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + seqlength + ") + '}' + '" + dsSubGrpMaster.Tables[0].Rows[0]["Name"].ToString().Replace("'", "''") + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                                    strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    drInsert[strSubGrpId.ToUpper() + "SEQUENCE"] = strShortFormView;
                                                }
                                            }
                                            else
                                            {

                                                if (drInsert.Table.Columns.Contains(strSubGrpId.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    // Reusing the first stored value keeps every item in
                                                    // the same subgroup on one sequence string; only a
                                                    // subgroup not yet seen on PITEM gets a new one.
                                                    strQuery = "SELECT  TOP 1 " + strSubGrpId.ToUpper() + "ALIASSEQUENCE FROM PITEM WHERE " + strSubGrpId.ToUpper() + "ID = '" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                                    strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    if (strShortFormView == "")
                                                    {
                                                        // Example: with MaxDisplayOrder 42 and seqlength 3
                                                        // this yields '{042}' followed by the alias; with
                                                        // seqlength 0 the braces come out empty.
                                                        strQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + MaxDisplayOrder + " AS VARCHAR),3)," + seqlength + ") + '}' + '" + dsSubGrpMaster.Tables[0].Rows[0]["Alias"].ToString().Replace("'", "''") + "'";
                                                        strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    }

                                                    drInsert[strSubGrpId.ToUpper() + "ALIASSEQUENCE"] = strShortFormView;
                                                }
                                                if (drInsert.Table.Columns.Contains(strSubGrpId.ToUpper() + "SEQUENCE"))
                                                {
                                                    strQuery = "SELECT  TOP 1 " + strSubGrpId.ToUpper() + "SEQUENCE FROM PITEM WHERE " + strSubGrpId.ToUpper() + "ID = '" + drCol["NewValue"].ToString().Replace("'", "''") + "'";
                                                    strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    if (strShortFormView == "")
                                                    {
                                                        // Same fallback as the alias sequence above, but
                                                        // built from the subgroup name.
                                                        strQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + MaxDisplayOrder + " AS VARCHAR),3)," + seqlength + ") + '}' + '" + dsSubGrpMaster.Tables[0].Rows[0]["Name"].ToString().Replace("'", "''") + "'";
                                                        strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    }
                                                    drInsert[strSubGrpId.ToUpper() + "SEQUENCE"] = strShortFormView;
                                                }

                                            }

                                        }

                                    }
                                }
                            }
                        }
                        else
                        {

                            // Every other table gets a single row holding all of its columns for
                            // the item.
                            DataRow dr = dtChildInfo.NewRow();

                            if (strTableName.ToUpper().Trim() == "ITEMMASTER")
                            {
                                // Set before the loop, so a DisplayOrder change row whose value
                                // differs can still overwrite it.
                                dr["DisplayOrder"] = Convert.ToString(MaxDisplayOrder);
                            }

                            foreach (DataRow drCol in drs)
                            {
                                strChildColumnName = drCol["ColumnName"].ToString();
                                // && binds tighter than ||, so ID takes this branch only for
                                // ITEMMASTER but ITEMID does for any table; both get the new item
                                // id whatever the change row says.
                                if (strTableName.ToUpper() == "ITEMMASTER" && strChildColumnName.ToUpper() == "ID" || strChildColumnName.ToUpper() == "ITEMID")
                                {
                                    dr[strChildColumnName] = strItemMasterId;
                                    if (drInsert.Table.Columns.Contains("ITEMID"))
                                    {
                                        drInsert["ITEMID"] = strItemMasterId;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strChildColumnName.ToUpper() == "NAME")
                                {
                                    // Name, alias and reporting unit are copied even when
                                    // unchanged. Name and alias also feed PItem sequence strings
                                    // built from MaxDisplayOrder, e.g. '{042}' followed by the
                                    // name.
                                    strValue = drCol["NewValue"].ToString();
                                    dr[strChildColumnName] = strValue;
                                    if (drInsert.Table.Columns.Contains("Item"))
                                    {
                                        drInsert["Item"] = strValue;
                                    }
                                    if (drInsert.Table.Columns.Contains("ITEMSEQUENCE"))
                                    {
                                        strQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + MaxDisplayOrder + " AS VARCHAR),3)," + seqlength + ") + '}' + '" + strValue.Replace("'", "''") + "'";
                                        strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                        drInsert["ITEMSEQUENCE"] = strShortFormView;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strChildColumnName.ToUpper() == "ALIAS")
                                {
                                    strValue = drCol["NewValue"].ToString();
                                    dr[strChildColumnName] = strValue;
                                    if (drInsert.Table.Columns.Contains("ItemAlias"))
                                    {
                                        drInsert["ItemAlias"] = strValue;
                                    }
                                    if (drInsert.Table.Columns.Contains("ITEMALIASSEQUENCE"))
                                    {
                                        strQuery = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + MaxDisplayOrder + " AS VARCHAR),3)," + seqlength + ") + '}' + '" + strValue.Replace("'", "''") + "'";
                                        strShortFormView = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                        drInsert["ITEMALIASSEQUENCE"] = strShortFormView;
                                    }
                                }
                                else if (strTableName.ToUpper() == "ITEMMASTER" && strChildColumnName.ToUpper() == "REPORTINGUOMID")
                                {
                                    strValue = drCol["NewValue"].ToString();
                                    dr[strChildColumnName] = strValue;
                                    if (drInsert.Table.Columns.Contains(strChildColumnName))
                                    {
                                        drInsert[strChildColumnName] = strValue;

                                    }

                                    // The description is read on its own connection, outside
                                    // dmlTran, and only when PItem has a REPORTINGUOM column.
                                    if (drInsert.Table.Columns.Contains("REPORTINGUOM"))
                                    {
                                        // get the reporting uom description
                                        strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                                        OdbcConnection conn = new OdbcConnection();
                                        OdbcCommand cmd = new OdbcCommand();
                                        conn = new OdbcConnection(strCon);
                                        conn.Open();
                                        strQuery = "select UOMDescription from uommaster where id= ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        // The unit id is passed as a parameter rather than spliced
                                        // into the SQL text.
                                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strValue;
                                        cmd.CommandTimeout = 0;
                                        Object ob = cmd.ExecuteScalar();

                                        // A null or DBNull result leaves strReportingUom as it
                                        // was.
                                        if (ob != null && ob != DBNull.Value)
                                        {
                                            strReportingUom = ob.ToString();
                                        }

                                        if (conn.State == System.Data.ConnectionState.Open)
                                        {
                                            conn.Close();
                                        }

                                        drInsert["REPORTINGUOM"] = strReportingUom;
                                    }
                                }
                                else if (drCol["OldValue"].ToString().Trim() != drCol["NewValue"].ToString().Trim())
                                {
                                    // Remaining columns are written only when the trimmed new
                                    // value differs from the old one. Unchanged columns stay blank
                                    // and are later left out of the insert unless the blank-value
                                    // setting lists them.
                                    dr[strChildColumnName] = drCol["NewValue"].ToString();

                                    if (drInsert.Table.Columns.Contains(strChildColumnName))
                                    {
                                        drInsert[strChildColumnName] = drCol["NewValue"].ToString();

                                    }
                                }

                            }
                            dtChildInfo.Rows.Add(dr);
                        }
                    }
                    // The table is added even when it ended up with no rows; the insert loop then
                    // produces no statement for it.
                    dsChildTable.Tables.Add(dtChildInfo);
                }
                dtInsert.Rows.Add(drInsert);

                // The number of UOM rows without a formula decides how many packing levels a
                // generated ITEMBPC gets.
                DataSet dsUOMMaster = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");
                // insert record in itembpc table if itembpc doest exist 
                if (dsChildTable.Tables.Contains("ITEMBPC") == false)
                {
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                    DataSet dsColumnFill = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    dtChildInfo = new DataTable();
                    dtChildInfo.TableName = "ITEMBPC";
                    for (int j = 0; j < dsColumnFill.Tables[0].Rows.Count; j++)
                    {
                        dtChildInfo.Columns.Add(dsColumnFill.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                    }
                    // k starts at 1 and stops before the row count, so N UOM rows give N-1 levels.
                    // Example with 4 rows: level 1 gets BottlePerCase and levels 2 and 3 get 1,
                    // while PItem columns BPC, BPC1 and BPC2 each get BottlePerCase.
                    for (int k = 1; k < dsUOMMaster.Tables[0].Rows.Count; k++)
                    {
                        DataRow dr = dtChildInfo.NewRow();
                        dr["LevelId"] = k.ToString();
                        dr["ItemId"] = strItemMasterId;
                        // the basic uom level gets the bottles per case, the other levels get 1
                        if (k == 1)
                        {
                            // Reads the first ITEMMASTER row built above, so ITEMMASTER change
                            // rows with a BottlePerCase column must be present whenever ITEMBPC is
                            // generated here.
                            dr["BPC"] = dsChildTable.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            if (drInsert.Table.Columns.Contains("BPC"))
                            {
                                drInsert["BPC"] = dsChildTable.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        else
                        {
                            dr["BPC"] = "1";
                            if (drInsert.Table.Columns.Contains("BPC" + (k - 1).ToString()))
                            {
                                drInsert["BPC" + (k - 1).ToString()] = dsChildTable.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                            }
                        }
                        dtChildInfo.Rows.Add(dr);
                    }
                    dsChildTable.Tables.Add(dtChildInfo);
                }
                // All child inserts and both PItem inserts run on the caller's connection inside
                // dmlTran, so they commit or roll back together.
                odbcCmd.Connection = dmlTran.Connection;
                odbcCmd.Transaction = dmlTran;
                odbcCmd.CommandTimeout = 0;
                // For each child row, strColumnNames and strValue build that row's insert and
                // strSub its audit text. strColumnValue and strColumnName collect PItem column
                // names and their values respectively, and carry over across rows and tables.
                for (int i = 0; i < dsChildTable.Tables.Count; i++)
                {
                    for (int j = 0; j < dsChildTable.Tables[i].Rows.Count; j++)
                    {
                        strColumnNames = string.Empty;
                        strValue = string.Empty;
                        strSub = "";
                        strQuery = string.Empty;

                        for (int k = 0; k < dsChildTable.Tables[i].Columns.Count; k++)
                        {
                            if ((dsChildTable.Tables[i].TableName.ToUpper() == "ITEMMASTER" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "ID" || dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "ITEMID"))
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + strItemMasterId.Replace("'", "''") + "',";
                                // The Contains check on the collected names is a substring test,
                                // so a column is skipped when its name already appears anywhere in
                                // that list.
                                if (dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" && drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "'" + strItemMasterId.Replace("'", "''") + "',";
                                }
                            }
                            else if (dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "getdate()" + ",";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "getdate()" + ",";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "getdate()" + ",";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "getdate()" + ",";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'1',";
                                if (drInsert.Table.Columns.Contains(dsChildTable.Tables[i].Columns[k].ColumnName) && !strColumnValue.Contains(dsChildTable.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnValue = strColumnValue + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnName = strColumnName + "'1',";
                                }
                            }
                            else if (dsChildTable.Tables[i].TableName.ToUpper() == "ITEMBPC")
                            {
                                strQuery = string.Empty;
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + dsChildTable.Tables[i].Rows[j][k].ToString().Replace("'", "''") + "',";
                                strSub = strSub + dsChildTable.Tables[i].Columns[k].ColumnName + " : " + dsChildTable.Tables[i].Rows[j][k].ToString() + ",";
                            }
                            else if (dsChildTable.Tables[i].Rows[j][k].ToString() != "")
                            {
                                strCellValue = dsChildTable.Tables[i].Rows[j][k].ToString();
                                strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                strValue = strValue + "'" + strCellValue.Replace("'", "''") + "',";
                                strSub = strSub + dsChildTable.Tables[i].Columns[k].ColumnName + " : " + strCellValue + ",";
                            }
                            else
                                {
                                    // The setting is a comma-separated list of column names that
                                    // must be written even when blank. Wrapping it in commas makes
                                    // the match whole-name: 'Size,Colour' becomes ',SIZE,COLOUR,',
                                    // which matches a column Size but not SizeId.
                                    strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string strMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                                    if (!strMasterColumnWithBlankValue.StartsWith(","))
                                    {
                                        strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                                    }

                                    if (!strMasterColumnWithBlankValue.EndsWith(","))
                                    {
                                        strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                                    }
                                    if (strMasterColumnWithBlankValue.Contains("," + dsChildTable.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                    {
                                    strCellValue = dsChildTable.Tables[i].Rows[j][k].ToString();
                                        strColumnNames = strColumnNames + dsChildTable.Tables[i].Columns[k].ColumnName + ",";
                                        // A listed blank column goes in as an empty string
                                        // literal.
                                        strValue = strValue + "'" + strCellValue + "',";
                                        strSub = strSub + dsChildTable.Tables[i].Columns[k].ColumnName + " : " + strCellValue + ",";
                                    }
                                }

                            
                        }
                        // Each list ends in a comma from the appends above; dropping the last
                        // character turns 'a,b,' into 'a,b'.
                        if (strColumnNames.Length > 0)
                        {
                            strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 1);
                        }
                        if (strValue.Length > 0)
                        {
                            strValue = strValue.Substring(0, strValue.Length - 1);
                        }
                        // remove trailing comma
                        if (strSub.Length > 0)
                        {
                            strSub = strSub.Substring(0, strSub.Length - 1);
                        }

                        strQuery = string.Empty;
                        // DETAILS rows are matched on item and group, and ITEMBPC rows on item and
                        // level. They are inserted only when no such row exists yet, and an
                        // existing row is left untouched; other tables are inserted
                        // unconditionally.
                        if (dsChildTable.Tables[i].TableName.ToUpper().Contains("DETAILS") || dsChildTable.Tables[i].TableName.ToUpper() == "ITEMBPC")
                        {
                            strRecordCount = "";
                            // Find Whether record exist or not
                            if (dsChildTable.Tables[i].TableName.ToUpper().Contains("DETAILS"))
                            {
                                strQuery = "select count(*) from " + QuoteTableName(dsChildTable.Tables[i].TableName) + " where Itemid = ? and groupid = ?";
                                // The count runs on dmlTran, so it also sees rows this transaction
                                // has already inserted.
                                odbcCmd = new OdbcCommand(strQuery, dmlTran.Connection, dmlTran);
                                odbcCmd.CommandTimeout = 0;
                                odbcCmd.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = strItemMasterId;
                                odbcCmd.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dsChildTable.Tables[i].Rows[j]["GroupId"].ToString();
                                Object ob = odbcCmd.ExecuteScalar();
                                if (ob != null && ob != DBNull.Value)
                                {
                                    strRecordCount = ob.ToString();
                                }
                            }
                            else if (dsChildTable.Tables[i].TableName.ToUpper().Contains("ITEMBPC"))
                            {
                                strQuery = "select count(*) from " + QuoteTableName(dsChildTable.Tables[i].TableName) + " where Itemid = ? and LevelId = ?";
                                odbcCmd = new OdbcCommand(strQuery, dmlTran.Connection, dmlTran);
                                odbcCmd.CommandTimeout = 0;
                                odbcCmd.Parameters.Add(new OdbcParameter("Itemid", OdbcType.VarChar)).Value = strItemMasterId;
                                odbcCmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = dsChildTable.Tables[i].Rows[j]["LevelId"].ToString();
                                Object ob = odbcCmd.ExecuteScalar();
                                if (ob != null && ob != DBNull.Value)
                                {
                                    strRecordCount = ob.ToString();
                                }
                            }
                            strQuery = string.Empty;
                            // strRecordCount is '0' only when nothing matched; any other count
                            // leaves strQuery empty and skips the insert.
                            if (strRecordCount == "0")
                            {
                                if (strColumnNames != "")
                                {
                                    strQuery = "Insert into " + QuoteTableName(dsChildTable.Tables[i].TableName) + " (" + strColumnNames + ") Values(" + strValue + ") ";
                                }
                            }
                        }
                        else if (strColumnNames != "")
                        {
                            // The table name is bracketed by QuoteTableName; the values already
                            // carry their own quotes from the loop above.
                            strQuery = "Insert into " + QuoteTableName(dsChildTable.Tables[i].TableName) + " (" + strColumnNames + ") Values(" + strValue + ") ";
                        }

                        if (strQuery != "")
                        {
                            odbcCmd.CommandText = strQuery;
                            odbcCmd.CommandTimeout = 0;
                            odbcCmd.ExecuteNonQuery();

                            // store log in Auditlog
                            if (strSub != "")
                            {
                                // Audit rows are written on a new connection outside dmlTran, so a
                                // rollback of dmlTran does not undo them.
                                strSub = "Insert " + dsChildTable.Tables[i].TableName + " through DistributorDetails page with values," + strSub + "";
                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,?)";
                                OdbcCommand cmdlog = new OdbcCommand();
                                cmdlog.CommandTimeout = 0;

                                // The timestamp is sent as text in a fixed yyyy-MM-dd HH:mm:ss
                                // layout and bound to a SmallDateTime parameter.
                                DateTime Datetime = DateTime.Now;
                                String DTime = Datetime.ToString("yyyy-MM-dd HH:mm:ss");

                                strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                                OdbcConnection conn = new OdbcConnection();
                                conn = new OdbcConnection(strCon);
                                conn.Open();

                                cmdlog = new OdbcCommand(strQuery, conn);
                                cmdlog.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                                cmdlog.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)(Session["UserId"]);
                                cmdlog.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = strSub;
                                cmdlog.Parameters.Add(new OdbcParameter("TimeOfChanges", OdbcType.SmallDateTime)).Value = DTime;
                                cmdlog.ExecuteNonQuery();
                                if (conn.State == System.Data.ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                            }

                            strQuery = string.Empty;
                        }
                    }
                }
                strQuery = string.Empty;
                // Adds every PItem column not already collected during the child inserts. The
                // check looks for the name followed by a comma, which fits the collected list
                // because every entry in it still ends in one at this point.
                for (int k = 0; k < drInsert.Table.Columns.Count; k++)
                {
                    if (strColumnValue.Contains(drInsert.Table.Columns[k].ColumnName + ",") == false)
                    {
                        // Non-blank values are quoted with single quotes doubled; blank ones go in
                        // only when the blank-value setting lists the column.
                        if (drInsert[k].ToString() != "")
                        {
                            strColumnValue = strColumnValue + drInsert.Table.Columns[k].ColumnName + ",";
                            strColumnName = strColumnName + "'" + drInsert[k].ToString().Replace("'", "''") + "',";
                        }
                        else
                        {
                            // columns listed in the MasterColumnWithBlankValue setting are written even when blank
                            strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            string strMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                            strMasterColumnWithBlankValue = strMasterColumnWithBlankValue.ToUpper();
                            if (!strMasterColumnWithBlankValue.StartsWith(","))
                            {
                                strMasterColumnWithBlankValue = "," + strMasterColumnWithBlankValue;
                            }

                            if (!strMasterColumnWithBlankValue.EndsWith(","))
                            {
                                strMasterColumnWithBlankValue = strMasterColumnWithBlankValue + ",";
                            }
                            if (strMasterColumnWithBlankValue.Contains("," + drInsert.Table.Columns[k].ColumnName.ToUpper() + ","))
                            {
                                strColumnValue = strColumnValue + drInsert.Table.Columns[k].ColumnName + ",";
                                strColumnName = strColumnName + "'" + drInsert[k].ToString() + "',";
                            }
                        }
                    }

                }

                // Trailing commas are dropped from the PItem name and value lists, as for the
                // child inserts.
                if (strColumnValue.Length > 0)
                {
                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                }
                if (strColumnName.Length > 0)
                {
                    strColumnName = strColumnName.Substring(0, strColumnName.Length - 1);
                }

                if (strColumnValue != "")
                {
                    // The same column list and values go into both PItem and PItemMaster, so both
                    // tables must have every one of these column names.
                    strQuery = "Insert into PItem (" + strColumnValue + ") Values(" + strColumnName + ") ";
                }
                if (strQuery != "")
                {
                    odbcCmd.CommandText = strQuery;
                    odbcCmd.CommandTimeout = 0;
                    odbcCmd.ExecuteNonQuery();
                }

                if (strColumnValue != "")
                {
                    strQuery = "Insert into PItemMaster (" + strColumnValue + ") Values(" + strColumnName + ") ";
                }
                if (strQuery != "")
                {
                    odbcCmd.CommandText = strQuery;
                    odbcCmd.CommandTimeout = 0;
                    odbcCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and the last SQL held in strQuery, then rethrows it wrapped
                // with a fixed message; dmlTran is not rolled back here.
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", ex.ToString());
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", strQuery);
                bIsSubmit = false;
                throw new Exception("Error while creating Unknown Product for Distributor.", ex);
            }
            return bIsSubmit;
        }

        /// <summary>
        /// Brackets a table name and doubles any ] inside it, so 'A]B' becomes '[A]]B]'.
        /// </summary>
        private static string QuoteTableName(string strName)
        {
            return "[" + strName.Replace("]", "]]") + "]";
        }
    }
}
