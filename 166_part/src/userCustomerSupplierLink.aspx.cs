/*
 * Creates a new user under a chosen base user in the organization tree. The first request lists
 * type '2' users that are not a parent in ORGANIZATIONTREE as base users. btnNext_Click reveals
 * the entry panel and fills the branch and area lists, and btnAdd_Click inserts the user and then
 * links it to the base user. pnlUser is hidden at the start of every request, so each handler that
 * should keep it open sets it visible again. btnNext1_Click and btnBack_Click leave the page by
 * redirect.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class frmUserSplit : System.Web.UI.Page
{
    OrganizationTree orgTree = new OrganizationTree();
    GenClass genObj = new GenClass();
    String query;
    bool loginStatus;
    
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Hidden on every request, including postbacks; btnNext_Click and btnAdd_Click show it
        // again.
        pnlUser.Visible = false;

        if (!Page.IsPostBack)
        {
            // Base users are type '2' users who do not yet appear as a parentId in the tree.
            query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id NOT IN (Select ORGANIZATIONTREE.parentId From ORGANIZATIONTREE)" ;
            DataSet dataSet = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlLowestUser.DataSource = dataSet;
            ddlLowestUser.DataTextField = "Name";
            ddlLowestUser.DataValueField = "Id";
            ddlLowestUser.DataBind();
            // Index 0 is a prompt; btnAdd_Click adds nothing while it is selected.
            ddlLowestUser.Items.Insert(0, "Select Base User");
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
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnNext1.Click += new System.EventHandler(this.btnNext1_Click);
        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnNext_Click(object sender, System.EventArgs e)
    {
        pnlUser.Visible = true;

        // DISTINCT because many users can share a branch; only branches that at least one user
        // belongs to are listed.
        query = "Select DISTINCT USERMASTER.BranchId,SUBGROUPMASTER.Name FROM SUBGROUPMASTER,USERMASTER WHERE GroupId = 'BRANCH' AND " +
            " SUBGROUPMASTER.id = USERMASTER.branchID ORDER BY SUBGROUPMASTER.Name";
        DataSet dataSet = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query) ;
        ddlBranch.DataSource = dataSet;
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "BranchId";
        ddlBranch.DataBind();

        ddlArea.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "SubGroupMaster where groupID='AREA' order by name");
        ddlArea.DataTextField = "Name";
        ddlArea.DataValueField = "id";
        ddlArea.DataBind();
    }

    private void btnNext1_Click(object sender, System.EventArgs e)
    {
        string userId = ddlLowestUser.SelectedValue.ToString().Trim();
        // The trimmed base user value is passed as the userId query string; with the prompt
        // selected, that value is the prompt text itself.
        Response.Redirect ("UserCustomerSupplierLink.aspx?userId="+userId);
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        if (ddlLowestUser.SelectedIndex == 0)
        {
            pnlUser.Visible = true;
            return;
        }
        // A new id is taken from USERMASTER.Id through GetNextID and FillZero with 15, and that
        // same id keys both inserts below.
        String id = genObj.FillZero(genObj.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "USERMASTER", "Id"),15);
        orgTree.Add(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], id,txtName.Text,txtAddress.Text,txtPin.Text,txtTelephone.Text,txtFax.Text,txtLogin.Text,
            txtPassword.Text,txtType.Text,txtEmail.Text, ddlBranch.SelectedValue.ToString(), loginStatus, ddlArea.SelectedValue.ToString());
        // The tree link is added after the user row so that it refers to an id that already
        // exists, tying the new user to the selected base user.
        orgTree.AddToOrganizationTree(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], id, ddlLowestUser.SelectedValue.ToString());
        pnlUser.Visible  = true;

        // Text boxes are cleared for the next entry, while the branch, area and base user
        // selections stay as they were.
        txtName.Text = "";
        txtAddress.Text = "";
        txtEmail.Text ="";
        txtFax.Text = "";
        txtLogin.Text = "";
        txtPassword.Text = "";
        txtPin.Text = "";
        txtTelephone.Text = "";
        txtType.Text = "";
    }

    private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("UserTreeOptions.aspx");
    }
}
