/*
 * Builds a scheme report page. On the first request it fills the financial year, scheme and
 * distributor lists with queries limited to the user's area. The three report buttons each run one
 * stored procedure with the same four values and bind the returned tables to up to three grids.
 * Each button run is logged as a recent report with a quoted parameter list. A `DisplayRecent`
 * query string replays such a run by parsing that list back. Results are kept in
 * `Session["IndentReport"]` and `Session["ColNo"]`, so the Excel and text exports only work after
 * a report has been displayed in the same session.
 */
using System;
using System.Configuration;
using System.Data; 
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
public partial class SchemeReport : System.Web.UI.Page
{
    /// <summary>
    /// Used both for writing error logs and for building the Excel content.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Replaced with a fresh `DataSet` by each report handler, so indexes 0 to 2 always refer to
    /// the current run's result sets.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Sent as the second value to every report procedure.
    /// </summary>
    private string strLoginId;
    /// <summary>
    /// Quoted, comma-separated values of the current run, as produced by `ToParameterList`. The run
    /// is stored with this list so it can be replayed later.
    /// </summary>
    private string execStmt = "";
    /// <summary>
    /// Readable summary of the scheme and distributor names, stored with the recent report.
    /// </summary>
    private string execStmtCriteria = "";
    private string prName = "";
    /// <summary>
    /// Filled only while `Page_Load` replays a `DisplayRecent` request. A postback gets a new page
    /// instance where this is empty again, so button clicks then use the current list selections.
    /// </summary>
    private string RecentReportParameter="";
    /// <summary>
    /// Copied from `Session["SelDevision"]` in each report handler and passed as the fourth
    /// procedure value.
    /// </summary>
    public string isDivision;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because page fields do not survive between
        // requests.
        strLoginId = (string)Session["LoginId"];
        // The lists are bound only once; on postbacks they are left unbound so the user's
        // selections stay in place.
        if (!Page.IsPostBack)
        {
            lblDistributor.Text =objGen.getLabelName("DISTRIBUTOR");

            // Export buttons and the grid captions stay hidden until a report handler has produced
            // data.
            btnExcel.Visible = false;
            btnExportText.Visible = false;
            lblFreeItem.Visible = false;
           
            lblRegularScheme.Visible = false;

            // Lists the distinct financial years of scheme start dates, for schemes in the user's
            // area, its parents or its children.
            string FinYearSelectStmt = "select distinct fyear from schememaster,pdate where schememaster.fromdate = pdate.date and (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(select areacode from fnGetAreaChildren('" + (string)Session["UserAreaID"] + "')))order by fyear";
            DataSet finyearDs = LoadfromDB("FIN_YEAR", FinYearSelectStmt);
            cmbFinYear.DataSource = finyearDs.Tables["FIN_YEAR"];
            cmbFinYear.DataTextField = "fyear";
            cmbFinYear.DataValueField = "fyear";
            cmbFinYear.DataBind();
            // Index 0 is a placeholder; `cmbFinYear_SelectedIndexChanged` reads index 0 as "no
            // year filter".
            cmbFinYear.Items.Insert(0, "Select Financial Year");
            cmbFinYear.SelectedIndex = 0;

            // This list gets no placeholder, so the first real scheme is selected by default and
            // is what a report uses if the user picks nothing.
            string SchSelectStmt = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + (string)Session["UserAreaID"] + "%')) ORDER BY name";
            DataSet schemeDs = LoadfromDB("SCHEMEMASTER", SchSelectStmt);
            cmbScheme.DataSource = schemeDs.Tables["SCHEMEMASTER"];
            cmbScheme.DataTextField = "Name";
            cmbScheme.DataValueField = "Id";
            cmbScheme.DataBind();
            cmbScheme.SelectedIndex = 0;
            
            // Distributors whose area's parent list contains the user's area id as a substring.
            string DisSelectStmt = "select DistributorId as Id,Distributor as ContactPerson from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + (string)Session["UserAreaID"] + "%' ORDER BY ContactPerson";
            DataSet distributorDs = LoadfromDB("DISTRIBUTORMASTER", DisSelectStmt);
            // The table was filled as `DISTRIBUTORMASTER`; `DataSet` lookup by name falls back to
            // a case-insensitive match, so this still finds it.
            cmbDistributor.DataSource = distributorDs.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            // Index 0 means all distributors; the report handlers send an empty string for it.
            cmbDistributor.Items.Insert(0, "All");
            cmbDistributor.SelectedIndex = 0;

            // The value needs at least two underscores: procedure name, page title, record key.
            // For example, `prScheme_Reports_42` gives the key `42` and the procedure `prScheme`.
            // Only the last two segments are cut off, so a procedure name may itself contain
            // underscores.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                prName = Request.QueryString["DisplayRecent"].ToString().Substring(0, Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_'));
                prName = prName.Substring(0, prName.LastIndexOf('_'));
                // The part after the last underscore selects the saved recent-report row.
                OdbcDataReader objrec = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several rows come back, the last row's criteria and parameters are the ones
                // kept.
                while (objrec.Read())
                {
                    lblRecentCriteria.Text = objrec["criteria"].ToString();
                    RecentReportParameter = objrec["parameter"].ToString();
                }
                objrec.Close();
                // The matching handler finds `RecentReportParameter` set and runs with the saved
                // values instead of the list selections. A name matching none of the three runs
                // nothing.
                if (prName == "prScheme")
                    btnDisplay_Click(sender, e);
                if (prName == "prScheme_OutletWiseDetail")
                    btnOutletDetails_Click(sender, e);
                if (prName == "prScheme_DistSummary")
                    btnSummury_Click(sender, e);
            }

        }
    }

    /// <summary>
    /// Runs the full SQL statement passed in the second argument, despite its name, and fills one
    /// table called `tableName`. On an `OdbcException` it logs the error and returns the `DataSet`
    /// without that table, so callers then bind a null data source.
    /// </summary>
    public DataSet LoadfromDB(string tableName, string WhereClause)
    {
        // Session breadcrumbs record how far the method got before a failure.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, LoadfromDB Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        string strcon;
        DataSet userDs = new DataSet();
        try
        {
            strcon = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection myConnection = new OdbcConnection(strcon.Trim());
            myConnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            string strSql;
            strSql = WhereClause;
            OdbcDataAdapter myCommand = new OdbcDataAdapter(strSql, myConnection);
            // A timeout of 0 lets the query run without a time limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(userDs, tableName);
            Session["ErrorPosition"] = "After Filling DataSet";
            myConnection.Close();
            DataTable dt = userDs.Tables[tableName];
            Session["ErrorPosition"] = "After Creating DataTable Object";
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, LoadfromDB Function", err.ToString());
        }
        return userDs;

    }
    private static OdbcDataAdapter CreateProcedureAdapter(string procedureName, string[] values, OdbcConnection connection)
    {
        OdbcCommand command = new OdbcCommand("EXEC [" + procedureName + "] " + string.Join(",", Enumerable.Repeat("?", values.Length)), connection);
        foreach (string value in values)
        {
            command.Parameters.AddWithValue("@p" + command.Parameters.Count, value ?? "");
        }
        return new OdbcDataAdapter(command);
    }
    /// <summary>
    /// Wraps each value in single quotes, doubles any quote inside it and joins with commas. For
    /// example, {"12", "ad'm", null} becomes `'12','ad''m',''`. This is the form stored for replay
    /// and read back by `ParseParameterList`.
    /// </summary>
    private static string ToParameterList(string[] values)
    {
        return string.Join(",", values.Select(v => "'" + (v ?? "").Replace("'", "''") + "'"));
    }
    private static string[] ParseParameterList(string parameterList)
    {
        // One quoted value: any characters other than a quote, or a doubled quote standing for a
        // literal quote.
        const string value = "'((?:[^']|'')*)'";
        // The whole string must be a comma-separated list of quoted values, with optional
        // whitespace. Anything else throws `FormatException`, which the report handlers'
        // `OdbcException` catch does not handle.
        if (!System.Text.RegularExpressions.Regex.IsMatch(parameterList, "^\\s*" + value + "\\s*(,\\s*" + value + "\\s*)*$"))
        {
            throw new FormatException("Unexpected report parameter list.");
        }
        // Takes each quoted value and undoes the quote doubling. For example, `'12','ad''m'` gives
        // "12" and "ad'm".
        return System.Text.RegularExpressions.Regex.Matches(parameterList, value)
            .Cast<System.Text.RegularExpressions.Match>()
            .Select(m => m.Groups[1].Value.Replace("''", "'"))
            .ToArray();
    }
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Requires `Session["SelDevision"]` to be set; if it is null, `ToString` throws
            // outside the `OdbcException` catch.
            isDivision = Session["SelDevision"].ToString();
            string DistributorStr;
            if (cmbDistributor.SelectedIndex == 0)
            {
                DistributorStr = "";
            }
            else
            {
                DistributorStr = cmbDistributor.SelectedValue;
            }
           
            OdbcConnection MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            MyConnection.Open();
            OdbcDataAdapter MyCommand = new OdbcDataAdapter();
            // Replay path: uses the saved values as they were, ignores the lists, and does not log
            // the run again.
            if (RecentReportParameter != "")
            {
                MyCommand = CreateProcedureAdapter("prScheme", ParseParameterList(RecentReportParameter), MyConnection);
            }
            else
            {
                // Clears any criteria shown by an earlier replay.
                lblRecentCriteria.Text = "";
                // The order (scheme, login, distributor, division) must match the procedure's
                // parameters and stays the same in the saved list used for replay.
                string[] reportValues = { cmbScheme.SelectedValue.ToString(), strLoginId, DistributorStr, isDivision };
                execStmt = ToParameterList(reportValues);
                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme";
                string pgTitle = Session["SubMenu"].ToString();
                // The stored key is procedure name, underscore, page title. `Page_Load` later
                // strips the title and the record key back off this value.
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), (objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1)), "0", (string)Session["ProcedureName"] + "_" + pgTitle, execStmt, execStmtCriteria, "");
                MyCommand = CreateProcedureAdapter("prScheme", reportValues, MyConnection);
            }
            MyCommand.SelectCommand.CommandTimeout = 0;
			ds = new DataSet();		
            MyCommand.Fill(ds);
            MyConnection.Close();
            Session["ErrorPosition"] = "After Filling DataSet";
            // Kept in session because the export buttons run on later postbacks, where page fields
            // are empty.
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgSchemeReport.DataSource = ds.Tables[0];
            dgSchemeReport.DataBind();
            // The procedure must return at least three result sets: main rows, free items and
            // exceptions. A missing one makes the table index throw.
            dgSchemeFree.DataSource = ds.Tables[1];
            dgSchemeFree.DataBind();
            dgException.DataSource = ds.Tables[2];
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
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnDisplay_Click Event", err.ToString());
        }
    }
    /// <summary>
    /// Writes the last displayed report to an `.xls` file under the page's folder and opens it in a
    /// new browser window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
       
        String fromDate=string.Empty;
        String toDate=string.Empty;
        string execPath;
        string FileवNameExcel;
        string subject = string.Empty;
        string strCaption = string.Empty; ;
        Session["ErrorLocation"] = "Error in SchemeReport.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
    
        try
        {
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            // Style 103 formats the dates as dd/mm/yyyy for the subject line. If the id matches
            // several rows, the last one is used.
            OdbcCommand cmd = new OdbcCommand("select convert(varchar,fromdate,103),convert(varchar,todate,103) from SchemeMaster where Id= ?", conn);
            cmd.Parameters.AddWithValue("@Id", cmbScheme.SelectedValue.ToString());
            OdbcDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                fromDate = dr[0].ToString();
                toDate = dr[1].ToString();
            }
            dr.Close();
            conn.Close();

            // A null value, meaning no report has run in this session, throws here and is caught
            // and logged below.
            int columncount = (int)Session["ColNo"];
            // The name is built from user name, scheme name and a time stamp. `MMM` is the short
            // month name and `hh` is the 12-hour clock.
            FileवNameExcel = Session["UserName"] + "_" + cmbScheme.SelectedItem.Text + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            subject = Session["SchemeTitle"] + " : " + cmbScheme.SelectedItem.ToString() + " From : " + fromDate + " To : " + toDate;
          
            int TableCount = ((DataSet)Session["IndentReport"]).Tables.Count;
            string strContent=string.Empty;
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            

            // The number of result sets from the last run decides which export layout is used.
            if (TableCount == 2)
            {
                 strContent = exp.Export_Detail_Excel(ConfigurationSettings.AppSettings["CompName"], subject, "", "", "", ((DataSet)Session["IndentReport"]), true, true);
            }
            else
            {
                  strContent = exp.Export_SchemeReport_Excel(ConfigurationSettings.AppSettings["CompName"], subject, "", "", "", ((DataSet)Session["IndentReport"]), true, true);
            }
 
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
  
            // `AppendText` adds to an existing file of the same name instead of replacing it.
            execPath = Server.MapPath(FileवNameExcel);
            StreamWriter streamWriter = File.AppendText(execPath);
            streamWriter.WriteLine(strContent);
            streamWriter.Close();

            String strScript = "<script language=JavaScript>window.open('" + FileवNameExcel +
                               "','Schemes','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key stops the same open-window script from being registered twice in one
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SchemesReport.aspx.cs :btnExcel_Click()", exc.ToString());
        }
    }
    /// <summary>
    /// Streams the last displayed report to the browser as a downloaded `.txt` file.
    /// </summary>
    protected void btnExportText_Click(object sender, EventArgs e)
    {
       
        Session["ErrorLocation"] = "Error in SchemeReport.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            Export Export = new Export();
            Response.Clear();
            // Same time stamp format as the Excel file name.
            Response.AddHeader("content-disposition", "attachment;filename=" + cmbScheme.SelectedItem.Text + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string strContent = "";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            strContent = Export.Export_To_Text("", "", "", "", "", ((DataSet)Session["IndentReport"]), true, true);
            Response.Write(strContent);
            // `Response.End` stops the request after the content is written, so no page markup
            // follows the text.
            Response.End();
            
        }
        catch (OdbcException err)
        {
            exp.WriteToLog(" SchemeReport.aspx.cs  :btnText_Click()", err.ToString());
        }
    }
    /// <summary>
    /// Rebinds the scheme list for the chosen year; index 0 restores the unfiltered list. The
    /// distributor list is left as it is.
    /// </summary>
    protected void cmbFinYear_SelectedIndexChanged(object sender, EventArgs e)
    {

        string SchSelectStmt = "";

        if (cmbFinYear.SelectedIndex == 0)
        {
            SchSelectStmt = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + (string)Session["UserAreaID"] + "%')) ORDER BY name";
        }
        else
        {
            // Quotes in the selected year are doubled before the value is put into the SQL
            // literal.
            SchSelectStmt = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER,pdate where schememaster.fromdate = pdate.date and pdate.fyear = '" + cmbFinYear.SelectedValue.ToString().Replace("'", "''") + "' and (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + (string)Session["UserAreaID"] + "%')) ORDER BY name";
        }

        DataSet schemeDs = LoadfromDB("SCHEMEMASTER", SchSelectStmt);
        cmbScheme.DataSource = schemeDs.Tables["SCHEMEMASTER"];
        cmbScheme.DataTextField = "Name";
        cmbScheme.DataValueField = "Id";
        cmbScheme.DataBind();
        cmbScheme.SelectedIndex = 0;
    }
    /// <summary>
    /// Reloads the distributor list for the area of the newly selected scheme.
    /// </summary>
    protected void cmbScheme_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strcon = ConfigurationSettings.AppSettings["ConnectionString"];
        string areaId="";
        OdbcConnection myConnection = new OdbcConnection(strcon);
        // The connection is opened before the `try`, so a failure to open is not caught by this
        // handler.
        myConnection.Open();
        try
        {
            OdbcCommand myCommand = new OdbcCommand("Select schemearea from schememaster where id = ?", myConnection);
            myCommand.Parameters.AddWithValue("@id", cmbScheme.SelectedValue.ToString());
            OdbcDataReader myReader = myCommand.ExecuteReader();

            // With no matching scheme, `areaId` stays empty and the `LIKE '%%'` filter below
            // matches every non-null parent list.
            if (myReader.Read())
            {
                areaId = myReader[0].ToString();
            }
            myConnection.Close();
            string DisSelectStmt = "select DistributorId as Id,Distributor as ContactPerson from PDistributor,AreaParentList where PDistributor.AREAID = AreaParentList.Areaid and AreaParentid like '%" + areaId + "%' ORDER BY ContactPerson";
            DataSet distributorDs = LoadfromDB("DISTRIBUTORMASTER", DisSelectStmt);
            cmbDistributor.DataSource = distributorDs.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            cmbDistributor.Items.Insert(0, "All");
            cmbDistributor.SelectedIndex = 0;
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeReoprt ASPX.CS, cmbScheme_SelectedIndexChanged Event", err.ToString());
        }
    }
    /// <summary>
    /// Same flow as `btnDisplay_Click`, with the outlet-wise procedure, a different heading suffix
    /// and a different export title.
    /// </summary>
    protected void btnOutletDetails_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            isDivision = Session["SelDevision"].ToString();
            string DistributorStr;
            if (cmbDistributor.SelectedIndex == 0)
            {
                DistributorStr = "";
            }
            else
            {
                DistributorStr = cmbDistributor.SelectedValue;
            }

            OdbcConnection MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            MyConnection.Open();
            OdbcDataAdapter MyCommand = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                MyCommand = CreateProcedureAdapter("prScheme_OutletWiseDetail", ParseParameterList(RecentReportParameter), MyConnection);
            }
            else
            {
                lblRecentCriteria.Text = "";
                string[] reportValues = { cmbScheme.SelectedValue.ToString(), strLoginId, DistributorStr, isDivision };
                execStmt = ToParameterList(reportValues);
                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme_OutletWiseDetail";
                string pgTitle = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), (objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0) + " OutletWiseDetail"), "0", (string)Session["ProcedureName"] + "_" + pgTitle, execStmt, execStmtCriteria, "");
                MyCommand = CreateProcedureAdapter("prScheme_OutletWiseDetail", reportValues, MyConnection);
            }
            MyCommand.SelectCommand.CommandTimeout = 0;
			ds = new DataSet();		
            MyCommand.Fill(ds);
            MyConnection.Close();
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
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnOutletDetails_Click Event", err.ToString());
        }
    }
    /// <summary>
    /// Same flow as `btnDisplay_Click`, but only the first result set is shown.
    /// </summary>
    protected void btnSummury_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            isDivision = Session["SelDevision"].ToString();
            string DistributorStr;
            if (cmbDistributor.SelectedIndex == 0)
            {
                DistributorStr = "";
            }
            else
            {
                DistributorStr = cmbDistributor.SelectedValue;
            }

            OdbcConnection MyConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            MyConnection.Open();
            OdbcDataAdapter MyCommand = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                MyCommand = CreateProcedureAdapter("prScheme_DistSummary", ParseParameterList(RecentReportParameter), MyConnection);
            }
            else
            {
                lblRecentCriteria.Text = "";
                string[] reportValues = { cmbScheme.SelectedValue.ToString(), strLoginId, DistributorStr, isDivision };
                execStmt = ToParameterList(reportValues);
                execStmtCriteria = "SCHEME:" + cmbScheme.SelectedItem.ToString() + ",DISTRIBUTOR:" + cmbDistributor.SelectedItem.ToString();
                Session["ProcedureName"] = "prScheme_DistSummary";
                string pgTitle = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), (objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1) + " Summary"), "0", (string)Session["ProcedureName"] + "_" + pgTitle, execStmt, execStmtCriteria, "");
                MyCommand = CreateProcedureAdapter("prScheme_DistSummary", reportValues, MyConnection);
            }
            MyCommand.SelectCommand.CommandTimeout = 0;
			ds = new DataSet();		
            MyCommand.Fill(ds);
            MyConnection.Close();
            Session["ErrorPosition"] = "After Filling DataSet";
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgSchemeReport.DataSource = ds.Tables[0];
            dgSchemeReport.DataBind();
            // Binding null empties the free-item and exception grids left over from an earlier
            // report.
            dgSchemeFree.DataSource = null;
            dgSchemeFree.DataBind();
            dgException.DataSource = null;
            dgException.DataBind();
            lblExceptional.Visible = false;
            Session["ErrorPosition"] = "After Binding DataGrid";
            btnExcel.Visible = true;
            Session["SchemeTitle"] = "Distributor Wise Scheme Summury Report";
            btnExportText.Visible = true;
            // Captions for the emptied grids are hidden to match.
            lblFreeItem.Visible = false;
			lblRegularScheme.Visible = false;
            Session["Reportds"] = ds.Tables[0];
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("SchemeReport ASPX.CS, btnSummury_Click Event", err.ToString());
        }
    }
    /// <summary>
    /// Right-aligns every cell whose trimmed text contains only digits, commas and dots, for
    /// example `1,250.00`. Because the pattern allows zero characters, empty cells match too.
    /// Header and footer rows are checked as well, since the item type is not tested.
    /// </summary>
    protected void dgSchemeReport_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        for (int i = 0; i < e.Item.Cells.Count; i++)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(e.Item.Cells[i].Text.Trim(), "^[0-9,.]*$"))
            {
                e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
            }
        }

    }
    /// <summary>
    /// Same numeric right-alignment rule as `dgSchemeReport_ItemDataBound`, applied to the
    /// free-item grid.
    /// </summary>
    protected void dgSchemeFree_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        for (int i = 0; i < e.Item.Cells.Count; i++)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(e.Item.Cells[i].Text.Trim(), "^[0-9,.]*$"))
            {
                e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
            }
        }

    }
    /// <summary>
    /// Same numeric right-alignment rule, applied to the exception grid.
    /// </summary>
    protected void dgException_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {
        for (int i = 0; i < e.Item.Cells.Count; i++)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(e.Item.Cells[i].Text.Trim(), "^[0-9,.]*$"))
            {
                e.Item.Cells[i].HorizontalAlign = HorizontalAlign.Right;
            }
        }

    }
}
