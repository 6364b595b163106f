using System.Configuration;
using System.Data.Odbc;

// Written from its callers: the connection, command and reader that SalesAnalysis.CriteriaUpload.cs's Order By, Sub Total By
// and RemoveUnwantedCharacter open and use, and that no piece of the class declares (the program's database, the
// ConnectionString setting, as the page's other connections).
namespace pridaTia
{
    public partial class SalesAnalysis
    {
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        OdbcCommand cmd1;
        OdbcDataReader rdr;
    }
}
