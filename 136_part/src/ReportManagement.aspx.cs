/*
 * Deletes the area given by the areaId query parameter and lets the user reassign members of its
 * parent among the parent's remaining child areas. On first load, deleteLinks finds the parent,
 * moves the deleted area's customers and suppliers to it, and removes the area from
 * SUBGROUPMASTER. Page_Load then returns to AreaTree.aspx when the parent has no children left.
 * Otherwise it fills three grids with the parent's customers, suppliers and distributors, each row
 * with a drop-down of the parent's child areas. btnUpdate_Click applies every chosen area and
 * returns to the tree; Session ErrorLocation and ErrorPosition are overwritten before each step,
 * and updates are bracketed by audit-log entries.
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

public partial class frmAreaDeleteLinks : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    AreaTree areaTree = new AreaTree();
     Export exp = new Export();
    DataSet ds;
    OdbcDataReader reader;
    string area;
    string query;
    /// <summary>
    /// Parent of the deleted area; deleteLinks sets it and Page_Load reads it afterwards, and it
    /// stays null if deleteLinks fails before setting it.
    /// </summary>
    string parentId;
    private void Page_Load(object sender, EventArgs e)
    {
        // Read on every request; a missing areaId makes ToString throw outside the try.
        area = Request.QueryString["areaId"].ToString();

        if (!base.IsPostBack)
        {
            // These Session values are overwritten before each step, so after a failure they name
            // the last step reached.
            Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before deleteLinks()";

            try
            {
                // Must run first, because it sets parentId, which every query below uses.
                deleteLinks();
                // Only whether the parent still has child areas matters here, so the reader is
                // closed straight away.
                OdbcDataReader reader = areaTree.getImmediateChildren(ConfigurationSettings.AppSettings["ConnectionString"], parentId);
                bool hasRows = reader.HasRows;
                reader.Close();
               
                if (!hasRows)
                {
                    // With no child areas left there is no area to choose from, so the page
                    // returns to the tree.
                    Response.Redirect("AreaTree.aspx");
                }
                else
                {
                    Session["ErrorPosition"] = "Before getCustomerDetails()";
                    // Customers now under the parent, including those that deleteLinks has just
                    // moved there.
                    DataSet ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        grdCustArea.DataSource = ds.Tables[0];
                        grdCustArea.DataBind();

                        // Every row is bound to the same list: the AREA entries whose AREATREE
                        // parent is parentId.
                        for (int i = 0; i < grdCustArea.Items.Count; i++)
                        {
                            // The drop-down is taken as the control at index 1 of the third cell;
                            // the cast throws if the row template puts a different control there.
                            DropDownList ddlArea = (DropDownList)grdCustArea.Items[i].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' "
                                   + "AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlText(parentId) + "' )";

                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            ddlArea.DataSource = ds;
                            ddlArea.DataTextField = "Name";
                            ddlArea.DataValueField = "Id";
                            ddlArea.DataBind();
                            // The placeholder goes at index 0; with no value given, its value
                            // equals its text, which btnUpdate_Click treats as no choice.
                            ddlArea.Items.Insert(0, "Select New Area");
                        }
                    }

                    Session["ErrorPosition"] = "Before getSupplierDetails()";
                    DataSet ds1 = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

                    if (ds1.Tables[0].Rows.Count > 0)
                    {
                        grdSuppArea.DataSource = ds1.Tables[0];
                        grdSuppArea.DataBind();

                        for (int i = 0; i < grdSuppArea.Items.Count; i++)
                        {
                            DropDownList ddlArea = (DropDownList)grdSuppArea.Items[i].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' "
                                   + "AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlText(parentId) + "' )";

                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            ddlArea.DataSource = ds;
                            ddlArea.DataTextField = "Name";
                            ddlArea.DataValueField = "Id";
                            ddlArea.DataBind();
                            ddlArea.Items.Insert(0, "Select New Area");
                        }
                    }

                    Session["ErrorPosition"] = "Before getDistributorDetails()";
                    // Distributors under the parent, listed and given drop-downs the same way as
                    // customers and suppliers.
                    DataSet ds2 = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], parentId);

                    if (ds2.Tables[0].Rows.Count > 0)
                    {
                        grdDistArea.DataSource = ds2.Tables[0];
                        grdDistArea.DataBind();

                        for (int i = 0; i < grdDistArea.Items.Count; i++)
                        {
                            DropDownList ddlArea = (DropDownList)grdDistArea.Items[i].Cells[2].Controls[1];
                            Session["ErrorPosition"] = "Before select query";
                            query = "SELECT SUBGROUPMASTER.id,SUBGROUPMASTER.Name FROM SUBGROUPMASTER WHERE SUBGROUPMASTER.GroupId = 'AREA' "
                                   + "AND SUBGROUPMASTER.id IN (Select AREATREE.areaId From AREATREE WHERE AREATREE.parentId = '" + SqlText(parentId) + "' )";

                            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                            ddlArea.DataSource = ds;
                            ddlArea.DataTextField = "Name";
                            ddlArea.DataValueField = "Id";
                            ddlArea.DataBind();
                            ddlArea.Items.Insert(0, "Select New Area");
                        }
                    }
                }
            }
            catch (OdbcException oe)
            {
                exp.WriteToLog("AreaDeleteLinks.aspx.cs:In Page_Load()", oe.ToString());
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
    /// Applies the areas chosen in all three grids, then redirects to AreaTree.aspx.
    /// </summary>
    private void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaDeleteLinks.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before ddlArea";

        try
        {
            foreach (DataGridItem dgitem in this.grdCustArea.Items)
            {
                DropDownList ddlArea = (DropDownList)dgitem.FindControl("ddlArea");
                
                // A row left at the placeholder has the SelectedValue 'Select New Area'.
                string strddlArea = ddlArea.SelectedValue.ToString();
                // The grid's key for this row, used as the customer id.
                string CustomerId = grdCustArea.DataKeys[dgitem.ItemIndex].ToString();

                // Only customer rows with an id and a real area are updated; every other row
                // writes its own alert script to the response.
                if (CustomerId != "" && strddlArea != "" && strddlArea != "Select New Area" )
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], CustomerId, "AREA", strddlArea);

                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    string msg = "<script language=javascript>alert('Select Area')</script>";
                    Response.Write(msg);
                }
            }

            foreach (DataGridItem dgitem in this.grdSuppArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                DropDownList ddlArea = (DropDownList)dgitem.FindControl("ddlArea1");

                string strddlArea = ddlArea.SelectedValue.ToString();
                string SupplierId = grdSuppArea.DataKeys[dgitem.ItemIndex].ToString();
                // For suppliers, both audit entries are written for every row, whether or not an
                // update follows.
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                if (SupplierId != "")
                {
                    // A placeholder selection leaves the supplier in its current area.
                    if ( strddlArea != "Select New Area")
                    {
                        areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], SupplierId, "AREA", strddlArea);
                    }
                }

                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }

            foreach (DataGridItem dgitem in this.grdDistArea.Items)
            {
                Session["ErrorPosition"] = "Before UpdateDistributorDetails :ddlArea2";
                DropDownList ddlArea = (DropDownList)dgitem.FindControl("ddlArea2");

                string strddlArea = ddlArea.SelectedValue.ToString();
                string DistributorId = grdDistArea.DataKeys[dgitem.ItemIndex].ToString();
                // Distributor rows follow the supplier pattern: audit entries for every row, and
                // an update only when an area other than the placeholder is chosen.
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                if (DistributorId != "")
                {
                    if( strddlArea != "Select New Area")
                    {
                        areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], DistributorId, "AREA", strddlArea);
                    }
                }
                areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            // Reached only after all three loops; an ODBC error before this point leaves the user
            // on this page with the error logged.
            Response.Redirect("AreaTree.aspx");
        }
        catch (OdbcException oe )
        {
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:In btnUpdate_Click()", oe.ToString());
        }
    }

    /// <summary>
    /// Moves the deleted area's customers and suppliers to its parent, then deletes the area from
    /// SUBGROUPMASTER under the group AREA.
    /// </summary>
    private void deleteLinks()
    {
        Session["ErrorPosition"] = "In deleteLinks()";
        try
        {
             // Found first because the updates below move each member to this parent.
             parentId =areaTree.getImmediateParent(ConfigurationSettings.AppSettings["ConnectionString"], area.ToString());
            DataSet ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], area);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Rows with an empty CustomerId are skipped.
                if (ds.Tables[0].Rows[i]["CustomerId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateCustomerDetails";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], ds.Tables[0].Rows[i]["CustomerId"].ToString(), "AREA", parentId);
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }

            DataSet ds1 = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], area);

            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                // Rows with an empty SupplierId are skipped, the same as for customers.
                if (ds1.Tables[0].Rows[i]["SupplierId"].ToString() != "")
                {
                    Session["ErrorPosition"] = "Before UpdateSupplierDetails :ddlArea1";
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], ds1.Tables[0].Rows[i]["SupplierId"].ToString(), "AREA", parentId);
                    
                    areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }
            

            Session["ErrorPosition"] = "Before DeleteFromSubGroupMaster";
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // Runs only after the moves, so these customers and suppliers already point to the
            // parent when the area row is removed.
            areaTree.DeleteFromSubGroupMaster(ConfigurationSettings.AppSettings["ConnectionString"], area, "AREA");
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted From SubgroupMaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (OdbcException oe)
        {
            // An ODBC error skips the remaining steps and is only logged; Page_Load then carries
            // on with whatever parentId was set.
            exp.WriteToLog("AreaDeleteLinks.aspx.cs:deletelinks()", oe.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so parentId fits inside the quoted literal of the drop-down query;
    /// null is returned as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
