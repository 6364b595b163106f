/*
 * Code-behind with an empty Page_Load, so the page renders its markup with no server-side logic of
 * its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;


[CLSCompliant(false)]
public partial class Manual : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

}
