using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial  class ProgressBar : System.Web.UI.UserControl
{
    private void Page_Load(object sender, System.EventArgs e)
    {
    }

    protected override void OnInit(EventArgs e)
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
        this.Load += new System.EventHandler(this.Page_Load);

    }

    public void SetProgress(int current, int max)
    {
        // Integer division happens before the value reaches the double, so 2 of 3 gives 66, not
        // 66.67. A max of 0 throws DivideByZeroException.
        double Percent = (current * 100) / max;
        string cur = Percent.ToString();
        // The text and bar are drawn only between 1 and 99 percent; at 0 or 100 the label keeps
        // whatever text it had before.
        if(!cur.Equals("0") && !cur.Equals("100"))
        {
            lblProgress.Text = cur + "% complete (" + current.ToString()+ " of " + max.ToString( ) + ")"; 
            lblProgress.Text = lblProgress.Text + "<TABLE cellspacing=0 cellpadding=0 border=1" + 
                " width=200><TR><TD bgcolor=#000066 width=" + cur.ToString() + 
                "%>&nbsp;</TD><TD bgcolor=#FFF7CE>&nbsp;</TD></TR></TABLE>";
        }
        
        // Both branches make the label visible.
        if (int.Parse(cur) < 10)
        {
            lblProgress.Visible = true;
        }
        else
        {
            lblProgress.Visible = true;
        }
        
    }
}
