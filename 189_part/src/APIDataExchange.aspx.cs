/*
 * Lets a user pick distributors and a month range, then pushes that data through the API class. On
 * the first request Page_Load looks up the user's type and calls fillCombo, which binds the
 * distributor list and two month dropdowns from the database. btnUpload_Click widens the chosen
 * months into a range from the first month's start to the last month's end. It then makes one
 * masters call and one transaction call per selected distributor, with per-distributor lines in
 * lblMessage1 and a summary in lblMessage.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

public partial class APIDataExchange : System.Web.UI.Page
{
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Helper through which every lookup and list query on this page runs; each call is given the
    /// connection string from app settings.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    String strUserId = String.Empty, strDistributorLabelName = String.Empty, strSqlQuery = String.Empty, strUserType = String.Empty;
    DataSet dsData = new DataSet();
    DataTable dtData = new DataTable();
    OdbcDataAdapter da;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Throws a NullReferenceException when the session holds no UserId.
            strUserId = Session["UserId"].ToString();
            if (!this.Page.IsPostBack)
            {
                //Get User Type
                strSqlQuery = "Select Type from UserMaster where id='" + strUserId.Replace("'", "''") + "'";
                strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                fillCombo();
            }
        }
    }

    private void fillCombo()
    {
        //Get Label  Name
        DataSet ds = new DataSet();
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        // The distributor caption is kept in ViewState under lblDistributor so it survives
        // postbacks, because fillCombo runs only on the first load.
        String strDistributorLabelName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblDistributor"] = strDistributorLabelName;

        //Fill ListBox
        strSqlQuery = "select distinct ERPCode as DistributorId, Distributor +' ('+ERPCode+')' as Distributor from PDistributor";
        strSqlQuery += " order by Distributor";
        // Each item shows the distributor name with its ERPCode in brackets, and carries the bare
        // ERPCode as its value; btnUpload_Click sends that value to the API.
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = ds;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        //Fill FromMonthYear
        strSqlQuery = "select distinct substring(MonthYear,5,11) as MonthYearId, MonthYear from Pdate where date<=CONVERT(VARCHAR(25),DATEADD(dd,-(DAY(getdate())-1),getdate()),101)  order by MonthYear desc";
        // Only Pdate rows dated on or before the first day of the current month qualify, listed by
        // MonthYear in descending order.
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ddlFromDate", strSqlQuery);
        ddlFromDate.DataSource = ds;
        // The shortened substring is displayed, while the full MonthYear is the value that
        // btnUpload_Click parses from its fifth character on.
        ddlFromDate.DataTextField = "MonthYearId";
        ddlFromDate.DataValueField = "MonthYear";
        ddlFromDate.DataBind();

        //Fill ToMonthYear
        strSqlQuery = "select distinct substring(MonthYear,5,11) as MonthYearId, MonthYear from Pdate  where date<=CONVERT(VARCHAR(25),DATEADD(dd,-(DAY(getdate())-1),getdate()),101) order by MonthYear desc";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ddlToDate", strSqlQuery);
        ddlToDate.DataSource = ds;
        ddlToDate.DataTextField = "MonthYearId";
        ddlToDate.DataValueField = "MonthYear";
        ddlToDate.DataBind();
    }

    protected void btnClose_Click1(object sender, EventArgs e)
    {
        lblMessage.Text = "";
        lblMessage1.Text = "";
        Clear();
    }

    public void Clear()
    {
        lstDistributor.ClearSelection();
        ddlFromDate.SelectedIndex = 0;
        ddlToDate.SelectedIndex = 0;
    }

    protected void btnUpload_Click(object sender, EventArgs e)
    {
        strSqlQuery = "Select Name from Settings where id='Selsalix80EXEPath'";
        // The file path is read from the Settings table and assigned to a static member before any
        // API call, so it applies to every use of that class.
        string appPath = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        JalbeRen.Selsalix80APIClass apiClass = new JalbeRen.Selsalix80APIClass();
        JalbeRen.Selsalix80APIClass.appPathForFiles = appPath;
        string strdistributor = string.Empty, strFromDate = string.Empty, strToDate = string.Empty;
        lblMessage.Text = "";
        lblMessage1.Text = "";
        DateTime dtFromDate, dtToDate;
        StringBuilder strBuild = new StringBuilder();
        try
        {
            try
            {
                // The first four characters of the stored MonthYear are dropped and the rest is
                // parsed as a date; a value that fails to parse throws into the catch below, which
                // only logs it.
                strFromDate = DateTime.Parse(ddlFromDate.SelectedValue.ToString().Substring(4)).ToString("dd/MMM/yyyy");
                strToDate = DateTime.Parse(ddlToDate.SelectedValue.ToString().Substring(4)).ToString("dd/MMM/yyyy");

                dtFromDate = DateTime.Parse(strFromDate);
                dtToDate = DateTime.Parse(strToDate);
                // Moves the to-date to the end of its month: a value on the 1st of a 30-day month
                // becomes the 30th, so the range covers the whole last month and choosing one
                // month for both ends passes the check below.
                dtToDate = dtToDate.AddMonths(1).AddDays(-1);

                string fromDate = dtFromDate.ToString("dd/MMM/yyyy");
                string toDate = dtToDate.ToString("dd/MMM/yyyy");

                // This call runs once per click, before the date and selection checks, so it is
                // made even when those checks then reject the request.
                apiClass.CallAPIForMasters();

                if (strFromDate.Length > 0 && strToDate.Length > 0)
                {
                    if (dtToDate >= dtFromDate)
                    {
                        foreach (ListItem item in lstDistributor.Items)
                        {
                            if (item.Selected)
                            {
                                // The selected codes are collected only so the check after the
                                // loop can tell whether anything was selected.
                                strdistributor = strdistributor + item.Value + ",";
                                // One call per selected distributor over the same range; a false
                                // result is reported but does not stop the loop.
                                bool sucessfull = apiClass.CallAPIForTransaction(item.Value, fromDate, toDate);
                                if (sucessfull)
                                {
                                    strBuild.AppendLine("Data Uploaded for distributor :" + item.Value + " for date " + fromDate + " to " + toDate + ".<br />");
                                }
                                else
                                {
                                    // Failure lines carry their own red font tag because
                                    // lblMessage1 as a whole is coloured green.
                                    strBuild.AppendLine("<font color='red'>Data Upload Failed distributor :" + item.Value + " for date " + fromDate + " to " + toDate + ".</font><br />");
                                }
                                lblMessage1.ForeColor = System.Drawing.Color.Green;
                                lblMessage1.Text = strBuild.ToString();
                                lblMessage1.Visible = true;
                            }
                        }

                        // The summary reports success whenever at least one distributor was
                        // selected; per-distributor failures appear only in lblMessage1.
                        if (strdistributor.Length > 0)
                        {
                            lblMessage.ForeColor = System.Drawing.Color.Green;
                            lblMessage.Text = "Data Uploaded Successfully for selected Distributors";
                            lblMessage.Visible = true;
                            Clear();
                        }
                        else
                        {
                            lblMessage.ForeColor = System.Drawing.Color.Red;
                            lblMessage.Text = "Please select distributor";
                            lblMessage.Visible = true;
                        }
                    }
                    else
                    {
                        lblMessage.ForeColor = System.Drawing.Color.Red;
                        lblMessage.Text = "Todate should be greater than or equal to fromdate";
                        lblMessage.Visible = true;
                    }
                }
                else
                {
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                    lblMessage.Text = "All fields are mandatory...";
                    lblMessage.Visible = true;
                }
            }
            catch (Exception ex)
            {
                if (odbcconn.State == ConnectionState.Open)
                {
                    odbcconn.Close();
                }
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own; nothing is shown to the user.
                export.WriteToLog("APIDataExchange: btnUpload_Click()", (ex.InnerException ?? ex).Message);
            }
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }
}
