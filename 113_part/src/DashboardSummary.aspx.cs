/*
 * Builds a filter form for a monthly summary report, runs a stored procedure with the chosen
 * filters, shows the result as HTML and lets the user save it as an Excel file. Page_Load opens an
 * ODBC connection, reads a month setting and, on the first request only, fills the dropdowns from
 * lookup queries. If the query string carries DisplayRecent, it loads a saved parameter list and
 * calls btnGenerate_Click directly to replay that report. btnGenerate_Click builds an EXEC string
 * from the dropdowns, records it as a recent report unless it is replaying, fills a DataSet and
 * stores it in Session["ds"] for btnExportToExcel_Click. The selection-change handlers clear the
 * report and disable export, so the file can't be built from a stale DataSet.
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

public partial class DashboardSummary : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for the lookup queries, the recent-report lookup and the recent-report insert.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Helper used for error logging, for rendering the DataSet to an HTML string and for writing
    /// the Excel file.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Read from Session on every load and passed as the third procedure argument; it is null if
    /// the session holds no LoginId.
    /// </summary>
    private string strLoginId = "";
    /// <summary>
    /// Holds the procedure's argument list without the "EXEC SP_TSMProductivitySummary " prefix,
    /// which is the form stored as a recent report and later replayed.
    /// </summary>
    private string execStmt = "";
    private string execStmtCriteria = "";
    /// <summary>
    /// Non-empty only when a DisplayRecent replay found a saved row; that makes btnGenerate_Click
    /// run the saved arguments instead of the current selections.
    /// </summary>
    private string RecentReportParameter = "";
    private OdbcConnection con;
    private DataTable dtCr;
    private DataTable dtYear;
    private string query;
    private DataSet dsCriteria;
    private DataSet dsYear;
    private int FirstMonth;
    private int NextMonth;
    private string connection;
    protected void Page_Load(object sender, EventArgs e)
    {

        strLoginId = (string)Session["LoginId"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // A timeout of zero lets the open wait without a time limit.
            con.ConnectionTimeout = 0;
            con.Open();
            lblMessage.Text = "";

            OdbcCommand cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // ExecuteScalar returns null when no setting row exists, so ToString throws; a
            // non-numeric value makes Parse throw. Either way the catch logs it and the dropdowns
            // stay unfilled. A setting of "4" gives FirstMonth 4 and NextMonth 6.
            FirstMonth = Int32.Parse(cmd1.ExecuteScalar().ToString());
            NextMonth = FirstMonth + 2;

            // The lists are filled only on the first request; on postback their items and
            // selections come back from view state.
            if (!Page.IsPostBack)
            {
                ToDateFillMonth();
                // Month indexes are zero-based, so in March the index is 2, which selects "Mar".
                ddlMonth.SelectedIndex = (System.DateTime.Today.Month) - 1;
                query = "select distinct YEAR(voucherdate) as year from sales order by year";

                dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", query);
                dtYear = dsYear.Tables["Year"];
                ddlYear.DataSource = dtYear;
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                // If the sales table has no rows for the current year, this assignment throws and
                // the catch logs it, so the lists below are not filled.
                ddlYear.SelectedValue = System.DateTime.Today.Year.ToString();
                query = "";
                // The setting holds one brand id; the query below shows that brand under a fixed
                // combined label instead of its own BRAND text.
                string smirAffinity = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
                // Only brands with TSMRelevance '1' that have a row in the sequence table are
                // listed, ordered by SeqNo.
                query = "select distinct PItem.BRANDID, case when PItem.BRANDID ='" + smirAffinity + "' then 'SMIRNOFF FLAVOUR' else BRAND end as Brand,SeqNo from PItem,TsmSurveyBrandSequence where PItem.brandid = TsmSurveyBrandSequence.brandid and TSMRelevance = '1' order by SeqNo";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);

                dtCr = dsCriteria.Tables["ITEM"];

                // Each list overwrites this key, so after first load it holds the promotion table.
                Session["dtCra"] = dtCr;

                ddlBrand.DataSource = dtCr;
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "Brandid";
                ddlBrand.DataBind();

                query = "";
                // Lists the sizes of items whose ItemId is a TSM-relevant ITEMMASTER id.
                query = "select distinct itemsize,itemsizeId from pitem where ItemId in (select distinct ID from ITEMMASTER where TSMRelevance = '1') order by itemsize";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);

                dtCr = dsCriteria.Tables["ITEM"];

                Session["dtCra"] = dtCr;

                ddlItemSize.DataSource = dtCr;
                ddlItemSize.DataTextField = "itemsize";
                ddlItemSize.DataValueField = "itemsizeId";
                ddlItemSize.DataBind();


                OdbcCommand defaultsize = new OdbcCommand("select name from Settings where id = 'DefaultSize'", con);
                object qry = defaultsize.ExecuteScalar();
                // With no DefaultSize setting, the first size in alphabetical order is chosen.
                if (qry == null || qry is DBNull)
                {
                    ddlItemSize.SelectedIndex = 0;
                }
                else
                {
                    // A stored value that is not in the list makes this assignment throw into the
                    // catch below.
                    ddlItemSize.SelectedValue = Convert.ToString(qry);
                }




                query = "";
                // Replace removes every '0' character from the id, so "OT01" becomes "OT1"; that
                // stripped value is what the procedure receives.
                query = "SELECT Name,replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "OUTLETTYPE", query);

                dtCr = dsCriteria.Tables["OUTLETTYPE"];

                Session["dtCra"] = dtCr;

                ddlOutletType.DataSource = dtCr;
                ddlOutletType.DataTextField = "Name";
                ddlOutletType.DataValueField = "Id";
                ddlOutletType.DataBind();
                // The placeholder's text and value are the same, and btnGenerate_Click compares
                // the selected Text with it to send an empty argument.
                ddlOutletType.Items.Insert(0, "Select OutletType");
                ddlOutletType.SelectedValue = "Select OutletType";


                query = "";
                query = "SELECT Name, id FROM SUBGROUPMASTER WHERE GROUPID= 'CUSTOMERCLASS2'";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CUSTOMERCLASS2", query);

                dtCr = dsCriteria.Tables["CUSTOMERCLASS2"];

                Session["dtCra"] = dtCr;

                ddlCDOS.DataSource = dtCr;
                ddlCDOS.DataTextField = "Name";
                ddlCDOS.DataValueField = "Id";
                ddlCDOS.DataBind();
                ddlCDOS.Items.Insert(0, "Select CDOS");
                ddlCDOS.SelectedValue = "Select CDOS";

                // These items have no separate values, so the procedure receives the literal text
                // "ON" or "OFF".
                ddlOnOff.Items.Insert(0, "Select ON/OFF");
                ddlOnOff.Items.Insert(1, "ON");
                ddlOnOff.Items.Insert(2, "OFF");

                query ="";
                query = "select Name, Id from dbo.Promotion";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Promo", query);

                dtCr = dsCriteria.Tables["Promo"];

                Session["dtCra"] = dtCr;
                ddlPromotion.DataSource = dtCr;
                ddlPromotion.DataTextField = "Name";
                ddlPromotion.DataValueField = "Id";
                ddlPromotion.DataBind();
                ddlPromotion.Items.Insert(0, "Select Promotion");
                ddlPromotion.SelectedValue = "Select Promotion";

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Only the text after the last '_' is used as the record key, so "abc_12"
                    // looks up "12"; with no '_' the whole string is used.
                    OdbcDataReader rdr = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], (Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)));
                    // When several rows match, the last row's criteria and parameter are the ones
                    // kept.
                    while (rdr.Read())
                    {
                        lblMessage.Text = rdr["criteria"].ToString();
                        lblMessage.ForeColor = System.Drawing.Color.Green;
                        lblMessage.CssClass = "lblRecentCriteria";
                        RecentReportParameter = rdr["parameter"].ToString();
                    }
                    // Called while the connection is still open and with the default selections,
                    // so with a saved parameter the report renders without a button click.
                    btnGenerate_Click(sender, e);

                }
            }
        }
        catch (Exception ee)
        {
            exp.WriteToLog("DashboardSummary.aspx.cs :PageLoad ", ee.ToString());
        }
        finally
        {
            // Closing here leaves later event handlers in the same request with a closed
            // connection; DataAdapter.Fill opens and closes a closed connection by itself.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    #region FunctionsAndMethods
    /// <summary>
    /// Item i stands for month i + 1, which the load code and the date range in btnGenerate_Click
    /// rely on.
    /// </summary>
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
    #endregion
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
       int q = ddlMonth.SelectedIndex;
            int year;
            // A year that can't be parsed, such as from an empty list, falls back to the current
            // year.
            if (!Int32.TryParse(ddlYear.SelectedValue, out year))
            {
                year = System.DateTime.Today.Year;
            }
            // Covers exactly one calendar month: Feb 2024 gives a start of 01-Feb-2024, the next
            // month starts 01-Mar-2024, and one day less is 29-Feb-2024. The "MMM" names follow
            // the server's current culture.
            DateTime fromdate = new DateTime(year, q + 1, 1);
            string LFromDate = fromdate.ToString("dd-MMM-yyyy");
             DateTime nextMonthStart = fromdate.AddMonths(1);
            System.TimeSpan oneDay = new System.TimeSpan(24, 0, 0);
            DateTime ToDate = nextMonthStart.Subtract(oneDay);
            string LToDate = ToDate.ToString("dd-MMM-yyyy");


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
            string sql = "";
            string strCriteria = "";
            // Arguments are positional: from, to, login, brand, size, then outlet type, on/off,
            // CDOS, contract flag and promotion. The appends below must keep that order.
            sql = "EXEC SP_TSMProductivitySummary '" + LFromDate + "','" + LToDate + "','" + strLoginId + "','" + ddlBrand.SelectedValue.ToString() + "','" + ddlItemSize.SelectedValue.ToString() + "'";

            // A readable summary of the chosen filters, saved with the recent report and shown in
            // the message label when the report is replayed.
            strCriteria = strCriteria + "FROMDATE:" + LFromDate + ", TODATE:" + LToDate + ", BRAND:" + ddlBrand.SelectedItem.ToString() + ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString();
           
                if (ddlOutletType.SelectedItem.Text == "Select OutletType")
                {
                    sql = sql + ",''";
                }
                else
                {
                    sql = sql + ",'" + ddlOutletType.SelectedValue.ToString() + "'";
                    strCriteria = strCriteria + ", OUTLETTYPE:" + ddlOutletType.SelectedItem.ToString();
                }
                if (ddlOnOff.SelectedItem.Text == "Select ON/OFF")
                    sql = sql + ",''";
                else
                {
                    sql = sql + ",'" + ddlOnOff.SelectedItem.Text + "'";
                    strCriteria = strCriteria + ", ONOFF:" + ddlOnOff.SelectedItem.ToString();
                } 
                if (ddlCDOS.SelectedItem.Text == "Select CDOS")
                    sql = sql + ",''";
                else
                {
                    sql = sql + ",'" + ddlCDOS.SelectedValue.ToString() + "'";
                    strCriteria = strCriteria + ", CDOS:" + ddlCDOS.SelectedItem.ToString();
                }
                if (chkContract.Checked == true)
                {
                    sql = sql + ",1";
                    strCriteria = strCriteria + ", CONTRACTED";
                }
                else
                {
                    // The contract flag is always sent, as 1 or 0, unquoted.
                    sql = sql + ",0";
                }
                if (ddlPromotion.SelectedItem.Text == "Select Promotion")
                    sql = sql + ",''";
                else
                {
                    // The promotion id is appended without quotes, while the placeholder sends an
                    // empty quoted string.
                    sql = sql + "," + ddlPromotion.SelectedValue.ToString();
                    strCriteria = strCriteria + ", PROMOTION:" + ddlPromotion.SelectedItem.ToString();
                }

                OdbcDataAdapter da = new OdbcDataAdapter();
                // A replay ignores the current selections and does not record a new recent report.
                if (RecentReportParameter != "")
                {
                    da = new OdbcDataAdapter("EXEC SP_TSMProductivitySummary " + RecentReportParameter, con);
                }
                else
                {
                    lblMessage.Text = "";
                    // Removing the prefix lets the replay path put it back in front of the saved
                    // list.
                    execStmt = sql.Replace("EXEC SP_TSMProductivitySummary ", "");
                    execStmtCriteria = strCriteria;
                    Session["ProcedureName"] = "SP_TSMProductivitySummary";
                    string path = System.IO.Path.GetFileName(Request.Path);
                    string scrpt = "";
                    // Only OdbcException is caught, so a missing SubMenu session value makes this
                    // throw out of the handler.
                    scrpt = Session["SubMenu"].ToString();
                    //Insert Recent Reports table details
                    genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(path, 0), "0", Session["ProcedureName"] + "_" + scrpt, execStmt, execStmtCriteria, "");

                    da = new OdbcDataAdapter(sql, con);

                }
                
                
                // Zero lets the procedure run without a command time limit.
                da.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC TargetVsAchivementBrandwise";
                da.Fill(ds);
                // Kept for the export button, which re-renders this DataSet instead of querying
                // again.
                Session["ds"] = ds;
                // The empty arguments leave out the title lines for the on-page view.
                string strReport = exp.Export_DashBoardSummary((string)Session["CompName"], "", "", "", "", ds, true, true);
                
                lblReport.Text = strReport;
                // Export turns on only after a successful fill; the change handlers turn it off
                // again.
                btnExportToExcel.Enabled = true;
            }
            catch (OdbcException oExcep)
            {
                exp.WriteToLog("btnDisplay_Click()", oExcep.ToString());
            }
        
    }
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string sFileName = string.Empty;
        string strFilePath = string.Empty;
        string sFileExtn = string.Empty;
        Session["ErrorLocation"] = "Error in DashboardSummary.aspx.cs :Error in Exporting to Excel on btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click()";

        try
        {
            sFileExtn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name joins the user name, a fixed tag, a timestamp (hh is 12-hour) and the
            // lowercased extension from the session.
            sFileName = (string)Session["UserName"] + "_DashBoardSummary_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + sFileExtn;
            string sExportString = string.Empty;
            // The month list's values equal its texts, so the title reads like "Feb-2024". The
            // data is the last generated DataSet, not a new query.
            sExportString = exp.Export_DashBoardSummary((string)Session["CompName"], "RBM DashBoard Summary For " + ddlMonth.SelectedValue.ToString() +"-"+ ddlYear.SelectedValue.ToString(), "Brand : " + ddlBrand.SelectedItem.Text, "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling ExportToExcel_Click()";
            // Physical path of created Excel file
            strFilePath = Server.MapPath(sFileName);
            // Write into Excel file  
            exp.AddExcelObject(strFilePath, sExportString, sFileExtn);
            string strNewFilePath = "<script language=JavaScript>";
            strNewFilePath += "window.open('" + sFileName + "','RBM DashBoard Summary For','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');";
            strNewFilePath += "</script>";
            // The startup script runs after the postback and opens the written file in a new
            // browser window.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strNewFilePath);
            }
        }
        catch (OdbcException oExcep)
        {
            exp.WriteToLog("btnExportToExcel_Click()", oExcep.ToString());
        }
    }
    /// <summary>
    /// Changing the month, year or brand clears the shown report and blocks export until Generate
    /// is pressed again.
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
}
