/*
 * Sends the user to one of three area pages (split, merge or delete) as soon as the radio list
 * selection changes. OnInit wires both handlers before the base class runs its own init.
 */
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System;
using System.Web.UI.WebControls.WebParts;

public partial class AreaTreeOptions : System.Web.UI.Page
{
    private void Page_Load(object sender, EventArgs e)
    {
            
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.rdoAreaTreeOptions.SelectedIndexChanged += new System.EventHandler(this.rdoAreaTreeOptions_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    private void rdoAreaTreeOptions_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Indexes 0, 1 and 2 map to split, merge and delete; any other index leaves the page as it
        // is. The one-argument Redirect ends the response, so the later checks never run.
        if (rdoAreaTreeOptions.SelectedIndex == 0)
        {
            Response.Redirect("AreaSplit.aspx");
        }
        if (rdoAreaTreeOptions.SelectedIndex == 1)
        {
            Response.Redirect("AreaMerge.aspx");
        }
        if (rdoAreaTreeOptions.SelectedIndex == 2)
        {
            Response.Redirect("AreaDelete.aspx");
        }
    }

}
