/*
 * Shows a fiscal-year growth report for a chosen salesman, year, month and area, and can export it
 * to a spreadsheet. On first load the page fills the year and salesman lists. If the query string
 * asks for a recent report, it replays that report's saved procedure arguments through the same
 * generate handler. Generating runs the stored procedure, keeps the result in Session for the
 * export handler, trims column-name prefixes and binds the grid. Exporting writes that Session
 * result to a file under the page's folder and opens it in a new browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class PocketwiseTSEwiseGrowth : System.Web.UI.Page
{
    string abc = "";
    /// <summary>
    /// Renders the Session result set as HTML for the spreadsheet export.
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();
    private OdbcConnection conn;
    /// <summary>
    /// Set only while Page_Load replays a recent report. A non-empty value makes btnGenerate_Click
    /// pass this saved argument string to the procedure instead of building one from the controls.
    /// </summary>
    private string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // A new connection object is made on every request; the adapters open it as needed and
        // btnGenerate_Click closes it in its finally block.
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!this.Page.IsPostBack)
        {
            lblSalesman.Text = objGen.getLabelName("SALESMAN");
            DataSet ds = new DataSet();
            
            // Each distinct sales year becomes a choice, and the chosen value is treated as the
            // start year of a fiscal year running from April to March.
            OdbcDataAdapter ad = new OdbcDataAdapter("select distinct year(voucherdate) as voucherdate from sales order by voucherdate", conn);
            ad.SelectCommand.CommandTimeout = 0;
            ad.Fill(ds);
            ddlYear.DataSource = ds;
            ddlYear.DataTextField = "voucherdate";
            ddlYear.DataValueField = "voucherdate";
            ddlYear.DataBind();
            ds.Clear();
            ds.Dispose();

            // Lists only Type 2 users that fnGetUserChildren returns for the logged-in user, with
            // single quotes in the login id doubled.
            ad = new OdbcDataAdapter("Select Id,Name FROM USERMASTER WHERE Type = '2' and id in (select usercode from fnGetUserChildren ('" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "')) and Name<>'' ORDER BY Name ", conn);
            ad.SelectCommand.CommandTimeout = 0;
            ad.Fill(ds);
            ddlSalesman.DataSource = ds;
            ddlSalesman.DataTextField = "name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();

            //Display Recent Reports
            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent-report key is the text after the last underscore of the
                    // DisplayRecent value. If several records are read, the last one sets the
                    // criteria label and the parameters.
                    OdbcDataReader drR = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (drR.Read())
                    {
                        lblRecentCriteria.Text = drR["criteria"].ToString();
                        RecentReportParameter = drR["parameter"].ToString();
                    }
                    drR.Close();
                    // The year list is already bound at this point, which matters because the
                    // generate handler parses ddlYear for its date strings even when replaying.
                    btnGenerate_Click(sender, e);
                }
                // Cleared so that later postbacks build their arguments from the controls again.
                RecentReportParameter = "";                
            }
            //Display Recent Reports Ends
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string ReportParameter = "";
        string Criteria = "";
        try
        {
            string sPreviousStartDate = "";
            string sPreviousEndDate = "";
            string sStartDate = "";
            string sEndDate = "";
            // For a selected year Y, the previous period is 01-Apr-(Y-1) to 31-mar-Y and the
            // current period starts 01-Apr-Y.
            sPreviousStartDate = "01-Apr-" + Convert.ToString(int.Parse(ddlYear.SelectedValue.ToString()) - 1);
            sPreviousEndDate = "31-mar-" + ddlYear.SelectedValue.ToString();
            sStartDate = "01-Apr-" + ddlYear.SelectedValue.ToString();


            // Finds the first day of the month after the selected one, then steps back a day.
            // January to March belong to calendar year Y+1. For example, month 2 gives 1 Mar of
            // Y+1 minus one day, which is 28 or 29 Feb of Y+1. Month 12 gives 1 Jan of Y+1, so the
            // end date is 31 Dec of Y. Month 7 gives 31 Jul of Y.
            int month = int.Parse(ddlMonth.SelectedValue.ToString());
            int year = int.Parse(ddlYear.SelectedValue.ToString());
            if (month == 12)
            {
                month = 1;
                year += 1;
            }
            else
            {
                if (month <= 3)
                {
                    year += 1;
                }
                month += 1;
            }
            DateTime myLastDayOfMonth = (new DateTime(year, month, 1).AddDays(-1));
            sEndDate = myLastDayOfMonth.ToString("dd-MMM-yyyy");

            DataSet ds = new DataSet();
            OdbcDataAdapter ad = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                ad = new OdbcDataAdapter("EXEC prPocketwiseTSEwiseGrowth " + RecentReportParameter, conn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Uses exactly the argument list of the EXEC below, so replaying the saved string
                // repeats the same call.
                ReportParameter = "'" + ddlSalesman.SelectedValue.ToString().Replace("'", "''") + "','" + ddlYear.SelectedValue + "','" + ddlMonth.SelectedValue + "','" + sPreviousStartDate + "','" + sPreviousEndDate + "','" + sStartDate + "','" + sEndDate + "','" + txtAreaID.Text.Replace("'", "''") + "'";
                Criteria = " SALESMAN:" + ddlSalesman.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString() + ", MONTH:" + ddlMonth.SelectedItem.ToString() + ", AREA:" + txtAreaName.Text;

                Session["ProcedureName"] = "prPocketwiseTSEwiseGrowth";
                string strSubMenu = Session["SubMenu"].ToString();
                // Records the run as a recent report keyed by procedure name plus "_" plus the
                // Session submenu, which is the key format that Page_Load later splits at its last
                // underscore.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (String)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", ((string)Session["ProcedureName"]) + "_" + strSubMenu, ReportParameter, Criteria, "");

                ad = new OdbcDataAdapter("EXEC prPocketwiseTSEwiseGrowth '" + ddlSalesman.SelectedValue.ToString().Replace("'", "''") + "','" + ddlYear.SelectedValue + "','" + ddlMonth.SelectedValue + "','" + sPreviousStartDate + "','" + sPreviousEndDate + "','" + sStartDate + "','" + sEndDate + "','" + txtAreaID.Text.Replace("'", "''") + "'", conn);
            }
            ad.SelectCommand.CommandTimeout = 0;
            ad.Fill(ds);
            // Kept in Session so the export handler can reuse this result without querying again.
            Session["DataSet"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;

            string colName;

            // A column name containing "{" loses everything up to and including the first "}". For
            // example, "{2}Growth" becomes "Growth". If there is no "}", IndexOf returns -1, so
            // Substring(0) leaves the name unchanged.
            for (int index = ds.Tables[0].Columns.Count, j = 0; j < index; j++)
            {
                colName = ds.Tables[0].Columns[j].ColumnName.ToString();

                if (colName.IndexOf("{") >= 0)
                {
                    int limit = colName.IndexOf("}");
                    string newName = colName.Substring((limit + 1));
                    colName = newName;
                    ds.Tables[0].Columns[j].ColumnName = newName;
                    ds.Tables[0].AcceptChanges();
                }
            }

            gvReportGrid.DataSource = ds;
            gvReportGrid.DataBind();

            // Export stays disabled until a result exists in Session.
            btnExportExcel.Enabled = true;

        }
        catch (Exception)
        {
        }
        finally
        {
            conn.Close();
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        // Depends on an earlier generate in the same session having stored the result set.
        DataSet ds = (DataSet)Session["DataSet"];
        // The user name plus a timestamp makes the file name differ per user and per second.
        string strFileName = (string)Session["UserName"] + "_PocketwiseTSEwiseGrowth_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string strHTML = "";

        string excelHtml = string.Empty;
        string path = string.Empty;

        path = Server.MapPath(strFileName);
        // Any older file with the same name is removed first, so AppendText below starts a new
        // file instead of adding to the old one.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);

        strHTML = exp.Export_Master_Excel((string)Session["CompName"], "Pocketwise TSEwise Growth", "", "", "", ds, true, true);

        //Export to excel file
        StreamWriter newTextFile = File.AppendText(path);
        newTextFile.WriteLine(strHTML);
        newTextFile.Close();
        //Save as excel file
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(path);
        }
        //Export to excel file ends 

        string insertScript = @"<script language=JavaScript>window.open('" + strFileName + @"','PocketwiseTSEwiseGrowth','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The script is registered only once per request under the "clientScript" key.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", insertScript);
        }

    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Builds the area tree page address from the user's own area id and the currently selected
        // area id. The selected id is URL-encoded with apostrophes escaped so it cannot end the
        // JavaScript string, and the script written straight to the response opens that page in a
        // popup.
        string selectAreasummary = "ViewAreaTreeImage.aspx?parentName=PocketwiseTSEwiseGrowth&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
        selectAreasummary = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + selectAreasummary + "';mywin.focus();</script>";
        Response.Write(selectAreasummary);
    }
}
