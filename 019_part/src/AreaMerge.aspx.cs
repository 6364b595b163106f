/*
 * Merges the immediate child areas of a chosen parent area into that parent. On first load it
 * fills ddlParent with AREA subgroups that have children in areatree but are not the parent of any
 * area that has children of its own. On Update it reads the selected parent's immediate children.
 * For each child it moves the child's customers, suppliers and distributors onto the parent
 * through AreaTree, writes an audit entry before and after each change, and then removes the child
 * from the tree. When every child is done it redirects to AreaTree.aspx, and Session
 * ErrorLocation/ErrorPosition record how far the work got.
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


 public partial class frmAreaMerge : System.Web.UI.Page
{   
   GenClass genObj = new GenClass();
  private string query;
  /// <summary>
  /// Kept as a field so the finally block in btnUpdate_Click can close it however the loop ends;
  /// each request gets a new page instance, so it starts at null.
  /// </summary>
  private OdbcDataReader reader;
  /// <summary>
  /// Every lookup, update, delete and audit-log write of the merge goes through this object.
  /// </summary>
  AreaTree areaTree = new AreaTree();
  Export exp = new Export();
  /// <summary>
  /// Holds the customer, then supplier, then distributor result set of the current child area, each
  /// disposed before the next is loaded.
  /// </summary>
  private DataSet ds;

  private void Page_Load(object sender, System.EventArgs e)
  {
    // Binding happens only on the first request; on postback the dropdown keeps its items and the
    // user's choice from view state.
    if (!Page.IsPostBack)
    {
      Session["ErrorLocation"] = "Error in AreaMerge.aspx.cs:In Page_Load()";
      Session["ErrorPosition"] = "Before select query";
      try
      {
        // An area qualifies if its id appears as a ParentId in areatree and it is not the parent
        // of any AREA id that is itself a parent, so it has children but no grandchildren.
        query = "select * from subgroupmaster where groupid = 'AREA'  and id in "
                           + "( select parentid from areatree WHERE "
                           + "     (ParentId IS NOT NULL)) "
                            + " and id not in ( "
                           + " select parentid from areatree where areaid in ("
                           + "  select id from subgroupmaster where groupid = 'AREA' "
                           + " and id in ( "
                            + "select parentid from areatree WHERE "
                            + "     (ParentId IS NOT NULL))) and (parentid is not null)"
                          + ")";
        DataSet dsParent;
        dsParent = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlParent.DataSource = dsParent;
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "Id";
        ddlParent.DataBind();
        // Placeholder at index 0; a ListItem built from text alone uses that text as its value
        // too.
        ddlParent.Items.Insert(0, "Select Area");
      }
      catch (OdbcException ex)
      {
        // ODBC failures are only logged, so the page still renders with whatever was bound.
        exp.WriteToLog("AreaMerge.aspx.cs:In Page_Load()", ex.ToString());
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
    // InitializeComponent runs first so Page_Load is attached to Load before the base class raises
    // any events.
    base.OnInit(e);
  }

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
    this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
    this.Load += new System.EventHandler(this.Page_Load);

  }
  #endregion

  /// <summary>
  /// Every customer, supplier and distributor row found under each immediate child is pointed at
  /// the selected parent under group "AREA", and then the child's tree link is deleted.
  /// </summary>
  private void btnUpdate_Click(object sender, System.EventArgs e)
  {
    string customerId, supplierId, distributorId;
    Session["ErrorLocation"] = "Error in AreaMerge.aspx.cs:In btnUpdate_Click()";
    Session["ErrorPosition"] = "Before getImmediateChildren()";
    try
    {
      // Children are looked up by the selected parent's Id value, which is the DataValueField
      // bound in Page_Load.
      reader = areaTree.getImmediateChildren(ConfigurationSettings.AppSettings["ConnectionString"], ddlParent.SelectedValue.ToString());
      while (reader.Read())
      {
        // AreaId is read by column name; a DBNull value becomes "" through ToString().
        string areaId = reader.GetValue(reader.GetOrdinal("AreaId")).ToString();
        if (areaId != "")
        {
          ds = areaTree.getCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], areaId);
        }
        Session["ErrorPosition"] = "After getCustomerDetails()";
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
          customerId = ds.Tables[0].Rows[i]["CustomerId"].ToString();
          if (customerId != "")
          {
            // Each update is bracketed by two audit entries, so the log shows whether a record's
            // update was started and whether it finished.
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            areaTree.UpdateCustomerDetails(ConfigurationSettings.AppSettings["ConnectionString"], customerId, "AREA", ddlParent.SelectedValue.ToString().Trim());
            Session["ErrorPosition"] = "After UpdateCustomerDetails()";
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated CustomerDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
          }
        }
        // The customer set is released before ds is reloaded with suppliers for the same child
        // area.
        ds.Dispose();
        ds = areaTree.getSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], areaId);
        // Update supplier details for all suppliers under this area
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
          supplierId = ds.Tables[0].Rows[i]["SupplierId"].ToString();
          if (supplierId != "")
          {
            Session["ErrorPosition"] = "After UpdateSupplierDetails()";
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            areaTree.UpdateSupplierDetails(ConfigurationSettings.AppSettings["ConnectionString"], supplierId, "AREA", ddlParent.SelectedValue.ToString().Trim());
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated SupplierDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
          }
        }
        ds.Dispose();
        ds = areaTree.getDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], areaId);
        // Update distributor details for all distributors under this area
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
          distributorId = ds.Tables[0].Rows[i]["DistributorId"].ToString();
          if (distributorId != "")
          {
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            areaTree.UpdateDistributorDetails(ConfigurationSettings.AppSettings["ConnectionString"], distributorId, "AREA", ddlParent.SelectedValue.ToString().Trim());
            Session["ErrorPosition"] = "After UpdateDistributorDetails()";
            areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DistributorDetails", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
          }
        }
        ds.Dispose();
        // Delete from AreaTree
        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting AreaTree", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        // This runs only after the child's customers, suppliers and distributors have all been
        // moved, so the child leaves the tree last.
        areaTree.DeleteFromAreaTree(ConfigurationSettings.AppSettings["ConnectionString"], areaId, ddlParent.SelectedValue.ToString());
        areaTree.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted AreaTree", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
      }
      // Redirect is reached only after every child has been processed; an OdbcException skips it
      // and leaves the user on this page.
      Response.Redirect("AreaTree.aspx");
    }
    catch (OdbcException ex)
    {
      exp.WriteToLog("AreaMerge.aspx.cs:Page_Load()", ex.ToString());
    }
    finally
    {
      // The reader is closed on success, on a logged ODBC error and when Redirect ends the
      // request.
      if (reader != null)
      {
        reader.Close();
      }
    }
  }

  private void btnBack_Click(object sender, System.EventArgs e)
  {
    Response.Redirect("AreaTreeOptions.aspx");
  }
}
