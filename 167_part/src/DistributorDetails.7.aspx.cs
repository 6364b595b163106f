/*
 * Inserts a distributor's edited master data as new rows across several tables inside an ODBC
 * transaction supplied by the caller. UpdateSupplierMaster groups the change rows by TableName and
 * reads each target table's columns from INFORMATION_SCHEMA. It stages one DataTable per table and
 * fills a single denormalised PSupplier row alongside. It then turns each staged row into a
 * parameterised INSERT, writes an auditlog entry for rows that carried values, and ends with one
 * INSERT into PSupplier. EscapeLiteral doubles quotes in values spliced into lookup queries.
 * BindValues feeds the positional ? parameters, so every value list must stay in the same order as
 * its placeholders.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Its FillCombo returns a DataSet and its ReturnScaler returns one string for a query run
    /// against the configured connection string. It handles the schema reads and lookups here, but
    /// none of the inserts.
    /// </summary>
    GenClass dmGen = new GenClass();
    /// <summary>
    /// Used only by the catch block, to log the exception and the last query text.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Takes change rows with TableName, ColumnName, OldValue, NewValue and GroupId columns and
    /// inserts them under the given user and supplier ids, using dmlTran's connection and
    /// transaction. It neither commits nor rolls back, so the caller owns the outcome. It returns
    /// true on success. Any failure is logged and rethrown wrapped, so false is never returned.
    /// </summary>
    private bool UpdateSupplierMaster(DataTable dtSupplierMasterInfo, string strSupplierUserId, string strSupplierId, OdbcTransaction dmlTran)
    {
        bool blnFlag = true;
        string currentTableName = string.Empty;
        string sqlQry = string.Empty;
        DataSet dsTableColumnName = new DataSet();
        DataTable dtNew = new DataTable();
        string columnName = string.Empty;
        string strId = string.Empty;
        // Column list and placeholders for the single PSupplier insert. They grow while the staged
        // rows are inserted and are completed afterwards.
        string strColumnNames = string.Empty;
        string strColumnValues = string.Empty;
        string tempQuery11 = string.Empty;
        string tempQuery12 = string.Empty;
        string strblankData = string.Empty;
        string strblankColumn = string.Empty;
        string strAuditData = string.Empty;
        DataSet dsTemp = new DataSet();
        string strServer = string.Empty;
        string strSequence = string.Empty;
        string strRateType = string.Empty;
        // One command is reused for every insert; its CommandText and parameters are replaced
        // before each execution.
        OdbcCommand cmd = new OdbcCommand();
        try
        {
            // PSupplier's column list decides which denormalised fields can be filled. Every later
            // Columns.Contains check on drPSupplierNew depends on it.
            sqlQry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PSupplier'";
            DataSet dsTable = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQry);

            DataTable dtPSupplierNew = new DataTable();
            dtPSupplierNew.TableName = "PSupplier";
            for (int k = 0; k < dsTable.Tables[0].Rows.Count; k++)
            {
                dtPSupplierNew.Columns.Add(dsTable.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
            }
            // This single row collects values from all tables. It is added to its table only after
            // the staging loop.
            DataRow drPSupplierNew = dtPSupplierNew.NewRow();

            // Each distinct TableName becomes one staged table named in upper case. The Select
            // below still finds the original rows because DataTable comparisons ignore case by
            // default.
            DataTable dtTableNames = dtSupplierMasterInfo.DefaultView.ToTable(true, "TableName");

            for (int i = 0; i < dtTableNames.Rows.Count; i++)
            {
                currentTableName = dtTableNames.Rows[i][0].ToString().ToUpper();
                DataRow[] dr = dtSupplierMasterInfo.Select("TableName = '" + currentTableName + "'");

                // Columns come from the live schema, so a ColumnName that the table lacks makes
                // the row assignment below throw.
                sqlQry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + EscapeLiteral(currentTableName) + "'";
                dsTableColumnName = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQry);

                dtNew = new DataTable();
                dtNew.TableName = currentTableName;

                for (int j = 0; j < dsTableColumnName.Tables[0].Rows.Count; j++)
                {
                    dtNew.Columns.Add(dsTableColumnName.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                }

                // Tables whose name contains DETAILS are child tables and get one row per changed
                // value. Every other table collapses into a single row.
                if (dr.Length >= 1)
                {
                    if (currentTableName.ToUpper().Contains("DETAILS"))
                    {
                        
                        foreach (DataRow drTable in dr)
                        {
                            columnName = drTable["ColumnName"].ToString();
                            // Values are compared after trimming, so ' A' against 'A' counts as
                            // unchanged and is dropped.
                            if (drTable["OldValue"].ToString().Trim() != drTable["NewValue"].ToString().Trim())
                            {
                                // A child row carries only the changed column plus GroupId and
                                // SupplierId. Its other columns stay empty and are left out at
                                // insert time unless the blank-value setting lists them.
                                DataRow drTableNew = dtNew.NewRow();
                                drTableNew[columnName] = drTable["NewValue"].ToString();
                                drTableNew["GroupId"] = drTable["GroupId"].ToString();
                                drTableNew["SupplierId"] = strSupplierId;
                                dtNew.Rows.Add(drTableNew);

                                // GroupId serves as a prefix for PSupplier columns. For GroupId
                                // AREA the row would fill AreaId, AREA, AreaAlias,
                                // AREAALIASSEQUENCE and AREASEQUENCE, where those columns exist.
                                strRateType = drTable["GroupId"].ToString();

                                if (drPSupplierNew.Table.Columns.Contains(strRateType + "Id"))
                                {
                                    drPSupplierNew[strRateType + "Id"] = drTable["NewValue"].ToString();

                                    // An empty new value clears the Id column but leaves the name,
                                    // alias and sequence columns untouched.
                                    if (drTable["NewValue"].ToString() != "")
                                    {
                                        sqlQry = "Select Name,Alias from subgroupmaster where id='" + EscapeLiteral(drTable["NewValue"].ToString()) + "'";
                                        // A subgroupmaster row must exist for the id. With no row,
                                        // Rows[0] throws and the method fails through its catch.
                                        DataSet dsSubGroup = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sqlQry);

                                        if (drPSupplierNew.Table.Columns.Contains(strRateType))
                                        {
                                            drPSupplierNew[strRateType] = dsSubGroup.Tables[0].Rows[0]["Name"].ToString();
                                        }
                                        if (drPSupplierNew.Table.Columns.Contains(strRateType + "Alias"))
                                        {
                                            drPSupplierNew[strRateType + "Alias"] = dsSubGroup.Tables[0].Rows[0]["Alias"].ToString();
                                        }

                                        if (drPSupplierNew.Table.Columns.Contains(strRateType.ToUpper() + "ALIASSEQUENCE"))
                                        {
                                            // Builds '{' plus the display order padded to two
                                            // digits plus '}' plus the alias. Display order 7 with
                                            // alias XY gives '{07}XY'; display order 12 gives
                                            // '{12}XY'.
                                            sqlQry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeLiteral(drTable["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeLiteral(strRateType) + "'";
                                            strSequence = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);
                                            drPSupplierNew[strRateType.ToUpper() + "ALIASSEQUENCE"] = strSequence;
                                        }

                                        if (drPSupplierNew.Table.Columns.Contains(strRateType.ToUpper() + "SEQUENCE"))
                                        {
                                            // Same format as the alias sequence, but with the
                                            // subgroup name after the braces.
                                            sqlQry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + EscapeLiteral(drTable["NewValue"].ToString()) + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + EscapeLiteral(strRateType) + "'";
                                            strSequence = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);
                                            drPSupplierNew[strRateType.ToUpper() + "SEQUENCE"] = strSequence;
                                        }
                                        // ONOFF becomes OFF when the OFFLICENCE setting's Name
                                        // contains the new licence type as a substring. It becomes
                                        // ON when that lookup comes back blank.
                                        if((strRateType.ToUpper() == "LICENCETYPE") && (drPSupplierNew.Table.Columns.Contains("ONOFF")))
                                        {
                                            sqlQry = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + EscapeLiteral(drTable["NewValue"].ToString()) + "%')";
                                            strServer = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);

                                            if((strServer.Trim() == ""))
                                            {
                                                drPSupplierNew["ONOFF"] = "ON";
                                            }
                                            else
                                            {
                                                drPSupplierNew["ONOFF"] = "OFF";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DataRow drTableNew = dtNew.NewRow();

                        // USERMASTER takes AreaId and BranchId from the first AREA and BRANCH rows
                        // anywhere in the change set, not only from its own rows.
                        if (currentTableName.ToUpper() == "USERMASTER")
                        {
                            DataRow[] drArea = dtSupplierMasterInfo.Select("GroupId = 'AREA'");
                            if (drArea.Length >= 1)
                            {
                                drTableNew["AreaId"] = drArea[0]["NewValue"].ToString();
                            }

                            DataRow[] drBranch = dtSupplierMasterInfo.Select("GroupId = 'BRANCH'");
                            if (drBranch.Length >= 1)
                            {
                                drTableNew["BranchId"] = drBranch[0]["NewValue"].ToString();

                                strId = drBranch[0]["NewValue"].ToString();
                                sqlQry = "select MDMID from BranchDefaultMDMID where branchid='" + EscapeLiteral(strId) + "'";
                                if (!string.IsNullOrEmpty(strId))
                                {
                                    dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);
                                }
                            }

                            drTableNew["Type"] = '4';

                            if (drPSupplierNew.Table.Columns.Contains("Type"))
                            { drPSupplierNew["Type"] = '4'; }
                        }

                        // Special columns are matched before the generic changed-value branch. So
                        // ID, SupplierId, GROUPFIRMID and USERMASTER NAME are handled even when
                        // OldValue equals NewValue.
                        foreach (DataRow drTable in dr)
                        {
                            columnName = drTable["ColumnName"].ToString();

                            if ((currentTableName.ToUpper() == "USERMASTER") && (columnName.ToUpper() == "ID"))
                            {
                                // The supplied user id replaces whatever ID the change rows
                                // carried and is copied to PSupplier.UserId.
                                drTableNew[columnName] = strSupplierUserId;

                                if (drPSupplierNew.Table.Columns.Contains("UserId"))
                                {
                                    drPSupplierNew["UserId"] = strSupplierUserId;
                                }
                            }
                            else if ((currentTableName.ToUpper() == "SUPPLIERMASTER") && (columnName.ToUpper() == "ID") || (columnName.ToUpper() == "SUPPLIERID"))
                            {
                                // Reached for SUPPLIERMASTER.ID and also for a SupplierId column
                                // in any table, because && binds tighter than ||.
                                drTableNew[columnName] = strSupplierId;

                                if (drPSupplierNew.Table.Columns.Contains("SupplierId"))
                                {
                                    drPSupplierNew["SupplierId"] = strSupplierId;
                                }
                            }
                            else if ((currentTableName.ToUpper() == "SUPPLIERMASTER") && (columnName.ToUpper() == "GROUPFIRMID"))
                            {
                                // The firm name is the NewValue of the first row, from any table,
                                // whose ColumnName is Name. The GROUPFIRMID column itself stays
                                // empty in the staged row.
                                DataRow[] drArea = dtSupplierMasterInfo.Select("ColumnName = 'Name'");
                                if (drArea.Length >= 1)
                                {
                                    drPSupplierNew["FIRMNAME"] = drArea[0]["NewValue"].ToString();
                                }
                            }
                            else if ((currentTableName.ToUpper() == "USERMASTER") && (columnName.ToUpper() == "NAME"))
                            {
                                // The user name is written to the staged row whether or not it
                                // changed, and is mirrored into PSupplier.Party.
                                strServer = drTable["NewValue"].ToString();
                                drTableNew[columnName] = strServer;

                                if (drPSupplierNew.Table.Columns.Contains("Party"))
                                {
                                    drPSupplierNew["Party"] = strServer;
                                }
                            }
                            else if (drTable["OldValue"].ToString().Trim() != drTable["NewValue"].ToString().Trim())
                            {
                                // A changed value goes to the staged row. It also goes to the
                                // PSupplier row when PSupplier has a column of the same name.
                                drTableNew[columnName] = drTable["NewValue"].ToString();

                                if (drPSupplierNew.Table.Columns.Contains(columnName))
                                {
                                    drPSupplierNew[columnName] = drTable["NewValue"].ToString();
                                }
                            }
                        }

                        // The single row is added even when nothing changed. It then still
                        // receives the generated id, date and user columns in the insert pass.
                        dtNew.Rows.Add(drTableNew);
                    }
                }

                // A DETAILS table with no changed values is added empty and so produces no insert.
                dsTemp.Tables.Add(dtNew);
            }

            // The PSupplier row is complete only now, after every table has contributed. The final
            // insert reads it as Rows[0].
            dtPSupplierNew.Rows.Add(drPSupplierNew);

            // Only the inserts run on the caller's transaction. The schema and lookup queries
            // above go through dmGen with the configured connection string.
            cmd.Connection = dmlTran.Connection;
            cmd.Transaction = dmlTran;

            // Parameter values for the final PSupplier insert. They are collected across all
            // staged tables and kept in step with the ? marks in strColumnValues.
            List<object> lstColumnValues = new List<object>();

            for (int i = 0; i < dsTemp.Tables.Count; i++)
            {
                for (int j = 0; j < dsTemp.Tables[i].Rows.Count; j++)
                {
                    // Per-row builders: tempQuery11 holds column names, tempQuery12 the matching
                    // placeholders or literals, and lstQueryValues one value for each ? in the
                    // same order.
                    tempQuery11 = string.Empty;
                    tempQuery12 = string.Empty;
                    strAuditData = "";
                    sqlQry = string.Empty;
                    List<object> lstQueryValues = new List<object>();

                    for (int k = 0; k < dsTemp.Tables[i].Columns.Count; k++)
                    {
                        // Because && binds tighter than ||, this matches USERMASTER.ID or a UserId
                        // column in any table, which gets strSupplierUserId. A UserId column is
                        // also listed once for PSupplier when PSupplier has it.
                        if ((dsTemp.Tables[i].TableName.ToUpper() == "USERMASTER") && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(strSupplierUserId);

                            if ((dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() != "ID") && (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName)))
                            {
                                // The duplicate check is a plain substring match on the
                                // comma-separated name list.
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "?,";
                                    lstColumnValues.Add(strSupplierUserId);
                                }
                            }
                        }
                        else if ((dsTemp.Tables[i].TableName.ToUpper() == "SUPPLIERMASTER") && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "SUPPLIERID"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(strSupplierId);

                            if ((dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() != "ID") && (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName)))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "?,";
                                    lstColumnValues.Add(strSupplierId);
                                }
                            }
                        }
                        else if (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                        {
                            // Date columns use the server's getdate() as a literal and add no
                            // parameter value. This keeps lstQueryValues aligned with the ?
                            // placeholders.
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 += "getdate(),";

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "getdate(),";
                                }
                            }
                        }
                        else if ((!string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY"))
                        {
                            // With an Id in the query string, EDITEDBY, DELETEDBY, DELETEDDATE and
                            // DELETEFLAG are filled. Without one, CREATEDBY and CREATEDDATE are
                            // filled instead. The other audit columns fall through to the generic
                            // branches below. The row insert stores session id and user id joined
                            // by '|', while PSupplier gets the user id alone.
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(Session.SessionID + "|" + Session["UserId"]);

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "?,";
                                    lstColumnValues.Add(Convert.ToString(Session["UserId"]));
                                }
                            }
                        }
                        else if ((string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(Session.SessionID + "|" + Session["UserId"]);

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "?,";
                                    lstColumnValues.Add(Convert.ToString(Session["UserId"]));
                                }
                            }
                        }
                        else if ((string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 += "getdate(),";

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "getdate(),";
                                }
                            }
                        }
                        else if ((!string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(Session.SessionID + "|" + Session["UserId"]);

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "?,";
                                    lstColumnValues.Add(Convert.ToString(Session["UserId"]));
                                }
                            }
                        }
                        else if ((!string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 += "getdate(),";

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "getdate(),";
                                }
                            }
                        }
                        else if ((!string.IsNullOrEmpty(Request.QueryString["Id"])) && (dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG"))
                        {
                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            // DELETEFLAG is written as the literal '1', again without a parameter.
                            tempQuery12 += "'1',";

                            if (drPSupplierNew.Table.Columns.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                            {
                                if (!strColumnNames.Contains(dsTemp.Tables[i].Columns[k].ColumnName))
                                {
                                    strColumnNames = strColumnNames + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                    strColumnValues = strColumnValues + "'1',";
                                }
                            }
                        }
                        else if (dsTemp.Tables[i].Rows[j][k].ToString() != "")
                        {
                            // Any other non-empty cell becomes a parameter and is added to the
                            // audit text as 'Column : value'.
                            strServer = dsTemp.Tables[i].Rows[j][k].ToString();

                            tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                            tempQuery12 = tempQuery12 + "?,";
                            lstQueryValues.Add(strServer);

                            strAuditData = strAuditData + dsTemp.Tables[i].Columns[k].ColumnName + " : " + strServer + ",";
                        }
                        else
                        {
                            // Empty cells are normally left out. One is inserted as an empty
                            // string only when its column name appears in the
                            // MasterColumnWithBlankValue setting, which is read again for each
                            // empty cell.
                            sqlQry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            strblankData = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);

                            strblankData = strblankData.ToUpper();

                            // Wrapping the list in commas makes the match whole-name. A setting of
                            // 'Area,Party' becomes ',AREA,PARTY,', so PARTY matches but PART does
                            // not.
                            if (!strblankData.StartsWith(","))
                                strblankData = "," + strblankData;

                            if (!strblankData.EndsWith(","))
                                strblankData = strblankData + ",";

                            if (strblankData.Contains("," + dsTemp.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                            {
                                strServer = dsTemp.Tables[i].Rows[j][k].ToString();

                                tempQuery11 = tempQuery11 + dsTemp.Tables[i].Columns[k].ColumnName + ",";
                                tempQuery12 = tempQuery12 + "?,";
                                lstQueryValues.Add(strServer);

                                strAuditData = strAuditData + dsTemp.Tables[i].Columns[k].ColumnName + " : " + strServer + ",";
                            }
                        }
                    }

                    // Remove the trailing comma that each builder appended.
                    if (tempQuery11.Length > 0)
                    {
                        tempQuery11 = tempQuery11.Substring(0, tempQuery11.Length - 1);
                    }
                    if (tempQuery12.Length > 0)
                    {
                        tempQuery12 = tempQuery12.Substring(0, tempQuery12.Length - 1);
                    }
                    if (strAuditData.Length > 0)
                    {
                        strAuditData = strAuditData.Substring(0, strAuditData.Length - 1);
                    }

                    sqlQry = string.Empty;
                    // If the first row of a USERREPORTINGAREA or ORGANIZATIONTREE table has a
                    // blank AreaId or ParentId, the insert is skipped for every row of that table.
                    // The audit entry is skipped with it.
                    if ((dsTemp.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA") && (dsTemp.Tables[i].Rows[0]["AreaId"].ToString() == ""))
                    {
                        tempQuery11 = "";
                    }
                    if ((dsTemp.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE") && (dsTemp.Tables[i].Rows[0]["ParentId"].ToString() == ""))
                    {
                        tempQuery11 = "";
                    }
                    // The INSERT uses the staged table's upper-cased name. An empty column list
                    // leaves sqlQry empty and skips the row.
                    if (tempQuery11 != "")
                        sqlQry = "Insert into " + dsTemp.Tables[i].TableName + " (" + tempQuery11 + ") Values(" + tempQuery12 + ") ";

                    if (sqlQry != "")
                    {
                        // A CommandTimeout of 0 lets the insert run without a time limit.
                        cmd.CommandText = sqlQry;
                        cmd.CommandTimeout = 0;
                        BindValues(cmd, lstQueryValues);
                        cmd.ExecuteNonQuery();

                        // An audit entry is written only when at least one value column went in.
                        // Rows holding only ids, dates and user stamps leave no log.
                        if (strAuditData != "")
                        {
                            strAuditData = "Insert " + dsTemp.Tables[i].TableName + " through DistributorDetails page with values," + strAuditData;
                            // Convert style 120 stores the time as yyyy-mm-dd hh:mi:ss text.
                            sqlQry = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            cmd.CommandText = sqlQry;
                            // BindValues clears the row's parameters first, so only these three
                            // values are bound, in the order of the three ? marks.
                            BindValues(cmd, new List<object> { Session.SessionID, Convert.ToString(Session["UserId"]), strAuditData });
                            cmd.ExecuteNonQuery();
                        }
                        sqlQry = string.Empty;
                    }
                }
            }

            sqlQry = string.Empty;

            // Columns already taken from the staged tables are skipped. The remaining PSupplier
            // columns take the accumulated row's values, and blanks are included only when
            // MasterColumnWithBlankValue lists them.
            for (int k = 0; k < dtPSupplierNew.Columns.Count; k++)
            {
                // strColumnNames ends with a comma here, so adding one in front gives whole-name
                // matching. For example, ',UserId,SupplierId,' contains ',SupplierId,' but not
                // ',Id,'.
                if (("," + strColumnNames).Contains("," + dtPSupplierNew.Columns[k].ColumnName + ",") == false)
                {
                    if (dtPSupplierNew.Rows[0][k].ToString() != "")
                    {
                        strColumnNames = strColumnNames + dtPSupplierNew.Columns[k].ColumnName + ",";
                        strColumnValues = strColumnValues + "?,";
                        lstColumnValues.Add(dtPSupplierNew.Rows[0][k].ToString());
                    }
                    else
                    {
                        sqlQry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        strblankColumn = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlQry);

                        strblankColumn = strblankColumn.ToUpper();

                        if (!strblankColumn.StartsWith(","))
                            strblankColumn = "," + strblankColumn;

                        if (!strblankColumn.EndsWith(","))
                            strblankColumn = strblankColumn + ",";

                        if (strblankColumn.Contains("," + dtPSupplierNew.Columns[k].ColumnName.ToUpper() + ","))
                        {
                            strColumnNames = strColumnNames + dtPSupplierNew.Columns[k].ColumnName + ",";
                            strColumnValues = strColumnValues + "?,";
                            lstColumnValues.Add(dtPSupplierNew.Rows[0][k].ToString());
                        }
                    }
                }
            }

            // Remove the trailing commas before building the statement.
            if (strColumnNames.Length > 0)
            {
                strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 1);
            }
            if (strColumnValues.Length > 0)
            {
                strColumnValues = strColumnValues.Substring(0, strColumnValues.Length - 1);
            }

            if (strColumnNames != "")
                sqlQry = "Insert into PSupplier (" + strColumnNames + ") Values(" + strColumnValues + ")";

            // The PSupplier insert runs last, after all staged tables, on the same transaction and
            // command.
            if (sqlQry != "")
            {
                cmd.CommandText = sqlQry;
                cmd.CommandTimeout = 0;
                BindValues(cmd, lstColumnValues);
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception err)
        {
            // Both the exception and the last query text are logged before the error is rethrown.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", err.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateSupplierMaster function", sqlQry);

            blnFlag = false;
            // Callers see failure only through this wrapped exception, with the original kept as
            // the inner exception.
            throw new Exception("Error while creating Unknown Supplier for Distributor.", err);
        }

        return blnFlag;
    }

    /// <summary>
    /// Doubles single quotes for values placed inside quoted SQL literals, so it's becomes it''s. A
    /// null input yields an empty string.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// ODBC placeholders are positional, so values are bound in list order. Clearing first removes
    /// the previous statement's parameters from the reused command.
    /// </summary>
    private static void BindValues(OdbcCommand cmd, List<object> values)
    {
        cmd.Parameters.Clear();
        foreach (object value in values)
        {
            cmd.Parameters.AddWithValue("?", value);
        }
    }
}
