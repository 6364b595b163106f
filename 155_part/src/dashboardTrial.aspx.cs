/*
 * Reads a fixed local HTML report file as bytes through WebClient on every page load, decodes it
 * as UTF-8 and shows the text in a label.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;

public partial class dashboardTrial : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {        
        string path = @"C:\ZalbenoSource\REPORTS\000000000010310_DASHBOARDHTML.html";
        Label1.Text = "";        
        WebClient client = new WebClient();
        byte[] b;
        b = (byte[])client.DownloadData(path);
        System.Text.UTF8Encoding temp = new System.Text.UTF8Encoding();
        Label1.Text = temp.GetString(b);
        
    }
}
