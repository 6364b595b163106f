/*
 * Runs an audit-log report: on the first request it fills the user drop-down and puts today's date
 * in both date boxes. Either search button checks the dates, builds a readable criteria line and
 * calls prSelsalixAuditLogReport over ODBC with six bound parameters. btSearch_Click binds the
 * result to a paged grid. btNewSearch_Click instead groups rows by page name and operation into
 * HTML tables placed in lbl_newFormat, and sets ViewState["NewFormat"]. Both keep the dataset in
 * ViewState["SelsalixAuditLog"] and the criteria in ViewState["ReportCriteria"]; the pager
 * handlers and btnExcel_Click read them back, so a search must run first. Export either streams
 * the new-format HTML or writes an xls, csv or txt file beside the page and opens it with a
 * startup script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Web.Configuration;

public partial class SelsalixAuditLog : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();   
    string query = string.Empty;   
    /// <summary>
    /// Column count of the first result table, copied into Session["ColNo"] by each pager handler.
    /// </summary>
    private int Colno;
    string AreaId = string.Empty;
    /// <summary>
    /// Set from Session["UserId"] on every load, then replaced by a search with the chosen user's
    /// value, or empty for the "All" entry.
    /// </summary>
    string UserId = string.Empty;
    /// <summary>
    /// Empty unless a search finds an activity chosen past index 0; the page object is rebuilt on
    /// each request, so no value carries over between postbacks.
    /// </summary>
    string strActivity = string.Empty;
    string strActivityVia = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Holds the dataset read back from ViewState by export and paging.
    /// </summary>
    DataSet ds = new DataSet();
    DataSet dsResult = new DataSet();
    /// <summary>
    /// Built in Page_Load, which runs before any button or pager handler, so those handlers can
    /// open it directly.
    /// </summary>
    OdbcConnection odbcConn;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // These Session markers record where the page was when an error occurred.
        Session["ErrorLocation"] = "Error in SelsalixAuditLog.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {

            // Every load builds a new connection object from the "ConnectionString" app setting;
            // it is opened only inside the search handlers.
            string connectionstring = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(connectionstring);
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];
            // Only the first request fills controls; on postbacks the drop-down items and typed
            // dates come back from ViewState.
            if (!this.Page.IsPostBack)
            {
                // Export stays off until a search has stored a dataset for it to read.
                btnExcel.Enabled = false;
                lblSalesman.Text = genObj.getLabelName("USER");
                
                query = "select name,id from usermaster where type in('0','1','2','6') order by name";
                ddlSalesman.DataSource = genObj.FillCombo(connectionstring, "subgroupmaster", query);
                ddlSalesman.DataTextField = "Name";
                ddlSalesman.DataValueField = "id";
                ddlSalesman.DataBind();
                // Adds an "All" entry at index 0 and drops the label's last two characters, so a
                // label "Salesman :" gives "All Salesman"; the label must be at least two
                // characters long. Searches treat index 0 as "no user filter".
                ddlSalesman.Items.Insert(0, "All " + lblSalesman.Text.Substring(0, (lblSalesman.Text.Length - 2)));
               
                dgCenterNav.Visible = false;                
                // Format dd-MMM-yyyy: two-digit day, three-letter month, four-digit year.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy"); ;
                Session["ErrorPosition"] = "After binding ddlUOM";              
                // Pager controls stay hidden until a search returns rows.
                navigatorSetting(false);
            }
        }
        catch (OdbcException es)
        {
            // Only ODBC errors are logged here; other exception types are not caught by this
            // handler.
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In Page_Load() Function", es.ToString());
        }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string strCrieteria = string.Empty;
        // Clearing the flag sends a later export down the file-writing path instead of streaming
        // lbl_newFormat.
        ViewState["NewFormat"] = null;
        Div_NewFormat.Visible = false;
        Div_dgReport.Visible = true;
        try
        {
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Convert.ToDateTime parses using the server culture; text it cannot read throws,
                // and the outer catch logs it. Equal dates pass, so a single-day range is allowed.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    strCrieteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;               

                    // Index 0 is the "All" entry, so UserId becomes empty and no user is passed;
                    // both branches still add the selected text to the criteria.
                    if (ddlSalesman.SelectedIndex > 0)
                    {
                        strCrieteria = strCrieteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = ddlSalesman.SelectedItem.Value;
                    }
                    else
                    {
                        strCrieteria = strCrieteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = string.Empty;
                    }

                    if (ddlActivity.SelectedIndex > 0)
                    {
                        // Activity is sent by its display text, while ActivityVia is sent by its
                        // item value.
                        strActivity = ddlActivity.SelectedItem.Text;
                        strCrieteria = strCrieteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                    }
                   
                    if (ddlActivityVia.SelectedIndex > 0)
                    {
                        strActivityVia = ddlActivityVia.SelectedItem.Value;
                         strCrieteria = strCrieteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                    }
                    
                    // Saved so the export headers describe the search that produced the stored
                    // data.
                    ViewState["ReportCriteria"] =  strCrieteria;
                  
                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter();
                    odbcConn.Open();
                    dsResult = new DataSet();
                    // The six question marks are bound in the order AddReportParameters adds
                    // values; the two trailing empty strings are fixed arguments.
                    string strQuery = "EXEC prSelsalixAuditLogReport ?,?,?,?,?,?,'',''";
                    odbcAdap = new OdbcDataAdapter(strQuery, odbcConn);
                    AddReportParameters(odbcAdap.SelectCommand);
                    // A timeout of 0 lets the procedure run with no time limit.
                    odbcAdap.SelectCommand.CommandTimeout = 0;
                    odbcAdap.Fill(dsResult);
                    // The result set is stored in ViewState so paging and export can use it on
                    // later postbacks without querying the database again.
                    ViewState["SelsalixAuditLog"] = dsResult;
                    btnExcel.Enabled = true;

                    // Going back to page 0 keeps an older page index from pointing past the end of
                    // a smaller new result.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = dsResult;
                    dgReport.DataBind();
                    // Reads Tables[0], so the procedure must return at least one result set.
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }

                    if (dsResult.Tables[0].Rows.Count == 0)
                    {
                        lblErrorMsg.Text = "No Data found";
                    }
                    else
                    {
                       lblErrorMsg.Text = "";
                    }
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }
                   
                }
                else
                {
                    // Shown when From is later than To; equal dates do not reach this branch.
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btnSearch_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// ODBC binds by position, not by name, so the order here must match the question marks: login
    /// user, from date, to date, selected user, activity, activity via.
    /// </summary>
    private void AddReportParameters(OdbcCommand command)
    {
        // Convert.ToString turns a missing session value into an empty string rather than null.
        command.Parameters.AddWithValue("@LoginUserId", Convert.ToString(Session["UserId"]));
        // Dates go to the procedure as the raw text from the text boxes, not as DateTime values.
        command.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
        command.Parameters.AddWithValue("@ToDate", txtToDate.Text);
        // The ?? operators pass an empty string instead of null when a field was never set.
        command.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
        command.Parameters.AddWithValue("@Activity", strActivity ?? string.Empty);
        command.Parameters.AddWithValue("@ActivityVia", strActivityVia ?? string.Empty);
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        // Drops the stored result and sets every filter back to its default and both dates back to
        // today.
        ViewState["SelsalixAuditLog"] = null;
        ddlSalesman.SelectedIndex = 0;
        ddlActivity.SelectedIndex = 0;
        ddlActivityVia.SelectedIndex = 0;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        // Binding a null source clears the grid rows.
        dgReport.DataSource = null;
        dgReport.DataBind();
        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;
    }

    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void ddlActivity_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void ddlActivityVia_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            String ReportCriteria = string.Empty;
            // Criteria text saved by the last search; it is null if no search has run in this
            // page's ViewState.
            ReportCriteria = (string)ViewState["ReportCriteria"];
            String FilePath = "";
            string strFileName = "";
            string strServerpath = "";
            string ReportName = "";       
            string Userfilename = "";
            
            //-------New Format--------------------------------
            if (ViewState["NewFormat"] != null)
            {
                // With the new format and an Excel choice (index 0 or 1), the rendered HTML tables
                // go straight into the response as a file download, and no file is written on the
                // server.
                if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
                {
                    Userfilename = (String)HttpContext.Current.Session[("UserName")];
                    // Name is the session user name, "_SelsalixAuditLogReport_", a yyyyMMMddhhmmss
                    // stamp and ".xls"; for user U this gives "U_SelsalixAuditLogReport_" plus the
                    // stamp plus ".xls".
                    string FileName = Userfilename + "_SelsalixAuditLogReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    // The Excel content type and attachment header make the browser hand the HTML
                    // table to a spreadsheet program as a download.
                    Response.ContentType = "application/x-msexcel";
                    Response.AddHeader("Content-Disposition", "attachment; filename = " + FileName);
                    Response.ContentEncoding = Encoding.UTF8;
                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                    // Renders lbl_newFormat, which holds the tables built by btNewSearch_Click.
                    lbl_newFormat.RenderControl(htmlWrite);
                    System.Web.HttpContext.Current.Response.Write(stringWrite.ToString());
                    // Response.End stops page processing after the write, so the download contains
                    // only the rendered table, not the page.
                    System.Web.HttpContext.Current.Response.End();
                    string jsNewFormat = "<script language=JavaScript>window.open('" + FileName + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", jsNewFormat);
                    }
                    return;
                }
            }
            //-------End New Format--------------------------------
            if (cmbFormat.SelectedIndex == 0)
            {
                FilePath = "xls";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                FilePath = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                FilePath = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                FilePath = "txt";
            }

            Userfilename = (String)Session[("UserName")];
            // Same naming pattern as the streamed file, with the chosen extension.
            strFileName = Userfilename + "_SelsalixAuditLogReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FilePath;
            ReportName = "Audit Log Report";
            strServerpath = "";
            // MapPath resolves the bare name against the page's folder, so the file sits where the
            // relative window.open URL below can find it.
            strServerpath = Server.MapPath(strFileName);
            // The Excel branch appends with AppendText, so an old file with the same name is
            // deleted first.
            if (File.Exists(strServerpath))
            {
                File.Delete(strServerpath);
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                // The returned string is the whole file content; the arguments are the company
                // name from session, the report name, the criteria and the stored dataset.
                string finalCount = exp.Export_Master_Excel((string)Session["CompName"], ReportName, "",  "", ReportCriteria, (DataSet)this.ViewState["SelsalixAuditLog"], true, true);
                StreamWriter htmlworkSheet = System.IO.File.AppendText(strServerpath);
                htmlworkSheet.WriteLine(finalCount);
                htmlworkSheet.Close();
                // Index 1 also calls SaveAsExcel on the written file, but only when
                // Session["IsExcel"] is "true"; a missing session value makes ToString throw,
                // which the outer catch logs and reports.
                if (cmbFormat.SelectedIndex == 1)
                {
                    bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (IsExcel == true)
                    {
                        genObj.SaveAsExcel(strServerpath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)// CSV
            {
                ds = (DataSet)this.ViewState["SelsalixAuditLog"];

                // Passing false overwrites any existing file instead of appending to it.
                StreamWriter sw = new StreamWriter(strServerpath, false);

                string strline = "";
                /* Report Title*/
                strline = "";
                strline = ReportName;
                sw.Write(strline);            
                sw.Write(sw.NewLine);

                strline = (string)this.ViewState["ReportCriteria"];
                sw.Write(strline);
                sw.Write(sw.NewLine);

                //--Column Header print for CSV
                for (int t = 0; t < ds.Tables.Count; t++)
                {
                    sw.Write(sw.NewLine);
                    strline = "";
                    for (int k = 0; k < ds.Tables[t].Columns.Count; k++)
                    {
                        strline = strline + ds.Tables[t].Columns[k].ColumnName + ",";
                    }
                    if (strline.Length > 0)
                    {
                        // Cuts the trailing comma, so "A,B," becomes "A,B".
                        strline = strline.Substring(0, strline.Length - 1);
                        sw.Write(strline);
                        sw.Write(sw.NewLine);
                    }
                    //--End Column Header print for CSV
                    /* Data rows and columns*/
                    foreach (System.Data.DataRow drow in ds.Tables[t].Rows)
                    {
                        strline = "";
                        for (int k = 0; k < ds.Tables[t].Columns.Count; k++)
                        {
                            // Every value is wrapped in double quotes, so a row with values 7 and
                            // x gives "7","x".
                            strline = strline + "\"" + drow[k].ToString() + "\",";
                        }
                        if (strline.Length > 0)
                        {
                            strline = strline.Substring(0, strline.Length - 1);
                            sw.Write(strline);
                            sw.Write(sw.NewLine);
                        }
                    }

                }

                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)// Text
            {

                ds = (DataSet)this.ViewState["SelsalixAuditLog"];

                StreamWriter sw = new StreamWriter(strServerpath, false);

                string strline = "";
                

                /* Print report title*/
                strline = "";
                strline = ReportName;
                sw.Write(strline);
                sw.Write(sw.NewLine);

                strline = (string)this.ViewState["ReportCriteria"];
                sw.Write(strline);
                sw.Write(sw.NewLine);

                    sw.Write(sw.NewLine);
                    sw.Write(sw.NewLine);
                    for (int t = 0; t < ds.Tables.Count; t++)
                    {
                        DataTable dt = ds.Tables[t];
                        int[] columnMaxChars = new int[dt.Columns.Count];
                        // Each column's width is the longest of its header and its non-null
                        // values; a "Date" header (4) with values up to 11 characters gives 11,
                        // printed padded to 13 so columns keep a two-space gap.
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            columnMaxChars[i] = dt.Columns[i].ColumnName.Length;

                            foreach (DataRow dr in dt.Rows)
                            {
                                if (!dr.IsNull(i))
                                {
                                    int length = dr[i].ToString().Length;
                                    if (length > columnMaxChars[i])
                                    {
                                        columnMaxChars[i] = length;
                                    }
                                }
                            }
                        }
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Headers use the same padded widths as the data, so the columns line
                            // up.
                            sw.Write(dt.Columns[i].ColumnName.PadRight(columnMaxChars[i] + 2));

                        }
                        sw.WriteLine();
                        //-- End column Header --//

                        /* Data rows and columns*/
                        foreach (DataRow dr in dt.Rows)
                        {
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                if (!dr.IsNull(i))
                                {
                                    sw.Write(dr[i].ToString().PadRight(columnMaxChars[i] + 2));
                                }
                                else
                                {
                                    // A null is written as blanks of the column's full width so
                                    // later columns stay aligned.
                                    sw.Write((new String(' ', columnMaxChars[i] + 2)));
                                }

                            }
                            sw.WriteLine();
                        }
                    }
                    sw.Close();
            }
              // The script opens the saved file by its relative name in a new window; the key
              // check registers it only once per request.
              string js = "<script language=JavaScript>window.open('" + strFileName + "','SelsalixAuditLog','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
              if (!ClientScript.IsStartupScriptRegistered("clientScript"))
              {
                  ClientScript.RegisterStartupScript(this.GetType(), "clientScript", js);
              }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    #region Navigator Control
    /// <summary>
    /// All three pager controls are shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument carries the target page index; the grid is rebound from the ViewState
        // copy because a DataGrid does not keep its data across postbacks.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["SelsalixAuditLog"];
        // Reads Tables[0] of the stored dataset, so a search must have stored one earlier.
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Same rebinding steps as dgLeftNav_Command, for the centre pager.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["SelsalixAuditLog"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Same rebinding steps as dgLeftNav_Command, for the right pager.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["SelsalixAuditLog"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    #endregion
    protected void btNewSearch_Click(object sender, EventArgs e)
    {
        string strCrieteria = string.Empty;
        try
        {
            // Cleared first so that if validation fails, export does not stream stale HTML.
            ViewState["NewFormat"] = null;
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    strCrieteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;                   
                    if (ddlSalesman.SelectedIndex > 0)
                    {
                        strCrieteria = strCrieteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = ddlSalesman.SelectedItem.Value;
                    }
                    else
                    {
                        strCrieteria = strCrieteria + " " + lblSalesman.Text + " " + ddlSalesman.SelectedItem.Text;
                        UserId = string.Empty;
                    }
                    if (ddlActivity.SelectedIndex > 0)
                    {
                        strActivity = ddlActivity.SelectedItem.Text;
                        strCrieteria = strCrieteria + lblOperation.Text + " : " + ddlActivity.SelectedItem.Text + ",";
                    }
                    if (ddlActivityVia.SelectedIndex > 0)
                    {
                        strActivityVia = ddlActivityVia.SelectedItem.Value;
                        strCrieteria = strCrieteria + lblActivityVia.Text + " : " + ddlActivityVia.SelectedItem.Text + ",";
                    }
                    ViewState["ReportCriteria"] = strCrieteria;

                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter();
                    odbcConn.Open();
                    dsResult = new DataSet();
                    // This quoted argument list is built only for the log line below; the query
                    // itself uses the bound parameters.
                    string s = "'" + Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "','" + UserId + "','" + strActivity + "','" + strActivityVia + "','',''";
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Procedure call prSelsalixAuditLogReport " + s);
                    string strQuery = "EXEC prSelsalixAuditLogReport ?,?,?,?,?,?,'',''";
                    odbcAdap = new OdbcDataAdapter(strQuery, odbcConn);
                    AddReportParameters(odbcAdap.SelectCommand);
                    odbcAdap.SelectCommand.CommandTimeout = 0;
                    odbcAdap.Fill(dsResult);
                    // The connection can close before the HTML is built because Fill has already
                    // loaded all rows into memory.
                    if (odbcConn.State == ConnectionState.Open)
                    {
                        odbcConn.Close();
                    }
                    ViewState["SelsalixAuditLog"] = dsResult;
                    btnExcel.Enabled = true;
                    // If the procedure returns no result set, no message is shown but the
                    // new-format view is still switched on below.
                    if (dsResult.Tables.Count > 0)
                    {
                        // A "Message" column in the first table stands for "no records"; any other
                        // shape must include PageName, Operation and the row columns read below.
                        if (!dsResult.Tables[0].Columns.Contains("Message"))
                        {
                            DataView dvA = new DataView(dsResult.Tables[0]);
                            // ToTable with true returns distinct values, giving one row per
                            // operation and one per page name.
                            DataTable operation = dvA.ToTable(true, "Operation");
                            DataTable pageName = dvA.ToTable(true, "PageName");
                            StringWriter stringWrite1 = new StringWriter();
                            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite1);
                            StringBuilder htmlTable = null;
                            htmlTable = new StringBuilder();
                            lbl_newFormat.Text = "";
                            lblErrorMsg.Text = "";
                            if (pageName.Rows.Count > 0)
                            {
                                for (int p = 0; p < pageName.Rows.Count; p++)
                                {
                                    bool Header = true;
                                    // Every page name is paired with every operation; pairs with
                                    // no matching rows produce no table.
                                    for (int o = 0; o < operation.Rows.Count; o++)
                                    {
                                        // Single quotes are doubled so a value such as O'Neil
                                        // becomes O''Neil and stays a valid RowFilter literal.
                                        dvA.RowFilter = "Operation='" + operation.Rows[o]["Operation"].ToString().Replace("'", "''") + "' And PageName ='" + pageName.Rows[p]["PageName"].ToString().Replace("'", "''") + "'";
                                        DataTable dv = dvA.ToTable();
                                        if (dv.Rows.Count > 0)
                                        {
                                            // The id joins p and o as digits, so p=1, o=2 gives
                                            // tblNewAudit_12.
                                            htmlTable.Append("<table id='tblNewAudit_" + p + o + "' border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: \"-1\"; position: \"relative\";'>");
                                            // Header is true only for the first non-empty
                                            // operation under each page name, so the page-name row
                                            // appears once; later tables get a hidden spacer row.
                                            if (Header)
                                            {
                                                htmlTable.Append("<tr style='background-color: #F7F9FB;'><td width='50%'>" + HttpUtility.HtmlEncode(pageName.Rows[p]["PageName"].ToString()) + " </td></tr>");
                                            }
                                            else
                                            {
                                                htmlTable.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'><td Style='visibility:hidden'> </td></tr>");
                                            }
                                            htmlTable.Append("<tr><td></td ><td> " + HttpUtility.HtmlEncode(operation.Rows[o]["Operation"].ToString()) + " </td ></tr>");
                                            // These eight headings match, in order, the eight
                                            // cells each data row writes below.
                                            htmlTable.Append("<th> Name </th><th> Date </th><th> Time </th><th> IP Address </th><th> Master Id </th><th> Old Value </th><th> New Value </th><th> Operation Via </th>");

                                            for (int i = 0; i < dv.Rows.Count; i++)
                                            {
                                                // Each value is HTML-encoded, so text in the audit
                                                // data shows as text and not as markup.
                                                htmlTable.Append("<tr><td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["Executive"])) + " </td >");
                                                htmlTable.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["Date"])) + " </td>");
                                                htmlTable.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["Time"])) + " </td>");
                                                htmlTable.Append("<td width='10%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["IPAddress"])) + " </td>");
                                                htmlTable.Append("<td width='20%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["MasterId"])) + " </td>");
                                                htmlTable.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["OldValue"])) + " </td>");
                                                htmlTable.Append("<td style='max-width:250px;word- wrap:break-word;overflow-wrap: break-word;'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["NewValue"])) + " </td>");
                                                htmlTable.Append("<td width='20%'> " + HttpUtility.HtmlEncode(Convert.ToString(dv.Rows[i]["OperationVia"])) + " </td></tr>");
                                            }
                                            htmlTable.Append("</table>");
                                            // The label is set to the whole builder each time, so
                                            // after the loops it holds every table in order.
                                            lbl_newFormat.Text = htmlTable.ToString();
                                            Header = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "No Record Found";
                            lbl_newFormat.Text = "";
                        }
                    }
                    // This flag sends the next export to the streamed-HTML path; the new-format
                    // div replaces the grid.
                    ViewState["NewFormat"] = true;
                    Div_NewFormat.Visible = true;
                    Div_dgReport.Visible = false;
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", "Data Bind Completed.");                   
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixAuditLog.aspx.cs :btNewSearch_Click()", ex.ToString());
        }
    }
}
