// Stand-in for skmMenu (a menu server control that no registry serves): the members the program calls.
// The menu renders its items as plain nested lists of links (an item's sub-items as a list inside it),
// and keeps its items in view state, since the pages fill it on the first request only.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace skmMenu
{
    [Serializable]
    public class MenuItem
    {
        public string Text = "";
        public string Url = "";
        public string Target = "";
        public string LeftImage = "";
        public string RightImage = "";
        public MenuItemCollection SubItems = new MenuItemCollection();

        internal void Render(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Li);
            if (LeftImage != "") Image(writer, LeftImage);
            if (Url != "")
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, Url);
                if (Target != "") writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(Text);
                writer.RenderEndTag();
            }
            else
                writer.WriteEncodedText(Text);
            if (RightImage != "") Image(writer, RightImage);
            SubItems.Render(writer);
            writer.RenderEndTag();
        }

        static void Image(HtmlTextWriter writer, string src)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Src, src);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }
    }

    [Serializable]
    public class MenuItemCollection : List<MenuItem>
    {
        internal void Render(HtmlTextWriter writer)
        {
            if (Count == 0) return;
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (MenuItem item in this) item.Render(writer);
            writer.RenderEndTag();
        }
    }

    public class Menu : WebControl
    {
        MenuItemCollection items = new MenuItemCollection();

        public Menu() : base(HtmlTextWriterTag.Div) { }

        public MenuItemCollection Items { get { return items; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            items.Render(writer);
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), items.Count > 0 ? items : null);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            if (state.Second != null) items = (MenuItemCollection)state.Second;
        }
    }
}
