/*
 * Builds a monthly plan-versus-achievement report page. The first load fills the user, fiscal-year
 * and month lists, and can replay a saved recent report named in the query string. The display
 * handler builds an "exec prMonthlyPlanAchive" call, either from the on-screen selections or from
 * the saved parameter string. It fills a DataSet, binds its first three tables to three grids, and
 * caches both the DataSet and an HTML export string in session. The Excel and favourite buttons
 * later read that session state instead of querying again, so they depend on a display having run
 * first in the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Runtime.InteropServices;
public partial class MonthlyPlanAchive : System.Web.UI.Page
{
    #region "Defintions..."
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    private DataSet ds = new DataSet();
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Holds only the argument part of the exec call, which is stored as the recent-report
    /// parameter so a replay can append it to the procedure name again.
    /// </summary>
    string execStmt = "";
    private OdbcConnection conn;
    private OdbcDataAdapter da;
    private string strLoginId;
    private string ConnectionString = null;
    string execString;
    string abc;
    string Query;
    string FirstMonth;
    /// <summary>
    /// Builds up readable criteria text such as "AREA:x, BRAND:y" for the recent-report record; it
    /// starts empty because each request gets a new page instance.
    /// </summary>
    string execStmtCriteria = "";

    /// <summary>
    /// Filled only when the page is opened with DisplayRecent; a non-empty value switches
    /// btnDisplay_Click into replay mode.
    /// </summary>
    string RecentReportParameter = "";

    #endregion

    #region Button Click Events...
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables the button on the client and then posts back explicitly; a disabled button is
        // not submitted with the form, so without the postback reference the server click event
        // would never fire.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());
        // Sets the readonly attribute rather than the ReadOnly property, because a TextBox with
        // ReadOnly=true ignores its posted value on postback.
        txtAreaName.Attributes.Add("readonly", "readonly");
        // Read on every request, not only the first, because the button handlers use it during
        // postbacks.
        ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            strLoginId = (string)Session["LoginId"];
            lblBrand.Text = objGen.getLabelName("BRAND");
            lblName.Text = objGen.getLabelName("SALESMAN");
            lblCustClass.Text = objGen.getLabelName("CUSTOMERCLASS");
            Session["ErrorLocation"] = "Error in MonthlyPlanAchive.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcConnection";
            try
            {
                ddlUserList.DataSource = objGen.FillCombo(ConnectionString, "", "SELECT upper(NAME) as Name,Id from Usermaster,(select USERCODE FROM fnGetUserChildren('" + strLoginId + "')) UserChildren where UserChildren.Usercode = UserMaster.id and type in(1,2) order by Name");
                ddlUserList.DataTextField = "Name";
                ddlUserList.DataValueField = "Id";
                ddlUserList.DataBind();
                // Drops the last two characters of the label, so a label ending in " :" yields a
                // prompt like "Select Salesman". btnDisplay_Click rebuilds the same text to detect
                // that no user was chosen, so both places must keep the same trimming.
                ddlUserList.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2));

                // Returns the first month of the fiscal year as text. It is parsed with
                // Int32.Parse below, and a FormatException there is not caught by the
                // OdbcException handler.
                FirstMonth = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='FIRSTMONTH'");

                Query = "select distinct FYear from pdate order by FYear";
                ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlYear.DataTextField = "FYear";
                ddlYear.DataValueField = "FYear";
                ddlYear.DataBind();

                string fiscalyear = GetFiscalYear(System.DateTime.Now, Int32.Parse(FirstMonth));
                // The string from GetFiscalYear, in the form "yyyy-yyyy", must match an FYear
                // value already bound to the list.
                ddlYear.SelectedValue = fiscalyear;

                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // Uses the unpadded month number, e.g. "3" for March, so the pdate month values
                // must use that same form to be selected.
                ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader odbcDR;
                    // Uses the text after the last underscore as the record key, e.g. "report_42"
                    // gives "42"; with no underscore LastIndexOf returns -1, so the whole value is
                    // used.
                    odbcDR = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the values from the last row are the ones kept.
                    while (odbcDR.Read())
                    {
                        lblRecentCriteria.Text = odbcDR["criteria"].ToString();
                        RecentReportParameter = odbcDR["parameter"].ToString();
                    }
                    odbcDR.Close();
                    // Runs the display directly on first load; because RecentReportParameter is
                    // now set, it takes the replay path and skips the selection checks.
                    btnDisplay_Click(sender, e);
                }
            }
            catch (OdbcException Ex)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Page_Load()", Ex.ToString());
            }
        }
    }

    /// <summary>
    /// Replay mode executes the saved argument string as is, without recording a new recent report,
    /// and leaves areaName empty in the export header. Otherwise the call is assembled in this
    /// order: user id, area, division, month, fiscal year, customer class, brand.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string custName = "";
        string areaName = "";
        try
        {
            conn = new OdbcConnection(ConnectionString);
            conn.Open();

            if (RecentReportParameter != "")
            {
                execString = "exec prMonthlyPlanAchive " + RecentReportParameter;
                da = new OdbcDataAdapter(execString, conn);
            }
            else
            {
                // Compares against the same prompt text inserted in Page_Load; when the prompt is
                // still selected, execString stays empty and nothing is queried.
                if (ddlUserList.SelectedItem.ToString() != "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2))
                {
                    // An empty area box falls back to the area stored in session for the logged-in
                    // user.
                    if (txtAreaID.Text == "")
                    {
                        custName = (string)Session["UserAreaID"];
                    }
                    else
                    {
                        custName = txtAreaID.Text;
                        execStmtCriteria = execStmtCriteria + "AREA:" + txtAreaName.Text;
                    }

                    // Kept in session so that btnAddFavourite_Click can copy it into the
                    // favourite's selection entry.
                    Session["strCmd"] = "AREA:" + custName + " ITEMTYPE:";

                    // Doubles single quotes so the values stay inside their T-SQL string literals;
                    // a null area becomes an empty string.
                    execString = "exec prMonthlyPlanAchive '" + ddlUserList.SelectedValue.ToString().Replace("'", "''") + "','" + (custName ?? "").Replace("'", "''") + "',";
                    // Requires SelDevision to be present in session; an empty value sends an empty
                    // division argument.
                    if (Session["SelDevision"].ToString() == "")
                    {
                        execString = execString + "''" + ",";
                    }
                    else
                    {
                        execString = execString + "'" + Session["SelDevision"].ToString() + "',";
                        Session["strCmd"] += Session["SelDevision"].ToString();

                        execStmtCriteria = execStmtCriteria + ", DIVISION:" + Session["Devision"].ToString() ;
                    }

                    // Parsing the month and printing it again inserts a bare integer, e.g. "03"
                    // becomes 3; a non-numeric value throws FormatException, which is not caught
                    // here.
                    execString = execString + Int32.Parse(ddlMonth.SelectedValue).ToString() + ",'" + ddlYear.SelectedValue.ToString().Replace("'", "''") + "'";

                    // Index 0 is the "All ..." item added in ddlUserList_SelectedIndexChanged; for
                    // that item an empty string is passed in place of a class id.
                    if (ddlCustomerClass.SelectedIndex != 0)
                    {
                        execString = execString + ",'" + ddlCustomerClass.SelectedValue.ToString().Replace("'", "''") + "'";
                        execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustomerClass.SelectedItem.ToString() ;
                    }
                    else
                    {
                        execString = execString + ",''";
                    }

                    if (ddlBrand.SelectedIndex != 0)
                    {
                        execString = execString + ",'" + ddlBrand.SelectedValue.ToString().Replace("'", "''") + "'";
                        execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString() ;
                    }
                    else
                    {
                        execString = execString + ",''";                        
                    }

                    // ODBC binds parameters by position to the "?" marker, so the "@id" name has
                    // no effect; the result supplies the area name for the criteria and the export
                    // header.
                    OdbcCommand cmdArea = new OdbcCommand("select name from subgroupmaster where id=?", conn);
                    cmdArea.Parameters.AddWithValue("@id", custName ?? "");
                    areaName = Convert.ToString(cmdArea.ExecuteScalar());
                    Session["rptCriteria"] = "Area :" + areaName;

                    lblRecentCriteria.Text = "";
                    // Strips the procedure name and keeps the leading space plus the arguments,
                    // e.g. "exec prMonthlyPlanAchive '5','A1',..." becomes " '5','A1',...".
                    execStmt = execString.Replace("exec prMonthlyPlanAchive", "");
                    Session["ProcedureName"] = "prMonthlyPlanAchive";
                    string subMenuText = Session["SubMenu"].ToString();
                    // Records this run as a recent report, keyed by procedure name plus submenu
                    // text, with the argument string and readable criteria that Page_Load can
                    // later replay.
                    objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"],DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path) , 0),"0",
                        (string)Session["ProcedureName"] + "_" + subMenuText, execStmt,execStmtCriteria,"");
                    da = new OdbcDataAdapter(execString, conn);
                }
                else
                {
                    lblErrorMessage.Text = "Please select valid " + lblName.Text.Substring(0, lblName.Text.Length - 2) + ".";
                }
            }
            // Skips querying when no valid user was selected, leaving only the error message set
            // above.
            if (!string.IsNullOrEmpty(execString))
            {
                Session["ErrorPosition"] = "After EXEC prMonthlyPlanAchive";
                // A timeout of 0 lets the command run without a time limit.
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                da.Fill(ds);
                Session["prMonthlyPlanAchive"] = ds;

                // The procedure must return at least three result sets; fewer would throw an
                // IndexOutOfRangeException that this handler does not catch.
                dgMonthlyPlanAchive.DataSource = ds.Tables[0];
                dgMonthlyPlanAchive.DataBind();

                dgTable1.DataSource = ds.Tables[1];
                dgTable1.DataBind();

                dgTable2.DataSource = ds.Tables[2];
                dgTable2.DataBind();

                // Builds the export now and caches it, so btnExcel_Click can write the file
                // without running the procedure again.
                abc = Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], "MonthlyPlanAchieve", ddlUserList.SelectedItem.ToString(), areaName, ds);
                Session["prMonthlyPlanAchive1"] = abc;

                btnExcel.Visible = true;
                btnAddFavourite.Visible = true;
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnDisplay_Click()", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Returns HTML table markup used as the spreadsheet content: a title block, then one bordered
    /// table for each result set. Each table has a header row and data rows, styled by whether a
    /// cell is numeric or the row is a TOTAL row.
    /// </summary>
    public string Export_Master_Excel(string companyName, string ReportTitle, string UserName, string areaName, DataSet oDS)
    {
        // Wraps each style string from session in double quotes so it can follow "style=" as a
        // quoted attribute; a missing session value gives an empty style.
        string MainTitle = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        string MainHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        string Title = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        string TD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        string Total = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";

        StringBuilder sb = null;
        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";


            sb.Append("<table>");
            // The title rows span the column count of the first table only.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + MainTitle.ToString() + ">" + ReportTitle + "</TD></tr>");
            sb.Append("<tr><TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">" + companyName + "</FONT>");
            sb.Append("</TD></tr>");

            sb.Append("<tr><TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">UserName: " + UserName + " Area: " + areaName + "  </FONT>");
            sb.Append("</TD></tr></table>");


            // Every table in the DataSet is written, including any beyond the three that are bound
            // to grids.
            for (int j = 0; j < oDS.Tables.Count; j++)
            {
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                sb.Append("<tr><td colspan='" + oDS.Tables[j].Columns.Count + "'></td></tr>");

                // Every table except the third gets a banner row with the area name; its colspan
                // is one less than the column count because the row starts with an empty cell.
                if (j != 2)
                {
                    sb.Append("<tr><td></td><td width ='30px' style=\"color:#FFF;font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;text-align:center;\" colspan='" + (oDS.Tables[j].Columns.Count - 1) + "'> " + areaName + " </td></tr>");
                }

                sb.Append("<tr style=" + MainHeader.ToString() + ">");                

                for (int k = 0; k <= oDS.Tables[j].Columns.Count - 1; k++)
                {
                    // Any column name containing "+/-" is shown as the header "ADD/MINUS".
                    sb.Append("<td style=" + TD.ToString() + ">" + (oDS.Tables[j].Columns[k].ColumnName.ToString().Contains("+/-") ? "ADD/MINUS" : oDS.Tables[j].Columns[k].ColumnName.ToString()) + "</td>");
                }

                sb.Append("</tr>");

                for (int i = 0; i <= oDS.Tables[j].Rows.Count - 1; i++)
                {
                    sb.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    for (int x = 0; x <= oDS.Tables[j].Columns.Count - 1; x++)
                    {
                        bool NumberL = IsNumeric(oDS.Tables[j].Rows[i][x].ToString());
                        // A row counts as a total row only when its first column is exactly
                        // "TOTAL", which is case-sensitive; every cell in such a row gets the
                        // Total style and bold white text.
                        string strL = oDS.Tables[j].Rows[i][0].ToString();
                        if (strL == "TOTAL")
                        {
                            if (NumberL)
                            {
                                sb.Append("<td style=" + Total.ToString() + "><font color='white'><b>" + oDS.Tables[j].Rows[i][x].ToString() + "</b></font></td>");
                            }
                            else
                            {
                                sb.Append("<td style=" + Total.ToString() + "><font color='white'><b>" + oDS.Tables[j].Rows[i][x].ToString() + "</b></font></td>");
                            }
                        }
                        else if (NumberL)
                        {
                            sb.Append("<td align=right>" + oDS.Tables[j].Rows[i][x].ToString() + "</td>");
                        }
                        else
                        {
                            sb.Append("<td align=left>" + oDS.Tables[j].Rows[i][x].ToString() + "</td>");
                        }
                    }

                    sb.Append("</tr>");
                }
            }
            sb.Append("</table>");
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Export_Master_Excel ()", Ex.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Tries an integer parse first, then a double parse with the current culture, e.g. "12" and
    /// "12.5" are true, while "" and "N/A" are false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool result;
        int NewVal1;
        result = int.TryParse(NDays, out NewVal1);
        if (!result)
        {
            double NewVal;
            result = double.TryParse(NDays, out NewVal);
        }
        return result;

    }

    /// <summary>
    /// Writes the cached export string to a file next to the page and opens that file in a new
    /// browser window. It relies on prMonthlyPlanAchive1 having been set by a display in the same
    /// session; the button is only made visible after one.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        string fileName = string.Empty, pth = string.Empty, FileExtension = string.Empty;


        Session["ErrorLocation"] = "Error in MonthlyPlanAchive.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";


        try
        {
            FileExtension = (Convert.ToString(Session["ExcelFileExtension"]).ToLower());

            // The name combines the user name, the report name, and a timestamp with a four-digit
            // year, abbreviated month name, day and 12-hour time to the second. The parse
            // round-trip drops the fraction of a second.
            fileName = (string)Session["UserName"] + "_MonthlyPlanAchieve_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtension;
            string strData = string.Empty;
            strData = (string)Session["prMonthlyPlanAchive1"];
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

            // MapPath on a bare file name places the file in the page's own folder, which is why
            // the script below can open it by the same relative name.
            pth = Server.MapPath(fileName);
            exp.AddExcelObject(pth, strData, FileExtension);

            string script = "<script language=JavaScript>window.open('" + fileName + "', 'Monthly Plan Achieve','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registers the popup script only once per request under the "clientScript" key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", script);
            }

        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnExcel_Click()", Ex.ToString());
        }

    }
    /// <summary>
    /// Opens AddFavouriteReport.aspx in a popup, passing the title, criteria and a report id built
    /// from the user id plus a timestamp. Session entries keyed by that id carry the selection to
    /// the new page. It needs rptCriteria to have been set by a display, or the Replace call fails
    /// on null.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string CntrlId = "524";
        string strSql = "";
        string fvrowGrp = "";

        // Commas in the criteria become spaces in the title.
        string RptTitle = "Monthly Plan Achieve For " + ((string)Session["rptCriteria"]).Replace(',', ' ');
        string ReportId;
        string script;
        DateTime indianTime = System.DateTime.Now;
        System.DateTime dateTime4 = System.DateTime.Parse(indianTime.ToString());
        string DbDateName = System.Convert.ToString(dateTime4.ToString("yyyyMMMddhhmmss"));

        ReportId = (string)Session["UserId"] + DbDateName;
        // Session keys are suffixed with the report id, so several favourites opened in one
        // session do not overwrite each other.
        Session["fvrowGrp" + ReportId] = "";
        fvrowGrp = "";

        string ReportHead = "WISE: CRITERIA:" + (string)Session["rptCriteria"];
        Session["strSql"] = "";
        Session["selection" + ReportId] = (string)Session["strCmd"];
        string path;

        path = "AddFavouriteReport.aspx?ControlId=" + CntrlId + "&RptTitle=" + RptTitle + "&selection='" + strSql + "'&ReportHead=" + ReportHead + "&ID=" + ReportId;
        script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + path + "\";mywin.focus();</script>";
        // Writes the script straight into the response; it opens a blank window first and then
        // navigates it to the favourite page.
        Response.Write(script);

    }
    #endregion

    #region Additional Functions
    /// <summary>
    /// A month before the fiscal start month belongs to the year that began the calendar year
    /// before. With firstmonth 4, month 2 of year Y gives "(Y-1)-Y", while month 5 or later gives
    /// "Y-(Y+1)".
    /// </summary>
    private String GetFiscalYear(DateTime date, int firstmonth)
    {

        if (date.Month < firstmonth)
        {
            var YearVal = Int32.Parse(date.ToString("yyyy")) - 1;
            return YearVal.ToString() + "-" + date.ToString("yyyy");
        }

        var YearVal2 = date.Year;
        return YearVal2.ToString() + "-" + (Int32.Parse(date.ToString("yyyy")) + 1).ToString();
    }
    #endregion
    /// <summary>
    /// Reloads the customer-class and brand lists for the chosen user. When the prompt item is
    /// selected, it falls back to the session user id.
    /// </summary>
    protected void ddlUserList_SelectedIndexChanged(object sender, EventArgs e)
    {
        string Query;
        string strGetUser;
        if (ddlUserList.SelectedIndex > 0)
            strGetUser = ddlUserList.SelectedValue.ToString();
        else
            strGetUser = (string)Session["UserId"];

        Query = "select distinct customerclassid, customerclass"+
                 " from pcustomer inner join"+
                 " (select distinct customerid as CustId from fnGetCustomersOnly('" + strGetUser + "')) as Customers"+
                 " on PCustomer.CustomerId = Customers.CustId order by customerclass";

        ddlCustomerClass.DataSource = objGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        ddlCustomerClass.DataTextField = "customerclass";
        ddlCustomerClass.DataValueField = "customerclassid";
        ddlCustomerClass.DataBind();
        // Inserts "All ..." at index 0; btnDisplay_Click treats index 0 as no filter for both this
        // list and the brand list.
        ddlCustomerClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));

        // When an extra item-classification condition is stored in session, it is appended to the
        // WHERE clause, with its double quotes turned into single quotes.
        if ((string)Session["ItemClassificationCriteria"] == "")
        {
            Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + strGetUser + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
        }
        else
        {
            Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + strGetUser + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and " +
                Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by brandsequence";
        }

        ddlBrand.DataSource = objGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
    }
}
