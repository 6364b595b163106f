/*
 * Stamps the time on every request into one label and, on first load or on any of three button
 * clicks, into a second label, with two of the click handlers also asking the update panel to
 * refresh.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class TriggerTrial : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected Label uiPageTime;
    protected Label uiTime;
    protected Button uiInternalButton;
    protected UpdatePanel update;
    protected Button uiPostback;
    protected Button uiAsynch;
    protected HtmlForm form1;

    protected void Page_Init(object sender, EventArgs e)
    {
        // Handlers are attached in Init so that they are in place when ASP.NET raises postback
        // click events, which happens after Load.
        this.uiAsynch.Click += new EventHandler(uiAsynch_Click);
        this.uiPostback.Click += new EventHandler(uiPostback_Click);
        this.uiInternalButton.Click += uiInternalButton_Click;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        this.uiPageTime.Text = DateTime.Now.ToLongTimeString();

        // On later requests uiTime keeps its earlier value from view state unless a click handler
        // below overwrites it.
        if (!this.IsPostBack)
            this.uiTime.Text = DateTime.Now.ToLongTimeString();
    }

    /// <summary>
    /// Unlike the other two handlers, this one does not call Update on the panel.
    /// </summary>
    private void uiInternalButton_Click(object sender, EventArgs e)
    {
        this.uiTime.Text = "Internal @ " + DateTime.Now.ToLongTimeString();
    }

    private void uiPostback_Click(object sender, EventArgs e)
    {
        this.uiTime.Text = "Postback click @ " + DateTime.Now.ToLongTimeString();

        // refresh the partial rendering output inside the update panel
        this.update.Update();
    }

    private void uiAsynch_Click(object sender, EventArgs e)
    {
        this.uiTime.Text = "Asych click @ " + DateTime.Now.ToLongTimeString();

        // refresh the partial rendering output inside the update panel
        this.update.Update();
    }
}
