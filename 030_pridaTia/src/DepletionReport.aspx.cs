/*
 * Builds a depletion report page that first checks the requesting user against a control-access
 * table, then runs the stored procedure prDepletionReport with date, mode and list filters, and
 * shows the result in a paged grid. On first load, Page_Load fills seven filter list boxes through
 * FillCombo according to the sales-data mode, and records each list's row count in ViewState.
 * btnGo_Click gathers the selected filter ids through BindFilters, runs the procedure, logs the
 * run as a recent report, and caches the result DataSet in Session. The paging handlers and
 * btnCSV_Click read that Session copy instead of querying again. Every postback handler first
 * checks isAccessDenied, which Page_Load sets when it redirects an unauthorised user.
 */
using System;
using System.Web;
using AjaxControlToolkit;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Configuration;
using Smile.net;
using System.Web.SessionState;
using System.Web.Profile;

namespace pridaTia
{
    public partial class DepletionReport : System.Web.UI.Page , IRequiresSessionState 
    {
        /// <summary>
        /// Shared helper used for the list queries, for looking up and inserting recent-report
        /// records, and for the page heading passed to the recent-report insert.
        /// </summary>
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Scratch DataSet that FillCombo replaces once per list and that btnGo_Click fills with
        /// the report. The report instance is also put in Session["dsReport"], so a later FillCombo
        /// reassignment of this field leaves the cached report untouched.
        /// </summary>
        DataSet dataSet = new DataSet();
        /// <summary>
        /// Used here only for WriteToLog, on both the normal and the error paths.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Holds the Session copy of the report while a navigation handler rebinds the grid to
        /// another page.
        /// </summary>
        DataSet oDS = new DataSet();
        /// <summary>
        /// Quoted, comma-joined copy of the seven fixed procedure arguments, stored through
        /// InsertRecentReport as the run's parameter text.
        /// </summary>
        string execStmt = "";
        string execStmtCriteria = "";
        /// <summary>
        /// Filled only on the DisplayRecent path of the first load. When it is non-empty,
        /// btnGo_Click replays these saved values and ignores the form's filters.
        /// </summary>
        string RecentReportParameter = "";
        string strLoginId;
        /// <summary>
        /// Connection string and connection used by btnGo_Click for the report query. They are
        /// created in Page_Load after the access check, so they exist on every request that reaches
        /// the handlers.
        /// </summary>
        string strConn;
        string strUserAreaId;
        OdbcConnection odbcConn;
        /// <summary>
        /// conUrl, cmdUrl and cm exist only for the access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        /// <summary>
        /// Session key suffix made of UserId plus a time stamp. It ties the favourite-report data
        /// stored in btnGo_Click to the later lnkBtnFavoutrite_Click.
        /// </summary>
        string dtTimeStamp = string.Empty;
        /// <summary>
        /// Human-readable summary of the fresh-run criteria, stored in Session under "selection"
        /// plus the time stamp. It stays empty on the DisplayRecent path.
        /// </summary>
        string strFavouriteReportCriteria = string.Empty;
        /// <summary>
        /// Built by BindFilters: per filter, either null or a quoted id list, separated by commas,
        /// with no trailing comma after the distributor entry.
        /// </summary>
        string strExecuteStmt = string.Empty;
        /// <summary>
        /// Comma-joined selected ids per list, filled by BindFilters. A new page object is created
        /// for each request, so these start empty every time and BindFilters can append without
        /// clearing them. An empty value is sent to the procedure as DBNull.
        /// </summary>
        string strFlavourIds_ = string.Empty;
        string strCustomerClassIds_ = string.Empty;
        string strCustomerClass2Ids_ = string.Empty;
        string strDivisionIds_ = string.Empty;
        string strBrandIds_ = string.Empty;
        string strCusSegIds_ = string.Empty;
        string strDistributorIds_ = string.Empty;

