/*
 * Builds a monthly TSM productivity summary from the SP_TSMProductivitySummaryDashBoard stored
 * procedure and can export it to Excel. On each request, Page_Load opens an ODBC connection and
 * reads the FIRSTMONTH setting. On first load it fills the month, year, brand, item size, outlet
 * type, CDOS, on/off and promotion lists, and adds a "Select ..." placeholder to most of them. If
 * a DisplayRecent id is given, it loads that saved report's parameter string and calls
 * btnGenerate_Click directly so the report is replayed. btnGenerate_Click turns the selections
 * into a positional EXEC string, saves a new run as a recent report, fills a DataSet, keeps it in
 * Session["ds"] and renders it. btnExportToExcel_Click writes that Session DataSet as an .xls
 * download, and changing month, year or brand clears the report and disables export.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public class TSMSummary : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Created fresh in every Page_Load and closed there in the finally block; btnGenerate_Click
    /// later uses it only through a data adapter.
    /// </summary>
    private OdbcConnection con;
    DataTable dtCr, dtYear;
    string query,strLoginId = "",execStmt="",execStmtCriteria="",RecentReportParameter="";
    DataSet dsCriteria, dsYear;
    int FirstMonth,NextMonth;
    DataTable DataGrid1;
    String connection,LFromDate,LToDate,CFromDate,CToDate;

    protected HtmlHead Head1;
    protected Label Label1;
    protected Label lblMessage;
    protected Label lblQuarter;
    protected DropDownList ddlMonth;
    protected DropDownList ddlYear;
    protected Label lblOutletType;
    protected DropDownList ddlOutletType;
    protected Label lblWOD;
    protected DropDownList ddlWOD;
    protected Label Label3;
    protected DropDownList ddlBrand;
    protected Label lblCDOS;
    protected DropDownList ddlCDOS;
    protected Label Label2;
    protected DropDownList ddlPromotion;
    protected Label lblItem;
    protected DropDownList ddlItemSize;
    protected Label lblOnOff;
    protected DropDownList ddlOnOff;
    protected Label lblContracted;
    protected CheckBox chkContract;
    protected Button btnGenerate;
    protected Button btnExportToExcel;
    protected Label lblReport;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {        
        try
        {
            strLoginId = (string)Session["LoginId"];            
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout=0;
            con.Open();

            OdbcCommand cmd3 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // ExecuteScalar returns the first column of the first row; for example, a setting of
            // "4" gives FirstMonth 4 and NextMonth 6.
            FirstMonth = int.Parse(cmd3.ExecuteScalar().ToString());
            NextMonth = FirstMonth + 2;
            if (!this.Page.IsPostBack)
            {
                ToDateFillMonth();
                // ToDateFillMonth adds Jan..Dec at indexes 0..11, so the current month number
                // minus one selects the current month.
                ddlMonth.SelectedIndex = DateTime.Today.Month - 1;
                query = "select distinct YEAR(voucherdate) as year from sales order by year";
                dsYear = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Year", query);
                dtYear = dsYear.Tables["Year"];
                ddlYear.DataSource = dtYear;
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                // The current year is chosen only if the sales data contains it; otherwise the
                // first listed year stays selected.
                if (ddlYear.Items.FindByValue(DateTime.Today.Year.ToString()) != null)
                    ddlYear.SelectedValue = DateTime.Today.Year.ToString();

                query = "";
                string SMIRNOFFFLAVOURID = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");

                // Only brands flagged TSMRelevance '1' are listed, in SeqNo order, and the brand
                // whose id equals the SMIRNOFF_FLAVOUR_ID setting is shown with a fixed label.
                // QuoteLiteral turns a missing setting into an empty literal.
                query = "select distinct PItem.BRANDID, case when PItem.BRANDID ='" + QuoteLiteral(SMIRNOFFFLAVOURID) + "' then 'SMIRNOFF FLAVOUR' else BRAND end as Brand,SeqNo from PItem,TsmSurveyBrandSequence where PItem.brandid = TsmSurveyBrandSequence.brandid and TSMRelevance = '1' order by SeqNo";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
                dtCr = dsCriteria.Tables["ITEM"];
                // Session["dtCra"] is overwritten by each list below, so after first load it holds
                // the promotion table.
                Session["dtCra"] = dtCr;
                ddlBrand.DataSource = dtCr;
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "Brandid";
                ddlBrand.DataBind();
                query = "";
                query = "select distinct itemsize,itemsizeId from pitem where ItemId in (select distinct ID from ITEMMASTER where TSMRelevance = '1') order by itemsize";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
                dtCr = dsCriteria.Tables["ITEM"];
                Session["dtCra"] = dtCr;
                ddlItemSize.DataSource = dtCr;
                ddlItemSize.DataTextField = "itemsize";
                ddlItemSize.DataValueField = "itemsizeId";
                ddlItemSize.DataBind();
                OdbcCommand cmd4 = new OdbcCommand("select name from Settings where id = 'DefaultSize'", con);
                object r = cmd4.ExecuteScalar();
                // With no DefaultSize setting, the first size is selected.
                if (r == null || r is DBNull)
                {
                    ddlItemSize.SelectedIndex = 0;
                }
                else
                {
                    ddlItemSize.SelectedValue = Convert.ToString(r);
                }

                query = "";
                // replace removes every '0' character from the id, for example "10" becomes "1",
                // and that trimmed value is what the stored procedure receives.
                query = "SELECT Name,replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "OUTLETTYPE", query);
                dtCr = dsCriteria.Tables["OUTLETTYPE"];
                Session["dtCra"] = dtCr;
                ddlOutletType.DataSource = dtCr;
                ddlOutletType.DataTextField = "Name";
                ddlOutletType.DataValueField = "Id";
                ddlOutletType.DataBind();
                // The placeholder is inserted with value equal to its text; btnGenerate_Click
                // detects it by comparing the selected text.
                ddlOutletType.Items.Insert(0, "Select OutletType");
                ddlOutletType.SelectedValue = "Select OutletType";

                query = "";
                query = "SELECT Name, id FROM SUBGROUPMASTER WHERE GROUPID= 'CUSTOMERCLASS2'";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "CUSTOMERCLASS2", query);
                dtCr = dsCriteria.Tables["CUSTOMERCLASS2"];
                Session["dtCra"] = dtCr;
                ddlCDOS.DataSource = dtCr;
                ddlCDOS.DataTextField = "Name";
                ddlCDOS.DataValueField = "Id";
                ddlCDOS.DataBind();
                ddlCDOS.Items.Insert(0, "Select CDOS");
                ddlCDOS.SelectedValue = "Select CDOS";

                // These items have no separate values, so btnGenerate_Click passes the selected
                // text "ON" or "OFF" itself.
                ddlOnOff.Items.Insert(0, "Select ON/OFF");
                ddlOnOff.Items.Insert(1, "ON");
                ddlOnOff.Items.Insert(2, "OFF");

                query = "";
                query = "select Name, Id from dbo.Promotion";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Promo", query);
                dtCr = dsCriteria.Tables["Promo"];
                Session["dtCra"] = dtCr;
                ddlPromotion.DataSource = dtCr;
                ddlPromotion.DataTextField = "Name";
                ddlPromotion.DataValueField = "Id";
                ddlPromotion.DataBind();
                ddlPromotion.Items.Insert(0, "Select Promotion");
                ddlPromotion.SelectedValue = "Select Promotion";

                OdbcDataReader dr;

                #region Recent Report
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Uses the text after the last '_' as the recent-report id; for example "x_42"
                    // gives "42", and a value with no '_' is used whole because LastIndexOf
                    // returns -1.
                    dr = genObj.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter win.
                    while (dr.Read())
                    {
                        lblMessage.Text = dr["criteria"].ToString();
                        lblMessage.ForeColor = System.Drawing.Color.Green;
                        lblMessage.CssClass = "lblRecentCriteria";
                        RecentReportParameter = dr["parameter"].ToString();
                    }
                    dr.Close();

                    // A non-empty RecentReportParameter makes btnGenerate_Click replay the saved
                    // arguments instead of recording a new recent report. con is still open here
                    // because the finally block has not yet run.
                    btnGenerate_Click(sender, e);

                }
                #endregion
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TSMDashboardSummary.aspx.cs :Page_Load()",ex.ToString());
        }
        finally
        {
            // Closes the connection after first-load filling or a replayed generation; later event
            // handlers get a closed connection.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }



    private static string QuoteLiteral(string value)
    {
        // Doubles single quotes so the value can sit inside a SQL string literal; null becomes an
        // empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    private void ToDateFillMonth()
    {
        ddlMonth.Items.Clear();
        ddlMonth.Items.Add("Jan");
        ddlMonth.Items.Add("Feb");
        ddlMonth.Items.Add("Mar");
        ddlMonth.Items.Add("Apr");
        ddlMonth.Items.Add("May");
        ddlMonth.Items.Add("Jun");
        ddlMonth.Items.Add("Jul");
        ddlMonth.Items.Add("Aug");
        ddlMonth.Items.Add("Sep");
        ddlMonth.Items.Add("Oct");
        ddlMonth.Items.Add("Nov");
        ddlMonth.Items.Add("Dec");
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        int ab = ddlMonth.SelectedIndex;

        String xHead = "";

        int year;
        if (!int.TryParse(ddlYear.SelectedValue, out year))
        {
            year = System.DateTime.Today.Year;
        }
        // Builds the first and last day of the chosen month. Example for March: TODate is 01-Mar,
        // one month later is 01-Apr, and 24 hours earlier is 31-Mar. The text uses the current
        // culture's month abbreviation.
        DateTime TODate = new DateTime(year, ab + 1, 1);

        string date = TODate.ToString("dd-MMM-yyyy");

        DateTime Modified = TODate.AddMonths(1);
        TimeSpan minus = new TimeSpan(24, 0, 0);
        DateTime add = Modified.Subtract(minus);
        string date1 = add.ToString("dd-MMM-yyyy");

        // This check runs only after the dates are built, and ddlMonth always holds month names.
        if (ddlMonth.SelectedItem.ToString() == "")
        {
            lblMessage.Text = "Select Quarter First";
            return;
        }

        Session["ErrorLocation"] = "Error in MonthlyDataSample.aspx.cs :btnDisplay_Click";
        Session["ErrorPosition"] = "Before calling stored proceedure";

        try
        {
            DataSet ds = new DataSet();
            string strQuery = "";
            #region SP Parameter String
            // The arguments are positional in the string, so the order must stay: from date, to
            // date, login, brand, item size, outlet type, on/off, CDOS, contracted flag,
            // promotion. xHead collects a readable version of the same criteria for the
            // recent-report list.
            strQuery = "EXEC SP_TSMProductivitySummaryDashBoard '" + date + "','" + date1 + "','" + QuoteLiteral(strLoginId) + "','" + QuoteLiteral(ddlBrand.SelectedValue.ToString()) + "','" + QuoteLiteral(ddlItemSize.SelectedValue.ToString()) + "'";
            xHead = xHead + "FROMDATE:" + date + ", TODATE:" + date1 + ", BRAND:" + ddlBrand.SelectedItem.ToString() + ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString();


            if (ddlOutletType.SelectedItem.Text == "Select OutletType")
            {
                // A placeholder selection passes an empty string in this argument's position, so
                // later arguments keep their places.
                strQuery = strQuery + ",''";
            }
            else
            {
                strQuery = strQuery + ",'" + QuoteLiteral(ddlOutletType.SelectedValue.ToString()) + "'";
                xHead = xHead + ", OUTLETTYPE:" + ddlOutletType.SelectedItem.ToString();
            }

            if (ddlOnOff.SelectedItem.Text == "Select ON/OFF")
            {
                strQuery = strQuery + ",''";
            }
            else
            {
                strQuery = strQuery + ",'" + QuoteLiteral(ddlOnOff.SelectedItem.Text) + "'";
                xHead = xHead + ", ONOFF:" + ddlOnOff.SelectedItem.ToString();
            }

            if (ddlCDOS.SelectedItem.Text == "Select CDOS")
            {
                strQuery = strQuery + ",''";
            }
            else
            {
                strQuery = strQuery + ",'" + QuoteLiteral(ddlCDOS.SelectedValue.ToString()) + "'";
                xHead = xHead + ", CDOS:" + ddlCDOS.SelectedItem.ToString();
            }

            if (chkContract.Checked)
            {
                // The contracted flag is passed unquoted as 1 or 0.
                strQuery = strQuery + ",1";
                xHead = xHead + ", CONTRACTED";
            }
            else
            {
                strQuery = strQuery + ",0";
            }

            if (ddlPromotion.SelectedItem.Text == "Select Promotion")
            {
                strQuery = strQuery + ",''";
            }
            else
            {
                strQuery = strQuery + ",'" + QuoteLiteral(ddlPromotion.SelectedValue.ToString()) + "'";
                xHead = xHead + ", PROMOTION:" + ddlPromotion.SelectedItem.ToString();
            }
            #endregion
            #region Recently Generated Reports & Getting Data
            OdbcDataAdapter da = new OdbcDataAdapter();
            // RecentReportParameter is set only by the DisplayRecent path in Page_Load; on a
            // normal button postback it is empty, and the freshly built query is used.
            if (RecentReportParameter != "")
            {
                da = new OdbcDataAdapter("EXEC SP_TSMProductivitySummaryDashBoard " + RecentReportParameter, con);
            }
            else
            {
                lblMessage.Text = "";
                // Stores only the argument list, without the EXEC prefix, so a replay can add the
                // prefix back at the line above.
                execStmt = strQuery.Replace("EXEC SP_TSMProductivitySummaryDashBoard ", "");
                execStmtCriteria = xHead;
                Session["ProcedureName"] = "SP_TSMProductivitySummary";
                string RepName=Session["SubMenu"].ToString();
                #region Insert Recent Report
                // Records this run under the procedure name joined by '_' to the current submenu
                // name, with the argument list and readable criteria for later replay.
                genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path),0), "0", Session["ProcedureName"] + "_" + RepName, execStmt, execStmtCriteria, "");
                #endregion
                da = new OdbcDataAdapter(strQuery, con);
            }
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC TargetVsAchivementBrandwise";
            // Fill opens the connection itself when it is closed and closes it again, which is why
            // the closed con from Page_Load still works here.
            da.Fill(ds);
            // Kept in Session so the export handler can write the same data without calling the
            // procedure again.
            Session["ds"] = ds;
            #endregion
            // The export helper returns markup, which is placed straight into the label to show
            // the report on the page.
            string sExport = exp.Export_DashBoardSummary((string)Session["CompName"], "", "", "", "", ds, true, true);
            lblReport.Text = sExport;
            btnExportToExcel.Enabled = true;

        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged; other exceptions propagate from the handler.
            exp.WriteToLog("btnDisplay_Click()",ex.ToString());
        }
    }
    #region ExportToExcel
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        // Produces a name such as user_TSMDashBoardSummary_timestamp.xls; the format's "hh" is the
        // 12-hour clock.
        string attachment = (string)Session["UserName"] + "_" + "TSMDashBoardSummary" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        // The content-disposition header makes the browser save the returned markup as an .xls
        // attachment, not show it.
        Response.ContentType = "application/ms-excel";

        // Exports the DataSet from the last Generate; the title uses the month abbreviation and
        // year currently selected.
        string sExport = exp.Export_DashBoardSummary((string)Session["CompName"], "TSM DashBoard Summary For " + ddlMonth.SelectedValue.ToString() + "-" + ddlYear.SelectedValue.ToString(), "Brand : " + ddlBrand.SelectedItem.Text, "", "", (DataSet)Session["ds"], true, true);
        Response.Write(sExport);

        // Ends the response so that no page markup follows the exported content.
        Response.End();
    }
    #endregion

    #region *******Hide Report If Any Criteria Changed*******
    /// <summary>
    /// Each criteria handler clears the shown report and disables export, so Session["ds"] cannot
    /// be exported under criteria that no longer match it.
    /// </summary>
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        btnExportToExcel.Enabled = false;
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        btnExportToExcel.Enabled = false;
    }


    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        btnExportToExcel.Enabled = false;
    }

    #endregion   *******Hide Report If Any Criteria Changed*******
}
