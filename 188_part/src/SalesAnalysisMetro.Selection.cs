using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Web.Security;

public partial class SalesAnalysisMetro : System.Web.UI.Page
{
    /// <summary>
    /// Walks lstRows in list order, looks up each item's text in ReportControlMaster and collects
    /// the matching Parameter codes into the rowGroup field as a comma list without repeats. The
    /// codes are appended to whatever rowGroup already held, and tempRowGroup1 grows the same way.
    /// The method also opens the shared connection and always closes it before returning.
    /// </summary>
    private string getRows()
    {
        if (con.State == ConnectionState.Closed)
            con.Open();
        string strAutoPopRows = "";
        try
        {
        foreach (ListItem lstItem in lstRows.Items)
        {
            if ((lstRows.Items.IndexOf(lstItem) >= 0) && lstRows.Items.IndexOf(lstItem) <= lstRows.Items.Count)
            {
                tempRowGroup1 = tempRowGroup1 + " " + lstItem.Text;
                // The control name goes in as an ODBC positional parameter rather than being
                // joined into the SQL text, so item text containing quotes cannot change the
                // query.
                strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("ControlName", lstItem.Text);
                // The shared cmd1 and rdr fields are reused for each item, and the reader is
                // closed before the next item's query runs on the same connection.
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    strAutoPopRows = strAutoPopRows + lstItem.Text.ToString() + ",";
                    // Every row returned for a control name adds one code, so a control mapped to
                    // two parameters contributes both.
                    rowGroup = rowGroup + rdr["Parameter"].ToString() + ",";
                }
                rdr.Close();
            }
            // The session value is rewritten on every pass, so after the loop it holds the
            // space-prefixed texts of all items, for example " Area Brand".
            Session["GetRows"] = tempRowGroup1;
        }
        }
        finally
        {
            // The connection is closed even if a query throws. Any caller that needs it again must
            // reopen it, as the start of this method does.
            con.Close();
        }

        // Null here means no code was ever appended; the empty string is returned in place of
        // null.
        if (rowGroup == null)
        {
            rowGroup = "";
        }
        else
        {
            // Drops the trailing comma left by the loop, for example "X,Y,X," becomes "X,Y,X".
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);

            //to avoid repetition of group names
            string[] split = rowGroup.Split(new Char[] { ',' });
            // The duplicate pass keeps the first occurrence of each code in its original order, so
            // "X,Y,X" becomes "X,Y".
            var noDupList = new List<string>();

            // iterate through the initial list of groupnames
            foreach (var s in split)
            {
                // if the noDupList does not contain the string, add it
                if (!noDupList.Contains(s))
                    noDupList.Add(s);
            }
            rowGroup = "";

