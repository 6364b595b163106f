/*
 * Lets the user shape a report on a Web Forms page by moving grouping controls between a rows list
 * and a columns list, reordering them, removing criteria, picking a date period and resetting the
 * form. getRows and getColumns turn the listed control names into a comma-separated, de-duplicated
 * list of Parameter codes read from ReportControlMaster. They use the shared ODBC connection,
 * command, reader and query fields, and also save the display names in session. The move handlers
 * call them to decide whether a selected entry may change sides. cmbOption_SelectedIndexChanged
 * fills the from/to labels for the chosen period, txtNDays_TextChanged completes the two options
 * that need a typed number, and session keys such as grpList, GroupID, GetRows and GetCols carry
 * state between postbacks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

    public partial class ReportCriterias : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {

        #region Procfile

            /// <summary>
            /// Builds the row grouping as Parameter codes in list order; for example, items whose
            /// parameters are REGION, ITEM, REGION give "REGION,ITEM". The result also stays in the
            /// rowGroup field, and the item texts, each preceded by a space, go to
            /// Session["GetRows"].
            /// </summary>
            private string getRows()
            {
                try
                {
                    // Opens the shared connection only when it is closed; the finally block closes
                    // it again whether or not the loop succeeds.
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();

                    }
                    string temp = "";
                    tempRowGroup1 = "";
                    rowGroup = "";
                    foreach (ListItem li in lstRows.Items)
                    {
                        // IndexOf of an item taken from the same collection lies between 0 and
                        // Count-1, so this test passes for every item.
                        if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
                        {
                            tempRowGroup1 = tempRowGroup1 + " " + li.Text;
                            // ODBC parameters bind by position to the ? marker, so the
                            // "@ControlName" name plays no part in matching; only the order of
                            // added parameters counts.
                            strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                            cmd1 = new OdbcCommand(strQuery, con);
                            cmd1.Parameters.AddWithValue("@ControlName", li.Text);
                            rdr = cmd1.ExecuteReader();

                            // Each matching ReportControlMaster row appends its code followed by a
                            // comma; a control name with no row adds nothing to rowGroup.
                            while (rdr.Read())
                            {
                                temp = temp + li.Text + ",";
                                rowGroup = rowGroup + rdr["Parameter"].ToString() + ",";
                            }
                            // The reader is closed before the next item so the connection is free
                            // for the next command.
                            rdr.Close();
                        }
                        // Rewritten on every pass, so after the loop it holds the text of every
                        // item in list order.
                        Session["GetRows"] = tempRowGroup1;
                    }
                    con.Close();
                    if (rowGroup == null)
                    { rowGroup = ""; }
                    else
                    {
                        // Drops the trailing comma. If no code was found, rowGroup is empty,
                        // Substring receives a length of -1 and throws; the catch logs this and
                        // the method returns the empty string.
                        rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                        // Split, then keep the first occurrence of each code in its original
                        // order, so "A,B,A,C" becomes A, B, C.
                        string[] values = rowGroup.Split(',');
                        List<string> uniqueValues = new List<string>();

                        foreach (string rvalues in values)
                        {
                            if (!(uniqueValues.Contains(rvalues)))
                            {
                                uniqueValues.Add(rvalues);
                            }
                        }
                        rowGroup = "";
                        string[] uniqueValuesAsArray = uniqueValues.ToArray();
                        // Split always yields at least one element, so uniqueValues is not empty
                        // and removing the last comma below cannot fail.
                        for (int rint = 0; rint < uniqueValuesAsArray.Length; rint++)
                            rowGroup = rowGroup + uniqueValuesAsArray[rint] + ",";
                        rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown; the caller receives whatever
                    // rowGroup holds at that moment, which may be partial or left from an earlier
                    // call.
                    exp.WriteToLog("SalesAnalysis.aspx.cs :getRows ", ex.ToString());
                }
                finally
                {
                    if (con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }
                return rowGroup;
            }

            /// <summary>
            /// Works like getRows for lstColumns, except that the codes DISTRIBUTOR, ITEM and BRAND
            /// get an ALIAS suffix. For example, ITEM, REGION, ITEM gives "ITEMALIAS,REGION". The
            /// item texts go to Session["GetCols"].
            /// </summary>
            private string getColumns()
            {
                try
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();

                    }
                    string temp = "";
                    tempColGroup1 = "";
                    colGroup = "";
                    foreach (ListItem li in lstColumns.Items)
                    {
                        if (lstColumns.Items.IndexOf(li) >= 0 && lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count)
                        {
                            tempColGroup1 = tempColGroup1 + " " + li.Text;
                            strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                            cmd1 = new OdbcCommand(strQuery, con);
                            cmd1.Parameters.AddWithValue("@ControlName", li.Text);
                            rdr = cmd1.ExecuteReader();

                            while (rdr.Read())
                            {
                                // Only these three codes are written with ALIAS; the move handlers
                                // compare list text against code plus ALIAS to find such entries.
                                if (rdr["Parameter"].ToString() == "DISTRIBUTOR" || rdr["Parameter"].ToString() == "ITEM" || rdr["Parameter"].ToString() == "BRAND")
                                {
                                    temp = temp + li.Text + ",";
                                    colGroup = colGroup + rdr["Parameter"].ToString() + "ALIAS,";
                                }
                                else
                                {
                                    temp = temp + li.Text + ",";
                                    colGroup = colGroup + rdr["Parameter"].ToString() + ",";
                                }
                            }
                        }
                        // Rewritten on each pass, so it ends up holding every column item's text,
                        // each preceded by a space.
                        Session["GetCols"] = tempColGroup1;
                    }


                    con.Close();
                    if (colGroup == null)
                        colGroup = "";
                    else
                    {
                        // Same as in getRows: an empty colGroup makes Substring throw, and the
                        // logged exception leaves colGroup empty.
                        colGroup = colGroup.Substring(0, colGroup.Length - 1);
                        string[] values = colGroup.Split(',');
                        List<string> uniqueValues = new List<string>();

                        foreach (string cvalues in values)
                        {
                            if (!(uniqueValues.Contains(cvalues)))
                            {
                                uniqueValues.Add(cvalues);
                            }
                        }
                        colGroup = "";
                        string[] uniqueValuesAsArray = uniqueValues.ToArray();
                        for (int cint = 0; cint < uniqueValuesAsArray.Length; cint++)
                            colGroup = colGroup + uniqueValuesAsArray[cint] + ",";
                        colGroup = colGroup.Substring(0, colGroup.Length - 1);

                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("SalesAnalysis.aspx.cs :getCols ", ex.ToString());
                }
                finally
                {
                    if (con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }
                return colGroup;
            }

            /// <summary>
            /// Joins the Value, not the Text, of every lstOrderBy item in list order, so items with
            /// values A and B give "A,B".
            /// </summary>
            private string getOrderList()
            {
                string orderList = "";
                foreach (ListItem lt in lstOrderBy.Items)
                {
                    orderList = orderList + lt.Value + ",";
                }
                if (orderList != "")
                {
                    // The last character is stripped only when something was added, so an empty
                    // list returns "" without calling Remove(-1).
                    orderList = orderList.Remove(orderList.Length - 1);
                }
                return orderList;
            }

            /// <summary>
            /// Removes the selected criterion from both the list box and the DataTable kept in
            /// Session["grpList"], finding the row by the displayed text.
            /// </summary>
            protected void btnRemoveCriteria_Click(object sender, EventArgs e)
            {
                if (lstCriteria.SelectedIndex != -1)
                {
                    dataTable = (DataTable)Session["grpList"];
                    // Rows.Find searches the table's primary key, so grpList must be keyed on the
                    // criterion text; if no row matches, only the list entry is removed.
                    DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
                    if (dr != null)
                    {
                        dataTable.Rows.Remove(dr);
                        Session["grpList"] = dataTable;
                    }

                    // Removal by text comes after the row lookup because that lookup still needs
                    // the current selection.
                    lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
                }
            }

            /// <summary>
            /// Counts lstRows items into the rowGroupCnt field; the index test holds for every
            /// item, so the result equals Items.Count.
            /// </summary>
            private int getRowsCount()
            {
                rowGroupCnt = 0;
                foreach (ListItem li in lstRows.Items)
                {
                    if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
                        rowGroupCnt = rowGroupCnt + 1;
                }
                return rowGroupCnt;
            }

            /// <summary>
            /// Up handlers pass true and down handlers pass false to Move.reorderList, for the rows
            /// list and the columns list alike.
            /// </summary>
            protected void btnRowsUP_Click(object sender, EventArgs e)
            {
                Move.reorderList(((ListBox)lstRows), true);
            }

            protected void btnColUp_Click(object sender, EventArgs e)
            {
                Move.reorderList(((ListBox)lstColumns), true);
            }

            protected void btnColDown_Click(object sender, EventArgs e)
            {
                Move.reorderList(((ListBox)lstColumns), false);
            }

            protected void btnRowDown_Click(object sender, EventArgs e)
            {
                Move.reorderList(((ListBox)lstRows), false);
            }

            /// <summary>
            /// Moves the selected column entry to the rows list unless its text matches a current
            /// column code with ALIAS added or removed. Calling getColumns also refreshes
            /// Session["GetCols"].
            /// </summary>
            private void btnColToRow_Click(object sender, EventArgs e)
            {
                string a = getColumns();
                string[] words = null;
                bool columnSel = false;
                if (a != null)
                {
                    words = a.Split(',');
                }

                for (int i = 0; i < words.Length; i++)
                {

                    if (lstColumns.SelectedIndex > -1)
                    {
                        // Example: a column item with text ITEM whose code came back as ITEMALIAS
                        // meets the second test, so the message is shown and the move is blocked.
                        if (words[i] + "ALIAS" == lstColumns.SelectedItem.Text || words[i] == lstColumns.SelectedItem.Text + "ALIAS")
                        {
                            lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                            columnSel = true;

                        }
                    }
                }
                // A single match anywhere in the loop is enough to block the move. With nothing
                // selected, nothing is flagged and moveListData is still called.
                if (!columnSel)
                    Move.moveListData(lstColumns, lstRows);
            }

            /// <summary>
            /// Moves the selected row entry to the columns list. Entries whose value is CHALAN or
            /// VOUCHER are refused before the ALIAS check is reached.
            /// </summary>
            protected void btnRowToCol_Click(object sender, EventArgs e)
            {
                string a = getRows();
                string[] words = null;
                bool columnSel = false;
                if (a != null)
                {
                    words = a.Split(',');
                }
                if (lstRows.SelectedIndex > -1)
                {
                    string selListText = lstRows.SelectedItem.Text;
                    string selListValue = lstRows.SelectedItem.Value;

                    // This test uses the item's Value (its parameter code), while the message and
                    // the ALIAS check use its Text.
                    if (selListValue == "CHALAN" || selListValue == "VOUCHER")
                    {
                        lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                        return;
                    }
                    // getRows adds no ALIAS suffix, so a match needs the selected text or a row
                    // code to end in ALIAS, such as code X with text XALIAS.
                    for (int i = 0; i < words.Length; i++)
                    {
                        if (words[i] + "ALIAS" == lstRows.SelectedItem.Text || words[i] == lstRows.SelectedItem.Text + "ALIAS")
                        {
                            lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                            columnSel = true;

                        }
                    }

                    if (!columnSel)
                        Move.moveListData(lstRows, lstColumns);
                }
            }

            /// <summary>
            /// Returns every control to its starting state, sets the dates to the month of the
            /// field t, reloads lstGroup from ReportControlMaster and clears the saved report
            /// settings in session.
            /// </summary>
            protected void btnReset_Click(object sender, EventArgs e)
            {
                lstGroup.SelectedIndex = -1;

                ddlCriteria.SelectedIndex = -1;
                // Unbinding and clearing before the insert leaves "Select Value" as the only
                // entry, at index 0.
                ddlValue.DataSource = null;
                ddlValue.DataBind();
                ddlValue.Items.Clear();
                ddlValue.Items.Insert(0, "Select Value");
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

                // Starts on day 1 of t's month; adding a month and then subtracting a day reaches
                // the last day, so a February gives 28 or 29. The day is written without a leading
                // zero, for example "1-".
                t1 = new DateTime(t.Year, t.Month, 1);
                lblFromDt.Text = t1.Day.ToString() + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);
                lblToDt.Text = DateTime.DaysInMonth(t1.Year , t1.Month).ToString() + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();

                query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='true' order by controlname";
                // Only controls whose IsApplicable is 'true' are offered; the same table feeds the
                // sorted DataView saved as Session["GroupID"] and the lstGroup binding.
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
                DataView dv;
                dv = ds.Tables["Category"].DefaultView;
                dv.Sort = "ControlName";
                Session["GroupID"] = dv;
                lstGroup.Items.Clear();
                lstGroup.DataSource = ds;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();
                // These keys are set to null so later steps start with no saved query, criteria,
                // top value, having clause or sort.
                Session["strSql"] = null;
                Session["Criteria"] = null;
                Session["Top"] = null;
                Session["hClause"] = null;
                Session["sort"] = null;
                // Clears the rows but keeps the DataTable and its schema in session, so the
                // Rows.Find in btnRemoveCriteria_Click keeps working; Session["grpList"] must
                // already hold a table.
                dataTable = (DataTable)Session["grpList"];
                dataTable.Rows.Clear();
            }

            /// <summary>
            /// Fills lblFromDt and lblToDt for the period selected in cmbOption, indexes 0 to 8.
            /// Each branch starts from the state set at the top: N-days controls hidden and
            /// AutoPostBack on.
            /// </summary>
            protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
            {
                // This local Report hides the rpt field for the rest of the handler.
                Report rpt = new Report();
                DateTime cur_date = DateTime.Today;
                lblNDays.Visible = false;
                txtNDays.Visible = false;
                txtNDays.AutoPostBack = true;


                //For This Month
                if (cmbOption.SelectedIndex == 0)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    DateTime NextMonth;
                    // Day 1 of the current month; the two steps below move to the last day of the
                    // same month.
                    NextMonth = new DateTime(cur_date.Year, cur_date.Month, 1);
                    lblFromDt.Text = NextMonth.Day.ToString() + "-" + rpt.getMonthInWords(NextMonth.Month) + "-" + NextMonth.Year.ToString();
                    NextMonth = NextMonth.AddMonths(1);
                    NextMonth = NextMonth.AddDays(-1);
                    lblToDt.Text = DateTime.DaysInMonth(NextMonth.Year, NextMonth.Month).ToString() + "-" + rpt.getMonthInWords(NextMonth.Month) + "-" + NextMonth.Year.ToString();
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                }



                //Year Till Date
                else if (cmbOption.SelectedIndex == 1)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    DateTime NextMonth;
                    NextMonth = System.DateTime.Today;
                    // FirstMonth is the month the fiscal year starts. With FirstMonth 4 and the
                    // current month 2 of year Y, the year began in Y-1, so the start is 01 of
                    // month 4 of Y-1; in month 5 it is Y. The end is today.
                    if (NextMonth.Month < FirstMonth)
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (NextMonth.Year - 1);
                    }
                    else
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + NextMonth.Year;
                    }
                    lblToDt.Text = NextMonth.Day + "-" + rpt.getMonthInWords(NextMonth.Month) + "-" + NextMonth.Year;
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                }

                //For Last Month
                else if (cmbOption.SelectedIndex == 2)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    DateTime NextMonth;
                    NextMonth = new DateTime(cur_date.Year, cur_date.Month, 1);
                    // For January the previous month is 12 of the year before; otherwise it is the
                    // current month minus 1 in the same year.
                    lblFromDt.Text = NextMonth.Day.ToString() + "-" + rpt.getMonthInWords(NextMonth.Month == 1 ? 12 : NextMonth.Month - 1) + "-" + (NextMonth.Month == 1 ? Convert.ToString(NextMonth.Year - 1) : NextMonth.Year.ToString());
                    NextMonth = NextMonth.AddMonths(1);
                    NextMonth = NextMonth.AddDays(-1);
                    // After the step to its last day, NextMonth is still in the current month, so
                    // the same ternaries pick the previous month again. DaysInMonth of that month
                    // gives the end day, for example 28 or 29 when the current month is 3.
                    lblToDt.Text = DateTime.DaysInMonth(NextMonth.Year, NextMonth.Month == 1 ? 12 : NextMonth.Month - 1).ToString() + "-" + rpt.getMonthInWords(NextMonth.Month == 1 ? 12 : NextMonth.Month - 1) + "-" + (NextMonth.Month == 1 ? Convert.ToString(NextMonth.Year - 1) : NextMonth.Year.ToString());
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                }

                //Last Fiscal Year
                else if (cmbOption.SelectedIndex == 3)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    DateTime NextMonth;
                    NextMonth = System.DateTime.Today;
                    // The last fiscal year starts one year before the current one: FirstMonth 4 in
                    // month 2 of Y gives 01 of month 4 of Y-2, and month 5 gives Y-1.
                    if (NextMonth.Month < FirstMonth)
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (NextMonth.Year - 1 - 1);
                    }
                    else
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (NextMonth.Year - 1);
                    }


                    // The end is the day before the first of FirstMonth, printed with its year
                    // minus one. In month 2 of Y with FirstMonth 4, the day before 1/4/Y is
                    // 31/3/Y, shown as Y-1. With FirstMonth 1, the day before 1/1/(Y+1) is
                    // 31/12/Y, shown as Y-1. new DateTime needs FirstMonth between 1 and 12.
                    if (NextMonth.Month < FirstMonth)
                    {
                        DateTime dt3 = new DateTime(NextMonth.Year, FirstMonth, 1);
                        TimeSpan tSpan = new TimeSpan(24, 0, 0);
                        DateTime dt2 = dt3.Subtract(tSpan);
                        lblToDt.Text = dt2.Day.ToString() + "-" + rpt.getMonthInWords(dt2.Month) + "-" + (dt2.Year - 1).ToString();
                    }
                    else
                    {
                        DateTime dt3 = new DateTime(NextMonth.Year + 1, FirstMonth, 1);
                        TimeSpan tSpan = new TimeSpan(24, 0, 0);
                        DateTime dt2 = dt3.Subtract(tSpan);
                        lblToDt.Text = dt2.Day.ToString() + "-" + rpt.getMonthInWords(dt2.Month) + "-" + (dt2.Year - 1).ToString();
                    }
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                }

                else if (cmbOption.SelectedIndex == 4)
                {
                    // Last N days: the dates stay blank here and are filled by
                    // txtNDays_TextChanged once a number arrives.
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    lblFromDt.Text = "";
                    lblToDt.Text = "";
                    lblNDays.Visible = true;
                    txtNDays.Visible = true;
                    txtNDays.Text = "";
                    lblNDays.Text = "Last N Days";
                }

                else if (cmbOption.SelectedIndex == 5)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;

                    DateTime CurrDate = System.DateTime.Today;
                    // DayOfWeek counts Sunday as 0, so the week runs Sunday to Saturday: on a
                    // Wednesday (3) the start is 3 days back and the end 3 days ahead. The
                    // dd-MMM-yyyy format pads the day to two digits, unlike the texts built by
                    // hand above.
                    int NoDays = (int)(CurrDate.DayOfWeek);
                    int RestOfDays = 6 - (int)(CurrDate.DayOfWeek);
                    DateTime FDate = CurrDate.Subtract(new System.TimeSpan(NoDays, 0, 0, 0));
                    DateTime TDate = CurrDate.Add(new System.TimeSpan(RestOfDays, 0, 0, 0));

                    lblFromDt.Text = FDate.ToString("dd-MMM-yyyy");
                    lblToDt.Text = TDate.ToString("dd-MMM-yyyy");

                    lblNDays.Visible = false;
                    txtNDays.Visible = false;

                }

                else if (cmbOption.SelectedIndex == 6)
                {
                    lblFromDt.Enabled = false;
                    lblToDt.Enabled = false;
                    DateTime CurrDate = System.DateTime.Today;
                    int NoDays = (int)(CurrDate.DayOfWeek);
                    int RestOfDays = 6 - (int)(CurrDate.DayOfWeek);
                    DateTime ThisWeek = CurrDate.Subtract(new System.TimeSpan(NoDays, 0, 0, 0));
                    // The previous week starts 7 days before this week's Sunday and ends 6 days
                    // after that start, on a Saturday.
                    DateTime LFDate = ThisWeek.Subtract(new System.TimeSpan(7, 0, 0, 0));
                    DateTime LTDate = LFDate.Add(new System.TimeSpan(6, 0, 0, 0));
                    lblFromDt.Text = LFDate.ToString("dd-MMM-yyyy");
                    lblToDt.Text = LTDate.ToString("dd-MMM-yyyy");
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;

                }

                else if (cmbOption.SelectedIndex == 7)
                {
                    // Enables and clears the date labels and asks for a single day number. With
                    // AutoPostBack off, the number is checked on the next postback rather than as
                    // soon as it is typed.
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    lblFromDt.Text = "";
                    lblToDt.Text = "";
                    lblNDays.Visible = true;
                    lblNDays.Text = "Day";
                    txtNDays.Visible = true;
                    txtNDays.Text = "";
                    txtNDays.AutoPostBack = false;
                }

                //Current Financial Year Till date
                else if (cmbOption.SelectedIndex == 8)
                {
                    // Gives the same dates as index 1, but leaves the date labels enabled.
                    lblFromDt.Enabled = true;
                    lblToDt.Enabled = true;
                    DateTime NextMonth;
                    NextMonth = System.DateTime.Today;
                    if (NextMonth.Month < FirstMonth)
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (NextMonth.Year - 1);
                    }
                    else
                    {
                        lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + NextMonth.Year;
                    }
                    lblToDt.Text = NextMonth.Day + "-" + rpt.getMonthInWords(NextMonth.Month) + "-" + NextMonth.Year;
                    lblNDays.Visible = false;
                    txtNDays.Visible = false;
                }
            }

            /// <summary>
            /// Handles a changed txtNDays on postback. For index 4 it turns N into a range that
            /// ends today, so N=7 runs from seven days before today to today. It then validates the
            /// text.
            /// </summary>
            protected void txtNDays_TextChanged(object sender, EventArgs e)
            {
                if (cmbOption.SelectedIndex == 4)
                {
                    Report rpt = new Report();
                    DateTime cur_date = DateTime.Today;

                    // When the text is not an integer, only the message is set and the labels keep
                    // their earlier values.
                    bool ndayreslt = IsNumeric(txtNDays.Text);
                    if (!ndayreslt)
                    {
                        lblDateMessage.Text = "Enter Valid N Days.";
                    }
                    else
                    {
                        TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                        DateTime FROMDate = cur_date.Subtract(ts);
                        lblFromDt.Text = FROMDate.ToString("dd-MMM-yyyy");
                        lblToDt.Text = cur_date.ToString("dd-MMM-yyyy");
                    }
                }

                //VALIDATE N DAYS VALUE
                if (txtNDays.Text == "")
                {
                    // A blank entry overwrites any earlier message, including the index 4 one,
                    // sets errorMsg empty and isContain to "YES", and ends the handler.
                    errorMsg = "";
                    isContain = "YES";
                    lblDateMessage.Text = "";
                    lblDateMessage.Text = "Days Cannot Be Blank";
                    txtNDays.Focus();
                    return;
                }

                if (cmbOption.SelectedIndex == 7)
                {
                    // IsNumeric runs first and || short-circuits, so int.Parse only sees text that
                    // already parsed; the accepted range is 1 to 31.
                    if (!IsNumeric(txtNDays.Text) || (int.Parse(txtNDays.Text) <= 0) || (int.Parse(txtNDays.Text) > 31))
                    {
                        errorMsg = "";
                        isContain = "YES";
                        lblDateMessage.Text = "";
                        lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                        txtNDays.Focus();
                        return;
                    }
                }

                else
                {
                    if ((cmbOption.SelectedIndex == 7 && int.Parse(txtNDays.Text) < 0))
                    {
                        errorMsg = "";
                        isContain = "YES";
                        lblDateMessage.Text = "";
                        lblDateMessage.Text = "Day Cannot be less than 0 ";
                        txtNDays.Focus();
                        return;
                    }
                }
            }

            /// <summary>
            /// Reports whether the whole text parses as an Int32 using int.TryParse and the current
            /// culture. Surrounding whitespace and a leading sign are accepted, while decimals,
            /// group separators and values outside the Int32 range give false.
            /// </summary>
            bool IsNumeric(string NDays)
            {
                bool IsInt;
                int X;
                IsInt = int.TryParse(NDays, out X);
                return IsInt;
            }

        #endregion
    }
