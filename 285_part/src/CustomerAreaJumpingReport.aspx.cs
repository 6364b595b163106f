/*
 * Builds a monthly report for a chosen month and year, optionally narrowed to one user and one
 * distributor, by running prCustomerAreaJumpingReport over ODBC. On the first request Page_Load
 * fills the year, month, distributor and user lists. btnGenrate_Click checks the month, builds the
 * date range and criteria text, runs the procedure and binds the paged grid. It also saves the
 * result dataset and a favourite-selection string in session. The Excel export, the pagers and Add
 * to Favourites reuse those session values instead of querying again, so they depend on a
 * successful generate earlier in the session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

public partial class CustomerAreaJumpingReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    GenClass genObj = new GenClass();
    DataSet dsResult = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();
    String UserId = string.Empty;
    String AreaId = string.Empty;
    String strQuery = string.Empty;
    DataSet ds = new DataSet();
    string execStmtCriteria = string.Empty;
    string fvControl = string.Empty, ControlId = string.Empty, fvClause = string.Empty;
    string strLoginId = string.Empty;
    string strConn = string.Empty;
    /// <summary>
    /// Created from the configured connection string on every Page_Load; btnGenrate_Click opens it
    /// and closes it after the query.
    /// </summary>
    private OdbcConnection odbcConn;
    /// <summary>
    /// Column count of the report's first table, copied into Session["ColNo"] by each pager
    /// handler.
    /// </summary>
    int Colno;

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil. Null stays null, which string concatenation then treats as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (string)Session["LoginId"];

        try
        {
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];
            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                DateTime dt = System.DateTime.Today;
                var daysInCurrentMonth = DateTime.DaysInMonth(dt.Year, dt.Month);
                strQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // The current year and month must exist in the lists, otherwise setting
                // SelectedValue throws and the catch shows the error message.
                ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // Month values are compared as DateTime.Month text without a leading zero, e.g.
                // "3", so the pdate month values must use that form.
                ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                // A distributor is listed when its area's AreaParentId text contains any
                // UserAreaId mapped to the login, matched as a substring through LIKE.
                strQuery = "select distributorid as id,distributor as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%'  and pdistributor.AREAID = AreaParentList.Areaid ";
                strQuery = strQuery + " order by distributor";

                DataSet dsDistributor = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", strQuery);
                this.ddlDistributor.DataSource = dsDistributor.Tables["DistributorMaster"];
                this.ddlDistributor.DataTextField = "ContactPerson";
                this.ddlDistributor.DataValueField = "Id";
                this.ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding ddlDistributor";
                // Index 0 is the "All" choice, which btnGenrate_Click reads as no distributor
                // filter; the text drops the label's last two characters.
                this.ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                dsDistributor.Dispose();


                 // Users come from fnGetUserChildren for the session user, limited to USERMASTER
                 // types 1, 2, 6 and 0. Index 0, "Select User", means the logged-in user.
                 strQuery = "SELECT USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + SqlText(Session["UserId"].ToString()) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlUsers.DataSource = ds;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                ddlUsers.Items.Insert(0, "Select User");

                navigatorSetting(false);
            }

        }//end of try
        catch (Exception ex)
        {
            // Any failure while filling the lists is logged and shown as a general message; the
            // page still renders.
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs :Page_Load()", ex.ToString());
            lblErrorMsg.Text = "Error while generating report.";
        }

    }

    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        string strUserName = string.Empty;
        string strDistributorID = string.Empty;
        string strItemClassification = string.Empty;

        lblErrorMsg.Text = "";
        string strUOM = string.Empty;

        execStmtCriteria = "";

        try
        {

            // An empty default UOM setting is sent to the procedure as "0".
            strUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            if (strUOM == "")
                strUOM = "0";

            // The first day of the selected month is built from the month and year item texts,
            // since ListItem.ToString returns Text. It is then parsed with the server's culture.
            // The last day comes from LastDayOfMonthFromDateTime, formatted dd-MMM-yyyy.
            string strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            string strToDate = LastDayOfMonthFromDateTime(DateTime.Parse(strFromDate.ToString())).ToString("dd-MMM-yyyy");

            // Only months whose first day is before today run. On the first day of a month the
            // current month is refused, and future months always are.
            if (Convert.ToDateTime(strFromDate.ToString()) < DateTime.Today)
            {
                if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                    strItemClassification = Session["ItemClassificationCriteria"].ToString();
                else
                    strItemClassification = "";

                if (ddlUsers.SelectedIndex > 0)
                {
                    strUserName = ddlUsers.SelectedValue;

                    execStmtCriteria = "User : " + ddlUsers.SelectedItem.Text;
                }
                else
                {
                    // With no user chosen, the report runs for the logged-in user and the criteria
                    // text shows that user's name.
                    strUserName = (string)Session["UserId"];

                    execStmtCriteria = "User : " + (string)Session["UserName"];
                }

                if (ddlDistributor.SelectedIndex > 0)
                {
                    strDistributorID = ddlDistributor.SelectedValue;
                    this.execStmtCriteria = this.execStmtCriteria + "," + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text+" ";
                }
                else
                {
                    strDistributorID = "";
                    execStmtCriteria = execStmtCriteria + "," + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ": ALL ";
                }




                this.execStmtCriteria = this.execStmtCriteria + ", Month: " + ddlMonth.SelectedItem.Text + ",Year: " + ddlYear.SelectedItem.Text;
                // Kept in ViewState so a later Excel postback can use it as the export subtitle.
                this.ViewState["AreaJumpingReportCriteria"] = this.execStmtCriteria;

                // The procedure takes seven positional text arguments: user, area, distributor
                // (empty for all), item classification, from date, to date and UOM.
                // QUOTED_IDENTIFIER OFF in the same batch makes SQL Server read double-quoted text
                // as string literals.
                strQuery = "SET QUOTED_IDENTIFIER OFF exec prCustomerAreaJumpingReport '" + SqlText(strUserName) + "','" + SqlText((string)Session["UserAreaID"]) + "','" + SqlText(strDistributorID) + "','" + SqlText(strItemClassification) + "','" + strFromDate + "','" + strToDate + "','" + SqlText(strUOM) + "'";
                OdbcDataAdapter SqlDa = new OdbcDataAdapter();
                odbcConn.Open();
                dsResult = new DataSet();
                SqlDa = new OdbcDataAdapter(strQuery, odbcConn);
                SqlDa.SelectCommand.CommandTimeout = 0;

                SqlDa.Fill(dsResult);
                // Only the first result set is checked and shown; an empty one clears the grid and
                // disables export and favourites.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    Session["dsReport"] = dsResult;
                    btnExcel.Enabled = true;
                    btnAddToFavt.Enabled = true;
                    // A new result always starts on page 0, so an old page index cannot exceed the
                    // new page count.
                    dgReportGrid.CurrentPageIndex = 0;
                    dgReportGrid.DataSource = dsResult;



                    dgReportGrid.DataBind();

                    // The selection is pipe-separated KEY:value pairs; double quotes in the
                    // classification become single quotes, and UOM is written as the literal 0.
                    fvClause = "USERID:" + strUserName + "|AREAID:" + (string)Session["UserAreaID"] + "|DISTRIBUTOR:" + strDistributorID + "|ITEMCLASSIFICATION:" + strItemClassification.Replace("\"", "'") + "|FROMDATE:" + strFromDate + "|TODATE:" + strToDate + "|UOM:0";
                    Session["fvClause"] = fvClause;

                    // The pagers appear only when the bound page has rows; they are not hidden
                    // again here when it has none.
                    if (dgReportGrid.Items.Count > 0)
                        navigatorSetting(true);
                }
                else
                {
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    lblErrorMsg.Text = "No data available for above selection.";
                    btnExcel.Enabled = false;
                    btnAddToFavt.Enabled = false;
                }

              
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select valid Month/Year";

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs :btnGenrate_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while generating report.";
        }
    }

    /// <summary>
    /// Resets the lists and disables export and favourites, but leaves the grid and the session
    /// dataset untouched.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlDistributor.SelectedIndex = 0;
        ddlUsers.SelectedIndex = 0;
        ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();
        ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();
        lblErrorMsg.Text =  "";
        btnExcel.Enabled = false;
        btnAddToFavt.Enabled = false;
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string strSubTitle = string.Empty;
            strSubTitle = (string)this.ViewState["AreaJumpingReportCriteria"];

            string strFile = string.Empty;
            string strFileName = string.Empty;
            string strTitle = string.Empty;
            string strDownloadpath = string.Empty;
            string ReportBy = string.Empty;

            const string excelFormat = "xls";
            // The name joins the user name, the report name and a yyyyMMMddhhmmss timestamp. hh is
            // a 12-hour hour, so times twelve hours apart give the same text.
            strFile = (string)Session["UserName"] + "_CustomerAreaJumpingReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelFormat;

            strTitle = "Area Jumping Report";

            string toPath = string.Empty;

            toPath = Server.MapPath(strFile);

            // Deleting any existing file first makes AppendText below create a fresh file instead
            // of adding to an old one.
            if (System.IO.File.Exists(toPath))
                System.IO.File.Delete(toPath);

            System.IO.StringWriter stwriter = new System.IO.StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stwriter);

            System.IO.StreamWriter sw;
            // The exported content is built from the dataset saved by the last successful
            // generate, not from the grid's current page.
            string strExport = exp.Export_Master_Excel((string)Session["CompName"], strTitle, "", "", strSubTitle, (DataSet)Session["dsReport"], true, true);
            sw = System.IO.File.AppendText(toPath);

            sw.WriteLine(strExport);
            sw.Close();
            // Session["IsExcel"] picks whether the written file is also converted by SaveAsExcel.
            // A missing entry makes ToString throw, which the catch reports as an export error.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                genObj.SaveAsExcel(toPath);
            }

            string strattr = "<script language=JavaScript>window.open('" + strFile + "','CustomerAreaJumpingReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The opening script is registered under one key, so a second registration in the same
            // request is skipped.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strattr);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerAreaJumpingReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }

    }

    /// <summary>
    /// Goes to the first of the month, adds one month and takes away one day, e.g. any date in
    /// April gives the 30th and February of a leap year gives the 29th.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime oDate = new DateTime(dateTime.Year, dateTime.Month, 1);
        return oDate.AddMonths(1).AddDays(-1);
    }


    /// <summary>
    /// Shows or hides the three pagers together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Changes page by rebinding the session dataset without re-running the procedure, and saves
    /// its column count. The centre and right pagers repeat these steps.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();

    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Int32.Parse(e.CommandArgument.ToString());
        ds = (DataSet)Session["dsReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// ControlId is a fixed identifier for this report. The title and the session selection string
    /// go into the query string of AddFavouriteReport.aspx, which a written script opens in a
    /// popup.
    /// </summary>
    protected void btnAddToFavt_Click(object sender, EventArgs e)
    {
        ControlId = "546.000";
        fvClause = (string)Session["fvClause"];

        string RptTitle;
        RptTitle = "Area Jumping Report For " + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;

        string Url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + RptTitle + "&selection=" + fvClause + "&ReportHead=&ID=";

        String strscript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + Url + "\";mywin.focus();</script>";
        Response.Write(strscript);
    }
}
