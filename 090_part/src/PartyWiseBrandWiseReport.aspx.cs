/*
 * Builds a party-by-brand average report for a distributor and date range by running one stored
 * procedure over ODBC and showing the result in a paged DataGrid. Page_Load fills the distributor
 * list, limited to areas whose parent list matches the session's UserAreaID, and the brand check
 * list. btnGo_Click collects the filters, runs the query, stores the DataSet and a text summary of
 * the filters in Session, and binds the grid. The three navigator handlers and btnExcel_Click work
 * only from that Session copy, so btnGo_Click must have run in the same session first.
 * btReset_Click drops the stored DataSet and hides the navigators.
 */
using AjaxControlToolkit;
using genFun;
using Smile.net;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class PartyWiseBrandWiseReport : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();

    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    /// <summary>
    /// Starts empty on each request, so the text built in btnGo_Click does not pile up across
    /// clicks; btnExcel_Click reloads it from Session instead.
    /// </summary>
    string strCriteria = string.Empty;

    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection odbcCon = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        if (!this.Page.IsPostBack)
        {
            // LIKE '%id%' matches any AreaParentId that contains the session area id as a
            // substring; a null UserAreaID concatenates as empty, giving '%%', which matches every
            // non-null value.
            ddlDistributor.DataSource = genClass.FillCombo(connectionString, "", "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUserAreaId + "%')) order by distributor ASC");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            // The blank-valued first item stands for no distributor; btnGo_Click tests
            // SelectedValue for empty to leave that filter out.
            ListItem newItem = new ListItem("Select Distributor", "");
            ddlDistributor.Items.Insert(0, newItem);
            chkBrand.DataSource = genClass.FillCombo(connectionString, "", "select Id,Name from SUBGROUPMASTER where groupid='brand' order by name");
            chkBrand.DataTextField = "Name";
            chkBrand.DataValueField = "id";
            chkBrand.DataBind();
            navigatorSetting(false);
            chkAllBrand.Attributes["onclick"] = "checkDistributor();";
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Going back to page 0 keeps the grid from pointing past the last page when the new result
        // has fewer pages than the previous one, which would make DataBind throw.
        dgPartyBrandWiseReport.CurrentPageIndex = 0;

        OdbcConnection odbcConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
         DataSet oDs = new DataSet();
        string strSalesForceName=string.Empty, fromDate=string.Empty, toDate=string.Empty, distributor = string.Empty, strquery, distributorName = string.Empty,
          brandName = string.Empty, brand = string.Empty;
         distributor = ddlDistributor.SelectedValue;
        distributorName = ddlDistributor.SelectedItem.ToString();
        fromDate = txtFromDate.Text.ToString();
        toDate = txtToDate.Text.ToString();

        // Sized to the full brand count so every selected item fits; unused slots stay null and
        // the joining loop skips them.
        string[] arrayBrand = new string[chkBrand.Items.Count];
        string[] arraybrandname = new string[chkBrand.Items.Count];
        int iter = 0;
        // When All Brands is checked, brand stays empty and that empty string is what goes to the
        // procedure.
        if (chkAllBrand.Checked == false)
        {
            foreach (ListItem li in chkBrand.Items)
            {
                if (li.Selected)
                {
                    arrayBrand[iter] = li.Value;
                    arraybrandname[iter] = li.Text;
                    iter = iter + 1;
                }
            }

            for (int ai = 0; ai < arrayBrand.Length; ai++)
            {
                if (arrayBrand[ai] != null)
                {
                    // For selected brands with values B1 and B2 this builds 'B1','B2', and
                    // brandName builds their texts; the trailing comma is cut off below.
                    brand = brand + "'" + arrayBrand[ai] + "',";
                    brandName = brandName + arraybrandname[ai] + ",";
                }
            }
            if (!string.IsNullOrEmpty(brand))
            {
                brand = brand.Substring(0, brand.Length - 1);
                brandName = brandName.Substring(0, brandName.Length - 1);
                // Each criterion ends with a comma, e.g. "Brand: X,Y,Distributor: Z,".
                strCriteria = strCriteria + "Brand: " + brandName + ",";
            }
        }

        if (!string.IsNullOrEmpty(distributor))
        { strCriteria = strCriteria + "Distributor: " + distributorName + ","; }

        if (!string.IsNullOrEmpty(fromDate))
        { strCriteria = strCriteria + "From Date: " + fromDate + ","; }

        if (!string.IsNullOrEmpty(toDate))
        { strCriteria = strCriteria + "To Date: " + toDate + ","; }

        if (odbcConn.State == ConnectionState.Open)
        { odbcConn.Close(); }

        odbcConn.Open();
        // The five ? markers bind in order to LoginId, Distributor, Brand, FromDate and ToDate;
        // the two trailing zeros are fixed arguments, and the bracketed name is needed because it
        // contains a slash.
        strSalesForceName =
           "set quoted_identifier off " +
           " exec [prPartyWiseBrandWiseAverage/ContributionSales] ?,?,?,?,?,0,0 ";

        OdbcDataAdapter odbcDa = new OdbcDataAdapter(strSalesForceName, odbcConn);
        // A timeout of 0 means no limit, so a slow report waits instead of failing.
        odbcDa.SelectCommand.CommandTimeout = 0;
        odbcDa.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
        odbcDa.SelectCommand.Parameters.AddWithValue("@Distributor", distributor ?? string.Empty);
        odbcDa.SelectCommand.Parameters.AddWithValue("@Brand", brand);
        // The dates go as the raw textbox text, with no parsing on this side.
        odbcDa.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
        odbcDa.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
        odbcDa.Fill(oDs);

        if (oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
        {
            // With two or more rows, the last two are relabelled as summary rows: for 10 rows,
            // index 9 becomes AVAILABILITY and index 8 GRANDTOTAL. A single-row result is left
            // unchanged.
            if (oDs.Tables[0].Rows.Count > 1)
            {
                oDs.Tables[0].Rows[oDs.Tables[0].Rows.Count - 1]["Party"] = "AVAILABILITY";
                oDs.Tables[0].Rows[oDs.Tables[0].Rows.Count - 2]["Party"] = "GRANDTOTAL";
            }
            dgPartyBrandWiseReport.DataSource = oDs;            
            dgPartyBrandWiseReport.DataSource = oDs;
            dgPartyBrandWiseReport.DataBind();
            // The criteria summary is saved only when rows came back.
            Session["Criteria"] = strCriteria;

            if (dgPartyBrandWiseReport.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);
        }
        // Stored even when empty, so a later export or page change uses this result and not an
        // older one.
        Session["dsPartyBrandWiseData"] = oDs;

        if (odbcConn.State == ConnectionState.Open) { odbcConn.Close(); }
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        DataSet dsPartyBrandWiseRep = new DataSet();
        string strFileName = string.Empty, strReportTitle = string.Empty, savepath = string.Empty, contractName = string.Empty;
        try
        {
            // The name is the session user name plus a yyyyMMMddhhmmss stamp; hh is a 12-hour
            // clock, so runs twelve hours apart at the same minute and second produce the same
            // name.
            strFileName = (string)Session["UserName"] + "_PartyBrandWiseAverageReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strReportTitle = "PartyWise BrandWise Average Report";
            // MapPath of a bare file name places the file beside the page, so the relative name
            // opened by the script below reaches it.
            savepath = Server.MapPath(strFileName);
            dsPartyBrandWiseRep = (DataSet)Session["dsPartyBrandWiseData"];
            contractName = (string)Session["CompName"];
            strCriteria = (string)Session["Criteria"];
            string finalExcelExport = string.Empty;


            // When no report has been run in this session, or after reset, nothing is written and
            // the click has no visible effect.
            if (dsPartyBrandWiseRep != null)
            {
                // An old file of the same name is removed first because AppendText would otherwise
                // add to it.
                if (System.IO.File.Exists(savepath))
                {
                    System.IO.File.Delete(savepath);
                }
                System.IO.StringWriter strWriter = new System.IO.StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(strWriter);

                // The string returned here becomes the whole content of the file.
                finalExcelExport = export.Export_Master_Excel(contractName, strReportTitle, strCriteria, "", "", dsPartyBrandWiseRep, true, true);
                System.IO.StreamWriter sw = System.IO.File.AppendText(savepath);
                sw.WriteLine(finalExcelExport);
                sw.Close();
                // Session["IsExcel"] must be set; ToString on a missing entry throws, and the
                // catch logs it after the file has already been written.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (isExcel)
                {
                    genClass.SaveAsExcel(savepath);
                }

                string fileVariable = "<script language=JavaScript>window.open(" + "'" + strFileName + "'" + ",'PartyWiseBrandWiseAverageReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key check keeps the open-window script from being registered twice in one
                // response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fileVariable);
            }
        }
        catch (Exception exp)
        { export.WriteToLog("PartyWiseBrandWiseReport: btnExcel_Click()", (exp.InnerException ?? exp).Message); }
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        // Clearing this entry also makes btnExcel_Click and the navigator rebinding find no data.
        Session["dsPartyBrandWiseData"]= null;
        ddlDistributor.SelectedIndex = 0;
        chkBrand.SelectedIndex = -1;
        chkAllBrand.Checked = false;
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        dgPartyBrandWiseReport.DataSource = null;
        dgPartyBrandWiseReport.DataBind();
        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;

    }

    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Scratch values for the current request only; what outlasts it are the Session entries the
    /// navigator handlers write.
    /// </summary>
    int Olds;
    int PageCount;

    /// <summary>
    /// Rebinds from Session at the requested page, then saves the page index, the page count and
    /// the rows on this page. Session["Pages"] is page count times rows shown, e.g. 5 pages with 20
    /// rows gives 100, but on a 7-row last page it gives 35.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyBrandWiseReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PartyBrandWisePgIndex"] = dgPartyBrandWiseReport.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyBrandWiseReport.PageCount;
        Session["OldDataSet"] = dgPartyBrandWiseReport.Items.Count;

        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyBrandWiseReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["PartyBrandWisePgIndex"] = dgPartyBrandWiseReport.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyBrandWiseReport.PageCount;
        Session["OldDataSet"] = dgPartyBrandWiseReport.Items.Count;

        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyBrandWiseReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["PartyBrandWisePgIndex"] = dgPartyBrandWiseReport.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyBrandWiseReport.PageCount;
        Session["OldDataSet"] = dgPartyBrandWiseReport.Items.Count;

        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// Paging rebinds from the Session copy rather than the database, so it always shows the result
    /// of the last btnGo_Click; a null entry binds an empty grid.
    /// </summary>
    private void BindGrid()
    {
        dgPartyBrandWiseReport.DataSource = (DataSet)Session["dsPartyBrandWiseData"];
        dgPartyBrandWiseReport.DataBind();


    }

}
