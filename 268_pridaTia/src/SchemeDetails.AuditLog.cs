/*
 * Writes one audit row per change made on the scheme details page into a month-partitioned audit
 * table, and declares the page-level state its other parts share. The writer asks the database for
 * the current year and month, checks INFORMATION_SCHEMA for that month's table, and runs a stored
 * procedure when the table is absent. It then inserts one parameterised row with user, session and
 * request details. Any exception is written to the export log and not rethrown, so the caller gets
 * no signal that the write failed.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.IO;
using System.Net;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page, IRequiresSessionState
    {
        GenClass cmGen = new GenClass();
        AreaTree areaObj = new AreaTree();

        Export exp = new Export();
        string valuesBeforeOperation = "";
        string valuesAfterOperation = "";
      
        CustomerClass custObj = new CustomerClass();
        char dmlFlag = '0';
        Report Move = new Report();
        string whereClauseSlab = string.Empty;
        protected string strClassificationName = string.Empty;
        protected string strIndent = string.Empty;
        DataTable dtGroupValue = new DataTable();

        private DataTable dtItem = new DataTable();
        private DataTable dtItemGroup = new DataTable();
        private DataTable dtMasterInfo = new DataTable();
        private DataSet dsSchemeItemDetailsValue = new DataSet();
        private DataSet dsSchemeDetailsValue = new DataSet();
        private DataView ddv = new DataView();
        private DataTable dt = new DataTable();
        private DataSet dsTemplateDetails = new DataSet();
        private DataTable dtSchemeMasterInfo = new DataTable();
        private DataSet dsResult = new DataSet();
        private ListItem area = new ListItem();
        private ListItem itmCustomer = new ListItem();

        protected DataSet dsItem = new DataSet();
        protected DataSet dsLicType = new DataSet();
        protected DataSet dsCustomer = new DataSet();
        private DataSet dsDistributor = new DataSet();

        private string strSchemeCustomerGroupTree = string.Empty;
        private string strDefaultSchemeType = string.Empty;
        private string strSelectedContributionItem = string.Empty;
        private string IsEditScheme = string.Empty;
        private string strItemSelection = string.Empty;
        private string strSchemeItemClassification = string.Empty;
        private string IsItemClassification = string.Empty;

        private Hashtable ht = new Hashtable();
        private string strMasterId = string.Empty;

        /// <summary>
        /// The values are already quoted and comma-separated, the form that fits inside an SQL IN
        /// (...) list.
        /// </summary>
        private string strInvalidCustomerClassification = "'AREA'";
        private string strInvalidItemClassification = "'BRANCH','UOM','DISTRIBUTOR','ITEMALIAS','DISTBRANCH','DISTRIBUTORGROUP'";
        private string strColumnValue = string.Empty;
        /// <summary>
        /// Convert.ToBoolean on a missing setting (null) gives false; a present but non-boolean
        /// value throws FormatException when the page is constructed.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Static, so a single value is shared by every instance of this page across all requests
        /// in the application domain.
        /// </summary>
        static string uid = "";

       
        /// <summary>
        /// Shared by the audit writer, which overwrites all three on each call.
        /// </summary>
        string strQuery;
        OdbcCommand cmd = new OdbcCommand();
        OdbcConnection conn = new OdbcConnection();

        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            //Writing AuditLog
            strQuery = String.Empty;
            try
            {
                // Builds the monthly table suffix as four-digit year then two-digit month from the
                // database clock, not the web server's, so it names the same table that getdate()
                // stamps below. For example, March 2024 gives "202403", and the target table is
                // SelsalixAuditLog_202403.
                string iTableFlagording = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                // ReturnScaler gives the count as a string, so a missing table yields "0".
                string iTableFlag = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + iTableFlagording + "'");
                if (iTableFlag == "0")
                {
                    // Only the base name is passed; the procedure is relied on to create the
                    // month-named table before the insert below.
                    strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
                }
                // Only the suffix is concatenated, and it comes from the database clock, not from
                // user input. ChangeDateTime uses getdate() instead of a placeholder, so there are
                // nine ? markers. ODBC binds them by position, so the Add calls below must stay in
                // the same order as this column list.
                strQuery = "insert into SelsalixAuditLog_" + iTableFlagording + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
                conn = new OdbcConnection();
                cmd = new OdbcCommand();
                // A fresh connection is opened on each call, replacing whatever the conn field
                // held.
                conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                conn.Open();

                cmd = new OdbcCommand(strQuery, conn);
                // If the session value is not a string, the cast throws InvalidCastException,
                // which the catch below logs.
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
                // Stores only the page file name, so a request path of /app/SchemeDetails.aspx is
                // recorded as SchemeDetails.aspx.
                cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path);

                cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
                cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
                cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
                cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                cmd.ExecuteNonQuery();
                // This close is reached only after ExecuteNonQuery succeeds.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace, and returns normally.
                exp.WriteToLog("SchemeDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }


    }
}
