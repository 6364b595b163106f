/*
 * Unlinks one customer row, from either the link table or the log table, inside a single ODBC
 * transaction. It first copies the row into customerLinkHistory, then points the row's targetid at
 * its distributor's unkcustomerid and sets IsLinkUpdated. The session keys ErrorLocation and
 * ErrorPosition are overwritten as each stage finishes. On an OdbcException the transaction is
 * rolled back, the error is logged through exp and rethrown, and the finally block closes any open
 * connection.
 */
using System.Web;
using System.Web.Services;
using System.Web.Security;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class Addlink
{
    /// <summary>
    /// TableName is compared case-sensitively against "CUSTOMERLINK" and "CUSTOMERLOG", UniqueID
    /// picks the row by id, and OldTargetId is stored only for CUSTOMERLINK.
    /// </summary>
    public void Delete_CustomerLink(string distId, string custCode, string connectionString, string OldTargetId, string TableName, int UniqueID)
    {
        string strQuery = "";
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete_CustomerLink Function";
        // ErrorPosition holds the last stage reached, so after a failure it shows how far the
        // method got.
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection Conn = new OdbcConnection(connectionString);
        OdbcCommand command;
        OdbcTransaction trans = null;
        try
        {
            Conn.Open();
            // Both statements run on this transaction, so the history copy and the retarget commit
            // or roll back together.
            trans = Conn.BeginTransaction();
            if (TableName == "CUSTOMERLINK")
            {
                // A CustomerLink row has no date range, so its InsertDate becomes FromDate and
                // ToDate stays null; CustomerLog rows copy their own FromDate and ToDate.
                strQuery = "insert into customerLinkHistory " +
                  "([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) " +
                   "select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate() from customerlink where id= " + UniqueID + "";
            }
            else if (TableName == "CUSTOMERLOG")
            {
                strQuery = "insert into customerLinkHistory " +
                 "([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) " +
                  "select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= " + UniqueID + "";
            }

            command = new OdbcCommand(strQuery, Conn, trans);
            command.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            if (TableName == "CUSTOMERLINK")
            {
                // The join on distributorid supplies unkcustomerid; if no pdistributor row
                // matches, zero rows are updated and no error is raised.
                strQuery = "update customerlink set targetid = unkcustomerid, OldTargetId = ?," +
                           "IsLinkUpdated='true' " +
                           "from pdistributor,customerlink where pdistributor.distributorid = customerlink.distributorid " +
                           "and customerlink.id=" + UniqueID + "";
            }
            else if (TableName == "CUSTOMERLOG")
            {
                strQuery = "update customerlog set targetid = unkcustomerid," +
                           "IsLinkUpdated='true' " +
                            "from pdistributor,customerlog where pdistributor.distributorid = customerlog.distributorid " +
                            "and customerlog.id=" + UniqueID + "";
            }
            command = new OdbcCommand(strQuery, Conn, trans);
            if (TableName == "CUSTOMERLINK")
            {
                // ODBC binds parameters by position to the ? marker, not by name; a null
                // OldTargetId is stored as an empty string.
                command.Parameters.AddWithValue("@OldTargetId", OldTargetId ?? "");
            }
            command.ExecuteNonQuery();
            trans.Commit();
            Conn.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Delete Sales";
        }
        catch (OdbcException ex)
        {
            // trans is still null if Open or BeginTransaction threw, so there is nothing to roll
            // back.
            if (trans != null)
            {
                trans.Rollback();
            }
            // OdbcException is logged and rethrown, so the caller is told that the unlink
            // failed.
            exp.WriteToLog("AddLink Class, Delete_CustomerLink Function", ex.ToString());
            throw;
        }
        finally
        {
            // This runs on every path, so the connection is released after a failure; the state
            // check skips it when the success path already closed it.
            if (Conn.State == ConnectionState.Open)
            {
                Conn.Close();
            }
        }
    }
}
