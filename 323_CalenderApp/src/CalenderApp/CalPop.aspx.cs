using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;



namespace CalenderApp
{
    public partial class CalPop : System.Web.UI.Page
    {
        #region Declaration -----
        public string Cntlname;
        #endregion
        #region Events -------------

        protected void Page_Load(object sender, EventArgs e)
        {
            // The name of the opener form field to fill is taken from the cname query value; a
            // request without cname throws here.
            Cntlname = HttpContext.Current.Request.QueryString["cname"].ToString();
        }
        #endregion

        #region Other Methods----------
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
        /// <summary>
        /// Writes the chosen date back into the opener form field named by cname, in the same
        /// dd-MMM-yyyy form the report pages use, then closes the popup.
        /// </summary>
        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            //code to pop value to webpage code
            Response.Write("<script>window.opener.document.forms(0).elements(" + '"' + HttpUtility.JavaScriptStringEncode(Cntlname) + '"' + ").value='" + Calendar1.SelectedDate.ToString("dd-MMM-yyyy") + "'");
            Response.Write("\r" + "window.close() </script>");
        }
    }
}
