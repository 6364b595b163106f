/*
 * Removes an area from the area tree. The area's customers, suppliers and distributors are first
 * moved to its immediate parent, and then the area itself is deleted from SUBGROUPMASTER. If the
 * parent still has child areas, the moved records are shown in three grids, each row with a list
 * of those child areas, so the user can push them down to a sibling. btnUpdate_Click applies those
 * choices and returns to AreaTree.aspx. Every step writes a breadcrumb to Session["ErrorPosition"]
 * and an audit entry before and after each update, and ODBC errors are logged rather than shown.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public partial class frmAreaDeleteLinks : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    GenClass genObj = new GenClass();
    /// <summary>
    /// All tree lookups, record moves, deletions and audit writes go through this object, each call
    /// taking the connection string from configuration.
    /// </summary>
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    DataSet ds;
    OdbcDataReader reader;
    
    string area;
    string query;
    /// <summary>
    /// deleteLinks sets this field, and Page_Load reads it afterwards, so deleteLinks must run
    /// first.
    /// </summary>
    string parentId;
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The area id is read on every request, postbacks included. A missing areaId query-string
        // key makes ToString throw before any error handling runs.
        area = Request.QueryString["areaId"].ToString();
        if (!IsPostBack) 
        {
            Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before deleteLinks()";
            try
            {              
                // The deletion happens as soon as the page is first requested, before the user
                // sees anything.
                deleteLinks();

                // The reader is closed straight after HasRows is read, so only the presence of
                // child areas is used.
                OdbcDataReader output = areaTree.getImmediateChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                bool hasChildren = output.HasRows;
                output.Close();

                if (!hasChildren)
                {
                    // With no sibling areas to choose from, everything stays on the parent and the
                    // page goes back to the tree.
                    Response.Redirect("AreaTree.aspx");
                }
                else
                {
                    Session["ErrorPosition"] = "Before getCustomerDetails()";
                    // These are the customers now under the parent, including the ones just moved
                    // from the deleted area.
                    DataSet outputCust = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

                    if (outputCust.Tables[0].Rows.Count > 0)
                    {
                        grdCustArea.DataSource = outputCust.Tables[0];
                        grdCustArea.DataBind();                       
                        for (int ik = 0; ik < grdCustArea.Items.Count; ik++)
                        {
                            // The grid template is expected to place the dropdown as the second
                            // control in the third column.
                            DropDownList ddlArea = (DropDownList)grdCustArea.Items[ik].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            // Lists the parent's child areas, the deleted area's former siblings,
                            // as choices. parentId has its quotes doubled before splicing. The
                            // query does not depend on the row, so each row gets the same list.
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name "+
                                    "FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND " +
                                    "SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + (parentId ?? "").Replace("'", "''") +
                                    "' )";
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",query);
                            ddlArea.DataSource = ds;
                            ddlArea.DataTextField = "Name";
                            ddlArea.DataValueField = "Id";
                            ddlArea.DataBind();
                            // A ListItem built from text alone uses that text as its value, so an
                            // untouched row reports "Select New Area" as its SelectedValue, which
                            // btnUpdate_Click tests for.
                            ddlArea.Items.Insert(0, "Select New Area");
                        }
                    }
                    Session["ErrorPosition"] = "Before getSupplierDetails()";
                    DataSet outputSup = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    
                    if (outputSup.Tables[0].Rows.Count > 0)
                    {
                        grdSuppArea.DataSource = outputSup.Tables[0];                        
                        grdSuppArea.DataBind();
                        for (int ik = 0; ik < grdSuppArea.Items.Count; ik++)
                        {
                            // Same layout and list as the customer grid, applied to the supplier
                            // rows.
                            DropDownList ddlArea1 = (DropDownList)grdSuppArea.Items[ik].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name " +
                                   "FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND " +
                                   "SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + (parentId ?? "").Replace("'", "''") +
                                   "' )";
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            ddlArea1.DataSource = ds;
                            ddlArea1.DataTextField = "Name";
                            ddlArea1.DataValueField = "Id";
                            ddlArea1.DataBind();
                            ddlArea1.Items.Insert(0, "Select New Area");
                        }
                    }
                    Session["ErrorPosition"] = "Before getDistributorDetails()";
                    DataSet outputDist = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

                    if (outputDist.Tables[0].Rows.Count > 0)
                    {
                        grdDistArea.DataSource = outputDist.Tables[0];                        
                        grdDistArea.DataBind();
                        for (int ik = 0; ik < grdDistArea.Items.Count; ik++)
                        {
                            // Same layout and list again, applied to the distributor rows.
                            DropDownList ddlArea2 = (DropDownList)grdDistArea.Items[ik].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name " +
                                  "FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND " +
                                  "SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + (parentId ?? "").Replace("'", "''") +
                                  "' )";
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", query);
                            ddlArea2.DataSource = ds;
                            ddlArea2.DataTextField = "Name";
                            ddlArea2.DataValueField = "Id";
                            ddlArea2.DataBind();
                            ddlArea2.Items.Insert(0, "Select New Area");
                        }
                    }
                }

            }
            catch (OdbcException err)
            {
                // Only ODBC failures are caught here. The redirect above is not wrapped by this
                // handler.
                exp.WriteToLog("AreaDeleteLinks.aspx.cs:In Page_Load()",err.ToString());
            }
            
            
        }
    }

    /// <summary>
    /// To Update this area link references to the available parent of this link.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before ddlArea";
        try
        {
            
            // Customer rows use the grid's data key as the customer id and the chosen dropdown
            // value as the new area.
            foreach (DataGridItem itm in grdCustArea.Items)
            {
                DropDownList ddlArea = (DropDownList)itm.FindControl("ddlArea");
                string areaId = ddlArea.SelectedValue.ToString();
                string custId = grdCustArea.DataKeys[itm.ItemIndex].ToString();
                // A customer row left on the placeholder writes an alert script into the response
                // instead of updating, but the loop goes on to the remaining rows.
                if (custId != "" && areaId != "" && areaId != "Select New Area")
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], custId, "AREA", areaId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    string strMessage = "<script language=javascript>alert('Select Area')</script>";
                    Response.Write(strMessage);
                }
            }
            foreach (DataGridItem itm in grdSuppArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                DropDownList ddlArea = (DropDownList)itm.FindControl("ddlArea1");
                string areaId = ddlArea.SelectedValue.ToString();
                string suppId = grdSuppArea.DataKeys[itm.ItemIndex].ToString();
                // Unlike customers, supplier rows write both audit entries even when no new area
                // was chosen, and they show no alert.
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // An empty area value is not excluded here, unlike in the customer check.
                if (suppId != "" && areaId != "Select New Area")
                {
                    areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], suppId, "AREA", areaId);
                }
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            foreach (DataGridItem itm in grdDistArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateDistributorDetails :ddlArea2";
                DropDownList ddlArea = (DropDownList)itm.FindControl("ddlArea2");
                string areaId = ddlArea.SelectedValue.ToString();
                string distId = grdDistArea.DataKeys[itm.ItemIndex].ToString();
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                
                // Distributors follow the supplier pattern: audit entries are always written, and
                // the update runs only when a real area was picked.
                if (distId != "" && areaId != "Select New Area")
                {
                    areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], distId, "AREA", areaId);
                }
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            // The redirect is reached only when no ODBC exception interrupted the three loops.
            Response.Redirect("AreaTree.aspx");
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:In btnUpdate_Click()", err.ToString());
        }
    }

    private void deleteLinks()
    {
        Session["ErrorPosition"] = "In deleteLinks()";
        try
        {

            // The parent must be known before anything moves, because every dependent record is
            // reassigned to it.
            parentId = areaTree.getImmediateParent(ConfigurationSettings.AppSettings["ConnectionString"], area.ToString());
            DataSet output = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
            for (int i = 0; i < output.Tables[0].Rows.Count; i++)
            {
                // Rows with an empty id are skipped. Each move is bracketed by a before and an
                // after audit entry, so a missing after entry marks where a failure stopped.
                if (output.Tables[0].Rows[i]["CustomerId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"],output.Tables[0].Rows[i]["CustomerId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }
            // Suppliers of the deleted area are moved to the parent the same way as customers.
            DataSet output1 = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
            for (int j = 0; j < output1.Tables[0].Rows.Count; j++)
            {
                if (output1.Tables[0].Rows[j]["SupplierId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], output1.Tables[0].Rows[j]["SupplierId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }
            // Distributors are moved last, before the area row itself is removed.
            DataSet output2 = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], area);
            for (int k = 0; k < output2.Tables[0].Rows.Count; k++)
            {
                if (output2.Tables[0].Rows[k]["DistributorId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateDistributorDetails :ddlArea2";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], output2.Tables[0].Rows[k]["DistributorId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                     (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }

            Session["ErrorPosition"] = "Before DeleteFromSubGroupMaster";
            // The delete comes after all three moves, so no customer, supplier or distributor
            // still points at the area when it goes.
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
             (string)Session["UserId"], "Before Deleting From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            areaTree.DeleteFromSubGroupMaster(ConfigurationSettings.AppSettings["ConnectionString"], area, "AREA");
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
             (string)Session["UserId"], "Deleted From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (OdbcException err)
        {
            // A failure here is logged and swallowed. Page_Load then carries on with whatever
            // parentId was set before the failure.
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:deletelinks()",err.ToString());
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent wires btnUpdate_Click and Page_Load, which are private and have no other
    /// hookup in this class, so it must run before base.OnInit raises the page events.
    /// </summary>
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
}
