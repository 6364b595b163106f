/*
 * Copies a product's changed field values into an item master table, its detail tables, an ITEMBPC
 * level table and one flattened PItem row, all as INSERT statements run on the caller's ODBC
 * transaction. Each input row names a target table and column, with an old and new value and, for
 * detail tables, a group id. Each target table's columns are read from INFORMATION_SCHEMA, so rows
 * are built column by column to match the database. While those rows are built, a single PItem row
 * collects matching values, looked-up names and aliases, and brace-prefixed sequence strings.
 * Inserts run table by table, each followed by an auditlog row, and the PItem insert runs last
 * because it reuses id and audit columns gathered during the earlier inserts.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Builds and inserts the rows for item strItemMasterId from the change list dtItemMasterInfo.
    /// Its rows need TableName, ColumnName, OldValue and NewValue columns, plus GroupId for tables
    /// whose name contains DETAILS. Every write goes through dmlTran and is committed or rolled
    /// back by the caller, while the lookups through dmGen use the configured connection string
    /// instead. The method returns true when it completes and throws on any error, so false is
    /// never returned.
    /// </summary>
    private bool UpdateProductMaster(DataTable dtItemMasterInfo, string strItemMasterId, OdbcTransaction dmlTran)
    {
        Boolean blResult = true;

        string strTableName = string.Empty;
        string strSql = string.Empty;
        string strUpdateMode = string.Empty;
        // Holds one table per target table name, plus the generated ITEMBPC table when one is
        // needed; its table order is the order of the inserts below.
        DataSet dsProductInfo = new DataSet();
        DataTable dtPItem = new DataTable();
        string strFieldName = string.Empty;
        string strColumns = string.Empty;
        string strValues = string.Empty;
        string strLogValues = string.Empty;
        DataSet dsTemp = new DataSet();
        string strCountValue = string.Empty;
        // Values list paired with strMainSql, built in the same order so each value lines up with
        // its PItem column.
        string strFiledId = string.Empty;
        // Column list for the final PItem insert. The per-table insert loop adds id and audit
        // columns to it, and the last section skips any PItem column already named here.
        string strMainSql = string.Empty;
        string strValue = string.Empty;
        // Number of digits in the largest numeric itemmaster id, used as the RIGHT width of every
        // sequence prefix. It stays 0 when the query returns an empty string, and a width of 0
        // makes each prefix an empty pair of braces.
        int trancate = 0;
        string lengthDigit = string.Empty;

        OdbcCommand dmlCmd = new OdbcCommand();
        string intMaxId = string.Empty;
        // Display order given to the new item. It also feeds the sequence prefix of names that
        // have no sequence stored in PItem yet.
        int maxDisplayId = 1;
        try
        {
            #region Generate Max Id Length

            // Example: a largest id of 1234 has length 4, so sequence prefixes such as {0012} are
            // four digits wide.
            strSql = "select len(max(cast(id as int))) from itemmaster";
            // These lookups go through dmGen with the connection string from configuration, not
            // through dmlTran.
            lengthDigit = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            if (lengthDigit != "")
            {
                trancate = Convert.ToInt32(lengthDigit);
            }

            #endregion

            strSql = "SELECT MAX(DISPLAYORDER) FROM ITEMMASTER";
            intMaxId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            // A maximum of 41 gives display order 42; an empty result leaves the display order at
            // 1.
            if (intMaxId != "")
            {
                maxDisplayId = Convert.ToInt32(intMaxId);
                maxDisplayId = maxDisplayId+1;
            }
            else
            {
                maxDisplayId = 1;
            }

            #region Add a Blank rows with Columns of PItem Table

            // PItem's column names come from INFORMATION_SCHEMA so the flattened row dr2 can hold
            // any column that table has. Every later write into dr2 first checks Columns.Contains,
            // so names absent from PItem are skipped.
            strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PItem'";
            DataSet dsPItemColumns = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

            DataTable dtTempPItem = new DataTable();
            dtTempPItem.TableName = "PItem";
            for (int intColumnsCount = 0; intColumnsCount < dsPItemColumns.Tables[0].Rows.Count; intColumnsCount++)
            {
                dtTempPItem.Columns.Add(dsPItemColumns.Tables[0].Rows[intColumnsCount]["COLUMN_NAME"].ToString());
            }

            // dr2 is created now but added to dtTempPItem only after the table loop, so every
            // branch below fills the same single row.
            DataRow dr2 = dtTempPItem.NewRow();

            #endregion

            // Walks each distinct TableName in the change list; the distinct list is rebuilt from
            // DefaultView each time the loop reads it.
            for (int intTablesCount = 0; intTablesCount < dtItemMasterInfo.DefaultView.ToTable(true, "TableName").Rows.Count; intTablesCount++)
            {
                // The name is upper-cased here, so the dsProductInfo tables carry upper-case
                // names, and later lookups such as Tables["ITEMMASTER"] depend on that.
                strTableName = dtItemMasterInfo.DefaultView.ToTable(true, "TableName").Rows[intTablesCount][0].ToString().ToUpper();

                #region Fill Table with blank row
                // Change rows for this table, selected with the upper-cased name.
                DataRow[] rows = dtItemMasterInfo.Select("TableName = '" + strTableName + "'");

                // The target table's own columns are loaded so that dtPItem has exactly the column
                // names the database has. A ColumnName in the change list that is not among them
                // makes the row assignment below throw, which ends in the catch block.
                strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName.Replace("'", "''") + "'";
                DataSet dsColumns = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                // A fresh table per target, so the column sets of different targets never mix.
                dtPItem = new DataTable();
                dtPItem.TableName = strTableName;
                for (int intColumnsCount = 0; intColumnsCount < dsColumns.Tables[0].Rows.Count; intColumnsCount++)
                {
                    dtPItem.Columns.Add(dsColumns.Tables[0].Rows[intColumnsCount]["COLUMN_NAME"].ToString());
                }
                #endregion

                // When no change rows match, dtPItem stays empty. It is still added to
                // dsProductInfo, and the insert loop then has no rows to write for it.
                if (rows.Length >= 1)
                {
                    // Tables whose upper-cased name contains DETAILS are keyed by item and group.
                    // Each changed field therefore becomes its own row, carrying only that field,
                    // GroupId and ItemId.
                    if (strTableName.ToUpper().Contains("DETAILS"))
                    {
                        #region Copy ItemBranchDetails or ItemMasterDetails Tables with Changed Values
                        foreach (DataRow dr3 in rows)
                        {
                            strFieldName = dr3["ColumnName"].ToString();

                            // Unchanged values, compared after trimming, produce no detail row and
                            // leave dr2 untouched.
                            if (dr3["OldValue"].ToString().Trim() != dr3["NewValue"].ToString().Trim())
                            {
                                DataRow dr = dtPItem.NewRow();
                                dr[strFieldName] = dr3["NewValue"].ToString();
                                dr["GroupId"] = dr3["GroupId"].ToString().ToUpper();
                                dr["ItemId"] = strItemMasterId;
                                dtPItem.Rows.Add(dr);

                                // The group id names the PItem columns to fill. For a group X
                                // these are XId, X, XAlias, XALIASSEQUENCE and XSEQUENCE, and each
                                // is filled only if PItem has it.
                                strUpdateMode = dr3["GroupId"].ToString().Trim();
                                if (dr2.Table.Columns.Contains(strUpdateMode + "Id"))
                                {
                                    dr2[strUpdateMode + "Id"] = dr3["NewValue"].ToString();
                                    // The new value is treated as a subgroupmaster id, whose Name
                                    // and Alias fill the matching PItem text columns. An empty new
                                    // value sets only the id column to an empty string and skips
                                    // every lookup below.
                                    if (dr3["NewValue"].ToString() != "")
                                    {
                                        strSql = "Select Name,Alias from subgroupmaster where id='" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                        dsTemp = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                                        if (dr2.Table.Columns.Contains(strUpdateMode))
                                        {
                                            dr2[strUpdateMode] = dsTemp.Tables[0].Rows[0]["Name"].ToString();
                                        }
                                        if (dr2.Table.Columns.Contains(strUpdateMode + "Alias"))
                                        {
                                            dr2[strUpdateMode + "Alias"] = dsTemp.Tables[0].Rows[0]["Alias"].ToString();
                                        }

                                        #region Pack Size & Item Size 

                                        // Item sizes take their ordering from the SIZESEQUENCE
                                        // table, keyed by subgroup id, rather than from this
                                        // item's display order.
                                        if (strUpdateMode.ToUpper() == "ITEMSIZE")
                                        {
                                            if (dr2.Table.Columns.Contains("SIZESEQUENCE"))
                                            {
                                                strSql = "SELECT A.SEQUENCE FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                dr2["SIZESEQUENCE"] = strValue;
                                            }
                                            if (dr2.Table.Columns.Contains(strUpdateMode.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // Worked example: SEQUENCE 7 with trancate 4 gives
                                                // '000007' repeated three times, whose rightmost
                                                // four characters are 0007. The stored value is
                                                // {0007} followed by the alias.
                                                strSql = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + trancate + ") + '}' + '" + dsTemp.Tables[0].Rows[0]["Alias"].ToString().Replace("'", "''") + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                dr2[strUpdateMode.ToUpper() + "ALIASSEQUENCE"] = strValue;
                                            }
                                            if (dr2.Table.Columns.Contains(strUpdateMode.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same prefix as above, followed by the subgroup
                                                // name instead of its alias.
                                                strSql = "SELECT '{' +  RIGHT(REPLICATE('00000'+ cast(cast(A.SEQUENCE as int) as varchar),3)," + trancate + ") + '}' + '" + dsTemp.Tables[0].Rows[0]["Name"].ToString().Replace("'", "''") + "' FROM (SELECT SUBGROUPID,SEQUENCE FROM SIZESEQUENCE) AS A WHERE A.SUBGROUPID = '" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                dr2[strUpdateMode.ToUpper() + "SEQUENCE"] = strValue;
                                            }
                                        }
                                        else
                                        {
                                            // Other groups reuse the sequence string already
                                            // stored on a PItem row with the same group id, so
                                            // items in one subgroup share its prefix. A new string
                                            // is built from maxDisplayId only when none is found.
                                            if (dr2.Table.Columns.Contains(strUpdateMode.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                strSql = "SELECT  TOP 1 " + strUpdateMode.ToUpper() + "ALIASSEQUENCE FROM PITEM WHERE " + strUpdateMode.ToUpper() + "ID = '" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                if (strValue == "")
                                                {
                                                    // Example: maxDisplayId 42 with trancate 4 gives
                                                    // {0042} followed by the alias.
                                                    strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" +maxDisplayId+ " AS VARCHAR),3)," + trancate + ") + '}' + '" + dsTemp.Tables[0].Rows[0]["Alias"].ToString().Replace("'", "''") + "'";
                                                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                }
                                                dr2[strUpdateMode.ToUpper() + "ALIASSEQUENCE"] = strValue;
                                            }
                                            if (dr2.Table.Columns.Contains(strUpdateMode.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same reuse-or-build rule as above, applied to the
                                                // name-based sequence column.
                                                strSql = "SELECT  TOP 1 " + strUpdateMode.ToUpper() + "SEQUENCE FROM PITEM WHERE " + strUpdateMode.ToUpper() + "ID = '" + dr3["NewValue"].ToString().Replace("'", "''") + "'";
                                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                if (strValue == "")
                                                {
                                                    strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + maxDisplayId + " AS VARCHAR),3)," + trancate + ") + '}' + '" + dsTemp.Tables[0].Rows[0]["Name"].ToString().Replace("'", "''") + "'";
                                                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                                }
                                                dr2[strUpdateMode.ToUpper() + "SEQUENCE"] = strValue;
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region Copy all Tables with Changed Values
                        // Non-detail tables such as ITEMMASTER get one row holding all of their
                        // listed fields.
                        DataRow dr = dtPItem.NewRow();

                        // The new item is placed after every existing one; this assignment
                        // requires ITEMMASTER to have a DisplayOrder column.
                        if(strTableName.ToUpper().Trim() == "ITEMMASTER")
                        {
                            dr["DisplayOrder"] = Convert.ToString(maxDisplayId);
                        }

                        foreach (DataRow dr3 in rows)
                        {
                            strFieldName = dr3["ColumnName"].ToString();

                            // Because && binds tighter than ||, this matches ID only in ITEMMASTER
                            // but ITEMID in any table. In both cases the value written is
                            // strItemMasterId, not NewValue, and PItem's ITEMID gets the same id.
                            if (strTableName.ToUpper() == "ITEMMASTER" && (strFieldName.ToUpper() == "ID") || strFieldName.ToUpper() == "ITEMID")
                            {
                                dr[strFieldName] = strItemMasterId;

                                if (dr2.Table.Columns.Contains("ITEMID"))
                                {
                                    dr2["ITEMID"] = strItemMasterId;
                                }
                            }
                            else if (strTableName.ToUpper() == "ITEMMASTER" && (strFieldName.ToUpper() == "NAME"))
                            {
                                // Name, Alias and ReportingUOMId of ITEMMASTER are copied whenever
                                // they appear in the change list, even if unchanged, so PItem
                                // receives the item text and its sequence strings.
                                strValue = dr3["NewValue"].ToString();
                                dr[strFieldName] = strValue;

                                if (dr2.Table.Columns.Contains("Item"))
                                {
                                    dr2["Item"] = strValue;
                                }
                                if (dr2.Table.Columns.Contains("ITEMSEQUENCE"))
                                {
                                    // The item's sequence string uses the new display order, for
                                    // example {0042} followed by the name. strValue is reused for
                                    // the result only after dr and the Item column already hold
                                    // the plain name.
                                    strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + maxDisplayId + " AS VARCHAR),3)," + trancate + ") + '}' + '" + strValue.Replace("'", "''") + "'";
                                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                    dr2["ITEMSEQUENCE"] = strValue;
                                }
                            }
                            else if (strTableName.ToUpper() == "ITEMMASTER" && (strFieldName.ToUpper() == "ALIAS"))
                            {
                                strValue = dr3["NewValue"].ToString();
                                dr[strFieldName] = strValue;

                                if (dr2.Table.Columns.Contains("ItemAlias"))
                                {
                                    dr2["ItemAlias"] = strValue;
                                }
                                if (dr2.Table.Columns.Contains("ITEMALIASSEQUENCE"))
                                {
                                    // Same pattern as the name: the alias, prefixed by the
                                    // display-order braces.
                                    strSql = "SELECT '{' + RIGHT(REPLICATE('00000'+ CAST(" + maxDisplayId + " AS VARCHAR),3)," + trancate + ") + '}' + '" + strValue.Replace("'", "''") + "'";
                                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                    dr2["ITEMALIASSEQUENCE"] = strValue;
                                }
                            }
                            else if (strTableName.ToUpper() == "ITEMMASTER" && (strFieldName.ToUpper() == "REPORTINGUOMID"))
                            {
                                strValue = dr3["NewValue"].ToString();
                                dr[strFieldName] = strValue;

                                if (dr2.Table.Columns.Contains(strFieldName))
                                {
                                    dr2[strFieldName] = strValue;
                                }

                                if (dr2.Table.Columns.Contains("REPORTINGUOM"))
                                {
                                    // The UOM id is resolved to its description for PItem's text
                                    // column; strUpdateMode only holds the result here.
                                    strSql = "select UOMDescription from uommaster where id='" + strValue.Replace("'", "''") + "'";
                                    strUpdateMode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                    dr2["REPORTINGUOM"] = strUpdateMode;
                                }
                            }
                            else if (dr3["OldValue"].ToString().Trim() != dr3["NewValue"].ToString().Trim())
                            {
                                // Any other field is copied only when its trimmed value changed.
                                // It goes into both this table's row and the PItem column of the
                                // same name.
                                dr[strFieldName] = dr3["NewValue"].ToString();
                                if (dr2.Table.Columns.Contains(strFieldName))
                                {
                                    dr2[strFieldName] = dr3["NewValue"].ToString();
                                }
                            }
                        }
                        dtPItem.Rows.Add(dr);
                        #endregion
                    }
                }

                dsProductInfo.Tables.Add(dtPItem);

            }

            // dr2 is complete only now, after every table has contributed, so dtTempPItem.Rows[0]
            // can be read and written from here on.
            dtTempPItem.Rows.Add(dr2);

            #region Copy ItemBPC Table Blank and Equals to Uom level

            // Base UOM levels are the UOMMaster rows with no formula, ordered by id; their count
            // sets how many ITEMBPC levels are created.
            DataSet dsLevel = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMMaster where formula is null order by id");

            // Default pack levels are generated only when the change list supplied no ITEMBPC
            // table of its own.
            if (!dsProductInfo.Tables.Contains("ITEMBPC"))
            {
                #region Add rows with Columns of ItemBPC Table

                strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'ITEMBPC'";
                DataSet dsItemBpc = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                DataTable dtTempItemBpc = new DataTable();
                dtTempItemBpc.TableName = "ITEMBPC";
                for (int intColumnsCount = 0; intColumnsCount < dsItemBpc.Tables[0].Rows.Count; intColumnsCount++)
                {
                    dtTempItemBpc.Columns.Add(dsItemBpc.Tables[0].Rows[intColumnsCount]["COLUMN_NAME"].ToString());
                }


                // Numbering starts at 1, so n base units give n-1 level rows. Example with three
                // units: level 1 gets BPC = BottlePerCase and sets PItem.BPC, and level 2 gets BPC
                // 1 and sets PItem.BPC1 to BottlePerCase.
                for (int i = 1; i < dsLevel.Tables[0].Rows.Count; i++)
                {
                    DataRow drItemBpc = dtTempItemBpc.NewRow();
                    drItemBpc["LevelId"] = i.ToString();
                    drItemBpc["ItemId"] = strItemMasterId;
                    if (i == 1)
                    {
                        // This needs an ITEMMASTER table with at least one row and a BottlePerCase
                        // column in dsProductInfo.
                        drItemBpc["BPC"] = dsProductInfo.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                        if (dtTempPItem.Columns.Contains("BPC"))
                            dtTempPItem.Rows[0]["BPC"] = dsProductInfo.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                    }
                    else
                    {
                        drItemBpc["BPC"] = "1";
                        if (dtTempPItem.Columns.Contains("BPC" + (i - 1).ToString()))
                            dtTempPItem.Rows[0]["BPC" + (i - 1).ToString()] = dsProductInfo.Tables["ITEMMASTER"].Rows[0]["BottlePerCase"].ToString();
                    }
                    dtTempItemBpc.Rows.Add(drItemBpc);
                }
                dsProductInfo.Tables.Add(dtTempItemBpc);

                #endregion
            }

            #endregion

            // From here every command shares the caller's connection and transaction, so the count
            // checks below see rows inserted earlier in this call.
            dmlCmd.Connection = dmlTran.Connection;
            dmlCmd.Transaction = dmlTran;

            // Each row of each table becomes one INSERT built from its collected columns.
            for (int intTablesCount = 0; intTablesCount < dsProductInfo.Tables.Count; intTablesCount++)
            {
                for (int introwCount = 0; introwCount < dsProductInfo.Tables[intTablesCount].Rows.Count; introwCount++)
                {
                    strColumns = string.Empty;
                    strValues = string.Empty;
                    strLogValues = "";
                    strSql = string.Empty;

                    #region Build Columns and Values to Insert into Respective Tables

                    // For each column the first matching rule wins: item id, then the audit
                    // columns, then ITEMBPC, then ordinary values. The id and audit rules also
                    // copy the column into the PItem lists when PItem has it and strMainSql does
                    // not already contain its name.
                    for (int intColCount = 0; intColCount < dsProductInfo.Tables[intTablesCount].Columns.Count; intColCount++)
                    {
                        // Id values are set to strItemMasterId whatever the row holds.
                        if ((dsProductInfo.Tables[intTablesCount].TableName.ToUpper() == "ITEMMASTER" && (dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "ID") || (dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "ITEMID")))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "'" + strItemMasterId.Replace("'", "''") + "',";

                            #region Copy ID To ItemID in other Tables

                            // The ID column itself is not copied to PItem; only ITEMID is.
                            if ((dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() != "ID") && dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "'" + strItemMasterId.Replace("'", "''") + "',";
                            }
                            #endregion

                        }
                        else if ((dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "LASTEDITDATE"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "getdate()" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "getdate()" + ",";
                            }
                            #endregion

                        }
                        else if ((Request.QueryString["Id"] != "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "EDITEDBY"))
                        {
                            // A missing Id query parameter is null, which is != "" but not == "".
                            // So it takes the edited and deleted branches and skips CREATEDBY and
                            // CREATEDDATE.
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            // The audit-by value joins the session id and the user id with a pipe;
                            // the PItem copy below holds QuoteLiteral of the user id alone.
                            strValues = strValues + "'" + Session.SessionID + "|" + (string)(Session["UserId"]) + "'" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "'" + QuoteLiteral((string)Session["UserId"]) + "',";
                            }
                            #endregion
                        }
                        else if ((Request.QueryString["Id"] == "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "CREATEDBY"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "'" + Session.SessionID + "|" + (string)(Session["UserId"]) + "'" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "'" + QuoteLiteral((string)Session["UserId"]) + "',";
                            }
                            #endregion
                        }
                        else if ((Request.QueryString["Id"] == "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "CREATEDDATE"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "getdate()" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "getdate()" + ",";
                            }
                            #endregion
                        }
                        else if ((Request.QueryString["Id"] != "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "DELETEDBY"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "'" + Session.SessionID + "|" + (string)(Session["UserId"]) + "'" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "'" + QuoteLiteral((string)Session["UserId"]) + "',";
                            }
                            #endregion
                        }
                        else if ((Request.QueryString["Id"] != "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "DELETEDDATE"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "getdate()" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "getdate()" + ",";
                            }
                            #endregion
                        }
                        else if ((Request.QueryString["Id"] != "" && dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() == "DELETEFLAG"))
                        {
                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            // DELETEFLAG gets '1' under the same condition as EDITEDBY.
                            strValues = strValues + "'1'" + ",";

                            #region Copy ID To ItemID in other Tables
                            if (dr2.Table.Columns.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName) && !strMainSql.Contains(dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName))
                            {
                                strMainSql = strMainSql + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strFiledId = strFiledId + "'1'" + ",";
                            }



                            #endregion
                        }
                        else if (dsProductInfo.Tables[intTablesCount].TableName.ToUpper() == "ITEMBPC")
                        {
                            // ITEMBPC rows write every column, blank ones included as empty
                            // strings, and log each of them.
                            strSql = string.Empty;

                            strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                            strValues = strValues + "'" + dsProductInfo.Tables[intTablesCount].Rows[introwCount][intColCount].ToString().Replace("'", "''") + "'" + ",";
                            strLogValues = strLogValues + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + " : " + dsProductInfo.Tables[intTablesCount].Rows[introwCount][intColCount].ToString() + ",";
                        }
                        else
                        {
                            // In other tables a blank value is left out of the INSERT unless the
                            // settings list names its column.
                            if (dsProductInfo.Tables[intTablesCount].Rows[introwCount][intColCount].ToString() != "")
                            {
                                strValue = dsProductInfo.Tables[intTablesCount].Rows[introwCount][intColCount].ToString();
                                strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                strValues = strValues + "'" + strValue.Replace("'", "''") + "'" + ",";
                                strLogValues = strLogValues + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + " : " + strValue + ",";
                            }
                            else
                            {
                                strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                                strValue = strValue.ToUpper();

                                // The list is wrapped in commas so only whole names match.
                                // Example: a setting of Remarks,Notes becomes ,REMARKS,NOTES,, so
                                // the column Notes matches ,NOTES, while a column Note does not.
                                if (!strValue.StartsWith(","))
                                    strValue = "," + strValue;

                                if (!strValue.EndsWith(","))
                                    strValue = strValue + ",";

                                if (strValue.Contains("," + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName.ToUpper() + ","))
                                {
                                    strValue = dsProductInfo.Tables[intTablesCount].Rows[introwCount][intColCount].ToString();
                                    strColumns = strColumns + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + ",";
                                    strValues = strValues + "'" + strValue.Replace("'", "''") + "'" + ",";
                                    strLogValues = strLogValues + dsProductInfo.Tables[intTablesCount].Columns[intColCount].ColumnName + " : " + strValue + ",";
                                }
                            }
                        }
                    }

                    // Each list was built with a trailing comma, which is removed here.
                    if (strColumns.Length > 0)
                        strColumns = strColumns.Substring(0, strColumns.Length - 1);

                    if (strValues.Length > 0)
                        strValues = strValues.Substring(0, strValues.Length - 1);

                    if (strLogValues.Length > 0)
                        strLogValues = strLogValues.Substring(0, strLogValues.Length - 1);

                    #endregion

                    #region Build Insert Statements

                    strSql = string.Empty;
                    // Detail and ITEMBPC rows are inserted only when no row with the same ItemId
                    // and GroupId, or the same ItemId and LevelId, exists yet. Rows that already
                    // exist are left unchanged.
                    if (dsProductInfo.Tables[intTablesCount].TableName.ToUpper().Contains("DETAILS") || dsProductInfo.Tables[intTablesCount].TableName.ToUpper()=="ITEMBPC")
                    {
                        strCountValue = "";
                        if (dsProductInfo.Tables[intTablesCount].TableName.ToUpper().Contains("DETAILS"))
                        {
                            strSql = "select count(*) from " + dsProductInfo.Tables[intTablesCount].TableName + " where Itemid ='" + strItemMasterId.Replace("'", "''") + "' and groupid = '" + dsProductInfo.Tables[intTablesCount].Rows[introwCount]["GroupId"].ToString().Replace("'", "''") + "'";
                            dmlCmd.CommandText = strSql;
                            dmlCmd.CommandTimeout = 0;
                            Object objmlCmdRecords = dmlCmd.ExecuteScalar();
                            // A null or DBNull count leaves strCountValue empty, which also skips
                            // the insert.
                            if (objmlCmdRecords != null && objmlCmdRecords != DBNull.Value)
                            {
                                strCountValue = objmlCmdRecords.ToString();
                            }
                        }
                        else if (dsProductInfo.Tables[intTablesCount].TableName.ToUpper().Contains("ITEMBPC"))
                        {
                            strSql = "select count(*) from " + dsProductInfo.Tables[intTablesCount].TableName + " where Itemid ='" + strItemMasterId.Replace("'", "''") + "' and LevelId = '" + dsProductInfo.Tables[intTablesCount].Rows[introwCount]["LevelId"].ToString().Replace("'", "''") + "'";
                            dmlCmd.CommandText = strSql;
                            dmlCmd.CommandTimeout = 0;
                            Object objmlCmdRecords = dmlCmd.ExecuteScalar();
                            if (objmlCmdRecords != null && objmlCmdRecords != DBNull.Value)
                            {
                                strCountValue = objmlCmdRecords.ToString();
                            }
                        }


                        strSql = string.Empty;

                        if (strCountValue == "0" && strColumns != "")
                        {
                            strSql = "Insert into " + dsProductInfo.Tables[intTablesCount].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                        }
                    }
                    else if (strColumns != "")
                    {
                        // Other tables get an insert whenever at least one column was collected.
                        strSql = "Insert into " + dsProductInfo.Tables[intTablesCount].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                    }

                    if (strSql != "")
                    {
                        dmlCmd.CommandText = strSql;
                        dmlCmd.CommandTimeout = 0;
                        dmlCmd.ExecuteNonQuery();
                        // Each insert with logged values is followed by an auditlog row in the
                        // same transaction. Style 120 writes the time as yyyy-mm-dd hh:mi:ss text.
                        if (strLogValues != "")
                        {
                            strLogValues = "Insert " + dsProductInfo.Tables[intTablesCount].TableName + " through DistributorDetails page with values," + strLogValues;

                            strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)(Session["UserId"]) + "','" + strLogValues.Replace("'", "''") + "',convert(varchar,getdate(),120))";
                            dmlCmd.CommandText = strSql;
                            dmlCmd.ExecuteNonQuery();
                        }
                    }

                    strSql = string.Empty;
                    #endregion


                }
            }

            #region Insert PItem Row with Collected Column Values

            strSql = string.Empty;
            for (int colCount = 0; colCount < dtTempPItem.Columns.Count; colCount++)
            {
                // Columns already in strMainSql, such as ITEMID and the audit columns, keep their
                // earlier values; the check matches the name followed by a comma.
                if (!strMainSql.Contains(dtTempPItem.Columns[colCount].ColumnName + ",") )
                {
                    if(dtTempPItem.Rows[0][colCount].ToString() != "")
                    {
                        strMainSql = strMainSql + dtTempPItem.Columns[colCount].ColumnName + ",";
                        strFiledId = strFiledId + "'" + dtTempPItem.Rows[0][colCount].ToString().Replace("'", "''") + "',";
                    }
                    else
                    {
                        // Blank PItem values follow the same MasterColumnWithBlankValue rule as
                        // the other tables.
                        strSql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                        strValue = strValue.ToUpper();

                        if (!strValue.StartsWith(","))
                            strValue = "," + strValue;

                        if (!strValue.EndsWith(","))
                            strValue = strValue + ",";

                        if (strValue.Contains("," + dtTempPItem.Columns[colCount].ColumnName.ToUpper() + ","))
                        {
                            strMainSql = strMainSql + dtTempPItem.Columns[colCount].ColumnName + ",";
                            strFiledId = strFiledId + "'" + dtTempPItem.Rows[0][colCount].ToString().Replace("'", "''") + "',";
                        }
                    }
                }
            }
            if (strMainSql.Length > 0)
                strMainSql = strMainSql.Substring(0, strMainSql.Length - 1);

            if (strFiledId.Length > 0)
                strFiledId = strFiledId.Substring(0, strFiledId.Length - 1);
            if (strMainSql != "")
            {
                // PItem gets a single insert per call, after every other table.
                strSql = "Insert into PItem (" + strMainSql + ") Values(" + strFiledId + ") ";
            }
            if (strSql != "")
            {
                dmlCmd.CommandText = strSql;
                dmlCmd.CommandTimeout = 0;
                dmlCmd.ExecuteNonQuery();
            }
            #endregion



        }
        catch (Exception Ex)
        {
            // The most recent strSql text is logged next to the exception.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", Ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateMaster function", strSql);

            blResult = false;
            // This method does not roll back dmlTran; the wrapped exception reaches the caller
            // with the original as its inner exception.
            throw new Exception("Error while creating Unknown Product for Distributor.", Ex);
        }
        return blResult;
    }
}
