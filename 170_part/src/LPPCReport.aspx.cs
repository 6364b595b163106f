/*
 * Serves a report page where the user picks a date range, area, division, user, customer classes
 * and reporting unit, then runs the stored procedure prLPPCReport and shows the result in a paged
 * grid. Page_Load fills the filter controls from the database on the first request only, then
 * calls Reset to set defaults. btSearch_Click checks the dates, runs the procedure and keeps the
 * result DataSet in Session["LPPCReport"]. The paging handlers and btnExcel_Click read that same
 * session entry, so they have data only after a search has run. Column names holding "_to_" are
 * shown as stacked from/to ranges both in the grid header (NewRenderMethod) and in the Excel
 * export (Export_Master_Excel), and both split them with FirstString and LastString.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

//---Reference For Data Base 
using System.Data.Odbc;
using CLDropDown;
using CLassMaster;
using CLImport;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Configuration;

public partial class LPPCReport : System.Web.UI.Page
{


    #region Variables

    /// <summary>
    /// Writes exceptions and trace messages to the application log. Every handler here reports its
    /// errors through this object instead of letting them reach the user.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared data helper used for scalar lookups, queries that fill drop-downs, and saving the
    /// recent-report entry.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Created anew from the configured connection string on every request in Page_Load. Any
    /// handler that opens it must also close it.
    /// </summary>
    OdbcConnection odbcConn;
    String query = String.Empty;
    String AreaId = string.Empty;
    String UserId = string.Empty;

    DataSet ds = new DataSet();
    String execStmt = String.Empty;

    string strDivision = "";

    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    string controlID = string.Empty;
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;

    /// <summary>
    /// Receives the procedure result in btSearch_Click. Because the page object is new on each
    /// request, the result survives postbacks only through Session["LPPCReport"].
    /// </summary>
    DataSet dsResult = new DataSet();

    #endregion Variables

    string strItemClassification = string.Empty;
    int Colno;
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    DataTable dtCustClassValue = new DataTable();

    /// <summary>
    /// Column-grouping text checked by the Excel header code. When it names BRAND, BRANDALIAS,
    /// ITEMALIAS or ITEM, the text before a "~" in a column name is cut off.
    /// </summary>
    public string colGroup = "";
    /// <summary>
    /// Builds the connection on every request, but fills the filter lists only on the first request
    /// so that postbacks keep the user's selections. Any exception, including a missing session
    /// key, is logged and the page still renders.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            string strConn;
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            odbcConn = new OdbcConnection(strConn);

            if (!Page.IsPostBack)
            {
                // Opened by hand because the OdbcCommand and OdbcDataAdapter below both use this
                // connection. It is closed again once the distributor list is bound.
                odbcConn.Open();

                string strUserName = (string)Session["LoginId"];

                OdbcCommand odbcComman = new OdbcCommand("select AreaId from UserMaster where id=?", odbcConn);
                odbcComman.Parameters.AddWithValue("@id", strUserName ?? "");

                string AreaId = (string)odbcComman.ExecuteScalar();

                // Throws if the session key is absent, and the catch below then logs it. Double
                // quotes in the stored criteria become single quotes, so the text can be appended
                // as a SQL WHERE clause on Pitem.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strDivision = strDivision + " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }

                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strDivision + " order by name";

                ddlDivision.DataSource = Customerdivsalesman.FillDropDown(strConn, query, "subgroupmaster");
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataValueField = "id";
                ddlDivision.DataBind();
                // The prompt item takes index 0 and has no separate value. Its text is the label
                // minus its last two characters, so a label such as "Division :" gives "Select
                // Division". A label shorter than two characters would throw.
                ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));


                // Lists distributors in any area whose AreaParentId contains one of the logged-in
                // user's mapped area ids, using a LIKE match. Inactive distributors get "
                // (CLOSED)" after the trimmed name so they stay selectable but are marked.
                query = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";

                OdbcDataAdapter daDistributor = new OdbcDataAdapter(query, odbcConn);
                // ODBC binds "?" placeholders by position, not by name, so the parameter name here
                // only labels the value.
                daDistributor.SelectCommand.Parameters.AddWithValue("@LoginId", Convert.ToString(Session["LoginId"]));
                DataSet dsDistributor = new DataSet();

                daDistributor.Fill(dsDistributor, "Distributor");

                ddlDistributor.DataSource = dsDistributor.Tables["Distributor"].DefaultView;
                ddlDistributor.DataTextField = "name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));


                odbcConn.Close();


                // Doubles each single quote so the user id cannot end the quoted SQL literals
                // built below. A null login becomes an empty string.
                string strSafeUserName = (strUserName ?? "").Replace("'", "''");
                string strSQL = " select type from USERMASTER where id='" + strSafeUserName + "'";

                string strAreaLevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

                // A user type of "6" picks users from the organization tree. These are users in
                // the logged-in user's mapped areas whose parent is not itself in those areas,
                // which gives the top-level users of that area set. Any other type lists the
                // user's children from fnGetUserChildren.
                if (strAreaLevel == "6")
                {
                    strSQL = "select UserId as Id,Name from puser where userid in(select userid from ORGANIZATIONTREE where " +
                          "userid in (select UserId from PUSER where Areaid in(select areaid " +
                          "from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strSafeUserName + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and " +
                          "ParentId not in (select UserId from PUSER where Areaid in(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strSafeUserName + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%'))) order by name";
                }
                else
                {
                    strSQL = "SELECT USERMASTER.NAME, USERMASTER.ID FROM USERMASTER WHERE USERMASTER.ID " +
                             "IN (SELECT USERCODE FROM fnGetUserChildren('" + strSafeUserName + "'))  order by Name";
                }

                ddlUser.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
                ddlUser.DataTextField = "Name";
                ddlUser.DataValueField = "id";
                ddlUser.DataBind();
                ddlUser.Items.Insert(0, "Select " + lblUser.Text.Substring(0, lblUser.Text.Length - 2));

              

                string strQtyUOM, strBasicUOM;
                // Reads the default reporting unit from Settings so it can be preselected once the
                // unit list is bound.
                strQtyUOM = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                                                      "select Name from Settings  where id='DefaultUOM'");

                DataSet dsVQ = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                                                      "UOMMaster",
                                                      "select ID,UOMDescription from UOMMaster");

                // Binds and preselects only when the query returned a table. If strQtyUOM does not
                // match any item ID, setting SelectedValue throws, and the outer catch logs the
                // error.
                if (dsVQ.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = dsVQ;
                    ddlValueQty.DataTextField = "UOMDescription";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    ddlValueQty.SelectedValue = strQtyUOM;
                }


                strSQL = "select distinct CustomerClassId,CustomerClass from Pcustomer";
                DataSet dsCustomerClass = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSQL);

                chkCustomerClass.DataSource = dsCustomerClass;
                chkCustomerClass.DataTextField = "CustomerClass";
                chkCustomerClass.DataValueField = "CustomerClassId";
                chkCustomerClass.DataBind();

                // Client-side handlers on the "all" checkbox and the list keep the two in step.
                // Checking "all" checks every class, and clicking a class clears "all".
                chkAllCustomerClass.Attributes["onclick"] = "checkCustomerClass();";
                chkCustomerClass.Attributes["onclick"] = "UncheckALLCustomerClass();";

                // Sets the default dates and empties the grid after the lists are bound. Reset
                // sets SelectedIndex 0 on the lists, which relies on each list having at least one
                // item.
                Reset();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LPPCReport.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Checks the date range, gathers the filter values, saves a recent-report entry and runs
    /// prLPPCReport. The result is bound to the grid and stored in session for paging and export.
    /// Any exception is logged and shown as a generic message.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            string strProductId;
            string CustomerClass = string.Empty;
            string CustomerClassText = string.Empty;
            string strDistributorId = "";
            string strDivisionId = "";
            string strUserId = "";
            // Both dates are parsed before the emptiness check below. An unparsable or blank date
            // throws, and the catch then shows the generic error message.
            DateTime fromDate = Convert.ToDateTime(txtFromDate.Text);
            DateTime toDate = Convert.ToDateTime(txtToDate.Text.Trim());
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                if (fromDate <= toDate)
                {
                    TimeSpan n = toDate - fromDate;
                    double days = n.TotalDays;
                    // TotalDays counts whole-day differences, so the 1st to the 31st of a month
                    // gives 30 and is accepted, while a span of 31 days or more is rejected.
                    if (days<31)
                    {
                        // A unit value of "0" means no reporting unit, and the procedure then
                        // receives an empty string.
                        if (ddlValueQty.SelectedItem.Value != "0")
                            strProductId = ddlValueQty.SelectedItem.Value;
                        else
                            strProductId = "";


                        // Builds a comma-separated list of quoted values and a matching list of
                        // display texts for the checked classes. For example, checking A and B
                        // gives 'A','B', with a trailing comma that is trimmed below.
                        foreach (ListItem chkItem in chkCustomerClass.Items)
                        {
                            if (chkItem.Selected)
                            {
                                CustomerClass = CustomerClass + "'" + chkItem.Value + "',";
                                CustomerClassText = CustomerClassText + "'" + chkItem.Text + "',";
                            }
                            
                        }

                        // When classes are checked, the trailing comma is dropped and the display
                        // text is kept in ViewState for the export criteria line. The value list
                        // is then wrapped in double quotes. With none checked, the value is just
                        // two double quotes, which becomes an empty string once the outer quotes
                        // are removed.
                        if (!string.IsNullOrEmpty(CustomerClass))
                        {
                            CustomerClass = CustomerClass.Substring(0, CustomerClass.Length - 1);
                            CustomerClassText = CustomerClassText.Substring(0, CustomerClassText.Length - 1);
                            ViewState["ExportCustomerClass"] = CustomerClassText;
                            CustomerClass = "\"" + CustomerClass + "\"";
                        }
                        else
                        {
                            CustomerClass = "\"\"";
                        }

                        OdbcDataAdapter da = new OdbcDataAdapter();
                        odbcConn.Open();


                        // A non-empty RecentReportParameter means a saved argument list is being
                        // rerun. In that case it is appended to the EXEC text as it stands, and
                        // the criteria and recent-report steps are skipped.
                        if (RecentReportParameter != "")
                        {
                            da = new OdbcDataAdapter("EXEC [prLPPCReport] " + RecentReportParameter, odbcConn);
                        }
                        else
                        {
                            if (Session["SelDevision"].ToString() != "")
                            {
                                // The selected item types are placed in double quotes. Those
                                // quotes act as string delimiters only because the EXEC below
                                // turns QUOTED_IDENTIFIER off.
                                strItemClassification = " pitem.itemtypeid in(\"" + Session["SelDevision"].ToString() + "\") ";

                            }
                            else
                            {
                                strItemClassification = "";
                            }

                            // Index 0 is the "Select ..." prompt, so only a real choice sets the
                            // division or user filter. Otherwise an empty string is passed.
                            if (ddlDivision.SelectedIndex > 0)
                            {
                                strDivisionId = ddlDivision.SelectedValue.ToString();
                            }
                            if (ddlUser.SelectedIndex > 0)
                            {
                                strUserId = ddlUser.SelectedValue.ToString();
                            }

                            lblRecentCriteria.Text = "";

                            // Text form of the arguments, saved with the recent-report entry so
                            // the report can be listed and described later. It is not the command
                            // that actually runs.
                            execStmt =  "'" + (string)Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "','" + strItemClassification + "','" + txtAreaID.Text + "','" + strDistributorId + "','" + strDivisionId + "','" + ddlActive.SelectedValue.ToString() + "','" + strUserId + "," + CustomerClass + "," + strProductId + "'";

                            if (txtAreaName.Text.Trim() != "")
                                execStmtCriteria = "Area:" + txtAreaName.Text;

                            execStmtCriteria = execStmtCriteria + " From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;

                            Session["ProcedureName"] = "prLPPCReport";

                            string SubName = Session["SubMenu"].ToString();

                            // Records this run under the page heading and the key "prLPPCReport_"
                            // plus the current sub-menu name, together with the argument text and
                            // a readable criteria line.
                            genObj.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(Path.GetFileName(this.Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + SubName, execStmt, execStmtCriteria, "");

                            // With QUOTED_IDENTIFIER off, SQL Server reads the double-quoted text
                            // in the item classification and customer class values as string
                            // literals. The ten placeholders bind by position, so the AddWithValue
                            // calls must stay in this order.
                            da = new OdbcDataAdapter(" set quoted_identifier off  EXEC prLPPCReport ?,?,?,?,?,?,?,?,?,?", odbcConn);
                            da.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
                            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
                            da.SelectCommand.Parameters.AddWithValue("@ItemClassification", strItemClassification);
                            da.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                            da.SelectCommand.Parameters.AddWithValue("@DivisionId", strDivisionId);
                            da.SelectCommand.Parameters.AddWithValue("@Active", ddlActive.SelectedValue.ToString());
                            da.SelectCommand.Parameters.AddWithValue("@SelectedUserId", strUserId);
                            // Strips the outer double quotes added above. For example, "'A','B'"
                            // passes 'A','B', and the empty case "" passes an empty string.
                            da.SelectCommand.Parameters.AddWithValue("@CustomerClass", CustomerClass.Substring(1, CustomerClass.Length - 2));
                            da.SelectCommand.Parameters.AddWithValue("@ReportingUOM", strProductId);
                        }
                        
                        // Returns to the first page so a shorter new result is not shown at a page
                        // index that no longer exists.
                        dgReport.CurrentPageIndex = 0;
                        // A timeout of zero lets the procedure run with no time limit.
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(dsResult);


                        dgReport.DataSource = dsResult;
                        dgReport.DataBind();

                        // The pager links appear only when the grid has rows. Reset hides them
                        // again.
                        if (dgReport.Items.Count > 0)
                        {
                            navigatorSetting(true);
                        }
                        // Kept in session because the paging handlers and the Excel export rebind
                        // from this copy without querying again.
                        Session["LPPCReport"] = dsResult;
                        btnExcel.Enabled = true;

                        if (odbcConn.State == ConnectionState.Open)
                        {
                            odbcConn.Close();
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = " Number of days between FromDate and ToDate Must be less than 31 Days ";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LPPCReport.aspx.cs :btnSearch_Click()", ex.ToString());
            lblErrorMsg.Text = "Error while Generating Report.";
        }
    }

    protected void btReset_Click(object sender, System.EventArgs e)
    {
        Reset();
    }

    /// <summary>
    /// Sends the last search result as a file with an .xls name. The file body is the HTML built by
    /// Export_Master_Excel, which Excel can open. The header text names the date range, area,
    /// reporting unit and customer classes.
    /// </summary>
    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        try
        {
            string strUserName = (string)Session["UserName"];
            string strFileName = "_LPPCReport_";
            string myPath, strPath;
            strPath = (string)Session["excelPath"];
            string strCriteria;
            // The file name is the user name, "_LPPCReport_" and the current time in
            // yyyyMMMddhhmmss format. The hh part is a 12-hour clock.
            myPath = strUserName + strFileName + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strCriteria = string.Empty;
            strCriteria = strCriteria + "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text + " ";
            if (txtAreaName.Text.Trim() != "")
                strCriteria = strCriteria + ",Area:" + txtAreaName.Text;
            if (ddlValueQty.SelectedItem.Value != "0")
                strCriteria = strCriteria + " ReportingUOM:" + ddlValueQty.SelectedItem.Text;

            if (ViewState["ExportCustomerClass"] != null)
                strCriteria = strCriteria + " For  Customer Classification : " + ViewState["ExportCustomerClass"].ToString();
            // Clears any page output already buffered so that only the export reaches the browser,
            // sent as an attachment.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + myPath);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            string strData;

            // Passes the session result with both flags set to true, so the export takes the
            // branches that format headers and highlight total rows.
            strData = Export_Master_Excel(((string)Session["CompName"]), " LPPC Report", "", "", strCriteria, (DataSet)Session["LPPCReport"], true, true);

            Response.Write(strData);
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("LPPCReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    /// <summary>
    /// Writes a script block into the response that opens the area tree in a popup window. The
    /// user's area and the chosen area are URL-encoded, and the whole URL is then encoded for use
    /// inside the single-quoted JavaScript string.
    /// </summary>
    protected void MyLnkButton_Click(object sender, System.EventArgs e)
    {
        string strUrl = "ViewAreaTreeImage.aspx?parentName=LPPCReport&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) +
            "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        string open = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strUrl) + "';mywin.focus();</script>";
        Response.Write(open);
    }

    /// <summary>
    /// Puts every filter back to its default, empties the grid, disables the export and hides the
    /// pager.
    /// </summary>
    private void Reset()
    {

        chkAllCustomerClass.Checked = false;
        chkCustomerClass.ClearSelection();
        ddlDistributor.SelectedIndex = 0;
        ddlDivision.SelectedIndex = 0;
        ddlUser.SelectedIndex = 0;
        dgReport.DataSource = null;
        dgReport.DataBind();
        txtAreaName.Text = String.Empty;
        txtAreaID.Text = String.Empty;
        btnExcel.Enabled = false;
        dgCenterNav.Visible = false;
        // The default range is the first to the last day of the current month. A 31-day month
        // gives a 30-day difference, which still passes the less-than-31 check in btSearch_Click.
        DateTime date = DateTime.Today;
        int monthtDays = DateTime.DaysInMonth(date.Year, date.Month);
        lblErrorMsg.Text = "";
        DateTime firstDayofmonth = new DateTime(date.Year, date.Month, 1);
        DateTime lastDayofmonth = new DateTime(date.Year, date.Month, monthtDays);
        txtFromDate.Text = (firstDayofmonth.ToString("dd-MMM-yyyy"));
        txtToDate.Text = (lastDayofmonth.ToString("dd-MMM-yyyy"));
        navigatorSetting(false);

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
    /// Rebinds the grid from the session copy at the page index carried by the command.
    /// CommandArgument must hold a boxed int, or the cast throws. The column count is also saved to
    /// Session["ColNo"].
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["LPPCReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Same steps as the left pager: page index from the command, data from Session["LPPCReport"],
    /// and the column count kept in session.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["LPPCReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Same steps as the other two pager handlers, for the right pager control.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["LPPCReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// Only the header row gets a custom renderer, so its cells can be drawn as stacked date
    /// ranges. Data rows render normally.
    /// </summary>
    protected void dgReport_ItemDataBound(Object sender, DataGridItemEventArgs e)
    {

        ListItemType type = e.Item.ItemType;
        if (type == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(NewRenderMethod);
        }
    }

    /// <summary>
    /// Renders the grid header as one table row. The first loop collects the from and to parts of
    /// every cell whose text contains "_to_", in order. The second loop writes each cell, but
    /// header positions 7 through 12 are filled from those lists in turn, not from their own text.
    /// Once the lists run out, those positions write nothing. Errors are only logged, so the header
    /// may then be missing.
    /// </summary>
    void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        string str = "";
        try
        {
            List<string> FromDate = new List<string>();
            List<string> ToDate = new List<string>();

            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod()", "In Try block");
            for (int x = 0; x < ctl.Controls.Count; x++)
            {
                TableCell tc = (TableCell)ctl.Controls[x];
                // For a header such as "01-Jan_to_07-Jan", FirstString gives "01-Jan" and
                // LastString gives "07-Jan".
                if (tc.Text.Contains("_to_"))
                {
                    str = FirstString(tc.Text);
                    FromDate.Add(str);
                    str = LastString(tc.Text);
                    ToDate.Add(str);
                }
            }

            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod() FromDate list count", FromDate.Count.ToString());
            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod() Todate list count", ToDate.Count.ToString());

            // Keeps both lists in ViewState so the parsed range boundaries stay with the page.
            ViewState["FromDate"] = FromDate;
            ViewState["ToDate"] = ToDate;

            int j = 0;

            str = "";
            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod()", " befor second for Loop in try block ");
            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod()  ", " after adding values to fromDate and Todate List ");
            for (int x = 0; x < ctl.Controls.Count; x++)
            {

                TableCell tc = (TableCell)ctl.Controls[x];
                if (x > 6 && x < 13)
                {
                    if (j < FromDate.Count && j < ToDate.Count)
                    {
                        str = str + "<td align=\"center\" style=\"width: 500px;\" class=\"ReportHeader DataGridFixedHeader\"  >" + FromDate[j] + " <br/>   TO   <br/>" + ToDate[j] + "</td>";
                        j++;
                    }
                }
                else
                {
                    str = str + "<td class=\"ReportHeader DataGridFixedHeader\">" + tc.Text + "</td>";
                }
            }
            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod()", " After second for Loop in try block ");



            str = "<tr>" + str + "</tr>";


            writer.Write(str);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("LPPCReport.aspx.cs :NewRenderMethod() ", Ex.ToString());
        }
    }
    /// <summary>
    /// Returns the text before the first underscore. For "A_to_B", the first underscore is at index
    /// 1, so the result is "A". Returns an empty string when there is no underscore or the text
    /// starts with one.
    /// </summary>
    public static string FirstString(string name)
    {
        int size = name.Length;
        int startIndex = name.IndexOf("_");
        int endIndex = name.LastIndexOf("_");
        if (startIndex > 0)
            return name.Substring(0, startIndex);
        else
            return "";
    }
    /// <summary>
    /// Returns the text after the last underscore. For "A_to_B", the last underscore is at index 4,
    /// so the result is "B". Returns an empty string when there is no underscore or the only one is
    /// at index 0.
    /// </summary>
    public static string LastString(string name)
    {
        int size = name.Length;
        int startIndex = name.LastIndexOf("_");
        if (startIndex > 0)
        {
            startIndex = startIndex + 1;
            return name.Substring(startIndex);
        }
        else
            return "";
    }


    /// <summary>
    /// Builds an HTML string with a title block, the criteria line, a header row and one row per
    /// data row for each table in oDS. Cell styles come from the session strings read by
    /// fetchExcelCss. If oDS has no tables, the result is an empty string. Only OdbcException is
    /// caught here, so other errors reach the caller's catch.
    /// </summary>
    public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder buffer = null;
        string strFromDate = "";
        string strToDate = "";
        CName = "";
        // Session breadcrumbs record how far the export got, so an error handler that reads them
        // can tell where it stopped.
        Session["ErrorLocation"] = "Export Class, Export To Text Function";
        Session["ErrorPosition"] = "Export Master Excel Function, Begin";

        try
        {
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            buffer = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The title cell spans every column of the first table. Its closing tags are
                // written inside the table loop below, when isColumnHeader is set.
                buffer.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int ColumnCount = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader)
                    {
                        buffer.Append("</TD></tr>");
                        buffer.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                        buffer.Append("</TD></tr>");
                        buffer.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelTitle.ToString() + ">" + WC);
                        buffer.Append("</TD></tr>");
                        buffer.Append("<tr><TD colspan=" + ColumnCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                        buffer.Append("</TD></tr></table>");
                        buffer.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        buffer.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)	// Loop For Columns
                        {

                            string strCol = oDS.Tables[k].Columns[j].ColumnName.ToString();
                            int intStrColLen = 0;
                            CLImport.TestMailImport objTestMail = new CLImport.TestMailImport();
                            var strColGrp = colGroup;
                            
                            // Applies the colGroup rule to names without a "-". For "X~Y" it keeps
                            // "Y", the text after the first "~".
                            if (!strCol.Contains("-") || !strCol.Contains("-"))                          
                            {

                                if(strColGrp != null){
                                if (strColGrp.Contains("BRAND") || strColGrp.Contains("BRANDALIAS") || strColGrp.Contains("ITEMALIAS") || strColGrp.Contains("ITEM"))
                                {
                                    if (strCol.Contains("~"))
                                    {
                                        intStrColLen = strCol.IndexOf("~");                                
                                        string outx = strCol.Substring(intStrColLen + 1);
                                        strCol = outx;
                                    }
                                }
                            }
                            }

                                                                                       
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    string strValue = oDS.Tables[k].Columns[j].ColumnName.ToString();
                                    int ststrVlue = 0;
                                    // Each ":{...}" segment in a header name becomes a "-", and a
                                    // leading "-" is dropped. Every remaining colon is then
                                    // removed. For example, "A:{x}B" becomes "A-B", and ":{x}B"
                                    // becomes "-B" and then "B".
                                    if (strValue.IndexOf(":{") >= 0)
                                    {
                                        string outx2 = "";
                                        while (strValue.IndexOf(":{") >= 0)
                                        {
                                            intStrColLen = strValue.IndexOf("}");
                                            ststrVlue = strValue.IndexOf(":{");
                                            outx2 = strValue.Substring(ststrVlue, (intStrColLen + 1 - ststrVlue));

                                            strValue = strValue.Replace(outx2, "-");
                                            if (strValue.IndexOf("-") == 0)
                                            {
                                                intStrColLen = strValue.IndexOf("-");
                                                outx2 = strValue.Substring(intStrColLen + 1);
                                                strValue = outx2;                                     
                                            }
                                        }
                                        // Replace removes every colon in a single pass, so this
                                        // loop runs at most once.
                                        while (strValue.IndexOf(":") >= 0)
                                        {
                                            outx2 = strValue.Substring(strValue.IndexOf(":"), 1);

                                            outx2 = strValue.Replace(outx2, "");
                                            strValue = outx2;
                                        }

                                        buffer.Append("<td> " + strValue + " </td>");
                                    }
                                    else if (strValue.ToString().Contains("}"))
                                    {
                                        string outx = strValue.Substring(strValue.IndexOf('}'), strValue.Length - strValue.IndexOf('}'));
                                        buffer.Append("<td> " + outx.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        string str = strValue.ToString();
                                        int x = 0;
                                        // Plain names are written as they are. Names with "_to_"
                                        // become a stacked from/to range, like the on-screen
                                        // header.
                                        if (!str.Contains("_to_"))
                                        {
                                            buffer.Append("<td  > " + strValue.ToString() + " </td>");
                                        }
                                        else
                                        {
                                            strFromDate = FirstString(str);
                                            strToDate = LastString(str);
                                            buffer.Append("<td align=\"center\" style=\"width: 500px;\" class=\"ReportHeader DataGridFixedHeader\"  >" + strFromDate + " <br/>   TO   <br/>" + strToDate + "</td>");
                                            x++;
                                        }
                                    }
                                }
                            }
                            // The flag-off path writes raw column names and skips the "SL" column.
                            if (!isSrno)	// Not Resident
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                    {
                                        buffer.Append("<td> " + oDS.Tables[k].Columns[j].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                        }
                        buffer.Append("</tr>");
                    }

                    for (int l = 0; l <= oDS.Tables[k].Rows.Count - 1; l++)		// Loop For Rows
                    {
                        // Set when a cell reads GRANDTOTAL or AVAILABILITY on the paths where
                        // isColumnHeader is false. From then on, the remaining cells of that row
                        // are skipped.
                        bool recordCounter = false;
                        buffer.Append("<tr style = " + excelTD.ToString() + ">");

                        for (int m = 0; m <= oDS.Tables[k].Columns.Count - 1; m++)	// Loop For Columns
                        {
                            if (recordCounter != true)
                            {
                                // Tries int first and then double, so text like "12.5" counts as
                                // numeric. Numeric state controls the total styling below.
                                bool strCheckType = IsNumeric(oDS.Tables[k].Rows[l][m].ToString());

                                string str = "";

                                // For a title with "SALES SUMMARY", the session value
                                // SalesSubTotal names a column. If that column reads SUBTOTAL, the
                                // whole row is styled as a total.
                                if (ReportTitle.Trim().Contains("SALES SUMMARY"))
                                {
                                    string strSalesPerson = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (strSalesPerson == null || strSalesPerson == "")
                                        str = "";
                                    else
                                        str = oDS.Tables[k].Rows[l][strSalesPerson].ToString();
                                }

                                string strMax = oDS.Tables[k].Rows[l][m].ToString();

                                if (isSrno)	// If Resident
                                {
                                    if (isColumnHeader)	// If column header Row
                                    {
                                        // Total rows use the excelTotal style. Whole numbers have
                                        // the two-decimal number format removed from that style,
                                        // and text cells are switched from right to left
                                        // alignment.
                                        if (str == "SUBTOTAL" || strMax == "SUBTOTAL" || strMax == "GRANDTOTAL")
                                        {
                                            if (strCheckType)
                                            {
                                                if (oDS.Tables[k].Rows[l][m].ToString().Contains("."))
                                                {
                                                    buffer.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    buffer.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                buffer.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                            }
                                        }
                                        else if (strCheckType)
                                        {
                                            if (oDS.Tables[k].Rows[l][m].ToString().Contains("."))
                                            {
                                                buffer.Append("<td >" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                buffer.Append("<td >" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            // For text containing a colon, the whole value is kept
                                            // when the first colon is at position 14 or 15, or
                                            // when there is no ":{". Otherwise only the part after
                                            // the first colon is written.
                                            if (oDS.Tables[k].Rows[l][m].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[k].Rows[l][m].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[l][m].ToString().IndexOf(":") != 15)
                                                {
                                                    if (!oDS.Tables[k].Rows[l][m].ToString().Contains(":{"))
                                                    {
                                                        buffer.Append("<td align=left>" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");

                                                    }
                                                    else
                                                    {
                                                        buffer.Append("<td align=left>" + oDS.Tables[k].Rows[l][m].ToString().Substring(oDS.Tables[k].Rows[l][m].ToString().IndexOf(":") + 1) + "</td>");

                                                    }
                                                }
                                                else
                                                {
                                                    buffer.Append("<td align=left>" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[k].Rows[l][m].ToString().IndexOf("}") >= 0)
                                            {
                                                buffer.Append("<td align=left>" + oDS.Tables[k].Rows[l][m].ToString().Substring(oDS.Tables[k].Rows[l][m].ToString().IndexOf("}") + 1) + "</td>");

                                            }
                                            else
                                            {
                                                buffer.Append("<td align=left>" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                            }
                                        }

                                    }
                                }
                                if (isSrno && !isColumnHeader && oDS.Tables[k].Columns[m].ColumnName != "GRANDTOTAL")	// If Resident & not column header Row
                                {
                                    string strgrdtotal = oDS.Tables[k].Rows[l][m].ToString();
                                    if (strgrdtotal == "GRANDTOTAL" || strgrdtotal == "AVAILABILITY")
                                    {
                                        recordCounter = true;
                                    }
                                    else
                                    {
                                        buffer.Append("<td >" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                    }
                                }
                                if (!isSrno)	// If Not Resident
                                {
                                    if (isColumnHeader)	// If column header Row
                                    {
                                        if (oDS.Tables[k].Columns[m].ColumnName != "SL")
                                        {
                                            buffer.Append("<td >" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno && !isColumnHeader && oDS.Tables[k].Columns[m].ColumnName != "SL" && oDS.Tables[k].Columns[m].ColumnName != "GRANDTOTAL")	// If Not Resident & not column header Row
                                {
                                    string strgrdtotal = oDS.Tables[k].Rows[l][m].ToString();
                                    if (strgrdtotal == "GRANDTOTAL" || strgrdtotal == "AVAILABILITY")
                                    {
                                        recordCounter = true;
                                    }
                                    else
                                    {
                                        buffer.Append("<td >" + oDS.Tables[k].Rows[l][m].ToString() + "</td>");
                                    }
                                }
                            }
                        }
                        buffer.Append("</tr>");
                    }
                }
                buffer.Append("</table>");
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }

        }
        catch (OdbcException)
        {
        }

        return buffer.ToString();
    }
    /// <summary>
    /// Wraps each style string taken from session in double quotes, so it can be placed straight
    /// after "style=" as one attribute value. A missing session entry gives an empty quoted string.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// Returns true when the text parses as an Int32 or, failing that, as a Double in the current
    /// culture. Empty or null text returns false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;
        isNum = Int32.TryParse(NDays, out retNum);
        if (!isNum)
        {
            Double retNum1;
            isNum = Double.TryParse(NDays, out retNum1);
        }
        return isNum;
    }
}
