/*
 * Builds an availability report page: the user picks a row grouping and adds criterion/value
 * pairs, which are kept both in a list box and in a session DataTable keyed by display name.
 * Generating sorts those pairs and merges the values of each criterion into an IN list against
 * PCUSTOMER or PITEM, depending on whether the group applies to customers. It stores that WHERE
 * text under a user-and-time id, runs prAvailabilityAnalysis with that id and binds the result to
 * the grid. The result set, command text and readable criteria go into session, so the Excel
 * export and favourite buttons can reuse them on later postbacks. On first load, a DisplayRecent
 * query string replays a stored parameter string through the same generate path.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;

public partial class AvailabilityAnalysis : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Working reference to the session "grpList" table; it is reloaded from session in each
    /// handler because page fields do not survive between requests.
    /// </summary>
    private DataTable dataTable;
    private DataSet dsRow = new DataSet();
    private DataSet dsCriteria = new DataSet();
    private DataSet dsValue = new DataSet();
    private DataSet dtset = new DataSet();
    /// <summary>
    /// Receives the procedure's result sets; after generation it is also kept in Session["ds"] for
    /// the Excel export.
    /// </summary>
    private DataSet oDS = new DataSet();
    private string query, Criteria, strSelDivision = "", rptCriteria;
    String abc = "";
    private string execStmt = "";
    private string execStmtCriteria = "";
    /// <summary>
    /// Non-empty only during a first-load replay from DisplayRecent. A new page instance starts it
    /// as "" on every request, so ordinary clicks on Generate take the criteria-list path.
    /// </summary>
    private string RecentReportParameter = "";

    #region Page Load & Controller Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on the first request; on postbacks the controls and the session criteria table
        // keep their state.
        if (!Page.IsPostBack)
        {
            // Disabling the button in script blocks a double click; the appended postback
            // reference still submits the form, because a disabled button would not post back by
            // itself.
            btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
            btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());
            btnAddFavourite.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddFavourite, "").ToString());

            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
            txtAreaName.Attributes.Add("readonly", "readonly");
            txtAreaID.Text = "";

            try {
                query = "";
                // Row choices are groups that apply to customers or items, minus the listed
                // exclusions (ITEMSIZE included); the Parameter column becomes the value sent to
                // the procedure.
                query = "select ControlName,Parameter from reportcontrolmaster " +
                       "where controlid in(select distinct groupid from GROUPAPPLICABILITY " +
                       "where applicable in('CUSTOMER','ITEM') " +
                       "and groupid not in('ITEM','ITEMSIZE','DISTRIBUTOR','BRAND')) " +
                       "order by reportcontrolmaster.controlname";
                dsRow = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                ddlRow.DataSource = dsRow.Tables["Category"];
                ddlRow.DataTextField = "ControlName";
                ddlRow.DataValueField = "Parameter";
                ddlRow.DataBind();
                // Index 0 "NONE" is read in btnGenerate_Click as "no row grouping" and sent as an
                // empty string.
                ddlRow.Items.Insert(0, "NONE");

                query = "";
                // Same source as the row list, but ITEMSIZE stays available as a filter criterion.
                query = "select ControlName,Parameter from reportcontrolmaster " +
                              "where controlid in(select distinct groupid from GROUPAPPLICABILITY " +
                              "where applicable in('CUSTOMER','ITEM') and groupid not in('ITEM','DISTRIBUTOR','BRAND')) " +
                              "order by reportcontrolmaster.controlname";
                dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                ddlCriteria.DataSource = dsCriteria.Tables["Criteria"];
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "Parameter";
                ddlCriteria.DataBind();
                ddlCriteria.Items.Insert(0, "Select Criteria");

                // The table has columns criterion parameter, display name and value id, with Name
                // as primary key. That key lets btnRemoveCriteria_Click find a row by the list box
                // text, and a repeated name cannot be added twice.
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("AvailabilityGroupID", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] headerKeys = new DataColumn[1];
                headerKeys[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = headerKeys;
                Session["grpList"] = dataTable;

                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // Only the text after the last '_' of DisplayRecent is used as the record key;
                    // if several rows come back, the last one's values win.
                    OdbcDataReader myReader = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (myReader.Read())
                    {
                        lblRecentCriteria.Text = myReader["criteria"].ToString();
                        RecentReportParameter = myReader["parameter"].ToString();
                    }
                    // Generation is called directly, so the replayed parameter string is used
                    // while RecentReportParameter is still set for this request.
                    btnGenerate_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" AvailabilityAnalysis.aspx.cs :Page_Load", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Refills the value drop-down for the chosen criterion; AREA instead shows the read-only name
    /// box and link, and txtAreaID supplies its id.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try {
            ddlValue.Items.Clear();
           
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else
            {
                ddlValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;

                query = "";
                Criteria = ddlCriteria.SelectedValue.ToString();
                // A count above zero means the group applies to customers, so values come from
                // PCUSTOMER limited to the logged-in user's customers; otherwise they come from
                // PITEM.
                int iCount = CountCustomerGroups(Criteria);
                if (iCount > 0) {
                    // The criterion value is used as a column prefix, e.g. "G1" yields "select
                    // distinct G1ID as ID, G1 as Name", so each group's Parameter must match its
                    // column names.
                    query = "select distinct " + Criteria + "ID as ID," +
                            Criteria + " as Name from pcustomer inner join (select distinct customerid as custid from fnGetCustomersOnly('" + QuoteLiteral((string) Session["LoginId"]) + "')) as Customers on Customers.custid=pcustomer.customerid";
                }
                else {
                    // When a division is selected, item values are limited to that item type; an
                    // empty selection means all types.
                    if (Session["SelDevision"].ToString() == "") {
                        strSelDivision = "";
                    }
                    else {
                        strSelDivision = "where itemtypeid='" + QuoteLiteral(Session["SelDevision"].ToString()) + "'";
                    }
                    query = "select distinct " + Criteria + "ID as ID," +
                          Criteria + " as Name from pitem " + strSelDivision;
                }
                dsValue = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Value", query);
                ddlValue.DataSource = dsValue.Tables["Value"];
                ddlValue.DataTextField = "Name";
                ddlValue.DataValueField = "ID";
                ddlValue.DataBind();
                // "Select Value" at index 0 acts as the no-choice marker checked in
                // btnAddCriteria_Click.
                ddlValue.Items.Insert(0, "Select Value");
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" AvailabilityAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged", ex.ToString());
        }
    }

    /// <summary>
    /// Adds one criterion/value pair both to the visible list and to the session table. The list
    /// text and the Name column are built identically, "Criterion:  Value" with two spaces, so
    /// removal can match them.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try {
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                // AREA rows need an id in txtAreaID; nothing is added while it is empty.
                if (txtAreaID.Text != "")
                {
                    lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                    dataTable = (DataTable)Session["grpList"];
                    DataRow dr = dataTable.NewRow();
                    dr["AvailabilityGroupID"] = ddlCriteria.SelectedValue.ToString();
                    dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                    dr["id"] = txtAreaID.Text;
                    dataTable.Rows.Add(dr);
                    Session["grpList"] = dataTable;
                }
            }
            else
            {
                // The pair is skipped when it is already listed or when either drop-down still
                // shows its placeholder.
                if ((lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null) && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
                {
                    lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                    dataTable = (DataTable)Session["grpList"];
                    DataRow dr = dataTable.NewRow();
                    dr["AvailabilityGroupID"] = ddlCriteria.SelectedValue.ToString();
                    dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                    // The value's ID becomes the third column, which btnGenerate_Click places
                    // inside the IN list.
                    dr["id"] = ddlValue.SelectedValue.ToString();
                    dataTable.Rows.Add(dr);
                    Session["grpList"] = dataTable;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AvailabilityAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }

    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            // The list text equals the Name primary key, so Find returns the matching row.
            DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            dataTable.Rows.Remove(dr);
            Session["grpList"] = dataTable;
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Runs when the list has at least one criterion or a replayed parameter string exists;
    /// otherwise it only sets the error label.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        string sConn = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection myConn = new OdbcConnection(sConn);
        int iCount = 0;
        foreach (ListItem lstCri in lstCriteria.Items)
        {
            string cri = lstCri.Text;
            iCount = iCount + 1;
        }

        if (iCount > 0 || RecentReportParameter != "")
            {
                string companyID = "";
                string companyName = "";
                string areaID = "";
                string areaName = "";
                string customerID = "";
                string customerName = "";
                string itemID = "";
                string itemName = "";
                string webCriteria = "";
                // webCriteria collects "<table>.<criterion>ID IN(...) AND " clauses; rptCriteria
                // collects a readable summary of the same choices.
                webCriteria = "WHERE ";
                dataTable = (DataTable)Session["grpList"];
                
                try
                {
                    string rptRow = "";
                    if (ddlRow.SelectedIndex == 0)
                    {
                        rptRow = "";
                    }
                    else
                    {
                        rptRow = ddlRow.SelectedValue.ToString();
                    }

                    if (Session["SelDevision"].ToString() == "")
                    {
                        webCriteria = "WHERE ";
                        rptCriteria = "ITEMTYPE: ALL,";
                    }
                    else
                    {
                        // Values are wrapped in double quotes, so embedded double quotes are
                        // doubled by QuoteDoubleLiteral.
                        webCriteria = "WHERE PITEM.ITEMTYPEID=\"" + QuoteDoubleLiteral(Session["SelDevision"].ToString()) + "\" AND ";
                        rptCriteria = "ITEMTYPE: " + Session["Division"].ToString() + ",";
                    }

                    // Sorting by criterion then name puts every value of one criterion next to
                    // each other, which the flush-on-change logic below relies on.
                    DataRow[] foundRows = dataTable.Select(null, "AvailabilityGroupID ASC,Name ASC");

                    // GetUpperBound(0) is the last index; an empty table gives -1 and the loop is
                    // skipped.
                    for (int i = 0; i <= foundRows.GetUpperBound(0); i++)
                    {
                        //Check if available criteria is a customer type criteria
                        Criteria = foundRows[i][0].ToString();
                        int iCount1 = CountCustomerGroups(Criteria);
                        if (iCount1 > 0)
                        {
                            // When a different customer criterion starts, the previous one is
                            // flushed. The trailing ", " is cut, e.g. "\"3\", \"5\", " becomes
                            // "\"3\", \"5\"", giving "PCUSTOMER.G1ID IN(\"3\", \"5\") AND ", and
                            // the accumulators are reset.
                            if (customerID != Criteria && customerID != "") {
                                customerName = customerName.Substring(0, customerName.Length - 2);
                                webCriteria = webCriteria + "PCUSTOMER." + customerID + "ID IN(" + customerName + ") AND ";
                                rptCriteria = rptCriteria + companyName + "," ;
                                companyID = "";
                                customerName = "";
                                companyName = "";
                            }
                            // Each value id is appended double-quoted with ", " after it; the
                            // final separator is trimmed at flush time.
                            customerName = customerName + "\"" + QuoteDoubleLiteral(foundRows[i][2].ToString()) + "\", ";

                            int foundPlace1;

                            foundPlace1 = companyID.IndexOf("\"" + Criteria + "\"");
                            if (foundPlace1 != 0) {
                                companyID = companyID + "\"" + foundRows[i][0].ToString() + "\", ";
                            }

                            // The branch depends on whether companyName starts with the criterion
                            // value and ": ". If it does not (always true for an empty string,
                            // where IndexOf gives -1), the full display name plus "," is appended;
                            // otherwise the prefix is stripped.
                            foundPlace1 = companyName.IndexOf(Criteria + ": ");
                            if (foundPlace1 != 0)
                            {
                                companyName = companyName + foundRows[i][1].ToString() + ",";
                            }
                            else
                            {
                                companyName = companyName + foundRows[i][1].ToString().Replace(Criteria + ": ", "") + ", ";
                            }


                            // Remembering the current customer criterion lets the next row detect
                            // a change; customer and item criteria are tracked separately, so they
                            // may interleave in sort order.
                            customerID = Criteria;
                        }
                        else
                        {
                            // Item-side counterpart of the customer flush, producing
                            // "PITEM.<criterion>ID IN(...) AND " clauses.
                            if (itemID != Criteria && itemID != "")
                            {
                                itemName = itemName.Substring(0, itemName.Length - 2);
                                webCriteria = webCriteria + "PITEM." + itemID + "ID IN(" + itemName + ") AND ";
                                rptCriteria = rptCriteria + areaName + ",";
                                areaID = "";
                                itemName = "";
                                areaName = "";
                            }

                            itemName = itemName + "\"" + QuoteDoubleLiteral(foundRows[i][2].ToString()) + "\", ";

                            int foundPlace1;

                            foundPlace1 = areaID.IndexOf("\"" + Criteria + "\"");
                            if (foundPlace1 != 0)
                            {
                                areaID = areaID + "\"" + foundRows[i][0].ToString() + "\", ";
                            }

                            foundPlace1 = areaName.IndexOf(Criteria + ": ");
                            if (foundPlace1 != 0)
                            {
                                areaName = areaName + foundRows[i][1].ToString() + ",";
                            }
                            else
                            {
                                areaName = areaName + foundRows[i][1].ToString().Replace(Criteria + ": ", "") + ", ";
                            }

                            itemID = Criteria;
                        }
                    }

                    // Flushes the last customer criterion, which the loop only emits when a
                    // different criterion follows.
                    if (customerName != "")
                    {
                        customerName = customerName.Substring(0, customerName.Length - 2);
                        webCriteria = webCriteria + "PCUSTOMER." + customerID + "ID IN(" + customerName + ") AND ";
                        rptCriteria = rptCriteria + companyName + ",";
                    }

                    if (itemName != "")
                    {
                        itemName = itemName.Substring(0, itemName.Length - 2);
                        webCriteria = webCriteria + "PITEM." + itemID + "ID IN(" + itemName + ") AND ";
                        rptCriteria = rptCriteria + areaName + ",";
                    }

                    // Cuts the trailing "AND " from the last clause. If nothing was added, the
                    // text stays "WHERE ".
                    if (webCriteria != "WHERE ")
                    {
                        webCriteria = webCriteria.Substring(0, webCriteria.Length - 4);
                    }

                    // Removing all spaces and then the last two characters turns "ITEMTYPE:
                    // ALL,G1:  V1,," into "ITEMTYPE:ALL,G1:V1".
                    rptCriteria = rptCriteria.Replace(" ", "");
                    rptCriteria = rptCriteria.Substring(0, rptCriteria.Length - 2);
                    // Kept in session for the favourite report title built in
                    // btnAddFavourite_Click.
                    Session["rptCriteria"] = rptCriteria;

                    string RandomNumber;
                    DateTime now = DateTime.Now;
                    DateTime stampTime = DateTime.Parse(now.ToString());
                    // The id is the user id plus a "yyyyMMMddhhmmss" stamp with 12-hour hours; the
                    // WHERE text is stored under it, and the same id is passed as the procedure's
                    // third argument below.
                    RandomNumber = Convert.ToString(stampTime.ToString("yyyyMMMddhhmmss"));
                    string TimeStampId = Session["UserId"] + RandomNumber;
                    genObj.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], TimeStampId, webCriteria);

                    string myStmt;

                    // A replay uses the stored argument string as is and records no new
                    // recent-report entry.
                    if (RecentReportParameter != "")
                    {
                        myStmt = "exec prAvailabilityAnalysis " + RecentReportParameter;
                        lblErrorMessage.Text = "";
                    }
                    else
                    {
                        lblRecentCriteria.Text = "";
                       
                        // The three procedure arguments are user id, row grouping ("" for NONE)
                        // and the time-stamp id, each single-quoted with embedded quotes doubled.
                        execStmt = "'" + QuoteLiteral(Convert.ToString(Session["UserId"])) + "', '" + QuoteLiteral(rptRow) + "', '" + QuoteLiteral(TimeStampId) + "'";
                        execStmtCriteria = "ROW:" + rptRow + " " + rptCriteria;

                        Session["ProcedureName"] = "prAvailabilityAnalysis";
                        string subMenu = Session["SubMenu"].ToString();

                        // Records this run as a recent report with its argument string and
                        // readable criteria, under the procedure name joined to the sub-menu by
                        // '_'.
                        genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                            "0", Session["ProcedureName"] + "_" + subMenu, execStmt, execStmtCriteria, "");

                        myStmt = "exec prAvailabilityAnalysis " + execStmt;
                    }

                    OdbcCommand myCommand = new OdbcCommand();
                    myCommand.Connection = myConn;
                    myCommand.CommandText = myStmt;
                    // A timeout of 0 lets the procedure run with no time limit.
                    myCommand.CommandTimeout = 0;
                    OdbcDataAdapter oAdapter = new OdbcDataAdapter();
                    oAdapter.SelectCommand = myCommand;
                    DateTime dt = DateTime.Now;
                    string time1 = DateTime.Now.ToString("T");
                    // Fill opens the closed connection for the call and closes it afterwards; the
                    // finally block closes it only if it was still open.
                    oAdapter.Fill(oDS);
                    Session["ds"] = oDS;
                    DateTime dt1 = DateTime.Now;
                    // Elapsed time is the difference of the times of day, logged below as
                    // hours:minutes:seconds.
                    TimeSpan timeDifference = DateTime.Now.TimeOfDay - dt.TimeOfDay;
                    dgReportGrid.DataSource = oDS;
                    dgReportGrid.DataBind();

                    btnExportExcel.Enabled = true;
                    btnAddFavourite.Enabled = true;
                    // Writes a comma-separated usage line, so commas inside the criteria are
                    // turned into spaces first.
                    exp.WriteToReportLog("Availability Analysis," + Session["UserName"].ToString() + "," + DateTime.Now.Date + "," + ddlRow.SelectedItem.Text + ",,," + rptCriteria.Replace(',', ' ') +
                        "," + time1 + "," + dt1.ToString("T") + "," + DateTime.Now.ToString("T") + "," + timeDifference.Hours + ":" + timeDifference.Minutes + ":" + timeDifference.Seconds);
                    // The executed command text is kept for btnAddFavourite_Click.
                    Session["strCmd"] = myStmt;
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("AvailabilityAnalysis.aspx.cs :btnGenerate_Click()", ex.ToString());
                }
                finally
                {
                    if (myConn.State == ConnectionState.Open)
                    {
                        myConn.Close();
                    }
                }
            }
            else {
                lblErrorMessage.Text = "Please add valid entry in Rows.";
            }
    }

    /// <summary>
    /// Writes the last generated result set from Session["ds"] to a per-user, time-stamped .xls
    /// file under Session["EXCELPATH"], then opens it in a new browser window.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string attachment = (string)Session["UserName"] + "_AvailabilityAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        bool IsRotate = true;
        string RptName = "Availability Analysis";
        string strData = "";


        string path = string.Empty;

        path = Session["EXCELPATH"].ToString() + attachment;

        // An existing file of the same name is deleted first, so AppendText below creates a new
        // file rather than appending to old content.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        strData = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], RptName, "","", "", (DataSet)Session["ds"], IsRotate, true);
        System.IO.StreamWriter excelDoc;

        excelDoc = File.AppendText(path);


        excelDoc.WriteLine(strData);
        excelDoc.Close();

        // Session["IsExcel"] decides whether the written file is passed to SaveAsExcel for
        // conversion.
        bool g_bIsExceel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (g_bIsExceel) { genObj.SaveAsExcel(path); }

        // The window opens the attachment name only, relative to the current page URL.
        string appPath = "<script language=JavaScript>window.open('" + attachment + "','Availability Analysis','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The fixed key registers the script at most once per request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", appPath);
        }
        
    }

    /// <summary>
    /// Opens the add-favourite page in a popup, passing a title built from the session criteria and
    /// a time-stamp id. The last executed command is stored in session under "selection" plus that
    /// same id.
    /// </summary>
    protected void btnAddFavourite_Click(object sender, EventArgs e)
    {
        string strControlID = "531";
        string strCriteria = "";
        string strSelection, strSelection1;
        string ReportTitle = "Availability Analysis For " + ((string)Session["rptCriteria"]).Replace(',', ' ');
        string RandomNumber;
        DateTime now = DateTime.Now;
        DateTime stampTime = DateTime.Parse(now.ToString());
        RandomNumber = Convert.ToString(stampTime.ToString("yyyyMMMddhhmmss"));

        string TimeStampId = Session["UserId"] + RandomNumber;
        Session["fvrowGrp" + TimeStampId] = "";
        
        strSelection1 = "";
        strCriteria = "WISE: " + "CRITERIA:";
        Session["strSql"] = "";

        // The command is wrapped in double quotes and its single quotes are turned into double
        // quotes, e.g. exec p 'a' becomes "exec p "a"".
        strSelection = "\"" + ((string)Session["strCmd"]) + "\"";
        strSelection = strSelection.Replace("'", "\"");
        Session["selection" + TimeStampId] = strSelection;
        string strScript = "<Script language=javascript>" +
             "mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");mywin.location.href=\"" + "AddFavouriteReport.aspx?ControlId=" + strControlID + "&RptTitle=" + ReportTitle + "&" + "selection='" + strSelection1 + "'&" + "ReportHead=" + strCriteria + "&ID=" + TimeStampId + "\";mywin.focus();</script>";

        // The script is written straight into the response ahead of the page markup, so the popup
        // opens when the response loads.
        Response.Write(strScript);

    }

    /// <summary>
    /// Returns how many GROUPAPPLICABILITY rows mark the group as applying to CUSTOMER; callers
    /// treat any count above zero as a customer criterion.
    /// </summary>
    private int CountCustomerGroups(string groupId)
    {
        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand("select count(groupid) from GROUPAPPLICABILITY where applicable in('CUSTOMER') and GroupId = ?", conn))
        {
            // ODBC binds parameters by position to the "?" marker, so only the order matters, not
            // the name.
            cmd.Parameters.AddWithValue("@GroupId", groupId);
            conn.Open();
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// Doubles single quotes for use inside a single-quoted SQL literal, e.g. a'b becomes a''b;
    /// null becomes "".
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Doubles double quotes for values placed between double quotes in the WHERE text, e.g. a"b
    /// becomes a""b; null becomes "".
    /// </summary>
    private static string QuoteDoubleLiteral(string value)
    {
        return value == null ? "" : value.Replace("\"", "\"\"");
    }

    #endregion Page Load & Controller Events
}
