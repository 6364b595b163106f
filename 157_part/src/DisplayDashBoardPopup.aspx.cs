/*
 * Shows one user's dashboard report as an Excel export in a popup. Page_Load looks up the
 * favourite report that matches the ReportId query string and the logged-in user, and picks a
 * date-selection code from that report's criteria text. It hands both to the import object's
 * processData, stores the resulting grid in session and passes it to Export_Master_Excel, whose
 * returned file name is shown in lblDashBoard2. The finally block closes the SQL connection on
 * every exit, including the early return when no report matches.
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
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;

public partial class DisplayDashboardPopup : System.Web.UI.Page
{
    DataTable dt1 = new DataTable();
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    private string UserId = "";
    private SqlConnection conn;
    private SqlConnection con1;
    /// <summary>
    /// Date-selection code passed to processData; it is set from the first placeholder token found
    /// in the report criteria.
    /// </summary>
    private int selection;
    private GenClass objGen = new GenClass();
    private Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        // LoginId must be in session: this line runs before the try, so a missing value throws
        // before the connection is opened.
        UserId = Session["LoginId"].ToString();
        con1 = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        conn.Open();
        try
        {
        // An empty ReportId skips all work. A missing one makes ToString throw, and then only the
        // finally block runs.
        string ReportId = Request.QueryString["ReportId"].ToString();
        if (ReportId != "")
        {

            // The report id is zero-padded to two digits inside the menu id, so report id 7
            // matches MenuId '05.07.00'. Rows must also be granted to the user through access
            // rights, must not be company dashboards, and must not be marked selected.
            SqlCommand comm1 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId  and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00' and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and  CONTROLMASTER.Id = @ControlId and isnull(selected,0)!=1 ", conn);
            comm1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            // Control ids carry a '.000' suffix, so ReportId 12 is matched as '12.000'.
            comm1.Parameters.AddWithValue("@ControlId", ReportId + ".000");
            comm1.CommandTimeout = 30;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = comm1;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            da.Fill(dt1);
            // Only the first matching report is used. If nothing matches, nothing is shown.
            if (dt1.Rows.Count == 0)
                return;
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
            string strSql = dt1.Rows[0]["Url"].ToString();

            // Tokens are tested in this order and the first hit wins, so criteria holding both
            // {fryr} and {frmn} gets 0. Text containing 'day(voucherdate)' and none of the tokens
            // gets 7; anything else gets 8.
            if (strSql.Contains("{frmn}"))
            {
                selection = 0;
            }
            else if (strSql.Contains("{fryr}"))
            {
                selection = 1;
            }
            else if (strSql.Contains("{frpmn}"))
            {
                selection = 2;
            }
            else if (strSql.Contains("{frpyr}"))
            {
                selection = 3;
            }
            else if (strSql.Contains("{frndt}"))
            {
                selection = 4;
            }
            else if (strSql.Contains("{frwk}"))
            {
                selection = 5;
            }
            else if (strSql.Contains("{frpwk}"))
            {
                selection = 6;
            }
            else if (strSql.Contains("day(voucherdate)"))
            {
                selection = 7;
            }
            else
            {
                selection = 8;
            }

            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, "", txtFromDate.Text, txtToDate.Text);
            clImport.pubReportId = dt1.Rows[0]["Id"].ToString();
            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet ds = new DataSet();
            // DataGrid2 is preferred; otherwise DataGrid1 is wrapped in a DataSet.
            // Session["IndentReport"] therefore holds either a DataSet or a DataTable, and readers
            // of that key must handle both.
            if (clImport.DataGrid2 != null)
            {
                ds = clImport.DataGrid2;
                Session["IndentReport"] = ds;
            }
            else if (clImport.DataGrid2 == null)
            {
                DataTable dt = clImport.DataGrid1;
                Session["IndentReport"] = dt;
                ds = objGen.DataTableToDataSet(dt);
            }


            String xlsFileName = "", path;
            string strFileName = "";
            string ds6 = "", ds7 = "";
            // Carries the import's column grouping over to the exporter ahead of the export call.
            exp.colGroup = clImport.colGrpTemp;


            if (ds != null)
            {
                string excelFileName = (string)Session["UserName"] + "_Dashboard_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                path = string.Empty;
                string Query1 = string.Empty;

                // Any earlier file with this timestamped name in the page folder is removed first.
                // The export below returns its own file name, and that name is what the label
                // shows.
                Query1 = Server.MapPath(excelFileName);
                if (File.Exists(Query1))
                {
                    File.Delete(Query1);
                }
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // The company name from session heads the export. The title argument reduces to a
                // single space here, because strFileName and ds6 are both empty.
                xlsFileName = exp.Export_Master_Excel((string)Session["CompName"], "Dashboard", strFileName + " " + ds6, ds7, "", ds, true, true);

                lblDashBoard2.Text = xlsFileName;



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
