/*
 * Merges an area into its parent. On first load the drop-down lists parent areas to choose from.
 * On update, each immediate child of the chosen area has its customers, suppliers and distributors
 * moved to the chosen area, with an audit entry written before and after every update. Then the
 * child's link in areatree is deleted. Session ErrorLocation and ErrorPosition record how far
 * processing got. ODBC errors are written to the log through Export.WriteToLog. After a run that
 * throws no exception, the page redirects to AreaTree.aspx.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class frmAreaMerge : System.Web.UI.Page
{
    GenClass genObj=new GenClass();
    AreaTree areaTree = new AreaTree();
    string query;
    OdbcDataReader reader;
    DataSet ds;
    Export exp = new Export();

    private void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AreaMerge.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before select query";
            
            try
            {
                // Picks AREA entries that are a parent in areatree, but leaves out any that are
                // the parent of an area which is itself a parent. Only areas whose children have
                // no children of their own are listed.
                query = "select * from subgroupmaster where groupid = 'AREA'  and id in ( select parentid from areatree WHERE      (ParentId IS NOT NULL))  and id not in (  select parentid from areatree where areaid in (  select id from subgroupmaster where groupid = 'AREA'  and id in ( select parentid from areatree WHERE      (ParentId IS NOT NULL))) and (parentid is not null))";

                // This local ds hides the field of the same name; only btnUpdate_Click uses the
                // field.
                DataSet ds=genObj.FillCombo( ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlParent.DataSource = ds;
                ddlParent.DataTextField = "Name";
                ddlParent.DataValueField = "Id";
                ddlParent.DataBind();
                // The placeholder's value is its own text, so it is the selected value until the
                // user picks an area.
                ddlParent.Items.Insert(0, "Select Area");
                
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AreaMerge.aspx.cs:In Page_Load()", ex.ToString());
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are attached in code here, before base.OnInit raises Init, including the Load
        // handler for the private Page_Load.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btnUpdate.Click += new EventHandler(btnUpdate_Click);
        btnBack.Click += new EventHandler(btnBack_Click);
        this.Load += new EventHandler(Page_Load);
    }

    private void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaMerge.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before getImmediateChildren()";


        try
        {
            // The reader stays open while the loop makes the lookup, update and delete calls for
            // each child. The finally block closes it.
            reader = areaTree.getImmediateChildren(ConfigurationSettings.AppSettings["ConnectionString"], ddlParent.SelectedValue.ToString());
            while (reader.Read())
            {
                string strCustomerId, strSupplierId, strDistributorId;
                // AreaId is the child area whose records are moved to the selected parent.
                string child = reader.GetValue(reader.GetOrdinal("AreaId")).ToString();

                if (child != "")
                {
                    ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], child);
                }
                Session["ErrorPosition"] = "After getCustomerDetails()";
                // Rows with an empty CustomerId are skipped. Each other customer gets an audit
                // entry, the update, and another audit entry.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    strCustomerId = ds.Tables[0].Rows[i]["CustomerId"].ToString();
                    if (strCustomerId != "")
                    {
                        // The audit timestamp uses a 12-hour clock (hh) with no AM/PM marker.
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Sets the customer's AREA to the selected parent id, trimmed of spaces.
                        areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], strCustomerId, "AREA", ddlParent.SelectedValue.ToString().Trim());
                        Session["ErrorPosition"] = "After UpdateCustomerDetails()";
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                }
                // Each lookup's DataSet is disposed before ds is given the next lookup's result.
                ds.Dispose();
                ds = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], child);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    strSupplierId = ds.Tables[0].Rows[i]["SupplierId"].ToString();
                    if (strSupplierId != "")
                    {
                        Session["ErrorPosition"] = "After UpdateSupplierDetails()";
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], strSupplierId, "AREA", ddlParent.SelectedValue.ToString().Trim());
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                }
                ds.Dispose();
                ds = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], child);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    strDistributorId = ds.Tables[0].Rows[i]["DistributorId"].ToString();
                    if (strDistributorId != "")
                    {
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], strDistributorId, "AREA", ddlParent.SelectedValue.ToString().Trim());
                        Session["ErrorPosition"] = "After UpdateDistributorDetails()";
                        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                }
                ds.Dispose();
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting AreaTree", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Runs only after all three kinds of record have been moved. It removes the
                // child-to-parent link, using the untrimmed parent id.
                areaTree.DeleteFromAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], child, ddlParent.SelectedValue.ToString());
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted AreaTree", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            }

            // Response.Redirect ends the request by throwing ThreadAbortException. The
            // OdbcException handler does not catch it, but the finally block still closes the
            // reader.
            Response.Redirect("AreaTree.aspx");

        }
        catch (OdbcException ex)
        {
            // After an ODBC error the user stays on this page. Updates made before the error are
            // not undone here.
            exp.WriteToLog("AreaMerge.aspx.cs:Page_Load()", ex.ToString());
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
        }
    }
    private void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("AreaTreeOptions.aspx");
    }
}
