/*
 * Builds a sales-analysis request from the page's row, column, date and option controls, then
 * either exports the result or hands it to a report view. btnGenrate_Click checks the row and
 * column lists and the dates, builds a literal date filter (wClause) and a token-based one
 * (sqlFormula), and checks rows against columns for shared fields. It then saves wClause with
 * InsertTimeStamp under a user-plus-timestamp key and builds an exec prSalesAnalysis call. The
 * IsDirectExport and IsDirectExportToCSV flags decide the output: an HTML .xls file opened in a
 * popup, a CSV written straight to the response, or session entries plus a switch to the result
 * view. The con field is opened here and closed in both finally blocks.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Generic;

public partial class ReportCriterias : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Reads the IsDirectExport and IsDirectExportToCSV flags but never resets them, so a caller
    /// that sets one must expect it to stay set for the rest of this request. The method only
    /// reports problems through lblDateMessage, lblMessage and the log. It returns nothing and
    /// rethrows nothing.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        // Cleared first so a note from an earlier postback doesn't stay on screen next to this
        // run's messages.
        lblOutletsOfMsg.Text = string.Empty;
        try
        {
            // Cleared at the start so a value left from an earlier request can't reach the
            // procedure. It is read back into tempUserId just before the exec string is built,
            // after the criteria helpers have run.
            Session["UId"] = null;
            int showMonthId = 0;
            int showYearId = 0;

            // The text of every row and column item is joined so one Contains check can find a
            // field in either list. The counters only need to end above zero.
            string tempMData = "";
            foreach (ListItem li in lstRows.Items)
            {
                tempMData = tempMData + li.Text;
                showMonthId += 1;
            }
            foreach (ListItem li in lstColumns.Items)
            {
                tempMData = tempMData + li.Text;
                showYearId += 1;
            }

            // A new connection object is made on each click and stored in the con field, so both
            // finally blocks close this same instance.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string criteria = "";
            string gDataOutput = "";
            string TopClause = "";
            string HavingClause = "";
            string SortClause = "";
            string showPeriod = String.Empty;
            // Options 4 and 8 produce the same text as the default. Only option 7 differs, adding
            // the day count, for example "FOR THE MTD:15,PERIOD " followed by the two dates.
            if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 8)
                showPeriod = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
            else if (cmbOption.SelectedIndex == 7)
                showPeriod = "FOR THE MTD:" + txtNDays.Text + ",PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
            else
                showPeriod = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;

            string WhereClause = "";
            string tempUserId = "";
            string rowgroupingstr = getOrderList();
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :btnGenrate_Click()";
            Session["ErrorPosition"] = "Before BRAND";
            // Both list boxes need at least one item. Otherwise nothing else runs and only the
            // message at the end of the method is shown.
            if (showMonthId > 0 && showYearId > 0)
            {
                // The Contains checks are case-sensitive and also match a longer item text that
                // includes these words. Either field needs the additional-details box, and the
                // early return skips the connection work, though the outer finally still runs.
                if (tempMData.Contains("SURGEON") || tempMData.Contains("SALESREPRESENTATIVE"))
                {
                    if (!chkAdditionalDetails.Checked)
                    {
                        lblDateMessage.Text = "Surgeon/SalesRepresentative Control is allowed only for SalesAdditionalDetails";
                        return;
                    }
                }
                try
                {
                    // Opened before the criteria helpers run, because those helpers and the
                    // queries below share this connection.
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    string CriteriaCondition = string.Empty;
                    // Returns the criteria part of the filter, which is appended after the date
                    // range, and gives CriteriaCondition through the out parameter.
                    // CriteriaCondition is passed on as the last argument of the procedure.
                    WhereClause = getWhereClauseFromCriteria(out CriteriaCondition);
                    string rowGrp = getRows();
                    string colGrp = getColumns();
                    string sqlFormula = "";
                    string headDates = "";
                    string wClause = "";
                    string fromDate = "";
                    string toDate = "";
                    // These quoted values are only defaults. Options 7, 9 and the final else
                    // overwrite them with their own text.
                    fromDate = "\"" + lblFromDt.Text + "\"";
                    toDate = "\"" + lblToDt.Text + "\"";
                    bool isFromValid = true;
                    bool isToValid = true;
                    // The format is chosen from the length. For example, "05-Jan-2024" has 11
                    // characters and is checked as dd-MMM-yyyy, while "5-Jan-2024" has 10 and is
                    // checked as d-MMM-yyyy.
                    if (lblFromDt.Text.Length == 11)
                        isFromValid = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                    else
                        isFromValid = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                    if (lblToDt.Text.Length == 11)
                        isToValid = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                    else
                        isToValid = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");

                    if (isFromValid && isToValid)
                    {
                        // The first invoice type filters on VoucherDate and any other on
                        // ChalanDate. wClause holds the literal dates and is what gets stored,
                        // while sqlFormula keeps brace tokens that are passed through unresolved.
                        if (ddlInvTP.SelectedIndex == 0)
                        {
                            wClause = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\" and VoucherDate<= \"" + lblToDt.Text + "\" " + WhereClause;
                            Session["WhereClause"] = wClause;
                            // sqlFormula is left open after ">=", so each option branch must
                            // supply the lower-bound token and the closing upper bound.
                            sqlFormula = "WHERE VoucherDate>=";
                            if (cmbOption.SelectedIndex == 0)
                            {
                                sqlFormula += "{frmn} and VoucherDate<={tomn}";
                                headDates += "{frmn} TO {tomn}";
                            }
                            else if (cmbOption.SelectedIndex == 1)
                            {
                                sqlFormula += "{fryr} and VoucherDate<={toyr}";
                                headDates += "{fryr} TO {toyr}";
                            }
                            else if (cmbOption.SelectedIndex == 2)
                            {
                                sqlFormula += "{frpmn} and VoucherDate<={topmn}";
                                headDates += "{frpmn} TO {topmn}";
                            }
                            else if (cmbOption.SelectedIndex == 3)
                            {
                                sqlFormula += "{frpyr} and VoucherDate<={topyr}";
                                headDates += "{frpyr} TO {topyr}";
                            }
                            else if (cmbOption.SelectedIndex == 4)
                            {
                                // The day count is placed inside the token as a negative offset.
                                // For example, txtNDays "7" gives "{frndt,-7 } and
                                // VoucherDate<={tondt,0}".
                                sqlFormula = sqlFormula + "{frndt,-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                                headDates += "{frndt} TO {tondt}";
                            }
                            else if (cmbOption.SelectedIndex == 5)
                            {
                                sqlFormula += "{frwk} and VoucherDate<={towk}";
                                headDates += "{frwk} TO {towk}";
                            }
                            else if (cmbOption.SelectedIndex == 6)
                            {
                                sqlFormula += "{frpwk} and VoucherDate<={topwk}";
                                headDates += "{frpwk} TO {topwk}";
                            }
                            else if (cmbOption.SelectedIndex == 7)
                            {
                                sqlFormula = "";
                                fromDate = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                toDate = "\"" + lblToDt.Text + "\"";
                                // Option 7 adds a day-of-month cap to both filters. For example, N
                                // = 15 keeps only days 1 to 15 of each month inside the range.
                                sqlFormula = sqlFormula + fromDate + " and VoucherDate<=" + toDate + " and day(voucherdate)<=" + txtNDays.Text;
                                wClause = wClause + " and day(voucherdate)<=" + txtNDays.Text;
                                headDates += sqlFormula;
                            }
                            else if (cmbOption.SelectedIndex == 9)
                            {
                                fromDate = lblFromDt.Text;
                                toDate = lblToDt.Text;
                                // Convert.ToDateTime throws on text it can't parse. That exception
                                // isn't an OdbcException, so it goes to the outer catch and is
                                // only logged.
                                DateTime dtFrom = Convert.ToDateTime(fromDate);
                                DateTime dtTo = Convert.ToDateTime(toDate);
                                int yearDiff = dtTo.Year - dtFrom.Year;
                                int yearIndex = 0;
                                string yearWiseClause = string.Empty;
                                // Builds one OR'ed range per year over the same day-and-month
                                // window. Example with FirstMonth 4, from 5-Jan-2022 to
                                // 20-Feb-2024: both months are below 4 and yearDiff is 2, so
                                // ranges 5-Jan-Y to 20-Feb-Y are made for Y = 2022, 2023 and 2024.
                                if (dtFrom.Month < FirstMonth && dtTo.Month < FirstMonth)
                                {
                                    for (yearIndex = 0; yearIndex <= yearDiff; yearIndex++)
                                    {
                                        int year = dtFrom.Year + yearIndex;
                                        yearWiseClause = yearWiseClause + "(voucherdate >=\"" + dtFrom.Day.ToString() + "-" + rpt.getMonthInWords(dtFrom.Month) + "-" + year + "\"";
                                        yearWiseClause = yearWiseClause + "and voucherdate <=\"" + dtTo.Day.ToString() + "-" + rpt.getMonthInWords(dtTo.Month) + "-" + year + "\")";
                                        yearWiseClause += "OR";
                                    }
                                }
                                else if (dtTo.Month >= FirstMonth)
                                {
                                    // Reached when the end month is at or after FirstMonth,
                                    // whatever the start month. Each year gets a window from the
                                    // start day and month to the end day and month within that
                                    // same year.
                                    for (yearIndex = 0; yearIndex <= yearDiff; yearIndex++)
                                    {
                                        int year = dtFrom.Year + yearIndex;
                                        yearWiseClause = yearWiseClause + "(voucherdate >=\"" + dtFrom.Day.ToString() + "-" + rpt.getMonthInWords(dtFrom.Month) + "-" + year + "\"";
                                        yearWiseClause = yearWiseClause + " and voucherdate <=\"" + dtTo.Day.ToString() + "-" + rpt.getMonthInWords(dtTo.Month) + "-" + year + "\")";
                                        yearWiseClause += "OR";
                                    }
                                }
                                else if (dtTo.Month < FirstMonth)
                                {
                                    // The window crosses into the next year, so each range runs
                                    // from the start day in year Y to the end day in year Y+1.
                                    // Example with FirstMonth 4, from 10-Oct-2022 to 15-Feb-2024:
                                    // loop steps 1 and 2 give 10-Oct-2022 to 15-Feb-2023 and
                                    // 10-Oct-2023 to 15-Feb-2024. If yearDiff is 0, no range is
                                    // built.
                                    for (yearIndex = 1; yearIndex <= yearDiff; yearIndex++)
                                    {
                                        int year = dtFrom.Year + (yearIndex - 1);
                                        yearWiseClause = yearWiseClause + "(voucherdate >=\"" + dtFrom.Day.ToString() + "-" + rpt.getMonthInWords(dtFrom.Month) + "-" + year + "\"";
                                        year = dtFrom.Year + yearIndex;
                                        yearWiseClause = yearWiseClause + " and voucherdate <=\"" + dtTo.Day.ToString() + "-" + rpt.getMonthInWords(dtTo.Month) + "-" + year + "\")";
                                        yearWiseClause += "OR";
                                    }
                                }
                                // With no ranges, wClause keeps the plain from/to filter set
                                // above, and sqlFormula stays at "WHERE VoucherDate>=" with no
                                // bound.
                                if (yearWiseClause.Length > 0)
                                {
                                    // Removing the last two characters drops the trailing "OR"
                                    // that the loop adds after every range. The result is then
                                    // wrapped in one pair of brackets.
                                    yearWiseClause = yearWiseClause.Substring(0, yearWiseClause.Length - 2);
                                    yearWiseClause = "(" + yearWiseClause + ")";
                                    wClause = " Where " + yearWiseClause + " " + WhereClause;
                                    Session["WhereClause"] = wClause;
                                    sqlFormula = wClause;
                                    headDates = sqlFormula;
                                }
                            }
                            else
                            {
                                fromDate = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                toDate = "\"" + lblToDt.Text + "\"";
                                sqlFormula = "";
                                sqlFormula = sqlFormula + fromDate + " and VoucherDate<=" + toDate;
                                headDates += sqlFormula;
                            }
                        }
                        else
                        {
                            // The ChalanDate branch uses the same option numbers as the
                            // VoucherDate branch but leaves headDates empty for all options.
                            wClause = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\" and ChalanDate<= \"" + lblToDt.Text + "\" " + WhereClause;
                            Session["WhereClause"] = wClause;
                            sqlFormula = "WHERE ChalanDate>=";
                            if (cmbOption.SelectedIndex == 0)
                                sqlFormula += "{frmn} and ChalanDate<={tomn}";
                            else if (cmbOption.SelectedIndex == 1)
                                sqlFormula += "{fryr} and ChalanDate<={toyr}";
                            else if (cmbOption.SelectedIndex == 2)
                                sqlFormula += "{frpmn} and ChalanDate<={topmn}";
                            else if (cmbOption.SelectedIndex == 3)
                                sqlFormula += "{frpyr} and ChalanDate<={topyr}";
                            else if (cmbOption.SelectedIndex == 4)
                                sqlFormula = sqlFormula + "{frndt,-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                            else if (cmbOption.SelectedIndex == 5)
                                sqlFormula += "{frwk} and ChalanDate<={towk}";
                            else if (cmbOption.SelectedIndex == 6)
                                sqlFormula += "{frpwk} and ChalanDate<={topwk}";
                            else if (cmbOption.SelectedIndex == 7)
                            {
                                fromDate = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                toDate = "\"" + lblToDt.Text + "\"";
                                sqlFormula = "";
                                sqlFormula = sqlFormula + fromDate + " and ChalanDate <= " + toDate + " and day(voucherdate)<=" + txtNDays.Text;
                                wClause = wClause + " and day(ChalanDate)<=" + txtNDays.Text;
                            }
                            else
                            {
                                fromDate = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                toDate = "\"" + lblToDt.Text + "\"";
                                sqlFormula = "";
                                sqlFormula = sqlFormula + fromDate + " and ChalanDate <= " + toDate;
                            }
                        }

                        // The session entry must exist. If it is missing, ToString throws a
                        // NullReferenceException, which the outer catch only logs, so the user
                        // sees no message.
                        if (Session["ItemClassificationCriteria"].ToString() != "")
                        {
                            wClause = wClause + " and " + Session["ItemClassificationCriteria"].ToString();
                        }

                        string safeUserId = Convert.ToString(Session["UserId"]);
                        // The id is put inside single quotes in the SQL, so any single quote in it
                        // is doubled.
                        String emplevel = this.genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Type from UserMaster where Id= '" + safeUserId.Replace("'", "''") + "'");
                        // User type 3 limits rows to the user's own distributors and type 4 to the
                        // user's own customers. Any other type adds no user filter.
                        if (emplevel == "3")
                        {
                            wClause += " and Pdistributor.UserId =\"" + safeUserId.Replace("\"", "\"\"") + "\"";
                        }
                        else if (emplevel == "4")
                        {
                            wClause += " and Pcustomer.UserId =\"" + safeUserId.Replace("\"", "\"\"") + "\"";
                        }
                        // Criteria are added to sqlFormula here. wClause got them when it was
                        // first built.
                        sqlFormula = sqlFormula + " " + WhereClause;
                        string sort = "0";
                        if (chkOrderBy.Checked)
                        {
                            sort = "1";
                        }
                        string hClause = txtHaving.Text;
                        string gDataClause3 = ddlDataClause.SelectedItem.Text;
                        string accountCode = this.ddlInvTP.SelectedValue;
                        string ControlHdr = "";
                        // Turns the saved field lists into a header. For example, GetRows
                        // "BRAND,ZONE" becomes "BRANDWISE ZONE", then "BRANDWISE ZONEWISE " once
                        // the suffix is added. Column names are appended the same way.
                        if (rowGrp != "")
                        {
                            ControlHdr = Session["GetRows"].ToString();
                            ControlHdr = ControlHdr.Replace(",", "WISE ");
                            ControlHdr += "WISE ";
                        }
                        if (colGrp != "")
                        {
                            ControlHdr = ControlHdr + Session["GetCols"].ToString();
                            ControlHdr = ControlHdr.Replace(",", "WISE ");
                            ControlHdr += "WISE ";
                        }

                        string resultCondition = "";
                        string strControlHd = "";
                        // Checks the colGroup field, not the local colGrp, against the row fields.
                        // Each shared name marks the run as blocked. For example, columns
                        // "ZONE,MONTH" and rows "BRAND,ZONE" have equal lengths, so strControlHd
                        // becomes "ZONE " with the message "Control Internally Contains ".
                        if (colGroup != "" && rowGrp != "")
                        {
                            string[] values1 = colGroup.Split(',');
                            string[] values2 = rowGrp.Split(',');
                            int colLen = values1.Length;
                            int rowLen = values2.Length;
                            if (colLen > rowLen)
                            {
                                for (int i = 0; i < values1.Length; i++)
                                {
                                    for (int j = 0; j < values2.Length; j++)
                                    {
                                        if (values2[j] == values1[i])
                                        {
                                            resultCondition = "YES";
                                            strControlHd = strControlHd + values1[i] + " ";
                                            lblDateMessage.Text = "Column Control Internally Contains ";
                                        }
                                    }
                                }
                            }
                            else if (colLen < rowLen)
                            {
                                for (int j = 0; j < values2.Length; j++)
                                {
                                    for (int i = 0; i < values1.Length; i++)
                                    {
                                        if (values2[j] == values1[i])
                                        {
                                            resultCondition = "YES";
                                            strControlHd = strControlHd + values2[j] + " ";
                                            lblDateMessage.Text = "Rows Control Internally Contains ";
                                        }
                                    }
                                }
                            }
                            else if (colLen == rowLen)
                            {
                                for (int j = 0; j < values2.Length; j++)
                                {
                                    for (int i = 0; i < values1.Length; i++)
                                    {
                                        if (values2[j] == values1[i])
                                        {
                                            resultCondition = "YES";
                                            strControlHd = strControlHd + values2[j] + " ";
                                            lblDateMessage.Text = "Control Internally Contains ";
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Set only when one of the two lists is empty. When both are filled
                            // and no name matches, resultCondition stays "", which the later check
                            // also accepts.
                            resultCondition = "NO";
                        }

                        // These date and day checks run after the overlap check and replace its
                        // message. strControlHd is cleared so that only the new message text is
                        // shown.
                        if (lblFromDt.Text == "" || lblToDt.Text == "")
                        {
                            resultCondition = "YES";
                            lblDateMessage.Text = "";
                            strControlHd = "";
                            lblDateMessage.Text = "From Date Or To Date Cannot Be Blank";
                        }
                        else if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
                        {
                            if (txtNDays.Text == "")
                            {
                                strControlHd = "";
                                resultCondition = "YES";
                                lblDateMessage.Text = "";
                                lblDateMessage.Text = "Days Cannot Be Blank";
                            }
                            else if (cmbOption.SelectedIndex == 7)
                            {
                                // int.Parse throws on non-numeric text. That exception goes to the
                                // outer catch and is logged without any on-screen message.
                                if (int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
                                {
                                    strControlHd = "";
                                    resultCondition = "YES";
                                    lblDateMessage.Text = "";
                                    lblDateMessage.Text = "Day Cannot be greater less than 0 and greater than 31";
                                }
                            }
                            else if (cmbOption.SelectedIndex == 4)
                            {
                                if (int.Parse(txtNDays.Text) < 0)
                                {
                                    strControlHd = "";
                                    resultCondition = "YES";
                                    lblDateMessage.Text = "";
                                    lblDateMessage.Text = "Day Cannot be less than 0 ";
                                }
                            }
                        }

                        // An empty result means both lists were filled and had no overlap, so it
                        // is treated the same as "NO".
                        if (resultCondition == "NO" || resultCondition == "")
                        {
                            DateTime CurrDateTimes = DateTime.Now;
                            // The round trip through the default ToString format drops the
                            // fractional seconds, so the stamp and file names change only once per
                            // second.
                            CurrDateTimes = System.DateTime.Parse(CurrDateTimes.ToString());
                            String datetimes = Convert.ToString(CurrDateTimes.ToString("yyyyMMMddhhmmss"));
                            // The user id plus a second-resolution stamp keys this run. It is used
                            // for the saved filter, the procedure argument and the session entries
                            // below.
                            String RandNum = Session["UserId"] + datetimes;
                            // The literal filter is saved under the run key before the procedure
                            // runs, and the key is passed to the procedure with the call.
                            insertStamp.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], RandNum, wClause);
                            criteria = (string)Session["Criteria"];
                            gDataOutput = "";
                            if (this.ddlValueQty.SelectedValue.ToString() != "")
                                gDataOutput = gDataOutput + "OUTPUT IN : " + this.ddlValueQty.SelectedItem.Text + ",";
                            if (this.ddlDataClause.SelectedValue.ToString() != "")
                                gDataOutput = gDataOutput + "DATA CLAUSE : " + this.ddlDataClause.SelectedValue.ToString() + ",";
                            if (txtHaving.Text.Trim() != "")
                                gDataOutput = gDataOutput + "HAVING CLAUSE : " + txtHaving.Text.Trim() + ",";
                            if (TextBox7.Text.Trim() != "")
                                gDataOutput = gDataOutput + "TOP : " + TextBox7.Text.Trim() + ",";
                            if (ddlTransfer.SelectedValue == "1")
                                gDataOutput += " TRANSFER : True,";
                            else if (ddlTransfer.SelectedValue == "2")
                                gDataOutput += " TRANSFER : False,";
                            if (ddlActive.SelectedValue == "1")
                                gDataOutput += " ACTIVE : True,";
                            else if (ddlActive.SelectedValue == "2")
                                gDataOutput += " ACTIVE : False,";
                            if (this.chkIncludeDateValidation.Checked)
                                gDataOutput = gDataOutput + " INCLUDE VALIDATION : True,";
                            else
                                gDataOutput = gDataOutput + " INCLUDE VALIDATION : False,";
                            if (this.chkIncludePromotion.Checked)
                                gDataOutput = gDataOutput + " INCLUDE PROMOTION : True,";
                            if (gDataOutput.Trim().Length > 0)
                                gDataOutput = gDataOutput.Substring(0, gDataOutput.Length);

                            string subtotalstr = "";
                            // With no explicit ordering chosen, the first row field is used. For
                            // example, rows "BRAND,ZONE" give "BRAND".
                            if (lstOrderBy.Items.Count == 0)
                            {
                                if (rowGrp != "" && rowGrp.Contains(","))
                                    rowgroupingstr = rowGrp.Substring(0, rowGrp.IndexOf(','));
                                else if (rowGrp != "")
                                    rowgroupingstr = rowGrp;
                            }
                            // A subtotal field is used only when exactly one is chosen. It is
                            // moved to the front of the row list, and any other count clears the
                            // session subtotal.
                            if (lstSubTotalBy.Items.Count == 1)
                            {
                                subtotalstr = lstSubTotalBy.Items[0].Value;
                                string removeSubTotal = "";
                                // Example with rows "BRAND,ZONE,CITY" and subtotal "ZONE": this
                                // gives "BRAND,,CITY", then "ZONE,BRAND,,CITY", and the double
                                // comma is collapsed to "ZONE,BRAND,CITY". With subtotal "CITY",
                                // the trailing comma is removed instead.
                                removeSubTotal = rowGrp.Replace(subtotalstr, "");
                                subtotalstr = subtotalstr + "," + removeSubTotal;
                                if (subtotalstr.Length == subtotalstr.LastIndexOf(",") + 1)
                                {
                                    subtotalstr = subtotalstr.Remove(subtotalstr.LastIndexOf(","));
                                }
                                subtotalstr = subtotalstr.Replace(",,", ",");
                                Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
                            }
                            else
                            {
                                Session["SalesSubTotal"] = "";
                            }
                            Session["strDynHideCol"] = null;
                            // A non-empty setting overrides the checkbox. Boolean.Parse accepts
                            // only "true" or "false" text, and any other value throws to the outer
                            // catch.
                            string StrInclude = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludePromotionTrue'");
                            Boolean isIncludePromotion = false;
                            if (StrInclude == "")
                            {
                                isIncludePromotion = chkIncludePromotion.Checked;
                            }
                            else
                            {
                                isIncludePromotion = Boolean.Parse(StrInclude.ToLower());
                            }
                            tempUserId = (string)Session["UId"];
                            // Arguments are passed by position. accountCode is the only one
                            // without quotes, and the three booleans appear as "True" or "False".
                            // The whole command text is logged first, before it runs in either
                            // export branch.
                            string strSql = "exec prSalesAnalysis '" + rowGrp + "', '" + colGrp + "', '" + RandNum + "', '" + sort + "', '" + hClause.Replace("'", "''") + "', '" + gDataClause3 + "', '" + Session["UserId"].ToString() + "', " + accountCode + ", '" + TextBox7.Text.Replace("'", "''") + "', '" + subtotalstr + "','" + rowgroupingstr + "','" + ddlValueQty.SelectedValue + "','" + tempUserId + "','" + ddlTransfer.SelectedValue + "','" + ddlActive.SelectedValue + "','" + chkAdditionalDetails.Checked + "','" + chkIncludeDateValidation.Checked + "','" + isIncludePromotion + "','" + SalesFor + "','" + ddlDatabase.SelectedValue.ToString() + "','" + CriteriaCondition + "'";
                            this.exp.WriteToLog("Procedure Exec ", strSql);
                            // The Excel flag wins if both flags are set. With neither set, the
                            // procedure is not run here, and only its text is passed on through
                            // the session.
                            if (IsDirectExport)
                            {
                                ds = new DataSet();
                                OdbcDataAdapter da = new OdbcDataAdapter(strSql, con);
                                // A timeout of 0 removes the command time limit, so a long
                                // procedure run is not cut off by a timeout.
                                da.SelectCommand.CommandTimeout = 0;
                                da.Fill(ds);
                                RemoveUnwantedCharacter(ds);
                                // The file name is the user name plus a stamp, with an .xls
                                // extension. It is mapped to a path relative to the current page,
                                // and an existing file with the same name is deleted first.
                                string tempFileName = Session["UserName"] + "_SalesAnalysis_";
                                string FileName;
                                CurrDateTimes = DateTime.Now;
                                CurrDateTimes = System.DateTime.Parse(CurrDateTimes.ToString());
                                FileName = tempFileName + Convert.ToString(CurrDateTimes.ToString("yyyyMMMddhhmmss")) + ".xls";
                                if (con.State != ConnectionState.Open)
                                    con.Open();
                                OdbcCommand Comm1 = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", con);
                                String Comp = (String)Comm1.ExecuteScalar();
                                con.Close();
                                string strPath = string.Empty;
                                string newStrPath = FileName;
                                strPath = Server.MapPath(newStrPath);
                                if (File.Exists(strPath))
                                {
                                    File.Delete(strPath);
                                }
                                Session["FileName"] = FileName;
                                StringWriter strwritter = new StringWriter();
                                HtmlTextWriter htmlWrtter = new HtmlTextWriter(strwritter);
                                // The dataset is written as one block of HTML. File.AppendText
                                // creates the file again, since any older copy was just deleted.
                                excelHtml = exp.Export_Master_Excel(Comp, "SALES SUMMARY " + showPeriod, ControlHdr, gDataOutput, criteria.Trim(), ds, true, true);
                                StreamWriter objWrite = File.AppendText(strPath);
                                objWrite.WriteLine(excelHtml);
                                objWrite.Close();
                                // Session["IsExcel"] must hold "True" or "False". If it is missing
                                // or holds other text, the export fails in the outer catch after
                                // the file has already been written.
                                Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                                if (IsExcel == true)
                                {
                                    objGen.SaveAsExcel(strPath);
                                }
                                // The popup opens the generated file by its relative name. The
                                // script is registered only once per page under its key.
                                string popupscript = "<script language=JavaScript>window.open('" + newStrPath + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                {
                                    ClientScript.RegisterStartupScript(GetType(), "clientScript", popupscript);
                                }
                                lblMessage.Text = "File Generated Succesfully.";
                            }
                            else if (IsDirectExportToCSV)
                            {
                                ds = new DataSet();
                                OdbcDataAdapter da = new OdbcDataAdapter(strSql, con);
                                da.SelectCommand.CommandTimeout = 0;
                                da.Fill(ds);
                                RemoveUnwantedCharacter(ds);
                                string tempFileName = Session["UserName"] + "_SalesAnalysis_";
                                string FileName;
                                CurrDateTimes = DateTime.Now;
                                CurrDateTimes = System.DateTime.Parse(CurrDateTimes.ToString());
                                FileName = tempFileName + Convert.ToString(CurrDateTimes.ToString("yyyyMMMddhhmmss"));
                                if (con.State != ConnectionState.Open)
                                    con.Open();
                                OdbcCommand Comm1 = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", con);
                                String Comp = (String)Comm1.ExecuteScalar();
                                con.Close();
                                // Response.End ends the request, so the CSV becomes the whole
                                // response in place of the page. Both finally blocks still run and
                                // close the connection.
                                Response.Clear();
                                Response.AddHeader("content-disposition", "attachment;filename=" + FileName + ".csv");
                                Response.Charset = "";
                                Response.ContentType = "application/vnd.csv";
                                string getExportHTLString = "";
                                // Only the first result table is exported to CSV, while the Excel
                                // path passes the whole dataset.
                                DataTable dt = ds.Tables[0];
                                getExportHTLString = exp.Export_to_CSV(Comp, "SALES SUMMARY " + showPeriod, ControlHdr, gDataOutput, criteria.Trim(), dt, true, true);
                                Response.Write(getExportHTLString);
                                Response.End();
                                lblMessage.Text = "File Generated Succesfully.";
                            }
                            else
                            {
                                // On-screen output runs nothing here. The title, filters,
                                // procedure text and criteria are saved in the session for the
                                // result view to use.
                                Session["ReportTitle"] = "SALES SUMMARY";
                                Session["wClause"] = showPeriod;
                                Session["FavouriteTitlePeriod"] = headDates;
                                Session["PageName"] = "";
                                Session["ControlHead"] = ControlHdr;
                                Session["strSql"] = strSql;
                                Session["Criteria"] = criteria.Trim();
                                Session["rptWC"] = gDataOutput;
                                Session["Top"] = TopClause;
                                Session["hClause"] = HavingClause;
                                Session["sort"] = SortClause;
                                // Entries carrying the run key in their names keep each run's
                                // settings apart, so a later run in the same session doesn't
                                // overwrite them.
                                Session["ControlId" + RandNum] = "501";
                                Session["ProcedureName"] = "prSalesAnalysis";
                                Session["fvWhere" + RandNum] = "";
                                Session["fvrowGrp" + RandNum] = rowGrp;
                                Session["fvcolGrp" + RandNum] = colGrp;
                                Session["fvOrderby" + RandNum] = sort;
                                Session["fvHClause" + RandNum] = hClause;
                                Session["fvData" + RandNum] = ddlDataClause.SelectedItem.Text;
                                Session["fvInvTp" + RandNum] = accountCode;
                                Session["fvTopClause" + RandNum] = TextBox7.Text;
                                Session["fvValueQty" + RandNum] = ddlValueQty.SelectedValue;
                                Session["fvTransfer" + RandNum] = ddlTransfer.SelectedValue;
                                Session["fvActive" + RandNum] = ddlActive.SelectedValue;
                                // The same summary is stored twice, under the run key and under a
                                // fixed key that each later run overwrites. It uses the colGroup
                                // field and the token-based sqlFormula, not the literal wClause.
                                Session["selection" + RandNum] = "ROW:" + rowGrp + " COL:" + colGroup + " WHERE:" + sqlFormula + "ORDER:" + sort + " HAVING:" + hClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + accountCode + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subtotalstr + " ORDERBY:" + rowgroupingstr + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + tempUserId + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor + " DATABASE:" + ddlDatabase.SelectedValue;
                                Session["selectionFav"] = "ROW:" + rowGrp + " COL:" + colGroup + " WHERE:" + sqlFormula + "ORDER:" + sort + " HAVING:" + hClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + accountCode + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subtotalstr + " ORDERBY:" + rowgroupingstr + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + tempUserId + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor + " DATABASE:" + ddlDatabase.SelectedValue;
                                string[] gDataClause12 = rowGrp.Split(',');
                                int rowGroupLength = gDataClause12.Length;
                                // One more than the number of row fields. For example, rows
                                // "BRAND,ZONE" give 3.
                                Session["rowGroupCnt"] = rowGroupLength + 1;
                                string sessionId = Session.SessionID;
                                Session["frurl"] = RandNum;
                                // Switching to the second view shows the result, which uses the
                                // frurl run key saved just above.
                                mvSales.ActiveViewIndex = 1;
                            }
                        }
                        else if (resultCondition == "YES")
                        {
                            // Adds the overlapping field names, or nothing after a date or day
                            // error, to the message set above.
                            lblDateMessage.Text += strControlHd;
                        }
                    }
                    else
                    {
                        lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                    }
                }
                catch (OdbcException odbcEx)
                {
                    // Only database errors are caught here. The message depends on the Excel flag,
                    // so a CSV failure shows the general processing text.
                    exp.WriteToLog("SalesAnalysis.aspx.cs :btnGenrate_Click()", odbcEx.ToString());
                    if (IsDirectExport)
                        lblDateMessage.Text = "Error while Generating Excel File.";
                    else
                        lblDateMessage.Text = "Error while Processing.";
                }
                finally
                {
                    // Closes the connection on every path inside the list check, including the
                    // surgeon early return, which doesn't come this way.
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            else
            {
                // Shown when the row list or the column list is empty, even though the text asks
                // for an entry in both.
                lblDateMessage.Text = "Please add single entry in Rows & Columns Listbox.";
            }
        }
        catch (Exception ex)
        {
            // Catches everything the inner catch doesn't, such as parse errors and missing session
            // entries. It only logs the full exception and sets no label, so the page comes back
            // without a message.
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnGenerate ", ex.ToString());
        }
        finally
        {
            // A second close check for paths that leave before the inner finally. Closing a
            // connection that is already closed is skipped by the state test.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}
