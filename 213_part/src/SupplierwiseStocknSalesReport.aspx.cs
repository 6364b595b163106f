/*
 * Supplier-wise stock and sales report page. Page_Load sets up the first view: label texts, the
 * current month as the date range, the unit-of-measure list with a default, and the grid's page
 * size from Session["RowCount"]. Distributors are added one at a time to lstGroup, and
 * Session["DictionaryParameter"] maps each display name to its id. btnGo_Click passes the
 * selection, unit and dates to prSupplierStockAndSales, binds the result and caches it in
 * Session["GrdData"]. The paging commands and the Excel export reuse that cache without querying
 * again.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;

public partial class SupplierwiseStocknSalesReport : System.Web.UI.Page
{
    private int Oldds, PageCount;
    string strconn = ConfigurationSettings.AppSettings["ConnectionString"];
    string strDistributor = "";

    OdbcCommand cmdODBC = new OdbcCommand();
    DataSet dsbind = new DataSet();
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Created on every load when a connection string is configured; btnGo_Click runs its query
    /// through it.
    /// </summary>
    private OdbcConnection odbcCon;
    string strDefaultUOM = string.Empty;
    /// <summary>
    /// Maps display name to id for the chosen distributors. The add and remove handlers load it
    /// from Session["DictionaryParameter"] and save it back.
    /// </summary>
    Dictionary<string, string> dicDistributorId = new Dictionary<string, string>();
    DataSet oDS = new DataSet();
    GenClass genClass = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (strconn != "")
        {
            this.odbcCon = new OdbcConnection(strconn);
        }
        if (!IsPostBack)
        {
            try
            {
                // The label keeps the full name from getLabelName, while the checkbox and
                // watermark use it without its last character. An empty name makes Remove throw,
                // and the exception is logged.
                strDistributor = genClass.getLabelName("DISTRIBUTOR");
                lbldist.Text = strDistributor;
                strDistributor = strDistributor.Remove(strDistributor.Length - 1, 1);
                chkAllDistributor.Text = "All " + strDistributor;
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + strDistributor + " Name";
                System.DateTime datetimeMonthFirst = System.DateTime.Now;
                // First day of the current month; adding a month and subtracting a day gives the
                // month's last day. For April, the 1st plus one month is 1 May, and one day less
                // is the 30th.
                System.DateTime datetimeMonthFirst1 = new System.DateTime(datetimeMonthFirst.Year, datetimeMonthFirst.Month, 1);
                System.DateTime datetimeMonthLast = datetimeMonthFirst1.AddMonths(1).AddDays(-1);
                txtFromDate.Text = datetimeMonthFirst1.ToString("dd-MMM-yyyy");
                txtToDate.Text = datetimeMonthLast.ToString("dd-MMM-yyyy");

                // If the DefaultUOM setting is present, it is preselected. It must match an id in
                // the list, or setting SelectedValue throws and the exception is logged.
                strDefaultUOM = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                string whereClause = "UOMMaster  where isquantity ='1'";
                ddlUOM.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataValueField = "id";
                ddlUOM.DataBind();
                // Inserted after binding so it sits at index 0; btnGo_Click sends UOM "0" when
                // this entry is chosen.
                ddlUOM.Items.Insert(0, "Reporting Unit");

                if (strDefaultUOM != "")
                {
                    ddlUOM.SelectedValue = strDefaultUOM;
                }
                else
                {
                    ddlUOM.SelectedIndex = 0;
                }
                ////pagination
                navigatorSetting(false);
                // The page size comes through Session["RowCount"]. Values above 9 turn on paging
                // with that size; anything else, including a missing value read as 0, turns paging
                // off.
                int i = Convert.ToInt32(Session["RowCount"]);
                if (dgStockNSales.Items.Count == 0)
                {
                    btnExport.Enabled = false;
                }
                if (i > 9)
                {
                    this.dgStockNSales.AllowPaging = true;
                    this.dgStockNSales.PageSize = i;
                }
                else
                {
                    this.dgStockNSales.AllowPaging = false;
                }
                lblError.Text = "";
                // Reset so the next fresh load starts unpaged and with no chosen distributors.
                Session["RowCount"] = 0;
                Session["DictionaryParameter"] = null;
                ////end
            }
            catch (OdbcException ODBCExp)
            {
                exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :Page_Load()", ODBCExp.ToString());
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :Page_Load()", ex.ToString());
            }
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // Unless "all" is checked, at least one distributor must be in the list.
            if (chkAllDistributor.Checked == false && lstGroup.Items.Count == 0)
            {
                lblError.Text = "Please Select Distributor  ";
                return;
            }
            // Convert.ToDateTime throws on text it cannot parse, and the catch below logs it.
            // Equal dates pass.
            if (Convert.ToDateTime(txtFromDate.Text) > Convert.ToDateTime(txtToDate.Text))
            {
                lblError.Text = "To Date should be greatter than From Date. ";
                // Keeps the current page size for the next fresh load.
                Session["RowCount"] = dgStockNSales.PageSize;
                return;
            }

            int intCriteria = 0;
            // A new search always starts at the first page.
            dgStockNSales.CurrentPageIndex = 0;
            string strVal = "";
            string strStoredCriteria = "";
            string strFilterValue = "";


            Dictionary<string, string> dicParameter = new Dictionary<string, string>();

            if (Session["DictionaryParameter"] != null)
            {
                dicParameter = (Dictionary<string, string>)Session["DictionaryParameter"];
                // Builds the id filter and the name list in one pass. For example, {N1:"5",
                // N2:"7"} gives "'5','7'" and "N1,N2" once the trailing and leading commas are
                // removed.
                foreach (KeyValuePair<string, string> item in dicParameter)
                {

                    strVal += "'" + item.Value + "',";
                    strStoredCriteria += "," + item.Key;
                    intCriteria++;
                }
                if (strVal.Length > 0)
                {
                    strFilterValue = strVal.Remove(strVal.Length - 1, 1);
                }
                if (strStoredCriteria.Length > 0)
                {
                    strStoredCriteria = strStoredCriteria.Substring(1);
                }
                // The name list is reused as the criteria line of the Excel export.
                Session["criteriaToExportExcel"] = strStoredCriteria;
            }
            string strQry = "";
            string strUOM = ddlUOM.SelectedValue;


            if (ddlUOM.SelectedIndex == 0)
            {
                strUOM = "0";
            }
            // With all distributors checked, the chosen ids are ignored and an empty filter is
            // passed.
            if(chkAllDistributor.Checked==true)
            {
                strFilterValue = "";
            }
            // ODBC binds the "?" placeholders by position, so the five parameters below must stay
            // in this order; their names play no part in matching.
            strQry = "set quoted_identifier off " +
                                " exec prSupplierStockAndSales ?,?,?,?,? ";
            OdbcDataAdapter odbcDataAdap = new OdbcDataAdapter(strQry, odbcCon);
            // A timeout of 0 lets the procedure run with no time limit.
            odbcDataAdap.SelectCommand.CommandTimeout = 0;
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@UserAreaID", Convert.ToString(Session["UserAreaID"]));
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@UOM", strUOM);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@Distributor", strFilterValue);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            odbcDataAdap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            // dsbind is a field created fresh for each request, so the fill does not add to
            // earlier results.
            odbcDataAdap.Fill(dsbind);
            dgStockNSales.DataSource = dsbind;
            dgStockNSales.DataBind();
            // Cached for paging and export. The export button is enabled only when rows came back.
            Session["GrdData"] = dsbind;
            lblError.Text = "";
            if (dgStockNSales.Items.Count > 0)
            {
                btnExport.Enabled = true;
            }


            ////start for pagination
            if (dgStockNSales.Items.Count > 9)
            {
                // More than 9 bound rows shows the navigation controls and turns on paging.
                navigatorSetting(true);
                this.dgStockNSales.AllowPaging = true;
            }
            else
            {
                navigatorSetting(false);
                this.dgStockNSales.AllowPaging = false;
            }
            // Saves the page size for the next fresh load.
            Session["RowCount"] = dgStockNSales.PageSize;
            ////end for pagination
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnGo_Click()", ex.ToString());
        }

    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Clears the selection on screen and in Session, then restores the same defaults as the
        // first load.
        lstGroup.Items.Clear();
        chkAllDistributor.Checked = false;
        dgStockNSales.DataSource = null;
        dgStockNSales.DataBind();
        ddlUOM.SelectedIndex = 0;
        navigatorSetting(false);
        lblError.Text = "";
        btnExport.Enabled = false;
        Session["DictionaryParameter"] = null;
        txt_Distributor.Text = "";
        hdfDistributorid.Value = "";
        System.DateTime datetimeMonthFirst = System.DateTime.Now;
        System.DateTime datetimeMonthFirst1 = new System.DateTime(datetimeMonthFirst.Year, datetimeMonthFirst.Month, 1);
        System.DateTime datetimeMonthLast = datetimeMonthFirst1.AddMonths(1).AddDays(-1);
        txtFromDate.Text = datetimeMonthFirst1.ToString("dd-MMM-yyyy");
        txtToDate.Text = datetimeMonthLast.ToString("dd-MMM-yyyy");
        strDefaultUOM = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

        if (strDefaultUOM != "")
        {
            ddlUOM.SelectedValue = strDefaultUOM;
        }
        else
        {
            ddlUOM.SelectedIndex = 0;
        }
    }

    protected void btnExport_Click(object sender, EventArgs e)
    {
        string strExlFile = string.Empty;
        string strPath = string.Empty;
        string excelFileExtention = string.Empty;

        // Error location markers are kept in Session while the export runs.
        Session["ErrorLocation"] = "Error in SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";


        try
        {


            Export exp = new Export();
            string strSubTitle = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text;
            string GeneratedOn = " Generated on " + DateTime.Now;
            string strUOM = " Output in " + ddlUOM.SelectedItem.Text;
            // The extension from Session["ExcelFileExtension"] is used both in the file name and
            // by AddExcelObject.
            excelFileExtention = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            strExlFile = Convert.ToString(Session["UserName"]) + "_" + "SupplierwiseStocknSalesReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelFileExtention;
            string strTitle = "Supplier Wise Stock And Sales Report";
            if (chkAllDistributor.Checked)
            {

                // Drops the last two characters of the label text for the "All" caption.
                strDistributor = "All " + lbldist.Text.Substring(0, lbldist.Text.Length - 2);
            }
            else
            {
                strDistributor = lbldist.Text;
                // Otherwise the label is followed by the names saved by btnGo_Click; with no
                // earlier search this adds nothing.
                strDistributor += (string)Session["criteriaToExportExcel"];
            }
            string thead = string.Empty;
            // Builds the export from the cached grid data, so the file reflects the last search,
            // not the current filter controls.
            thead = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strTitle, strDistributor, strSubTitle + GeneratedOn, strUOM, (DataSet)Session["GrdData"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // The file is written beside the page, and the script opens it by the same relative
            // name.
            strPath = Server.MapPath(strExlFile);
            exp.AddExcelObject(strPath, thead, excelFileExtention);

            String csname1 = "clientScript";
            String sStartupScript = "<script language=JavaScript>window.open('" + strExlFile + "','SupplierwiseStocknSalesReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered(csname1))
            {
                Type cstype = GetType();
                System.Web.UI.ClientScriptManager cs = ClientScript;
                cs.RegisterStartupScript(cstype, csname1, sStartupScript);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Rebinds from the cached data and records the page size for the next fresh load.
    /// </summary>
    protected void BindGrid()
    {

        //Bind Grid with Paging.
        dgStockNSales.DataSource = (DataSet)Session["GrdData"]; ;
        dgStockNSales.DataBind();
        //Assigning RowCount (No. of rows to be displayed in particular page to Session.
        Session["RowCount"] = dgStockNSales.PageSize;


    }
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // Names are the keys in both the list and the dictionary, so removing by the selected
            // item's text keeps the two in step. If no dictionary is in Session and an item is
            // selected, the call throws and the exception is logged.
            dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            if (lstGroup.SelectedIndex != -1)
            {
                dicDistributorId.Remove(lstGroup.SelectedItem.Text);
                lstGroup.Items.Remove(lstGroup.SelectedItem.Text);
            }
            Session["DictionaryParameter"] = dicDistributorId;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // The name is shown in the list before it is recorded. Dictionary.Add throws on a name
            // already present; the exception is logged and the text boxes keep their contents.
            lstGroup.Items.Add(txt_Distributor.Text);
            if (Session["DictionaryParameter"] != null)
            {
                dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            }
            // The id comes from the hidden field hdfDistributorid.
            dicDistributorId.Add(txt_Distributor.Text, hdfDistributorid.Value);
            Session["DictionaryParameter"] = dicDistributorId;
            txt_Distributor.Text = "";
            hdfDistributorid.Value = "";


        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
    }

    /// <summary>
    /// Shows or hides all three navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// The command carries the target page index as a boxed int in CommandArgument. The grid is
    /// rebound from Session["GrdData"] without querying again.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }

    /// <summary>
    /// Same page switch as the left navigator, from the cached data.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }

    /// <summary>
    /// Same page switch as the left navigator, from the cached data.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }
}
