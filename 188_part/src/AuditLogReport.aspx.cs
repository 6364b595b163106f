/*
 * Builds an audit-log report page with two views: a summary grid (dgShortAuditLog) and a detail
 * grid (dgAuditLog), both filtered by date range, user, an IP-address fragment and an action. Go
 * validates the dates and runs prFetchAuditLogReport with a final '0', storing the rows in
 * Session["ds"]. Detail Log runs the same procedure with '1' over a direct ODBC adapter and stores
 * Session["dsDetail"]. The pager handlers and BindGrid rebind both grids from those session
 * datasets, so a search must run before paging. Export_Click and Text_Click write whichever
 * dataset radioButtonLog selects, so item 1 only gives output after Detail Log has run in the
 * session.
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
using System.Data.SqlClient;
using System.IO;
using System.Data.Odbc;
    
public partial class AuditLogReport : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects created per request; the page calls ReturnScaler, ExecuteSQLStmt and
    /// FillDropDown on cmGen, ValidateDate on rpt, WriteToLog and GenerateExcelUsingExcelObject on
    /// exp, and Search on dmDistributor.
    /// </summary>
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    Report rpt = new Report();
    /// <summary>
    /// Starts empty on every request, gathers the optional IP and action filters, then is
    /// overwritten with the complete exec statement that carries those filters as one argument.
    /// </summary>
    private string whereClause = "";
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Oldds and PageCount, and their Short counterparts below, are set only inside the pager
    /// handlers, where they are multiplied into Session["Pages"] and Session["PagesShort"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private int OlddsShort;
    private int PageCountShort;
    private string strConn;
    private string strLoginId;
    
    string query = "";
    /// <summary>
    /// Quoted inline-style strings loaded from session by fetchExcelCss and written as style
    /// attributes by Export_To_Excel.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    /// <summary>
    /// Login type from the session; filldropdown lets types 1 and 0 also see every type-6 user.
    /// </summary>
    private int intUserType;
    
    private int intFileExtensionCount;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // The script disables the button and then calls the postback reference itself, because a
        // disabled button no longer submits the form; this stops a second click while a report is
        // still running.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnDetailLog.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDetailLog, "").ToString());

        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        
        lblErrorMsg.Text = "";
        // Both values must already be in the session; the unboxing cast to int throws if LoginType
        // is missing or holds a different type.
        strLoginId = (string)Session["LoginId"];
        this.intUserType = (int)Session["LoginType"];

        if (this.Page.IsPostBack == false)
        {
            // Seeds a FileExtension row with 'xlsx' when none exists, so the Settings lookup in
            // Export_Click always finds a value.
            intFileExtensionCount = Convert.ToInt32(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from Settings where id='FileExtension'"));
            if (intFileExtensionCount == 0)
            {
                query = string.Empty;
                query = "insert into Settings(Id,Name)values('FileExtension','xlsx')";
                cmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            
            
            // dd-MMM-yyyy gives 11 characters with English month abbreviations, which is the
            // length the date checks treat as the two-digit-day form.
            txtFromDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");

            // The pagers stay hidden until a search returns rows.
            filldropdown();
            navigatorSetting(false);
            navigatorSettingShort(false);
            int intRowCount;
            // A missing RowCount converts to 0, which turns off paging on both grids; a positive
            // value sets the detail page size, while the summary grid always shows 4 rows per
            // page.
            intRowCount = Convert.ToInt32(Session["RowCount"]);
            if (intRowCount > 0)
            {
                dgAuditLog.AllowPaging = true;
                dgAuditLog.PageSize = intRowCount;
                dgShortAuditLog.AllowPaging = true;
                dgShortAuditLog.PageSize = 4;
            }
            else
            {
                dgAuditLog.AllowPaging = false;
                dgShortAuditLog.AllowPaging = false;
            }
        }
        // Sets an absolute expiry one day in the past, a zero expiry and no-cache, so a browser
        // asks for the report again instead of showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    private void filldropdown()
    {
        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {
            // Offers users of types 1, 2, 6 and 0 that fngetUserChildren returns for the logged-in
            // user. The text starts at the table name rather than a select keyword, while the
            // union branch carries its own select *.
            query = "UserMaster where type in (1,2,6,0) and id in(select usercode from fngetUserChildren('" + (string)Session["UserId"] + "')) ";

            // Login types 1 and 0 also get every type-6 user, even outside their hierarchy.
            if (intUserType == 1 || intUserType == 0)
            {
                query += " union select * from UserMaster where type in (6) ";
            }
            query += " order by Name ";
            ddlUserName.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], query);
            ddlUserName.DataTextField = "Name";
            ddlUserName.DataValueField = "id";
            ddlUserName.DataBind();
            // Preselects the logged-in user, whose id must be among the bound values for the
            // setter to accept it.
            ddlUserName.SelectedValue = (string)Session["UserId"];
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("AuditLogReport.aspx.cs :fillCombo()", err.ToString());
        }
    }

    /// <summary>
    /// Shows or hides the three pager controls of the detail grid together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Same as navigatorSetting, but for the pagers of the summary grid.
    /// </summary>
    private void navigatorSettingShort(bool bVal)
    {
        dgShortCentreNav.Visible = bVal;
        dgShortLeftNav.Visible = bVal;
        dgShortRightNav.Visible = bVal;
    }
    /// <summary>
    /// Shows the summary view and hides the detail grid. The handler then validates both dates,
    /// builds the procedure call in mode '0', binds the first page and keeps the full result for
    /// paging and export.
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
            // Header stamp that Export_To_Excel writes as "Generated On" and clears in its finally
            // block.
            Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            bool IsValidFromDate = true, IsValidToDate = true;
            if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
            {
                // An 11-character entry is checked against dd-MMM-yyyy. Any other length, such as
                // 10 characters from a one-digit day, is checked against d-MMM-yyyy.
                if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
                { 
                    IsValidFromDate = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                }
                else if (txtFromDate.Text != "")
                {
                    IsValidFromDate = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                }
                if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
                {
                    IsValidToDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                }
                else if (txtToDate.Text != "")
                {
                    IsValidToDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                }
                // Both dates must pass validation; otherwise only the format message is shown and
                // the grids keep their previous contents.
                if (IsValidFromDate == true && IsValidToDate != false)
                {
                    // Equal dates are accepted; only a To date earlier than the From date is
                    // rejected, and both grids are then cleared.
                    if (txtFromDate.Text != "" && txtToDate.Text != "" && Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
                    {
                        lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
                        dgAuditLog.DataSource = null;
                        dgAuditLog.DataBind();
                        dgShortAuditLog.DataSource = null;
                        dgShortAuditLog.DataBind();

                    }
                    else
                    {
                        // Criteria line that Export_To_Excel prints in the header rows of the
                        // exported file.
                        Session["criteriaClause"] = " User Name = " + ddlUserName.SelectedItem.Text;
                        DateTime dtFromDate = DateTime.Parse(txtFromDate.Text);
                        DateTime dtToDate = DateTime.Parse(txtToDate.Text);

                        // Doubled quote pairs collapse to single quotes when the exec argument is
                        // parsed. For an entry of 10.1 the procedure therefore receives " and
                        // AuditTrail.IPAddress Like '%10.1%'", and any quote the user typed
                        // becomes four quotes here and two there.
                        if (txtIpAddress.Text != "")
                            whereClause = whereClause + " and AuditTrail.IPAddress Like ''%" + txtIpAddress.Text.Replace("'", "''''") + "%''";

                        // Index 0 means no action filter; any other choice matches its display
                        // text anywhere in LogOfChanges.
                        if (ddlAction.SelectedIndex != 0)
                            whereClause = whereClause + " and AuditLog.LogOfChanges Like ''%" + ddlAction.SelectedItem.Text + "%''";

                        // Arguments in order: logged-in user, selected user, include-children
                        // flag, from and to dates as yyyy-MM-dd, show-all flag, extra filter text,
                        // and '0' for summary rows. The checkbox flags are concatenated as True or
                        // False.
                        whereClause = "exec prFetchAuditLogReport'" + (string)Session["UserId"] + "','" + ddlUserName.SelectedValue + "','" + chkIsChild.Checked + "','" + dtFromDate.ToString("yyyy-MM-dd") + "','" + dtToDate.ToString("yyyy-MM-dd") + "','" + chkShowAllUsers.Checked + "','" + whereClause + "','0'";

                        // Returns to the first page, because a new result can have fewer pages
                        // than the index left from an earlier search.
                        dgShortAuditLog.CurrentPageIndex = 0;
                        dgShortAuditLog.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
                        dgShortAuditLog.DataBind();

                        // Items.Count counts only the rows on the current page; zero means no rows
                        // came back, so both pagers and the Detail Log button stay hidden.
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
                        // The procedure runs a second time, and that result is stored as
                        // Session["ds"], the dataset BindGrid and both exports read.
                        Session["ErrorPosition"] = "Before Search";
                        //get all the Detail Log for Export to Excel

                        Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);

                        // Enables both exports and the summary choice in radioButtonLog.
                        this.Export.Visible = true;
                        this.Text.Visible = true;
                        lblErrorMsg.Text = "";
                        this.radioButtonLog.Items[0].Enabled = true;
                    }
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
        catch (OdbcException err)
        {
            // Only an OdbcException is caught and logged here; any other exception leaves this
            // handler.
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", err.ToString());

        }

    }

    /// <summary>
    /// Rebinds both grids from the session on every page change. The detail grid gets the raw
    /// dataset, so it is not the ID-sorted view that btnDetailLog_Click binds first. A missing
    /// session entry binds as null and shows no rows.
    /// </summary>
    private void BindGrid()
    {
        dgShortAuditLog.DataSource = (DataSet)Session["ds"];
        dgShortAuditLog.DataBind();
        dgAuditLog.DataSource = (DataSet)Session["dsDetail"];
        dgAuditLog.DataBind();
    }
    
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int page index; the cast throws for a string or any
        // other type.
        dgAuditLog.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        
        // Keeps the page index, the page count and the row count of the page now shown in the
        // session.
        Session["AuditLogPgIndex"] = dgAuditLog.CurrentPageIndex;
        Session["AuditLogPgCount"] = dgAuditLog.PageCount;
        Session["OldDataSet"] = dgAuditLog.Items.Count;
        PageCount = Convert.ToInt32(Session["AuditLogPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Multiplies the page count by the rows on the current page, for example 5 pages × 10 rows
        // = 50. The product matches the real total only when the current page is full: on a last
        // page of 3 rows it gives 15.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command for the centre pager of the detail grid.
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
    /// Same steps as dgLeftNav_Command for the right pager of the detail grid.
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
    /// Writes the selected dataset in one of two ways and opens the result in a pop-up window.
    /// Session["IsExcel"] picks between a workbook built by GenerateExcelUsingExcelObject under
    /// ManualExcelsheet and an HTML table saved with an .xls extension.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string Extn = string.Empty;
        string Path = string.Empty;
        string Extension = string.Empty;
        bool isExcel = false;
        Session["ErrorLocation"] = "Error in AuditLogReport.aspx.cs :btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click";
        string strHeaderTitle = "Audit Log Report";
        string strExcelString = "";
        try
        {
            // IsExcel must be in the session as text that Convert.ToBoolean accepts, such as True
            // or False; a missing value throws on ToString.
            isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            //generate excel
            if (isExcel)
            {
                strExcelString = string.Empty;
                string strExcelPath = string.Empty;
                Extn = string.Empty;
                // Reads the extension seeded by Page_Load, xlsx unless the Settings row has been
                // changed.
                Extension = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                // Name pattern is UserName_AuditLog_ plus a yyyyMMMddhhmmss timestamp. hh is the
                // 12-hour clock, and two exports by the same user within one second get the same
                // name.
                Extn = (string)Session["UserName"] + "_AuditLog_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))
                            + "." + Extension;
                string strPath = Server.MapPath("~/ManualExcelsheet");
                string strFileName = Extn;
                Path = System.IO.Path.Combine(strPath, strFileName);
                // Deleting an existing file with the same name makes the new export replace it.
                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                }
                // Relative URL of the file, used by window.open below.
                strExcelPath = ("ManualExcelsheet/" + strFileName);
                // Index 0 exports the summary dataset and index 1 the detail dataset; with no
                // selection nothing is written, but the pop-up still opens.
                if (radioButtonLog.SelectedIndex == 0)
                {
                    exp.GenerateExcelUsingExcelObject(((DataSet)Session["ds"]), Path, (string)Session["CompName"], strHeaderTitle, "", "", (string)Session["criteriaClause"], true, true, string.Empty);
                }
                if (radioButtonLog.SelectedIndex == 1)
                {
                    exp.GenerateExcelUsingExcelObject(((DataSet)Session["dsDetail"]), Path, (string)Session["CompName"], strHeaderTitle, "", "", (string)Session["criteriaClause"], true, true, string.Empty);
                }
                
                // Startup script opens the generated file in a window named AuditLog; the key
                // check means it is registered at most once per page.
                System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
                sb2.Append("<script language=JavaScript>");
                sb2.Append("window.open(" + "'" + strExcelPath + "','AuditLog'" + ",'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes'" + ");");
                sb2.Append("</script>");
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sb2.ToString());
                }
            }
            else//genearte.xls
            {
                // The .xls name is mapped relative to this page's folder, and the pop-up opens
                // that same relative name.
                Extn = (string)Session["UserName"] + "_AuditLog_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                Path = Server.MapPath(Extn);

                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                }
                StringWriter tw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(tw);

                if (radioButtonLog.SelectedIndex == 0)
                {
                    // Export_To_Excel blanks its CName argument, so the company name passed here
                    // does not appear in the file.
                    strExcelString = Export_To_Excel(ConfigurationSettings.AppSettings["CompName"], strHeaderTitle, "", "", (string)Session["criteriaClause"],
                                (DataSet)Session["ds"], true, true);
                }

                if (radioButtonLog.SelectedIndex == 1)
                {
                    strExcelString = Export_To_Excel(ConfigurationSettings.AppSettings["CompName"], strHeaderTitle, "", "", (string)Session["criteriaClause"],
                                (DataSet)Session["dsDetail"], true, true);
                }
                // AppendText creates the file, and because any earlier copy was deleted above, the
                // file holds only this export.
                StreamWriter file = System.IO.File.AppendText(Path);
                file.WriteLine(strExcelString);
                file.Close();
                System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
                sb2.Append("<script language=JavaScript>");
                sb2.Append("window.open(" + "'" + Extn + "','AuditLog'" + ",'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes'" + ");");
                sb2.Append("</script>");
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sb2.ToString());
                }
                
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("btnExportExcel_Click()", err.ToString());

        }
    }


    /// <summary>
    /// Sends the selected dataset as a .txt download named like the Excel exports, with blank
    /// criteria in place of the criteria line.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {
        string strFileName = (string)Session["UserName"] + "_AuditLog_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt";
        string strHeaderTitle = "Audit Log Report";
        string strOutputType = "Text";

        Export TextExport = new Export();

        // Clears buffered page output so that only the exported text is sent; the attachment
        // header makes the browser save it as a file.
        Response.Clear();
        Response.AddHeader("content-disposition",
        "attachment;filename=" + strFileName);
        Response.Charset = "";
        // The content type becomes application/vnd.Text.
        Response.ContentType = "application/vnd." + strOutputType;

        string strExportedString = "";

        // As in Export_Click, index 0 sends the summary dataset and index 1 the detail dataset.
        if (radioButtonLog.SelectedIndex == 0)
        {
            strExportedString = TextExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strHeaderTitle, "", "", "",
                (DataSet)Session["ds"], true, true);
        }

        if (radioButtonLog.SelectedIndex == 1)
        {
            strExportedString = TextExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strHeaderTitle, "", "", "",
                (DataSet)Session["dsDetail"], true, true);
        }
        // Response.End finishes the response after the text is written, so no page markup follows
        // it.
        Response.Write(strExportedString);
        Response.End();

        this.Export.Attributes.Add("onclick", "self.close()");


    }

    /// <summary>
    /// Restores the same default inputs Page_Load sets, empties both grids and hides the pagers,
    /// the Detail Log button and both export buttons.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtFromDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Today.ToString("dd-MMM-yyyy");
        // Relies on the logged-in user still being in the bound user list.
        ddlUserName.SelectedValue = (string)Session["UserId"];
        chkIsChild.Checked = false;
        chkShowAllUsers.Checked = false;
        ddlAction.SelectedIndex = 0;
        this.radioButtonLog.Items[0].Enabled = true;
        txtIpAddress.Text = "";
        dgAuditLog.DataSource = null;
        dgAuditLog.DataBind();
        dgShortAuditLog.DataSource = null;
        dgShortAuditLog.DataBind();
        navigatorSetting(false);
        navigatorSettingShort(false);
        btnDetailLog.Visible = false;
        this.Export.Visible = false;
        this.Text.Visible = false;
        this.radioButtonLog.Items[0].Enabled = true;
        // The detail option stays disabled until Detail Log runs again. Session["ds"] and
        // Session["dsDetail"] keep their old contents.
        this.radioButtonLog.Items[1].Enabled = false;

    }
    /// <summary>
    /// Hides the summary view and shows an empty detail grid. With valid dates it runs the
    /// procedure in mode '1' over its own ODBC connection, binds an ID-sorted view and stores the
    /// dataset for paging and export.
    /// </summary>
    protected void btnDetailLog_Click(object sender, EventArgs e)
    {
        dgShortAuditLog.Visible = false;
        rowSummary.Visible = false;
        rowNav.Visible = false;
        dgAuditLog.DataSource = null;
        dgAuditLog.DataBind();
        dgAuditLog.Visible = true;
        // AppSettings keys are matched without regard to case, so this reads the same
        // ConnectionString entry the rest of the page uses.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // Unlike btnGo_Click, blank or invalid dates set no message here; the detail grid just
        // stays empty.
        if ((txtFromDate.Text != "") && (txtToDate.Text != ""))
        {
            bool IsValidFromDate = true, IsValidToDate = true;
            if (txtFromDate.Text.Length == 11 && txtFromDate.Text != "")
            {
                IsValidFromDate = rpt.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else if (txtFromDate.Text != "")
            {
                IsValidFromDate = rpt.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }
            if (txtToDate.Text.Length == 11 && txtToDate.Text != "")
            {
                IsValidToDate = rpt.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else if (txtToDate.Text != "")
            {
                IsValidToDate = rpt.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }

            // Date checks match btnGo_Click: 11 characters use dd-MMM-yyyy, any other length uses
            // d-MMM-yyyy.
            if (IsValidFromDate == true)
            {
                if (IsValidToDate == true)
                {
                    if (txtFromDate.Text != "" && txtToDate.Text != "" && Convert.ToDateTime(txtToDate.Text) < Convert.ToDateTime(txtFromDate.Text))
                    {
                        lblErrorMsg.Text = "To Date Should Be Greater Than Or Equal To From Date";
                        dgAuditLog.DataSource = null;
                        dgAuditLog.DataBind();
                        dgShortAuditLog.DataSource = null;
                        dgShortAuditLog.DataBind();
                    }
                    else
                    {
                        DateTime dtFromDate = DateTime.Parse(txtFromDate.Text);
                        DateTime dtToDate = DateTime.Parse(txtToDate.Text);

                        // This pattern has no leading %, so it matches from the start of the
                        // address: 10.1 becomes Like '10.1%' in the procedure, whereas btnGo_Click
                        // matches the text anywhere.
                        if (txtIpAddress.Text != "")
                            whereClause = whereClause + " and AuditTrail.IPAddress Like ''" + txtIpAddress.Text.Replace("'", "''''") + "%''";

                        if (ddlAction.SelectedIndex != 0)
                            whereClause = whereClause + " and AuditLog.LogOfChanges Like ''%" + ddlAction.SelectedItem.Text + "%''";

                        DataSet Ds_detail1 = new DataSet();
                        OdbcConnection myConnection = new OdbcConnection(strConn);
                        try
                        {
                            // -1 means the user list is empty, and then no query runs.
                            if (ddlUserName.SelectedIndex >= 0)
                            {
                                myConnection.Open();
                                // Same arguments as in btnGo_Click, with '1' as the final value to
                                // request detail rows.
                                whereClause = "exec prFetchAuditLogReport'" + (string)Session["UserId"] + "','" + ddlUserName.SelectedValue + "','" + chkIsChild.Checked + "','" + dtFromDate.ToString("yyyy-MM-dd") + "','" + dtToDate.ToString("yyyy-MM-dd") + "','" + chkShowAllUsers.Checked + "','" + whereClause + "','1'";

                                OdbcDataAdapter SqlDACustomer = new OdbcDataAdapter(whereClause, myConnection);
                                // A CommandTimeout of 0 lets the command run without a time limit.
                                SqlDACustomer.SelectCommand.CommandTimeout = 0;
                                // Naming the table AUDITLOG lets the next lines fetch it by that
                                // name.
                                SqlDACustomer.Fill(Ds_detail1, "AUDITLOG");
                                DataView dvAuditLog = new DataView();
                                dvAuditLog = Ds_detail1.Tables["AUDITLOG"].DefaultView;
                                // The result must contain an ID column; if it does not, setting
                                // Sort throws, and the general catch below logs the error.
                                dvAuditLog.Sort = "ID";
                                // Returns to the first page for the new result before binding.
                                dgAuditLog.CurrentPageIndex = 0;
                                dgAuditLog.DataSource = dvAuditLog;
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
                                // Stores the unsorted dataset; BindGrid and both exports read it
                                // from here.
                                Session["dsDetail"] = Ds_detail1;
                                this.Export.Visible = true;
                                this.Text.Visible = true;
                                lblErrorMsg.Text = "";
                                // Enables the detail choice so that exports can use
                                // Session["dsDetail"].
                                this.radioButtonLog.Items[1].Enabled = true;
                            }
                        }
                        catch (Exception err)
                        {
                            // Every exception is logged and swallowed, which leaves the detail
                            // grid empty and the export buttons unchanged.
                            exp.WriteToLog("AuditLogReport.aspx.cs :DetailLog Operation ", err.ToString());
                        }
                        finally
                        {
                            // Closes the connection when an exception happened after Open and
                            // before the Close call above.
                            if (myConnection.State == ConnectionState.Open)
                                myConnection.Close();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Mirrors dgLeftNav_Command for the summary grid and uses session keys ending in Short;
    /// BindGrid still rebinds the detail grid as well.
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
    /// Same steps as dgShortLeftNav_Command for the centre pager of the summary grid.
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
    /// Same steps as dgShortLeftNav_Command for the right pager of the summary grid.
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
    /// Wraps each style string from the session in double quotes so it can follow style= as an
    /// attribute value. A missing entry concatenates as empty and yields two bare quote marks.
    /// </summary>
    private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"]+ "\"";
            excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"]+ "\"";
            excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"]+ "\"";
            excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"]+ "\"";
            excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        }
    /// <summary>
    /// Builds an HTML table string that Export_Click saves with an .xls extension. It holds a title
    /// block with the report title, generation time, Control, WC and Criteria lines, then a
    /// bordered data table with optional column-name headers and one row per data row.
    /// </summary>
    public string Export_To_Excel(string CName, string ReportTitle, string Control,
                string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Must run first, because every style attribute below comes from the fields it fills.
        fetchExcelCss();
        string sGeneratedDate = "";
        System.Text.StringBuilder strTable = null;
        // The argument is cleared and never written, so no caller's company name reaches the
        // output.
        CName = "";

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            //Get the generated date time
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                sGeneratedDate = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            else
            {
                // When btnGo_Click has not left a stamp, for example on a second export after the
                // first cleared it, the current time is used.
                DateTime dt = System.DateTime.Now;
                sGeneratedDate = dt.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);

            strTable = new System.Text.StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            strTable.Append("<table>");
            // The title cell spans the column count of the first table in the dataset.
            strTable.Append("<table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

            //ColumnHeaders
            int rows, columns;
            bool isDecimal, isInt;
            string datatype;
            // Despite its name, rows indexes the tables, walking from the last table back to the
            // first; a single-table dataset makes one pass.
            for (rows = oDS.Tables.Count - 1; rows > -1; rows--)
            {
                columns = oDS.Tables[rows].Columns.Count;

                // Closes the title cell, adds the generated-on, Control, WC and Criteria rows,
                // closes the title table and opens the bordered data table with its header row.
                if (isColumnHeader == true)
                {

                    strTable.Append("</TD></tr>");
                    strTable.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + "> Generated On " + sGeneratedDate);
                    strTable.Append("</TD></tr>");
                    strTable.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + Control);
                    strTable.Append("</TD></tr>");
                    strTable.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + WC);
                    strTable.Append("</TD></tr>");
                    strTable.Append("<tr><TD colspan=" + columns + " style=" + excelTitle.ToString() + ">" + Criteria);
                    strTable.Append("</TD></tr></table>");
                    strTable.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    strTable.Append("<tr style=" + excelHeader.ToString() + ">");

                    // Column names are written only when both isSrno and isColumnHeader are true.
                    for (int j = 0; j <= (oDS.Tables[rows].Columns.Count - 1); j++)
                    {
                        if ((isSrno) && (isColumnHeader))
                            strTable.Append("<td style=\"font-size:10pt;align=right;\"> " + oDS.Tables[rows].Columns[j].ColumnName.ToString() + " </td>");
                    }
                    strTable.Append("</tr>");
                }
                // Writes one output row per data row, checking each cell for a number or a date.
                for (int k = 0; k <= (oDS.Tables[rows].Rows.Count - 1); k++)
                {
                    bool neglectRow = false, isDate = false;
                    string dateString = string.Empty;
                    strTable.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int column = 0; column <= (oDS.Tables[rows].Columns.Count - 1); column++)
                    {
                        if (!neglectRow)
                        {

                            // IsNumeric decides the numeric styling, and it also keeps numbers
                            // such as 12 from being read as dates in the check below.
                            isDecimal = IsNumeric(oDS.Tables[rows].Rows[k][column].ToString());

                            // The second column of each row marks TOTAL and GRANDTOTAL rows, so
                            // every table needs at least two columns.
                            datatype = oDS.Tables[rows].Rows[k][1].ToString();


                            DateTime result;
                            // A non-empty, non-numeric cell that DateTime.TryParse accepts is
                            // rewritten as dd-MMM-yyyy HH:mm:ss.
                            if ((!string.IsNullOrEmpty(oDS.Tables[rows].Rows[k][column].ToString())) && (!isDecimal) && (DateTime.TryParse(oDS.Tables[rows].Rows[k][column].ToString(), out result) == true))
                            {
                                dateString = result.ToString("dd-MMM-yyyy HH:mm:ss");
                                isDate = true;
                            }

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // TOTAL and GRANDTOTAL rows are written in bold white, and
                                    // text cells in those rows are aligned left.
                                    if ((datatype == "TOTAL") || (datatype == "GRANDTOTAL"))
                                    {
                                        if (isDecimal == true)
                                            strTable.Append("<td><font color='white'><b>" + oDS.Tables[rows].Rows[k][column].ToString() + "</b></font></td>");
                                        else
                                            strTable.Append("<td align=left><font color='white'><b>" + oDS.Tables[rows].Rows[k][column].ToString() + "</b></font></td>");
                                    }
                                    else
                                    {
                                        // In other rows, numbers keep the default alignment, dates
                                        // use the reformatted text and everything else is aligned
                                        // left.
                                        if (isDecimal == true)
                                            strTable.Append("<td>" + oDS.Tables[rows].Rows[k][column].ToString() + "</td>");
                                        else if (isDate)
                                            strTable.Append("<td align=left>" + dateString + "</td>");
                                        else
                                            strTable.Append("<td align=left>" + oDS.Tables[rows].Rows[k][column].ToString() + "</td>");
                                    }

                                }
                            }
                            // Both callers in this file pass isSrno and isColumnHeader as true, so
                            // only the branch above runs for them. In this branch, a cell reading
                            // GRANDTOTAL or AVAILABILITY skips the rest of that row.
                            if ((isSrno == true) && (isColumnHeader == false) && (oDS.Tables[rows].Columns[column].ColumnName != "GRANDTOTAL"))
                            {
                                string temp = oDS.Tables[rows].Rows[k][column].ToString();
                                if (temp == "GRANDTOTAL" || temp == "AVAILABILITY")
                                    neglectRow = true;
                                else
                                    strTable.Append("<td>" + oDS.Tables[rows].Rows[k][column].ToString() + "</td>");
                            }


                            // Without serial numbers, the SL column is left out.
                            if ((isSrno == false) && (isColumnHeader == true))
                            {
                                if (oDS.Tables[rows].Columns[column].ColumnName != "SL")
                                    strTable.Append("<td>" + oDS.Tables[rows].Rows[k][column].ToString() + "</td>");
                            }


                            // With neither flag set, both the SL and GRANDTOTAL columns are left
                            // out, and the same marker cells cut the row short.
                            if ((isSrno == false) && (isColumnHeader == false) && (oDS.Tables[rows].Columns[column].ColumnName != "SL") && (oDS.Tables[rows].Columns[column].ColumnName != "GRANDTOTAL"))
                            {
                                string temp = oDS.Tables[rows].Rows[k][column].ToString();
                                if (temp == "GRANDTOTAL" || temp == "AVAILABILITY")
                                    neglectRow = true;
                                else
                                    strTable.Append("<td>" + oDS.Tables[rows].Rows[k][column].ToString() + "</td>");
                            }
                        }
                    }
                    strTable.Append("</tr>");

                }
            }
            strTable.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException)
        {
        }
        finally
        {
            // Clearing the stamp makes a later export without a new search show its own generation
            // time.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return strTable.ToString();
    }

    private bool IsNumeric(string NDays)
    {
        bool dIsNumeric;
        int nDays;

        // double.TryParse here uses the current culture and allows thousands separators, so under
        // an en-US culture 1,000 also counts as numeric.
        dIsNumeric = int.TryParse(NDays, out nDays);
        if (!dIsNumeric)
        {
            double dbDays;
            dIsNumeric = double.TryParse(NDays, out dbDays);
        }
        return dIsNumeric;
    }
}
