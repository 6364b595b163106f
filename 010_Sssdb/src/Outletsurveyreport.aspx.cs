/*
 * Builds an outlet survey report from filters the user picks, shows it as an HTML table and can
 * save it as a file. On first load the page fills the evaluator list, the state list and the
 * report list. Choosing a state fills the districts, and choosing a district fills the cities.
 * btnGo_Click turns the selections into quoted comma lists, runs prOutletSurveyReport and renders
 * the result through CreateExportString into lblTable. It keeps the data set in session and the
 * criteria text in view state. btnExportToExcel_Click reads those two back, renders again with
 * extra header lines, writes a file under the site and opens it in a new window.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.IO;

public partial class OutletSurveyReport : System.Web.UI.Page
{
    #region Controls
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected DropDownList ddlReport;
    protected DropDownList ddlState;
    protected ListBox lstDistrict;
    protected ListBox lstCity;
    protected ListBox lstUser;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedFrom;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtenderAllocatedTo;
    protected Button btnGo;
    protected ImageButton ImageButton1;
    protected Label lblErrorMsg;
    protected Label lblTable;
    protected HtmlForm frmOutletSurveyReport;
    #endregion

    #region VariableDeclaration

    GenClass genClass = new GenClass();
    Export export = new Export();
    string strUserId = string.Empty;
    string strExportExcel = string.Empty;
    string strQuery = string.Empty;
    String strExecStatement = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Built in btnGo_Click and carried to the export click through view state, since fields start
    /// empty on every request.
    /// </summary>
    string strCriteria = string.Empty;
    string connectionString = string.Empty;
    /// <summary>
    /// Created in btnGo_Click and closed in its finally block.
    /// </summary>
    private OdbcConnection conn;
    /// <summary>
    /// Starts false on each request and is set true only by the export handler. The on-screen
    /// report from btnGo_Click therefore has no generated-on line or criteria row, while the
    /// exported file has both.
    /// </summary>
    private bool IsHeader;
    #endregion
    #region "Page Events"
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Both hold today's date as dd-MMM-yyyy text.
        string strFromDtPreviousValue = DateTime.Now.ToString("dd-MMM-yyyy");
        string strToDtPreviousvalue = System.DateTime.Now.ToString("dd-MMM-yyyy");

        if (!Page.IsPostBack)
        {
            // Throws if the session has no UserId.
            strUserId = Session["UserId"].ToString();
            // Substring(3, 8) skips the two-digit day and the dash and keeps the MMM-yyyy part, so
            // the range starts on the first of the current month and ends today.
            txtFromDate.Text = "01-" + strFromDtPreviousValue.Substring(3, 8);
            txtToDate.Text = strToDtPreviousvalue;

            // Lists only users who appear as evaluators, matching the user Id cast to int against
            // EvaluatorID.
            strQuery = "select distinct UserMaster.Id,UserMaster.Name from USERMASTER,EvaluationQuestionAnswersMaster where cast(UserMaster.Id as int)=EvaluationQuestionAnswersMaster.EvaluatorID";
            DataSet oDS = genClass.FillCombo(connectionString, "User", strQuery);
            lstUser.DataSource = oDS;
            lstUser.DataTextField = "NAME";
            lstUser.DataValueField = "ID";
            lstUser.DataBind();

            // The state name serves as both value and text, so the later district query filters by
            // name.
            strQuery = "select distinct StateName as Id,StateName as Name from OutletSurveyAreaLevel";
            DataSet ods = genClass.FillCombo(connectionString, "State", strQuery);
            ddlState.DataSource = ods;
            ddlState.DataTextField = "NAME";
            ddlState.DataValueField = "ID";
            ddlState.DataBind();
            // The inserted item has the same text and value, and btnGo_Click treats index 0 as no
            // state chosen.
            ddlState.Items.Insert(0, "Select State");
            ddlState.SelectedIndex = 0;
            // The setting is a comma-separated list of report names. Each name gets its 1-based
            // position as its value, so "A,B" becomes 1 = A and 2 = B, and that number is what
            // btnGo_Click passes as the report parameter.
            strQuery = "select [Name] from settings where [id]='OutletSurveyReports'";
            string strReport = genClass.ReturnScaler(connectionString, strQuery);
            // With no setting the report list stays unbound.
            if (!string.IsNullOrEmpty(strReport))
            {
                string[] strArrayreportsname;
                strArrayreportsname = strReport.Split(',');
                DataTable Dt = new DataTable();
                Dt.Columns.Add("Id", System.Type.GetType("System.String"));
                Dt.Columns.Add("Name", System.Type.GetType("System.String"));
                for (int j = 0; j < strArrayreportsname.Length; j++)
                {
                    Dt.Rows.Add(j + 1, strArrayreportsname[j]);
                }
                ddlReport.DataSource = Dt;
                ddlReport.DataTextField = "Name";
                ddlReport.DataValueField = "Id";
                ddlReport.DataBind();
                // If left selected, this placeholder sends its own text as the report value.
                ddlReport.Items.Insert(0, "Select Report");
                ddlReport.SelectedIndex = 0;
            }
        }
    }
    #endregion

    #region "Button Events"

    /// <summary>
    /// Runs the report for the current filters and shows it. Failures are only logged, so the page
    /// then keeps whatever the labels held when the error occurred.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            strUserId = Session["UserId"].ToString();
            lblErrorMsg.Text = string.Empty;
            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;
            string strDistrict = string.Empty;
            string strCity = string.Empty;
            string strState = string.Empty;
            string strUser = string.Empty;
            lblTable.Text = string.Empty;
            // With both dates the criteria text reads "From Date: a, To Date: b", and with only a
            // to date it is just "To Date: b".
            if (!string.IsNullOrEmpty(strFromDate))
            {
                strCriteria = "From Date: " + strFromDate + ", ";
            }
            if (!string.IsNullOrEmpty(strToDate))
            {
                strCriteria = strCriteria + "To Date: " + strToDate;
            }
            // Each selected district is wrapped in single quotes and joined with commas, e.g.
            // 'A','B'. The trailing comma is cut below, and no selection leaves an empty string.
            foreach (ListItem items in lstDistrict.Items)
            {
                if (items.Selected == true)
                {
                    strDistrict = strDistrict + "'" + items.Value + "',";
                }
            }
            if (strDistrict.Length > 0)
            {
                strDistrict = strDistrict.Substring(0, strDistrict.Length - 1);
            }
            // Same quoted list for the selected cities.
            foreach (ListItem items in lstCity.Items)
            {
                if (items.Selected == true)
                {
                    strCity = strCity + "'" + items.Value + "',";
                }
            }
            if (strCity.Length > 0)
            {
                strCity = strCity.Substring(0, strCity.Length - 1);
            }
            // Same quoted list for the selected users, built from their ids.
            foreach (ListItem items in lstUser.Items)
            {
                if (items.Selected == true)
                {
                    strUser = strUser + "'" + items.Value + "',";
                }
            }
            if (strUser.Length > 0)
            {
                strUser = strUser.Substring(0, strUser.Length - 1);
            }
            // Index 0 is the placeholder, so the state stays empty unless a real one is picked.
            if (ddlState.SelectedIndex > 0)
            {
                strState = ddlState.SelectedValue.ToString();
            }
            // Turns QUOTED_IDENTIFIER off for the batch before the call. The eight ? markers are
            // bound in the order the parameters are added below.
            strExecStatement = "set quoted_identifier off exec prOutletSurveyReport ?,?,?,?,?,?,?,?";

            // Not opened here: Fill opens a closed connection and closes it again, and the finally
            // block closes it if it is still open.
            conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            {
                DataSet dsOutletSurveyReport = new DataSet();
                OdbcDataAdapter OdbcDataAdapter1 = new OdbcDataAdapter(strExecStatement, conn);
                // A timeout of 0 lets the procedure run without a time limit.
                OdbcDataAdapter1.SelectCommand.CommandTimeout = 0;
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@State", strState);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@District", strDistrict);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@City", strCity);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@User", strUser);
                OdbcDataAdapter1.SelectCommand.Parameters.AddWithValue("@Report", ddlReport.SelectedValue);
                OdbcDataAdapter1.Fill(dsOutletSurveyReport);

                // A first table that has an SRNo column but no rows counts as no data. If the
                // procedure returns no table at all, Tables[0] throws and the catch only logs it.
                if (dsOutletSurveyReport.Tables[0].Columns.Contains("SRNo") && dsOutletSurveyReport.Tables[0].Rows.Count == 0)
                {
                    lblErrorMsg.Text = "No data found";
                }
                else if (dsOutletSurveyReport != null)
                {
                    // Reached for a non-empty first table, or for an empty one without SRNo, which
                    // gets the error text.
                    if (dsOutletSurveyReport.Tables.Count > 0 && dsOutletSurveyReport.Tables[0].Rows.Count > 0)
                    {
                        strExportExcel = CreateExportString("Daily Sales Update Report", "", strCriteria, dsOutletSurveyReport, true, true);

                        // The label renders the markup as is, while cell and heading texts are
                        // HTML-encoded inside CreateExportString.
                        lblTable.Text = strExportExcel;
                    }
                    else
                    {
                        lblErrorMsg.Text = "Error While Generating Report";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Error While Generating Report";
                }
                // Stored even when no data was found, so the export click works from the last
                // run's data and criteria.
                Session["dsOutletSurveyReport"] = dsOutletSurveyReport;
                ViewState["Criteria"] = strCriteria;
            }

        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, else the outer message.
            export.WriteToLog("DashboardTabExec : btnGo_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);

        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    #endregion
    /// <summary>
    /// Reads the data set and criteria saved by the last btnGo_Click, and does nothing when the
    /// session holds no data set.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strType = string.Empty;
        string strExportExcel1 = string.Empty;
        string strExportExcel2 = string.Empty;
        string strTableHeader = string.Empty;
        DataSet dsOutletSurveyReport = null;
        try
        {
            strCriteria = (string)ViewState["Criteria"];

            strType = "xls";
            dsOutletSurveyReport = (DataSet)Session["dsOutletSurveyReport"];
            if (dsOutletSurveyReport != null)
            {
                // The name is the session user name plus a yyyyMMMddhhmmss timestamp with a
                // 12-hour hour. MapPath places the file relative to the current request's path.
                strFileName = (string)Session["UserName"] + "_OutletSurveyReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strType;
                string pth = string.Empty;
                pth = Server.MapPath(strFileName);
                // Deleting first means AppendText below starts a fresh file instead of adding to
                // one with the same name.
                if (System.IO.File.Exists(pth))
                    System.IO.File.Delete(pth);

                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

                // Turns on the generated-on line and the criteria row for this rendering.
                IsHeader = true;
                // With no tables strExportExcel stays empty and only an empty line is written.
                if (dsOutletSurveyReport.Tables.Count > 0)
                {
                    strExportExcel = CreateExportString("Outlet Survey Report", "", strCriteria, dsOutletSurveyReport, true, true);
                }
                StreamWriter oStreamWriter = System.IO.File.AppendText(pth);

                oStreamWriter.WriteLine(strExportExcel);
                oStreamWriter.Close();

                // Throws, and the error is logged, if IsExcel is missing from session or is not a
                // boolean text.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (IsExcel)
                {
                    genClass.SaveAsExcel(pth);
                }

                // Opens the written file by its relative name in a new browser window once the
                // response loads. The key check keeps it to one registration per request.
                string scpt2 = "<script language=JavaScript>window.open('" + strFileName + "','OutletSurveyReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", scpt2);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardTabExec : btnExportToExcel_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Renders every table of the data set that has rows and more than one column as an HTML table
    /// and returns the joined markup. Columns named prefix_rest are grouped: in the first header
    /// row each run of adjacent columns sharing a prefix gets one spanning cell, and the second row
    /// shows the part after the first underscore. For example, SRNo, Q1_Yes, Q1_No, Q2_Yes give
    /// SRNo two rows high, Q1 over two cells and Q2 over one, then Yes, No, Yes. Errors are logged
    /// and the markup built so far is returned.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList alHeading = new ArrayList();
        ArrayList alHeading1 = new ArrayList();
        StringBuilder RetStr = null;
        string ColumnString = "";
        Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string Heading = "";
        string NextHeading = string.Empty;
        string NextColumn = string.Empty;
        int spancol = 0;
        int next = 0;
        int row = 1;
        int column = 1;
        DataTable dt = new DataTable();
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            RetStr = new StringBuilder();
            // Only with IsHeader set does the output open with the generated-on time.
            if (IsHeader)
            {
                RetStr.Append("Generated on " + System.DateTime.Now.ToString());
            }
            try
            {
                for (int s = 0; s < oDS.Tables.Count; s++)
                {
                    // A <br/> separates each table from any text already written, including the
                    // header line.
                    if (RetStr.Length > 0)
                    {
                        RetStr.Append("<br/>");
                    }
                    dt = oDS.Tables[s];

                    // Tables with no rows or only one column add no markup.
                    if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
                    {
                        for (int i = 0; i <= dt.Columns.Count - 1; i++)
                        {
                            string columnheading = dt.Columns[i].ColumnName.ToString();
                            if (columnheading.Contains("_"))
                            {
                                bool valueexist = true, valueexist1 = true;
                                // lastName holds the prefix before the first underscore, and
                                // firstname holds the whole column name.
                                string lastName = FirstString(columnheading), firstname = columnheading;
                                // The two lists gather distinct prefixes and distinct full names
                                // in first-seen order, and an empty list simply takes the first
                                // value.
                                if (alHeading.Count > 0)
                                {
                                    for (int j = 0; j < alHeading.Count; j++)
                                    {
                                        string val = (string)alHeading[j];
                                        if (val == lastName)
                                        {
                                            valueexist = false;
                                            break;
                                        }
                                        else
                                        {
                                            valueexist = true;
                                        }
                                    }
                                    if (valueexist == true)
                                        alHeading.Add(lastName);
                                }
                                else if (alHeading.Count == 0)
                                {
                                    alHeading.Add(lastName);
                                }

                                if (alHeading1.Count > 0)
                                {
                                    for (int j = 0; j < alHeading1.Count; j++)
                                    {
                                        string val = (string)alHeading1[j];
                                        if (val == firstname)
                                        {
                                            valueexist1 = false;
                                            break;
                                        }
                                        else
                                        {
                                            valueexist1 = true;
                                        }
                                    }
                                    if (valueexist1 == true)
                                        alHeading1.Add(firstname);
                                }
                                else if (alHeading1.Count == 0)
                                {
                                    alHeading1.Add(firstname);
                                }
                            }
                        }

                        if (oDS.Tables.Count > 0)
                        {
                            Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                            if (IsHeader)
                            {
                                // The criteria row spans all the table's columns, and its text is
                                // HTML-encoded.
                                RetStr.Append("<table class='table'><table>");
                                RetStr.Append("<tr><td colspan=" + dt.Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria)); RetStr.Append("</td></tr>");
                                RetStr.Append("<br/>");
                            }

                            int col = dt.Columns.Count;
                            if (isColumnHeader)
                            {
                                RetStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: -1; position: relative;'>");
                                RetStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                for (int head = 0; head < dt.Columns.Count; head++)
                                {
                                    ColumnString = dt.Columns[head].ColumnName.ToString().Trim();
                                    // A column without an underscore fills both header rows
                                    // through rowspan 2 and gets no cell in the second row.
                                    if (ColumnString.IndexOf("_") == -1)
                                        RetStr.Append("<td style='padding:5px' rowspan = 2>" + HttpUtility.HtmlEncode(ColumnString) + "</td>  ");
                                    else
                                    {
                                        // The next column's name decides whether the current group
                                        // ends. After the last column NextColumn is "_", whose
                                        // prefix is the empty string, so any open group is closed.
                                        if (head < dt.Columns.Count - 1)
                                        {
                                            NextColumn = dt.Columns[head + 1].ColumnName.ToString().Trim();
                                        }
                                        else
                                        {
                                            NextColumn = "_";
                                        }
                                        // The heading is taken only when a group starts (spancol
                                        // 0), so later columns in the run keep the first column's
                                        // prefix.
                                        if (spancol == 0 && ColumnString.IndexOf("_") > 0)
                                        {
                                            Heading = ColumnString.Substring(0, ColumnString.IndexOf("_"));
                                        }
                                        // A group ends when the next column has no underscore or a
                                        // different prefix. spancol counts the run's columns, e.g.
                                        // 2 for Q1_Yes and Q1_No, and is reset once the spanning
                                        // cell is written.
                                        if ((NextColumn.IndexOf("_") == -1) || (NextColumn.Substring(0, NextColumn.IndexOf("_")) != Heading))
                                        {
                                            next = 1;
                                            spancol = spancol + 1;
                                        }
                                        else
                                        {
                                            spancol = spancol + 1;
                                        }
                                        if (next == 1)
                                        {
                                            RetStr.Append("<td  style='padding:5px' align=\"center\" colspan = " + spancol + "> " + HttpUtility.HtmlEncode(Heading) + "</td>  ");
                                            spancol = 0;
                                            next = 0;
                                        }

                                    }
                                }
                                RetStr.Append("</tr>");
                                RetStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                for (int head = 0; head < dt.Columns.Count; head++)
                                {
                                    ColumnString = dt.Columns[head].ColumnName.ToString().Trim();
                                    // Only names whose underscore comes after the first character
                                    // get a cell here, showing the text after the first
                                    // underscore.
                                    if (ColumnString.IndexOf("_") > 0)
                                        RetStr.Append("<td  style='padding:5px'> " + HttpUtility.HtmlEncode(ColumnString.Substring(ColumnString.IndexOf("_") + 1)) + "</td>  ");
                                }
                                RetStr.Append("</tr>");
                            }
                            string strtempName = string.Empty;
                            string strtempCode = string.Empty;
                            // Each data row becomes one tr with one cell per column.
                            for (int row1 = 0; row1 <= dt.Rows.Count - 1; row1++)
                            {
                                bool Visible = false;
                                RetStr.Append("<tr class='TableCell'>");
                                for (int col1 = 0; col1 <= dt.Columns.Count - 1; col1++)
                                {
                                    string strTableHeader = dt.Columns[col1].ColumnName;
                                    string strTemp = dt.Rows[row1][col1].ToString();

                                    if (Visible == false)
                                    {
                                        string Remarks = dt.Rows[row1][col1].ToString();

                                        // Cells are written only when both isSrno and
                                        // isColumnHeader are true; otherwise each row is an empty
                                        // tr.
                                        if (isSrno)
                                        {
                                            if (isColumnHeader)
                                            {
                                                // A value containing a colon is written whole when
                                                // that colon sits at index 14 or 15, or when the
                                                // value has no ":{". Otherwise only the text after
                                                // the first colon is kept, so "Q:{2}x" becomes
                                                // "{2}x".
                                                if (Remarks.IndexOf(":") >= 0)
                                                {
                                                    if (Remarks.IndexOf(":") == 14 || Remarks.IndexOf(":") == 15)
                                                    {
                                                        RetStr.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(Remarks) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        if (Remarks.Contains(":{") == false)
                                                        {
                                                            RetStr.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(Remarks) + "</td>");
                                                        }
                                                        else
                                                        {
                                                            RetStr.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(Remarks.Substring(Remarks.IndexOf(":") + 1)) + "</td>");
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // With no colon but a closing brace, only the text
                                                    // after the first '}' is written, so "{2}Good"
                                                    // becomes "Good", and the loop moves to the next
                                                    // column.
                                                    if (Remarks.IndexOf("}") >= 0)
                                                    {
                                                        RetStr.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(Remarks.Substring(Remarks.IndexOf("}") + 1)) + "</td>");
                                                        continue;
                                                    }
                                                    // Scans down while the row at offset column still
                                                    // matches this row in column 1 and in the current
                                                    // column, raising the offset each time. The row
                                                    // counter grows on the first data row, or when this
                                                    // row's column-1 value differs from the row above.
                                                    // Reading column 1 is safe because tables with fewer
                                                    // than two columns were skipped above.
                                                    while (row1 < dt.Rows.Count - 1 && dt.Rows.Count > row1 + column && col1 > 0
                                                        && dt.Rows[row1][1].ToString() == dt.Rows[row1 + column][1].ToString()
                                                        && dt.Rows[row1][col1].ToString() == dt.Rows[row1 + column][col1].ToString())
                                                    {
                                                        if (row1 == 0)
                                                        {
                                                            row = row + 1;
                                                        }
                                                        else if (row1 > 0)
                                                        {
                                                            if (!(dt.Rows[row1][1].ToString() == dt.Rows[row1 - 1][1].ToString()))
                                                            {
                                                                row = row + 1;
                                                            }
                                                        }
                                                        column = column + 1;
                                                    }
                                                    // All three branches write the same encoded value,
                                                    // so the scan only changes the counters. row and
                                                    // column return to 1 only in this branch, and
                                                    // otherwise the raised offset carries into the next
                                                    // cell's comparison.
                                                    if (col1 > 0 && row > 1)
                                                    {
                                                        RetStr.Append("<td style='padding:5px' align=left rowspan= " + 1 + ">" + HttpUtility.HtmlEncode(Remarks) + "</td>");
                                                        row = 1;
                                                        column = 1;
                                                    }
                                                    else if (col1 == 0)
                                                    {
                                                        RetStr.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(Remarks) + "</td>");
                                                    }
                                                    else if (col1 != 0)
                                                    {
                                                        RetStr.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(Remarks) + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                RetStr.Append("</tr>");
                            }
                            RetStr.Append("</table>");
                            Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the markup built up to the error is still returned.
                export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException != null ? ex.InnerException.Message : ex.Message).ToString());
            }
            return RetStr.ToString();
        }
    }
    #region "Methods"
    /// <summary>
    /// Returns the part of the name before its first underscore, so "Q1_Yes" gives "Q1". A name
    /// with no underscore, or one that starts with one, gives "".
    /// </summary>
    public static string FirstString(string name)
    {

        int length = name.Length;
        int digit = name.IndexOf("_");
        if (digit > 0)
            return name.Substring(0, digit);
        else
            return ("");

    }
    #endregion

    /// <summary>
    /// Fills the district list for the chosen state, replacing its previous items. Quotes in the
    /// state name are doubled to stay inside the literal, and when the placeholder is selected its
    /// text becomes the filter.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strQuery = "select distinct DistrictName as Id,DistrictName as Name from OutletSurveyAreaLevel where StateName ='" + ddlState.SelectedValue.Replace("'", "''") + "'";
            DataSet ods = genClass.FillCombo(connectionString, "Distinct", strQuery);
            lstDistrict.DataSource = ods;
            lstDistrict.DataTextField = "NAME";
            lstDistrict.DataValueField = "ID";
            lstDistrict.DataBind();
           
        }
        catch (Exception ex)
        {
            export.WriteToLog("OutletSurveyReport : ddlState_SelectedIndexChanged", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            lblErrorMsg.Text = "Error while loading District.";
        }
    }
    /// <summary>
    /// In this multi-select list SelectedValue is the first selected item, so cities come from that
    /// one district only.
    /// </summary>
    protected void lstDistrict_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strQuery = "select distinct CityName as Id,CityName as Name from OutletSurveyAreaLevel  where DistrictName ='" + lstDistrict.SelectedValue.Replace("'", "''") + "'";
            DataSet ods = genClass.FillCombo(connectionString, "City", strQuery);
            lstCity.DataSource = ods;
            lstCity.DataTextField = "NAME";
            lstCity.DataValueField = "ID";
            lstCity.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("OutletSurveyReport : lstDistrict_SelectedIndexChanged", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            lblErrorMsg.Text = "Error while loading City.";
        }
    }
}
