/*
 * Builds a supplier-wise stock and sales report. The user adds distributors one at a time, each
 * shown in lstGroup and kept in a session dictionary from display name to id, or ticks the
 * all-distributors box; then sets a date range and unit. btnGo_Click sends these to a stored
 * procedure over ODBC, binds the result to a DataGrid and stores it in Session["GrdData"]. Paging
 * through the navigators and the Excel export both reread that session copy, so neither has data
 * until a Go has run. Session["RowCount"] carries the grid page size from one run to the next page
 * load.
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
using System.Collections.Generic;
using left;
using Footer;
using Smile.net;
using Smile.com;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
 

public partial class SupplierwiseStocknSalesReport : System.Web.UI.Page
{
    String strconn = ConfigurationSettings.AppSettings["ConnectionString"];
    String strDistributor = "";
    OdbcCommand cmdODBC = new OdbcCommand();
    DataSet dsbind = new DataSet();

    GenClass objGen = new GenClass();
    Export exp = new Export();
    String strDefaultUOM = string.Empty;
    /// <summary>
    /// Maps each distributor name shown in lstGroup to its id; the live copy is in
    /// Session["DictionaryParameter"] and this field holds it for one request.
    /// </summary>
    Dictionary<string, string> dicDistributorId = new Dictionary<string, string>();

    DataSet oDS = new DataSet();
    GenClass genClass = new GenClass();

    OdbcConnection odbcCon;
    int Oldds, PageCount;


    protected void Page_Load(object sender, EventArgs e)
    {
        // The connection is only built when a connection string is configured; btnGo_Click uses it
        // for the query.
        if (strconn != "")
        {
            odbcCon = new OdbcConnection(strconn);
        }
        if (!IsPostBack)
        {
            try
            {
                strDistributor = genClass.getLabelName("DISTRIBUTOR");
                lbldist.Text = strDistributor;
                // Drops the last character of the label name, so a name such as "Outlets" reads
                // "All Outlet" in the check box.
                strDistributor = strDistributor.Remove(strDistributor.Length - 1, 1);
                chkAllDistributor.Text = "All " + strDistributor;
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + strDistributor + " Name";


                DateTime oNow = DateTime.Now;
                DateTime startOfMonth = new DateTime(oNow.Year, oNow.Month, 1);
                // First day of the next month minus one day gives the last day of this one,
                // whatever the month's length: in a 30-day month, day 1 becomes day 30.
                DateTime endOfMonth = startOfMonth.AddMonths(1).AddDays(-1);

                txtFromDate.Text = startOfMonth.ToString("dd-MMM-yyyy");
                txtToDate.Text = endOfMonth.ToString("dd-MMM-yyyy");

                strDefaultUOM = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

            string UOMQuery = "UOMMaster  where isquantity ='1'";

                ddlUOM.DataSource = objGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], UOMQuery);
                ddlUOM.DataTextField = "UOMDescription";
                ddlUOM.DataValueField = "id";
                ddlUOM.DataBind();
                // Inserted after binding, so index 0 is always "Reporting Unit", which btnGo_Click
                // sends as unit "0".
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
                // RowCount holds the page size saved by a previous report run; it is read here
                // before being reset to 0 below.
                int rows = Convert.ToInt32(Session["RowCount"]);
                if (dgStockNSales.Items.Count == 0)
                {
                    btnExport.Enabled = false;
                }
                // Paging is switched on, with that page size, only when the saved size is above
                // nine.
                if (rows > 9)
                {
                    dgStockNSales.AllowPaging = true;
                    dgStockNSales.PageSize = rows;
                }
                else
                { dgStockNSales.AllowPaging = false; }

                lblError.Text = "";
                Session["RowCount"] = 0;
                Session["DictionaryParameter"] = null;
                
            }
            catch (OdbcException oExc)
            {
                exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :Page_Load()", oExc.ToString());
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
        // A run needs either the all-distributors box or at least one distributor in the list.
        if (!chkAllDistributor.Checked && lstGroup.Items.Count == 0)
        {
            lblError.Text = "Please Select Distributor  ";
        }
        else
        {
            // Both dates are parsed with Convert.ToDateTime; a text that cannot be parsed throws
            // and the outer catch logs it.
            if (Convert.ToDateTime(txtFromDate.Text) > Convert.ToDateTime(txtToDate.Text))
            {
                lblError.Text = "To Date should be greatter than From Date. ";
            }
            else
            {

                int j = 0;
                dgStockNSales.CurrentPageIndex = 0;
                String ids = "";
                String strlblId = "";
                string criteria = "";

                Dictionary<string, string> dicParameter = new Dictionary<string, string>();

                if (Session["DictionaryParameter"] != null)
                {
                    // Ids are quoted and joined for the procedure and names are joined for the
                    // export heading: entries A→1 and B→2 give criteria '1','2' and label A,B once
                    // the trailing and leading commas are cut off. Quotes inside an id are
                    // doubled.
                    dicParameter = (Dictionary<string, string>)Session["DictionaryParameter"];

                    foreach (KeyValuePair<string, string> entry in dicParameter)
                    {
                        ids = ids + "'" + entry.Value.Replace("'", "''") + "',";
                        strlblId = strlblId + "," + entry.Key;
                        j++;
                    }

                    if (ids.Length > 0)
                    {
                        criteria = ids.Remove(ids.Length - 1, 1);
                    }
                    if (strlblId.Length > 0)
                    {
                        strlblId = strlblId.Substring(1);
                    }
                    Session["criteriaToExportExcel"] = strlblId;
                }
                string strSQL = "";
                string strSUOM = ddlUOM.SelectedValue;

                if (ddlUOM.SelectedIndex == 0)
                {
                    strSUOM = "0";
                }
                if (chkAllDistributor.Checked)
                {
                    // With all distributors ticked, an empty criteria is sent even when the list
                    // holds entries.
                    criteria = "";
                }
                // ODBC binds ? markers by position, not by name, so the parameters below must be
                // added in the same order the procedure expects.
                strSQL = "set quoted_identifier off  exec prSupplierStockAndSales ?,?,?,?,?";

                DataTable dt = new DataTable();

                OdbcDataAdapter cmd = new OdbcDataAdapter(strSQL, odbcCon);
                cmd.SelectCommand.Parameters.AddWithValue("@UserAreaID", Convert.ToString(Session["UserAreaID"]));
                cmd.SelectCommand.Parameters.AddWithValue("@UOM", strSUOM);
                cmd.SelectCommand.Parameters.AddWithValue("@Criteria", criteria);
                cmd.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                cmd.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                // A timeout of 0 lets the command run with no time limit.
                cmd.SelectCommand.CommandTimeout = 0;
                cmd.Fill(dsbind);


                dgStockNSales.DataSource = dsbind;
                dgStockNSales.DataBind();

                // The result is kept in session because paging and export rebind from it instead
                // of running the procedure again.
                Session["GrdData"] = dsbind;
                lblError.Text = "";

                if (dgStockNSales.Items.Count > 0)
                {
                    btnExport.Enabled = true;
                }
                // Navigators and paging are turned on only when more than nine items are bound.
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
            // Saved so the next first page load restores the same page size.
            Session["RowCount"] = dgStockNSales.PageSize;
        }
        }
        catch (Exception oExc)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnGo_Click()", oExc.ToString());
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstGroup.Items.Clear();
        chkAllDistributor.Checked = false;

        // Binding null empties the grid; the session dictionary is cleared too so the next run
        // starts with no distributors.
        dgStockNSales.DataSource = null;
        dgStockNSales.DataBind();

        ddlUOM.SelectedIndex = 0;
        navigatorSetting(false);
        lblError.Text = "";
        btnExport.Enabled = false;
        Session["DictionaryParameter"] = null;

        txt_Distributor.Text = "";
        hdfDistributorid.Value = "";

        DateTime oNow = DateTime.Now;
        DateTime startOfMonth = new DateTime(oNow.Year, oNow.Month, 1);
        DateTime endOfMonth = startOfMonth.AddMonths(1).AddDays(-1);

        txtFromDate.Text = startOfMonth.ToString("dd-MMM-yyyy");
        txtToDate.Text = endOfMonth.ToString("dd-MMM-yyyy");

        // The default unit is reloaded from SETTINGS; if it is empty the list falls back to the
        // "Reporting Unit" placeholder.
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
        string physicaPath = string.Empty;
        string excelFilePath = string.Empty;
        string fileExtension = string.Empty;

        // The two session values mark where the export got to before each step.
        Session["ErrorLocation"] = "Error in SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {
            Export oExport = new Export();
            string strInUnit = "";
            string strArea = "";
            strArea = (String)Session["UserAreaID"];
            string strHeader2 = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text;
            string strfooter = " Generated on " + DateTime.Now;
            string strOutUnit = " Output in " + ddlUOM.SelectedItem.Text; ;

            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The file name joins the session user name, the report name, a timestamp and the
            // extension held in session, so each export gets its own file.
            physicaPath = ((String)Session["UserName"]) + "_" + "SupplierwiseStocknSalesReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;

            string strHeader3 = "Supplier Wise Stock And Sales Report";
            if (chkAllDistributor.Checked)
            {
                // Removes the last two characters of the distributor label before prefixing "All
                // ".
                strDistributor = "All " + lbldist.Text.Substring(0, lbldist.Text.Length - 2);
            }
            else
            {
                strDistributor = lbldist.Text;
                // Appends the comma-joined names that btnGo_Click saved for export.
                strDistributor += (string)Session["criteriaToExportExcel"];
            }
            String strMasterHTML = string.Empty;
            // Builds the report HTML from the session copy of the last result, so it matches what
            // the grid showed.
            strMasterHTML = oExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeader3, strDistributor, strHeader2 + strfooter, strOutUnit, (DataSet)Session["GrdData"], true, true);
          
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            excelFilePath = Server.MapPath(physicaPath);
            oExport.AddExcelObject(excelFilePath, strMasterHTML, fileExtension);
            // The saved file is opened in a new browser window by a relative path from this page.
            string strScript = "<script language=JavaScript>window.open('" + physicaPath + "','SupplierwiseStocknSalesReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The startup script is registered only once per key for a response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }

        }
        catch (Exception oExc)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", oExc.ToString());
        }
    }

    protected void BindGrid()
    {
        // Rebinds the grid from the stored result without rerunning the procedure, and saves the
        // current page size for the next load.
        dgStockNSales.DataSource = (DataSet)Session["GrdData"];
        dgStockNSales.DataBind();
        Session["RowCount"] = dgStockNSales.PageSize;
    }
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            if (lstGroup.SelectedIndex != -1)
            {
                // The dictionary key is the display text, so the same text removes the entry from
                // both the dictionary and the list box.
                dicDistributorId.Remove(lstGroup.SelectedItem.Text);
                lstGroup.Items.Remove(lstGroup.SelectedItem.Text);
            }
            Session["DictionaryParameter"] = dicDistributorId;
        }
        catch (Exception oExc)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", oExc.ToString());
        }
    }
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            lstGroup.Items.Add(txt_Distributor.Text);

            // The dictionary is taken from session when one exists; otherwise the empty dictionary
            // created with the page is used.
            if (Session["DictionaryParameter"] != null)
            {
                dicDistributorId = (Dictionary<string, string>)Session["DictionaryParameter"];
            }
            // A name already in the dictionary makes Add throw; the catch below logs it.
            dicDistributorId.Add(txt_Distributor.Text, hdfDistributorid.Value);
            Session["DictionaryParameter"] = dicDistributorId;

            txt_Distributor.Text = "";
            hdfDistributorid.Value = "";

        }
        catch (Exception oExc)
        {
            exp.WriteToLog("SupplierwiseStocknSalesReport.aspx.cs :btnExcel_Click()", oExc.ToString());
        }
    }
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
    }

    /// <summary>
    /// All three navigators are shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {

        // The command argument is taken as the page index to show; the grid is then rebound from
        // the stored result at that page.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same as the left navigator: move to the page in the argument and rebind from the session
        // copy.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same page change and rebind as the other two navigators.
        dgStockNSales.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["GrdData"];
        dgStockNSales.DataSource = oDS;
        dgStockNSales.DataBind();
    }

}
