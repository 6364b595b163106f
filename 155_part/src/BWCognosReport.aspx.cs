/*
 * Produces a monthly report by running the prBWCognos stored procedure for the signed-in login
 * over one calendar month, chosen from month and year lists filled from dbo.PDate. Page_Load fills
 * the lists on the first load. When a DisplayRecent key is passed, it also loads a saved argument
 * string and replays it through btnGo_Click. btnGo_Click records each fresh run as a recent
 * report, fills oDS, keeps it in Session["ds"] and shows the rendered markup. ExportToExcel_Click
 * reuses that session data set to write a file and open it, so it depends on an earlier
 * btnGo_Click in the same session.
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
using System.Data.Common;

public partial class BWCognosReport : System.Web.UI.Page
{
    #region " Declaration "

    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genObj = new GenClass();
    GenClass cmGen = new GenClass();

    string strLoginId;

    DataSet ds = new DataSet();
    string strConn = "";

    string query;

    string abc = "";

    GenClass objGen = new GenClass();

    DataSet oDS = new DataSet();

    string fromDate = "";
    string toDate = "";

    #endregion

    /// <summary>
    /// Holds a saved argument string only while Page_Load replays a recent report; it is cleared
    /// right after, so later clicks build their own arguments.
    /// </summary>
    string RecentReportParameter = "";

    #region " Page Load"

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            //fill the Month Combo box.
            query = "";
            // The month value is its number, which is later placed unpadded into the date strings;
            // MonthOrder sets the list order.
            query = "select distinct MonthName, MONTH, MonthOrder from dbo.PDate where  YEAR = '" + DateTime.Today.Year + "' order by MonthOrder";

            ddlMonth.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "MONTH";

            ddlMonth.DataBind();
            // FindByValue returns null when nothing matches, so the current month number must be
            // among the rows loaded above.
            ddlMonth.Items.FindByValue(DateTime.Now.Month.ToString()).Selected = true;

            //fill the Year combo box.
            query = "";
            // Picks every YEAR whose FYear text contains the current year as a substring.
            query = "select distinct YEAR from dbo.PDate where FYear like '%" + DateTime.Today.Year + "%'";

            ddlYear.DataSource = genObj.ExecuteSQL(strConn, query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.FindByValue(DateTime.Now.Year.ToString()).Selected = true;

            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent-report key is the text after the last underscore of
                    // DisplayRecent; if several rows come back, the last row's criteria and
                    // parameter are kept.
                    using (OdbcDataReader dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    {
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                    }

                    // Runs with RecentReportParameter set, so btnGo_Click executes the saved
                    // argument string instead of the list selections.
                    btnGo_Click(sender, e);
                }

                RecentReportParameter = "";
            }
        }
    }

    #endregion

    #region " Button Event"

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string ReportCriteria = "";
        string ReportCriteriaParameter = "";

        try
        {
            // The month is not zero-padded: year 2024 with month 3 gives 2024-3-01.
            fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";


            DateTime firstDay = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
            DateTime toDate1 = firstDay.AddMonths(1);
            // The last day is the first of the next month minus one day: February 2024 gives
            // 2024-03-01, then 2024-02-29, stored as 2024-2-29.
            DateTime toDate = toDate1.AddDays(-1);

            this.toDate = toDate.Year + "-" + toDate.Month + "-" + toDate.Day;

            OdbcDataAdapter oda = new OdbcDataAdapter();

            if (RecentReportParameter != "")
            {
                oda = new OdbcDataAdapter("EXEC prBWCognos " + RecentReportParameter, con);                
            }
            else
            {
                lblRecentCriteria.Text = "";

                // Stored text form of the three arguments, with embedded quotes doubled, so that a
                // later replay can append it after the procedure name.
                ReportCriteria = "'" + (strLoginId ?? "").Replace("'", "''") + "','" + fromDate.Replace("'", "''") + "','" + this.toDate.Replace("'", "''") + "'";

                ReportCriteriaParameter = "MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();

                Session["ProcedureName"] = "prBWCognos";

                string strReportFavSubMenu = Session["SubMenu"].ToString();

                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strReportFavSubMenu, ReportCriteria, ReportCriteriaParameter, "");

                // ODBC markers are positional, so the login, from date and to date must be added
                // in this order.
                oda = new OdbcDataAdapter("exec [prBWCognos] ?,?,?", con);
                oda.SelectCommand.Parameters.AddWithValue("?", strLoginId ?? "");
                oda.SelectCommand.Parameters.AddWithValue("?", fromDate);
                oda.SelectCommand.Parameters.AddWithValue("?", this.toDate);
            }            
            // A timeout of zero lets the procedure run without a time limit.
            oda.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC BWCognos Report";
            oda.Fill(oDS);
            Session["ds"] = oDS;

            if (RecentReportParameter != "")
            {
                // Replayed runs get blank title and criteria text because fromDate and toDate come
                // from the lists, not from the saved arguments.
                abc = exp.Export_Master_Excel((string)Session["CompName"], "", " ", "", "", oDS, true, true);
            }
            else
            {
                abc = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report", "Control : For the Month : " + fromDate + " TO " + this.toDate + " ", "", "", oDS, true, true);
            }

            lblReport.Text = abc;
            ExportToExcel.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("BWCognosReport.aspx.cs :btnGo ", ex.ToString());
        }
        finally
        {
            // Fill opens and closes the connection itself when it starts closed, so this only acts
            // if the connection was left open.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void ExportToExcel_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string filepath = string.Empty;
        string strExcelviewExt = string.Empty;

        Session["ErrorLocation"] = "Error in BWCognosReport.aspx.cs :Error in Exporting to Excel on ExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling ExportToExcel_Click()";
        try
        {
            strExcelviewExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            fromDate = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.ToString() + "-01";

            DateTime firstDay = new DateTime(Convert.ToInt32(ddlYear.SelectedValue.ToString()), Convert.ToInt32(ddlMonth.SelectedValue.ToString()), 1);
            DateTime toDate1 = firstDay.AddMonths(1);
            DateTime toDate = toDate1.AddDays(-1);

            this.toDate = toDate.Year + "-" + toDate.Month + "-" + toDate.Day;

            // The name is the login, a report tag and a timestamp (MMM gives a month abbreviation,
            // hh a 12-hour hour), with the extension taken lowercased from the session.
            fileName = (string)Session["LoginId"] + "_BWCognos_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelviewExt;

            string Critreria = "UserName:" + (string)Session["UserName"] + ", Report Criteria : For the Month : " + fromDate + " TO " + this.toDate;

            string strFile = String.Empty;

            // Builds the export from Session["ds"], the data of the last Go run, not from a fresh
            // query; the criteria line still reflects the current list selections.
            strFile = exp.Export_Master_Excel((string)Session["CompName"], "BWCognos Report ", Critreria, "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling ExportToExcel_Click()";

            filepath = Server.MapPath(fileName);

            exp.AddExcelObject(filepath, strFile, strExcelviewExt);

            string str = "<script language=JavaScript>window.open('" + fileName + "','BWCognos Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script is registered once per request under the key clientScript; it opens the
            // written file by its relative name in a new window.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
            }
        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("ExportToExcel_Click()", oexp.ToString());
        }
    }

    #endregion

}
