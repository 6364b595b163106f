/*
 * Renders a shortage report for the current calendar month, optionally for one stockist chosen in
 * a dropdown, by running the SP_ShortageReport stored procedure. The result DataSet is stored in
 * session, so a later Export click can write it to a uniquely named .xls file and open it in a
 * popup. Page_Load fills the dropdown and the date labels only on the first load, and it reads the
 * FIRSTMONTH setting on every request.
 */
using CLImport;
using System;
using System.Data;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;

public partial class ShortageReport : System.Web.UI.Page
{
    #region CommonDeclarations
    DataSet oDS = new DataSet();
    DataSet ds = new DataSet();
    string excelHtml = "";
    Report Move = new Report();
    DataSet ds1 = new DataSet();
    Report rpt = new Report();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    TestMailImport clImport = new TestMailImport();
    OdbcConnection conn;
    string connectionString, UserId;
    DateTime t = System.DateTime.Today;
    DateTime t1;
    int FirstMonth;
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        t = System.DateTime.Today;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        UserId = (string)Session["UserId"];
        conn.Open();
        try
        {
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
        // Int32.Parse throws when the setting is not an integer, and ExecuteScalar yields null
        // when no row matches; in both cases the finally block still closes the connection.
        FirstMonth = System.Int32.Parse(cmd.ExecuteScalar().ToString());
        }
        finally
        {
            conn.Close();
        }

        if (!Page.IsPostBack)
        {
            lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);

            // Closed distributors stay in the list with " (CLOSED)" appended, and only
            // distributors whose area falls under one of the user's mapped areas are listed.
            OdbcDataAdapter distAdap = new OdbcDataAdapter("SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR", conn);
            distAdap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            DataSet dsDistributor = new DataSet();
            distAdap.Fill(dsDistributor, "UserMaster");
            ddlDistributor.DataSource = dsDistributor;
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            // The placeholder at index 0 has an empty value, which btnGenerate_Click reads as "all
            // stockists".
            ListItem it1 = new ListItem("Select Stockiest", "");
            ddlDistributor.Items.Insert(0, it1);
       
            // Starts at the first day of this month; adding one month and then subtracting one day
            // gives its last day, so a 30-day month yields "1-…" and "30-…".
            t1 = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
            t1 = t1.AddMonths(1);
            t1 = t1.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
            
        }
        // The date labels are read-only in the browser, so a report always covers the range set on
        // the server.
        lblFromDt.Attributes.Add("readonly", "readonly");
        lblToDt.Attributes.Add("readonly", "readonly");
    }
   
  
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        

        ds = new DataSet();
        var adap = new OdbcDataAdapter();
        // Index 0 is the placeholder, so only a real selection passes a distributor id; otherwise
        // a literal empty string fills the fourth argument.
        if (ddlDistributor.SelectedIndex > 0) {
            // The "?" parameters are bound in the order they are added; Fill opens and closes the
            // connection itself because it is closed at this point.
            adap = new OdbcDataAdapter("EXEC SP_ShortageReport ?,?,?,?", conn);
            adap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            adap.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
            adap.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
            adap.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue);
        }
        else {
             adap = new OdbcDataAdapter("EXEC SP_ShortageReport ?,?,?,''", conn);
             adap.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
             adap.SelectCommand.Parameters.AddWithValue("@FromDate", lblFromDt.Text);
             adap.SelectCommand.Parameters.AddWithValue("@ToDate", lblToDt.Text);
        }
         adap.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC SP_ShortageReport";
        adap.Fill(ds);

        // The result is kept in session because the Export click comes on a later postback and
        // reuses the same DataSet.
        Session["ds"] = ds;
      

        excelHtml = exp.Export_Master_ExcelShortageReport((string)Session["CompName"], "", "  ", "", "", ds, true, true);
        Label1.Text = excelHtml;
        btnAddFavourite.Enabled = true;
        btnExportExcel.Enabled = true;
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
      
        string destFileName = "ShortageReport_" + Guid.NewGuid().ToString("N") + ".xls";
        string strReportDesc = "";
        string strFilter = string.Empty;
        string filePath = string.Empty;
        // The file name carries a new GUID, so each export writes a file of its own in the
        // application folder.
        filePath = Server.MapPath(destFileName);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strReportDesc = exp.Export_Master_ExcelShortageReport((string)Session["CompName"], "Shortage Report", "  ", "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter writer = System.IO.File.AppendText(filePath);
        writer.WriteLine(strReportDesc);
        writer.Close();

        // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as "True"; a
        // missing value throws on ToString.
        bool res = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (res)
        {
            genObj.SaveAsExcel(filePath);
        }

        // The popup uses the window name 'ShortageReport', so repeated exports load into the same
        // browser window.
        string popupScript = "<script language=JavaScript>window.open('" + destFileName + "','ShortageReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }

        
    }


    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {

    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        // The date labels are filled only when the page is not a postback, so after a reset they
        // stay empty on later postbacks.
        lblFromDt.Text = "";
        lblToDt.Text = "";
    }
}
