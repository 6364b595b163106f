/*
 * Writes only its Text value to the page, with no surrounding tag or attributes, because Render is
 * overridden. Text is held in a plain field rather than ViewState, so this code does not carry it
 * across postbacks.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace prjGridNavigator
{
    [DefaultProperty("Text"),
     ToolboxData("<{0}:WebCustomControl1 runat=server></{0}:WebCustomControl1>")]
    public class WebCustomControl1 : System.Web.UI.WebControls.WebControl
    {
        private string text;

        [Bindable(true),
         Category("Appearance"),
         DefaultValue("")]
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        protected override void Render(HtmlTextWriter output)
        {
            output.Write(this.Text);
        }
    }
}
