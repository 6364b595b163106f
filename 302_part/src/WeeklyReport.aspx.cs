/*
 * Builds a weekly sales report page. Every request reads the FIRSTMONTH setting. The first request
 * also fills the stockist and salesman drop-downs from queries scoped to the session user and
 * shows last week's Sunday-to-Saturday range. Generate runs SP_WeeklyReport with the chosen
 * filters, stores the resulting DataSet in session and renders it as HTML into a label. Export
 * rebuilds the HTML from that session DataSet, so Generate must have run earlier in the session;
 * it writes the HTML to a file in the page's folder, may convert it, and opens the file in a
 * popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Win32;

    public partial class WeeklyReport : System.Web.UI.Page
    {
        DataSet oDS = new DataSet();
        DataSet ds = new DataSet();
        string excelHtml = "";
        Report Move = new Report();
        DataSet ds1 = new DataSet();
        Report rpt = new Report();
        GenClass genObj = new GenClass();
        Export exp = new Export();
        GenClass cmGen = new GenClass();

        CLImport.TestMailImport clImport = new CLImport.TestMailImport();
        
        OdbcConnection conn;
        string connectionString;
        string UserId;
        DateTime t, today;
        int FirstMonth;

        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted SQL literal, e.g.
        /// O'Neil becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            t = System.DateTime.Today;

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // This connection object is also the one the Generate handler's adapter uses later in
            // the same postback.
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            UserId = (string)Session["UserId"];
            conn.Open();
            try
            {
            OdbcCommand cmdCompName = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            // A missing row makes ExecuteScalar return null, and a non-numeric value makes
            // int.Parse throw; either way the finally block still closes the connection.
            FirstMonth = int.Parse(cmdCompName.ExecuteScalar().ToString());
            }
            finally
            {
                conn.Close();
            }

            txtAreaName.Attributes.Add("readonly", "readonly");

            if (!this.Page.IsPostBack)
            {
      
                // Lists stockists in any area whose AreaParentId contains one of the user's mapped
                // area ids as a substring, via LIKE. Inactive ones get a " (CLOSED)" suffix.
                ddlDistributor.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(UserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();

                // The placeholder has an empty value, so leaving it selected sends "" as the
                // stockist filter to the procedure.
                ListItem liSelect = new ListItem("Select Stockiest", "");
                ddlDistributor.Items.Insert(0, liSelect);

                // Lists only users of type '2' that fnGetUserChildren returns for the current
                // login id.
                ddlSalesMan.DataSource = cmGen.FillCombo(connectionString, "UserMaster", "select id,name from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + EscapeSql((string)Session["LoginId"]) + "')) ORDER BY name");
                ddlSalesMan.DataTextField = "Name";
                ddlSalesMan.DataValueField = "id";
                ddlSalesMan.DataBind();

                liSelect = new ListItem("Select Salesman", "");
                ddlSalesMan.Items.Insert(0, liSelect);



                today = System.DateTime.Today;
                int dayOfWeek = (int)today.DayOfWeek;
                DayOfWeek fd = today.DayOfWeek;
                // DayOfWeek counts from Sunday as 0. On a Wednesday (3) this lands on the Sunday
                // just past, prevWeekStart is the Sunday before it and prevWeekEnd is the Saturday
                // after that. On a Sunday, dayOfWeek is 0, so the range ends yesterday.
                DateTime sevenDaysAgo = today.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
                DateTime prevWeekStart = sevenDaysAgo.Subtract(new TimeSpan(7, 0, 0, 0));
                DateTime prevWeekEnd = prevWeekStart.Add(new TimeSpan(6, 0, 0, 0));

          
                lblFromDt.Text = prevWeekStart.ToString("dd-MMM-yyyy");
                lblToDt.Text = prevWeekEnd.ToString("dd-MMM-yyyy");

            }
            lblFromDt.Attributes.Add("readonly", "readonly");
            lblToDt.Attributes.Add("readonly", "readonly");
        }
        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            // Nothing runs unless both date labels hold text.
            if (lblFromDt.Text != "" && lblToDt.Text != "")
            {
                ds = new DataSet();
    
                // ODBC binds the ? markers by position, not by name, so the parameters must be
                // added in the procedure's order. The dates are passed as the dd-MMM-yyyy strings
                // shown on screen.
                OdbcDataAdapter da1 = new OdbcDataAdapter("EXEC SP_WeeklyReport ?,?,?,?,?,?", conn);
                da1.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                da1.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
                da1.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
                da1.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
                da1.SelectCommand.Parameters.AddWithValue("@SalesManId", ddlSalesMan.SelectedValue);
                da1.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);

                // A timeout of 0 lets the procedure run without a time limit.
                da1.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC SP_WeeklyReport";

                da1.Fill(ds);

                // Kept in session so the Export handler can rebuild the same report on a later
                // postback without querying again.
                Session["ds"] = ds;

                // On screen the title argument is empty and the dates are joined with " - "; the
                // export uses "Weekly Report" and " To ".
                excelHtml = exp.Export_Master_ExcelWeeklyReport((string)Session["CompName"], "", lblFromDt.Text + " - " + lblToDt.Text, "", "", ds, true, true);

                Label1.Text = excelHtml;
                btnAddFavourite.Enabled = true;
                btnExportExcel.Enabled = true;

                
                
            }
        }
        protected void btnExportExcel_Click(object sender, EventArgs e)
        {

            String strFileName = "WeeklyReport.xls";
            String str = "";
            string filename = string.Empty;
            string StrOpen = string.Empty;
            // The user name plus a yyyyMMMddhhmmss timestamp keeps each export under its own name.
            strFileName = (string)Session["UserName"] + "_WeeklyReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";

            StrOpen = Server.MapPath(strFileName);
            // AppendText would add to an existing file, so any file with the same name is removed
            // first.
            if (File.Exists(StrOpen))
            {
                File.Delete(StrOpen);
            }
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            str = exp.Export_Master_ExcelWeeklyReport((string)Session["CompName"], "Weekly Report", lblFromDt.Text + " To " + lblToDt.Text, "", "", (DataSet)Session["ds"], true, true);



            StreamWriter streamWriter = File.AppendText(StrOpen);
            streamWriter.WriteLine(str);
            streamWriter.Close();

            // Session["IsExcel"] must be set; when it is true, the HTML file is passed to
            // SaveAsExcel after writing.
            bool bExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (bExcel == true)
            {
                genObj. SaveAsExcel (StrOpen);
            }
            // The relative file name resolves against the page's folder, the same place
            // Server.MapPath wrote it.
            String popupScript = "<script language=JavaScript>window.open('" + strFileName + "','WeeklyReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key check stops the popup script from being registered twice in one response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);

        }
        
        protected void btnAddFavourite_Click(object sender, EventArgs e)
        {
        }
        protected void MyLnkButton_Click(object sender, EventArgs e)
        {
            // Both values are URL-encoded so they stay intact as query-string parameters.
            string myUrlDfee1 = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);

            string sScript8 = @"<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(myUrlDfee1) + "';mywin.focus();</script>";
            // Response.Write puts the script ahead of the page markup, so the area tree window
            // opens as soon as the response loads.
            Response.Write(sScript8);
        }
        protected void btnReset_Click(object sender, EventArgs e)
        {
            // Index 0 is the empty-valued placeholder added on first load.
            ddlDistributor.SelectedIndex = 0;
            ddlSalesMan.SelectedIndex = 0;
            txtAreaID.Text = "";
            txtAreaName.Text = "";
           

            // Repeats the first-load calculation so the range goes back to last Sunday-to-Saturday
            // week.
            today = System.DateTime.Today;
            int dayOfWeek = (int)today.DayOfWeek;
            DayOfWeek fd = today.DayOfWeek;
            DateTime sevenDaysAgo = today.Subtract(new TimeSpan(dayOfWeek, 0, 0, 0));
            DateTime prevWeekStart = sevenDaysAgo.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime prevWeekEnd = prevWeekStart.Add(new TimeSpan(6, 0, 0, 0));

          
            lblFromDt.Text = prevWeekStart.ToString("dd-MMM-yyyy");
            lblToDt.Text = prevWeekEnd.ToString("dd-MMM-yyyy");
        }
    }
