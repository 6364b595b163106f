/*
 * Builds the grouping, ordering and filter inputs for a sales analysis report page and handles the
 * page's buttons and drop-downs. getRows and getColumns look up each list-box entry's Parameter in
 * ReportControlMaster over the shared mainConnection and drop duplicates, and the move handlers
 * call them to decide whether an entry may change lists. Date labels follow the chosen period
 * option, and the unit drop-down follows the chosen database. Criteria are kept twice: as text in
 * lstCriteria and as rows of the DataTable under Session["grpList"]. Most handlers return at once
 * when isAccessDenied is set.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using Excel = Microsoft.Office.Interop.Excel;
using ESpiritDAL;
using System.Configuration; 
using System.Collections.Generic;
using System.Linq;

namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Returns the Parameter values for lstRows' entries, joined by commas in list order
        /// without duplicates, and leaves the result in the rowGroup field. It opens mainConnection
        /// if closed, runs one lookup per entry, and closes the connection both on the normal path
        /// and in finally.
        /// </summary>
        private string getRows()
        {
            try
            {
                if (mainConnection.State == ConnectionState.Closed)
                {
                    mainConnection.Open();
                }
                string tempRowGroup = "";
                // tempRowGroup1 and rowGroup are page fields, reset so text from an earlier call
                // is not carried over.
                tempRowGroup1 = "";
                rowGroup = "";
                // IndexOf returns a position from 0 to Count - 1 for any item taken from this
                // collection, so every entry passes the range test and is looked up.
                foreach (ListItem l in lstRows.Items)
                    if (lstRows.Items.IndexOf(l) >= 0 && lstRows.Items.IndexOf(l) <= lstRows.Items.Count)
                    {
                        // Builds a space-separated text list with a leading space; entries A and B
                        // give " A B".
                        tempRowGroup1 = tempRowGroup1 + ' ' + l.Text;
                        // The control text goes in as a bound parameter, and each pass replaces
                        // the shared lookupCommand and dataReader fields with a new command and
                        // reader.
                        query = "select Parameter from ReportControlMaster where ControlName =?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = l.Text;
                        dataReader = lookupCommand.ExecuteReader();
                        while (dataReader.Read())
                        {
                            tempRowGroup = tempRowGroup + l.Text + ",";
                            // Each Parameter row returned for the entry is appended with a
                            // trailing comma, so a name mapped to several rows adds each value and
                            // a name with no row adds nothing.
                            rowGroup = rowGroup + dataReader["Parameter"] + ",";
                        }
                        // Rewritten on each pass, so the session ends up holding the full text
                        // list built above.
                        Session["GetRows"] = tempRowGroup1;
                    }
                mainConnection.Close();
                if (rowGroup == null)
                    rowGroup = "";
                else
                {
                    // Drops the trailing comma, splits, and keeps the first occurrence of each
                    // value: ITEM,BRAND,ITEM, becomes ITEM,BRAND,ITEM, then the list ITEM, BRAND,
                    // and is joined back as ITEM,BRAND.
                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                    string[] arrrowGroup = rowGroup.Split(',');
                    List<string> unqRowGroup = new List<string>();
                    foreach (string sRowGroup in arrrowGroup)
                    {
                        if (!unqRowGroup.Contains(sRowGroup))
                            unqRowGroup.Add(sRowGroup);
                    }
                    // Rebuilds the string from the unique list and trims the final comma again,
                    // keeping first-seen order.
                    rowGroup = "";
                    foreach (string sRowGroup in unqRowGroup.ToArray())
                    {
                        rowGroup = rowGroup + sRowGroup + ",";
                    }
                    rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
                }
            }
            catch (Exception excp)
            {
                // Errors are logged under the getRows tag and not rethrown, so the method still
                // reaches the return with whatever rowGroup holds.
                exp.WriteToLog("SalesAnalysis.aspx.cs :getRows ", excp.ToString());
            }
            finally
            {
                if (mainConnection.State == ConnectionState.Open)
                    mainConnection.Close();
            }
            return rowGroup;
        }

        /// <summary>
        /// Does the same lookup and de-duplication as getRows for lstColumns, with two differences.
        /// DISTRIBUTOR, ITEM and BRAND are stored with an ALIAS suffix, and the text list goes to
        /// Session["GetCols"]. The result is also left in the colGroup field.
        /// </summary>
        private string getColumns()
        {
            try
            {
                if (mainConnection.State == ConnectionState.Closed)
                {
                    mainConnection.Open();
                }
                string tempColGroup = "";
                tempColGroup1 = "";
                colGroup = "";
                foreach (ListItem l in lstColumns.Items)
                {
                    if (lstColumns.Items.IndexOf(l) >= 0 && lstColumns.Items.IndexOf(l) <= lstColumns.Items.Count)
                    {
                        tempColGroup1 = tempColGroup1 + ' ' + l.Text;
                        query = "select Parameter from ReportControlMaster where ControlName =?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = l.Text;
                        dataReader = lookupCommand.ExecuteReader();
                        while (dataReader.Read())
                        {
                            // The three named Parameters get ALIAS appended, so DISTRIBUTOR
                            // becomes DISTRIBUTORALIAS, while any other value is kept as it is.
                            // De-duplication then treats the suffixed form as its own value.
                            if (dataReader["Parameter"].ToString() == "DISTRIBUTOR" || dataReader["Parameter"].ToString() == "ITEM" || dataReader["Parameter"].ToString() == "BRAND")
                            {
                                tempColGroup = tempColGroup + l.Text + ",";
                                colGroup = colGroup + dataReader["Parameter"] + "ALIAS,";
                            }
                            else
                            {
                                tempColGroup = tempColGroup + l.Text + ",";
                                colGroup = colGroup + dataReader["Parameter"] + ",";
                            }
                        }
                    }
                    // Unlike in getRows, this store sits outside the range test, but both run once
                    // per entry.
                    Session["GetCols"] = tempColGroup1;
                }
                mainConnection.Close();
                if (colGroup == null)
                    colGroup = "";
                else
                {
                    // Drops the trailing comma, removes repeated values while keeping first-seen
                    // order, and rejoins with commas, as getRows does.
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);
                    string[] arrcolGroup = colGroup.Split(',');
                    List<string> unqColGroup = new List<string>();
                    foreach (string sColGroup in arrcolGroup)
                    {
                        if (!unqColGroup.Contains(sColGroup))
                            unqColGroup.Add(sColGroup);
                    }
                    colGroup = "";
                    foreach (string sColGroup in unqColGroup.ToArray())
                    {
                        colGroup = colGroup + sColGroup + ",";
                    }
                    colGroup = colGroup.Substring(0, colGroup.Length - 1);
                }
            }
            catch (Exception excp)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :getCols ", excp.ToString());
            }
            finally
            {
                if (mainConnection.State == ConnectionState.Open)
                    mainConnection.Close();
            }
            return colGroup;
        }

        /// <summary>
        /// Joins the Value of each lstOrderBy entry with commas in list order: entries A and B give
        /// A,B. An empty list gives the empty string, because the trailing comma is removed only
        /// when something was added.
        /// </summary>
        private string getOrderList()
        {
            string orderList = "";
            foreach (ListItem l in lstOrderBy.Items)
            {
                    orderList = orderList + l.Value + ",";
            }
            if (orderList != "")
                return (orderList.Remove(orderList.Length - 1));
            else
                return orderList;
        }

        /// <summary>
        /// Removes the selected criterion from both lstCriteria and the grpList table so the two
        /// stay in step.
        /// </summary>
        protected void btnRemoveCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblOutletsOfMsg.Text = String.Empty;
            if (lstCriteria.SelectedIndex != -1)
            {
                // Session["grpList"] must already hold a DataTable; its rows are the criteria
                // added by btnAddCriteria_Click.
                dataTable = (DataTable)Session["grpList"];
                // Rows.Find searches the table's primary key with the list text, which equals the
                // Name value btnAddCriteria_Click writes for the same criterion. When no row
                // matches, only the list entry is removed.
                DataRow drw = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
                if (drw != null)
                {
                    dataTable.Rows.Remove(drw);
                    Session["grpList"] = dataTable;
                }
                lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
            }
        }

        /// <summary>
        /// Counts lstRows' entries into rowGroupCnt; since every entry passes the range test, the
        /// result equals lstRows.Items.Count.
        /// </summary>
        private int getRowsCount()
        {
            rowGroupCnt = 0;
            foreach (ListItem l in lstRows.Items)
                if (lstRows.Items.IndexOf(l) >= 0 && lstRows.Items.IndexOf(l) <= lstRows.Items.Count)
                    rowGroupCnt = rowGroupCnt + 1;
            return rowGroupCnt;
        }

        /// <summary>
        /// The four reorder handlers differ only in the list and the boolean flag passed to
        /// Move.reorderList, and each returns first when isAccessDenied is set.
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
        /// Moves the selected column entry to the rows list unless it matches an ALIAS form of a
        /// column parameter, in which case lblDateMessage explains the refusal.
        /// </summary>
        private void btnColToRow_Click(object sender, System.EventArgs e)
        {
            // getColumns queries ReportControlMaster again and, as a side effect, rewrites
            // colGroup and Session["GetCols"].
            string tempcolGrp = getColumns();
            string[] arrCol = new string[0];
            isPresent = false;
            if (tempcolGrp != null)
            {
                arrCol = tempcolGrp.Split(',');
            }

            // An entry is blocked when a parameter plus ALIAS equals its text, or when a parameter
            // equals its text plus ALIAS. With text ITEM and parameter ITEMALIAS, the second test
            // matches and the move is refused. The loop keeps going after a match, and isPresent
            // stays true.
            for (int i = 0; i < arrCol.Length; i++)
            {
                if (lstColumns.SelectedIndex > -1)
                {
                    if (arrCol[i] + "ALIAS" == lstColumns.SelectedItem.Text || arrCol[i] == lstColumns.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                        isPresent = true;
                    }
                }
            }
            if (!isPresent)
            {
                Move.moveListData(lstColumns, lstRows);
            }
        }

        /// <summary>
        /// Moves the selected row entry into the columns list. It refuses entries whose Value is
        /// CHALAN or VOUCHER and entries matching an ALIAS form of a row parameter, each with a
        /// message in lblDateMessage.
        /// </summary>
        protected void btnRowToCol_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // getRows adds no ALIAS suffix itself, so the test below matches only when a stored
            // Parameter or the entry's text already ends in ALIAS.
            string temprowGrp = getRows();
            string[] arrRow = new string[0];
            isPresent = false;
            if (temprowGrp != null)
            {
                arrRow = temprowGrp.Split(',');
            }

            // rowLenght is 1 even when getRows returns the empty string, because splitting an
            // empty string yields one empty element.
            rowLenght = arrRow.Length;
            if (lstRows.SelectedIndex > -1)
            {
                // This check uses the entry's Value, while the loop below compares its Text.
                if (lstRows.SelectedItem.Value == "CHALAN" || lstRows.SelectedItem.Value == "VOUCHER")
                {
                    lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                    return;
                }

                for (int i = 0; i < arrRow.Length; i++)
                {
                    if (arrRow[i] + "ALIAS" == lstRows.SelectedItem.Text || arrRow[i] == lstRows.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                        isPresent = true;
                    }
                }

                if (!isPresent)
                {
                    Move.moveListData(lstRows, lstColumns);
                }
            }
        }

        /// <summary>
        /// Returns the form to its starting state. It clears the row, column, order, subtotal and
        /// criteria lists, restores default selections and texts, shows the current month as the
        /// period, rebinds lstGroup and sets the stored query settings in the session to null.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtValue.Text = "";
            hdfValueid.Value = "";
            lstGroup.SelectedIndex = -1;
            ddlCriteria.SelectedIndex = -1;

            // Setting DataSource to null and binding before Clear drops the bound items, leaving
            // only the placeholder inserted at index 0.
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

            // Shows the whole current month, based on the today field rather than DateTime.Today.
            // From is day 1; after AddMonths(1) and AddDays(-1), periodStart is the month's last
            // day, so a 30-day month shows 30 in To.
            periodStart = new DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = periodStart.Day + "-" + (reportHelper.getMonthInWords(periodStart.Month)) + "-" + periodStart.Year;
            periodStart = periodStart.AddMonths(1);
            periodStart = periodStart.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(periodStart.Year, periodStart.Month) + "-" + (reportHelper.getMonthInWords(periodStart.Month)) + "-" + periodStart.Year.ToString();

            // Only controls with IsApplicable 'true' are offered, ordered by ControlName; the same
            // rows are saved in Session["GroupID"] as a view sorted by ControlName.
            query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='true' order by controlname";

            categoryDataSet = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Category", query);
            DataView dv = categoryDataSet.Tables["Category"].DefaultView;
            dv.Sort = "ControlName";
            Session["GroupID"] = dv;
            lstGroup.Items.Clear();
            lstGroup.DataSource = categoryDataSet;
            // lstGroup shows ControlName and carries Parameter as its value, the same pairing that
            // getRows and getColumns look up.
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();

            Session["strSql"] = null;
            Session["Criteria"] = null;
            Session["Top"] = null;
            Session["hClause"] = null;
            Session["sort"] = null;

            // Clears the rows of the criteria table under grpList to match the emptied
            // lstCriteria; the session entry must already hold a DataTable.
            dataTable = (DataTable)Session["grpList"];
            dataTable.Rows.Clear();
            lblOutletsOfMsg.Text = String.Empty;
            lblMessage.Text = String.Empty;
        }

        /// <summary>
        /// Fills ddlValueQty with units of measure for the chosen database and picks a default. For
        /// LIVE, units come from UOMMaster, narrowed to the user type's AllowedUOM list when one
        /// exists, plus a ReportingUnit entry with value 0. For any other choice, units come from
        /// UOMMaster in the database named after the current one with _RPT appended, and the first
        /// unit is selected.
        /// </summary>
        protected void ddlDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string tempUOMId = "";
            string currentDatabase;
            string defaultUOM;
            // AllowedUOM is read as text and later placed inside an IN list, so it is expected to
            // hold comma-separated IDs. intUserType is joined into this query text.
            tempUOMId = genObj.ReturnScaler(
                                            ConfigurationManager.AppSettings["ConnectionString"],
                                            "select AllowedUOM from UserTypeWiseUOM where UserType= " + intUserType
                                           );
            // db_name() returns the current database name; for a name D, report tables are read
            // from D_RPT.dbo.
            currentDatabase = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select db_name() ");
            string reportDB = currentDatabase + "_RPT";
            if (ddlDatabase.SelectedItem.ToString().ToUpper().Equals("LIVE"))
            {
                if (!String.IsNullOrEmpty(tempUOMId))
                {
                    // With an allowed list, the default is the user type's DefaultUOM, read by a
                    // parameterized command on mainConnection, which is opened and closed around
                    // it. Without a list, the default comes from SETTINGS and all units are
                    // listed.
                    query = "select ID,UOMDescription from UOMMaster where id in (" + tempUOMId + ")";
                    String sqlQuery = "select DefaultUOM from UserTypeWiseUOM where UserType= ?";
                    mainConnection.Open();
                    OdbcCommand cmd = new OdbcCommand(sqlQuery, mainConnection);
                    cmd.Parameters.Add(new OdbcParameter("UserType", OdbcType.Int)).Value = intUserType;
                    defaultUOM = cmd.ExecuteScalar().ToString();
                    mainConnection.Close();
                }
                else
                {
                    defaultUOM = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                    query = "select ID,UOMDescription from UOMMaster";
                }
                DataSet ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", query);
                if (ds.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = ds;
                    ddlValueQty.DataTextField = "UOMDescription";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    // ReportingUnit with value 0 is added after binding, so it is the last entry
                    // and the selection used when defaultUOM is empty.
                    ddlValueQty.Items.Add(new System.Web.UI.WebControls.ListItem("ReportingUnit", "0"));
                    if (defaultUOM != "")
                    {
                        ddlValueQty.SelectedValue = defaultUOM;
                    }
                    else
                    { 
                        ddlValueQty.SelectedValue = "0";
                    }
                    PanelOutputIn.Visible = true;
                }
            }
            else
            {
                defaultUOM = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

                // The table name is built from reportDB, so the shared connection string reads the
                // report database through a three-part name. This path adds no ReportingUnit
                // entry.
                query = "select ID,UOMDescription from " + reportDB + ".dbo.UOMMaster";

                DataSet ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], reportDB + ".dbo.UOMMaster", query);
                if (ds.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = ds;
                    ddlValueQty.DataTextField = "UOMDescription";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    ddlValueQty.SelectedIndex = 0;
                    PanelOutputIn.Visible = true;
                }
            }
        }

        /// <summary>
        /// Fills the From and To labels for the chosen period option and sets which date controls
        /// are visible or enabled. Labels use day, month word and year from Report.getMonthInWords,
        /// except where dd-MMM-yyyy is used. Each option is tested in turn, but SelectedIndex
        /// matches at most one.
        /// </summary>
        protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Report rpt = new Report();
            DateTime dt = DateTime.Today;
            // By default the N-days controls are hidden and post back on change; only Last N Days
            // and By the Day show them, and By the Day turns postback off.
            lblNDays.Visible = false;
            txtNDays.Visible = false;
            txtNDays.AutoPostBack = true;

            if (cmbOption.SelectedIndex == 0)//Current Month
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                // From is day 1 of the current month, and To is today taken from DateTime.Now.
                DateTime dtCurrentMonth = new DateTime(dt.Year, dt.Month, 1);
                lblFromDt.Text = dtCurrentMonth.Day + "-" + (rpt.getMonthInWords(dtCurrentMonth.Month)) + "-" + dtCurrentMonth.Year;
                dtCurrentMonth = dtCurrentMonth.AddMonths(1);
                dtCurrentMonth = dtCurrentMonth.AddDays(-1);
                lblToDt.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            if (cmbOption.SelectedIndex == 1)//Current Year
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                DateTime dtCurrentMonth = DateTime.Today;
                // FirstMonth is the month the year starts in. With FirstMonth 4, a date in month 2
                // belongs to the year that began in month 4 of the previous calendar year, so From
                // uses Year - 1, while month 6 uses the current year. To is today.
                if (dtCurrentMonth.Month < FirstMonth)
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentMonth.Year - 1));
                }
                else
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtCurrentMonth.Year);
                }
                lblToDt.Text = dtCurrentMonth.Day + "-" + (rpt.getMonthInWords(dtCurrentMonth.Month)) + "-" + dtCurrentMonth.Year;
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            if (cmbOption.SelectedIndex == 2)//Last Month
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                DateTime dtCurrentMonth = new DateTime(dt.Year, dt.Month, 1);
                // Last Month wraps at January: in month 1, From is day 1 of month 12 of the
                // previous year; in month 3, it is day 1 of month 2 of this year.
                lblFromDt.Text = dtCurrentMonth.Day + "-" + (rpt.getMonthInWords(dtCurrentMonth.Month == 1 ? 12 : dtCurrentMonth.Month - 1)) + "-" + (dtCurrentMonth.Month == 1 ? Convert.ToString(dtCurrentMonth.Year - 1) : dtCurrentMonth.Year.ToString());
                dtCurrentMonth = dtCurrentMonth.AddMonths(1);
                dtCurrentMonth = dtCurrentMonth.AddDays(-1);
                // After the two adds, dtCurrentMonth is the current month's last day, so its Month
                // and Year still name the current month. To takes the previous month's day count,
                // such as 28 or 29 when the current month is 3. In January it uses month 12 of the
                // current year, which also has 31 days.
                lblToDt.Text = DateTime.DaysInMonth(dtCurrentMonth.Year, (dtCurrentMonth.Month == 1 ? 12 : dtCurrentMonth.Month - 1)) + "-" + (rpt.getMonthInWords(dtCurrentMonth.Month == 1 ? 12 : dtCurrentMonth.Month - 1)) + "-" + (dtCurrentMonth.Month == 1 ? Convert.ToString(dtCurrentMonth.Year - 1) : dtCurrentMonth.Year.ToString());
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            if (cmbOption.SelectedIndex == 3)//Last Year
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;

                DateTime dtCurrentMonth = DateTime.Today;
                // Last Year is the full year before the current one. With FirstMonth 4 and today
                // in month 2 of year Y, From is 01, month 4, Y-2; with today in month 6, it is 01,
                // month 4, Y-1.
                if (dtCurrentMonth.Month < FirstMonth)
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((dtCurrentMonth.Year - 1) - 1));
                }
                else
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentMonth.Year - 1));
                }
                DateTime dtOfLastYear;
                DateTime dtOfLastYearTo = new DateTime();
                TimeSpan tsOfLastYearTo;
                // To is the day before the first of FirstMonth, shown with its year lowered by
                // one. With FirstMonth 4 in month 6 of Y, day 1 of month 4 in Y+1 less 24 hours
                // gives day 31 of month 3 in Y+1, shown as Y. In month 2, the start is built in Y,
                // giving Y-1.
                if (dtCurrentMonth.Month < FirstMonth)
                {
                    dtOfLastYear = new DateTime(dtCurrentMonth.Year, FirstMonth, 1);
                    tsOfLastYearTo = new TimeSpan(24, 0, 0);
                    dtOfLastYearTo = dtOfLastYear.Subtract(tsOfLastYearTo);
                    lblToDt.Text = dtOfLastYearTo.Day + "-" + (rpt.getMonthInWords(dtOfLastYearTo.Month)) + "-" + (dtOfLastYearTo.Year - 1);
                }
                else
                {
                    dtOfLastYear = new DateTime(dtCurrentMonth.Year + 1, FirstMonth, 1);
                    tsOfLastYearTo = new TimeSpan(24, 0, 0);
                    dtOfLastYearTo = dtOfLastYear.Subtract(tsOfLastYearTo);
                    lblToDt.Text = dtOfLastYearTo.Day + "-" + (rpt.getMonthInWords(dtOfLastYearTo.Month)) + "-" + (dtOfLastYearTo.Year - 1);
                }
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            // Last N Days leaves the labels empty and shows the N-days box; txtNDays_TextChanged
            // fills the dates once a number is entered.
            if (cmbOption.SelectedIndex == 4)//Last N Days
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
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

                DateTime dtday = DateTime.Today;
                // DayOfWeek counts Sunday as 0 through Saturday as 6, so the week runs from Sunday
                // to Saturday. On a Wednesday (3), From is 3 days back and To is 6 - 3 = 3 days
                // ahead.
                int intWeekDay = (int)dtday.DayOfWeek;
                int intLeft = 6 - (int)dtday.DayOfWeek;
                DateTime dtWeekFrom = dtday.Subtract(new TimeSpan(intWeekDay, 0, 0, 0));
                DateTime dtWeekTo = dtday.Add(new TimeSpan(intLeft, 0, 0, 0));
                lblFromDt.Text = dtWeekFrom.ToString("dd-MMM-yyyy");
                lblToDt.Text = dtWeekTo.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            if (cmbOption.SelectedIndex == 6)//Last Week
            {
                lblFromDt.Enabled = false;
                lblToDt.Enabled = false;
                DateTime dtday = DateTime.Today;
                int intDay = (int)(dtday.DayOfWeek);
                DateTime dtPreviousFirstDay = dtday.Subtract(new TimeSpan(intDay, 0, 0, 0));
                // The previous week starts 7 days before this week's Sunday and ends 6 days later,
                // on the Saturday just before this week.
                DateTime dtPreviousWeekFirstDay = dtPreviousFirstDay.Subtract(new TimeSpan(7, 0, 0, 0));
                DateTime dtPreviousLastDay = dtPreviousWeekFirstDay.Add(new TimeSpan(6, 0, 0, 0));
                lblFromDt.Text = dtPreviousWeekFirstDay.ToString("dd-MMM-yyyy");
                lblToDt.Text = dtPreviousLastDay.ToString("dd-MMM-yyyy");
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            // By the Day enables and clears the labels and shows the box labelled Day without
            // postback, so its TextChanged event is raised only on the next postback.
            if (cmbOption.SelectedIndex == 7)//By the Day
            {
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
            // Year To Date computes the same range as Current Year but leaves the labels enabled.
            if (cmbOption.SelectedIndex == 8)//Year To Date
            {
                lblFromDt.Enabled = true;
                lblToDt.Enabled = true;

                DateTime dtCurrentMonth = DateTime.Today;
                if (dtCurrentMonth.Month < FirstMonth)
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + (dtCurrentMonth.Year - 1));
                }
                else
                {
                    lblFromDt.Text = ("01-" + rpt.getMonthInWords(FirstMonth) + "-" + dtCurrentMonth.Year);
                }
                lblToDt.Text = dtCurrentMonth.Day + "-" + (rpt.getMonthInWords(dtCurrentMonth.Month)) + "-" + dtCurrentMonth.Year;
                lblNDays.Visible = false;
                txtNDays.Visible = false;
            }
            // Other only enables and clears the labels; the N-days controls stay hidden from the
            // reset at the top.
            if (cmbOption.SelectedIndex == 9)//Other
            {
                lblFromDt.Enabled = true;
                lblToDt.Enabled = true;
                lblFromDt.Text = "";
                lblToDt.Text = "";
            }
        }

        /// <summary>
        /// Checks the N-days box. For Last N Days, it sets the range from N days before today to
        /// today. For By the Day, it expects a whole number from 1 to 31. Messages go to
        /// lblDateMessage, and the blank and By the Day failures also set errorMsg and isContain.
        /// </summary>
        protected void txtNDays_TextChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (cmbOption.SelectedIndex == 4)
            {
                DateTime dt = DateTime.Today;

                bool isValidNDays = IsNumeric(txtNDays.Text);
                // Invalid text only sets the message and does not return, so empty text falls
                // through to the blank check, which replaces the message with Days Cannot Be
                // Blank.
                if (isValidNDays == false)
                {
                    lblDateMessage.Text = "Enter Valid N Days.";
                }
                else
                {
                    // Subtracts N whole days from today; with N 7, From is the date 7 days before
                    // To.
                    TimeSpan ts1 = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                    DateTime dtLastNDays = dt.Subtract(ts1);
                    lblFromDt.Text = dtLastNDays.ToString("dd-MMM-yyyy");
                    lblToDt.Text = dt.ToString("dd-MMM-yyyy");
                }
            }

            // The blank check applies to whichever option is chosen and stops further checks.
            if(txtNDays.Text == "")
            {
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Days Cannot Be Blank";
                txtNDays.Focus();
                return;
            }
            // For By the Day, 0 or 32 sets the range message and writes a log entry, but execution
            // continues to the end; a valid day sets no date labels here.
            if (cmbOption.SelectedIndex == 7)
            {
                if (!IsNumeric(txtNDays.Text))
                {
                    errorMsg = "";
                    isContain = "YES";
                    lblDateMessage.Text = "Enter Valid Day.";
                    txtNDays.Focus();
                    return;
                }
                // int.Parse is safe here because IsNumeric has already passed.
                if ((int.Parse(txtNDays.Text) <= 0) || (int.Parse(txtNDays.Text) > (31)))
                {
                    errorMsg = "";
                    isContain = "YES";
                    lblDateMessage.Text = "";
                    lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                    txtNDays.Focus();
                    exp.WriteToLog("SalesAnalysis.aspx.cs :txtNDays_TextChanged ", "6052");
                }

                if (int.Parse(txtNDays.Text) < 0)
                {
                    errorMsg = "";
                    isContain = "YES";
                    lblDateMessage.Text = "";
                    lblDateMessage.Text = "Day Cannot be less than 0 ";
                    txtNDays.Focus();
                    exp.WriteToLog("SalesAnalysis.aspx.cs :txtNDays_TextChanged ", "6061");
                }
            }
        }

        /// <summary>
        /// Returns true only when the text parses as a 32-bit integer under int.TryParse's default
        /// rules. Surrounding spaces and a leading sign are accepted; 12.5, empty text and values
        /// beyond the int range give false.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool b;
            int value;
            b = int.TryParse(NDays, out value);
            return b;
        }

        /// <summary>
        /// Prepares the value input for the chosen criterion. It resets ddlValue to its placeholder
        /// and empties the text value and its hidden id, then shows the area box for AREA, the text
        /// box when IsAutoCompleteValueControl is set, or otherwise the drop-down after
        /// SalesAnalysisload runs.
        /// </summary>
        protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Session["IsAutoCompleteValueControl"] must hold a bool before this runs, since the
            // cast sits outside the try.
            IsAutoCompleteValueControl = (bool)Session["IsAutoCompleteValueControl"];

            try
            {
                // ControlId is stored only when an entry after the first is chosen; otherwise the
                // earlier session value stays.
                if (ddlCriteria.SelectedIndex > 0)
                {
                    Session["ControlId"] = ddlCriteria.SelectedValue;
                }

                ddlValue.Items.Clear();
                ddlValue.Items.Insert(0, "Select Value");
                ddlValue.SelectedIndex = 0;
                txtValue.Text = "";
                hdfValueid.Value = "";
                lblDateMessage1.Text = "";

                if (ddlCriteria.SelectedValue == "AREA")
                {
                    ddlValue.Visible = false;
                    txtValue.Visible = false;
                    txtAreaName.Visible = true;
                    MyLnkButton.Visible = true;
                }
                else
                {
                    if (IsAutoCompleteValueControl)
                    {
                        ddlValue.Visible = false;
                        txtValue.Visible = true;
                    }
                    else
                    {
                        this.SalesAnalysisload();
                        ddlValue.Visible = true;
                        txtValue.Visible = false;
                    }
                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
            }

        }

        /// <summary>
        /// Adds the chosen criterion to both lstCriteria and the grpList table. GroupID holds the
        /// criterion value, Name holds the criterion text, a colon, two spaces and the value text,
        /// and id holds the value's identifier. A DISTRIBUTOR and an OUTLETSOF criterion may not
        /// coexist; trying to add both only sets lblOutletsOfMsg.
        /// </summary>
        protected void btnAddCriteria_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                dataTable = (DataTable)Session["grpList"];

                DataRow[] foundRows1 = null;

                // Only adding OUTLETSOF or DISTRIBUTOR triggers a search, each for the other kind.
                // foundRows1 stays null when the table is empty or for any other criterion.
                if (dataTable.Rows.Count > 0 && ddlCriteria.SelectedValue.ToLower() == "outletsof")
                    foundRows1 = dataTable.Select("GroupId='DISTRIBUTOR'");

                if (dataTable.Rows.Count > 0 && ddlCriteria.SelectedValue.ToLower() == "distributor")
                    foundRows1 = dataTable.Select("GroupId='OUTLETSOF'");

                if (foundRows1 == null || foundRows1.Length == 0)
                {
                    if (ddlCriteria.SelectedValue.ToString() == "AREA")
                    {
                        // An area is added only while areaViewId is empty and Rows.Contains finds
                        // no primary-key match for this Name. areaViewId is then set from
                        // txtAreaID, so a later call that still sees that value adds no further
                        // area.
                        if (areaViewId == "" && !dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                        {
                            {
                                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);

                                DataRow dr = dataTable.NewRow();

                                dr["GroupID"] = ddlCriteria.SelectedValue.ToString();

                                dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;

                                areaViewId = txtAreaID.Text;
                                dr["id"] = areaViewId;

                                // Both branches store the same id and differ only in the code
                                // written to the log.
                                if (ddlDatabase.SelectedItem.Text.ToUpper().Equals("LIVE"))
                                {
                                    dr["id"] = areaViewId;
                                    exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click ", "6149");
                                }
                                else
                                {
                                    dr["id"] = areaViewId;
                                    exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click ", "6154");
                                }
                                dataTable.Rows.Add(dr);
                                Session["grpList"] = dataTable;
                            }
                        }
                    }
                    else
                    {
                        // The drop-down path needs a criterion and a value other than the
                        // placeholders, and no list entry with the same text.
                        if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
                        {
                            lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                            DataRow drDdl = dataTable.NewRow();
                            drDdl["GroupID"] = ddlCriteria.SelectedValue.ToString();
                            drDdl["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                            drDdl["id"] = ddlValue.SelectedValue.ToString();
                            dataTable.Rows.Add(drDdl);
                            Session["grpList"] = dataTable;
                        }
                        //for textbox
                        if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text) == null
                            && ddlCriteria.SelectedItem.Text != "Select Criteria" 
                            && txtValue.Text != "Select Value" && txtValue.Text != ""
                            && hdfValueid.Value != "")
                        {
                            // The text-box path adds its own criterion when txtValue has text and
                            // hdfValueid holds an id. Both paths are checked, so one click can add
                            // two criteria when both inputs are filled.
                            lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text);
                            DataRow dr = dataTable.NewRow();
                            dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                            dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtValue.Text;

                            if (ddlDatabase.SelectedItem.Text.ToUpper().Equals("LIVE"))
                            {
                                dr["id"] = hdfValueid.Value.ToString();
                                exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click ", "6180");
                            }
                            else
                            {
                                dr["id"] = hdfValueid.Value.ToString();
                                exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click ", "6185");
                            }
                            dataTable.Rows.Add(dr);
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
                // Errors, including a grpList entry that holds no table, are logged here and not
                // shown on the page.
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
            }
        }

    }
}
