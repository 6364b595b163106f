using System;
using System.Configuration;
using System.Data.Odbc;
using System.IO;

namespace CLImport
{
    /// <summary>
    /// Writes the import log: one entry a call, appended to Log_yyyyMMdd.txt in the Log folder of the
    /// import folder (settings IMPORTPATH + \Log\). A failure while logging is ignored.
    /// </summary>
    public partial class FileAddToDB
    {
        public void WriteToLogFile(string FunctionName, string message)
        {
            try
            {
                string logFilePath;
                using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    conn.Open();
                    logFilePath = Convert.ToString(new OdbcCommand("select name from settings where id='IMPORTPATH'", conn).ExecuteScalar()) + "\\Log\\";
                }
                Directory.CreateDirectory(logFilePath);
                using (TextWriter tw = new StreamWriter(logFilePath + "Log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true))
                {
                    tw.WriteLine(DateTime.Now + " ### " + FunctionName + " ### " + message);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
