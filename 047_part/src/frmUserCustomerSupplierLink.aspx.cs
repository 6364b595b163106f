/*
 * Lets a user reassign the customer-division links of the user named in the query string. The
 * first load binds those links to a grid and fills each row's drop-down with type-2 users whose
 * organisation-tree parent is that user, with a placeholder in the first slot. The update button
 * walks the grid, reassigns every row where a real user was picked, then redirects to
 * UserMaster.aspx.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.Odbc;
using System.Configuration;
using Smile.net;

public class frmUserCustomerSupplierLink : System.Web.UI.Page
{
    private string user;
    private string query;
    private string divisionId;
    GenClass genObj = new GenClass();
    OrganizationTree orgTree = new OrganizationTree();
    DataSet ds = null;

    AreaTree areaTree = new AreaTree();

    protected DataGrid grdCustArea;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected Button btnUpdate;
    protected HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {

        user = Request.QueryString["userId"].ToString();

        if (!Page.IsPostBack)
        {


            // The literal "Select Base User" means no user was chosen, and the grid is left
            // unbound.
            if (user != "Select Base User")
            {
                grdCustArea.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);
                grdCustArea.DataBind();

                for (int i = 0; i < grdCustArea.Items.Count; i++)
                {
                    // The cast expects a DropDownList as the second control of the fifth cell;
                    // changing that template cell breaks it. The same user list is queried once
                    // per row.
                    DropDownList ddlArea = (DropDownList)grdCustArea.Items[i].Cells[4].Controls[1];
                    query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id IN (Select ORGANIZATIONTREE.userId From ORGANIZATIONTREE WHERE ORGANIZATIONTREE.parentId = '" + user.Replace("'", "''") + "' )";
                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlArea.DataSource = ds;
                    ddlArea.DataTextField = "Name";
                    ddlArea.DataValueField = "Id";
                    ddlArea.DataBind();
                    // Rows left on this placeholder keep their salesman, because the update
                    // requires a SelectedIndex above 0.
                    ddlArea.Items.Insert(0, "Select New User");
                }
            }

            // A missing or zero RowCount in session converts to 0 and turns paging off.
            int l = Convert.ToInt32(Session["RowCount"]);

            if (l > 0)
            {
                grdCustArea.AllowPaging = true;
                grdCustArea.PageSize = l;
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
            DropDownList ddlArea = (DropDownList)dgItem.FindControl("ddlNewUser");            
            string newUserId = ddlArea.SelectedValue.ToString();
            // The customer id comes from the grid's DataKeys and the division id from the label in
            // the fourth cell.
            string customerId = grdCustArea.DataKeys[dgItem.ItemIndex].ToString();
            Label lblDivId = (Label)grdCustArea.Items[dgItem.ItemIndex].Cells[3].Controls[1];
            divisionId = lblDivId.Text.ToString();
            // A row is updated only when the customer, division and new user are all non-empty and
            // a real user is selected.
            if (customerId != "" && newUserId != "" && divisionId != "" && ddlArea.SelectedIndex > 0)
            {
                orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], customerId.Trim(), divisionId.Trim(), newUserId.Trim());
            }
          
        }
        // The redirect happens after every row has been processed.
        Response.Redirect("UserMaster.aspx");

    }
}
