/*
 * Lets a popup window add a new manual purchase entry or edit or delete an existing one, picked by
 * the "id" query-string value. On first load, Page_Load fills the distributor, item and supplier
 * lists through fillCombo. When an id is given, it also copies the stored row into the text boxes
 * and selects the saved list entries. btnUpdate_Click checks the voucher date and the quantities,
 * then hands every field to ManualPurchaseClass.Update. Mode '0' is used for a new entry and '1'
 * for an edit. After a save or a delete, the page clicks btnSelectedRecord in the opener window so
 * it refreshes, and then closes itself.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Threading;using System.Diagnostics;

using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Mail;
using prjGridNavigator;


public partial class ManualPurchaseEntry : System.Web.UI.Page
{


    #region "Variable Declaration"
    /// <summary>
    /// Writes the entry through Update and reads saved list selections through AssignToDropDown.
    /// </summary>
    ManualPurchaseClass manualPurchase = new ManualPurchaseClass();	
    /// <summary>
    /// Accounting period bounds, read from session on every load; only the edit branch of
    /// btnUpdate_Click checks against them.
    /// </summary>
    string fromDate,toDate;
	/// <summary>
	/// Supplies the rows that fillCombo binds to the three drop-down lists.
	/// </summary>
	GenClass cmGen = new GenClass();
    #endregion 


    #region "Page Load Event"
    private void Page_Load(object sender, System.EventArgs e)
    {

        string strConn=ConfigurationSettings.AppSettings["connectionstring"];
        // A missing session value casts to null here, and Convert.ToDateTime turns null into
        // DateTime.MinValue later.
        fromDate=(string)Session["FromDate"];
        toDate=(string)Session["ToDate"];


        // Lists, popups and the stored row load only on the first request, so a postback keeps
        // what the user typed and selected.
        if(!Page.IsPostBack)
        {   

            fillCombo(); 
            // Each helper page opens in its own sized popup, with Form telling it which page
            // called it and ID left empty.
            string s1="DistributorDetails.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddDistributor.Attributes.Add("onclick", "window.open(\"" + s1 + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");
            s1="AddNewItemClass.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddItem.Attributes.Add("onclick", "window.open(\"" + s1 + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=300,left=250,top=125\")");
            s1="AddNewUser.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddSupplier.Attributes.Add("onclick", "window.open(\"" + s1 + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");
            // A missing id is null, which also differs from "", so both a missing id and a real
            // one load a row here; only an empty id skips this.
            if(Request.QueryString["id"] != "")
            {
                
                OdbcConnection objCon=new OdbcConnection(strConn);
                objCon.Open();
                OdbcCommand objCommand=new OdbcCommand();
                objCommand.Connection=objCon;
                // ODBC binds "?" by position, so the "@Id" name below is a label only.
                objCommand.CommandText="SELECT * FROM MANUALPURCHASEENTRY Where Id = ?";
                objCommand.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                OdbcDataReader dr=objCommand.ExecuteReader();
                if(dr.Read())
                {
                    // Null columns are skipped, so their text boxes keep the text set in the
                    // markup.
                    if(dr["VoucherNumber"]!=System.DBNull.Value)
                    {
                        this.txtVoucherNo.Text = dr["VoucherNumber"].ToString();
                    }
                    if(dr["VoucherDate"]!=System.DBNull.Value)
                    {
                        this.txtVoucherDate.Text = dr["VoucherDate"].ToString();
                    }
                    if(dr["BillNumber"]!=System.DBNull.Value)
                    {
                        this.txtBillNo.Text = dr["BillNumber"].ToString();
                    }
                    if(dr["BillDate"]!=System.DBNull.Value)
                    {
                        this.txtBillDate.Text = dr["BillDate"].ToString();
                    }
                    if(dr["PurchaseQuantity"]!=System.DBNull.Value)
                    {
                        this.txtPurchaseQty.Text = dr["PurchaseQuantity"].ToString();
                    }
                    if(dr["PriceToStockiest"] != System.DBNull.Value)
                    {
                        this.txtPrToStock.Text = dr["PriceToStockiest"].ToString();
                    }
                    if(dr["SupplierCode"] != System.DBNull.Value)
                    {
                        this.txtSupplier.Text = dr["SupplierCode"].ToString();;
                    }
                    if(dr["ItemCode"] != System.DBNull.Value)
                    {
                        this.txtItemCode.Text = dr["ItemCode"].ToString();
                    }
                    if(dr["FreeQuantity"] != System.DBNull.Value)
                    {
                        this.txtFreeQty.Text = dr["FreeQuantity"].ToString();
                    }
                    if(dr["Expirydate"] != System.DBNull.Value)
                    {
                        this.txtExpiryDate.Text = dr["Expirydate"].ToString();
                    }
                    
                }
                // The connection closes here, before AssignToDropDown runs; each of those calls is
                // passed the connection string rather than this connection.
                dr.Close();
                objCon.Close();
                // Doubles single quotes so the id stays inside the SQL string literal, so a'b
                // becomes a''b.
                string quotedId = (Request.QueryString["id"] ?? "").Replace("'", "''");
                // Each call runs one query and returns the stored id, which selects the matching
                // list entry.
                ddlDistributor.SelectedValue=manualPurchase.AssignToDropDown(strConn,"select DistributorId from MANUALPURCHASEENTRY where Id='"+ quotedId +"'");
                ddlSupplier.SelectedValue=manualPurchase.AssignToDropDown(strConn,"select SupplierId from MANUALPURCHASEENTRY where Id='"+ quotedId +"'");
                ddlItem.SelectedValue=manualPurchase.AssignToDropDown(strConn,"select ItemId from MANUALPURCHASEENTRY where Id='"+ quotedId +"'");

            }

        }
    }
    #endregion

    #region "Fill Combo"

    /// <summary>
    /// Binds each list to id/Name pairs taken from the given table and filter text.
    /// </summary>
    private void fillCombo()
    {
        ddlDistributor.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"UserMaster where Type='3' ORDER BY Name");
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "id";
        ddlDistributor.DataBind();

        // The placeholder is added after DataBind because binding replaces the list's items; its
        // value equals its own text.
        ddlDistributor.Items.Insert(0,"Select Distributor");

        ddlItem.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"ItemMaster");
        ddlItem.DataTextField = "Name";
        ddlItem.DataValueField = "id";
        ddlItem.DataBind();
        ddlItem.Items.Insert(0,"Select Item");

        // Lists suppliers joined to their user rows, showing the user's Name with the user's id.
        ddlSupplier.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"],"SupplierMaster,UserMaster where userid = usermaster.id");
        ddlSupplier.DataTextField = "Name";
        ddlSupplier.DataValueField = "id";
        ddlSupplier.DataBind();
        ddlSupplier.Items.Insert(0,"Select Supplier");

    }

    #endregion

    #region "Web Form Designer generated code"
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs first, so the Load handler is attached before the page raises
        // Load.
        base.OnInit(e);
    }
		
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.txtBillDate.TextChanged += new System.EventHandler(this.txtBillDate_TextChanged);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    # region Update Button Click
    /// <summary>
    /// Saves the form as an entry; both branches apply the same two checks before calling Update.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // StockiestId stays "0" for a new entry and becomes the query-string id for an edit.
        string StockiestId="",System_Date;	
        char Mode;

        System_Date=DateTime.Today.ToString();
        StockiestId="0";
        Mode='0';

        // Only an id that is present and empty means a new entry; this branch takes its period
        // from the query string rather than from session.
        if(Request.QueryString["id"] == "")
        {
            DateTime parsedFromDate = System.Convert.ToDateTime(Request.QueryString["FromDate"]);
            DateTime parsedToDate = System.Convert.ToDateTime(Request.QueryString["ToDate"]);
            DateTime parsedVoucherDate = System.Convert.ToDateTime(txtVoucherDate.Text.Trim());

            // Blank free quantity and price become "0" in the box itself, so the parse below and
            // the Update call both see "0".
            if(txtFreeQty.Text == "")
            {
                txtFreeQty.Text = "0";
            }
            if(txtPrToStock.Text=="")
            {
                txtPrToStock.Text="0";
            }

            Int32 FreeQty = Convert.ToInt32(txtFreeQty.Text.Trim());
            Int32 PurchaseQty = Convert.ToInt32(txtPurchaseQty.Text.Trim());

            // Both bounds are inclusive: with a period from 1 April to 31 March, a voucher dated
            // 31 March passes.
            if(parsedVoucherDate < parsedFromDate || parsedVoucherDate > parsedToDate)
            {
				lblErrorMsg.Text = "Enter Date between " + parsedFromDate.ToShortDateString() + " And " + parsedToDate.ToShortDateString();
			}
			else if(FreeQty > PurchaseQty)
			{
					lblErrorMsg.Text = "Free Quantity cannot be greater than Purchase Quantity";
			}
			else
			{
            manualPurchase.Update(ConfigurationSettings.AppSettings["ConnectionString"],StockiestId,ddlDistributor.SelectedValue.ToString(),txtVoucherNo.Text.Trim(),txtVoucherDate.Text.Trim(),
                                   ddlSupplier.SelectedValue.ToString(),ddlItem.SelectedValue.ToString(),txtPurchaseQty.Text.Trim(),
                                   txtFreeQty.Text.Trim(),txtBillNo.Text.Trim(),txtBillDate.Text.Trim(),txtSupplier.Text.Trim(),
                                   txtItemCode.Text.Trim(),txtPrToStock.Text.Trim(),txtExpiryDate.Text.Trim(),System_Date.Trim(),Mode); 
               
            // The first script refreshes the parent list, and the second closes this popup.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript'> {self.window.close();} </script>");

            }
        }

        // Entered for a present, non-empty id, and also for a missing id; it checks against the
        // session period read in Page_Load.
        if(Request.QueryString["id"] != "")
        {
            Mode='1';
            // ASP.NET query-string keys ignore case, so "Id" reads the same value as "id".
            StockiestId=Request.QueryString["Id"];
            
            DateTime parsedFromDate = System.Convert.ToDateTime(fromDate);
            DateTime parsedToDate = System.Convert.ToDateTime(toDate);
            DateTime parsedVoucherDate = System.Convert.ToDateTime(txtVoucherDate.Text.Trim());

            if(txtFreeQty.Text == "")
            {
                txtFreeQty.Text = "0";
            }
            if(txtPrToStock.Text=="")
            {
                txtPrToStock.Text="0";
            }
            Int32 FreeQty = Convert.ToInt32(txtFreeQty.Text.Trim());
            Int32 PurchaseQty = Convert.ToInt32(txtPurchaseQty.Text.Trim());

            if(parsedVoucherDate < parsedFromDate || parsedVoucherDate > parsedToDate)
            {
                lblErrorMsg.Text = "Enter Date between " + parsedFromDate.ToShortDateString() + " And " + parsedToDate.ToShortDateString();
                // Returns early so that nothing is saved and the popup stays open, showing the
                // message.
                return;
            }
            if(FreeQty > PurchaseQty)
            {
                lblErrorMsg.Text = "Free Quantity cannot be greater than Purchase Quantity";
                return;
            }

                manualPurchase.Update(ConfigurationSettings.AppSettings["ConnectionString"],StockiestId,ddlDistributor.SelectedValue.ToString(),txtVoucherNo.Text.Trim(),txtVoucherDate.Text.Trim(),
                                       ddlSupplier.SelectedValue.ToString(),ddlItem.SelectedValue.ToString(),txtPurchaseQty.Text.Trim(),
                                       txtFreeQty.Text.Trim(),txtBillNo.Text.Trim(),txtBillDate.Text.Trim(),txtSupplier.Text.Trim(),
                                       txtItemCode.Text.Trim(),txtPrToStock.Text.Trim(),txtExpiryDate.Text.Trim(),System_Date.Trim(),Mode); 
               
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }

    }
    # endregion 

    #region Text Change Events
    private void txtBillDate_TextChanged(object sender, System.EventArgs e)
    {
       
    }
    #endregion
        
    #region Button Click Event
    /// <summary>
    /// Deletes the row named by the query-string id inside a transaction and then reports the
    /// result.
    /// </summary>
    protected void btnDelete_Click(object sender, System.EventArgs e)
    {
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction dbTrans = null;

        try
        {
            con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con.Open();
            dbTrans=con.BeginTransaction();
            cmd.Connection=con;
            cmd.Transaction=dbTrans;

            string strDelete = "DELETE FROM MANUALPURCHASEENTRY WHERE Id=?";
            cmd.CommandText = strDelete;
            cmd.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
            cmd.ExecuteNonQuery();
            dbTrans.Commit();

            Response.Write("One Record Deleted !");
        }
        catch (OdbcException err)
        {   
            // dbTrans is still null if the failure came from Open or BeginTransaction, so there is
            // nothing to roll back.
            if(dbTrans != null)
            {
                dbTrans.Rollback();			
            }
            Response.Write("Can't Delete Record !" + err.Message.ToString());
        }
        finally
        {
            // Runs even when the error is not an OdbcException.
            con.Close();
        }
        // These run after success and after a caught ODBC error alike, so the message is written
        // and the parent is refreshed either way.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");   
    }        
    
    /// <summary>
    /// Closes the popup without refreshing the opener, so its list stays as it was.
    /// </summary>
    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");  
    }
    
    #endregion


}
