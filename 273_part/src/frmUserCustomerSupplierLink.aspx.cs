/*
 * Moves the customer-division links of a base user to one of that user's child users. On the first
 * load, the grid is bound to the customer-division rows of the userId in the query string. Each
 * row's dropdown is filled with type '2' users whose organization tree parent is that base user,
 * with "Select New User" inserted first. On update, every row with a chosen user is passed to
 * UpdateCustomerDivisionSalesman, and the browser then goes to UserMaster.aspx.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;

public class frmUserCustomerSupplierLink : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.DataGrid grdCustArea;
    protected Smile.net.DataGridNavigator dgLeftNav;
	protected Smile.net.DataGridNavigator dgCenterNav;
	protected Smile.net.DataGridNavigator dgRightNav;
	protected System.Web.UI.WebControls.Button btnUpdate;
	protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private String user;
    private String query;
    private String divisionId;
    AreaTree areaTree = new AreaTree();
    GenClass genObj = new GenClass();
    private DataSet ds;
    OrganizationTree orgTree = new OrganizationTree();

    private void Page_Load(object sender, System.EventArgs e)
    {
        // The userId query-string value must be present, or ToString throws. The value "Select
        // Base User" leaves the grid unbound.
        user = Request.QueryString["userId"].ToString();
        if (!this.Page.IsPostBack)
        {
            if (user != "Select Base User")
            {
                grdCustArea.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);
                grdCustArea.DataBind();
                for (int i = 0; i < grdCustArea.Items.Count; i++)
                {
                    // The dropdown is found by position, at cell 4 and control 1 of each row. The
                    // same child-user query runs for every row.
                    DropDownList ddlNewUser = (DropDownList)grdCustArea.Items[i].Cells[4].Controls[1];
                    query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND " +
                            "USERMASTER.id IN (Select ORGANIZATIONTREE.userId From ORGANIZATIONTREE " +
                            "WHERE ORGANIZATIONTREE.parentId = '" + user.Replace("'", "''") + "' )";
                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlNewUser.DataSource = ds;
                    ddlNewUser.DataTextField = "Name";
                    ddlNewUser.DataValueField = "Id";
                    ddlNewUser.DataBind();
                    // Insert(0, string) makes "Select New User" both the text and the value, which
                    // btnUpdate_Click checks for.
                    ddlNewUser.Items.Insert(0, "Select New User");
                }
               
            }
            // A positive RowCount in the session turns on paging with that page size. A missing
            // value converts to 0, which turns paging off.
            int pgSize = Convert.ToInt32(Session["RowCount"]);
            if (pgSize > 0)
            {
                grdCustArea.AllowPaging = true;
                grdCustArea.PageSize = pgSize;
            }
            else
            {
                grdCustArea.AllowPaging = false;
            }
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
		this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
 

    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        foreach (DataGridItem dgItem in grdCustArea.Items)
        {
            DropDownList ddlNewUser = (DropDownList)dgItem.FindControl("ddlNewUser");
            String selectedUser = ddlNewUser.SelectedValue.ToString();
            String selectedUserId = grdCustArea.DataKeys[dgItem.ItemIndex].ToString();
            Label lblCustomerDivId = (Label)grdCustArea.Items[dgItem.ItemIndex].Cells[3].Controls[1];
            divisionId = lblCustomerDivId.Text.ToString();
            // A row is updated only when its key, its division label and a real chosen user are
            // all non-empty.
            if (selectedUserId != "" && selectedUser != "" && selectedUser != "Select New User" && divisionId != "")
            {
                orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], selectedUserId.Trim(),divisionId.Trim(), selectedUser.Trim());
            }
        }
        // Redirects only after every row has been processed.
        Response.Redirect("UserMaster.aspx");
    }
    
}
