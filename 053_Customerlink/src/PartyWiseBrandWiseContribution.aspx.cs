/*
 * Runs a party-wise, brand-wise contribution report. On first load it fills a distributor list
 * limited to the user's area and a brand checklist. The Go button turns the chosen distributor,
 * brands, date range and top count into a call to a stored procedure, then binds the result and
 * caches both the DataSet and a readable criteria string in session. The Excel export reads both
 * back from session. The three navigators page through the cached DataSet without querying again
 * and record paging figures in session keys that LicenceType.aspx also writes.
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

public partial class PartyWiseBrandWiseContribution : System.Web.UI.Page
{
    /// <summary>
    /// A new page object is created for each request, so strCriteria starts empty on every postback
    /// and only holds text built during the current click.
    /// </summary>
    private GenClass genClass = new GenClass();
    Export export = new Export();
    private string strLoginId = string.Empty;    
    string strUserAreaId = string.Empty;
    string strCriteria = string.Empty;
    private string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    
    /// <summary>
    /// Doubles single quotes so a value can sit inside a single-quoted SQL literal; null becomes an
    /// empty string, and a'b becomes a''b.
    /// </summary>
    private static string SqlQuote(string strValue)
    {
        return (strValue ?? string.Empty).Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {        
        OdbcConnection objConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        strLoginId = (string)Session["LoginId"];
        // The area id is matched with LIKE '%id%' against AreaParentId, so any parent id
        // containing it matches; id 12 also matches 112.
        strUserAreaId=(string)Session["UserAreaID"];
        if (!this.Page.IsPostBack)
        {
            ddlDistributor.DataSource = genClass.FillCombo(connectionString, "", "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlQuote(strUserAreaId) + "%')) order by distributor ASC");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            // The placeholder has an empty value, so leaving it selected sends an empty
            // distributor id and adds no distributor criteria.
            ListItem itm = new ListItem("Select Distributor", "");
            ddlDistributor.Items.Insert(0, itm);
                                                            
            chkBrand.DataSource = genClass.FillCombo(connectionString, "", "select Id,Name from SUBGROUPMASTER where groupid='brand' order by name");
            chkBrand.DataTextField = "Name";
            chkBrand.DataValueField = "id";
            chkBrand.DataBind();
            navigatorSetting(false);
            // checkDistributor is a client-side function expected in the page markup.
            chkAllBrand.Attributes["onclick"] = "checkDistributor();";                              
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        dgPartyWiseBrandWiseContribution.CurrentPageIndex = 0;
        OdbcConnection objConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet objDS = new DataSet();
        string strFromDate = string.Empty, strToDate = string.Empty;
        string strDistributorId = string.Empty, strDistributor = string.Empty, strBrand = string.Empty, strAllBrand = string.Empty;
        string strTop = string.Empty;
        string strBrandName = string.Empty;
        // Both arrays are sized to the full brand list; slots for unselected brands stay null and
        // are skipped by the next loop.
        string[] strArrID = new string[chkBrand.Items.Count];
        string[] strArrText = new string[chkBrand.Items.Count];
        int count = 0;
        strDistributorId = ddlDistributor.SelectedValue;
        strDistributor = ddlDistributor.SelectedItem.ToString();
        strFromDate = txtFromDate.Text.ToString();
        strToDate = txtToDate.Text.ToString();
        strTop = txtTopNo.Text.ToString();
        if (!chkAllBrand.Checked)
        {
            foreach (ListItem item in chkBrand.Items)
            {
                if (item.Selected == true)
                {
                    strArrID[count] = item.Value;
                    strArrText[count] = item.Text;
                    count++;
                }
            }
            for (int i = 0; i < strArrID.Length; i++)
            {
                if (strArrID[i] != null)
                {
                    // Brands A and B build 'A','B', (trailing comma removed below), with a
                    // matching comma list of their display names.
                    strBrand = strBrand + "'" + SqlQuote(strArrID[i]) + "'" + ",";
                    strBrandName = strBrandName + strArrText[i] + ",";
                }
            }
            if (!string.IsNullOrEmpty(strBrand))
            {
                strBrand = strBrand.Substring(0, strBrand.Length - 1);
                strBrandName = strBrandName.Substring(0, strBrandName.Length - 1);
                strCriteria = strCriteria + "Brand: " + strBrandName + ",";
                // With quoted_identifier off, a double-quoted string is a literal, so the whole
                // list reaches the procedure as one parameter, "'A','B'"; any inner double quotes
                // are doubled.
                strBrand = "\"" + strBrand.Replace("\"", "\"\"") + "\"";
            }
            else
            {
                // No brand ticked and all brands ticked (below) both send an empty string "".
                strBrand = "\"" + strBrand + "\"";
            }

        }
        else
        {
            strBrand = "\"" + strBrand + "\"";
        }
        if (!string.IsNullOrEmpty(strFromDate))
        {
            strCriteria = strCriteria + "From Date: " + strFromDate + ",";
        }
        if (!string.IsNullOrEmpty(strToDate))
        {
            strCriteria = strCriteria + "To Date: " + strToDate + ",";
        }
        if (!string.IsNullOrEmpty(strTop))
        {
            strCriteria = strCriteria + "Top: " + strTop + ",";
        }
        else
        {
            // A blank top count is sent as 0.
            strTop = "0";
        }
        if (!string.IsNullOrEmpty(strDistributorId))
        {
            strCriteria = strCriteria + "Distributor: " + strDistributor + ",";
        }
        if (objConn.State == ConnectionState.Open)
        {
            objConn.Close();
        }
        objConn.Open();

        int intTop;
        // Non-numeric input is also replaced by 0, so only a number is placed unquoted in the
        // statement; the criteria text still shows what was typed.
        if (!int.TryParse(strTop, out intTop))
        {
            strTop = "0";
        }
        string strQuery = string.Empty;
        // Example: exec [prPartyWiseBrandWiseAverage/ContributionSales]
        // 'u1','7',"'A','B'",'01/01','31/01',1,10.
        strQuery = "set quoted_identifier off exec [prPartyWiseBrandWiseAverage/ContributionSales] '"+ SqlQuote(strLoginId) +"','" + SqlQuote(strDistributorId) + "'," + strBrand + ",'" + SqlQuote(strFromDate) + "','" + SqlQuote(strToDate) + "',1," + strTop;
        OdbcDataAdapter da = new OdbcDataAdapter(strQuery, objConn);
        // A timeout of 0 lets the procedure run with no time limit.
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(objDS);
        dgPartyWiseBrandWiseContribution.DataSource = objDS;
        dgPartyWiseBrandWiseContribution.DataBind();
        // Saved so the Excel export can print the filters in its heading.
        Session["Criteria"] = strCriteria;
        if (dgPartyWiseBrandWiseContribution.Items.Count == 0)
        {
            navigatorSetting(false);
        }
        else
        {
            navigatorSetting(true);
        }
        Session["dsPartyBrandWiseContriData"] = objDS;
        if (objConn.State == ConnectionState.Open)
        {
            objConn.Close();
        }
    }

    /// <summary>
    /// Does nothing when no DataSet is cached (for example after reset). Any exception is logged
    /// using the inner exception's message when there is one.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        DataSet objDs = new DataSet();
        string strFileName = string.Empty;
        string strFileTitle = string.Empty;
        string strFilePath = string.Empty;
        string strScript = string.Empty;
        try
        {
            // The name is the session user name, the report tag and a timestamp with a 12-hour
            // hour field, written into the application folder.
            strFileName = (string)Session["UserName"] + "_PartyBrandWiseContributionReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strFileTitle = "PartyWise BrandWise Contribution Report";
            strFilePath = Server.MapPath(strFileName);
            objDs = (DataSet)Session["dsPartyBrandWiseContriData"];
            String CompName = (string)Session["CompName"];
            strCriteria = (string)Session["Criteria"];
            String SubTitle = string.Empty;
            if (objDs != null)
            {
                if (System.IO.File.Exists(strFilePath))
                {
                    System.IO.File.Delete(strFilePath);
                }

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                SubTitle = export.Export_Master_Excel(CompName, strFileTitle, strCriteria, "", "", objDs, true, true);
                System.IO.StreamWriter sw = System.IO.File.AppendText(strFilePath);
                sw.WriteLine(SubTitle);
                sw.Close();
                bool boolIsExcel;
                // As on the other pages, the IsExcel session flag must be present, because
                // ToString on a missing value throws.
                boolIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (boolIsExcel == true)
                {
                    genClass.SaveAsExcel(strFilePath);
                }
                strScript = "<script language=JavaScript>window.open('" + strFileName + "','PartyBrandWiseContributionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("PartyWiseBrandWiseReport: btnExcel_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Clearing the cached DataSet means export and paging have nothing to show until Go is pressed
    /// again; SelectedIndex -1 unticks every brand.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["dsPartyBrandWiseContriData"] = null;
        chkBrand.SelectedIndex = -1;
        chkAllBrand.Checked= false;
        txtFromDate.Text = string.Empty;
        ddlDistributor.SelectedIndex = 0;
        txtToDate.Text = string.Empty;
        txtTopNo.Text = string.Empty;
        dgPartyWiseBrandWiseContribution.DataSource = null;
        dgPartyWiseBrandWiseContribution.DataBind();
        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;
    }
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }
    private int Olds;
    private int PageCount;    
    /// <summary>
    /// Pages from the cached DataSet rather than querying again, then stores index, page count,
    /// rows on this page and Pages = count × rows. OldDataSet and Pages are the same session keys
    /// LicenceType.aspx writes, so the last page that paged wins.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyWiseBrandWiseContribution.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["PartyBrandWisePgIndex"] = dgPartyWiseBrandWiseContribution.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyWiseBrandWiseContribution.PageCount;
        Session["OldDataSet"] = dgPartyWiseBrandWiseContribution.Items.Count;
        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyWiseBrandWiseContribution.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["PartyBrandWisePgIndex"] = dgPartyWiseBrandWiseContribution.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyWiseBrandWiseContribution.PageCount;
        Session["OldDataSet"] = dgPartyWiseBrandWiseContribution.Items.Count;
        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }    
    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgPartyWiseBrandWiseContribution.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["PartyBrandWisePgIndex"] = dgPartyWiseBrandWiseContribution.CurrentPageIndex;
        Session["PartyBrandWisePgCount"] = dgPartyWiseBrandWiseContribution.PageCount;
        Session["OldDataSet"] = dgPartyWiseBrandWiseContribution.Items.Count;
        PageCount = Convert.ToInt32(Session["PartyBrandWisePgCount"]);
        Olds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Olds;
    }

    /// <summary>
    /// After a reset the session value is null, which binds an empty grid.
    /// </summary>
    private void BindGrid()
    {
        dgPartyWiseBrandWiseContribution.DataSource = (DataSet)Session["dsPartyBrandWiseContriData"];
        dgPartyWiseBrandWiseContribution.DataBind();
    }
}
