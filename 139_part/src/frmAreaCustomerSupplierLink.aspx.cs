/*
 * Shows the customers, suppliers and distributors linked to the area given in the areaId query
 * string, and lets the user move each one to a child area of that area. On first load, Page_Load
 * binds the three grids and fills a dropdown in each row with the area's children from AREATREE.
 * On postback the grids and selections return from view state, and btnUpdate_Click reads them,
 * updates each row whose dropdown is off the placeholder, writes audit entries, and returns to
 * admn_areatree.aspx. An OdbcException is logged and leaves the user on this page.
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

/// <summary>
/// Summary description for frmAreaCustomerSupplierLink.
/// </summary>
public class frmAreaCustomerSupplierLink : System.Web.UI.Page, IRequiresSessionState
{
    protected DataGrid grdSuppArea;
    protected DataGrid grdCustArea;
    protected DataGrid grdDistArea;
    protected Button btnUpdate;
    protected HtmlForm Form1;

    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
    DataSet ds;
    string query, area;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // areaId must be in the query string; a missing value makes ToString throw before any try
        // block, on first load and on postback alike.
        area = Request.QueryString["areaId"].ToString();
        if (!Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in AreaCustomerSupplierLink.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query for user combo()";
            try
            {
                // When areaId equals the text "Select Base Area", nothing is bound and all three
                // grids stay empty.
                if (area != "Select Base Area")
                {
                    Session["ErrorPosition"] = "Before calling getCustomerDetails()";
                    grdCustArea.DataSource = areaTree.getCustomerDetails(ConfigurationManager.AppSettings["ConnectionString"], area);
                    grdCustArea.DataBind();
                    Session["ErrorPosition"] = "Before calling getSupplierDetails()";
                    grdSuppArea.DataSource = areaTree.getSupplierDetails(ConfigurationManager.AppSettings["ConnectionString"], area);
                    grdSuppArea.DataBind();
                    Session["ErrorPosition"] = "Before calling getDistributorDetails()";
                    grdDistArea.DataSource = areaTree.getDistributorDetails(ConfigurationManager.AppSettings["ConnectionString"], area);
                    grdDistArea.DataBind();
                    Session["ErrorPosition"] = "After Databind() for Distributor Area grid";
                    // Each row's dropdown is the second control in its third cell. It lists the
                    // direct children of area (AREATREE rows whose parentId is area), runs the
                    // same query once per row, and gets "Select New Area" inserted at index 0, so
                    // index 0 means no change.
                    for (int i = 0; i < grdCustArea.Items.Count; i++)
                    {
                        Session["ErrorPosition"] = "Before Select Query for filling the Customer Area grid comboBox. ";
                        DropDownList dp = (DropDownList)grdCustArea.Items[i].Cells[2].Controls[1];
                        query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
                        ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", query);
                        dp.DataSource = ds;
                        dp.DataTextField = "Name";
                        dp.DataValueField = "Id";
                        dp.DataBind();
                        dp.Items.Insert(0, "Select New Area");
                    }

                    // Supplier rows get the same child-area list and placeholder as customer rows.
                    for (int i = 0; i < grdSuppArea.Items.Count; i++)
                    {
                        Session["ErrorPosition"] = "Before Select Query for filling the  Supplier Area  grid comboBox. ";
                        DropDownList dp = (DropDownList)grdSuppArea.Items[i].Cells[2].Controls[1];
                        query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
                        ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", query);
                        dp.DataSource = ds;
                        dp.DataTextField = "Name";
                        dp.DataValueField = "Id";
                        dp.DataBind();
                        dp.Items.Insert(0, "Select New Area");
                    }

                    // Distributor rows get the same child-area list and placeholder as well.
                    for (int i = 0; i < grdDistArea.Items.Count; i++)
                    {
                        Session["ErrorPosition"] = "Before Select Query for filling the  Distributor Area  grid comboBox. ";
                        DropDownList dp = (DropDownList)grdDistArea.Items[i].Cells[2].Controls[1];
                        query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + area.Replace("'", "''") + "' )";
                        ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", query);
                        dp.DataSource = ds;
                        dp.DataTextField = "Name";
                        dp.DataValueField = "Id";
                        dp.DataBind();
                        dp.Items.Insert(0, "Select New Area");
                    }
                }
            }
            catch (OdbcException err)
            {
                exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:Page_Load()", err.ToString());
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
    /// <summary>
    /// Walks the three grids in turn: customers through ddlNewArea, suppliers through ddlNewArea1
    /// and distributors through ddlNewArea2. Each row's key comes from its grid's DataKeys at that
    /// item index, which view state restores on postback.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaCustomerSupplierLink.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before ddlNewArea";
        try
        {
            foreach (DataGridItem dt in grdCustArea.Items)
            {
                DropDownList ddlNewArea = (DropDownList)dt.FindControl("ddlNewArea");
                String newArea = ddlNewArea.SelectedValue.ToString();
                String userId = grdCustArea.DataKeys[dt.ItemIndex].ToString();
                // Both audit entries are written for every row, whether or not an update follows;
                // the time is a 24-hour MM/dd/yyyy text, e.g. "03/15/2024 15:15:02".
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Before Updating CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // The update runs only when the row has a key, a value is selected and the
                // selection is not the placeholder at index 0; "AREA" is passed with the new area
                // id.
                if (userId != "" && newArea != "" && ddlNewArea.SelectedIndex > 0)
                    areaTree.UpdateCustomerDetails(ConfigurationManager.AppSettings["ConnectionString"], userId, "AREA", newArea);
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Updated CustomerDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            Session["ErrorPosition"] = "Before ddlNewArea1";
            foreach (DataGridItem dt in grdSuppArea.Items)
            {
                DropDownList ddlNewArea = (DropDownList)dt.FindControl("ddlNewArea1");
                String newArea = ddlNewArea.SelectedValue.ToString();
                String userId = grdSuppArea.DataKeys[dt.ItemIndex].ToString();
                // Supplier rows follow the same audit-then-update-then-audit order as customer
                // rows.
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Before Updating SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (userId != "" && newArea != "" && ddlNewArea.SelectedIndex > 0)
                    areaTree.UpdateSupplierDetails(ConfigurationManager.AppSettings["ConnectionString"], userId, "AREA", newArea);
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Updated SupplierDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }

            Session["ErrorPosition"] = "Before ddlNewArea2";
            foreach (DataGridItem dt in grdDistArea.Items)
            {
                DropDownList ddlNewArea = (DropDownList)dt.FindControl("ddlNewArea2");
                String newArea = ddlNewArea.SelectedValue.ToString();
                String userId = grdDistArea.DataKeys[dt.ItemIndex].ToString();
                // Distributor rows follow the same order as well.
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Before Updating DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                if (userId != "" && newArea != "" && ddlNewArea.SelectedIndex > 0)
                    areaTree.UpdateDistributorDetails(ConfigurationManager.AppSettings["ConnectionString"], userId, "AREA", newArea);
                areaTree.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Updated DistributorDetails", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }

            // Reached only after all three grids are processed; an OdbcException in any row skips
            // the remaining rows and the redirect.
            Response.Redirect("admn_areatree.aspx");
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("AreaCustomerSupplierLink.aspx.cs:btnUpdate_Click()", err.ToString());
        }
    }
}
