/*
 * Builds the packwise availability report for a chosen executive over a date range, optionally
 * filtered by brand and customer class, by running SP_PackwiseAvailability over ODBC. On first
 * load, Page_Load fills defaults and the executive list, and it can replay a saved run given a
 * DisplayRecent key. btnGenerate_Click runs the procedure, records the run as a recent report,
 * turns the result into HTML through Export and keeps the DataSet in the session.
 * btnExportToExcel_Click later writes that DataSet to a file on the server.
 * ddlUser_SelectedIndexChanged refills the brand and customer class lists for the chosen
 * executive.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class PackwiseAvailabilityReport : System.Web.UI.Page
{
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {

            // Each button disables itself on click and then posts back through the generated
            // postback call, because a disabled button would not submit the form on its own.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportToExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportToExcel, "").ToString());
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());
            strLoginId = (string)Session["LoginId"];
            // AreaId and the FIRSTMONTH setting are read on every request over the shared
            // connection, which is closed again before the first-load work.
            con.Open();

            System.Data.Odbc.OdbcCommand cm = new System.Data.Odbc.OdbcCommand("select AreaId from UserMaster where id='" + SqlQuote(strLoginId) + "'", con);
            strAreaId = (string)cm.ExecuteScalar();

            cm = new System.Data.Odbc.OdbcCommand("select Name from Settings where id='FIRSTMONTH'", con);
            strFirstMonth = (string)cm.ExecuteScalar();
            con.Close();
            if (!Page.IsPostBack)
            {
                lblBrand.Text = dmGen.getLabelName("BRAND");
                lblExecutive.Text = dmGen.getLabelName("SALESMAN");
                lblCustClass.Text = dmGen.getLabelName("CUSTOMERCLASS");
                    int iYear;
                    iYear = DateTime.Now.Year - 1;
                    // The From date starts on day 1 of the configured first month of last year;
                    // FIRSTMONTH "4" gives 01-04-<last year>.
                    txtFromDt.Text = "01-" + strFirstMonth.PadLeft(2, '0') + "-" + iYear.ToString();
                // The first of this month minus one day is the last day of the previous month, so
                // in March the To date is the end of February.
                DateTime dtTo = new DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1).AddDays(-1);
                txtToDt.Text = dtTo.ToString("dd-MMM-yyyy");

                // The connection is closed here; Fill opens it for the query and closes it again.
                OdbcDataAdapter cmd_Item = new OdbcDataAdapter("select upper(NAME) as Name,Id  from UserMaster where id in(select usercode from fngetuserchildren('" + SqlQuote(strLoginId) + "')) and type in(1,2) order by Name", con);
                cmd_Item.SelectCommand.CommandTimeout = 0;
                cmd_Item.Fill(ds);
                ddlUser.DataSource = ds;
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "Id";
                ddlUser.DataBind();
                // Substring drops the label's last two characters, so the label must be at least
                // two long. btnGenerate_Click rebuilds the same text to detect that nobody was
                // chosen.
                ddlUser.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2));

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader rdr;
                    // The key after the last underscore identifies the saved run; if several rows
                    // come back, the last row's criteria and parameter win.
                    rdr = dmGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (rdr.Read())
                    {
                        lblRecentCriteria.Text = rdr["criteria"].ToString();
                        RecentReportParameter = rdr["parameter"].ToString();
                    }
                    rdr.Close();
                    // Calling the handler directly replays the run, since RecentReportParameter is
                    // now non-empty.
                    btnGenerate_Click(sender, e);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Runs on every path, so an exception after Open still leaves the connection closed.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMessage.Text = "";
            OdbcDataAdapter cmd_Item = new OdbcDataAdapter();
            con.Open();
            String strQuery = "";
            // RecentReportParameter is set only by the DisplayRecent path in Page_Load; on
            // ordinary postbacks it is back to its empty default, so the dropdowns decide.
            if (RecentReportParameter != "")
            {
                strQuery = "exec SP_PackwiseAvailability " + RecentReportParameter;
                cmd_Item = new OdbcDataAdapter(strQuery, con);
            }
            else if (ddlUser.SelectedItem.ToString() != "Select " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2))
            {
                execStmtCriteria = "EXECUTIVE:" + ddlUser.SelectedItem.ToString();
                String strBrandId = "";
                String strCustClassId = "";
                // Index 0 is the "All" item, which leaves the id empty and applies no filter.
                if(ddlBrand.SelectedIndex != 0)
                {
                    strBrandId = ddlBrand.SelectedValue.ToString();
                    execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
                }

                if(ddlCustClass.SelectedIndex != 0)
                {
                    strCustClassId = ddlCustClass.SelectedValue.ToString();
                    execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustClass.SelectedItem.ToString();
                }

                lblRecentCriteria.Text = "";

                // execStmt is the same argument list used in strQuery and is handed to
                // InsertRecentReport for the recent-report record; the fourth argument is always
                // empty.
                execStmt = "'" + SqlQuote(ddlUser.SelectedValue.ToString()) + "','" + SqlQuote(txtFromDt.Text) + "','" + SqlQuote(txtToDt.Text) + "','','" + SqlQuote(strBrandId) + "','" + SqlQuote(strCustClassId) + "'";
                execStmtCriteria = execStmtCriteria + ", FROMDATE:" + txtFromDt.Text +  ", TODATE" + txtToDt.Text;

                Session["ProcedureName"] = "SP_PackwiseAvailability"; 
                // A missing SubMenu throws here, and the catch below logs it, so no report is
                // produced.
                string SubMenu = Session["SubMenu"].ToString();
                dmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria, "");

                strQuery = "EXEC SP_PackwiseAvailability '" + SqlQuote(ddlUser.SelectedValue.ToString()) + "','" + SqlQuote(txtFromDt.Text) + "','" + SqlQuote(txtToDt.Text) + "','','" + SqlQuote(strBrandId) + "','" + SqlQuote(strCustClassId) + "'";

                cmd_Item = new OdbcDataAdapter(strQuery, con);
            }
            else
            {
                lblErrorMessage.Text = "Please select valid " + lblExecutive.Text.Substring(0, lblExecutive.Text.Length - 2) + ".";
            }

            // An empty query means the error branch ran, so nothing is filled and the previous
            // grid stays.
            if (strQuery != "")
            {
                ds = new DataSet();
                cmd_Item.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC SP_PackwiseAvailability ";
                cmd_Item.Fill(ds);
                // Kept in the session because btnExportToExcel_Click runs on a later request and
                // rebuilds its file from this DataSet.
                Session["ds"] = ds;
                int ifb = ds.Tables[0].Columns.Count;
                // Convert.ToDateTime uses the server culture; text it cannot parse throws into the
                // catch after the DataSet has already been stored.
                DateTime dtFromDate = System.Convert.ToDateTime(txtFromDt.Text);
                DateTime dtToDate = System.Convert.ToDateTime(txtToDt.Text);

                // The HTML returned by Export is shown as-is in the grid label.
                abc = exp.Export_Master_ExcelPackwiseAvailability((string)Session["CompName"],"", "","", "", ds, true, true);

                lblDataGrid.Text = abc;
                btnExportToExcel.Visible = true;
                btnAddFavourite.Enabled = true;
                btnExportToExcel.Enabled = true;
            }
            con.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseAvailabilityReport.aspx.cs :btnGenerate() ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #region "class level declaration"
    GenClass dmGen = new GenClass();
    /// <summary>
    /// One connection is shared by Page_Load and btnGenerate_Click; each opens it and closes it in
    /// its finally block.
    /// </summary>
    System.Data.Odbc.OdbcConnection con = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    System.Data.Odbc.OdbcCommand cm;
    string strLoginId;
    string strAreaId;
    string strFirstMonth;
    String strSelDivision = "";
    String strQuery = "";
    DataSet ds = new DataSet();
    string abc = "";
    Export exp = new Export();
    string ControlId = "";
    string fvClause = "";
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Holds the stored procedure arguments of a replayed run; it is empty unless Page_Load found a
    /// DisplayRecent record.
    /// </summary>
    string RecentReportParameter = "";
    #endregion

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes O''Neil; null
    /// is returned unchanged.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void btnExportToExcel_Click(object sender, System.EventArgs e)
    {
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string strExt = string.Empty;

        //******************* For exception handling *******************
        Session["ErrorLocation"] = "Error in PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()";
        Session["ErrorPosition"] = "Before btnExportToExcel_Click()";

        try
        {
            strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name is the user id, the report name and a timestamp; "hh" is a 12-hour clock,
            // so two exports in the same second give the same name.
            strFileName = (string)Session["UserId"] + "_PackwiseAvailability_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))
                                          + "." + strExt;
            string FinalOutput = string.Empty;

            // The file comes from the last generated DataSet in the session, not from the current
            // dropdown values.
            FinalOutput = exp.Export_Master_ExcelPackwiseAvailability((string)Session["CompName"], "Packwise Availability Report", "", "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the bare file name against the current page's folder, and the
            // browser later opens it by the same relative name.
            strFilePath = Server.MapPath(strFileName);
            exp.AddExcelObject(strFilePath, FinalOutput, strExt);

            string CloseWindow = "<script language=JavaScript>window.open('" + strFileName + "', 'Packwise Availability Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script opens the file in a new window and is registered at most once per request
            // under this key.
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", CloseWindow);
            }
        }
        catch (OdbcException er)
        {
            // Only ODBC errors are caught; any other exception leaves this handler.
            exp.WriteToLog("PackwiaseavailabilityReport.aspx.cs :btnExportToExcel_Click()", er.ToString());
        }
    }

    protected void btnAddFavourite_Click(object sender, System.EventArgs e)
    {
        ControlId = "520";
        string url, pop;
        // The favourite URL carries the fixed ControlId 520 and the fvClause field, with empty
        // RptTitle, ReportHead and ID.
        url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + "&selection=" + fvClause + "&ReportHead=" + "&ID=";
        pop = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        Response.Write(pop);
    }

    protected void ddlUser_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string str = "";
        string strUserCode = "";
        // Index 0 is the placeholder, so the logged-in user's id is used instead.
        if (ddlUser.SelectedIndex > 0)
        {
            strUserCode = ddlUser.SelectedValue.ToString();
        }
        else
        {
            strUserCode = ((string)Session["UserId"]);
        }
        //******* To fill Customer class*********
        str = "select distinct customerclassid, customerclass from pcustomer ," +
            "(select distinct customerid as CustId from fnGetCustomersOnly('" + SqlQuote(strUserCode) + "')) as Customers " +
            "where PCustomer.CustomerId = Customers.CustId order by customerclass";
        ddlCustClass.DataSource = dmGen.SearchRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str);
        ddlCustClass.DataTextField = "customerclass";
        ddlCustClass.DataValueField = "customerclassid";
        ddlCustClass.DataBind();
        // The "All" item at index 0 is what btnGenerate_Click treats as no customer class filter.
        ddlCustClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));

        //******* To fill Brand*********
        str = "select distinct brandid, brand from pitem," +
            "(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlQuote(strUserCode) + "')) as Divisions " +
            "where pitem.DIVISIONID = Divisions.DivId order by brand";

        ddlBrand.DataSource = dmGen.SearchRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
    }
}
