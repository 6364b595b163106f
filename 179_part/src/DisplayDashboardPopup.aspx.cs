/*
 * Shows one favourite dashboard report for the logged-in user in a popup. Page_Load looks up the
 * report named by the ReportId query string and checks the user's access rights. It then picks a
 * period selection code from placeholders in the report's criteria, asks TestMailImport to produce
 * the data, and renders it through Export into lblDashBoard2. The data is also left in
 * Session["IndentReport"].
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.IO;
using CLImport;


public partial class DisplayDashboardPopup : System.Web.UI.Page
{
    DataTable dt1 = new DataTable();
    TestMailImport clImport = new TestMailImport();
    string UserId = "";
    SqlConnection conn; SqlConnection con1;
    GenClass objGen = new GenClass();
    Export exp = new Export();
    int selection;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session LoginId must be set; otherwise ToString throws before anything else runs.
        UserId = Session["LoginId"].ToString();
        con1 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        conn.Open();
        try
        {
        // A missing ReportId throws here. There is no catch, so the finally only closes the
        // connection before the error propagates.
        string pubReportId = Request.QueryString["ReportId"].ToString();
        if (pubReportId != "")
        {
            string repId = pubReportId;
            // The favourite report's id is mapped to its menu entry as 05.NN.00 with the id padded
            // to two digits, so id 7 matches menu 05.07.00. ControlId is the query-string id with
            // .000 appended. Company dashboards and rows already marked selected are excluded.
            SqlCommand cmd1 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias," +
                 " 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, " +
                "FAVOURITEREPORT, FAVOURITEREPORTUSERS where " +
                " CONTROLACCESSRIGHTS.UserId=@UserId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                " and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) " +
                " + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and " +
                " iscompanyDashboard='false' and  CONTROLMASTER.Id = @ControlId and isnull(selected,0)!=1 ", conn);
            cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd1.Parameters.AddWithValue("@ControlId", repId + ".000");
            cmd1.CommandTimeout = 30;
            SqlDataAdapter dscmd1 = new SqlDataAdapter();
            dscmd1.SelectCommand = cmd1;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            dscmd1.Fill(dt1);
            // Nothing is shown when the user has no access to the report, or when it is a company
            // dashboard.
            if (dt1.Rows.Count == 0)
                return;
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
            string reportCriteria = dt1.Rows[0]["Url"].ToString();
            // The first placeholder found decides the code, tested in this order, so criteria
            // holding both {fryr} and {frwk} give 1. Criteria using day(voucherdate) give 7, and
            // anything else gives 8.
            if (reportCriteria.Contains("{frmn}"))
                selection = 0;

            else if (reportCriteria.Contains("{fryr}"))
                selection = 1;
            else if (reportCriteria.Contains("{frpmn}"))
                selection = 2;
            else if (reportCriteria.Contains("{frpyr}"))
                selection = 3;
            else if (reportCriteria.Contains("{frndt}"))
                selection = 4;
            else if (reportCriteria.Contains("{frwk}"))
                selection = 5;
            else if (reportCriteria.Contains("{frpwk}"))
                selection = 6;
            else if (reportCriteria.Contains("day(voucherdate)"))
                selection = 7;
            else
                selection = 8;

            // processData fills either DataGrid2, a DataSet, or DataGrid1, a DataTable, and the
            // branch below prefers the DataSet.
            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, "", txtFromDate.Text, txtToDate.Text);
            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet DsIndentReport = new DataSet();
            DataTable DtIndentReport;
            if (clImport.DataGrid2 != null)
            {
                DsIndentReport = clImport.DataGrid2;
                // Session IndentReport can therefore hold either a DataSet or a DataTable, so
                // anything reading it must check the type.
                Session["IndentReport"] = DsIndentReport; ;
            }
            else
            {
                DtIndentReport = clImport.DataGrid1;
                Session["IndentReport"] = DtIndentReport;
                DsIndentReport = objGen.DataTableToDataSet(DtIndentReport);
            }

            string headingText = "";
            string strsortorder = "";
            string captionText = "";
            string strcaptionText = "";
            captionText = headingText;
            strcaptionText = headingText;

            // Column grouping from the import is handed to the exporter before rendering.
            exp.colGroup = clImport.colGrpTemp;

            if (DsIndentReport != null)
            {
                string strPagePath = "Dashboard_";
                // The name joins the user name, Dashboard_ and the current time to the second on a
                // 12-hour clock. Any file of that name under the page's folder is deleted first.
                string strExcelFileName = (string)Session["UserName"] + "_" + strPagePath + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string path1 = string.Empty;

                path1 = Server.MapPath(strExcelFileName);
                if (File.Exists(path1))
                    File.Delete(path1);
                StringWriter sw = new StringWriter();
                System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);

                // The string returned by the exporter is shown directly as the label's text.
                String a = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", captionText + " " + strcaptionText, strsortorder, "", DsIndentReport, true, true);

                lblDashBoard2.Text = a;

            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }

        }
        }
        finally
        {
            conn.Close();
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {

    }
}
