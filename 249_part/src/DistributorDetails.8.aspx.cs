/*
 * Builds a placeholder DBSR user with its sales-representative and customer-mapping rows, inserts
 * them inside a caller's ODBC transaction, writes audit entries, and opens an alert popup for the
 * page's distributor. CreateDBSR fills a change table (TableName, ColumnName, GroupId,
 * ControlName, OldValue, NewValue) from fixed defaults, Session values and the distributor's own
 * change table. UpdateDBSRUserMaster turns that table into INSERT statements and one auditlog row
 * per insert. LogEntry and SelsalixAuditLogEntry flatten the same row shape into before/after text
 * that WriteToSelsalixAuditLog stores in a year-month table. The Session keys LoginId, UserId,
 * DistributorId, CustomerId and DBSRId are shared state, and the query-string Id being empty or
 * not chooses the insert or edit path.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.IO;
using System.Net;

public partial class DistributorDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Declaration
    /// <summary>
    /// Shared data helper; every shown call passes it the ConnectionString app setting, so its
    /// queries run on their own connection and not inside any caller transaction.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Used only to write exception text and failing SQL to the application log from the catch
    /// blocks.
    /// </summary>
    Export exp = new Export();
    OdbcCommand command = new OdbcCommand();
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    /// <summary>
    /// Static, so one value is shared by every request and session in the application domain rather
    /// than held per page instance.
    /// </summary>
    private static string uid = "";
    DataTable dtMasterInfo = new DataTable();//To store the changes made on Details page controls, used for Log entry.
    #endregion

    #region CreateDBSR
    /// <summary>
    /// Function to Create unknown DBSR details
    /// </summary>
    /// <returns></returns>
    private DataTable CreateDBSR(DataTable dtDistributorData)
    {
        // Returned to the caller as a change table in the same six-column shape that
        // UpdateDBSRUserMaster, LogEntry and SelsalixAuditLogEntry read.
        DataTable dtUserMajorInfoDB = new DataTable();
        string strValue = string.Empty;
        string strSQLQuery = string.Empty;

        int MaxGenId = 0;
        int idcount = 0;
        int MaxGenId1 = 0;
        int idcount1 = 0;

        try
        {
            // All six columns are untyped and therefore strings. OldValue stays empty on every
            // row, so any non-blank NewValue counts as a change when the table is inserted or
            // logged.
            dtUserMajorInfoDB.Columns.Add("TableName");
            dtUserMajorInfoDB.Columns.Add("ColumnName");
            dtUserMajorInfoDB.Columns.Add("GroupId");
            dtUserMajorInfoDB.Columns.Add("ControlName");
            dtUserMajorInfoDB.Columns.Add("OldValue");
            dtUserMajorInfoDB.Columns.Add("NewValue");

            //USERMASTER

           
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Name", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Address", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Pin", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Telephone", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Fax", "", "", "", "" });
          

            
            
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Login", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Password", "", "", "", "" });
            // Type is preset to 9 here, set to 9 again by the loop below, and forced to 9 once
            // more by UpdateDBSRUserMaster.
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "Type", "", "", "", "9" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "EmailId", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "BranchId", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "LoginStatus", "", "", "", "0" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "AreaId", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "ERPCode", "", "", "", "" });
            
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "LoginDateTime", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "IsActive", "", "", "", "1" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "LASTEDITDATE", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "CreatedBy", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "CreatedDate", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "EditedBy", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "DeletedBy", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "DeletedDate", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "DeleteFlag", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "USERMASTER", "GSTNumber", "", "", "", "" });
		    //DistributorSalesRepresentativeMaster

            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "ID", "", "", "", "" });
            // The DistributorSalesRepresentativeMaster rows must stay ahead of the mapping rows,
            // because the loop stores the new master ID in Session while handling them.
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "DistributorID", "", "", "", "" });
			dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "UserID", "", "", "", "" });
			

           
            
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "IsActive", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "CreatedByID", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "CreatedDateTime", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "EditedByID", "", "", "", "" });
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeMaster", "EditedDateTime", "", "", "", "" });
           
             //DistributorSalesRepresentativeCustomerMapping

            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeCustomerMapping", "ID", "", "", "", "" });
            // This row is filled from Session["DBSRId"], which the loop sets while it handles the
            // master table's ID row earlier in the same pass.
            dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeCustomerMapping", "DistributorSalesRepresentativeMasterID", "", "", "", "" });
			dtUserMajorInfoDB.Rows.Add(new Object[] { "DistributorSalesRepresentativeCustomerMapping", "CustomerID", "", "", "", "" });



            // Each row takes its NewValue from the first branch whose test matches, so branch
            // order matters. Most tests compare only the upper-cased ColumnName, which means
            // IsActive in both USERMASTER and the master table receives "1"; only the two ID rows
            // also check TableName.
            for (int i = 0; i < dtUserMajorInfoDB.Rows.Count; i++)
            {
                strValue = string.Empty;

                if (dtUserMajorInfoDB.Rows[i]["GroupId"].ToString().ToUpper() != "")
                {
                    // The GroupId value is placed directly into the literal, and only the first
                    // column of the first row returned is used.
                    strSQLQuery = "select Id from subgroupmaster where groupid='" + dtUserMajorInfoDB.Rows[i]["GroupId"].ToString() + "' and isdefault ='1'";
                    strValue = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQLQuery);
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "NAME")
                {
                   
                    // The caller's table must contain a row whose ColumnName is Alias. If it does
                    // not, dRAlias[0] throws, and the catch wraps and rethrows the error. For
                    // example, Alias "D001" yields the name "NEWDBSR_D001".
                    DataRow[] dRAlias = dtDistributorData.Select("ColumnName = 'Alias'");
                    strValue = dRAlias[0]["NewValue"].ToString();

                    strValue = "NEWDBSR_" + strValue;
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "ADDRESS")
                {
                    // The address is copied from the caller's Address row. The caller's table must
                    // hold such a row, or indexing [0] throws.
                    DataRow[] dRAlias = dtDistributorData.Select("ColumnName = 'Address'");
                    strValue = dRAlias[0]["NewValue"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "PIN")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "TELEPHONE")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "FAX")
                {
                    strValue = "";
                }
                
               
                
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "LOGIN")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "PASSWORD")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "TYPE")
                {
                    // USERMASTER Type is written as the string "9"; UpdateDBSRUserMaster also
                    // presets this column to the same value.
                    strValue = "9";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "EMAILID")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "BRANCHID")
                {
                    // The branch comes from the caller's row whose GroupId is BRANCH, not from a
                    // ColumnName match. The same one-row precondition applies as for Alias.
                    DataRow[] dRAlias = dtDistributorData.Select("GroupId = 'BRANCH'");
                    strValue = dRAlias[0]["NewValue"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "LOGINSTATUS")
                {
                    strValue = "0";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "AREAID")
                {
                    // The area comes from the caller's row whose GroupId is AREA. If no such row
                    // exists, indexing [0] throws and the whole build fails.
                    DataRow[] dRAlias = dtDistributorData.Select("GroupId = 'AREA'");
                    strValue = dRAlias[0]["NewValue"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "ERPCODE")
                {
                    // ERPCode gets the same "NEWDBSR_" plus Alias value as Name, so the two
                    // columns stay identical for a generated DBSR.
                    DataRow[] dRAlias = dtDistributorData.Select("ColumnName = 'Alias'");
                    strValue = dRAlias[0]["NewValue"].ToString();

                    strValue = "NEWDBSR_" + strValue;

                 
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "LOGINDATETIME")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "ISACTIVE")
                {
                    strValue = "1";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "LASTEDITDATE")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "CREATEDBY")
                {
                    // Session["LoginId"] must be set. If it is missing, ToString on null throws,
                    // and the catch rethrows the error wrapped in its own message.
                    strValue = Session["LoginId"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "CREATEDDATE")
                {
                    // This is the web server's local time in month-first format, for example 03/07
                    // for 7 March. Any later parse of this text depends on the reader's culture.
                    strValue = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "EDITEDBY")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "DELETEDBY")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "DELETEDDATE")
                {
                    strValue = "";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "DELETEFLAG")
                {
                    // DeleteFlag becomes "0" even though its preset NewValue is empty, so the
                    // column still counts as a change and is inserted.
                    strValue = "0";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "GSTNUMBER")
                {
                    strValue = "";
                }
                else if ((dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "ID") && (dtUserMajorInfoDB.Rows[i]["TableName"].ToString().ToUpper() == "DISTRIBUTORSALESREPRESENTATIVEMASTER"))
                {
                    // The new ID is whatever GetIntID returns for max(Id), called with false. That
                    // number is padded to 15 characters, so 42 becomes "000000000000042". The
                    // query runs on its own connection and not inside the caller's transaction.
                    strSQLQuery = "select max(Id) from  DistributorSalesRepresentativeMaster";
                    MaxGenId = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQLQuery, false);
                    idcount = MaxGenId;
                    strValue = idcount.ToString().Trim().PadLeft(15, '0');

                    // Stored in Session so that the mapping row later in this loop, and any code
                    // after this call, can reuse the same master ID.
                    Session["DBSRId"] = strValue;
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "DISTRIBUTORID")
                {
                    // Session["DistributorId"] and Session["UserId"] must already be set by the
                    // page. A missing key throws on ToString and aborts the build.
                    strValue = Session["DistributorId"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "USERID")
                {
                    strValue = Session["UserId"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "CREATEDBYID")
                {
                    strValue = Session["LoginId"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "CREATEDDATETIME")
                {
                    strValue = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "EDITEDBYID")
                {
                    // EditedByID is set to "0" while EditedDateTime gets the current time, so a
                    // freshly created master row still carries edit values.
                    strValue = "0";
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "EDITEDDATETIME")
                {
                    strValue = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                }
                else if ((dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "ID") && (dtUserMajorInfoDB.Rows[i]["TableName"].ToString().ToUpper() == "DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING"))
                {
                    // This uses the same max(Id)-based ID pattern as the master table, with
                    // separate counters, but the value is not kept in Session.
                    strSQLQuery = "select max(Id) from  DistributorSalesRepresentativeCustomerMapping";
                    MaxGenId1 = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSQLQuery, false);
                    idcount1 = MaxGenId1;
                    strValue = idcount1.ToString().Trim().PadLeft(15, '0');
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "DISTRIBUTORSALESREPRESENTATIVEMASTERID")
                {
                    // This reads the ID stored a few rows earlier in the same loop. If the master
                    // rows were moved after the mapping rows, this would pick up a stale value or
                    // throw on a missing key.
                    strValue = Session["DBSRId"].ToString();
                }
                else if (dtUserMajorInfoDB.Rows[i]["ColumnName"].ToString().ToUpper() == "CUSTOMERID")
                {
                    // Session["CustomerId"] must be set. Without it the whole build throws and no
                    // table is returned.
                    strValue = Session["CustomerId"].ToString();
                }

                else
                {
                    // A row whose ColumnName matches no branch keeps the NewValue it was created
                    // with.
                    strValue = dtUserMajorInfoDB.Rows[i]["NewValue"].ToString();
                }

                dtUserMajorInfoDB.Rows[i]["NewValue"] = strValue;

            }
        }
        catch (Exception ex)
        {
            // The error is logged and then rethrown wrapped, so the caller sees the failure and
            // never receives a partly filled table.
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDBSR() ", ex.ToString());
            throw new Exception("Error while creating Unknown DBSR for Distributor.", ex);
        }

        return dtUserMajorInfoDB;
    }


    #endregion

    #region UpdateDBSR
    /// <summary>
    /// Function to Insert Unknown DBSR info
    /// </summary>
    /// <param name="dtDBSRMasterInfo"></param>
    /// <param name="strUserId"></param>
    /// <param name="dmlTran"></param>
    /// <returns></returns>
    private bool UpdateDBSRUserMaster(DataTable dtDBSRMasterInfo, string strUserId,OdbcTransaction dmlTran)
    {
        // Returns true whenever the method returns; every failure leaves it as an exception, so
        // callers must catch rather than test the result.
        bool blnResult = true;
        string strTableName = string.Empty;
        string strSQLQuery = string.Empty;
        DataTable dtInsertSQL = new DataTable();
        string strColumn = string.Empty;
        string strCustId = string.Empty;

        string strInsertColumn = string.Empty;
        string strInsertValue = string.Empty;
        string strAuditLogValue = string.Empty;
        DataSet dsInsertSQL = new DataSet();

        OdbcCommand cmdinsert = new OdbcCommand();
        try
        {


            // Gets the distinct table names in order of first appearance. Each table becomes its
            // own insert table, shaped from that table's INFORMATION_SCHEMA columns.
            DataTable dtTableNames = dtDBSRMasterInfo.DefaultView.ToTable(true, new string[] { "TableName" });
            for (int i = 0; i < dtTableNames.Rows.Count; i++)
            {
                strTableName = dtTableNames.Rows[i][0].ToString().ToUpper();
                // DataTable.Select compares strings case-insensitively by default, so the
                // upper-cased name still matches rows written in mixed case.
                DataRow[] drUserData = dtDBSRMasterInfo.Select("TableName = '" + strTableName + "'");
                strSQLQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                DataSet dsColumn = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSQLQuery);
                // Only the real database columns exist in this table. Writing a ColumnName that
                // the table lacks throws, which the catch turns into a wrapped exception.
                dtInsertSQL = new DataTable();
                dtInsertSQL.TableName = strTableName;

                for (int k = 0; k < dsColumn.Tables[0].Rows.Count; k++)
                {
                    dtInsertSQL.Columns.Add(dsColumn.Tables[0].Rows[k]["COLUMN_NAME"].ToString());
                }

                if (drUserData.Length >= 1)
                {
                    // A table whose name contains DETAILS gets one insert row per changed value,
                    // each carrying GroupId and CustomerId. That table must therefore have columns
                    // with those two names.
                    if (strTableName.ToUpper().Contains("DETAILS"))
                    {
                        foreach (DataRow drData in drUserData)
                        {
                            strColumn = drData["ColumnName"].ToString();
                            if (drData["OldValue"].ToString().Trim() != drData["NewValue"].ToString().Trim())
                            {
                                DataRow drUser1 = dtInsertSQL.NewRow();
                                drUser1[strColumn] = drData["NewValue"].ToString();
                                drUser1["GroupId"] = drData["GroupId"].ToString();
                                drUser1["CustomerId"] = strUserId;
                                dtInsertSQL.Rows.Add(drUser1);
                            }
                        }
                    }

                    else
                    {
                        // Every other table gets a single insert row that combines all of its
                        // changed columns.
                        DataRow drUser = dtInsertSQL.NewRow();
                        if (strTableName.ToUpper() == "USERMASTER")
                        {
                            drUser["Type"] = '9';
                        }

                        foreach (DataRow drData in drUserData)
                        {
                            strColumn = drData["ColumnName"].ToString();

                            // USERMASTER's ID is always taken from strUserId, and Name is copied
                            // even when it is unchanged.
                            if (strTableName.ToUpper() == "USERMASTER" && strColumn.ToUpper() == "ID")
                            {
                                drUser[strColumn] = strUserId;
                            }
                            else if (strTableName.ToUpper() == "USERMASTER" && strColumn.ToUpper() == "NAME")
                            {
                                strCustId = drData["NewValue"].ToString();

                                drUser[strColumn] = strCustId;
                            }

                            else if (drData["OldValue"].ToString().Trim() != drData["NewValue"].ToString().Trim())
                            {
                                drUser[strColumn] = drData["NewValue"].ToString();
                            }
                        }
                       
                        dtInsertSQL.Rows.Add(drUser);
                    }


                }


                dsInsertSQL.Tables.Add(dtInsertSQL);
            }

            // The command runs on the caller's transaction and connection. Commit or rollback, and
            // closing the connection, are left to the caller.
            cmdinsert.Connection = dmlTran.Connection;
            cmdinsert.Transaction = dmlTran;
            #region Insert
            for (int i = 0; i < dsInsertSQL.Tables.Count; i++)
            {
                for (int j = 0; j < dsInsertSQL.Tables[i].Rows.Count; j++)
                {
                    strInsertColumn = string.Empty;
                    strInsertValue = string.Empty;
                    strAuditLogValue = "";
                    strSQLQuery = string.Empty;
                    // ODBC binds "?" placeholders by position, not by the "@p" names. Each
                    // parameter is therefore added in the same step that appends its "?", which
                    // keeps values aligned with columns.
                    cmdinsert.Parameters.Clear();
                    for (int k = 0; k < dsInsertSQL.Tables[i].Columns.Count; k++)
                    {

                        // A USERMASTER ID column, or any column named USERID, is always bound to
                        // strUserId. Whatever value the row held for it is ignored.
                        if ((dsInsertSQL.Tables[i].TableName.ToUpper() == "USERMASTER" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "ID") || (dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "USERID"))
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            cmdinsert.Parameters.AddWithValue("@p" + k, strUserId);
                        }
                        else if (dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "LASTEDITDATE")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate()" + ",";
                        }

                        else if (Request.QueryString["Id"] != "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "EDITEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            // The stored value is the session ID and the session's UserId joined
                            // by "|", for example "abc123|17". It does not come from the LoginId
                            // that CreateDBSR placed in the row.
                            cmdinsert.Parameters.AddWithValue("@p" + k, Session.SessionID + "|" + Session["UserId"]);
                        }

                        else if (Request.QueryString["Id"] == "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            cmdinsert.Parameters.AddWithValue("@p" + k, Session.SessionID + "|" + Session["UserId"]);
                        }

                        else if (Request.QueryString["Id"] == "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "CREATEDDATE")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate()" + ",";
                        }

                        else if (Request.QueryString["Id"] != "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDBY")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            cmdinsert.Parameters.AddWithValue("@p" + k, Session.SessionID + "|" + Session["UserId"]);
                        }
                        else if (Request.QueryString["Id"] != "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEDDATE")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "getdate()" + ",";
                        }
                        else if (Request.QueryString["Id"] != "" && dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() == "DELETEFLAG")
                        {
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "'" + 1 + "',";
                        }

                        else if (dsInsertSQL.Tables[i].Rows[j][k].ToString() != "")
                        {
                            strColumn = dsInsertSQL.Tables[i].Rows[j][k].ToString();
                            strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                            strInsertValue = strInsertValue + "?,";
                            cmdinsert.Parameters.AddWithValue("@p" + k, strColumn);
                            strAuditLogValue = strAuditLogValue + dsInsertSQL.Tables[i].Columns[k].ColumnName + " : " + strColumn + ",";
                        }
                        else
                        {
                            // The settings row holds a comma list of columns that must be inserted
                            // even when blank. It is read once per empty cell, outside the
                            // transaction.
                            strSQLQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                            string temp = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQLQuery).ToUpper();
                            // Wrapping the list in commas allows exact-name matching. For example,
                            // "Pin,Fax" becomes ",PIN,FAX,", which contains ",FAX," but would not
                            // match a column named FAXNO.
                            if (!temp.StartsWith(",")) //start with comma
                            {
                                temp = "," + temp;
                            }
                            if (!temp.EndsWith(",")) //end with comma
                            {
                                temp = temp + ",";
                            }
                            if (temp.Contains("," + dsInsertSQL.Tables[i].Columns[k].ColumnName.ToUpper() + ",")) //exact match with comma
                            {
                                strColumn = dsInsertSQL.Tables[i].Rows[j][k].ToString();
                                strInsertColumn = strInsertColumn + dsInsertSQL.Tables[i].Columns[k].ColumnName + ",";
                                strInsertValue = strInsertValue + "?,";
                                cmdinsert.Parameters.AddWithValue("@p" + k, strColumn);
                                strAuditLogValue = strAuditLogValue + dsInsertSQL.Tables[i].Columns[k].ColumnName + " : " + strColumn + ",";
                            }
                        }
 
                    }
                    // Drops the trailing comma from each list. For example, "Name,Pin," becomes
                    // "Name,Pin".
                    if (strInsertColumn.Length > 0)
                    {
                        strInsertColumn = strInsertColumn.Substring(0, strInsertColumn.Length - 1);
                    }
                    if (strInsertValue.Length > 0)
                    {
                        strInsertValue = strInsertValue.Substring(0, strInsertValue.Length - 1);
                    }
                    if (strAuditLogValue.Length > 0)
                    {
                        strAuditLogValue = strAuditLogValue.Substring(0, strAuditLogValue.Length - 1);
                    }


                    strSQLQuery = string.Empty;
                    // A row that yields no columns produces no statement and no audit entry.
                    if (strInsertColumn != "")
                    {
                        strSQLQuery = "Insert into " + dsInsertSQL.Tables[i].TableName + " (" + strInsertColumn + ") Values(" + strInsertValue + ") ";
                    }

      
                       


                    if (strSQLQuery != "")
                    {
                        cmdinsert.CommandText = strSQLQuery;
                        // A timeout of 0 lets the insert wait with no time limit.
                        cmdinsert.CommandTimeout = 0;

                        cmdinsert.ExecuteNonQuery();
                        if (strAuditLogValue != "")
                        {
                            // The audit text covers only the generically bound columns. IDs, user
                            // stamps and getdate() columns are not listed.
                            strAuditLogValue = "Insert " + dsInsertSQL.Tables[i].TableName + " through DistributorDetails page with values," + strAuditLogValue;

                            // The auditlog row uses the same command and transaction, so it
                            // commits or rolls back together with the insert it describes. Style
                            // 120 stores the time as "yyyy-mm-dd hh:mi:ss".
                            strSQLQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                            cmdinsert.CommandText = strSQLQuery;
                            cmdinsert.Parameters.Clear();
                            cmdinsert.Parameters.AddWithValue("@session", Session.SessionID);
                            cmdinsert.Parameters.AddWithValue("@user", Convert.ToString(Session["UserId"]));
                            cmdinsert.Parameters.AddWithValue("@log", strAuditLogValue);
                            cmdinsert.ExecuteNonQuery();
                        }
                        strSQLQuery = string.Empty;
                    }
                }
            }

            #endregion

        }
        catch (Exception ex)
        {
            // The last SQL text is logged alongside the error. This may be the insert, the
            // settings lookup or the auditlog statement, depending on where the failure occurred.
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", ex.ToString());
            exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", strSQLQuery);
            blnResult = false;
            throw new Exception("Error while creating DBSR for Distributor.", ex);
        }

        return blnResult;
    }

    #endregion


    #region Log Entry
    /// <summary>
    ///  Audit Log Entry
    /// </summary>
    /// <param name="MasterData"></param>
    /// <param name="MasterId"></param>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        // Builds one flat audit string from the change rows and writes it through
        // WriteToSelsalixAuditLog. Failures are only logged, so an audit problem never stops the
        // caller.
        string strOldValues = string.Empty;
        string strNewValues = string.Empty;
        try
        {
            strOldValues = "";
            strNewValues = "";
            // A missing Id gives null, which is not equal to "", so the update/delete path also
            // handles pages opened without an Id.
            if (Request.QueryString["Id"] != "")
            {
                // An empty operation type means update, with old and new values both recorded. Any
                // other value is logged with the _D_ marker and old values only, and that caller
                // value is passed through as the operation type.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {

                        // Only rows whose trimmed values differ are recorded, labelled by GroupId
                        // when present and by ColumnName otherwise. For example, GroupId AREA
                        // going from 12 to 15 adds "AREA:12;" to the old text and "AREA:15;" to
                        // the new.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValues = strOldValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }

                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValues))
                    {
                        strOldValues = "DistributorDetails_U_[" + strOldValues;
                    }
                    if (!string.IsNullOrEmpty(strNewValues))
                    {
                        strNewValues = "DistributorDetails_U_[" + strNewValues;
                    }
                }
                else
                {
                    strNewValues = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";

                            }

                            else
                            {

                                strOldValues = strOldValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";

                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strOldValues))
                    {
                        strOldValues = "DistributorDetails_D_[" + strOldValues;
                    }
                }


            }
            else
            {
                // The empty-Id path always logs as Insert, records new values only, and leaves the
                // old text empty.
                strOperationType = "Insert";
                strOldValues = "";
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (MasterData.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValues = strNewValues + MasterData.Rows[i]["GroupId"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }

                        else
                        {
                            strNewValues = strNewValues + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }

                    }

                }

                if (!string.IsNullOrEmpty(strNewValues))
                {
                    strNewValues = "DistributorDetails_I_[" + strNewValues;
                }

            }


            // Replaces the final semicolon with "]". For example,
            // "DistributorDetails_U_[AREA:12;Name:A;" becomes
            // "DistributorDetails_U_[AREA:12;Name:A]".
            if (strOldValues.Length > 0)
            {
                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                strOldValues = strOldValues + "]";
            }

            if (strNewValues.Length > 0)
            {
                strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                strNewValues = strNewValues + "]";
            }


            // When no row changed, both strings stay empty and nothing is written.
            if (!string.IsNullOrEmpty(strNewValues) || !string.IsNullOrEmpty(strOldValues))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValues, strNewValues, strOperationType);
            }

        }

        catch (Exception ex)
        {
            // Errors are only logged, so the save that called this method still succeeds.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    ///  Audit Log Entry in SelsalixAuditLog_yyyyMM Table
    /// </summary>
    /// <param name="MasterData"></param>
    /// <param name="MasterId"></param>
    private void SelsalixAuditLogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValues = string.Empty;
        string strNewValues = string.Empty;
        try
        {
            // Sorting brings each table's rows together so that segments can be cut at table
            // changes. Setting Sort on DefaultView also leaves MasterData's own default view
            // sorted after the call.
            DataView dv = MasterData.DefaultView;
            dv.Sort = "TableName asc";
            DataTable sortedDT = dv.ToTable();
            string strCurrentTableName = "";
            string strOldTableName = "";
            string strBeforeChanges = "";
            string strAfterChanges = "";
            strOldValues = "";
            strNewValues = "";
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {

                        strCurrentTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();

                        // The table boundary is detected case-insensitively. Each finished table
                        // with changes adds "TABLE_U_[...]" followed by the "<>" separator, and a
                        // table without changes adds nothing.
                        if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strCurrentTableName.Trim().ToUpper())
                        {
                            if (strOldValues.Length > 0)
                            {
                                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                                strBeforeChanges = strBeforeChanges + strOldTableName + "_U_[" + strOldValues + "]" + "<>";
                                strOldValues = "";
                            }
                            if (strNewValues.Length > 0)
                            {
                                strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                                strAfterChanges = strAfterChanges + strOldTableName + "_U_[" + strNewValues + "]" + "<>";
                                strNewValues = "";
                            }
                        }

                        // The same change test and GroupId-or-ColumnName labelling as in LogEntry
                        // is used, but the values are collected per table.
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValues = strOldValues + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }

                        }
                        strOldTableName = strCurrentTableName;
                    }
                    // Closes the last table's segment. If that table had no changes, the trailing
                    // "<>" left by an earlier table is removed instead. For example, "A_U_[x:1]<>"
                    // becomes "A_U_[x:1]".
                    if (strOldValues.Length > 0)
                    {
                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                        strBeforeChanges = strBeforeChanges + strOldTableName + "_U_[" + strOldValues + "]";
                    }
                    else if (strBeforeChanges.Length >= 2)
                    {
                        strBeforeChanges = strBeforeChanges.Substring(0, strBeforeChanges.Length - 2);
                    }
                    if (strNewValues.Length > 0)
                    {
                        strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                        strAfterChanges = strAfterChanges + strOldTableName + "_U_[" + strNewValues + "]";
                    }
                    else if (strAfterChanges.Length >= 2)
                    {
                        strAfterChanges = strAfterChanges.Substring(0, strAfterChanges.Length - 2);
                    }

                }

                else
                {
                    strNewValues = "";
                    for (int i = 0; i < sortedDT.Rows.Count; i++)
                    {
                        strCurrentTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();

                        if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strCurrentTableName.Trim().ToUpper())
                        {
                            if (strOldValues.Length > 0)
                            {
                                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                            }
                            strBeforeChanges = strBeforeChanges + strOldTableName + "_I_[" + strOldValues + "]" + "<>";
                            strOldValues = "";
                        }
                        if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";

                            }

                            else
                            {

                                strOldValues = strOldValues + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["OldValue"].ToString().Trim() + ";";

                            }
                        }
                        strOldTableName = strCurrentTableName;
                    }
                    if (strOldValues.Length > 0)
                    {
                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                    }
                    // The final segment is always appended, so even an empty MasterData yields
                    // "_I_[]" and an entry is written.
                    strBeforeChanges = strBeforeChanges + strOldTableName + "_I_[" + strOldValues + "]";
                }


            }
            else
            {
                // The insert path records new values per table. As in the branch above, every
                // table gets a segment, so an entry is always written.
                strOperationType = "Insert";
                strOldValues = "";
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    strCurrentTableName = sortedDT.Rows[i]["TableName"].ToString().Trim();

                    if (!string.IsNullOrEmpty(strOldTableName) && strOldTableName.Trim().ToUpper() != strCurrentTableName.Trim().ToUpper())
                    {
                        if (strNewValues.Length > 0)
                        {
                            strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                        }
                        strAfterChanges = strAfterChanges + strOldTableName + "_I_[" + strNewValues + "]" + "<>";
                        strNewValues = "";
                    }
                    if (sortedDT.Rows[i]["OldValue"].ToString().Trim() != sortedDT.Rows[i]["NewValue"].ToString().Trim())
                    {
                        if (sortedDT.Rows[i]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValues = strNewValues + sortedDT.Rows[i]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValues = strNewValues + sortedDT.Rows[i]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }

                    }
                    strOldTableName = strCurrentTableName;
                }

                if (strNewValues.Length > 0)
                {
                    strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                }

                strAfterChanges = strAfterChanges + strOldTableName + "_I_[" + strNewValues + "]";
            }
            if (!string.IsNullOrEmpty(strBeforeChanges) || !string.IsNullOrEmpty(strAfterChanges))
            {
                // The joined per-table text, for example
                // "DistributorSalesRepresentativeMaster_I_[IsActive:1]<>USERMASTER_I_[Name:NEWDBSR_D001]",
                // becomes the before or after value.
                WriteToSelsalixAuditLog("", MasterId, strBeforeChanges, strAfterChanges, strOperationType);
            }

        }

        catch (Exception ex)
        {
            // Errors are logged and swallowed, so a failed audit write never interrupts the
            // caller.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

  
    #endregion
   
    #region Log entry in SelsalixAuditLog table
    /// <summary>
    /// Writes an audit entry into the month-wise audit log table, creating the table when it does not exist.
    /// </summary>
    /// <param name="ChangeDescription"></param>
    /// <param name="MasterId"></param>
    /// <param name="OldValue"></param>
    /// <param name="NewValue"></param>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {

        string strSQLQuery = string.Empty;
        try
        {

            // Builds a year-month suffix from the database server's clock, padding single-digit
            // months. For example, month 3 gives "03" and month 11 gives "11", so the suffix is
            // always six characters.
            string strColumns = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // The count comes back as text, and only the exact string "0" triggers table creation.
            string strtablename = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strColumns + "'");

            if (strtablename == "0")
            {
                // The stored procedure is given the base name and is expected to create the table
                // for the current month before the insert below.
                strSQLQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQLQuery);
            }
            strSQLQuery = "insert into SelsalixAuditLog_" + strColumns + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
            // Arguments follow the column order: strLoginId as UserId, the request's file name
            // (for example DistributorDetails.aspx) as ControlName, then description, operation,
            // before and after values, the Session IPAddress and the session ID. The insert runs
            // on a new connection, outside any transaction.
            ExecuteNonQueryWithParameters(strSQLQuery, strLoginId, MasterId, Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            // Failures are only logged, so a missing table or failed insert loses the audit entry
            // without affecting the caller.
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }


    }
    #endregion 

    /// <summary>
    /// Doubles single quotes so that a value can be placed inside a SQL string literal.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        // A null value becomes "", and each quote is doubled. For example, O'Brien becomes
        // O''Brien.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs a query with positional parameters and returns the first value as text.
    /// </summary>
    private string ReturnScalerWithParameters(string strSQLQuery, params object[] values)
    {
        // Opens and disposes its own connection on every call, so it never joins a caller's
        // transaction.
        using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand(strSQLQuery, con))
        {
            foreach (object value in values)
            {
                // Parameters are named @p0, @p1 and so on in argument order, but ODBC binds them
                // to "?" by position. A null argument is sent as "" and never as NULL.
                cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, value ?? "");
            }
            con.Open();
            // A null result or DBNull both convert to "", so "no row" and "empty value" look the
            // same to callers.
            return Convert.ToString(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// Runs a statement with positional parameters.
    /// </summary>
    private void ExecuteNonQueryWithParameters(string strSQLQuery, params object[] values)
    {
        // Uses the same per-call connection and positional binding as ReturnScalerWithParameters.
        // The statement runs and commits independently of any caller's transaction.
        using (OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand(strSQLQuery, con))
        {
            foreach (object value in values)
            {
                cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, value ?? "");
            }
            con.Open();
            cmd.ExecuteNonQuery();
        }
    }


    protected void btnAlertDetails_Click(object sender, EventArgs e)
    {
        string strSQLQuery = string.Empty;
        string strDistId = string.Empty;
        try
        {
            // When Id is absent, QueryString returns null, which passes this test. ToString on
            // null then throws, the catch logs it, and no popup script is written.
            if (Request.QueryString["Id"] != "")
            {
                string rid = Request.QueryString["Id"].ToString();
                strSQLQuery = "select UserId from DISTRIBUTORMASTER where id=?";
                // Looks up the distributor's UserId with a bound parameter. An unknown Id gives
                // "", which leaves the popup's Id parameter blank.
                strDistId = ReturnScalerWithParameters(strSQLQuery, rid);
            }

            string url1 = "UserAlertDetails.aspx?Id=" + strDistId + "&Page=Distributor";
            string JS = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=600,height=150,left=200,top=100\");mywin.location.href=\"" + url1 + "\";mywin.focus();</script>";
            // Writing the script directly to the response places it ahead of the page markup. The
            // browser then opens a 600x150 window at the alert details URL.
            Response.Write(JS);

        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the page renders normally without the popup.
            exp.WriteToLog("DistributorDetails ASPX.CS, btnAlertDetails_Click()", ex.ToString());
        }
    }

}
