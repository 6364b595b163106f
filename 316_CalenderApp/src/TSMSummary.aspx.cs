/*
 * Builds a monthly TSM summary report and an Excel copy of it. Each request opens the ODBC
 * connection, reads the FIRSTMONTH setting and closes it again in Page_Load's finally. On first
 * load, Page_Load fills the month, year, TSM, item size, brand, outlet type, CDOS, on/off and
 * promotion lists. btnGenerate_Click turns the chosen month and filters into one EXEC
 * SP_TSMSummary statement, records it as a recent report, runs it and keeps the result in
 * Session["ds"], which btnExportToExcel_Click writes to a file and opens. A DisplayRecent query
 * string makes the first load replay a saved argument list through the same handler.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using SolsaVan;
using PasswordPolicyCL; 

public partial class TSMSummary : System.Web.UI.Page
{
    private OdbcConnection con;
    GenClass genObj = new GenClass();
    
    /// <summary>
    /// Working tables and sets reused for every list fill in Page_Load.
    /// </summary>
    private DataTable dtCr,dtYear;
    private string query;
    private DataSet dsCriteria,dsYear;
    /// <summary>
    /// FirstMonth is read from settings on every request; NextMonth is two months after it, so the
    /// two span three months.
    /// </summary>
    private int FirstMonth;
    private int NextMonth;
    private DataTable DataGrid1;
    private string connection;
    Export exp = new Export();
    /// <summary>
    /// Hold the argument list and criteria text that are saved as a recent report;
    /// btnGenerate_Click declares locals with the same names, so it reaches these through this.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    string LFromDate, LToDate, CFromDate, CToDate, strLoginId;
    /// <summary>
    /// Set only while replaying a recent report; a non-empty value makes btnGenerate_Click run the
    /// saved arguments instead of the current selections.
    /// </summary>
    string RecentReportParameter = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            //***Session variables***
            strLoginId = (string)Session["LoginId"];
            //Open database connection
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            // A new connection for each request, closed by the finally at the end of Page_Load.
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // A timeout of 0 lets the open wait without limit.
            con.ConnectionTimeout = 0;
            con.Open();
            
            OdbcCommand objFM = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // Read on every request, postbacks included; the stored text has to parse as an
            // integer.
            FirstMonth = int.Parse(objFM.ExecuteScalar().ToString());
            NextMonth = FirstMonth + 2;  //Since Range is of 3 Months, Next Two months needed

            if (!Page.IsPostBack)
            {
                ToDateFillMonth();
                // The month list runs Jan to Dec in order, so the index is the month number minus
                // one: in March, index 2 selects Mar.
                ddlMonth.SelectedIndex = DateTime.Today.Month - 1;

                query = "select distinct YEAR(voucherdate) as year from sales order by year";
                // Lists only the years that have sales rows, in ascending order.
                dsYear = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Year", query);
                dtYear = dsYear.Tables["Year"];

                ddlYear.DataSource = dtYear;
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                
                // The current year is chosen only when it has sales, and so is in the list.
                if (ddlYear.Items.FindByValue(DateTime.Today.Year.ToString()) != null)
                    ddlYear.SelectedValue = DateTime.Today.Year.ToString();

                query = "";
                // The TSMs shown are type '2' users that appear in TSMHIERARCHY and among the user
                // codes fnGetUserChildren returns for the login id, which is quoted with its
                // single quotes doubled.
                query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select TSMId from TSMHIERARCHY) and usermaster.id in (select usercode from fnGetUserChildren('" + EscapeSqlLiteral(strLoginId) + "'))  order by Name";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];

                // Each later list fill overwrites this session entry, so after the first load it
                // holds the promotion table.
                Session["dtCra"] = dtCr;
                ddlTSM.DataSource = dtCr;
                ddlTSM.DataTextField = "Name";
                ddlTSM.DataValueField = "Id";
                ddlTSM.DataBind();
                // The prompt is inserted after binding so it sits first; an item added from a
                // string has a value equal to its text, and btnGenerate_Click tests for it by that
                // text.
                ddlTSM.Items.Insert(0, "Select TSM");
                ddlTSM.SelectedValue = "Select TSM";

                //Fills the itemsize dropdown list
                query = "";
                // Only sizes of items whose ItemId is an ITEMMASTER ID with TSMRelevance 1 are
                // listed.
                query = "select distinct itemsize,itemsizeId from pitem where ItemId in (select distinct ID from ITEMMASTER where TSMRelevance = '1') " +
                    "order by itemsize";

                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
                dtCr = dsCriteria.Tables["ITEM"];

                Session["dtCra"] = dtCr;
                ddlItemSize.DataSource = dtCr;
                ddlItemSize.DataTextField = "itemsize";
                ddlItemSize.DataValueField = "itemsizeId";
                ddlItemSize.DataBind();

                OdbcCommand objSmirnoff = new System.Data.Odbc.OdbcCommand("select name from Settings where id = 'DefaultSize'", con);
                object size = objSmirnoff.ExecuteScalar();
                // A missing or NULL DefaultSize setting leaves the first size selected; otherwise
                // the stored text is used as the itemsizeId to select.
                if (size == null || size is System.DBNull)
                {
                    ddlItemSize.SelectedIndex = 0;
                }
                else
                {
                    ddlItemSize.SelectedValue = Convert.ToString(size);
                }

                query = "";
                string sSmirnoff = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");

                // Lists only brands that have a TsmSurveyBrandSequence row and TSMRelevance 1,
                // ordered by SeqNo; the brand whose id equals the SMIRNOFF_FLAVOUR_ID setting is
                // labelled SMIRNOFF FLAVOUR instead of its BRAND.
                query = "select distinct PItem.BRANDID, " +
                    "case when PItem.BRANDID ='" + EscapeSqlLiteral(sSmirnoff) + "' then 'SMIRNOFF FLAVOUR' " +
                    "else BRAND " +
                    "end as Brand,SeqNo from PItem,TsmSurveyBrandSequence where PItem.brandid = TsmSurveyBrandSequence.brandid and TSMRelevance = '1' " +
                    "order by SeqNo";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ITEM", query);
                dtCr = dsCriteria.Tables["ITEM"];
                Session["dtCra"] = dtCr;
                ddlBrand.DataSource = dtCr;
                ddlBrand.DataTextField = "Brand";
                ddlBrand.DataValueField = "Brandid";
                ddlBrand.DataBind();
                ddlBrand.Items.Insert(0, "Select Brand");
                ddlBrand.SelectedValue = "Select Brand";

                query = "";
                // replace drops every zero from the id, so a stored 010 becomes 1, and that form
                // is what the procedure later receives.
                query = "SELECT Name,replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "OUTLETTYPE", query);
                dtCr = dsCriteria.Tables["OUTLETTYPE"];

                Session["dtCra"] = dtCr;
                ddlOutletType.DataSource = dtCr;
                ddlOutletType.DataTextField = "Name";
                ddlOutletType.DataValueField = "Id";
                ddlOutletType.DataBind();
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

                // Fixed entries added as text, so each value equals its text.
                ddlOnOff.Items.Insert(0, "Select ON/OFF");
                ddlOnOff.Items.Insert(1, "ON");
                ddlOnOff.Items.Insert(2, "OFF");

                query = "";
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
                lblMessage.Text = "";

                //Recent Report Starts
                OdbcDataReader objODBCDataReader;
                // Only the part after the last underscore of DisplayRecent goes to
                // SearchRecentRecord: R_12 gives 12, and a value with no underscore is passed
                // whole because LastIndexOf returns -1.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    objODBCDataReader = genObj.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameter are the
                    // ones kept.
                    while (objODBCDataReader.Read())
                    {
                        lblMessage.Text = objODBCDataReader["criteria"].ToString();
                        lblMessage.ForeColor = System.Drawing.Color.Green;
                        RecentReportParameter = objODBCDataReader["parameter"].ToString();
                    }
                    objODBCDataReader.Close();
                    // Runs the report during the first load with RecentReportParameter set, while
                    // the connection is still open.
                    btnGenerate_Click(sender, e);
                }
                //Recent Report Ends
            }
        }
        catch (OdbcException oe)
        {
            // Only ODBC errors are caught here; other exceptions leave the handler after the
            // finally has closed the connection.
            exp.WriteToLog("TSMSummary.aspx.cs :Page_Load()", oe.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example ab'c
    /// becomes ab''c; null passes through unchanged.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #region Fill Month DropDownList
    private void ToDateFillMonth()
    {
        // Cleared first so the twelve entries are not added twice; index 0 is Jan, which Page_Load
        // and btnGenerate_Click rely on when mapping an index to a month number.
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
        DateTime dt = DateTime.Today;
        // The year comes from ddlYear. For example, index 1 gives the first of February of the
        // chosen year.
        DateTime FirstDayofMonth = new DateTime(int.Parse(ddlYear.SelectedValue), (q + 1), 1);
        // Formatted as dd-MMM-yyyy using the current culture's month abbreviation, for example
        // 01-Feb- followed by the year.
        string FDOM = FirstDayofMonth.ToString("dd-MMM-yyyy");
        DateTime NextMonth = FirstDayofMonth.AddMonths(1);
        TimeSpan Next = new TimeSpan(24, 00, 00);
        // The last day is the first of the next month less 24 hours: for February of a leap year,
        // 1 March less a day gives 29 February, and AddMonths rolls December over into January of
        // the next year.
        DateTime LastDayofMonth = NextMonth.Subtract(Next);
        string LDOM = LastDayofMonth.ToString("dd-MMM-yyyy");
        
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
            string execStmt;
            string execStmtCriteria;
            OdbcDataAdapter Adap1;

            execStmt = "";
            execStmtCriteria = "";
            // The fourth argument is the chosen TSM id, or the login id when no TSM is chosen; the
            // fifth is the brand id, or empty when no brand is chosen; in the cases without a TSM,
            // the criteria text shows USER with the login name.
            if (ddlBrand.SelectedItem.Text == "Select Brand" && ddlTSM.SelectedItem.Text == "Select TSM")
            {
                execStmt = "EXEC SP_TSMSummary '" + FDOM + "','" + LDOM + "','" + EscapeSqlLiteral(ddlItemSize.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(strLoginId) + "'," + "''";
                execStmtCriteria = "FROMDATE:" + FDOM + ", TODATE:" + LDOM +  ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString() + ", USER:" + (string)Session["LoginName"];
            }
            else if (ddlBrand.SelectedItem.Text == "Select Brand")
            {   
                execStmt = "EXEC SP_TSMSummary '" + FDOM + "','" + LDOM + "','" + EscapeSqlLiteral(ddlItemSize.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(ddlTSM.SelectedValue.ToString()) + "'," + "''";
                execStmtCriteria = "FROMDATE:" + FDOM + ", TODATE:" + LDOM +  ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString() + ", TSM:" + ddlTSM.SelectedItem.ToString();
            }
            else if (ddlTSM.SelectedItem.Text == "Select TSM")
            {
                execStmt = "EXEC SP_TSMSummary '" + FDOM + "','" + LDOM + "','" + EscapeSqlLiteral(ddlItemSize.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(strLoginId) + "','" + EscapeSqlLiteral(ddlBrand.SelectedValue.ToString()) + "'";
                execStmtCriteria = "FROMDATE:" + FDOM + ", TODATE:" + LDOM +  ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString() + ", USER:" + (string)Session["LoginName"] + ", BRAND:" + ddlBrand.SelectedItem.ToString();
            }
            else
                
            {
                execStmt = "EXEC SP_TSMSummary '" + FDOM + "','" + LDOM + "','" + EscapeSqlLiteral(ddlItemSize.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(ddlTSM.SelectedValue.ToString()) + "','" + EscapeSqlLiteral(ddlBrand.SelectedValue.ToString()) + "'";
                execStmtCriteria = "FROMDATE:" + FDOM + ", TODATE:" + LDOM + ", ITEMSIZE:" + ddlItemSize.SelectedItem.ToString() + ", TSM:" + ddlTSM.SelectedItem.ToString() + ", BRAND:" + ddlBrand.SelectedItem.ToString() ;
            }


            // Five more arguments follow in a fixed positional order: outlet type, on/off, CDOS,
            // contract flag and promotion, each an empty literal while its prompt is still
            // selected.
            if (ddlOutletType.SelectedItem.Text == "Select OutletType")
            {
                execStmt = execStmt + ",''" ;
            }
            else
            {
                execStmt = execStmt + ",'" + EscapeSqlLiteral(ddlOutletType.SelectedValue.ToString()) + "'" ;
                execStmtCriteria = execStmtCriteria + ", OUTLETTYPE:" + ddlOutletType.SelectedItem.ToString() ;
            }
            if (ddlOnOff.SelectedItem.Text == "Select ON/OFF")
            {
                execStmt = execStmt + ",''" ;
            }
            else
            {
                // On/off sends the item text rather than a value; for ON and OFF the two are the
                // same.
                execStmt = execStmt + ",'" + EscapeSqlLiteral(ddlOnOff.SelectedItem.Text) + "'" ;
                execStmtCriteria = execStmtCriteria + ", ONOFF:" + ddlOnOff.SelectedItem.ToString() ;
            }
            if (ddlCDOS.SelectedItem.Text == "Select CDOS")
            {
                execStmt = execStmt + ",''" ;
            }
            else
            {
                execStmt = execStmt + ",'" + EscapeSqlLiteral(ddlCDOS.SelectedValue.ToString()) + "'" ;
                execStmtCriteria = execStmtCriteria + ", CDOS:" + ddlCDOS.SelectedItem.ToString() ;
            }
            // The contract flag goes in as an unquoted 1 or 0 and is not written to the criteria
            // text.
            if (chkContract.Checked)
            {
                execStmt = execStmt + ",1" ;
            }
            else
            {
                execStmt = execStmt + ",0" ;
            }
            if (ddlPromotion.SelectedItem.Text == "Select Promotion")
            {
                execStmt = execStmt + ",''" ;
            }
            else
            {
                // Promotion sends the item name, not its Id.
                execStmt = execStmt + ",'" + EscapeSqlLiteral(ddlPromotion.SelectedItem.Text) + "'" ;
                execStmtCriteria = execStmtCriteria + ", PROMOTION:" + ddlPromotion.SelectedItem.ToString() ;
            }

            // A replay runs the stored argument list as it is and records no new recent report, so
            // the statement built above is set aside.
            if (RecentReportParameter != "")//In case of Recent Report
            {
                execStmt = "EXEC SP_TSMSummary " + RecentReportParameter;
                Adap1 = new OdbcDataAdapter(execStmt, con);
            }
            else
            {
                lblMessage.Text = "";
                // Only the argument list is stored, without the EXEC prefix; the replay branch
                // above adds the prefix back.
                this.execStmt = execStmt.Replace("EXEC SP_TSMSummary ", "");
                this.execStmtCriteria = execStmtCriteria;

                Session["ProcedureName"] = "SP_TSMSummary";
                string Submenu = Session["SubMenu"].ToString();
                // The recent report row gets the user id, the current time, the page heading, the
                // procedure name joined to the SubMenu session value by an underscore, the
                // argument list and the criteria text.
                genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string) Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + Submenu, this.execStmt, this.execStmtCriteria, "");

                Adap1 = new OdbcDataAdapter(execStmt, con);
            }

            // 0 removes the command timeout, so a long report is not cut off.
            Adap1.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC TargetVsAchivementBrandwise";
            // Fill opens the connection when it is closed, as it is on a button postback after
            // Page_Load's finally, and closes it again; during a replay it is already open and the
            // finally in Page_Load closes it.
            Adap1.Fill(ds);
            // Kept in session so the export can rebuild the report without running the procedure
            // again.
            Session["ds"] = ds;

            // The on-screen report has empty heading lines; the export passes the headings in.
            string sReport = exp.Export_Excel_TSMSummary((string)Session["CompName"],
                    "", "", "", "", ds, true, true);
            lblReport.Text = sReport;
            btnExportToExcel.Enabled = true;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnDisplay_Click()", Ex.ToString());
        }

    }

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string Path = string.Empty;
        string RelativePath = string.Empty;
        string ExcelExtension = string.Empty;
        Session["ErrorLocation"] = "Error in TSMSummary.aspx.cs :btnExportToExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportToExcel_Click";
        try
        {
            ExcelExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the user name, TSMSummary_, a timestamp with 12-hour hours and a
            // month abbreviation, and the lowercased extension from the session.
            Path = (string)Session["UserName"] + "_" + "TSMSummary_" +
                Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExcelExtension;
            string sReport;

            // The brand heading line appears only when a brand is chosen; month and year come from
            // list values, which equal their text, such as Feb and the year.
            if (ddlBrand.SelectedItem.Text == "Select Brand")
            {
            sReport = exp.Export_Excel_TSMSummary((string)Session["CompName"],
                    "TSM Summary For " + ddlMonth.SelectedValue.ToString() + "-" + ddlYear.SelectedValue.ToString(),
                    "Itemsize : " + ddlItemSize.SelectedItem.Text,
                    "", "", (DataSet)Session["ds"], true, true);
            }
            else
            {
                sReport = exp.Export_Excel_TSMSummary((string)Session["CompName"],
                "TSM Summary For " + ddlMonth.SelectedValue.ToString() + "-" + ddlYear.SelectedValue.ToString(),
                "Itemsize : " + ddlItemSize.SelectedItem.Text, "Brand : " + ddlBrand.SelectedItem.Text,
                "", (DataSet)Session["ds"], true, true);
            }
            Session["ErrorPosition"] = "After calling Export()";
            
            // MapPath resolves the bare file name against the current page's folder, and the popup
            // opens the same relative name from the browser.
            RelativePath = Server.MapPath(Path);
            exp.AddExcelObject(RelativePath, sReport, ExcelExtension);            
            string popup = "<script language=JavaScript>window.open('" + Path + "', 'TSM Summary For','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registering under one fixed key means the popup script is emitted only once per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popup);
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnExportToExcel_Click()", Ex.ToString());
        }

    }

    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        // On a postback, Page_Load has already closed the connection, so it is reopened here and
        // closed again in the finally.
        if (con.State != ConnectionState.Open)
        {
            con.Open();
        }
        try
        {
            // Looks up the size of the brand's default item; the prompt's value is its own text,
            // so choosing Select Brand is looked up as that string. Falls back to the DefaultSize
            // setting and then to the first size.
            OdbcCommand objSmirnoff = new System.Data.Odbc.OdbcCommand("select ItemSizeId from Pitem where itemid = (select itemid from DefaultBrandSize where Brandid=?)", con);
            objSmirnoff.Parameters.AddWithValue("@Brandid", ddlBrand.SelectedValue.ToString());
            object size = objSmirnoff.ExecuteScalar();
            if (size == null || size is System.DBNull)
            {
                objSmirnoff = new System.Data.Odbc.OdbcCommand("select Name from Settings where id = 'DefaultSize'", con);
                size = objSmirnoff.ExecuteScalar();
                if (size == null || size is System.DBNull)
                {
                    ddlItemSize.SelectedIndex = 0;
                }
                else
                {
                    ddlItemSize.SelectedValue = Convert.ToString(size);
                }
            }
            else
            {
                ddlItemSize.SelectedValue = Convert.ToString(size);
            }
        }
        finally
        {
            con.Close();
        }
        lblReport.Text = "";

    }
    protected void ddlTSM_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clearing the report and disabling export on this change, and on the month, year and item
        // size changes below, stops the Session["ds"] from before the change being exported under
        // the new selections.
        lblReport.Text = "";
        btnExportToExcel.Enabled = false;
        
    }
    protected void ddlItemSize_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblReport.Text = "";
        btnExportToExcel.Enabled = false;        
     }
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
}
