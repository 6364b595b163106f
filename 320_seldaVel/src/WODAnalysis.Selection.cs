/*
 * Runs the selection step of the WOD analysis page. Users place report controls into the row,
 * column, order-by and subtotal lists, add filter criteria, and pick a date range. The getRows and
 * getColumns helpers turn the row and column lists into comma-separated, de-duplicated parameter
 * strings by looking up each control in ReportControlMaster over the shared ODBC connection.
 * Commands, readers and results pass through page fields (con, cmd1, rdr, strQuery, rowGroup,
 * colGroup, t, t1). Filter criteria are held twice, as display text in lstCriteria and as rows of
 * the DataTable in Session["grpList"], and the handlers that add, remove and reset criteria keep
 * the two in step. Most handlers return at once when isAccessDenied is set, and Excel export
 * reuses the report generation handler.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Runtime.CompilerServices;

namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Builds the row grouping string from lstRows by mapping each item's text to its
        /// ReportControlMaster Parameter. Every row the query returns is appended, so items "Area"
        /// and "Zone" that both map to AREA first give "AREA,AREA,". The trailing comma is then
        /// trimmed and repeats are dropped in first-seen order, which yields "AREA". The result is
        /// stored in the rowGroup field and also returned.
        /// </summary>
        private string getRows()
        {
            try
            {
                // The connection is a shared page field, so it is opened only when closed, and the
                // finally block below closes it on every exit path.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                string myRowId = "";
                // Both accumulators are reset on each call, so repeated postbacks do not carry
                // over text from an earlier call.
                tempRowGroup1 = "";
                rowGroup = "";
                foreach (ListItem lItem2 in lstRows.Items)
                {
                    if (lstRows.Items.IndexOf(lItem2) >= 0 && lstRows.Items.IndexOf(lItem2) <= (lstRows.Items.Count))
                    {
                        // Collects the display texts separated by spaces, with a leading space.
                        // Items "Area" and "Brand" give " Area Brand".
                        tempRowGroup1 = tempRowGroup1 + " " + lItem2.Text;
                        // The control name is bound as an ODBC positional parameter, so list text
                        // is never spliced into the SQL.
                        strQuery = "select Parameter from ReportControlMaster where ControlName =?";
                        cmd1 = new OdbcCommand(strQuery, con);
                        cmd1.Parameters.Add("ControlName", OdbcType.VarChar).Value = lItem2.Text;
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            myRowId = myRowId + lItem2.Text + ",";
                            rowGroup = rowGroup + rdr["Parameter"] + ",";
                        }
                    }
                    // Written on every iteration, so once the loop ends the session holds the full
                    // space-separated list of row texts.
                    Session["GetRows"] = tempRowGroup1;
                }

                con.Close();
                //trimming comma from rowGroup String.
                if (rowGroup == null)
                    rowGroup = "";
                else
                {
                    // Drops the final comma that the loop leaves after the last parameter.
                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                    string rowGroupList = rowGroup;
                    char[] separators = { ',' };
                    string[] rws = rowGroupList.Split(separators);
                    List<string> alphaTable = new List<string>();
                    foreach (string ss in rws)
                    {
                        // A linear Contains check keeps only the first occurrence of each
                        // parameter and keeps the original order, so "AREA,BRAND,AREA" becomes
                        // "AREA,BRAND".
                        if (!alphaTable.Contains(ss))
                            alphaTable.Add(ss);
                    }
                    // The string is rebuilt from the de-duplicated list, with the same
                    // join-then-trim pattern as above.
                    rowGroup = "";
                    var arrays = alphaTable.ToArray();
                    for (int jj = 0; jj < arrays.Length; jj++)
                    {
                        rowGroup = rowGroup + arrays[jj] + ",";
                    }

                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                }

            }
            catch (Exception e)
            {
                // Any failure is only logged. The method still returns whatever rowGroup held when
                // the exception happened.
                exp.WriteToLog("WODAnalysis.aspx.cs :getRows ", e.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }

            return rowGroup;
        }

        /// <summary>
        /// Works like getRows but for lstColumns, with one difference. The parameters DISTRIBUTOR,
        /// ITEM and BRAND get the suffix "ALIAS", so columns Brand and Month give
        /// "BRANDALIAS,MONTH". The rows-to-columns and columns-to-rows handlers rely on that suffix
        /// to detect controls that appear on both axes.
        /// </summary>
        private string getColumns()
        {
            try
            {
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                string myRowId = "";
                tempColGroup1 = "";
                colGroup = "";
                foreach (ListItem lItem2 in lstColumns.Items)
                {
                    if (lstColumns.Items.IndexOf(lItem2) >= 0 && lstColumns.Items.IndexOf(lItem2) <= (lstColumns.Items.Count))
                    {
                        // Same space-separated text as in getRows, later stored as
                        // Session["GetCols"].
                        tempColGroup1 = tempColGroup1 + " " + lItem2.Text;
                        strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                        cmd1 = new OdbcCommand(strQuery, con);
                        cmd1.Parameters.Add("ControlName", OdbcType.VarChar).Value = lItem2.Text;
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            // Only these three parameters are renamed. Every other parameter is
                            // appended unchanged.
                            if (rdr["Parameter"].ToString() == "DISTRIBUTOR" || rdr["Parameter"].ToString() == "ITEM" || rdr["Parameter"].ToString() == "BRAND")
                            {
                                myRowId = myRowId + lItem2.Text + ",";
                                colGroup = colGroup + rdr["Parameter"] + "ALIAS,";
                            }
                            else
                            {
                                myRowId = myRowId + lItem2.Text + ",";
                                colGroup = colGroup + rdr["Parameter"] + ",";
                            }
                        }
                    }
                    Session["GetCols"] = tempColGroup1;
                }
                con.Close();
                if (colGroup == null)
                    colGroup = "";
                else
                {
                    // Trims the trailing comma, then removes repeats in first-seen order, as
                    // getRows does.
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);
                    string colGroupList = colGroup;
                    char[] separators = { ',' };
                    string[] rws1 = colGroupList.Split(separators);
                    List<string> alpha = new List<string>();
                    foreach (string ss in rws1)
                    {
                        if (!alpha.Contains(ss))
                            alpha.Add(ss);
                    }
                    colGroup = "";
                    var arry = alpha.ToArray();
                    for (int jj = 0; jj < arry.Length; jj++)
                    {
                        colGroup = colGroup + arry[jj] + ",";
                    }
                   
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);                   
                }
            }
            catch (Exception e)
            {
                // Errors are logged and colGroup is returned as it stood when the failure
                // happened.
                exp.WriteToLog("WODAnalysis.aspx.cs :getCols ", e.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }

            return colGroup;
        }

        /// <summary>
        /// Joins the Value of every lstOrderBy item with commas and drops the last comma. Values
        /// "A" and "B" give "A,B". An empty list returns "".
        /// </summary>
        private string getOrderList()
        {
            string rowId = "";
            foreach (ListItem lItem1 in lstOrderBy.Items)
            {
                rowId = rowId + lItem1.Value + ",";
            }
            if (rowId != "")
                return (rowId.Remove(rowId.Length - 1));
            else
                return rowId;
        }

        /// <summary>
        /// Removes the selected criterion from both the visible list and the session DataTable.
        /// Rows.Find needs a primary key on that table, and the key looked up is the "Label:
        /// value" display text that btnAddCriteria writes into the Name column.
        /// </summary>
        protected void btnRemoveCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstCriteria.SelectedIndex != -1)
            {
                dataTable = (DataTable)Session["grpList"];
                DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
                if (dr != null)
                {
                    dataTable.Rows.Remove(dr);
                    Session["grpList"] = dataTable;
                }
                // The list item is removed by its text even when no matching DataRow was found, so
                // the list is cleared regardless of the table.
                lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
            }
        }

        /// <summary>
        /// The four reorder handlers only check access and then hand the list to Move.reorderList,
        /// passing true from the Up buttons and false from the Down buttons.
        /// </summary>
        protected void btnRowsUP_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstRows, true);
        }

        protected void btnColUp_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstColumns, true);
        }

        protected void btnColDown_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstColumns, false);
        }

        protected void btnRowDown_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstRows, false);
        }

        /// <summary>
        /// Moves the selected column into the rows list, unless the column takes part in the ALIAS
        /// pairing from getColumns. For each entry in colGroup, the move is refused when
        /// entry+"ALIAS" equals the selected text, or when the entry equals the selected
        /// text+"ALIAS". The warning goes to lblDateMessage.
        /// </summary>
        private void btnColToRow_Click(object sender, EventArgs e)
        {
            string[] rws = new string[] { };
            bool exists = false;
            int j;
            // Also refreshes colGroup and Session["GetCols"] as a side effect, because getColumns
            // writes both.
            string columnList = getColumns();
            char[] separators = { ',' };
            // When the split is skipped, rws stays an empty array, so the loop does nothing and
            // the move goes ahead.
            if (columnList != null)
                rws = columnList.Split(separators);

            for (j = 0; j < rws.Length; j++)
            {

                if (lstColumns.SelectedIndex > -1 && rws[j] + "ALIAS" == (lstColumns.SelectedItem.Text))
                {
                    lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                    exists = true;
                }
                else if (lstColumns.SelectedIndex > -1 && rws[j] == lstColumns.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                    exists = true;
                }

            }
            if (!exists)
            {
                Move.moveListData(lstColumns, lstRows);
            }
        }

        /// <summary>
        /// Moves the selected row item into the columns list, using the reverse of the ALIAS check
        /// above against the current row grouping.
        /// </summary>
        protected void btnRowToCol_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string[] rws = new string[] { };
            bool exists = false;

            int j;
            // Calls getRows, which also refreshes rowGroup and Session["GetRows"].
            string rowList = getRows();
            char[] separators = { ',' };
            if (rowList != null)
                rws = rowList.Split(separators);
            if (lstRows.SelectedIndex > -1)
            {
                // Controls with value CHALAN or VOUCHER may only be used as rows, so the handler
                // stops before the ALIAS check.
                if (lstRows.SelectedItem.Value == "CHALAN" || lstRows.SelectedItem.Value == "VOUCHER")
                {
                    lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                    return;
                }
                for (j = 0; j < rws.Length; j++)
                {
                    if (rws[j] + "ALIAS" == (lstRows.SelectedItem.Text))
                    {
                        lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                        exists = true;
                    }
                    else if (rws[j] == lstRows.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                        exists = true;
                    }
                }
                // The move only happens when no entry matched. Several matches just overwrite the
                // same message.
                if (!exists)
                {
                    Move.moveListData(lstRows, lstColumns);
                }
            }
        }

        /// <summary>
        /// Puts the whole selection form back to its start state. It clears the inputs and lists,
        /// sets the date labels to the first and last day of the current month, and rebinds
        /// lstGroup from ReportControlMaster. It also clears the session query state and the
        /// criteria rows.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtValue.Text = "";
            hdfValueid.Value="";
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
            // ">0" is the default having condition. ddlDataClause changes it to "<0" for RETURN.
            txtHaving.Text = ">0";
            TextBox7.Text = "";
            txtNDays.Text = "";
            // Uses the page field t as "today". For a month with 30 days, the labels read
            // "1-<month>-<year>" and "30-<month>-<year>".
            t1 = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
            t1 = t1.AddMonths(1);
            t1 = t1.AddDays(-1);
            lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
            // Controls that are not applicable, and the five listed control ids, are left out of
            // the group list.
            query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='true' and ControlId not in('SALESVALUE','UOM','DPARTY','PARTY','CUSTID') order by controlname";
            ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Category", query);
            DataView dv = ds.Tables["Category"].DefaultView;
            dv.Sort = "ControlName";
            // A view of the same data, sorted by ControlName, is kept in the session under
            // GroupID.
            Session["GroupID"] = dv;
            lstGroup.Items.Clear();
            lstGroup.DataSource = ds;
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();
            Session["strSql"] = null;
            Session["Criteria"] = null;
            Session["Top"] = null;
            Session["hClause"] = null;
            Session["sort"] = null;
            // Only the rows are cleared, so the GroupID/Name/id columns stay in place for later
            // criteria.
            dataTable = (DataTable)Session["grpList"];
            dataTable.Rows.Clear();
        }

        /// <summary>
        /// Fills lblFromDt and lblToDt for the chosen preset, which is picked by position in
        /// cmbOption: 0 month to date, 1 and 8 financial year to date, 2 previous month, 3 previous
        /// financial year, 4 last N days, 5 this week, 6 last week, 7 single day. FirstMonth is the
        /// month in which the financial year starts.
        /// </summary>
        protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Every branch works from today's date, held in the shared field t.
            t = System.DateTime.Today;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
            txtNDays.AutoPostBack = true;
            // Month to date: the 1st of the current month up to today. The "To" label comes from
            // DateTime.Now in dd-MMM-yyyy format.
            if (cmbOption.SelectedIndex == 0)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                t1 = new DateTime(t.Year, t.Month, 1);
                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);
                lblToDt.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            else if (cmbOption.SelectedIndex == 1)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                t1 = DateTime.Today;
                // Financial year to date. With FirstMonth 4 and today in month 2 of year Y, the
                // year has not yet reached its start month, so the start is the 1st of month 4 in
                // Y-1. In month 5 of Y it would be the 1st of month 4 in Y.
                if (t1.Month < FirstMonth)
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                }
                else
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + t1.Year;
                }
                lblToDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            else if (cmbOption.SelectedIndex == 2)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                t1 = new DateTime(t.Year, t.Month, 1);
                // Previous month. The day is always 1, and January wraps back to month 12 of the
                // previous year. In month 1 of Y this gives "1-<month 12>-(Y-1)".
                lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());

                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);
                // t1 is now the last day of the current month, so its Month is still the current
                // month. The day count is taken for the month before it, with the same January
                // wrap. In month 1 of Y this gives 31 of month 12, year Y-1.
                lblToDt.Text = System.DateTime.DaysInMonth(t1.Year, (t1.Month == 1 ? 12 : t1.Month - 1)) + "-" + rpt.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            else if (cmbOption.SelectedIndex == 3)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                DateTime T;
                t1 = DateTime.Today;
                // Previous financial year. With FirstMonth 4 and today in month 2 of Y, the
                // current year began in Y-1, so the previous one starts on the 1st of month 4 in
                // Y-2.
                if (t1.Month < FirstMonth)
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1 - 1);
                }
                else
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                }
                if (t1.Month < FirstMonth)
                {
                    // The end is the day before the 1st of FirstMonth. With FirstMonth 4 in year Y
                    // that is the last day of month 3 of Y, and the year is printed as Y-1.
                    DateTime dt = new DateTime(t1.Year, FirstMonth, 1);
                    TimeSpan ts = new TimeSpan(24, 0, 0);
                    T = dt.Subtract(ts);
                    lblToDt.Text = T.Day + "-" + rpt.getMonthInWords(T.Month) + "-" + (T.Year - 1);
                }
                else
                {
                    // Start month already reached. The 1st of month 4 in Y+1, minus one day, is
                    // the last day of month 3 of Y+1, printed as year Y. This closes a range that
                    // began in Y-1.
                    DateTime dt = new DateTime((t1.Year + 1), FirstMonth, 1);
                    TimeSpan ts = new TimeSpan(24, 0, 0);
                    T = dt.Subtract(ts);
                    lblToDt.Text = T.Day + "-" + rpt.getMonthInWords(T.Month) + "-" + (T.Year - 1);
                }
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            #region Last N Days
            else if (cmbOption.SelectedIndex == 4)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                // Last N days: the labels are cleared here and filled in by txtNDays_TextChanged
                // once a number is entered.
                lblFromDt.Text = "";
                lblToDt.Text = "";
                lblNDays.Visible = true;
                txtNDays.Visible = true;
                txtNDays.Text = "";
                lblNDays.Text = "Last N Days";
            }
            #endregion Last N days
            else if (cmbOption.SelectedIndex == 5)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                t1 = DateTime.Today;
                // DayOfWeek counts from Sunday=0, so weeks run Sunday to Saturday. On a Wednesday
                // (3) the range is today-3 to today+3.
                int DaysFromStartOfWeek = (int)t1.DayOfWeek;//sunday=0,monday=1
                int DaysToEndOfWeek = 6 - (int)t1.DayOfWeek;//saturday=6,sunday=0
                DateTime beginning = t1.Subtract(new System.TimeSpan(DaysFromStartOfWeek, 0, 0, 0));
                DateTime end = t1.Add(new System.TimeSpan(DaysToEndOfWeek, 0, 0, 0));
                lblFromDt.Text = beginning.ToString("dd-MMM-yyyy");
                lblToDt.Text = end.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            else if (cmbOption.SelectedIndex == 6)
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                t1 = DateTime.Today;
                int DaysFromStartOfWeek = (int)t1.DayOfWeek;//sunday=0,monday=1
                int DaysToEndOfWeek = 6 - (int)t1.DayOfWeek;//saturday=6,sunday=0
                // Writes the number of days to the end of the week to the log on every selection
                // of this preset.
                exp.WriteToLog("DaysToEndOfWeek", DaysToEndOfWeek.ToString());
                DateTime beginning = t1.Subtract(new System.TimeSpan(DaysFromStartOfWeek, 0, 0, 0));
                // Last week: this week's Sunday minus 7 days gives the previous Sunday, and adding
                // 6 days gives the Saturday after it.
                DateTime StartOfWeek = beginning.Subtract(new System.TimeSpan(7, 0, 0, 0));
                DateTime endOfWeek = StartOfWeek.Add(new System.TimeSpan(6, 0, 0, 0));

                lblFromDt.Text = StartOfWeek.ToString("dd-MMM-yyyy");
                lblToDt.Text = endOfWeek.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            #region Date
            else if (cmbOption.SelectedIndex == 7)
            {
                lblFromDt.Enabled = true;
                lblToDt.Enabled = true;
                lblFromDt.Text = "";
                lblToDt.Text = "";
                lblNDays.Visible = true;
                lblNDays.Text = "Day";
                txtNDays.Visible = true;
                txtNDays.Text = "";
                // In single-day mode the day box does not post back on each change, unlike the
                // last-N-days mode that is set just above.
                txtNDays.AutoPostBack = false;
            }
            #endregion Date
            #region Till Date
            else if (cmbOption.SelectedIndex == 8)
            {
                lblFromDt.Enabled = true;
                lblToDt.Enabled = true;
                t1 = DateTime.Today;
                // This branch computes the same range as financial year to date (index 1), but
                // leaves the date labels enabled.
                if (t1.Month < FirstMonth)
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
                }
                else
                {
                    lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + t1.Year;
                }
                lblToDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            #endregion Till Date

        }

        /// <summary>
        /// Handles entries in the day box. For last N days (index 4), a valid integer N gives a
        /// range from today minus N days to today, so N=10 makes From ten days before To. It then
        /// rejects a blank box and, for single day (index 7), any value outside 1 to 31.
        /// </summary>
        protected void txtNDays_TextChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (cmbOption.SelectedIndex == 4)
            {
                t = System.DateTime.Today;
                // Checked before int.Parse so text that is not a number only sets a message and
                // never throws.
                bool IsNmeric = IsNumeric(txtNDays.Text);
                if (!(IsNmeric))
                {
                    lblDateMessage.Text = "Enter Valid N Days.";
                }
                else
                {
                    System.TimeSpan t1 = new System.TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                    System.DateTime t2 = t.Subtract(t1);
                    lblFromDt.Text = t2.ToString("dd-MMM-yyyy");
                    lblToDt.Text = t.ToString("dd-MMM-yyyy");
                }
            }

            if (txtNDays.Text == "")
            {
                // isContain "YES" and a cleared errorMsg go with the validation message. Focus
                // returns to the box so the user can correct it.
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Days Cannot Be Blank";
                txtNDays.Focus();
                return;
            }
            if (cmbOption.SelectedIndex == 7)
            {
                // A single day must be a number from 1 to 31.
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
            else if (cmbOption.SelectedIndex == 7)
            {
                if (int.Parse(txtNDays.Text) < 0)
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
        /// Accepts only text that int.TryParse can read as an Int32. "", "1.5" and values beyond
        /// the Int32 range all return false.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool success;
            int result;
            success = int.TryParse(NDays, out result);
            return success;

        }


        /// <summary>
        /// Switches the value input when a criterion type is chosen. AREA shows the area name box
        /// and its link button, and any other type shows txtValue. In every case the previous value
        /// and hidden id are cleared.
        /// </summary>
        protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {

                // The selected control id is stored in Session["ControlId"] only when an item past
                // position 0 is selected.
                if (ddlCriteria.SelectedIndex > 0)
                {
                    Session["ControlId"] = ddlCriteria.SelectedValue;
                }
                txtValue.Text = "";
                hdfValueid.Value = "";
                lblDateMessage1.Text="";

                if (ddlCriteria.SelectedValue == "AREA")
                {
                    txtValue.Visible = false;
                    txtAreaName.Visible = true;
                    MyLnkButton.Visible = true;
                }
                else
                {
                    txtValue.Visible = true;
                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", Ex.ToString());
            }
        }

        /// <summary>
        /// Adds a filter criterion as the display text "Label:  value" (a colon and two spaces) to
        /// lstCriteria, and as a GroupID/Name/id row in Session["grpList"]. btnRemoveCriteria later
        /// matches on the same text.
        /// </summary>
        protected void btnAddCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dataTable = (DataTable)Session["grpList"];
            try
            {
                if (ddlCriteria.SelectedValue.ToString() == "AREA")
                {
                    // An AREA criterion is added only while areaViewId is empty. The field is then
                    // set to the area id, so a further AREA criterion is blocked while it stays
                    // set.
                    if (areaViewId == "")
                    {
                        dataTable = (DataTable)Session["grpList"];
                        // Rows.Contains needs a primary key on the table, and it is given the same
                        // display text that is written to Name.
                        if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                        {
                            lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                            DataRow dr = dataTable.NewRow();
                            dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                            dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                            areaViewId = txtAreaID.Text;
                            dr["id"] = areaViewId;
                            dataTable.Rows.Add(dr);
                            Session["grpList"] = dataTable;
                        }
                    }
                }
                else if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text) == null
                    && ddlCriteria.SelectedItem.Text != "Select Criteria" && txtValue.Text != "Select Value" && txtValue.Text != "" && hdfValueid.Value !="")
                {
                    lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text);
                    // The first criterion defines the three columns when the session table has
                    // none yet.
                    if (dataTable.Columns.Count == 0)
                    {
                        dataTable.Columns.Add("GroupID");
                        dataTable.Columns.Add("Name");
                        dataTable.Columns.Add("id");
                    }
                    DataRow dr = dataTable.NewRow();
                    dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text;
                    // Stores the picked value's id, not its display text, so later query building
                    // can filter by id.
                    dr["id"] = hdfValueid.Value.ToString();
                    dataTable.Rows.Add(dr);
                    Session["grpList"] = dataTable;
                }
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :btnAddCriteria_Click()", Ex.ToString());
            }
        }

        /// <summary>
        /// Copies the selected row control into the order-by list. The row's Value can hold several
        /// control ids separated by commas, so value "A,B" builds "?,?" and the query becomes
        /// "where Controlid in (?,?)", with one positional ODBC parameter per id.
        /// </summary>
        protected void btnOrderBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string[] rws = { };
                string placeholders = "";

                if (lstRows.SelectedIndex > -1)
                {
                    string selectedValue = lstRows.SelectedValue;
                    char[] separators = { ',' };
                    if (selectedValue != null)
                        rws = selectedValue.Split(separators);

                    for (int j = 0; j < rws.Length; j++)
                    {
                        placeholders = placeholders + "?" + ",";
                    }

                    con.Open();
                    foreach (ListItem lItem1 in lstRows.Items)
                    {
                        // The placeholder list ends with a comma, and Remove cuts that last
                        // character.
                        strQuery = "select controlname,controlid from ReportControlMaster where Controlid in (" + placeholders.Remove(placeholders.Length - 1) + ")";
                        cmd1 = new OdbcCommand(strQuery, con);
                        for (int j = 0; j < rws.Length; j++)
                        {
                            cmd1.Parameters.Add("Controlid" + j, OdbcType.VarChar).Value = rws[j];
                        }
                        rdr = cmd1.ExecuteReader();
                        while (rdr.Read())
                        {
                            ListItem li = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                            // ListItem equality compares both Text and Value, so a control already
                            // in lstOrderBy is not added again.
                            if (lstOrderBy.Items.IndexOf(li) == -1)
                            {
                                lstOrderBy.Items.Add(li);
                            }
                        }
                    }
                    con.Close();
                }

                // The row selection is cleared so the next click starts from a fresh choice.
                lstRows.SelectedIndex = -1;
            }
            catch (Exception e1)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :btnOrderBy ", e1.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }


        }



        protected void btnOrderUp_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstOrderBy, true);
        }

        protected void btnOrderDown_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstOrderBy, false);
        }

        /// <summary>
        /// Removes only the selected order-by item. With no selection, nothing changes.
        /// </summary>
        protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstOrderBy.SelectedIndex != -1)
            {
                lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
            }
        }

        /// <summary>
        /// Sets the single subtotal control from either the selected row item or the selected
        /// order-by item, never both. Any previous subtotal is replaced, because the list is
        /// cleared before the new item is looked up.
        /// </summary>
        protected void btnSubTotalBy_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            try
            {
                string[] rws = null;
                string rowId;
                if (lstRows.SelectedIndex > -1 && lstOrderBy.SelectedIndex > -1)
                {
                    // Both lists have a selection, so there is no way to tell which one is meant
                    // and the user is asked to pick one.
                    lblDateMessage.Text = "Select Control Either from Row or Order By List";
                    return;
                }
                else
                {
                    if (lstRows.SelectedIndex > -1)
                    {
                        string selectedValue = lstRows.SelectedItem.Value;
                        char[] separators = { ',' };
                        if (selectedValue != null)
                            rws = selectedValue.Split(separators);
                    }
                    else if (lstOrderBy.SelectedIndex > -1)
                    {
                        string selectedValue = lstOrderBy.SelectedItem.Value;
                        char[] separators = { ',' };
                        if (selectedValue != null)
                            rws = selectedValue.Split(separators);
                    }
                    if (rws != null)
                    {
                        // A Value with more than one comma-separated id is a compound control and
                        // cannot be a subtotal level.
                        if (rws.Length > 1)
                        {
                            lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";
                            return;
                        }
                        else
                        {
                            lstSubTotalBy.Items.Clear();
                            rowId = null;
                            if (lstRows.SelectedIndex > -1)
                            {
                                rowId = lstRows.SelectedItem.Value;
                            }
                            else if (lstOrderBy != null && lstOrderBy.SelectedIndex > -1)
                            {
                                rowId = lstOrderBy.SelectedItem.Value;
                            }
                            con.Open();
                            if (!string.IsNullOrEmpty(rowId))
                            {
                                strQuery = "select controlname,controlid from ReportControlMaster where Controlid=?";
                                cmd1 = new OdbcCommand(strQuery, con);
                                cmd1.Parameters.Add("Controlid", OdbcType.VarChar).Value = rowId;
                                rdr = cmd1.ExecuteReader();
                                while (rdr.Read())
                                {
                                    ListItem li = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                                    // The subtotal is added only when there are at least two row
                                    // controls. With a single row, the list stays empty after the
                                    // clear above.
                                    if (lstRows.Items.Count > 1)
                                    {
                                        lstSubTotalBy.Items.Add(li);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                exp.WriteToLog("WODAnalysis.aspx.cs :btnSubTotalBy ", e1.ToString());
            }

            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }         
        }

        /// <summary>
        /// Selecting in one list clears the other, which keeps the either/or rule that
        /// btnSubTotalBy enforces.
        /// </summary>
        protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstOrderBy.SelectedIndex = -1;
        }

        protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstRows.SelectedIndex = -1;
        }

        protected void btnSubTotalRemove_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstSubTotalBy.SelectedIndex != -1)
            {
                lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);
            }
        }


        /// <summary>
        /// When the second view (index 1) becomes active, this queues the client function seturl()
        /// to run on page load. The key "Scripturl" stops the same script from being registered
        /// twice in one response.
        /// </summary>
        protected void mvWOD_ActiveViewChanged(object sender, EventArgs e)
        {
            if (mvWOD.ActiveViewIndex == 1)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
            }
        }

        /// <summary>
        /// Returns to the first view, the selection form.
        /// </summary>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            mvWOD.ActiveViewIndex = 0;
        }

        protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // RETURN data makes the having condition "<0". Every other clause restores ">0", the
            // same default that btnReset sets.
            if (ddlDataClause.SelectedValue.ToString() == "RETURN")
            {
                txtHaving.Text = "<0";
            }
            else
            {
                txtHaving.Text = ">0";
            }
        }

        protected void btnExportExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The flag is set before the generate handler runs, so that handler can see this is an
            // export. It is called with null sender and args, so it must not rely on them.
            IsDirectExport = true;
            btnGenrate_Click(null, null);
        }

    }
}
