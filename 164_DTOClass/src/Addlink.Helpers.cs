/*
 * Converts month/day/year date text to a year-monthname-day form, and looks up two target ids over
 * ODBC and joins them into one string. fnCheckAvailability opens one connection. It queries the
 * caller-named link table by distributor and customer code, then ITEMLINK by distributor and item
 * code, and appends the second targetid to the first. A missing row in either table empties the
 * result, as does an OdbcException, which is logged through exp. The Session keys ErrorLocation
 * and ErrorPosition are rewritten at each step to show how far the method got, and the finally
 * block closes the connection if it is still open.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.Odbc;
using System.Data;

public partial class Addlink
{
    public string Change(string Date) // This Function Reframe The Date Format As (MM/DD/YYYY) Into MS-Access Format As (YYYY-MMM-DD)
    {
        string[] sep;
        // Splitting on '/' and space with a limit of 4 expects month, day, year and a time part.
        // For 3/5/Y T the parts are 3, 5, Y and T, which gives Y-Mar-05 T. Fewer than four parts
        // makes sep[3] throw, and any further spaces stay inside the fourth part.
        sep = Date.Split(new Char[] { '/', ' ' }, 4);
        sep[1] = sep[1].PadLeft(2, '0');
        string MonthNo = sep[0].PadLeft(2, '0');
        string Month = "";

        // A month outside 01 to 12 leaves Month empty, so the result holds two dashes side by
        // side.
        switch (MonthNo)
        {
            case "01": Month = "Jan"; break;
            case "02": Month = "Feb"; break;
            case "03": Month = "Mar"; break;
            case "04": Month = "Apr"; break;
            case "05": Month = "May"; break;
            case "06": Month = "Jun"; break;
            case "07": Month = "Jul"; break;
            case "08": Month = "Aug"; break;
            case "09": Month = "Sep"; break;
            case "10": Month = "Oct"; break;
            case "11": Month = "Nov"; break;
            case "12": Month = "Dec"; break;
        }
        string TmpDate = sep[2];
        TmpDate += "-";
        TmpDate += Month;
        TmpDate += "-";
        TmpDate += sep[1];
        TmpDate += " ";
        TmpDate += sep[3];
        return TmpDate;
    }

    public string fnCheckAvailability(string connectionString, string LinkTable, string DistId, string CustCode, string ItCode)
    {
        OdbcConnection ODBC = new OdbcConnection(); string RetVal = "";
        bool IsRepeat = false;

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, fnCheckAvailability Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            #region For LinkTable
            // The table name is joined into the SQL text, but the two values go through ? markers.
            // ODBC binds these by position, so the AddWithValue order must match the marker order.
            string Command = "select targetid from " + LinkTable + " where DistributorId = ? and Code = ?";
            ODBC.ConnectionString = connectionString;
            ODBC.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";

            OdbcCommand Cmd_0 = new OdbcCommand(Command, ODBC);
            Cmd_0.Parameters.AddWithValue("@DistributorId", DistId ?? "");
            Cmd_0.Parameters.AddWithValue("@Code", CustCode ?? "");

            string Val = (string)Cmd_0.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            if (Val == null)
            {
                IsRepeat = true;
            }
            else
            {
                RetVal = Val;
            }

            Cmd_0.Dispose(); // First Avoid Error, Must Dispose Command For Next Command Use
            #endregion

            #region For ITEMLINK Table
            string Command1 = "select targetid from ITEMLINK where DistributorId = ? and Code = ?";

            OdbcCommand Cmd_1 = new OdbcCommand(Command1, ODBC);
            Cmd_1.Parameters.AddWithValue("@DistributorId", DistId ?? "");
            Cmd_1.Parameters.AddWithValue("@Code", ItCode ?? "");
            HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteScalar For ITEMLINK";
            // A DBNull targetid adds nothing to the result. Otherwise the command runs a second
            // time to read the value, and if no row is found it yields null, which marks the
            // result for clearing.
            if (Cmd_1.ExecuteScalar() == DBNull.Value) {
                Val = "";
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteScalar For ITEMLINK Inside If Condition";
                Val = (string)Cmd_1.ExecuteScalar();
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar For ITEMLINK Table";
            if (Val == null)
            {
                IsRepeat = true;
            }
            else
            {
                RetVal += Val;
            }

            if (IsRepeat)
            {
                RetVal = ""; // Sql Based; ItemLink Error Message Skip For Non Existence Data; Fire Directly CLink
            }

            #endregion
        }

        catch (OdbcException Ex)
        {
            // Only ODBC errors are caught; an empty result is returned.
            exp.WriteToLog("AddLink Class, fnCheckAvailability Function", Ex.Message.ToString());
            RetVal = "";
        }
        finally
        {
            if (ODBC.State == ConnectionState.Open)
            {
                ODBC.Close();
            }
        }

        return RetVal;
    }
}
