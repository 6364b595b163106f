/*
 * Creates a new party's records across several database tables from a list of per-column changes,
 * then writes one summary row to PCustomer built from those same values. Each input row names a
 * target table, a column, an old and new value and a group. The method first builds in-memory
 * tables shaped like each target table's schema, filling one combined PCustomer row on the way. It
 * then turns every in-memory row into a parameterised INSERT on the caller's transaction. The
 * audit log, the branch MDM lookup and the MDM link are written on separate connections. The
 * PCustomer insert comes last, after its columns have been gathered from the earlier inserts and
 * the combined row.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;



namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page
    {

        #region Methods

        /// <summary>
        /// Method to insert records of new party based on organization tree
        /// </summary>
        /// <param name="dtCustomerMasterInfo"></param>
        /// <param name="strCustomerUserId"></param>
        /// <param name="strCustomerId"></param>
        /// <param name="dmlTran"></param>
        /// <returns></returns>

        private bool UpdateCustomerMaster(DataTable dtCustomerMasterInfo, string strCustomerUserId, string strCustomerId, OdbcTransaction dmlTran)
        {
            // Only true is ever returned; any failure leaves through the rethrow in the catch
            // block, so callers must handle the exception rather than a false result.
            bool blnresult = true;
            string tableName = string.Empty;
            // strQuery is a class-level field reused for every statement below, so on failure the
            // catch block logs whichever statement was built last.
            strQuery = string.Empty;
            DataSet dsTableSchema = new DataSet();
            DataTable dtTableSchema = new DataTable();
            string columnName = string.Empty;
            string newValue = string.Empty;
            string recordId = string.Empty;
            string auditMessage = string.Empty;
            DataSet dsSchema = new DataSet();
            string columnNameList = string.Empty;
            string newValueList = string.Empty;
            // These three accumulate the final PCustomer insert across all tables: each "?" in the
            // value list matches, in order, one entry in pCustomerValues, while getdate() and '1'
            // literals add a placeholder-free value and no list entry.
            string pCustomerColumnList = string.Empty;
            string pCustomerValueList = string.Empty;
            List<string> pCustomerValues = new List<string>();
            string groupId = string.Empty;
            string combinationId = string.Empty;

            // Holds the first BRANCH value found for USERMASTER; it is only used to look up the
            // branch's default MDM id.
            string strBranchId = string.Empty;


            // Filled only when the USERMASTER branch has a default MDM id; an empty value skips
            // the MDM link insert near the end.
            string strMDMCode = string.Empty;

            // One command is reused for every table insert and for the PCustomer insert; its
            // parameters are cleared before each statement.
            OdbcCommand cmdInsert = new OdbcCommand();
            try
            {
                // PCustomer's column list becomes an all-string DataTable shell, so any cell not
                // assigned later stays DBNull and reads back as an empty string.
                strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PCustomer'";
                DataSet dsPCustomerSchema = dmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                DataTable dtPCustomer = new DataTable();
                dtPCustomer.TableName = "PCustomer";
                for (int i = 0; i < dsPCustomerSchema.Tables[0].Rows.Count; i++)
                {
                    dtPCustomer.Columns.Add(dsPCustomerSchema.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                }
                // A single row collects PCustomer values from every target table; it is added to
                // its table only after the schema pass, and until then its columns are reached
                // through drPCustomer.Table.
                DataRow drPCustomer = dtPCustomer.NewRow();
                DataView view = dtCustomerMasterInfo.DefaultView;
                bool distinct = true;
                // Distinct TableName values give one pass per target table, however many columns
                // of that table changed.
                DataTable dtDistinctCustomerMasterInfo = view.ToTable(distinct, "TableName");
                for (int j = 0; j < dtDistinctCustomerMasterInfo.Rows.Count; j++)
                {
                    // The uppercased name serves as the Select filter and as the in-memory table's
                    // name, so all later table checks compare against uppercase literals.
                    tableName = dtDistinctCustomerMasterInfo.Rows[j][0].ToString().ToUpper();
                    DataRow[] foundRows = dtCustomerMasterInfo.Select("TableName = '" + tableName + "'");

                    // The target table's own column list shapes dtTableSchema; assigning a column
                    // that the table does not have throws from the DataRow indexer.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tableName.Replace("'", "''") + "'";
                    dsSchema = dmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                    dtTableSchema = new DataTable();
                    dtTableSchema.TableName = tableName;
                    for (int i = 0; i < dsSchema.Tables[0].Rows.Count; i++)
                    {
                        dtTableSchema.Columns.Add(dsSchema.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }

                    // foundRows can hold many entries: one per changed column of this table.
                    if (foundRows.Length >= 1)
                    {
                        // Tables whose name contains DETAILS get one row per changed column, each
                        // carrying just that column plus GroupId and CustomerId; for example two
                        // changed group columns give two inserted rows.
                        if (tableName.ToUpper().Contains("DETAILS"))
                        {
                            foreach (DataRow foundRow in foundRows)
                            {
                                columnName = foundRow["ColumnName"].ToString();

                                // Values are compared after trimming, so " A" and "A" count as
                                // unchanged and add no row.
                                if (foundRow["OldValue"].ToString().Trim() != foundRow["NewValue"].ToString().Trim())
                                {
                                    DataRow drNewCustomerRow = dtTableSchema.NewRow();

                                    drNewCustomerRow[columnName] = foundRow["NewValue"].ToString();
                                    drNewCustomerRow["GroupId"] = foundRow["GroupId"].ToString();
                                    drNewCustomerRow["CustomerId"] = strCustomerId;

                                    dtTableSchema.Rows.Add(drNewCustomerRow);

                                    groupId = foundRow["GroupId"].ToString();
                                    // PCustomer stores each group under derived column names: for
                                    // a GroupId of "Area" these are AreaId for the id, Area for
                                    // the name, AreaAlias, AREAALIASSEQUENCE and AREASEQUENCE;
                                    // each is written only if PCustomer has it.
                                    if (drPCustomer.Table.Columns.Contains(groupId + "Id"))
                                    {
                                        drPCustomer[groupId + "Id"] = foundRow["NewValue"].ToString();
                                        // An empty new id still clears the Id column but skips the
                                        // name, alias and sequence lookups, which leaves those
                                        // cells empty.
                                        if (foundRow["NewValue"].ToString() != "")
                                        {
                                            // Name and Alias are read from the first returned row,
                                            // so the subgroup id is expected to exist in
                                            // subgroupmaster.
                                            strQuery = "Select Name,Alias from subgroupmaster where id='" + foundRow["NewValue"].ToString().Replace("'", "''") + "'";
                                            dsSchema = dmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                                            if (drPCustomer.Table.Columns.Contains(groupId))
                                            {
                                                drPCustomer[groupId] = dsSchema.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (drPCustomer.Table.Columns.Contains(groupId + "Alias"))
                                            {
                                                drPCustomer[groupId + "Alias"] = dsSchema.Tables[0].Rows[0]["Alias"].ToString();
                                            }

                                            if (drPCustomer.Table.Columns.Contains(groupId.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // The sequence is the display order, padded to two
                                                // digits, in braces, followed by the alias: order 3
                                                // with alias "N" gives "{03}N" and order 12 gives
                                                // "{12}N". The join also requires the subgroup to
                                                // belong to this group.
                                                strQuery = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + foundRow["NewValue"].ToString().Replace("'", "''") + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + groupId.Replace("'", "''") + "'";
                                                combinationId = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                drPCustomer[groupId.ToUpper() + "ALIASSEQUENCE"] = combinationId;
                                            }

                                            if (drPCustomer.Table.Columns.Contains(groupId.ToUpper() + "SEQUENCE"))
                                            {
                                                // Same braced display-order prefix as above,
                                                // followed by the subgroup's name instead of its
                                                // alias.
                                                strQuery = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + foundRow["NewValue"].ToString().Replace("'", "''") + "' AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = '" + groupId.Replace("'", "''") + "'";
                                                combinationId = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                drPCustomer[groupId.ToUpper() + "SEQUENCE"] = combinationId;
                                            }
                                            // Only the LICENCETYPE group also decides the ONOFF
                                            // flag, and only when PCustomer has that column.
                                            if (groupId.ToUpper() == "LICENCETYPE")
                                            {
                                                if (drPCustomer.Table.Columns.Contains("ONOFF"))
                                                {
                                                    //check if on or off
                                                    strQuery = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%" + foundRow["NewValue"].ToString().Replace("'", "''") + "%')";
                                                    // columnName is reused here as a scratch value. The
                                                    // LIKE test is a substring match on the OFFLICENCE
                                                    // setting: with a setting name of "L1,L3", a licence
                                                    // type "L3" yields OFF, and any value not found
                                                    // yields ON.
                                                    columnName = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                                    if (columnName.Trim() == "")
                                                    {
                                                        drPCustomer["ONOFF"] = "ON";
                                                    }
                                                    else
                                                    {
                                                        drPCustomer["ONOFF"] = "OFF";
                                                    }
                                                }
                                            }

                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // All other tables get a single row that collects every found column
                            // for this table.
                            DataRow drNewCustomerRow = dtTableSchema.NewRow();


                            //To insert Area & Branch For Usermaster
                            if (tableName.ToUpper() == "USERMASTER")
                            {
                                // AREA and BRANCH are searched across the whole input, not just
                                // USERMASTER rows, and the first match wins.
                                DataRow[] foundAREA = dtCustomerMasterInfo.Select("GroupId = 'AREA'");

                                if (foundAREA.Length >= 1)
                                {
                                    drNewCustomerRow["AreaId"] = foundAREA[0]["NewValue"].ToString();
                                }

                                DataRow[] foundBRANCH = dtCustomerMasterInfo.Select("GroupId = 'BRANCH'");
                                if (foundBRANCH.Length >= 1)
                                {
                                    drNewCustomerRow["BranchId"] = foundBRANCH[0]["NewValue"].ToString();
                                    strBranchId = foundBRANCH[0]["NewValue"].ToString();


                                    if (!string.IsNullOrEmpty(strBranchId))
                                    {
                                        // The branch's default MDM id is read on its own
                                        // connection, outside dmlTran, with the branch id bound as
                                        // a positional parameter.
                                        strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                                        OdbcConnection conn = new OdbcConnection();
                                        OdbcCommand cmd = new OdbcCommand();
                                        conn = new OdbcConnection(strCon);
                                        conn.Open();

                                        strQuery = "select MDMID from BranchDefaultMDMID where branchid= ?";
                                        cmd = new OdbcCommand(strQuery, conn);
                                        cmd.Parameters.Add(new OdbcParameter("branchid", OdbcType.VarChar)).Value = strBranchId;
                                        cmd.CommandTimeout = 0;
                                        object Obj = cmd.ExecuteScalar();

                                        // ExecuteScalar gives null when no row matches and DBNull
                                        // when the MDMID is NULL; both leave strMDMCode empty.
                                        if (Obj != null && Obj != System.DBNull.Value)
                                        {
                                            strMDMCode = Obj.ToString();
                                        }
                                        if (conn.State == ConnectionState.Open)
                                        {
                                            conn.Close();
                                        }


                                    }

                                }

                                // The char '4' goes into a string-typed column, so it is stored as
                                // the text "4"; PCustomer gets the same value when it has a Type
                                // column.
                                drNewCustomerRow["Type"] = '4';
                                if (drPCustomer.Table.Columns.Contains("Type"))
                                {
                                    drPCustomer["Type"] = '4';
                                }
                            }

                            // Each found row supplies one column of the single row being built.
                            foreach (DataRow foundRow in foundRows)
                            {
                                columnName = foundRow["ColumnName"].ToString();
                                // Key columns ignore the input value: USERMASTER.ID takes the new
                                // user id and mirrors it to PCustomer.UserId.
                                if (tableName.ToUpper() == "USERMASTER" && columnName.ToUpper() == "ID")
                                {
                                    drNewCustomerRow[columnName] = strCustomerUserId;
                                    if (drPCustomer.Table.Columns.Contains("UserId"))
                                    {
                                        drPCustomer["UserId"] = strCustomerUserId;
                                    }
                                }
                                else if ((tableName.ToUpper() == "CUSTOMERMASTER" && columnName.ToUpper() == "ID") || columnName.ToUpper() == "CUSTOMERID")
                                {
                                    // CUSTOMERMASTER.ID and any CustomerId column take the
                                    // supplied customer id.
                                    drNewCustomerRow[columnName] = strCustomerId;
                                    if (drPCustomer.Table.Columns.Contains("CustomerId"))
                                    {
                                        drPCustomer["CustomerId"] = strCustomerId;
                                    }
                                }
                                else
                                        if (tableName.ToUpper() == "CUSTOMERMASTER" && columnName.ToUpper() == "GROUPFIRMID")
                                {
                                    // The GROUPFIRMID cell itself is not set by this branch;
                                    // instead the NewValue of the first input row named Name, from
                                    // any table, becomes FIRMNAME, which is written without a
                                    // Contains check, so PCustomer must have that column.
                                    DataRow[] foundItemRows = dtCustomerMasterInfo.Select("ColumnName = 'Name'");
                                    if (foundItemRows.Length >= 1)
                                    {
                                        drPCustomer["FIRMNAME"] = foundItemRows[0]["NewValue"].ToString();
                                    }

                                }
                                else if (tableName.ToUpper() == "USERMASTER" && columnName.ToUpper() == "NAME")
                                {
                                    // The USERMASTER name is copied into both the row and
                                    // PCustomer's Party column whether or not it changed.
                                    newValue = foundRow["NewValue"].ToString();
                                    drNewCustomerRow[columnName] = newValue;
                                    if (drPCustomer.Table.Columns.Contains("Party"))
                                    {
                                        drPCustomer["Party"] = newValue;
                                    }
                                }
                                // This starts a new if, separate from the chain above, so for
                                // every column except ERPCODE the changed-value copy below also
                                // runs; when OldValue differs from NewValue it writes NewValue
                                // over whatever the branch above set.
                                if (tableName.ToUpper() == "USERMASTER" && columnName.ToUpper() == "ERPCODE")
                                {
                                    drNewCustomerRow[columnName] = strCustomerUserId;
                                    if (drPCustomer.Table.Columns.Contains("ERPCode"))
                                    {
                                        drPCustomer["ERPCode"] = strCustomerUserId;
                                    }

                                }
                                else
                                    //At times on doing diff it returns us back complete record as those fields are dropdown but on changing one field in full record its throwing exception as [Value Cannot be null hence this added for handling]
                                        if (foundRow["OldValue"].ToString().Trim() != foundRow["NewValue"].ToString().Trim())
                                {
                                    {
                                        // A changed value goes into the table row and, when
                                        // PCustomer has a column of the same name, into the
                                        // combined row as well.
                                        drNewCustomerRow[columnName] = foundRow["NewValue"].ToString();
                                        if (drPCustomer.Table.Columns.Contains(columnName))
                                        {
                                            drPCustomer[columnName] = foundRow["NewValue"].ToString();
                                        }
                                    }
                                }
                            }

                            //For inserting division in customermasterdivisionsalesman table if blank
                            if (tableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                            {
                                // CUSTOMERDIVISIONSALESMAN gets one row per Division subgroup,
                                // each assigned to the default salesman.
                                strQuery = "select id from subgroupmaster where groupid='Division'";
                                DataSet dsDivision = dmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                                for (int h = 0; h < dsDivision.Tables[0].Rows.Count; h++)
                                {
                                    // These assignments fill drNewCustomerRow, which is not added
                                    // for this table; the stored rows are the ones built by value
                                    // below.
                                    drNewCustomerRow["DivisionId"] = dsDivision.Tables[0].Rows[h][0].ToString();

                                    // The customer id here is read from the session, not from
                                    // strCustomerId; the insert phase later replaces every
                                    // CustomerId column with strCustomerId anyway.
                                    String strFinalCustomerId = System.Convert.ToString(this.Session["CustomerId"]);

                                    // The default salesman, its name and its parent codes are
                                    // fetched again on every division pass, though they do not
                                    // depend on the division.
                                    strQuery = "select Name from SETTINGS where id = 'DefaultSalesmanId'";
                                    String strFinalUserId = this.dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    drNewCustomerRow["UserId"] = strFinalUserId;

                                    strQuery = "select Name from usermaster where id='" + strFinalUserId.Replace("'", "''") + "'";
                                    String strUserName = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    drNewCustomerRow["Salesman"] = strUserName;

                                    // FOR XML PATH('') joins the user codes returned for the
                                    // salesman into one string with a trailing comma, for example
                                    // "U1,U2,", and SUBSTRING keeps only its leading part.
                                    strQuery = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + strFinalUserId.Replace("'", "''") + "') FOR XML PATH('')),0,4000)";
                                    String strParentCodes = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    drNewCustomerRow["ParentIdList"] = strParentCodes;

                                    // The fixed date only fills the row; the insert phase sends
                                    // getdate() for any LASTEDITDATE column.
                                    DateTime dtimeLastEditDate = new DateTime(1900, 1, 1);

                                    // Values are positional, so this order must match the column
                                    // order read from INFORMATION_SCHEMA: customer, division,
                                    // user, parent list, salesman name, last edit date.
                                    dtTableSchema.Rows.Add(strFinalCustomerId, dsDivision.Tables[0].Rows[h][0].ToString(), strFinalUserId, strParentCodes, strUserName, dtimeLastEditDate);
                                    dtTableSchema.AcceptChanges();
                                }
                            }

                            // For CUSTOMERDIVISIONSALESMAN the per-division rows above replace the
                            // single collected row.
                            if (!(tableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN"))
                                dtTableSchema.Rows.Add(drNewCustomerRow);
                        }
                    }
                    // Every table is added, even a DETAILS table with no changed column, which
                    // then has no rows and issues no insert.
                    dsTableSchema.Tables.Add(dtTableSchema);
                }
                // Adding the combined row makes it Rows[0] of its table, which the PARTYHISTORY
                // and fill passes below read.
                drPCustomer.Table.Rows.Add(drPCustomer);

                // Table inserts and the final PCustomer insert run on the caller's connection
                // inside dmlTran.
                cmdInsert.Connection = dmlTran.Connection;
                cmdInsert.Transaction = dmlTran;
                cmdInsert.CommandTimeout = 0;

                #region adding PCustomer table

                // Each in-memory row becomes one INSERT whose column list holds only the columns
                // selected by the rules below.
                for (int i = 0; i < dsTableSchema.Tables.Count; i++)
                {
                    for (int j = 0; j < dsTableSchema.Tables[i].Rows.Count; j++)
                    {
                        columnNameList = string.Empty;
                        newValueList = string.Empty;
                        auditMessage = "";
                        strQuery = string.Empty;
                        // Parameters are cleared per row because ODBC binds "?" placeholders by
                        // position, so they must be added in the same order as the placeholders.
                        cmdInsert.Parameters.Clear();

                        for (int k = 0; k < dsTableSchema.Tables[i].Columns.Count; k++)
                        {

                            // User id columns take the new user id; CUSTOMERDIVISIONSALESMAN is
                            // excluded so its default salesman UserId falls through to the plain
                            // value branch.
                            if ((dsTableSchema.Tables[i].TableName.ToUpper() == "USERMASTER" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || (dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID" && !(dsTableSchema.Tables[i].TableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")))
                            {
                                columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                newValueList = newValueList + "?,";
                                AddTextParameter(cmdInsert, strCustomerUserId);
                                // The PCustomer duplicate check here is a plain case-sensitive
                                // substring test, so a name contained in an already listed name
                                // counts as present.
                                if ((dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() != "ID") && drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)
                                    && (!(pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))))
                                {
                                    {
                                        pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                        pCustomerValueList = pCustomerValueList + "?,";
                                        pCustomerValues.Add(strCustomerUserId);
                                    }
                                }
                            }
                            else if ((dsTableSchema.Tables[i].TableName.ToUpper() == "CUSTOMERMASTER" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "CUSTOMERID")
                            {
                                // Every CustomerId column in every table, and CUSTOMERMASTER.ID,
                                // is sent as strCustomerId regardless of the row's own value.
                                columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                newValueList = newValueList + "?,";
                                AddTextParameter(cmdInsert, strCustomerId);
                                // Unlike the user id check above, this duplicate check is
                                // case-insensitive.
                                if ((dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() != "ID") && drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)
                                    && !(pCustomerColumnList.ToUpper().Contains(dsTableSchema.Tables[i].Columns[k].ColumnName.ToString().ToUpper())))
                                {
                                    {
                                        pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                        pCustomerValueList = pCustomerValueList + "?,";
                                        pCustomerValues.Add(strCustomerId);
                                    }
                                }
                            }
                            else if (dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // LASTEDITDATE is filled by the server clock as a literal, so no
                                // parameter is added and the row value is ignored.
                                columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                newValueList = newValueList + "getdate()" + ",";

                                if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                {
                                    {
                                        pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                        pCustomerValueList = pCustomerValueList + "getdate()" + ",";
                                    }
                                }
                            }
                            else
                            {
                                // QueryString returns null when Id is absent, and null is not
                                // equal to "", so a missing Id takes this branch and the other
                                // non-empty branches; only an empty "Id=" takes the CreatedBy and
                                // CreatedDate branches.
                                if (Request.QueryString["Id"] != "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    newValueList = newValueList + "?,";
                                    // The table gets the session id and user id joined by "|", for
                                    // example "s1|u1", while PCustomer gets the user id alone.
                                    AddTextParameter(cmdInsert, this.Session.SessionID + "|" + (string)this.Session["UserId"]);

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "?,";
                                            pCustomerValues.Add((string)this.Session["UserId"]);
                                        }
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    newValueList = newValueList + "?,";
                                    // Same "session|user" value as for EditedBy, used when Id is
                                    // given but empty.
                                    AddTextParameter(cmdInsert, this.Session.SessionID + "|" + (string)this.Session["UserId"]);

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "?,";
                                            pCustomerValues.Add((string)this.Session["UserId"]);
                                        }
                                    }
                                }
                                else if (Request.QueryString["Id"] == "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    // CreatedDate uses the server clock literal, adding no
                                    // parameter.
                                    newValueList = newValueList + "getdate()" + ",";

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "getdate()" + ",";
                                        }
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    newValueList = newValueList + "?,";
                                    // DeletedBy is filled on the same non-empty Id condition as
                                    // EditedBy.
                                    AddTextParameter(cmdInsert, this.Session.SessionID + "|" + (string)this.Session["UserId"]);

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "?,";
                                            pCustomerValues.Add((string)this.Session["UserId"]);
                                        }
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    // DeletedDate uses the server clock literal, adding no
                                    // parameter.
                                    newValueList = newValueList + "getdate()" + ",";

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "getdate()" + ",";
                                        }
                                    }
                                }
                                else if (Request.QueryString["Id"] != "" && dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                                {
                                    columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                    // DeleteFlag is the literal '1' in both the table and
                                    // PCustomer, so it adds no parameter.
                                    newValueList = newValueList + "'1',";

                                    if ((drPCustomer.Table.Columns.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName))
                                    && (!pCustomerColumnList.Contains(dsTableSchema.Tables[i].Columns[k].ColumnName)))
                                    {
                                        {
                                            pCustomerColumnList = pCustomerColumnList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            pCustomerValueList = pCustomerValueList + "'1',";
                                        }
                                    }
                                }
                                else if (dsTableSchema.Tables[i].Rows[j][k].ToString() != "")
                                {
                                    {
                                        // A non-empty cell is sent as a parameter and also
                                        // recorded in the audit message as "Column : value".
                                        newValue = dsTableSchema.Tables[i].Rows[j][k].ToString();
                                        columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                        newValueList = newValueList + "?,";
                                        AddTextParameter(cmdInsert, newValue);
                                        auditMessage = auditMessage + dsTableSchema.Tables[i].Columns[k].ColumnName + " : " + newValue + ",";
                                    }
                                }
                                else
                                {
                                    #region Addition of blank Portal columns on PCustomer table
                                    // An empty cell is sent only if its column is listed in the
                                    // MasterColumnWithBlankValue setting; the setting is read
                                    // again for each empty cell.
                                    strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string strAllColumns = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                    strAllColumns = strAllColumns.ToUpper();
                                    // Wrapping the list in commas makes matching whole-name: a
                                    // setting of "Fax,Email" becomes ",FAX,EMAIL,", which matches
                                    // Email but not Mail.
                                    if (!strAllColumns.StartsWith(","))
                                    {
                                        strAllColumns = ("," + strAllColumns);
                                    }
                                    if (!strAllColumns.EndsWith(","))
                                    {
                                        strAllColumns = strAllColumns + ",";
                                    }
                                    if (strAllColumns.Contains("," + dsTableSchema.Tables[i].Columns[k].ColumnName.ToUpper() + ","))
                                    {
                                        {
                                            newValue = dsTableSchema.Tables[i].Rows[j][k].ToString();
                                            columnNameList = columnNameList + dsTableSchema.Tables[i].Columns[k].ColumnName + ",";
                                            newValueList = newValueList + "?,";
                                            AddTextParameter(cmdInsert, newValue);
                                            auditMessage = auditMessage + dsTableSchema.Tables[i].Columns[k].ColumnName + " : " + newValue + ",";
                                        }
                                    }
                                    #endregion Addition of blank Portal columns on PCustomer table
                                }
                            }
                        }

                        // Each builder ends with a comma, which is trimmed before use.
                        if (columnNameList.Length > 0)
                        {
                            columnNameList = columnNameList.Substring(0, columnNameList.Length - 1);
                        }
                        if (newValueList.Length > 0)
                        {
                            newValueList = newValueList.Substring(0, newValueList.Length - 1);
                        }
                        if (auditMessage.Length > 0)
                        {
                            auditMessage = auditMessage.Substring(0, auditMessage.Length - 1);
                        }

                        strQuery = string.Empty;

                        // Both checks read the first row of the table, so an empty AreaId or
                        // ParentId there skips the insert for every row of that table.
                        if (dsTableSchema.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" && dsTableSchema.Tables[i].Rows[0]["AreaId"].ToString() == "")
                        {
                            columnNameList = "";
                        }

                        if (dsTableSchema.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsTableSchema.Tables[i].Rows[0]["ParentId"].ToString() == "")
                        {
                            columnNameList = "";
                        }

                        // A row that selected no columns produces no statement.
                        if (columnNameList != "")
                            strQuery = "Insert into " + dsTableSchema.Tables[i].TableName + " (" + columnNameList + ") Values(" + newValueList + ") ";
                        if (strQuery != "")
                        {
                            {
                                cmdInsert.CommandText = strQuery;
                                cmdInsert.CommandTimeout = 0;
                                // The insert runs inside dmlTran; any error jumps to the catch
                                // block, which logs and rethrows.
                                cmdInsert.ExecuteNonQuery();

                                if (auditMessage != "")
                                {
                                    // The message names the uppercased table, for example "Insert
                                    // CUSTOMERMASTER through DistributorDetails page with
                                    // values,Name : X,City : Y".
                                    auditMessage = "Insert " + dsTableSchema.Tables[i].TableName + " through DistributorDetails page with values," + auditMessage;

                                    strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,?)";


                                    // The audit row is written on a new connection, so it is not
                                    // part of dmlTran.
                                    OdbcConnection conn = new OdbcConnection();
                                    OdbcCommand cmd = new OdbcCommand();
                                    DateTime date = System.DateTime.Now;
                                    // The timestamp is sent as formatted text to a SmallDateTime
                                    // parameter.
                                    string dateSql = date.ToString("yyyy-MM-dd HH:mm:ss");

                                    strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                                    conn = new OdbcConnection(strCon);
                                    conn.Open();

                                    cmd = new OdbcCommand(strQuery, conn);
                                    cmd.CommandTimeout = 0;
                                    cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = this.Session.SessionID;
                                    cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)this.Session["UserId"];
                                    cmd.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = auditMessage;
                                    cmd.Parameters.Add(new OdbcParameter("TimeOfChanges", OdbcType.SmallDateTime)).Value = dateSql;

                                    cmd.ExecuteNonQuery();

                                    if (conn.State == ConnectionState.Open)
                                    {
                                        conn.Close();
                                    }
                                }
                                // Clearing strQuery after the audit insert leaves the next row's
                                // statement to be built fresh.
                                strQuery = string.Empty;
                            }
                        }
                    }
                }
                #endregion

                #region adding MDM Id
                // strQuery is reset so that an empty PCustomer column list leaves no statement to
                // run below.
                strQuery = string.Empty;
                {
                    // The MDM link is written on its own connection, outside dmlTran, only when
                    // the USERMASTER branch had a default MDM id.
                    if (!string.IsNullOrEmpty(strMDMCode))
                    {
                        strQuery = "insert into SelsalixCustomerMDMIntegration(CustomerId,MDMId,MDMLastEditDate) values(?,?,getdate())";

                        OdbcConnection conn = new OdbcConnection();
                        OdbcCommand cmd = new OdbcCommand();


                        strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                        conn = new OdbcConnection(strCon);
                        conn.Open();

                        cmd = new OdbcCommand(strQuery, conn);
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = strCustomerId;
                        cmd.Parameters.Add(new OdbcParameter("MDMId", OdbcType.VarChar)).Value = strMDMCode;

                        cmd.ExecuteNonQuery();

                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }
                    #endregion
                    #region adding records in pcustomer table

                    // This pass adds PCustomer columns from the combined row itself.
                    for (int i = 0; i < drPCustomer.Table.Columns.Count; i++)
                    {

                        // This pass adds PCustomer columns that no table insert has filled yet.
                        // Matching between commas prevents a match on part of a listed name.
                        if (!("," + pCustomerColumnList).Contains("," + drPCustomer.Table.Columns[i].ColumnName + ","))
                        {
                            // PARTYHISTORY is derived rather than copied: a shortened Party name
                            // joined with Area, LicenceType and LicenceNo from the combined row.
                            if (drPCustomer.Table.Columns[i].ColumnName.ToUpper() == "PARTYHISTORY")
                            {
                                pCustomerColumnList = pCustomerColumnList + drPCustomer.Table.Columns[i].ColumnName + ",";

                                // With a limit of 25, a longer Party keeps its first 12 characters
                                // and its last 10 joined by "...", giving 25 characters before the
                                // suffixes.
                                int totalUnknownPartyCharacter = 25;
                                string strUnknownPartyId = string.Empty;
                                newValue = drPCustomer.Table.Rows[0]["Party"].ToString();
                                if (newValue.Length > totalUnknownPartyCharacter)
                                {
                                    // For example, a 30-character Party becomes its first 12
                                    // characters, "...", its last 10, then
                                    // "_Area_LicenceType_LicenceNo" using the combined row's
                                    // values.
                                    strUnknownPartyId = newValue.Trim().Substring(0, totalUnknownPartyCharacter - 13) + "..." + newValue.Trim().Substring(newValue.Trim().Length - 10, 10) + "_" + drPCustomer.Table.Rows[0]["Area"].ToString() + "_" + drPCustomer.Table.Rows[0]["LicenceType"].ToString() + "_" + drPCustomer.Table.Rows[0]["LicenceNo"].ToString();

                                }
                                else
                                {
                                    // A Party of 25 characters or fewer is kept whole after
                                    // trimming, followed by the same three suffixes.
                                    strUnknownPartyId = newValue.Trim() + "_" + drPCustomer.Table.Rows[0]["Area"].ToString() + "_" + drPCustomer.Table.Rows[0]["LicenceType"].ToString() + "_" + drPCustomer.Table.Rows[0]["LicenceNo"].ToString();
                                }
                                pCustomerValueList = pCustomerValueList + "?,";
                                pCustomerValues.Add(strUnknownPartyId);

                            }
                            // A non-empty cell of the combined row is added as a parameter value.
                            if (drPCustomer.Table.Rows[0][i].ToString() != "")
                            {
                                pCustomerColumnList = pCustomerColumnList + drPCustomer.Table.Columns[i].ColumnName + ",";
                                pCustomerValueList = pCustomerValueList + "?,";
                                pCustomerValues.Add(drPCustomer.Table.Rows[0][i].ToString());
                            }
                            else
                            {
                                #region Addition of blank Portal columns on PCustomer table
                                // Empty PCustomer cells follow the same comma-wrapped
                                // MasterColumnWithBlankValue rule as the table inserts.
                                strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string strAllColumns = dmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                strAllColumns = strAllColumns.ToUpper();
                                if (!strAllColumns.StartsWith(","))
                                {
                                    strAllColumns = ("," + strAllColumns);
                                }
                                if (!strAllColumns.EndsWith(","))
                                {
                                    strAllColumns = strAllColumns + ",";
                                }
                                if (strAllColumns.Contains("," + drPCustomer.Table.Columns[i].ColumnName.ToUpper() + ","))
                                {
                                    {
                                        pCustomerColumnList = pCustomerColumnList + drPCustomer.Table.Columns[i].ColumnName + ",";
                                        pCustomerValueList = pCustomerValueList + "?,";
                                        pCustomerValues.Add(drPCustomer.Table.Rows[0][i].ToString());
                                    }
                                }
                                #endregion Addition of blank Portal columns on PCustomer table
                            }
                        }
                    }
                }
                // Trailing commas are trimmed from both PCustomer builders before the statement is
                // built.
                if (pCustomerColumnList.Length > 0)
                {
                    pCustomerColumnList = pCustomerColumnList.Substring(0, pCustomerColumnList.Length - 1);
                }
                if (pCustomerValueList.Length > 0)
                {
                    pCustomerValueList = pCustomerValueList.Substring(0, pCustomerValueList.Length - 1);
                }

                // With no collected columns, strQuery stays empty and no PCustomer row is
                // inserted.
                if (pCustomerColumnList != "")
                    strQuery = "Insert into PCustomer (" + pCustomerColumnList + ") Values(" + pCustomerValueList + ") ";



                if (strQuery != "")
                {
                    // The parameters are rebuilt from pCustomerValues, whose order matches the "?"
                    // entries accumulated across every earlier step.
                    cmdInsert.CommandText = strQuery;
                    cmdInsert.CommandTimeout = 0;
                    cmdInsert.Parameters.Clear();
                    foreach (string pCustomerValue in pCustomerValues)
                    {
                        AddTextParameter(cmdInsert, pCustomerValue);
                    }
                    cmdInsert.ExecuteNonQuery();
                    #endregion
                }

            }
            catch (Exception ex)
            {

                // Both the exception and the last statement text are logged before rethrowing.
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", ex.ToString());
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", strQuery);
                blnresult = false;
                // The original exception is kept as the inner exception under this fixed message.
                throw new Exception("Error while creating Unknown Party for Distributor.", ex);
            }

            return blnresult;
        }

        private static void AddTextParameter(OdbcCommand command, string value)
        {
            command.Parameters.Add(new OdbcParameter("@p" + command.Parameters.Count, OdbcType.VarChar)).Value = value ?? string.Empty;
        }
        #endregion


    }
}
