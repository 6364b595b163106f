/*
 * Adds new users beneath a chosen leaf user. Page_Load lists Type '2' users that are not a parent
 * in ORGANIZATIONTREE. btnNext shows the entry panel and fills the branch and area lists. btnAdd
 * inserts a USERMASTER record and links it under the selected user; the other buttons redirect to
 * other pages.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Smile.net;

public class frmUserSplit : System.Web.UI.Page
{
	private string query;
	private OrganizationTree orgTree=new OrganizationTree();
	private GenClass genObj=new GenClass();
	/// <summary>
	/// Never assigned, so orgTree.Add always receives its default value, false.
	/// </summary>
	private bool loginStatus;
	protected System.Web.UI.WebControls.DropDownList ddlLowestUser;
	protected System.Web.UI.WebControls.Button btnNext;
	protected System.Web.UI.WebControls.Panel Panel1;
	protected System.Web.UI.WebControls.Label lblName;
	protected System.Web.UI.WebControls.TextBox txtName;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
	protected System.Web.UI.WebControls.Label lblAddress;
	protected System.Web.UI.WebControls.TextBox txtAddress;
	protected System.Web.UI.WebControls.Label lblPin;
	protected System.Web.UI.WebControls.TextBox txtPin;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
	protected System.Web.UI.WebControls.Label lblTelephone;
	protected System.Web.UI.WebControls.TextBox txtTelephone;
	protected System.Web.UI.WebControls.Label lblFax;
	protected System.Web.UI.WebControls.TextBox txtFax;
	protected System.Web.UI.WebControls.Label lblLogin;
	protected System.Web.UI.WebControls.TextBox txtLogin;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
	protected System.Web.UI.WebControls.Label lblPassword;
	protected System.Web.UI.WebControls.TextBox txtPassword;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
	protected System.Web.UI.WebControls.Label lblType;
	protected System.Web.UI.WebControls.TextBox txtType;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
	protected System.Web.UI.WebControls.Label lblEmail;
	protected System.Web.UI.WebControls.TextBox txtEmail;
	protected System.Web.UI.WebControls.Label Branch;
	protected System.Web.UI.WebControls.DropDownList ddlBranch;
	protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
	protected System.Web.UI.WebControls.Label lblArea;
	protected System.Web.UI.WebControls.DropDownList ddlArea;
	protected System.Web.UI.WebControls.RequiredFieldValidator ReqArea;
	protected System.Web.UI.WebControls.Button btnAdd;
	protected System.Web.UI.WebControls.Button btnNext1;
	protected System.Web.UI.WebControls.Label Label3;
	protected System.Web.UI.HtmlControls.HtmlGenericControl pnlUser;
	protected System.Web.UI.WebControls.Button btnBack;
	protected System.Web.UI.HtmlControls.HtmlForm Form1;

	private void Page_Load(object sender, System.EventArgs e)
	{
		// Hidden at the start of every request; Page_Load runs before click handlers, so only
		// handlers that set it visible again keep the panel showing.
		pnlUser.Visible=false;
		if (!Page.IsPostBack)
		{
			// Selects Type '2' users whose id never appears as a parentId, meaning users with no
			// children in the tree.
			query="SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id NOT IN (Select ORGANIZATIONTREE.parentId From ORGANIZATIONTREE)";
			DataSet ds=genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
			ddlLowestUser.DataSource=ds;
			ddlLowestUser.DataTextField="Name";
			ddlLowestUser.DataValueField="Id";
			ddlLowestUser.DataBind();
			// Inserted after binding, so index 0 is the placeholder, and btnAdd treats that index
			// as "no base user chosen". Its value is its own text.
			ddlLowestUser.Items.Insert(0,"Select Base User");
		}
	}

	override protected void OnInit(EventArgs e)
	{
		InitializeComponent();
		base.OnInit(e);
	}

		private void InitializeComponent()
		{    
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnNext1.Click += new System.EventHandler(this.btnNext1_Click);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

	/// <summary>
	/// Fills the branch list only with branches that some user references, each listed once and
	/// sorted by name. The area list comes from SubGroupMaster rows with groupID 'AREA'. Both lists
	/// are rebound on every click.
	/// </summary>
	private void btnNext_Click(object sender, System.EventArgs e)
	{	
		pnlUser.Visible=true;
		query="Select DISTINCT USERMASTER.BranchId,SUBGROUPMASTER.Name FROM SUBGROUPMASTER,USERMASTER WHERE GroupId = 'BRANCH' AND SUBGROUPMASTER.id = USERMASTER.branchID ORDER BY SUBGROUPMASTER.Name";
		DataSet ds=genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"",query);
		ddlBranch.DataSource=ds;
		ddlBranch.DataTextField="Name";
		ddlBranch.DataValueField="BranchId";
		ddlBranch.DataBind();
		ddlArea.DataSource=genObj.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"SubGroupMaster where groupID='AREA' order by name");
		ddlArea.DataTextField="Name";
		ddlArea.DataValueField="id";
		ddlArea.DataBind();
	}

	private void btnNext1_Click(object sender, System.EventArgs e)
	{
		// Passes the selected value in the query string; with the placeholder selected, the value
		// sent is the text "Select Base User".
		string strUserId=ddlLowestUser.SelectedValue.ToString().Trim();
		Response.Redirect("UserCustomerSupplierLink.aspx?userId="+strUserId);
	}

	private void btnAdd_Click(object sender, System.EventArgs e)
	{
		// With no base user chosen, the panel is shown again and nothing is saved.
		if(ddlLowestUser.SelectedIndex==0)
		{
			pnlUser.Visible=true;
			return;
		}
		// The new id is GetNextID over USERMASTER.Id, passed through FillZero with 15. The user
		// record is added before the tree link, which refers to this id as the child of the
		// selected base user.
		string strUserId=genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"],"USERMASTER","Id"),15);


		//Add To UserMaster
		orgTree.Add(ConfigurationSettings.AppSettings["ConnectionString"],strUserId,txtName.Text,txtAddress.Text,txtPin.Text,txtTelephone.Text,txtFax.Text,txtLogin.Text,txtPassword.Text,txtType.Text, txtEmail.Text, ddlBranch.SelectedValue.ToString(),loginStatus, ddlArea.SelectedValue.ToString());	
		//End of Add To UserMaster

		//Adding To Organization Tree
		orgTree.AddToOrganizationTree(ConfigurationSettings.AppSettings["ConnectionString"],strUserId,ddlLowestUser.SelectedValue.ToString());
		//End of Adding To Organization Tree

		pnlUser.Visible=true;
		//Clearing Text Fields
		txtName.Text="";
		// The text fields are cleared for the next entry, while the base user, branch and area
		// choices stay selected, so further users go under the same base user.
		txtAddress.Text="";
		txtEmail.Text="";
		txtFax.Text="";
		txtLogin.Text="";
		txtPassword.Text="";
		txtPin.Text="";
		txtTelephone.Text="";
		txtType.Text="";
		//End of Clearing Text Fields
	}

	private void btnBack_Click(object sender, System.EventArgs e)
	{
		Response.Redirect("UserTreeOptions.aspx");
	}
	
}
