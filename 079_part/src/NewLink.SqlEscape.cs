using System;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Common;
using System.Web.Configuration;


public partial class NewLink : System.Web.UI.Page
{
    // This file repeated NewLink.aspx.cs's fields and members (an older Page_Load with the soundex list); the fuller copies are kept there.

    private static string EscapeSql(string value)
    {
        // Doubles single quotes for literals inside '...'. For example, it's becomes it''s. A null
        // input stays null.
        return value == null ? null : value.Replace("'", "''");
    }
}
