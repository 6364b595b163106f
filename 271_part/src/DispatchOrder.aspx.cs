/*
 * Lets a user list dispatch orders for outlets linked to their distributors and page through the
 * results. On first load, Page_Load fills the outlet list from a query scoped by the session user
 * id and sets a default date range. btnGo_Click builds a stored-procedure call from the dates, the
 * selected outlets and the new-order checkbox, binds the grid and caches the DataSet in
 * Session["dsDispatchOrder"], and the paging handler rebinds from that cache. RowDataBound turns
 * each order number into a popup link, and the user id, dates and outlet list are quoted through
 * SqlQuote.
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

public partial class DispatchOrder : System.Web.UI.Page
{
    #region Variable Declaration
    /// <summary>
    /// Field initializers run for each request's page instance, so the connection string is read
    /// from appSettings again on every request.
    /// </summary>
    Export exp = new Export();
    GenClass genClass = new GenClass();
    string query = string.Empty;
    string ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    #endregion

    #region Life cycle Events
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // Outlets and dates are filled only on the first request, so postbacks keep the user's
            // selections instead of rebinding over them.
            if (!Page.IsPostBack)
            {
                string UserId = Session["UserId"].ToString();
                // Picks distinct outlets whose orders have a default distributor owned by the
                // current user; the ids are cast to int so the distributor and customer ids can be
                // compared with the order's numeric columns.
                query = "select distinct pcustomer.customerid as Id,pcustomer.party as Name from selrarenOrderMaster,pcustomer where " +
                    "selrarenOrderMaster.defaultdistributorid in(select cast(distributorid as int) from pDistributor where userid='" + SqlQuote(UserId) + "')" +
                    "and cast(pcustomer.customerid as int)=selrarenOrderMaster.entityid";

                DataSet dsOutlet = genClass.FillCombo(ConnectionString, "Outlet", query);


                // The list binds only when the DataSet has a table; Name is shown and Id is the
                // value later joined into the outlet filter.
                if (dsOutlet.Tables.Count > 0)
                {
                    lstOutlet.DataSource = dsOutlet;
                    lstOutlet.DataTextField = "Name";
                    lstOutlet.DataValueField = "Id";
                    lstOutlet.DataBind();
                }

                // The default range runs from seven days before today to today, and btnReset_Click
                // restores the same range.
                CalendarExtenderFrom.SelectedDate = DateTime.Today.AddDays(-7);
                CalendarExtenderTo.SelectedDate = DateTime.Today;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DispatchOrder.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    #endregion

    #region Events Handlers

    //---------------------------------------
    // btnGo_Click
    //---------------------------------------
    // Purpose: Responsible for get perticular Dispatch Order details
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strOutlet = string.Empty;
        bool isNewOrderID;

        DataSet dsDispatch ;
        string UserId = Session["UserId"].ToString();
        string strFromDate = string.Empty;
        string strToDate = string.Empty;
        try
        {
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;
            isNewOrderID = NewOrderId.Checked;
            // Selected values are joined with commas, so outlets 12 and 15 give "12,15,", and the
            // trailing comma is cut below to give "12,15"; with nothing selected an empty string
            // is sent.
            foreach (ListItem item in lstOutlet.Items)
            {
                if (item.Selected)
                {
                    strOutlet += item.Value + ",";
                }
            }
            if (strOutlet.Length > 0)
            {
                strOutlet = strOutlet.Substring(0, strOutlet.Length - 1);
            }
           
            
             // The boolean is appended unquoted in its string form, True or False, while the four
             // text arguments are single-quoted.
             query = "SET QUOTED_IDENTIFIER OFF exec [prDispachOrderReport] '" + SqlQuote(UserId) + "','" + SqlQuote(strFromDate) + "','" + SqlQuote(strToDate) + "','" + SqlQuote(strOutlet) + "'," + isNewOrderID;
            dsDispatch = genClass.ExecuteSQL(ConnectionString, query);
            // Both branches bind the result, so an empty search also clears earlier rows; only the
            // message text differs.
            if (dsDispatch.Tables[0].Rows.Count > 0)
            {
                gvOrderDetails.DataSource = dsDispatch;
                gvOrderDetails.DataBind();
                NoRecord.Text = "";
            }
            else
            {
                gvOrderDetails.DataSource = dsDispatch;
                gvOrderDetails.DataBind();

                NoRecord.Text = "No Record found";
            }
            // Cached for gvOrderDetails_PageIndexChanging, which rebinds pages without running the
            // procedure again.
            Session["dsDispatchOrder"] = dsDispatch;

            // This runs after the grid is bound, so a date text that Convert.ToDateTime cannot
            // parse still leaves the results on screen and only logs the exception.
            CalendarExtenderFrom.SelectedDate = Convert.ToDateTime(strFromDate);
            CalendarExtenderTo.SelectedDate = Convert.ToDateTime(strToDate);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DispatchOrder.aspx.cs:InbtnGo_Click() Function", ex.ToString());
        }
    }
    //---------------------------------------
    // btnReset_Click
    //---------------------------------------
    // Purpose: Responsible for reset search button for Dispatch Order  
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------

    protected void btnReset_Click(object sender, EventArgs e)
    {
        CalendarExtenderFrom.SelectedDate = DateTime.Today.AddDays(-7);
        CalendarExtenderTo.SelectedDate = DateTime.Today;
        // Setting SelectedValue to null clears the list's selection.
        lstOutlet.SelectedValue = null;
        gvOrderDetails.DataSource = null;
        gvOrderDetails.DataBind();
        NoRecord.Text = "";
    }
    //---------------------------------------
    // gvOrderDetails_PageIndexChanging
    //---------------------------------------
    // Purpose: Responsible for get Dispatch Order  details for paging  
    // Parameters: The object sending the event, and the GridViewPageEventArgs
    // Returns:  None
    //----------------------------------------
    protected void gvOrderDetails_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The new index is set before DataBind so the grid renders that page; with no cached
        // DataSet the grid is not rebound.
        gvOrderDetails.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["dsDispatchOrder"] != null)
        {
            ds = (DataSet)Session["dsDispatchOrder"];
            gvOrderDetails.DataSource = ds;
            gvOrderDetails.DataBind();
        }
    }


    //-----------------------
    //----gvOrderDetails_RowDataBound for popup


    protected void gvOrderDetails_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Header and footer rows are skipped.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            String strFinalUrl = e.Row.Cells[0].Text;
            // Cell 0 holds the order number, so 1042 becomes a link that calls popup with
            // DispatchOrderProducts.aspx?OrderNo=1042.
            e.Row.Cells[0].Text = Convert.ToString("<a href=javascript:popup('DispatchOrderProducts.aspx?OrderNo=" + strFinalUrl + "')>" + strFinalUrl + " </a>");

          
        }
    }
    #endregion

    private static string SqlQuote(string value)
    {
        // Doubles each apostrophe, so ab'c becomes ab''c inside a quoted SQL literal; null is
        // returned as null.
        return value == null ? null : value.Replace("'", "''");
    }

}
