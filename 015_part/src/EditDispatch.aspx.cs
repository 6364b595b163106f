/*
 * Code-behind for a popup page that edits one dispatch, identified by the ORDERID query-string
 * value. On first load it fills the item, distributor and distillery lists, binds the grid of
 * dispatch lines and copies each line's dispatched quantity into its editable box, then preselects
 * fields from the query string. Add rebuilds the grid from the rows on screen plus one new row.
 * Save updates the header, deletes the stored detail rows for the order and re-saves each grid row
 * that has a quantity, writing audit entries around the update and the delete. Every value quoted
 * into SQL text passes through EscapeSqlValue first.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.Odbc;

public partial class EditDispatch : System.Web.UI.Page
{

    /// <summary>
    /// A new page instance is made per request, so each request gets its own helpers: order runs
    /// queries, exp writes the error log and auditTrail writes audit entries.
    /// </summary>
    Order order = new Order();
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();

  private void Page_Load(object sender, EventArgs e)
    {
      // ErrorLocation and ErrorPosition in session act as breadcrumbs; ErrorPosition is
      // overwritten after each binding step, so its last value names the last step that finished.
      Session["ErrorLocation"] = "Error in EditDispatch.aspx.cs:In Page_Load()";
      Session["ErrorPosition"] = "Before binding of the dropdownlists";
      try
      {

        // Lists, grid and preset fields are loaded only on the first request; they are not
        // reloaded on postbacks, so values the user typed into the grid boxes are kept for Add and
        // Save.
        if (!Page.IsPostBack)
        {

            // The item list gets no placeholder, so its first item is selected by default and
            // btnAdd can use it directly.
            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();
            
            Session["ErrorPosition"] = "After binding of the ddlItem dropdownlist";
            // Distributors are limited to areas whose AreaParentId contains, as a LIKE substring,
            // any area mapped to the logged-in user. The placeholder goes in at index 0 after
            // DataBind so that binding does not clear it.
            ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor  where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSqlValue((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "Distributorid";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "--Select--");

           

            Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id");
                ddlDistillery.DataTextField = "name";
                ddlDistillery.DataValueField = "id";
                ddlDistillery.DataBind();
                ddlDistillery.Items.Insert(0, "--Select--");
            
            Session["ErrorPosition"] = "After binding of the ddlDistillery dropdownlist";
           
            string strSql;
            DataTable dtDetail;

             // Rows already dispatched under this id (did) are combined with rows of the parent
             // placed order, found through dispatchmaster.orderplacedid, that have no dispatch yet
             // (did empty); UNION also drops duplicate rows. Column 3 of the result is dispatched.
             strSql = "select p.itemid,p.itemname,p.placed as cases,p.dispatched from orderdispatch p where p.did='" + EscapeSqlValue(Request.QueryString["ORDERID"]) + "' union select p.itemid,p.itemname,p.placed as cases,p.dispatched from orderdispatch p where p.pid= (select orderplacedid from dispatchmaster where id='" + EscapeSqlValue(Request.QueryString["ORDERID"]) + "') and p.did=''";
            
           
           
             dtDetail = order.FillDropDown(strSql);
            dgDetail.DataSource = dtDetail;
            dgDetail.DataBind();

            Session["ErrorPosition"] = "After binding of the dgDetail datagrid";
           
            TextBox txtPalced;
            // Grid row i is matched to table row i, so each box shows that row's dispatched value;
            // rows without a txtPlacedCase control are skipped.
            foreach (GridViewRow oItem in dgDetail.Rows)
            {
                txtPalced = (TextBox)oItem.FindControl("txtPlacedCase");
                if (txtPalced != null)
                {
                    txtPalced.Text = dtDetail.Rows[oItem.RowIndex].ItemArray[3].ToString();
                }

            }
            // Setting SelectedValue to a value that is not in the list throws, and that is not an
            // OdbcException, so the catch below does not handle it.
            if (Request.QueryString["DISTILLERY"] != null && Request.QueryString["DISTILLERY"] != "")
            {
                ddlDistillery.SelectedValue = Request.QueryString["DISTILLERY"];
            }
            if (Request.QueryString["DISTRIBUTOR"] != null && Request.QueryString["DISTRIBUTOR"] != "")
            {
                ddlDistributor.SelectedValue = Request.QueryString["DISTRIBUTOR"];
            }
            // DATE and REMARKS are tested only for null, so an empty query-string value leaves the
            // box empty.
            if (Request.QueryString["DATE"] != null)
            {
                txtDate.Text = Request.QueryString["DATE"];
            }
            if (Request.QueryString["REMARKS"] != null)
            {
                txtRemark.Text = Request.QueryString["REMARKS"];
            }
        }

        //Paging
       
        
            int rowcount = Convert.ToInt32(Session["RowCount"]);
            // Paging is applied on every request from Session RowCount; a missing value converts
            // to 0 and turns paging off, while 10 gives pages of 10 rows.
            if (rowcount > 0)
            {
                dgDetail.AllowPaging = true;
                dgDetail.PageSize = rowcount;
            }
            else
            {
                dgDetail.AllowPaging = false;
            }
      }

         
           
      catch   (OdbcException ex)
      {

          // Only ODBC errors are caught and logged; the page then renders whatever was bound
          // before the failure.
          exp.WriteToLog("EditDispatch.aspx.cs:In Page_Load Function", ex.ToString());
      }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
    /// becomes O''Brien; null stays null and then concatenates as an empty string.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// The handlers, including Page_Load on Load, are attached before base.OnInit runs.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    
    /// <summary>
    /// Audit entries are written before and after the header update and before and after the
    /// delete, all with the session id and user id.
    /// </summary>
    private void btnSave_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in EditDispatch.aspx.cs:In btnSave_Click()";
        Session["ErrorPosition"] = "Before updating dispatchedmaster table ";
         try
        {
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], "Before Updating dispatchedmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            string strSql = "update dispatchedmaster set date='" + EscapeSqlValue(txtDate.Text) + "',remarks='" + EscapeSqlValue(txtRemark.Text) + "' where id='" + EscapeSqlValue(Request.QueryString["ORDERID"]) + "'";                        
            order.ExecuteNonQuery(strSql);
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated dispatchedmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting dispatchdetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // All stored details for the order are removed first, so afterwards the table holds
            // only the grid rows the loop below saves; a row left blank or 0 is dropped.
            strSql = "delete dispatchdetails where orderid='" + EscapeSqlValue(Request.QueryString["ORDERID"]) + "'";
            order.ExecuteNonQuery(strSql);
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted dispatchdetails", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Session["ErrorPosition"] = "After updating dispatchedmaster and deleting dispatchdetails table ";
            string strOrderId = Request.QueryString["ORDERID"];
            string strItemId;
            string strPlaced;
            TextBox txtPalced;
            foreach (GridViewRow oItem in dgDetail.Rows)
            {
                txtPalced = (TextBox)oItem.FindControl("txtPlacedCase");

                // A box that is blank or exactly 0 after trimming is skipped, but the value saved
                // is the untrimmed text.
                if (txtPalced != null && txtPalced.Text.Trim() != "" && txtPalced.Text.Trim() != "0")
                {
                    // The item id is read from the fourth cell, the one hidden by
                    // dgDetail_RowDataBound.
                    strItemId = oItem.Cells[3].Text;
                    strPlaced = txtPalced.Text;
                    order.SaveDispatchDetails(strOrderId, strItemId, strPlaced);
                }
             }
        }
        catch (OdbcException ex)
        {
            // On an ODBC error the method returns before the close script, so the popup stays
            // open.
            exp.WriteToLog("EditDispatch.aspx.cs:In btnSave_Click Function", ex.ToString());
            return;
        }
        // Reached only when every step succeeded; the script closes the popup window.
        Response.Write("<script language='javascript' type='text/javascript'> {window.close(); }</script>");

    }

    /// <summary>
    /// Copies every current grid row, including edited boxes, into a new table, appends the
    /// selected item with Cases 0 and Placed from txtCases, and rebinds. The same item can be added
    /// more than once.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ItemId");
        dt.Columns.Add("ItemName");
        dt.Columns.Add("Cases");
        dt.Columns.Add("Placed");
        
        DataRow dr;
        TextBox txtPalced;
        foreach (GridViewRow oItem in dgDetail.Rows)
        {
            txtPalced = (TextBox)oItem.FindControl("txtPlacedCase");
            if (txtPalced != null)
            {

                dr = dt.NewRow();
                // Cell 3 holds the item id, as in Save; cell 0 gives the name and cell 1 the
                // cases.
                string strItemId = oItem.Cells[3].Text;
                string strItemName = oItem.Cells[0].Text;
                string strCases = oItem.Cells[1].Text;
                string strPlaced = txtPalced.Text;
                dr[0] = strItemId;
                dr[1] = strItemName;
                dr[2] = strCases;
                dr[3] = strPlaced;
                dt.Rows.Add(dr);
            }
        }
        
        dr = dt.NewRow();
        dr["ItemId"] = ddlItem.SelectedValue;
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        dr["Cases"] = "0";
        dr["Placed"] = txtCases.Text;
        dt.Rows.Add(dr);

        dgDetail.DataSource = dt;
        dgDetail.DataBind();

        // Rebinding recreates the template boxes empty, so the Placed column is written back into
        // them by row index.
        foreach (GridViewRow oItem in dgDetail.Rows)
        {
          txtPalced = (TextBox)oItem.FindControl("txtPlacedCase");
          if (txtPalced != null)
          {
              txtPalced.Text = dt.Rows[oItem.RowIndex].ItemArray[3].ToString();
          }

         }



    }



    protected void dgDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Hides the item-id cell that Save and Add read by index; rows with any other cell count
        // are left unchanged.
        if (e.Row.Cells.Count == 4)
        {
            e.Row.Cells[3].Visible = false;
        }
    }

   
}
