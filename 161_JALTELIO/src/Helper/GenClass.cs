/*
 * Static helpers for the web app. They append timestamped lines to a daily error-log file under
 * the application's base directory, check through SessionManager whether the user's session values
 * are present, read the page size from app settings, and delete a file when it exists. Failures
 * are rethrown to the caller.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;

namespace JALTELIO.Helper
{
    public class GenClass
    {
        #region Local Varibles
        /// <summary>
        /// These are computed once, when the type is first used, so the log file name keeps that
        /// day's date for the life of the app domain. The parts are not zero-padded, so month 3
        /// gives "-3-".
        /// </summary>
        private static readonly string StrPath = System.AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string StrLogFilePath = StrPath + "ErrorLog\\";
        private static readonly int Year = DateTime.Now.Year;
        private static readonly int Month = DateTime.Now.Month;
        private static readonly int Day = DateTime.Now.Day;
        private static readonly string Fname = Year.ToString() + "-" + Month.ToString() + "-" + Day.ToString() + "_Errorlog.txt";
        #endregion Local Varibles

        #region Method to write Log
        public static void WriteToLog(string msg)
        {
            try
            {
                FileStream fs = null;
                StreamWriter sw = null;
                try
                {
                    string filepath = StrLogFilePath;
                    filepath += Fname;
                    if (filepath.Equals(string.Empty))
                        return;
                    FileInfo fi = new FileInfo(filepath);
                    DirectoryInfo dirinfo = new DirectoryInfo(fi.DirectoryName);
                    if (!dirinfo.Exists)
                        dirinfo.Create();
                    // A missing file is created; otherwise the stream opens in Append mode, so
                    // earlier entries are kept. The finally block closes both streams even when
                    // writing fails.
                    if (!fi.Exists)
                        fs = fi.Create();
                    else fs = new FileStream(filepath, FileMode.Append);

                    sw = new StreamWriter(fs);
                    sw.WriteLine(msg + " " + DateTime.Now.ToString());
                }
                finally
                {
                    if (sw != null) sw.Close();
                    if (fs != null) fs.Close();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        public static bool isSessionExpire()
        {
            try
            {
                // Any missing value counts as expired. The string getters return an empty string
                // rather than null, and CurrentUserSessionId falls back to the session id, so in
                // practice an unset User is what makes this true.
                if (SessionManager.ID == null || SessionManager.User == null || SessionManager.IpAddress == null
                    || SessionManager.CurrentUserSessionId == null || SessionManager.FullName == null || SessionManager.UserID == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static int getPageSize()
        {
            // Defaults to 5 when the PageSize setting is absent. A non-numeric value, or one
            // outside the Int16 range, throws.
            int patientPageSize = 5;
            try
            {
                if (ConfigurationManager.AppSettings["PageSize"] != null)
                {
                    patientPageSize = Convert.ToInt16(ConfigurationManager.AppSettings["PageSize"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return patientPageSize;
        }

        public static void deleteFileIfExists(string fullPath)
        {

            try
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

}
