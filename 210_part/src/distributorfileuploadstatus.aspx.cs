/*
 * Builds a report page that shows, for each distributor row, day columns whose values are 1 or
 * empty, as returned by prDistributorFileUploadStatus. Filters are an area level list, a branch, a
 * distributor type, a distributor group and one distributor. Page_Load first checks that the user
 * may open this URL. On the first request it also loads the status colours and texts and the area
 * level into Session and fills the filter lists, and the change handlers refill the dependent
 * lists and set the distributor autocomplete context key. btnGenerate_Click builds a positional
 * argument string, saves it as a recent report, runs the procedure, binds the grid and keeps the
 * DataSet in Session. gvDistFileStatus_RowDataBound styles day cells on screen, and
 * DistributorFileUploadStatus_Excel styles them the same way in an HTML file written with a .xls
 * name; a saved recent report can be replayed through the DisplayRecent query string.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class DistributorFileUploadStatus : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    /// <summary>
    /// Receives the procedure result in btnGenerate_Click. A new page instance, and so an empty
    /// DataSet, is created on every request, so the export reads the copy kept in Session
    /// IndentReport instead.
    /// </summary>
    DataSet ds = new DataSet();
    string query = "";

    string ControlId = "";
    string fvClause = "";
    /// <summary>
    /// execStmt is the procedure argument string and execStmtCriteria is its readable form; both
    /// are saved with the recent report. fvClause is the matching selection string handed to the
    /// favourites page.
    /// </summary>
    string execStmt = "";
    string execStmtCriteria = "";

    string UserId;
    int rowCount, totalRow; string areaId;
    string mySession;
    /// <summary>
    /// Holds the argument list of a replayed recent report and is set only on the DisplayRecent
    /// path of the first load. When it is not empty, btnGenerate_Click runs it unchanged instead of
    /// reading the filter controls.
    /// </summary>
    string RecentReportParameter = "";
    String strStateIdList = string.Empty, strStateNameList = string.Empty;
    private int Oldds;
    int PageCount; //to store the total number of pages for iteration
    string connectionString;
    string CompName;
    string strQuery = string.Empty, strControlId = string.Empty, strDFTSAreaLevel = string.Empty, FavrtCriteria = string.Empty;
    /// <summary>
    /// Quoted style strings that fetchExcelCss fills from Session and that the export embeds after
    /// style=.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    OdbcConnection conn;
    string fileUploadStatusColor, fileUploadStatusText;
    /// <summary>
    /// Comma-split SETTINGS values. Index 0 styles day cells holding 1, and index 1 styles empty
    /// day cells, but only when the split gives exactly two parts. They are copied to Session
    /// because these fields are filled only on the first load.
    /// </summary>
    string[] fileUploadStatusColorArray, fileUploadStatusTextArray;
    /// <summary>
    /// Mark the grid column range [intStartOfDays, intEndOfDays) of the day columns. The header row
    /// sets them, and every data row of the same binding reuses them; a start of 0 means no day
    /// column has been found yet.
    /// </summary>
    int intStartOfDays = 0, intEndOfDays;
    /// <summary>
    /// Config flag that chooses which login page Page_Load redirects to when the access check
    /// throws.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    /// <summary>
    /// Connection and commands used only by the access check at the top of Page_Load.
    /// </summary>
    private OdbcConnection conUrl;
    private OdbcCommand cmdUrl;
    private OdbcCommand cm;

    protected void ucId_Init(object sender, EventArgs e)
    {
        //if not logged-in, redirect to login.aspx page
        ucId.Redirect();
    }
    /// <summary>
    /// Set when the access check redirects to Menu.aspx. That redirect lets the request finish
    /// instead of ending it, so postback events still fire, and each button and list handler
    /// returns early on this flag.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            string url = HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed) { conUrl.Open(); }
            // Returns a row only if CONTROLACCESSRIGHTS links this user's LoginId to the control
            // registered for this URL.
            string strsql = @"select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strsql, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The request path with every slash removed is matched against CONTROLMASTER.Url. For
            // example, /DistributorFileUploadStatus.aspx becomes DistributorFileUploadStatus.aspx,
            // and a page inside a folder keeps the folder name joined to the file name.
            cm.Parameters.Add(new OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = url.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = url.Replace("/", "");

            // The user is turned away only when the URL is registered in CONTROLMASTER and no
            // access row exists for them; a URL that is not registered is let through.
            if ((cm.ExecuteScalar() == null) && cmdUrl.ExecuteScalar() != null)
            {
                // Redirects without ending the response and calls CompleteRequest to skip the rest
                // of the pipeline. The early return also skips the Session setup and list filling
                // below.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :Page Load ", "");

        }
        catch (Exception err)
        {
            // Any exception in the access check sends the user to one of two login pages, chosen
            // by IsOktaLogin.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :Page Load ", err.ToString());
        }

        // The Excel button starts disabled on every request, and only a generate call that returns
        // rows enables it again.
        mySession = Session.SessionID; btnExcel.Enabled = false;
        CompName = (string)Session["CompName"];
        connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        int RowCount = Convert.ToInt32(Session["RowCount"]);

        if (!IsPostBack)
        {
            try
            {
                conn = new OdbcConnection(connectionString); conn.Open();
                // Status colours and texts are comma-separated lists in SETTINGS. A missing or
                // NULL row leaves the Session arrays unset, and the row-binding and export code
                // index those arrays directly, so they expect these settings to exist.
                OdbcCommand fileStatusColor = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FILEUPLOADSTATUSCOLOR'", conn);
                object fileStatColor = fileStatusColor.ExecuteScalar();
                if (fileStatColor != null && fileStatColor != DBNull.Value)
                {
                    fileUploadStatusColor = fileStatColor.ToString();
                    fileUploadStatusColorArray = fileUploadStatusColor.Split(',');
                    Session["StatusColor"] = fileUploadStatusColorArray;
                }

                OdbcCommand fileStatusText = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'FILEUPLOADSTATUSTEXT'", conn);
                object fileStat = fileStatusText.ExecuteScalar();
                if (fileStat != null && fileStat != DBNull.Value)
                {
                    fileUploadStatusText = fileStat.ToString();
                    fileUploadStatusTextArray = fileUploadStatusText.Split(',');
                    Session["StatusText"] = fileUploadStatusTextArray;
                }

                // The SETTINGS value DFTSAreaLevel is a sequence number in AreaLevelSequence. Its
                // LevelName labels the first filter and, through Session, names the columns that
                // FillState queries.
                strControlId = objGen.ReturnScaler(connectionString, "select LevelName from AreaLevelSequence where seqno in(select name from SETTINGS where id = 'DFTSAreaLevel')");
                Session["DFTSAreaLevel"] = strControlId;
                lblState.Text = strControlId + ": ";
                conn.Close();
                // FillState has to run after Session DFTSAreaLevel is set. The branch, group and
                // type fills read chkState's selection, which is empty on the first load, so their
                // lists come back without an area restriction.
                FillState(); FillBranch(); FillDistributorGroup(); FillDistributorType();
            }
            catch (Exception err)
            {
                exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :Page_Load()", err.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
            aceDistributor.ContextKey = "";
            // Defaults to today in dd-MMM-yyyy form; this same text is later passed to the
            // procedure.
            txtDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            Session["ErrorLocation"] = "Error in DistributorFileUploadStatus.aspx.cs:";
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                // The part of DisplayRecent after the last underscore is the recent-report record
                // id; for a value a_b_42 the id is 42. If several rows come back, the last one's
                // criteria and parameter are kept.
                OdbcDataReader dr = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"],
                    Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                while (dr.Read())
                {
                    lblRecentCriteria.Text = dr["criteria"].ToString();
                    RecentReportParameter = dr["parameter"].ToString();
                }
                dr.Close();
                // The saved parameter is the execStmt string built in btnGenerate_Click, so its
                // third comma-separated item is the quoted N-days value. For 'u','d','7',… that
                // item is '7' and the box gets 7, which the row-binding code needs to size the day
                // range.
                txtNDays.Text = RecentReportParameter.Split(',')[2].Trim('\'');
                // Generates straight away with the replayed arguments, because
                // RecentReportParameter is now not empty.
                btnGenerate_Click(sender, e);
            }
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // These locals hide the fields of the same names, so the lists kept by the fill methods
        // are not touched here.
        string strStateIdList = string.Empty;
        string strStateNameList = string.Empty;
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            gvDistFileStatus.DataSource = null;
            // Stores the time for the export's Generated On line; the export clears it after use.
            Session["GeneratedOnDateTime"] = (DateTime.Now).ToString("dd-MMM-yyyy HH:mm:ss");
            OdbcDataAdapter mySqlAdap = new OdbcDataAdapter();
            con.Open();
            // A replayed report runs its stored argument string unchanged. Otherwise the arguments
            // are rebuilt in the fixed order the procedure takes by position: user id, date, N
            // days, state filter, branch, type, group, distributor id. Each is a quoted literal,
            // or '' when not chosen.
            if (RecentReportParameter != "")
            {
                mySqlAdap = new OdbcDataAdapter("EXEC [prDistributorFileUploadStatus] " + RecentReportParameter, con);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Single quotes in typed text are doubled so that each value stays a single SQL
                // string literal.
                execStmt = "'" + (string)Session["UserId"] + "','" + txtDate.Text.Replace("'", "''") + "','" + txtNDays.Text.Replace("'", "''") + "'";
                execStmtCriteria = "FROMDATE:" + txtDate.Text + ", LAST-N-DAYS:" + txtNDays.Text;

                if (chkState.SelectedIndex != -1) //from compare details drop down
                {
                    foreach (ListItem item in chkState.Items)
                    {
                        if (item.Selected)
                        {
                            // The state filter is a SQL fragment passed as a string argument, so
                            // its own quotes are doubled and quotes in item values are quadrupled
                            // to survive two rounds of unquoting. Two selected values A and B give
                            // AreaParentList.AreaParentId like (''%A%'') or
                            // AreaParentList.AreaParentId like (''%B%'') once the last or is
                            // removed.
                            strStateIdList = strStateIdList + "AreaParentList.AreaParentId like (''%" + item.Value.Replace("'", "''''") + "%'') or ";
                            strStateNameList = strStateNameList + item.Text + ",";
                        }
                    }
                    if (strStateIdList.Trim().Length > 0)
                    {
                        // Remove(Length - 3) cuts the final "or " and leaves one trailing space.
                        // SelectedIndex != -1 means at least one item is selected, so the list is
                        // never empty here and the argument count stays at eight.
                        strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                        strStateNameList = strStateNameList.TrimEnd(',');
                        execStmt = execStmt + ",'" + strStateIdList + "'";
                        execStmtCriteria = execStmtCriteria + ",State:" + strStateNameList;
                    }
                }
                else
                {
                    execStmt += ",''";
                }
                if (ddlBranch.SelectedIndex > 0)
                {
                    execStmt = execStmt + ",'" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + ",Branch:" + ddlBranch.SelectedItem.Text;
                }
                else
                {
                    execStmt += ",''";
                }
                if (ddlDistributorType.SelectedIndex > 0)
                {
                    execStmt = execStmt + ",'" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + ",Distributor Type:" + ddlDistributorType.SelectedItem.Text;
                }
                else
                {
                    execStmt += ",''";
                }
                if (ddlDistributorGroup.SelectedIndex > 0)
                {
                    execStmt = execStmt + ",'" + ddlDistributorGroup.SelectedValue.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + ",Distributor Group:" + ddlDistributorGroup.SelectedItem.Text;
                }
                else
                {
                    execStmt += ",''";
                }
                // Filters by the hidden id that the autocomplete fills, and only when the name box
                // is also filled; a typed name with no id sends ''.
                if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
                {
                    execStmt = execStmt + ",'" + hdfDistributorid.Value.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + ",Distributor Name:" + txtDistributorName.Text;
                }
                else
                {
                    execStmt += ",''";
                }
                string subMenu = string.Empty;

                Session["ProcedureName"] = "prDistributorFileUploadStatus";
                if (!string.IsNullOrEmpty((string)Session["SubMenu"]))
                {
                    subMenu = Session["SubMenu"].ToString();
                }
                // Saves the arguments and criteria as a recent report named
                // prDistributorFileUploadStatus_ followed by the session SubMenu. This stored
                // string is what the DisplayRecent path replays later.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(),
                    objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + subMenu,
                   execStmt, execStmtCriteria, "");
                mySqlAdap = new OdbcDataAdapter("EXEC [prDistributorFileUploadStatus] " + execStmt, con);
            }
            Session["ErrorPosition"] = "After EXEC prDistributorFileUploadStatus";
            // A CommandTimeout of 0 lets the procedure run with no time limit.
            mySqlAdap.SelectCommand.CommandTimeout = 0;
            // Fill puts the result in Tables[0] of the page's DataSet, and only that first table
            // is read afterwards.
            mySqlAdap.Fill(ds);

            if (ds.Tables[0].Rows.Count > 0)
            {
                gvDistFileStatus.DataSource = ds;
                gvDistFileStatus.DataBind();
                totalRow = ds.Tables[0].Rows.Count;
                // Kept in Session for btnExcel_Click, which runs on a later request when ds is
                // empty again.
                Session["IndentReport"] = ds;
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], @"Generated DistributorFileUploadStatus Report.", (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
                btnAddFavourite.Enabled = true;
            }
            else
            {
                // With no rows only the message is set; the Excel button stays disabled from
                // Page_Load and Session IndentReport is left unchanged.
                lblMessage.Text = "No Record Found";
            }
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        catch (Exception err)
        {
            // Any failure, including a procedure error, is only logged and no message is shown.
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnGenerate_Click()", err.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        try
        {
            // The file name joins the user name, a yyyyMMMddhhmmss timestamp with a 12-hour hh,
            // and .xls, giving U_DistributorFileUploadStatus_<timestamp>.xls for user U.
            string attachment = (string)Session["UserName"] + "_DistributorFileUploadStatus_"
                + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string gvHTML = "";
            StringBuilder stbuHTML = null;
            StringWriter stwrHTML = null;

            string path = string.Empty;
            // MapPath of a bare file name resolves against the page's folder, so the browser can
            // open the file by the same relative name. An older file with that name is deleted
            // first, because AppendText would otherwise add to it.
            path = Server.MapPath(attachment);
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            stwrHTML = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stwrHTML);

            // Exports the DataSet saved by the last generate that returned rows, not the rendered
            // grid, so the styling is applied to the procedure's raw values.
            gvHTML = DistributorFileUploadStatus_Excel((DataSet)Session["IndentReport"], txtDate.Text, (string)Session["UserName"]);
            StreamWriter myfile = System.IO.File.AppendText(path);
            myfile.WriteLine(gvHTML);
            myfile.Close();
            // Opens the written file by its relative URL in a named popup window. Registering the
            // script under a single key allows at most one such script per response.
            string popWin = "<script language=JavaScript>window.open('" + attachment + "','DistributorFileUploadStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popWin);
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], @"Viewed LiveDistributorUploadStatus & Generated Excel File.", (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnExcel_Click()", err.ToString());
        }
    }
    protected void gvDistFileStatus_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string fileUploadStatusColor;
        string fileUploadStatusText;
        // Uses the arrays stored on the first load, because the page fields hold them only on that
        // request.
        string[] fileUploadStatusColorArray = (string[])Session["StatusColor"];
        string[] fileUploadStatusTextArray = (string[])Session["StatusText"];

        rowCount = rowCount + 1;

        try
        {
            // Day columns are those whose header text contains a slash. The first one sets
            // intStartOfDays, and the range spans the N columns from there, with N taken from
            // txtNDays. If the first day column is at index 5 and N is 7, columns 5 to 11 are
            // styled.
            if (e.Row.RowType == DataControlRowType.Header)
            {
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    string strHeaderVal = e.Row.Cells[i].Text;
                    if (strHeaderVal.Contains("/"))
                    {
                        if (intStartOfDays == 0)
                        {
                            intStartOfDays = i;
                            intEndOfDays = intStartOfDays + Convert.ToInt32(txtNDays.Text);
                        }
                        // A header X/Y is shown as X, the text before the last slash.
                        e.Row.Cells[i].Text = strHeaderVal.Substring(0, strHeaderVal.LastIndexOf("/"));
                    }
                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Depends on the header row being bound first and on every data row having at
                // least intEndOfDays cells.
                for (int i = intStartOfDays; i < intEndOfDays; i++)
                {
                    // A 1 gets the first colour and text. An empty value, which GridView renders
                    // as &nbsp;, gets the second, or white with no text unless the settings list
                    // has exactly two entries.
                    if (e.Row.Cells[i].Text == "1")
                    {
                        // A blank first colour falls back to #FFFFFF, which
                        // ColorTranslator.FromHtml turns into white for BackColor.
                        if (fileUploadStatusColorArray[0] == "")
                        {
                            fileUploadStatusColor = "#FFFFFF";
                        }
                        else
                        {
                            fileUploadStatusColor = fileUploadStatusColorArray[0];
                        }
                        if (fileUploadStatusTextArray[0] == "")
                        {
                            fileUploadStatusText = "";
                        }
                        else
                        {
                            fileUploadStatusText = fileUploadStatusTextArray[0];
                        }

                        System.Drawing.Color statColor = System.Drawing.ColorTranslator.FromHtml(fileUploadStatusColor);
                        // A day cell is styled only when cells 1 to 3 joined together are not
                        // empty; rows without those values keep the raw cell text.
                        if (e.Row.Cells[1].Text.Trim() + e.Row.Cells[2].Text.Trim() + e.Row.Cells[3].Text.Trim() != "")
                        {
                            e.Row.Cells[i].Text = fileUploadStatusText;
                            e.Row.Cells[i].BackColor = statColor;
                        }
                    }
                    else if (e.Row.Cells[i].Text == "&nbsp;")
                    {
                        if (fileUploadStatusColorArray.Length == 2)
                        {
                            fileUploadStatusColor = fileUploadStatusColorArray[1];
                        }
                        else
                        {
                            fileUploadStatusColor = "#FFFFFF";
                        }
                        if (fileUploadStatusTextArray.Length == 2)
                        {
                            fileUploadStatusText = fileUploadStatusTextArray[1];
                        }
                        else
                        {
                            fileUploadStatusText = "";
                        }

                        System.Drawing.Color statColor = System.Drawing.ColorTranslator.FromHtml(fileUploadStatusColor);
                        if (e.Row.Cells[1].Text.Trim() + e.Row.Cells[2].Text.Trim() + e.Row.Cells[3].Text.Trim() != "")
                        {
                            e.Row.Cells[i].Text = fileUploadStatusText;
                            e.Row.Cells[i].BackColor = statColor;
                        }
                    }
                }

                // Puts the locked CSS class on the first five cells, so every data row needs at
                // least five cells.
                for (int i = 0; i < 5; i++)
                {
                    e.Row.Cells[i].CssClass = "locked";
                }

            }


        }
        catch (OdbcException err)
        {
            // Only OdbcException is caught, so a colour string that FromHtml cannot parse, or an
            // index outside the row, stops the binding.
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :gvDistFileStatus_RowDataBound()", err.ToString());
        }
    }
    /// <summary>
    /// Writes the export as HTML: a title table spanning all columns, then a bordered data table
    /// whose day cells are styled like the grid. Unlike the grid, every column whose name contains
    /// a slash counts as a day column. Empty values are tested as "", because ToString on a DataRow
    /// value, DBNull included, gives "".
    /// </summary>
    public string DistributorFileUploadStatus_Excel(DataSet oDS, string datePeriod, string userName)
    {
        // Must run first, because it fills the style fields that the title and header rows embed.
        fetchExcelCss();

        string generatedOnDateTime = "";
        // Shows the time saved by btnGenerate_Click. The finally block clears it, so a second
        // export without regenerating shows the current time instead.
        if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
        {
            generatedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
        }
        else
        {
            DateTime dt = DateTime.Now;
            generatedOnDateTime = dt.ToString("dd-MMM-yyyy HH:mm:ss");
        }
        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            // The column count serves as the colspan of every title row, so each one spans the
            // whole data table.
            int HeaderCnt = oDS.Tables[0].Columns.Count;

            string columnname;
            string fieldValue;
            StringWriter st_fw = new StringWriter();
            HtmlTextWriter ht_hw = new HtmlTextWriter(st_fw);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<body><html><table style=" + excelTable.ToString() + "><tr><TD style=" + excelMainHeader.ToString() + " colspan=" + HeaderCnt + " align='center'>Distributor File Upload Status</TD></tr>");
            sb.Append("<tr><TD colspan=" + HeaderCnt + " style=" + excelTitle.ToString() + "> Generated On " + generatedOnDateTime + "</TD></tr>");
            sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + HeaderCnt + " align='center'>As on " + datePeriod + "</TD></tr>");
            sb.Append("<tr><TD style=" + excelTitle.ToString() + " colspan=" + HeaderCnt + " align='center'>For " + userName + "</TD></tr>");
            sb.Append("<tr><TD colspan=" + HeaderCnt + "></TD></tr>");
            sb.Append("<tr><TD colspan=" + HeaderCnt + "></TD></tr>");
            sb.Append(@"</table><table border=""1"" cellspacing=""0"" cellpadding=""3"">");
            sb.Append("<tr style=" + excelHeader.ToString() + ">");

            //Inserting the table header
            for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
            {
                columnname = oDS.Tables[0].Columns[i].ColumnName;
                // Day columns get the text before the last slash in a TD cell, and other columns
                // get a TH cell.
                if (!columnname.Contains("/"))
                {
                    sb.Append("<TH rowspan'2'>" + columnname + "</TH>");
                }
                else
                {
                    sb.Append("<TD rowspan'2'>" + columnname.Substring(0, columnname.LastIndexOf("/")) + "</TD>");
                }
            }
            sb.Append("</tr>");

            string fileUploadStatusColor;
            string fileUploadStatusText;
            string[] fileUploadStatusColorArray = (string[])Session["StatusColor"];
            string[] fileUploadStatusTextArray = (string[])Session["StatusText"];

            //To db values in the table row-wise
            for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
            {
                sb.Append("<TR>");
                for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                {
                    fieldValue = oDS.Tables[0].Rows[i][j].ToString();
                    columnname = oDS.Tables[0].Columns[j].ColumnName;
                    // Uses the same test as the grid: columns 1 to 3 of the row joined must not be
                    // empty before a day cell is styled.
                    string strClassifiedId = oDS.Tables[0].Rows[i][1].ToString().Trim() + oDS.Tables[0].Rows[i][2].ToString().Trim() + oDS.Tables[0].Rows[i][3].ToString().Trim();
                    // With colours #00FF00,#FF0000 and texts Y,N, a day cell holding 1 becomes a
                    // cell with bgcolor #00FF00 and text Y, and an empty day cell gets #FF0000 and
                    // N.
                    if (fieldValue == "1" && columnname.Contains("/") && strClassifiedId != "")
                    {
                        if (fileUploadStatusColorArray[0] == "")
                        {
                            fileUploadStatusColor = "#FFFFFF";
                        }
                        else
                        {
                            fileUploadStatusColor = fileUploadStatusColorArray[0];
                        }
                        if (fileUploadStatusTextArray[0] == "")
                        {
                            fileUploadStatusText = "";
                        }
                        else
                        {
                            fileUploadStatusText = fileUploadStatusTextArray[0];
                        }
                        sb.Append("<TD bgcolor='" + fileUploadStatusColor + "'>" + fileUploadStatusText + "</TD>");
                    }
                    else if (fieldValue == "" && columnname.Contains("/") && strClassifiedId != "")
                    {
                        if (fileUploadStatusColorArray.Length == 2)
                        {
                            fileUploadStatusColor = fileUploadStatusColorArray[1];
                        }
                        else
                        {
                            fileUploadStatusColor = "#FFFFFF";
                        }
                        if (fileUploadStatusTextArray.Length == 2)
                        {
                            fileUploadStatusText = fileUploadStatusTextArray[1];
                        }
                        else
                        {
                            fileUploadStatusText = "";
                        }
                        sb.Append("<TD bgcolor='" + fileUploadStatusColor + "'>" + fileUploadStatusText + "</TD>");
                    }
                    else
                    {
                        // Any other value is written as it stands.
                        sb.Append("<TD>" + fieldValue + "</TD>");
                    }
                }
                sb.Append("</TR>");
            }
            sb.Append("</table>");
            sb.Append("</body></html>");
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :Page_Load()", err.ToString());
        }
        finally
        {
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return sb.ToString();
    }
    public void fetchExcelCss()
    {
        // Wraps each Session style string in double quotes so that it follows style= as one
        // attribute value. A missing Session entry gives an empty pair of quotes.
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    protected void btnAddFavourite_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        String strStateIdList = string.Empty;
        ControlId = "527";
        // Builds the favourite selection in the procedure's argument order without the user id and
        // date: N days, state filter, branch, type, group, distributor id. Each is quoted, or ''
        // when unset.
        fvClause = "'" + txtNDays.Text.Replace("'", "''") + "'";
        foreach (ListItem item in chkState.Items)
        {
            if (item.Selected)
            {
                // %25 is the URL-encoded percent sign, needed because this fragment travels in a
                // query string. Once decoded, it has the same like (''%A%'') form that
                // btnGenerate_Click builds.
                strStateIdList = strStateIdList + "AreaParentList.AreaParentId like(''%25" + item.Value.Replace("'", "''''") + "%25'') or  ";
            }
        }
        if (strStateIdList.Trim().Length > 0)
        {
            // Length - 4 removes the final "or" and the two spaces after it, leaving one trailing
            // space.
            strStateIdList = strStateIdList.Remove(strStateIdList.Length - 4);
        }
        // Quoted even when nothing is selected, which gives '' and keeps the later positions
        // fixed.
        strStateIdList = "'" + strStateIdList + "'";
        fvClause = fvClause + "," + strStateIdList;
        if (ddlBranch.SelectedIndex > 0)
        {
            fvClause = fvClause + ",'" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
        }
        else
        {
            fvClause += ",''";
        }
        if (ddlDistributorType.SelectedIndex > 0)
        {
            fvClause = fvClause + ",'" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
        }
        else
        {
            fvClause += ",''";
        }
        if (ddlDistributorGroup.SelectedIndex > 0)
        {
            fvClause = fvClause + ",'" + ddlDistributorGroup.SelectedValue.Replace("'", "''") + "'";
        }
        else
        {
            fvClause += ",''";
        }
        if (txtDistributorName.Text != "" && hdfDistributorid.Value != "")
        {
            fvClause = fvClause + ",'" + hdfDistributorid.Value.Replace("'", "''") + "'";
        }
        else
        {
            fvClause += ",''";
        }
        string FavrtCriteria = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=Data File Upload Status&selection=" + fvClause + "&ReportHead=&ID=";
        // Written straight into the response. The script opens a blank popup, then points it at
        // AddFavouriteReport.aspx with ControlId, title and selection in the query string.
        string strOpenWindow = @"<Script language=javascript>mywin=window.open("""",""_blank"",""status=no,scrollbars=1,width=650,height=500,left=200,top=100"");mywin.location.href=""" + FavrtCriteria + @""";mywin.focus();</script>";
        Response.Write(strOpenWindow);
    }
    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // With a branch chosen, builds a context key such as (state conditions) and branchId='B1'
        // for the distributor autocomplete; with no states selected it is just and branchId='B1'.
        if (ddlBranch.SelectedIndex > 0)
        {
            strStateIdList = string.Empty;
            strStateNameList = string.Empty;
            string strArea = string.Empty;
            foreach (ListItem item in chkState.Items)
            {
                if (item.Selected)
                {
                    strStateIdList = strStateIdList + "AreaParentList.AreaParentId like ('%" + item.Value.Replace("'", "''") + "%') or ";
                    strStateNameList = strStateNameList + item.Text + ",";
                }
            }
            if (strStateIdList.Trim().Length > 0)
            {
                strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                strStateNameList = strStateNameList.TrimEnd(',');
            }
            if (strStateIdList.Length > 0)
            {
                strArea += "(" + strStateIdList + ")";
            }
            strArea += " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
            aceDistributor.ContextKey = strArea;
        }
        else
        {
            aceDistributor.ContextKey = "";
        }
        // Both fills rebuild ContextKey from the current branch, type, group and states, so the
        // key left after this handler is the one FillDistributorType builds.
        FillDistributorGroup();
        FillDistributorType();
    }
    private void FillDistributorGroup()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        string strArea = string.Empty;

        // The current choice is saved because DataBind replaces the items, and it is selected
        // again only if the new list still holds that value.
        string selectedDistgroup = ddlDistributorGroup.SelectedValue;
        try
        {
            // Lists distinct non-blank groups from pdistributor, narrowed by the chosen branch,
            // the chosen type and the selected states.
            strQuery = "select distinct DistributorGroupId as Id,DistributorGroup as Name from pdistributor where DistributorGroupId is not null and DistributorGroupId <> '' ";
            if (ddlBranch.SelectedIndex > 0)
            {
                strQuery = strQuery + " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
                strArea += " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
            }

            if (ddlDistributorType.SelectedIndex > 0)
            {
                strQuery = strQuery + " and DistributorTypeId='" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
                strArea += " and DistributorTypeId='" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
            }

            if (chkState.SelectedIndex != -1)
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        // This fragment goes into a direct query, so its quotes are single and
                        // item quotes are doubled only once, unlike the argument form in
                        // btnGenerate_Click.
                        strStateIdList = strStateIdList + "AreaParentList.AreaParentId like ('%" + item.Value.Replace("'", "''") + "%') or ";
                        strStateNameList = strStateNameList + item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(',');
                }
                if (strStateIdList.Length > 0)
                {
                    strArea += " And (" + strStateIdList + ")";
                    // Keeps only distributors whose area has a parent list containing both one of
                    // the user's mapped areas from UserAreaMapping and one of the selected states.
                    strQuery = strQuery + " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["UserId"] + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }

            if (!string.IsNullOrEmpty(strArea))
            {
                // The same conditions, each starting with and, become the autocomplete context
                // key, for example and branchId='B1' And (AreaParentList.AreaParentId like
                // ('%S1%') ).
                aceDistributor.ContextKey = strArea;
            }
            else
            {
                aceDistributor.ContextKey = "";
            }
            strQuery += " order by DistributorGroup";
            {
                DataSet dsddlBranch = objGen.FillCombo(connectionString, "Distributor Group", strQuery);
                ddlDistributorGroup.DataSource = dsddlBranch;
                ddlDistributorGroup.DataTextField = "Name";
                ddlDistributorGroup.DataValueField = "Id";
                ddlDistributorGroup.DataBind();
                // The placeholder is inserted at index 0 after binding, which is why the handlers
                // treat SelectedIndex > 0 as a real choice. Its value equals its text, so a saved
                // placeholder is found again and stays selected.
                ddlDistributorGroup.Items.Insert(0, new ListItem("Select Group"));
                if (!string.IsNullOrEmpty(selectedDistgroup))
                {
                    ListItem selectedListDistgroup = ddlDistributorGroup.Items.FindByValue(selectedDistgroup);
                    if (selectedListDistgroup != null)
                    {
                        ddlDistributorGroup.SelectedValue = selectedDistgroup;
                    }
                }
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillDistributorGroup()", err.ToString());
        }
    }
    private void FillDistributorType()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        string strArea = string.Empty;
        string selectedDisttype = ddlDistributorType.SelectedValue;
        try
        {
            // Works like FillDistributorGroup with the roles swapped: types are narrowed by the
            // chosen group, and the chosen type is saved and restored.
            strQuery = "select distinct DistributorTypeId as Id,DistributorType as Name from pdistributor where DistributorTypeId is not null and DistributorTypeId <> '' ";
            if (ddlBranch.SelectedIndex > 0)
            {
                strQuery = strQuery + " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
                strArea += " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
            }

            if (ddlDistributorGroup.SelectedIndex > 0)
            {
                strQuery = strQuery + " and DistributorGroupId='" + ddlDistributorGroup.SelectedValue.Replace("'", "''") + "'";
                strArea += " and DistributorGroupId='" + ddlDistributorGroup.SelectedValue.Replace("'", "''") + "'";
            }

            if (chkState.SelectedIndex != -1)
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        strStateIdList = strStateIdList + "AreaParentList.AreaParentId like ('%" + item.Value.Replace("'", "''") + "%') or ";
                        strStateNameList = strStateNameList + item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(',');
                }
                if (strStateIdList.Length > 0)
                {
                    strArea += " And (" + strStateIdList + ")";
                    strQuery = strQuery + " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["UserId"] + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }

            if (!string.IsNullOrEmpty(strArea))
            {
                aceDistributor.ContextKey = strArea;
            }
            else
            {
                aceDistributor.ContextKey = "";
            }
            strQuery += " order by DistributorType";
            {
                DataSet dsddlBranch = objGen.FillCombo(connectionString, "DistributorType", strQuery);
                ddlDistributorType.DataSource = dsddlBranch;
                ddlDistributorType.DataTextField = "Name";
                ddlDistributorType.DataValueField = "Id";
                ddlDistributorType.DataBind();
                ddlDistributorType.Items.Insert(0, new ListItem("Select Type"));
                if (!string.IsNullOrEmpty(selectedDisttype))
                {
                    ListItem selectedListDisttype = ddlDistributorType.Items.FindByValue(selectedDisttype);
                    if (selectedListDisttype != null)
                    {
                        ddlDistributorType.SelectedValue = selectedDisttype;
                    }
                }
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillDistributorType()", err.ToString());
        }
    }
    private void FillState()
    {
        try
        {
            strDFTSAreaLevel = (string)(Session["DFTSAreaLevel"]);
            // Column names come from the level name itself. For level L the query is select
            // distinct Lid as Id, L as Name from AreaLevelMaster where L is not null order by L,
            // so AreaLevelMaster needs both columns for the level DFTSAreaLevel names.
            strQuery = "select distinct " + strDFTSAreaLevel + "id as Id," + strDFTSAreaLevel + " as Name from AreaLevelMaster where " +
                       strDFTSAreaLevel + " is not null order by " + strDFTSAreaLevel + "";
            DataSet ds;
            ds = objGen.FillCombo(connectionString, strDFTSAreaLevel ?? "", strQuery);
            // The multi-select list gets no placeholder; with nothing selected, btnGenerate_Click
            // sends '' for the state argument.
            chkState.DataSource = ds.Tables[0];
            chkState.DataTextField = "Name";
            chkState.DataValueField = "Id";
            chkState.DataBind();

        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillState()", err.ToString());
        }
    }
    private void FillBranch()
    {
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;

        try
        {
            // Without selected states the list holds every distinct branch in pdistributor. With
            // states, it uses the same user-area and state subquery as the group and type lists.
            strQuery = "select distinct branchid as Id,branch as Name from pdistributor ";
            #region for state
            if (chkState.SelectedIndex != -1) //from compare details drop down
            {
                foreach (ListItem item in chkState.Items)
                {
                    if (item.Selected)
                    {
                        strStateIdList = strStateIdList + "AreaParentList.AreaParentId like ('%" + item.Value.Replace("'", "''") + "%') or ";
                        strStateNameList = strStateNameList + item.Text + ",";
                    }
                }
                if (strStateIdList.Trim().Length > 0)
                {
                    strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
                    strStateNameList = strStateNameList.TrimEnd(',');
                }
                if (strStateIdList.Length > 0)
                {
                    strQuery = strQuery + @" where  pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + Session["UserId"] + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%') and " + strStateIdList + ")";
                }
            }
            #endregion

            {
                DataSet dsddlBranch = objGen.FillCombo(connectionString, "Branch", strQuery);
                ddlBranch.DataSource = dsddlBranch;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "Id";
                ddlBranch.DataBind();
                // Unlike the group and type lists, the branch choice made before the refill is not
                // selected again.
                ddlBranch.Items.Insert(0, new ListItem("Select Branch"));
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :FillBranch()", err.ToString());
        }
    }

    protected void ddlDistributorType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // A type change refills only the group list, so the groups shown are narrowed by the
        // chosen type.
        FillDistributorGroup();
    }

    protected void ddlDistributorGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // A group change refills only the type list, so the types shown are narrowed by the chosen
        // group.
        FillDistributorType();
    }

    protected void chkState_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Rebuilds the state conditions and sets the autocomplete key to and (conditions), then
        // refills the branch list for those states; the group and type lists keep their items.
        strStateIdList = string.Empty;
        strStateNameList = string.Empty;
        string strArea = string.Empty;
        foreach (ListItem item in chkState.Items)
        {
            if (item.Selected)
            {
                strStateIdList = strStateIdList + " AreaParentList.AreaParentId like ('%" + item.Value.Replace("'", "''") + "%') or ";
                strStateNameList = strStateNameList + item.Text + ",";
            }
        }
        if (strStateIdList.Trim().Length > 0)
        {
            strStateIdList = strStateIdList.Remove(strStateIdList.Length - 3);
            strStateNameList = strStateNameList.TrimEnd(',');
            execStmt = execStmt + ",'" + strStateIdList + "'";
            execStmtCriteria = execStmtCriteria + ",State:" + strStateNameList;
        }
        if (!string.IsNullOrEmpty(strStateIdList))
        {
            aceDistributor.ContextKey = " and (" + strStateIdList + ")";
        }
        else
        {
            aceDistributor.ContextKey = "";
        }
        FillBranch();
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Clears the filters and the grid, restores today's date and 7 days, and leaves each
        // filter list with the items from its last fill.
        chkState.ClearSelection(); txtDistributorName.Text = string.Empty; hdfDistributorid.Value = "";
        ddlBranch.SelectedIndex = 0; ddlDistributorGroup.SelectedIndex = 0; ddlDistributorType.SelectedIndex = 0;
        gvDistFileStatus.DataSource = null; gvDistFileStatus.DataBind();
        txtDate.Text = DateTime.Now.ToString("dd-MMM-yyyy"); txtNDays.Text = "7"; lblMessage.Text = "";
    }
}
