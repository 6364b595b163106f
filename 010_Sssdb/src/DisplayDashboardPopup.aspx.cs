/*
 * Loads one favourite dashboard report for the logged-in user and renders it through the exporter
 * into a label. Page_Load takes the report id from the query string and finds the matching
 * favourite that the user holds an access right to. It picks a period selection from placeholders
 * in the favourite's stored criteria and passes that to the import component. The component's
 * result tables are kept in session and handed to the exporter. The connection opened at the start
 * is closed in the finally block, including on the early return when nothing matches.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;


public partial class DisplayDashboardPopup : System.Web.UI.Page
{
    DataTable dt1 = new DataTable();
    SqlConnection conn;
    SqlConnection con1;
    string UserId = "";
    
    /// <summary>
    /// Runs the report query and afterwards holds its result in DataGrid1 or DataGrid2, along with
    /// the column grouping that is copied to the exporter.
    /// </summary>
    CLImport.TestMailImport clImport = new CLImport.TestMailImport();
    GenClass objGen = new GenClass();
    Export exp = new Export();
    int selection;
    protected void Page_Load(object sender, EventArgs e)
    {
        // A session without LoginId throws here, before the connection is opened or the try block
        // is entered.
        UserId = Session["LoginId"].ToString();
        con1 = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());

        conn.Open();
        try
        {

        String reportId = Request.QueryString["ReportId"].ToString();

        // An empty ReportId skips all the work and goes straight to the finally block.
        if (reportId != "")
        {
            string ReportTempId = reportId;
            // The favourite's id is zero-padded to two digits between '05.' and '.00', so
            // favourite 7 matches MenuId '05.07.00'. The control must also carry the user's access
            // right, and the favourite must be assigned to that same user.
            SqlCommand cmd1 = new SqlCommand("select FAVOURITEREPORT.Id, FAVOURITEREPORT.ReportTitle as Name, CONTROLMASTER.Alias as Alias, 0 as selected, Criteria as Url, MenuId, Tile_COLOR, MAin_Menu_Id " +
                "from CONTROLMASTER, CONTROLACCESSRIGHTS, FAVOURITEREPORT, FAVOURITEREPORTUSERS where  CONTROLACCESSRIGHTS.UserId=@UserId " +
                "and CONTROLMASTER.Id=CONTROLACCESSRIGHTS.ControlId " +
                " and CONTROLMASTER.MenuId =  '05.'+ right(replicate('0',2)+cast(cast(FAVOURITEREPORT.id as int) as varchar),2) + '.00' " +
                "and FAVOURITEREPORT.Id=FAVOURITEREPORTUSERS.FavouriteId " +
                "and FAVOURITEREPORTUSERS.UserId=CONTROLACCESSRIGHTS.UserId and iscompanyDashboard='false' and " +
                " CONTROLMASTER.Id = @ControlId" +
                " and isnull(selected,0)!=1 ", conn);
            cmd1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            // The control id is the report id with ".000" appended, so ReportId 12 becomes
            // "12.000".
            cmd1.Parameters.AddWithValue("@ControlId", ReportTempId + ".000");
            cmd1.CommandTimeout = 30;

            SqlDataAdapter da1 = new SqlDataAdapter();
            da1.SelectCommand = cmd1;
            // Fill is given a freshly opened connection. Fill leaves an open connection open, so
            // the finally block is what closes it.
            if (conn.State == ConnectionState.Open)
                conn.Close();
            conn.Open();
            da1.Fill(dt1);

            // If no favourite matches, nothing is shown.
            if (dt1.Rows.Count == 0)
                return;
            Session["dashboardReport"] = dt1.Rows[0]["Id"].ToString();
            string strURL = dt1.Rows[0]["Url"].ToString();
            // The first placeholder found wins, in this order. A URL holding both {fryr} and
            // {frpmn} gets 1. A URL with none of them but containing day(voucherdate) gets 7, and
            // anything else gets 8.
            if (strURL.Contains("{frmn}"))
            {
                selection = 0;
            }
            else if (strURL.Contains("{fryr}"))
            {
                selection = 1;
            }
            else if (strURL.Contains("{frpmn}"))
            {
                selection = 2;
            }
            else if (strURL.Contains("{frpyr}"))
            {
                selection = 3;
            }
            else if (strURL.Contains("{frndt}"))
            {
                selection = 4;
            }
            else if (strURL.Contains("{frwk}"))
            {
                selection = 5;
            }
            else if (strURL.Contains("{frpwk}"))
            {
                selection = 6;
            }
            else if (strURL.Contains("day(voucherdate)"))
            {
                selection = 7;
            }
            else
            {
                selection = 8;
            }

            // The favourite id, the period selection and both date boxes go to the import
            // component. pubReportId is set only after the call returns.
            clImport.processData("Dataset", UserId, dt1.Rows[0]["Id"].ToString(), selection, "", txtFromDate.Text, txtToDate.Text);
           
               clImport.pubReportId = dt1.Rows[0]["Id"].ToString();

            Session["ErrorPosition"] = "After ProcessData Call";
            DataSet oDataSet = new DataSet();
            DataTable oDataTable;
            // DataGrid2, a whole DataSet, is preferred. Otherwise the single DataGrid1 table is
            // stored as is and wrapped into a DataSet for the exporter.
            if (clImport.DataGrid2 != null)
            {
                oDataSet = clImport.DataGrid2;
                Session["IndentReport"] = oDataSet;
            }
            else
            {
                oDataTable = clImport.DataGrid1;
                Session["IndentReport"] = oDataTable;
                oDataSet = objGen.DataTableToDataSet(oDataTable);
            }

            string subTitle2 = "";
            string subTitle3 = "";
            string subTitle4 = "";
            string subTitle5 = "";
            // colGroup has to be set before Export_Master_Excel runs, so that the export uses this
            // run's grouping.
            exp.colGroup = clImport.colGrpTemp;
            if (oDataSet != null)
            {
                // The file name is the session UserName, then "_Dashboard_", then the current time
                // in yyyyMMMddhhmmss form, with an .xls extension. Any existing file under that
                // mapped path is deleted.
                string FilePath = ((string)Session["UserName"]) + "_Dashboard_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string fullPath = string.Empty;
                fullPath = Server.MapPath(FilePath);
                if (System.IO.File.Exists(fullPath))
                {
                    System.IO.File.Delete(fullPath);
                }
                System.IO.StringWriter writeStream = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter stringWrite = new System.Web.UI.HtmlTextWriter(writeStream);



                // subTitle3, subTitle4 and subTitle5 are still empty here, so the subtitle
                // argument is a single space.
                subTitle2 = exp.Export_Master_Excel((string)(Session["CompName"]), "Dashboard", subTitle3 + " " + subTitle4, subTitle5, "", oDataSet, true, true);

                lblDashBoard2.Text = subTitle2;
                    
            }
            if (conn.State == ConnectionState.Open)
                conn.Close();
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
