/*
 * Builds and saves the records for a new distributor sales representative: a user row, a
 * representative row and a representative-to-customer mapping row. CreateDBSR fills a fixed list
 * of TableName/ColumnName rows with new values taken from the distributor's own data rows, from
 * session values, from the current time and from database lookups. UpdateDBSRUserMaster reads a
 * table in that same layout, groups its rows by table, lines them up against each table's live
 * column list and runs one parameterised INSERT per built row inside the caller's ODBC
 * transaction. Each insert that carries values is also written to an audit log table. Session keys
 * LoginId, DistributorId, UserId and CustomerId must be set before CreateDBSR runs, and CreateDBSR
 * writes Session["DBSRId"] for later rows to read.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CybeviaCommonLayer.CommonLayer.CommonClass;
using CybeviaCommonLayer.CommonLayer.CommonClass.Settings;
using System.Data.Odbc;
using System.Data.OleDb;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Function to create DBSR 
        /// </summary>
        private DataTable CreateDBSR(DataTable dtDistributorData)
        {
            DataTable dtDBSRData = new DataTable();
            DataTable dtDBSRMasterStr = new DataTable();
            string strLookUpTableName = string.Empty;
            string strLookUpColumnName = string.Empty;
            // strQuery is not declared in this method, so it is state shared across the class;
            // clearing it here keeps an earlier query from being mistaken for this method's own
            // query.
            strQuery = string.Empty;
            string strTableName = string.Empty;
            int intID = 0;
            int intDBSRCustomerId = 0;
            try
            {
                // All six columns are typed as string, so every value below is held as text,
                // numbers and dates included.
                dtDBSRMasterStr.Columns.Add("TableName");
                dtDBSRMasterStr.Columns.Add("ColumnName");
                dtDBSRMasterStr.Columns.Add("GroupId");
                dtDBSRMasterStr.Columns.Add("ControlName");
                dtDBSRMasterStr.Columns.Add("OldValue");
                dtDBSRMasterStr.Columns.Add("NewValue");

                DataRowCollection drDBSRMasterStrRowCollection = dtDBSRMasterStr.Rows;
                // Each row names one target column. NewValue is what is meant to be inserted, and
                // OldValue stays empty, so later any non-empty NewValue counts as changed.
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Name", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Address", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Pin", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Telephone", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Fax", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Login", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Password", "", "", "", "" });
                // Type, LoginStatus and IsActive are seeded with a value here, and the loop below
                // assigns the same value to them again.
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "Type", "", "", "", "9" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "EmailId", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "BranchId", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "LoginStatus", "", "", "", "0" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "AreaId", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "ERPCode", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "LoginDateTime", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "IsActive", "", "", "", "1" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "LASTEDITDATE", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "CreatedBy", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "CreatedDate", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "EditedBy", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "DeletedBy", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "DeletedDate", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "DeleteFlag", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "USERMASTER", "GSTNumber", "", "", "", "" });
                // The order of these rows matters: the representative master ID row must come
                // before the mapping row, because its branch stores Session["DBSRId"] and the
                // mapping row reads it back.
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "ID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "DistributorID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "UserID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "IsActive", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "CreatedByID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "CreatedDateTime", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "EditedByID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeMaster", "EditedDateTime", "", "", "", "" });
                // The table name is checked together with the column name for the two ID rows,
                // because both the master table and the mapping table have a column called ID.
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "ID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "DistributorSalesRepresentativeMasterID", "", "", "", "" });
                drDBSRMasterStrRowCollection.Add(new object[] { "DistributorSalesRepresentativeCustomerMapping", "CustomerID", "", "", "", "" });

                //Processing of rows, it will result in dbsr's newvalue
                for (int i = 0; i < dtDBSRMasterStr.Rows.Count; i++)
                {
                    // The column and table names are uppercased so that the branches below can
                    // test them against uppercase literals whatever case the seed rows use.
                    strLookUpTableName = string.Empty;
                    strLookUpColumnName = dtDBSRMasterStr.Rows[i]["ColumnName"].ToString().ToUpper();
                    strTableName = dtDBSRMasterStr.Rows[i]["TableName"].ToString().ToUpper();
                    // A non-empty GroupId sends the row to a database lookup ahead of all the
                    // column-name branches, so for such a row its column name is not checked.
                    if (dtDBSRMasterStr.Rows[i]["GroupId"].ToString().ToUpper() != "")
                    {
                        // strCon is also class-level state. A fresh ODBC connection is opened for
                        // each row that needs a lookup and is closed once that row is done.
                        strCon = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
                        OdbcConnection myConnection = new OdbcConnection();
                        OdbcCommand myOdbcCommand = new OdbcCommand();
                        myConnection = new OdbcConnection(strCon);
                        myConnection.Open();
                        // This looks up the Id of the default subgroup for the row's GroupId. ODBC
                        // placeholders are positional, so the two parameters must be added in the
                        // same order as the question marks.
                        strQuery = "select Id from subgroupmaster where groupid= ? and isdefault = ?";
                        myOdbcCommand = new OdbcCommand(strQuery, myConnection);
                        myOdbcCommand.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dtDBSRMasterStr.Rows[i]["GroupId"].ToString();
                        myOdbcCommand.Parameters.Add(new OdbcParameter("isdefault", OdbcType.VarChar)).Value = "1";

                        //Resolved Import getting Time Out Error Time 04-Nov-2014
                        myOdbcCommand.CommandTimeout = 0;
                        
                        // A CommandTimeout of 0 on an OdbcCommand means it waits for as long as
                        // the query takes.
                        var result = myOdbcCommand.ExecuteScalar();
                        
                        // If no default subgroup exists, ExecuteScalar returns null or DBNull, and
                        // NewValue keeps its seeded value.
                        if (result != null && result != DBNull.Value)
                        {
                            dtDBSRMasterStr.Rows[i]["NewValue"] = result.ToString();
                        }
                        // The connection is closed only on the normal path. If an exception is
                        // thrown first, control goes straight to the catch block.
                        if (myConnection.State == ConnectionState.Open)
                        {
                            myConnection.Close();
                        }
                    }
                    else if (strLookUpColumnName == "NAME")
                    {
                        // This needs a distributor row whose ColumnName is Alias. If there is
                        // none, dr[0] throws, and the catch block wraps that error.
                        DataRow[] dr = dtDistributorData.Select("ColumnName = 'Alias'");
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dr[0]["NewValue"].ToString();
                        // The alias is prefixed, so an alias of D01 becomes the name NEWDBSR_D01.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "NEWDBSR_" + dtDBSRMasterStr.Rows[i]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "ADDRESS")
                    {
                        // The user's address is copied from the distributor's Address row, and
                        // that row must exist.
                        DataRow[] dr = dtDistributorData.Select("ColumnName = 'Address'");
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dr[0]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "PIN" || strLookUpColumnName == "TELEPHONE" || strLookUpColumnName == "FAX")
                    {
                        // Pin, Telephone, Fax, Login, Password, EmailId and the other columns set
                        // to "" end up blank. The insert step skips blank values unless the
                        // settings list allows them.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "LOGIN")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "PASSWORD")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "TYPE")
                    {
                        // The value 9 is the user Type for these records. The insert step also
                        // forces Type to 9 on USERMASTER.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "9";
                    }
                    else if (strLookUpColumnName == "EMAILID")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "BRANCHID")
                    {
                        // Branch and area are found by GroupId rather than by column name. The
                        // value taken is the NewValue of the first distributor row tagged BRANCH
                        // or AREA.
                        DataRow[] dr = dtDistributorData.Select("GroupId = 'BRANCH'");
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dr[0]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "LOGINSTATUS")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "0";
                    }
                    else if (strLookUpColumnName == "AREAID")
                    {
                        DataRow[] dr = dtDistributorData.Select("GroupId = 'AREA'");
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dr[0]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "ERPCODE")
                    {
                        // ERPCode is built the same way as Name, so both hold NEWDBSR_ followed by
                        // the alias.
                        DataRow[] dr = dtDistributorData.Select("ColumnName = 'Alias'");
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dr[0]["NewValue"].ToString();
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "NEWDBSR_" + dtDBSRMasterStr.Rows[i]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "LOGINDATETIME")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "ISACTIVE")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "1";
                    }
                    else if (strLookUpColumnName == "LASTEDITDATE")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "CREATEDBY")
                    {
                        // This needs Session["LoginId"] to be set. A missing key makes ToString
                        // throw, and the catch block wraps that error.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["LoginId"].ToString(); 
                    }
                    else if (strLookUpColumnName == "CREATEDDATE")
                    {
                        // In the custom format string, "/" is replaced by the current culture's
                        // date separator, so the text can differ between server cultures.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    }
                    else if (strLookUpColumnName == "EDITEDBY")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "DELETEDBY")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "DELETEDDATE")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "DELETEFLAG")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "0";
                    }
                    else if (strLookUpColumnName == "GSTNUMBER")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "";
                    }
                    else if (strLookUpColumnName == "ID" && strTableName == "DISTRIBUTORSALESREPRESENTATIVEMASTER")
                    {
                        // The number stored here is whatever dmGen.GetIntID returns for this
                        // max(Id) query.
                        strQuery = "select max(Id) from  DistributorSalesRepresentativeMaster";
                        intID = dmGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                        // The number is padded to 15 characters, so 42 becomes 000000000000042.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = intID.ToString().Trim().PadLeft(15, '0');
                        // This is stored in the session so that the mapping row processed later,
                        // DistributorSalesRepresentativeMasterID, gets the same padded ID.
                        Session["DBSRId"] = dtDBSRMasterStr.Rows[i]["NewValue"].ToString();
                    }
                    else if (strLookUpColumnName == "DISTRIBUTORID")
                    {
                        // DistributorID, UserID and CustomerID come straight from the session, so
                        // the page must set those keys before this method is called.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["DistributorId"].ToString(); 
                    }
                    else if (strLookUpColumnName == "USERID")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["UserId"].ToString();
                    }
                    else if (strLookUpColumnName == "CREATEDBYID")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["LoginId"].ToString();
                    }
                    else if (strLookUpColumnName == "CREATEDDATETIME")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    }
                    else if (strLookUpColumnName == "EDITEDBYID")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = "0";
                    }
                    else if (strLookUpColumnName == "EDITEDDATETIME")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                    }
                     else if (strLookUpColumnName == "ID" && strTableName == "DISTRIBUTORSALESREPRESENTATIVECUSTOMERMAPPING")
                    {
                        // The mapping table's ID is built the same way as the master ID (15
                        // characters, zero-padded), but it is not stored in the session.
                        strQuery = "select max(Id) from  DistributorSalesRepresentativeCustomerMapping";
                        intDBSRCustomerId = dmGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strQuery, false);
                        dtDBSRMasterStr.Rows[i]["NewValue"] = intDBSRCustomerId.ToString().Trim().PadLeft(15, '0');
                    }
                    else if (strLookUpColumnName == "DISTRIBUTORSALESREPRESENTATIVEMASTERID")
                    {
                        // This reads the value written by the master ID branch earlier in this
                        // same loop, so the mapping row must come after the master ID row.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["DBSRId"].ToString();
                    }
                    else if (strLookUpColumnName == "CUSTOMERID")
                    {
                        dtDBSRMasterStr.Rows[i]["NewValue"] = Session["CustomerId"].ToString();
                    }
                    else
                    {
                        // A row that matches no branch keeps the NewValue it was seeded with.
                        dtDBSRMasterStr.Rows[i]["NewValue"] = dtDBSRMasterStr.Rows[i]["NewValue"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and then thrown again wrapped in a new exception, so callers
                // never get a half-filled table back.
                exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :CreateDBSR() ", e.ToString());
                throw new Exception("Error while creating Unknown DBSR for Distributor.", e);
            }
            // The table returned has the TableName/ColumnName/GroupId/OldValue/NewValue layout
            // that UpdateDBSRUserMaster reads.
            return dtDBSRMasterStr;
        }
    
        /// <summary>
        /// Function to Update DBSR User Master Records.
        /// </summary>
        private bool UpdateDBSRUserMaster(DataTable dtDBSRMasterInfo, string strUserId, OdbcTransaction dmlTran)
        {
            // blnStatus is only set to false just before an exception is thrown, so a normal
            // return always gives true.
            bool blnStatus = true;
            string strGroupId = string.Empty;
            string strTableName = string.Empty;
            strQuery = string.Empty;
            DataSet dsDBSR = new DataSet();
            DataTable dtTemp = new DataTable();
            string strColName = string.Empty;
            string strActionTableDesc = string.Empty;
            string strInsertColList = string.Empty;
            string strInsertColumn = string.Empty;
            string strInsertValues = string.Empty;
            string strValuesQuery = string.Empty;
            string strExecQuery = string.Empty;
            string strQueryCount = string.Empty;
            DataSet dsTotalCustomer = new DataSet();
            string strNewValue = string.Empty;
            string strInsertColVal = string.Empty;
            string strConRowLevelAudit = string.Empty;
            string strMDMId = string.Empty;
            string strDBSRName = string.Empty;

            // myCmd gets the transaction's connection further down, so every data insert it runs
            // commits or rolls back with the caller's dmlTran.
            OdbcCommand myCmd = new OdbcCommand();
            myCmd.CommandTimeout = 0;
            try
            {
                // ToTable with distinct set to true gives one row per TableName, in the order the
                // names first appear. The tables are therefore inserted in that order, and each
                // table name shows up only once in dsDBSR.
                DataView viewDBSR = dtDBSRMasterInfo.DefaultView;
                string[] strColumnsDBSR = { "TableName" };
                DataTable dtTableNamesDBSR = viewDBSR.ToTable(true, strColumnsDBSR);

                /* Creation of modified value datatable starts here */

                for (int k = 0; k < dtTableNamesDBSR.Rows.Count; k++)
                {
                    strTableName = dtTableNamesDBSR.Rows[k][0].ToString().ToUpper();
                    // strTableName is uppercase, but DataTable.Select compares strings without
                    // regard to case by default, so mixed-case names in the input still match.
                    DataRow[] drFilted = dtDBSRMasterInfo.Select("TableName = '" + strTableName + "'");

                    // The live column list of the table is read from INFORMATION_SCHEMA. dtTemp
                    // therefore has every column of the database table, and any column not in the
                    // input stays DBNull.
                    strQuery = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                    DataSet dsCols = dmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                    // The table is named after the uppercased table name, and that name goes
                    // straight into the INSERT statement.
                    dtTemp = new DataTable();
                    dtTemp.TableName = strTableName;
                    for (int i = 0; i < dsCols.Tables[0].Rows.Count; i++)
                    {
                        dtTemp.Columns.Add(dsCols.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }

                    // When no input rows match, the table is still added to dsDBSR but has no
                    // rows, so nothing is inserted for it.
                    if (drFilted.Length >= 1)
                    {
                        // For a table whose name contains DETAILS, one row is built for each
                        // changed column, and the table must have GroupId and CustomerId columns
                        // or the assignments throw.
                        if (strTableName.ToUpper().Contains("DETAILS"))
                        {
                            /* Processing addon details table for all masters */
                            foreach (DataRow dr in drFilted)
                            {
                                strColName = dr["ColumnName"].ToString();
                                if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    // A value counts as changed when its trimmed OldValue and
                                    // NewValue differ. For input from CreateDBSR, OldValue is
                                    // always empty.
                                    DataRow drNew = dtTemp.NewRow();
                                    drNew[strColName] = dr["NewValue"].ToString();
                                    drNew["GroupId"] = dr["GroupId"].ToString();
                                    drNew["CustomerId"] = strUserId;
                                    dtTemp.Rows.Add(drNew);
                                    strActionTableDesc = dr["GroupId"].ToString();
                                }
                            }
                        }
                        else
                        {
                            /* Processing record table for all masters */
                            DataRow drNewRecord = dtTemp.NewRow();

                            // On USERMASTER the Type column is set before the input values are
                            // copied, so an input value for Type is written over it.
                            if (strTableName.ToUpper() == "USERMASTER")
                            {
                                drNewRecord["Type"] = '9';
                            }

                            foreach (DataRow dr in drFilted)
                            {
                                strColName = dr["ColumnName"].ToString();
                                // The user ID passed in takes the place of any input value for
                                // USERMASTER.ID.
                                if (strTableName.ToUpper() == "USERMASTER" && strColName.ToUpper() == "ID")
                                {
                                    drNewRecord[strColName] = strUserId;
                                }
                                else if (strTableName.ToUpper() == "USERMASTER" && strColName.ToUpper() == "NAME")
                                {
                                    // Name is always copied, even when it is unchanged.
                                    strDBSRName = dr["NewValue"].ToString();
                                    drNewRecord[strColName] = strDBSRName;
                                }
                                else if (dr["OldValue"].ToString().Trim() != dr["NewValue"].ToString().Trim())
                                {
                                    // Every other column is copied only when its value changed.
                                    // Unchanged columns stay DBNull, and the insert step treats
                                    // DBNull as blank.
                                    drNewRecord[strColName] = dr["NewValue"].ToString();
                                }
                                
                            }
                            // A record table gets exactly one row, so each such table produces a
                            // single INSERT.
                            dtTemp.Rows.Add(drNewRecord);
                        }
                    }

                    // Adding a table with a name already in the set would throw, which is why the
                    // distinct list above is needed.
                    dsDBSR.Tables.Add(dtTemp);
                }
                /* Creation of modified value datatable ends here */

                myCmd.Connection = dmlTran.Connection;
                // Every data INSERT runs on the caller's transaction. Committing or rolling it
                // back is left to the caller.
                myCmd.Transaction = dmlTran;
                myCmd.CommandTimeout = 0;

                for (int n = 0; n < dsDBSR.Tables.Count; n++)
                {
                    for (int x = 0; x < dsDBSR.Tables[n].Rows.Count; x++)
                    {
                        //CREATING INSERT QUERY
                        strInsertColumn = string.Empty;
                        strInsertValues = string.Empty;
                        strInsertColList = "";
                        strQuery = string.Empty;
                        // The parameters are cleared for each row. ODBC matches them to the
                        // question marks by position, so the names p0, p1 and so on only need to
                        // be unique and in column order.
                        myCmd.Parameters.Clear();
                        for (int i = 0; i < dsDBSR.Tables[n].Columns.Count; i++)
                        {
                            // By precedence, && binds tighter than ||, so this branch matches the
                            // ID column of USERMASTER, or a USERID column in any table, and both
                            // take strUserId.
                            if (dsDBSR.Tables[n].TableName.ToUpper() == "USERMASTER" && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "ID" || dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "USERID")
                            {
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues = strInsertValues + "?,";
                                myCmd.Parameters.AddWithValue("p" + i, strUserId ?? string.Empty);
                            }
                            else if (dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "LASTEDITDATE")
                            {
                                // LASTEDITDATE is always set by the database clock, whatever the
                                // built row holds.
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues += "getdate()" + ",";
                            }
                            else if (!string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "EDITEDBY")
                            {
                                // If the query string has an Id, the request is treated as an
                                // edit: EditedBy, DeletedBy, DeletedDate and DeleteFlag are
                                // forced, and the created columns fall through to the general
                                // rules.
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues = strInsertValues + "?,";
                                myCmd.Parameters.AddWithValue("p" + i, Session.SessionID + "|" + (string)Session["UserId"]);
                            }
                            else if (string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "CREATEDBY")
                            {
                                // If the query string has no Id, CreatedBy and CreatedDate are
                                // forced. CreatedBy becomes session ID|user ID, and CreatedDate
                                // comes from the database clock.
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues = strInsertValues + "?,";
                                myCmd.Parameters.AddWithValue("p" + i, Session.SessionID + "|" + (string)Session["UserId"]);
                            }
                            else if (string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "CREATEDDATE")
                            {
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues += "getdate()" + ",";
                            }
                            else if (!string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "DELETEDBY")
                            {
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues = strInsertValues + "?,";
                                myCmd.Parameters.AddWithValue("p" + i, Session.SessionID + "|" + (string)Session["UserId"]);
                            }
                            else if (!string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "DELETEDDATE")
                            {
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues += "getdate()" + ",";
                            }
                            else if (!string.IsNullOrEmpty(Request.QueryString["Id"]) && dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() == "DELETEFLAG")
                            {
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                // DeleteFlag is written as the literal '1' in the SQL text rather
                                // than as a parameter, so no parameter is added here.
                                strInsertValues = strInsertValues + "'1'" + ",";
                            }
                            
                            else if (dsDBSR.Tables[n].Rows[x][i].ToString() != "")
                            {
                                // A non-empty value is bound as a parameter and also added to the
                                // audit text as a column : value pair.
                                strNewValue = dsDBSR.Tables[n].Rows[x][i].ToString();
                                strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                strInsertValues = strInsertValues + "?,";
                                myCmd.Parameters.AddWithValue("p" + i, strNewValue);
                                strInsertColList = strInsertColList + dsDBSR.Tables[n].Columns[i].ColumnName + " : " + strNewValue + ",";
                            }
                            else
                            {
                                //checking from settings table
                                strQuery = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                // A blank value is inserted only if its column appears in the
                                // MasterColumnWithBlankValue setting. That setting is queried
                                // again for each blank column of each row.
                                var strSettings = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                                strSettings = strSettings.ToUpper();
                                // The list is wrapped in commas so that only whole names match.
                                // For example, NAME,PIN becomes ,NAME,PIN, and the search ,PIN,
                                // does not match a column called PINCODE.
                                if (!strSettings.StartsWith(","))
                                {
                                    strSettings = "," + strSettings;
                                }
                                if (!strSettings.EndsWith(","))
                                {
                                    strSettings = strSettings + ",";
                                }
                                // A blank column that is not in the list is left out of the INSERT
                                // entirely, so the database default or NULL applies to it.
                                if (strSettings.Contains("," + dsDBSR.Tables[n].Columns[i].ColumnName.ToUpper() + ","))
                                {
                                    strNewValue = dsDBSR.Tables[n].Rows[x][i].ToString();
                                    strInsertColumn = strInsertColumn + dsDBSR.Tables[n].Columns[i].ColumnName + ",";
                                    strInsertValues = strInsertValues + "?,";
                                    myCmd.Parameters.AddWithValue("p" + i, strNewValue);
                                    strInsertColList = strInsertColList + dsDBSR.Tables[n].Columns[i].ColumnName + " : " + strNewValue + ",";
                                }
                            }
                        }

                        // Each list is built with a comma after every item, so the last character
                        // is cut off. For example, Name,Pin, becomes Name,Pin.
                        if (strInsertColumn.Length > 0)
                        {
                            strInsertColumn = strInsertColumn.Substring(0, strInsertColumn.Length - 1);
                        }
                        if (strInsertValues.Length > 0)
                        {
                            strInsertValues = strInsertValues.Substring(0, strInsertValues.Length - 1);
                        }
                        if (strInsertColList.Length > 0)
                        {
                            strInsertColList = strInsertColList.Substring(0, strInsertColList.Length - 1);
                        }

                        strQuery = string.Empty;
                        if (strInsertColumn != "")
                        {
                            // Column names and the table name are pasted into the SQL text, while
                            // the values go only through the positional parameters.
                            strQuery = "Insert into " + dsDBSR.Tables[n].TableName + " (" + strInsertColumn + ") Values(" + strInsertValues + ") ";
                        }

                        if (strQuery != "")
                        {
                            myCmd.CommandText = strQuery;
                            myCmd.CommandTimeout = 0;
                            // A failed insert throws out of both loops. The transaction itself is
                            // not rolled back here.
                            myCmd.ExecuteNonQuery();
                            
                            //Audit log for the insert
                            if (strInsertColList != "")
                            {
                                // The audit entry is written only when at least one input value
                                // was bound; rows made only of forced columns are not logged.
                                strInsertColList = "Insert " + dsDBSR.Tables[n].TableName + " through DistributorDetails page with values," + strInsertColList;
                                strQuery = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,?)";                   

                                #region MyRegion
                                // The audit insert uses its own connection outside dmlTran, so its
                                // row stays even if the caller later rolls the data back.
                                OdbcConnection myConnection = new OdbcConnection();
                                OdbcCommand myOdbcCommand = new OdbcCommand();
                                myOdbcCommand.CommandTimeout = 0;
                                DateTime dtime = System.DateTime.Now;
                                string strTableActionTime = dtime.ToString("yyyy-MM-dd HH:mm:ss");
                                strCon = ConfigurationManager.AppSettings["connectionstring"];
                                myConnection = new OdbcConnection(strCon);
                                myConnection.Open();
                                myOdbcCommand = new OdbcCommand(strQuery, myConnection);
                                myOdbcCommand.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                                myOdbcCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                myOdbcCommand.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = strInsertColList;
                                // The time is sent as yyyy-MM-dd HH:mm:ss text in a SmallDateTime
                                // parameter, and that type only stores time to the minute.
                                myOdbcCommand.Parameters.Add(new OdbcParameter("TimeOfChanges", OdbcType.SmallDateTime)).Value = strTableActionTime;
                                myOdbcCommand.ExecuteNonQuery();

                                if (myConnection.State == ConnectionState.Open)
                                {
                                    myConnection.Close();
                                }
                                #endregion
                            }
                            // strQuery is cleared after each insert so that the catch block's log
                            // does not show a statement that has already run.
                            strQuery = string.Empty;
                        }
                    }
                }

                strQuery = string.Empty;
            }
            catch (Exception e)
            {
                // The query being built at the time of failure is logged along with the exception,
                // and then the exception is thrown again wrapped, so the method never returns
                // false.
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", e.ToString());
                exp.WriteToLog("DistributorDetails ASPX.CS, UpdateDBSR function", strQuery);
                blnStatus = false;
                throw new Exception("Error while creating DBSR for Distributor.", e);
            }
            // The method reaches this line only when every insert succeeded, and blnStatus is
            // still true.
            return blnStatus;
        }
        
    }
}
