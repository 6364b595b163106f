/*
 * Appends diagnostic rows to a daily CSV log, but only when the DebugMode setting reads "true" in
 * any letter case; otherwise a call writes nothing. GenericError reads LogFilePath and DebugMode
 * from the app settings on each call. It creates the folder and the day's file with a header row
 * if they are missing, then appends one quoted row. Each row carries the time, the static project
 * and client names, the state, the function name and a remark, plus the exception's message and
 * trailing stack-trace line number when an exception is passed. The static fields and counters are
 * shared by every Logger instance in the process.
 */
using System;
using System.Configuration;
using System.IO;

namespace NonObjectionCertificateCL
{
    public class Logger
    {
        private string strworkingDirectory = string.Empty;
        /// <summary>
        /// Character code of the column separator; every field boundary is written as
        /// (char)strcharacter, so this value decides what splits the columns.
        /// </summary>
        public static int strcharacter = 0;
        /// <summary>
        /// Written into the DISTRIBUTOR NAME column of every row.
        /// </summary>
        public static string strclientname = string.Empty;
        /// <summary>
        /// Written into the PROJECT NAME column of every row.
        /// </summary>
        public static string strProjectName = string.Empty;
        /// <summary>
        /// Incremented once for each data row appended, including the row written in the catch
        /// block.
        /// </summary>
        public static int intcount = 1;
        /// <summary>
        /// Zero until the first data row of the process is written; it only selects which of two
        /// near-identical write branches runs.
        /// </summary>
        private static int intcounter = 0;

        /// <summary>
        /// strdatastatus becomes the REMARK, with the exception message appended to it; strstate
        /// and Futionname fill the STATE and FunctionName columns. Exceptions other than
        /// FileNotFoundException propagate to the caller.
        /// </summary>
        public void GenericError(string strdatastatus, string strstate, string Futionname, Exception exceptiondata)
        {
            AppSettingsReader configurationAppSettings = new AppSettingsReader();
            string strLogPath = (string)(configurationAppSettings.GetValue("LogFilePath", typeof(string)));
            string strDebugMode = (string)(configurationAppSettings.GetValue("DebugMode", typeof(string)));
            string strSystemException = "";
            try
            {
                if (!(string.IsNullOrEmpty(strDebugMode)))
                {
                    if (strDebugMode.ToLower() == "true")
                    {
                        // CreateDirectory also creates any missing parent folders.
                        Boolean exists = System.IO.Directory.Exists(strLogPath);
                        if (!exists)
                            System.IO.Directory.CreateDirectory(strLogPath);


                        // One file per local calendar day: the log folder, then
                        // NonObjectionCertificate followed by the yyyyMMdd date and a .csv
                        // extension.
                        strSystemException = strLogPath + "\\" + "NonObjectionCertificate" + DateTime.Now.ToString("yyyyMMdd") + ".csv";
                        // write header record
                        if (!(System.IO.File.Exists(strSystemException)))
                        {

                            // Disposing the stream returned by File.Create releases the handle, so
                            // the AppendAllText below can open the file.
                            System.IO.File.Create(strSystemException).Dispose();
                            System.IO.File.AppendAllText(strSystemException, "\"DATE TIME\"" + (char)strcharacter + "\"PROJECT NAME\"" + (char)strcharacter + "\"DISTRIBUTOR NAME\"" + (char)strcharacter + "\"STATE\"" + (char)strcharacter + "\"FunctionName\"" + (char)strcharacter + "\"REMARK\"" + Environment.NewLine);
                        }
                        if (intcounter == 0)
                        {


                            if (exceptiondata == null)
                                System.IO.File.AppendAllText(strSystemException, "\"" + System.DateTime.Now + "\"" + (char)strcharacter + "\"" + strProjectName + "\"" + (char)strcharacter + "\"" + strclientname + "\"" + (char)strcharacter + "\"" + strstate + "\"" + (char)strcharacter + "\"" + Futionname + "\"" + (char)strcharacter + "\"" + strdatastatus + "\" " + Environment.NewLine);
                            else
                                System.IO.File.AppendAllText(strSystemException, "\"" + System.DateTime.Now + "\"" + (char)strcharacter + "\"" + strProjectName + "\"" + (char)strcharacter + "\"" + strclientname + "\"" + (char)strcharacter + "\"" + strstate + "\"" + (char)strcharacter + "\"" + Futionname + "," + exceptiondata.StackTrace.Substring(exceptiondata.StackTrace.LastIndexOf(":line") + 6) + "\"" + (char)strcharacter + "\"" + strdatastatus + exceptiondata.Message + "\"" + Environment.NewLine);

                            intcounter += 1;
                            intcount += 1;
                        }
                        else
                        {
                            intcount += 1;
                            if (exceptiondata == null)
                            {
                                System.IO.File.AppendAllText(strSystemException, "\"" + System.DateTime.Now + "\"" + (char)strcharacter + "\"" + strProjectName + "\"" + (char)strcharacter + "\"" + strclientname + "\"" + (char)strcharacter + "\"" + strstate + "\"" + (char)strcharacter + "\"" + Futionname + "\"" + (char)strcharacter + "\"" + strdatastatus + "\"" + Environment.NewLine);

                            }
                            else
                                System.IO.File.AppendAllText(strSystemException, "\"" + System.DateTime.Now + "\"" + (char)strcharacter + "\"" + strProjectName + "\"" + (char)strcharacter + "\"" + strclientname + "\"" + (char)strcharacter + "\"" + strstate + "\"" + (char)strcharacter + "\"" + Futionname + "," + exceptiondata.StackTrace.Substring(exceptiondata.StackTrace.LastIndexOf(":line") + 6) + "\"" + (char)strcharacter + "\"" + strdatastatus + exceptiondata.Message + "\"" + Environment.NewLine);

                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException fne)
            {
                // Appends a row describing the FileNotFoundException itself, to the same path,
                // with that exception's trailing line number.
                System.IO.File.AppendAllText(strSystemException, "\"" + System.DateTime.Now + "\"" + (char)strcharacter + "\"" + strProjectName + "\"" + (char)strcharacter + "\"" + strclientname + "\"" + (char)strcharacter + "\"" + strstate + "\"" + (char)strcharacter + "\"" + Futionname + "," + fne.StackTrace.Substring(fne.StackTrace.LastIndexOf(":line") + 6) + "\"" + (char)strcharacter + "\"" + strdatastatus + fne.Message + "\"" + Environment.NewLine);
                intcount += 1;
            }
        }
    }
}
