namespace CalenderApp
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// Pop-up calendar page. It expects a "cname" query value naming the opener's form field that
    /// should receive the picked date.
    /// </summary>
    public class CalPop : System.Web.UI.Page
    {
        public string Cntlname;
        protected System.Web.UI.WebControls.Calendar Calendar1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // A missing "cname" makes the indexer return null, so ToString throws and the page
            // fails on load.
            this.Cntlname = HttpContext.Current.Request.QueryString["cname"].ToString();
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }


        #endregion
        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            // The field name is JavaScript-encoded because it sits inside a quoted script string.
            // The date is written as day, short month and year, for example 05-Mar-2024.
            Response.Write("<script>window.opener.document.forms(0).elements(" + '"' + HttpUtility.JavaScriptStringEncode(Cntlname) + '"' + ").value='" + Calendar1.SelectedDate.ToString("dd-MMM-yyyy") + "'"); ;
            // This closes the script block opened above, so the two writes must stay in this
            // order.
            Response.Write('\r' + "window.close() </script>");
        }
    }
}
