#region NAMESPACE
using System;
using System.ComponentModel;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb; 
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
#endregion

public partial class ProgressBar2 : System.Web.UI.Page
{
	protected System.Web.UI.HtmlControls.HtmlForm Form1;
	/// <summary>
	/// Not read anywhere on this page.
	/// </summary>
	private string Id;
	
	/// <summary>
	/// The page has no server-side behaviour; its content comes from the markup.
	/// </summary>
	private void Page_Load(object sender, System.EventArgs e)
	{

	}
    #region Web Form Designer generated code
	
	protected override void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		// InitializeComponent attaches Page_Load before base.OnInit raises the page's init events.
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
