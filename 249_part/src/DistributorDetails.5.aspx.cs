/*
 * Writes one distributor's supplier data into several database tables inside a transaction that
 * the caller supplies, then adds one combined row to PSupplier. UpdateSupplierMaster takes rows of
 * the form TableName, ColumnName, GroupId, OldValue, NewValue. It groups them by TableName into
 * in-memory tables shaped like the real tables, which it reads from INFORMATION_SCHEMA. At the
 * same time it fills a single PSupplier row. It then builds and runs an INSERT for each in-memory
 * row, adding an auditlog row where data values were written, and finishes with one INSERT into
 * PSupplier. EscapeSqlLiteral doubles quotes in every value placed into the SQL text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class DistributorDetails : System.Web.UI.Page
{
    #region METHODS

    /// <summary>
    /// Returns true once every insert has run on dmlTran; any failure is logged and rethrown as a
    /// wrapped exception. The method never commits or rolls back, so the caller decides the outcome
    /// of the transaction. Lookups go through dmGen with the configured connection string, not
    /// through dmlTran; only the inserts use the transaction.
    /// </summary>
    private bool UpdateSupplierMaster(DataTable dtSupplierMasterInfo, string strSupplierUserId, string strSupplierId, OdbcTransaction dmlTran)
    {
        // The catch sets this to false but then throws, so a caller only ever receives true.
        bool blnSupplierExists = true;
        string strQry = string.Empty;
        string strGroupId = string.Empty;
        string strTableScheme = string.Empty;
        DataSet dsPLTableScheme = new DataSet();
        DataTable dtPLTable = new DataTable();
        // The strTable1 lists hold the columns and values of the current per-table row and are
        // reset for each row. The strTable2 lists build up across all tables to form the single
        // PSupplier insert.
        string strColumnName = string.Empty, strNewValue = string.Empty, strTable1Columns = string.Empty, strTable1Values = string.Empty, strTable2Columns = string.Empty, strTable2Values = string.Empty, strLogOfChange = string.Empty;

        DataSet dsPLTableInfo = new DataSet();
        DataRow drPSupplier;

        string strCountryId = string.Empty, strDT = string.Empty, strGroupFirmValues = string.Empty, strNotVisibleColumns = string.Empty, strCreditLimit = string.Empty;
        string strMDMId = string.Empty;

        DataSet dsTemp = new DataSet();
        string strCountryName = string.Empty, strstate = string.Empty, strarea = string.Empty, strBranchId = string.Empty, strAreaId = string.Empty, strName = string.Empty, strParty = string.Empty, strType = string.Empty;
        string strGroup = string.Empty, strTemp = string.Empty, strCheckMasterColumnWithBlankValue = string.Empty;

        // One command object is reused for every data insert, audit insert and the final PSupplier
        // insert.
        OdbcCommand cmdInsert = new OdbcCommand();

        try
        {
            #region Unknown Supplier
            // The column names of PSupplier are read so that the collecting row can accept any
            // column the loops below try to set.
            strTableScheme = "SELECT * " +
                            "FROM INFORMATION_SCHEMA.COLUMNS " +
                            "WHERE TABLE_NAME = N'PSupplier'";
            DataSet dsTableScheme = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strTableScheme);
            DataTable dtPSupplier = new DataTable();
            dtPSupplier.TableName = "PSupplier";
            // Columns added by name alone are string-typed, so cells that are never set stay
            // DBNull and their ToString() is "". The later empty-value checks rely on this.
            for (int m = 0; m < dsTableScheme.Tables[0].Rows.Count; m++)
            {
                dtPSupplier.Columns.Add(dsTableScheme.Tables[0].Rows[m]["COLUMN_NAME"].ToString());
            }
            // This one row is added to in every group below and is inserted only at the end.
            drPSupplier = dtPSupplier.NewRow();

            // Gives one row per distinct TableName, so each target table is handled once.
            DataTable dtGroup = dtSupplierMasterInfo.DefaultView.ToTable(true, "TableName");
            for (int m = 0; m < dtGroup.Rows.Count; m++)
            {
                // The name is upper-cased, and every later table-name test compares against
                // upper-case literals.
                strGroupId = dtGroup.Rows[m][0].ToString().ToUpper();
                DataRow[] drPLTableInfo = dtSupplierMasterInfo.Select("TableName = '" + strGroupId + "'");

                // The schema of the target table is read so that dtPLTable has exactly the real
                // columns. The insert loop walks every one of these columns.
                strTableScheme = "SELECT * " +
                    "FROM INFORMATION_SCHEMA.COLUMNS " +
                    "WHERE TABLE_NAME = N'" + EscapeSqlLiteral(strGroupId) + "'";
                DataSet temdsTableScheme = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strTableScheme);
                dtPLTable = new DataTable();
                dtPLTable.TableName = strGroupId;
                for (int t = 0; t < temdsTableScheme.Tables[0].Rows.Count; t++)
                {
                    dtPLTable.Columns.Add(temdsTableScheme.Tables[0].Rows[t]["COLUMN_NAME"].ToString());
                }

                // A table with no matching info rows still gets an empty dtPLTable added below,
                // and that produces no insert.
                if (drPLTableInfo.Length >= 1)
                {
                    // For tables whose name contains DETAILS, each changed field becomes its own
                    // row. For example, two changed fields give two rows, each holding one value
                    // plus GroupId and SupplierId.
                    if (strGroupId.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow dr in drPLTableInfo)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            // Values are trimmed before comparing, so "A " and "A" count as
                            // unchanged and are skipped.
                            if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                DataRow drPL1 = dtPLTable.NewRow();
                                // ColumnName must be a real column of the target table; otherwise
                                // the DataRow indexer throws and the catch below rethrows.
                                drPL1[strColumnName] = dr["NewValue"].ToString();
                                drPL1["GroupId"] = dr["GroupId"].ToString();
                                drPL1["SupplierId"] = strSupplierId;
                                dtPLTable.Rows.Add(drPL1);
                                strGroup = dr["GroupId"].ToString();

                                // PSupplier holds denormalised copies per group. For a GroupId of
                                // G it can have GId, G, GAlias, GALIASSEQUENCE and GSEQUENCE. Each
                                // one is filled only if that column exists.
                                if (drPSupplier.Table.Columns.Contains(strGroup + "Id"))//For Updating new record
                                {
                                    drPSupplier[strGroup + "Id"] = dr["NewValue"].ToString();
                                    if (dr["NewValue"].ToString() != "")
                                    {
                                        // This expects a subgroupmaster row for the id, because
                                        // Rows[0] is read without a count check.
                                        strQry = "Select Name,Alias from subgroupmaster where id='" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "'";
                                        dsTemp = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty, strQry);

                                        if (drPSupplier.Table.Columns.Contains(strGroup))
                                            drPSupplier[strGroup] = dsTemp.Tables[0].Rows[0]["Name"].ToString();
                                        if (drPSupplier.Table.Columns.Contains(strGroup + "Alias"))
                                            drPSupplier[strGroup + "Alias"] = dsTemp.Tables[0].Rows[0]["Alias"].ToString();

                                        // The sequence text is the zero-padded display order in
                                        // braces followed by the alias. A display order of 3 gives
                                        // "{03}" plus the alias, and 12 gives "{12}" plus the
                                        // alias.
                                        if (drPSupplier.Table.Columns.Contains(strGroup.ToUpper() + "ALIASSEQUENCE"))
                                        {
                                            strQry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER " +
                                                    "WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= " +
                                                    "SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlLiteral(strGroup) + "'";
                                            strstate = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                                            drPSupplier[strGroup.ToUpper() + "ALIASSEQUENCE"] = strstate;
                                        }
                                        // This is the same format as the alias sequence, but it
                                        // uses the subgroup name instead of the alias.
                                        if (drPSupplier.Table.Columns.Contains(strGroup.ToUpper() + "SEQUENCE"))
                                        {
                                            strQry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER " +
                                                    "WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= " +
                                                    "SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeSqlLiteral(strGroup) + "'";
                                            strstate = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                                            drPSupplier[strGroup.ToUpper() + "SEQUENCE"] = strstate;

                                        }
                                        // ONOFF is "OFF" when the OFFLICENCE setting's Name
                                        // contains the chosen licence type id, and "ON" when the
                                        // lookup returns blank.
                                        if (strGroup.ToUpper() == "LICENCETYPE" && drPSupplier.Table.Columns.Contains("ONOFF"))
                                        {
                                            strQry = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + EscapeSqlLiteral(dr["NewValue"].ToString()) + "%')";
                                            strTemp = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                                            if (strTemp.Trim() == "")
                                            {
                                                drPSupplier["ONOFF"] = "ON";
                                            }
                                            else
                                            {
                                                drPSupplier["ONOFF"] = "OFF";
                                            }
                                        }

                                    }
                                }                                

                            }
                        }                        
                    }
                    else
                    {
                        // Every other table gets a single row that gathers all of its info rows.
                        DataRow drPL2 = dtPLTable.NewRow();//For Updating new record
                        if (strGroupId.ToUpper() == "USERMASTER")
                        {

                            // AreaId and BranchId come from the first AREA or BRANCH row anywhere
                            // in the input, not only from this table's rows.
                            DataRow[] drPLArea = dtSupplierMasterInfo.Select("GroupId = 'AREA'");
                            if (drPLArea.Length >= 1)
                            {
                                drPL2["AreaId"] = drPLArea[0]["NewValue"].ToString();
                            }
                            DataRow[] drPLBranch = dtSupplierMasterInfo.Select("GroupId = 'BRANCH'");
                            if (drPLBranch.Length >= 1)
                            {
                                drPL2["BranchId"] = drPLBranch[0]["NewValue"].ToString();
                                strBranchId = drPLBranch[0]["NewValue"].ToString();
                                strQry = "select MDMID from BranchDefaultMDMID where branchid='" + EscapeSqlLiteral(strBranchId) + "'";
                                if (!string.IsNullOrEmpty(strBranchId))
                                    dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                            }

                            // UserMaster rows and the PSupplier row always get the fixed type code
                            // 4.
                            drPL2["Type"] = '4';
                            if (drPSupplier.Table.Columns.Contains("Type"))
                            {
                                drPSupplier["Type"] = '4';
                            }
                        }
                        // Key columns are filled from the method's arguments whether or not they
                        // changed. Other columns are copied only when their value changed.
                        foreach (DataRow dr in drPLTableInfo)
                        {
                            strColumnName = dr["ColumnName"].ToString();
                            // The caller's user id replaces whatever the input row held for
                            // UserMaster's ID.
                            if (strGroupId.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "ID")
                            {
                                drPL2[strColumnName] = strSupplierUserId;
                                if (drPSupplier.Table.Columns.Contains("UserId"))//For Updating new record
                                {
                                    drPSupplier["UserId"] = strSupplierUserId;
                                }

                            }
                            else if ((strGroupId.ToUpper() == "SUPPLIERMASTER" && strColumnName.ToUpper() == "ID") || strColumnName.ToUpper() == "SUPPLIERID")
                            {
                                // Any SUPPLIERID column, in any table, and SupplierMaster's ID get
                                // the caller's supplier id.
                                drPL2[strColumnName] = strSupplierId;

                                if (drPSupplier.Table.Columns.Contains("CustomerId"))//For Updating new record
                                {
                                    drPSupplier["SupplierId"] = strSupplierId;
                                }
                            }
                            else if (strGroupId.ToUpper() == "SUPPLIERMASTER" && strColumnName.ToUpper() == "GROUPFIRMID")
                            {
                                // GROUPFIRMID writes nothing to the table row. It sets FIRMNAME in
                                // PSupplier from the first input row whose ColumnName is Name,
                                // without checking that column exists.
                                DataRow[] drPL1 = dtSupplierMasterInfo.Select("ColumnName = 'Name'");
                                if (drPL1.Length >= 1)
                                {
                                    drPSupplier["FIRMNAME"] = drPL1[0]["NewValue"].ToString();
                                }
                            }
                            else if (strGroupId.ToUpper() == "USERMASTER" && strColumnName.ToUpper() == "NAME")
                            {
                                // The user name is written even when it is unchanged, and it is
                                // copied to PSupplier's Party column.
                                strName = dr["NewValue"].ToString();
                                drPL2[strColumnName] = strName;
                                if (drPSupplier.Table.Columns.Contains("Party"))
                                {
                                    drPSupplier["Party"] = strName;
                                }
                            }
                            else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                            {
                                // Only changed values reach the row; unchanged columns stay DBNull
                                // and are then left out or blank-handled during the insert.
                                drPL2[strColumnName] = dr["NewValue"].ToString();

                                if (drPSupplier.Table.Columns.Contains(strColumnName))//For Updating new record
                                {
                                    drPSupplier[strColumnName] = dr["NewValue"].ToString();
                                }
                            }
                        }
                        // The row is added once, after all info rows for the table are applied.
                        dtPLTable.Rows.Add(drPL2);
                    }
                }
                // Tables are inserted later in the order they are added here.
                dsPLTableInfo.Tables.Add(dtPLTable);
            }

            // for inserting new record in PSupplier table-------------
            dtPSupplier.Rows.Add(drPSupplier);

            //Insert

            cmdInsert.Connection = dmlTran.Connection;
            // Every statement below joins the caller's transaction, so a failure part-way leaves
            // the rollback to the caller.
            cmdInsert.Transaction = dmlTran;
            // Each row of each table becomes one INSERT, and the columns are tested in a fixed
            // order. Id and audit columns are matched first, so any value the row held for them is
            // ignored.
            for (int i = 0; i < dsPLTableInfo.Tables.Count; i++)
            {
                for (int j = 0; j < dsPLTableInfo.Tables[i].Rows.Count; j++)
                {
                    // The per-row lists and the change log are cleared, but the PSupplier lists
                    // are not.
                    strTable1Columns = string.Empty;
                    strTable1Values = string.Empty;
                    strLogOfChange = "";
                    strQry = string.Empty;
                    for (int k = 0; k < dsPLTableInfo.Tables[i].Columns.Count; k++)
                    {
                        // User id columns always take the caller's user id. PSupplier gets the
                        // same column the first time it appears, unless the column is ID.
                        if ((dsPLTableInfo.Tables[i].TableName.ToUpper() == "USERMASTER" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") ||
                            dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID")
                        {
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + EscapeSqlLiteral(strSupplierUserId) + "',";

                            if (dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" && drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values = strTable2Values + "'" + EscapeSqlLiteral(strSupplierUserId) + "',";
                            }
                        }
                        else if ((dsPLTableInfo.Tables[i].TableName.ToUpper() == "SUPPLIERMASTER" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") ||
                            dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "SUPPLIERID")
                        {
                            // Supplier id columns follow the same rule with the caller's supplier
                            // id.
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + EscapeSqlLiteral(strSupplierId) + "',";

                            if (dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() != "ID" && drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values = strTable2Values + "'" + EscapeSqlLiteral(strSupplierId) + "',";
                            }
                        }
                        else if (dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                        {
                            // LASTEDITDATE is set to the server time through getdate() in both the
                            // table and PSupplier.
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "getdate(),";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values += "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                        {
                            // A missing Id query parameter is null, which is not equal to "", so
                            // it takes the same edit branches as a non-empty Id. The table stores
                            // "sessionId|userId", while PSupplier stores only the user id.
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + Session.SessionID + "|" + EscapeSqlLiteral((string)Session["UserId"]) + "',";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values = strTable2Values + "'" + EscapeSqlLiteral((string)Session["UserId"]) + "',";
                            }

                        }
                        else if (Request.QueryString["Id"] == "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                        {
                            // CREATEDBY and CREATEDDATE are stamped only when the Id parameter is
                            // exactly "". Otherwise these columns fall through to the generic
                            // value branches below.
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + Session.SessionID + "|" + EscapeSqlLiteral((string)Session["UserId"]) + "',";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values = strTable2Values + "'" + EscapeSqlLiteral((string)Session["UserId"]) + "',";
                            }
                        }
                        else if (Request.QueryString["Id"] == "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                        {
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "getdate(),";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values += "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                        {
                            // When Id is non-empty, the deletion columns are filled as well.
                            // DELETEFLAG is set to '1'.
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + Session.SessionID + "|" + EscapeSqlLiteral((string)Session["UserId"]) + "',";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values = strTable2Values + "'" + EscapeSqlLiteral((string)Session["UserId"]) + "',";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                        {
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "getdate(),";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values += "getdate(),";
                            }
                        }
                        else if (Request.QueryString["Id"] != "" && dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                        {
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'1',";

                            if (drPSupplier.Table.Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName) && !strTable2Columns.Contains(dsPLTableInfo.Tables[i].Columns[k].ColumnName))//For Updating new record
                            {
                                strTable2Columns = strTable2Columns + dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable2Values += "'1',";
                            }
                        }
                        else if (dsPLTableInfo.Tables[i].Rows[j][k].ToString() != "")
                        {
                            // Any other non-empty cell is inserted as a quoted literal and
                            // recorded in the change log as "Column : value".
                            strNewValue = dsPLTableInfo.Tables[i].Rows[j][k].ToString();
                            strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                            strTable1Values += "'" + EscapeSqlLiteral(strNewValue) + "',";
                            strLogOfChange += dsPLTableInfo.Tables[i].Columns[k].ColumnName + " : " + strNewValue + ",";
                        }
                        else
                        {
                            // A blank cell is inserted as '' only if its column is on the
                            // comma-separated MasterColumnWithBlankValue setting; otherwise the
                            // column is left out. The setting is read again for every blank cell.
                            strQry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strCheckMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                            strCheckMasterColumnWithBlankValue = strCheckMasterColumnWithBlankValue.ToUpper();
                            // The list is wrapped in commas so that whole names match. For
                            // example, "Email,Phone" becomes ",EMAIL,PHONE,", column Phone matches
                            // ",PHONE,", and column Pho does not.
                            if (!strCheckMasterColumnWithBlankValue.StartsWith(","))
                            {
                                strCheckMasterColumnWithBlankValue = "," + strCheckMasterColumnWithBlankValue;
                            }
                            if (!strCheckMasterColumnWithBlankValue.EndsWith(","))
                            {
                                strCheckMasterColumnWithBlankValue = strCheckMasterColumnWithBlankValue + ",";
                            }
                            if (strCheckMasterColumnWithBlankValue.Contains("," + dsPLTableInfo.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                            {
                                strNewValue = dsPLTableInfo.Tables[i].Rows[j][k].ToString();
                                strTable1Columns += dsPLTableInfo.Tables[i].Columns[k].ColumnName + ",";
                                strTable1Values += "'" + EscapeSqlLiteral(strNewValue) + "',";
                                strLogOfChange += dsPLTableInfo.Tables[i].Columns[k].ColumnName + " : " + strNewValue + ",";

                            }
                        }
                    }
                    // Each list ends with a comma, and these steps remove that last comma before
                    // the SQL is built.
                    if (strTable1Columns.Length > 0)
                    {
                        strTable1Columns = strTable1Columns.Substring(0, strTable1Columns.Length - 1);
                    }
                    if (strTable1Values.Length > 0)
                    {
                        strTable1Values = strTable1Values.Substring(0, strTable1Values.Length - 1);
                    }
                    if (strLogOfChange.Length > 0)
                    {
                        strLogOfChange = strLogOfChange.Substring(0, strLogOfChange.Length - 1);
                    }
                    strQry = string.Empty;

                    //added on 15oct2018 to insert in usermaster when no reporting area selected
                    if (dsPLTableInfo.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" && dsPLTableInfo.Tables[i].Rows[0]["AreaId"].ToString() == "")
                    {
                        // These tables are not DETAILS tables, so they have a single row, and
                        // Rows[0] is the row being processed.
                        strTable1Columns = "";
                    }
                    //added on 26oct2018 to insert in organizationtree when no reporting area selected (This is blank node)
                    if (dsPLTableInfo.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsPLTableInfo.Tables[i].Rows[0]["ParentId"].ToString() == "")
                    {
                        strTable1Columns = "";
                    }
                    // An empty column list produces no statement, which covers both a fully blank
                    // row and the two skipped cases above.
                    if (strTable1Columns != "")
                    {
                        strQry = "Insert into " + dsPLTableInfo.Tables[i].TableName + " (" + strTable1Columns + ") Values(" + strTable1Values + ") ";
                    }

                    if (strQry != "")
                    {
                        cmdInsert.CommandText = strQry;

                        // A timeout of 0 lets the insert run without a time limit.
                        cmdInsert.CommandTimeout = 0;
                        cmdInsert.ExecuteNonQuery();

                        // The audit row is written only when generic values were logged. Inserts
                        // made only of ids and audit stamps leave no audit row.
                        if (strLogOfChange != "")
                        {
                            // For example: "Insert SUPPLIERMASTER through DistributorDetails page
                            // with values,Name : X,City : Y". The time is stored with SQL Server
                            // style 120 as yyyy-mm-dd hh:mi:ss.
                            strLogOfChange = "Insert " + dsPLTableInfo.Tables[i].TableName + " through DistributorDetails page with values," + strLogOfChange;
                            strQry = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) " +
                                "values('" + Session.SessionID + "','" + EscapeSqlLiteral((string)Session["UserId"]) + "','" + EscapeSqlLiteral(strLogOfChange) + "',convert(varchar,getdate(),120))";

                            cmdInsert.CommandText = strQry;
                            cmdInsert.ExecuteNonQuery();
                        }

                        strQry = string.Empty;
                    }
                }
            }

            strQry = string.Empty;
            // Every PSupplier column not already taken from the tables above is added from the
            // collected row. The same non-empty or allowed-blank rule applies.
            for (int l = 0; l < dtPSupplier.Columns.Count; l++)
            {
                // The name is tested with a trailing comma against the comma-ended list built so
                // far.
                if (!strTable2Columns.Contains(dtPSupplier.Columns[l].ColumnName + ","))
                {
                    if (dtPSupplier.Rows[0][l].ToString() != "")
                    {
                        strTable2Columns = strTable2Columns + dtPSupplier.Columns[l].ColumnName + ",";
                        strTable2Values = strTable2Values + "'" + EscapeSqlLiteral(dtPSupplier.Rows[0][l].ToString()) + "',";
                    }
                    else
                    {
                        // The blank-value allow-list is re-read and normalised exactly as in the
                        // per-table loop.
                        strQry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        strCheckMasterColumnWithBlankValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry);
                        strCheckMasterColumnWithBlankValue = strCheckMasterColumnWithBlankValue.ToUpper();
                        if (!strCheckMasterColumnWithBlankValue.StartsWith(","))
                        {
                            strCheckMasterColumnWithBlankValue = "," + strCheckMasterColumnWithBlankValue;
                        }
                        if (!strCheckMasterColumnWithBlankValue.EndsWith(","))
                        {
                            strCheckMasterColumnWithBlankValue = strCheckMasterColumnWithBlankValue + ",";
                        }
                        if (strCheckMasterColumnWithBlankValue.Contains("," + dtPSupplier.Columns[l].ColumnName.ToUpper() + ","))
                        {
                            strTable2Columns = strTable2Columns + dtPSupplier.Columns[l].ColumnName + ",";
                            // An allowed blank column is inserted as an empty quoted string.
                            strTable2Values = strTable2Values + "'" + EscapeSqlLiteral(dtPSupplier.Rows[0][l].ToString()) + "',";
                        }
                    }
                }
            }
            // The trailing commas are removed before building the PSupplier insert.
            if (strTable2Columns.Length > 0)
            {
                strTable2Columns = strTable2Columns.Substring(0, strTable2Columns.Length - 1);
            }
            if (strTable2Values.Length > 0)
            {
                strTable2Values = strTable2Values.Substring(0, strTable2Values.Length - 1);
            }
            strQry = string.Empty;
            // If no PSupplier column gathered a value, no PSupplier insert is run.
            if (strTable2Columns != "")
            {
                strQry = "Insert into PSupplier (" + strTable2Columns + ") Values(" + strTable2Values + ")";
            }
            if (strQry != "")
            {
                cmdInsert.CommandText = strQry;

                cmdInsert.CommandTimeout = 0;
                // The PSupplier insert runs last on the same transaction and writes no audit row.
                cmdInsert.ExecuteNonQuery();
            }

            #endregion

        }
        catch (Exception ex)
        {
            // Both the exception and the last SQL text are logged before the wrapped exception is
            // thrown.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", strQry);
            blnSupplierExists = false;
            throw new Exception("Error while creating Unknown Supplier for Distributor.", ex);
        }

        // Reached only when no statement threw.
        return blnSupplierExists;
    }

    /// <summary>
    /// Returns "" for null and doubles each single quote, so O'Neil becomes O''Neil inside the
    /// quoted literals built above.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }
    #endregion
}
