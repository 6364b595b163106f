using System;
using System.Configuration;
using System.IO;

namespace CLImport
{
    /// <summary>
    /// Written from its callers: the import log that the import pages write step by step, and the favourite
    /// reports' log that ImportPostProcess writes while it makes the mailer's post-favourite files. Its other
    /// members come with the parts that call them.
    /// </summary>
    public class FileAddToDB
    {
        /// <summary>Appends an entry to Log_yyyyMMdd.txt in the import log folder (settings IMPORTPATH + \Log\); never throws.</summary>
        public void WriteToLogFile(string FunctionName, string message)
        {
            Append("Log_", FunctionName, message);
        }

        /// <summary>Appends an entry to FavouriteLog_yyyyMMdd.txt in the import log folder; never throws.</summary>
        public void WriteToFavLogFile(string FunctionName, string message)
        {
            Append("FavouriteLog_", FunctionName, message);
        }

        private void Append(string prefix, string FunctionName, string message)
        {
            try
            {
                string path = new GenClass().ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='IMPORTPATH'") + "\\Log\\";
                File.AppendAllText(path + prefix + DateTime.Now.ToString("yyyyMMdd") + ".txt", DateTime.Now + " ### " + FunctionName + " ### " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
