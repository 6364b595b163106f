using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

/// <summary>
///    Used to split, merge, and delete users in Entry Forms.
/// </summary>
public partial class UserTreeOptions : System.Web.UI.Page
{

	/// <summary>
    /// Function of Page_Load()
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
	private void Page_Load(object sender, System.EventArgs e)
	{
			
	}

	#region Web Form Designer generated code
	/// <summary>
	/// Function of OnInit()
	/// </summary>
	/// <param name="e"></param>
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}
	
	/// <summary>
    /// Function of InitializeComponent()
	/// </summary>
	private void InitializeComponent()
	{    
        this.rdoUserOptions.SelectedIndexChanged += new System.EventHandler(this.rdoUserOptions_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	/// <summary>
	/// Function od rdoUserOptions_SelectedIndexChanged()
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void rdoUserOptions_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// Index 0 opens the split page, index 1 the merge page and index 2 the delete page.
		// Response.Redirect ends the response, so only one of these checks can take effect.
		if(this.rdoUserOptions.SelectedIndex == 0)
		{
			Response.Redirect("UserSplit.aspx");
		}
		if(this.rdoUserOptions.SelectedIndex == 1)
		{
			Response.Redirect("UserMerge.aspx");
		}
		if(this.rdoUserOptions.SelectedIndex == 2)
		{
			Response.Redirect("UserDelete.aspx");
		}
	}
}
