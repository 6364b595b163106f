/*
 * Deletes a customer and its dependent rows, remembers the page's dropdown selections across
 * postbacks, and writes rows to a month-partitioned audit table. btnDelete_Click first asks a
 * database function on a separate SqlConnection whether the customer id from the query string may
 * be removed. Only if that answer is not 1 does it run a chain of deletes and updates in one ODBC
 * transaction, logging each step through areaObj.AddToAuditLog and committing at the end. The
 * dropdown handlers save each selected index into Session, and btnFormName_Click reads those same
 * keys back. Every handler returns at once when the shared isAccessDenied flag is set.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web.Security;
using System.Xml.Linq;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Resources;
using System.Linq;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Data.OleDb;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class CustomerDetails: System.Web.UI.Page 
    {

        /// <summary>
        /// Removes the customer named by query string "Id", together with the user named by "UId",
        /// after a reference check. If the check returns 1 it only sets lblErrorMsg and changes
        /// nothing. Otherwise all statements share myTransaction, so an OdbcException in any step
        /// rolls back every earlier delete and update. The page's close script is written only
        /// while lblErrorMsg is still empty.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // Access is checked before any connection is opened, so a denied user causes no
            // database work and no audit rows.
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection myConnection = null;
            OdbcCommand myCommand = null;
            OdbcTransaction myTransaction = null;
            try
            {
                // The ErrorLocation and ErrorPosition session entries act as breadcrumbs,
                // recording how far the handler got when a failure occurred. They are updated
                // between steps throughout the method.
                Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                myConnection = new OdbcConnection();
                myConnection.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

                myConnection.Open();
                Session["ErrorPosition"] = "After OdbcConnection";

                myCommand = new OdbcCommand();
                // A CommandTimeout of 0 means ADO.NET waits indefinitely instead of timing out.
                // Every command in this file uses that setting.
                myCommand.CommandTimeout = 0;
                // The transaction starts before the reference check. If the check blocks the
                // delete, nothing runs on it, and the finally block just closes the connection.
                myTransaction = myConnection.BeginTransaction();
                Session["ErrorPosition"] = "After BeginTransaction";

                myCommand.Connection = myConnection;
                myCommand.Transaction = myTransaction;

                string Sqlstring;

                // The reference check uses a separate SqlConnection built from strSqlConn, outside
                // the ODBC transaction, so its result does not depend on the uncommitted deletes
                // below.
                SqlConnection loSqlConn = new SqlConnection(strSqlConn);
                loSqlConn.Open();

                String lsSql = "select dbo.DELETECUSTOMERRECORD(@Id)";

                SqlCommand objCommand = new SqlCommand(lsSql, loSqlConn);
                objCommand.CommandTimeout = 0;
                // Convert.ToInt32 turns a missing "Id" into 0. A non-numeric value throws
                // FormatException, which the OdbcException catch below does not handle.
                objCommand.Parameters.Add("@Id", SqlDbType.Int).Value = Convert.ToInt32(Request.QueryString["Id"]);

                SqlDataReader dr = objCommand.ExecuteReader();
                // The result starts at 1, so if the function returns no row the customer is
                // treated as still referenced and nothing is deleted. With several rows, the last
                // one read wins.
                Int32 iReturn = 1;
                while (dr.Read())
                {
                    iReturn = int.Parse(dr[0].ToString());
                }

                if (loSqlConn.State == ConnectionState.Open)
                {
                    loSqlConn.Close();
                }
                // A result of 1 means the customer is still in use. Any other number, for example
                // 0, lets the delete go ahead.
                if (iReturn == 1)
                {
                    lblErrorMsg.Text = "Customer Already Exist in Other Tables.";
                }
                else
                {
                        // This audit row is written on its own connection, not inside
                        // myTransaction, so it remains even if the deletes below are later rolled
                        // back.
                        WriteToSelsalixAuditLog("Logging in for Customer Delete");

                        Sqlstring = "DELETE FROM PCUSTOMER WHERE CUSTOMERID= ?";

                        // Each step creates a new OdbcCommand bound to the same connection and
                        // transaction. This replaces the earlier command, so parameters from one
                        // step never carry over to the next.
                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        // ODBC binds "?" markers by position, in the order parameters are added.
                        // The OdbcParameter name is only a label and does not match anything in
                        // the SQL.
                        myCommand.Parameters.Add(new OdbcParameter("CUSTOMERID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();

                        Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On CustomerDetails";
                        // The before-value entry is logged after the PCUSTOMER delete has already
                        // run. Each later table gets a before entry and an after entry around its
                        // own delete.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // Rows are deleted from the detail and link tables before the master
                        // tables. Both CustomerDetails and CustomerMaster are keyed by the
                        // query-string "Id".
                        Sqlstring = "DELETE FROM CustomerDetails WHERE CustomerId= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Deleted Record From CustomerDetails with CustomerId " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On CustomerMaster";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Sqlstring = "DELETE FROM CustomerMaster WHERE Id= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Deleted Record From CustomerMaster with Id " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        Session["ErrorPosition"] = "Before ExecuteNonQuery For Delete On UserMaster";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // UserMaster and UserAlertDetails are keyed by the separate "UId" query
                        // value, not by the customer id. A missing "UId" binds null and deletes
                        // nothing from these two tables.
                        Sqlstring = "DELETE FROM UserMaster WHERE Id= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["UId"];

                        valuesAfterOperation = "After Deleted Record From UserMaster with Id " + Request.QueryString["UId"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                        Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On UserMaster";

                        Sqlstring = "DELETE FROM UserAlertDetails WHERE UserId= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Request.QueryString["UId"];

                        valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId " + Request.QueryString["UId"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On UserAlertDetails";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // Rather than deleting link rows that point at this customer, this update
                        // repoints them to the owning distributor's unkCustomerId column, joined
                        // through Pdistributor. It also sets islinkUpdated to 'true' so those
                        // links are marked as changed.
                        Sqlstring = "Update customerlink  set TargetId = unkCustomerId,islinkUpdated='true' from " +
                                     "Pdistributor,customerlink " +
                                      "WHERE Pdistributor.DistributorId = customerlink.DistributorId and TargetId= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Updated Record From customerlink with Id " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "After ExecuteNonQuery For Unknown customerid On customerlink";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // This applies the same repointing to customerlog rows whose TargetId is
                        // the deleted customer, joined on DistributorId in the same way.
                        Sqlstring = "Update customerlog set TargetId = unkCustomerId,islinkUpdated='true' from " +
                                    "Pdistributor,customerlog " +
                                     "WHERE Pdistributor.DistributorId = customerlog.DistributorId and TargetId= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Updated Record From customerlog with Id " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "After ExecuteNonQuery For Unknown customerid On customerlog";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // Rows in customerdivisionsalesman that belong to this customer are
                        // removed inside the same transaction.
                        Sqlstring = "delete customerdivisionsalesman where customerid= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Deleted Record From customerdivisionsalesman with Id " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On customerdivisionsalesman";

                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Sqlstring = "delete ZYLEMCUSTOMERMDMINTEGRATION where customerid= ?";

                        myCommand = new OdbcCommand(Sqlstring, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = Request.QueryString["Id"];

                        valuesAfterOperation = "After Deleted Record From customerdivisionsalesman with Id " + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "After ExecuteNonQuery For Delete On ZYLEMCUSTOMERMDMINTEGRATION";

                        // Commit happens only after every statement has succeeded. Nothing below
                        // it can undo the deletes.
                        myTransaction.Commit();
                        // The master-info table is read back from ViewState, where earlier page
                        // code stored it, and LogEntry records it against the deleted id as a
                        // "Delete" operation.
                        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                        LogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                        WriteToSelsalixAuditLog("Logging out for Customer Delete");
                    }
            }
            catch (OdbcException Ex)
            {
                // Only OdbcException is caught here. Any other exception skips the rollback and
                // the message and leaves the handler, though the finally block still runs.
                exp.WriteToLog("CustomerDetails ASPX.CS Class, btnDelete_Click Event", Ex.ToString());
                if (myTransaction!=null)
                {
                    // The transaction may be null if opening the connection or beginning the
                    // transaction failed. In that case no statement ran, so there is nothing to
                    // roll back.
                    myTransaction.Rollback();
                }
                 WriteToSelsalixAuditLog("Logging out for Customer Delete with Exception");
                // The exception message is HTML-encoded before being written into the response.
                // lblErrorMsg is left untouched, so the close script below is still sent if the
                // label was empty beforehand.
                Response.Write("Can't Delete Record !" + HttpUtility.HtmlEncode(Ex.Message.ToString()));
            }
            finally
            {
                // The finally block closes the ODBC connection on both the success path and the
                // failure path.
                if (myConnection.State== ConnectionState.Open)
                {
                    myConnection.Close();
                }
                // The valuesBeforeOperation session entry is removed whatever the outcome, so the
                // next operation does not reuse its value.
                Session.Remove("valuesBeforeOperation");
            }
            if (lblErrorMsg.Text=="")
            {
                // An empty label means the delete ran or an OdbcException was reported. A script
                // closing the window is written straight into the response.
                Response.Write("<script language='javascript' type='text/javascript'> {self.window.close();} </script>");
            }
        }
        /// <summary>
        /// Restores all seven dropdowns from the Session keys that the SelectedIndexChanged
        /// handlers below write. Convert.ToInt32 maps a missing key to 0, so a list whose selection
        /// was never saved falls back to its first item.
        /// </summary>
        private void btnFormName_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
           
            // Setting SelectedIndex beyond a list's item count throws, so these stored indexes are
            // only valid while each list keeps the same items it had when the index was saved.
            ddlBranch.SelectedIndex = Convert.ToInt32(Session["Branch"]);
            ddlCustClass.SelectedIndex = Convert.ToInt32(Session["CustClass"]);
            ddlLicType.SelectedIndex = Convert.ToInt32(Session["LicenseType"]);
            ddlOctroiZone.SelectedIndex = Convert.ToInt32(Session["OctroiZone"]);
            ddlSegment.SelectedIndex = Convert.ToInt32(Session["Segment"]);
            ddlSubSegment.SelectedIndex = Convert.ToInt32(Session["SubSegment"]);
            ddlCustGrp.SelectedIndex = Convert.ToInt32(Session["CustGroup"]);

        }
        private void ddlBranch_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            // Each of these handlers stores only the position of the selected item, not its value,
            // under a Session key that btnFormName_Click reads back.
            Session["Branch"] = ddlBranch.SelectedIndex;
        }
        private void ddlCustClass_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["CustClass"] = ddlCustClass.SelectedIndex;
        }
        private void ddlLicType_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["LicenseType"] = ddlLicType.SelectedIndex;
        }
        private void ddlOctroiZone_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["OctroiZone"] = ddlOctroiZone.SelectedIndex;
        }

        private void ddlCustGrp_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["CustGroup"] = ddlCustGrp.SelectedIndex;
        }
        protected void ddlSegment_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["Segment"] = ddlSegment.SelectedIndex;
        }
        protected void ddlSubSegment_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            Session["SubSegment"] = ddlSubSegment.SelectedIndex;
        }
    
        /// <summary>
        /// Builds the INSERT for the month table whose suffix is strTimeStamp. The suffix is joined
        /// into the table name, while the ten column values stay as positional "?" markers.
        /// </summary>
        public string getTimestampQuery(string strTimeStamp)
        {
            string sql = "insert into  SelsalixAuditLog_" + strTimeStamp + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            return sql;
        }
        /// <summary>
        /// Writes one audit row for the current query-string "Id", with empty OperationType,
        /// BeforeValue and AfterValue. Any failure is only logged through exp.WriteToLog, so a
        /// failed audit write never interrupts the caller.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string sqlzylem = string.Empty; 
            try
            {
                // The scalar query returns the four-digit year followed by a two-digit month. For
                // month 3, len is 1, so LEFT('0' + '3', 2) yields "03", while month 11 is used as
                // it is; the result names this month's table.
                string xsTable = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                                "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string ssql = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + xsTable + "'");
                // A count of "0" means this month's table does not exist yet, so the stored
                // procedure is called to create it before the insert runs.
                if (ssql == "0")
                {
                    sqlzylem = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], sqlzylem);
                }

                sqlzylem = getTimestampQuery(xsTable);
                
                // This connection is separate from any transaction the caller holds, so the audit
                // row commits by itself.
                OdbcConnection mySelsalixConnection = new OdbcConnection(ConfigurationManager.AppSettings["Connectionstring"]);
                mySelsalixConnection.Open();

                OdbcCommand orcCommand1 = new OdbcCommand(sqlzylem, mySelsalixConnection);
                orcCommand1.CommandTimeout = 0;
                // These ten parameters must be added in the same order as the column list in the
                // INSERT, because ODBC matches them to the "?" markers by position.
                orcCommand1.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                orcCommand1.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                orcCommand1.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                orcCommand1.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                orcCommand1.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                orcCommand1.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
                orcCommand1.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
                orcCommand1.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
                orcCommand1.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                orcCommand1.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                orcCommand1.ExecuteNonQuery();
                if (mySelsalixConnection.State == ConnectionState.Open)
                {
                    mySelsalixConnection.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }

        }

        #region Function For Write To Selsalix Audit Log

        /// <summary>
        /// Builds the same ten-column insert as getTimestampQuery, with the same table-name suffix
        /// and positional markers, for use by the five-argument overload below.
        /// </summary>
        public string getAudilogTimestampQuery(string strTimeStamp)
        {
            string sql = "insert into SelsalixAuditLog_" + strTimeStamp + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
            return sql;
        }
        /// <summary>
        /// This is the five-argument form of the audit writer. The caller supplies the master id,
        /// operation type and before and after values, and the same monthly-table lookup and
        /// creation run first. Errors here are likewise logged and swallowed.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string sqlzylem = string.Empty;
            try
            {
                string xsTable = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                                "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string ssql = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + xsTable + "'");
                if (ssql == "0")
                {
                    sqlzylem = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], sqlzylem);
                }

                sqlzylem = getAudilogTimestampQuery(xsTable);

                OdbcConnection mySelsalixConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                mySelsalixConnection.Open();

                OdbcCommand orcCommand1 = new OdbcCommand(sqlzylem, mySelsalixConnection);
                orcCommand1.CommandTimeout = 0;
                orcCommand1.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                // The master id comes from the argument, not from the query string, so this
                // overload can record rows for ids other than the page's current "Id".
                orcCommand1.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
                orcCommand1.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                orcCommand1.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                orcCommand1.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                // OperationType, OldValue and NewValue fill the three columns that the
                // single-argument overload leaves as empty strings.
                orcCommand1.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
                orcCommand1.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
                orcCommand1.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
                orcCommand1.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                orcCommand1.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                orcCommand1.ExecuteNonQuery();
                if (mySelsalixConnection.State == ConnectionState.Open)
                {
                    mySelsalixConnection.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }

        }


        #endregion
    }
}
