/*
 * User control for a read-only date text box. Page_Load marks the box readonly and stores its
 * rendered client id in cnval for client script. StrDateValue reads and writes the box text and
 * keeps Dval in step with it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace WebProject1
{
    public partial class CalPOP : System.Web.UI.UserControl
    {
        protected string Dval;
        public string cnval;
        protected void Page_Load(object sender, EventArgs e)
        {
            CalPOPtxtBox.Attributes.Add("readonly", "readonly");
            // ClientID is the id as rendered in HTML, which differs from the server ID inside
            // naming containers.
            cnval = CalPOPtxtBox.ClientID.ToString();
        }

        public string StrDateValue
        {
            get
            {
                Dval = CalPOPtxtBox.Text;
                return Dval;
            }
            set
            {
                Dval = value;
                CalPOPtxtBox.Text = Dval;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
  }
