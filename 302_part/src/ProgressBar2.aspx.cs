/*
 * Page code with no logic: OnInit attaches a Page_Load handler that does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// This is progress bar panel design
/// </summary>
public partial class ProgressBar2 : System.Web.UI.Page
{
    string Id ;


    private void Page_Load(object sender, EventArgs e)
    {
       
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
}