        /// <summary>
        /// Read when the page object is constructed. Convert.ToBoolean(null) returns false, so a
        /// missing IsOktaLogin key selects the DynamicLogin.html fallback.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Runs during ucId's Init, which the page lifecycle places before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, System.EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Defaults to false. It is set in Page_Load only when the user is redirected to Menu.aspx.
        /// CompleteRequest does not stop the page's own event processing, so each postback handler
        /// tests this flag and returns early.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Page_Load runs in two guarded stages. The first try decides whether the user may see
        /// this URL and sends the browser elsewhere on failure. The second try sets up the first
        /// view: default dates, an optional replay of a recent report, and the filter lists. Every
        /// request clears lblErrorMsg, so a message shows only for the action just taken.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A fresh connection for the access lookup. The open-state test below matters only
                // because the object is new on each request.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string sAbsolutePath = HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the user holds a right on the first CONTROLMASTER entry
                // whose Url equals this page's path. The path has every slash removed, so
                // "/DepletionReport.aspx" becomes "DepletionReport.aspx", and
                // "/app/DepletionReport.aspx" becomes "appDepletionReport.aspx".
                string sSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(sSql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sAbsolutePath.Replace("/", "");

                // Separate lookup that tells whether the page is registered in CONTROLMASTER at
                // all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sAbsolutePath.Replace("/", "");

                // Access is refused only when the page is registered and the user has no matching
                // right. A page with no CONTROLMASTER row is open to everyone. Redirect with false
                // plus CompleteRequest ends the request without a thread abort, and the flag then
                // blocks the event handlers.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();
                exp.WriteToLog(@"DepletionReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a connection error, sends the browser
                // to a login page chosen by the IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog(@"DepletionReport.aspx.cs :Page Load ", ex.ToString());
            }
            strConn = ConfigurationManager.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(strConn);

            // Session values are cast directly. If they are missing, these fields are null and are
            // later sent as null parameter values.
            strLoginId = (string)Session["LoginId"];
            strUserAreaId = (string)Session["UserAreaID"];
            lblErrorMsg.Text = "";

            try
            {
                // First-view setup runs only on the initial GET. Postbacks keep the list items and
                // ViewState counts from this point.
                if (!this.Page.IsPostBack)
                {
                    navigatorSetting(false);
                    // Both dates default to today in dd-MMM-yyyy form. This also lets the replay
                    // below pass btnGo_Click's date checks, because From equals To.
                    txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    OdbcDataReader odbcRead;
                    // DisplayRecent carries a key whose last underscore-separated part is the
                    // record id. For "x_y_42", Substring after LastIndexOf('_') gives "42". With
                    // no underscore, LastIndexOf returns -1 and the whole value is used.
                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        odbcRead = cmGen.SearchRecentRecord(ConfigurationManager.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        // If several rows come back, the last row's criteria and parameter win,
                        // because each read overwrites the two values.
                        while (odbcRead.Read())
                        {
                            lblRecentCriteria.Text = odbcRead["criteria"].ToString();
                            RecentReportParameter = odbcRead["parameter"].ToString();
                        }
                        odbcRead.Close();
                        // Replays the saved run before FillCombo has loaded the lists. This works
                        // because the RecentReportParameter branch in btnGo_Click never reads the
                        // list boxes.
                        btnGo_Click(sender, e);
                    }
                    // Loads all seven lists for the mode currently selected in ddlSalesfor, and
                    // stores each list's row count in ViewState for BindFilters.
                    FillCombo();

                    // A client-side change of the sales mode calls the page script
                    // GetDistributor().
                    ddlSalesfor.Attributes.Add("onchange", "GetDistributor();");
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(@"SelsalixDepletionReport.aspx.cs :Page_Load()", ex.ToString());
            }
        }

        /// <summary>
        /// btnGo_Click has two ways to build the command. The replay path turns saved parameter
        /// text back into positional arguments. The fresh path reads the form and the BindFilters
        /// output into fourteen arguments. Both then fill the grid, cache the DataSet, and stamp
        /// Session keys for favourites and CSV export. Any exception, including an unparsable date,
        /// is logged and shown as a generic error, and the finally block closes the connection.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // A new result always starts on the first grid page. Otherwise an old page index could
            // point past the end of a shorter result.
            dgReportGrid.CurrentPageIndex = 0;
            try
            {
                odbcConn.Open();
                if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
                {
                    // Convert.ToDateTime uses the current culture, and text it cannot parse throws
                    // into the catch below. Equal dates are allowed, so a single-day range passes.
                    if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                    {
                        OdbcCommand odbcCmd;
                        OdbcDataAdapter odbcAdapt;
                        string str;
                        if (RecentReportParameter != "")
                        {
                            str = "EXEC [prDepletionReport] ";
                            // Quotes are removed and the text is split on every comma, giving one
                            // positional argument per piece. For "'a','b','c'" the command becomes
                            // "EXEC [prDepletionReport] ?,?,?" with the values a, b and c. Every
                            // value is passed as a string.
                            string[] sParaMeter = RecentReportParameter.Replace("'", "").Split(',');
                            for (int i = 0; i < sParaMeter.Length; i++)
                            {
                                str = str + "?,";
                            }
                            str = str.TrimEnd(',');
                            odbcCmd = new OdbcCommand(str, odbcConn);
                            // A CommandTimeout of 0 means no time limit, so a slow report runs to
                            // completion.
                            odbcCmd.CommandTimeout = 0;
                            // ODBC binds "?" markers by position, so values must be added in the
                            // same order as the markers.
                            for (int i = 0; i < sParaMeter.Length; i++)
                            {
                                odbcCmd.Parameters.AddWithValue("?", sParaMeter[i]);
                            }
                            odbcAdapt = new OdbcDataAdapter(odbcCmd);
                        }
                        else
                        {
                            // BindFilters must run before the filter parameters below are added,
                            // because it is what fills the strXxxIds_ fields they read.
                            BindFilters();
                            strFavouriteReportCriteria = "UserId:" + strLoginId + " AreaId:" + strUserAreaId + " FromDate:" + txtFromDate.Text + " ToDate:" + txtToDate.Text + " IncludePromotion:" + chkIncludePromotion.Checked + " SalesDataFor:" + ddlSalesfor.SelectedValue + " IncludeInvoiceDetails:" + chkIncludeInvoiceDetails.Checked;
                            lblRecentCriteria.Text = "";
                            // Records the seven fixed arguments as quoted text separated by
                            // commas, the format the replay branch above strips and splits.
                            execStmt = "'" + strLoginId + "', '" + txtAreaID.Text + "','" + txtFromDate.Text + "','" + txtToDate.Text + "','" + chkIncludePromotion.Checked + "','" + ddlSalesfor.SelectedValue + "','" + chkIncludeInvoiceDetails.Checked + "'";
                            execStmtCriteria = "";
                            Session["ProcedureName"] = "prDepletionReport";

                            // Throws if Session["SubMenu"] is missing. The catch below then
                            // reports the failure, and no report is run.
                            string strSubMenuId = Session["SubMenu"].ToString();
                            // Logs this run as a recent report under the key
                            // ProcedureName_SubMenu, keeping execStmt as its parameter text.
                            cmGen.InsertRecentReport(ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + '_' + strSubMenuId, execStmt, execStmtCriteria, "");

                            // Fourteen markers: seven fixed values, then seven filter id lists.
                            // Their order must match the procedure's parameter order, because ODBC
                            // matches them by position.
                            string procedureCommand = "EXEC prDepletionReport ?,?,?,?,?,?,?,?,?,?,?,?,?,?";
                            odbcCmd = new OdbcCommand(procedureCommand, odbcConn);
                            odbcCmd.CommandTimeout = 0;
                            odbcCmd.Parameters.AddWithValue("?", strLoginId);
                            odbcCmd.Parameters.AddWithValue("?", txtAreaID.Text);
                            odbcCmd.Parameters.AddWithValue("?", txtFromDate.Text);
                            odbcCmd.Parameters.AddWithValue("?", txtToDate.Text);
                            odbcCmd.Parameters.AddWithValue("?", chkIncludePromotion.Checked);
                            odbcCmd.Parameters.AddWithValue("?", ddlSalesfor.SelectedValue);
                            odbcCmd.Parameters.AddWithValue("?", chkIncludeInvoiceDetails.Checked);
                            // Each filter follows the same rule: a comma-joined id list such as
                            // "3,7,9" when at least one item was selected, or DBNull when none
                            // was, which leaves that filter to the procedure.
                            if (strFlavourIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strFlavourIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strCustomerClassIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strCustomerClassIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strCustomerClass2Ids_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strCustomerClass2Ids_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strDivisionIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strDivisionIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strBrandIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strBrandIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strCusSegIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strCusSegIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }
                            if (strDistributorIds_ != string.Empty)
                            {
                                odbcCmd.Parameters.AddWithValue("?", strDistributorIds_);
                            }
                            else
                            {
                                odbcCmd.Parameters.AddWithValue("?", DBNull.Value);
                            }

                            odbcAdapt = new OdbcDataAdapter(odbcCmd);
                        }

                        // Set again on the adapter's select command so both branches run without a
                        // time limit.
                        odbcAdapt.SelectCommand.CommandTimeout = 0;
                        // Fill uses the connection opened above, so it is left open after the fill
                        // and closed in the finally block.
                        odbcAdapt.Fill(dataSet);
                        dgReportGrid.DataSource = dataSet;
                        dgReportGrid.DataBind();

                        // The stamp has a four-digit year, a three-letter month, the day, a
                        // 12-hour hour, then minutes and seconds. Because the hour is 12-hour, a
                        // morning run and an evening run at the same clock time give the same
                        // stamp. The stamp is appended to UserId to form the Session key suffix.
                        string sDtTmpstmp = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                        dtTimeStamp = (string)Session["UserId"] + sDtTmpstmp;

                        // These keys are read back by lnkBtnFavoutrite_Click through
                        // Session["dtTimeStamp"]. A later run replaces dtTimeStamp, so a favourite
                        // always refers to the latest run.
                        Session["dtTimeStamp"] = dtTimeStamp;
                        Session["ControlId" + dtTimeStamp] = "587";
                        Session["fvrowGrp" + dtTimeStamp] = "";
                        Session["selection" + dtTimeStamp] = strFavouriteReportCriteria;

                        // The pager controls appear only when the first page has at least one row.
                        if (dgReportGrid.Items.Count > 0)
                        {
                            navigatorSetting(true);
                        }
                        // The cached DataSet feeds paging and CSV export. btnCSV uses strCSVName
                        // in the file name.
                        Session["dsReport"] = dataSet;
                        Session["strCSVName"] = "SelsalixDepletion";
                        btnCSV.Enabled = true;
                        lnkBtnFavoutrite.Visible = true;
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
                exp.WriteToLog(@"SelsalixDepletionReport.aspx.cs :btnGo_Click()", ex.ToString());
                lblErrorMsg.Text = "Error while generating report";
            }
            finally
            {
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
        }

        /// <summary>
        /// BindFilters handles seven list boxes in a fixed order: flavour, customer class, customer
        /// class 2, division, brand, customer segment and distributor. For each list it collects
        /// the selected values twice, into a local string and into the matching strXxxIds_ field,
        /// and counts the selections. The count is compared with the three ViewState totals for
        /// that list, one per mode. On a match, "null" is added to strExecuteStmt; otherwise the
        /// quoted id list is added. The strXxxIds_ fields keep the full list either way, and only
        /// those fields reach the procedure.
        /// </summary>
        private void BindFilters()
        {
            string strFlavour = string.Empty;
            string strCustmrCls = string.Empty;
            string strCustmrCls2 = string.Empty;
            string strDivision = string.Empty;
            string strBrand = string.Empty;
            string strCusSeg = string.Empty;
            string strDistributor = string.Empty;
            // Selection counter, reset before each list.
            int chkCntr = 0;

            try
            {
                foreach (ListItem itemLstItem in this.lstFlavour.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strFlavour = strFlavour + itemLstItem.Value + ",";
                        strFlavourIds_ = strFlavourIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }

                }

                // Removes the trailing comma: "3,7," becomes "3,7".
                if (strFlavourIds_ != string.Empty)
                {
                    strFlavourIds_ = strFlavourIds_.TrimEnd(',');
                }

                // Convert.ToInt32(null) returns 0, so a ViewState count never set, for a mode not
                // yet loaded, reads as 0. Zero selections then match it and produce null.
                int intownFlav = Convert.ToInt32(this.ViewState["cntOwnFlvr"]);
                int intownCompFlav = Convert.ToInt32(this.ViewState["cntOwnCompFlvr"]);
                int intCompFlav = Convert.ToInt32(this.ViewState["cntCompFlvr"]);
                // Counts stored by other modes persist in ViewState across postbacks. So a match
                // can come from any mode loaded earlier, not only the current one. Example: with
                // 12 flavours loaded and all 12 selected, "null," is added.
                if (chkCntr == intownFlav)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompFlav)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompFlav)
                {
                    strExecuteStmt += "null,";
                }
                else
                {
                    // Drops the trailing comma before quoting: "3,7," becomes "'3,7',".
                    if (strFlavour.Length > 0)
                    {
                        strFlavour = strFlavour.Substring(0, strFlavour.Length - 1);
                        strExecuteStmt += "'" + strFlavour + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }

                // Each list repeats the flavour steps with its own ViewState keys.
                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstCustmrClass.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strCustmrCls = strCustmrCls + itemLstItem.Value + ",";
                        strCustomerClassIds_ = strCustomerClassIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }

                if (strCustomerClassIds_ != string.Empty)
                {
                    strCustomerClassIds_ = strCustomerClassIds_.TrimEnd(',');
                }

                int intownCustmrCls = Convert.ToInt32(this.ViewState["cntOwnCustmrCls"]);
                int intownCompCustCls = Convert.ToInt32(this.ViewState["cntOwnCompCustCls"]);
                int intCompCustmrCls = Convert.ToInt32(this.ViewState["cntCompCustmrCls"]);
                if (chkCntr == intownCustmrCls)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompCustCls)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompCustmrCls)
                {
                    strExecuteStmt += "null,";
                }
                else
                {


                    if (strCustmrCls.Length > 0)
                    {
                        strCustmrCls = strCustmrCls.Substring(0, strCustmrCls.Length - 1);
                        strExecuteStmt += "'" + strCustmrCls + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }


                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstCustmrClass2.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strCustmrCls2 = strCustmrCls2 + itemLstItem.Value + ",";
                        strCustomerClass2Ids_ = strCustomerClass2Ids_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }

