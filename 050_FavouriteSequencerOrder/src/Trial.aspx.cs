using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TriggerTrial : System.Web.UI.Page
{
	/// <summary>
	/// Handlers are wired here in Page_Init so they are attached before postback events are raised
	/// later in the page life cycle.
	/// </summary>
	protected void Page_Init(object sender, EventArgs e)
	{
		// Attach a delegate to detect the ASP.NET AJAX partial rendering button
		// click event, since it is located in a control that does not implement
		// the INamingContainer interface
		uiAsynch.Click += new EventHandler(uiAsynch_Click);

		// Attach a delegate to detect the simple postback button click event,
		// since it is located in a control that does not implement the
		// INamingContainer interface
		uiPostback.Click += new EventHandler(uiPostback_Click);

		// Attach a delegate to detect the form's internal button click event
		uiInternalButton.Click += new EventHandler(uiInternalButton_Click);
	}

	/// <summary>
	/// The page time changes on every request, full or partial, while uiTime is set only on the
	/// first request, so the two labels show which part of the page was redrawn.
	/// </summary>
	protected void Page_Load(object sender, EventArgs e)
	{
		// Display the (current) page load time
		uiPageTime.Text = DateTime.Now.ToLongTimeString();

		// Check for a postback
		if (!IsPostBack)
			// Set the initial date/time label
			uiTime.Text = DateTime.Now.ToLongTimeString();
	}

	private void uiInternalButton_Click(object sender, EventArgs e)
	{
		// Clicked the internal button - update the button click time
		uiTime.Text = "Internal @ " + DateTime.Now.ToLongTimeString();
	}

	private void uiPostback_Click(object sender, EventArgs e)
	{
		// Clicked the postback button - update the button click time
		uiTime.Text = "Postback click @ " + DateTime.Now.ToLongTimeString();
		// Force this update panel to update
		update.Update();
	}

	private void uiAsynch_Click(object sender, EventArgs e)
	{
		// Clicked the asynchronous update panel - update the button click time
		uiTime.Text = "Asych click @ " + DateTime.Now.ToLongTimeString();
		// Force this update panel to update
		update.Update();
	}
}
