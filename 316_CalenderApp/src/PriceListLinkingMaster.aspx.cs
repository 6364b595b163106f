/*
 * Searches price-list links by description and by dates that must fall inside a link's validity
 * range, and shows the result in a paged grid. Each search stores its DataSet in
 * Session["PriceListLink"]. The page navigator handlers rebind from that stored set, and the
 * export turns it into a spreadsheet download. A search must therefore run before paging or
 * exporting in the same session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;

using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;

public partial class PriceListLinkingMaster : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Column count of the stored result, copied into Session["ColNo"] on each page change.
    /// </summary>
    int Colno;
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    DataSet ds = new DataSet();
    string execStmt = string.Empty;
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Returned by Search; if the query throws, it keeps its earlier value and the session result
    /// is left unchanged.
    /// </summary>
    DataSet dsResult = new DataSet();
    private OdbcConnection odbcConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)//first time
            {
                txtDescription.Text = "";
                // The navigator stays hidden until a search returns at least one row.
                navigatorSetting(false);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("PriceListLinkingMaster.aspx.cs:In Page_Load() Function", Ex.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {

        dgPriceList.DataSource = Search();
        dgPriceList.DataBind();
        // A search with no rows leaves the navigator's visibility as it was before.
        if (dgPriceList.Items.Count > 0)
        {
            navigatorSetting(true);
        }
        // Switched on after every search, even one that returns no rows.
        Export.Enabled = true;
    }
    private DataSet Search()
    {
        try
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // Joins each link to its price list, its subgroup and its report-control group; the
            // filters below are added with AND.
            query = "select areapricelist.ID,pricelistmaster.PriceListDescription,REPORTCONTROLMASTER.ControlName as GroupId," +
                "SUBGROUPMASTER.Name as GroupName,areapricelist.FromDate,areapricelist.ToDate from areapricelist," +
                "pricelistmaster,SUBGROUPMASTER,REPORTCONTROLMASTER where  areapricelist.PriceListID = pricelistmaster.ID and areapricelist.SubGroupID = SUBGROUPMASTER.Id and areapricelist.groupid = REPORTCONTROLMASTER.ControlId ";
            if (txtDescription.Text.Trim() != string.Empty)
            {
                // Substring match on the description, with single quotes doubled so the literal
                // stays closed.
                query = query + " and pricelistmaster.PriceListDescription like '%" + txtDescription.Text.Trim().Replace("'", "''") + "%'";
            }
            if (txtFromDt.Text.Trim() != "")
            {
                // Keeps links whose range covers the entered date; an empty ToDate counts as
                // open-ended up to the current server date.
                query = query + " and '" + txtFromDt.Text.Trim().Replace("'", "''") + "' between FromDate and case when ToDate = '' then getdate() else ToDate end ";
            }
            if (txtToDt.Text.Trim() != "")
            {
                // This exact ToDate text acts as a sentinel: it selects only links with an empty
                // ToDate instead of doing a range check.
                if (txtToDt.Text.Trim() == "01-Jan-1900")
                {
                    query = query + " and ToDate ='' ";

                }
                else
                {
                    // Same range test as the from-date filter; when both dates are given, a link
                    // must cover both of them.
                    query = query + " and '" + txtToDt.Text.Trim().Replace("'", "''") + "' between FromDate and case when ToDate = '' then getdate() else ToDate end ";
                }
            }

            dsResult = genObj.FillCombo(connectionString, "", query);

            // Paging and export read this stored result rather than querying again.
            Session["PriceListLink"] = dsResult;
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("PriceListLinkingMaster.aspx.cs:In Search() Function", Ex.ToString());
        }
        return dsResult;
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        // Only the filter boxes are cleared; the grid and the stored session result stay as they
        // were.
        txtDescription.Text = string.Empty;
        txtFromDt.Text = string.Empty;
        txtToDt.Text = string.Empty;


    }
    protected void Export_Click(object sender, EventArgs e)
    {
        string FileName = string.Empty;
        string SaveFile = string.Empty;
        string strExcName = string.Empty;
        Session["ErrorLocation"] = "Error in PriceListLinkingMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // The lowercased extension is used both for the download name and for the temporary
            // file.
            strExcName = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // Produces e.g. user_PriceListLinkingMaster_yyyyMMMddhhmmss.ext with 12-hour hours;
            // the Parse/ToString round trip drops fractions of a second.
            FileName = Convert.ToString(Session["UserName"]) + "_PriceListLinkingMaster_"
     + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcName;
            string tmpSelcCriteria = string.Empty;

            tmpSelcCriteria = "";
            tmpSelcCriteria = tmpSelcCriteria + "Name Like " + txtDescription.Text + "";
            string tmpstr = string.Empty;
            // Builds the sheet content from the last stored search result, with the company name,
            // title and criteria text.
            tmpstr = exp.Export_Master_Excel((string)Session["CompName"], "Price List Linking Master", "", "", tmpSelcCriteria, (DataSet)Session["PriceListLink"], true, true);

            Session["ErrorPosition"] = "After calling Button2_Click()";

            // The file is written to a temporary location, sent to this user as a download and removed.
            SaveFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + strExcName);

            // The bytes are read into memory before the finally block deletes the file, so the
            // temporary file is removed even when building or reading it fails.
            byte[] fileContent;
            try
            {
                exp.AddExcelObject(SaveFile, tmpstr, strExcName);
                fileContent = File.ReadAllBytes(SaveFile);
            }
            finally
            {
                if (File.Exists(SaveFile))
                {
                    File.Delete(SaveFile);
                }
            }

            // Clear drops the page output already buffered; SuppressContent and CompleteRequest
            // then end the request after the file bytes without rendering the page markup.
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=\"" + FileName + "\"");
            Response.BinaryWrite(fileContent);
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("PriceListMaster.aspx.cs:In Export_Click ", Ex.ToString());
        }
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument must hold a boxed int, otherwise the cast throws. The grid is rebound from
    /// the session result, which has to exist from an earlier search.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }
    /// <summary>
    /// Same rebinding as the left navigator, for the centre page button.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }
    /// <summary>
    /// Same rebinding as the left navigator, for the right page button.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgPriceList.CurrentPageIndex = (int)e.CommandArgument;

        ds = (DataSet)Session["PriceListLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgPriceList.DataSource = ds;
        dgPriceList.DataBind();
    }

}
