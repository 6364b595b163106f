/*
 * Removes the user named by the userId query string from under its immediate parent in the
 * organization tree, then lets the parent's customer divisions be reassigned. On first load
 * deleteUserLinks runs and stores parentId; if the parent has no remaining children the page
 * redirects to UserMaster.aspx, otherwise grdCustUser lists the parent's customer divisions, each
 * with a dropdown of the parent's type '2' child users. btnUpdate_Click reassigns every row whose
 * dropdown holds a real choice.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration ;
using Smile.net;

public class frmUserDeleteLinks : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.DataGrid grdCustUser;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form2;


    #region Local Variable
    private string user;
    private string parentId;
    private string query;
    private string divisionId;
    private GenClass genObj = new GenClass();
    private AreaTree areaTree = new AreaTree();
    private OrganizationTree orgTree = new OrganizationTree();
    private OdbcDataReader reader;
    private DataSet ds;

    #endregion
    #region Page_Load
    private void Page_Load(object sender, System.EventArgs e)
    {
        // userId must be present in the query string; every step below works on this id.
        user = Request.QueryString["userId"].ToString();
        if (!(this.Page.IsPostBack))
        {
            deleteUserLinks();//delete links
            // parentId is set by deleteUserLinks, so that call must come first; an empty parent
            // means nothing was deleted and no grid is shown.
            if (parentId != "")
            {
                OdbcDataReader dr = orgTree.getImmediateUserChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                // HasRows is read before Close because a closed reader cannot report it.
                bool hasRows = dr.HasRows;
                dr.Close();
                if (!hasRows)
                {
                    Response.Redirect("UserMaster.aspx");
                }
                else
                {
                    grdCustUser.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    grdCustUser.DataBind();
                    // Bind the new user combo box of each row
                    for (int i = 0; i < grdCustUser.Items.Count; i++)
                    {
                        // The dropdown is taken by position, the second control in the fifth cell,
                        // so this depends on the grid template's layout.
                        DropDownList cmb = (DropDownList)grdCustUser.Items[i].Cells[4].Controls[1];

                        // The list depends only on parentId, so every row receives the same set of
                        // type '2' users under the parent.
                        query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER" +
                                " WHERE USERMASTER.Type = '2'" +
                                " AND USERMASTER.id IN" +
                                " (Select ORGANIZATIONTREE.userId" +
                                " From ORGANIZATIONTREE" +
                                " WHERE ORGANIZATIONTREE.parentId = '" + parentId + "' )";

                        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        cmb.DataSource = ds;
                        cmb.DataTextField = "Name";
                        cmb.DataValueField = "Id";
                        cmb.DataBind();

                        // The prompt at index 0 is what btnUpdate_Click skips by requiring
                        // SelectedIndex above 0.
                        cmb.Items.Insert(0, "Select New User");
                      
                    }
                }
            }
            // A missing RowCount converts to 0 and turns paging off; a positive value becomes the
            // page size.
            int rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                grdCustUser.AllowPaging = true;
                grdCustUser.PageSize = rowcount;
            }
            else
            {
                grdCustUser.AllowPaging = false;
            }
        }

    }
    #endregion
    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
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
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    #region user defined methods
    public void deleteUserLinks()
    {
        // An empty result means the user has no parent, and the method then does nothing.
        parentId = orgTree.getImmediateUserParent(ConfigurationSettings.AppSettings["ConnectionString"], user);//get the parentId of the user

        if (parentId != "")
        {
            reader = orgTree.getImmediateUserChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
            while (reader.Read())
            {
                // Acts only on the child row pairing this parent with this user, that is, when the
                // user is an immediate child.
                if (parentId == reader.GetValue(reader.GetOrdinal("parentId")).ToString() && user == reader.GetValue(reader.GetOrdinal("userId")).ToString())
                {
                    orgTree.DeleteFromOrganizationTree(ConfigurationSettings.AppSettings["ConnectionString"], user, parentId);// delete from organizationtree
                    // Customer Division
                    DataSet objCustomerDivisionSet = orgTree.getUserCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);
                    // Each of the user's customer divisions with a non-empty CustomerId is handed
                    // to the parent before the user record is deleted.
                    for (int rowCtr = 0; rowCtr < objCustomerDivisionSet.Tables[0].Rows.Count; rowCtr++)
                    {
                        if (objCustomerDivisionSet.Tables[0].Rows[rowCtr]["CustomerId"].ToString() != "")
                        {
                            orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], objCustomerDivisionSet.Tables[0].Rows[rowCtr]["CustomerId"].ToString(), objCustomerDivisionSet.Tables[0].Rows[rowCtr]["divisionId"].ToString(), parentId);
                        }
                    }
                    orgTree.DeleteFromUserMaster(ConfigurationSettings.AppSettings["ConnectionString"], user);// delete the user
                }
            }
            reader.Close();
        }
    }
    #endregion

    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        foreach (DataGridItem dgItem in grdCustUser.Items)
        {
            // Rows are handled independently; rows left on the prompt or with an empty customer,
            // user or division are skipped.
            DropDownList cmb = (DropDownList)dgItem.FindControl("ddlNewUser");
            string newUserId = cmb.SelectedValue.ToString();
            string customerId = grdCustUser.DataKeys[dgItem.ItemIndex].ToString();
            // The division id comes from the label in the fourth cell and the customer id from the
            // row's data key; both are trimmed before the update.
            Label labelDivision = (Label)grdCustUser.Items[dgItem.ItemIndex].Cells[3].Controls[1];
            divisionId = labelDivision.Text.ToString();

            if (customerId != "" && newUserId != "" && cmb.SelectedIndex > 0 && divisionId != "")
            {
                orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], customerId.Trim(), divisionId.Trim(), newUserId.Trim());
            }
        }
    }
}
