/*
 * Lets a user move the customer divisions under a base user to another salesman. On first load,
 * the grid is filled with the divisions for the userId query-string value. Each row gets a
 * drop-down of type-2 users whose ORGANIZATIONTREE parent is that base user, and paging follows
 * the session RowCount. On Update, each row whose choice, data key and division label are all set
 * is saved through orgTree, then the browser goes to UserMaster.aspx.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;


public partial class frmUserCustomerSupplierLink : System.Web.UI.Page
{
    #region ControlDefinition
    protected System.Web.UI.WebControls.DataGrid grdCustArea;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    #endregion
    AreaTree areaTree = new AreaTree();

    GenClass genObj = new GenClass();
    OrganizationTree orgTree = new OrganizationTree();

    DataSet ds;
    string user;
    string query;
    string divisionId;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Every request needs a userId query-string value; if it is absent, ToString is called on
        // null and throws.
        user = Request.QueryString["userId"].ToString();

        if (!(this.Page.IsPostBack))
        {
            // With the placeholder value the grid stays unbound, so the loop below finds no rows.
            if (user != "Select Base User")
            {
                grdCustArea.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);
                grdCustArea.DataBind();

                //Data Bound to Drop Down at each rows
                for (int i = 0; i < grdCustArea.Items.Count; i++)
                {
                    // This cast needs the drop-down to be the second control in cell 4, while
                    // btnUpdate_Click finds it by the ID ddlNewUser. Both must point to the same
                    // control.
                    DropDownList ddl = (DropDownList)grdCustArea.Items[i].Cells[4].Controls[1];

                    // The query does not depend on the row, so every drop-down gets the same list.
                    // Single quotes in user are doubled so the value stays inside the SQL literal.
                    query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id IN (Select ORGANIZATIONTREE.userId From ORGANIZATIONTREE WHERE ORGANIZATIONTREE.parentId = '" + user.Replace("'", "''") + "' )";
                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);

                    ddl.DataSource = ds;
                    ddl.DataTextField = "Name";
                    ddl.DataValueField = "Id";
                    ddl.DataBind();
                    // The placeholder is inserted after binding, so it becomes the first item. Its
                    // value equals its text, which btnUpdate_Click tests for.
                    ddl.Items.Insert(0, "Select New User");
                }
            }

            // A missing or zero RowCount converts to 0 and turns paging off.
            int PageCount = Convert.ToInt32(Session["RowCount"]);
            if (PageCount > 0)
            {
                grdCustArea.AllowPaging = true;
                grdCustArea.PageSize = PageCount;
            }
            else
            {
                grdCustArea.AllowPaging = false;
            }
        }
    }

    #region WebFormDesigner generated code 
    override protected void OnInit(EventArgs e)    //Fires above the OnLoad Event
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
        foreach (DataGridItem areaSplit in grdCustArea.Items)
        {
            DropDownList ddlNewUser;
            ddlNewUser = (DropDownList)areaSplit.FindControl("ddlNewUser");
            string newUserId = ddlNewUser.SelectedValue.ToString();

            // The data key is read at the row's ItemIndex, so it matches the row being processed.
            string customerDivisionId = grdCustArea.DataKeys[areaSplit.ItemIndex].ToString();
            Label lbl = (Label)grdCustArea.Items[areaSplit.ItemIndex].Cells[3].Controls[1];
            divisionId = lbl.Text.ToString();



            // A row is skipped if any value is empty or the placeholder is still selected.
            if (customerDivisionId != "" && newUserId != "" && newUserId != "Select New User" && divisionId != "")
            {
                orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], customerDivisionId.Trim(), divisionId.Trim(), newUserId.Trim());
            }
        }

        Response.Redirect("UserMaster.aspx");
    }
}
