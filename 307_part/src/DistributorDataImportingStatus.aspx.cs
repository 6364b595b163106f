/*
 * Builds a distributor data-import status report. On first load it fills the filter dropdowns. A
 * filter click runs a stored procedure and binds the rows to a grid, and an export writes the rows
 * to an .xls file of HTML table markup on the server, which a startup script opens in a new
 * window. The result DataSet is kept in Session["IndentReport"], and sorting, export and the
 * log-id view all read it back from there. A grid row links its second cell back to this page as
 * ?logId=..., and on first load that runs a history procedure for that log and exports the result
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using PrIMPClassLibrary;

public partial class DistributorDataImportingStatus : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    OdbcCommand cm;
    /// <summary>
    /// Page-level connection; Page_Load and generateButton_Click each declare a local con that
    /// hides this one.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Shared result set. A new page instance is built for every request, so this starts empty on
    /// each request and is filled by whichever handler runs the procedure.
    /// </summary>
    DataSet ds = new DataSet();
    string strLoginId;
    int totalRow;
    AreaTree areaObj = new AreaTree();
    string Criteria = "";
    /// <summary>
    /// strlogId is set only in the logId branch of Page_Load and is cleared after the export there.
    /// DistributorFileUploadStatus_Excel reads it to choose between the history title and the
    /// report title.
    /// </summary>
    string strAreaId, areaViewId, strlogId;

    #region Export class variables

    /// <summary>
    /// Style strings for the exported markup. fetchExcelCss loads them from the session already
    /// wrapped in double quotes, ready to drop into style= attributes.
    /// </summary>
    string ReportHead, excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;
    /// <summary>
    /// execStmt holds the placeholder list appended to the EXEC text, and execStmtCriteria gathers
    /// readable "Label:value" pairs for the chosen filters.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    #endregion
    string mySession;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The session id identifies this session in the audit-log entries written after each
        // report or export.
        mySession = Session.SessionID;
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        aceDistributor.ContextKey = "";
        try
        {
            if (!IsPostBack)
            {
                // The "yyy" pattern pads the year to at least three digits, so four-digit years
                // come out the same as with the "dd-MMM-yyyy" used in resetButton_Click.
                txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyy");
                txtTo.Text = DateTime.Now.ToString("dd-MMM-yyy");
                fillCombo();
                btnExcel.Enabled = false;
               
                // A logId in the query string comes from a link built in GridView1_RowDataBound,
                // and it is handled only on the first GET of the page.
                if (Request.QueryString["logId"] != null)
                {
                    strlogId = Request.QueryString["logId"].ToString();
                    execStmt = "";
                    // ODBC binds parameters by position to "?" markers, so the name "@logId" below
                    // has no effect; only its place in the collection matters.
                    execStmt = "?";

                    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                    OdbcDataAdapter da = new OdbcDataAdapter();
                    con.Open();
                    da = new OdbcDataAdapter("EXEC [PrIMP_LogIdHistory] " + execStmt, con);
                    da.SelectCommand.Parameters.AddWithValue("@logId", strlogId);
                    Session["ErrorPosition"] = "After EXEC PrIMP_LogIdHistory";
                    // A timeout of 0 makes the command wait without limit for the procedure to
                    // finish.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    if (con.State == ConnectionState.Open)
                        con.Close();

                    // The file name joins the user name, a label and a "yyyyMMMddhhmmss" stamp. hh
                    // is the 12-hour clock, so the stamp carries no AM/PM marker.
                    string strFile = (string)Session["UserName"] + "_DistributorImportingHistoryforLogId_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
                    // The log id comes from the query string and is HTML-encoded here because
                    // ReportHead is written straight into the exported markup.
                    ReportHead = " Distributor Importing History for Log Id : " + HttpUtility.HtmlEncode(strlogId);
                    String criteria = "";

                    string strData = string.Empty;
                    string strDataNext = string.Empty;

                    strDataNext = Server.MapPath(strFile);
                    // Removing any file of the same name makes the AppendText call below start a
                    // new file rather than add to an old one.
                    if (System.IO.File.Exists(strDataNext))
                    {
                        System.IO.File.Delete(strDataNext);
                    }

                    System.IO.StringWriter tw11 = new System.IO.StringWriter();

                    HtmlTextWriter hw11 = new HtmlTextWriter(tw11);

                    // The empty date period and the non-empty strlogId make the export use
                    // ReportHead as its title and leave out the "As on" row.
                    strData = DistributorFileUploadStatus_Excel(ds, "", (string)Session["UserName"]);

                    System.IO.StreamWriter FILE = System.IO.File.AppendText(strDataNext);
                    FILE.WriteLine(strData);
                    FILE.Close();

                    // The window opens the relative file name, which resolves to the same folder
                    // that Server.MapPath(strFile) wrote to.
                    string strClientScript = "<script language=JavaScript>window.open('" + strFile + "','DistributorImportingHistoryforLogId','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    // The fixed key "clientScript" means only one such popup script is registered
                    // per response.
                    if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                        this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strClientScript);
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // The grid is rebound from the last report stored in the session, not from the
                    // history set that was just exported.
                    ds = (DataSet)Session["IndentReport"];
                    gvDistFileStatus.DataSource = ds;
                    gvDistFileStatus.DataBind();

                    // Clearing strlogId and enabling Excel lets a later export on this request use
                    // the report title.
                    strlogId = "";
                    btnExcel.Enabled = true;
                }

            }
        }
        catch (Exception ex)
        {

            // Any failure in first-load setup or the history export is only logged, and the page
            // still renders.
            exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :Page_Load()", ex.ToString());
        }



    }

    protected void gvDistFileStatus_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Retrieve current sort direction from view state.
        string direction = ViewState["SortDirection"] as string;

        // Check if the grid is being sorted for the first time.
        if (string.IsNullOrEmpty(direction))
        {
            // Because an empty direction is set to ASC before the toggle, the first sort click
            // gives DESC and the next gives ASC. One direction is shared by all columns, so a
            // click on a new column simply continues the alternation.
            direction = "ASC";
        }

        // Toggle the sort direction.
        if (direction == "ASC")
        {
            direction = "DESC";
        }
        else
        {
            direction = "ASC";
        }

        // Save the new sort direction to view state.
        ViewState["SortDirection"] = direction;

        // Rebind the grid.
        SortGridView(e.SortExpression, direction);
    }
    /// <summary>
    /// Sorts the DataSet stored by generateButton_Click. When Session["IndentReport"] is null,
    /// reading source.Tables throws, and nothing here catches it.
    /// </summary>
    private void SortGridView(string sortExpression, string sortDirection)
    {
        DataSet source = (DataSet)Session["IndentReport"];
        DataView dv = source.Tables[0].DefaultView;
        // DataView sort text is "<column> <direction>", for example a SortExpression of X with
        // DESC gives "X DESC". The sort stays on the session table's DefaultView.
        dv.Sort = sortExpression + " " + sortDirection;

        gvDistFileStatus.DataSource = dv;
        gvDistFileStatus.DataBind();
    }
  
    /// <summary>
    /// Binds the four filter dropdowns, each with a distinct id/name list. A prompt item is
    /// inserted at index 0 after DataBind, so SelectedIndex &gt; 0 in generateButton_Click means
    /// the user picked a real value.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";
        try
        {

            ddlBranch.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct branchid as id,branch as Name from pdistributor  order by branch");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The prompt reuses the branch label minus its last two characters, so a label such as
            // "Branch :" becomes "Select Branch". A label shorter than two characters would make
            // Substring throw.
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            
            // Only groups of distributors whose area is listed in AreaParentList appear here.
            ddlDistributorGroup.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DistributorGroupID as id, DistributorGroup as Name from pdistributor where areaid in(select AREAID from AreaParentList) and (DistributorGroupID is not null or DistributorGroupID = '') order by DistributorGroup");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            ddlDistributorGroup.Items.Insert(0, "Select Group");

            // Districts come from vw_CustomerAreaTree and are also limited to ids in
            // AreaParentList.
            ddlDistrict.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct district as name,districtid as id from vw_CustomerAreaTree where districtid in (select AREAID from AreaParentList) order by district");
            ddlDistrict.DataTextField = "Name";
            ddlDistrict.DataValueField = "id";
            ddlDistrict.DataBind();
            ddlDistrict.Items.Insert(0, "Select District");

            ddlDistributorType.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DISTRIBUTORTYPEID as id,DISTRIBUTORTYPE as Name from pdistributor  order by DISTRIBUTORTYPE");
            ddlDistributorType.DataTextField = "Name";
            ddlDistributorType.DataValueField = "id";
            ddlDistributorType.DataBind();
            ddlDistributorType.Items.Insert(0, "Select DistributorType");




        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception leaves this method.
            exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :fillCombo()", ex.ToString());
        }
    }
   
    /// <summary>
    /// Builds the EXEC argument list for the report procedure, binds the returned rows to the grid
    /// and keeps them in the session for sorting and export.
    /// </summary>
    protected void generateButton_Click(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // If either date box is empty, both are reset to today before the query runs.
            if (txtFrom.Text == "" ||  txtTo.Text == "")
            {
                txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyy");
                txtTo.Text = DateTime.Now.ToString("dd-MMM-yyy");
            }

            List<string> execParams = new List<string>();
            execStmt = "";
            // The first three arguments are always bound: user id, from date and to date.
            execStmt = "?,?,?";
            execParams.Add(Convert.ToString(Session["UserId"]));
            execParams.Add(txtFrom.Text);
            execParams.Add(txtTo.Text);

            // Each optional filter appends either a "?" with its value or a literal '', so the
            // procedure always gets nine arguments in a fixed order. For example, with only
            // district and type chosen the text becomes "?,?,?,?,'',?,'','','1'" with five bound
            // values.
            if (ddlDistrict.SelectedIndex > 0)
            {
                execStmt = execStmt + ",?";
                execParams.Add(ddlDistrict.SelectedValue);
            }
            else
            {
                execStmt = execStmt + ",''";
            }
            if (ddlBranch.SelectedIndex > 0)
            {
                execStmt = execStmt + ",?";
                execParams.Add(ddlBranch.SelectedValue);
                execStmtCriteria = execStmtCriteria + ",Branch:" + ddlBranch.SelectedItem.Text;
            }
            else
            {
                execStmt = execStmt + ",''";
            }
            if (ddlDistributorType.SelectedIndex > 0)
            {
                execStmt = execStmt + ",?";
                execParams.Add(ddlDistributorType.SelectedValue);
                execStmtCriteria = execStmtCriteria + ",Distributor Type:" + ddlDistributorType.SelectedItem.Text;
            }
            else
            {
                execStmt = execStmt + ",''";
            }
            if (ddlDistributorGroup.SelectedIndex > 0)
            {
                execStmt = execStmt + ",?";
                execParams.Add(ddlDistributorGroup.SelectedValue);
                execStmtCriteria = execStmtCriteria + ",Distributor Group:" + ddlDistributorGroup.SelectedItem.Text;
            }
            else
            {
                execStmt = execStmt + ",''";
            }

            // The distributor filter needs both the typed name and the hidden id; only the id is
            // sent to the procedure.
            if (txtDistributorName.Text != "" && hdfDistributorid.Value !="")
            {
                execStmt = execStmt + ",?";
                execParams.Add(hdfDistributorid.Value);
                execStmtCriteria = execStmtCriteria + ",Distributor Name:" + txtDistributorName.Text;
            }
            else
            {
                execStmt = execStmt + ",''";
            }
            
            if (ddlReportType.SelectedIndex > 0)
            {
                execStmt = execStmt + ",?";
                execParams.Add(ddlReportType.SelectedValue);
            }
            else
            {
                // When no report type is chosen, the literal '1' is passed in its place.
                execStmt = execStmt + ",'1'";
            }

           
            
            OdbcDataAdapter da = new OdbcDataAdapter();
            con.Open();
            da = new OdbcDataAdapter("EXEC [PrIMP_DistributorDataImportingStatus] " + execStmt, con);
            // Values are added in the same order as their "?" markers; the names @p0, @p1 and so
            // on play no part in ODBC positional binding.
            for (int p = 0; p < execParams.Count; p++)
            {
                da.SelectCommand.Parameters.AddWithValue("@p" + p, execParams[p]);
            }
            Session["ErrorPosition"] = "After EXEC PrIMP_DistributorDataImportingStatus";
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);

            if (ds.Tables[0].Rows.Count > 0)
            {
                DataTable dtDiscard = ds.Tables[0];
                // A 1-based serial column is inserted at position 0, numbered in the order the
                // procedure returned the rows.
                dtDiscard.Columns.Add("SrNo", typeof(int)).SetOrdinal(0);
                for (int i = 0; i < dtDiscard.Rows.Count; i++)
                {
                    dtDiscard.Rows[i]["SrNo"] = i + 1;
                }

                gvDistFileStatus.DataSource = ds;
                gvDistFileStatus.DataBind();
                totalRow = ds.Tables[0].Rows.Count;
                // The session copy, including SrNo, is what SortGridView, exportButton_Click and
                // the logId view read back.
                Session["IndentReport"] = ds;
                if (ds.Tables.Count > 0)
                {
                    btnExcel.Enabled = true;
                }
                else
                {
                    btnExcel.Enabled = false;
                }
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Generated DistributorDataImportingStatus Report.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                lblMessage.Text = "";
            
            }
            else
            {
                // With no rows, the grid, the session report and the Excel button are all cleared,
                // so export and sort have nothing to work on.
                gvDistFileStatus.DataSource = null;
                gvDistFileStatus.DataBind();
                Session["IndentReport"] = null;
                btnExcel.Enabled = false;
                lblMessage.Text = "No Record Found";
            }
            if (con.State == ConnectionState.Open)
                con.Close();

        }
        catch (Exception ex)
        {

            exp.WriteToLog("DistributorDataImportingStatus.aspx.cs :generateButton_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Runs for each bound row. A row whose IsAnyDiscrepancy value is 1 gets its second cell
    /// coloured red, and that cell is turned into a link.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            int IsDarkBiscount = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem,"IsAnyDiscrepancy"));
            if (IsDarkBiscount == 1)
            {
                e.Row.Cells[1].BackColor = System.Drawing.Color.Red;
            }

            // The second cell's rendered text is used both as the link text and as the logId value
            // that Page_Load reads.
            string strDistName = e.Row.Cells[1].Text;
            HyperLink hlLink = new HyperLink();
            hlLink.Text = strDistName;
            hlLink.NavigateUrl = "DistributorDataImportingStatus.aspx?logId=" + strDistName;

            // Clearing the cell's controls first leaves the hyperlink as its only child.
            e.Row.Cells[1].Controls.Clear();
            e.Row.Cells[1].Controls.Add(hlLink);

        }
    }
    /// <summary>
    /// Clears the name, branch, group and type filters and drops the stored report, then disables
    /// export.
    /// </summary>
    protected void resetButton_Click(object sender, EventArgs e)
    {
        txtDistributorName.Text = string.Empty;
        hdfDistributorid.Value = "";
        ddlBranch.SelectedIndex = 0;
        ddlDistributorGroup.SelectedIndex = 0;
        ddlDistributorType.SelectedIndex = 0;
        Session["IndentReport"] = null;

        gvDistFileStatus.DataSource = null;
        gvDistFileStatus.DataBind();
        btnExcel.Enabled = false;
        txtFrom.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        // Leaving txtTo empty makes the next generateButton_Click reset both dates to today.
        txtTo.Text = "";
        lblMessage.Text = "";
    }
    /// <summary>
    /// Writes the stored report to a timestamped .xls file, opens it in a popup and rebinds the
    /// grid from the session. btnExcel is enabled only after a non-empty result, and only
    /// OdbcException is caught here.
    /// </summary>
    protected void exportButton_Click(object sender, EventArgs e)
    {
        try
        {
            string strFile = (string)Session["UserName"] + "_DistributorDataImportingStatus_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
            String criteria = "";
            string strData = string.Empty;
            string strDataNext = string.Empty;

            strDataNext = Server.MapPath(strFile);
            if (System.IO.File.Exists(strDataNext))
            {
                System.IO.File.Delete(strDataNext);
            }

            System.IO.StringWriter tw11 = new System.IO.StringWriter();

            HtmlTextWriter hw11 = new HtmlTextWriter(tw11);

            // The period text is "<from> To <to>". strlogId is unset on this request, so the
            // generic title and the "As on" row are used.
            strData = DistributorFileUploadStatus_Excel((DataSet)Session["IndentReport"], txtFrom.Text +" To "+ txtTo.Text, (string)Session["UserName"]);

            System.IO.StreamWriter FILE = System.IO.File.AppendText(strDataNext);
            FILE.WriteLine(strData);
            FILE.Close();
            string strClientScript = "<script language=JavaScript>window.open('" + strFile + "','DistributorFileUploadStatus','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strClientScript);

            ds = (DataSet)Session["IndentReport"];
            gvDistFileStatus.DataSource = ds;
            gvDistFileStatus.DataBind();

            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], mySession, (string)Session["UserId"], "Viewed LiveDistributorUploadStatus & Generated Excel File.", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus.aspx.cs :btnExcel_Click()", ex.ToString());

        }
    }
    /// <summary>
    /// Returns one HTML string that Excel can open. It has a title block spanning all columns, then
    /// a bordered table with one header row and one row per data row, and the GeneratedOnDateTime
    /// session value is consumed once.
    /// </summary>
    public string DistributorFileUploadStatus_Excel(DataSet oDS, string datePeriod, string userName)
    {
        // The style fields must be loaded before any markup uses them.
        fetchExcelCss();
        string genOn = ""; 
        StringBuilder sb = null;
        try
        {
        

            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            // A "generated on" value set earlier in the session takes priority over the current
            // time; the finally block clears it so it applies to only one export.
            if (System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] != null)
            {
                genOn = (String)System.Web.HttpContext.Current.Session["GeneratedOnDateTime"];
            }
            else
            {
                genOn = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            }

            // The column count sets the colspan, so the title rows span the full width of the data
            // table.
            int totalCustomerReportColumns = oDS.Tables[0].Columns.Count;
            string valueTotal = "", valueDiscount = "";
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();

            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            if (strlogId != "" && strlogId != null)
                sb.Append("<body><html><table style=" + excelTable + "><tr><TD style=" + excelMainHeader + " colspan=" + totalCustomerReportColumns + " align='center'>" + ReportHead + "</TD></tr>");
            else
                sb.Append("<body><html><table style=" + excelTable + "><tr><TD style=" + excelMainHeader + " colspan=" + totalCustomerReportColumns + " align='center'>Distributor File Upload Status</TD></tr>");
            
            sb.Append("<tr><TD colspan=" + totalCustomerReportColumns + " style=" + excelTitle + "> Generated On " + genOn);
            sb.Append("</TD></tr>");

            if (string.IsNullOrEmpty(strlogId))
            sb.Append("<tr><TD style=" + excelTitle + " colspan=" + totalCustomerReportColumns + " align='center'>As on " + HttpUtility.HtmlEncode(datePeriod) + "</TD></tr>");

            sb.Append("<tr><TD style=" + excelTitle + " colspan=" + totalCustomerReportColumns + " align='center'>For " + userName + "</TD></tr>");
            sb.Append("<tr><TD colspan=" + totalCustomerReportColumns + "></TD></tr>");
            sb.Append("<tr><TD colspan=" + totalCustomerReportColumns + "></TD></tr>");
         
            String lapseValue = "";

            sb.Append("</table><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

            sb.Append("<tr style=" + excelHeader + ">");
            // A column name with no "/" becomes a TH cell. A name with a "/" becomes a TD showing
            // the text before the last slash, so "A/B/C" shows as "A/B".
            for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
            {
                valueTotal = oDS.Tables[0].Columns[i].ColumnName;
                if (!valueTotal.Contains("/"))
                {
                    sb.Append("<TH rowspan'2'>" + valueTotal + "</TH>");
                }
                else
                {
                    sb.Append("<TD rowspan'2'>" + valueTotal.Substring(0, valueTotal.LastIndexOf('/'))  + "</TD>");
                }
            }
            sb.Append("</tr>");

            // Status markers come from the session. Index 0 styles cells whose value is "1", and
            // index 1 is used only when an array has exactly two entries.
            String[] cellColor = (String[])Session["StatusColor"];
            String[] cellText = (String[])Session["StatusText"];
            String setColor ="", setText="";

            #region Row Iteration

            for (int r = 0; r < oDS.Tables[0].Rows.Count; r++)
            {
                sb.Append("<TR>");
                for (int i = 0; i < oDS.Tables[0].Columns.Count; i++)
                {
                    valueTotal = oDS.Tables[0].Rows[r][i].ToString();
                    valueDiscount = oDS.Tables[0].Columns[i].ColumnName;
                    // lapseValue joins the trimmed values of columns 1 to 3 of the row. When all
                    // three are blank, every cell in the row is written as plain encoded text.
                    lapseValue =oDS.Tables[0].Rows[r][1].ToString().Trim() + oDS.Tables[0].Rows[r][2].ToString().Trim()+oDS.Tables[0].Rows[r][3].ToString().Trim();
                    // Only slash-named columns get status cells. For example, a value of "1" gets
                    // cellColor[0], or #FFFFFF if that is empty, plus cellText[0], while an empty
                    // value gets cellColor[1] and cellText[1] when the arrays have two entries.
                    if (valueTotal == "1" && valueDiscount.Contains("/") && lapseValue !="")
                    {
                         if (cellColor[0] == "")
                        {
                            setColor = "#FFFFFF";
                        }
                        else
                        {
                            setColor = cellColor[0];
                        }
                        if (cellText[0] == "")
                        {
                            setText = "";
                        }
                        else
                        {
                            setText = cellText[0];
                        }
                        sb.Append("<TD bgcolor='" + setColor + "'>"+ setText +"</TD>");

                    }
                    else if (valueTotal == "" && valueDiscount.Contains("/") && lapseValue !="")
                    {
                        if (cellColor.Length ==2)
                        {
                            setColor = cellColor[1];
                        }
                        else
                        {
                            setColor = "#FFFFFF";
                        }
                        if (cellText.Length ==2)
                        {
                            setText = cellText[1];
                        }
                        else
                        {
                            setText = "";
                        }
                        sb.Append("<TD bgcolor='" + setColor + "'>" + setText + "</TD>");
                    }
                    else
                    {
                        // Every other value is HTML-encoded before being written into the cell.
                        sb.Append("<TD>" + HttpUtility.HtmlEncode(valueTotal) + "</TD>");
                    }
                    
                }
                sb.Append("</TR>");
            }
            #endregion



            sb.Append("</table>");

            sb.Append("</body></html>");            
        }

       
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorFileUploadStatus_Excel.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // The override is cleared even when building the markup throws.
            System.Web.HttpContext.Current.Session["GeneratedOnDateTime"] = null;
        }
        return sb.ToString();
    }
  
    /// <summary>
    /// Wraps each session style in double quotes for use as an attribute value; a missing session
    /// entry gives an empty quoted string.
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }
   
}
