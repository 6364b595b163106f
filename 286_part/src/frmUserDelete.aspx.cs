/*
 * Fills a drop-down with users whose Type is '2' and whose id does not appear as a parentId in
 * ORGANIZATIONTREE. Next redirects to UserDeleteLinks.aspx with the selected id, and Back returns
 * to UserTreeOptions.aspx.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ASP;

public partial class frmUserDelete : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    String query;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // The list is loaded only on the first request; on postbacks the items come back from view
        // state, so the selection is kept.
        if (!this.Page.IsPostBack)
        {
            query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id NOT IN (Select ORGANIZATIONTREE.parentId From ORGANIZATIONTREE)";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlUserDelete.DataSource = ds;
            ddlUserDelete.DataTextField = "Name";
            ddlUserDelete.DataValueField = "Id";
            ddlUserDelete.DataBind();
            // The prompt is inserted after DataBind because binding replaces the items. Its value
            // equals its text, so choosing Next on the prompt sends the words Select User as
            // userId.
            ddlUserDelete.Items.Insert(0, "Select User");
        }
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnNext_Click(object sender, System.EventArgs e)
    {
        // SelectedValue is the Id column bound above.
        string userId = ddlUserDelete.SelectedValue.ToString();
        Response.Redirect("UserDeleteLinks.aspx?userId=" + userId);
    }

    private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("UserTreeOptions.aspx");
    }
}
