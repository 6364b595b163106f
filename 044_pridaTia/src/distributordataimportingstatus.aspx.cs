/*
 * Lets a signed-in user filter distributor data-import records and view them in a grid, or export
 * them as an HTML table saved with a .xls extension and opened in a new browser window. Page_Load
 * first checks the user's rights for this URL and sets isAccessDenied, which the sort, generate,
 * reset and export handlers check before doing anything. A successful generate stores the result
 * DataSet in Session["IndentReport"], and sorting, export and the logId path all read it back from
 * there rather than querying again. Each grid row's second cell becomes a link back to this page
 * with a logId query string. On a first load that carries logId, the page fetches that log's
 * history, writes it to a file and opens it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Text;

namespace pridaTia
{
    public class DistributorDataImportingStatus : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.ScriptManager Scriptmanager2;
        protected System.Web.UI.WebControls.Label lblFrom;
        protected System.Web.UI.WebControls.TextBox txtFrom;
        protected System.Web.UI.WebControls.Label lblTo;
        protected System.Web.UI.WebControls.TextBox txtTo;
        protected System.Web.UI.WebControls.Label lblBranch;
        protected System.Web.UI.WebControls.DropDownList ddlBranch;
        protected System.Web.UI.WebControls.Label lblDistributorType;
        protected System.Web.UI.WebControls.DropDownList ddlDistributorType;
        protected System.Web.UI.WebControls.Label lblReportType;
        protected System.Web.UI.WebControls.DropDownList ddlReportType;
        protected System.Web.UI.WebControls.Label lblDistributorGroup;
        protected System.Web.UI.WebControls.DropDownList ddlDistributorGroup;
        protected System.Web.UI.WebControls.Label lblDistributorName;
        protected System.Web.UI.WebControls.TextBox txtDistributorName;
        protected AjaxControlToolkit.AutoCompleteExtender aceDistributor;
        protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
        protected System.Web.UI.WebControls.HiddenField hdfDistributorid;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.Button generateButton;
        protected System.Web.UI.WebControls.Button resetButton;
        protected System.Web.UI.WebControls.Button btnExcel;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected System.Web.UI.WebControls.GridView gvDistFileStatus;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Per-request state: ds is filled either by generateButton_Click or by the logId branch of
        /// Page_Load, and is empty otherwise.
        /// </summary>
        GenClass dmGen = new GenClass();
        Export exp = new Export();
        DataSet ds = new DataSet();
        AreaTree areaObj = new AreaTree();
        OdbcCommand cm;
        /// <summary>
        /// Non-empty only while Page_Load is handling a logId request;
        /// DistributorFileUploadStatus_Excel reads it to choose the log-history heading and to
        /// leave out the date-period row.
        /// </summary>
        string strlogId = "";
        string ReportHead = "";
        /// <summary>
        /// Read by GridView1_RowDataBound to decide whether to colour rows, so each handler sets it
        /// before it binds the grid.
        /// </summary>
        string reportType;
        /// <summary>
        /// The four excel* values are filled by fetchExcelCss as double-quoted strings and pasted
        /// straight into style attributes.
        /// </summary>
        String excelHeader;
        String excelTitle;
        String excelMainHeader;
        String excelTable;
        string mySession;
        /// <summary>
        /// Read from the app settings each time the page is created. A missing key gives false, and
        /// a value that is not a boolean string throws while the page is being built.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        #region "DropDown Selected Index Change"

        /// <summary>
        /// Calls the user control's Redirect while that control initialises, which happens before
        /// Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        #endregion

        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        #region "Page Load"
        /// <summary>
        /// Typed accessors that hide the base members so that Profile and ApplicationInstance come
        /// back as the site's own types.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
       {
           get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
       }
        protected new ASP.global_asax ApplicationInstance
        {
            get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
        /// <summary>
        /// Set only when the rights check denies access. Response.Redirect(url, false) does not
        /// stop the page lifecycle, so postback event handlers still run afterwards and must return
        /// early when this flag is set.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            string myCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            try
            {
                conUrl = new OdbcConnection(myCon);
                // FilePath is the path without the query string. The check below removes every
                // '/', so "/DistributorDataImportingStatus.aspx" becomes
                // "DistributorDataImportingStatus.aspx" and "/app/x.aspx" becomes "appx.aspx".
                string curUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();
                string sqlAccessRightsStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlAccessRightsStr, conUrl);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = curUrl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = curUrl.Replace("/", "");
                // Access is refused only when the page is registered in CONTROLMASTER and there is
                // no rights row for this user. An unregistered URL makes cmdUrl return null, so
                // every user is let through.
                if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
                {
                    Response.Redirect("Menu.aspx", false);
                    // CompleteRequest skips the rest of the pipeline after the handler, and
                    // isAccessDenied covers the page events that still run.
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the rights check, such as a failed connection, sends the
                // user to the login entry point chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CustomerDetails.aspx.cs :Page Load ", ex.ToString());
            }
            mySession = Session.SessionID;
            // An empty context key is sent to the distributor autocomplete on every request.
            aceDistributor.ContextKey = "";
            try
            {
                // First load: both dates default to today, the filter lists are filled, and export
                // stays disabled until a report exists.
                if (!IsPostBack)
                {
                    txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyy");
                    txtTo.Text = DateTime.Now.ToString("dd-MMM-yyy");
                    fillCombo();
                    btnExcel.Enabled = false;
                    // A logId in the query string comes from the links built in
                    // GridView1_RowDataBound.
                    if (Request.QueryString["logId"] != null)
                    {
                        strlogId = Request.QueryString["logId"].ToString();
                        using (OdbcConnection oOConnection = new OdbcConnection(myCon))
                        {
                            string cmdTextQuery = "EXEC [PrIMP_LogIdHistory] ?";
                            using (OdbcDataAdapter oAdap = new OdbcDataAdapter(cmdTextQuery, oOConnection))
                            {
                                oAdap.SelectCommand.Parameters.AddWithValue("@LogId", strlogId);
                                oOConnection.Open();
                                Session["ErrorPosition"] = "After EXEC PrIMP_LogIdHistory";
                                // A timeout of 0 makes the command wait as long as the procedure
                                // takes.
                                oAdap.SelectCommand.CommandTimeout = 0;
                                oAdap.Fill(ds);
                            }
                        }
                        // Removes any character that is invalid in a file name so the log id can
                        // go into the file name; for example "12/3" becomes "123".
                        string strFileLogId = string.Concat(strlogId.Split(System.IO.Path.GetInvalidFileNameChars()));
                        // The name is the user name, a fixed label, the cleaned log id and a
                        // timestamp in the format yyyyMMMddhhmmss, where hh is the 12-hour clock
                        // with no AM/PM.
                        string strFileName = Session["UserName"] + "_DistributorImportingHistoryforLogId " + strFileLogId + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        // HTML-encoded because ReportHead is placed unescaped into the exported
                        // HTML heading.
                        ReportHead = " Distributor Importing History for Log Id : " + HttpUtility.HtmlEncode(strlogId);
                        String strHTML = "";
                        string strFile = string.Empty;
                        //Create file in server
                        strFile = Server.MapPath(strFileName);
                        if (System.IO.File.Exists(strFile))
                            System.IO.File.Delete(strFile);
                        // Must run before strlogId is cleared further down, because the export
                        // picks its heading from strlogId.
                        strHTML = DistributorFileUploadStatus_Excel(ds, "", (String)Session["UserName"]);
                        //Write file with HTML content
                        System.IO.StreamWriter strWriter = System.IO.File.AppendText(strFile);
                        strWriter.WriteLine(strHTML);
                        strWriter.Close();
                        //Open file in a new window
                        String strJscript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFileName) + "','DistributorImportingHistoryforLogId','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        // Only one startup script is registered per request under the key
                        // "clientScript".
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strJscript);
                        }
                        areaObj.AddToAuditLog(myCon, mySession, (String)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        // After the export, ds is replaced by the report stored in the session and
                        // the grid is bound to that. When the session holds no report, the grid
                        // binds to null and shows nothing.
                        ds = (DataSet)Session["IndentReport"];
                        reportType = (String)Session["ReportType"];
                        gvDistFileStatus.DataSource = ds;
                        gvDistFileStatus.DataBind();
                        strlogId = "";
                        btnExcel.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :Page_Load()", ex.ToString());
            }
        }
        #endregion

        #region "OnSorting for Sorting Data"

        /// <summary>
        /// The next sort direction is kept in ViewState. The first click finds nothing, treats it
        /// as "ASC" and flips it, so the sort is "DESC"; the next click gives "ASC", and so on. The
        /// column being sorted is not taken into account.
        /// </summary>
        protected void gvDistFileStatus_Sorting(Object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string sortDirection = ViewState["SortDirection"] as string;
            if (string.IsNullOrEmpty(sortDirection))
            {
                sortDirection = "ASC";
            }
            if (sortDirection == "ASC")
            {

                sortDirection = "DESC";
            }
            else
            {
                sortDirection = "ASC";
            }
            ViewState["SortDirection"] = sortDirection;
            // Restored from the session so that GridView1_RowDataBound colours rows the same way
            // while the grid is rebound.
            reportType = (String)Session["ReportType"];
            SortGridView(e.SortExpression, sortDirection);
        }

        /// <summary>
        /// Needs a report stored in Session["IndentReport"] by a successful generate; when it is
        /// absent, ds is null and the next line throws.
        /// </summary>
        private void SortGridView(string sortExpression, string sortDirection)
        {
            DataSet ds = (DataSet)Session["IndentReport"];
            DataView dataView = ds.Tables[0].DefaultView;
            // This gives a sort string such as "SrNo DESC". It is set on the table's DefaultView,
            // so the order stays on the session copy of the table.
            dataView.Sort = sortExpression + " " + sortDirection;
            gvDistFileStatus.DataSource = dataView;
            gvDistFileStatus.DataBind();
        }
        #endregion
      
        #region "Data Bind Functions"

        /// <summary>
        /// Each list gets a placeholder item at index 0, and generateButton_Click treats only
        /// SelectedIndex &gt; 0 as a real choice.
        /// </summary>
        private void fillCombo()
        {
            Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before delete FillDropDown";
            string myCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            try
            {
                ddlBranch.DataSource = dmGen.FillCombo(myCon, "", "select distinct branchid as id,branch as Name from pdistributor  order by branch");
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                // The placeholder is built from the label text minus its last two characters; for
                // example "Branch :" gives "Select Branch". A label shorter than two characters
                // makes Substring throw, and that exception is not an OdbcException, so
                // Page_Load's catch logs it instead.
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

                ddlDistributorGroup.DataSource = dmGen.FillCombo(myCon, "", "select distinct DistributorGroupID as id, DistributorGroup as Name from pdistributor where areaid in(select AREAID from AreaParentList) and (DistributorGroupID is not null or DistributorGroupID = '') order by DistributorGroup");
                ddlDistributorGroup.DataTextField = "Name";
                ddlDistributorGroup.DataValueField = "id";
                ddlDistributorGroup.DataBind();
                ddlDistributorGroup.Items.Insert(0, "Select Group");

                ddlDistributorType.DataSource = dmGen.FillCombo(myCon, "", "select distinct DISTRIBUTORTYPEID as id,DISTRIBUTORTYPE as Name from pdistributor  order by DISTRIBUTORTYPE");
                ddlDistributorType.DataTextField = "Name";
                ddlDistributorType.DataValueField = "id";
                ddlDistributorType.DataBind();
                ddlDistributorType.Items.Insert(0, "Select DistributorType");
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :fillCombo()", ex.ToString());
            }
        }
        #endregion

        #region "Button Clicks"

        protected void generateButton_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The empty report type is stored in the session. Because "" is neither "2", "5" nor
            // null, it turns on discrepancy colouring in GridView1_RowDataBound.
            reportType = "";
            try
            {
                // When either date is blank, both are reset to today; resetButton_Click blanks
                // txtTo so the next generate takes this path.
                if (String.IsNullOrEmpty(txtFrom.Text) || String.IsNullOrEmpty(txtTo.Text))
                {
                    txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyy");
                    txtTo.Text = DateTime.Now.ToString("dd-MMM-yyy");
                    Session["FromDate"] = txtFrom.Text;
                    Session["ToDate"] = txtFrom.Text;
                }
                Session["ReportType"] = reportType;
                string myCon = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                using (OdbcConnection oOConnection = new OdbcConnection(myCon))
                {
                    // ODBC binds the "?" placeholders by position, so the names given to
                    // AddWithValue are not used. The nine values must be added in the order the
                    // procedure expects.
                    string cmdTextQuery = "EXEC [PrIMP_DistributorDataImportingStatus] ?, ?, ?, ?, ? , ?, ?, ?, ?";
                    using (OdbcDataAdapter oAdap = new OdbcDataAdapter(cmdTextQuery, oOConnection))
                    {
                        String UserId = (String)Session["UserId"];
                        String dtFrom = txtFrom.Text;
                        String dtTo = txtTo.Text;
                        String State = "";
                        String Branch = ddlBranch.SelectedIndex > 0 ? ddlBranch.SelectedValue : "";
                        String DistributorType = ddlDistributorType.SelectedIndex > 0 ? ddlDistributorType.SelectedValue : "";
                        String DistributorGroup = ddlDistributorGroup.SelectedIndex > 0 ? ddlDistributorGroup.SelectedValue : "";
                        // A distributor filter is sent only when both the typed name and the
                        // hidden id have values; otherwise it is an empty string.
                        String Distributor = (txtDistributorName.Text != ""  && hdfDistributorid.Value != "") ? hdfDistributorid.Value : "";
                        // When no report type is chosen in the list, the status defaults to "1".
                        String Status = ddlReportType.SelectedIndex > 0 ? ddlReportType.SelectedValue : "1";
                        oAdap.SelectCommand.Parameters.AddWithValue("@UserId", UserId);
                        oAdap.SelectCommand.Parameters.AddWithValue("@FromDate", dtFrom);
                        oAdap.SelectCommand.Parameters.AddWithValue("@ToDate", dtTo);
                        oAdap.SelectCommand.Parameters.AddWithValue("@StateId", State);
                        oAdap.SelectCommand.Parameters.AddWithValue("@BranchId", Branch);
                        oAdap.SelectCommand.Parameters.AddWithValue("@DistributorTypeId", DistributorType);
                        oAdap.SelectCommand.Parameters.AddWithValue("@DistributorGroupId", DistributorGroup);
                        oAdap.SelectCommand.Parameters.AddWithValue("@Distributor", Distributor);
                        oAdap.SelectCommand.Parameters.AddWithValue("@Status", Status);
                        oOConnection.Open();
                        Session["ErrorPosition"] = "After EXEC PrIMP_DistributorDataImportingStatus";
                        oAdap.SelectCommand.CommandTimeout = 0;
                        oAdap.Fill(ds);
                    }
                }

                DataTable objDT;
                int i;
                // When the procedure returns no result set, Tables[0] throws, and the outer catch
                // logs it.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    objDT = ds.Tables[0];
                    // Inserts SrNo as the first column and numbers the rows 1 to n; for example,
                    // three rows get 1, 2, 3. This shifts the procedure's own columns one place to
                    // the right, so its first column ends up in grid cell 1.
                    // GridView1_RowDataBound links that cell, and the export reads columns 1 to 3.
                    objDT.Columns.Add("SrNo", typeof(int)).SetOrdinal(0);
                    for (i = 0; i < objDT.Rows.Count; i++)
                        objDT.Rows[i]["SrNo"] = i + 1;

                    gvDistFileStatus.DataSource = ds;
                    gvDistFileStatus.DataBind();
                    // The stored DataSet is what sorting, export and the logId path read; it is
                    // not stored when there are no rows.
                    Session["IndentReport"] = ds;
                    if (ds.Tables.Count > 0)
                        btnExcel.Enabled = true;
                    else
                        btnExcel.Enabled = false;
                    areaObj.AddToAuditLog(myCon, mySession, (String)Session["UserId"], "Generated DistributorDataImportingStatus Report.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    lblMessage.Text = "";
                }
                else
                {
                    // When there are no rows, the grid, the stored report and the export button
                    // are all cleared together.
                    gvDistFileStatus.DataSource = null;
                    gvDistFileStatus.DataBind();
                    Session["IndentReport"] = null;
                    btnExcel.Enabled = false;
                    lblMessage.Text = "No Record Found";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :generateButton_Click()", ex.ToString());
            }
        }

        #endregion

        #region "Data Grid Events"
        /// <summary>
        /// Runs for each row during DataBind; only data rows are changed.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                int blnSetColor;
                // Colouring is skipped for report types "2" and "5", and when reportType was never
                // set during this request, which leaves it null.
                if (reportType != "5" && reportType != "2" && reportType != null)
                {
                    blnSetColor = 0;
                    try
                    {
                        // When the row has no IsAnyDiscrepancy column or the value will not
                        // convert, the error is logged and blnSetColor stays 0, so the row is left
                        // uncoloured.
                        blnSetColor = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "IsAnyDiscrepancy"));
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :generateButton_Click()", ex.ToString());
                    }

                    if (blnSetColor == 1)
                        e.Row.Cells[1].BackColor = System.Drawing.Color.Red;
                }
                // The text is read before the controls are cleared. It becomes a link back to this
                // page with logId set, which takes Page_Load's history-export path.
                string strLogID = e.Row.Cells[1].Text;
                HyperLink link = new HyperLink();
                link.Text = strLogID;
                link.NavigateUrl = "DistributorDataImportingStatus.aspx?logId=" + strLogID;
                e.Row.Cells[1].Controls.Clear();
                e.Row.Cells[1].Controls.Add(link);
            }
        }

        #endregion

        /// <summary>
        /// Clears the filters and the stored report. ddlReportType is left as it is. txtTo is
        /// emptied, so the next generate resets both dates to today.
        /// </summary>
        protected void resetButton_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtDistributorName.Text = string.Empty;
            hdfDistributorid.Value = "";
            ddlBranch.SelectedIndex = 0;
            ddlDistributorGroup.SelectedIndex = 0;
            ddlDistributorType.SelectedIndex = 0;
            Session["IndentReport"] = null;
            gvDistFileStatus.DataSource = null;
            gvDistFileStatus.DataBind();
            btnExcel.Enabled = false;
            txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtTo.Text = "";
            lblMessage.Text = "";
        }

        /// <summary>
        /// Exports the report stored in Session["IndentReport"]. btnExcel is enabled only after a
        /// non-empty report has been stored or shown.
        /// </summary>
        protected void exportButton_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                String strFileName = Session["UserName"] + "_DistributorDataImportingStatus_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string strHTML = "";
                string strFile = string.Empty;
                strFile = Server.MapPath(strFileName);
                if (System.IO.File.Exists(strFile))
                    System.IO.File.Delete(strFile);

                // For this export the date period is the "From To To" text; the logId path passes
                // an empty period instead.
                strHTML = DistributorFileUploadStatus_Excel((DataSet)Session["IndentReport"], txtFrom.Text + " To " + txtTo.Text, (String)Session["UserName"]);

                System.IO.StreamWriter strWriter = System.IO.File.AppendText(strFile);
                strWriter.WriteLine(strHTML);
                strWriter.Close();

                String strJscript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFileName) + "','DistributorFileUploadStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strJscript);
                }
                // Rebinding runs GridView1_RowDataBound again with the stored report type, which
                // rebuilds the links and colours after the postback.
                ds = (DataSet)Session["IndentReport"];
                reportType = (String)Session["ReportType"];
                gvDistFileStatus.DataSource = ds;               
                gvDistFileStatus.DataBind();
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (String)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }

        //Function used to export report in excel format
        public string DistributorFileUploadStatus_Excel(DataSet oDS, String datePeriod, String userName)
        {
            //fetch  Excel css from Session
            fetchExcelCss();
            // Builds the export as one HTML string: a heading table whose cells span every column,
            // then a bordered data table. fetchExcelCss must run first because the styles come
            // from the excel* fields.
            string GeneratedOn = "";
            StringBuilder sb = null;
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                //Set default header text
                if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
                {
                    // A timestamp supplied through the session is used once; the finally block
                    // clears it, so later exports fall back to the current time.
                    GeneratedOn = (String)HttpContext.Current.Session["GeneratedOnDateTime"];
                }
                else
                {
                    DateTime dtGenerated = DateTime.Now;
                    GeneratedOn = dtGenerated.ToString("dd-MMM-yyyy HH:mm:ss");
                }

                //Get column counts
                int iColCount = oDS.Tables[0].Columns.Count;
                //String variable to hold column names
                String sTmp = "", sTmp2 = "";
                //Start generating the table
                sb = new StringBuilder();
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                //Header rows
                if (!String.IsNullOrEmpty(strlogId))
                    sb.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + iColCount + " align='center'>" + ReportHead + "</TD></tr>");
                else
                    sb.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + iColCount + " align='center'>Distributor File Upload Status</TD></tr>");
                // Rows follow the title: the generated-on time, the date period (left out for a
                // logId export), the user name, and two empty spacer rows.
                sb.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + "> Generated On " + GeneratedOn);
                sb.Append("</TD></tr>");
                if (String.IsNullOrEmpty(strlogId))
                    sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + iColCount + " align='center'>As on " + datePeriod + "</TD></tr>");
                sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + iColCount + " align='center'>For " + userName + "</TD></tr>");
                sb.Append("<tr><TD colspan=" + iColCount + "></TD></tr>");
                sb.Append("<tr><TD colspan=" + iColCount + "></TD></tr>");
                sb.Append("</table>");

                //Start generating the table
                sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                //Build header row
                sb.Append("<tr style=" + excelHeader.ToString() + ">");
                // A column whose name contains "/" is shown using only the text before its last
                // "/" (for example "Sales/Mon" becomes "Sales"), and its cells get status
                // formatting below.
                for (int iCols = 0; iCols < oDS.Tables[0].Columns.Count; iCols++)
                {
                    //add header row
                    sTmp = oDS.Tables[0].Columns[iCols].ColumnName;
                    if (!sTmp.Contains("/"))
                    {
                        sb.Append("<TH rowspan'2'>" + sTmp + "</TH>");
                    }
                    else
                    {
                        sb.Append("<TD rowspan'2'>" + sTmp.Substring(0, sTmp.LastIndexOf("/")) + "</TD>");
                    }
                }
                sb.Append("</tr>");

                //Access status color 
                String[] sColor = (String[])Session["StatusColor"];
                // Status colours and texts come from the session. Index 0 is used for cells whose
                // value is "1", and index 1, if there is one, for empty cells.
                String[] sText = (String[])Session["StatusText"];
                String sBgColor;
                String sText1;
                String sDistName = "";

                //User data rows
                for (int iRows = 0; iRows < oDS.Tables[0].Rows.Count; iRows++)
                {
                    sb.Append("<TR>");
                    for (int iCols = 0; iCols < oDS.Tables[0].Columns.Count; iCols++)
                    {
                        sTmp2 = oDS.Tables[0].Rows[iRows][iCols].ToString();
                        sTmp = oDS.Tables[0].Columns[iCols].ColumnName;

                        // Joins the trimmed values of columns 1 to 3. When all three are empty,
                        // the status formatting is skipped for that row. The table must have at
                        // least four columns.
                        sDistName = oDS.Tables[0].Rows[iRows][1].ToString().Trim() + oDS.Tables[0].Rows[iRows][2].ToString().Trim() + oDS.Tables[0].Rows[iRows][3].ToString().Trim();

                        // A "1" in a "/" column shows the first status text on the first colour,
                        // or on white when that colour is empty.
                        if (sTmp2 == "1" && sTmp.Contains("/") && sDistName != "")
                        {
                            if (sColor[0] == "")
                                sBgColor = "#FFFFFF";
                            else
                                sBgColor = sColor[0];

                            if (sText[0] == "")
                                sText1 = "";
                            else
                                sText1 = sText[0];

                            sb.Append("<TD bgcolor='" + sBgColor + "'>" + sText1 + "</TD>");
                        }
                        else if (sTmp2 == "" && sTmp.Contains("/") && sDistName != "")
                        {
                            // An empty value in a "/" column uses the second colour and text only
                            // when the arrays have exactly two entries; otherwise the cell is
                            // white with no text.
                            if (sColor.Length == 2)
                                sBgColor = sColor[1];
                            else
                                sBgColor = "#FFFFFF";

                            if (sText.Length == 2)
                                sText1 = sText[1];
                            else
                                sText1 = "";

                            sb.Append("<TD bgcolor='" + sBgColor + "'>" + sText1 + "</TD>");
                        }
                        else
                        {
                            // Every other cell is written as its raw value.
                            sb.Append("<TD>" + sTmp2 + "</TD>");
                        }
                    }
                    sb.Append("</TR>");
                }

                //Table end.
                sb.Append("</table>");
                sb.Append("</body></html>");
            }
            catch (OdbcException ex)
            {
                // Only ODBC exceptions are caught here; any other exception reaches the caller
                // after the finally block has cleared the timestamp.
                exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Runs on success and on failure, so a timestamp from the session never carries
                // over to a later export.
                HttpContext.Current.Session["GeneratedOnDateTime"] = null;
            }
            //return the string for generating HTML file
            return sb.ToString();
        }

        /// <summary>
        /// Wraps each session style value in double quotes so it can be placed after "style=". A
        /// missing session entry gives an empty quoted style.
        /// </summary>
        public void fetchExcelCss()
        {
            excelHeader = "\"" + HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + HttpContext.Current.Session["excelTitle"] + "\"";
            excelMainHeader = "\"" + HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + HttpContext.Current.Session["excelTable"] + "\"";
        }
    }
}
