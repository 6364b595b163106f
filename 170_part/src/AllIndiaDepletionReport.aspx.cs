/*
 * Produces a monthly depletion report for the logged-in user and area through the stored procedure
 * prAllIndiaDepletion, shows it in a paged grid and exports it to CSV. On first load the month and
 * year lists default to today, and when a DisplayRecent query value is present, a saved parameter
 * string is loaded and btnGo_Click runs at once to replay it. btnGo_Click works out the first and
 * last day of the chosen month, binds the procedure's result to the grid and caches it in
 * Session["dsReport"]. The navigation and CSV handlers read only that cached DataSet, so a report
 * must have been run first.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;


public partial class AllIndiaDepletionReport : System.Web.UI.Page
{
    /// <summary>
    /// Helper for the combo fill, the recent-report lookup and insert, and the page heading.
    /// </summary>
    GenClass cmGen = new GenClass();
    DataSet dataSet = new DataSet();
    Export exp = new Export();
    
    DataSet oDS = new DataSet();
    string execStmt = "";
    string execStmtCriteria = "";
    string strLoginId;

    /// <summary>
    /// Set only by the DisplayRecent replay on first load; each postback gets a new page instance,
    /// so a later click of Go sees it empty and runs a fresh report.
    /// </summary>
    string RecentReportParameter = "";

    string strConn,strUserAreaId;
    OdbcConnection odbcConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        if (!Page.IsPostBack)
        {
            
            //Month DropDown Fill

            ToDateFillMonth();
            // Months are added Jan to Dec at indexes 0 to 11, so index = month number minus one.
            this.ddlMonth.SelectedIndex = DateTime.Today.Month - 1;

            //fill year
            
            string strYear = "select distinct YEAR(voucherdate) as year from sales order by year";
            DataSet dsYear = cmGen.FillCombo(strConn, "Year", strYear);
            DataTable MyTableYear = dsYear.Tables["Year"];
            this.ddlYear.DataSource = MyTableYear;
            this.ddlYear.DataTextField = "year";
            this.ddlYear.DataValueField = "year";
            this.ddlYear.DataBind();

            this.ddlYear.SelectedValue = DateTime.Today.Year.ToString();

            this.navigatorSetting(false);
            
            
            // Replay path: the recent-report key is the text after the last underscore, e.g.
            // "abc_12" gives "12".
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader odrReportCriteria;
                odrReportCriteria = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If the lookup returns several rows, the last row's criteria and parameter win.
                while (odrReportCriteria.Read())
                {
                    this.lblRecentCriteria.Text = odrReportCriteria["criteria"].ToString();
                    RecentReportParameter = odrReportCriteria["parameter"].ToString();
                }
                odrReportCriteria.Close();
                // Called directly so the replayed report is shown without the user pressing Go.
                this.btnGo_Click(sender, e);
            }
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            int Month;
            Month = ddlMonth.SelectedIndex;
            // The list index is zero-based, so one is added to get the calendar month.
            Month = Month + 1;   //StartMonth
            

            DateTime MyDate = new DateTime(int.Parse(ddlYear.SelectedValue), Month, 1);
            string fromDate = MyDate.ToString("dd-MMM-yyyy");
            // Last day of the month is the first of the next month minus 24 hours, e.g.
            // 01-Feb-2024 becomes 01-Mar-2024 and then 29-Feb-2024; this handles leap years and
            // 30/31-day months.
            DateTime DateSecondMonth = MyDate.AddMonths(1);
            TimeSpan days = new TimeSpan(24, 0, 0);
            DateTime cummEndDate = DateSecondMonth.Subtract(days);

            // Both dates use "dd-MMM-yyyy", so the month abbreviation follows the current culture.
            string ToDate = cummEndDate.ToString("dd-MMM-yyyy");
            

            OdbcDataAdapter cmd = new OdbcDataAdapter();

            odbcConn.Open();

            // A saved parameter string means a replay: its quoted values are sent in their stored
            // order instead of the current dropdown dates.
            if (RecentReportParameter != "")
            {
                string[] recentArgs = SplitProcedureArguments(RecentReportParameter);
                string[] markers = new string[recentArgs.Length];
                // One "?" marker per extracted value; ODBC binds parameters by position, so the
                // "@p" names only need to be distinct.
                for (int i = 0; i < markers.Length; i++)
                {
                    markers[i] = "?";
                }
                cmd = new OdbcDataAdapter("{ CALL prAllIndiaDepletion(" + string.Join(", ", markers) + ") }", odbcConn);
                for (int i = 0; i < recentArgs.Length; i++)
                {
                    cmd.SelectCommand.Parameters.AddWithValue("@p" + i, recentArgs[i]);
                }
            }
            else
            {
                this.lblRecentCriteria.Text = "";
                // Quoted, comma-separated argument list in the shape SplitProcedureArguments reads
                // back, e.g. "'u1', 'A1', '01-Jan-2024','31-Jan-2024'".
                this.execStmt = "'" + this.strLoginId + "', '" + strUserAreaId + "', '" + fromDate + "','" + ToDate + "'";

                this.execStmtCriteria = "FROMDATE:" + fromDate + ", TODATE:" + ToDate ;
                Session["ProcedureName"] = "prAllIndiaDepletion";
                string str = Session["SubMenu"].ToString();
                // Records this run, with its arguments and readable criteria, as a recent report
                // keyed by procedure name plus the SubMenu value.
                cmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                "0", (string)Session["ProcedureName"] + "_" + str, this.execStmt, this.execStmtCriteria, "");

                cmd = new OdbcDataAdapter("{ CALL prAllIndiaDepletion(?, ?, ?, ?) }", odbcConn);
                // A missing session value is sent as an empty string rather than null.
                cmd.SelectCommand.Parameters.AddWithValue("@LoginId", this.strLoginId ?? "");
                cmd.SelectCommand.Parameters.AddWithValue("@UserAreaId", strUserAreaId ?? "");
                cmd.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
                cmd.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate);
            }

            // Zero removes the command time limit, so a long-running procedure is waited on.
            cmd.SelectCommand.CommandTimeout = 0;
            
            cmd.Fill(dataSet);
            this.dgReportGrid.DataSource = dataSet;
            this.dgReportGrid.DataBind();

            // Navigation appears only when rows came back; it starts hidden from the first load.
            if (this.dgReportGrid.Items.Count > 0)
            {
                this.navigatorSetting(true);
            }

            // Cached for the paging handlers and the CSV export, which never call the procedure
            // again.
            Session["dsReport"] = dataSet;
            btnCSV.Enabled = true;

        }
        catch (Exception Ex)
        {
        }
        finally
        {
            // Runs whether the query succeeded or not, so the connection opened above is always
            // released.
            if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                    
                }
        }


    }


    /// <summary>
    /// Pulls each single-quoted value out of a stored argument string; text outside quotes (commas,
    /// spaces) is skipped and a doubled quote inside a value becomes one quote. Example: "'a',
    /// 'it''s'" gives ["a", "it's"]. An empty string gives an empty array, an unclosed last value
    /// runs to the end of the string, and unquoted text is dropped.
    /// </summary>
    private static string[] SplitProcedureArguments(string parameter)
    {
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < parameter.Length)
        {
            if (parameter[i] != '\'') { i++; continue; }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            i++;
            while (i < parameter.Length)
            {
                if (parameter[i] == '\'')
                {
                    if (i + 1 < parameter.Length && parameter[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(parameter[i++]);
            }
            values.Add(sb.ToString());
        }
        return values.ToArray();
    }

   //to fill the ddomonth combo

    private void ToDateFillMonth()
    {
        // Cleared first so a repeated call cannot duplicate the months.
        this.ddlMonth.Items.Clear();

        this.ddlMonth.Items.Add("Jan");
        this.ddlMonth.Items.Add("Feb");
        this.ddlMonth.Items.Add("Mar");
        this.ddlMonth.Items.Add("Apr");
        this.ddlMonth.Items.Add("May");
        this.ddlMonth.Items.Add("Jun");
        this.ddlMonth.Items.Add("Jul");
        this.ddlMonth.Items.Add("Aug");
        this.ddlMonth.Items.Add("Sep");
        this.ddlMonth.Items.Add("Oct");
        this.ddlMonth.Items.Add("Nov");
        this.ddlMonth.Items.Add("Dec");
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
    /// The command argument must hold an int page index; the page is rebound from the cached
    /// DataSet rather than by rerunning the procedure. The centre and right handlers do the same.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        this.dgReportGrid.DataSource = oDS;
        this.dgReportGrid.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        this.dgReportGrid.DataSource = oDS;
        this.dgReportGrid.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        this.dgReportGrid.DataSource = oDS;
        this.dgReportGrid.DataBind();
    }
    /// <summary>
    /// Needs Session["dsReport"] from an earlier Go; writes three heading lines, a header row of
    /// column names, then one line per row of the first table.
    /// </summary>
    protected void btnCSV_Click(object sender, EventArgs e)
    {
        string csvFile = "";
        string exclFile = string.Empty;
        string fileName = string.Empty;
        string contype = string.Empty;

        // Hours use "hh" (12-hour clock) in the timestamp, and the user name prefix keeps users'
        // file names apart.
        fileName = Session["UserName"] + "_AllIndiaDepletion_" + DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".csv";

        // The file is written under the page's own folder so the browser can open it by its bare
        // name.
        contype = Server.MapPath(fileName);


        StreamWriter objStreamWriter = new StreamWriter(contype, false);

        DataSet dcopy = (DataSet)Session["dsReport"];
        csvFile = "All India Depletion";
        objStreamWriter.Write(csvFile);
        objStreamWriter.Write(objStreamWriter.NewLine);

        csvFile = "For: " + (string)Session["LoginName"];
        objStreamWriter.Write(csvFile);
        objStreamWriter.Write(objStreamWriter.NewLine);

        // ListItem turns into its Text when concatenated, e.g. "Period : Jan 2024".
        csvFile = "Period : " + this.ddlMonth.SelectedItem + " " + this.ddlYear.SelectedItem;
        objStreamWriter.Write(csvFile);
        objStreamWriter.Write(objStreamWriter.NewLine);        

        csvFile = "";
        for (int i = 0; i < dcopy.Tables[0].Columns.Count; i++)
        {
            csvFile += dcopy.Tables[0].Columns[i].ColumnName + ",";
        }
        // Each line is built with a trailing comma, which is cut off here; a table with no columns
        // writes no header line.
        if (csvFile.Length > 0)
        {
            csvFile = csvFile.Substring(0, csvFile.Length - 1);
            objStreamWriter.Write(csvFile);
            objStreamWriter.Write(objStreamWriter.NewLine);
        }

        foreach (DataRow dr in dcopy.Tables[0].Rows)
        {
            csvFile = "";
            for (int i = 0; i < dcopy.Tables[0].Columns.Count; i++)
            {
                csvFile += dr[i].ToString() + ",";
            }
            if (csvFile.Length > 0)
            {
                csvFile = csvFile.Substring(0, csvFile.Length - 1);
                objStreamWriter.Write(csvFile);
                objStreamWriter.Write(objStreamWriter.NewLine);
            }
        }
        objStreamWriter.Close();




        //for opening in a new window
        string strScript = "<script language=JavaScript>window.open('" + fileName + "','CustomerMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The key "clientScript" ensures the popup script is added only once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }
    }
