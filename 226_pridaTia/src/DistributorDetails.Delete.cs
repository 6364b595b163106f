/*
 * Deletes a distributor together with its dependent customer, item, user, sales representative and
 * mapping rows, then closes the pop-up page. btnDelete_Click first asks a SQL Server function
 * whether the distributor named by the query-string Id is still in use. Only when it is not does
 * it read the linked ids over a SqlConnection and run every delete over an ODBC connection inside
 * one transaction, writing audit entries before and after each step. After the commit it removes
 * the password policy row on a separate connection when distributor logins are enabled.
 * WriteToSelsalixAuditLog records start and end markers in a month-named audit table, and
 * GetScript opens child pages in a new browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Resources;
using AjaxControlToolkit;
using System.Net;
using PasswordPolicyCL;
namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Runs the whole delete for the distributor whose key comes from the query-string Id. The
        /// SqlConnection myConnection1 is used only for SELECT lookups: the in-use check and the
        /// reads of linked ids. Every DELETE goes through the ODBC connection myConnection under
        /// myTransaction, so the deletes commit or roll back together. WriteToSelsalixAuditLog
        /// opens its own connection, so its rows are outside that transaction.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // When the page has flagged the user as lacking access, the click does nothing and
            // shows no message.
            if (isAccessDenied)
            {
                return;
            }
            // ErrorLocation and ErrorPosition in Session record where processing had reached.
            // ErrorPosition is overwritten before each step, so it names the last step started.
            Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            OdbcConnection myConnection = new OdbcConnection();
            // strSqlConn is the page's SQL Server connection string; this method uses it only for
            // SELECT statements.
            SqlConnection myConnection1 = new SqlConnection(strSqlConn);

            try
            {
                OdbcCommand myCommand = new OdbcCommand();

                // A CommandTimeout of 0 means no time limit, and every command below sets the same
                // value, so a long cascade does not stop on a command timeout.
                myCommand.CommandTimeout = 0;
                OdbcTransaction myTransaction = null;
                // Both labels are cleared first because errLabel is tested at the end to decide
                // whether the pop-up closes.
                errLabel.Text = "";
                lblUpdateMessage.Text = "";
                try
                {
                    // The ODBC connection string comes from the ConnectionString app setting,
                    // which is also the value passed to every audit call.
                    myConnection.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    myConnection.Open();
                    // The transaction is begun before any delete. Every OdbcCommand below is
                    // created with myTransaction, which ADO.NET requires for commands on a
                    // connection that has a pending local transaction.
                    myTransaction = myConnection.BeginTransaction();
                    myCommand.Connection = myConnection;
                    myConnection1.Open();
                    string sql;
                    // dbo.DELETEDISTRIBUTORRECORD returns one scalar that decides whether the
                    // delete may go ahead; a value of 1 blocks it.
                    SqlCommand SqlCheckCmd = new SqlCommand("SELECT dbo.DELETEDISTRIBUTORRECORD(@Id)", myConnection1);
                    SqlCheckCmd.CommandTimeout = 0;
                    SqlCheckCmd.Parameters.AddWithValue("@Id", Request.QueryString["Id"]);
                    SqlDataReader SqlCheckRdr = SqlCheckCmd.ExecuteReader();
                    // reccount starts at 1, so when the function returns no row the distributor is
                    // treated as in use and nothing is deleted. For example, a returned 0 leads to
                    // the delete branch, and a returned 1 shows the message. Any other number also
                    // leads to the delete.
                    int reccount = 1;
                    if (SqlCheckRdr.Read())
                    {
                        reccount = int.Parse(SqlCheckRdr[0].ToString());
                    }
                    myConnection1.Close();
                    // Only the exact value 1 counts as in use. In that case no delete runs and
                    // errLabel is set, which also keeps the pop-up open further down.
                    if (reccount == 1)
                    {
                        errLabel.Text = "Distributor Already Exist in Other Tables.";
                    }
                    else
                    {
                        // This start marker is written on its own connection, so it stays in the
                        // audit table even if the transaction later rolls back; the rollback path
                        // writes a matching exception marker.
                        WriteToSelsalixAuditLog("Logging in for Distributor Delete");
                        // Each DISTRIBUTORMASTER row for the Id supplies two linked keys,
                        // UnkCustomerId and UnkItemId, which drive the customer and item deletes
                        // in the loop.
                        string str = "select UnkCustomerId, UnkItemId from DISTRIBUTORMASTER where id = @ID";
                        SqlCommand cmd = new SqlCommand(str, myConnection1);
                        cmd.Parameters.AddWithValue("@ID", Request.QueryString["Id"]);
                        cmd.CommandTimeout = 0;
                        myConnection1.Open();
                        SqlDataReader rdr = cmd.ExecuteReader();
                        // For each row found, the linked customer with its user and alerts, the
                        // linked item, and their P-prefixed rows are deleted. Every step follows
                        // the same pattern: set ErrorPosition, audit the before-state held in
                        // Session, run the delete, then audit the after-text. When no row matches,
                        // the loop body is skipped and only the distributor-level deletes run.
                        while (rdr.Read())
                        {
                            Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            // The user and alert rows are found through customermaster.UserId, so
                            // these two deletes must run before the CUSTOMERMaster row is removed.
                            // Once that row is gone, the subquery yields NULL and the delete
                            // matches nothing.
                            sql = "DELETE FROM USERMASTER WHERE Id= (select UserId from customermaster where id=?)";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            // ODBC parameters are positional: the single ? is bound to this
                            // parameter by order, and its name plays no part in binding.
                            myCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = rdr["UnkCustomerId"].ToString();
                            // valuesAfterOperation is a page field. It is set before each delete
                            // and then used as the text of the after-audit entry for that step.
                            valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            Session["ErrorPosition"] = "Before DELETE Query for UserAlertDetails";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            sql = "DELETE FROM UserAlertDetails WHERE UserId= (select UserId from customermaster where id=?)";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = rdr["UnkCustomerId"].ToString();
                            valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            Session["ErrorPosition"] = "Before DELETE Query for CUSTOMERMaster";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // The customer row itself is deleted only after its user and alert
                            // rows, following the child-first order of the loop.
                            sql = "DELETE FROM CUSTOMERMaster WHERE Id=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;

                            myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = rdr["UnkCustomerId"].ToString();
                            valuesAfterOperation = "After Deleted Record From CUSTOMERMaster with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                            Session["ErrorPosition"] = "Before DELETE Query for ITEMMaster";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // The item deletes use UnkItemId rather than UnkCustomerId. The
                            // P-prefixed tables below are likewise keyed by CustomerId or ItemId
                            // from the matching column.
                            sql = "DELETE FROM ITEMMaster WHERE Id=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;

                            myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = rdr["UnkItemId"].ToString();
                            valuesAfterOperation = "After Deleted Record From ITEMMaster with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                            Session["ErrorPosition"] = "Before DELETE Query for PCUSTOMER";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM PCUSTOMER WHERE CustomerId=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = rdr["UnkCustomerId"].ToString();
                            valuesAfterOperation = "After Deleted Record From PCUSTOMER with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            Session["ErrorPosition"] = "Before DELETE Query for PITEM";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM PITEM WHERE ItemId=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = rdr["UnkItemId"].ToString();
                            valuesAfterOperation = "After Deleted Record From PITEM with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            Session["ErrorPosition"] = "Before DELETE Query for PITEMMASTER";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM PITEMMASTER WHERE ItemId=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;

                            myCommand.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = rdr["UnkItemId"].ToString();
                            valuesAfterOperation = "After Deleted Record From PITEMMASTER with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        }

                        myConnection1.Close();

                        // Each sales representative of the distributor supplies its login UserId
                        // and its own ID; the ID keys that representative's customer mapping rows.
                        str = "select UserId,ID from DistributorSalesRepresentativeMaster where DistributorID = @ID";
                        cmd = new SqlCommand(str, myConnection1);
                        cmd.Parameters.AddWithValue("@ID", Request.QueryString["Id"]);
                        cmd.CommandTimeout = 0;
                        myConnection1.Open();
                        SqlDataReader rdrSalRep = cmd.ExecuteReader();
                        // For each representative, its user row and customer mappings are deleted,
                        // followed by the representative rows. That last delete filters by the
                        // distributor's query-string Id, not by the current ID, so it removes
                        // every representative of the distributor in one statement.
                        while (rdrSalRep.Read())
                        {

                            Session["ErrorPosition"] = "Before DELETE Query for USERMASTER";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM USERMASTER WHERE ID=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = rdrSalRep["UserId"].ToString();
                            valuesAfterOperation = "After Deleted Record From USERMASTER with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeCustomerMapping";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM DistributorSalesRepresentativeCustomerMapping WHERE DistributorSalesRepresentativeMasterID=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("DistributorSalesRepresentativeMasterID", OdbcType.VarChar)).Value = rdrSalRep["ID"].ToString();
                            valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeCustomerMapping with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeMaster";
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            sql = "DELETE FROM DistributorSalesRepresentativeMaster WHERE DistributorID=?";
                            myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                            myCommand.CommandTimeout = 0;
                            myCommand.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                            valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeMaster with Id" + uid;
                            myCommand.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        }

                        // PDISTRIBUTOR rows are removed first at distributor level and, unlike the
                        // steps around them, get no before or after audit entries.
                        sql = "DELETE FROM PDISTRIBUTOR WHERE DISTRIBUTORID= ?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;

                        myCommand.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        Session["ErrorPosition"] = "Before DELETE Query for DistributorDetails";
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // Distributor-level rows are removed by the query-string Id only after all
                        // rows reached through the distributor's customers, items and
                        // representatives are gone.
                        sql = "DELETE FROM DistributorDetails WHERE DistributorId= ?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        valuesAfterOperation = "After Deleted Record From DistributorDetails with DistributorId" + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        Session["ErrorPosition"] = "Before DELETE Query for DistributorMaster";
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        sql = "DELETE FROM DistributorMaster WHERE Id= ?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        valuesAfterOperation = "After Deleted Record From DistributorMaster with DistributorId" + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // The distributor's own login row is keyed by the page field uid rather
                        // than by the query-string Id.
                        sql = "DELETE FROM UserMaster WHERE Id=?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = uid;
                        valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSITEMMASTER";
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // The distributor's item and customer lists are cleared last, still inside
                        // the same transaction.
                        sql = "DELETE FROM DISTRIBUTORSITEMMASTER WHERE DISTRIBUTORID= ?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("DISTRIBUTORID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        valuesAfterOperation = "After Deleted Record From DISTRIBUTORSITEMMASTER with Id" + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSCUSTOMERMASTER";
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        sql = "DELETE FROM DISTRIBUTORSCUSTOMERMASTER WHERE DISTRIBUTORID= ?";
                        myCommand = new OdbcCommand(sql, myConnection, myTransaction);
                        myCommand.CommandTimeout = 0;
                        myCommand.Parameters.Add(new OdbcParameter("DISTRIBUTORID", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                        valuesAfterOperation = "After Deleted Record From DISTRIBUTORSCUSTOMERMASTER with Id" + Request.QueryString["Id"];
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // Commit makes all the ODBC deletes permanent together. If an
                        // OdbcException is raised before this point, the catch below rolls back,
                        // and none of the deletes takes effect.
                        myTransaction.Commit();
                        // The master data table kept in ViewState is passed to
                        // SelsalixAuditLogEntry with the Id and the operation name, after the
                        // commit succeeds.
                        dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                        SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                        WriteToSelsalixAuditLog("Logging out for Distributor Delete");
                    }
                    SqlCheckRdr.Close();
                    myConnection1.Close();

                    // This block is outside the in-use check, so it repeats that check in its own
                    // condition.
                    if (reccount != 1 && GetDistributorLoginAndPasswordIsRequired())
                    {
                        Session["ErrorPosition"] = "Before DELETE Query for PasswordPolicy";
                        #region CL related configuration
                        // When the app setting PasswordPolicyDbConnStrNameKey names a connection
                        // string, the page fields pwdPolicyConStrName and constr are set from it.
                        // When the setting is missing or empty, they keep their current values.
                        string pwdConStrName = "PasswordPolicyDbConnStrNameKey";
                        if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[pwdConStrName]))
                        {
                            pwdPolicyConStrName = ConfigurationManager.AppSettings[pwdConStrName];
                            constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
                        }
                        #endregion

                        PasswordPolicyRepository passObj = new PasswordPolicyRepository();
                        // The user key for the password policy row is read from the ViewState
                        // entry userID.
                        uid = this.ViewState["userID"].ToString();
                        strQuery = "DELETE FROM PAASSWORDPOLICY WHERE USERID  = @USERID";

                        // This delete runs after the commit on its own SqlConnection, so a failure
                        // here cannot undo the distributor delete. Errors are only logged, and the
                        // method goes on to write the audit entry.
                        SqlConnection con = new SqlConnection(PasswordPolicyCL.PasswordPolicyConnection.constr);
                        try
                        {

                            string isSuccess = string.Empty;
                            SqlCommand cmdObj = new SqlCommand(strQuery, con);
                            cmdObj.CommandTimeout = 0;
                            cmdObj.Parameters.Add(new SqlParameter("@USERID", SqlDbType.VarChar)).Value = uid;
                            con.Open();
                            // ExecuteScalar returns the first column of the first row if the
                            // statement produces one, and null otherwise. The log line inside the
                            // if is therefore written only when a value comes back.
                            object result = cmdObj.ExecuteScalar();
                            if (result != null)
                            {
                                isSuccess = result.ToString();
                                exp.WriteToLog("DistributorDetails.aspx.cs : After record delete from PAASSWORDPOLICY ", isSuccess);
                            }
                            con.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("DistributorDetails.aspx.cs : After record delete from PAASSWORDPOLICY ", ex.ToString());
                        }
                        finally
                        {
                            // The finally closes the connection when the try left it open, for
                            // example after ExecuteScalar throws.
                            if (con != null && con.State == ConnectionState.Open)
                            {
                                con.Close();
                            }
                        }

                        valuesAfterOperation = "After Deleted Record From PAASSWORDPOLICY with Id" + uid;
                        // This log line and the audit entry below are written whether the password
                        // policy delete succeeded or failed.
                        exp.WriteToLog("DistributorDetails.aspx.cs : After record delete from PAASSWORDPOLICY ", "");
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                catch (OdbcException Ex)
                {
                    exp.WriteToLog("DistributorDetails.aspx.cs : After record delete from PAASSWORDPOLICY ", Ex.ToString());
                    if (myTransaction != null)
                    {
                        myTransaction.Rollback();
                    }
                    WriteToSelsalixAuditLog("Logging out for Distributor Delete With Exception");
                    Response.Write("Can't Delete Record !" + Ex.Message.ToString());
                    errLabel.Text = "Can't Delete Record !" + Ex.Message.ToString();
                }
                finally
                {
                    // The ODBC connection is closed in every outcome. The valuesBeforeOperation
                    // snapshot is removed from Session so that a later operation does not pick it
                    // up for its before-audit entries.
                    myConnection.Close();
                    Session.Remove("valuesBeforeOperation");
                }

                // The pop-up refreshes its opener and closes only when no validation message was
                // set. After an OdbcException, errLabel holds the error, so the pop-up stays open.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                }
            }
            catch (OdbcException Ex)
            {
                // This outer handler catches an OdbcException raised outside the inner try, such
                // as one thrown from the inner catch or finally, and only logs it.
                exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", Ex.ToString());
            }
            finally
            {

                // The state check limits the close to a connection that is still open at this
                // point.
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Writes a script that opens a blank 400 by 200 window and then navigates it to contents.
        /// The value is placed inside a single-quoted JavaScript string, so it must not contain an
        /// unescaped single quote; both callers pass fixed relative URLs.
        /// </summary>
        private void GetScript(string contents)
        {
            String s = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(s);
        }

        private void btnAddBranch_Click(object sender, System.EventArgs e)
        {
            // The ID parameter is left empty, so AddNew.aspx receives the BRANCH group with no ID
            // value.
            String x = "AddNew.aspx?Group=BRANCH&ID=";
            GetScript(x);
        }
        private void btnAddArea_Click(object sender, System.EventArgs e)
        {
            // Same as the branch button, but it opens AddNewArea.aspx with the AREA group and an
            // empty ID.
            String x = "AddNewArea.aspx?Group=AREA&ID=";
            GetScript(x);
        }

        protected void btnAddArea_Click1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Appends one marker row to the current month's SelsalixAuditLog_ table, tagged with the
        /// login id, query-string Id, page file name, client IP and session id. Any exception is
        /// logged and swallowed, so a failed audit write does not stop the caller's delete.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            // strQuery is a page field shared with btnDelete_Click. It is reset here and then
            // overwritten with each statement this method runs.
            strQuery = string.Empty;
            try
            {
                // The table suffix is built on the database server from GetDate as a four-digit
                // year followed by a two-digit month. For month 3, LEN is 1, so LEFT('0' + '3', 2)
                // yields '03'; month 11 has LEN 2 and is used as '11'.
                string CurrentDate = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // The table name is concatenated from the server-built suffix. A count of "0"
                // means this month's table does not exist yet.
                string TblAvlbl = dmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentDate + "'");
                if (TblAvlbl == "0")
                {
                    // prCreateMonthWiseTables is called with the base name to create the month
                    // table before the insert; without it, the first insert of a month would fail
                    // and only be logged.
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    dmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }
                // The ten ? markers are positional, so the Parameters.Add calls below must stay in
                // the same order as this column list.
                strQuery = "insert into  SelsalixAuditLog_" + CurrentDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,?,?,?,?,?,?,?,?)";
                OdbcConnection ODBC_Connection = new OdbcConnection();
                OdbcCommand myCommand = new OdbcCommand();
                myCommand.CommandTimeout = 0;
                ODBC_Connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);


                ODBC_Connection.Open();
                myCommand = new OdbcCommand(strQuery, ODBC_Connection);
                // UserId comes from the page field strLoginId. OperationType, BeforeValue and
                // AfterValue are empty strings for these marker rows.
                myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                myCommand.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                myCommand.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.VarChar)).Value = System.DateTime.Now;
                // ControlName holds only the file name of the request path; for example, a request
                // to /x/DistributorDetails.aspx stores DistributorDetails.aspx.
                myCommand.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = Path.GetFileName(Request.Path);
                myCommand.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                myCommand.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
                myCommand.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
                myCommand.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";

                // The client IP is read from Session["IPAddress"], and the ASP.NET session id
                // links the row to the before and after entries written through areaObj.
                myCommand.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                myCommand.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

                myCommand.ExecuteNonQuery();
                if (ODBC_Connection.State == ConnectionState.Open)
                {
                    ODBC_Connection.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDetails.aspx.cs, WriteToSelsalixAuditLog()", ex.ToString());
            }

        }
    }
}
