/*
 * Holds the per-request state of a report criteria page and two of its event handlers. The fields
 * are many empty DataTables and DataSets, helper objects and selection strings, all created fresh
 * with each page object. A checkbox handler rewrites a True/False flag inside a Session string. An
 * export dropdown handler sets a direct-export flag for Excel or CSV and then runs the
 * generate-button handler, so export goes through the same path as generation. A helper turns
 * month numbers into short names.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.Security;
using System.Web.Profile;

public partial class ReportCriterias : System.Web.UI.Page
{
    private string areaViewId = "";
    private string strSelDivision = "";
    private string strSelUserArea = "";
    private string strSelUserDivision = "";
    DataSet ds = new DataSet();

    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();

    GenClass genObj = new GenClass();
    DataTable dt = new DataTable();
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();

    
    /// <summary>
    /// Both stamps take the page object's construction time, so they start equal and any span
    /// measured between them is zero until one is reassigned.
    /// </summary>
    DateTime dtSpExecutionStartTime = DateTime.Now;
    DateTime dtSpExecutionEndTime = DateTime.Now;

    /// <summary>
    /// Every DataTable and DataSet here starts empty with no columns; because a page object is
    /// built per request, their contents do not survive a postback on their own.
    /// </summary>
    System.Data.DataTable dataTable = new System.Data.DataTable();
    System.Data.DataTable newDataTable = new System.Data.DataTable();

    System.Data.DataTable dtItem = new System.Data.DataTable();
    System.Data.DataTable dtCustArea = new System.Data.DataTable();
    System.Data.DataTable dtDistArea = new System.Data.DataTable();
    System.Data.DataTable dtAreaLevel = new System.Data.DataTable();
    System.Data.DataTable dtUsermst = new System.Data.DataTable();
    System.Data.DataTable dtCustomermst = new System.Data.DataTable();
    System.Data.DataTable dtDefaultDist = new System.Data.DataTable();
    System.Data.DataTable dtFirmName = new System.Data.DataTable();
    System.Data.DataTable dtArea = new System.Data.DataTable();
    System.Data.DataTable dtCity = new System.Data.DataTable();
    System.Data.DataTable dtDistrict = new System.Data.DataTable();
    System.Data.DataTable dtCountry = new System.Data.DataTable();
    System.Data.DataTable dtState = new System.Data.DataTable();
    System.Data.DataTable dtSubzone = new System.Data.DataTable();
    System.Data.DataTable dtZone = new System.Data.DataTable();
    System.Data.DataTable dtManager = new System.Data.DataTable();
    System.Data.DataTable dtDistGroup = new System.Data.DataTable();
    System.Data.DataTable dtUOM = new System.Data.DataTable();
    System.Data.DataTable dtDistBranch = new System.Data.DataTable();
    System.Data.DataTable dtCustBranch = new System.Data.DataTable();
    System.Data.DataTable dtSurgeon = new System.Data.DataTable();
    System.Data.DataTable dtProductTree = new System.Data.DataTable();
    System.Data.DataTable dtRoute = new System.Data.DataTable();
    System.Data.DataTable dtDistERPCode = new System.Data.DataTable();
    System.Data.DataTable dtDistERPCodeValid = new System.Data.DataTable();
    System.Data.DataTable dtItemAlias = new System.Data.DataTable();
    System.Data.DataTable dtDistValid = new System.Data.DataTable();
    System.Data.DataTable dtDivisionValid = new System.Data.DataTable();
    System.Data.DataTable dtYear = new System.Data.DataTable();
    System.Data.DataTable dtMonth = new System.Data.DataTable();
    System.Data.DataTable dtDay = new System.Data.DataTable();
    System.Data.DataSet dsDistReportingERPCode = new System.Data.DataSet();
    System.Data.DataTable dtDistReportingERPCode = new System.Data.DataTable();

    System.Data.DataSet dsDistTerritory = new System.Data.DataSet();
    System.Data.DataTable dtDistTerritory = new System.Data.DataTable();

    System.Data.DataSet dsDesignation = new System.Data.DataSet();
    System.Data.DataTable dtDesignation = new System.Data.DataTable();

    System.Data.DataTable dtCompanyMaster = new System.Data.DataTable();

    /// <summary>
    /// Each read casts the current context's profile again; nothing is cached in the page.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile => ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));

    GenClass insertStamp = new GenClass();
    string tempRowGroup = "";
    string tempColGroup = "";

    string tempRowGroup1 = "";

    string tempColGroup1 = "";

    protected global::ASP.global_asax ApplicationInstance => ((global::ASP.global_asax)(this.Context.ApplicationInstance));
    Export exp = new Export();

    /// <summary>
    /// Maps 1 through 12 to three-letter English month names, for example 9 gives "Sep"; any other
    /// value, including 0, 13 or a negative, gives an empty string rather than an error.
    /// </summary>
    public string getMonthInWords(int month)
    {
        string monthWords = "";

        switch (month)
        {
            case 1: monthWords = "Jan"; break;
            case 2: monthWords = "Feb"; break;
            case 3: monthWords = "Mar"; break;
            case 4: monthWords = "Apr"; break;
            case 5: monthWords = "May"; break;
            case 6: monthWords = "Jun"; break;
            case 7: monthWords = "Jul"; break;
            case 8: monthWords = "Aug"; break;
            case 9: monthWords = "Sep"; break;
            case 10: monthWords = "Oct"; break;
            case 11: monthWords = "Nov"; break;
            case 12: monthWords = "Dec"; break;
            default: monthWords = ""; break;
        }

        return monthWords;
    }

    string isContain = "";

    string errorMsg = "";

    GenClass objGen = new GenClass();

    Report rpt = new Report();

    protected void chkIncludeDateValidation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // If the Session entry is missing this is null, so the EndsWith call below throws, the
            // catch block logs it and Session is left unchanged.
            string prSalesanalysisLoad = (string)Session["prSalesanalysisLoad"];

            // Checked.ToString() is "True" or "False", so val is the new state when the stored
            // string already ends with it, and the old (opposite) state otherwise. For example,
            // stored "...False" with the box now checked gives EndsWith("True") = false, so val = false.
            bool val = prSalesanalysisLoad.EndsWith(chkIncludeDateValidation.Checked.ToString()) ? chkIncludeDateValidation.Checked : !chkIncludeDateValidation.Checked;

            // Replace swaps every occurrence of val's text, not only the trailing one. Tracing
            // stored "...False" with the box checked: val is False, so "False" becomes "True".
            // When val already equals the new state, the call changes nothing.
            prSalesanalysisLoad = prSalesanalysisLoad.Replace(val.ToString(), chkIncludeDateValidation.Checked.ToString());

            Session["prSalesanalysisLoad"] = prSalesanalysisLoad;


        }
        catch (Exception ex)
        {
            // Only the message is logged and the exception is swallowed, so a failure keeps the
            // stored flag as it was and the page carries on.
            exp.WriteToLog("SalesAnalysis page, chkIncludeDateValidation_CheckedChanged function", ex.Message);
        }
    }

    protected void ddlExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Either the display text or the value selects a branch, and any other choice does
            // nothing. With no selected item, SelectedItem is null and the resulting throw lands
            // in the catch.
            if (ddlExport.SelectedItem.Text == "Export To Excel" || ddlExport.SelectedValue == "2")
            {
                IsDirectExport = true;
                // The flag is set before the call so the generate handler can see it; sender and e
                // are passed as null.
                btnGenrate_Click(null, null);
            }
            else if (ddlExport.SelectedItem.Text == "Export To CSV" || ddlExport.SelectedValue == "3")
            {
                IsDirectExportToCSV = true;
                btnGenrate_Click(null, null);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, ddlExport_SelectedIndexChanged", ex.Message);
        }
    }

    private string strFavId = "";

    private string strAreaReportingName = string.Empty;
}
