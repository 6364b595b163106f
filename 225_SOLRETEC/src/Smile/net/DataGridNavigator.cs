/*
 * Renders first, previous, page-number, next and last links for a DataGrid located by its ID, and
 * turns the resulting postbacks into a Command event that carries the target page index. Every
 * setting is stored in ViewState, and a default is returned when it is unset. Rendering reads the
 * grid's CurrentPageIndex and PageCount to decide which links are enabled and which page numbers
 * appear. Each link posts back an argument ("FIRST", "PREV", "NEXT", "LAST" or "PAGE_n") that
 * RaisePostBackEvent converts into a page index. Nothing here changes the grid's page itself, so a
 * Command handler has to set CurrentPageIndex and rebind the grid.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SOLRETEC.net.Editors;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.ComponentModel;

namespace Smile.net
{
    [DefaultProperty("DataGridName"),
     DefaultEvent("Command")]
    public class DataGridNavigator : System.Web.UI.WebControls.WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// createButton handles only the first four values; any other value, including page, makes
        /// it return without writing anything.
        /// </summary>
        protected enum ButtonType
        {
            first,
            prev,
            next,
            last,
            page
        }

        /// <summary>
        /// Cache for the grid resolved by dgData, filled on first access so the lookup runs once
        /// per control instance.
        /// </summary>
        private DataGrid _dgData;

        #region |Properties|

        #region DataGridNavigator

        [Category("Appearance"),
         DefaultValue(7),
         Description("Number of pages to show in the Page UI.")]
        public int PageButtonCount
        {
            get
            {
                object Value = this.ViewState["PageButtonCount"];
                if (Value != null)
                {
                    return (int)Value;
                }
                return 7;
            }
            set
            {
                if (value >= 3 && value <= 21)
                {
                    this.ViewState["PageButtonCount"] = value;
                }
                else
                {
                    throw new ArgumentException("Wrong value. Plese enter number between 3 and 21.", "PageButtonCount");
                }
            }
        }

        #endregion

        #region Buttons

        [Category("Buttons"),
         DefaultValue(""),
         Description("The CssClass for all button links / images.")]
        public string ButtonsCssClass
        {
            get
            {
                object Value = this.ViewState["ButtonsCssClass"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["ButtonsCssClass"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue(""),
         Description("First button's image URL."),
         Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string FirstButtonImageUrl
        {
            get
            {
                object Value = this.ViewState["FirstButtonImageUrl"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["FirstButtonImageUrl"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue("first"),
         Description("First button's label.")]
        public string FirstButtonText
        {
            get
            {
                object Value = this.ViewState["FirstButtonText"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return "first";
            }
            set
            {
                this.ViewState["FirstButtonText"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue(""),
         Description("Previous button's image URL."),
         Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string PrevButtonImageUrl
        {
            get
            {
                object Value = this.ViewState["PrevButtonImageUrl"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["PrevButtonImageUrl"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue("previous"),
         Description("Previous button's label.")]
        public string PrevButtonText
        {
            get
            {
                object Value = this.ViewState["PrevButtonText"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return "previous";
            }
            set
            {
                this.ViewState["PrevButtonText"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue(""),
         Description("Next button's image URL."),
         Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string NextButtonImageUrl
        {
            get
            {
                object Value = this.ViewState["NextButtonImageUrl"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["NextButtonImageUrl"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue("next"),
         Description("Next button's label.")]
        public string NextButtonText
        {
            get
            {
                object Value = this.ViewState["NextButtonText"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return "next";
            }
            set
            {
                this.ViewState["NextButtonText"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue(""),
         Description("Last button's image URL."),
         Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string LastButtonImageUrl
        {
            get
            {
                object Value = this.ViewState["LastButtonImageUrl"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["LastButtonImageUrl"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue("last"),
         Description("Last button's label.")]
        public string LastButtonText
        {
            get
            {
                object Value = this.ViewState["LastButtonText"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return "last";
            }
            set
            {
                this.ViewState["LastButtonText"] = value.Trim();
            }
        }

        [Category("Buttons"),
         DefaultValue(true),
         Description("If TRUE, page buttons will be rendered.")]
        public bool ShowPageButtons
        {
            get
            {
                object Value = this.ViewState["ShowPageButtons"];
                if (Value != null)
                {
                    return (bool)Value;
                }
                return true;
            }
            set
            {
                this.ViewState["ShowPageButtons"] = value;
            }
        }

        #endregion

        #region Data

        [Category("Data"),
         DefaultValue(""),
         Description("DataGrid name to which connect the control."),
         Editor(typeof(SelectDataGrid), typeof(UITypeEditor))]
        public string DataGridName
        {
            get
            {
                object Value = this.ViewState["DataGridName"];
                if (Value != null)
                {
                    return (string)Value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["DataGridName"] = value.Trim();
            }
        }

        /// <summary>
        /// Key object for this event in the control's Events list; it is static so every instance
        /// uses the same key, while the handlers are stored per instance.
        /// </summary>
        private static readonly object EventCommand = new object();

        [Category("Action"),
         Description("OnCommand event")]
        public event CommandEventHandler Command
        {
            add { this.Events.AddHandler(EventCommand, value); }
            remove { this.Events.RemoveHandler(EventCommand, value); }
        }

        #endregion

        #endregion

        #region |Private|

        /// <summary>
        /// Looks the grid up first on the page and then inside the master page's
        /// ContentPlaceHolder1, then caches the result. It throws an HttpException when
        /// DataGridName is empty or no control is found. A control with that ID that is not a
        /// DataGrid causes an InvalidCastException from the cast.
        /// </summary>
        private DataGrid dgData
        {
            get
            {
                if (this.DataGridName.Length == 0)
                {
                    throw new System.Web.HttpException(String.Format("{0}.DataGridName : property can't be null.", this.ID));
                }
                if (this._dgData == null)
                {
                    this._dgData = (System.Web.UI.WebControls.DataGrid)this.Page.FindControl(DataGridName);
                    if (this._dgData == null)
                    {
                        if (this.Page.Master != null && this.Page.Master.FindControl("ContentPlaceHolder1") != null)
                        {
                            this._dgData = (System.Web.UI.WebControls.DataGrid)this.Page.Master.FindControl("ContentPlaceHolder1").FindControl(DataGridName);
                        }
                        if (this._dgData == null)
                        {
                            throw new System.Web.HttpException(String.Format("{0}.DataGridName : Couldn't find assigned object '{1}'.", this.ID, this.DataGridName));
                        }
                    }
                }
                return this._dgData;
            }
        }

        #endregion

        #region |Protected members|

        #region Events

        protected virtual void OnCommand(CommandEventArgs e)
        {
            // Handlers are fetched from the Events list on each raise; with no subscribers nothing
            // happens.
            CommandEventHandler CommandEventHandlr = (CommandEventHandler)this.Events[EventCommand];
            if (CommandEventHandlr != null)
            {
                CommandEventHandlr(this, e);
            }
        }

        #endregion

        #endregion

        #region |IPostBackEventHandler Members|

        /// <summary>
        /// Maps the postback argument to a zero-based target page. With CurrentPageIndex 2 and
        /// PageCount 5, PREV gives 1, NEXT gives 3 and LAST gives 4. On page 4, NEXT stays at 4.
        /// With PageCount 0, NEXT and LAST both give 0 through Math.Max. Unrecognised arguments
        /// raise no event.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            switch (eventArgument)
            {
                case "FIRST":
                    this.OnCommand(new CommandEventArgs("FIRST", 0));
                    break;
                case "PREV":
                    this.OnCommand(new CommandEventArgs("PREV", this.dgData.CurrentPageIndex != 0 ? this.dgData.CurrentPageIndex - 1 : 0));
                    break;
                case "NEXT":
                    this.OnCommand(new CommandEventArgs("NEXT", (this.dgData.CurrentPageIndex < (this.dgData.PageCount - 1)) ? this.dgData.CurrentPageIndex + 1 : Math.Max(this.dgData.PageCount - 1, 0)));
                    break;
                case "LAST":
                    this.OnCommand(new CommandEventArgs("LAST", Math.Max(this.dgData.PageCount - 1, 0)));
                    break;
                default:
                    if (eventArgument.StartsWith("PAGE_"))
                    {
                        // Remove(0, 5) strips the "PAGE_" prefix, so "PAGE_3" yields 3. A
                        // non-numeric remainder makes Convert.ToInt32 throw a FormatException, and
                        // the number is not checked against PageCount.
                        int pgNum = Convert.ToInt32(eventArgument.Remove(0, 5));
                        this.OnCommand(new CommandEventArgs("PAGE", pgNum));
                    }
                    break;
            }

        }

        #endregion

        #region |Overriden methods|

        #region RenderMethods

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Page != null)
            {
                // Throws unless the control sits inside a server-side form, which the postback
                // links need in order to submit.
                this.Page.VerifyRenderingInServerForm(this);
            }
            // The base WebControl writes the outer tag with its style attributes and calls
            // RenderContents for the inner markup.
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            this.createButton(writer, ButtonType.first);
            this.createButton(writer, ButtonType.prev);
            if (this.ShowPageButtons)
            {
                // Non-breaking spaces separate the page numbers from the previous and next
                // buttons.
                writer.Write("&nbsp;");
                this.createPageButtons(writer);
                writer.Write("&nbsp;");
            }
            this.createButton(writer, ButtonType.next);
            this.createButton(writer, ButtonType.last);
        }

        #endregion

        #endregion

        #region |Virtual methods|

        /// <summary>
        /// First and previous are enabled only when CurrentPageIndex is not 0. Next and last are
        /// enabled only when CurrentPageIndex is below PageCount - 1. With PageCount 0 the
        /// comparison is 0 &lt; -1, so next and last stay disabled.
        /// </summary>
        protected virtual void createButton(HtmlTextWriter writer, ButtonType buttonType)
        {
            string Text, ImgUrl;
            string Argument;
            bool Enable;
            switch (buttonType)
            {
                case ButtonType.first:
                    {
                        Text = this.FirstButtonText;
                        ImgUrl = this.FirstButtonImageUrl;
                        Argument = "FIRST";
                        Enable = this.dgData.CurrentPageIndex != 0;
                    }
                    break;
                case ButtonType.prev:
                    {
                        Text = this.PrevButtonText;
                        ImgUrl = this.PrevButtonImageUrl;
                        Argument = "PREV";
                        Enable = this.dgData.CurrentPageIndex != 0;
                    }
                    break;
                case ButtonType.next:
                    {
                        Text = this.NextButtonText;
                        ImgUrl = this.NextButtonImageUrl;
                        Argument = "NEXT";
                        Enable = this.dgData.CurrentPageIndex < this.dgData.PageCount - 1;
                    }
                    break;
                case ButtonType.last:
                    {
                        Text = this.LastButtonText;
                        ImgUrl = this.LastButtonImageUrl;
                        Argument = "LAST";
                        Enable = this.dgData.CurrentPageIndex < this.dgData.PageCount - 1;
                    }
                    break;
                default:
                    return;
            }

            // A button with neither a label nor an image is skipped entirely, including its
            // trailing space.
            if (Text.Length == 0 && ImgUrl.Length == 0)
            {
                return;
            }

            if (Enable)
            {
                // The generated client hyperlink posts back to this control with Argument, which
                // comes back through RaisePostBackEvent.
                writer.AddAttribute(HtmlTextWriterAttribute.Href,
                    this.Page.GetPostBackClientHyperlink(this, Argument));
            }
            else
            {
                // A disabled button gets no href, so clicking it does not post back.
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled,
                    "disabled");
            }

            if (this.ButtonsCssClass.Length > 0)
            {
                // Attributes queued with AddAttribute attach to the next RenderBeginTag, so they
                // must come before the anchor tag is opened.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, this.ButtonsCssClass, true);
            }

            writer.RenderBeginTag(HtmlTextWriterTag.A);

            if (ImgUrl.Length != 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ImgUrl, true);
                // The button text doubles as alt text, so an image button still has a textual
                // label.
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, Text);
                writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Align, "baseline");
                if (this.ButtonsCssClass.Length > 0)
                {
                    // The class is queued again because the anchor's queued attributes were
                    // consumed when its tag was opened.
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, this.ButtonsCssClass, true);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            else
            {
                writer.Write(Text);
            }

            writer.RenderEndTag();
            writer.Write("&nbsp;");

        }

        /// <summary>
        /// Draws a window of PageButtonCount page numbers centred on the current page and clamped
        /// to the valid range. With 7 buttons, current index 10 and PageCount 12, firstPage starts
        /// at 7; since 7 + 7 &gt; 12 it moves to 5, so pages 6 to 12 are shown. With current index
        /// 1, firstPage is -2 and is raised to 0.
        /// </summary>
        protected virtual void createPageButtons(HtmlTextWriter writer)
        {
            if (this.dgData == null)
            {
                return;
            }

            // A grid with no pages shows a single dash in place of the numbers.
            if (this.dgData.PageCount == 0)
            {
                writer.Write("-");
                return;
            }

            int buttonsCount = this.PageButtonCount;
            int middlePage = buttonsCount / 2;
            int firstPage = this.dgData.CurrentPageIndex - middlePage;

            if ((firstPage + buttonsCount) > this.dgData.PageCount)
                firstPage = this.dgData.PageCount - buttonsCount;
            // Needed when PageCount is smaller than the window: with 3 pages and 7 buttons, 3 - 7
            // gives -4, which is clamped to 0.
            if (firstPage < 0)
                firstPage = 0;

            for (int pg = firstPage; pg < (firstPage + buttonsCount); pg++)
            {
                // Stops the loop once the window runs past the last page, as in the 3-page case
                // where only pages 1 to 3 are drawn.
                if (pg >= this.dgData.PageCount)
                {
                    break;
                }
                // The current page is rendered as a label without a link, so it cannot be
                // requested again; the displayed numbers are one-based.
                if (pg == this.dgData.CurrentPageIndex)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, (pg + 1).ToString());
                    if (this.ButtonsCssClass.Length > 0)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, this.ButtonsCssClass, true);
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Label);
                    writer.Write((pg + 1).ToString());
                    writer.RenderEndTag();
                }
                else
                {
                    // The postback argument carries the zero-based index pg, while the visible
                    // text and title show pg + 1.
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, "PAGE_" + pg.ToString()));
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, (pg + 1).ToString());
                    if (this.ButtonsCssClass.Length > 0)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, this.ButtonsCssClass, true);
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write((pg + 1).ToString());
                    writer.RenderEndTag();
                }
                writer.Write("&nbsp;");
            }

        }

        #endregion
    }
}
