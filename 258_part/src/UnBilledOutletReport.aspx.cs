/*
 * Shows outlets returned by prUnBilledOutletReport for a chosen month, year and item granularity.
 * The first load fills the year and month lists from pdate with the current period preselected.
 * When DisplayRecent is present, it also loads a stored report's parameters and runs generate.
 * Choosing a granularity fills a check-box list with brands or items. Generate builds an ID list
 * from the checked boxes, records the run as a recent report, runs the procedure, binds the grid,
 * and saves the result, criteria text and a favourites clause in session. Export and
 * add-to-favourites read those session values, so they depend on a successful generate earlier in
 * the session.
 */
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
public partial class UnBilledOutletReport : System.Web.UI.Page
{
    string strLoginId = string.Empty;
    string strConn = string.Empty;
    GenClass cmGen = new GenClass();
    DataSet dsResult = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    /// <summary>
    /// Parameter text of a replayed recent report. It is set only during the first load, so on
    /// postbacks it is empty and generate works from the controls.
    /// </summary>
    string RecentReportParameter = string.Empty;
    string strQuery = string.Empty;
    string fvControl = string.Empty;
    string ControlId = string.Empty;
    string fvClause = string.Empty;
    /// <summary>
    /// Created anew in every Page_Load, before any event handler that opens it runs.
    /// </summary>
    private OdbcConnection odbcConn;
    protected void Page_Load(object sender, EventArgs e)
    {
     
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (String)Session["LoginId"];
        try
        {
          
            if (!this.Page.IsPostBack)
            {

                strQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // Setting SelectedValue throws if no list item has that value, for example when
                // pdate has no row for the current year. The catch below logs the exception and
                // the remaining first-load steps are skipped.
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // The month values bound from pdate must match DateTime.Month.ToString(), which
                // has no leading zero ('3', not '03').
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                   
                    OdbcDataReader dr;
                    // The recent-report id is the text after the last underscore of DisplayRecent;
                    // with no underscore the whole value is used.
                    dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (dr.Read())
                    {
                        this.lblRecentCriteria.Text = dr["criteria"].ToString();
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    // Replays the report on first load. Generate's checks pass here because
                    // RecentReportParameter is non-empty, even though no boxes are checked.
                    btnGenrate_Click(sender, e);
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :Page_Load()", Ex.ToString());
        }

    }
    protected void ddlGranularity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Index 0 means no choice, 1 lists brands and 2 lists items. For any other index
            // strQuery stays empty on a postback, so nothing is rebound.
            if (ddlGranularity.SelectedIndex > 0)
            {
                //fill items for selected Granulirity
                if (ddlGranularity.SelectedIndex == 1)
                {  //Brand
                    // The session criteria is appended as a WHERE condition with double quotes
                    // turned into single quotes. It must exist in session, or ToString throws and
                    // the catch logs it.
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        strQuery = "SELECT DISTINCT BRANDID as ID, BRAND as NAME FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "  order by BRAND";
                    }
                    else
                    {
                        strQuery = "SELECT DISTINCT BRANDID as ID, BRAND as NAME FROM PITEM order by BRAND";
                    }
                }
                else if (ddlGranularity.SelectedIndex == 2)
                {
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        // Item names starting with NEWPRODUCT_ are left out of the item list in
                        // both branches.
                        strQuery = "SELECT DISTINCT ITEMID as ID, ITEM as NAME FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " and ITEM not like 'NEWPRODUCT_%' order by ITEM";
                    }
                    else
                    {
                        strQuery = "SELECT DISTINCT ITEMID as ID, ITEM as NAME FROM PITEM where ITEM not like 'NEWPRODUCT_%' order by ITEM";
                    }
                }

                if (strQuery.Trim() != "")
                {
                    // Clears the old check boxes and grid before rebinding, so a previous
                    // granularity's selection or results do not show against the new list.
                    chkSelection.Items.Clear();
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    dsResult = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    chkSelection.DataSource = dsResult;
                    chkSelection.DataTextField = "NAME";
                    chkSelection.DataValueField = "ID";
                    chkSelection.DataBind();
                }
            }
            else
            {
                dgReportGrid.DataSource = null;
                dgReportGrid.DataBind();
                chkSelection.Items.Clear();
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :ddlGranularity_SelectedIndexChanged", Ex.ToString());
        }
    }
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        string strGranularity = string.Empty;
        string strCriteria = string.Empty;
        lblErrorMsg.Text = string.Empty;
        // A fresh run clears the replay label, while a replay keeps the criteria loaded in
        // Page_Load.
        if (RecentReportParameter == "")
            this.lblRecentCriteria.Text = string.Empty;
        OdbcDataAdapter odbcDa = new OdbcDataAdapter();
        try
        {
            odbcConn.Open();
            strCriteria = "Month :" + ddlMonth.SelectedItem.Text + ", Year :" + ddlYear.SelectedItem.Text;
            if (ddlGranularity.SelectedIndex > 0 || RecentReportParameter != "")
            {
                strCriteria = strCriteria + ", Granularity :" + ddlGranularity.SelectedItem.Text + ",Values : ";
                foreach (ListItem li in chkSelection.Items)
                {
                    if (li.Selected)
                    {
                        // Builds a quoted, comma-separated ID list, so checked values 10 and 2'5
                        // give '10','2''5' once the trailing comma is trimmed below. strCriteria
                        // collects the display texts the same way, unquoted.
                        strGranularity = strGranularity + "'" + li.Value.Replace("'", "''") + "',";
                        strCriteria = strCriteria + li.Text + ",";
                    }
                }
                
                // Trims the trailing comma from both lists, and only when at least one box was
                // checked.
                if (strGranularity.Length > 0)
                {
                    strGranularity = strGranularity.Substring(0, strGranularity.Length - 1);
                    strCriteria = strCriteria.Substring(0, strCriteria.Length - 1);
                }
                // With no box checked, a fresh run stops with a prompt naming the granularity,
                // while a replay goes on with its stored text.
                if (strGranularity.Length > 0 || RecentReportParameter != "")
                {
                    if (RecentReportParameter != "")
                    {
                        // With QUOTED_IDENTIFIER OFF, SQL Server reads double-quoted text as a
                        // string literal. The stored argument text depends on this, because it
                        // wraps the ID list in double quotes.
                        odbcDa = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF " + "EXEC [prUnBilledOutletReport] " + RecentReportParameter, odbcConn);
                    }

                    else
                    {
                        lblRecentCriteria.Text = "";
                        // Argument text saved for replays: login, month, year, granularity name
                        // and the ID list. The ID list already contains single quotes, so it is
                        // wrapped in double quotes with inner double quotes doubled, giving
                        // "'10','25'".
                        execStmt = "'" + (strLoginId ?? string.Empty).Replace("'", "''") + "', " + ddlMonth.SelectedValue + "," + ddlYear.SelectedValue + ",'" + ddlGranularity.SelectedItem.Text.Replace("'", "''") + "',\"" + strGranularity.Replace("\"", "\"\"") + "\"";
                        execStmtCriteria = "";

                        Session["ProcedureName"] = "prUnBilledOutletReport";
                        string subMenu = Session["SubMenu"].ToString();
                        // Stored under prUnBilledOutletReport_ plus the session sub-menu;
                        // Session["SubMenu"] must be set or ToString throws.
                        cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (String)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");

                        // Markers bind in the order the parameters are added: login, month, year,
                        // granularity text, then the quoted ID list.
                        odbcDa = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF " + "EXEC prUnBilledOutletReport ?, ?, ?, ?, ?", odbcConn);
                        odbcDa.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                        odbcDa.SelectCommand.Parameters.AddWithValue("@Month", ddlMonth.SelectedValue);
                        odbcDa.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
                        odbcDa.SelectCommand.Parameters.AddWithValue("@Granularity", ddlGranularity.SelectedItem.Text);
                        odbcDa.SelectCommand.Parameters.AddWithValue("@GranularityIds", strGranularity);
                    }

                    odbcDa.SelectCommand.CommandTimeout = 0;
                    // Tables[0] exists only if the procedure returned a result set. Otherwise the
                    // indexing below throws and the catch logs it.
                    odbcDa.Fill(dsResult);
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        dgReportGrid.DataSource = dsResult;
                        dgReportGrid.DataBind();
                        //Saved for Favourites --- starts                             
                        fvClause = "USERID:" + strLoginId + " MONTH:" + ddlMonth.SelectedValue + " YEAR:" + ddlYear.SelectedValue + " GRANULARITY:" + ddlGranularity.SelectedItem.Text + " GRANULARITYID:" + strGranularity.Replace("'", string.Empty) ;
                        Session["fvClause"] = fvClause;
                        //Saved for Favourites --- ends

                        Session["dsReport"] = dsResult;
                        Session["strCriteria"] = strCriteria;
                        btnExportExcel.Enabled = true;
                        btnAddToFavt.Enabled = true;
                    }
                    else
                    {
                        // An empty result clears the grid and shows a message, but leaves the
                        // buttons and the session values of the previous run unchanged.
                        dgReportGrid.DataSource = null;
                        dgReportGrid.DataBind();
                        lblErrorMsg.Text = "No data available for above selection.";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select " + ddlGranularity.SelectedItem.Text + ".";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select Granularity.";
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("UnBilledOutletReport.aspx.cs :btnGenrate_Click()", Ex.ToString());
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }
    }

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string headname = "UnBilled Outlet Report";
        string excelstring = "";
        // The criteria text saved by generate is passed to the export renderer along with the
        // saved DataSet.
        string criteria = (string)Session["strCriteria"];
        string fileName = string.Empty;
        string pth = string.Empty;
        string script =  string.Empty;
        // The name combines the session user name, the report tag and a timestamp to the second.
        // An existing file with the same name is deleted so AppendText starts a fresh file.
        fileName = (String)Session["UserName"] + "_UnBilledOutletReport_" +
            Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        pth = Server.MapPath(fileName);
        if (System.IO.File.Exists(pth))
        {
            System.IO.File.Delete(pth);
        }

        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        dsResult = (DataSet)Session["dsReport"];
        // The company name here is read from app settings, not from the session.
        excelstring = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], headname, "", "", criteria, dsResult, true, true);
        System.IO.StreamWriter swExcel = System.IO.File.AppendText(pth);
        swExcel.WriteLine(excelstring);
        swExcel.Close();
        // Session["IsExcel"] must hold "True" or "False" text. When it is true, the written HTML
        // file is passed on to SaveAsExcel.
        bool exportToExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (exportToExcel == true)
        {
            cmGen.SaveAsExcel(pth);
        }

        // With a fixed key, only one window-opening script is registered per response.
        script = "<script language=JavaScript>window.open('" + fileName + "','UnBilledOutletReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Resets the filters to the current month and year and clears the selection, grid and
        // button states. The session values of the last run are left in place.
        this.ddlYear.SelectedValue = DateTime.Now.Year.ToString();
        this.ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
        this.ddlGranularity.SelectedIndex = 0;
        this.chkSelection.Items.Clear();
        this.btnExportExcel.Enabled = false;
        this.btnAddToFavt.Enabled = false;
        this.dgReportGrid.DataSource = null;
        this.dgReportGrid.DataBind();
    }
    protected void btnAddToFavt_Click(object sender, EventArgs e)
    {
        ControlId = "544.000";
        fvClause = (String)Session["fvClause"];
        // The title uses the month and year currently shown, and the selection comes from the
        // clause saved by the last successful generate.
        string rptTitle = "UnBilled Outlet Report For " + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;
        string url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + rptTitle + "&selection=" + fvClause + "&ReportHead=&ID=";
        // Opens a blank window first, then points it at the favourites page. Response.Write places
        // this script in the response ahead of the rendered page markup.
        string sScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        Response.Write(sScript);
    }
}
