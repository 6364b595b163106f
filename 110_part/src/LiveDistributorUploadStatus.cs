/*
 * Runs the prLiveDistributorUploadStatus stored procedure for the session user, shows the result
 * in a paged DataGrid, and exports it to an Excel file. The result DataSet is kept in
 * Session["IndentReport"], which is the shared state: BindGrid rebinds from it on page navigation,
 * and btnExcel_Click exports from it. Because of this, Generate must run before either of them.
 * Page size comes from Session["RowCount"] on every request.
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
using System.IO;
using System.Data.Odbc;
using System.Configuration;
using Smile.net;

public partial class LiveDistributorUploadStatus : System.Web.UI.Page
{

    #region declaration
    /// <summary>
    /// Used to write the audit log entries.
    /// </summary>
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Filled only by btnGenerate_Click and then stored in the session.
    /// </summary>
    DataSet ds = new DataSet();

    string areaId; string query = "";
    string mySession;
    string connectionString;
    string CompName;
    /// <summary>
    /// Scratch values whose product goes into Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        mySession = Session.SessionID;
        // Excel is disabled on every request and re-enabled only by Generate returning a result
        // set or by BindGrid.
        btnExcel.Enabled = false;
        CompName = (string)Session["CompName"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // A missing or null RowCount converts to 0, which turns paging off; a value of 25 shows 25
        // rows per page.
        int i = Convert.ToInt32(Session["RowCount"]);
        if (i > 0)
        {
            dgDistUS.AllowPaging = true;
            dgDistUS.PageSize = i;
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
            OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // The single ? marker is bound by position to the parameter added below.
            OdbcDataAdapter myCmd = new OdbcDataAdapter("EXEC [prLiveDistributorUploadStatus] ?", myCon);
            // With no UserId in the session, an empty string is passed.
            myCmd.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["UserId"] ?? string.Empty);
            Session["ErrorPosition"] = "After EXEC prLiveDistributorUploadStatus";
            // A timeout of 0 lets the procedure run without a time limit.
            myCmd.SelectCommand.CommandTimeout = 0;                
            myCmd.Fill(ds);
            dgDistUS.DataSource = ds;
            dgDistUS.DataBind();
            Session["IndentReport"] = ds;
            // The count is above zero when the procedure returned any result set, even one with
            // zero rows.
            if (ds.Tables.Count > 0)
            {
                btnExcel.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
            }
            // Reached only if the fill and bind succeeded.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (Exception myException)
        {
            exp.WriteToLog("LiveDistributorUploadStatus.aspx.cs :btnGenerate_Click()", myException.ToString());
        }
    }

    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {

        // CommandArgument must hold a boxed int, or the cast throws.
        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        // Items.Count after binding is the number of rows on the current page.
        Session["OldDataSet"] = dgDistUS.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // For example, 4 pages with 25 rows on the shown page gives 100, while a short last page
        // of 7 rows gives 28.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Identical to dgLeftNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {

        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        Session["OldDataSet"] = dgDistUS.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Identical to dgLeftNav_Command.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {

        dgDistUS.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["PgIndex"] = dgDistUS.CurrentPageIndex;
        Session["PgCount"] = dgDistUS.PageCount;
        Session["OldDataSet"] = dgDistUS.Items.Count;

        PageCount = Convert.ToInt32(Session["PgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    protected void BindGrid()
    {
        btnExcel.Enabled = true;
        // Rebinds from the session copy, because the DataSet field is empty on navigation
        // postbacks.
        dgDistUS.DataSource = (DataSet)Session["IndentReport"];
        dgDistUS.DataBind();
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string filename = string.Empty;
            string subPath = string.Empty;
            string strExcelFileExtn = string.Empty;
            Session["ErrorLocation"] = "Error in LiveDistributorUploadStatus.aspx.cs :btnExcel_Click()";
            Session["ErrorPosition"] = "Before btnExcel_Click()";
            // A missing extension becomes an empty string here.
            strExcelFileExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            //--------Distributor Upload Status--------------

            filename = (string)Session["UserName"] + "_LiveDistributorUploadStatus_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelFileExtn;
            string SheetName = "Live Distributor Upload Status";
            

            string format = string.Empty;

            // The string returned here is passed, together with the server path and extension, to
            // AddExcelObject.
            format = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], SheetName, "", "", "", (DataSet)Session["IndentReport"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // The file is created at the path mapped from the relative name, and the browser then
            // opens that same relative name.
            subPath = Server.MapPath(filename);
            exp.AddExcelObject(subPath, format, strExcelFileExtn);

            String strScript = "<script language=JavaScript>window.open('" + filename + "','DistributorStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the script only once for each request under this key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }
        catch (OdbcException myException)
        {
            exp.WriteToLog("LiveDistributorUploadStatus.aspx.cs :btnExcel_Click()", myException.ToString());
        }
    }
}
