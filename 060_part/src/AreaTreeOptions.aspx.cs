/*
 * Shows a radio list of area-tree actions; changing the selection sends the user to the split,
 * merge or delete page, with the change handler wired up in OnInit.
 */
using System;
using System.Data.SqlClient;

using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using AjaxControlToolkit;

public partial class AreaTreeOptions : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.RadioButtonList rdoAreaTreeOptions;
    protected Header Header1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit so they are in place for this request's events.
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        rdoAreaTreeOptions.SelectedIndexChanged += new System.EventHandler(this.rdoAreaTreeOptions_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Index 0 goes to split, 1 to merge and 2 to delete; any other index, including -1 when
    /// nothing is selected, leaves the user on this page.
    /// </summary>
    protected void rdoAreaTreeOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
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
