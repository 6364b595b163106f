/*
 * Shows a compliance report page: it checks the request against the user's control rights, then,
 * on first load, resolves the user and fills an executive dropdown and a default month range.
 * btnGo_Click runs prSelrarenComplianceReport with those filters, renames result columns through
 * reportcontrolmaster, and binds the first table to a paged DataGrid. The grid data is kept in
 * Session["ReportData"], which the three navigator handlers and the Excel export read back. The
 * export turns that DataSet into an HTML table string, appends it to a .xls file beside the page
 * and opens it in a popup. The handlers run after Page_Load and return early when the
 * isAccessDenied field was set there.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using Smile.net;
using System.Data;
using System.Configuration;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace pridaTiat
{
    /// <summary>
    /// Code-behind for the report page; most fields are per-request scratch state that the handlers
    /// overwrite in turn, while anything that must survive a postback goes through Session or
    /// ViewState.
    /// </summary>
    public class SelsalixMiniComplianceReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager ScriptManager1;
        protected Label lblLoginUserName;
        protected Label lblManagerName;
        protected Label lblExecutive;
        protected DropDownList ddlExecutive;
        protected Label lblIncludeChildren;
        protected CheckBox chkIncludeChildren;
        protected Label lblDate;
        protected TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
        protected Label lblToDate;
        protected TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
        protected Button btnGo;
        protected Button btReset;
        protected Button btnExcel;
        protected Button lnkBtnFavoutrite;
        protected Label lblError;
        protected DataGrid dgReport;
        protected DataGridNavigator dgLeftNav;
        protected DataGridNavigator dgCenterNav;
        protected DataGridNavigator dgRightNav;
        protected HtmlForm form1;

        /// <summary>
        /// Typed view of the request's profile, cast from Context.Profile.
        /// </summary>
        protected new DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }

        /// <summary>
        /// Typed view of the running application instance, cast from Context.ApplicationInstance.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        GenClass objGen = new GenClass();
        Export exp = new Export();
        /// <summary>
        /// Read once each time the page object is created; every handler that builds its own
        /// OdbcConnection uses this value.
        /// </summary>
        string strConnection = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
        string strQuery = "";
        string strLoginId;
        string strUseAreaID = string.Empty;
        string strCriteria = string.Empty;
        /// <summary>
        /// Column count written by the navigator handlers and by Export_Master_Excel, where it sets
        /// the colspan of the heading rows.
        /// </summary>
        int Colno;
        string strReportName = string.Empty;
        string dtTimeStamp = string.Empty;
        /// <summary>
        /// Holds the DataSet read back from Session["ReportData"] while a navigator handler rebinds
        /// the grid.
        /// </summary>
        DataSet dsReport = new DataSet();
        /// <summary>
        /// Shared by the dropdown fill, which adds table "SalesmanTbl", and btnGo_Click, which
        /// replaces it with a new DataSet before running the report.
        /// </summary>
        DataSet ds = new DataSet();
        string excelHeader;
        string excelTitle;
        string excelTD;
        string excelTotal;
        string excelMainHeader;
        string excelTable;
        string userid = string.Empty;
        string usertype = string.Empty;
        string userarea = string.Empty;
        string username = string.Empty;
        string strManagerName = string.Empty;
        string strUserType = string.Empty;
        /// <summary>
        /// cmd and da are reused by many methods; each query replaces them, so no method can rely
        /// on their earlier contents.
        /// </summary>
        OdbcCommand cmd = new OdbcCommand();
        OdbcDataAdapter da = new OdbcDataAdapter();
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        string query = string.Empty;
        OdbcCommand cm;
        /// <summary>
        /// Picks the login page used when the access check in Page_Load throws; Convert.ToBoolean
        /// gives false when the setting is missing.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Calls Redirect on the ucId user control while that control initialises, before Page_Load
        /// runs.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }


        /// <summary>
        /// Set only in Page_Load when the user lacks rights to this URL; because that redirect does
        /// not end the request, postback events still fire, and each handler tests this flag first.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Access check: cm looks for a rights row linking the login to the CONTROLMASTER
                // entry for this URL, and cmdUrl checks whether the URL is registered at all.
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string strURLPath = Context.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId " +
                " and UserId = ? " +
                "and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The URL key is the request path with every slash removed, e.g.
                // "/SelsalixMiniComplianceReport.aspx" becomes
                // "SelsalixMiniComplianceReport.aspx", and "/app/X.aspx" would become "appX.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURLPath.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURLPath.Replace("/", "");
                // Only a registered page with no matching rights row is refused; a URL absent from
                // CONTROLMASTER passes the check.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false plus CompleteRequest skips the rest of the pipeline
                    // without aborting the thread, and isAccessDenied blocks the event handlers
                    // that would otherwise still run.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the access check, such as a failed connection, sends the
                // user to a login page chosen by the IsOktaLogin setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :Page Load ", ex.ToString());
            }
            strLoginId = (string)Session["LoginId"];
            OdbcConnection con = new OdbcConnection(strConnection);

            // DataSource is not kept across postbacks, so here it is normally null and both
            // buttons start disabled; BindGridData and the navigator handlers enable them again
            // later in the same request.
            if (dgReport.DataSource != null)
            {
                btnExcel.Enabled = true;
                lnkBtnFavoutrite.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
                lnkBtnFavoutrite.Enabled = false;
            }
            if (!IsPostBack)
            {
                strLoginId = (string)Session["LoginId"];
                con.Open();
                string strSalesmanLabel = objGen.getLabelName("SALESMAN");
                // IsAuthorizedUser fills the userid, usertype, userarea and username fields; all
                // four must be non-empty for the page to be set up.
                IsAuthorizedUser();
                if (!string.IsNullOrEmpty(userid) && !string.IsNullOrEmpty(usertype) && !string.IsNullOrEmpty(userarea) && !string.IsNullOrEmpty(username))
                {
                    // Title-cases the label returned for "SALESMAN" and appends " :", e.g.
                    // "EXECUTIVE" gives "Executive :"; the Substring(Length - 2) calls that build
                    // the dropdown placeholder strip those two characters again.
                    if (strSalesmanLabel.Length != 0) { lblExecutive.Text = char.ToUpper(strSalesmanLabel[0]) + strSalesmanLabel.Substring(1).ToLower() + " :"; }
                    // Two ways to identify the user: the login already in session, or userid and
                    // password given in the query string.
                    if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                    {
                        // The area id ends up in strUseAreaID, which this page only writes to the
                        // log at the end of Page_Load.
                        strQuery = "select AreaId from UserMaster where id=?";
                        cmd = new OdbcCommand(strQuery, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                        cmd.CommandTimeout = 0;
                        object objBranchID = cmd.ExecuteScalar();
                        if (objBranchID != null && objBranchID != DBNull.Value)
                        { strUseAreaID = objBranchID.ToString(); }
                        // The dropdown lists type '2' users found among the ids returned by
                        // fnGetUserChildren for the current login, skipping blank names or ids,
                        // sorted by name.
                        strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                        cmd = new OdbcCommand(strQuery, con);
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                        da = new OdbcDataAdapter(cmd);
                        da.Fill(ds, "SalesmanTbl");
                        ddlExecutive.DataSource = ds;
                        ddlExecutive.DataTextField = "name";
                        ddlExecutive.DataValueField = "id";
                        ddlExecutive.DataBind();
                        // Index 0 is a "Select ..." placeholder; btnGo_Click treats index 0 as
                        // "all executives" and passes an empty ExecutiveId.
                        ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length) - 2));
                    }
                    else
                    {
                        // Resolves the user id from the query-string login and the MD5 hash of the
                        // given password; if no row matches, strLoginId keeps the session value,
                        // and it is then written back to Session["LoginId"].
                        strQuery = "select id from usermaster where login= ? and password= ?";
                        cmd = new OdbcCommand(strQuery, con);
                        cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"].ToString();
                        cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString());
                        cmd.CommandTimeout = 0;
                        object objLoginID = cmd.ExecuteScalar();
                        if (objLoginID != null && objLoginID != DBNull.Value)
                        { strLoginId = objLoginID.ToString(); }
                        Session["LoginId"] = strLoginId;
                        strQuery = "select AreaId from UserMaster where id=?";
                        cmd = new OdbcCommand(strQuery, con);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                        cmd.CommandTimeout = 0;
                        object objBranchID = cmd.ExecuteScalar();
                        if (objBranchID != null && objBranchID != DBNull.Value)
                        { strUseAreaID = objBranchID.ToString(); }
                        strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                        cmd = new OdbcCommand(strQuery, con);
                        cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                        da = new OdbcDataAdapter(cmd);
                        da.Fill(ds, "SalesmanTbl");
                        ddlExecutive.DataSource = ds;
                        ddlExecutive.DataTextField = "name";
                        ddlExecutive.DataValueField = "id";
                        ddlExecutive.DataBind();
                        ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length) - 2));
                    }
                    // Loads the user's type; for type "2" the include-children checkbox is shown
                    // unchecked, and for any other type it is hidden and forced on, so the report
                    // always includes children.
                    ddlExecutive.SelectedIndex = 0;
                    strQuery = " select type from USERMASTER where id= ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objUserType = cmd.ExecuteScalar();
                    if (objUserType != null && objUserType != DBNull.Value)
                    { strUserType = objUserType.ToString(); }
                    if (strUserType == "2")
                    {
                        chkIncludeChildren.Checked = false;
                        lblIncludeChildren.Visible = true;
                        chkIncludeChildren.Visible = true;
                    }
                    else
                    {
                        chkIncludeChildren.Checked = true;
                        lblIncludeChildren.Visible = false;
                        chkIncludeChildren.Visible = false;
                    }
                    // Defaults the period to the current month and hides the pager until a report
                    // is bound.
                    setDate();
                    navigatorSetting(false);
                    con.Close();
                }
                else
                {
                    // Reached when IsAuthorizedUser could not fill all four user fields.
                    con.Close();
                    Response.Redirect("");
                }
            }
            exp.WriteToLog("Page Load() : ", strUseAreaID);
        }





        protected void btnGo_Click(object sender, EventArgs e)
        {
            // Same guard as in every postback handler: stop if Page_Load refused access.
            if (isAccessDenied)
            {
                return;
            }
            string IncludeChildren = string.Empty;
            string SqlQuery = string.Empty;
            // A new DataSet so that rows from an earlier fill are not mixed into this result.
            ds = new DataSet();
            string strUserId = string.Empty;
            string strExecutiveId = string.Empty;
            string strQuery = string.Empty;
            string controlName = string.Empty;
            string controlId = string.Empty;
            OdbcConnection con = new OdbcConnection(strConnection);


            try
            {
                // The title goes to Session and ViewState; btnExcel_Click later reads
                // ViewState["ReportName"] as both the file-name part and the sheet title.
                strReportName = "Compliance Report";
                Session["strReportName"] = strReportName;
                this.ViewState["ReportName"] = strReportName;
                OdbcDataAdapter sda;
                con.Open();
                strReportName = strReportName.Replace(" ", "");
                strUserId = (string)Session["LoginId"];
                // SqlQuery is not SQL but a readable summary of the filters, e.g. "UserId:U1
                // SalesmanId:S5 FromDate:<from> ToDate:<to> IncludeChildren:0", stored under
                // Session["selection" + timestamp] at the end.
                SqlQuery = "UserId:" + strUserId;

                if (ddlExecutive.SelectedIndex > 0)
                {
                    // strCriteria is kept in ViewState and becomes the "Generated for ..." line of
                    // the Excel export; the ListItem adds its text when concatenated.
                    strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                    SqlQuery = SqlQuery + " SalesmanId:" + ddlExecutive.SelectedValue;
                    strExecutiveId = strExecutiveId + ddlExecutive.SelectedValue;
                }
                else
                {
                    strCriteria = " For All " + lblExecutive.Text;
                    SqlQuery = SqlQuery + " SalesmanId:";
                }
                SqlQuery = SqlQuery + " FromDate:" + txtFromDate.Text;
                SqlQuery = SqlQuery + " ToDate:" + txtToDate.Text;

                if (chkIncludeChildren.Checked)
                {
                    IncludeChildren = "1";
                    SqlQuery = SqlQuery + " IncludeChildren:1";
                }
                else
                {
                    IncludeChildren = "0";
                    SqlQuery = SqlQuery + " IncludeChildren:0";
                }

                // ODBC binds '?' markers by position, so the five parameters must be added in
                // exactly the order UserId, ExecutiveId, FromDate, ToDate, IncludeChildren.
                strQuery = "EXEC [prSelrarenComplianceReport] @UserId = ?,@ExecutiveId = ? ,@FromDate = ?,@ToDate = ?, @IncludeChildren = ? ";


                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUserId;
                cmd.Parameters.Add(new OdbcParameter("ExecutiveId", OdbcType.VarChar)).Value = strExecutiveId;
                // Dates are parsed from the text boxes in the current culture; setDate fills them
                // as dd-MMM-yyyy, and an unparseable value throws into the catch below, leaving
                // the grid as it was.
                cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = DateTime.Parse(txtFromDate.Text);
                cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = DateTime.Parse(txtToDate.Text);
                cmd.Parameters.Add(new OdbcParameter("IncludeChildren", OdbcType.VarChar)).Value = IncludeChildren;

                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);

                sda = new OdbcDataAdapter(cmd);
                // A timeout of 0 lets the procedure run with no time limit.
                sda.SelectCommand.CommandTimeout = 0;
                sda.Fill(ds);
                // Each result column name is looked up as a controlid in reportcontrolmaster (one
                // query per column) and replaced by its controlname when one is found, e.g. column
                // "12" becomes "Outlet" if that row exists; unmatched names stay unchanged.
                for (int c = 0; c <= ds.Tables[0].Columns.Count - 1; c++)
                {
                    controlName = ds.Tables[0].Columns[c].ColumnName.ToString();
                    controlId = FindControlNameById(controlName);
                    if (controlId != null && controlId != "")
                    {
                        ds.Tables[0].Columns[c].ColumnName = controlId;
                    }
                }
                BindGridData(ds);
                ViewState["Criteria"] = strCriteria;
                // Timestamp key such as "<UserId>2024Jan05031522" uses the 12-hour "hh", so the
                // same key can repeat twelve hours apart; it ties the session keys below to the ID
                // passed by lnkBtnFavoutrite_Click.
                string strno = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                dtTimeStamp = (string)Session["UserId"] + strno;
                Session["dtTimeStamp"] = dtTimeStamp;
                Session["fvrowGrp" + dtTimeStamp] = "";
                Session["selection" + dtTimeStamp] = SqlQuery;
            }
            catch (Exception Ex)
            {
                // Failures are only logged; the grid and buttons keep whatever state they had
                // before the click.
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnGo_Click()", Ex.ToString());
            }
            finally
            {
                // Runs on success and failure, so the connection opened above is always closed
                // here.
                con.Close();
            }
        }


        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // ResetDefault restores the dates, dropdown, checkbox and empty grid.
            ResetDefault();
        }

        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strTitle = string.Empty;
            string strPath = string.Empty;
            string excelFilePath = string.Empty;
            try
            {

                // Title saved by btnGo_Click; the export also needs Session["ReportData"], which
                // only BindGridData sets when the report returned rows.
                strTitle = (string)ViewState["ReportName"];
                string t = string.Empty;
                string frmcriteria;
                // Relative file name "<UserName>_<title>_<timestamp>.xls"; Server.MapPath resolves
                // it against the page's folder, and the popup below opens the same relative path.
                strPath = (string)Session["UserName"] + "_" + strTitle + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                excelFilePath = Server.MapPath(strPath);
                if ((string)ViewState["Criteria"] != "")
                    frmcriteria = "Generated for " + (string)ViewState["Criteria"] + ",";
                else
                    frmcriteria = "";
                // Final criteria line, e.g. "Generated for  For All Executive :, Generated On
                // 05-Jan-2024 15:22:10", passed to the export as its Control argument.
                frmcriteria = frmcriteria + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

                string Reportheader = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;
                // Passed as isColumnHeader = true and isSrno = true, so only those branches of
                // Export_Master_Excel build this file; the empty t becomes the last heading row.
                string chkRecords = Export_Master_Excel((System.Configuration.ConfigurationManager.AppSettings["CompName"]), strTitle, frmcriteria, Reportheader, t, (DataSet)Session["ReportData"], true, true);
                // AppendText creates the file or appends to it; the seconds in the name keep one
                // export per second in its own file.
                StreamWriter swXsl = File.AppendText(excelFilePath);
                swXsl.WriteLine(chkRecords);
                swXsl.Close();
                // A true Session["IsExcel"] hands the written file to objGen.SaveAsExcel.
                bool IsExcelSave = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcelSave)
                {
                    objGen.SaveAsExcel(excelFilePath);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnExcel_Click()", ex.ToString());
            }
            // Registered after the try/catch, so the popup script is sent whether or not the file
            // was written.
            string strwindowattributes = "<script language=JavaScript>window.open('" + strPath + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strwindowattributes);
            }
        }
        /// <summary>
        /// Page method that only builds the ImageGallary.aspx address for the given order id; it
        /// touches no page state.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ShowImage(string orderId)
        {
            string returnval = "ImageGallary.aspx?OrderId=" + orderId;
            return returnval;
        }


        protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            string itemval = string.Empty;
            decimal numVal;
            // Column count stored by BindGridData for the table now bound.
            int ColCount = (int)ViewState["ColumnCount"];
            try
            {
                // Iterate through each column of the item
                for (int c = 1; c <= ColCount; c++)
                {
                    if (e.Item != null)
                    {
                        TableCell tc = e.Item.Cells[c];

                        itemval = tc.Text.Trim();
                        // Cell 15 of every non-header item is read as HH:mm:ss and shown in red
                        // when earlier than 07:30:00, e.g. "06:45:10" turns red and "08:00:00"
                        // does not; a value in another format throws, and the catch ends
                        // processing of that row.
                        if (c == 15 && e.Item.ItemType != ListItemType.Header)
                        {
                            DateTime dateTime1 = DateTime.ParseExact(itemval, "HH:mm:ss", CultureInfo.InvariantCulture);
                            if (dateTime1 < DateTime.ParseExact("07:30:00", "HH:mm:ss", CultureInfo.InvariantCulture))
                            {
                                tc.ForeColor = System.Drawing.Color.Red;
                            }
                        }

                        // Values that parse as decimal are right-aligned ("12.5") and all others
                        // left-aligned ("A1").
                        bool blnValue = decimal.TryParse(itemval, out numVal);
                        if (blnValue)
                            tc.HorizontalAlign = HorizontalAlign.Right;
                        else
                            tc.HorizontalAlign = HorizontalAlign.Left;
                    }
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :dgReport_ItemDataBound()", Ex.ToString());
            }
        }

        /// <summary>
        /// Binds the first table of a report result to the grid and switches the pager and buttons
        /// to match, treating "no tables" and "no rows" the same way.
        /// </summary>
        public void BindGridData(DataSet DsReport)
        {
            try
            {
                if (DsReport.Tables.Count > 0)
                {
                    // Stored before the row check so ItemDataBound always sees the column count of
                    // the latest result.
                    ViewState["ColumnCount"] = DsReport.Tables[0].Columns.Count;
                    if (DsReport.Tables[0].Rows.Count > 0)
                    {
                        // Resets to page 0 so a new result never opens on a page index left from
                        // the previous one.
                        dgReport.CurrentPageIndex = 0;
                        dgReport.DataSource = DsReport.Tables[0];
                        dgReport.DataBind();

                        // Only a non-empty result replaces Session["ReportData"]; on an empty
                        // result the previous data stays there for the export.
                        Session["ReportData"] = DsReport;
                        lblError.Text = "";
                        navigatorSetting(true);
                        btnExcel.Enabled = true;
                        lnkBtnFavoutrite.Enabled = true;
                    }
                    else
                    {
                        lblError.Text = "Record not found..";
                        dgReport.DataSource = null;
                        dgReport.DataBind();
                        navigatorSetting(false);
                        btnExcel.Enabled = false;
                        lnkBtnFavoutrite.Enabled = false;
                    }
                }
                else
                {
                    lblError.Text = "Record not found..";
                    dgReport.DataSource = null;
                    dgReport.DataBind();
                    navigatorSetting(false);
                    btnExcel.Enabled = false;
                    lnkBtnFavoutrite.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :BindGridData()", ex.ToString());
            }
        }

        /// <summary>
        /// Fills the userid, username, usertype and userarea fields that Page_Load requires, either
        /// from Session["UserId"] or from query-string credentials.
        /// </summary>
        private void IsAuthorizedUser()
        {
            try
            {
                exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
                string strconnectionstring = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"].ToString();
                string Userid = string.Empty;
                if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                {
                    // Uses Session["UserId"], not Session["LoginId"]; if that entry is missing,
                    // ToString throws, the catch logs it, and the four fields stay empty so
                    // Page_Load takes its redirect branch.
                    if (!string.IsNullOrEmpty(Session["UserId"].ToString()))
                    {
                        Userid = (string)Session["UserId"];
                        string sqlstring = "select id,Name,type,Areaid from usermaster where id=?";
                        DataSet dsuser = FillDataSet(strconnectionstring, sqlstring, Userid.ToString());
                        if (dsuser != null)
                        {
                            // When several rows come back, the last row's values are the ones
                            // kept.
                            for (int count = 0; count < dsuser.Tables[0].Rows.Count; count++)
                            {
                                userid = dsuser.Tables[0].Rows[count]["id"].ToString();
                                username = dsuser.Tables[0].Rows[count]["Name"].ToString();
                                usertype = dsuser.Tables[0].Rows[count]["type"].ToString();
                                userarea = dsuser.Tables[0].Rows[count]["Areaid"].ToString();
                                // In a normal session login, the user and manager name labels are
                                // hidden.
                                lblLoginUserName.Text = "";
                                lblLoginUserName.Visible = false;
                                lblManagerName.Text = "";
                                lblManagerName.Visible = false;
                            }
                        }
                    }
                }
                else
                {
                    string sqlstring1 = "select id from usermaster where Login=? and password=?";
                    // ReturnScalar gives "" when no user matches, and the lookup below then finds
                    // no rows, leaving the fields empty.
                    Userid = ReturnScalar(strconnectionstring, sqlstring1, Request.QueryString["userid"].ToString(), PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                    string sqlstring = "select id,Name,type,Areaid from usermaster where id=?";
                    DataSet dsuser = FillDataSet(strconnectionstring, sqlstring, Userid.ToString());
                    if (dsuser != null)
                    {
                        for (int count = 0; count < dsuser.Tables[0].Rows.Count; count++)
                        {
                            userid = dsuser.Tables[0].Rows[count]["id"].ToString();
                            username = dsuser.Tables[0].Rows[count]["Name"].ToString();
                            usertype = dsuser.Tables[0].Rows[count]["type"].ToString();
                            userarea = dsuser.Tables[0].Rows[count]["Areaid"].ToString();
                            lblLoginUserName.Visible = true;
                            lblLoginUserName.Text = "User Name:" + dsuser.Tables[0].Rows[count]["Name"].ToString();

                            lblManagerName.Visible = true;
                            // Manager name comes from the parent recorded for this user in
                            // organizationtree; ReturnScalar gives "" when there is none, so the
                            // label reads "Manager Name:".
                            strQuery = "select Name from USERMASTER where id in(select ParentId from organizationtree where userid=?)";

                            strManagerName = ReturnScalar(ConfigurationManager.AppSettings["ConnectionString"].ToString(), strQuery, userid);
                            lblManagerName.Text = "Manager Name:"+ strManagerName;
                        }
                    }
                }

                exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
            }
        }

        /// <summary>
        /// Runs sql with each value bound in order as a VarChar '?' parameter (null becomes DBNull)
        /// and returns the filled DataSet; the adapter opens and closes the connection itself.
        /// </summary>
        private DataSet FillDataSet(string connectionString, string sql, params string[] values)
        {
            DataSet result = new DataSet();
            using (OdbcConnection con = new OdbcConnection(connectionString))
            using (OdbcCommand command = new OdbcCommand(sql, con))
            {
                foreach (string value in values)
                {
                    command.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = (object)value ?? DBNull.Value;
                }
                new OdbcDataAdapter(command).Fill(result);
            }
            return result;
        }

        /// <summary>
        /// Same parameter binding as FillDataSet; Convert.ToString turns a null or DBNull result
        /// into "", so callers get an empty string rather than null when nothing is found.
        /// </summary>
        private string ReturnScalar(string connectionString, string sql, params string[] values)
        {
            using (OdbcConnection con = new OdbcConnection(connectionString))
            using (OdbcCommand command = new OdbcCommand(sql, con))
            {
                foreach (string value in values)
                {
                    command.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = (object)value ?? DBNull.Value;
                }
                con.Open();
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Sets the period to the first and last day of the current month, e.g. a 30-day month
        /// gives day 01 to day 30, formatted dd-MMM-yyyy in the current culture, which btnGo_Click
        /// parses back.
        /// </summary>
        public void setDate()
        {
            try
            {
                DateTime dt = System.DateTime.Today;
                int days = System.DateTime.DaysInMonth(dt.Year, dt.Month);
                DateTime startDateOfMonth = new DateTime(dt.Year, dt.Month, 1);
                DateTime endDateOfMonth = new DateTime(dt.Year, dt.Month, days);
                txtFromDate.Text = startDateOfMonth.ToString("dd-MMM-yyyy");
                txtToDate.Text = endDateOfMonth.ToString("dd-MMM-yyyy");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :setDate()", ex.ToString());
            }
        }
        /// <summary>
        /// Rebuilds the default state: dates, executive list, hidden pager and empty grid; the
        /// checkbox is only cleared for type "2" users and otherwise left as it is.
        /// </summary>
        public void ResetDefault()
        {
            OdbcConnection con = new OdbcConnection(strConnection);
            try
            {
                lblError.Text = "";
                setDate();
                ddlExecutive.SelectedIndex = 0;
                con.Open();
                // A new DataSet so Fill does not append a second copy of the rows into the
                // existing "SalesmanTbl".
                ds = new DataSet();
                if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                {
                    strLoginId = (string)Session["LoginId"];
                    strQuery = "select AreaId from UserMaster where id=?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objBranchID = cmd.ExecuteScalar();
                    if (objBranchID != null && objBranchID != DBNull.Value)
                    { strUseAreaID = objBranchID.ToString(); }
                    // Only sets the query text; the command for it is built after the branches,
                    // where both paths bind strLoginId.
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";

                }
                else
                {
                    strQuery = "select id from usermaster where login= ? and password= ?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"].ToString();
                    cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString());
                    cmd.CommandTimeout = 0;
                    object objLoginID = cmd.ExecuteScalar();
                    if (objLoginID != null && objLoginID != DBNull.Value)
                    { strLoginId = objLoginID.ToString(); }
                    Session["LoginId"] = strLoginId;
                    strQuery = "select AreaId from UserMaster where id=?";
                    cmd = new OdbcCommand(strQuery, con);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                    cmd.CommandTimeout = 0;
                    object objBranchID = cmd.ExecuteScalar();
                    if (objBranchID != null && objBranchID != DBNull.Value)
                    { strUseAreaID = objBranchID.ToString(); }
                    strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
                }
                // Shared final step for both branches: load the executive list for strLoginId and
                // put the "Select ..." placeholder at index 0.
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
                da = new OdbcDataAdapter(cmd);
                da.Fill(ds, "SalesmanTbl");
                ddlExecutive.DataSource = ds;
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length) - 2));
                ddlExecutive.SelectedIndex = 0;
                navigatorSetting(false);
                dgReport.DataSource = null;
                dgReport.DataBind();
                strQuery = "select type from UserMaster where id=?";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                cmd.CommandTimeout = 0;
                object objUserType = cmd.ExecuteScalar();
                if (objUserType != null && objUserType != DBNull.Value)
                { strUserType = objUserType.ToString(); }
                if (strUserType == "2")
                {
                    chkIncludeChildren.Checked = false;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :ResetDefault()", ex.ToString());
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Pager handlers: CommandArgument carries the target page index, and the grid is rebound
        /// from Session["ReportData"] because the DataSource is not kept across postbacks.
        /// </summary>
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            // The column count is also stored in Session["ColNo"] on every page change.
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            // The whole DataSet is bound; with no DataMember the DataGrid shows its first table.
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
        }

        /// <summary>
        /// Same rebinding as dgCenterNav_Command, plus a log line.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
            exp.WriteToLog("dgLeftNav_Command1", "dgLeftNav_Command");
        }

        /// <summary>
        /// Same rebinding as dgCenterNav_Command; the log text names the left navigator.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            dsReport = (DataSet)Session["ReportData"];
            Colno = dsReport.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = dsReport;
            dgReport.DataBind();
            btnExcel.Enabled = true;
            lnkBtnFavoutrite.Enabled = true;
            exp.WriteToLog("dgLeftNav_Command2", "dgLeftNav_Command");
        }

        /// <summary>
        /// Shows or hides all three pager controls together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {

            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        /// <summary>
        /// Wraps each style string from Session in double quotes so it can be used directly as an
        /// HTML style attribute; a missing entry becomes an empty quoted value.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
        }

        /// <summary>
        /// Builds the export as HTML text: a heading block (company, title, time, Control, WC,
        /// Criteria) followed by a bordered table per DataTable; btnExcel_Click writes the result
        /// to a .xls file.
        /// </summary>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            fetchExcelCss();
            StringBuilder sb = null;
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                sb = new StringBuilder();
                if (oDS.Tables.Count > 0)
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    // The colspan of the company row uses the first table's column count; later
                    // heading rows use Colno of the table being written.
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "");

                    for (int x = 0; x < oDS.Tables.Count; x++)
                    {
                        Colno = oDS.Tables[x].Columns.Count;
                        if (isColumnHeader == true)
                        {
                            sb.Append("<tr><TD colspan=" + Colno + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Colno + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString() + "");
                            sb.Append("</TD></tr>");

                            sb.Append("<tr><TD colspan=" + Colno + " style=" + excelMainHeader.ToString() + ">" + Control + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Colno + " style=" + excelTitle.ToString() + ">" + WC + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + Colno + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                            sb.Append("</TD></tr></table>");

                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int i = 0; i <= oDS.Tables[x].Columns.Count - 1; i++)
                            {
                                string colName = oDS.Tables[x].Columns[i].ColumnName.ToString();
                                exp.WriteToLog("Export_Master_Excel Function() :", colName.ToString());
                                int positionc = 0;
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        string strcolumname = oDS.Tables[x].Columns[i].ColumnName.ToString();

                                        int sindex = 0;
                                        // Header cleanup for names with ":{...}" segments: each
                                        // segment becomes "-", a leading "-" is dropped, then
                                        // every remaining ':' is removed. E.g. "Amt:{12}Total"
                                        // gives "Amt-Total", and ":{12}Total" gives "-Total", then
                                        // "Total".
                                        if (strcolumname.IndexOf(":{") >= 0)
                                        {
                                            string strtemp2 = "";
                                            while (strcolumname.IndexOf(":{") >= 0)
                                            {
                                                positionc = strcolumname.IndexOf("}");
                                                sindex = strcolumname.IndexOf(":{");
                                                strtemp2 = strcolumname.Substring(sindex, (positionc + 1) - sindex);
                                                strcolumname = strcolumname.Replace(strtemp2.ToString(), "-");
                                                if (strcolumname.IndexOf("-") == 0)
                                                {
                                                    positionc = strcolumname.IndexOf("-");
                                                    strtemp2 = strcolumname.Substring(positionc + 1);
                                                    strcolumname = strtemp2;
                                                }
                                            }
                                            // One pass of the body removes every ':' (Replace hits
                                            // all of them) and the loop step copies the result
                                            // back, so the loop ends after one pass, e.g. "A:B"
                                            // becomes "AB".
                                            for (; strcolumname.IndexOf(":") >= 0; strcolumname = strtemp2)
                                            {
                                                strtemp2 = strcolumname.Substring(strcolumname.IndexOf(":"), 1);
                                                strtemp2 = strcolumname.Replace(strtemp2, "");
                                            }
                                            sb.Append("<td> " + strcolumname + " </td>");
                                        }
                                        else if (strcolumname.ToString().Contains("}"))
                                        {
                                            // A name with '}' but no ":{" keeps the text from the
                                            // first '}' on, with braces removed, e.g. "{x}Name"
                                            // becomes "Name".
                                            string s = strcolumname.Substring(strcolumname.IndexOf('}'), strcolumname.Length - strcolumname.IndexOf('}'));
                                            sb.Append("<td> " + s.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td> " + strcolumname.ToString() + " </td>");

                                        }
                                    }
                                }
                                // Header path when serial numbers are off: columns named "SL" are
                                // left out; btnExcel_Click passes isSrno = true, so this path is
                                // not taken on this page.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && oDS.Tables[x].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td> " + oDS.Tables[x].Columns[i].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                            sb.Append("</tr>");

                        }

                        for (int j = 0; j <= oDS.Tables[x].Rows.Count - 1; j++)
                        {
                            // blnVal stops the rest of a row once a cell reads "GRANDTOTAL" or
                            // "AVAILABILITY"; only the isColumnHeader = false branches set it.
                            bool blnVal = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");
                            for (int a = 0; a <= oDS.Tables[x].Columns.Count - 1; a++)
                            {
                                if (blnVal == false)
                                {
                                    bool blnValue = IsNumeric(oDS.Tables[x].Rows[j][a].ToString());
                                    string SubVal = "";
                                    // Only for titles containing "SALES SUMMARY": SubVal is read
                                    // from the column named in Session["SalesSubTotal"]; this
                                    // page's title is "Compliance Report", so SubVal stays "".
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        string SubTot = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                        if (SubTot == null || SubTot == "")
                                            SubVal = "";
                                        else
                                            SubVal = oDS.Tables[x].Rows[j][SubTot].ToString();
                                    }
                                    string strValue = oDS.Tables[x].Rows[j][a].ToString();
                                    if (isSrno == true)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            // Subtotal and total rows use the excelTotal style;
                                            // whole numbers have the "mso-number-format:0\.00;"
                                            // part removed so they do not show two decimals, and
                                            // text cells have "right" replaced by "left".
                                            if (SubVal == "SUBTOTAL" || strValue == "SUBTOTAL" || strValue == "GRANDTOTAL")
                                            {
                                                if (blnValue)
                                                {
                                                    if (oDS.Tables[x].Rows[j][a].ToString().Contains(".") == true)
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");

                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                                }
                                            }
                                            else if (blnValue)
                                            {
                                                if (oDS.Tables[x].Rows[j][a].ToString().Contains(".") == true)
                                                {
                                                    sb.Append("<td >" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[x].Rows[j][a].ToString().IndexOf(":") >= 0)
                                            {
                                                string strTotalCallTime11 = oDS.Tables[x].Rows[j][a].ToString().Trim();
                                                if (oDS.Tables[x].Columns[a].ColumnName.ToUpper() == "TOTALCALLTIME")
                                                {
                                                    // A TOTALCALLTIME not in HH:mm:ss throws
                                                    // FormatException; the catch below handles only
                                                    // OdbcException, so it reaches btnExcel_Click's
                                                    // handler and no file is written.
                                                    DateTime dateTime1 = DateTime.ParseExact(strTotalCallTime11, "HH:mm:ss", CultureInfo.InvariantCulture);
                                                    if (dateTime1 < DateTime.ParseExact("07:30:00", "HH:mm:ss", CultureInfo.InvariantCulture))
                                                    {
                                                        sb.Append("<td align=left style='color: red !important;'>" + strTotalCallTime11 + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + strTotalCallTime11 + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + strTotalCallTime11 + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[x].Rows[j][a].ToString().StartsWith("}"))
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[x].Rows[j][a].ToString().Substring((oDS.Tables[x].Rows[j][a].ToString().IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                            }

                                        }

                                    }

                                    // Row path when headers are off: cells are written without
                                    // styling, and any column named "GRANDTOTAL" is left out.
                                    if (isSrno == true && isColumnHeader == false)
                                    {
                                        if (oDS.Tables[x].Columns[a].ColumnName != "GRANDTOTAL")
                                        {
                                            string str = oDS.Tables[x].Rows[j][a].ToString();
                                            if (str == "GRANDTOTAL" || str == "AVAILABILITY")
                                            {
                                                blnVal = true;
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    
                                    // Serial numbers off with headers on: every cell except column
                                    // "SL" is written plainly.
                                    if (isSrno == false)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            if (oDS.Tables[x].Columns[a].ColumnName != "SL")
                                            {
                                                sb.Append("<td >" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    // Both flags off: columns "SL" and "GRANDTOTAL" are left out,
                                    // and a "GRANDTOTAL" or "AVAILABILITY" cell ends the row.
                                    if (isSrno == false && isColumnHeader == false)
                                    {
                                        if (oDS.Tables[x].Columns[a].ColumnName != "SL" && oDS.Tables[x].Columns[a].ColumnName != "GRANDTOTAL")
                                        {
                                            string str = oDS.Tables[x].Rows[j][a].ToString();
                                            if (str == "GRANDTOTAL" || str == "AVAILABILITY")
                                            {
                                                blnVal = true;
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[x].Rows[j][a].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }

                            }
                            sb.Append("</tr>");
                        }
                    }
                    sb.Append("</table>");
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
            }
            // With no tables, only the StringBuilder's empty content comes back.
            return sb.ToString();
        }

        /// <summary>
        /// True when the text parses as int or else as double, e.g. "12" and "1.5" give true, while
        /// "00:10" and "" give false.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool isNumeric = false;
            int n;
            isNumeric = int.TryParse(NDays, out n);
            if (!isNumeric)
            {
                double d;
                isNumeric = double.TryParse(NDays, out d);
            }
            return isNumeric;
        }
        /// <summary>
        /// Loads the executive dropdown the same way ResetDefault does, but appends to the existing
        /// ds field without replacing it, so the caller must supply a ds without an earlier
        /// "SalesmanTbl" fill.
        /// </summary>
        public void fillExecutiveCombo()
        {
            OdbcConnection con = new OdbcConnection(strConnection);
            con.Open();
            strLoginId = (string)Session["LoginId"];
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strQuery = "select AreaId from UserMaster where id=?";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                cmd.CommandTimeout = 0;
                object objBranchID = cmd.ExecuteScalar();
                if (objBranchID != null && objBranchID != DBNull.Value)
                { strUseAreaID = objBranchID.ToString(); }
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
            }
            else
            {
                strQuery = "select id from usermaster where login= ? and password= ?";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("login", OdbcType.VarChar)).Value = Request.QueryString["userid"].ToString();
                cmd.Parameters.Add(new OdbcParameter("password", OdbcType.VarChar)).Value = PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString());
                cmd.CommandTimeout = 0;
                object objLoginID = cmd.ExecuteScalar();
                if (objLoginID != null && objLoginID != DBNull.Value)
                { strLoginId = objLoginID.ToString(); }
                Session["LoginId"] = strLoginId;
                strQuery = "select AreaId from UserMaster where id=?";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                cmd.CommandTimeout = 0;
                object objBranchID = cmd.ExecuteScalar();
                if (objBranchID != null && objBranchID != DBNull.Value)
                { strUseAreaID = objBranchID.ToString(); }
                strQuery = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren (?)) and name<>'' and  id<>'' order by name";
            }
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strLoginId;
            da = new OdbcDataAdapter(cmd);
            da.Fill(ds, "SalesmanTbl");
            ddlExecutive.DataSource = ds;
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length) - 2));
            ddlExecutive.SelectedIndex = 0;
        }


        /// <summary>
        /// Handles the grid's "goto" command by opening selrarenImageViewer.aspx for the order id
        /// in CommandArgument; any other command name is ignored.
        /// </summary>
        protected void dgReport_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (e.CommandName == "goto")
            {
                // Assumes the "goto" command comes from an ImageButton; the cast throws for any
                // other source.
                ImageButton imgButton = (ImageButton)e.CommandSource;
                exp.WriteToLog("dgReport_ItemCommand() Function : ", imgButton.ToString());
                string gotourl = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
                string strwindowattributes = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + gotourl + "';mywin.focus();</script>";
                // The script is written directly into the response, so it comes before the page
                // markup and runs when the browser loads it.
                Response.Write(strwindowattributes);
            }
        }


        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Timestamp set by the last btnGo_Click; it is sent as ID so it matches the
            // Session["selection" + ID] and Session["fvrowGrp" + ID] keys written there.
            dtTimeStamp = (string)Session["dtTimeStamp"];
            string strReportTitle = string.Empty;
            string strControlId = "591";   //default Control Id
            // The title carries the current timestamp, e.g. "Compliance Report_2024Jan05031522".
            strReportTitle = "Compliance Report" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

            string gotourl = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + strReportTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;
            string strwindowattributes = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + gotourl + "\";mywin.focus();</script>";
            Response.Write(strwindowattributes);
        }

        /// <summary>
        /// Returns the controlname for a reportcontrolmaster controlid, or "" when there is no row,
        /// the value is null, or the query fails; the field strQuery it overwrites is shadowed by a
        /// local in btnGo_Click, so the report query is unaffected.
        /// </summary>
        private string FindControlNameById(string strControlId)
        {
            string strcontrolname = "";
            OdbcConnection con = new OdbcConnection(strConnection);
            // Opened before the try, so a connection failure is not caught here and reaches
            // btnGo_Click's catch.
            con.Open();
            try
            {
                strQuery = "Select controlname from reportcontrolmaster where controlid = ?";
                cmd = new OdbcCommand(strQuery, con);
                cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = strControlId;
                cmd.CommandTimeout = 0;
                object objControlName = cmd.ExecuteScalar();
                if (objControlName != null && objControlName != DBNull.Value)
                { strcontrolname = objControlName.ToString(); }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :FindControlNameById()", ex.Message);
            }
            finally
            {
                con.Close();
            }
            return strcontrolname;
        }
    }
}
