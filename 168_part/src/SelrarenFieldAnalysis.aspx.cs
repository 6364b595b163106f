/*
 * A report page that lets a user choose an executive, a city-level area, a transaction type, a
 * date range and an optional deviation filter, runs a stored procedure over ODBC, shows the rows
 * in a grid and exports them to a spreadsheet file. Page_Load identifies the user, either from
 * query-string credentials through IsAuthorizedUser or from Session["LoginId"], and on the first
 * request fills the dropdowns and the default dates. btnView_Click saves its result set in
 * Session["OrderBooked"], and Export_Click reads it from there, so an export only has data after a
 * view. Export starts disabled and is enabled only when a view returns rows. btnReset_Click puts
 * the filters back to their defaults.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Odbc;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;

public class SelrarenExceptionReport : System.Web.UI.Page
{

    #region "Controls"
    protected ScriptManager ScriptManager1;
    protected Label lblExecutive;
    protected DropDownList ddlExecutive;
    protected Label lblFromDate;
    protected TextBox txtFrmDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label Label1;
    protected DropDownList ddlCity;
    protected Label Label2;
    protected DropDownList ddlTransactionType;
    protected Label Label3;
    protected DropDownList ddlOperator;
    protected TextBox txtDeviation;
    protected Button Button1;
    protected Button Export;
    protected Button btnReset;
    protected Label lblErrorMsg;
    protected DataGrid dgOrderBooked;
    protected HtmlForm form1;
    #endregion

    #region "Declaration"
    /// <summary>
    /// Page fields are rebuilt on every request, so strLoginId is set again on each load, from the
    /// credential lookup or from the session.
    /// </summary>
    string strLoginId;
    string UserId = string.Empty;

    GenClass genClass = new GenClass();
    /// <summary>
    /// Filled by btnView_Click and then saved in the session; because the page is rebuilt per
    /// request, it starts empty on each click.
    /// </summary>
    DataSet ds = new DataSet();
    Export exp = new Export();

    SqlDataAdapter sqlDAdapter;
    DataSet dSet;
    SqlConnection sqlConn;

    String userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    String username = string.Empty;
    private string strManagerName = string.Empty;
    string strUseAreaID = string.Empty;
    string strText = "";
    string strCityLevel = string.Empty;
    GenClass objGen = new GenClass();
    #endregion

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null is returned unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

        // These two session entries are cleared on every load, postbacks included.
        Session["UType"] = null;
        Session["USession"] = null;

        // Both keys must be present for the lookup; otherwise the id comes from the session and
        // may be null.
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsAuthorizedUser();
        }
        else
        {
            strLoginId = (string)Session["LoginId"];
        }
        if (!IsPostBack)
        {
            // Reads the name of the area level set up as the city sequence; that name is then used
            // as a column-name prefix in the next query.
            string strQuery = "select AreaLevelsequence.levelname from settings,AreaLevelsequence "
                + "where id = 'CitySequence' and settings.name=AreaLevelsequence.seqno";
            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :Page_Load()", "strQuery : " + strQuery);

            string strLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


            // e.g. a level named City gives "select distinct CityId as Id,City as Name from
            // arealevelmaster where City<>'' order by City".
            strQuery = "select distinct  " + strLevel + "Id as Id," + strLevel +
                       " as Name from arealevelmaster where " + strLevel + "<>'' order by " + strLevel;
            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :Page_Load()", "strQuery For ddlCity : " + strQuery);

            ddlCity.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            ddlCity.DataTextField = "Name";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();

            // The placeholder at index 0 means SelectedIndex 0 is no city, which btnView_Click
            // turns into an empty string.
            ddlCity.Items.Insert(0, "Select " + strLevel);

            strUseAreaID = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                                   "select AreaId from UserMaster where id='" + EscapeSql(strLoginId) + "'");
            // The default range runs from the first of the current month to today, e.g. on the
            // 17th it covers the 1st to the 17th, in dd-MMM-yyyy text.
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

            dSet = new DataSet();
            lblExecutive.Text = genClass.getLabelName("SALESMAN");
            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :Page_Load()", "Query  For ddlExecutive : SELECT USERCODE,USERNAME from fnGetUserChildren('" + strLoginId + "') order by USERNAME");
            sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId) order by USERNAME",
                                       sqlConn);
            // A null login id is replaced by an empty string so the parameter still carries a
            // value.
            sqlDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? string.Empty);
            // A timeout of 0 makes the command wait without limit.
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);

            ddlExecutive.DataSource = dSet;
            ddlExecutive.DataTextField = "USERNAME";
            ddlExecutive.DataValueField = "USERCODE";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");
            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :Page_Load()", "Query  For ddlTransactionType : Select CollectionType as Id,Visited as Name  From  vw_AllOrderBooked "
                    + "group by CollectionType,Visited order by CollectionType asc");
            // Grouping on both columns lists each CollectionType and Visited pair once.
            sqlDAdapter = new SqlDataAdapter("Select CollectionType as Id,Visited as Name " +
                                                      " From  vw_AllOrderBooked group by CollectionType,Visited " +
                                                      "order by CollectionType asc", sqlConn);
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            dSet = new DataSet();
            sqlDAdapter.Fill(dSet);

            ddlTransactionType.DataSource = dSet;
            ddlTransactionType.DataTextField = "Name";
            ddlTransactionType.DataValueField = "Id";
            ddlTransactionType.DataBind();

            // "-1" is the no-filter sentinel; btnView_Click maps it to an empty string and
            // btnReset_Click selects it again.
            ddlTransactionType.Items.Insert(0, new ListItem("ALL Transaction Type", "-1"));

            SetContextKey();


        }
    }
    /// <summary>
    /// Looks up the user by login and the MD5 hash of the password. ODBC binds the ? markers by
    /// position, so the order of the two AddWithValue calls must match the query. If several rows
    /// match, the loop keeps the last row's values. If none match, or an exception is logged and
    /// swallowed, strLoginId stays unset.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");

            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();

            string strarea = string.Empty;
            string strUserid = string.Empty;
            string strUserName = string.Empty;

            DataSet ds = new DataSet();

            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                string strquery = "select id, Name, type, Areaid from usermaster where Login=? and password=?";

                using (OdbcConnection loginConnection = new OdbcConnection(strConnectionString))
                using (OdbcDataAdapter loginAdapter = new OdbcDataAdapter(strquery, loginConnection))
                {
                    loginAdapter.SelectCommand.Parameters.AddWithValue("@Login", Request.QueryString["userid"].ToString());
                    loginAdapter.SelectCommand.Parameters.AddWithValue("@Password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                    loginAdapter.Fill(ds);
                }

                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = ds.Tables[0].Rows[i]["id"].ToString();
                        username = ds.Tables[0].Rows[i]["Name"].ToString();
                        usertype = ds.Tables[0].Rows[i]["type"].ToString();
                        userarea = ds.Tables[0].Rows[i]["Areaid"].ToString();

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
    /// Clears the grid and disables Export, so an export is only offered after btnView_Click finds
    /// rows. The comma-ended executive string is built here but not stored.
    /// </summary>
    private void SetContextKey()
    {

        dgOrderBooked.DataSource = null;
        dgOrderBooked.DataBind();

        string strSessionValue = string.Empty;

        if (ddlExecutive.SelectedIndex > 0)
        {
            strSessionValue = strSessionValue
                                                        + Convert.ToString(ddlExecutive.SelectedValue) + ",";
        }
        else
        {
            strSessionValue = strSessionValue + (string)Session["LoginId"] + ",";
        }
        Export.Enabled = false;
    }

    protected void btnView_Click(object sender, EventArgs e)
    {
        string sqlQuery = string.Empty;
        try
        {
            // The six ? markers are bound in the order of the Parameters.Add calls below, because
            // ODBC ignores parameter names; reordering those calls shifts every argument.
            sqlQuery = "Exec prSelrarenExceptionReport ?,?,?,?,?,?";

            lblErrorMsg.Text = "";

            // The placeholder choices become empty strings, meaning no selection.
            string strExecutive = ddlExecutive.SelectedIndex > 0 ? ddlExecutive.SelectedValue : "";
            string strCity = ddlCity.SelectedIndex > 0 ? ddlCity.SelectedValue : "";
            string strTransactionType = ddlTransactionType.SelectedValue != "-1" ? ddlTransactionType.SelectedValue : "";
            string strDeviation = "";
            if (txtDeviation.Text.Trim() != "")
            {
                // The operator's value is put in front of the quoted text, e.g. ">" with 10 gives
                // >'10'; quotes typed in the text are doubled.
                strDeviation = ddlOperator.SelectedValue + "'" + EscapeSql(txtDeviation.Text) + "'";
            }

            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :btnView_Click() ", "Before Db call   sqlQuery " +sqlQuery);
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcDataAdapter sqlDataAdapter = new OdbcDataAdapter(sqlQuery, myConnection);
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Executive", strExecutive);
            // The dates are passed as the text in the boxes, in the dd-MMM-yyyy form used for the
            // defaults.
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", txtFrmDate.Text);
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@City", strCity);
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@TransactionType", strTransactionType);
            sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Deviation", strDeviation);
            sqlDataAdapter.SelectCommand.CommandTimeout = 0;
            sqlDataAdapter.Fill(ds);
            // Saved before the row check, so Export_Click always sees the latest result, even an
            // empty one.
            Session["OrderBooked"] = ds;

            if (ds.Tables[0].Rows.Count > 0)
            {
                lblErrorMsg.Text = "";
                dgOrderBooked.DataSource = ds;
                dgOrderBooked.DataBind();
                Export.Enabled = true;
            }
            else
            {
                dgOrderBooked.DataSource = null;
                dgOrderBooked.DataBind();
                lblErrorMsg.Text = "No Data Found";

            }

        }

        catch (OdbcException ex)
        {
            int intLineNo;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out intLineNo);
            exp.WriteToLog("SelrarenExceptionReport.aspx.cs :btnView_Click()", ex.ToString() + " Line Number : " + intLineNo + " sqlQuery " + sqlQuery);
        }

    }
    /// <summary>
    /// Writes the stored result to a file named from the session user name, a fixed tag and a
    /// timestamp, in the folder that Server.MapPath resolves for that name, and then opens it in a
    /// browser window.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        Export exportObj = new Export();
        string strData = string.Empty;
        string strUserId = string.Empty;
        try
        {

            string strFileName = string.Empty;
            string strFilePath = string.Empty;
            string strUserName = (string)Session["UserName"];
            string strReportHeader = "_SelrarenExceptionReport_";


            DateTime dateTmp = System.DateTime.Now;
            // The round trip through the default string form drops fractions of a second.
            DateTime date = DateTime.Parse(dateTmp.ToString());
            strFileName = strUserName + strReportHeader + Convert.ToString(date.ToString("yyyyMMMddhhmmss")) + ".xls";


            strFilePath = Server.MapPath(strFileName);
            // An existing file is deleted first so AppendText starts from an empty file.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);


            // Concatenating SelectedItem uses its text, so with no choice the line reads
            // "Generated for Select Executive".
            string generatedFor = "Generated for " + ddlExecutive.SelectedItem +
                      ", Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            string strPeriod = "Period: " + txtFrmDate.Text + " to " + txtToDate.Text;

            strData = exportObj.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
                    genClass.getPageHeading(Path.GetFileName(Request.Path), 1),
                                                    generatedFor, strPeriod, strUserId, (DataSet)Session["OrderBooked"],
                                                    true, true);

            StreamWriter sw = File.AppendText(strFilePath);
            sw.WriteLine(strData);
            sw.Close();


            // Session["IsExcel"] must hold a boolean string; if it is missing, the exception is
            // caught below and no file window opens.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (isExcel)
            {
                genClass.SaveAsExcel(strFilePath);
            }

            // The file is opened by its relative name in a window named UserMaster.
            string strScript = "<script language=JavaScript>window.open('" + strFileName
                                + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script key clientScript is registered once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }

        }
        catch (Exception ex)
        {
            int intLineNo;
            int.TryParse(ex.StackTrace.Substring(ex.StackTrace.LastIndexOf(' ')), out intLineNo);
            exportObj.WriteToLog("SelrarenExceptionReport.aspx.cs :Export_Click()", ex.ToString()
                                                                                + " Line Number : " + intLineNo);
        }
    }
    /// <summary>
    /// Restores the executive, city, dates and transaction type and clears the grid; the operator,
    /// the deviation text, the stored session result and the Export state are left as they were.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            ddlExecutive.SelectedIndex = 0;
            ddlCity.SelectedIndex = 0;
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            // Relies on the "-1" item inserted in Page_Load being present.
            ddlTransactionType.SelectedValue = "-1";
            dgOrderBooked.DataSource = null;
            dgOrderBooked.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnReset_Click()", ex.ToString());
        }

    }
}
