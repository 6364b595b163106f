/*
 * Builds an audit log report page on which the user picks a user, a date range and optional IP
 * address and action filters, then runs the stored procedure prFetchAuditLogReport in summary mode
 * ('0') or detail mode ('1'). Go fills the short grid and stores its result in Session["ds"];
 * Detail Log opens its own ODBC connection, fills the full grid and stores its result in
 * Session["dsDetail"]. The paging handlers and the Excel and text exports read those session
 * datasets back, so a search must run before paging or exporting. The radio list picks which of
 * the two datasets an export uses.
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

public partial class AuditLogReport : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    Report rpt=new Report();
    /// <summary>
    /// Holds the filter text and is then overwritten with the whole exec statement. ASP.NET creates
    /// a new page object for each request, so this field starts empty on every postback and filters
    /// do not pile up across searches.
    /// </summary>
    string whereClause = "";
    DistributorClass dmDistributor = new DistributorClass();
    string query = "";
    /// <summary>
    /// Page counts and row counts copied from session by the navigation handlers. The plain names
    /// serve the detail grid and the Short names serve the summary grid.
    /// </summary>
    Int32 Oldds, PageCount, OlddsShort, PageCountShort;
    /// <summary>
    /// The excel fields hold the session style strings wrapped in double quotes by fetchExcelCss,
    /// ready to use as style attribute values.
    /// </summary>
    string strConn,strLoginId,excelHeader,excelTitle,excelTD,excelTotal,excelMainHeader;
    Int32 intUserType;
    /// <summary>
    /// Filled only on the first load, to find out whether the FileExtension setting exists.
    /// </summary>
    int intFileExtensionCount;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The script disables the button to stop a second submit and then fires the postback
        // itself. A browser does not post a disabled button, so without the explicit postback
        // reference the click would never reach the server.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnDetailLog.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDetailLog, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        lblErrorMsg.Text = "";
        // Both session values must be set at login. The int cast unboxes LoginType, so the key
        // must hold a boxed int.
        strLoginId = (string)(Session["LoginId"]);
        intUserType = (int)(Session["LoginType"]);
        if (!Page.IsPostBack)
        {
            // Makes sure a FileExtension row exists in Settings, with 'xlsx' as the default.
            // Export_Click later reads that row's Name to choose the workbook extension.
            intFileExtensionCount = Convert.ToInt32(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from Settings where id='FileExtension'"));
            if (intFileExtensionCount == 0)
            {
                query = string.Empty;
                query = "insert into Settings(Id,Name)values('FileExtension','xlsx')";
                cmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            // Both dates default to today in the dd-MMM-yyyy form that the date validation
            // expects.
            txtFromDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
            txtToDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
            fillCombo();
            navigatorSetting(false);
            navigatorSettingShort(false);

            // A positive RowCount in session sets the detail grid's page size, while the summary
            // grid always shows 4 rows per page. A missing value converts to 0, which turns paging
            // off on both grids.
            Int32 intRowCnt = Convert.ToInt32(Session["RowCount"]);
            if (intRowCnt > 0)
            {
                dgAuditLog.AllowPaging = true;
                dgAuditLog.PageSize = intRowCnt;
                dgShortAuditLog.AllowPaging = true;
                dgShortAuditLog.PageSize = 4;
            }
            else
            {
                dgAuditLog.AllowPaging = false;
                dgShortAuditLog.AllowPaging = false;
            }
        }
        // Expiry in the past and no-cache stop the browser from showing a stored copy of the
        // report, so going back reloads the page from the server.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a SQL string literal; for example
    /// O'Neil becomes O''Neil. A null value becomes an empty string.
    /// </summary>
    private string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    /// <summary>
    /// Fills the user list with users of types 1, 2, 6 and 0 who are among the logged-in user's
    /// children as returned by fngetUserChildren. For login types 0 and 1, every type 6 user is
    /// added through a union. The list is ordered by Name and the logged-in user is selected by
    /// default. Only ODBC errors are caught and logged.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            query = @"UserMaster where type in (1,2,6,0) and id in(select usercode from fngetUserChildren('"+SqlText((string)Session["UserId"])+"')) ";

            if (intUserType == 1 || intUserType == 0)
            {
                query = query + " union select * from UserMaster where type in (6) ";
            }
            query = query + @" order by Name ";
            ddlUserName.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], query);
            ddlUserName.DataTextField = "Name";
            ddlUserName.DataValueField = "id";
            ddlUserName.DataBind();
            // If the logged-in user's id is not in the bound list, setting SelectedValue throws,
            // and that is not an OdbcException.
            ddlUserName.SelectedValue = (string)(Session["UserId"]);
        }
        catch (OdbcException Excep)
        {
            exp.WriteToLog("AuditLogReport.aspx.cs :fillCombo()", Excep.ToString());
        }
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    private void navigatorSettingShort(bool bVal)
    {
        dgShortCentreNav.Visible = bVal;
        dgShortLeftNav.Visible = bVal;
        dgShortRightNav.Visible = bVal;
    }

    /// <summary>
    /// Runs the summary search: it shows the short grid, hides the detail grid, validates the
    /// dates, builds the stored procedure call in summary mode, binds page one and stores the
    /// dataset for paging and export.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        dgShortAuditLog.Visible = true;
        rowSummary.Visible = true;
        rowNav.Visible = true;
        dgAuditLog.Visible = false;
        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before Select User";
        try
        {
            // The timestamp is stored now so an export made later shows when the search ran.
            // Export_To_Excel clears it after use.
            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            // Both dates are needed, as both are parsed further down.
            if (txtFromDate.Text != "" && txtToDate.Text != "")
            {
                bool blnFromDate = true;
                bool blnToDate = true;
                // An 11-character date, with a two-digit day, is checked against dd-MMM-yyyy. Any
                // other length, such as a 10-character one-digit-day form, is checked against
                // d-MMM-yyyy.
                if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
                {
                    blnFromDate = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                }
                else if (txtFromDate.Text != "")
                {
                    blnFromDate = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                }
                if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
                {
                    blnToDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                }
                else if (txtToDate.Text != "")
                {
                    blnToDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                }
                if (blnFromDate && blnToDate != false)
                {
                    // Equal dates pass, so a one-day report is allowed. When To is earlier than
                    // From, both grids are emptied and the method returns before any query runs.
                    if (txtFromDate.Text != "" && txtToDate.Text != "" &&
                        Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
                    {
                        lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
                        dgAuditLog.DataSource = null;
                        dgAuditLog.DataBind();
                        dgShortAuditLog.DataSource = null;
                        dgShortAuditLog.DataBind();
                        return;
                    }
                    // The criteria line is shown in the export header, for example " User Name = "
                    // followed by the selected user's display text.
                    Session["criteriaClause"] = " User Name = " + ddlUserName.SelectedItem.Text;
                    DateTime FromDate = DateTime.Parse(txtFromDate.Text);
                    DateTime Todate = DateTime.Parse(txtToDate.Text);
                    
                    // The IP filter matches the typed text anywhere in the address because of the
                    // % signs on both sides. The action filter matches the selected action's text
                    // anywhere in LogOfChanges. Index 0 is taken as no action filter.
                    if (txtIpAddress.Text != "")
                    {
                        whereClause = whereClause + " and AuditTrail.IPAddress Like '%" + SqlText(txtIpAddress.Text) + "%'";
                    }
                    if (ddlAction.SelectedIndex != 0)
                    {
                        whereClause = whereClause + " and AuditLog.LogOfChanges Like '%" + SqlText(ddlAction.SelectedItem.Text) + "%'";
                    }
                    // The arguments are the caller's UserId, the selected user, the
                    // include-children flag, the two dates as yyyy-MM-dd, the show-all flag, the
                    // filter text and '0' for summary mode. Booleans concatenate as True or False.
                    // The filter is passed as one string literal, so its own quotes are doubled;
                    // for example the fragment Like '%10.%' is sent as Like ''%10.%''.
                    whereClause = "exec prFetchAuditLogReport'" + SqlText((string)Session["UserId"]) + "','" + SqlText(ddlUserName.SelectedValue) + "','" + chkIsChild.Checked + "','" + FromDate.ToString("yyyy-MM-dd") + "','" + Todate.ToString("yyyy-MM-dd") + "','"+chkShowAllUsers.Checked+"','" + SqlText(whereClause) + "','0'";
                    // Resets to the first page because a new result may have fewer pages than the
                    // page that was showing.
                    dgShortAuditLog.CurrentPageIndex = 0;
                    dgShortAuditLog.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                    dgShortAuditLog.DataBind();
                    // The summary navigator appears only when rows came back. The detail navigator
                    // stays hidden because the detail grid is not visible here.
                    if (dgShortAuditLog.Items.Count != 0)
                    {
                        navigatorSettingShort(true);
                        navigatorSetting(false);
                        btnDetailLog.Visible = true;
                    }
                    else
                    {
                        navigatorSettingShort(false);
                        navigatorSetting(false);
                    }
                    Session["ErrorPosition"] = "Before Search";
                    // Runs the same statement a second time and keeps that result in session.
                    // BindGrid and the exports read it from there.
                    Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                    Export.Visible = true;
                    Text.Visible = true;
                    lblErrorMsg.Text = "";
                    // Enables the summary option of the export choice, now that Session["ds"]
                    // holds data.
                    radioButtonLog.Items[0].Enabled = true;
                }
                else
                {
                    lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                }
            }
            else
            {
                lblErrorMsg.Text = "Date Should not be blank.";
            }
        }
        catch (OdbcException Excep)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", Excep.ToString());
        }
    }
    /// <summary>
    /// Rebinds both grids from the session datasets after a page index change. If a key is unset,
    /// the cast yields null and that grid binds with no rows.
    /// </summary>
    private void BindGrid()
    {
        dgShortAuditLog.DataSource = (DataSet)(Session["ds"]);
        dgShortAuditLog.DataBind();
        dgAuditLog.DataSource = (DataSet)(Session["dsDetail"]);
        dgAuditLog.DataBind();
    }
    /// <summary>
    /// CommandArgument must hold a boxed int page index. After rebinding, the handler stores the
    /// page index, the page count, the rows on the current page and Pages, the page count times
    /// those rows. For example, 5 pages with 20 rows on the current page gives 100, but a last page
    /// of 7 rows gives 35.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndex"] = dgAuditLog.CurrentPageIndex;
        Session["AuditLogPgCount"] = dgAuditLog.PageCount;
        Session["OldDataSet"] = dgAuditLog.Items.Count;
        PageCount = Convert.ToInt32(Session["AuditLogPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as the left navigator. The three detail handlers differ only in which control
    /// raises the command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndex"] = dgAuditLog.CurrentPageIndex;
        Session["AuditLogPgCount"] = dgAuditLog.PageCount;
        Session["OldDataSet"] = dgAuditLog.Items.Count;
        PageCount = Convert.ToInt32(Session["AuditLogPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as the left navigator, storing the detail grid's paging state under the non-Short
    /// session keys.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndex"] = dgAuditLog.CurrentPageIndex;
        Session["AuditLogPgCount"] = dgAuditLog.PageCount;
        Session["OldDataSet"] = dgAuditLog.Items.Count;
        PageCount = Convert.ToInt32(Session["AuditLogPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Writes the chosen dataset to a file under a name built from the user name and the current
    /// time, deletes any existing file with that name, and registers a popup script that opens the
    /// file. Session["IsExcel"] must be set, since ToString is called on it.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string ExcelFile = string.Empty, filepathname = string.Empty;
        string elExtension = string.Empty;
        bool IsexcelObject = false;
        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click";
        string rptTitle = "Audit Log Report";
        string fname = "";
        try
        {
            // True selects the workbook path through Export.GenerateExcelUsingExcelObject. False
            // selects the path that writes HTML table markup into a .xls file.
            IsexcelObject = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsexcelObject)
            {
                fname = string.Empty;
                string filenamepath = string.Empty;
                ExcelFile = string.Empty;

                // Reads the extension seeded in Page_Load, so the workbook name ends in xlsx
                // unless the setting was changed.
                elExtension = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");

                // The timestamp has no separators, and the name reads like UserName_AuditLog_
                // followed by the timestamp and the extension.
                ExcelFile = (string)(Session["UserName"]) + "_AuditLog_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + elExtension;
                string filePath = Server.MapPath(@"~/ManualExcelsheet");
                filepathname = System.IO.Path.Combine(filePath, ExcelFile);
                if (System.IO.File.Exists(filepathname))
                {
                    System.IO.File.Delete(filepathname);
                }
                // The browser opens the file by this relative URL, while the server writes it at
                // the mapped physical path built above.
                filenamepath = "ManualExcelsheet/" + ExcelFile;
                // Index 0 exports the summary dataset and index 1 exports the detail dataset. With
                // no option selected, no file is written but the popup script is still registered.
                if (radioButtonLog.SelectedIndex == 0)
                {
                    exp.GenerateExcelUsingExcelObject((DataSet)(Session["ds"]), filepathname, (string)(Session["CompName"]), rptTitle, "", "", (string)(Session["criteriaClause"]), true, true, string.Empty);
                }
                if (radioButtonLog.SelectedIndex == 1)
                {
                    exp.GenerateExcelUsingExcelObject((DataSet)(Session["dsDetail"]), filepathname, (string)(Session["CompName"]), rptTitle, "", "", (string)(Session["criteriaClause"]), true, true, string.Empty);
                }
                string frm = "<script language=JavaScript>window.open('" + filenamepath + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key means only one such script is registered per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) { ClientScript.RegisterStartupScript(this.GetType(), "clientScript", frm); }
            }
            else
            {
                ExcelFile = (string)(Session["UserName"]) + "_AuditLog_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath of a bare file name resolves against the current page's folder, so the
                // .xls file sits beside this page and the popup can open it by name alone.
                filepathname = Server.MapPath(ExcelFile);
                if (System.IO.File.Exists(filepathname))
                {
                    System.IO.File.Delete(filepathname);
                }
                System.IO.StringWriter sw = new System.IO.StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                if (radioButtonLog.SelectedIndex == 0)
                {
                    fname = Export_To_Excel(ConfigurationSettings.AppSettings["CompName"], rptTitle, "", "", (string)(Session["criteriaClause"]), (DataSet)(Session["ds"]), true, true);
                }
                if (radioButtonLog.SelectedIndex == 1)
                {
                    fname = Export_To_Excel(ConfigurationSettings.AppSettings["CompName"], rptTitle, "", "", (string)(Session["criteriaClause"]), (DataSet)(Session["dsDetail"]), true, true);
                }
                System.IO.StreamWriter excelDoc;
                // AppendText creates the file, since any earlier one was deleted above, and writes
                // the whole markup string as one line.
                excelDoc = System.IO.File.AppendText(filepathname);
                excelDoc.WriteLine(fname);
                excelDoc.Close();
                string popupScript = "<script language=JavaScript>window.open('" + ExcelFile + "','AuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) { ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript); }
            }
        }
        catch (OdbcException Excep) { exp.WriteToLog("btnExportExcel_Click()", Excep.ToString()); }
    }
    /// <summary>
    /// Sends the chosen dataset straight to the browser as a downloadable .txt attachment instead
    /// of saving it on the server. Unlike the Excel export, it passes an empty criteria string.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {
        string FileName = (string)(Session["UserName"]) + "_AuditLog_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt";
        string strReport = "Audit Log Report";
        string FileType = "Text";
        Export cls = new Export();
        // Clearing the response first drops any page markup already buffered, so only the report
        // text is downloaded.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + FileType;
        string scriptstring = "";
        if (radioButtonLog.SelectedIndex == 0)
        {
            scriptstring = cls.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strReport, "", "", "", (DataSet)Session["ds"], true, true);
        }
        if (radioButtonLog.SelectedIndex == 1)
        {
            scriptstring = cls.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strReport, "", "", "", (DataSet)Session["dsDetail"], true, true);
        }
        Response.Write(scriptstring);
        // Response.End stops processing of the request once the text is written, so the page
        // itself is not rendered after the file.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Restores the defaults from the first load, empties both grids and hides the navigators, the
    /// Detail Log button and both export buttons. It disables the detail export option until a
    /// detail search runs again.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtFromDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
        txtToDate.Text = System.DateTime.Today.ToString("dd-MMM-yyyy");
        ddlUserName.SelectedValue = (string)(Session["UserId"]);
        chkIsChild.Checked = false;
        chkShowAllUsers.Checked = false;
        ddlAction.SelectedIndex = 0;
        radioButtonLog.Items[0].Enabled = true;
        txtIpAddress.Text = "";
        dgAuditLog.DataSource = null;
        dgAuditLog.DataBind();
        dgShortAuditLog.DataSource = null;
        dgShortAuditLog.DataBind();
        navigatorSetting(false);
        navigatorSettingShort(false);
        btnDetailLog.Visible = false;
        Export.Visible = false;
        Text.Visible = false;
        radioButtonLog.Items[0].Enabled = true;
        radioButtonLog.Items[1].Enabled = false;
    }
    /// <summary>
    /// Runs the detail search: it hides the summary area and shows the full grid, then checks the
    /// dates as btnGo_Click does. It fills the grid from a stored procedure call in mode '1' over
    /// its own ODBC connection and keeps the dataset in Session["dsDetail"]. If either date fails
    /// validation, the method does nothing further and sets no message.
    /// </summary>
    protected void btnDetailLog_Click(object sender, EventArgs e)
    {
        dgShortAuditLog.Visible = false;
        rowSummary.Visible = false;
        rowNav.Visible = false;
        dgAuditLog.DataSource = null;
        dgAuditLog.DataBind();
        dgAuditLog.Visible = true;
        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        if (txtFromDate.Text != "" && txtToDate.Text != "")
        {
            bool blnFromDate = true;
            bool blnToDate = true;
            if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
            {
                blnFromDate = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else if (txtFromDate.Text != "")
            {
                blnFromDate = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }
            if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
            {
                blnToDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else if (txtToDate.Text != "")
            {
                blnToDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }
            if (blnFromDate)
            {
                if (blnToDate != false)
                {
                    if (txtFromDate.Text != "" && txtToDate.Text != "" &&
                        Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
                    {
                        lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
                        dgAuditLog.DataSource = null;
                        dgAuditLog.DataBind();
                        dgShortAuditLog.DataSource = null;
                        dgShortAuditLog.DataBind();
                        return;
                    }
                    DateTime FromDate = DateTime.Parse(txtFromDate.Text);
                    DateTime Todate = DateTime.Parse(txtToDate.Text);

                    if (txtIpAddress.Text != "")
                    {
                        // Here the IP filter has a % only at the end, so it matches addresses that
                        // begin with the typed text. The summary search matches the text anywhere.
                        whereClause = whereClause + " and AuditTrail.IPAddress Like '" + SqlText(txtIpAddress.Text) + "%'";
                    }
                    if (ddlAction.SelectedIndex != 0)
                    {
                        whereClause = whereClause + " and AuditLog.LogOfChanges Like '%" + SqlText(ddlAction.SelectedItem.Text) + "%'";
                    }
                    DataSet myDS = new DataSet();
                    OdbcConnection myConnection = new OdbcConnection(strConn);
                    try
                    {
                        // With an empty user list, SelectedIndex is -1 and no query runs.
                        if (ddlUserName.SelectedIndex >= 0)
                        {
                            myConnection.Open();
                            whereClause = "exec prFetchAuditLogReport'" + SqlText((string)Session["UserId"]) + "','" + SqlText(ddlUserName.SelectedValue) + "','" + chkIsChild.Checked + "','" + FromDate.ToString("yyyy-MM-dd") + "','" + Todate.ToString("yyyy-MM-dd") + "','" + chkShowAllUsers.Checked + "','" + SqlText(whereClause) + "','1'";
                            OdbcDataAdapter myCommand = new OdbcDataAdapter(whereClause, myConnection);
                            // For an ODBC command, a timeout of 0 means the call waits as long as
                            // the procedure takes.
                            myCommand.SelectCommand.CommandTimeout = 0;
                            myCommand.Fill(myDS, "AUDITLOG");
                            DataView myDataView = new DataView();
                            myDataView = myDS.Tables["AUDITLOG"].DefaultView;
                            // The sort needs an ID column in the result. Without one, setting Sort
                            // throws, and the general catch below logs the error.
                            myDataView.Sort = "ID";
                            dgAuditLog.CurrentPageIndex = 0;
                            dgAuditLog.DataSource = myDataView;
                            dgAuditLog.DataBind();
                            myConnection.Close();
                            if (dgAuditLog.Items.Count != 0)
                            {
                                navigatorSetting(true);
                                navigatorSettingShort(false);
                            }
                            else
                            {
                                navigatorSetting(false);
                                navigatorSettingShort(false);
                            }
                            Session["ErrorPosition"] = "Before Search";
                            // The DataSet is kept, not the sorted view, and BindGrid binds this
                            // DataSet when the detail grid is paged.
                            Session["dsDetail"] = myDS;
                            Export.Visible = true;
                            Text.Visible = true;
                            lblErrorMsg.Text = "";
                            // Enables the detail option of the export choice, now that
                            // Session["dsDetail"] holds data.
                            radioButtonLog.Items[1].Enabled = true;
                        }
                    }
                    catch (Exception Excep)
                    {
                        exp.WriteToLog("AuditLogReport.aspx.cs :DetailLog Operation ", Excep.ToString());
                    }
                    finally
                    {
                        // Closes the connection even when an exception was thrown after Open.
                        if (myConnection.State == ConnectionState.Open)
                        {
                            myConnection.Close();
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// Paging handler for the summary grid. It rebinds both grids through BindGrid and stores the
    /// summary paging state under the Short session keys, with PagesShort as page count times rows
    /// on the current page; for example, 3 pages of 4 rows gives 12.
    /// </summary>
    protected void dgShortLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgShortAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndexShort"] = dgShortAuditLog.CurrentPageIndex;
        Session["AuditLogPgCountShort"] = dgShortAuditLog.PageCount;
        Session["OldDataSetShort"] = dgShortAuditLog.Items.Count;
        PageCountShort = Convert.ToInt32(Session["AuditLogPgCountShort"]);
        OlddsShort = Convert.ToInt32(Session["OldDataSetShort"]);
        Session["PagesShort"] = PageCountShort * OlddsShort;
    }

    /// <summary>
    /// Same steps as the short left navigator, for the centre page links.
    /// </summary>
    protected void dgShortCentreNav_Command(object sender, CommandEventArgs e)
    {
        dgShortAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndexShort"] = dgShortAuditLog.CurrentPageIndex;
        Session["AuditLogPgCountShort"] = dgShortAuditLog.PageCount;
        Session["OldDataSetShort"] = dgShortAuditLog.Items.Count;
        PageCountShort = Convert.ToInt32(Session["AuditLogPgCountShort"]);
        OlddsShort = Convert.ToInt32(Session["OldDataSetShort"]);
        Session["PagesShort"] = PageCountShort * OlddsShort;
    }

    /// <summary>
    /// Same steps as the short left navigator, for the right-hand link.
    /// </summary>
    protected void dgShortRightNav_Command(object sender, CommandEventArgs e)
    {
        dgShortAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["AuditLogPgIndexShort"] = dgShortAuditLog.CurrentPageIndex;
        Session["AuditLogPgCountShort"] = dgShortAuditLog.PageCount;
        Session["OldDataSetShort"] = dgShortAuditLog.Items.Count;
        PageCountShort = Convert.ToInt32(Session["AuditLogPgCountShort"]);
        OlddsShort = Convert.ToInt32(Session["OldDataSetShort"]);
        Session["PagesShort"] = PageCountShort * OlddsShort;
    }
    /// <summary>
    /// A missing session style key concatenates as an empty string, giving an empty quoted value,
    /// so the attribute stays well formed.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" +(string) System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
    }
    /// <summary>
    /// Builds an HTML table string that Excel can open: a title row, a header block with the
    /// generation time, Control, WC and Criteria, then a column-name row and one row per data row.
    /// Tables are written from the last to the first. The finally block clears the session
    /// timestamp, so a later export without a new search shows the current time.
    /// </summary>
    public string Export_To_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        string GeneratedOn = "";
        System.Text.StringBuilder sb = null;
        CName = "";
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            if (System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                GeneratedOn = (string)System.Web.HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                DateTime now = DateTime.Now;
                GeneratedOn = now.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new System.Text.StringBuilder();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table>");
            // The title cell spans as many columns as the first table has, so it covers the grid
            // width of a single-table result.
            sb.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (int k = oDS.Tables.Count - 1; k > -1; k--)
            {
                int defCol = oDS.Tables[k].Columns.Count;
                if (isColumnHeader)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + defCol  + " style=" + excelTitle.ToString() + "> Generated On " + GeneratedOn);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + defCol + " style=" + excelTitle.ToString() + ">" + Control);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + defCol + " style=" + excelTitle.ToString() + ">" + WC);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + defCol + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i1 = 0; i1 <= oDS.Tables[k].Columns.Count - 1; i1++)
                    {
                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                sb.Append("<td style=\"font-size:10pt;align=right;\"> " + oDS.Tables[k].Columns[i1].ColumnName.ToString() + " </td>");
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
                // blnFore, once set, skips every remaining cell of the current row. It is set only
                // in the branches where isColumnHeader is false, when a cell holds GRANDTOTAL or
                // AVAILABILITY.
                for (int j = 0; j <= oDS.Tables[k].Rows.Count - 1; j++)
                {
                    bool blnFore = false;
                    string dt = string.Empty;
                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[k].Columns.Count - 1; i++)
                    {
                        bool blnDate = false;
                        if (!blnFore)
                        {
                            // The numeric check runs first, and only non-empty, non-numeric text
                            // is tried as a date. For example, 42 stays a number, while a value
                            // that parses as a date is rewritten in dd-MMM-yyyy HH:mm:ss form and
                            // left-aligned.
                            bool IsNoB = IsNumeric(oDS.Tables[k].Rows[j][i].ToString());
                            // Reads the row's second column, so every table must have at least two
                            // columns. A value of TOTAL or GRANDTOTAL there marks a footer row,
                            // whose cells are drawn in bold white text.
                            string strFooterCheck = oDS.Tables[k].Rows[j][1].ToString();
                            if (!string.IsNullOrEmpty(oDS.Tables[k].Rows[j][i].ToString()))
                            {
                                if (!IsNoB)
                                {
                                    DateTime date;
                                    bool IsDateTime;
                                    IsDateTime = DateTime.TryParse(oDS.Tables[k].Rows[j][i].ToString(), out date);
                                    if (IsDateTime)
                                    {
                                        dt = date.ToString("dd-MMM-yyyy HH:mm:ss");
                                        blnDate = true;
                                    }
                                }
                            }
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (strFooterCheck == "TOTAL" || strFooterCheck == "GRANDTOTAL")
                                    {
                                        if (IsNoB)
                                        {
                                            sb.Append("<td><font color='white'><b>" + oDS.Tables[k].Rows[j][i].ToString() + "</b></font></td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left><font color='white'><b>" + oDS.Tables[k].Rows[j][i].ToString() + "</b></font></td>");
                                        }

                                    }
                                    else
                                    {
                                        if (IsNoB)
                                        {
                                            sb.Append("<td>" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            if (blnDate)
                                            {
                                                sb.Append("<td align=left>" + dt + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                            // The remaining three branches serve callers that pass false for
                            // isSrno or isColumnHeader. Both calls on this page pass true for
                            // both, so only the branch above writes cells here.
                            if (isSrno && !isColumnHeader)
                            {
                                if (oDS.Tables[k].Columns[i].ColumnName != "GRANDTOTAL")
                                {
                                    string strFooter = oDS.Tables[k].Rows[j][i].ToString();
                                    if (strFooter == "GRANDTOTAL" || strFooter == "AVAILABILITY")
                                    {
                                        blnFore = true;

                                    }
                                    else
                                    {
                                        sb.Append("<td>" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // When isSrno is false, the SL column is left out of the data
                                    // rows.
                                    if (oDS.Tables[k].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td>" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                    }
                                }
                            }
                            if (!isSrno && !isColumnHeader)
                            {
                                if (oDS.Tables[k].Columns[i].ColumnName != "SL" && oDS.Tables[k].Columns[i].ColumnName != "GRANDTOTAL")
                                {
                                    string strFooter = oDS.Tables[k].Rows[j][i].ToString();
                                    if (strFooter == "GRANDTOTAL" || strFooter == "AVAILABILITY")
                                    {
                                        blnFore = true;

                                    }
                                    else
                                    {
                                        sb.Append("<td>" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                    }

                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }
            }
            sb.Append("</table>");
            // Marks the normal end. An OdbcException caught below still returns whatever markup
            // was built so far.
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException)
        {
        }
        finally
        {
            System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return sb.ToString();
    }
    /// <summary>
    /// Tries an int parse first and a double parse second, so "12" and "3.5" count as numeric while
    /// "" and "abc" do not. The double parse follows the current culture, so a value with a
    /// thousands separator such as "1,234" also counts.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool result;
        Int32 i;
        result = int.TryParse(NDays, out i);
        if (!result)
        {
            double i1;
            result = double.TryParse(NDays, out i1);
        }
        return result;
    }
}
