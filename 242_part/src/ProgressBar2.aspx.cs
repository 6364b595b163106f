/*
 * Page whose Load handler is empty; OnInit calls InitializeComponent, which hooks Page_Load to
 * Load, and then runs the base initialization.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Sql;
using System.Data.SqlClient;


public partial class ProgressBar2 : System.Web.UI.Page
{
    private string Id;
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
