/*
 * Redirect sends visitors lacking authentication or a session UserId to the Okta page or the HTML
 * login page, chosen by the IsOktaLogin app setting.
 */
using System;
using System.Web.Profile;
using System.Configuration;
using System.Web;
using System.Web.UI;


public class UserControl_RedirectToLogin : System.Web.UI.UserControl
{
	/// <summary>
	/// True only when the setting exists, is non-empty and parses as true; other text makes
	/// Convert.ToBoolean throw.
	/// </summary>
	public bool IsOktaLogin = ConfigurationManager.AppSettings["IsOktaLogin"] != null && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["IsOktaLogin"]) && Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

	protected new DefaultProfile Profile
	{
		get
		{
			return (DefaultProfile)Context.Profile;
		}
	}

	protected new ASP.global_asax ApplicationInstance
	{
		get
		{
			return (ASP.global_asax)Context.ApplicationInstance;
		}
	}

	protected void Page_OnInit(object sender, EventArgs e)
	{
	}

	public void Redirect()
	{
		if (IsOktaLogin && !Request.IsAuthenticated)
		{
			Response.Redirect("DefaultOkta.aspx");
		}
		// One-argument Response.Redirect ends the response, so this check runs only when no
		// redirect happened above.
		if (Session["UserId"] == null)
		{
			if (IsOktaLogin)
			{
				Response.Redirect("DefaultOkta.aspx");
			}
			else
			{
				Response.Redirect("DynamicLogin.html");
			}
		}
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		
	}
}
