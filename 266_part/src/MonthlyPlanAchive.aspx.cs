/*
 * Runs the monthly plan-versus-achievement report. The user picks a salesman, area, fiscal year,
 * month, customer class and brand, and the page calls the stored procedure prMonthlyPlanAchive and
 * binds its first three result tables to grids. On first load, Page_Load fills the filter lists
 * and, when a DisplayRecent query value is given, reads back saved parameters and replays the
 * report through btnDisplay_Click. btnDisplay_Click keeps the DataSet and HTML table markup from
 * Export_Master_Excel in session. btnExcel_Click and btnAddFavourite_Click later read that state
 * back, so they rely on a prior display in the same session. ddlUserList_SelectedIndexChanged
 * refills the customer class and brand lists for the chosen user.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MonthlyPlanAchive : System.Web.UI.Page
{
    /// <summary>
    /// Used both to write errors to the log and to write the exported file to disk.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// Filled by btnDisplay_Click with the procedure's result sets, which it then binds and stores
    /// in session.
    /// </summary>
    DataSet ds;

    int Oldds;

    private int PageCount;
    readonly GenClass objGen = new GenClass();

    /// <summary>
    /// Created and opened for each display request and closed in the finally block of
    /// btnDisplay_Click.
    /// </summary>
    private OdbcConnection conn;

    /// <summary>
    ///   Declaring data adapter class for executing input output sequential command.
    /// </summary>
    private OdbcDataAdapter da;
    /// <summary>
    /// Holds only the argument list of the procedure call, without the exec prefix, so it can be
    /// saved as a recent-report parameter string.
    /// </summary>
    private String execStmt = "";
    /// <summary>
    /// Human-readable criteria text, such as area, division, customer class and brand, stored with
    /// the recent-report entry.
    /// </summary>
    private String execStmtCriteria = "";
    private String strLoginId;
    private String ConnectionString;
    private String execString;
    /// <summary>
    /// When non-empty, btnDisplay_Click runs this saved parameter string instead of reading the
    /// dropdowns. It is set only on a first load that carries DisplayRecent, because page fields
    /// start fresh on every request.
    /// </summary>
    private String RecentReportParameter = "";
    /// <summary>
    /// Markup from Export_Master_Excel, copied to session for btnExcel_Click.
    /// </summary>
    private String abc;
    String Query;
    /// <summary>
    /// Setting value read on first load and parsed as the month number on which the fiscal year
    /// starts.
    /// </summary>
    private String FirstMonth;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The button disables itself on click so it can't be clicked twice. The explicit postback
        // reference then submits the form, so the click still reaches the server even though the
        // button is disabled.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());
        // The browser won't let the user type in the area name box; its text is only echoed into
        // the criteria text.
        txtAreaName.Attributes.Add("readonly", "readonly");

        ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        if (!this.Page.IsPostBack)
        {
            // The login id limits the salesman list to users returned by fnGetUserChildren for
            // this login.
            strLoginId = (String)(Session["LoginId"]);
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
                // The placeholder is the label text minus its last two characters, so a label
                // "Salesman :" gives "Select Salesman". btnDisplay_Click builds the same string to
                // detect that no salesman was chosen.
                ddlUserList.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2));

                FirstMonth = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='FIRSTMONTH'");

                Query = "select distinct FYear from pdate order by FYear";
                ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlYear.DataTextField = "FYear";
                ddlYear.DataValueField = "FYear";
                ddlYear.DataBind();

                String currentFYear;
                // Int32.Parse throws a FormatException if the setting isn't numeric, and only
                // OdbcException is caught below.
                currentFYear = GetFiscalYear(System.DateTime.Now, Int32.Parse(FirstMonth));

                // The computed "start-end" year string must match an FYear value from pdate, or
                // the dropdown rejects the selection.
                ddlYear.SelectedValue = currentFYear;

                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();

                // DateTime.Month gives 1 to 12, matched against pdate's month column.
                ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                OdbcDataReader DrReport;
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The recent-record id is the text after the last underscore, so "x_42" gives
                    // "42". With no underscore, LastIndexOf returns -1 and the whole value is
                    // used.
                    DrReport = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If several rows come back, the last row's criteria and parameters win.
                    while (DrReport.Read())
                    {
                        lblRecentCriteria.Text = DrReport["criteria"].ToString();
                        RecentReportParameter = DrReport["parameter"].ToString();
                    }
                    // Calling the handler directly renders the saved report on the first load,
                    // using RecentReportParameter set just above.
                    btnDisplay_Click(sender, e);
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    ///   Events handler for button display is called.
    /// </summary>
    protected void btnDisplay_Click(object sender, System.EventArgs e)
    {
        lblErrorMessage.Text = "";
        String SubGroupId = "";
        String Idname = "";
        try
        {
            conn = new OdbcConnection(ConnectionString);

            conn.Open();
            // A replayed report executes the stored argument text verbatim after the exec prefix.
            if (RecentReportParameter != "")
            {
                execString = "exec prMonthlyPlanAchive " + RecentReportParameter;
                da = new OdbcDataAdapter(execString, conn);
            }
            else
            {
                // The placeholder at index 0 means no salesman was picked, so no command is built
                // and nothing is filled below.
                if (ddlUserList.SelectedItem.ToString() != "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2))
                {
                    // An empty area box falls back to the user's own area from session.
                    if (txtAreaID.Text == "")
                    {
                        SubGroupId = (String)Session["UserAreaID"];
                    }
                    else
                    {
                        SubGroupId = txtAreaID.Text;
                        execStmtCriteria = execStmtCriteria + "AREA:" + txtAreaName.Text;
                    }
                    // This command summary is read again by btnAddFavourite_Click.
                    Session["strCmd"] = "AREA:" + SubGroupId + " ITEMTYPE:";
                    string userId = ddlUserList.SelectedValue.ToString();
                    string division = "";
                    string customerClass = "";
                    string brand = "";
                    // This text copy of the call exists only to be saved as a recent report; the
                    // query actually run is the parameterized procCmd below. SqlLiteral quotes and
                    // escapes each value.
                    execString = "exec prMonthlyPlanAchive " + SqlLiteral(userId) + "," + SqlLiteral(SubGroupId) + ",";
                    // An empty division is sent as an empty string, and the criteria text then
                    // leaves division out.
                    if (Session["SelDevision"].ToString() == "")
                    {
                        execString = execString + "" + "'',";
                    }
                    else
                    {
                        division = Session["SelDevision"].ToString();
                        execString = execString + SqlLiteral(division) + ",";
                        Session["strCmd"] = Session["strCmd"] + Session["SelDevision"].ToString();
                        execStmtCriteria = execStmtCriteria + ", DIVISION:" + Session["Devision"].ToString();
                    }
                    int month = Int32.Parse(ddlMonth.SelectedValue);
                    string year = ddlYear.SelectedValue.ToString();
                    execString = execString + month.ToString() + "," + SqlLiteral(year);
                    // Index 0 is the "All" entry added in ddlUserList_SelectedIndexChanged, which
                    // means no filter and is sent as an empty string.
                    if (ddlCustomerClass.SelectedIndex != 0)
                    {
                        customerClass = ddlCustomerClass.SelectedValue.ToString();
                        execString = execString + "," + SqlLiteral(customerClass);
                        execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustomerClass.SelectedItem.ToString();
                    }
                    else
                    {
                        execString = execString + ",''";
                    }
                    if (ddlBrand.SelectedIndex != 0)
                    {
                        brand = ddlBrand.SelectedValue.ToString();
                        execString = execString + "," + SqlLiteral(brand);
                        execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
                    }
                    else
                    {
                        execString = execString + ",''";
                    }

                    // Looks up the area's display name for the session criteria and the export
                    // heading.
                    var cmd = new OdbcCommand("select name from subgroupmaster where id=?", conn);
                    cmd.Parameters.AddWithValue("@id", (object)SubGroupId ?? DBNull.Value);
                    Idname = Convert.ToString(cmd.ExecuteScalar());

                    Session["rptCriteria"] = "Area :" + Idname;

                    lblRecentCriteria.Text = "";
                    // Stripping the prefix leaves the argument list, with a leading space, for
                    // example " '7','3','',5,...".
                    execStmt = execString.Replace("exec prMonthlyPlanAchive", "");

                    Session["ProcedureName"] = "prMonthlyPlanAchive";

                    String SubMenu;
                    SubMenu = Session["SubMenu"].ToString();

                    // Saves the run with its argument list and criteria so it can later be
                    // replayed through the DisplayRecent query value.
                    objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (String)(Session["UserId"]), System.DateTime.Now.ToString(), objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (String)(Session["ProcedureName"]) + "_" + SubMenu, execStmt, execStmtCriteria, "");

                    // ODBC binds "?" markers by position, not by name. The seven AddWithValue
                    // calls must stay in the procedure's argument order: user, area, division,
                    // month, fiscal year, customer class, brand.
                    var procCmd = new OdbcCommand("{call prMonthlyPlanAchive(?,?,?,?,?,?,?)}", conn);
                    procCmd.Parameters.AddWithValue("@UserId", userId);
                    procCmd.Parameters.AddWithValue("@SubGroupId", SubGroupId ?? "");
                    procCmd.Parameters.AddWithValue("@Division", division);
                    procCmd.Parameters.AddWithValue("@Month", month);
                    procCmd.Parameters.AddWithValue("@FYear", year);
                    procCmd.Parameters.AddWithValue("@CustomerClass", customerClass);
                    procCmd.Parameters.AddWithValue("@Brand", brand);
                    da = new OdbcDataAdapter(procCmd);
                }
                else
                {
                    lblErrorMessage.Text = "Please select valid " + lblName.Text.Substring(0, lblName.Text.Length - 2) + ".";
                }
            }



            // execString stays empty when no salesman was chosen, which skips the fill and leaves
            // the export buttons hidden.
            if (!String.IsNullOrEmpty(execString))
            {
                Session["ErrorPosition"] = "After EXEC prMonthlyPlanAchive";
                // A timeout of zero makes the command wait without limit.
                da.SelectCommand.CommandTimeout = 0;
                ds = new DataSet();
                da.Fill(ds);
                Session["prMonthlyPlanAchive"] = ds;
                // The procedure is expected to return at least three result sets, bound in order
                // to the three grids.
                dgMonthlyPlanAchive.DataSource = ds.Tables[0];
                dgMonthlyPlanAchive.DataBind();

                dgTable1.DataSource = ds.Tables[1];
                dgTable1.DataBind();

                dgTable2.DataSource = ds.Tables[2];
                dgTable2.DataBind();

                // The export markup is built now and kept in session, so btnExcel_Click doesn't
                // rerun the procedure.
                abc = Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], "MonthlyPlanAchieve", ddlUserList.SelectedItem.ToString(), Idname, ds);
                Session["prMonthlyPlanAchive1"] = abc;

                btnExcel.Visible = true;
                btnAddFavourite.Visible = true;
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            // Closes the connection whether the fill succeeded or threw.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Builds an HTML table document that a spreadsheet program can open. Every table in the
    /// DataSet is written in order below a title block sized to the first table's column count.
    /// Cell styles come from session strings and are wrapped in quotes to serve as style attribute
    /// values.
    /// </summary>
    public string Export_Master_Excel(string companyName, string ReportTitle, string UserName, string areaName, DataSet oDS)
    {
        string MhStyle = "\"" + (string)Context.Session["excelMainHeader"] + "\"";
        string HeaderStyle = "\"" + (string)Context.Session["excelHeader"] + "\"";
        string TDStyle = "\"" + (string)Context.Session["excelTD"] + "\"";
        string TDamtStyle = "\"" + (string)Context.Session["excelTotal"] + "\"";
        StringBuilder excelsheet = null;
        try
        {
            System.IO.StringWriter tw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            excelsheet = new StringBuilder();
            Context.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            excelsheet.Append("<table>");

            // Title, company and user/area rows span the first table's column count.
            excelsheet.Append("<table>" + "<tr>" + "<TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + MhStyle.ToString() + ">" + ReportTitle + "</TD>" + "</tr>");

            excelsheet.Append("<tr>" + "<TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">" + companyName + "</FONT>");
            excelsheet.Append("</TD>" + "</tr>");

            excelsheet.Append("<tr>" + "<TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">" + "UserName: " + UserName + " Area: " + areaName + "  </FONT>");
            excelsheet.Append("</TD>" + "</tr></table>");

            // Each table gets its own bordered block, starting with a blank spacer row.
            for (int k = 0; k < oDS.Tables.Count; k++)
            {
                excelsheet.Append(@"<table border=""1"" cellspacing=""0"" cellpadding=""3"" style=""font-family: Verdana, Arial, Helvetica, sans-serif;"" >");
                excelsheet.Append(@"<tr><td colspan='" + oDS.Tables[k].Columns.Count + "'></td></tr>");
                // The third table, at index 2, gets no area caption row; the first two do.
                if (k != 2)
                {
                    excelsheet.Append(@"<tr><td></td><td width ='30px' style=""color:#FFF;font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;text-align:center;"" colspan='" + (oDS.Tables[k].Columns.Count - 1) + "'> " + areaName + " </td></tr>");
                }

                excelsheet.Append("<tr style=" + HeaderStyle.ToString() + ">");
                for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                {
                    // Column names containing "+/-" are shown as "ADD/MINUS".
                    if (oDS.Tables[k].Columns[j].ColumnName.ToString().Contains("+/-"))
                    {
                        excelsheet.Append("<td style=" + TDStyle.ToString() + ">" + "ADD/MINUS" + "</td>");
                    }
                    else
                    {
                        excelsheet.Append("<td style=" + TDStyle.ToString() + ">" + oDS.Tables[k].Columns[j].ColumnName.ToString() + "</td>");
                    }
                }
                excelsheet.Append("</tr>");

                for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                {
                    excelsheet.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                    for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                    {
                        bool result = IsNumeric(oDS.Tables[k].Rows[i][j].ToString());
                        // A row whose first cell is exactly "TOTAL" is drawn whole in the total
                        // style with bold white text, whatever the cell types.
                        if (oDS.Tables[k].Rows[i][0].ToString() == "TOTAL")
                        {
                            excelsheet.Append("<td style=" + TDamtStyle.ToString() + "><font color='white'><b>" + oDS.Tables[k].Rows[i][j].ToString() + "</b></font></td>");
                        }
                        else
                        {
                            // Numeric cells align right and all other text aligns left.
                            if (result == true)
                            {
                                excelsheet.Append("<td align=right>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                            }
                            else
                            {
                                excelsheet.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString() + "</td>");
                            }
                        }
                    }
                    excelsheet.Append("</tr>");
                }
            }

            excelsheet.Append("</table>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Export_Master_Excel ()", ex.ToString());
        }
        return excelsheet.ToString();
    }
    /// <summary>
    /// Wraps the value in single quotes and doubles any embedded quote, so null gives '' and
    /// O'Brien gives 'O''Brien'.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
    /// <summary>
    /// Tries an integer parse, then a double parse under the current culture. "12" and "12.5" count
    /// as numeric, while "" and "abc" do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool returnedValue = false;
        int intValue;
        returnedValue = Int32.TryParse(NDays, out intValue);
        if (!returnedValue)
        {
            double dblValue;
            returnedValue = Double.TryParse(NDays, out dblValue);
        }
        return returnedValue;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        String sFile = String.Empty;
        String sFile_Save = String.Empty;
        String imgExtension = String.Empty;
        Session["ErrorLocation"] = "Error in MonthlyPlanAchive.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {

            imgExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the session user name, the report name, a timestamp whose MMM
            // part is the abbreviated month name, and the session file extension.
            sFile = (String)(Session["UserName"]) + "_MonthlyPlanAchieve_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + imgExtension;

            string strexcel = string.Empty;
            // Markup left in session by the last btnDisplay_Click.
            strexcel = (String)(Session["prMonthlyPlanAchive1"]);
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

            // The file is written next to the page, so the relative name below also works as the
            // popup URL.
            sFile_Save = Server.MapPath(sFile);
            exp.AddExcelObject(sFile_Save, strexcel, imgExtension);

            string popupScript;
            popupScript = "<script language=JavaScript>" +
            "window.open('" + sFile + "', 'Monthly Plan Achieve','" +
            "width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The popup script is registered only once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        // A fixed control id passed to AddFavouriteReport.aspx to identify this report.
        string ID = "524";
        string selectionFormula = "";
        string ReportHead = "";

        string RptHead;
        // Commas in the area criteria become spaces in the favourite's title.
        RptHead = "Monthly Plan Achieve For " + ((string)(Session["rptCriteria"])).Replace(',', ' ');
        string cmnd, cmndFile, fileName, url;
        DateTime dtval = System.DateTime.Now;
        DateTime parseDt = DateTime.Parse(dtval.ToString());
        cmnd = Convert.ToString(parseDt.ToString("yyyyMMMddhhmmss"));
        // The key joins user id and timestamp and names the per-favourite session entries that the
        // favourites page reads.
        cmndFile = ((string)(Session["UserId"]) + cmnd);

        Session["fvrowGrp" + cmndFile] = "";
        selectionFormula = "";
        ReportHead = "WISE: CRITERIA:" + (String)(Session["rptCriteria"]);
        Session["strSql"] = "";



        // Copies the area/division command summary built in btnDisplay_Click under the
        // per-favourite key.
        Session["selection" + cmndFile] = (string)(Session["strCmd"]);

        fileName = "AddFavouriteReport.aspx?" + "ControlId=" + ID + "&RptTitle=" + RptHead + "&selection='" + selectionFormula + "'&ReportHead=" + ReportHead + "&ID=" + cmndFile;
        // Opens a blank window first, then sets its location to the favourites page and focuses
        // it. Response.Write sends this script straight into the response.
        url = "<Script language=javascript>" + "mywin=window.open(\"\",\"_blank\",\"" + "status=no,scrollbars=1,width=650,height=500," + "left=200," + "top=200" + "\");" + "mywin.location.href=\"" + fileName + "\";" + "mywin.focus();" + "</script>";
        Response.Write(url);
    }

    /// <summary>
    /// Returns "start-end" years. With firstmonth 4, a February date in year N gives "(N-1)-N",
    /// while any date from April on in year N gives "N-(N+1)".
    /// </summary>
    private string GetFiscalYear(DateTime date, int firstmonth)
    {
        if (date.Month < firstmonth)
        {
            int y = Int32.Parse(date.ToString("yyyy")) - 1;
            return y.ToString() + "-" + date.ToString("yyyy");
        }
        else
        {
            int y = date.Year;
            return y.ToString() + "-" + (Int32.Parse(date.ToString("yyyy")) + 1).ToString();
        }
    }
    protected void ddlUserList_SelectedIndexChanged(object sender, EventArgs e)
    {
        String strsql;
        String UserName;
        // Index 0 is the placeholder, so the list queries then fall back to the session user id.
        // Quotes are doubled because the value is inlined into SQL.
        if (ddlUserList.SelectedIndex > 0)
        {
            UserName = ddlUserList.SelectedValue.ToString().Replace("'", "''");
        }
        else
        {
            UserName = ((String)Session["UserId"] ?? "").Replace("'", "''");
        }
        // Customer classes come only from customers that fnGetCustomersOnly returns for the user.
        strsql = "select distinct customerclassid, customerclass from pcustomer inner join " +
            "(select distinct customerid as CustId from fnGetCustomersOnly('" + UserName + "')) as Customers " +
            "on PCustomer.CustomerId = Customers.CustId order by customerclass";

        ddlCustomerClass.DataSource = objGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
        ddlCustomerClass.DataTextField = "customerclass";
        ddlCustomerClass.DataValueField = "customerclassid";
        ddlCustomerClass.DataBind();

        // The "All" entry at index 0 is what btnDisplay_Click treats as no customer class filter.
        ddlCustomerClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));

        // When the session holds an item classification condition, it is appended as raw SQL, with
        // double quotes turned into single quotes.
        if (((string)Session["ItemClassificationCriteria"]) == "")
        {
            strsql = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + UserName + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
        }
        else
        {
            strsql = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + UserName + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and " + Session["ItemClassificationCriteria"].ToString().Replace('\"', '\'') + " order by brandsequence";
        }
        ddlBrand.DataSource = objGen.SearchRecord(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();

        // Like the customer class list, index 0 means all brands in btnDisplay_Click.
        ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
    }
}
