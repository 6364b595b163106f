/*
 * Writes a customer record into several database tables inside the caller's ODBC transaction. The
 * input is a change list whose rows carry TableName, ColumnName, OldValue, NewValue and GroupId.
 * UpdateCustomerMaster first stages one in-memory DataTable per target table, shaped from
 * INFORMATION_SCHEMA column lists, while it fills a single flattened PCustomer row with looked-up
 * names, aliases and sequence labels. It then turns each staged row into an INSERT with literal
 * values, stamps ids and audit columns, and writes an auditlog entry. Next it may link the
 * customer to a branch MDM id, and it inserts the PCustomer row last, using values gathered from
 * every table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
{
    #region Customer

    /// <summary>
    /// Method For update customermaster data
    /// </summary>
    /// <param name="dtCustomerMasterInfo"></param>
    /// <param name="strCustomerUserId"></param>
    /// <param name="strCustomerId"></param>
    /// <param name="dmlTran"></param>
    /// <returns></returns>
    private bool UpdateCustomerMaster(DataTable dtCustomerMasterInfo, string strCustomerUserId, string strCustomerId, OdbcTransaction dmlTran)
    {
        // Result stays true on success. The catch block sets it to false but then throws, so
        // callers get either true or an exception.
        bool Result = true;
        string strTableName = string.Empty, strsql = string.Empty;
        // dsTblColumns collects one staged DataTable per target table during the first pass, and
        // the insert pass reads them back in that order.
        DataSet dsTblColumns = new DataSet();
        DataTable dtIns = new DataTable();
        // strDColName and strDColValue hold the column list and value list for one row and are
        // reset for each row. strTableColName and strPCustomerValue, declared below, hold the
        // PCustomer lists and are never reset, so they gather values across every table and the
        // final PCustomer pass.
        string strDColName = string.Empty
        , strDColValue = string.Empty
        , strPCustomerValue = string.Empty
        , strLogValue = string.Empty
        , strGroupId = string.Empty;
        DataSet dsGropuName = new DataSet();
        string strGroupName_Value = string.Empty
    , strLicenceType = string.Empty
    , strBranchId = string.Empty
    , strUserName = string.Empty
    , strColValue = string.Empty
    , strPartyName = string.Empty
    , strMDMClusterId = string.Empty
    , strTableColName = String.Empty;
        // A single command is reused for every statement. It is bound to the transaction's
        // connection only after staging, just before the first insert.
        OdbcCommand cmdInsert = new OdbcCommand();
        
        try
        {
            //To insert PCustomer Record
            #region to manage PCustomer Record
            DataRow drPCustomer = null;
            //To get Customer Table Columns
            strsql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PCustomer'";
            // Only COLUMN_NAME is taken from the schema query, so dtPCustomer gets untyped columns
            // in the table's own order. These schema and lookup queries are given the configured
            // connection string, not dmlTran.
            DataSet dsPCustomerColumnList = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty
, strsql);
            DataTable dtPCustomer = new DataTable();
            dtPCustomer.TableName = "PCustomer";
            for (int i = 0; i < dsPCustomerColumnList.Tables[0].Rows.Count; i++)
                dtPCustomer.Columns.Add(dsPCustomerColumnList.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
            // drPCustomer is not added to dtPCustomer until after the loop. Table.Columns.Contains
            // still works on it because NewRow already sets the row's Table.
            drPCustomer = dtPCustomer.NewRow();

            #endregion
            //To get Customer Table Column List
            DataView view = dtCustomerMasterInfo.DefaultView;
            // ToTable(true, "TableName") gives the distinct table names in the change list, and
            // each name drives one staging table.
            DataTable dtCustomerTableList = view.ToTable(true, "TableName");
            for (int tableId = 0; tableId < dtCustomerTableList.Rows.Count; tableId++)
            {
                //To manage Different table according to TableWise recordset
                strTableName = dtCustomerTableList.Rows[tableId][0].ToString().ToUpper();
                // The name was upper-cased above. This Select filter still finds the original
                // entries because DataTable string comparisons ignore case unless CaseSensitive is
                // set.
                DataRow[] drTableFilterWise = dtCustomerMasterInfo.Select("TableName = '" + strTableName.Replace("'", "''") + "'");


                //To get Customer Table Columns
                strsql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName.Replace("'", "''") + "'";

                // The staging table mirrors the target's columns. A ColumnName in the change list
                // that the target lacks makes the row indexer throw, which ends in the catch
                // block.
                DataSet dsTableColumnList = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty
, strsql);

                // dtIns is recreated for each table, so every entry added to dsTblColumns is a
                // separate table named after the upper-cased target.
                dtIns = new DataTable();
                dtIns.TableName = strTableName;
                for (int i = 0; i < dsTableColumnList.Tables[0].Rows.Count; i++)
                    dtIns.Columns.Add(dsTableColumnList.Tables[0].Rows[i]["COLUMN_NAME"].ToString());

                if (drTableFilterWise.Length >= 1)
                {

                    // A table whose name contains DETAILS gets one staging row per changed entry.
                    // Each row carries only that column plus GroupId and CustomerId, and unchanged
                    // entries produce no insert.
                    if (strTableName.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow dr1 in drTableFilterWise)
                        {
                            strDColName = dr1["ColumnName"].ToString();
                            if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                            {
                                DataRow stgDetailsRow = dtIns.NewRow();
                                stgDetailsRow[strDColName] = dr1["NewValue"].ToString();
                                
                                // GroupId and CustomerId are set explicitly, so the details table
                                // must have columns with those names.
                                stgDetailsRow["GroupId"] = dr1["GroupId"].ToString();
                                stgDetailsRow["CustomerId"] = strCustomerId;

                                dtIns.Rows.Add(stgDetailsRow);
                                // GroupId doubles as a prefix for PCustomer columns. For GroupId
                                // LicenceType the code looks for LicenceTypeId (the raw subgroup
                                // id), LicenceType (its name), LicenceTypeAlias,
                                // LICENCETYPEALIASSEQUENCE and LICENCETYPESEQUENCE.
                                strGroupId = dr1["GroupId"].ToString();
                                if (drPCustomer.Table.Columns.Contains(strGroupId + "Id"))
                                {
                                    // The raw id is copied even when blank, but the name and
                                    // sequence lookups below run only for a non-empty id.
                                    drPCustomer[strGroupId + "Id"] = dr1["NewValue"].ToString();
                                    if (dr1["NewValue"].ToString() != "")
                                    {
                                        //To get Subgroup Name
                                        strsql = "Select Name,Alias from subgroupmaster where id='" + dr1["NewValue"].ToString().Replace("'", "''") + "'";
                                        // Rows[0] assumes the id exists in subgroupmaster. If no
                                        // row matches, the indexer throws and the whole call ends
                                        // in the catch block.
                                        dsGropuName = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty
                                            , strsql);
                                            if (drPCustomer.Table.Columns.Contains(strGroupId))
                                            {
                                                drPCustomer[strGroupId] = dsGropuName.Tables[0].Rows[0]["Name"].ToString();
                                            }
                                            if (drPCustomer.Table.Columns.Contains(strGroupId + "Alias"))
                                            {
                                                drPCustomer[strGroupId + "Alias"] = dsGropuName.Tables[0].Rows[0]["Alias"].ToString();
                                            }
                                            if (drPCustomer.Table.Columns.Contains(strGroupId.ToUpper() + "ALIASSEQUENCE"))
                                            {
                                                // The label is DISPLAYORDER padded to two digits
                                                // inside braces, followed by the alias. Order 3 with
                                                // alias X gives {03}X, and order 12 gives {12}X. An
                                                // order of three or more digits is kept as it is.
                                                strsql = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE "
                                                        + "FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + dr1["NewValue"].ToString().Replace("'", "''") + "'"
                                                        + " AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID "
                                                        + " AND SUBGROUPMASTER.GROUPID = '" + strGroupId.Replace("'", "''") + "'";
                                                strGroupName_Value = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                                drPCustomer[strGroupId.ToUpper() + "ALIASSEQUENCE"] = strGroupName_Value;
                                            }
                                            if (drPCustomer.Table.Columns.Contains(strGroupId.ToUpper() + "SEQUENCE"))
                                            {
                                                // This is the same braced display-order label, built
                                                // from the subgroup NAME instead of the alias.
                                                strsql = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE "
                                                        + "FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= '" + dr1["NewValue"].ToString().Replace("'", "''") + "'"
                                                        + " AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID "
                                                        + " AND SUBGROUPMASTER.GROUPID = '" + strGroupId.Replace("'", "''") + "'";
                                                strGroupName_Value = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);

                                                drPCustomer[strGroupId.ToUpper() + "SEQUENCE"] = strGroupName_Value;
                                            }
                                            // ONOFF becomes OFF when the OFFLICENCE settings Name
                                            // contains the chosen licence-type id as a substring
                                            // (LIKE %id%). It becomes ON when the lookup returns
                                            // blank.
                                            if (strGroupId.ToUpper() == "LICENCETYPE" && drPCustomer.Table.Columns.Contains("ONOFF"))
                                            {
                                                strsql = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND " +
                                                    "NAME LIKE ('%" + dr1["NewValue"].ToString().Replace("'", "''") + "%')";
                                                strLicenceType = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);

                                                if (strLicenceType.Trim() == "")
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
                    else
                    {
                        // Every other table gets a single staging row, filled from all of that
                        // table's entries.
                        DataRow drStgCustomerMaster = dtIns.NewRow();
                        // USERMASTER takes AreaId and BranchId from the first AREA and BRANCH
                        // entries anywhere in the change list, not only from its own entries.
                        if (strTableName.ToUpper() == "USERMASTER")
                        {
                            DataRow[] drArea = dtCustomerMasterInfo.Select("GroupId = 'AREA'");
                            if (drArea.Length >= 1)
                            {
                                drStgCustomerMaster["AreaId"] = drArea[0]["NewValue"].ToString();
                            }
                            DataRow[] drBranch = dtCustomerMasterInfo.Select("GroupId = 'BRANCH'");
                            if (drBranch.Length >= 1)
                            {
                                drStgCustomerMaster["BranchId"] = drBranch[0]["NewValue"].ToString();

                                //MDM
                                strBranchId = drBranch[0]["NewValue"].ToString();
                                // The MDM id is looked up only for a non-empty branch id.
                                // Otherwise strMDMClusterId stays empty, which skips the
                                // SelsalixCustomerMDMIntegration insert after the table loop.
                                strsql = "select MDMID from BranchDefaultMDMID where branchid='" + strBranchId.Replace("'", "''") + "'";

                                if (!string.IsNullOrEmpty(strBranchId))
                                {
                                    strMDMClusterId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                }
                                //END
                            }

                            // Type is fixed to 4 for the staged user row. The same value is
                            // mirrored into PCustomer when PCustomer has a Type column.
                            drStgCustomerMaster["Type"] = '4';
                            if (drPCustomer.Table.Columns.Contains("Type"))
                            {
                                drPCustomer["Type"] = '4';
                            }


                        }
                        foreach (DataRow dr1 in drTableFilterWise)
                        {
                            strDColName = dr1["ColumnName"].ToString();
                            // Key columns ignore the submitted values. USERMASTER.ID gets the
                            // passed user id, and any CUSTOMERID column (or CUSTOMERMASTER.ID)
                            // gets the passed customer id. The insert builder writes these ids
                            // again.
                            if (strTableName.ToUpper() == "USERMASTER" && strDColName.ToUpper() == "ID")
                            {
                                drStgCustomerMaster[strDColName] = strCustomerUserId;
                                if (drPCustomer.Table.Columns.Contains("UserId"))
                                {
                                    drPCustomer["UserId"] = strCustomerUserId;
                                }

                            }
                            else if ((strTableName.ToUpper() == "CUSTOMERMASTER" && strDColName.ToUpper() == "ID") || strDColName.ToUpper() == "CUSTOMERID")
                            {
                                drStgCustomerMaster[strDColName] = strCustomerId;
                                if (drPCustomer.Table.Columns.Contains("CustomerId"))
                                {
                                    drPCustomer["CustomerId"] = strCustomerId;
                                }
                            }
                            else if (strTableName.ToUpper() == "CUSTOMERMASTER" && strDColName.ToUpper() == "GROUPFIRMID")
                            {
                                DataRow[] drFirmName = dtCustomerMasterInfo.Select("ColumnName = 'Name'");
                                if (drFirmName.Length >= 1)
                                {
                                    drPCustomer["FIRMNAME"] = drFirmName[0]["NewValue"].ToString();
                                }
                            }
                            else if (strTableName.ToUpper() == "USERMASTER" && strDColName.ToUpper() == "NAME")
                            {
                                strUserName = dr1["NewValue"].ToString();
                                drStgCustomerMaster[strDColName] = strUserName;
                                if (drPCustomer.Table.Columns.Contains("Party"))
                                {
                                    drPCustomer["Party"] = strUserName;
                                }
                            }
                            else if (dr1["OldValue"].ToString().Trim() != dr1["NewValue"].ToString().Trim())
                            {
                                drStgCustomerMaster[strDColName] = dr1["NewValue"].ToString();
                                if (drPCustomer.Table.Columns.Contains(strDColName))
                                {
                                    drPCustomer[strDColName] = dr1["NewValue"].ToString();
                                }
                            }
                        }
                        // CUSTOMERDIVISIONSALESMAN gets one row per Division subgroup, and every
                        // row is assigned the default salesman id from SETTINGS.
                        if (strTableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")
                        {
                            //To get Division Id
                            strsql = "select id from subgroupmaster where groupid='Division'";


                            DataSet dsDivisionId = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], string.Empty
                            , strsql);

                            for (int i = 0; i < dsDivisionId.Tables[0].Rows.Count; i++)
                            {
                                drStgCustomerMaster["DivisionId"] = dsDivisionId.Tables[0].Rows[i][0].ToString();

                                //To get CustomerId
                                string strStgCustomerId = Convert.ToString(Session["CustomerId"]);
                                strsql = "select Name from SETTINGS where id = 'DefaultSalesmanId'";
                                string strDisId1 = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                drStgCustomerMaster["UserId"] = strDisId1;

                                //To get Salesman Name
                                strsql = "select Name from usermaster where id='" + strDisId1.Replace("'", "''") + "'";
                                string strSalesmanName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                drStgCustomerMaster["Salesman"] = strSalesmanName;

                                //To get Salesman Hierarchy
                                strsql = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent('" + strDisId1.Replace("'", "''") + "') FOR XML PATH('')),0,4000)";
                                string strSalesmanHierarchy = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                drStgCustomerMaster["ParentIdList"] = strSalesmanHierarchy;
                                DateTime dtLastEditDate = new DateTime(1900, 1, 1);
                                // Rows.Add with a value array fills columns by position. The
                                // table's first six columns, in schema order, must therefore be
                                // customer id, division id, user id, parent list, salesman name
                                // and last edit date. The 1900-01-01 date is replaced by getdate()
                                // when the insert is built.
                                dtIns.Rows.Add(strStgCustomerId, dsDivisionId.Tables[0].Rows[i][0].ToString(), strDisId1, strSalesmanHierarchy, strSalesmanName, dtLastEditDate);
                                dtIns.AcceptChanges();
                            }
                        }

                        // For every other table, the single staging row becomes that table's only
                        // row.
                        if (strTableName.ToUpper() != "CUSTOMERDIVISIONSALESMAN")
                        {
                            dtIns.Rows.Add(drStgCustomerMaster);
                        }
                    }
                }
                // Each table is collected even when its staging table stayed empty, as a DETAILS
                // table with no changes does. An empty table simply produces no insert.
                dsTblColumns.Tables.Add(dtIns);
            }
            //To add Column to PCustomer
            dtPCustomer.Rows.Add(drPCustomer);

            // From here on every statement runs through cmdInsert inside the caller's transaction.
            cmdInsert.Connection = dmlTran.Connection;
            cmdInsert.Transaction = dmlTran;

            // Inserts are issued table by table, in the order the tables first appear in the
            // change list, with one INSERT per staged row.
            for (int tId = 0; tId < dsTblColumns.Tables.Count; tId++)
            {
                for (int rowId = 0; rowId < dsTblColumns.Tables[tId].Rows.Count; rowId++)
                {
                    strDColName = string.Empty; strDColValue = string.Empty; strLogValue = "";
                    strsql = string.Empty;
                    for (int j = 0; j < dsTblColumns.Tables[tId].Columns.Count; j++)
                    {
                        // USERMASTER.ID and every USERID column get the passed user id.
                        // CUSTOMERDIVISIONSALESMAN is excluded here, so its UserId falls to the
                        // generic branch and keeps the default salesman id it was staged with.
                        if ((dsTblColumns.Tables[tId].TableName.ToUpper() == "USERMASTER" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "ID")
                            || (dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "USERID" && dsTblColumns.Tables[tId].TableName.ToUpper() != "CUSTOMERDIVISIONSALESMAN"))
                        {
                            strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                            strDColValue = strDColValue + "'" + strCustomerUserId.Replace("'", "''") + "',";
                            // A key column is also queued for PCustomer when PCustomer has it and
                            // the list does not hold it yet. The first table that supplies a
                            // column provides its PCustomer value.
                            if (dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() != "ID"
                                && drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName)
                                && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                            {
                                strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strPCustomerValue = strPCustomerValue + "'" + strCustomerUserId.Replace("'", "''") + "',";
                            }
                        }
                        else if ((dsTblColumns.Tables[tId].TableName.ToUpper() == "CUSTOMERMASTER" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "ID")
                            || dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "CUSTOMERID")
                        {
                            strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                            // Here the passed customer id overrides any staged value, including
                            // the session id staged for the division rows.
                            strDColValue = strDColValue + "'" + strCustomerId.Replace("'", "''") + "',";
                            if (dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() != "ID"
                                && drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName)
                                && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                            {
                                strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strPCustomerValue = strPCustomerValue + "'" + strCustomerId.Replace("'", "''") + "',";
                            }
                        }
                        else if (dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper()=="LASTEDITDATE")
                        {
                            strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                            // LASTEDITDATE is always the database server's getdate(), whatever
                            // value was staged.
                            strDColValue = strDColValue + "getdate(),";
                            if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName)
                                && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                            {
                                strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strPCustomerValue = strPCustomerValue + "getdate(),";
                            }
                         }
                        else
                        {
                            // Audit columns depend on Request.QueryString["Id"]. A non-empty
                            // value, or a missing key (null is not equal to the empty string),
                            // fills EDITEDBY, DELETEDBY, DELETEDDATE and DELETEFLAG. An empty
                            // value fills CREATEDBY and CREATEDDATE. A column from the other set
                            // falls through to the generic branch.
                            if (Request.QueryString["Id"] != "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                // Target tables get SessionID|UserId, while PCustomer receives
                                // only the UserId.
                                strDColValue = strDColValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }

                            }
                            else if (Request.QueryString["Id"] == "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strDColValue = strDColValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] == "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strDColValue = strDColValue + "getdate(),";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strDColValue = strDColValue + "'" + Session.SessionID + "|" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "'" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "',";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                strDColValue = strDColValue + "getdate(),";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "getdate(),";
                                }
                            }
                            else if (Request.QueryString["Id"] != "" && dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                // DELETEFLAG is written as the literal '1' both in the table and
                                // in PCustomer.
                                strDColValue = strDColValue + "'1',";
                                if (drPCustomer.Table.Columns.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName) && !strTableColName.Contains(dsTblColumns.Tables[tId].Columns[j].ColumnName))
                                {
                                    strTableColName = strTableColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strPCustomerValue = strPCustomerValue + "'1',";
                                }
                            }
                            else
                            {
                                // A non-empty staged value is quoted with its single quotes
                                // doubled. It is also appended to the audit text as Column :
                                // value.
                                if (dsTblColumns.Tables[tId].Rows[rowId][j].ToString() != "")
                                {
                                    strColValue = dsTblColumns.Tables[tId].Rows[rowId][j].ToString();
                                    strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                    strDColValue = strDColValue + "'" + strColValue.Replace("'", "''") + "',";
                                    strLogValue = strLogValue + dsTblColumns.Tables[tId].Columns[j].ColumnName + " : " + strColValue + ",";
                                }
                                else
                                {
                                    //To get Mandatory Column
                                    strsql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                    string strMandatoryList = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                                    strMandatoryList = strMandatoryList.ToUpper();
                                    if (!strMandatoryList.StartsWith(","))
                                    {
                                        strMandatoryList = "," + strMandatoryList;
                                    }
                                    if (!strMandatoryList.EndsWith(","))
                                    {
                                        strMandatoryList = strMandatoryList + ",";
                                    }

                                    // The list is upper-cased and wrapped in commas so only whole
                                    // names match. For example, Remarks,Address becomes
                                    // ,REMARKS,ADDRESS,, so column Address matches ,ADDRESS, but a
                                    // column named Dress does not.
                                    if (strMandatoryList.Contains("," + dsTblColumns.Tables[tId].Columns[j].ColumnName.ToUpper() + ","))
                                    {
                                        strColValue = dsTblColumns.Tables[tId].Rows[rowId][j].ToString();
                                        strDColName = strDColName + dsTblColumns.Tables[tId].Columns[j].ColumnName + ",";
                                        strDColValue = strDColValue + "'" + strColValue.Replace("'", "''") + "',";
                                        strLogValue = strLogValue + dsTblColumns.Tables[tId].Columns[j].ColumnName + " : " + strColValue + ",";
                                    }

                                }
                            }
                        }
                    }
                    // Each list was built with a trailing comma, which is removed here. An empty
                    // list stays empty.
                    if (strDColName.Length > 0)
                        strDColName = strDColName.Substring(0, strDColName.Length - 1);
                    if (strDColValue.Length > 0)
                        strDColValue = strDColValue.Substring(0, strDColValue.Length - 1);
                    if (strLogValue.Length > 0)
                        strLogValue = strLogValue.Substring(0, strLogValue.Length - 1);


                    strsql = string.Empty;
                    // USERREPORTINGAREA and ORGANIZATIONTREE rows are not inserted when the
                    // table's first row has a blank AreaId or ParentId. Clearing strDColName is
                    // what suppresses the statement.
                    if (dsTblColumns.Tables[tId].TableName.ToUpper() == "USERREPORTINGAREA"
                        && dsTblColumns.Tables[tId].Rows[0]["AreaId"].ToString() == "")
                    {
                        strDColName = "";
                    }
                    if (dsTblColumns.Tables[tId].TableName.ToUpper() == "ORGANIZATIONTREE"
                        && dsTblColumns.Tables[tId].Rows[0]["ParentId"].ToString() == "")
                    {
                        strDColName = "";
                    }

                    if (strDColName != "")
                        strsql = "Insert into " + dsTblColumns.Tables[tId].TableName + " (" + strDColName + ") Values(" + strDColValue + ") ";

                    if (strsql != "")
                    {
                        cmdInsert.CommandText = strsql;
                        // A CommandTimeout of 0 lets the statement run with no time limit.
                        cmdInsert.CommandTimeout = 0;
                        cmdInsert.ExecuteNonQuery();

                        // Only generic data columns reach strLogValue. Ids, dates and audit
                        // columns never do, so a row made only of those writes no auditlog entry.
                        if (strLogValue != "")
                        {
                            strLogValue = "Insert " + dsTblColumns.Tables[tId].TableName + " through DistributorDetails page with values," + strLogValue;
                            // CONVERT style 120 stores TimeOfChanges as yyyy-mm-dd hh:mi:ss text.
                            // The log row runs in the same transaction as the insert it describes.
                            strsql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + strLogValue.Replace("'", "''") + "',convert(varchar,getdate(),120))";

                            cmdInsert.CommandText = strsql;
                            cmdInsert.ExecuteNonQuery();
                        }
                        strsql = string.Empty;

                    }
                }
            }

            // MDM
            strsql = string.Empty;
            if(!string.IsNullOrEmpty(strMDMClusterId))
            {
                // The MDM link is written only when staging found an MDM id for a non-empty BRANCH
                // entry while handling USERMASTER.
                strsql = "insert into SelsalixCustomerMDMIntegration(CustomerId,MDMId,MDMLastEditDate) values('" + strCustomerId.Replace("'", "''") + "','" + strMDMClusterId.Replace("'", "''") + "',getdate())";

                cmdInsert.CommandText = strsql;
                cmdInsert.ExecuteNonQuery();
            }
            // END
            //To insert PCustomer Table
            for (int j = 0; j < dtPCustomer.Columns.Count; j++)
            {
                // The remaining PCustomer columns are appended after the key and audit columns
                // already queued. Prefixing a comma gives whole-name matching: ,UserId,CustomerId,
                // contains ,CustomerId, but not ,Id,.
                if (!("," + strTableColName).Contains("," + dtPCustomer.Columns[j].ColumnName + ","))
                {
                    // PARTYHISTORY is built as Party_Area_LicenceType_LicenceNo. Party, Area,
                    // LicenceType and LicenceNo are read from the PCustomer row, so PCustomer must
                    // have those columns.
                    if (dtPCustomer.Columns[j].ColumnName.ToUpper() == "PARTYHISTORY")
                    {
                        strTableColName = strTableColName + dtPCustomer.Columns[j].ColumnName + ",";
                        int intMaxPartyLength = 25;
                        string strPartyHistory = string.Empty;
                        strPartyName = dtPCustomer.Rows[0]["Party"].ToString();
                        if (strPartyName.Length > intMaxPartyLength)
                        {
                            // A Party longer than 25 characters is shortened to its first 12
                            // trimmed characters, three dots and its last 10. For example, a
                            // 30-character party becomes 25 characters before the suffixes are
                            // added.
                            strPartyHistory = strPartyName.Trim().Substring(0, intMaxPartyLength - 13) + "..." + strPartyName.Trim().Substring(strPartyName.Trim().Length - 10, 10)
                                + "_" + dtPCustomer.Rows[0]["Area"].ToString()
                                + "_" + dtPCustomer.Rows[0]["LicenceType"].ToString()
                                + "_" + dtPCustomer.Rows[0]["LicenceNo"].ToString();
                        }
                        else
                        {
                            strPartyHistory = strPartyName.Trim()
                                + "_" + dtPCustomer.Rows[0]["Area"].ToString()
                                + "_" + dtPCustomer.Rows[0]["LicenceType"].ToString()
                                + "_" + dtPCustomer.Rows[0]["LicenceNo"].ToString();
                        }
                        strPCustomerValue = strPCustomerValue + "'" + strPartyHistory.Replace("'", "''") + "',";
                    }
                    // Other columns follow the same rule as the staged tables. Non-empty values
                    // are quoted, and blank ones are included only when named in
                    // MasterColumnWithBlankValue.
                    if (dtPCustomer.Rows[0][j].ToString() != "")
                    {
                        strTableColName = strTableColName + dtPCustomer.Columns[j].ColumnName + ",";
                        strPCustomerValue = strPCustomerValue + "'" + dtPCustomer.Rows[0][j].ToString().Replace("'", "''") + "',";
                    }
                    else
                    {
                        //To get Mandatory Column
                        strsql = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                        string strMandatoryList = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
                        strMandatoryList = strMandatoryList.ToUpper();
                        if (!strMandatoryList.StartsWith(","))
                        {
                            strMandatoryList = "," + strMandatoryList;
                        }
                        if (!strMandatoryList.EndsWith(","))
                        {
                            strMandatoryList = strMandatoryList + ",";
                        }

                        if (strMandatoryList.Contains("," + dtPCustomer.Columns[j].ColumnName.ToUpper() + ","))
                        {
                            strTableColName = strTableColName + dtPCustomer.Columns[j].ColumnName + ",";
                            strPCustomerValue = strPCustomerValue + "'" + dtPCustomer.Rows[0][j].ToString().Replace("'", "''") + "',";
                        }
                    }
                }
            }
            if (strTableColName.Length > 0)
                strTableColName = strTableColName.Substring(0, strTableColName.Length - 1);
            if (strPCustomerValue.Length > 0)
                strPCustomerValue = strPCustomerValue.Substring(0, strPCustomerValue.Length - 1);
            // This single PCustomer insert carries values from every table. It has to run after
            // the per-table inserts, which also queued key and audit columns into strTableColName.
            if (strTableColName != "")
                strsql = "Insert into PCustomer (" + strTableColName + ") Values(" + strPCustomerValue + ") ";
            if (strsql != "")
            {
                cmdInsert.CommandText = strsql;
                cmdInsert.CommandTimeout = 0;
                cmdInsert.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            // Both the exception and the last SQL text are logged. The error is then rethrown
            // wrapped, so the caller decides what happens to the transaction.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateCustomerMaster function", strsql);
            Result = false;
            throw new Exception("Error while creating Unknown Party for Distributor.", ex);
        }
        // This is reached only on success, so the method returns true here.
        return Result;
    }
    #endregion
}
