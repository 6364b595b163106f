/*
 * Lets a user pick a financial year, scheme and distributor, runs one of three stored procedures
 * (prScheme, prScheme_OutletWiseDetail, prScheme_DistSummary), shows the result sets in three
 * grids, and exports the last result as an .xls file or a .txt download. On first load Page_Load
 * fills the dropdowns from area-filtered queries. When a DisplayRecent query value is present, it
 * also loads a saved parameter list and calls the matching report handler. Each report handler
 * records the run through objGen.InsertRecentReport unless it is replaying, then puts the DataSet
 * in Session["IndentReport"] and its first table's column count in Session["ColNo"]. The export
 * handlers read those session values, so a report must be shown in the session before exporting.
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
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.IO;

public partial class SchemeReport : System.Web.UI.Page,IRequiresSessionState
{
    /// <summary>
    /// Shared helper used both for error logging and for building the Excel and text export
    /// content.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Replaced by each report handler; the same DataSet is also put in session because instance
    /// fields do not survive to the next request.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass objGen = new GenClass();
    string strLoginId;
    /// <summary>
    /// execStmt holds the quoted, comma-separated argument list saved with a recent-report entry;
    /// on replay that saved string is what CreateRecentReportAdapter parses back into parameters.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    /// <summary>
    /// RecentReportParameter is non-empty only during a replay from Page_Load; fields reset on
    /// every request, so a later button postback sees "" and takes the normal path.
    /// </summary>
    string prName = "", RecentReportParameter = "";
    public string isDivision;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
    /// becomes O''Neil; null stays null, and concatenating null adds nothing, giving ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Turns a saved list such as '12','u''1','' into positional ODBC parameters and returns an
    /// adapter for EXEC [proc] ?,?,?; here the captures are 12, u''1 and an empty string, and the
    /// second is un-doubled to u'1.
    /// </summary>
    private static OdbcDataAdapter CreateRecentReportAdapter(string procedureName, string parameterList, OdbcConnection connection)
    {
        OdbcCommand command = new OdbcCommand("", connection);
        // The whole string must be one or more single-quoted items separated by commas with
        // optional spaces, where an item holds non-quote characters or doubled quotes; every item
        // uses the group name v, so all items collect in order in Groups["v"].Captures.
        Match match = Regex.Match(parameterList, @"^\s*'(?<v>(?:[^']|'')*)'(?:\s*,\s*'(?<v>(?:[^']|'')*)')*\s*$");
        string markers = "";
        // If the saved string does not match, no parameters are added and the command becomes EXEC
        // [proc] with no arguments.
        if (match.Success)
        {
            foreach (Capture capture in match.Groups["v"].Captures)
            {
                markers += (markers == "" ? "?" : ",?");
                // ODBC binds parameters by position in the order of the ? markers; the names @p0,
                // @p1 and so on are only labels taken from the running count.
                command.Parameters.AddWithValue("@p" + command.Parameters.Count, capture.Value.Replace("''", "'"));
            }
        }
        // Callers pass fixed procedure names, which are placed inside brackets here.
        command.CommandText = "EXEC [" + procedureName + "] " + markers;
        return new OdbcDataAdapter(command);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // Dropdowns are filled only on the first request, so selections survive postbacks through
        // view state.
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            btnExcel.Visible = false;
            btnExportText.Visible = false;
            lblFreeItem.Visible = false;
            lblRegularScheme.Visible = false;
            // Financial years of schemes whose fromdate has a pdate row, limited to schemes whose
            // area is among the user's area parents or children.
            string strFinYearwhere = "select distinct fyear from schememaster,pdate where schememaster.fromdate = pdate.date and (schemearea in(select areacode from fnGetUserAreaParent('" + EscapeSql((string)Session["UserAreaID"]) + "')) or schemearea in(select areacode from fnGetAreaChildren('" + EscapeSql((string)Session["UserAreaID"]) + "')))order by fyear";
            DataSet dsFinYr = LoadfromDB("FIN_YEAR", strFinYearwhere);
            cmbFinYear.DataSource = dsFinYr.Tables["FIN_YEAR"];
            cmbFinYear.DataTextField = "fyear";
            cmbFinYear.DataValueField = "fyear";
            cmbFinYear.DataBind();
            // Index 0 is a placeholder; cmbFinYear_SelectedIndexChanged treats it as "no year
            // filter".
            cmbFinYear.Items.Insert(0, "Select Financial Year");
            cmbFinYear.SelectedIndex = 0;
            // Same unfiltered scheme query that cmbFinYear_SelectedIndexChanged runs for index 0;
            // there is no placeholder here, so the first scheme by name is selected.
            string strWhere = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + EscapeSql((string)Session["UserAreaID"]) + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%')) ORDER BY name";
            dsFinYr = LoadfromDB("SCHEMEMASTER", strWhere);
            cmbScheme.DataSource = dsFinYr.Tables["SCHEMEMASTER"];
            cmbScheme.DataTextField = "Name";
            cmbScheme.DataValueField = "Id";
            cmbScheme.DataBind();
            cmbScheme.SelectedIndex = 0;
            // Distributors whose area's AreaParentid text contains the user's area id; LIKE
            // '%...%' is a substring match.
            string sqlsel1 = "select DistributorId as Id,Distributor as ContactPerson from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%' ORDER BY ContactPerson";
            DataSet dsDist = LoadfromDB("DISTRIBUTORMASTER", sqlsel1);

            // The table was filled as "DISTRIBUTORMASTER"; the lookup still finds it because
            // DataTableCollection falls back to a case-insensitive name match.
            cmbDistributor.DataSource = dsDist.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            // "All" at index 0 is sent to the procedures as an empty distributor argument.
            cmbDistributor.Items.Insert(0, "All");
            cmbDistributor.SelectedIndex = 0;
            // The value needs at least two underscores. For "prScheme_OutletWiseDetail_x_y", the
            // text before the last two underscore segments gives prName
            // "prScheme_OutletWiseDetail", and the part after the last underscore ("y") is the key
            // passed to SearchRecentRecord. With fewer underscores LastIndexOf returns -1 and
            // Substring throws.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                prName = Request.QueryString["DisplayRecent"].ToString().Substring(0, Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_'));
                prName = prName.Substring(0, prName.LastIndexOf('_'));
                OdbcDataReader odbcreader = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back the last one wins; if none, RecentReportParameter
                // stays "" and the handler runs with the current dropdowns and records a new
                // entry.
                while (odbcreader.Read())
                {
                    lblRecentCriteria.Text = odbcreader["criteria"].ToString();
                    RecentReportParameter = odbcreader["parameter"].ToString();
                }
                odbcreader.Close();
                // prName must match one of the three procedure names exactly; any other name shows
                // no report.
                if (prName == "prScheme")
                    btnDisplay_Click(sender, e);
                else if (prName == "prScheme_OutletWiseDetail")
                    btnOutletDetails_Click(sender, e);
                else if (prName == "prScheme_DistSummary")
                    btnSummury_Click(sender, e);
            }
        }
    }

    /// <summary>
    /// Despite its name, WhereClause is the complete SQL statement. On an OdbcException the error
    /// is logged and the DataSet is returned without the named table, so callers' Tables[name]
    /// yields null and the control binds no rows.
    /// </summary>
    public DataSet LoadfromDB(string tableName, string WhereClause)
    {
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, LoadfromDB Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        string connectionString;
        DataSet ds = new DataSet();
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection myConnection = new OdbcConnection(connectionString.Trim());
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            string myExecuteQuery = "";

            myExecuteQuery = WhereClause;
            OdbcDataAdapter myCommand = new OdbcDataAdapter(myExecuteQuery, myConnection);
            // A timeout of 0 makes the command wait without limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(ds, tableName);
            Session["ErrorPosition"] = "After Filling DataSet";
            myConnection.Close();

            DataTable ds1 = ds.Tables[tableName];
            Session["ErrorPosition"] = "After Creating DataTable Object";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, LoadfromDB Function", ex.ToString());
        }
        return ds;
    }

    /// <summary>
    /// Runs prScheme and binds its first three result sets to the report, free-item and exception
    /// grids.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)

    {
        OdbcConnection myConnection = null;
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Only OdbcException is caught below, so a missing SelDevision session value throws
            // NullReferenceException to the caller.
            isDivision = Session["SelDevision"].ToString();
            string dis;
            if (cmbDistributor.SelectedIndex == 0)
            {
                dis = "";
            }
            else
                dis = cmbDistributor.SelectedValue;

            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();
            
            OdbcDataAdapter myCommand = new OdbcDataAdapter();
            // The replay path uses the saved arguments as they are; it neither records a new entry
            // nor clears the recent-criteria label.
            if (RecentReportParameter != "")
            {
                myCommand = CreateRecentReportAdapter("prScheme", RecentReportParameter, myConnection);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Built with the same quoting and escaping as the EXEC text so the saved list
                // matches the format CreateRecentReportAdapter expects.
                execStmt = "'" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'";

                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme";
                string strSubMenu = Session["SubMenu"].ToString();
                // Saves the run with its procedure-and-submenu key, the argument list and a
                // readable criteria string, which Page_Load later reads back for replay.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],(string)Session["UserId"],DateTime.Now.ToString(),objGen.getPageHeading(Path.GetFileName(Request.Path),1),"0",(string)Session["ProcedureName"]+ "_" +strSubMenu,execStmt,execStmtCriteria,"");
                // Four positional arguments: scheme id, login id, distributor ("" for All) and
                // division.
                myCommand = new OdbcDataAdapter("EXEC [prScheme] '" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'", myConnection);
            }
            myCommand.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            // Fill stores each result set as Table, Table1, Table2 in order; the binding below
            // needs at least three, because Tables[n] throws IndexOutOfRangeException otherwise.
            myCommand.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            // Kept in session for btnExcel_Click and btnExportText_Click, which run on later
            // postbacks.
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgSchemeReport.DataSource = ds.Tables[0];
            dgSchemeReport.DataBind();
            dgSchemeFree.DataSource = ds.Tables[1];
            dgSchemeFree.DataBind();
            dgException.DataSource= ds.Tables[2];
            dgException.DataBind();
            Session["ErrorPosition"] = "After Binding DataGrid";
            Session["SchemeTitle"] = "Scheme Report";
            btnExcel.Visible = true;
            btnExportText.Visible = true;
            lblFreeItem.Visible = true;
            lblExceptional.Visible = true;
            lblRegularScheme.Visible = true;
            Session["Reportds"] = ds.Tables[0];

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnDisplay_Click Event", ex.ToString());
        }
        finally
        {
            if (myConnection != null)
                myConnection.Close();
        }
    }

    /// <summary>
    /// Reads the scheme's date range, renders the session DataSet as Excel-formatted text, writes
    /// it to a file in the application folder, and registers a script that opens that file in a new
    /// window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strFromDate = string.Empty, strToDate = string.Empty, strFileName = string.Empty, strPath = string.Empty, I = string.Empty;

        Session["ErrorLocation"] = "Error in SchemeReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();

            // SQL Server convert style 103 formats the dates as dd/mm/yyyy for the subtitle.
            OdbcCommand myCommand = new OdbcCommand("select convert(varchar,fromdate,103),convert(varchar,todate,103) from SchemeMaster where Id= '" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "'", myConnection);
            OdbcDataReader myReader = myCommand.ExecuteReader();
            while (myReader.Read())
            {
                strFromDate = myReader[0].ToString();
                strToDate = myReader[1].ToString();
            }
            myReader.Close();
            myConnection.Close();


            // If no report has been shown in this session, unboxing the missing value throws; the
            // catch logs it and nothing is exported.
            int ColNo = (int)Session["ColNo"];

            // The name combines the user name, the scheme name and a timestamp with an abbreviated
            // month, so each export gets its own file.
            strFileName = (string)Session["UserName"] + "_" + cmbScheme.SelectedItem.Text + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string Subtitle = (string)Session["SchemeTitle"] + " : " + cmbScheme.SelectedItem.ToString() + " From : " + strFromDate + " To : " + strToDate;
            // A DataSet with exactly two tables uses Export_Detail_Excel; any other table count
            // uses Export_SchemeReport_Excel.
            int Seg = ((DataSet)Session["IndentReport"]).Tables.Count;

            string strWriter = string.Empty;
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWriter);
            if (Seg == 2)
            {
                strWriter = exp.Export_Detail_Excel(ConfigurationSettings.AppSettings["CompName"], Subtitle, "", "", "", (DataSet)Session["IndentReport"], true, true);
            }
            else
            {
                strWriter = exp.Export_SchemeReport_Excel(ConfigurationSettings.AppSettings["CompName"], Subtitle, "", "", "", (DataSet)Session["IndentReport"], true, true);
            }
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            strPath = Server.MapPath(strFileName);
            // AppendText adds to the file if it already exists, or creates it.
            StreamWriter swr = File.AppendText(strPath);
            swr.WriteLine(strWriter);
            swr.Close();

            // The relative URL matches the path written above, because Server.MapPath resolved the
            // same relative file name.
            string OpenExcel = "<script language=JavaScript>window.open('" + strFileName + "','Schemes','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" lets the open-window script be registered only once per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", OpenExcel, false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemesReport.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Streams the session DataSet as a text attachment named after the scheme and a timestamp,
    /// then ends the response so no page markup follows.
    /// </summary>
    protected void btnExportText_Click(object sender, EventArgs e)
    {
        
        Session["ErrorLocation"] = "Error in SchemeReport.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            // This local Export hides the field for the try block; the catch block below uses the
            // field.
            Export exp = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + cmbScheme.SelectedItem.Text + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) +
                              ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string txtWriter = "";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            // Like the Excel export, this needs Session["IndentReport"] from a report shown
            // earlier.
            txtWriter = exp.Export_To_Text("", "", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(txtWriter);
            Response.End();

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog(" SchemeReport.aspx.cs  :btnText_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Reloads the scheme list for the chosen year, or without a year filter for the placeholder at
    /// index 0; the distributor list is left as it was.
    /// </summary>
    protected void cmbFinYear_SelectedIndexChanged(object sender, EventArgs e)
    {

        string strWhere = "";
        if (cmbFinYear.SelectedIndex == 0)
        {
            strWhere = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + EscapeSql((string)Session["UserAreaID"]) + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%')) ORDER BY name";
        }
        else
        {
            strWhere = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER,pdate where schememaster.fromdate = pdate.date and pdate.fyear = '" + EscapeSql(cmbFinYear.SelectedValue.ToString()) + "' and (schemearea in(select areacode from fnGetUserAreaParent('" + EscapeSql((string)Session["UserAreaID"]) + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + EscapeSql((string)Session["UserAreaID"]) + "%')) ORDER BY name";
        }
        DataSet dsFinYr = LoadfromDB("SCHEMEMASTER", strWhere);
        cmbScheme.DataSource = dsFinYr.Tables["SCHEMEMASTER"];
        cmbScheme.DataTextField = "Name";
        cmbScheme.DataValueField = "Id";
        cmbScheme.DataBind();
        cmbScheme.SelectedIndex = 0;
    }
    /// <summary>
    /// Refills the distributor list from the selected scheme's own area rather than the user's
    /// area.
    /// </summary>
    protected void cmbScheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        String schemearea = "";
        OdbcConnection myConnection = new OdbcConnection(ConnectionString);
        myConnection.Open();
        try
        {
            OdbcCommand myCommand = new OdbcCommand("Select schemearea from schememaster where id ='" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "'", myConnection);
            OdbcDataReader myReader = myCommand.ExecuteReader();
            // Only the first row is used. If the scheme has no row, schemearea stays "" and the
            // pattern becomes '%%', which matches every distributor that has an area parent row.
            if (myReader.Read())
            {
                schemearea = myReader[0].ToString();
            }
            myConnection.Close();
            string sqlsel1 = "select DistributorId as Id,Distributor as ContactPerson from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + EscapeSql(schemearea) + "%' ORDER BY ContactPerson";
            DataSet dsDist = LoadfromDB("DISTRIBUTORMASTER", sqlsel1);

            cmbDistributor.DataSource = dsDist.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            cmbDistributor.Items.Insert(0, "All");
            cmbDistributor.SelectedIndex = 0;

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReoprt ASPX.CS, cmbScheme_SelectedIndexChanged Event", ex.ToString());
        }
    }
    /// <summary>
    /// Same flow as btnDisplay_Click, using prScheme_OutletWiseDetail, heading variant 0 with an
    /// "OutletWiseDetail" suffix, and the outlet-detail export title.
    /// </summary>
    protected void btnOutletDetails_Click(object sender, EventArgs e)

    {
        OdbcConnection myConnection = null;
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            isDivision = Session["SelDevision"].ToString();
            string dis;
            if (cmbDistributor.SelectedIndex == 0)
            {
                dis = "";
            }
            else
                dis = cmbDistributor.SelectedValue;

            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();
            
            OdbcDataAdapter myCommand = new OdbcDataAdapter();
            // The replay path uses the saved arguments as they are and records no new entry.
            if (RecentReportParameter != "")
            {
                myCommand = CreateRecentReportAdapter("prScheme_OutletWiseDetail", RecentReportParameter, myConnection);
            }
            else
            {
                lblRecentCriteria.Text = "";
                execStmt = "'" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'";

                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme_OutletWiseDetail";
                string strSubMenu = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],(string)Session["UserId"],DateTime.Now.ToString(),objGen.getPageHeading(Path.GetFileName(Request.Path),0) + " OutletWiseDetail","0",(string)Session["ProcedureName"]+ "_" +strSubMenu,execStmt,execStmtCriteria,"");
                myCommand = new OdbcDataAdapter("EXEC [prScheme_OutletWiseDetail] '" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'", myConnection);
            }
            // As in btnDisplay_Click, the procedure must return at least three result sets for the
            // grid bindings below.
            myCommand.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            myCommand.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgSchemeReport.DataSource = ds.Tables[0];
            dgSchemeReport.DataBind();
            dgSchemeFree.DataSource = ds.Tables[1];
            dgSchemeFree.DataBind();
            dgException.DataSource = ds.Tables[2];
            dgException.DataBind();
            Session["ErrorPosition"] = "After Binding DataGrid";
            btnExcel.Visible = true;
            lblExceptional.Visible = true;

            Session["SchemeTitle"] = "Outlet Wise detail Report";
            btnExportText.Visible = true;
            lblFreeItem.Visible = true;
            lblRegularScheme.Visible = true;
            Session["Reportds"] = ds.Tables[0];

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnOutletDetails_Click Event", ex.ToString());
        }
        finally
        {
            if (myConnection != null)
                myConnection.Close();
        }
    }
    /// <summary>
    /// Same flow as btnDisplay_Click, using prScheme_DistSummary; only the first result set is
    /// shown, so the procedure needs to return just one table.
    /// </summary>
    protected void btnSummury_Click(object sender, EventArgs e)
    {
        OdbcConnection myConnection = null;
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            isDivision = Session["SelDevision"].ToString();
            string dis;
            if (cmbDistributor.SelectedIndex == 0)
            {
                dis = "";
            }
            else
                dis = cmbDistributor.SelectedValue;

            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();

            OdbcDataAdapter myCommand = new OdbcDataAdapter();
            // The replay path uses the saved arguments as they are and records no new entry.
            if (RecentReportParameter != "")
            {
                myCommand = CreateRecentReportAdapter("prScheme_DistSummary", RecentReportParameter, myConnection);
            }
            else
            {
                lblRecentCriteria.Text = "";
                execStmt = "'" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'";

                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme_DistSummary";
                string strSubMenu = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 1) + " Summary", "0", (string)Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");
                myCommand = new OdbcDataAdapter("EXEC [prScheme_DistSummary] '" + EscapeSql(cmbScheme.SelectedValue.ToString()) + "','" + EscapeSql(strLoginId) + "','" + EscapeSql(dis) + "','" + EscapeSql(isDivision) + "'", myConnection);
            }
            myCommand.SelectCommand.CommandTimeout = 0;
            ds = new DataSet();
            myCommand.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgSchemeReport.DataSource = ds.Tables[0];
            dgSchemeReport.DataBind();
            // Binding a null source clears any rows left in these grids by an earlier report, and
            // the matching labels are hidden.
            dgSchemeFree.DataSource = null;
            dgSchemeFree.DataBind();
            dgException.DataSource = null;
            dgException.DataBind();
            lblExceptional.Visible = false;
            Session["ErrorPosition"] = "After Binding DataGrid";
            btnExcel.Visible = true;

            Session["SchemeTitle"] = "Distributor Wise Scheme Summury Report";
            btnExportText.Visible = true;
            lblFreeItem.Visible = false;
            lblRegularScheme.Visible = false;
            Session["Reportds"] = ds.Tables[0];

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnSummury_Click Event", ex.ToString());
        }
        finally
        {
            if (myConnection != null)
                myConnection.Close();
        }
    }
    /// <summary>
    /// Right-aligns every cell whose trimmed text is only digits, commas and periods: "1,250.00"
    /// matches, while "-5", "Qty" and "&amp;nbsp;" do not. Because the pattern uses *, empty text
    /// also matches.
    /// </summary>
    protected void dgSchemeReport_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        for (int index = 0; index < e.Item.Cells.Count; index++)
        {
            if (Regex.IsMatch(e.Item.Cells[index].Text.Trim(), @"^[0-9,.]*$"))
            {
                e.Item.Cells[index].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }
    /// <summary>
    /// Uses the same right-alignment rule as dgSchemeReport_ItemDataBound, applied to the free-item
    /// grid.
    /// </summary>
    protected void dgSchemeFree_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        for (int index = 0; index < e.Item.Cells.Count; index++)
        {
            if (Regex.IsMatch(e.Item.Cells[index].Text.Trim(), @"^[0-9,.]*$"))
            {
                e.Item.Cells[index].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }
    /// <summary>
    /// Uses the same right-alignment rule, applied to the exception grid.
    /// </summary>
    protected void dgException_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        for (int index = 0; index < e.Item.Cells.Count; index++)
        {
            if (Regex.IsMatch(e.Item.Cells[index].Text.Trim(), @"^[0-9,.]*$"))
            {
                e.Item.Cells[index].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }
}
