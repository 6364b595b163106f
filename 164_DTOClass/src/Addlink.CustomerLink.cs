/*
 * Links a distributor's customer code to a target customer by writing an ODBC update. The code is
 * counted first, outside any transaction. Then, inside one transaction, the current CustomerLink
 * or CustomerLog row is copied into customerLinkHistory, and the link row is inserted when the
 * count was zero or updated otherwise. Session keys record how far the method got, and an ODBC
 * failure is logged, rolled back and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Odbc;

public partial class Addlink
{
    public void Update_CustomerLink(string distId, string custCode, string custId, string licNo,string licTyp,string custName, string PinCode, string Address, string connectionString, string OldTargetId, string TableName, int UniqueID, string strLoginId)
    {
        // Later steps overwrite ErrorPosition, so after a failure it names the last step that
        // finished.
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcTransaction dbTrans = null;
        string strQry = "";
        OdbcConnection myConnection = null;
        OdbcCommand objCmd;
        int CntData = 0;
        List<string> qryParams = new List<string>();

        myConnection = new OdbcConnection(connectionString);
        try
        {
            myConnection.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            strQry = "select count(*) from customerlink where code=? and distributorid=?";
            objCmd = new OdbcCommand(strQry, myConnection);
            objCmd.Parameters.AddWithValue("@code", custCode ?? "");
            objCmd.Parameters.AddWithValue("@distributorid", distId ?? "");
            // The count decides between insert and update further down. It runs before
            // BeginTransaction, so it is not part of the transaction.
            CntData = (int)objCmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";

            dbTrans = myConnection.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            // TableName picks which source table's row is copied into history, marked
            // 'CustomerLink' or 'CustomerLog'. The FromDate comes from InsertDate or FromDate.
            if (TableName == "CUSTOMERLINK")
            {
                strQry = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate() from customerlink where id= " + UniqueID;
            }
            else if (TableName == "CUSTOMERLOG")
            {
                strQry = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= " + UniqueID;
            }
            else
            {
                // Any other TableName leaves strQry as the count query, so the next command reruns
                // it with the code and distributor id bound.
                qryParams.Add(custCode);
                qryParams.Add(distId);
            }
            objCmd = new OdbcCommand(strQry, myConnection, dbTrans);
            foreach (string qryParam in qryParams)
            {
                // ODBC binds ? placeholders by position, so the generated names @p0, @p1 and so on
                // do not matter, but the order of qryParams does. A null value is sent as an empty
                // string.
                objCmd.Parameters.AddWithValue("@p" + objCmd.Parameters.Count, qryParam ?? "");
            }
            objCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            qryParams.Clear();
            if (CntData == 0)
            {
                // With a count of zero this insert runs whatever TableName is. Its eight values
                // fill the table's leading columns in declared order, and the ninth column is
                // null.
                strQry = "insert into customerlink values(?,?,?,?,?,?,?,?,null)";
                qryParams.AddRange(new string[] { distId, custCode, custName, licTyp, licNo, custId, PinCode, Address });
            }
            else
            {
                if (TableName == "CUSTOMERLINK")
                {
                    // UniqueID is an int, so concatenating it only ever adds digits.
                    strQry = "update customerlink set TargetId=?,OldTargetId=?,IsLinkUpdated='true',UserId=?,LastEditDate=getdate() where ID = " + UniqueID;
                    qryParams.AddRange(new string[] { custId, OldTargetId, strLoginId });
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    strQry = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?,LastEditDate=getdate() where ID = " + UniqueID;
                    qryParams.AddRange(new string[] { custId, strLoginId });
                }
                else
                {
                    qryParams.Add(custCode);
                    qryParams.Add(distId);
                }
            }
            objCmd = new OdbcCommand(strQry, myConnection, dbTrans);
            foreach (string qryParam in qryParams)
            {
                objCmd.Parameters.AddWithValue("@p" + objCmd.Parameters.Count, qryParam ?? "");
            }
            objCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

            // The history row and the link change are committed together.
            dbTrans.Commit();
        }
        catch (OdbcException OE)
        {
            OE.Message.ToString();
            exp.WriteToLog("AddLink Class, Update_CustomerLink Function", OE.Message.ToString());
            // dbTrans stays null when the failure happened before BeginTransaction, such as during
            // Open or the count query.
            if (dbTrans != null) dbTrans.Rollback();
            throw;
        }
        finally
        {
            // The connection is closed whether the method succeeded or failed.
            if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
        }
    }
}
