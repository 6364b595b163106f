// Stand-in for AjaxControlToolkit's Accordion and AccordionPane: the accordion renders each pane's
// header and content, the selected pane's content shown; clicking a header shows its pane, and the
// selected index comes back with the next postback. Commands of controls in the panes are raised as
// ItemCommand.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    // Markup puts the panes inside <Panes>; that tag itself is dropped.
    [ParseChildren(false), PersistChildren(true)]
    public class Accordion : WebControl, IPostBackDataHandler
    {
        static readonly object ItemCommandKey = new object();

        public Accordion() : base(HtmlTextWriterTag.Div) { }

        // The panes (AccordionPane controls) in order.
        public ControlCollection Panes => Controls;

        public int SelectedIndex { get => ViewState["SelectedIndex"] as int? ?? 0; set => ViewState["SelectedIndex"] = value; }

        public string HeaderCssClass { get => (string)ViewState["HeaderCssClass"] ?? ""; set => ViewState["HeaderCssClass"] = value; }
        public string HeaderSelectedCssClass { get => (string)ViewState["HeaderSelectedCssClass"] ?? ""; set => ViewState["HeaderSelectedCssClass"] = value; }
        public string ContentCssClass { get => (string)ViewState["ContentCssClass"] ?? ""; set => ViewState["ContentCssClass"] = value; }

        public event CommandEventHandler ItemCommand { add => Events.AddHandler(ItemCommandKey, value); remove => Events.RemoveHandler(ItemCommandKey, value); }

        protected override void AddParsedSubObject(object obj)
        {
            if (obj is AccordionPane) Controls.Add((Control)obj);
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            if (!(args is CommandEventArgs command)) return false;
            (Events[ItemCommandKey] as CommandEventHandler)?.Invoke(this, command);
            return true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Scripts.Register(this, null);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"" + SelectedIndex + "\" />");
            for (int i = 0; i < Panes.Count; i++)
            {
                if (!(Panes[i] is AccordionPane pane) || !pane.Visible) continue;
                bool selected = i == SelectedIndex;
                string headerClass = selected && HeaderSelectedCssClass != "" ? HeaderSelectedCssClass : HeaderCssClass;
                writer.Write("<div class=\"" + headerClass + "\" style=\"cursor:pointer\" onclick=\"ajaxPane('" + ClientID + "'," + i + ")\">");
                pane.HeaderContainer.RenderControl(writer);
                writer.Write("</div><div data-pane=\"" + i + "\" class=\"" + ContentCssClass + "\"" + (selected ? "" : " style=\"display:none\"") + ">");
                pane.ContentContainer.RenderControl(writer);
                writer.Write("</div>");
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (int.TryParse(postCollection[postDataKey], out int index)) SelectedIndex = index;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }

    // A pane of an Accordion: a header and a content, from its Header and Content templates or the
    // controls the page adds to HeaderContainer and ContentContainer.
    [ParseChildren(true), PersistChildren(false)]
    public class AccordionPane : WebControl
    {
        ITemplate header, content;

        public AccordionPane()
        {
            Controls.Add(HeaderContainer);
            Controls.Add(ContentContainer);
        }

        [Browsable(false)]
        public Control HeaderContainer { get; } = new Control();

        [Browsable(false)]
        public Control ContentContainer { get; } = new Control();

        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate Header
        {
            get => header;
            set { header = value; value?.InstantiateIn(HeaderContainer); }
        }

        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate Content
        {
            get => content;
            set { content = value; value?.InstantiateIn(ContentContainer); }
        }
    }
}
