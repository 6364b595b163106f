/*
 * Runs the stored procedure prTrackHistoricalDataChanges for the signed-in user, optionally
 * narrowed by a branch and a distributor, and shows the rows in a grid. The page can then write
 * those rows to an HTML table saved with an .xls extension and open it in a new window. On first
 * load it fills the branch list and then the distributor list. If the query string has
 * DisplayRecent, it loads a saved parameter string and runs the report at once. Generating stores
 * the DataSet in Session["IndentReport"] and a timestamp in Session["GeneratedOnDateTime"], and
 * the export reads both, so Generate must run before Export in the same session.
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
using System.IO;
using System.Text;
using System.Data.Odbc;
public partial class HistoricalDataDifference : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();

    /// <summary>
    /// Filled by btnGenerate_Click; the page object is created anew for each request, so this
    /// starts empty every time.
    /// </summary>
    DataSet ds = new DataSet();
    String query = "", ControlId = "", strQuery = string.Empty;
    string UserId;
    int rowCount;
    string fvClause = "";
    int totalRow = 0;
    string execStmt = "",execStmtCriteria="";
    /// <summary>
    /// Set only in Page_Load from a saved recent-report record. When it is non-empty,
    /// btnGenerate_Click passes it to the procedure as is and ignores the dropdowns. On an ordinary
    /// button postback it is still empty.
    /// </summary>
    string RecentReportParameter = "";
    string areaId;
    string mySession;
    string connectionString;
    string CompName;
    int Oldds, PageCount;


    /// <summary>
    /// Style strings wrapped in double quotes by fetchExcelCss. They stay null until that runs, so
    /// the export calls it before building the HTML.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    OdbcConnection conn;

    string fileUploadStatusColor;
    string fileUploadStatusText;
    string[] fileUploadStatusColorArray;
    string[] fileUploadStatusTextArray;
    int intStartOfDays, intEndOfDays;

    protected void Page_Load(object sender, EventArgs e)
    {
        mySession = Session.SessionID;
        // The export button starts disabled on every request, and only a generate that returns
        // rows enables it again. After an export postback it therefore stays disabled until the
        // report is generated again.
        btnExcel.Enabled = false;

        CompName = (string)Session["CompName"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        int rowcount = Convert.ToInt32(Session["RowCount"]);
        if (!IsPostBack)
        {
             try
            {
                strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                DataSet objDS = objGen.FillCombo(connectionString, "Branch", strQuery);
                ddlBranch.DataSource = objDS;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "Id";
                ddlBranch.DataBind();
                // The placeholder goes at index 0 after binding, so SelectedIndex > 0 means the
                // user picked a real branch.
                ddlBranch.Items.Insert(0, new ListItem("Select Branch"));

                FillDistributor();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("HistoricalDataDifference.aspx.cs :Page_Load()",ex.ToString());
            }

            Session["ErrorLocation"] = "Error in HistoricalDataDifference.aspx.cs:";
            
            // Only the text after the last underscore is used as the record key, so "name_12"
            // gives "12". With no underscore, LastIndexOf returns -1, the start becomes 0 and the
            // whole value is used.
            if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
            {
                OdbcDataReader objData0 =	objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], 
                    Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                // If several records match, the values from the last one read are kept.
                while (objData0.Read())
                {
                    lblRecentCriteria.Text = objData0["criteria"].ToString();
                    RecentReportParameter = objData0["parameter"].ToString();
                }
                objData0.Close();
                // Runs the report straight away, without a click. RecentReportParameter was set
                // above, so the handler skips building criteria from the dropdowns.
                btnGenerate_Click(sender, e);
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // This local connection hides the conn field; the finally block closes this one.
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // Read later by HistoricalDataDifference_Excel for the "Generated On" line; that
            // method then clears it.
            Session["GeneratedOnDateTime"] = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            OdbcDataAdapter da = new OdbcDataAdapter();


            conn.Open();
           
            if (RecentReportParameter != "")
            {
                da = new OdbcDataAdapter("EXEC [prTrackHistoricalDataChanges] " + RecentReportParameter, conn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Builds the procedure's argument list in order: user id, branch, distributor.
                // Each value is in single quotes, and a missing choice is sent as ''. For user U1,
                // branch B2 and no distributor, the list is 'U1','B2',''. Embedded single quotes
                // are doubled.
                execStmt = "'" + (string)Session["UserId"] + "'";
                execStmtCriteria = "";         


                if (ddlBranch.SelectedIndex > 0)
                {
                    execStmt = execStmt + ",'" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
                    // A readable description of the choices, starting with a comma, such as
                    // ",Branch:North". It is saved with the recent report.
                    execStmtCriteria = execStmtCriteria + ",Branch:" + ddlBranch.SelectedItem.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }


                if (ddlDistributor.SelectedIndex > 0)
                {
                    execStmt = execStmt + ",'" + ddlDistributor.SelectedValue.Replace("'", "''") + "'";
                    execStmtCriteria = execStmtCriteria + ",Distributor :" + ddlDistributor.SelectedItem.Text;
                }
                else
                {
                    execStmt = execStmt + ",''";
                }


                Session["ProcedureName"] = "prTrackHistoricalDataChanges";
                // If SubMenu is not in session, ToString throws; the catch below logs it and no
                // grid is bound.
                string strSubMenu = Session["SubMenu"].ToString();
                //save recent report's name , Date
                objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"],
                    (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0),
                    "0", (string)Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");



                da = new OdbcDataAdapter("EXEC [prTrackHistoricalDataChanges] " + execStmt, conn);
            }


            Session["ErrorPosition"] = "After EXEC prHistoricalDataDifference";
            // A timeout of 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);                      
            gvDistFileStatus.DataSource = ds;
            gvDistFileStatus.DataBind();

            // Assumes the procedure returns at least one result set; otherwise indexing throws and
            // the catch logs it.
            totalRow = ds.Tables[0].Rows.Count;

            // Kept for btnExcel_Click, which builds the export from this DataSet rather than
            // querying again.
            Session["IndentReport"] = ds;
            if (totalRow > 0)
            {
                btnExcel.Enabled = true;
            }
            else
            {
                btnExcel.Enabled = false;
                lblMessage.Text = "No Difference Found";
            }

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated HistoricalDataDifference Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            if (conn.State == ConnectionState.Open) 
            {
                conn.Close();
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
        finally
        {
            // Covers the exception path, where the close inside the try was skipped.
            if (conn.State == ConnectionState.Open) 
            {
                conn.Close();
            }
        }
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // The name combines the user name and a timestamp. "hh" is a 12-hour hour, so the same
            // clock time in the morning and evening gives the same name.
            String strFileName = (string)Session["UserName"] + "_HistoricalDataDifference_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string DisplayText = "";
            string Criteria = string.Empty;
            string text;
            text = Server.MapPath(strFileName);
            // The old file is removed first because File.AppendText would otherwise add to its
            // existing content.
            if (System.IO.File.Exists(text))
            {
                System.IO.File.Delete(text);
            }
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            // The DataSet saved by the last Generate in this session.
            DataSet oDS1 = (DataSet)Session["IndentReport"];

            DisplayText = HistoricalDataDifference_Excel(oDS1, "", (string)Session["UserName"]);
            StreamWriter oStreamWriter = File.AppendText(text);
            oStreamWriter.WriteLine(DisplayText);
            oStreamWriter.Close();
            // The browser opens the file just written by a relative URL. The key is registered
            // only once, so a second registration in the same request is skipped.
            string strScript = "<script language=JavaScript>window.open('" + strFileName + "','HistoricalDataDifference','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("HistoricalDataDifference.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Returns one HTML string. A title table has cells spanning all data columns for the heading,
    /// time and user name, followed by a bordered table with a header row and one row per data row.
    /// </summary>
    public string HistoricalDataDifference_Excel(DataSet oDS, string datePeriod, string userName)
    {
        // Must run first: the excel* style fields are null until set, and calling ToString on them
        // below would throw.
        fetchExcelCss();
        string generatedOnDateTime = "";
        StringBuilder sb = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            // Uses the time the report was generated if it is still in session, otherwise the
            // current time.
            if (HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                generatedOnDateTime = (string)HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                DateTime dateVal = DateTime.Now;
                generatedOnDateTime = dateVal.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            int iColCount;
            string sColNameValue;
            string sCellValue;
            iColCount = oDS.Tables[0].Columns.Count;
            sColNameValue = "";
            sCellValue = "";
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            sb = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // colspan is set to the column count so the title cells stretch across the full width
            // of the data table below.
            sb.Append("<body><html><table style=" + excelTable.ToString() + ">" + "<tr>" + "<TD style=" + excelMainHeader.ToString() + " colspan=" + iColCount + " align='center'>" + "Historical Data Difference" + "</TD>" + "</tr>");
            sb.Append("<tr>" + "<TD colspan=" + iColCount + " style=" + excelTitle.ToString() + "> Generated On " + generatedOnDateTime);
            sb.Append("</TD>" + "</tr>");
            sb.Append("<tr>" + "<TD style=" + excelTitle.ToString() + " colspan=" + iColCount + " align='center'>" + "For " + userName + "</TD>" + "</tr>");
            sb.Append("<tr>" + "<TD colspan=" + iColCount + ">" + "</TD>" + "</tr>");
            sb.Append("<tr>" + "<TD colspan=" + iColCount + ">" + "</TD>" + "</tr>");
            sb.Append("</table>" + "<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            sb.Append("<tr style=" + excelHeader.ToString() + ">");
            for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
            {
                sColNameValue = oDS.Tables[0].Columns[i].ColumnName;
                // A column name containing "/" becomes a plain cell holding the text before the
                // last slash, so "Qty/Old" shows "Qty". Other names become header cells.
                if (!sColNameValue.Contains("/"))
                {
                    sb.Append("<TH rowspan'2'>" + sColNameValue + "</TH>");
                }
                else
                {
                    sb.Append("<TD rowspan'2'>" + sColNameValue.Substring(0, sColNameValue.LastIndexOf("/")) + "</TD>");
                }
            }
            sb.Append("</tr>");
            for (int j = 0; j < oDS.Tables[0].Rows.Count; j++)
            {
                sb.Append("<TR>");
                for (int iCol = 0; iCol < oDS.Tables[0].Columns.Count; iCol++)
                {
                    // Values are written with ToString, so a database null appears as an empty
                    // cell.
                    sCellValue = oDS.Tables[0].Rows[j][iCol].ToString();
                    sColNameValue = oDS.Tables[0].Columns[iCol].ColumnName;
                   
                    sb.Append("<TD>" + sCellValue + "</TD>");
                       
                }
                sb.Append("</TR>");
            }
            sb.Append("</table>");
            sb.Append("</body></html>");
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("HistoricalDataDifference_Excel.aspx.cs :Page_Load()", ex.ToString());
        }

        finally
        {
            // Cleared even on error, so a later export without a new Generate shows the current
            // time.
            HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Wraps each session style value in double quotes so it can go straight after "style=". A
    /// missing session value becomes "" because concatenating null gives an empty string.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Rebuilding the list drops any distributor chosen before.
    /// </summary>
    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillDistributor();
    }


    /// <summary>
    /// Lists distributors that have a non-empty id, restricted to the selected branch when one is
    /// chosen; with no branch it lists every distributor. It re-adds the placeholder at index 0 so
    /// SelectedIndex &gt; 0 still means a real choice.
    /// </summary>
    private void FillDistributor()
    {
        try
        {
            strQuery = "select distinct DistributorId as Id,Distributor as Name from pdistributor where DistributorId is not null and DistributorId <> '' ";

            if (ddlBranch.SelectedIndex > 0)
            {
                strQuery = strQuery + " and branchId='" + ddlBranch.SelectedValue.Replace("'", "''") + "'";
            }


            strQuery = strQuery + " order by Distributor";
            DataSet objDS = objGen.FillCombo(connectionString, "Distributor", strQuery);
            ddlDistributor.DataSource = objDS;
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();

            ddlDistributor.Items.Insert(0, new ListItem("Select Distributor"));
        }

        catch (Exception ex)
        {
            exp.WriteToLog("HistoricalDataDifference_Excel.aspx.cs :FillDistributor()", ex.ToString());
        }

    }
}
