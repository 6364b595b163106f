/*
 * ASP.NET page whose load handler reads the connection string from application settings and
 * prepares an ODBC connection; of the declared fields, only connectionString and con are assigned
 * here.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class CompanyItemLinkCSV : System.Web.UI.Page
{
    /// <summary>
    /// ASP.NET creates a new page instance for each request, so these fields hold state for a
    /// single request only.
    /// </summary>
    string distId;
    string itemCode;
    string itemName;
    string itemId;
    string itemBPC;
    string connectionString;
    string tableName;
    string fromDate;
    string toDate;
    string strItem;
    string modul;
    string strMasterId;
    string strOldValue;
    string strNewValue;
    string strQuantityInCase;
    string strUnitFromVolume;
    bool successFlag;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    bool QuantityInCase;
    bool UnitFromVolume;
    bool OldQuantityInCase;
    bool OldUnitFromVolume;
    int UniqueItemID;
    int OpeningStock;
    OdbcConnection con;
    OdbcConnection conn1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing key yields null here.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // The connection is only constructed, not opened, so any code using it must call Open
        // first.
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
    }
}
