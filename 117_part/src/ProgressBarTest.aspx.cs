/*
 * Defines the ProgressBar2 page. Its Load handler is empty, and OnInit attaches that handler, so
 * loading the page does nothing beyond the base page lifecycle.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ProgressBar2 : System.Web.UI.Page
{
    private string Id;

    private void Page_Load(object sender, System.EventArgs e)
    {
    }
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }

}
