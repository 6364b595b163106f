/*
 * Shows the text stored in Session["ErrorMessage"] on every load, and shows nothing when that
 * entry is missing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Net.Sockets;
using System.Net.Mail;
using System.Net.Mime;
using CLInterLib;

using System.Web.SessionState;
public partial class ErrorMessage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        lblErrorDetails.Text = (string)Session["ErrorMessage"];
    }
}
