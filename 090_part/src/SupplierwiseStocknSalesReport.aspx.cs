/*
 * Serves a supplier-wise stock and sales report. The user builds a distributor list with the add
 * and remove buttons. Each entry is kept in a session dictionary that maps the shown name to the
 * id from a hidden field. Go runs a parameterised stored procedure for that list, the chosen UOM
 * and a date range, binds the grid and caches the DataSet in Session["GrdData"]. The pager
 * handlers and the Excel export read that cache instead of querying again, so Go must run before
 * either has data. Session["RowCount"] carries the last grid page size into the next first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;


public partial class SupplierwiseStocknSalesReport : System.Web.UI.Page
{
    /// <summary>
    /// Read once when the page object is created; Page_Load opens no connection when this is empty.
    /// </summary>
    readonly string strconn = ConfigurationSettings.AppSettings["ConnectionString"];
    string strDistributor = "";
    readonly OdbcCommand cmdODBC = new OdbcCommand();
    readonly DataSet dsbind = new DataSet();
    readonly GenClass objGen = new GenClass();
    readonly Export exp = new Export();
    private OdbcConnection odbcCon;

    string strDefaultUOM = string.Empty;
    /// <summary>
    /// A fresh empty dictionary exists on each request; the session copy under DictionaryParameter
    /// holds the list across postbacks.
    /// </summary>
    Dictionary<string, string> dicDistributorId = new Dictionary<string, string>();

    DataSet oDS = new DataSet();
    GenClass genClass = new GenClass();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (strconn != "")
        {
            // Created on every request, including postbacks, because btnGo_Click runs after
            // Page_Load and passes this connection to its adapter.
            odbcCon = new OdbcConnection(strconn);
        }
        if (!IsPostBack)
        {

            try
            {
                strDistributor = genClass.getLabelName("DISTRIBUTOR");
                lbldist.Text = strDistributor;
                // The full label is shown first, then its last character is removed for the
                // checkbox and watermark text; an empty label makes Remove throw, and the general
                // catch logs it.
                strDistributor = strDistributor.Remove(strDistributor.Length - 1, 1);
                chkAllDistributor.Text = "All " + strDistributor;
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + strDistributor + " Name";
                DateTime dtFrom = DateTime.Now;

                DateTime thisDate = new DateTime(dtFrom.Year, dtFrom.Month, 1);
                // First day of the current month plus one month, minus one day, gives the month's
                // last day; in a leap-year February this yields the 29th.
                DateTime lastDate = thisDate.AddMonths(1).AddDays(-1);

                txtFromDate.Text = thisDate.ToString("dd-MMM-yyyy");
                txtToDate.Text = lastDate.ToString("dd-MMM-yyyy");
                strDefaultUOM = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

                // Passed as a table name with a WHERE clause, so only UOMs flagged as quantities
                // are listed.
                String strUOMquery = "UOMMaster  where isquantity ='1'";

                ddlUOM.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strUOMquery);

                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataValueField = "id";
                ddlUOM.DataBind();
                // Index 0 is the "Reporting Unit" entry, which btnGo_Click turns into UOM 0.
                ddlUOM.Items.Insert(0, "Reporting Unit");
                if (strDefaultUOM != "")
                {
                    ddlUOM.SelectedValue = strDefaultUOM;

                }
                else
                {
                    ddlUOM.SelectedIndex = 0;
                }
                navigatorSetting(false);

                // Read before being reset to 0 further down; it holds the page size stored by the
                // last Go or BindGrid, and on a new session it converts to 0, so paging stays off.
                int PageCount = Convert.ToInt32(Session["RowCount"]);
                // The grid has not been bound yet on first load, so export starts disabled.
                if (dgStockNSales.Items.Count == 0)
                {
                    btnExport.Enabled = false;

                }

                if (PageCount > 9)
                {
                    dgStockNSales.AllowPaging = true;
                    dgStockNSales.PageSize = PageCount;
                }
                else
                {
                    dgStockNSales.AllowPaging = false;
                }
                lblError.Text = "";
                Session["RowCount"] = 0;
                Session["DictionaryParameter"] = null;
            }

            catch (OdbcException od)
            {
                exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :Page_Load()", od.ToString());
            }

            catch (Exception ex)
            {
                exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :Page_Load()", ex.ToString());
            }
        }
    }

    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        try
        {
            // Either "All" must be checked or at least one distributor must be in the list.
            if (chkAllDistributor.Checked == false && lstGroup.Items.Count == 0)
            {
                lblError.Text = "Please Select Distributor  ";
            }
            else
            {
                // Both dates are parsed from the text boxes; text that cannot be parsed throws and
                // is logged by the outer catch.
                if (Convert.ToDateTime(txtFromDate.Text) > Convert.ToDateTime(txtToDate.Text))
                {
                    lblError.Text = "To Date should be greatter than From Date. ";
                }
                else
                {
                    int count = 0;
                    dgStockNSales.CurrentPageIndex = 0;
                    string strdivisionCode = "";
                    string res = "";
                    string result = "";
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    // Without a session dictionary the distributor list stays empty and
                    // criteriaToExportExcel keeps its previous value.
                    if (Session["DictionaryParameter"] != null)
                    {
                        data = (Dictionary<string, string>)Session["DictionaryParameter"];
                        foreach (KeyValuePair<string, string> entry in data)
                        {
                            // Builds a quoted id list and a name list: entries {X: 7, Y: 9} give
                            // 'X'-free ids '7','9', after the trailing comma is cut below, and
                            // names "X,Y" after the leading comma is cut.
                            strdivisionCode = strdivisionCode + "'" + Convert.ToString(entry.Value).Replace("'", "''") + "',";
                            res = res + "," + entry.Key;
                            count++;
                        }
                        if (strdivisionCode.Length > 0)
                        {
                            result = strdivisionCode.Remove(strdivisionCode.Length - 1, 1);
                        }
                        if (res.Length > 0)
                        {
                            res = res.Substring(1);
                        }
                        // The joined names are shown in the export header.
                        Session["criteriaToExportExcel"] = res;
                    }

                    string strquery = "";

                    String selUOM = ddlUOM.SelectedValue;
                    if (ddlUOM.SelectedIndex == 0)
                    {
                        selUOM = "0";
                    }
                    string fromDate = txtFromDate.Text;
                    string toDate = txtToDate.Text;
                    string distributorList;

                    if (chkAllDistributor.Checked == true)
                    {
                        distributorList = "";
                    }
                    else
                    {
                        // With "All" checked an empty list is sent, whatever distributors are
                        // listed.
                        distributorList = result;
                    }
                    // ODBC binds ? markers by position, so the five parameters below must be added
                    // in this exact order; their names are not used for binding.
                    strquery = "set quoted_identifier off  exec prSupplierStockAndSales ?,?,?,?,? ";

                    OdbcDataAdapter cmd = new OdbcDataAdapter(strquery, odbcCon);
                    cmd.SelectCommand.Parameters.AddWithValue("@UserAreaID", Convert.ToString(Session["UserAreaID"]));
                    cmd.SelectCommand.Parameters.AddWithValue("@UOM", selUOM);
                    cmd.SelectCommand.Parameters.AddWithValue("@Distributors", distributorList);
                    // Dates are passed as the text typed in the boxes, not as DateTime values.
                    cmd.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
                    cmd.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
                    // A timeout of 0 lets the procedure run with no time limit.
                    cmd.SelectCommand.CommandTimeout = 0;
                    cmd.Fill(dsbind);

                    dgStockNSales.DataSource = dsbind;
                    dgStockNSales.DataBind();
                    // Cached for the pager handlers, BindGrid and the export.
                    Session["GrdData"] = (DataSet)dsbind;
                    lblError.Text = "";
                    if (dgStockNSales.Items.Count > 0)
                    {
                        btnExport.Enabled = true;
                    }

                    // More than 9 bound rows turns on the pager controls and grid paging.
                    if (dgStockNSales.Items.Count > 9)
                    {
                        navigatorSetting(true);
                        dgStockNSales.AllowPaging = true;
                    }
                    else
                    {
                        navigatorSetting(false);
                        dgStockNSales.AllowPaging = false;
                    }

                }
                // Stored even when the date check failed, so the next first load can restore the
                // page size.
                Session["RowCount"] = dgStockNSales.PageSize;
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
    }

    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears the list box, the session dictionary and the grid, but leaves Session["GrdData"]
        // in place.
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


        DateTime dtFrom = DateTime.Now;

        DateTime thisDate = new DateTime(dtFrom.Year, dtFrom.Month, 1);
        DateTime lastDate = thisDate.AddMonths(1).AddDays(-1);

        txtFromDate.Text = thisDate.ToString("dd-MMM-yyyy");
        txtToDate.Text = lastDate.ToString("dd-MMM-yyyy");
        // The default UOM is read again so Reset matches a first load.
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

    protected void btnExport_Click(object sender, System.EventArgs e)
    {
        string strFilePath = string.Empty;
        string strFullPath = string.Empty;
        string extension = string.Empty;
        // These session entries record where the export is in case an error is reported elsewhere.
        Session["ErrorLocation"] = "Error in SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export exp = new Export();
            string strUsrAreaId = (string)Session["UserAreaID"];
            string p_strPeriod = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text;

            string footNote = " Generated on " + System.DateTime.Now;
            String selUOMtext = ddlUOM.SelectedItem.Text;

            string p_strOutputUOM = " Output in " + selUOMtext;
            // The extension comes from the session in lower case and is used both in the file name
            // and in the AddExcelObject call.
            extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            strFilePath = (string)Session["UserName"] + "_SupplierwiseStocknSalesReport_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;
            string tname = "Supplier Wise Stock And Sales Report";
            if (chkAllDistributor.Checked == true)
            {
                // The label still holds the full text set on first load; its last two characters
                // are dropped before "All " is prefixed.
                strDistributor = "All " + lbldist.Text.Substring(0, lbldist.Text.Length - 2);
            }
            else
            {
                strDistributor = lbldist.Text;
                // The names saved by the last Go are appended directly after the label, with no
                // separator.
                strDistributor = strDistributor + (string)Session["criteriaToExportExcel"];
            }
            string p_strFileName = string.Empty;
            // Builds from the cached grid data, so it reflects the last Go, not the current form
            // values.
            p_strFileName = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], tname, strDistributor, p_strPeriod + footNote, p_strOutputUOM, (DataSet)Session["GrdData"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The path is mapped relative to this page, and the script below opens the same
            // relative name in a new window.
            strFullPath = Server.MapPath(strFilePath);
            exp.AddExcelObject(strFullPath, p_strFileName, extension);
            string strScript = "<script language=JavaScript>window.open('" + strFilePath + "','SupplierwiseStocknSalesReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key means the script is registered at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    protected void BindGrid()
    {
        // Rebinds from the cache and records the page size for the next first load.
        dgStockNSales.DataSource = (DataSet)Session["GrdData"];
        dgStockNSales.DataBind();
        Session["RowCount"] = dgStockNSales.PageSize;

    }


    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // Without a session dictionary this is null, and removing a selected item throws; the
            // catch only logs it.
            dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            if (lstGroup.SelectedIndex != -1)
            {


                // The shown text is the dictionary key, so the list item and its id are removed
                // together.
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
            // The text is added to the list before the dictionary; a name already in the
            // dictionary makes Add throw after the list item was added, and only the log records
            // it.
            lstGroup.Items.Add(txt_Distributor.Text);
            if (Session["DictionaryParameter"] != null)
            {
                dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            }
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
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int page index, otherwise the cast throws.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];

        // Rebinds the cached DataSet at the new page without running the procedure again.
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();

    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {

        // Same handling as the left pager: set the page index, then rebind from the session cache.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];

        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {

        // Same handling as the other pagers; a null cache leaves the grid empty.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];

        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }
}
