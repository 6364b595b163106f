/*
 * Serves three reports from one page: executive target versus achievement, throughput analysis and
 * distributor performance. A hidden field holding "1", "2" or "3" records which one is chosen.
 * Each tab button sets that field, shows or hides the filter panels, clears earlier inputs and
 * results, and reloads the owned-brand list. btnGo_Click checks the filters, runs the matching
 * stored procedure with positional ODBC parameters and keeps the result DataSet in ViewState.
 * Paging and export both read that ViewState copy instead of querying again, so they need a
 * successful Go first.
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
using System.Web.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Collections.Generic;

public partial class ExecutiveTargetVsAchievement : System.Web.UI.Page
{
    private GenClass genClass = new GenClass();
    private Export export = new Export();
    /// <summary>
    /// Built again in every Page_Load from the configured connection string, and opened only inside
    /// btnGo_Click.
    /// </summary>
    OdbcConnection odbcConn;
    String strUserId = string.Empty;
    String strControl = string.Empty;
    string strMinDate = string.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// Stays empty when no brand is picked, and that empty string is what the procedures receive.
    /// </summary>
    string strBrandId=string.Empty;
    string strConnectionString = string.Empty;
    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strExecStatement =string.Empty;
    string strMonthYear = string.Empty;
    string strExecutiveId = string.Empty;
    string strHdnFldValue = string.Empty;
    string strAreaId=string.Empty;
    string  strDistributorId=string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // ASP.NET creates a new page object for each request, so the connection and all fields are
        // set up again on every postback.
        strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new System.Data.Odbc.OdbcConnection(strConnectionString);
        
        // A missing session entry casts to null, and btnGo_Click turns null parameter values into
        // empty strings.
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {
            // The earliest target start date is the lower bound for the months offered below.
            strQuery = "select min(fromdate) from targetdetails";
            strMinDate = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // Months is the text after the first '}' in monthyear. When there is no '}', CHARINDEX
            // returns 0 and the whole value is kept. Only pdate dates from the earliest target up
            // to today are listed, newest first.
            strQuery = "select distinct SUBSTRING(monthyear,CHARINDEX('}',monthyear)+1,len(monthyear)) as Months, MonthYear from pdate where date >='" + strMinDate +"' and date <=getdate() order by monthyear desc";
            DataSet FillDs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", strQuery);
            ddlMonthYear.DataSource = FillDs;
            ddlMonthYear.DataTextField = "Months";
            // The value is the same trimmed text as the display, so the procedures receive that
            // month text.
            ddlMonthYear.DataValueField = "Months";
            ddlMonthYear.DataBind();
            // The placeholder sits at index 0, and btnGo_Click treats index 0 as no month chosen.
            ddlMonthYear.Items.Insert(0, "Select MonthYear"); 
            ddlMonthYear.SelectedValue = "0";

            // Starts with only a placeholder. btnGetDistributor_Click fills it once an area id is
            // present.
            ListItem liDistributor = new ListItem("Select Distributor", "");
            ddlDistributor.Items.Insert(0, liDistributor);
            loadBrands();
        }
    }

    /// <summary>
    /// Rebinds the brand list: when the box is checked, only brands with flag=1 are listed; when
    /// unchecked, all brands are listed. The selection resets to the placeholder at index 0, so
    /// btnGo_Click sends no brand until one is picked.
    /// </summary>
    protected void chkOwnedBrands_CheckChanged(object sender, EventArgs e)
    {
        ddlBrand.ClearSelection();
        Boolean brandflag = false;
        brandflag = chkOwnedBrands.Checked;
        if (brandflag == true)
        { strQuery = "select distinct BrandId as Id,Brand as Name from VW_PITEM where flag=1 order by Brand"; }
        else
        { strQuery = "select distinct BrandId as Id,Brand as Name from VW_PITEM order by Brand"; }
    
        DataSet FillDs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strQuery);
        ddlBrand.DataSource = FillDs;
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "Id";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select Brand");
        ddlBrand.SelectedIndex = 0;
    }

    protected void tvArea_CheckChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Tab 1 hides the area and distributor filters. Clearing the grid and
    /// ViewState["dsReportData"] keeps paging and export from reusing another tab's result.
    /// </summary>
    protected void btnExecutiveTargetVsAchievement_Click(object sender, EventArgs e)
    {

        hidtab.Value = "1";
        divControlFilter.Style.Add("display", "block");
        divArea.Style.Add("display", "none");
        divDistributor.Style.Add("display", "none");

        lblErrorMsg.Text = string.Empty;
        ddlMonthYear.SelectedIndex = 0;

        txtParent.Text = string.Empty;
        txtUserID.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        txtAreaID.Text = string.Empty;
        dgTargetVsAchievement.DataSource = null;
        dgTargetVsAchievement.DataBind();
        chkOwnedBrands.Checked = true;
        ddlBrand.Items.Clear();
        ViewState["dsReportData"] = null;
        loadBrands();
    }

    /// <summary>
    /// Tab 2 shows both the user and area filters, because prThroughputAnalysis takes an executive
    /// id and an area id.
    /// </summary>
    protected void btnThroughputAnalysis_Click(object sender, EventArgs e)
    {
        hidtab.Value = "2";
        divControlFilter.Style.Add("display", "block");
        divUser.Style.Add("display", "initial");
        divArea.Style.Add("display", "initial");
        divDistributor.Style.Add("display", "none");

        lblErrorMsg.Text = string.Empty;
        ddlMonthYear.SelectedIndex = 0;
        ddlBrand.SelectedIndex = 0;

        txtParent.Text = string.Empty;
        txtUserID.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        txtAreaID.Text = string.Empty;
        dgTargetVsAchievement.DataSource = null;
        dgTargetVsAchievement.DataBind();
        chkOwnedBrands.Checked = true;
        ddlBrand.Items.Clear();
        ViewState["dsReportData"] = null;
        loadBrands();

    }

    /// <summary>
    /// Tab 3 shows the area and distributor filters and hides the user filter.
    /// prDistributorPerformance gets the distributor instead of the executive.
    /// </summary>
    protected void btnDistributorPerformance_Click(object sender, EventArgs e)
    {
        hidtab.Value = "3";
        divControlFilter.Style.Add("display", "block");
        divArea.Style.Add("display", "initial");
        divDistributor.Style.Add("display", "initial");

        lblErrorMsg.Text = string.Empty;
        ddlMonthYear.SelectedIndex = 0;
        ddlBrand.SelectedIndex = 0;

        txtParent.Text = string.Empty;
        txtUserID.Text = string.Empty;
        txtAreaName.Text = string.Empty;
        txtAreaID.Text = string.Empty;
        dgTargetVsAchievement.DataSource = null;
        dgTargetVsAchievement.DataBind();
        chkOwnedBrands.Checked = true;
        ddlBrand.Items.Clear();
        ViewState["dsReportData"] = null;
        loadBrands();
        divUser.Style.Add("display", "none");

    }

    /// <summary>
    /// Reads the filters, validates them, runs the stored procedure for the current tab, binds the
    /// first result table to the grid and caches the whole DataSet in ViewState for paging and
    /// export.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcDataAdapter SelectReportDataAdapter = new OdbcDataAdapter();

        odbcConn.Open();
        DataSet resultDataSet = new DataSet();
        lblErrorMsg.Text = string.Empty;
        bool flag = true;

        try
        {
            // The hidden field decides both the required filters and which procedure runs.
            strHdnFldValue = hidtab.Value.ToString();

            // Index 0 is the placeholder, so the month, brand and distributor values stay empty
            // unless a real item is selected.
            if (ddlMonthYear.SelectedIndex > 0)
            {
                strMonthYear = ddlMonthYear.SelectedValue.ToString();
            }
            if (ddlBrand.SelectedIndex > 0)
            {
                strBrandId = ddlBrand.SelectedValue.ToString();
            }
            if (ddlDistributor.SelectedIndex > 0)
            {
                strDistributorId = ddlDistributor.SelectedValue.ToString();
            }
            // Taken as typed; no check that they are non-empty except the area check below.
            strExecutiveId = txtUserID.Text;
            strAreaId = txtAreaID.Text;


            if (ddlMonthYear.SelectedIndex == 0)
            {
                flag = false;
                lblErrorMsg.Text = "Please select MonthYear";
            }
            else
            {
                // Area is required only for throughput analysis and distributor performance;
                // executive-versus-target runs without it.
                if (strHdnFldValue == "2" || strHdnFldValue == "3")
                {
                   if(string.IsNullOrEmpty(strAreaId))
                   {
                       flag = false;
                       lblErrorMsg.Text = "Please select Area";
                   }
                }
            }

            if (flag == true)
            {
                // ODBC binds '?' markers by position, so the order of these values must match the
                // procedure's parameter order. The owned-brand flag goes in as "True" or "False".
                // For example, tab 3 sends login, month, "True", brand, area and distributor.
                List<string> queryParams = new List<string>();
                if (strHdnFldValue == "1")
                {
                    strExecStatement = "exec prExecutiveTargetVsAchievement ?,?,?,?,?";
                    queryParams.AddRange(new string[] { strLoginId, strMonthYear, chkOwnedBrands.Checked.ToString(), strBrandId, strExecutiveId });
                }
                else if (strHdnFldValue == "2")
                {
                    strExecStatement = "exec prThroughputAnalysis ?,?,?,?,?,?";
                    queryParams.AddRange(new string[] { strLoginId, strMonthYear, chkOwnedBrands.Checked.ToString(), strBrandId, strExecutiveId, strAreaId });
                }
                else if (strHdnFldValue == "3")
                {
                    strExecStatement = "exec prDistributorPerformance ?,?,?,?,?,?";
                    queryParams.AddRange(new string[] { strLoginId, strMonthYear, chkOwnedBrands.Checked.ToString(), strBrandId, strAreaId, strDistributorId });
                }
                // Only the statement text with '?' markers is logged, not the parameter values.
                export.WriteToLog("ExecutiveTargetVsAchievement: Query:", strExecStatement);

                // A new result always starts on the first grid page.
                dgTargetVsAchievement.PageIndex = 0;

                SelectReportDataAdapter = new OdbcDataAdapter(strExecStatement, odbcConn);
                for (int i = 0; i < queryParams.Count; i++)
                {
                    // The "@p" names are labels only, since ODBC matches by position. Null values
                    // such as a missing LoginId are sent as empty strings.
                    SelectReportDataAdapter.SelectCommand.Parameters.AddWithValue("@p" + i, queryParams[i] ?? "");
                }
                // A timeout of 0 lets the procedure run with no time limit.
                SelectReportDataAdapter.SelectCommand.CommandTimeout = 0;
                SelectReportDataAdapter.Fill(resultDataSet);
                // Cached even when empty. The DataSet travels to the browser and back in
                // ViewState, so its size adds to each postback.
                ViewState["dsReportData"] = resultDataSet;
                if (resultDataSet != null)
                {
                    if (resultDataSet.Tables.Count > 0)
                    {
                        // Only the first table is examined and bound; any further tables are
                        // ignored.
                        if (resultDataSet.Tables[0].Rows.Count > 0)
                        {
                            dgTargetVsAchievement.DataSource = resultDataSet;
                            dgTargetVsAchievement.DataBind();
                        }
                        else
                        {
                            lblErrorMsg.Text = "Data not found";
                        }
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Data not found";
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged, not the stack trace.
            export.WriteToLog("ExecutiveTargetVsAchievement: btnGo_Click()", (ex.InnerException ?? ex).Message.ToString());
            // On failure, clears the cache and the grid so paging and export show nothing stale.
            ViewState["dsReportData"] = null;
            dgTargetVsAchievement.DataSource = null;
            dgTargetVsAchievement.DataBind();
            lblErrorMsg.Text = "Unable to load report data";
        }
        finally
        {
            // Runs on success and failure alike, so the connection opened above is released.
            odbcConn.Close();
        }
    }

    /// <summary>
    /// Changes page by rebinding the cached DataSet, with no new query. If nothing is cached, only
    /// the page index changes.
    /// </summary>
    protected void dgDashboardReport_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        dgTargetVsAchievement.PageIndex = e.NewPageIndex;
        DataSet result = new DataSet();
        if (ViewState["dsReportData"] != null)
        {
            result = (DataSet)ViewState["dsReportData"];
            dgTargetVsAchievement.DataSource = result;
            dgTargetVsAchievement.DataBind();
        }
    }


    /// <summary>
    /// Fills the brand list with owned brands (flag=1), the same list as the checked state of
    /// chkOwnedBrands.
    /// </summary>
    protected void loadBrands()
    {
        strQuery = "select Distinct BrandId as Id,Brand as Name from VW_PITEM where flag=1 order by Brand";
        DataSet FillDs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strQuery);
        ddlBrand.DataSource = FillDs;
        ddlBrand.DataTextField = "Name";
        ddlBrand.DataValueField = "Id";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select Brand");
        ddlBrand.SelectedIndex = 0;
    }

    /// <summary>
    /// Writes the cached first table as an HTML table into a file named for the user, report and
    /// time, and opens it in a popup. Does nothing if no result is cached.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass objGen = new GenClass();
        DataSet exportDataSet = (DataSet)ViewState["dsReportData"];
        string strheading = string.Empty;
        if (exportDataSet != null)
        {
            string str = ConvertDataTableToHTML(exportDataSet.Tables[0]);
            string strHdnFldValue = hidtab.Value.ToString();

            if (strHdnFldValue == "1")
            { strheading = "ExecutiveTargetVsAchievement"; }
            else if (strHdnFldValue == "2")
            { strheading = "ThroughputAnalysis"; }
            else if (strHdnFldValue == "3")
            { strheading = "DistributorPerformance"; }

            string strPath = string.Empty;
            string strFilePath = string.Empty;

            string scriptText = string.Empty;
            // The name has the form UserName_Heading_timestamp.xls. The hh pattern is a 12-hour
            // clock, so a morning and an evening run at the same clock reading get the same name.
            strPath = (string)(Session["UserName"]) + "_" + strheading + "_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";



            // The file is placed under the application's folders so the popup can open it by the
            // same relative path.
            strFilePath = Server.MapPath(strPath);
            // An existing file is deleted first because AppendText adds to the end of any file
            // already there.
            if (System.IO.File.Exists(strFilePath))
            {
                System.IO.File.Delete(strFilePath);
            }

            System.IO.StringWriter strWr = new System.IO.StringWriter();
            HtmlTextWriter htmlWr = new HtmlTextWriter(strWr);
            // The content is HTML even though the extension is .xls.
            System.IO.StreamWriter file = System.IO.File.AppendText(strFilePath);
            file.WriteLine(str);
            file.Close();

            // Session["IsExcel"] must be set to text that parses as a boolean; a missing entry
            // throws here, since this handler has no catch.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                objGen.SaveAsExcel(strFilePath);
            }
            // Opens the written file in a new browser window after the postback returns.
            scriptText = "<script language=JavaScript>window.open('" + strPath + "','SelsalixMIS','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" allows only one such script per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", scriptText);
            }
        }
    }


    /// <summary>
    /// Builds a bordered HTML table with a header row of column names, then one row per DataRow.
    /// Values come from ToString, so DBNull cells appear empty.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

        //Add Table Headers 

        strHTMLBuilder.Append("<tr>");

        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }

        strHTMLBuilder.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }

            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");

        return strHTMLBuilder.ToString();
    }
    /// <summary>
    /// Loads distributors whose area is in AreaParentList under a parent id containing the typed
    /// area id as a substring, for example "12" inside a longer id. Single quotes are doubled
    /// before the id goes into the LIKE pattern.
    /// </summary>
    protected void btnGetDistributor_Click(object sender, EventArgs e)
    {
        strAreaId = txtAreaID.Text;
        strQuery = "select DistributorId as Id,Distributor as Name from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strAreaId.Replace("'", "''") + "%')) order by Distributor";
         DataSet FillDs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQuery);
        ddlDistributor.DataSource = FillDs;
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "Id";
        ddlDistributor.DataBind();
        ddlDistributor.Items.Insert(0, "Select Distributor");
        ddlDistributor.SelectedIndex = 0;
    }
}
