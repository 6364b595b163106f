/*
 * Reports failed login attempts within a date range, for all users or for one chosen user, with
 * paging and export. The first request fills the user dropdown through ODBC and caches the user
 * table in Session["UserTable"]. A search maps the chosen user id to its login through that cache,
 * then queries the password-policy database through SqlClient. It stores the result DataSet in
 * ViewState["UnAuthLogin"] and the criteria text in ViewState["ReportCriteria"]. The paging and
 * export handlers read only those ViewState entries, so they depend on an earlier search on the
 * same page.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.IO;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Security.Cryptography;
using AjaxControlToolkit;

public partial class UnAuthorizedLoginAttempt : System.Web.UI.Page
{
    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    private string query = string.Empty;
    private string UserId = string.Empty;
    private string strFromDate = string.Empty;
    private string strToDate = string.Empty;
    /// <summary>
    /// Column count of the result, copied to Session["ColNo"] on every page change.
    /// </summary>
    private int Colno;
    private DataSet ds = new DataSet();
    private DataTable dtUser = new DataTable();
    private DataSet dsUser = new DataSet();
    DataSet dsResult = new DataSet();
    /// <summary>
    /// Created on every request and only checked and closed in btSearch_Click; no query in this
    /// class runs on it.
    /// </summary>
    private OdbcConnection odbcConn;
    /// <summary>
    /// SqlClient connection to the password-policy database, created anew for each search.
    /// </summary>
    private SqlConnection odbcpasspoly;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in UnAuthorizedLoginAttempt.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            // The connection object is built before the IsPostBack check, so it is never null when
            // btSearch_Click later reads its State.
            String conSt = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(conSt);
            UserId = (string)Session["UserId"];

            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                lblSelectUser.Text = genObj.getLabelName("USER");
                query = "select name,id,login from usermaster where type in('0','1','2','6') order by name";
                // Only users whose type is one of the listed codes are offered.
                dsUser = genObj.FillCombo(conSt, "usermaster", query);
                dtUser = dsUser.Tables[0];
                // The table is cached so a later search can find the chosen user's login without
                // another database query.
                Session["UserTable"] = dtUser;
                ddlLoginUser.DataSource = dtUser;
                ddlLoginUser.DataTextField = "Name";
                ddlLoginUser.DataValueField = "id";
                ddlLoginUser.DataBind();
                // The placeholder at index 0 means "all users" to btSearch_Click.
                ddlLoginUser.Items.Insert(0, "All User ");

                dgCenterNav.Visible = false;
                // Both dates default to today in dd-MMM-yyyy form, so a first search covers a
                // single day.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                Session["ErrorPosition"] = "After binding ddlUOM";
                // The navigation controls stay hidden until a search returns rows.
                navigatorSetting(false);
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(@"UnAuthorizedLoginAttempt.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string sDateCriteria = string.Empty;
        string srQuery = string.Empty;
        string strConnString = string.Empty;
        string login = string.Empty;
        // This AppSettings entry holds the name of a connection string entry rather than a
        // connection string. When the entry is empty, strConnString stays empty and the search
        // fails at Open, where the error is only logged.
        string sKey = "PasswordPolicyDbConnStrNameKey";
        if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[sKey]))
        {
            string strkey = System.Configuration.ConfigurationManager.AppSettings[sKey];
            strConnString = System.Configuration.ConfigurationManager.ConnectionStrings[strkey].ToString();
        }

        odbcpasspoly = new SqlConnection(strConnString);


        try
        {
            // Convert.ToDateTime parses using the current culture. Text that is not a date throws
            // and is logged below. A reversed range skips the search without showing any message.
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "" && Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
            {
                sDateCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                strFromDate = txtFromDate.Text;
                strToDate = txtToDate.Text;
                if (ddlLoginUser.SelectedIndex > 0)
                {
                    sDateCriteria = sDateCriteria + " " + lblSelectUser.Text + " " + ddlLoginUser.SelectedItem.Text;
                    UserId = ddlLoginUser.SelectedItem.Value;
                    DataTable dtTest = (DataTable)Session["UserTable"];
                    // Single quotes in the id are doubled so the value stays inside the filter
                    // literal. If no row matches, login stays empty and the query then matches
                    // only an empty UserName. If several rows match, the last one wins.
                    DataRow[] objRows = dtTest.Select("Id = '" + UserId.Replace("'", "''") + "' ");
                    login= string.Empty;
                    foreach (DataRow dr in objRows)
                    {
                        login= dr["login"].ToString();                      

                    }

                    // SrNo numbers the rows by user name, and the password column is a fixed mask.
                    // Style 106 gives "dd mon yyyy" with its spaces replaced by hyphens. The last
                    // 11 characters of style 22 give the "hh:mi:ss AM" time, and LTRIM drops the
                    // padding before single-digit hours. Dates are compared after conversion to
                    // Date, so every attempt on the To day is included.
                    srQuery = "select row_number() over(order by UserName asc) as [SrNo], UserName as [User Name], '********' as [Password],REPLACE(CONVERT(CHAR(11),  LASTLOGINFAILTIME , 106),' ','-') + ' ' + LTRIM(RIGHT(CONVERT(CHAR(20), LASTLOGINFAILTIME, 22), 11)) as [Last Login Fail Time], IPAddress as [IP Address] from UnAuthorizedLoginAttempt where UserName = @Login and Convert(Date,LASTLOGINFAILTIME,103) >= Convert(Date,@FromDate,103) and  Convert(Date,LASTLOGINFAILTIME,103) <= Convert(Date,@ToDate,103)";
                }

                // The all-users query has no @Login, so the @Login parameter added below is sent
                // but not used.
                if (ddlLoginUser.SelectedIndex == 0)
                {
                    sDateCriteria = sDateCriteria + " " + lblSelectUser.Text + " " + ddlLoginUser.SelectedItem.Text;

                    UserId = ddlLoginUser.SelectedItem.Value;

                    srQuery = "select row_number() over(order by UserName asc) as [SrNo], UserName as [User Name], '********' as [Password],REPLACE(CONVERT(CHAR(11),  LASTLOGINFAILTIME , 106),' ','-') + ' ' + LTRIM(RIGHT(CONVERT(CHAR(20), LASTLOGINFAILTIME, 22), 11)) as [Last Login Fail Time], IPAddress as [IP Address] from UnAuthorizedLoginAttempt where Convert(Date,LASTLOGINFAILTIME,103) >= Convert(Date,@FromDate,103) and  Convert(Date,LASTLOGINFAILTIME,103) <= Convert(Date,@ToDate,103)";
                }

                // Kept in ViewState so the export, which runs on a later postback, can print the
                // same criteria line.
                ViewState["ReportCriteria"] = sDateCriteria;
                
                    SqlDataAdapter myDataAdapter = new SqlDataAdapter();
                    odbcpasspoly.Open();
                    dsResult = new DataSet();

                    SqlCommand myCommand = new SqlCommand(srQuery, odbcpasspoly);
                    myCommand.Parameters.AddWithValue("@Login", login);
                    myCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                    myCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                    myDataAdapter.SelectCommand = myCommand;
                    myDataAdapter.Fill(dsResult);
                    // The whole DataSet is serialized into view state, so paging and export can
                    // rebind without querying again. The page grows with the number of rows.
                    ViewState["UnAuthLogin"] = dsResult;
                    btnExcel.Enabled = true;
                    // Resets to page 1, because the new result may have fewer pages than the
                    // previous position.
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
        catch (Exception ex)
        {
            exp.WriteToLog(@"UnAuthorizedLoginAttempt.aspx.cs :btnSearch_Click()", ex.ToString());
        }
    }

    protected void btReset_Click(object sender, System.EventArgs e)
    {
        // Clears the saved result, the grid and the navigation. The dates go back to today and the
        // user back to "All User ".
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

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        try
        {
            string sDateCriteria = string.Empty;
            sDateCriteria = (string)ViewState["ReportCriteria"];
            string strFileName = string.Empty;
            string strTitle = string.Empty;
            string fileExtension = string.Empty;

            // Indexes 0 and 1 both produce an .xls file, and index 1 also calls SaveAsExcel when
            // Session["IsExcel"] is true. Index 2 produces CSV and index 3 produces fixed-width
            // text. Any other index writes no file but still opens the window.
            if (cmbFormat.SelectedIndex == 0)
            {
                fileExtension = "xls";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                fileExtension = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                fileExtension = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                fileExtension = "txt";
            }
            // The name is the session user name, the report tag, a yyyyMMMddhhmmss timestamp
            // (12-hour clock with no AM/PM) and a GUID. The GUID keeps concurrent exports from
            // colliding. Server.MapPath places the file under the application folder, so the
            // browser can open it by this relative name.
            strFileName = (string)Session["UserName"] + "_UnAuthorizedLoginAttemptReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "_" + Guid.NewGuid().ToString("N") + "." + fileExtension;

            strTitle = "UnAuthorized Login Attempt Report";
            string filename = string.Empty;
            filename = Server.MapPath(strFileName);
            // Deleting first matters because File.AppendText below would otherwise add to an
            // existing file.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
            {
                StringWriter swExcel = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(swExcel);

                // The export text comes from Export_Master_Excel and is written as-is into the
                // .xls file.
                string strExcel = exp.Export_Master_Excel((string)Session["CompName"], strTitle, "", "", sDateCriteria, (DataSet)ViewState["UnAuthLogin"], true, true);
                StreamWriter swExcelWrite = File.AppendText(filename);
                swExcelWrite.WriteLine(strExcel);
                swExcelWrite.Close();
                if (cmbFormat.SelectedIndex == 1)
                {
                    bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (isexcel)
                    {
                        genObj.SaveAsExcel(filename);
                    }
                }
            }

            else if (cmbFormat.SelectedIndex == 2)
            {
                ds = (DataSet)ViewState["UnAuthLogin"];
                StreamWriter swWrite = new StreamWriter(filename, false);
                string Data = "";

                Data = strTitle;
                swWrite.Write(Data);
                swWrite.Write(swWrite.NewLine);
                Data = (string)ViewState["ReportCriteria"];
                swWrite.Write(Data);
                swWrite.Write(swWrite.NewLine);
                // For each table, writes a header line of unquoted column names, then one line per
                // row with every value quoted. For example, a row with values 1 and abc is written
                // as "1","abc".
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    swWrite.Write(swWrite.NewLine);
                    Data = "";
                    for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                    {
                        Data = Data + ds.Tables[i].Columns[j].ColumnName + ",";
                    }
                    // The length check avoids Substring(0, -1) when a table has no columns.
                    // Otherwise it trims the trailing comma.
                    if (Data.Length > 0)
                    {
                        Data = Data.Substring(0, Data.Length - 1);
                        swWrite.Write(Data);
                        swWrite.Write(swWrite.NewLine);
                    }
                    foreach (DataRow dtrow in ds.Tables[i].Rows)
                    {
                        Data = "";
                        for (int j = 0; j < ds.Tables[i].Columns.Count; j++)
                        {
                            Data = Data + "\"" + dtrow[j].ToString() + "\",";
                        }
                        if (Data.Length > 0)
                        {
                            Data = Data.Substring(0, Data.Length - 1);
                            swWrite.Write(Data);
                            swWrite.Write(swWrite.NewLine);
                        }
                    }
                }
                swWrite.Close();
            }

            else if (cmbFormat.SelectedIndex == 3)
            {
                ds = (DataSet)ViewState["UnAuthLogin"];
                StreamWriter swWrite = new StreamWriter(filename, false);
                string Data = "";

                Data = strTitle;
                swWrite.Write(Data);
                swWrite.Write(swWrite.NewLine);
                Data = (string)ViewState["ReportCriteria"];
                swWrite.Write(Data);
                swWrite.Write(swWrite.NewLine);
                swWrite.Write(swWrite.NewLine);

                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable dt = ds.Tables[i];

                    // Each column is as wide as the longest of its header and its non-null values,
                    // plus two spaces. For example, the header "IP Address" (10 characters) with a
                    // longest value of 13 characters gives a width of 13, so every cell is padded
                    // to 15.
                    int[] maxColumnsWidth = new int[dt.Columns.Count];
                    for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                    {
                        maxColumnsWidth[columnIndex] = dt.Columns[columnIndex].ColumnName.Length;
                        foreach (DataRow row in dt.Rows)
                        {

                            if (row.IsNull(columnIndex) == false)
                            {
                                int length = row[columnIndex].ToString().Length;
                                if (length > maxColumnsWidth[columnIndex])
                                {
                                    maxColumnsWidth[columnIndex] = length;
                                }
                            }
                        }
                    }

                    for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                    {
                        Data = dt.Columns[columnIndex].ColumnName.PadRight(maxColumnsWidth[columnIndex] + 2);
                        swWrite.Write(Data);
                    }
                    swWrite.WriteLine();

                    foreach (DataRow row in dt.Rows)
                    {
                        for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                        {
                            if (row.IsNull(columnIndex) == false)
                            {
                                Data = row[columnIndex].ToString().PadRight(maxColumnsWidth[columnIndex] + 2);
                                swWrite.Write(Data);
                            }
                            else
                            {
                                // Null cells are filled with spaces of the full width so the
                                // following columns stay aligned.
                                Data = new string(' ', maxColumnsWidth[columnIndex] + 2);
                                swWrite.Write(Data);
                            }
                        }
                        swWrite.WriteLine();
                    }
                }
                swWrite.Close();
            }

            // Opens the saved file in a new browser window. Registering under the fixed key
            // "clientScript" ensures the script is added at most once per request.
            String windowScript = "<script language=JavaScript>window.open('" + strFileName + "','UnAuthorizedLoginAttempt','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", windowScript);
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog(@"UnAuthorizedLoginAttempt.aspx.cs:In btnExcel_Click ", ex.ToString());
            // The exception is logged and a generic message is shown in place of the report.
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    /// <summary>
    /// Shows or hides the three navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /*Paging  ----------Start--------*/
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The CommandArgument must be a boxed int holding the target page index. The three
        // navigation handlers are identical: each rebinds the grid from the DataSet stored in view
        // state, without querying the database.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UnAuthLogin"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /*Paging---------End-------------*/

}
