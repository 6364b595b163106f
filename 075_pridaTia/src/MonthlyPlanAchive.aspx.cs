/*
 * Checks that the signed-in user may open this page, fills the selection lists, and runs the
 * prMonthlyPlanAchive procedure for the chosen salesman, area, month, year, customer class and
 * brand. Page_Load checks access against CONTROLMASTER and CONTROLACCESSRIGHTS and fills the
 * salesman, year and month lists on first load. A salesman change refills the customer class and
 * brand lists. btnDisplay_Click binds the procedure's three result tables to grids and keeps an
 * HTML rendering in session. The Excel and favourite buttons then read the session values that
 * btnDisplay_Click left, so Display has to run before either of them.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text;
namespace pridaTia
{
    public class MonthlyPlanAchive : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager2;
        protected Label lblErrorMessage;
        protected UpdatePanel UpdatePanel1;
        protected Label lblName;
        protected DropDownList ddlUserList;
        protected LinkButton MyLnkButton;
        protected TextBox txtAreaName;
        protected TextBox txtAreaID;
        protected Label lblCustClass;
        protected DropDownList ddlCustomerClass;
        protected Label lblBrand;
        protected DropDownList ddlBrand;
        protected Label lblMonth;
        protected DropDownList ddlMonth;
        protected Label lblYear;
        protected DropDownList ddlYear;
        protected Label lblRecentCriteria;
        protected Button btnDisplay;
        protected Button btnExcel;
        protected Button btnAddFavourite;
        protected DataGrid dgMonthlyPlanAchive;
        protected Label lblDisplay;
        protected DataGrid dgTable1;
        protected DataGrid dgTable2;
        protected HtmlForm Form1;

        OdbcCommand cm;
        /// <summary>
        /// Chooses which login page the access-check failure path in Page_Load redirects to.
        /// </summary>
        Boolean IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        DataSet ds;
        OdbcConnection conn;
        OdbcDataAdapter da;
        string strLoginId;

        GenClass objGen = new GenClass();
        /// <summary>
        /// Holds every procedure parameter value, each wrapped in single quotes and joined by
        /// commas, for example '5','12','','3','2024-2025','',''. It is saved as a recent report
        /// and is later split back into parameters when RecentReportParameter is set.
        /// </summary>
        private string execStmt = "";
        /// <summary>
        /// Readable criteria text such as "AREA:North, BRAND:X", saved with the recent report. A
        /// new page instance serves each request, so it starts empty every time.
        /// </summary>
        private string execStmtCriteria = "";
        string ConnectionString;
        Export exp = new Export();
        string execString;
        string excelHtml;
        string Query;
        string FirstMonth;
        /// <summary>
        /// Filled only from a recent-report lookup when the DisplayRecent query string is present.
        /// When it is non-empty, btnDisplay_Click replays the stored parameters instead of reading
        /// the dropdowns.
        /// </summary>
        string RecentReportParameter = "";
        
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set when the user lacks rights to this page. Redirecting with endResponse false plus
        /// CompleteRequest does not stop this page's own postback event processing, so each event
        /// handler checks this flag and returns at once.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string conString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                conUrl = new OdbcConnection(conString);
                // The request path with all slashes removed is compared with CONTROLMASTER.Url.
                // For example, "/MonthlyPlanAchive.aspx" becomes "MonthlyPlanAchive.aspx", and
                // "/app/MonthlyPlanAchive.aspx" becomes "appMonthlyPlanAchive.aspx".
                string strUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // SQL query for accessing page
                string sqlselect = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                // Returns a row only when this user has an access-rights entry for the control
                // registered under this URL.
                cm = new OdbcCommand(sqlselect, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // SQL query to check if URL exists in CONTROLMASTER table
                string sqlUrlCheck = "select Id from CONTROLMASTER where Url = ?";
                // Tells an unregistered page apart from a registered page that the user may not
                // see.
                cmdUrl = new OdbcCommand(sqlUrlCheck, conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Check if URL exists in CONTROLMASTER but user is not authorized
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect to Menu.aspx if URL exists but user lacks access rights
                    Response.Redirect("Menu.aspx", false);
                    // Ends the pipeline without the abort exception that Response.Redirect with
                    // endResponse true would raise.
                    Context.ApplicationInstance.CompleteRequest();
                    // Set before returning so that any button or dropdown handler raised later in
                    // this same postback exits without querying.
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();

                // Log success
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the access check, such as a connection failure, sends the
                // user to the configured login page.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                // Log error details
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Page Load ", ex.ToString());
            }


            // The button is disabled in the browser to stop double submits. A disabled button no
            // longer posts itself, so the postback call is appended to raise the server click
            // anyway. The same pattern is used for the next two buttons.
            btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, ""));
            btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, ""));
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, ""));
            // Set as a plain HTML attribute so the user cannot type into it, while a value placed
            // there by client script is still read on postback. The ReadOnly property would make
            // ASP.NET ignore the posted value.
            txtAreaName.Attributes.Add("readonly", "readonly");

            // Page fields do not survive between requests, so the connection string is reloaded on
            // every load, including postbacks, before any handler uses it.
            ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            if (!Page.IsPostBack)
            {
                // Only the first load uses the login id, to scope the salesman list to this user's
                // subordinates.
                strLoginId = (string)Session["LoginId"];

                lblBrand.Text = objGen.getLabelName("BRAND");
                lblName.Text = objGen.getLabelName("SALESMAN");
                lblCustClass.Text = objGen.getLabelName("CUSTOMERCLASS");

                Session["ErrorLocation"] = "Error in MonthlyPlanAchive.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before OdbcConnection";
                OdbcDataReader dr;
                try
                {
                    // Lists users of type 1 or 2 that fnGetUserChildren returns for the login id,
                    // upper-cased and sorted by name.
                    Query = "SELECT upper(NAME) as Name,Id from Usermaster,(select USERCODE FROM fnGetUserChildren(?)) UserChildren where UserChildren.Usercode = UserMaster.id and type in(1,2) order by Name";

                    // Populate SalesMan
                    DataSet dsSalesMan = new DataSet();
                    using (OdbcConnection conn = new OdbcConnection(ConnectionString))
                    {
                        using (OdbcDataAdapter daSalesMan = new OdbcDataAdapter(Query, conn))
                        {
                            // The single "?" is bound positionally to the login id.
                            daSalesMan.SelectCommand.Parameters.AddWithValue("?", strLoginId);
                            daSalesMan.Fill(dsSalesMan);
                        }
                    }

                    ddlUserList.DataSource = dsSalesMan;
                    ddlUserList.DataTextField = "Name";
                    ddlUserList.DataValueField = "Id";
                    ddlUserList.DataBind();
                    // The placeholder text is "Select " plus the salesman label minus its last two
                    // characters. btnDisplay_Click and the error message rebuild this exact text,
                    // so all three places must stay in step.
                    ddlUserList.Items.Insert(0, "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2));


                    // The first month of the fiscal year, read from settings. GetFiscalYear parses
                    // it as an integer.
                    FirstMonth = objGen.ReturnScaler(ConnectionString, "select name from settings where id='FIRSTMONTH'");
                    Query = "select distinct FYear from pdate order by FYear";
                    ddlYear.DataSource = objGen.FillCombo(ConnectionString, "", Query);
                    ddlYear.DataTextField = "FYear";
                    ddlYear.DataValueField = "FYear";
                    ddlYear.DataBind();
                    // Preselects the current fiscal year, for example with first month 4 in month
                    // 2 of year Y this gives "(Y-1)-Y". The text has to match an FYear value from
                    // pdate.
                    string strFisYear = GetFiscalYear(System.DateTime.Now, int.Parse(FirstMonth));
                    ddlYear.SelectedValue = strFisYear;

                    Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                    ddlMonth.DataSource = objGen.FillCombo(ConnectionString, "", Query);
                    ddlMonth.DataTextField = "monthname";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    // Preselects the current calendar month by its number as text, which relies on
                    // the pdate "month" values being plain numbers.
                    ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // The recent-report id is the text after the last underscore of
                        // DisplayRecent, for example "abc_42" gives "42". If several rows come
                        // back, the last row's criteria and parameters win.
                        dr = objGen.SearchRecentRecord(ConnectionString, Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        while (dr.Read())
                        {
                            lblRecentCriteria.Text = dr["criteria"].ToString();
                            RecentReportParameter = dr["parameter"].ToString();
                        }
                        dr.Close();
                        // Called directly so that a recent report shows its results on first load
                        // without a click. RecentReportParameter is already set, so the replay
                        // path runs.
                        btnDisplay_Click(sender, e);
                    }
                }
                catch (OdbcException dbEx)
                {
                    exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Page_Load()", dbEx.ToString());
                }
            }
        }
        /// <summary>
        /// Builds a seven-parameter prMonthlyPlanAchive call, either from the saved recent
        /// parameters or from the current selections. It runs the call and binds the three result
        /// tables to the three grids. It also stores the DataSet and the Excel HTML in session for
        /// later requests. If the placeholder salesman is selected, it clears the grids and hides
        /// the export and favourite buttons instead.
        /// </summary>
        protected void btnDisplay_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMessage.Text = "";
            string strArea = "";
            string strAreaName = "";
            try
            {
                conn = new OdbcConnection(ConnectionString);
                conn.Open();
                if (RecentReportParameter != "")
                {
                    execString = "exec prMonthlyPlanAchive ?,?,?,?,?,?,?";
                    OdbcCommand tempcmd = new OdbcCommand(execString, conn);
                    // Drops the outer quotes and splits on "','", which reverses the execStmt
                    // format. For example, "'5','12',''" yields 5, 12 and an empty string, each
                    // bound in order to one "?".
                    foreach (string value in RecentReportParameter.Substring(1, RecentReportParameter.Length - 2).Split(new string[] { "','" }, StringSplitOptions.None))
                        tempcmd.Parameters.AddWithValue("?", value);
                    da = new OdbcDataAdapter(tempcmd);
                }
                else
                {
                    // Any real salesman is accepted. Only the placeholder built in Page_Load is
                    // rejected.
                    if (ddlUserList.SelectedItem.ToString() != "Select " + lblName.Text.Substring(0, lblName.Text.Length - 2))
                    {
                        execString = "exec prMonthlyPlanAchive ?,?,?,?,?,?,?";
                        OdbcCommand cmd = new OdbcCommand(execString, conn);
                        // With no area picked, the user's own area from session is used and
                        // nothing is added to the criteria text. An explicit area is also recorded
                        // by name in that text.
                        if (txtAreaID.Text == "")
                            strArea = (string)Session["UserAreaID"];
                        else
                        {
                            strArea = txtAreaID.Text;
                            execStmtCriteria = execStmtCriteria + "AREA:" + txtAreaName.Text;
                        }
                        // Kept in session for btnAddFavourite_Click, which copies it into the
                        // favourite's selection entry.
                        Session["strCmd"] = "AREA:" + strArea + " ITEMTYPE:";
                        // ODBC placeholders are positional, so the parameters must be added in
                        // this exact order: salesman, area, division, month, year, customer class,
                        // brand.
                        cmd.Parameters.AddWithValue("?", ddlUserList.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("?", strArea);


                        // An empty division selection in session is sent as an empty string. A
                        // non-empty one is also appended to strCmd and to the criteria text.
                        if (Session["SelDevision"].ToString() == "")
                            cmd.Parameters.AddWithValue("?", "");
                        else
                        {
                            Session["strCmd"] = Session["strCmd"] + Session["SelDevision"].ToString();
                            execStmtCriteria = execStmtCriteria + ", DIVISION:" + Session["Devision"].ToString();
                            cmd.Parameters.AddWithValue("?", Session["SelDevision"].ToString());
                        }

                        cmd.Parameters.AddWithValue("?", ddlMonth.SelectedValue);
                        cmd.Parameters.AddWithValue("?", ddlYear.SelectedValue.ToString());
                        // Index 0 is the "All ..." item inserted in
                        // ddlUserList_SelectedIndexChanged, which is sent as an empty string
                        // meaning no filter. The brand list below follows the same rule.
                        if (ddlCustomerClass.SelectedIndex != 0)
                        {
                            cmd.Parameters.AddWithValue("?", ddlCustomerClass.SelectedValue.ToString());
                            execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustomerClass.SelectedItem.ToString();
                        }
                        else
                            cmd.Parameters.AddWithValue("?", "");
                        if (ddlBrand.SelectedIndex != 0)
                        {
                            cmd.Parameters.AddWithValue("?", ddlBrand.SelectedValue.ToString());
                            execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
                        }
                        else
                            cmd.Parameters.AddWithValue("?", "");
                        // Looks up the area's display name for the favourite title and the Excel
                        // header. A missing row gives an empty name.
                        OdbcCommand areacmd = new OdbcCommand("select name from subgroupmaster where id = ?", conn);
                        areacmd.Parameters.AddWithValue("?", strArea);
                        object areaCmdResult = areacmd.ExecuteScalar();
                        strAreaName = areaCmdResult != null ? areaCmdResult.ToString() : string.Empty;
                        Session["rptCriteria"] = "Area :" + strAreaName;

                        lblRecentCriteria.Text = "";
                        // Serialises the bound values in parameter order, for example values 5, 12
                        // and "" give "'5','12',''". The replay branch parses this same format.
                        execStmt = "'" + string.Join("','", cmd.Parameters.Cast<OdbcParameter>().Select(p => p.Value)) + "'";
                        Session["ProcedureName"] = "prMonthlyPlanAchive";
                        string strMenuId1 = Session["SubMenu"].ToString();
                        // Records this run as a recent report under the key "prMonthlyPlanAchive_"
                        // plus the current submenu id. It stores the quoted parameter list and the
                        // criteria text so the run can be replayed later.
                        objGen.InsertRecentReport(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strMenuId1, execStmt, execStmtCriteria, "");

                        da = new OdbcDataAdapter(cmd);
                    }
                    else
                    {
                        lblErrorMessage.Text = "Please select valid " + lblName.Text.Substring(0, lblName.Text.Length - 2) + ".";
                        dgMonthlyPlanAchive.DataSource = null;
                        dgMonthlyPlanAchive.DataBind();

                        dgTable1.DataSource = null;
                        dgTable1.DataBind();

                        dgTable2.DataSource = null;
                        dgTable2.DataBind();

                        btnExcel.Visible = false;
                        btnAddFavourite.Visible = false;
                    }
                }             
                
                // execString is only set by the two branches that built a command. With the
                // placeholder salesman it stays empty and nothing is executed.
                if (!string.IsNullOrEmpty(execString))
                {
                    Session["ErrorPosition"] = "After EXEC prMonthlyPlanAchive";
                    // A timeout of 0 makes ADO.NET wait indefinitely for the procedure.
                    da.SelectCommand.CommandTimeout = 0;
                    ds = new DataSet();
                    da.Fill(ds);
                    // The whole result set is kept in session for later requests.
                    Session["prMonthlyPlanAchive"] = ds;

                    // The procedure's result tables are used in order: table 0 for the main grid,
                    // then table 1 and table 2 for the other two grids.
                    dgMonthlyPlanAchive.DataSource = ds.Tables[0];
                    dgMonthlyPlanAchive.DataBind();

                    dgTable1.DataSource = ds.Tables[1];
                    dgTable1.DataBind();

                    dgTable2.DataSource = ds.Tables[2];
                    dgTable2.DataBind();

                    // The Excel HTML is built now and kept in session, so btnExcel_Click can
                    // export without running the procedure again.
                    excelHtml = Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], "MonthlyPlanAchieve", ddlUserList.SelectedItem.ToString(), strAreaName, ds);

                    Session["prMonthlyPlanAchive1"] = excelHtml;
                    btnExcel.Visible = true;
                    btnAddFavourite.Visible = true;
                }
            }
            catch (OdbcException dbEx)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnDisplay_Click()", dbEx.ToString());
            }
            finally
            {
                // conn is the page field opened at the top of this method, closed here on success
                // and on database errors alike.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Formats only data rows, skipping the header and footer. The first cell is title-cased
        /// and cells 1 to 4 are right-aligned, so each row needs at least five columns.
        /// </summary>
        protected void dgMonthlyPlanAchive_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            try
            {
                if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
                {
                    string strState = e.Item.Cells[0].Text;

                    if (!string.IsNullOrEmpty(strState))
                    {
                        try
                        {
                            e.Item.Cells[0].Text = ToCamelCase(strState);
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :dgMonthlyPlanAchive_ItemDataBound()", ex.ToString());
                        }
                    }

                    e.Item.Cells[1].CssClass = "text-right";
                    e.Item.Cells[2].CssClass = "text-right";
                    e.Item.Cells[3].CssClass = "text-right";
                    e.Item.Cells[4].CssClass = "text-right";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :dgMonthlyPlanAchive_ItemDataBound()", ex.ToString());
            }
        }
        /// <summary>
        /// Same formatting as the main grid, for the two-column third grid: title-cased first cell
        /// and right-aligned second cell.
        /// </summary>
        protected void dgTable2_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            try
            {
                if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
                {
                    string strSaleType = e.Item.Cells[0].Text;
                    if (!string.IsNullOrEmpty(strSaleType))
                    {
                        try
                        {
                            e.Item.Cells[0].Text = ToCamelCase(strSaleType);
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("MonthlyPlanAchive.aspx.cs :dgMonthlyPlanAchive_ItemDataBound()", ex.ToString());
                        }
                    }
                    e.Item.Cells[1].CssClass = "text-right";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :dgTable2_ItemDataBound()", ex.ToString());
            }
        }
        /// <summary>
        /// Upper-cases the first letter of each space-separated word and lower-cases the rest. Runs
        /// of spaces collapse to one, so "NORTH  ZONE" becomes "North Zone". Null or empty input is
        /// returned unchanged.
        /// </summary>
        protected string ToCamelCase(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            string[] words = input.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            return string.Join(" ", words.Select(word =>
                char.ToUpper(word[0]) + word.Substring(1).ToLower()));
        }
        /// <summary>
        /// Builds one HTML string that Excel opens as a sheet. A title block spans the column count
        /// of the first table. Then, for each table, it writes a spacer row, an area row (skipped
        /// for the third table), a header row and the data rows. The four styles come from session
        /// and are wrapped in double quotes so they can be placed directly as style attribute
        /// values.
        /// </summary>
        public string Export_Master_Excel(string companyName, string ReportTitle, string UserName, string areaName, DataSet oDS)
        {
            string mainHeaderStyle = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
            string headingHeaderStyle = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
            string tdStyle = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
            string totalStyle = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
            StringBuilder strHTMLBuilder = null;
            try
            {
                strHTMLBuilder = new StringBuilder();
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                //-------------Start HTML table--------------------------

                strHTMLBuilder.Append("<table>");

                //-------------MAIN HEADING SECTION--------------------------
                strHTMLBuilder.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + mainHeaderStyle.ToString() + ">" + ReportTitle + "</TD></tr>");
                // Every title row spans the first table's column count, so the heading width
                // follows that table even when later tables are wider.
                strHTMLBuilder.Append("<tr><TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">" + companyName + "</FONT>");
                strHTMLBuilder.Append("</TD></tr>");
                strHTMLBuilder.Append("<tr><TD style=\"text-align:center;\" colspan=" + oDS.Tables[0].Columns.Count + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" size=\"2\">UserName: " + UserName + " Area: " + areaName + "  </FONT>");
                strHTMLBuilder.Append("</TD></tr></table>");

                // Each result table is written as its own bordered table, one after another in the
                // same document.
                for (int j = 0; j < oDS.Tables.Count; j++)
                {
                    //--------------Data section-------------------
                    strHTMLBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                    

                    strHTMLBuilder.Append("<tr><td colspan='" + oDS.Tables[j].Columns.Count + "'></td></tr>");
                    // The third table, at index 2, gets no area caption row. The caption row
                    // leaves the first column empty and spans the remaining columns.
                    if (j != 2)
                    {
                        strHTMLBuilder.Append("<tr><td></td><td width ='30px' style=\"color:#FFF;font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;text-align:center;\" colspan='" + (oDS.Tables[j].Columns.Count - 1) + "'> " + areaName + " </td></tr>");
                    }

                    strHTMLBuilder.Append("<tr style=" + headingHeaderStyle.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                    {
                        //column contains ADD/MINUS total is set in remarks column while sql script
                        strHTMLBuilder.Append("<td style=" + tdStyle.ToString().Replace("text-align :right", "text-align :left") + ">" + (oDS.Tables[j].Columns[i].ColumnName.ToString().Contains("+/-") ? "ADD/MINUS" : oDS.Tables[j].Columns[i].ColumnName.ToString()) + "</td>");
                    }
                    strHTMLBuilder.Append("</tr>");

                    //-----------------DATA---------------------------    
                    for (int row = 0; row <= oDS.Tables[j].Rows.Count - 1; row++)
                    {
                        strHTMLBuilder.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                        for (int col = 0; col <= oDS.Tables[j].Columns.Count - 1; col++)
                        {
                            bool Result = IsNumeric(oDS.Tables[j].Rows[row][col].ToString());
                            // Every cell of a row whose first column is exactly "TOTAL" uses the
                            // total style, whatever the cell's content.
                            string stateWise = oDS.Tables[j].Rows[row][0].ToString();
                            if (stateWise == "TOTAL")
                            {
                                strHTMLBuilder.Append("<td style=" + totalStyle.ToString() + "><font color='white'><b>" + oDS.Tables[j].Rows[row][col].ToString() + "</b></font></td>");
                            }
                            else if (Result == true)
                            {
                                // Numeric cells are written unchanged and right-aligned. Other
                                // cells are title-cased and left-aligned, and DBNull becomes an
                                // empty cell.
                                strHTMLBuilder.Append("<td align=right>" + oDS.Tables[j].Rows[row][col].ToString() + "</td>");
                            }
                            else
                            {
                                string strSaleType = oDS.Tables[j].Rows[row][col] != DBNull.Value ? oDS.Tables[j].Rows[row][col].ToString() : "";
                                string convertedStrSaleType = "";
                                if (!string.IsNullOrEmpty(strSaleType))
                                {
                                    convertedStrSaleType = ToCamelCase(oDS.Tables[j].Rows[row][col].ToString());
                                }
                                strHTMLBuilder.Append("<td align=left>" + convertedStrSaleType + "</td>");
                            }
                        }
                        strHTMLBuilder.Append("</tr>");
                    }
                }
                strHTMLBuilder.Append("</table>");
            }
            catch (OdbcException dbEx)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :Export_Master_Excel ()", dbEx.ToString());
            }

            //-------------- Return the HTML-----------------------
            return strHTMLBuilder.ToString();
        }
        /// <summary>
        /// Returns true when the text parses as an int or, failing that, as a double under the
        /// current culture. For example, "12" is true, "3.5" falls through to the double parse and
        /// is true, and "" or "abc" are false.
        /// </summary>
        static bool IsNumeric(string NDays)
        {

            bool result;
            int TemInt;
            result = int.TryParse(NDays, out TemInt);
            if (result == false)
            {
                double TemDbl;
                result = double.TryParse(NDays, out TemDbl);
            }

            return (result);
        }
        /// <summary>
        /// Writes the HTML kept from the last Display run to a file under the page's folder, then
        /// opens that file in a new browser window. The name is the user name,
        /// "_MonthlyPlanAchieve_", a timestamp (four-digit year, short month name, day, 12-hour
        /// clock hour, minutes, seconds) and the configured extension.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strExcelFileName = string.Empty;
            string strFilePath = string.Empty;
            string strExt = string.Empty;

            Session["ErrorLocation"] = "Error in MonthlyPlanAchive.aspx.cs :btnExcel_Click()";
            Session["ErrorPosition"] = "Before Export()";

            try
            {
                strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                strExcelFileName = Session["UserName"] + "_MonthlyPlanAchieve_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExt;

                string strHTMLContent = string.Empty;
                strHTMLContent = (string)Session["prMonthlyPlanAchive1"];
                Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

                // MapPath resolves the bare file name against this page's directory, so the
                // relative name that window.open uses below points to the same file.
                strFilePath = Server.MapPath(strExcelFileName);
                exp.AddExcelObject(strFilePath, strHTMLContent, strExt);

                string strScript = "<script language=JavaScript>window.open('" + strExcelFileName + "', 'Monthly Plan Achieve','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Registering under a fixed key means at most one open-window script is emitted
                // per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
            catch (OdbcException dbEx)
            {
                exp.WriteToLog("MonthlyPlanAchive.aspx.cs :btnExcel_Click()", dbEx.ToString());
            }
        }
        /// <summary>
        /// Opens AddFavouriteReport.aspx in a popup for this report, with control id 524. fvId,
        /// made of the user id plus a timestamp, keys the session entries saved here, such as the
        /// selection copied from strCmd. The title and report head come from rptCriteria, which
        /// btnDisplay_Click sets, and commas in the title become spaces.
        /// </summary>
        protected void btnAddFavourite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strId = "524";
            string strSelection = "";
            string strReportHead = "";
            string rowGrp = "Monthly Plan Achieve For " + ((string)Session["rptCriteria"]).Replace(',', ' ');
            string fvTimestamp;
            string fvId;
            string url;
            string strArguments;
            DateTime dt = System.DateTime.Now;
            DateTime df = DateTime.Parse(dt.ToString());
            fvTimestamp = Convert.ToString(df.ToString("yyyyMMMddhhmmss"));
            fvId = Session["UserId"] + fvTimestamp;
            Session["fvrowGrp" + fvId] = "";
            strSelection = "";
            strReportHead = "WISE: CRITERIA:" + Session["rptCriteria"];
            Session["strSql"] = "";
            Session["selection" + fvId] = (string)Session["strCmd"];
            // Each query value is URL-encoded. The selection value is additionally wrapped in
            // literal single quotes outside the encoding.
            url = "AddFavouriteReport.aspx?ControlId=" + HttpUtility.UrlEncode(strId) + "&RptTitle=" + HttpUtility.UrlEncode(rowGrp) + "&selection='" + HttpUtility.UrlEncode(strSelection) + "'&ReportHead=" + HttpUtility.UrlEncode(strReportHead) + "&ID=" + HttpUtility.UrlEncode(fvId);
            // The whole URL is JavaScript-string-encoded so it fits inside the double-quoted
            // location assignment, and the script is written straight into the response.
            strArguments = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";mywin.focus();</script>";
            Response.Write(strArguments);
        }
        /// <summary>
        /// Returns the fiscal year as "start-end". For example, with firstmonth 4, month 2 of year
        /// Y gives "(Y-1)-Y", and month 4 or later gives "Y-(Y+1)".
        /// </summary>
        private string GetFiscalYear(DateTime date, int firstmonth)
        {

            if (date.Month < firstmonth)
            {
                return (int.Parse(date.ToString("yyyy")) - 1).ToString() + "-" + date.ToString("yyyy");
            }
            else
            {
                return date.Year.ToString() + "-" + (int.Parse(date.ToString("yyyy")) + 1).ToString();
            }
        }
        /// <summary>
        /// Refills the customer class and brand lists for the chosen salesman. If the placeholder
        /// is selected, the session UserId is used instead. Each list gets an "All ..." item at
        /// index 0, which btnDisplay_Click treats as no filter.
        /// </summary>
        protected void ddlUserList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string Query = "";
            string strUserId = "";
            if (ddlUserList.SelectedIndex > 0)
            {
                strUserId = ddlUserList.SelectedValue.ToString();
            }
            else
            {
                strUserId = (string)Session["UserId"];
            }

            // Populate Customer Class
            DataTable dt = new DataTable();
            // Lists the distinct customer classes of the customers that fnGetCustomersOnly returns
            // for the user.
            Query = "select distinct customerclassid, customerclass from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly(?)) as Customers on PCustomer.CustomerId = Customers.CustId order by customerclass";
            
            using (OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
            {
                OdbcCommand cmd = new OdbcCommand(Query, conn);
                cmd.Parameters.AddWithValue("?", strUserId);
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                // Fill opens the closed connection itself and closes it afterwards, and the using
                // block disposes it.
                da.Fill(dt);
            }

            ddlCustomerClass.DataSource = dt;
            ddlCustomerClass.DataTextField = "customerclass";
            ddlCustomerClass.DataValueField = "customerclassid";
            ddlCustomerClass.DataBind();
            ddlCustomerClass.Items.Insert(0, "All " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));

            // Without an item classification criterion in session, brands come from every division
            // of the user's customers. Otherwise that criterion, with double quotes turned into
            // single quotes, is appended as extra SQL text to the WHERE clause.
            if ((string)Session["ItemClassificationCriteria"] == "")
            {
                Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser(?)) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
            }
            else
            {
                Query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser(?)) as Divisions where pitem.DIVISIONID = Divisions.DivId and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by brandsequence";
            }

            DataTable dtBrand = new DataTable();
            using (OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]))
            {
                OdbcCommand cmd = new OdbcCommand(Query, conn);
                cmd.Parameters.AddWithValue("?", strUserId);
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.Fill(dtBrand);
            }

            ddlBrand.DataSource = dtBrand;
            ddlBrand.DataTextField = "brand";
            ddlBrand.DataValueField = "brandid";
            ddlBrand.DataBind();
            // The "All" text is the brand label minus its last two characters, matching the
            // placeholder style used for the other lists.
            ddlBrand.Items.Insert(0, "All " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
        }
    }
}
