/*
 * Declares the page's state fields: a login flag, connection strings, an ODBC connection and
 * several flags and strings. ASP.NET builds a fresh page per request, so these reset each time.
 */
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Web.Configuration;


public partial class DistributorDetails : System.Web.UI.Page
{
    bool loginStatus;
    string strConn;
    string strSqlConn;
    string strCon;
    bool IsActive = false;
    bool UPC = false;
    bool UFV = false;

    bool IsValidated;
    bool IsClosed;
    string strLoginId;
    string strAreaId;
    string strSql;
    string strStockNorm;
    string strValidatedFromDate;
    /// <summary>
    /// Starts null until code assigns a connection.
    /// </summary>
    OdbcConnection con;
    bool IsUnitFrmVol;

}
