/*
 * Runs a compliance report page: the user picks an executive, a date range and whether to include
 * children, a stored procedure returns the rows, and they are shown in a paged DataGrid or written
 * out as an HTML-table .xls file. The user is resolved either from Session or from userid/password
 * query-string values checked against usermaster. On the first request Page_Load calls
 * IsAuthorizedUser to fill the four profile fields, then fills the executive list and the default
 * dates. btnGo_Click fills a DataSet and hands it to BindGridData, which stores it in
 * Session["ReportData"] and the column count in ViewState. The pager handlers,
 * dgReport_ItemDataBound and btnExcel_Click read those stored values back on later postbacks.
 * Export_Master_Excel builds the export markup using style strings that fetchExcelCss takes from
 * Session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Text;
using System.Data.OleDb;
using System.Web.UI.HtmlControls;
using System.Globalization;
using Smile.net;
using Newtonsoft.Json;
using System.Web.Services;
using CLImport;


/// <summary>
/// The page instance and its fields are rebuilt on every request, so anything that must last
/// between postbacks is kept in Session or ViewState rather than in these fields.
/// </summary>
public class SelsalixMiniComplianceReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Read from appSettings while the page is being constructed; if the ConnectionString key is
    /// missing, ToString on null throws before any handler runs.
    /// </summary>
    string strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    /// <summary>
    /// Shared scratch field for SQL text. Page_Load, ResetDefault, fillExecutiveCombo and
    /// IsAuthorizedUser (through this.strQuery) each overwrite it before use.
    /// </summary>
    string strQuery = "";
    /// <summary>
    /// Set by btnGo_Click and copied to ViewState["Criteria"]; btnExcel_Click reads the ViewState
    /// copy, because this field starts empty on each request.
    /// </summary>
    string strCriteria = string.Empty;
    string strReportName = string.Empty;
    /// <summary>
    /// Suffix for the per-report Session keys; it is built in btnGo_Click and read back in
    /// lnkBtnFavoutrite_Click through Session["dtTimeStamp"].
    /// </summary>
    string dtTimeStamp = string.Empty;
    string strUseAreaID = string.Empty;
    /// <summary>
    /// Holds the DataSet taken from Session["ReportData"] when a pager handler rebinds the grid.
    /// </summary>
    DataSet dsReport = new DataSet();
    OdbcConnection conOdbc = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// The four profile fields are filled by IsAuthorizedUser; Page_Load only builds the page when
    /// all four are non-empty.
    /// </summary>
    private string userid = string.Empty;
    private string usertype = string.Empty;
    private string userarea = string.Empty;
    private string username = string.Empty;
    private string strManagerName = string.Empty;
    /// <summary>
    /// The usermaster id of the current user, taken from Session["LoginId"] or looked up from the
    /// userid query value.
    /// </summary>
    private string strLoginId;
    /// <summary>
    /// The usermaster type of the current user; the value "2" decides how the include-children
    /// checkbox is shown.
    /// </summary>
    string strUserType = string.Empty;

    /// <summary>
    /// Server controls bound by ID to the page markup.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblLoginUserName;
    protected System.Web.UI.WebControls.Label lblManagerName;
    protected System.Web.UI.WebControls.Label lblExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected System.Web.UI.WebControls.Label lblIncludeChildren;
    protected System.Web.UI.WebControls.CheckBox chkIncludeChildren;
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblError;
    protected System.Web.UI.WebControls.DataGrid dgReport;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Returns the request's profile cast to DefaultProfile; the cast throws if the context holds
    /// another profile type.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Returns the running application object cast to the site's global_asax type.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
    /// becomes O''Neil. A null input returns null, which concatenates into the SQL as an empty
    /// string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request, but the user lookup and control setup happen only on the first,
    /// non-postback request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // DataSource is not kept between requests, so at load time this normally disables Excel
        // and Favourite. BindGridData and the pager handlers run after load and enable the buttons
        // again when rows are bound.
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
            // The configured label text for the executive role; it supplies the dropdown caption
            // and the placeholder item.
            string strSalesExec = objGen.getLabelName("SALESMAN");
            // Fills userid, usertype, userarea and username. Any failure inside it is only logged,
            // which leaves fields empty and sends the request to the redirect below.
            IsAuthorizedUser();
            if (!string.IsNullOrEmpty(userid) && !string.IsNullOrEmpty(usertype) && !string.IsNullOrEmpty(userarea) && !string.IsNullOrEmpty(username))
            {

                // Capitalises the first letter, lowercases the rest and appends " :", e.g.
                // "SALESMAN" becomes "Salesman :". When the label name is empty, the label keeps
                // its markup text.
                if (strSalesExec.Length > 0)
                    lblExecutive.Text = (char.ToUpper(strSalesExec[0]) + strSalesExec.Substring(1).ToLower()) + " :";

                // Chooses between two sign-in paths. The session path is used only when neither
                // the userid key nor the password key is in the query string; if either key is
                // present, the query-string path runs.
                if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                {
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select AreaId from UserMaster where id='" + strLoginId + "'");
                    // The executives are users of type '2' returned by fnGetUserChildren for this
                    // login, skipping blank names and ids and sorted by name.
                    strQuery = "select name,id from usermaster where type='2'"
                       + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
                       + " and  id<>'' order by name";
                    ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
                    ddlExecutive.DataTextField = "name";
                    ddlExecutive.DataValueField = "id";
                    ddlExecutive.DataBind();
                    // Strips the last two characters (" :") from the label to build the
                    // placeholder, so "Salesman :" gives "Select Salesman". The label must be at
                    // least two characters long or Substring throws.
                    ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
                }
                else
                {
                    // Only the login is matched here because the password was already checked in
                    // IsAuthorizedUser. The id is saved to Session["LoginId"] so that btnGo_Click
                    // and later postbacks use this user.
                    strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                    Session["LoginId"] = strLoginId;
                    strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select AreaId from UserMaster where id='" + strLoginId + "'" );
                    strQuery = "select name,id from usermaster where type='2'"
                        + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
                        + " and  id<>'' order by name";
                }
                // DataBind replaces the list items (AppendDataBoundItems is off by default), so
                // after the insert below the list holds one placeholder followed by the
                // executives.
                ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
                ddlExecutive.DataTextField = "name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
                // Index 0 is the placeholder; btnGo_Click treats it as "all executives" and sends
                // an empty executive id.
                ddlExecutive.SelectedIndex = 0;

                strQuery = " select type from USERMASTER where id='" + strLoginId + "'";
                strUserType = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strQuery);
                // A type "2" user sees the checkbox, unchecked at first. Everyone else has it
                // hidden and checked, so btnGo_Click always sends "1" for them.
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

                // Defaults the range to the current month and hides the pagers until a report has
                // rows.
                setDate();
                navigatorSetting(false);
            }
            else
            {
                // Reached when the profile lookup left any of the four fields empty.
                Response.Redirect("");
            }
        }
    }

    /// <summary>
    /// Builds an EXEC of prSelrarenComplianceReport with five quoted arguments: login id, executive
    /// id, from date, to date and children flag. It binds the result through BindGridData and
    /// records a selection summary in Session for the favourites page.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string strChildrens = string.Empty;
        string strUserArea=string.Empty;
        DataSet Dreport = new DataSet();
        // This local shadows the field, so the login id used here comes only from
        // Session["LoginId"].
        string strLoginId = string.Empty;
        string strextraData = string.Empty;
        string sp = string.Empty;
        OdbcConnection conn = null;

        try
        {
            strReportName = "Compliance Report";
            // ViewState and Session keep the spaced name "Compliance Report", because spaces are
            // removed from the field only after it has been stored.
            Session["strReportName"] = strReportName;
            this.ViewState["ReportName"] = strReportName;
            OdbcDataAdapter odAdap = new OdbcDataAdapter();
            conn = new OdbcConnection(strConnection);
            conn.Open();
            strReportName = strReportName.Replace(" ", "");

            strLoginId = (string)(Session["LoginId"]);

            // Builds a readable summary of the selection, e.g. "UserId:15 SalesmanId:42
            // FromDate:<from> ToDate:<to> IncludeChildren:1"; SalesmanId stays blank when all
            // executives are chosen.
            strextraData = "UserId:" + strLoginId;

            if (ddlExecutive.SelectedIndex > 0)
            {
                // SelectedItem concatenates as its Text, giving e.g. " For Salesman :" followed by
                // the executive's display name.
                strCriteria = " For " + lblExecutive.Text + ddlExecutive.SelectedItem;
                strextraData = strextraData + " SalesmanId:" + ddlExecutive.SelectedValue;
                // Carries the selected executive id as the procedure's second argument; it stays
                // empty when the placeholder is selected.
                strUserArea = strUserArea + EscapeSql(ddlExecutive.SelectedValue);
            }
            else
            {
                strCriteria = " For All " + lblExecutive.Text ;
                strextraData = strextraData + " SalesmanId:";
            }
            strextraData = strextraData + " FromDate:" + txtFromDate.Text;
            strextraData = strextraData + " ToDate:" + txtToDate.Text;
            if (chkIncludeChildren.Checked)
            {
                strChildrens = "1";
                strextraData = strextraData + " IncludeChildren:1";
            }
            else
            {
                strChildrens = "0";
                strextraData = strextraData + " IncludeChildren:0";
            }

            // Example with all executives and children included: EXEC [prSelrarenComplianceReport]
            // '15','','<from>','<to>','1'. The date text goes through exactly as typed in the text
            // boxes.
            sp = "EXEC [prSelrarenComplianceReport] '" + strLoginId + "','" + strUserArea + "','" + EscapeSql(txtFromDate.Text) + "','" + EscapeSql(txtToDate.Text) + "','" + strChildrens + "'";
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnGo_Click() Exicuting SP : ", sp);
            odAdap = new OdbcDataAdapter(sp, conn);
            // A CommandTimeout of 0 lets the procedure run without a time limit.
            odAdap.SelectCommand.CommandTimeout = 0;
            odAdap.Fill(Dreport);
            BindGridData(Dreport);
            this.ViewState["Criteria"] = strCriteria;

            // The stamp uses a 12-hour "hh" with no AM/PM marker, and it is prefixed with
            // Session["UserId"]. It keys the fvrowGrp and selection Session entries, and
            // lnkBtnFavoutrite_Click passes it on as ID.
            string dtNow = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            dtTimeStamp = (string)Session["UserId"] + dtNow;
            Session["dtTimeStamp"] = dtTimeStamp;
            Session["fvrowGrp" + dtTimeStamp] = "";
            Session["selection" + dtTimeStamp] = strextraData;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnGo_Click()", ex.ToString());
        }
        finally
        {
            // The connection is released even when Fill or binding throws.
            if (conn != null)
                conn.Dispose();
        }
    }

    /// <summary>
    /// Uses the SqlConnectionString app setting rather than its strConnection argument.
    /// SqlDataAdapter.Fill opens the closed connection and closes it again itself.
    /// </summary>
    private DataSet ExecuteSQL(string strConnection, string strSqlQuery)
    {
        SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        SqlDataAdapter adsqAdap = new SqlDataAdapter(strSqlQuery.Trim(), conn);
        DataSet Dreport = new DataSet();
        adsqAdap.Fill(Dreport);
        return Dreport;
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        ResetDefault();
    }

    /// <summary>
    /// Writes the report held in Session["ReportData"] to an .xls file beside the page, optionally
    /// converts it, then opens the file in a new browser window through a startup script.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        string cname = string.Empty;
        string filename = string.Empty;
        string ReportTitle = string.Empty;
        // This local shadows the field; the export's criteria text comes from
        // ViewState["Criteria"] instead.
        string strCriteria = string.Empty;
        string strColName = string.Empty;

        try
        {
            Export exp_MStar = new Export();
            cname = (string)(this.ViewState["ReportName"]);
            ReportTitle = (string)(this.ViewState["ReportName"]);
            strCriteria = string.Empty;
            strColName = string.Empty;
            string criteria = string.Empty;

            // File name pattern: "<UserName>_Compliance Report_<yyyyMMMddhhmmss>.xls".
            // Server.MapPath resolves it relative to this page's folder.
            filename = (string)(Session["UserName"]) + "_" + cname + "_"
            + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string path = Server.MapPath(filename);

            System.IO.StringWriter tw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            // If Go never ran, ViewState["Criteria"] is null, which is not equal to "", so the
            // text starts with "Generated for ,".
            if ((string)(this.ViewState["Criteria"]) != "")
            {
                criteria = "Generated for " + (string)ViewState["Criteria"] + ",";
            }
            criteria = criteria + " Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            string WC = "Period: " + txtFromDate.Text + " to " + txtToDate.Text;

            // The "Generated for ... Generated On ..." text fills the Control row and strColName
            // (empty) fills the Criteria row. Passing true, true selects the header-and-serial
            // branches of Export_Master_Excel.
            string strData = Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ReportTitle, criteria, WC, strColName, (DataSet)Session["ReportData"], true, true);
            // AppendText adds to the file if one with the same name already exists.
            StreamWriter op = File.AppendText(path);
            op.WriteLine(strData);
            op.Close();

            // Read after the file is written. A missing IsExcel key throws here, is logged, and
            // the popup script below still runs.
            bool bSaveAsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (bSaveAsExcel)
            {
                objGen.SaveAsExcel(path);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }

        // The relative name lets the browser resolve it next to the page URL, which matches where
        // MapPath placed the file. If an exception came before filename was set, the popup opens
        // with an empty path.
        string filepath = filename;

        string script = "<script language=JavaScript>window.open('" + filepath + "','UserMaster','width=1010," +
                          "height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center," +
          "resizable=yes,status=yes');</script>";

        // Registers the popup only once per request under the key "clientScript".
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);

        }

    }

    private static string strOrderId = string.Empty;

    /// <summary>
    /// Page method that returns the relative gallery URL for an order, e.g. "123" gives
    /// "ImageGallary.aspx?OrderId=123".
    /// </summary>
    [WebMethod]
    public static string ShowImage(string orderId)
    {
        string retPath = "ImageGallary.aspx?OrderId=" + orderId;
        return retPath;
    }

    /// <summary>
    /// Runs for every grid item, header included. It colours early times red in cell 15 and aligns
    /// each checked cell by whether its text parses as a number.
    /// </summary>
    protected void dgReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        string divValue = string.Empty;
        decimal d = 0;

        // Unboxes the count stored by BindGridData; if ViewState has no ColumnCount, this throws
        // before the try block.
        int iColCount = (int)this.ViewState["ColumnCount"];
        try
        {
            // Cells 1 through ColumnCount are checked and cell 0 is skipped, so each item needs
            // ColumnCount + 1 cells. A missing cell throws and, through the catch, stops alignment
            // for the rest of that item.
            for (int i = 1; i <= iColCount; i++)
            {
                if ((e.Item == null) == false)
                {
                    TableCell TC = e.Item.Cells[i];
                    divValue = TC.Text.Trim();

                    // Cell 15 is read as an "HH:mm:ss" time on data rows. Text in any other form,
                    // such as an empty cell, makes ParseExact throw, which ends the loop for that
                    // item.
                    if (i == 15 && e.Item.ItemType != ListItemType.Header)
                    {

                        DateTime timeValue;
                        string format = "HH:mm:ss";
                        // A time-only format gives today's date for both values, so the comparison
                        // is by time of day alone: "06:45:10" turns red and "08:00:00" does not.
                        timeValue = DateTime.ParseExact(divValue, format, CultureInfo.InvariantCulture);


                        if (timeValue < DateTime.ParseExact("07:30:00", format, CultureInfo.InvariantCulture))
                        {

                            TC.ForeColor = System.Drawing.Color.Red;
                        }

                    }

                    // Numbers are right-aligned and other text is left-aligned: "12.5" goes right,
                    // while "N/A" and "06:45:10" go left.
                    if (decimal.TryParse(divValue, out d) == true)
                    {
                        TC.HorizontalAlign = HorizontalAlign.Right;
                    }
                    else
                    {
                        TC.HorizontalAlign = HorizontalAlign.Left;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :dgReport_ItemDataBound()", ex.ToString());
        }
    }


    /// <summary>
    /// Binds the first table of the result or shows "Record not found..". It also sets the state
    /// that the pager, ItemDataBound and Excel handlers depend on.
    /// </summary>
    public void BindGridData(DataSet DsReport)
    {
        try
        {
            if (DsReport.Tables.Count > 0)
            {
                // Stored before DataBind because dgReport_ItemDataBound reads it while binding.
                this.ViewState["ColumnCount"] = DsReport.Tables[0].Columns.Count;

                if (DsReport.Tables[0].Rows.Count > 0)
                {
                    // A new result always starts on the first page, whatever page the previous
                    // result was showing.
                    dgReport.CurrentPageIndex = 0;
                    dgReport.DataSource = DsReport.Tables[0];
                    dgReport.DataBind();

                    // Saved only when rows exist; an empty result leaves the previous
                    // Session["ReportData"] in place.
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
    /// Fills userid, username, usertype and userarea either from Session["UserId"] or from
    /// query-string credentials. The session path hides the user and manager labels, and the
    /// query-string path shows them.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string sqlConnectionstring = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strUserId = string.Empty;
            string strUserPassword = string.Empty;
            string sSql = string.Empty;

            DataSet dsUserProfile = new DataSet();

                if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
                {
                    // Session["UserId"].ToString() throws when the key is missing; the catch logs
                    // it and the fields stay empty.
                    if (!String.IsNullOrEmpty(Session["UserId"].ToString()))
                    {
                    strUserId = (string)Session["UserId"];
                    string strQuery = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", strUserId.ToString());
                    dsUserProfile = objGen.ExecuteSQL(sqlConnectionstring, strQuery);
                    if (dsUserProfile != null)
                    {
                        // One row is expected. Each row overwrites the fields, so the last row
                        // wins, and zero rows leave the fields empty.
                        for (int iRow = 0; iRow < dsUserProfile.Tables[0].Rows.Count; iRow++)
                        {

                            userid = dsUserProfile.Tables[0].Rows[iRow]["id"].ToString();
                            username = dsUserProfile.Tables[0].Rows[iRow]["Name"].ToString();
                            usertype = dsUserProfile.Tables[0].Rows[iRow]["type"].ToString();
                            userarea = dsUserProfile.Tables[0].Rows[iRow]["Areaid"].ToString();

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
                    // The password from the query string is hashed with
                    // PasswordPolicyHelper.MD5Hash before the compare, so the stored column must
                    // hold that same form. Both values are quote-escaped.
                    string strUserIdQuery = string.Format("select id from usermaster where Login='{0}' and password='{1}'", EscapeSql(Request.QueryString["userid"].ToString()), EscapeSql(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                    strUserId = objGen.ReturnScaler(sqlConnectionstring, strUserIdQuery);
                    string strQuery = string.Format("select id,Name,type,Areaid from usermaster where id='{0}'", strUserId.ToString());
                    dsUserProfile = objGen.ExecuteSQL(sqlConnectionstring, strQuery);
                    if (dsUserProfile != null)
                    {
                        for (int iRow = 0; iRow < dsUserProfile.Tables[0].Rows.Count; iRow++)
                        {

                            userid = dsUserProfile.Tables[0].Rows[iRow]["id"].ToString();
                            username = dsUserProfile.Tables[0].Rows[iRow]["Name"].ToString();
                            usertype = dsUserProfile.Tables[0].Rows[iRow]["type"].ToString();
                            userarea = dsUserProfile.Tables[0].Rows[iRow]["Areaid"].ToString();
                            lblLoginUserName.Visible = true;
                            lblLoginUserName.Text = "User Name:" + dsUserProfile.Tables[0].Rows[iRow]["Name"].ToString();
                            lblManagerName.Visible = true;
                            // this.strQuery is needed because the local strQuery declared in this
                            // block hides the field.
                            this.strQuery = "select Name from USERMASTER where id in(select ParentId from organizationtree where userid='" + userid + "')";
                            // The manager is the usermaster name whose id is this user's ParentId
                            // in organizationtree.
                            strManagerName = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), this.strQuery);
                            lblManagerName.Text = "Manager Name:" + strManagerName;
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
    /// Sets the range to the first and last day of the current month; DaysInMonth gives 29 for
    /// February in a leap year. "MMM" uses the current culture's month abbreviation.
    /// </summary>
    public void setDate()
    {
        try
        {
            DateTime MyDateTime = DateTime.Today;
            int days = DateTime.DaysInMonth(MyDateTime.Year, MyDateTime.Month);
            DateTime MonthStart = new DateTime(MyDateTime.Year, MyDateTime.Month, 01);
            DateTime MonthEnd = new DateTime(MyDateTime.Year, MyDateTime.Month, days);
            txtFromDate.Text = MonthStart.ToString("dd-MMM-yyyy");
            txtToDate.Text = MonthEnd.ToString("dd-MMM-yyyy");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :setDate()", ex.ToString());
        }
    }

    /// <summary>
    /// Restores the first-load state: current-month dates, a refilled executive list, hidden pagers
    /// and an empty grid. Session["ReportData"] is left as it is.
    /// </summary>
    public void ResetDefault()
    {
        try
        {
            lblError.Text = "";
            setDate();

            // Set before the rebind below, which resets the list and selects the placeholder
            // again.
            ddlExecutive.SelectedIndex = 0;
            if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
            {
                strLoginId = (string)Session["LoginId"];
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2'"
                   + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
                   + " and  id<>'' order by name";
            }
            else
            {
                strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
                Session["LoginId"] = strLoginId;
                strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select AreaId from UserMaster where id='" + strLoginId + "'");
                strQuery = "select name,id from usermaster where type='2'"
                    + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
                    + " and  id<>'' order by name";
            }
            ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
            ddlExecutive.DataTextField = "name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
            ddlExecutive.SelectedIndex = 0;

            navigatorSetting(false);
            dgReport.DataSource = null;
            dgReport.DataBind();

            strQuery = " select type from USERMASTER where id='" + strLoginId + "'";
            strUserType = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strQuery);
            // Only type "2" users have their checkbox cleared; for other users its checked state
            // and visibility are not touched here.
            if (strUserType == "2")
            {
                chkIncludeChildren.Checked = false; 
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniComplianceReport.aspx.cs :ResetDefault()", ex.ToString());
        }
    }
    #region Navigator Event
    /// <summary>
    /// Moves the grid to the page given in CommandArgument and rebinds it from
    /// Session["ReportData"]. That DataSet must still be in Session, or the Tables access throws.
    /// With no DataMember set, the grid binds the DataSet's first table.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }

    /// <summary>
    /// Same steps as dgCenterNav_Command, for the left navigator.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }

    /// <summary>
    /// Same steps as dgCenterNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dsReport = (DataSet)Session["ReportData"];
        Colno = dsReport.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = dsReport;
        dgReport.DataBind();
        btnExcel.Enabled = true;
        lnkBtnFavoutrite.Enabled = true;
    }

    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region "Corporation Excel"
    /// <summary>
    /// Column count recorded by the pager handlers and copied to Session["ColNo"].
    /// </summary>
    private int Colno;
    /// <summary>
    /// The style fields below are filled by fetchExcelCss, each wrapped in double quotes so it can
    /// follow "style=" as an attribute value.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    /// <summary>
    /// Must run before any markup is built. A missing Session key gives a null string, which
    /// concatenates to an empty quoted value "".
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)(System.Web.HttpContext.Current.Session["excelHeader"]) + "\"";
        excelTitle = "\"" + (string)(System.Web.HttpContext.Current.Session["excelTitle"]) + "\"";
        excelTD = "\"" + (string)(System.Web.HttpContext.Current.Session["excelTD"]) + "\"";
        excelTotal = "\"" + (string)(System.Web.HttpContext.Current.Session["excelTotal"]) + "\"";
        excelMainHeader = "\"" + (string)(System.Web.HttpContext.Current.Session["excelMainHeader"]) + "\"";
        excelTable = "\"" + (string)(System.Web.HttpContext.Current.Session["excelTable"]) + "\"";
    }
    /// <summary>
    /// Builds the whole export as one HTML string: a company row, then for each table the title
    /// rows, a column header row and one row per data row. Only OdbcException is caught here; other
    /// exceptions go to the caller.
    /// </summary>
    public string Export_Master_Excel(string CName, String ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder MyString = null;
        String strHeaderData = String.Empty;
        // These Session entries record how far the export got before any failure.
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            MyString = new StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The colspan uses the first table's column count so the company heading spans the
                // grid.
                MyString.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName);
                for (int tables = 0; tables < oDS.Tables.Count; tables++)
                {
                    int icColspan = oDS.Tables[tables].Columns.Count;
                    // The title rows, in order, are report title, generation time, Control text,
                    // WC period text and Criteria text.
                    if (isColumnHeader == true)
                    {
                        MyString.Append("<tr><TD colspan=" + icColspan + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                        MyString.Append("</TD></tr>");
                        MyString.Append("<tr><TD colspan=" + icColspan + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString());
                        MyString.Append("</TD></tr>");
                        MyString.Append("<tr><TD colspan=" + icColspan + " style=" + excelMainHeader.ToString() + ">" + Control);
                        MyString.Append("</TD></tr>");
                        MyString.Append("<tr><TD colspan=" + icColspan + " style=" + excelTitle.ToString() + ">" + WC);
                        MyString.Append("</TD></tr>");
                        MyString.Append("<tr><TD colspan=" + icColspan + " style=" + excelTitle.ToString() + ">" + Criteria);
                        MyString.Append("</TD></tr></table>");

                        MyString.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        MyString.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int i = 0; i <= oDS.Tables[tables].Columns.Count - 1; i++)
                        {
                            string strpCol = oDS.Tables[tables].Columns[i].ColumnName.ToString();
                            int strpos = 0;

                            CLImport.TestMailImport tMI = new CLImport.TestMailImport();

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    string colName = oDS.Tables[tables].Columns[i].ColumnName.ToString();
                                    int startInd = 0;
                                    // Removes ":{...}" segments from the header.
                                    // "Calls:{abc}Total" becomes "Calls-Total", and ":{x}Name"
                                    // becomes "-Name", whose leading dash is then stripped to give
                                    // "Name". Any remaining colons are removed.
                                    if (colName.IndexOf(":{") >= 0)
                                    {
                                        string newcolName;
                                        newcolName = "";
                                        while (colName.IndexOf(":{") >= 0)
                                        {
                                            strpos = colName.IndexOf("}");
                                            startInd = colName.IndexOf(":{");
                                            newcolName = colName.Substring(startInd, strpos + 1 - startInd);
                                            colName = colName.Replace(newcolName, "-");
                                            if (colName.IndexOf("-") == 0)
                                            {
                                                strpos = colName.IndexOf("-");
                                                newcolName = colName.Substring(strpos + 1);
                                                colName = newcolName;
                                            }
                                        }
                                        while (colName.IndexOf(":") >= 0)
                                        {
                                            // Replace removes every ":" at once, so this loop runs
                                            // a single time.
                                            newcolName = colName.Substring(colName.IndexOf(":"), 1);
                                            newcolName = colName.Replace(newcolName, "");
                                            colName = newcolName;
                                        }
                                        MyString.Append("<td> " + colName + " </td>");
                                    }
                                    else
                                    {
                                        // Without ":{", a name holding "}" keeps the text from the
                                        // first "}" onward with the braces removed, e.g.
                                        // "{12}Visits" gives "Visits".
                                        if (colName.ToString().Contains("}"))
                                        {
                                            String str = colName.Substring(colName.IndexOf('}'), (colName.Length - colName.IndexOf('}')));
                                            MyString.Append("<td> " + str.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                        }
                                        else
                                        {
                                            MyString.Append("<td> " + colName.ToString() + " </td>");
                                        }
                                    }
                                }

                            }
                            // Without serial numbers, every column is written except the one named
                            // "SL".
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[tables].Columns[i].ColumnName != "SL")
                                {
                                    MyString.Append("<td> " + oDS.Tables[tables].Columns[i].ColumnName.ToString() + " </td>");
                                }
                            }

                        }
                        MyString.Append("</tr>");
                    }

                    for (int rows = 0; rows <= oDS.Tables[tables].Rows.Count - 1; rows++)
                    {
                        // Once a cell equal to GRANDTOTAL or AVAILABILITY is seen in the
                        // isColumnHeader-false branches, off skips the rest of that row's cells.
                        bool off = false;
                        MyString.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int cols = 0; cols <= oDS.Tables[tables].Columns.Count - 1; cols++)
                        {
                            if (off == false)
                            {
                                bool IsNum = IsNumeric(oDS.Tables[tables].Rows[rows][cols].ToString());
                                string strTypeCol = "";
                                // The SALES SUMMARY check uses Session["SalesSubTotal"] as the
                                // name of a column whose value marks subtotal rows.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strColm = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (strColm == null || strColm == "")
                                    {
                                        strTypeCol = "";
                                    }
                                    else
                                    {
                                        strTypeCol = oDS.Tables[tables].Rows[rows][strColm].ToString();
                                    }
                                }
                                string strId = oDS.Tables[tables].Rows[rows][cols].ToString();
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Subtotal and grand-total rows use the excelTotal style.
                                        // Whole numbers drop the "mso-number-format:0\.00;" piece
                                        // so "12" is not shown as "12.00", and text cells have
                                        // "right" swapped for "left".
                                        if (strTypeCol == "SUBTOTAL" || strId == "SUBTOTAL" || strId == "GRANDTOTAL")
                                        {
                                            if (IsNum)
                                            {
                                                if (oDS.Tables[tables].Rows[rows][cols].ToString().Contains("."))
                                                {
                                                    MyString.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    MyString.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                MyString.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                            }
                                        }
                                        else if (IsNum)
                                        {
                                            if (oDS.Tables[tables].Rows[rows][cols].ToString().Contains("."))
                                            {
                                                MyString.Append("<td >" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                MyString.Append("<td >" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[tables].Rows[rows][cols].ToString().IndexOf(":") >= 0)
                                        {
                                            string divValue = oDS.Tables[tables].Rows[rows][cols].ToString().Trim();
                                            if (oDS.Tables[tables].Columns[cols].ColumnName.ToUpper() == "TOTALCALLTIME")
                                            {
                                                DateTime timeValue;
                                                string format = "HH:mm:ss";
                                                timeValue = DateTime.ParseExact(divValue, format, CultureInfo.InvariantCulture);
                                                if (timeValue < DateTime.ParseExact("07:30:00", format, CultureInfo.InvariantCulture))
                                                {
                                                    MyString.Append("<td align=left style='color: red !important;'>" + divValue + "</td>");
                                                }
                                                else
                                                {
                                                    MyString.Append("<td align=left>" +divValue + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                MyString.Append("<td align=left>" + divValue + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[tables].Rows[rows][cols].ToString().StartsWith("}"))
                                        {
                                            MyString.Append("<td align=left>" + oDS.Tables[tables].Rows[rows][cols].ToString().Substring(oDS.Tables[tables].Rows[rows][cols].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            MyString.Append("<td align=left>" + oDS.Tables[tables].Rows[rows][cols].ToString().ToString() + "</td>");
                                        }
                                    }
                                }
                                // Serial-number export without headers skips the GRANDTOTAL
                                // column.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[tables].Columns[cols].ColumnName != "GRANDTOTAL")
                                {
                                    string str1 = oDS.Tables[tables].Rows[rows][cols].ToString();
                                    if (str1 == "GRANDTOTAL" || str1 == "AVAILABILITY")
                                    {
                                        off = true;
                                    }
                                    else
                                    {
                                        MyString.Append("<td >" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && (oDS.Tables[tables].Columns[cols].ColumnName != "SL"))
                                    {
                                        MyString.Append("<td >" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false && isColumnHeader == false && (oDS.Tables[tables].Columns[cols].ColumnName != "SL") && oDS.Tables[tables].Columns[cols].ColumnName != "GRANDTOTAL")
                                {
                                    string str1 = oDS.Tables[tables].Rows[rows][cols].ToString();
                                    if (str1 == "GRANDTOTAL" || str1 == "AVAILABILITY")
                                    {
                                        off = true;
                                    }
                                    else
                                    {
                                        MyString.Append("<td >" + oDS.Tables[tables].Rows[rows][cols].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                        MyString.Append("</tr>");
                    }
                }
                MyString.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());

        }
        return MyString.ToString();
    }

    /// <summary>
    /// Tries int first and then double with the current culture. "12" and "12.5" are numeric, while
    /// "07:30:00" is not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool res;
        int Days;
        res = int.TryParse(NDays, out Days);
        if (res == false)
        {
            double Days1;
            res = double.TryParse(NDays, out Days1);
        }
        return res;
    }
// EXecutive
public void fillExecutiveCombo()
{
    // Refills the executive list the same way ResetDefault does, without touching the dates, the
    // grid or the checkbox.
    strLoginId = (string)Session["LoginId"];
    if (!Request.QueryString.AllKeys.Contains("userid") && !Request.QueryString.AllKeys.Contains("password"))
    {
        strLoginId = (string)Session["LoginId"];
        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
        strQuery = "select name,id from usermaster where type='2'"
           + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
           + " and  id<>'' order by name";
    }
    else
    {
        strLoginId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select id from usermaster where login='" + EscapeSql(Request.QueryString["userid"]) + "' ");
        Session["LoginId"] = strLoginId;
        strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
        strQuery = "select name,id from usermaster where type='2'"
            + " and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) and name<>''"
            + " and  id<>'' order by name";
    }
    ddlExecutive.DataSource = objGen.FillCombo(strConnection, "SalesmanTbl", strQuery);
    ddlExecutive.DataTextField = "name";
    ddlExecutive.DataValueField = "id";
    ddlExecutive.DataBind();
    ddlExecutive.Items.Insert(0, "Select " + lblExecutive.Text.Substring(0, (lblExecutive.Text.Length - 2)));
    ddlExecutive.SelectedIndex = 0;

}
#endregion
    /// <summary>
    /// Handles the "goto" command from an ImageButton in a grid row, with the order id as the
    /// command argument. The cast throws if another kind of control raised the command.
    /// </summary>
    protected void dgReport_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "goto")
        {
            ImageButton imgbutton = (ImageButton)e.CommandSource;
            string rerurnpath = "selrarenImageViewer.aspx?OrderID=" + e.CommandArgument.ToString();
            // Opens or reuses the window named "insert" and points it at the viewer.
            // Response.Write places this script ahead of the page's own markup.
            string s = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');" +
            "mywin.location.href='" + rerurnpath + "';" +
            "mywin.focus();</script>";
            Response.Write(s);
        }
    }
    #region "Save To Favourite"
    /// <summary>
    /// Opens AddFavouriteReport.aspx in a new window with a fixed ControlId, a timestamped title
    /// and the Session stamp from btnGo_Click as ID. If Go has not run, ID is empty.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {

        dtTimeStamp = (string)Session["dtTimeStamp"];
        string rptName = string.Empty;
        string cId = "591";
        rptName ="Compliance Report"+ "_";
        string retPath;
        DateTime dtPrsent = DateTime.Now;
        DateTime dt = DateTime.Parse(dtPrsent.ToString());
        // The title becomes "Compliance Report_" followed by the same 12-hour yyyyMMMddhhmmss
        // stamp style used elsewhere.
        rptName = rptName + Convert.ToString(dt.ToString("yyyyMMMddhhmmss"));
        retPath = "AddFavouriteReport.aspx?ControlId=" + cId + "&RptTitle=" + rptName + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;

        string s = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");" +
                                  "mywin.location.href=\"" + retPath + "\";mywin.focus();</script>";
        Response.Write(s);

    }

    /// <summary>
    /// Has no body; the field initializers, including the appSettings reads, run when it is called.
    /// </summary>
    public SelsalixMiniComplianceReport()
    {
    }
    #endregion
}
