/*
 * Maintains supplier records over ODBC. Update creates or edits a supplier as a UserMaster row
 * plus a SUPPLIERMASTER row and rewrites its BRANCH and AREA detail rows, all inside one
 * transaction. Search runs caller-supplied SQL into a DataSet. Both methods take the connection
 * string from the caller and set session breadcrumbs under ErrorLocation and ErrorPosition. Both
 * log an OdbcException through exp.WriteToLog and close the connection in finally.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public class SupplierClass
{

    private Export exp = new Export();

    public SupplierClass()
    {
    }

    /// <summary>
    /// Binds values positionally; null becomes an empty string, and chars and bools travel as their
    /// ToString text, so Transfer '1' arrives as "1" and IsActive true arrives as "True".
    /// </summary>
    private static void AddParameter(OdbcCommand cmd, object value)
    {
        cmd.Parameters.AddWithValue("?", value == null ? "" : value.ToString());
    }

    /// <summary>
    /// Flag '0' inserts a new supplier and generates both ids, overwriting whatever mId and uid
    /// were passed in; any other Flag updates the rows keyed by the given uid and mId. Name, Email,
    /// Branch, Area and ContactPerson are trimmed whichever branch runs, so a null in any of them
    /// throws NullReferenceException, which escapes the OdbcException handler.
    /// </summary>
    public void Update(string ConnectionString, string mId, string uid, string Name, string Addrees, string Pin, string Phone, string Fax, string Login, string Password, string Email, string ContactPerson, char Transfer, string Branch, string Area, char Flag, bool loginStatus, string alias, string ERPCode, bool IsActive)
    {
        HttpContext.Current.Session["ErrorLocation"] = "SupplierClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        GenClass gc = new GenClass();

        OdbcConnection Conn = new OdbcConnection();
        OdbcCommand Cmd = new OdbcCommand();
        OdbcTransaction Trans = null;

        try
        {
            Conn.ConnectionString = ConnectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

            // Every statement below runs in this transaction, so the user, supplier and detail
            // rows are committed or rolled back together.
            Trans = Conn.BeginTransaction();
            Cmd.Connection = Conn;
            Cmd.Transaction = Trans;

            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            string CmdString;

            if (Flag == '0')
            {
                HttpContext.Current.Session["ErrorPosition"] = "If True Condition";

                // GetNextID receives only the connection string, not Conn or Trans, so the ids are
                // computed outside this transaction.
                int nxtID = gc.GetNextID(ConnectionString, "UserMaster", "Id");
                uid = gc.FillZero(nxtID, 15);

                int nxtID2 = gc.GetNextID(ConnectionString, "SUPPLIERMASTER", "Id");
                mId = gc.FillZero(nxtID2, 15);

                HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into UserMaster";

                // Positional insert with no column list. The ninth column gets the literal '5',
                // the fifteenth an empty string and the seventeenth getdate(); the fourteen ?
                // markers take the values added below in order.
                CmdString = "Insert Into UserMaster Values (?,?,?,?,?,?,?,?,'5',?,?,?,?,?,'',?,getdate())";
                Cmd.CommandText = CmdString;
                Cmd.Parameters.Clear();
                AddParameter(Cmd, uid);
                AddParameter(Cmd, Name.Trim());
                AddParameter(Cmd, Addrees);
                AddParameter(Cmd, Pin);
                AddParameter(Cmd, Phone);
                AddParameter(Cmd, Fax);
                AddParameter(Cmd, Login);
                AddParameter(Cmd, Password);
                AddParameter(Cmd, Email.Trim());
                AddParameter(Cmd, Branch.Trim());
                AddParameter(Cmd, loginStatus);
                AddParameter(Cmd, Area.Trim());
                AddParameter(Cmd, ERPCode);
                AddParameter(Cmd, IsActive);
                Cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After Insert Into UserMaster";

                // Links the supplier to its user row through uid; the sixth column gets an empty
                // string and the seventh getdate().
                CmdString = "Insert Into SUPPLIERMASTER Values(?,?,?,?,?,'',getdate())";
                Cmd.CommandText = CmdString;
                // The command object is reused, so the previous statement's parameters must be
                // cleared before binding new ones.
                Cmd.Parameters.Clear();
                AddParameter(Cmd, mId);
                AddParameter(Cmd, uid);
                AddParameter(Cmd, alias);
                AddParameter(Cmd, ContactPerson.Trim());
                AddParameter(Cmd, Transfer);
                Cmd.ExecuteNonQuery();
            }
            else
            {
                // Drops the last eight characters, the length of "(CLOSED)", so "Acme(CLOSED)"
                // becomes "Acme"; Contains finds the marker anywhere, but the removal expects it
                // at the end of the name.
                if (Name.Contains("(CLOSED)"))
                {
                    Name = Name.Substring(0, Name.Length - 8);
                }
                HttpContext.Current.Session["ErrorPosition"] = "If False Condition";

                // Branch and loginStatus are not bound here, so this update leaves those
                // UserMaster values as the insert stored them.
                CmdString = "UPDATE UserMaster Set Name=?,Address= ?,Pin=?,TelePhone=?,Fax= ?,Login=?,Password=?,EmailId=?,AreaId=?," +
                    " ERPCode = ?,IsActive=?,LASTEDITDATE=getdate() " +
                    " where id=?";
                Cmd.CommandText = CmdString;
                Cmd.Parameters.Clear();
                AddParameter(Cmd, Name.Trim());
                AddParameter(Cmd, Addrees.Trim());
                AddParameter(Cmd, Pin.Trim());
                AddParameter(Cmd, Phone.Trim());
                AddParameter(Cmd, Fax.Trim());
                AddParameter(Cmd, Login.Trim());
                AddParameter(Cmd, Password.Trim());
                AddParameter(Cmd, Email.Trim());
                AddParameter(Cmd, Area.Trim());
                AddParameter(Cmd, ERPCode);
                AddParameter(Cmd, IsActive);
                AddParameter(Cmd, uid);
                Cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After UPDATE Into UserMaster";

                CmdString = "UPDATE SUPPLIERMASTER Set alias=?, ContactPerson=?,Transfer= ?,LASTEDITDATE=getdate() where id=?";
                Cmd.CommandText = CmdString;
                Cmd.Parameters.Clear();
                AddParameter(Cmd, alias);
                AddParameter(Cmd, ContactPerson.Trim());
                AddParameter(Cmd, Transfer);
                AddParameter(Cmd, mId);
                Cmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After UPDATE Into SUPPLIERMASTER";
            }

            // Details are replaced rather than merged: every SUPPLIERDETAILS row for mId is
            // deleted, then exactly one BRANCH row and one AREA row are written back.
            CmdString = "DELETE FROM SUPPLIERDETAILS WHERE SupplierId=?";
            Cmd.CommandText = CmdString;
            Cmd.Parameters.Clear();
            AddParameter(Cmd, mId);
            Cmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After DELETE SUPPLIERMASTER";

            CmdString = "Insert Into SUPPLIERDETAILS Values(?,'BRANCH',?)";
            Cmd.CommandText = CmdString;
            Cmd.Parameters.Clear();
            AddParameter(Cmd, mId);
            AddParameter(Cmd, Branch.Trim());
            Cmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After Insert BRANCH SUPPLIERDETAILS";

            CmdString = "Insert Into SUPPLIERDETAILS Values(?,'AREA',?)";
            Cmd.CommandText = CmdString;
            Cmd.Parameters.Clear();
            AddParameter(Cmd, mId);
            AddParameter(Cmd, Area.Trim());
            Cmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After Insert AREA SUPPLIERDETAILS";

            // Up to this point, the rollback in the catch block can still undo every statement
            // above.
            Trans.Commit();

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SupplierClass Class, Update Function", ex.ToString());

            // Trans is still null if Open or BeginTransaction failed, in which case no statement
            // ran and there is nothing to roll back.
            if (Trans != null)
            {
                Trans.Rollback();
            }
            Console.WriteLine(ex.Message.ToString());
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
            {
                Conn.Close();
            }
        }
    }

    /// <summary>
    /// tableName is used as the whole command text, so it must be a complete query rather than just
    /// a table name. After an OdbcException the result is an empty DataSet, not null.
    /// </summary>
    public DataSet Search(string ConnectionString, string tableName)
    {
        DataSet DSet = new DataSet();
        OdbcConnection Conn = new OdbcConnection(ConnectionString);

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "SupplierClass Class, Search Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

            string CmdString = "";

            CmdString = tableName;

            OdbcDataAdapter sda = new OdbcDataAdapter(CmdString, Conn);
            sda.SelectCommand.CommandTimeout = 0;
            sda.Fill(DSet);


            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet Open";

            // Closed here on success; the finally check then finds the connection closed and skips
            // it.
            Conn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SupplierClass Class, Search Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
            {
                Conn.Close();
            }
        }
        return (DSet);
    }

}
