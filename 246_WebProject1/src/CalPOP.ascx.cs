/*
 * A date-entry user control: Page_Load makes its text box read-only and stores the box's client ID
 * in cnval, while StrDateValue reads and writes the box's text through Dval.
 */
namespace WebProject1
{
    using System;
    using System.Web;

    public class CalPOP : System.Web.UI.UserControl
    {
        protected string Dval;
        public string cnval;
        protected System.Web.UI.WebControls.TextBox CalPOPtxtBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            CalPOPtxtBox.Attributes.Add("readonly", "readonly");

            // cnval is empty until Page_Load has run.
            cnval = this.CalPOPtxtBox.ClientID.ToString();
        }

        public string StrDateValue
        { 
            set
            {
                Dval = value;
                CalPOPtxtBox.Text = Dval;
            }
            get
            {
                // Reads the box on every get, so a posted-back value replaces one set earlier.
                Dval = this.CalPOPtxtBox.Text;
                return Dval;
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
