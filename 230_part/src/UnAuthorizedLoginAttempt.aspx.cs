/*
 * Reports failed login attempts recorded in an UnAuthorizedLoginAttempt table for a date range,
 * either for every user or for one chosen user, and exports the result to a file. On the first
 * request Page_Load fills the user dropdown from usermaster over ODBC and caches that table in
 * Session. btSearch_Click maps the chosen id to a login through that cached table, queries a
 * separate SQL Server database with parameters, and keeps the DataSet and a criteria string in
 * ViewState. The three pager handlers and btnExcel_Click then work only from those ViewState
 * entries, so a search has to succeed before paging or exporting.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

public partial class UnAuthorizedLoginAttempt : System.Web.UI.Page
{
    /// <summary>
    /// Column count of the current result, refreshed by each pager handler and copied into
    /// Session["ColNo"].
    /// </summary>
    int Colno;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string query = String.Empty;
    /// <summary>
    /// Built again from the app setting on every request; this page never opens it, and
    /// btSearch_Click only closes it if it is open.
    /// </summary>
    OdbcConnection odbcConn;
    string UserId = String.Empty;
    string strFromDate = String.Empty;
    string strToDate = String.Empty;
    DataSet ds = new DataSet();
    DataTable dtUser = new DataTable();
    DataSet dsUser = new DataSet();
    DataSet dsResult = new DataSet();
    /// <summary>
    /// SQL Server connection to the database named through the PasswordPolicyDbConnStrNameKey
    /// setting, created anew on each search.
    /// </summary>
    SqlConnection odbcpasspoly;

    protected void Page_Load(object sender, EventArgs e)
    {
        // These Session entries record which step Page_Load had reached; they are written before
        // the work they describe.
        Session["ErrorLocation"] = "Error in UnAuthorizedLoginAttempt.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            string conStr = ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(conStr);
            // Starts as the logged-in user's id, but btSearch_Click overwrites it with the
            // dropdown value.
            UserId = (String)Session["UserId"];
            // Runs on the first request only; on postbacks the dropdown items, dates and grid are
            // kept by view state.
            if (!Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                lblSelectUser.Text = genObj.getLabelName("USER");
                query = "select name,id,login from usermaster where type in('0','1','2','6') order by name";
                dsUser = genObj.FillCombo(conStr, "usermaster", query);
                dtUser = dsUser.Tables[0];
                // Cached so btSearch_Click can turn the selected id into a login name without
                // querying usermaster again.
                Session["UserTable"] = dtUser;
                ddlLoginUser.DataSource = dtUser;
                ddlLoginUser.DataTextField = "Name";
                ddlLoginUser.DataValueField = "id";
                ddlLoginUser.DataBind();
                // Index 0 means no user filter; btSearch_Click checks SelectedIndex 0 versus
                // greater than 0 to pick the query.
                ddlLoginUser.Items.Insert(0, "All User ");
                dgCenterNav.Visible = false;
                // Both dates default to today in dd-MMM-yyyy form, the same text later parsed by
                // Convert.ToDateTime and sent as query parameters.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                Session["ErrorPosition"] = "After binding ddlUOM";
                // The pager stays hidden until a search returns rows.
                navigatorSetting(false);
            }
        }
        catch (OdbcException er)
        {
            // Only OdbcException is caught here; any other exception from the load leaves this
            // method.
            exp.WriteToLog("UnAuthorizedLoginAttempt.aspx.cs:In Page_Load() Function", er.ToString());
        }

    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string keyVal = string.Empty;
        string strsql = string.Empty;
        string strConnectionString = string.Empty;
        // The app setting holds the name of a connectionStrings entry, not the connection string
        // itself.
        string key = "PasswordPolicyDbConnStrNameKey";

        // If the setting is missing or empty, strConnectionString stays empty, and the Open call
        // inside the try fails and is logged.
        if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
        {
            string connectionStringName = ConfigurationManager.AppSettings[key];
            strConnectionString = ConfigurationManager.ConnectionStrings[connectionStringName].ToString();
        }

        odbcpasspoly = new SqlConnection(strConnectionString);

        try
        {
            // A search runs only when both dates are filled and From is not after To; otherwise
            // the method does nothing and shows no message. Unparseable date text throws, and the
            // catch below logs it.
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    // Human-readable criteria, extended with the user choice below and stored in
                    // ViewState as the header line of every export.
                    keyVal = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;
                    String userlogin = string.Empty;

                    // With a specific user chosen, the filter compares UserName against the login
                    // from usermaster, not against the id or display name.
                    if (ddlLoginUser.SelectedIndex > 0)
                    {
                        keyVal = keyVal + " " + lblSelectUser.Text + " " + ddlLoginUser.SelectedItem.Text;
                        UserId = ddlLoginUser.SelectedItem.Value;

                        DataTable dt = (DataTable)Session["UserTable"];
                        // If several rows match, the loop keeps the last login. If none match,
                        // userlogin stays empty and the query looks for an empty UserName.
                        DataRow[] dr = dt.Select("Id = '" + UserId + "' ");

                        foreach (DataRow rw in dr)
                        {
                            userlogin = rw["login"].ToString();
                        }

                        // SrNo numbers the rows by user name, and the password column is always
                        // the constant mask. Style 106 yields "dd mon yyyy", and its spaces become
                        // dashes. Style 22 ends in a time such as "hh:mi:ss AM", of which the
                        // right 11 characters are kept. The BETWEEN compares date parts only, so
                        // both bounds include the whole day.
                        strsql = "select row_number() over(order by UserName asc) as [SrNo], " +
                            "UserName as [User Name], '********' as [Password]," +
                            "REPLACE(CONVERT(CHAR(11),  LASTLOGINFAILTIME , 106),' ','-') + ' ' + LTRIM(RIGHT(CONVERT(CHAR(20), LASTLOGINFAILTIME, 22), 11)) as [Last Login Fail Time], " +
                            "IPAddress as [IP Address] from UnAuthorizedLoginAttempt where UserName = @UserName and" +
                            " Convert(Date,LASTLOGINFAILTIME,103) BETWEEN Convert(Date,@FromDate,103) and Convert(Date,@ToDate,103)";
                    }

                    // Same query without the UserName condition; the @UserName parameter is still
                    // added below but the SQL does not use it.
                    if (ddlLoginUser.SelectedIndex == 0)
                    {
                        keyVal = keyVal + " " + lblSelectUser.Text + " " + ddlLoginUser.SelectedItem.Text;
                        // For the inserted "All User " item the value is that text, so UserId
                        // holds it, not an id.
                        UserId = ddlLoginUser.SelectedItem.Value;
                        strsql = "select row_number() over(order by UserName asc) as [SrNo], " +
                             "UserName as [User Name], '********' as [Password]," +
                             "REPLACE(CONVERT(CHAR(11),  LASTLOGINFAILTIME , 106),' ','-') + ' ' + LTRIM(RIGHT(CONVERT(CHAR(20), LASTLOGINFAILTIME, 22), 11)) as [Last Login Fail Time], " +
                             "IPAddress as [IP Address] from UnAuthorizedLoginAttempt where " +
                             " Convert(Date,LASTLOGINFAILTIME,103) BETWEEN Convert(Date,@FromDate,103) and Convert(Date,@ToDate,103)";
                    }

                    // Stored before the query runs, so the criteria text is saved even if the
                    // query then fails.
                    ViewState["ReportCriteria"] = keyVal;

                    SqlDataAdapter da = new SqlDataAdapter();
                    odbcpasspoly.Open();
                    dsResult = new DataSet();
                    {
                        SqlCommand cmd = new SqlCommand(strsql, odbcpasspoly);
                        // Values go in as parameters; the dates are the raw textbox strings,
                        // converted by SQL Server with style 103.
                        cmd.Parameters.AddWithValue("@UserName", userlogin);
                        cmd.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                        cmd.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                        da.SelectCommand = cmd;
                        // The connection is already open, so Fill leaves it open; it is closed
                        // further down.
                        da.Fill(dsResult);
                        // The DataSet is serialized into the page's view state so paging and
                        // export can reuse it on later postbacks without querying again.
                        ViewState["UnAuthLogin"] = dsResult;
                        btnExcel.Enabled = true;
                        // Reset to page 0 so a shorter new result is not shown at a page index
                        // past its end.
                        dgReport.CurrentPageIndex = 0;
                        dgReport.DataSource = dsResult;
                        dgReport.DataBind();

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
                        if (odbcpasspoly.State == ConnectionState.Open)
                        {
                            odbcpasspoly.Close();
                        }
                    }
                }
            }
        }
        catch (Exception er)
        {
            exp.WriteToLog("UnAuthorizedLoginAttempt.aspx.cs :btnSearch_Click()", er.ToString());
        }
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        // Clears the stored result; the pager handlers and export read this entry, so they have no
        // data after a reset until the next search.
        ViewState["UnAuthLogin"] = null;
        ddlLoginUser.SelectedIndex = 0;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        dgReport.DataSource = null;
        dgReport.DataBind();
        dgCenterNav.Visible = false;
        dgLeftNav.Visible = false;
        dgRightNav.Visible = false;
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string criteria = string.Empty;
            criteria = (string)ViewState["ReportCriteria"];
            string filename = string.Empty;
            string repname = string.Empty;
            string format = string.Empty;
            string str = string.Empty;
            string attr = string.Empty;
            // Indexes 0 and 1 both write the same HTML-style text with an .xls extension; index 1
            // also passes the file to genObj.SaveAsExcel when Session["IsExcel"] is true.
            if (cmbFormat.SelectedIndex == 0)
            {
                format = "xls";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                format = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                format = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                format = "txt";
            }

            // The name joins the session user name, the report name and a timestamp with a 12-hour
            // hh field. MapPath resolves it relative to the page, so the file is written inside
            // the web application's folder.
            filename = (string)Session["UserName"] + "_UnAuthorizedLoginAttemptReport_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + format;
            repname = "UnAuthorized Login Attempt Report";
            string phyPath = string.Empty;
            phyPath = Server.MapPath(filename);
            // Removes any file of the same name so that File.AppendText below starts from an empty
            // file.
            if (File.Exists(phyPath))
            {
                File.Delete(phyPath);
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);
                str = exp.Export_Master_Excel((String)Session["CompName"], repname, "", "", criteria, (DataSet)ViewState["UnAuthLogin"], true, true);
                StreamWriter sw = File.AppendText(phyPath);
                sw.WriteLine(str);
                sw.Close();
                if (cmbFormat.SelectedIndex == 1)
                {
                    // Session["IsExcel"] must be set; if it is null, ToString throws and the catch
                    // shows the export error message.
                    bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (IsExcel)
                    {
                        genObj.SaveAsExcel(phyPath);
                    }
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                StreamWriter sw;
                int i;
                int j;
                // The CSV holds the report title, then the criteria line, then one blank line per
                // table followed by a header line. Names in that header are unquoted, while every
                // data value is wrapped in double quotes. The trailing comma of each line is cut
                // with Substring, for example "1","********", followed by the last value with no
                // comma after it.
                ds = (DataSet)ViewState["UnAuthLogin"];
                sw = new StreamWriter(@phyPath, false);
                //First we will write the Headers.
                str = "";
                str = repname;
                sw.Write(str);
                sw.Write(sw.NewLine);
                str = (string)ViewState["ReportCriteria"];
                sw.Write(str);
                sw.Write(sw.NewLine);
                for (i = 0; i < ds.Tables.Count; i++)
                {
                    sw.Write(sw.NewLine);
                    str = "";

                    for (j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        str = str + ds.Tables[i].Columns[j].ColumnName + ",";
                    }
                    if (str.Length > 0)
                    {
                        str = str.Substring(0, str.Length - 1);
                        sw.Write(str);
                        sw.Write(sw.NewLine);
                    }

                    foreach (DataRow dr in ds.Tables[i].Rows)
                    {
                        str = "";
                        for (j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            str = str + "\"" + dr[j].ToString() + "\",";
                        }
                        if (str.Length > 0)
                        {
                            str = str.Substring(0, str.Length - 1);
                            sw.Write(str);
                            sw.Write(sw.NewLine);
                        }
                    }
                }
                sw.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                ds = (DataSet)ViewState["UnAuthLogin"];
                StreamWriter sw;
                sw = new StreamWriter(@phyPath, false);
                attr = "";
                attr = repname;
                sw.Write(attr);
                sw.Write(sw.NewLine);
                attr = (string)ViewState["ReportCriteria"];
                sw.Write(attr);
                sw.Write(sw.NewLine);
                sw.Write(sw.NewLine);

                // Writes fixed-width text. Each column's width is the longest of its header and
                // its non-null values, plus two spaces. For example, "IP Address" is 10 characters
                // long, so with a longest value of 13 characters that column is padded to 15.
                for (int a = 0; a < ds.Tables.Count; a++)
                {
                    DataTable dt = ds.Tables[a];
                    int[] maxLengths = new int[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        maxLengths[i] = dt.Columns[i].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!row.IsNull(i))
                            {
                                int length = row[i].ToString().Length;
                                if (length > maxLengths[i])
                                {
                                    maxLengths[i] = length;
                                }
                            }
                        }
                    }
                    for (int a1 = 0; a1 < dt.Columns.Count; a1++)
                    {
                        sw.Write(dt.Columns[a1].ColumnName.PadRight(maxLengths[a1] + 2));
                    }
                    sw.WriteLine();
                    foreach (DataRow row in dt.Rows)
                    {
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            if (!row.IsNull(j))
                            {
                                sw.Write(row[j].ToString().PadRight(maxLengths[j] + 2));
                            }
                            else
                            {
                                // Null cells are written as blanks of the full column width so the
                                // later columns stay aligned.
                                sw.Write(new string(' ', maxLengths[j] + 2));
                            }
                        }
                        sw.WriteLine();
                    }
                }
                sw.Close();
            }
            // Opens the exported file by its relative name in a new browser window once the page
            // reloads.
            String strScript = "<script language=JavaScript>window.open('" + (filename) + "','UnAuthorizedLoginAttempt','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" lets the script be registered only once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception er)
        {
            // Any export failure is logged, and the user sees only a generic message.
            exp.WriteToLog("UnAuthorizedLoginAttempt.aspx.cs:In btnExcel_Click ", er.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }
    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument holds the target page index. The grid is rebound from the ViewState DataSet
    /// because a DataGrid needs its source again to render another page.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Does the same work as dgLeftNav_Command for the center pager control.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Does the same work as dgLeftNav_Command for the right pager control.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();


    }

}
