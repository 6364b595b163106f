/*
 * Deletes an area from the area tree and moves its customers, suppliers and distributors up to the
 * area's immediate parent. On the first request, deleteLinks finds the parent, moves every linked
 * row to it with audit entries before and after each move, and removes the area. If the parent has
 * no remaining child areas, the page goes back to admn_areatree.aspx. Otherwise it lists the
 * parent's customers, suppliers and distributors, each with a dropdown of the parent's child
 * areas. btnUpdate_Click applies the choices made in those dropdowns and then returns to the tree.
 * parentId is set only by deleteLinks, so deleteLinks must run before the grids are filled.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public class frmAreaDeleteLinks : System.Web.UI.Page
{
    protected DataGrid grdSuppArea;
    protected DataGrid grdCustArea;
    protected DataGrid grdDistArea;
    protected Button btnUpdate;
    protected HtmlForm Form1;

    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Reused for each result in Page_Load; each assignment replaces the one before.
    /// </summary>
    private DataSet ds;
    private OdbcDataReader reader;
    /// <summary>
    /// area is read from the query string on every request; query is built again for each dropdown.
    /// </summary>
    private string area,query;
    /// <summary>
    /// Set by deleteLinks during the first request; as an instance field it is not kept across
    /// postbacks.
    /// </summary>
    private string parentId;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal; a null input
    /// stays null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void Page_Load(object sender, EventArgs e)
    {
        // The areaId query value is needed on every request; without it, ToString throws before
        // any other work.
        area = Request.QueryString["areaId"].ToString();

        if (!Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before deleteLinks()";
            try
            {
                // Moves the area's links to the parent and deletes the area; this also sets
                // parentId, which every later step uses.
                this.deleteLinks();

                
                // The reader is only used to check whether any rows came back, then closed at once
                // so the connection is not held while the grids are built.
                reader = areaTree.getImmediateChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                bool hasRows = reader.HasRows;
                reader.Close();
                //If the parent area has no remaining children there is nothing to relink, so return to the tree
                if (!hasRows)
                {                    
                    // Response.Redirect ends the response here, so none of the grids are built.
                    Response.Redirect("admn_areatree.aspx");
                }
                else 
                {
                    Session["ErrorPosition"] = "Before getCustomerDetails()";
                    // Runs the same lookup deleteLinks used, now against the parent area.
                    ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    // A grid is bound only when it has rows; an unbound grid has no items, so the
                    // matching loop in btnUpdate_Click does nothing.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        grdCustArea.DataSource = ds.Tables[0];
                        grdCustArea.DataBind();
                        for (int j = 0; j < grdCustArea.Items.Count; j++)
                        {
                            // The dropdown is taken by position, as the second control in the
                            // third cell; it must be the same control btnUpdate_Click later finds
                            // by the ID "ddlArea".
                            DropDownList cmbArea = (DropDownList)grdCustArea.Items[j].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            // Lists the AREA-group entries whose ids are direct children of
                            // parentId in AREATREE. The query depends only on parentId, so it is
                            // the same for every row.
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name";
                            query = query + " FROM SUBGROUPMASTER";
                            query = query + " WHERE SUBGROUPMASTER.GroupId = 'AREA' ";
                            query = query + " AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlEscape(parentId) + "' )";
                            
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            cmbArea.DataSource = ds;
                            cmbArea.DataTextField = "Name";
                            cmbArea.DataValueField = "Id";
                            cmbArea.DataBind();
                            // Insert with a string gives an item whose text and value are both
                            // "Select New Area"; btnUpdate_Click compares SelectedValue with that
                            // string to spot an unchosen row.
                            cmbArea.Items.Insert(0, "Select New Area");                            
                        }
                    }
                    Session["ErrorPosition"] = "Before getSupplierDetails()";
                    ds = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        grdSuppArea.DataSource = ds.Tables[0];
                        grdSuppArea.DataBind();
                        for (int j = 0; j < grdSuppArea.Items.Count; j++)
                        {
                            // Same positional lookup as the customer grid; btnUpdate_Click finds
                            // this dropdown by the ID "ddlArea1".
                            DropDownList cmbArea = (DropDownList)grdSuppArea.Items[j].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name";
                            query = query + " FROM SUBGROUPMASTER";
                            query = query + " WHERE SUBGROUPMASTER.GroupId = 'AREA' ";
                            query = query + " AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlEscape(parentId) + "' )";
                            
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            cmbArea.DataSource = ds;
                            cmbArea.DataTextField = "Name";
                            cmbArea.DataValueField = "Id";
                            cmbArea.DataBind();
                            cmbArea.Items.Insert(0, "Select New Area");                            
                        }
                    }
                    Session["ErrorPosition"] = "Before getDistributorDetails()";
                    ds = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        grdDistArea.DataSource = ds.Tables[0];
                        grdDistArea.DataBind();
                        for (int j = 0; j < grdDistArea.Items.Count; j++)
                        {
                            // Same positional lookup again; btnUpdate_Click finds this dropdown by
                            // the ID "ddlArea2".
                            DropDownList cmbArea = (DropDownList)grdDistArea.Items[j].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name";
                            query = query + " FROM SUBGROUPMASTER";
                            query = query + " WHERE SUBGROUPMASTER.GroupId = 'AREA' ";
                            query = query + " AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlEscape(parentId) + "' )";
                            
                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            cmbArea.DataSource = ds;
                            cmbArea.DataTextField = "Name";
                            cmbArea.DataValueField = "Id";
                            cmbArea.DataBind();
                            cmbArea.Items.Insert(0, "Select New Area");
                            
                        }
                    }
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AreaDeleteLinks.aspx.cs:In Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Walks the customer, supplier and distributor grids in turn. For each row it reads the chosen
    /// area from the row's dropdown and the entity id from the grid's DataKeys at that row's index.
    /// An ODBC error stops the rest of the updates and skips the redirect; the error is logged.
    /// </summary>
    private void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before ddlArea";
        try
        {
            foreach (DataGridItem DgItem in grdCustArea.Items)
            {
                DropDownList cmbArea = (DropDownList)DgItem.FindControl("ddlArea");
                string newArea = cmbArea.SelectedValue.ToString();
                string custId = grdCustArea.DataKeys[(DgItem.ItemIndex)].ToString();
                // Customers move only when an id and a real area choice are present. Every
                // customer row left on the placeholder writes its own alert script into the
                // response, and that customer stays on the parent area.
                if (custId != "" && newArea != "" && newArea != "Select New Area")
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], custId, "AREA", newArea);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {
                    string msg = "<script language=javascript>alert('Select Area')</script>";
                    Response.Write(msg);
                }
            }

            foreach (DataGridItem DgItem in grdSuppArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                DropDownList cmbArea = (DropDownList)DgItem.FindControl("ddlArea1");
                string newArea = cmbArea.SelectedValue.ToString();
                string suppId = grdSuppArea.DataKeys[(DgItem.ItemIndex)].ToString();
                // The two audit entries are written for every supplier row, whether or not an
                // update follows.
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // Only an empty id or the placeholder value is skipped here, and no alert is
                // written.
                if (suppId != "" && newArea != "Select New Area")
                {
                    areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], suppId, "AREA", newArea);                    
                }
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }


            foreach (DataGridItem DgItem in grdDistArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateDistributorDetails :ddlArea2";
                DropDownList cmbArea = (DropDownList)DgItem.FindControl("ddlArea2");
                string newArea = cmbArea.SelectedValue.ToString();
                string distId = grdDistArea.DataKeys[(DgItem.ItemIndex)].ToString();
                // As with suppliers, both audit entries are written for every row, and only a row
                // with an id and a chosen area is updated.
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (distId != "" && newArea != "Select New Area")
                {                    
                    areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], distId, "AREA", newArea);                    
                }
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            // Reached only after all three grids have been processed without an ODBC error.
            Response.Redirect("admn_areatree.aspx");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:In btnUpdate_Click()", ex.ToString());
        }

    }

    /// <summary>
    /// Moves each customer, supplier and distributor of the deleted area to its immediate parent,
    /// then deletes the area from SUBGROUPMASTER. The moves come first, so no row still points at
    /// the area when it is removed. Rows with an empty id are skipped. The local ds hides the field
    /// of the same name. An ODBC error is logged here and does not stop Page_Load.
    /// </summary>
    private void deleteLinks()
    {
        Session["ErrorPosition"] = "In deleteLinks()";
        try
        {
            // Sets the field parentId, which the rest of Page_Load reads.
            parentId = areaTree.getImmediateParent(ConfigurationSettings.AppSettings["ConnectionString"], area.ToString());
            DataSet ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], area);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i]["CustomerId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], ds.Tables[0].Rows[i]["CustomerId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            DataSet ds1 = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"],area);
            for (int i = 0; i < ds1.Tables[0].Rows.Count;i++)
            {
                if (ds1.Tables[0].Rows[i]["SupplierId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], ds1.Tables[0].Rows[i]["SupplierId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            DataSet ds2 = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], area);
            for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
            {
                if (ds2.Tables[0].Rows[i]["DistributorId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateDistributorDetails :ddlArea2";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], ds2.Tables[0].Rows[i]["DistributorId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            Session["ErrorPosition"] = "Before DeleteFromSubGroupMaster";
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // Removes the area entry under group "AREA" once all its links have been moved.
            areaTree.DeleteFromSubGroupMaster(ConfigurationSettings.AppSettings["ConnectionString"], area, "AREA" );
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:deletelinks()", ex.ToString());
        }
    }


    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent must run before base.OnInit so the Page_Load handler is attached before
    /// the Load event is raised.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
}
