/*
 * Inserts a product's field values into the item master tables and a flattened PItem row, inside
 * an ODBC transaction the caller supplies. UpdateProductMaster groups the change rows by target
 * table. It shapes one row per table, or one row per changed group for tables whose names contain
 * DETAILS, against each table's live column list. Along the way it fills a single PItem row with
 * names, aliases and "{nnn}"-prefixed sequence strings. It generates per-level ITEMBPC rows when
 * none were supplied, inserts the shaped rows through the transaction with an audit line for each,
 * and finally inserts the PItem values into both PItem and PItemMaster; EscapeSqlValue prepares
 * values placed inside quoted SQL literals.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Data;
using AjaxControlToolkit;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. it's becomes
    /// it''s; a null value becomes an empty string and is therefore written as ''.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Builds and inserts the rows for item strItemMasterId from dtItemMasterInfo, whose rows carry
    /// TableName, ColumnName, OldValue, NewValue and GroupId. Every write runs on dmlTran's
    /// connection and transaction, and this method neither commits nor rolls back, so that stays
    /// with the caller. Most lookups go through dmGen on the configured connection string instead.
    /// It returns true on success; any exception is logged and rethrown wrapped, so false is never
    /// returned.
    /// </summary>
    private bool UpdateProductMaster(DataTable dtItemMasterInfo, string strItemMasterId, OdbcTransaction dmlTran)
    {
        string desigId = string.Empty;
        string selectText = string.Empty;
        DataSet dsItemMaster = new DataSet();
        DataTable dtGroupData = new DataTable();
        string colName = string.Empty;
        string newValue = string.Empty;
        string trans = string.Empty;
        string subGroupId = string.Empty;
        string subGroupName = string.Empty;
        string queryResult = string.Empty;
        DataSet dsSubGrpName = new DataSet();
        string colNames = string.Empty;
        string trnsValues = string.Empty;
        string pItemColumns = string.Empty;
        string pItemValues = string.Empty;
        int colCount = 0;
        string tableCount = string.Empty;
        OdbcCommand dmCmd = new OdbcCommand();
        // seqNo becomes the new item's display order and the number embedded in the sequence
        // strings built from it.
        int seqNo = 1;
        try
        {
            // colCount is the digit count of the largest numeric item id, e.g. a maximum id of
            // 1234 gives 4; it sets how many digits the "{...}" prefixes keep. If the scalar comes
            // back empty, colCount stays 0 and RIGHT(...,0) yields an empty prefix '{}'.
            selectText = "select len(max(cast(id as int))) from itemmaster";
            tableCount = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
            if (tableCount != "")
            {
                colCount = Convert.ToInt32(tableCount);
            }
            // Next display order: a current maximum of 41 gives 42, and an empty result falls back
            // to 1.
            selectText = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
            queryResult = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
            if (queryResult != "")
            {
                seqNo = Convert.ToInt32(queryResult);
                seqNo = seqNo + 1;
            }
            else
            {
                seqNo = 1;
            }

            //To Get table Columns
            selectText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PItem'";
            DataSet dsCol = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", selectText);
            DataTable dtPItem = new DataTable();
            dtPItem.TableName = "PItem";
            for (int i = 0; i < dsCol.Tables[0].Rows.Count; i++)
            {
                dtPItem.Columns.Add(dsCol.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
            }
            // drPItem is the one flattened row filled across every table below; it is added to
            // dtPItem only after the loop, where it becomes dtPItem.Rows[0].
            DataRow drPItem = dtPItem.NewRow();

            //Item master
            var vDT = dtItemMasterInfo.DefaultView;
            // One pass per distinct TableName; desigId is that name uppercased, and it is escaped
            // before going into the Select filter and the schema query.
            DataTable distinctTable = vDT.ToTable(true, "TableName");
            for (int i = 0; i < distinctTable.Rows.Count; i++)
            {
                desigId = distinctTable.Rows[i][0].ToString().ToUpper();
                DataRow[] res = dtItemMasterInfo.Select("TableName = '" + EscapeSqlValue(desigId) + "'");

                //To Select columns Respective to desiginated table
                selectText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + EscapeSqlValue(desigId) + "'";
                DataSet dsColumns = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", selectText);
                dtGroupData = new DataTable();
                dtGroupData.TableName = desigId;
                for (int j = 0; j < dsColumns.Tables[0].Rows.Count; j++)
                {
                    dtGroupData.Columns.Add(dsColumns.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                }
                if (res.Length >= 1)
                {
                    //To Check Details table or Not
                    if (desigId.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow drDM in res)
                        {
                            colName = drDM["ColumnName"].ToString();
                            if (drDM["OldValue"].ToString().Trim() != drDM["NewValue"].ToString().Trim())
                            {
                                DataRow dr = dtGroupData.NewRow();
                                dr[colName] = drDM["NewValue"].ToString();
                                // GroupId is stored uppercased; the existence check before the
                                // insert compares against this same stored value.
                                dr["GroupId"] = drDM["GroupId"].ToString().ToUpper();
                                dr["ItemId"] = strItemMasterId;

                                dtGroupData.Rows.Add(dr);

                                subGroupId = drDM["GroupId"].ToString().Trim();
                                // When PItem has a "<GroupId>Id" column, the flattened row records
                                // the chosen subgroup id, e.g. GroupId ItemSize fills ItemSizeId;
                                // an empty new value is stored as-is and skips the lookups below.
                                if (drPItem.Table.Columns.Contains(subGroupId + "Id"))
                                {
                                    drPItem[subGroupId + "Id"] = drDM["NewValue"].ToString();

                                    if (drDM["NewValue"].ToString() != "")
                                    {
                                        // Rows[0] assumes the id exists in subgroupmaster; its
                                        // Name and Alias fill the PItem columns "<GroupId>" and
                                        // "<GroupId>Alias" when those exist.
                                        selectText = "Select Name,Alias from subgroupmaster where id='" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                        dsSubGrpName = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", selectText);
                                        if (drPItem.Table.Columns.Contains(subGroupId))
                                        {
                                            drPItem[subGroupId] = dsSubGrpName.Tables[0].Rows[0]["Name"].ToString();
                                        }
                                        if (drPItem.Table.Columns.Contains(subGroupId + "Alias"))
                                        {
                                            drPItem[subGroupId + "Alias"] = dsSubGrpName.Tables[0].Rows[0]["Alias"].ToString();
                                        }
                                        // Sizes take their ordering from the SIZESEQUENCE table,
                                        // while every other group first tries the sequence strings
                                        // an existing PItem row already has for the same subgroup
                                        // id.
                                        if (subGroupId.ToUpper() == "ITEMSIZE")
                                        {
                                            if (drPItem.Table.Columns.Contains("SIZESEQUENCE"))
                                            {
                                                // SIZESEQUENCE receives the raw SEQUENCE value
                                                // stored for the chosen size.
                                                selectText = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                                subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                drPItem["SIZESEQUENCE"] = subGroupName;
                                            }
                                            if (drPItem.Table.Columns.Contains(subGroupId.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // REPLICATE repeats '00000'+n three times and RIGHT
                                                // keeps the last colCount characters: SEQUENCE 7
                                                // with colCount 4 gives '000007000007000007', then
                                                // '0007', producing '{0007}' followed by the alias.
                                                // Every sequence string below uses this pattern.
                                                selectText = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + colCount + ") + '}' + '" + EscapeSqlValue(dsSubGrpName.Tables[0].Rows[0]["Alias"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                                subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                drPItem[subGroupId.ToUpper() + "ALIASSEQUENCE"] = subGroupName;
                                            }
                                            if (drPItem.Table.Columns.Contains(subGroupId.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same prefix as the alias sequence, but followed by
                                                // the subgroup Name.
                                                selectText = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + colCount + ") + '}' + '" + EscapeSqlValue(dsSubGrpName.Tables[0].Rows[0]["Name"].ToString()) + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                                subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                drPItem[subGroupId.ToUpper() + "SEQUENCE"] = subGroupName;
                                            }
                                        }
                                        else
                                        {
                                            if (drPItem.Table.Columns.Contains(subGroupId.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // Reuses the value from the first PItem row already
                                                // holding this subgroup id, so items sharing a
                                                // subgroup share its sequence string; only when none
                                                // is found is a new one built from seqNo.
                                                selectText = "SELECT  TOP 1 " + subGroupId.ToUpper() + "ALIASSEQUENCE FROM PITEM WHERE " + subGroupId.ToUpper() + "ID = '" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                                subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                if (subGroupName == "")
                                                {
                                                    // With seqNo 42 and colCount 4 this yields '{0042}'
                                                    // followed by the alias.
                                                    selectText = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + seqNo + " AS VARCHAR),3)," + colCount + ") + '}' + '" + EscapeSqlValue(dsSubGrpName.Tables[0].Rows[0]["Alias"].ToString()) + "'";
                                                    subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                }
                                                drPItem[subGroupId.ToUpper() + "ALIASSEQUENCE"] = subGroupName;
                                            }
                                            if (drPItem.Table.Columns.Contains(subGroupId.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same reuse-or-build rule for the name-based
                                                // sequence column.
                                                selectText = "SELECT  TOP 1 " + subGroupId.ToUpper() + "SEQUENCE FROM PITEM WHERE " + subGroupId.ToUpper() + "ID = '" + EscapeSqlValue(drDM["NewValue"].ToString()) + "'";
                                                subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                if (subGroupName == "")
                                                {
                                                    selectText = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + seqNo + " AS VARCHAR),3)," + colCount + ") + '}' + '" + EscapeSqlValue(dsSubGrpName.Tables[0].Rows[0]["Name"].ToString()) + "'";
                                                    subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                                }
                                                drPItem[subGroupId.ToUpper() + "SEQUENCE"] = subGroupName;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other table gets a single row holding all its entries; ITEMMASTER's
                        // DisplayOrder is set to seqNo first, and a changed DisplayOrder entry
                        // later in the loop would overwrite it.
                        DataRow dr = dtGroupData.NewRow();

                        if (desigId.ToUpper().Trim() == "ITEMMASTER")
                        {
                            dr["DisplayOrder"] = Convert.ToString(seqNo);
                        }

                        foreach (DataRow drDM in res)
                        {
                            colName = drDM["ColumnName"].ToString();

                            // && binds tighter than ||, so this branch takes ITEMMASTER's ID
                            // column and an ITEMID column in any of these tables; both receive
                            // strItemMasterId rather than the entry's value, and PItem's ITEMID
                            // follows.
                            if (desigId.ToUpper() == "ITEMMASTER" && colName.ToUpper() == "ID" || colName.ToUpper() == "ITEMID")
                            {
                                dr[colName] = strItemMasterId;
                                if (drPItem.Table.Columns.Contains("ITEMID"))
                                {
                                    drPItem["ITEMID"] = strItemMasterId;
                                }
                            }
                            else if (desigId.ToUpper() == "ITEMMASTER" && colName.ToUpper() == "NAME")
                            {
                                // Name, Alias and ReportingUOMId are copied even when unchanged,
                                // because they also feed PItem's Item, ItemAlias and REPORTINGUOM
                                // columns and the item's sequence strings.
                                newValue = drDM["NewValue"].ToString();
                                dr[colName] = newValue;
                                if (drPItem.Table.Columns.Contains("Item"))
                                {
                                    drPItem["Item"] = newValue;
                                }
                                if (drPItem.Table.Columns.Contains("ITEMSEQUENCE"))
                                {
                                    // The item's own name sequence uses seqNo, e.g. '{0042}' plus
                                    // the name; ITEMALIASSEQUENCE below is built the same way from
                                    // the alias.
                                    selectText = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + seqNo + " AS VARCHAR),3)," + colCount + ") + '}' + '" + EscapeSqlValue(newValue) + "'";
                                    subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                    drPItem["ITEMSEQUENCE"] = subGroupName;
                                }
                            }
                            else if (desigId.ToUpper() == "ITEMMASTER" && colName.ToUpper() == "ALIAS")
                            {
                                newValue = drDM["NewValue"].ToString();
                                dr[colName] = newValue;
                                if (drPItem.Table.Columns.Contains("ItemAlias"))
                                {
                                    drPItem["ItemAlias"] = newValue;
                                }
                                if (drPItem.Table.Columns.Contains("ITEMALIASSEQUENCE"))
                                {
                                    selectText = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + seqNo + " AS VARCHAR),3)," + colCount + ") + '}' + '" + EscapeSqlValue(newValue) + "'";
                                    subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                    drPItem["ITEMALIASSEQUENCE"] = subGroupName;
                                }
                            }
                            else if (desigId.ToUpper() == "ITEMMASTER" && colName.ToUpper() == "REPORTINGUOMID")
                            {
                                newValue = drDM["NewValue"].ToString();
                                dr[colName] = newValue;
                                if (drPItem.Table.Columns.Contains(colName))
                                {
                                    drPItem[colName] = newValue;
                                }
                                if (drPItem.Table.Columns.Contains("REPORTINGUOM"))
                                {
                                    // PItem stores the UOM description looked up from uommaster,
                                    // while the item table keeps the id.
                                    selectText = "select UOMDescription from uommaster where id='" + EscapeSqlValue(newValue) + "'";
                                    subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                                    drPItem["REPORTINGUOM"] = subGroupName;
                                }
                            }
                            else if (drDM["OldValue"].ToString().Trim() != drDM["NewValue"].ToString().Trim())
                            {
                                // Remaining columns are written only when the trimmed value
                                // changed, and are mirrored into a PItem column of the same name
                                // when one exists.
                                dr[colName] = drDM["NewValue"].ToString();
                                if (drPItem.Table.Columns.Contains(colName))
                                {
                                    drPItem[colName] = drDM["NewValue"].ToString();
                                }
                            }
                        }
                        dtGroupData.Rows.Add(dr);
                    }
                }
                // The table is added even when no value was set, so each distinct TableName ends
                // up as one uppercase-named table in dsItemMaster.
                dsItemMaster.Tables.Add(dtGroupData);
            }
            // From here the flattened row is dtPItem.Rows[0], which the BPC code below writes
            // through.
            dtPItem.Rows.Add(drPItem);

            // UOM rows without a formula, in id order; their count decides how many ITEMBPC levels
            // are generated.
            DataSet dsItemBPC = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");

            // ITEMBPC rows are generated only when the changes did not already supply that table.
            if (!dsItemMaster.Tables.Contains("ITEMBPC"))
            {
                //To Get table Columns
                selectText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                DataSet dsBPCCol = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", selectText);
                DataTable dtItemBPC = new DataTable();
                dtItemBPC.TableName = "ITEMBPC";
                for (int i = 0; i < dsBPCCol.Tables[0].Rows.Count; i++)
                {
                    dtItemBPC.Columns.Add(dsBPCCol.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }

                // The loop starts at 1, so N formula-less UOM rows give N-1 levels: with 3 rows,
                // level 1 gets ITEMMASTER's BottlePerCase (also PItem BPC), and level 2 gets BPC 1
                // while PItem BPC1 gets BottlePerCase. With 0 or 1 rows no level is made. Any
                // generated level needs an ITEMMASTER table with a BottlePerCase column and a row.
                for (int i = 1; i < dsItemBPC.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = dtItemBPC.NewRow();
                    dr["LevelId"] = i.ToString();
                    dr["ItemId"] = strItemMasterId;
                    if (i == 1)
                    {
                        dr["BPC"] = dsItemMaster.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                        if (dtPItem.Columns.Contains("BPC"))
                        {
                            dtPItem.Rows[0]["BPC"] = dsItemMaster.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                        }
                    }
                    else
                    {
                        dr["BPC"] = "1";
                        if (dtPItem.Columns.Contains("BPC" + (i - 1).ToString()))
                        {
                            dtPItem.Rows[0]["BPC" + (i - 1).ToString()] = dsItemMaster.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                        }
                    }
                    dtItemBPC.Rows.Add(dr);
                }

                dsItemMaster.Tables.Add(dtItemBPC);
            }

            //Inserting Values into Respective tables

            dmCmd.Connection = dmlTran.Connection;
            // All statements from here run on the caller's transaction through this one reused
            // command.
            dmCmd.Transaction = dmlTran;

            // One INSERT per shaped row, in the order the tables were added, with the generated
            // ITEMBPC last. pItemColumns and pItemValues accumulate across all tables for the
            // final PItem insert.
            for (int j = 0; j < dsItemMaster.Tables.Count; j++)
            {
                for (int r = 0; r < dsItemMaster.Tables[j].Rows.Count; r++)
                {
                    colNames = string.Empty;
                    trnsValues = string.Empty;
                    // Per-row buffers: colNames and trnsValues become the INSERT column and value
                    // lists, and trans becomes the audit text; each piece ends in a comma that is
                    // trimmed afterwards.
                    trans = "";
                    selectText = string.Empty;

                    for (int l = 0; l < dsItemMaster.Tables[j].Columns.Count; l++)
                    {
                        // Same precedence as above: ITEMMASTER.ID and any ITEMID column always
                        // take strItemMasterId, even when the shaped row left them blank. ITEMID,
                        // never ID, is also queued for PItem.
                        if (dsItemMaster.Tables[j].TableName.ToUpper() == "ITEMMASTER" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "ID" || dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "ITEMID")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + EscapeSqlValue(strItemMasterId) + "',";

                            if (dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() != "ID" && drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + "'" + EscapeSqlValue(strItemMasterId) + "',";
                            }
                        }
                        else if (dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "LASTEDITDATE")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            // Timestamps come from the database clock through getdate(), not from
                            // the shaped row.
                            trnsValues = trnsValues + "getdate(),";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "EDITEDBY")
                        {
                            // QueryString["Id"] is null when the parameter is absent, and null !=
                            // "" holds, so only an explicitly empty Id selects the
                            // CREATEDBY/CREATEDDATE branches; otherwise EDITEDBY, DELETEDBY,
                            // DELETEDDATE and DELETEFLAG are filled. Table columns get
                            // "sessionId|userId", while PItem gets the bare user id without
                            // quotes.
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]) + "',";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + Convert.ToString(Session["UserId"]) + ",";
                            }
                        }
                        else if (Request.QueryString["Id"] == "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "CREATEDBY")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]) + "',";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + Convert.ToString(Session["UserId"]) + ",";
                            }
                        }
                        else if (Request.QueryString["Id"] == "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "CREATEDDATE")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "getdate(),";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "DELETEDBY")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]) + "',";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + Convert.ToString(Session["UserId"]) + ",";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "DELETEDDATE")
                        {
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "getdate(),";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() == "DELETEFLAG")
                        {
                            // DELETEFLAG is written as '1' whenever the Id parameter is not an
                            // empty string.
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'1',";
                            if (drPItem.Table.Columns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName) && !pItemColumns.Contains(dsItemMaster.Tables[j].Columns[l].ColumnName))
                            {
                                pItemColumns = pItemColumns + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                pItemValues = pItemValues + "'1',";
                            }
                        }
                        else if (dsItemMaster.Tables[j].TableName.ToUpper() == "ITEMBPC")
                        {
                            // ITEMBPC rows write every column, blanks included, and log each one.
                            selectText = string.Empty;
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + EscapeSqlValue(dsItemMaster.Tables[j].Rows[r][l].ToString()) + "',";
                            trans = trans + dsItemMaster.Tables[j].Columns[l].ColumnName + " : " + dsItemMaster.Tables[j].Rows[r][l].ToString() + ",";
                        }
                        else if (dsItemMaster.Tables[j].Rows[r][l].ToString() != "")
                        {
                            // Non-blank values are written and logged as "Column : value".
                            newValue = dsItemMaster.Tables[j].Rows[r][l].ToString();
                            colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                            trnsValues = trnsValues + "'" + EscapeSqlValue(newValue) + "',";
                            trans = trans + dsItemMaster.Tables[j].Columns[l].ColumnName + " : " + newValue + ",";
                        }
                        else
                        {
                            // A blank column is written as '' only if the
                            // MasterColumnWithBlankValue setting lists it; otherwise it is left
                            // out of the INSERT and the database decides its value. The setting is
                            // read again for each blank cell.
                            selectText = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                            subGroupName = subGroupName.ToUpper();
                            if (!subGroupName.StartsWith(","))
                            {
                                // Wrapping the list in commas makes the test match whole names: a
                                // setting of "Remarks,Code" becomes ",REMARKS,CODE,", which
                                // matches ",CODE," but not a column named CODES.
                                subGroupName = "," + subGroupName;
                            }
                            if (!subGroupName.EndsWith(","))
                            {
                                subGroupName = subGroupName + ",";
                            }
                            if (subGroupName.Contains("," + dsItemMaster.Tables[j].Columns[l].ColumnName.ToUpper() + ","))
                            {
                                newValue = dsItemMaster.Tables[j].Rows[r][l].ToString();
                                colNames = colNames + dsItemMaster.Tables[j].Columns[l].ColumnName + ",";
                                trnsValues = trnsValues + "'" + EscapeSqlValue(newValue) + "',";
                                trans = trans + dsItemMaster.Tables[j].Columns[l].ColumnName + " : " + newValue + ",";
                            }
                        }
                    }

                    // Drop the trailing comma each list carries; an empty list stays empty.
                    if (colNames.Length > 0)
                    {
                        colNames = colNames.Substring(0, colNames.Length - 1);
                    }
                    if (trnsValues.Length > 0)
                    {
                        trnsValues = trnsValues.Substring(0, trnsValues.Length - 1);
                    }
                    if (trans.Length > 0)
                    {
                        trans = trans.Substring(0, trans.Length - 1);
                    }

                    selectText = string.Empty;
                    // DETAILS and ITEMBPC rows are inserted only if no row with the same ItemId
                    // and GroupId, or ItemId and LevelId, already exists; the count runs inside
                    // the transaction, so it sees rows inserted earlier in this call.
                    if (dsItemMaster.Tables[j].TableName.ToUpper().Contains("DETAILS") || dsItemMaster.Tables[j].TableName.ToUpper() == "ITEMBPC")
                    {
                        tableCount = "";
                        if (dsItemMaster.Tables[j].TableName.ToUpper().Contains("DETAILS"))
                        {
                            selectText = "select count(*) from " + dsItemMaster.Tables[j].TableName + " where Itemid ='" + EscapeSqlValue(strItemMasterId) + "' and groupid = '" + EscapeSqlValue(dsItemMaster.Tables[j].Rows[r]["GroupId"].ToString()) + "'";

                            dmCmd.CommandText = selectText;
                            dmCmd.CommandTimeout = 0;
                            object objSubGrp = dmCmd.ExecuteScalar();
                            if (objSubGrp != null && objSubGrp != DBNull.Value)
                            {
                                tableCount = objSubGrp.ToString();
                            }
                        }
                        else if (dsItemMaster.Tables[j].TableName.ToUpper().Contains("ITEMBPC"))
                        {
                            selectText = "select count(*) from " + dsItemMaster.Tables[j].TableName + " where Itemid ='" + EscapeSqlValue(strItemMasterId) + "' and LevelId = '" + EscapeSqlValue(dsItemMaster.Tables[j].Rows[r]["LevelId"].ToString()) + "'";

                            dmCmd.CommandText = selectText;
                            dmCmd.CommandTimeout = 0;
                            object objItemBPC = dmCmd.ExecuteScalar();
                            if (objItemBPC != null && objItemBPC != DBNull.Value)
                            {
                                tableCount = objItemBPC.ToString();
                            }
                        }

                        selectText = string.Empty;

                        // tableCount stays "" when the count returns nothing, and then no insert
                        // happens; a count above 0 skips the row too.
                        if (tableCount == "0" && colNames != "")
                        {
                            selectText = "Insert into " + dsItemMaster.Tables[j].TableName + " (" + colNames + ") Values(" + trnsValues + ") ";
                        }
                    }
                    else if (colNames != "")
                    {
                        // Other tables are inserted whenever at least one column was collected,
                        // with no existence check.
                        selectText = "Insert into " + dsItemMaster.Tables[j].TableName + " (" + colNames + ") Values(" + trnsValues + ") ";
                    }


                    if (selectText != "")
                    {
                        dmCmd.CommandText = selectText;
                        dmCmd.CommandTimeout = 0;
                        dmCmd.ExecuteNonQuery();
                        // A row whose only columns came from the fixed branches (ids, dates,
                        // users) has empty trans, so it is inserted without an audit entry.
                        if (trans != "")
                        {
                            trans = "Insert " + dsItemMaster.Tables[j].TableName + " through DistributorDetails page with values," + trans;
                            // The audit row records session, user and change text, with the time
                            // stored as text via CONVERT style 120 (yyyy-mm-dd hh:mi:ss).
                            selectText = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + EscapeSqlValue(Convert.ToString(Session["UserId"])) + "','" + EscapeSqlValue(trans) + "',convert(varchar,getdate(),120))";
                            dmCmd.CommandText = selectText;
                            dmCmd.ExecuteNonQuery();
                        }
                        selectText = string.Empty;
                    }
                }
            }

            selectText = string.Empty;

            //PItem records

            for (int i = 0; i < dtPItem.Columns.Count; i++)
            {
                // Columns already queued during the table inserts are not added again; the rest
                // take the flattened row's value, and blanks are kept only when
                // MasterColumnWithBlankValue lists them.
                if (!pItemColumns.Contains(dtPItem.Columns[i].ColumnName + ","))
                {
                    if (dtPItem.Rows[0][i].ToString() != "")
                    {
                        pItemColumns = pItemColumns + dtPItem.Columns[i].ColumnName + ",";
                        pItemValues = pItemValues + "'" + EscapeSqlValue(dtPItem.Rows[0][i].ToString()) + "',";
                    }
                    else
                    {
                        selectText = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        subGroupName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], selectText);
                        subGroupName = subGroupName.ToUpper();
                        if (!subGroupName.StartsWith(","))
                        {
                            subGroupName = "," + subGroupName;
                        }
                        if (!subGroupName.EndsWith(","))
                        {
                            subGroupName = subGroupName + ",";
                        }
                        if (subGroupName.Contains("," + dtPItem.Columns[i].ColumnName.ToUpper() + ","))
                        {
                            pItemColumns = pItemColumns + dtPItem.Columns[i].ColumnName + ",";
                            pItemValues = pItemValues + "'" + EscapeSqlValue(dtPItem.Rows[0][i].ToString()) + "',";
                        }
                    }
                }
            }

            if (pItemColumns.Length > 0)
            {
                pItemColumns = pItemColumns.Substring(0, pItemColumns.Length - 1);
            }
            if (pItemValues.Length > 0)
            {
                pItemValues = pItemValues.Substring(0, pItemValues.Length - 1);
            }

            if (pItemColumns != "")
            {
                // PItem and PItemMaster receive identical column and value lists.
                selectText = "Insert into PItem (" + pItemColumns + ") Values(" + pItemValues + ") ";
            }

            if (selectText != "")
            {
                dmCmd.CommandText = selectText;
                dmCmd.CommandTimeout = 0;
                dmCmd.ExecuteNonQuery();
            }

            if (pItemColumns != "")
            {
                selectText = "Insert into PItemMaster (" + pItemColumns + ") Values(" + pItemValues + ") ";
            }

            if (selectText != "")
            {
                dmCmd.CommandText = selectText;
                dmCmd.CommandTimeout = 0;
                dmCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            // Logs the exception and the last SQL text built, then wraps and rethrows; undoing the
            // transaction is left to the caller.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", selectText);

            throw new Exception("Error while creating Unknown Product for Distributor.", ex);
        }
        return true;
    }
}
