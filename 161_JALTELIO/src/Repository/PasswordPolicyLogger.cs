/*
 * Appends error messages to a text file per day, in a folder read from the LogFilePath row of
 * PPASSWORDPOLICYSETTINGS. WriteToLog asks getPasswordPolicyErrorLogFilePath for that folder on
 * every call. It then builds the day's file name, creates the folder and file when they are
 * missing, and writes one line holding the message and the current time. The repository classes
 * call WriteToLog from their catch blocks.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using PasswordPolicyCL;

namespace JALTELIO.Repository
{
    public class PasswordPolicyLogger : PasswordPolicyConnection
    {
        /// <summary>
        /// Returns the configured log folder, or an empty string when the setting row is missing or
        /// its value is NULL, because PasswordPolicyRepository.executeScalar maps both cases to
        /// empty.
        /// </summary>
        public static string getPasswordPolicyErrorLogFilePath()
        {
            string results = string.Empty;
            try
            {
                PasswordPolicyRepository rep = new PasswordPolicyRepository();
                string SQL_ = "select value from PPASSWORDPOLICYSETTINGS where KeyName='LogFilePath'";
                SQL_ = string.Format(SQL_);
                results =rep.executeScalar(SQL_);
            }
            catch(Exception e)
            {
                throw e;
            }
            if (!(string.IsNullOrEmpty(results))) { return Convert.ToString(results); } else { return results; }           
        }

        public static void WriteToLog(string msg)
        {
            try
            {
                FileStream _FileStream = null;
                StreamWriter _StreamWriter = null;
                try
                {
                    string path = getPasswordPolicyErrorLogFilePath();
                    // With no folder configured, logging does nothing and returns quietly.
                    if (string.IsNullOrEmpty(path)) { return; }
                    int year = System.DateTime.Now.Year;
                    int month = System.DateTime.Now.Month;
                    int day = System.DateTime.Now.Day;
                    // The folder text is joined directly to this name, so the stored folder must
                    // end in a separator. Month and day are not zero-padded, which gives names
                    // like year-3-5_Errorlog.txt.
                    string fileName = year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "_Errorlog.txt";
                    string logFilePath = path;
                    logFilePath += fileName;
                    if (logFilePath.Equals(String.Empty))
                    {
                        return;
                    }
                    FileInfo _FileInfo = new FileInfo(logFilePath);
                    DirectoryInfo _DirectoryInfo = new DirectoryInfo(_FileInfo.DirectoryName);
                    if (!_DirectoryInfo.Exists)
                    {
                        _DirectoryInfo.Create();
                    }
                    // A new file is created, and an existing one is opened in Append mode, so each
                    // day's file grows one line per call.
                    if (!_FileInfo.Exists)
                    {
                        _FileStream = _FileInfo.Create();
                    }
                    else
                    {
                        _FileStream = new FileStream(logFilePath, FileMode.Append);
                    }
                    _StreamWriter = new StreamWriter(_FileStream);
                    _StreamWriter.WriteLine(msg + " " + DateTime.Now.ToString());
                }
                finally
                {
                    // The writer is closed first so its buffered text is flushed into the stream
                    // before the stream itself is closed.
                    if (_StreamWriter != null)
                        _StreamWriter.Close();
                    if (_FileStream != null)
                        _FileStream.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