            // Create a string array from the noDupList
            string[] strarr = noDupList.ToArray();
            for (int j = 0; j < strarr.Length; j++)
            {
                rowGroup = rowGroup + strarr[j] + ',';
            }
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
            //to avoid repetition of group names end
        }
        return rowGroup;
    }
    /// <summary>
    /// Builds the colGroup field from lstColumns the same way getRows builds rowGroup, with one
    /// difference: the DISTRIBUTOR, ITEM and BRAND codes get an "ALIAS" suffix.
    /// </summary>
    private string getColumns()
    {
        if (con.State == ConnectionState.Closed)
            con.Open();
        string strAutoPopCols = "";
        try
        {
        foreach (ListItem lstItem in lstColumns.Items)
        {
            if ((lstColumns.Items.IndexOf(lstItem) >= 0) && lstColumns.Items.IndexOf(lstItem) <= lstColumns.Items.Count)
            {
                tempColGroup1 = tempColGroup1 + " " + lstItem.Text;
                strQuery = "select Parameter from ReportControlMaster where ControlName = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("ControlName", lstItem.Text);
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    // Only these three codes are suffixed, so ITEM is stored as "ITEMALIAS" while
                    // every other code is stored unchanged. The move handlers below compare the
                    // suffixed form to find blocked entries.
                    if (rdr["Parameter"].ToString() == "DISTRIBUTOR" || rdr["Parameter"].ToString() == "ITEM" || rdr["Parameter"].ToString() == "BRAND")
                    {
                        strAutoPopCols = strAutoPopCols + lstItem.Text.ToString() + ",";
                        colGroup = colGroup + rdr["Parameter"].ToString() + "ALIAS,";
                    }
                    else
                    {
                        strAutoPopCols = strAutoPopCols + lstItem.Text.ToString() + ",";
                        colGroup = colGroup + rdr["Parameter"].ToString() + ",";
                    }
                }
                rdr.Close();
            }
            // Holds the space-prefixed texts of all column items once the loop ends.
            Session["GetCols"] = tempColGroup1;
        }
        }
        finally
        {
            con.Close();
        }
        if (colGroup == null)
        {
            colGroup = "";
        }
        else
        {
            // Duplicates are removed after the suffix is added, so "ITEMALIAS" and a plain "ITEM"
            // would both survive.
            colGroup = colGroup.Substring(0, colGroup.Length - 1);

            //to avoid repetition of group names
            string[] split = colGroup.Split(new Char[] { ',' });
            var noDupList = new List<string>();

            // iterate through the initial list of groupnames
            foreach (var s in split)
            {
                // if the noDupList does not contain the string, add it
                if (!noDupList.Contains(s))
                    noDupList.Add(s);
            }
            colGroup = "";

            // Create a string array from the noDupList
            string[] strarr = noDupList.ToArray();
            for (int i = 0; i < strarr.Length; i++)
            {
                colGroup = colGroup + strarr[i] + ',';
            }
            colGroup = colGroup.Substring(0, colGroup.Length - 1);
            //to avoid repetition of group names end

        }
        return colGroup;
    }

    /// <summary>
    /// Joins the Value of every lstOrderBy item with commas in list order. For example, values A
    /// and B give "A,B", and an empty list gives "".
    /// </summary>
    private string getOrderList()
    {
        string order = "";
        foreach (ListItem lstItem in lstOrderBy.Items)
        {
            order = order + lstItem.Value + ",";
        }
        if (order != "")
            return order.Remove(order.Length - 1);
        return order;
    }
    /// <summary>
    /// Removes the selected criterion from the list box and from the grpList table kept in session,
    /// and does nothing when no item is selected.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, System.EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            // Rows.Find searches the table's primary key, so the session table must have one whose
            // values match the criterion text.
            DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            if (dr != null)
            {
                dataTable.Rows.Remove(dr);
                // The table is written back to session only when a row was actually removed.
                Session["grpList"] = dataTable;
            }
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }
    /// <summary>
    /// Counts the items in lstRows, stores the result in the rowGroupCnt field and returns it.
    /// </summary>
    private int getRowsCount()
    {
        rowGroupCnt = 0;
        foreach (ListItem lstItem in lstRows.Items)
        {
            if ((lstRows.Items.IndexOf(lstItem) >= 0) && lstRows.Items.IndexOf(lstItem) <= lstRows.Items.Count)
            {
                rowGroupCnt = rowGroupCnt + 1;
            }
        }
        return rowGroupCnt;
    }
    /// <summary>
    /// The four reorder handlers differ only in the list passed and the flag: true for the up
    /// buttons, false for the down ones.
    /// </summary>
    protected void btnRowsUP_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }
    protected void btnColUp_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }
    protected void btnColDown_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }
    protected void btnRowDown_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }
    /// <summary>
    /// Moves the selected column item to the rows list unless it matches an aliased entry. Calling
    /// getColumns first also rebuilds colGroup and Session["GetCols"] as a side effect.
    /// </summary>
    private void btnColToRow_Click(object sender, System.EventArgs e)
    {
        string columns = getColumns();
        string[] strarr = null;
        bool value = false;
        if (columns != null)
        {
            // getColumns returns "" rather than null, so strarr is always set here, and an empty
            // result splits into one empty entry.
            strarr = columns.Split(new Char[] { ',' });
        }
        for (int i = 0; i < strarr.Length; i++)
        {
            if (lstColumns.SelectedIndex > -1)
            {

                // An entry blocks the move when it equals the selected text with "ALIAS" added, or
                // the selected text equals the entry with "ALIAS" added. For example, entry
                // "ITEMALIAS" blocks an item whose text is "ITEM".
                if (strarr[i] + "ALIAS" == lstColumns.SelectedItem.Text || strarr[i] == lstColumns.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                    value = true;
                }
            }
        }
        if (!value)
        {
            Move.moveListData(lstColumns, lstRows);
        }

    }
    /// <summary>
    /// Moves the selected row item to the columns list. Calling getRows first also rebuilds
    /// rowGroup and Session["GetRows"].
    /// </summary>
    protected void btnRowToCol_Click(object sender, System.EventArgs e)
    {
        string rows = getRows();
        string[] strarr = null;
        bool value = false;
        if (rows != null)
        {
            strarr = rows.Split(new Char[] { ',' });
        }
        if (lstRows.SelectedIndex > -1)
        {
            // CHALAN and VOUCHER are refused by item value before the alias check runs, and the
            // handler returns at once with a message.
            if (lstRows.SelectedItem.Value == "CHALAN" || lstRows.SelectedItem.Value == "VOUCHER")
            {
                lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                return;
            }

            for (int i = 0; i < strarr.Length; i++)
            {
                if (strarr[i] + "ALIAS" == lstRows.SelectedItem.Text || strarr[i] == lstRows.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                    value = true;
                }
            }
            // The move happens only when no entry matched. Nothing happens when no row is
            // selected.
            if (!value)
            {
                Move.moveListData(lstRows, lstColumns);
            }
        }

    }
    /// <summary>
    /// Returns the selection screen to its starting state: the date range becomes the month of t,
    /// the group list is reloaded, and the report settings stored in session are cleared.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;
        ddlValue.DataSource = null;
        ddlValue.DataBind();
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");
        ddlDataClause.SelectedIndex = 0;
        cmbOption.SelectedIndex = 0;
        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstCriteria.Items.Clear();
        ddlInvTP.SelectedIndex = 0;
        chkOrderBy.Checked = false;
        txtHaving.Text = ">0";
        TextBox7.Text = "";
        txtNDays.Text = "";


        // t1 starts at day 1 of t's month, then moves one month forward and one day back to reach
        // that month's last day. For month 4 this gives day 30.
        t1 = new DateTime(t.Year, t.Month, 1);
        lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
        t1 = t1.AddMonths(1);
        t1 = t1.AddDays(-1);
        lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
        query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='true' order by controlname";
        // Only rows flagged IsApplicable are loaded, and the sorted view is kept in
        // Session["GroupID"] for later use.
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
        DataView dvProduct = ds.Tables["Category"].DefaultView;
        dvProduct.Sort = "ControlName";
        Session["GroupID"] = dvProduct;
        lstGroup.DataSource = ds;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();

        Session["strSql"] = null;
        Session["Criteria"] = null;
        Session["Top"] = null;
        Session["hClause"] = null;
        Session["sort"] = null;


        // The grpList table must already be in session, because its rows are cleared in place
        // rather than replaced.
        dataTable = (DataTable)Session["grpList"];
        dataTable.Rows.Clear();



    }
    /// <summary>
    /// Fills the from and to date labels for the chosen period option. At most one branch runs,
    /// since each compares SelectedIndex with a different value. The N-days box is hidden and set
    /// to post back first, and only the branches that need it change that.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Report rpt = new Report();
        DateTime today = DateTime.Today;
        lblNDays.Visible = false;
        txtNDays.Visible = false;
        txtNDays.AutoPostBack = true;
        if (cmbOption.SelectedIndex == 0)//Current Month
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = new DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = d.Day + "-" + rpt.getMonthInWords(d.Month) + "-" + d.Year;
            d = d.AddMonths(1);
            d = d.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(d.Year, d.Month) + "-" + rpt.getMonthInWords(d.Month) + "-" + d.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 1)//Current Year
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = DateTime.Today;
            // Before the fiscal start month, the running fiscal year began last calendar year. For
            // example, with FirstMonth 4 and today in month 2 of year Y, the range starts on day
            // 01 of month 4 of year Y-1.
            if (d.Month < FirstMonth)
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year);
            }

            lblToDt.Text = d.Day + "-" + rpt.getMonthInWords(d.Month) + "-" + d.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 2)// Previous Month
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = new DateTime(today.Year, today.Month, 1);
            // For January, the previous month is month 12 of the prior year. Every other month
            // simply subtracts one.
            lblFromDt.Text = d.Day + "-" + rpt.getMonthInWords(d.Month == 1 ? 12 : d.Month - 1)
                + "-" + (d.Month == 1 ? Convert.ToString((d.Year - 1)) : d.Year.ToString());
            d = d.AddMonths(1);
            d = d.AddDays(-1);
            // d was moved to the last day of the current month, so d.Month is still the current
            // month and the same minus-one rule picks last month's length. For January,
            // DaysInMonth uses month 12 of the current year, which always has 31 days like the
            // prior December.
            lblToDt.Text = DateTime.DaysInMonth(d.Year, d.Month == 1 ? 12 : d.Month - 1) + "-" + rpt.getMonthInWords(d.Month == 1 ? 12 : d.Month - 1)
                + "-" + (d.Month == 1 ? Convert.ToString((d.Year - 1)) : d.Year.ToString());
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 3)//Previous Year
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = DateTime.Today;
            // The range starts one fiscal year before the current fiscal year.
            if (d.Month < FirstMonth)
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year - 1 - 1);
            }
            else
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year - 1);
            }
            if (d.Month < FirstMonth)
            {
                // Takes the day before the current fiscal year's start and shows it one year
                // earlier. With FirstMonth 4 and month 2 of year Y, that is day 31 of month 3,
                // shown with year Y-1.
                DateTime fiscalYearStart = new DateTime(d.Year, FirstMonth, 1);
                TimeSpan t = new TimeSpan(24, 0, 0);
                DateTime result = fiscalYearStart.Subtract(t);
                lblToDt.Text = result.Day + "-" + rpt.getMonthInWords(result.Month) + "-" + (result.Year - 1);
            }
            else
            {
                // From month FirstMonth onward, the next fiscal start is in Y+1, so the day before
                // it, shown one year earlier, is day 31 of month 3 of year Y. For FirstMonth 1
                // this becomes day 31 of month 12 of year Y-1.
                DateTime fiscalYearStart = new DateTime(d.Year + 1, FirstMonth, 1);
                TimeSpan t = new TimeSpan(24, 0, 0);
                DateTime result = fiscalYearStart.Subtract(t);
                lblToDt.Text = result.Day + "-" + rpt.getMonthInWords(result.Month) + "-" + (result.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
        if (cmbOption.SelectedIndex == 4)//Last N Days
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            // Both labels stay empty until txtNDays_TextChanged receives a number of days.
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;
            txtNDays.Text = "";
            lblNDays.Text = "Last N Days";
        }
        if (cmbOption.SelectedIndex == 5)//Current Week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = DateTime.Today;
            // DayOfWeek counts from Sunday as 0, so the week runs from Sunday to Saturday. On
            // Wednesday (3), the range starts 3 days back and ends 3 days ahead.
            int diff = (int)d.DayOfWeek;
            int toSubtract = 6 - (int)d.DayOfWeek;
            DateTime FromDate = d.Subtract(new TimeSpan(diff, 0, 0, 0));
            DateTime ToDate = d.Add(new TimeSpan(toSubtract, 0, 0, 0));
            lblFromDt.Text = FromDate.ToString("dd-MMM-yyyy");
            lblToDt.Text = ToDate.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 6)//Previous Week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime d = DateTime.Today;
            int diff = (int)d.DayOfWeek;
            // Finds this week's Sunday, steps back 7 days, and spans 6 more days, giving the
            // previous Sunday through Saturday.
            DateTime SunDate = d.Subtract(new TimeSpan(diff, 0, 0, 0));
            DateTime FromDate = SunDate.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime ToDate = FromDate.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = FromDate.ToString("dd-MMM-yyyy");
            lblToDt.Text = ToDate.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 7)//Monthly Wise
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            lblNDays.Text = "Day";
            txtNDays.Visible = true;
            txtNDays.Text = "";
            // In this mode the day box does not post back on its own. Its value is checked by
            // txtNDays_TextChanged when a later postback raises that event.
            txtNDays.AutoPostBack = false;
        }
        if (cmbOption.SelectedIndex == 8) //Closing Year
        {
            // Gives the same dates as the Current Year option, but leaves the labels enabled.
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            DateTime d = DateTime.Today;
            if (d.Month < FirstMonth)
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01" + "-" + rpt.getMonthInWords(FirstMonth) + "-" + (d.Year);
            }
            lblToDt.Text = d.Day + "-" + rpt.getMonthInWords(d.Month) + "-" + d.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
    }

    /// <summary>
    /// Validates the N-days box. For Last N Days it also computes the range, and for Monthly Wise
    /// it checks the day number.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, System.EventArgs e)
    {

        if (cmbOption.SelectedIndex == 4)//Last N Days
        {
            Report rpt = new Report();
            DateTime today = DateTime.Today;
            bool isNumeric = IsNumeric(txtNDays.Text);
            if (!isNumeric)
            {
                lblDateMessage.Text = "Enter Valid N Days.";
            }
            else
            {
                // For example, N = 7 sets the from date seven days before today and the to date to
                // today.
                TimeSpan t = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                DateTime dtfnd = today.Subtract(t);
                lblFromDt.Text = dtfnd.ToString("dd-MMM-yyyy");
                lblToDt.Text = today.ToString("dd-MMM-yyyy");
            }
        }
        // The blank check runs after the Last N Days branch. With an empty box, that branch's
        // "Enter Valid N Days." message is replaced by this one.
        if (txtNDays.Text == "")
        {
            errorMsg = "";
            isContain = "YES";
            lblDateMessage.Text = "";
            lblDateMessage.Text = "Days Cannot Be Blank";
            txtNDays.Focus();
            return;
        }
        if (cmbOption.SelectedIndex == 7)//Monthly Wise
        {
            // The || operator stops at the first true test, so int.Parse runs only after IsNumeric
            // succeeded. Values 0 and 32 are both rejected, while 1 through 31 pass.
            if (!IsNumeric(txtNDays.Text) || (int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31))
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

    /// <summary>
    /// Returns true only when the text parses as a whole 32-bit integer. Empty text, decimals and
    /// values outside the Int32 range give false, while a leading sign or surrounding spaces are
    /// accepted.
    /// </summary>
    private Boolean IsNumeric(string NDays)
    {
        Int32 d;
        Boolean valid = Int32.TryParse(NDays, out d);
        return valid;
    }
}
