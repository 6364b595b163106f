/*
 * Reads two connection strings from app settings and derives a log folder from the IMPORTPATH row
 * of the SETTINGS table, which WriteToLog then appends entries to. GetNextID, isRecordExists and
 * ExecuteSQLStmt each open their own ODBC connection from the string passed in. They handle an
 * OdbcException by returning a default value or by printing it, not by rethrowing.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Data.Odbc;
using System.Web;


public class Torrarix
{
    string sqlConnectionString;
    string ConString;
    string logFilePath;

    public Torrarix()
    {
        sqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"].ToString();
        ConString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        OdbcConnection Conn = new OdbcConnection(ConString);

        try
        {
            Conn.Open();
            OdbcCommand Cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='IMPORTPATH'", Conn);
            // SETTINGS must hold an IMPORTPATH row: otherwise ExecuteScalar returns null, and
            // ToString then throws a NullReferenceException that the OdbcException handler does
            // not catch. An IMPORTPATH of "D:\Import" gives "D:\Import\Log\".
            logFilePath = Cmd.ExecuteScalar().ToString();
            logFilePath += "\\Log\\";
            if (!Directory.Exists(logFilePath))
            {
                Directory.CreateDirectory(logFilePath);
            }
        }
        catch (OdbcException oe)
        {
            // If the failure came before logFilePath was set, it is still null, so the log path
            // reduces to the bare file name, resolved against the process's current directory.
            WriteToLog(oe.ToString());
        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
        }
    }

    /// <summary>
    /// Creates the log file when it is missing, then appends a blank line, a dashed line, another
    /// blank line, and the current time joined to the message by " ### ". Any exception is caught
    /// and dropped, so logging never throws to the caller.
    /// </summary>
    public void WriteToLog(string message)
    {
        try
        {
            FileStream fs;
            if (!File.Exists(logFilePath + "SelsalixTorrarixSyncErrorLogFile.txt"))
            {
                fs = File.Create(logFilePath + "SelsalixTorrarixSyncErrorLogFile.txt");
                fs.Close();
            }
            TextWriter tw = new StreamWriter(logFilePath + "SelsalixTorrarixSyncErrorLogFile.txt", true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(System.DateTime.Now + " ### " + message);
            tw.Close();
        }
        catch (Exception ex)
        {
            string strException = ex.Message;
        }
    }

    public int GetNextID(string ConnectionString, string TableName, string FieldName)
    {
        // Returns MAX(FieldName) + 1; for a maximum of 41 it returns 42. It returns 1 when the
        // table is empty (MAX is NULL) or when the query fails. TableName and FieldName are pasted
        // into the SQL text, so they must be plain identifiers, and the maximum must parse as an
        // int.
        int NextID = 1;
        OdbcConnection Conn = new OdbcConnection(ConnectionString);
        OdbcDataReader dr;
        OdbcCommand Cmd = new OdbcCommand();
        try
        {
            Conn.Open();
            string query = "Select Max(" + FieldName + ") from " + TableName;
            Cmd.Connection = Conn;
            Cmd.CommandText = query;
            Cmd.CommandTimeout = 0;
            dr = Cmd.ExecuteReader();
            if (dr.Read())
            {
                if (dr[0] != DBNull.Value)
                    NextID = NextID + Convert.ToInt32(dr[0].ToString());
                else
                    NextID = 1;
            }
        }
        catch (OdbcException e)
        {

        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
            Cmd.Dispose();
        }
        return NextID;
    }

    public bool isRecordExists(string ConnectionString, string sqlQuery)
    {
        // True when the query yields at least one row, even one whose values are all NULL. A
        // failed query also returns false, so it cannot be told apart from an empty result.
        bool isRecordExsits = false;
        OdbcConnection Conn = new OdbcConnection(ConnectionString);
        OdbcDataReader dr;
        OdbcCommand Cmd = new OdbcCommand();
        try
        {
            Conn.Open();
            Cmd.Connection = Conn;
            Cmd.CommandText = sqlQuery;
            Cmd.CommandTimeout = 0;
            dr = Cmd.ExecuteReader();
            if (dr.Read())
            {
                isRecordExsits = true;
            }
        }
        catch (OdbcException e)
        {

        }
        finally
        {
            if (Conn.State == ConnectionState.Open)
                Conn.Close();
            Cmd.Dispose();
        }
        return isRecordExsits;
    }

    public void ExecuteSQLStmt(string ConnectionString, string sql)
    {

        // OdbcException messages go only to the console, and the caller is not told that the
        // statement failed.
        OdbcConnection Conn = new OdbcConnection();
        try
        {
            Conn.ConnectionString = ConnectionString;
            Conn.Open();
            OdbcCommand command = new OdbcCommand(sql, Conn);
            command.ExecuteNonQuery();
            command.Dispose();
            Conn.Close();
        }
        catch (OdbcException e)
        {
            Console.WriteLine(e.Message.ToString());
        }
    }
}
