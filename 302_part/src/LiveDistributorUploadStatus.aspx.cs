/*
 * Shows a distributor upload status report for the signed-in user and lets it be exported to a
 * spreadsheet file. Generating runs a stored procedure once and keeps the resulting DataSet in
 * Session["IndentReport"]. The three navigator handlers and the Excel export all read that cached
 * copy instead of querying again, so Generate must run before paging or exporting has anything to
 * show. Page_Load runs on every request: it switches the export button off and sets paging from
 * the session row count. Only a successful generate or a page change switches the button back on.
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

public partial class LiveDistributorUploadStatus : System.Web.UI.Page
{

    #region "Objects Declarations"
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    DataSet ds = new DataSet();
    string query = "";
    #endregion "End of Objects Declarations"

    #region "Global Variable Declaration"
    string areaId, mySession, connectionString, CompName;
    int Oldds, PageCount;
    #endregion "End of Global Variable Declaration"
    protected HtmlHead Head1;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected DataGrid dgDistUS;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected HtmlForm Form1;
    protected void Page_Load(object sender, EventArgs e)
    {
        mySession = Session.SessionID;
        btnExcel.Enabled = false;
        CompName = (string)Session["CompName"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Convert.ToInt32 turns a missing session value into 0, so with no row count stored the
        // grid shows every row on one page.
        int PageSize = Convert.ToInt32(Session["RowCount"]);
        if (PageSize > 0)
        {
            dgDistUS.AllowPaging = true;
            dgDistUS.PageSize = PageSize;
        }
        else
        {
            dgDistUS.AllowPaging = false;
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // ODBC binds parameters by position through the ? marker, so the name given below does
            // not matter but the single value must stay in this place; a missing UserId is sent as
            // an empty string.
            OdbcDataAdapter myAdapter = new OdbcDataAdapter("EXEC [prLiveDistributorUploadStatus] ?", myConnection);
            myAdapter.SelectCommand.Parameters.AddWithValue("@UserId", ((string)Session["UserId"]) ?? "");
            Session["ErrorPosition"] = "After EXEC prLiveDistributorUploadStatus";
            // A timeout of 0 lets the procedure run with no time limit.
            myAdapter.SelectCommand.CommandTimeout = 0;
            myAdapter.Fill(ds);
            dgDistUS.DataSource = ds;
            dgDistUS.DataBind();
            // Cached for paging and export, so later requests bind from this copy rather than the
            // database.
            Session["IndentReport"] = ds;

            // Any returned table enables export, even one with no rows.
            if (ds.Tables.Count > 0)
            {
                btnExcel.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Report.", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
        catch (Exception ex)
        {
            // Failures are only logged; the export button then stays disabled from Page_Load and
            // no audit entry is written.
            exp.WriteToLog("LiveDistributorUploadStatus.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
    }
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int or this cast throws. The grid is rebound from the
        // session cache because a DataGrid does not keep its data source across postbacks.
        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        Session["OldDataSet"] = dgDistUS.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Stores page count times rows on the page just shown: 4 pages with 25 rows on the current
        // page gives 100, while landing on a last page of 7 rows gives 28.
        Session["Pages"] = (PageCount * Oldds);
    }
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command, for the centre navigator.
        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        Session["OldDataSet"] = dgDistUS.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);

    }
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command, for the right navigator.
        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        Session["OldDataSet"] = dgDistUS.Items.Count;
        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    protected void BindGrid()
    {
        // Re-enables export because Page_Load disabled it on this request; if the cache is empty
        // the grid binds to null and shows nothing.
        btnExcel.Enabled = true;
        dgDistUS.DataSource = (DataSet)Session["IndentReport"];
        dgDistUS.DataBind();


    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string filename = string.Empty;
        string finalFilename = string.Empty;
        string extension = string.Empty;
        Session["ErrorLocation"] = "Error in LiveDistributorUploadStatus.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // Builds a name such as user_LiveDistributorUploadStatus_timestamp.xls; the hh pattern
            // is a 12-hour clock, and the extension comes from Session["ExcelFileExtension"] in
            // lower case.
            filename = ((string)Session["UserName"]) + "_" + "LiveDistributorUploadStatus" + "_" + (Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + extension;
            string strHeader = "Live Distributor Upload Status";
            string strFile = string.Empty;
            // Export content comes from the cached DataSet, not the grid, so all rows are exported
            // whatever page is shown.
            strFile = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeader, "", "", "", (DataSet)Session["IndentReport"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The file is placed beside the page via Server.MapPath, so the relative filename in
            // the script below opens it from the same location.
            finalFilename = Server.MapPath(filename);
            exp.AddExcelObject(finalFilename, strFile, extension);

            string str = "<script language=JavaScript>" + "window.open('" + filename + "','DistributorStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</" + "script>";
            // The fixed key means at most one popup script is registered per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception raised during export leaves
            // this handler uncaught.
            exp.WriteToLog("LiveDistributorUploadStatus.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
}
