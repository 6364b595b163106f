/*
 * Loads a fixed HTML report file from disk on each page load and shows its content as the text of
 * one label.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Net;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text;


public partial class dashboardTrial : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        byte[] result;

        string url = "C:\\EspiritSource\\REPORTS\\000000000010310_DASHBOARDHTML.html";

        Label1.Text = "";
        WebClient client = new WebClient();
        // WebClient accepts a local file path, so DownloadData returns the file's raw bytes, which
        // are then decoded as UTF-8.
        result = client.DownloadData(url);
        UTF8Encoding enc = new UTF8Encoding();
        Label1.Text = enc.GetString(result);
    }
}
