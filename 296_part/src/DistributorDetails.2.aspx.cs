/*
 * Deletes a distributor and its dependent records when the user presses Delete, then refreshes the
 * opener window and closes this popup. btnDelete_Click first asks a SQL Server function whether
 * the distributor may be deleted. If it may, it runs a fixed sequence of ODBC DELETE statements
 * inside one transaction: linked customer and item rows, sales representatives, distributor rows
 * and users. After the commit it removes the password-policy row. Each step is wrapped in
 * AddToAuditLog calls, and WriteToSelsalixAuditLog records the start and end in a per-month audit
 * table it creates on demand. GetScript and the add-button handlers open small popup windows for
 * adding branches and areas.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using PasswordPolicyCL;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Configuration.Provider;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
using Microsoft.SqlServer.Server;
using System.Data.SqlTypes;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Runs the scalar query and the table-creation procedure used by WriteToSelsalixAuditLog.
    /// </summary>
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Provides AddToAuditLog, which is called before and after each delete step with the ODBC
    /// connection string, session id, current user and a message.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation = null;
    /// <summary>
    /// Overwritten before every delete step with a message for that step, then passed to
    /// AddToAuditLog once the statement has run.
    /// </summary>
    string valuesAfterOperation = null;
    /// <summary>
    /// Restored from ViewState after the commit and handed to SelsalixAuditLogEntry, so it must
    /// have been put into ViewState by an earlier request.
    /// </summary>
    DataTable dtMasterInfo;
    string constr;
    /// <summary>
    /// Runs the password-policy delete, which happens after the ODBC transaction has committed and
    /// outside it.
    /// </summary>
    PasswordPolicyCL.PasswordPolicyRepository ppRepository = new PasswordPolicyCL.PasswordPolicyRepository();

    /// <summary>
    /// Static, so a single value is shared by every request and page instance in the application
    /// domain; it is assigned from ViewState["userID"] only near the end of the delete handler.
    /// </summary>
    static string uid;

    /// <summary>
    /// Clears any earlier parameters first because one OdbcCommand is reused for every statement.
    /// ODBC binds "?" markers by position, so the name is ignored. A null value is bound as an
    /// empty string.
    /// </summary>
    private static void SetOdbcParameter(OdbcCommand cmd, string value)
    {
        cmd.Parameters.Clear();
        cmd.Parameters.AddWithValue("?", value ?? "");
    }

    /// <summary>
    /// Deletes the distributor whose id is in the query string "Id". The SqlConnection is used for
    /// the guard check and the id lookups, and the ODBC connection with its transaction is used for
    /// every DELETE. Any OdbcException rolls back the ODBC work, but audit entries written through
    /// areaObj and WriteToSelsalixAuditLog go through their own calls. Only OdbcException is
    /// caught; other exceptions, such as a SqlException or a FormatException from the guard check,
    /// leave the method.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        // Session["ErrorPosition"] is overwritten before each step, so its value at any failure
        // names the last step that was started.
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        OdbcConnection Conn = new OdbcConnection();
        // A separate SQL Server connection for the reads; it is not part of the ODBC transaction,
        // so its queries do not see or lock the uncommitted deletes.
        SqlConnection Conn1 = new SqlConnection(strSqlConn);
        try
        {
            OdbcCommand Cmd = new OdbcCommand();
            OdbcTransaction Trans = null;
            errLabel.Text = "";
            lblUpdateMessage.Text = "";
            try
            {
                Conn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                Conn.Open();
                // All ODBC deletes below share this transaction, and none of them is visible to
                // others until Trans.Commit.
                Trans = Conn.BeginTransaction();
                Cmd.Connection = Conn;
                Cmd.Transaction = Trans;
                Conn1.Open();
                string SqlStr;


                // The function's scalar result decides the path: 1 means the distributor is still
                // referenced elsewhere and nothing is deleted, and any other integer lets the
                // delete go ahead.
                SqlCommand cmd1 = new SqlCommand("select dbo.DELETEDISTRIBUTORRECORD(@Id)", Conn1);
                cmd1.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
                SqlDataReader dr1 = cmd1.ExecuteReader();
                // Starts at 1, so if the function returns no row the distributor is treated as
                // still referenced and nothing is deleted.
                int val = 1;
                while (dr1.Read())
                {
                    // If several rows came back, the last one would win; a non-integer value
                    // throws here.
                    val = int.Parse(dr1[0].ToString());
                }
                // Closed so that Conn1 can be reopened for the next reader; dr1 is closed later.
                Conn1.Close();
                if (val == 1)
                {
                    errLabel.Text = "Distributor Already Exist in Other Tables.";
                }
                else
                {
                    // Writes the start marker to the monthly Selsalix audit table; any failure
                    // there is logged and swallowed, so it never stops the delete.
                    WriteToSelsalixAuditLog("Logging in for Distributor Delete");
                    // Fetches the customer and item ids linked to this distributor; every row
                    // drives one pass of the deletes below.
                    SqlCommand cmdSelect = new SqlCommand("select UnkCustomerId, UnkItemId from DISTRIBUTORMASTER where id = @Id", Conn1);
                    cmdSelect.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
                    // A timeout of 0 lets the SqlCommand wait without limit.
                    cmdSelect.CommandTimeout = 0;
                    Conn1.Open();
                    SqlDataReader drSelect = cmdSelect.ExecuteReader();
                    while (drSelect.Read())
                    {
                        Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                        // Each step follows the same pattern: audit the session's before-values,
                        // run one DELETE, then audit the after-message.
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // The user is found through customermaster, so this delete and the
                        // UserAlertDetails one must run before the CUSTOMERMaster row is removed,
                        // or the subquery would find nothing.
                        SqlStr = "DELETE FROM USERMASTER WHERE Id= (select UserId from customermaster where id=?)";
                        valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkCustomerId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for UserAlertDetails";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        SqlStr = "DELETE FROM UserAlertDetails WHERE UserId= (select UserId from customermaster where id=?)";
                        valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkCustomerId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for CUSTOMERMaster";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Runs only after the two deletes that look up UserId through this
                        // customer row.
                        SqlStr = "DELETE FROM CUSTOMERMaster WHERE Id=?";
                        valuesAfterOperation = "After Deleted Record From CUSTOMERMaster with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkCustomerId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for ITEMMaster";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // The item-side deletes are keyed on UnkItemId, while the customer-side
                        // ones use UnkCustomerId from the same row.
                        SqlStr = "DELETE FROM ITEMMaster WHERE Id=?";
                        valuesAfterOperation = "After Deleted Record From ITEMMaster with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkItemId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for PCUSTOMER";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        SqlStr = "DELETE FROM PCUSTOMER WHERE CustomerId=?";
                        valuesAfterOperation = "After Deleted Record From PCUSTOMER with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkCustomerId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for PITEM";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        SqlStr = "DELETE FROM PITEM WHERE ItemId=?";
                        valuesAfterOperation = "After Deleted Record From PITEM with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkItemId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for PITEMMASTER";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        SqlStr = "DELETE FROM PITEMMASTER WHERE ItemId=?";
                        valuesAfterOperation = "After Deleted Record From PITEMMASTER with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect["UnkItemId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                    // Closing Conn1 also ends the drSelect reader, so the connection is free for
                    // the sales-representative query.
                    Conn1.Close();

                    // Lists this distributor's sales representatives, each with its user id and
                    // its own row id.
                    SqlCommand cmdSelect123 = new SqlCommand("select UserId,ID from DistributorSalesRepresentativeMaster where DistributorID = @Id", Conn1);
                    cmdSelect123.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
                    cmdSelect123.CommandTimeout = 0;
                    Conn1.Open();
                    SqlDataReader drSelect123 = cmdSelect123.ExecuteReader();
                    while (drSelect123.Read())
                    {
                        /*** Delete for USERMASTER and its child table DistributorSalesRepresentativeCustomerMapping ***/
                        Session["ErrorPosition"] = "Before DELETE Query for USERMASTER";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Removes the representative's login user, keyed on the UserId column of
                        // the current row.
                        SqlStr = "DELETE FROM USERMASTER WHERE ID=?";
                        valuesAfterOperation = "After Deleted Record From USERMASTER with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect123["UserId"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeCustomerMapping";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Mapping rows hang off the representative's row id, so they are removed
                        // before the representative master rows.
                        SqlStr = "DELETE FROM DistributorSalesRepresentativeCustomerMapping WHERE DistributorSalesRepresentativeMasterID=?";
                        valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeCustomerMapping with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, drSelect123["ID"].ToString());
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeMaster";
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Keyed on the distributor id rather than the current row, so the first
                        // pass removes every representative of the distributor and later passes
                        // match no rows.
                        SqlStr = "DELETE FROM DistributorSalesRepresentativeMaster WHERE DistributorID=?";
                        valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeMaster with Id" + uid;
                        Cmd.CommandText = SqlStr;
                        SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                        Cmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }

                    // The PDISTRIBUTOR delete runs without AddToAuditLog entries around it.
                    SqlStr = "DELETE FROM PDISTRIBUTOR WHERE DISTRIBUTORID= ?";
                    Cmd.CommandText = SqlStr;
                    SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                    Cmd.ExecuteNonQuery();

                    Session["ErrorPosition"] = "Before DELETE Query for DistributorDetails";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    SqlStr = "DELETE FROM DistributorDetails WHERE DistributorId=?";
                    valuesAfterOperation = "After Deleted Record From DistributorDetails with DistributorId" + Request.QueryString["Id"];
                    Cmd.CommandText = SqlStr;
                    SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                    Cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before DELETE Query for DistributorMaster";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    SqlStr = "DELETE FROM DistributorMaster WHERE Id=?";
                    valuesAfterOperation = "After Deleted Record From DistributorMaster with DistributorId" + Request.QueryString["Id"];
                    Cmd.CommandText = SqlStr;
                    SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                    Cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    SqlStr = "DELETE FROM UserMaster WHERE Id=?";
                    // Convert.ToString turns a missing ViewState entry into an empty string, so
                    // this delete then matches on an empty id instead of throwing.
                    string delUserId = Convert.ToString(ViewState["userID"]);
                    valuesAfterOperation = "After Deleted Record From UserMaster with Id" + delUserId;
                    Cmd.CommandText = SqlStr;
                    // The user id is read from this page's ViewState for this request.
                    SetOdbcParameter(Cmd, delUserId);
                    Cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSITEMMASTER";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    SqlStr = "DELETE FROM DISTRIBUTORSITEMMASTER WHERE DISTRIBUTORID=?";
                    valuesAfterOperation = "After Deleted Record From DISTRIBUTORSITEMMASTER with Id" + Request.QueryString["Id"];
                    Cmd.CommandText = SqlStr;
                    SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                    Cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSCUSTOMERMASTER";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), (string)Session["valuesBeforeOperation"], System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    SqlStr = "DELETE FROM DISTRIBUTORSCUSTOMERMASTER WHERE DISTRIBUTORID=?";
                    valuesAfterOperation = "After Deleted Record From DISTRIBUTORSCUSTOMERMASTER with Id" + Request.QueryString["Id"];
                    Cmd.CommandText = SqlStr;
                    SetOdbcParameter(Cmd, Request.QueryString["Id"]);
                    Cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // Makes every ODBC delete above permanent together; the steps after this
                    // cannot be rolled back by the catch below.
                    Trans.Commit();

                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    // Records the delete against the master-info table kept in ViewState.
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                    WriteToSelsalixAuditLog("Logging out for Distributor Delete");
                }
                // The reader is closed here on both paths, after Conn1 has already been closed.
                dr1.Close();
                Conn1.Close();

                // The password-policy cleanup runs only when the guard check allowed the delete.
                if (val != 1)
                {
                Session["ErrorPosition"] = "Before DELETE Query for PasswordPolicy";
                string str = "PasswordPolicyDbConnStrNameKey";
                // Only when the key is set is constr filled from the named connection string.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[str]))
                {
                    pwdPolicyConStrName = ConfigurationManager.AppSettings[str];
                    constr = ConfigurationManager.ConnectionStrings[pwdPolicyConStrName].ToString();
                }
                // Unlike the earlier Convert.ToString, ToString here throws if ViewState["userID"]
                // is missing.
                uid = ViewState["userID"].ToString();
                // Single quotes in the id are doubled before concatenation, so an id of O'Neil
                // becomes 'O''Neil' in the SQL text.
                string strQry = "Delete From PAASSWORDPOLICY WHERE USERID  = '" + uid.Replace("'", "''") + "'";
                valuesAfterOperation = "After Deleted Record From PAASSWORDPOLICY with Id" + uid;
                ppRepository.executeNonQuery(strQry);
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, ((string)Session["UserId"]), valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }
            catch (OdbcException oe)
            {
                // Trans is still null if opening the connection or starting the transaction
                // failed, so there is nothing to roll back.
                if (Trans != null)
                {
                    Trans.Rollback();
                }
                WriteToSelsalixAuditLog("Logging out for Distributor Delete With Exception");
                // Writes the ODBC error text straight into the response, and errLabel is left
                // empty on this path.
                Response.Write("Can't Delete Record !" + oe.Message.ToString());
                
            }
            finally
            {
                Conn.Close();
                // The before-values kept in Session serve only this one delete, so they are
                // cleared whether or not it succeeded.
                Session.Remove("valuesBeforeOperation");
            }
            // errLabel is set only by the guard check, so this script runs after a successful
            // delete and also after a caught ODBC error. It clicks the opener's btnSelectedRecord
            // to refresh that page and then closes this window.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException ex)
        {
            // Catches only an OdbcException raised outside the inner try, such as from the inner
            // finally, and logs it through Export.
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", ex.ToString());
        }
        finally
        {
            // Closing again here is harmless after the inner finally; the check keeps it from
            // acting on an already closed connection.
            if (Conn.State == ConnectionState.Open)
            {
                Conn.Close();
            }
        }

    }

    /// <summary>
    /// Writes a script that opens a 400 by 200 scrollable popup at the given URL and focuses it;
    /// the URL is placed inside a single-quoted JavaScript string.
    /// </summary>
    private void GetScript(string contents)
    {
        string js = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,"+
			"scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';"+
			"mywin.focus();</script>";
        Response.Write(js);
    }
    private void btnAddBranch_Click(System.Object sender, System.EventArgs e)
    {
        // Builds AddNew.aspx?Group=BRANCH&ID= with an empty ID, which opens the add form with no
        // record selected.
        string Url = "AddNew.aspx?" + "Group=" + "BRANCH" + "&ID=" + "";
        GetScript(Url);
    }
    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        string Url = "AddNewArea.aspx?" + "Group=" + "AREA" + "&ID=" + "";
        GetScript(Url);

    }
    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Adds one row to the current month's SelsalixAuditLog table, creating that table first if it
    /// does not exist yet. Any exception is logged and swallowed, so the calling delete goes on
    /// either way.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;

        try
        {
            // Builds a yyyyMM suffix from the database server's clock by padding the month to two
            // digits: month 3 gives "03" and month 11 stays "11".
            string tableDate = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string count = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + tableDate + "'");
            // The count comes back as a string, so the check compares against the text "0".
            if (count == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // The table name carries the month suffix, while every value is bound through "?"
            // markers. OperationType, BeforeValue and AfterValue are written as empty strings, and
            // ChangeDateTime is taken from the server.
            strSql = "insert into  SelsalixAuditLog_" + tableDate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,'','','',?,?)";
            using (OdbcConnection auditConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            using (OdbcCommand auditCmd = new OdbcCommand(strSql, auditConn))
            {
                // Parameters are added in the same order as the "?" markers: login id, the
                // query-string Id as MasterId, the page file name as ControlName, the description,
                // the session's IP address and then the session id.
                auditCmd.Parameters.AddWithValue("?", Convert.ToString(strLoginId) ?? "");
                auditCmd.Parameters.AddWithValue("?", Request.QueryString["Id"] ?? "");
                auditCmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path) ?? "");
                auditCmd.Parameters.AddWithValue("?", ChangeDescription ?? "");
                auditCmd.Parameters.AddWithValue("?", Convert.ToString(Session["IPAddress"]) ?? "");
                auditCmd.Parameters.AddWithValue("?", Session.SessionID ?? "");
                auditConn.Open();
                auditCmd.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            // A failure at any point, from computing the table date to the insert, ends up here,
            // and nothing is rethrown.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

}
