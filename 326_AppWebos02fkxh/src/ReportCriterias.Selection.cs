/*
 * Builds the grouping, ordering and filter choices for a report page, and fills in its date-range
 * labels. Row and column choices in lstRows and lstColumns become comma-separated Parameter
 * strings. Each control name is looked up in ReportControlMaster over the shared ODBC connection
 * con. Criteria the user adds are kept in two places at once: as text in lstCriteria and as rows
 * of the DataTable stored in Session["grpList"], so add, remove and reset must change both. The
 * cmbOption choice and txtNDays write the from and to dates into lblFromDt and lblToDt as text,
 * and the query methods share the fields cmd1, rdr and strQuery.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelsalixLogWriter;
using Text = iTextSharp.text;
using PDF = iTextSharp.text.pdf;
using ExcelApp = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Data.SqlClient;

public partial class ReportCriterias : System.Web.UI.Page
{
    //
    // Get Rows List
    //
    private string getRows()
    {
        // Builds rowGroup from the Parameter of each lstRows item, looked up by its display text,
        // then removes duplicates while keeping first-seen order. For example, rows mapped to
        // BRAND, ITEM and BRAND again give "BRAND,ITEM". Session["GetRows"] gets the display
        // names, each with a leading space.
        try
        {
            // Opens the connection only when it is closed, because calling Open on an already open
            // OdbcConnection throws.
            if (con.State == ConnectionState.Closed)
                con.Open();
                string s = "";
                // Clears the shared fields so that a second call in the same request does not add
                // to the first call's result.
                tempRowGroup1 = "";
                rowGroup = "";
                foreach (ListItem liItem in lstRows.Items)
                {
                    if (lstRows.Items.IndexOf(liItem) >= 0 && lstRows.Items.IndexOf(liItem) <= lstRows.Items.Count)
                    {

                        tempRowGroup1 = tempRowGroup1 + " " + liItem.Text;
                        // ODBC binds positional ? markers in the order parameters are added, so
                        // the "@ControlName" name is not used for matching.
                        strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                        cmd1 = new OdbcCommand(strQuery, con);
                        cmd1.Parameters.AddWithValue("@ControlName", liItem.Text);

                        // A control name can match several rows, and each match adds its own
                        // Parameter. The reader is closed before the next item's command runs on
                        // the same connection.
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            s = s + liItem.Text + ",";

                            rowGroup = rowGroup + rdr["Parameter"].ToString() + ",";
                        }
                        rdr.Close();
                    }

                    Session["GetRows"] = tempRowGroup1;
                }
                con.Close();
                // With no rows, rowGroup is "" at this point, so the Substring below throws; the
                // catch logs it and the method returns the empty string.
                if (rowGroup == null) rowGroup = "";
                else
                {
                    // Removes the trailing comma so the split does not produce an empty last
                    // entry.
                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);//Remove Last Comma

                    string[] words = rowGroup.Split(',');
                    List<string> lstValues = new List<string>();
                    foreach (string status in words)
                    {
                        // A linear Contains check keeps only the first occurrence of each
                        // Parameter and keeps the list's order.
                        if (!lstValues.Contains(status))
                        {
                            lstValues.Add(status);
                        }
                    }
                    rowGroup = "";
                    string[] lstArr = lstValues.ToArray();
                    for (int i = 0; i < lstArr.Length; i++)
                        rowGroup = rowGroup + lstArr[i] + ",";
                    // The list holds at least one entry here, because Split always returns at
                    // least one element.
                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                }
        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, so callers get whatever rowGroup held when the
            // failure happened.
            exp.WriteToLog("SalesAnalysis.aspx.cs :getRows ", e.ToString());
        }

        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }

        return rowGroup;
    }

    //
    // Get Column List
    //
    private string getColumns()
    {
        // Works like getRows but reads lstColumns, and adds an "ALIAS" suffix to the Parameters
        // DISTRIBUTOR, ITEM and BRAND. For example, columns mapped to BRAND and ZONE give
        // "BRANDALIAS,ZONE". The display names go into Session["GetCols"].
        try
        {
            if (con.State == ConnectionState.Closed)
                con.Open();
                string s = "";
                tempColGroup1 = "";
                colGroup = "";
                foreach (ListItem liItem in lstColumns.Items)
                {
                    if (lstColumns.Items.IndexOf(liItem) >= 0 && lstColumns.Items.IndexOf(liItem) <= lstColumns.Items.Count)
                    {

                        tempColGroup1 = tempColGroup1 + " " + liItem.Text;
                        strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                        cmd1 = new OdbcCommand(strQuery, con);
                        cmd1.Parameters.AddWithValue("@ControlName", liItem.Text);

                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            // An exact, case-sensitive match; any other Parameter is added
                            // unchanged.
                            if (rdr["Parameter"].ToString() == "DISTRIBUTOR" || rdr["Parameter"].ToString() == "ITEM" || rdr["Parameter"].ToString() == "BRAND")
                            {
                                s = s + liItem.Text + ",";
                                colGroup = colGroup + rdr["Parameter"].ToString() + "ALIAS,";
                            }
                            else
                            {
                                s = s + liItem.Text + ",";
                                colGroup = colGroup + rdr["Parameter"].ToString() + ",";
                            }
                        }
                        rdr.Close();
                    }

                    Session["GetCols"] = tempColGroup1;
                }
                con.Close();
                if (colGroup == null) colGroup = "";
                else
                {
                    // As in getRows, an empty column list makes this Substring throw, and the
                    // catch returns "".
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);//Remove Last Comma

                    string[] words = colGroup.Split(',');
                    List<string> lstValues = new List<string>();
                    foreach (string status in words)
                    {
                        if (!lstValues.Contains(status))
                        {
                            lstValues.Add(status);
                        }
                    }
                    colGroup = "";
                    string[] lstArr = lstValues.ToArray();
                    for (int i = 0; i < lstArr.Length; i++)
                        colGroup = colGroup + lstArr[i] + ",";
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);
                }
        }
        catch (Exception e)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :getCols ", e.ToString());
        }

        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }

        return colGroup;
    }

    //
    // Order By List
    //
    private string getOrderList()
    {
        // Joins the Value of each order-by item, which is a control id and not the display text,
        // with commas. For example, values 3 and 7 give "3,7", and an empty list gives "".
        String orderByValues = "";
        foreach (ListItem liItem in lstOrderBy.Items)
        {
            orderByValues = orderByValues + liItem.Value + ",";
        }
        if (orderByValues != "")
            return orderByValues.Remove(orderByValues.Length - 1);
        else
            return orderByValues;
    }


    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        lblOutletsOfMsg.Text = string.Empty;
        

        // Removes the selected criterion from both the DataTable and the visible list. Rows.Find
        // searches by the table's primary key, so the key must hold the same "Name:  value" text
        // that is shown in lstCriteria.
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow dataRow = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            if (dataRow != null)
            {
                dataTable.Rows.Remove(dataRow);
                // Writes the changed table back to the session, under the same key that
                // btnAddCriteria and btnReset read.
                Session["grpList"] = dataTable;
            }
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }

    }

    private int getRowsCount()
    {
        // Counts every item in lstRows, because the index test is true for every item. The count
        // is also kept in the rowGroupCnt field.
        rowGroupCnt = 0;
        foreach (ListItem liItem in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(liItem) >= 0 && lstRows.Items.IndexOf(liItem) <= lstRows.Items.Count)
            {

                rowGroupCnt = rowGroupCnt + 1;
            }

        }

        return rowGroupCnt;
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        // The Up handlers pass true and the Down handlers pass false to Move.reorderList, for
        // lstRows, lstColumns and lstOrderBy.
        Move.reorderList(lstRows, true);
    }

    protected void btnColUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }

    protected void btnColDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }

    //
    // Criteria Area
    //
    private void btnColToRow_Click(object sender, EventArgs e)
    {
        // Blocks the move when the selected column's text equals a colGroup entry once the "ALIAS"
        // suffix is added to or removed from either side. For example, with colGroup
        // "BRANDALIAS,ZONE" and selected text "BRAND", "BRAND"+"ALIAS" matches, so the move is
        // refused and a message is shown.
        string strCols = getColumns();
        string[] strRows = null;
        bool flag = false;
        if (strCols != null)
            strRows = strCols.Split(',');
        for (int i = 0; i < strRows.Length; i++)
        {
            if (lstColumns.SelectedIndex > -1)
            {
                if (strRows[i] + "ALIAS" == lstColumns.SelectedItem.Text || strRows[i] == lstColumns.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                    // The loop keeps going after a match; flag only records that at least one
                    // match happened.
                    flag = true;
                }
            }
        }
        // Move.moveListData runs only when no entry matched.
        if (!flag)
            Move.moveListData(lstColumns, lstRows);
    }

    protected void btnRowToCol_Click(object sender, EventArgs e)
    {
        // Rebuilds rowGroup from the current rows and uses it for the same ALIAS-suffix check as
        // btnColToRow, in the other direction.
        string strRows = getRows();
        string[] strRow = null;
        bool flag = false;
        if (strRows != null)
            strRow = strRows.Split(',');
        if (lstRows.SelectedIndex > -1)
        {
            string strLstRowsText = lstRows.SelectedItem.Text;
            string strLstRowsValue = lstRows.SelectedItem.Value;
            // Rows whose Value is CHALAN or VOUCHER may never become columns, so the handler
            // returns before the ALIAS check.
            if (lstRows.SelectedItem.Value == "CHALAN" || lstRows.SelectedItem.Value == "VOUCHER")
            {
                lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                return;
            }

            for (int i = 0; i < strRow.Length; i++)
            {
                if (strRow[i] + "ALIAS" == lstRows.SelectedItem.Text || strRow[i] == lstRows.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                    flag = true;
                }
            }
            if (!flag)
                Move.moveListData(lstRows, lstColumns);
        }
    }

    /// <summary>
    /// Puts the screen back to its defaults: it clears the inputs and lists, reloads lstGroup,
    /// resets the date range to the current month and empties the criteria table.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtValue.Text = "";
        hdfValueid.Value = "";
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;

        ddlDataClause.SelectedIndex = 0;
        cmbOption.SelectedIndex = 0;
        
        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstOrderBy.Items.Clear();
        lstSubTotalBy.Items.Clear();
        lstCriteria.Items.Clear();

        ddlInvTP.SelectedIndex = 0;
        chkOrderBy.Checked = false;
        txtHaving.Text = ">0";
        TextBox7.Text = "";
        txtNDays.Text = "";
        // Starts at the first of the current month of the field t. Adding one month and then
        // taking away one day gives the month's last day, so DaysInMonth below equals t1.Day. In a
        // 30-day month the labels become day 1 and day 30 of that month.
        t1 = new DateTime(t.Year, t.Month, 1);//Get Date
        lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;//First Month Day
        t1 = t1.AddMonths(1);//Add Month
        t1 = t1.AddDays(-1);//Previous Day
        lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year.ToString(); //Last Month Days
        //
        query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='true' order by controlname";
        // Reloads the choosable controls, only those with IsApplicable 'true'. The sorted DataView
        // is also kept in Session["GroupID"] for later lookups by ControlName.
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
        DataView dv = ds.Tables["Category"].DefaultView;
        dv.Sort = "ControlName";
        Session["GroupID"] = dv;
        lstGroup.Items.Clear();
        lstGroup.DataSource = ds;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();

        // Drops the session keys that hold the query and options built from the last run, so they
        // do not carry over into the next one.
        Session["strSql"] = null;
        Session["Criteria"] = null;
        Session["Top"] = null;
        Session["hClause"] = null;
        Session["sort"] = null;
        // Empties the rows of the same session DataTable in place, so Session["grpList"] must
        // already hold a table here.
        dataTable = (DataTable)Session["grpList"];
        dataTable.Rows.Clear();
        lblOutletsOfMsg.Text = string.Empty;

       
       
    }


    protected void ddlDatabase_SelectedIndexChanged(object sender, EventArgs e)
    {

        // The user type's allowed UOM ids come back as a string that is placed straight into an IN
        // list. The reporting database is named by adding "_RPT" to the current database name, so
        // a database named Sales gives Sales_RPT.
        string intAllowedUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AllowedUOM from UserTypeWiseUOM where UserType= " + intUserType);
        string strDBName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select db_name() ");
        string strSecondDBName = strDBName + "_RPT";
        string strDefaultUOM;

        // For LIVE, the user type's allowed UOMs and default are used when a list exists.
        // Otherwise all UOMs are shown and the default comes from SETTINGS. A ReportingUnit entry
        // with value 0 is then added.
        if (ddlDatabase.SelectedItem.ToString().ToUpper().Equals("LIVE") == true)
        {
            if (!string.IsNullOrEmpty(intAllowedUOM))
            {
                query = "select ID,UOMDescription from UOMMaster where id in ("+ intAllowedUOM + ")";
                 strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DefaultUOM from UserTypeWiseUOM where UserType= " + intUserType);
            }
            else
            {
                strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                query = "select ID,UOMDescription from UOMMaster";
            }                

            DataSet dsUOM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
            if (dsUOM.Tables.Count > 0)
            {
                ddlValueQty.DataSource = dsUOM;
                ddlValueQty.DataTextField = "UOMDescription";
                ddlValueQty.DataValueField = "ID";
                ddlValueQty.DataBind();
                ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));

                // The default must be one of the bound IDs or "0", because setting SelectedValue
                // to a value that is not in a non-empty list throws.
                if (strDefaultUOM != "")
                    ddlValueQty.SelectedValue = strDefaultUOM;
                else
                    ddlValueQty.SelectedValue = "0";

                PanelOutputIn.Visible = true;
            }

            
        }
        else
        {
            strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            // For any other database, the units are read from the reporting database by a
            // three-part name such as Sales_RPT.dbo.UOMMaster. No ReportingUnit entry is added,
            // and the first unit is selected.
            query = "select ID,UOMDescription from " + strSecondDBName + ".dbo.UOMMaster";

            DataSet dsUOM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], strSecondDBName + ".dbo.UOMMaster", query);
            if (dsUOM.Tables.Count > 0)
            {
                ddlValueQty.DataSource = dsUOM;
                ddlValueQty.DataTextField = "UOMDescription";
                ddlValueQty.DataValueField = "ID";
                ddlValueQty.DataBind();


                ddlValueQty.SelectedIndex = 0;
                PanelOutputIn.Visible = true;
            }
        }



    }

    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Sets the date labels for each preset range, along with whether they can be edited and
        // whether the N-days box is shown. The three lines below set the defaults that most cases
        // keep.
        Report rpt = new Report();
        DateTime today = DateTime.Today;
        DateTime t1;
        lblNDays.Visible = false;
        txtNDays.Visible = false;
        txtNDays.AutoPostBack = true;
        switch (cmbOption.SelectedIndex)
        {
            // Month to date: from the first of the current month up to today, formatted as
            // dd-MMM-yyyy.
            case 0:
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = new DateTime(today.Year, today.Month, 1);//Get Date
                    lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;//First Month Day
                    t1 = t1.AddMonths(1);//Add Month
                    t1 = t1.AddDays(-1);//Previous Day
                    lblToDt.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 1:
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = System.DateTime.Today;//Get Current Date
                    // Fiscal year to date. FirstMonth is the starting month, and the start year
                    // goes back one when today's month comes before it. With FirstMonth 4, a day
                    // in month 2 of year Y gives a start of 01-month 4-(Y-1), while a day in month
                    // 5 gives 01-month 4-Y.
                    if (t1.Month < FirstMonth)
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                    else
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + t1.Year;
                    lblToDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;//Days Month Day
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 2:
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = new DateTime(today.Year, today.Month, 1);//Get Date
                    // Previous month. Month 1 wraps to month 12 of the year before. The To date
                    // uses t1 after the month-end step, and t1 is still in the current month, so
                    // the same wrap applies and the day count is that of the previous month.
                    lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month == 1 ? 12 : (t1.Month - 1)) + "-" + (t1.Month == 1 ? Convert.ToString((t1.Year - 1)) : t1.Year.ToString());//First Month Day
                    t1 = t1.AddMonths(1);//Add Month
                    t1 = t1.AddDays(-1);//Previous Day
                    lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, (t1.Month == 1 ? 12 : (t1.Month - 1))) + "-" + rpt.getMonthInWords(t1.Month == 1 ? 12 : (t1.Month - 1)) + "-" + (t1.Month == 1 ? Convert.ToString((t1.Year - 1)) : t1.Year.ToString());
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 3:
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = System.DateTime.Today;//Get Current Date
                    DateTime fiscalYearStart, fiscalYearEnd;
                    TimeSpan oneDay;
                    // Previous whole fiscal year. With FirstMonth 4 and today in month 5 of year
                    // Y, it runs from 01-month 4-(Y-1) to the day before month 4 of Y+1, shown
                    // with year Y as 31-month 3-Y. In month 2 of Y, every year shifts back one
                    // more.
                    if (t1.Month < FirstMonth)
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((t1.Year - 1) - 1);
                    else
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                    if (t1.Month < FirstMonth)
                    {
                        DateTime test = new DateTime(t1.Year, FirstMonth, 1);
                        // A 24-hour TimeSpan takes away exactly one day, which turns the first of
                        // FirstMonth into the last day of the month before.
                        TimeSpan t = new TimeSpan(24, 0, 0);
                        DateTime pr = test.Subtract(t);
                        lblToDt.Text = pr.Day + "-" + rpt.getMonthInWords(pr.Month) + "-" + (pr.Year - 1);
                    }
                    else
                    {
                        fiscalYearStart = new DateTime(t1.Year + 1, FirstMonth, 1);
                        oneDay = new TimeSpan(24, 0, 0);
                        fiscalYearEnd = fiscalYearStart.Subtract(oneDay);
                        lblToDt.Text = fiscalYearEnd.Day + "-" + rpt.getMonthInWords(fiscalYearEnd.Month) + "-" + (fiscalYearEnd.Year - 1);
                    }
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            // Last N days: the labels are cleared. txtNDays keeps the AutoPostBack set above, so
            // txtNDays_TextChanged fills in the range as soon as the value changes.
            case 4:
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    lblFromDt.Text = "";
                    lblToDt.Text = "";
                    lblNDays.Visible = true;
                    lblNDays.Text = "Last N Days";
                    txtNDays.Visible = true;
                    txtNDays.Text = "";
                    break;
                }
            case 5: //Current week
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = System.DateTime.Today;//Get Current Date
                    int start = 0, end = 0;
                    // DayOfWeek counts from Sunday as 0, so the week runs from Sunday to Saturday.
                    // On a Wednesday (3), start is 3 days back and end is 3 days forward.
                    start = (int)t1.DayOfWeek;
                    end = 6 - (int)t1.DayOfWeek;
                    DateTime startweek = t1.Subtract(new TimeSpan(start, 0, 0, 0));
                    DateTime endweek = t1.Add(new TimeSpan(end, 0, 0, 0));
                    lblFromDt.Text = startweek.ToString("dd-MMM-yyyy");
                    lblToDt.Text = endweek.ToString("dd-MMM-yyyy");
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 6: //Previous week
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    t1 = System.DateTime.Today;//Get Current Date
                    int start = 0;
                    DayOfWeek currentDay = t1.DayOfWeek;
                    start = (int)t1.DayOfWeek;
                    DateTime startweek = t1.Subtract(new TimeSpan(start, 0, 0, 0));
                    // Goes back 7 days from this week's Sunday to reach the previous Sunday, then
                    // adds 6 days to reach that week's Saturday.
                    DateTime pstartweek = startweek.Subtract(new TimeSpan(7, 0, 0, 0));
                    DateTime pendweek = pstartweek.Add(new TimeSpan(6, 0, 0, 0));
                    lblFromDt.Text = pstartweek.ToString("dd-MMM-yyyy");
                    lblToDt.Text = pendweek.ToString("dd-MMM-yyyy");
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 7: // specific day in a month
                {
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    lblFromDt.Text = "";
                    lblToDt.Text = "";
                    lblNDays.Visible = true;
                    lblNDays.Text = "Day";
                    txtNDays.Visible = true;
                    txtNDays.Text = "";
                    // For a specific day, the day entered is checked by TextChanged on the next
                    // postback and not at once.
                    txtNDays.AutoPostBack = false;

                    break;
                }
            case 8:
                {
                    // Same range as case 1, but the labels are enabled so they can be changed.
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    t1 = System.DateTime.Today;//Get Current Date
                    if (t1.Month < FirstMonth)
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                    else
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + t1.Year;
                    lblToDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;//Days Month Day
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                    break;
                }
            case 9: //User defined Date
                {
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    lblFromDt.Text = "";
                    lblToDt.Text = "";
                    break;
                }
            default:
                break;
        }

    }

    //...Added for N Days Validation....
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        // Last N days: the range runs from today minus N days up to today. For example, N = 7
        // gives a From date 7 days before today. int.Parse only runs after IsNumeric has passed.
        if (cmbOption.SelectedIndex == 4) //Last N days
        {
            Report rpt = new Report();
            DateTime today = DateTime.Today;

            bool bIsNumeric = IsNumeric(txtNDays.Text);

            if (!bIsNumeric)
            {
                lblDateMessage.Text = "Enter Valid N Days.";
            }
            else
            {
                TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                DateTime newDate = today.Subtract(ts);
                lblFromDt.Text = newDate.ToString("dd-MMM-yyyy");
                lblToDt.Text = today.ToString("dd-MMM-yyyy");
            }
        }

        // This check runs after the N-days branch, so a blank entry replaces "Enter Valid N Days."
        // with the blank message and stops here.
        if (txtNDays.Text == "")
        {
            errorMsg = "";
            isContain = "YES";
            lblDateMessage.Text = "";
            lblDateMessage.Text = "Days Cannot Be Blank";
            txtNDays.Focus();
            return;
        }

        if (cmbOption.SelectedIndex == 7)
        {
            // A specific day must parse and lie between 1 and 31; because of short-circuit
            // evaluation, int.Parse only sees text that parses.
            if (!IsNumeric(txtNDays.Text) || int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
            {
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                txtNDays.Focus();
                return;
            }
        }
    }



    private bool IsNumeric(string NDays)
    {
        bool isNum;
        int retNum;

        // Int32.TryParse accepts an optional sign and surrounding whitespace. It rejects null,
        // empty, decimal and out-of-range text, so "12" passes while "1.5" and "3000000000" fail.
        isNum = Int32.TryParse(NDays, out retNum);
        return isNum;
    }

    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            // Index 0 is skipped, so Session["ControlId"] keeps the last real criterion that was
            // picked.
            if (ddlCriteria.SelectedIndex > 0)
                Session["ControlId"] = ddlCriteria.SelectedValue;


            // Clears the value and its hidden id so that an id left over from the previous
            // criterion is not paired with the new one.
            txtValue.Text = "";
            hdfValueid.Value = "";
            lblDateMessage1.Text = "";
            // AREA criteria take their value from txtAreaName and the link button instead of
            // txtValue.
            if (ddlCriteria.SelectedValue == "AREA")
            {
                this.txtValue.Visible = false;
                this.txtAreaName.Visible = true;
                this.MyLnkButton.Visible = true;
            }
            else
            {
                this.txtValue.Visible = true;
                this.txtAreaName.Visible = false;
                this.MyLnkButton.Visible = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }

    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {

        try
        {
            // Checks that DISTRIBUTOR and OUTLETSOF criteria are never used together. Adding one
            // of them looks for an existing row of the other, and any match shows lblOutletsOfMsg
            // instead of adding.
            dataTable = (DataTable)Session["grpList"];
            DataRow[] dRow = null;

            if (dataTable.Rows.Count > 0 && ddlCriteria.SelectedValue.ToLower() == "outletsof")
            {
                dRow = dataTable.Select("GroupId='DISTRIBUTOR'");
            }

            if (dataTable.Rows.Count > 0 && ddlCriteria.SelectedValue.ToLower() == "distributor")
            {
                dRow = dataTable.Select("GroupId='OUTLETSOF'");
            }



            // dRow stays null when the table is empty or the criterion is neither of the two, so
            // the add goes ahead.
            if (dRow == null || dRow.Length == 0)
            {
                if (ddlCriteria.SelectedValue.ToString() == "AREA")
                {
                    // An area is added only while areaViewId is empty and the table's primary key
                    // does not already hold the "Name:  area" text. areaViewId is then set from
                    // txtAreaID.
                    if (areaViewId == "" && !dataTable.Rows.Contains((ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text)))
                    {
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        DataRow dataRow = dataTable.NewRow();
                        dataRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        dataRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        areaViewId = txtAreaID.Text;
                        dataRow["id"] = areaViewId;
                        if (ddlDatabase.SelectedItem.Text.ToUpper().Equals("LIVE") == true)
                        {
                            dataRow["id"] = areaViewId; // for LIve
                        }
                        else
                        {
                            dataRow["id"] = areaViewId; // for Second DB (live_RPT)
                        }

                        dataTable.Rows.Add(dataRow);
                        Session["grpList"] = dataTable;
                    }
                }
                else
                {
                    // A criterion is added only when its text is not already listed, a real
                    // criterion and value are chosen, and the hidden id is filled in. The item is
                    // added to lstCriteria and a matching row to the DataTable.
                    if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && txtValue.Text != "Select Value" && txtValue.Text != "" && hdfValueid.Value != "")
                    {
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text);
                        DataRow dataRow = dataTable.NewRow();
                        dataRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        dataRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text;
                        if (ddlDatabase.SelectedItem.Text.ToUpper().Equals("LIVE") == true)
                        {
                            // hdfValueid must hold an integer; otherwise int.Parse throws and the
                            // catch logs it.
                            dataRow["id"] = int.Parse(hdfValueid.Value.ToString()); // for LIve
                        }
                        else
                        {
                            dataRow["id"] = int.Parse(hdfValueid.Value.ToString()); // for Second DB (live_RPT)


                        }

                        dataTable.Rows.Add(dataRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else
            {
                lblOutletsOfMsg.Text = "User can only select DISTIBUTOR or OUTLETSOF at a time";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
       
    }

    protected void btnOrderBy_Click(object sender, EventArgs e)
    {
        try
        {
            string[] strlst = null;
            string strControlIds = "";
            // Splits the selected row's Value on commas into control ids and builds one ? marker
            // for each. For example, "5,9" gives "Controlid in (?,?)" with the two ids bound in
            // that order.
            if (lstRows.SelectedIndex > -1) //if only one control is selected for the orderby
            {
                string strLstRows = lstRows.SelectedValue;
                if (strLstRows != null)
                    strlst = strLstRows.Split(',');

                for (int i = 0; i < strlst.Length; i++)
                {
                    strControlIds = strControlIds + "?,";
                }

                con.Open();
                // The same query runs once for each item in lstRows. The IndexOf check stops
                // repeats, because ListItem equality compares both Text and Value.
                foreach (ListItem liItemRow in lstRows.Items)
                {

                    // Remove cuts off the trailing comma of the marker list.
                    strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + strControlIds.Remove(strControlIds.Length - 1) + ")";
                    cmd1 = new OdbcCommand(strQuery, con);
                    for (int i = 0; i < strlst.Length; i++)
                    {
                        cmd1.Parameters.AddWithValue("@Controlid" + i, strlst[i]);
                    }
                    rdr = cmd1.ExecuteReader();
                    while (rdr.Read())
                    {
                        ListItem lstitem = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                        if (lstOrderBy.Items.IndexOf(lstitem) == -1)
                        {
                            lstOrderBy.Items.Add(lstitem);
                        }
                    }
                }
                con.Close();
            }
            // Deselects the row so that the next click needs a new selection.
            lstRows.SelectedIndex = -1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnOrderBy ", ex.ToString());
        }

        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }

    protected void btnOrderUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, true);
    }

    protected void btnOrderDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstOrderBy, false);
    }

    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {
        if (lstOrderBy.SelectedIndex != -1)
        {
            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
    }

    protected void btnSubTotalBy_Click(object sender, EventArgs e)
    {
        try
        {
            string[] strlst = null;
            // Exactly one source is allowed: a control selected in lstRows or in lstOrderBy, but
            // not both.
            if (lstRows.SelectedIndex > -1 && lstOrderBy.SelectedIndex > -1)
            {
                lblDateMessage.Text = "Select Control Either from Row or Order By List";
                return;
            }

            if (lstRows.SelectedIndex > -1)
            {
                string strLstRows = lstRows.SelectedItem.Value;
                if (strLstRows != null)
                    strlst = strLstRows.Split(',');
            }
            else if (lstOrderBy.SelectedIndex > -1)
            {
                string strorderByList = lstOrderBy.SelectedItem.Value;
                if (strorderByList != null)
                    strlst = strorderByList.Split(',');
            }

            if (strlst == null)
                return;
            // A Value that holds several comma-separated ids cannot be used for subtotals.
            if (strlst.Length > 1)
            {
                lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";
                return;
            }
            // Clears the list first, so only the most recent subtotal control is kept.
            lstSubTotalBy.Items.Clear();

            con.Open();
            string strControlId = "";
            if (lstRows.SelectedIndex > -1)
            {
                strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                strControlId = lstRows.SelectedItem.Value;
            }
            else if (lstOrderBy.SelectedIndex > -1)
            {
                strQuery = "select controlname,controlid from ReportControlMaster where Controlid = ?";
                strControlId = lstOrderBy.SelectedItem.Value;
            }
            // Looks up the single selected control id and takes its display name from
            // ReportControlMaster.
            cmd1 = new OdbcCommand(strQuery, con);
            cmd1.Parameters.AddWithValue("@Controlid", strControlId);
            rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                ListItem lstitem = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                // The subtotal is added only when lstRows has more than one row; otherwise
                // lstSubTotalBy stays empty.
                if (lstRows.Items.Count > 1)
                    lstSubTotalBy.Items.Add(lstitem);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnSubTotalBy ", ex.ToString());
        }

        finally
        {
            if (con.State == ConnectionState.Open)
                con.Close();
        }

    }

}
