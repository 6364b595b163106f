/*
 * Lists users that may be deleted in a drop-down on the first load and forwards the selected id to
 * frmUserDeleteLinks.aspx, or returns to UserTreeOptions.aspx. The list is filled only on the
 * first request, so on postbacks btnNext_Click reads the selection from the restored control.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class frmUserDelete : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private string query;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.DropDownList ddlUserDelete;
    protected System.Web.UI.WebControls.Button btnNext;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
        if (Page.IsPostBack == false)
        {
            //query to find userids with no childs
            query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id NOT IN (Select ORGANIZATIONTREE.parentId From ORGANIZATIONTREE)";
            // FillCombo gets an empty second argument and the full query; the returned DataSet
            // binds its first table with Name as text and Id as value.
            DataSet dsUser = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlUserDelete.DataSource = dsUser;
            ddlUserDelete.DataTextField = "Name";
            ddlUserDelete.DataValueField = "Id";
            ddlUserDelete.DataBind();
            // The prompt is inserted after DataBind so binding does not clear it; its text and
            // value are both "Select User".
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

    
    private void InitializeComponent()
    {    
        this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
   #endregion
    
    private void btnNext_Click(object sender, System.EventArgs e)
    {
        // The chosen id is passed in the query string, so frmUserDeleteLinks.aspx receives whatever
        // value is selected, including the prompt item's.
        string userId = ddlUserDelete.SelectedValue.ToString();
        Response.Redirect("frmUserDeleteLinks.aspx?userId="+userId);
    }

    private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("UserTreeOptions.aspx");
    }
}