                if (strCustomerClass2Ids_ != string.Empty)
                {
                    strCustomerClass2Ids_ = strCustomerClass2Ids_.TrimEnd(',');
                }

                int intownCustmrCls2 = Convert.ToInt32(this.ViewState["cntOwnCustmrCls2"]);
                int intownCompCustmrCls2 = Convert.ToInt32(this.ViewState["cntOwnCompCustCls2"]);
                int intCompCustmrCls2 = Convert.ToInt32(this.ViewState["cntCompCustmrCls2"]);
                if (chkCntr == intownCustmrCls2)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompCustmrCls2)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompCustmrCls2)
                {
                    strExecuteStmt += "null,";
                }
                else
                {

                    if (strCustmrCls2.Length > 0)
                    {
                        strCustmrCls2 = strCustmrCls2.Substring(0, strCustmrCls2.Length - 1);
                        strExecuteStmt += "'" + strCustmrCls2 + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }

                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstDivision.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strDivision = strDivision + itemLstItem.Value + ",";
                        strDivisionIds_ = strDivisionIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }
                if (strDivisionIds_ != string.Empty)
                {
                    strDivisionIds_ = strDivisionIds_.TrimEnd(',');
                }

                int intownDivsion = Convert.ToInt32(this.ViewState["cntOwnDivision"]);
                int intownCompDivsion = Convert.ToInt32(this.ViewState["cntOwnCompDivision"]);
                int intCompDivsion = Convert.ToInt32(this.ViewState["cntCompDivision"]);
                if (chkCntr == intownDivsion)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompDivsion)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompDivsion)
                {
                    strExecuteStmt += "null,";
                }
                else
                {

                    if (strDivision.Length > 0)
                    {
                        strDivision = strDivision.Substring(0, strDivision.Length - 1);
                        strExecuteStmt += "'" + strDivision + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }


                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstBrand.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strBrand = strBrand + itemLstItem.Value + ",";
                        strBrandIds_ = strBrandIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }

                if (strBrandIds_ != string.Empty)
                {
                    strBrandIds_ = strBrandIds_.TrimEnd(',');
                }

                int intownBrand = Convert.ToInt32(this.ViewState["cntOwnBrand"]);
                int intownCompBrand = Convert.ToInt32(this.ViewState["cntOwnCompBrand"]);
                int intCompBrand = Convert.ToInt32(this.ViewState["cntCompBrand"]);
                if (chkCntr == intownBrand)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompBrand)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompBrand)
                {
                    strExecuteStmt += "null,";
                }
                else
                {

                    if (strBrand.Length > 0)
                    {
                        strBrand = strBrand.Substring(0, strBrand.Length - 1);
                        strExecuteStmt += "'" + strBrand + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }


                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstCustSeg.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strCusSeg = strCusSeg + itemLstItem.Value + ",";
                        strCusSegIds_ = strCusSegIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }

                if (strCusSegIds_ != string.Empty)
                {
                    strCusSegIds_ = strCusSegIds_.TrimEnd(',');
                }

                int intownCustSeg = Convert.ToInt32(this.ViewState["cntOwnCustSeg"]);
                int intownCompCustSeg = Convert.ToInt32(this.ViewState["cntOwnCompCustSeg"]);
                int intCompCustSeg = Convert.ToInt32(this.ViewState["cntCompCustSeg"]);
                if (chkCntr == intownCustSeg)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intownCompCustSeg)
                {
                    strExecuteStmt += "null,";
                }
                else if (chkCntr == intCompCustSeg)
                {
                    strExecuteStmt += "null,";
                }
                else
                {

                    if (strCusSeg.Length > 0)
                    {
                        strCusSeg = strCusSeg.Substring(0, strCusSeg.Length - 1);
                        strExecuteStmt += "'" + strCusSeg + "',";
                    }
                    else
                    {
                        strExecuteStmt += "null,";
                    }
                }

                chkCntr = 0;
                foreach (ListItem itemLstItem in this.lstDistributor.Items)
                {
                    if (itemLstItem.Selected)
                    {
                        strDistributor = strDistributor + itemLstItem.Value + ",";
                        strDistributorIds_ = strDistributorIds_ + itemLstItem.Value + ",";
                        chkCntr++;
                    }
                }

                if (strDistributorIds_ != string.Empty)
                {
                    strDistributorIds_ = strDistributorIds_.TrimEnd(',');
                }

                int intownDistributor = Convert.ToInt32(this.ViewState["cntOwnDistributor"]);
                int intownCompDistributor = Convert.ToInt32(this.ViewState["cntOwnCompDistributor"]);
                int intCompDistributor = Convert.ToInt32(this.ViewState["cntCompDistributor"]);
                // The last filter adds its entry without a trailing comma, so strExecuteStmt ends
                // cleanly after seven entries.
                if (chkCntr == intownDistributor)
                {
                    strExecuteStmt += "null";
                }
                else if (chkCntr == intownCompDistributor)
                {
                    strExecuteStmt += "null";
                }
                else if (chkCntr == intCompDistributor)
                {
                    strExecuteStmt += "null";
                }
                else
                {

                    if (strDistributor.Length > 0)
                    {
                        strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                        strExecuteStmt += "'" + strDistributor + "'";
                    }
                    else
                    {
                        strExecuteStmt += "null";
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(@"DepletionReport.aspx.cs :BindFilters()", ex.ToString());
                lblErrorMsg.Text = "Error while generating report";
            }
        }

        /// <summary>
        /// FillCombo loads the seven lists according to ddlSalesfor: "1" uses own tables, "2"
        /// unions own and competition tables, and "3" uses competition tables only. Any other value
        /// loads nothing. Each list shows the name column and uses the id cast to int as its value.
        /// Each list's row count goes to a mode-specific ViewState key, which BindFilters later
        /// compares against. Any failure is logged and shown as a generic error, and lists bound
        /// before the failure stay bound.
        /// </summary>
        private void FillCombo()
        {
            string SqlStr = string.Empty;

            try
            {
                // Mode "1" stores its counts under cntOwn* keys.
                if (ddlSalesfor.SelectedValue == "1")
                {
                    SqlStr = "select distinct Flavour, cast(FLAVOURID as int) as FLAVOURID  from PItem";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstFlavour.DataSource = dataSet;
                    lstFlavour.DataTextField = "Flavour";
                    lstFlavour.DataValueField = "FLAVOURID";
                    lstFlavour.DataBind();
                    // The stored count is the number of rows the query returned, which equals the
                    // number of items just bound.
                    int cntownFlvr = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnFlvr"] = cntownFlvr;

                    SqlStr = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass.DataSource = dataSet;
                    lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                    lstCustmrClass.DataValueField = "CustomerClassId";
                    lstCustmrClass.DataBind();
                    int cntownCustmrCls = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCustmrCls"] = cntownCustmrCls;

                    SqlStr = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass2.DataSource = dataSet;
                    lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                    lstCustmrClass2.DataValueField = "CustomerClass2Id";
                    lstCustmrClass2.DataBind();
                    int cntownCustmrCls2 = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCustmrCls2"] = cntownCustmrCls2;

                    // Rows with a null Division are left out of the division list.
                    SqlStr = "select distinct Division,cast(DivisionId as int) as DivisionId from PItem  where Division is not null";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDivision.DataSource = dataSet;
                    lstDivision.DataTextField = "Division";
                    lstDivision.DataValueField = "DivisionId";
                    lstDivision.DataBind();
                    int cntownDivision = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnDivision"] = cntownDivision;

                    SqlStr = "select distinct Brand,cast(BrandId as int) as BrandId from PItem";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstBrand.DataSource = dataSet;
                    lstBrand.DataTextField = "Brand";
                    lstBrand.DataValueField = "BrandId";
                    lstBrand.DataBind();
                    int cntownBrand = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnBrand"] = cntownBrand;

                    SqlStr = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustSeg.DataSource = dataSet;
                    lstCustSeg.DataTextField = "CustomerSegment";
                    lstCustSeg.DataValueField = "CustomerSegmentId";
                    lstCustSeg.DataBind();
                    int cntownCustSeg = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCustSeg"] = cntownCustSeg;

                    SqlStr = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDistributor.DataSource = dataSet;
                    lstDistributor.DataTextField = "Distributor";
                    lstDistributor.DataValueField = "DistributorId";
                    lstDistributor.DataBind();
                    int cntownDistributor = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnDistributor"] = cntownDistributor;
                }
                else if (ddlSalesfor.SelectedValue == "2")
                {
                    // UNION removes rows that appear in both tables, so a flavour with the same
                    // name and id in both appears once.
                    SqlStr = "select distinct Flavour,cast(PItem.FLAVOURID as int) as FLAVOURID from PItem " +
                             "union " +
                             "select distinct Flavour, cast(PItemCompetition.FLAVOURID as int) as FLAVOURID from PItemCompetition ";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstFlavour.DataSource = dataSet;
                    lstFlavour.DataTextField = "Flavour";
                    lstFlavour.DataValueField = "FLAVOURID";
                    lstFlavour.DataBind();
                    int cntownCompFlvr = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompFlvr"] = cntownCompFlvr;

                    // The customer class, class 2, segment and distributor queries are the same in
                    // all three modes. Only the ViewState key they store their count under
                    // differs.
                    SqlStr = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass.DataSource = dataSet;
                    lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                    lstCustmrClass.DataValueField = "CustomerClassId";
                    lstCustmrClass.DataBind();
                    int cntownCompCustCls = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompCustCls"] = cntownCompCustCls;

                    SqlStr = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass2.DataSource = dataSet;
                    lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                    lstCustmrClass2.DataValueField = "CustomerClass2Id";
                    lstCustmrClass2.DataBind();
                    int cntownCompCustCls2 = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompCustCls2"] = cntownCompCustCls2;

                    SqlStr = "select distinct Division,cast(DivisionId as int) as DivisionId from PItem where  Division is not null " +
                             "union " +
                             "select distinct Division, cast(DivisionId as int) as DivisionId from PItemCompetition  where  Division is not null";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDivision.DataSource = dataSet;
                    lstDivision.DataTextField = "Division";
                    lstDivision.DataValueField = "DivisionId";
                    lstDivision.DataBind();
                    int cntownCompDivision = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompDivision"] = cntownCompDivision;

                    SqlStr = "select distinct Brand,cast(BrandId as int) as BrandId from PItem " +
                             "union " +
                             "select distinct Brand,cast(BrandId as int) as BrandId from PItemCompetition ";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstBrand.DataSource = dataSet;
                    lstBrand.DataTextField = "Brand";
                    lstBrand.DataValueField = "BrandId";
                    lstBrand.DataBind();
                    int cntownCompBrand = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompBrand"] = cntownCompBrand;

                    SqlStr = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustSeg.DataSource = dataSet;
                    lstCustSeg.DataTextField = "CustomerSegment";
                    lstCustSeg.DataValueField = "CustomerSegmentId";
                    lstCustSeg.DataBind();
                    int cntownCompCustSeg = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompCustSeg"] = cntownCompCustSeg;

                    SqlStr = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDistributor.DataSource = dataSet;
                    lstDistributor.DataTextField = "Distributor";
                    lstDistributor.DataValueField = "DistributorId";
                    lstDistributor.DataBind();
                    int cntownCompDistributor = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntOwnCompDistributor"] = cntownCompDistributor;
                }
                else if (ddlSalesfor.SelectedValue == "3")//Competition Products
                {
                    SqlStr = "select distinct Flavour,cast(PItemCompetition.FLAVOURID as int) as FLAVOURID from PItemCompetition";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstFlavour.DataSource = dataSet;
                    lstFlavour.DataTextField = "Flavour";
                    lstFlavour.DataValueField = "FLAVOURID";
                    lstFlavour.DataBind();
                    int cntownCompFlvr = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompFlvr"] = cntownCompFlvr;

                    SqlStr = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass.DataSource = dataSet;
                    lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                    lstCustmrClass.DataValueField = "CustomerClassId";
                    lstCustmrClass.DataBind();
                    int cntownCompCustCls = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompCustmrCls"] = cntownCompCustCls;

                    SqlStr = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustmrClass2.DataSource = dataSet;
                    lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                    lstCustmrClass2.DataValueField = "CustomerClass2Id";
                    lstCustmrClass2.DataBind();
                    int cntownCompCustCls2 = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompCustmrCls2"] = cntownCompCustCls2;


                    SqlStr = "select distinct Division,cast(DivisionId as int) as DivisionId from PItemCompetition where Division is not null";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDivision.DataSource = dataSet;
                    lstDivision.DataTextField = "Division";
                    lstDivision.DataValueField = "DivisionId";
                    lstDivision.DataBind();
                    int cntownCompDivision = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompDivision"] = cntownCompDivision;

                    SqlStr = "select distinct Brand,cast(BrandId as int) as BrandId from PItemCompetition";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstBrand.DataSource = dataSet;
                    lstBrand.DataTextField = "Brand";
                    lstBrand.DataValueField = "BrandId";
                    lstBrand.DataBind();
                    int cntownCompBrand = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompBrand"] = cntownCompBrand;


                    SqlStr = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstCustSeg.DataSource = dataSet;
                    lstCustSeg.DataTextField = "CustomerSegment";
                    lstCustSeg.DataValueField = "CustomerSegmentId";
                    lstCustSeg.DataBind();
                    int cntownCompCustSeg = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompCustSeg"] = cntownCompCustSeg;

                    SqlStr = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor ";
                    dataSet = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", SqlStr);
                    lstDistributor.DataSource = dataSet;
                    lstDistributor.DataTextField = "Distributor";
                    lstDistributor.DataValueField = "DistributorId";
                    lstDistributor.DataBind();
                    int cntownCompDistributor = dataSet.Tables[0].Rows.Count;
                    this.ViewState["cntCompDistributor"] = cntownCompDistributor;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(@"DepletionReport.aspx.cs :FillCombo()", ex.ToString());
                lblErrorMsg.Text = "Error while generating report";
            }
        }

        /// <summary>
        /// Shows or hides the three grid pager controls together.
        /// </summary>
        private void navigatorSetting(Boolean bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        /// <summary>
        /// The three navigation handlers each set the grid page from the command argument and
        /// rebind from the cached report without querying again. The (int) cast throws unless
        /// CommandArgument holds a boxed int.
        /// </summary>
        protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            // Reads the DataSet cached by btnGo_Click, so the pages always come from the most
            // recent run in this session.
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
        }
        /// <summary>
        /// Same steps as dgLeftNav_Command, plus a log entry.
        /// </summary>
        protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
            exp.WriteToLog(@"DepletionReport.aspx.cs :dgCenterNav_Command()", "");
        }
        /// <summary>
        /// Same steps as dgCenterNav_Command, with its own log label.
        /// </summary>
        protected void dgRightNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
            exp.WriteToLog(@"DepletionReport.aspx.cs :dgRightNav_Command()", "");
        }

        /// <summary>
        /// Writes the cached report to a CSV file in the page's server folder, then asks the
        /// browser to open it in a new window.
        /// </summary>
        protected void btnCSV_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string _Header = "";
            string strSqlFileName = string.Empty;
            string strFullPath = string.Empty;
            string strres = string.Empty;

            try
            {
                StreamWriter _File;

                // The file name is UserName_strCSVName_stamp.csv, using the same 12-hour stamp
                // format as btnGo_Click. Two exports by one user within the same clock second
                // overwrite each other, because the writer is opened with append set to false.
                strSqlFileName = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                // MapPath of a bare file name resolves next to the current page, so the file is
                // reachable at the relative URL used in the script below.
                strFullPath = Server.MapPath(strSqlFileName);

                _File = new System.IO.StreamWriter(strFullPath, false);
                // If no report has been run in this session, ds is null and the access below
                // throws into the catch, which shows the export error.
                DataSet ds = (DataSet)Session["dsReport"];
                _Header = "";
                // The header row lists column names separated by commas, without quotes. A table
                // with no columns writes no header line.
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    _Header = _Header + ds.Tables[0].Columns[i].ColumnName + ",";
                }
                if (_Header.Length > 0)
                {
                    _Header = _Header.Substring(0, _Header.Length - 1);
                    _File.Write(_Header);
                    _File.Write(_File.NewLine);
                }

                foreach (DataRow rw in ds.Tables[0].Rows)
                {
                    _Header = "";
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        // Every field is wrapped in double quotes and separated by commas. For the
                        // values 5 and A, the row is "5","A".
                        _Header = _Header + "\"" + rw[i].ToString() + "\",";
                    }
                    if (_Header.Length > 0)
                    {
                        _Header = _Header.Substring(0, _Header.Length - 1);
                        _File.Write(_Header);
                        _File.Write(_File.NewLine);
                    }
                }

                // Close the object
                _File.Close();
                // The startup script opens the new file by its relative name in a window named
                // DepletionReport.
                strres = "<script language=JavaScript>window.open('" + strSqlFileName + "','DepletionReport','width=1010,height=710,top=0,left=0," +
                               "toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The script is registered only once per request under the key "clientScript".
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strres);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(@"SelsalixDepletionReport.aspx.cs :btnCSV_Click()", ex.ToString());
                lblErrorMsg.Text = "Error while exporting report";
            }
        }

        /// <summary>
        /// Opens AddFavouriteReport.aspx in a pop-up for the last run. It uses the ControlId and
        /// time-stamp key that btnGo_Click saved in Session.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // If no report was run, this is null. The ControlId lookup then uses the key
            // "ControlId" alone, and the URL gets empty values.
            dtTimeStamp = (string)Session["dtTimeStamp"];
            string ControlId = (string)Session["ControlId" + dtTimeStamp];
            String RptTitle = string.Empty;
            String strRptTitle = "Depletion Report_";
            RptTitle = strRptTitle + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            // The report title is "Depletion Report_" plus a new time stamp. ID passes the same
            // key suffix that btnGo_Click used for its Session entries.
            string s = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + RptTitle + " " + "&selection=''" + "&ReportHead=''&ID=" + dtTimeStamp + "";

            string popUp = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");" +
            "mywin.location.href=\"" + s + "\";mywin.focus();</script>";
            // Response.Write emits the script before the page's normal markup, so it runs as soon
            // as the response begins to render.
            Response.Write(popUp);
        }

        /// <summary>
        /// When the mode changes on the server, the lists are reloaded for the new mode, and
        /// GetDistributor() is queued to run on the client after the page loads.
        /// </summary>
        protected void ddlSalesfor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            FillCombo();
            // The true argument makes ASP.NET add the script tags around the call.
            ClientScript.RegisterStartupScript(this.GetType(), "alert", "GetDistributor();", true);
        }

        /// <summary>
        /// Reloads only the distributor list. It is limited by area when an area name is present,
        /// and lists every distributor otherwise.
        /// </summary>
        protected void btnLoadDistributor_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strAreaName = txtAreaName.Text;
            string strAreaId = txtAreaID.Text;
            string SqlStr = string.Empty;
            DataSet ds = new DataSet();
            try
            {
                // The filter depends on txtAreaName being non-empty, but the query matches on
                // txtAreaID.
                if (strAreaName != "")
                { 
                    OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    conn.Open();

                    // The pattern is the area id wrapped in percent signs, so it matches any
                    // AreaParentId containing that text. An id of "12" also matches "112" and
                    // "123".
                    SqlStr = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor where areaid in (SELECT AreaId FROM AreaParentList where AreaParentId like (?))";

                    OdbcCommand sqlComm = new OdbcCommand(SqlStr, conn);
                    sqlComm.Parameters.AddWithValue("?", "%" + strAreaId + "%");

                    OdbcDataAdapter adapter2 = new OdbcDataAdapter(sqlComm);
                    adapter2.Fill(ds, "PDistributor");
                    conn.Close();
                    // The new count is stored under cntCompDistributor whatever mode is selected,
                    // so BindFilters treats selecting every listed distributor as no filter.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        lstDistributor.DataSource = ds;
                        lstDistributor.DataTextField = "Distributor";
                        lstDistributor.DataValueField = "DistributorId";
                        lstDistributor.DataBind();
                        int cntownCompDistributor = ds.Tables[0].Rows.Count;
                        this.ViewState["cntCompDistributor"] = cntownCompDistributor;
                    }
                    else
                    {
                        // An empty string as DataSource binds no items, which clears the list when
                        // the area has no distributors.
                        lstDistributor.DataSource = "";
                        lstDistributor.DataBind();
                    }
                }
                else
                {
                    // Without an area name, all distributors are loaded. If that query returns no
                    // rows, the list keeps its current items.
                    SqlStr = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";
                    ds = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "PDistributor", SqlStr);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        lstDistributor.DataSource = ds;
                        lstDistributor.DataTextField = "Distributor";
                        lstDistributor.DataValueField = "DistributorId";
                        lstDistributor.DataBind();
                        int cntownCompDistributor = ds.Tables[0].Rows.Count;
                        this.ViewState["cntCompDistributor"] = cntownCompDistributor;
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(@"DepletionReport.aspx.cs :btnLoadDistributor_Click()", ex.ToString());
                lblErrorMsg.Text = "Error while generating report";
            }
        }
    }
}
