using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
public class Footer : System.Web.UI.Page
{
    #region Page Load
    private void Page_Load(object sender, System.EventArgs e)
    {
    }
    #endregion


    #region Web Form Designer generated code
    
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
	
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
}
