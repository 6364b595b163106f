/*
 * Removes a user from the hierarchy and then lets the customers be reassigned. On first load,
 * deleteUserLinks finds the user's parent in ORGANIZATIONTREE, deletes the link, moves each of the
 * user's customer-division rows to that parent and deletes the UserMaster row. If the parent still
 * has children, the grid lists the parent's customer-division rows, each with a drop-down of type
 * '2' users under the same parent; otherwise the page redirects to UserMaster.aspx.
 * btnUpdate_Click writes each row's chosen user back as the salesman. parentId is set by
 * deleteUserLinks and read in Page_Load, so the delete must run first.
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
using System.Data.Odbc;

public class frmUserDeleteLinks : System.Web.UI.Page
{
    protected DataGrid grdCustUser;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected Button btnUpdate;
    protected HtmlForm Form2;

    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    OrganizationTree orgTree = new OrganizationTree();
    string user;
    string parentId;
    string query;
    string divisionId;
    OdbcDataReader reader;
    DataSet ds;

    private void Page_Load(object sender, EventArgs e)
    {
        // The userId query string is required; without it ToString on null throws on every
        // request, postbacks included.
        user = Request.QueryString["userId"].ToString();
        
        if (!Page.IsPostBack)
        {
            // Must come before the check below because it is the only place parentId is set.
            deleteUserLinks();

            // An empty parentId means the user had no parent, so nothing was deleted and the grid
            // stays unbound.
            if (parentId != "")
            {
                OdbcDataReader rd = orgTree.getImmediateUserChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                // HasRows is read before Close so the reader can be released before any redirect.
                bool hasRows = rd.HasRows;
                rd.Close();
            
                if (!hasRows)
                {
                    Response.Redirect("UserMaster.aspx");
                }
                else
                {

                    grdCustUser.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    grdCustUser.DataBind();

                    // Bind the newuser to the dropdown
                    for (int i = 0; i < grdCustUser.Items.Count; i++)
                    {
                        // Locates the drop-down by position, as the second control of the fifth
                        // cell; changing the column layout breaks this cast.
                        DropDownList ddlNewSalesman = (DropDownList)grdCustUser.Items[i].Cells[4].Controls[1];

                        // The same list of type '2' users whose ORGANIZATIONTREE parent is
                        // parentId is queried again for every grid row.
                        query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' "
                            + "AND USERMASTER.id IN (Select ORGANIZATIONTREE.userId From ORGANIZATIONTREE WHERE ORGANIZATIONTREE.parentId = '" + parentId + "' )";
                        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);

                        ddlNewSalesman.DataSource = ds;
                        ddlNewSalesman.DataTextField = "Name";
                        ddlNewSalesman.DataValueField = "Id";
                        ddlNewSalesman.DataBind();
                        // Placeholder at index 0; btnUpdate_Click ignores rows still on it.
                        ddlNewSalesman.Items.Insert(0, "Select New User");

                    }                     
                }
            }

            // Added for Pagination
            int PagingVal = System.Convert.ToInt32(Session["RowCount"]);
            // Session["RowCount"] gives the page size; a missing or zero value converts to 0 and
            // turns paging off.
            if (PagingVal > 0)
            {
                grdCustUser.AllowPaging = true;
                grdCustUser.PageSize = PagingVal;
            }
            else
            {
                grdCustUser.AllowPaging = false;
            }
        }

    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    // To DELETE USER's LINKS in TABLE, ORGANIZATIONTREE, CUSTOMERDIVISION, USERMASTER
    public void deleteUserLinks()
    {
        parentId = orgTree.getImmediateUserParent(ConfigurationSettings.AppSettings["ConnectionString"], user);

        if (parentId != "")
        {
            reader = orgTree.getImmediateUserChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

            // Walks the parent's children and acts only on the row whose parentId and userId both
            // match, so at most the rows for this user trigger deletion.
            while (reader.Read())
            {
                if (parentId == reader.GetValue(reader.GetOrdinal("parentId")).ToString() && user == reader.GetValue(reader.GetOrdinal("userId")).ToString())
                {
                    // Order is unlink from the tree, hand the customer-division rows to the
                    // parent, then delete the user row.
                    orgTree.DeleteFromOrganizationTree(ConfigurationSettings.AppSettings["ConnectionString"], user, parentId);

                    // Get all  the customers and divisions for the particular salesman to be updated
                    DataSet dsCustDivList = orgTree.getUserCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);

                    for (int i = 0; i < dsCustDivList.Tables[0].Rows.Count; i++)
                    {
                        // Rows with an empty CustomerId are skipped and keep their current
                        // salesman.
                        if (dsCustDivList.Tables[0].Rows[i]["CustomerId"].ToString() != "")
                        {
                            orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], dsCustDivList.Tables[0].Rows[i]["CustomerId"].ToString(), dsCustDivList.Tables[0].Rows[i]["divisionId"].ToString(), parentId);
                        }
                    }

                    orgTree.DeleteFromUserMaster(ConfigurationSettings.AppSettings["ConnectionString"], user);

                }
            }
            reader.Close();
        }
    }

    // Update button for updating the newly selected User into customerdivsion table

    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        DropDownList ddlNewSalesManId;
        string newSalamnId;
        string custId;

        foreach (DataGridItem dgItem in grdCustUser.Items)
        {
            // Found here by id "ddlNewUser" but by cell position in Page_Load; both must refer to
            // the same control.
            ddlNewSalesManId = (DropDownList)dgItem.FindControl("ddlNewUser");
            newSalamnId = ddlNewSalesManId.SelectedValue.ToString();
            // The customer id comes from the grid's DataKeys at this row's index.
            custId = grdCustUser.DataKeys[dgItem.ItemIndex].ToString();
            // The division id is read from the label in the fourth cell.
            Label divisionTxt = (Label)grdCustUser.Items[dgItem.ItemIndex].Cells[3].Controls[1];
            divisionId = divisionTxt.Text.ToString();

            // Updates only rows with a real choice (index above 0) and non-empty ids; rows left on
            // the placeholder are unchanged. Values are trimmed before writing.
            if (custId != "" && newSalamnId != "" && ddlNewSalesManId.SelectedIndex > 0 && divisionId != "")
            {
                orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], custId.Trim(), divisionId.Trim(), newSalamnId.Trim());
            }
        }
    }
}
