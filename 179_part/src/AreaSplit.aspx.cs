/*
 * Lets the user choose a base area and add new areas under it. Page_Load fills the dropdown once
 * with AREA subgroups that are never a parent in AREATREE. Every request hides pnlArea, so only
 * btnNext or a completed btnAdd shows it again. btnAdd writes a SUBGROUPMASTER row and then an
 * AREATREE link under the chosen base. btnNext1 redirects with the selected id.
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

public class frmAreaSplit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    private AreaTree areaTree = new AreaTree();
    private string query;

    protected DropDownList ddlLowestArea;
    protected Button btnNext;
    protected Panel Panel1;
    protected Label Label1;
    protected Label Label2;
    protected TextBox txtName;
    protected TextBox txtAlias;
    protected Button btnAdd;
    protected Label Label3;
    protected Button btnNext1;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected HtmlGenericControl pnlArea;
    protected Button btnBack;
    protected HtmlForm Form1;

    private void Page_Load(object sender, EventArgs e)
    {
        // Load runs before click handlers, so a handler that sets Visible afterwards decides
        // whether the panel is shown.
        pnlArea.Visible = false;

        // The list is bound only on the first request; on postbacks view state keeps the items and
        // the selection.
        if (!Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query for ddlLowestArea combo()";
            try
            {
                // The subquery drops NULL parentIds because NOT IN over a list containing NULL
                // matches no rows, which would empty the dropdown.
                query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER " +
                  "WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id NOT IN " +
                  "(Select AREATREE.parentId From AREATREE WHERE (ParentId IS NOT NULL))";

                DataSet dsAreaTree = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlLowestArea.DataSource = dsAreaTree;
                ddlLowestArea.DataTextField = "Name";
                ddlLowestArea.DataValueField = "Id";
                ddlLowestArea.DataBind();
                // Runs after DataBind so the prompt stays at index 0. It has no Id value, so
                // btnNext1 would pass the prompt text as the area id if it is left selected;
                // btnAdd adds nothing then.
                ddlLowestArea.Items.Insert(0, "Select Base Area");
            }
            catch (OdbcException exc)
            {
                // A failure here also skips the prompt insert, since that runs inside the same
                // try.
                exp.WriteToLog("AreaSplit.aspx.cs:In Page_Load()", exc.ToString());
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
        this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnNext1.Click += new System.EventHandler(this.btnNext1_Click);
        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnNext_Click(object sender, EventArgs e)
    {
        pnlArea.Visible = true;
    }

    private void btnAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In btnAdd_Click()";
        // ErrorPosition changes once Add returns, so its stored value shows whether a failure came
        // before or after the subgroup row was written.
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            // Index 0 is the prompt, and -1 means nothing is selected, so no row is written for
            // either.
            if (ddlLowestArea.SelectedIndex <= 0)
            {
                return;
            }
            // The next free Id is passed through FillZero with 15. The same sGroupId becomes the
            // new node in AREATREE.
            String sGroupId = genObj.FillZero(genObj.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], "SUBGROUPMASTER", "Id"), 15);
            areaTree.Add(ConfigurationSettings.AppSettings["ConnectionString"], sGroupId, "AREA", txtName.Text.Trim(), txtAlias.Text.Trim(), "");
            Session["ErrorPosition"] = "After Add()";
            areaTree.AddToAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], sGroupId, ddlLowestArea.SelectedValue.ToString(), "");
            // The panel is kept open and the fields cleared so that several areas can be added in
            // a row.
            pnlArea.Visible = true;
            txtName.Text = "";
            txtAlias.Text = "";
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("AreaSplit.aspx.cs:In btnAdd_Click()", exc.ToString());
        }
    }

    private void btnNext1_Click(object sender, EventArgs e)
    {
        string areaId = ddlLowestArea.SelectedValue.ToString().Trim();
        Response.Redirect("AreaCustomerSupplierLink.aspx?areaId=" + areaId);
    }

    private void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeOptions.aspx");
    }
}
