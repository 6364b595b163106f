using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AltaTec
{
    // Written from the callers in AltaTecClass.DeleteInsert, .SplitImport, .DiffImport and
    // .DaySplit.cs: the day loop of the file splits, the row hash that tells changed rows apart,
    // and the debug-mode dump of the rows to insert or delete.
    public partial class AltaTecClass
    {
        IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
        {
            for (DateTime day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
                yield return day;
        }

        string getMd5Hash(string input)
        {
            StringBuilder sBuilder = new StringBuilder();
            foreach (byte b in MD5.Create().ComputeHash(Encoding.Default.GetBytes(input)))
                sBuilder.Append(b.ToString("x2"));
            return sBuilder.ToString();
        }

        // One line a row, the columns joined by the file's column separator (a tab when none is set).
        void WriteDtToTextFile(DataTable dt, string filePath)
        {
            string separator = COLUMNSEPARATOR == "" ? "\t" : COLUMNSEPARATOR;
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                foreach (DataRow dr in dt.Rows)
                    sw.WriteLine(string.Join(separator, Array.ConvertAll(dr.ItemArray, Convert.ToString)));
            }
        }
    }
}
