/*
 * Lists the areas that can be deleted and passes the chosen one on to the next step. On the first
 * load it fills a dropdown with AREA subgroups that are not the parent of any node in the area
 * tree. Next redirects to AreaDeleteLinks.aspx with the selected id in the query string, and Back
 * returns to AreaTreeOptions.aspx. Before each risky step the page writes its location into
 * session keys, and it logs ODBC failures through Export.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Profile;

public class frmAreaDelete : System.Web.UI.Page, IRequiresSessionState
{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.DropDownList ddlAreaDelete;
    protected System.Web.UI.WebControls.Button btnNext;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    GenClass genObj = new GenClass();
    Export exp = new Export();
    protected new DefaultProfile Profile
    {
        get { return ((DefaultProfile)Context.Profile); }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)Context.ApplicationInstance); }
    }
    private string query;
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Binding runs only on the first request, so a postback keeps the bound list and the
        // user's selection instead of rebinding over them.
        if (this.Page.IsPostBack == false)
        {
            // These session keys record where the page was before the database call, so an error
            // handler that reads them can report the step that failed.
            Session["ErrorLocation"] = "Error in AreaDelete.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select";
            try
            {
                // An id that appears as a non-null parentId in AREATREE has child areas, so this
                // query keeps only areas that no other node points to as its parent.
                query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id NOT IN (Select AREATREE.parentId From AREATREE where (parentid is not null))";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlAreaDelete.DataSource = ds;
                ddlAreaDelete.DataTextField = "Name";
                ddlAreaDelete.DataValueField = "Id";
                ddlAreaDelete.DataBind();
                // The placeholder is inserted after DataBind so the bind does not wipe it out. A
                // ListItem built from a plain string uses its text as its value.
                ddlAreaDelete.Items.Insert(0, "Select Area");
            }
            catch (OdbcException p)
            {
                exp.WriteToLog("AreaDelete.aspx.cs:In Page_Load()", p.ToString());
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
        Session["ErrorLocation"] = "Error in frmAreaDelete.aspx.cs:In btnNext_Click()";
        Session["ErrorPosition"] = "Before redirecting AreaDeleteLinks.aspx";
        try
        {
            // If the placeholder is still selected, the value passed on is the text "Select Area"
            // rather than an area id.
            string areaId = ddlAreaDelete.SelectedValue.ToString();
            Response.Redirect("AreaDeleteLinks.aspx?areaId=" + areaId);
        }
        catch (OdbcException p)
        {
            exp.WriteToLog("AreaDelete.aspx.cs:In btnNext_Click()", p.ToString());
        }
    }

    private void btnBack_Click(object sender, System.EventArgs e)
    {
        Response.Redirect("AreaTreeOptions.aspx");
    }

}
