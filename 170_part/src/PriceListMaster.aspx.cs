/*
 * Searches price lists by description and lets the user page through the results and download them
 * as an Excel file. A search queries the pricelistmaster table, caches the DataSet in
 * Session["PriceList"] and binds the first page of the grid. The three navigator handlers and the
 * export all read that cached copy instead of querying again, so a search has to run before they
 * can be used.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;



public partial class PriceListMaster : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    DataSet ds = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Column count of the cached result, copied into Session["ColNo"] each time the page changes.
    /// </summary>
    private int Colno;
    DataSet dsResult = new DataSet();
    OdbcConnection odbcConn;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            navigatorSetting(false);
        }
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
       
    }
    /// <summary>
    /// The three navigator handlers are identical: each expects a boxed int page index in
    /// CommandArgument and rebinds from the cached set. If no search has run yet in this session,
    /// ds is null and ds.Tables throws.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceList"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceList"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PriceList"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        // Starts again at the first page, because the page index left from earlier paging can be
        // past the end of the new, shorter result.
        dgPriceList.CurrentPageIndex = 0;
        dgPriceList.DataSource = Search();
        dgPriceList.DataBind(); 

        // The navigator is shown only when rows came back; on an empty result it keeps whatever
        // visibility it had.
        if (dgPriceList.Items.Count > 0)
        {
            navigatorSetting(true);
        }
       
        // Export is enabled after any search, even one that returned no rows.
        Export.Enabled = true;
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        txtName.Text = string.Empty;
        dgPriceList.DataSource = null;
        dgPriceList.DataBind();
    }

    private DataSet Search()
    {
        
        query = "select id,PriceListDescription as Name from pricelistmaster";
        if (txtName.Text.Trim() != string.Empty)
        {
            // Matches the text anywhere in the description. Each single quote is doubled so that
            // it stays inside the SQL literal: "Smith's" becomes "Smith''s".
            query = query + " where PriceListDescription like '%" + txtName.Text.Trim().Replace("'", "''") + "%'";
        }
      
        dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        Session["PriceList"] = dsResult;
        return dsResult;
    }

    protected void Export_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string stringWrite = string.Empty;
        string srvPath = string.Empty;
       
        Session["ErrorLocation"] = "Error in PriceListgMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            string fileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            fileName = (string)Session["UserName"] + "_PriceListMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            string crtr = string.Empty;

            // The criteria text shown in the export header is built from the textbox as it is now;
            // an empty box gives "Name Like ".
            crtr = crtr + "Name Like " + txtName.Text;

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            // The exported rows come from the last search's cached set, so they can differ from
            // the criteria text if the box was edited after searching.
            stringWrite = exp.Export_Master_Excel((string)Session["CompName"], "Price List Master", "", "", crtr, (DataSet)Session["PriceList"],true,true);

            Response.Write(stringWrite);
            Response.End();
        }
        catch (Exception ex)
        {
            // Failures are logged; the response is not changed here.
            exp.WriteToLog("PriceListMaster.aspx.cs:In Export_Click ", ex.ToString());
        }
    }
   

    
}
