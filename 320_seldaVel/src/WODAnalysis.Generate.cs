/*
 * Handles the report button of a partial ASP.NET page: it reads the row and column selections, the
 * period option, the date labels and the filter controls, validates them, and runs the
 * prWODAnalysis procedure over ODBC. The executed WHERE clause is built from the dates, the
 * invoice-type choice, getWhereClauseFromCriteria, an item-classification Session value and the
 * user's type. That clause is stored in the database under a key made from the user id and a
 * timestamp, and the key is passed to the procedure. The result is either written to an .xls file
 * opened in a popup, or kept in Session with the report settings before the multiview changes
 * view. Validation failures write to lblDateMessage and stop before anything is stored or
 * executed.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.IO;
using System.Globalization;
using System.Text;


namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
       
        /// <summary>
        /// Runs the whole request in one pass. It depends on page fields set elsewhere (con, ds,
        /// colGroup, isContain, errorMsg, SalesFor, IsDirectExport, isAccessDenied) and on helper
        /// methods of this class. Several Session entries are read with ToString and must exist
        /// when their branch runs: ItemClassificationCriteria, GetRows, GetCols, UserId and
        /// IsExcel.
        /// </summary>
        protected void btnGenrate_Click(object sender, EventArgs e)
        {
            // Returns before the try, so a denied request neither opens the connection nor changes
            // any label.
            if (isAccessDenied)
            {
                return;
            }
            // This outer handler catches every exception and only logs it. Failures outside the
            // inner OdbcException handler, such as an absent Session entry or a non-numeric day
            // count, leave no message on the page.
            try
            {


                // Counts and joins the texts of the Rows and Columns list boxes. The counts gate
                // the whole report, and the joined text is used only to search for restricted
                // control names.
                int RowCount = 0;
                int ColumnCount = 0;
                StringBuilder rg = new StringBuilder();
                foreach (ListItem l in lstRows.Items)
                {
                    rg.Append(l.Text);
                    RowCount++;
                }
                foreach (ListItem l1 in lstColumns.Items)
                {
                    rg.Append(l1.Text);
                    ColumnCount++;
                }
                // val is every item text run together with no separator, so the Contains checks
                // below match any item whose text includes those words.
                string val = rg.ToString();

                // A new connection is assigned to the page field on each click. Both finally
                // blocks close it only when it is open, so returns that come before con.Open need
                // no extra handling.
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string rptCriteria = "";
                string rptWC = "";
                string wClause = "";
                string rptSortBy = "";
                string Top = "";
                string rptFltBy = "";
                string chkAnd = "";
                string hClause = "";
                string DColumn = "";
                string InvCondetionType = "";
                string OrderByTotal = "";
                // wClause is the period caption used in the export header and in Session. Only
                // option index 7 differs, adding the day count as an MTD label; indexes 4, 8 and
                // every other index produce the same "FOR THE PERIOD" text.
                if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 8)
                {
                    wClause = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }

                else if (cmbOption.SelectedIndex == 7)
                {
                    wClause = "FOR THE MTD:" + txtNDays.Text + ",PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }
                else
                {
                    wClause = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }
                rptCriteria = "";
                string strInvTP = "";
                string whrCls = "";
                string rptRowGrp = "";
                string rptColGrp = "";
                string rptMeasures = "";
                string rptOrderBy = "";
                string rptSubTotBy = "";
                string fBtn = "";
                string txtDim = "";
                string FClauseCriteria = "";
                string SortByValue = "";
                
                

                // The order list is read before validation. It is replaced later only when
                // lstOrderBy is empty and at least one row group exists.
                rptOrderBy = getOrderList();
                // These Session markers name this method and a position, and they are not updated
                // again further down.
                Session["ErrorLocation"] = "Error in WODAnalysis.aspx.cs :btnGenrate_Click()";
                Session["ErrorPosition"] = "Before BRAND";
                // Both list boxes need at least one item; otherwise the final else sets a message
                // and nothing else runs.
                if (RowCount > 0 && ColumnCount > 0)
                {
                    // Surgeon and sales-representative controls are accepted only when
                    // chkAdditionalDetails is ticked. This return still passes through the outer
                    // finally, which finds the connection closed.
                    if ((val.Contains("SURGEON")) || (val.Contains("SALESREPRESENTATIVE")))
                    {
                        if (chkAdditionalDetails.Checked == false)
                        {
                            lblDateMessage.Text = "Surgeon/SalesRepresentative Control is allowed only for SalesAdditionalDetails";

                            return;
                        }
                    }
                    try
                    {
                        // Opened before the helper calls below, so getWhereClauseFromCriteria,
                        // getRows and getColumns run with the connection already open.
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        // rptFltBy is appended unchanged directly after the date range in both
                        // bfrHCLS and rptCriteria. A non-empty value therefore has to start with
                        // its own "and" connector.
                        rptFltBy = getWhereClauseFromCriteria();

                        // Both group lists are handled as comma-separated text further down: they
                        // are split on commas, and the first row entry is used as the default
                        // order.
                        rptRowGrp = getRows();
                        rptColGrp = getColumns();
                        string bfrHCLS = "";
                        string frnDt = "";
                        string toDt = "";

                        // Quoted copies of the two dates, written to the log. For options 7 and
                        // above, frnDt and toDt are rebuilt as clause fragments.
                        frnDt = "\"" + lblFromDt.Text + "\"";
                        toDt = "\"" + lblToDt.Text + "\"";
                        exp.WriteToLog("FRDT", frnDt);
                        exp.WriteToLog("TODT", toDt);

                        bool isFDate;
                        bool isTDate;
                        isFDate = true;
                        isTDate = true;
                        // Check From Date String Len==11 then cultureInfo="dd-MMM-yyyy" else d-MMM-yyyy
                        if (lblFromDt.Text.Length == 11)
                        {
                            isFDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");

                        }
                        else { isFDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy"); }

                        // Check To Date String Len==11 then cultureInfo="dd-MMM-yyyy" else d-MMM-yyyy
                        if (lblToDt.Text.Length == 11)
                        {
                            isTDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        }
                        else { isTDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy"); }
                        // Both dates must pass validation; otherwise the final else of this block
                        // shows the format message and no query is stored or run.
                        if (isFDate && isTDate != false)
                        {
                            // Invoice-type index 0 filters on VoucherDate. Any other selection
                            // builds the same clauses on ChalanDate.
                            if (ddlInvTP.SelectedIndex == 0)
                            {
                                // bfrHCLS is the clause actually stored for the procedure: literal
                                // dates plus rptFltBy. It is copied to Session["WhereClause"] at
                                // this point. Because strings are immutable, the MTD day filter,
                                // classification criteria and user restriction appended later do
                                // not appear in that Session copy.
                                bfrHCLS = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\" and VoucherDate<= \"" + lblToDt.Text + "\" " + rptFltBy + "";
                                Session["WhereClause"] = bfrHCLS;
                                // rptCriteria and rptWC are display versions of the period. For
                                // options 0 to 6 they contain brace tokens as literal text, not
                                // dates, and this method never replaces those tokens.
                                rptCriteria = "WHERE VoucherDate>=";
                                if (cmbOption.SelectedIndex == 0)
                                {
                                    rptCriteria = rptCriteria + "{frmn} and VoucherDate<={tomn}";
                                    rptWC = rptWC + "{frmn} TO {tomn}";
                                }
                                else if (cmbOption.SelectedIndex == 1)
                                {
                                    rptCriteria = rptCriteria + "{fryr} and VoucherDate<={toyr}";
                                    rptWC = rptWC + "{fryr} TO {toyr}";
                                }
                                else if (cmbOption.SelectedIndex == 2)
                                {
                                    rptCriteria = rptCriteria + "{frpmn} and VoucherDate<={topmn}";
                                    rptWC = rptWC + "{frpmn} TO {topmn}";
                                }
                                else if (cmbOption.SelectedIndex == 3)
                                {
                                    rptCriteria = rptCriteria + "{frpyr} and VoucherDate<={topyr}";
                                    rptWC = rptWC + "{frpyr} TO {topyr}";
                                }
                                else if (cmbOption.SelectedIndex == 4)
                                {
                                    // Option 4 inserts the raw day count into the token as a
                                    // negative offset; for example, txtNDays "30" gives
                                    // "{frndt,-30 }". The count is validated only later, before
                                    // anything runs.
                                    rptCriteria = rptCriteria + "{frndt,-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                                    rptWC = rptWC + "{frndt} TO {tondt}";
                                }
                                else if (cmbOption.SelectedIndex == 5)
                                {
                                    rptCriteria = rptCriteria + "{frwk} and VoucherDate<={towk}";
                                    rptWC = rptWC + "{frwk} TO {towk}";
                                }
                                else if (cmbOption.SelectedIndex == 6)
                                {
                                    rptCriteria = rptCriteria + "{frpwk} and VoucherDate<={topwk}";
                                    rptWC = rptWC + "{frpwk} TO {topwk}";
                                }
                                else if (cmbOption.SelectedIndex == 7)
                                {
                                    // Option 7 uses the literal dates and adds a day-of-month
                                    // limit to both the display clause and the executed clause.
                                    // For example, txtNDays "15" keeps only rows in the range
                                    // whose day(voucherdate) is at most 15.
                                    frnDt = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                    toDt = "\"" + lblToDt.Text + "\"";
                                    rptCriteria = "";
                                    rptCriteria = rptCriteria + frnDt + " and VoucherDate <= " + toDt + " and day(voucherdate)<=" + txtNDays.Text;
                                    bfrHCLS = bfrHCLS + " and day(voucherdate)<=" + txtNDays.Text;
                                    rptWC = rptWC + rptCriteria;
                                }
                                else
                                {
                                    // Options beyond 7 show the literal date range and add no day
                                    // filter.
                                    frnDt = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                    toDt = "\"" + lblToDt.Text + "\"";
                                    rptCriteria = "";
                                    rptCriteria = rptCriteria + frnDt + " and VoucherDate <= " + toDt;
                                    rptWC = rptWC + rptCriteria;
                                }
                            }
                            else
                            {
                                // The ChalanDate branch mirrors the VoucherDate one but never sets
                                // rptWC, so Session["FavouriteTitlePeriod"] ends up empty for this
                                // invoice type.
                                bfrHCLS = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\" and ChalanDate<= \"" + lblToDt.Text + "\" " + rptFltBy + "";
                                Session["WhereClause"] = bfrHCLS;
                                rptCriteria = "WHERE ChalanDate>=";
                                if (cmbOption.SelectedIndex == 0)
                                {
                                    rptCriteria = rptCriteria + "{frmn} and ChalanDate<={tomn}";
                                }
                                else if (cmbOption.SelectedIndex == 1)
                                {
                                    rptCriteria = rptCriteria + "{fryr} and ChalanDate<={toyr}";
                                }
                                else if (cmbOption.SelectedIndex == 2)
                                {
                                    rptCriteria = rptCriteria + "{frpmn} and ChalanDate<={topmn}";
                                }
                                else if (cmbOption.SelectedIndex == 3)
                                {
                                    rptCriteria = rptCriteria + "{frpyr} and ChalanDate<={topyr}";
                                }
                                else if (cmbOption.SelectedIndex == 4)
                                {
                                    rptCriteria = rptCriteria + "{frndt,-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                                }
                                else if (cmbOption.SelectedIndex == 5)
                                {
                                    rptCriteria = rptCriteria + "{frwk} and ChalanDate<={towk}";
                                }
                                else if (cmbOption.SelectedIndex == 6)
                                {
                                    rptCriteria = rptCriteria + "{frpwk} and ChalanDate<={topwk}";
                                }
                                else if (cmbOption.SelectedIndex == 7)
                                {
                                    frnDt = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                    toDt = "\"" + lblToDt.Text + "\"";
                                    rptCriteria = "";
                                    rptCriteria = rptCriteria + frnDt + " and ChalanDate <= " + toDt + " and day(ChalanDate)<=" + txtNDays.Text;
                                    bfrHCLS = bfrHCLS + " and day(ChalanDate)<=" + txtNDays.Text;
                                }
                                else
                                {
                                    frnDt = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                    toDt = "\"" + lblToDt.Text + "\"";
                                    rptCriteria = "";
                                    rptCriteria = rptCriteria + frnDt + " and ChalanDate <= " + toDt;

                                }
                            }
                            // Classification criteria are joined with "and" to the executed clause
                            // only. An empty string adds nothing, and the Session entry must exist
                            // for ToString to succeed.
                            if (Session["ItemClassificationCriteria"].ToString() != "")
                            {

                                bfrHCLS = bfrHCLS + " and " + Session["ItemClassificationCriteria"].ToString();
                            }
                            // Looks up the current user's Type. Type "3" limits rows to
                            // Pdistributor.UserId and type "4" to Pcustomer.UserId, both equal to
                            // the session user id; any other type adds no restriction.
                            string ty = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Type from UserMaster where Id= '" + Session["UserId"] + "'");
                            if (ty == "3")
                            {
                                bfrHCLS = bfrHCLS + " and Pdistributor.UserId =\"" + Session["UserId"] + "\"";
                            }
                            else if (ty == "4")
                            {
                                bfrHCLS = bfrHCLS + " and Pcustomer.UserId =\"" + Session["UserId"] + "\"";
                            }
                            // The criteria filter is added to the display clause only now, after
                            // the date part, matching its position in bfrHCLS.
                            rptCriteria = rptCriteria + " " + rptFltBy;
                            // srtBy is sent as @OrderClause: "1" when chkOrderBy is ticked,
                            // otherwise "0".
                            string srtBy = "0";
                            if (chkOrderBy.Checked == true)
                            {
                                srtBy = "1";
                            }
                            string hvgCls = txtHaving.Text;
                            string DataClause = ddlDataClause.SelectedItem.Text;
                            string strInTp = ddlInvTP.SelectedValue;
                            OrderByTotal = "";
                            // Builds the control caption: each comma in the Session group lists
                            // becomes "WISE ", and each list gets a trailing "WISE ". With GetRows
                            // "P,Q" and GetCols "R", the text becomes "PWISE QWISE " and then
                            // "PWISE QWISE RWISE ".
                            if (rptRowGrp != "")
                            {
                                OrderByTotal = Session["GetRows"].ToString();
                                OrderByTotal = OrderByTotal.Replace(",", "WISE ");
                                OrderByTotal += "WISE ";
                            }
                            if (rptColGrp != "")
                            {
                                OrderByTotal += Session["GetCols"].ToString();
                                OrderByTotal = OrderByTotal.Replace(",", "WISE ");
                                OrderByTotal += "WISE ";
                            }
                          
                            // isContain works as a three-way flag. Both "" and "NO" let the report
                            // run, while "YES" stops it and shows lblDateMessage followed by
                            // errorMsg.
                            isContain = "";
                            errorMsg = "";
                            StringBuilder errMsg = new StringBuilder();
                            // Checks whether any colGroup entry also appears among the row groups.
                            // colGroup is a page field, not rptColGrp. Entries are compared
                            // exactly after splitting on commas, with no trimming.
                            if (colGroup != "" && rptRowGrp != "")
                            {
                                string[] mesurement = colGroup.Split(',');
                                string[] group = rptRowGrp.Split(',');
                                bool isPresent = false;
                                exp.WriteToLog("isPresent", isPresent.ToString());
                                int mesLength = mesurement.Length;
                                int groupLength = group.Length;

                                // The three branches differ only in which array drives the outer
                                // loop and in the label prefix. Each match appends the shared
                                // entry and a space to errMsg. For example, colGroup "P,Q,R" and
                                // rows "Q" (3 > 1) give "Column Control Internally Contains Q ".
                                if(mesLength > groupLength)
                                {
                                    for (int i = 0; i < mesurement.Length; i++)
                                    {
                                        for (int j = 0; j < group.Length; j++)
                                        {
                                            if (group[j] == mesurement[i])
                                            {
                                                isContain = "YES";

                                                errMsg.Append(mesurement[i]).Append(" ");
                                                lblDateMessage.Text = "Column Control Internally Contains ";
                                            }

                                        }

                                    }

                                    errorMsg = errMsg.ToString();
                                }

                                else if (mesLength < groupLength)
                                {
                                    // With more row groups than column entries, rows drive the
                                    // loop and the prefix names the Rows control.
                                    for (int i = 0; i < group.Length; i++)
                                    {
                                        for (int j = 0; j < mesurement.Length; j++)
                                        {
                                            if (group[i] == mesurement[j])
                                            {
                                                isContain = "YES";

                                                errMsg.Append(group[i]).Append(" ");
                                                lblDateMessage.Text = "Rows Control Internally Contains ";
                                            }
                                        }
                                    }

                                    errorMsg = errMsg.ToString();
                                }

                                else if(mesLength == groupLength)
                                {
                                    
                                    // Equal counts use the generic prefix. If no entry matches in
                                    // any branch, isContain stays "" and the report still runs.
                                    for (int i = 0; i < group.Length; i++)
                                    {
                                        for (int j = 0; j < mesurement.Length; j++)
                                        {
                                            if (group[i] == mesurement[j])
                                            {
                                                isContain = "YES";

                                                errMsg.Append(group[i]).Append(" ");
                                                lblDateMessage.Text = "Control Internally Contains ";
                                            }
                                        }
                                    }
                                    errorMsg = errMsg.ToString();
                                }

                               



                            }
                            else { isContain = "NO"; }


                            // These input checks run after the overlap test and override it. A
                            // blank date or a bad day count sets "YES", clears errorMsg and
                            // replaces the label, so only this message is shown.
                            if(lblFromDt.Text == "" || lblToDt.Text == "")
                            {
                                isContain = "YES";
                                lblDateMessage.Text = "";
                                errorMsg = "";
                                lblDateMessage.Text = "From Date Or To Date Cannot Be Blank";
                            }
                            else if(cmbOption.SelectedIndex==4 || cmbOption.SelectedIndex == 7)
                            {
                                // Options 4 and 7 need a day count. Int32.Parse throws on
                                // non-numeric text, which ends in the outer catch with only a log
                                // entry.
                                if(txtNDays.Text == "")
                                {
                                    errorMsg = "";
                                    isContain = "YES";
                                    lblDateMessage.Text = "";
                                    lblDateMessage.Text = "Days Cannot Be Blank";
                                }
                                else if (cmbOption.SelectedIndex == 7)
                                {
                                    // For option 7 the count is a day of the month and must be
                                    // between 1 and 31; for example, 0 or 32 is rejected.
                                    if (Int32.Parse(txtNDays.Text) <= 0 || Int32.Parse(txtNDays.Text) > 31)
                                    {
                                        errorMsg = "";
                                        isContain = "YES";
                                        lblDateMessage.Text = "";
                                        lblDateMessage.Text = "Day Cannot be greater less than 0 and greater than 31";
                                    }
                                }

                                else if(cmbOption.SelectedIndex==4)
                                {
                                    // For option 4, zero is accepted and only negative counts are
                                    // rejected.
                                    if (Int32.Parse(txtNDays.Text) < 0)
                                    {
                                        errorMsg = "";
                                        isContain = "YES";
                                        lblDateMessage.Text = "";
                                        lblDateMessage.Text = "Day Cannot be less than 0 ";
                                    }
                                }
                               
                            }
                            
                            // Reached only when there is no overlap and the inputs are valid. From
                            // here on, the clause is stored and the procedure runs.
                            if (isContain == "NO" || isContain == "")
                            {
                                string dtTimeStamp;
                                // The invariant culture keeps the MMM month text the same whatever
                                // the server culture is. frurl, the user id followed by this
                                // second-resolution stamp, keys both the stored clause and the
                                // per-run Session entries. Two runs by one user in the same second
                                // therefore share a key.
                                dtTimeStamp = DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                                string frurl = Session["UserId"] + dtTimeStamp;
                                // Stores bfrHCLS in the database under frurl. The procedure
                                // receives frurl as @WhereId rather than the clause text, so this
                                // insert must come before execution.
                                insertStamp.InsertTimeStamp(ConfigurationManager.AppSettings["ConnectionString"], frurl, bfrHCLS);

                                rptMeasures = rptSortBy + " " + DColumn + " " + InvCondetionType + " " + strInvTP + " " + whrCls + " " + rptSubTotBy + " " + fBtn + " " + txtDim + " " + FClauseCriteria + " " + SortByValue;

                                // criteria is a readable summary saved as Session["rptWC"], with
                                // each part ending in a comma. INCLUDE VALIDATION is always added;
                                // INCLUDE PROMOTION only when ticked. Transfer and Active values
                                // "1" and "2" become True and False, and other values add nothing.
                                // DATA CLAUSE shows SelectedValue here, while @DataClause receives
                                // SelectedItem.Text.
                                string criteria = "";
                                if (ddlValueQty.SelectedValue.ToString() != "")
                                {
                                    criteria = criteria + "OUTPUT IN : " + ddlValueQty.SelectedItem.Text + ",";
                                }
                                if (ddlDataClause.SelectedValue.ToString() != "")
                                {
                                    criteria = criteria + "DATA CLAUSE : " + ddlDataClause.SelectedValue.ToString() + ",";
                                }
                                if (txtHaving.Text.Trim() != "")
                                {
                                    criteria = criteria + "HAVING CLAUSE : " + txtHaving.Text.Trim() + ",";
                                }
                                if (TextBox7.Text.Trim() != "")
                                {
                                    criteria = criteria + "TOP : " + TextBox7.Text.Trim() + ",";
                                }
                                if (ddlTransfer.SelectedValue == "1")
                                {
                                    criteria += " TRANSFER : True,";

                                }
                                else if (ddlTransfer.SelectedValue == "2")
                                {
                                    criteria += " TRANSFER : False,";

                                }

                                if (ddlActive.SelectedValue == "1")
                                {
                                    criteria += " ACTIVE : True,";

                                }
                                else if (ddlActive.SelectedValue == "2")
                                {
                                    criteria += " ACTIVE : False,";

                                }
                                if (chkIncludeDateValidation.Checked == true)
                                {
                                    criteria += " INCLUDE VALIDATION : True,";
                                }
                                else
                                {
                                    criteria += " INCLUDE VALIDATION : False,";
                                }
                                if (chkIncludePromotion.Checked == true)
                                {
                                    criteria += " INCLUDE PROMOTION : True,";
                                }

                                if (criteria.Trim().Length > 0)
                                {
                                    criteria = criteria.Substring(0, criteria.Length);
                                }


                                string subTotal = "";


                                // With no explicit order items, the first row group becomes
                                // @orderBy; for example, rows "P,Q,R" give "P". With no row
                                // groups, the value from getOrderList is kept.
                                if (lstOrderBy.Items.Count == 0)
                                {
                                    if (rptRowGrp != "" && rptRowGrp.Contains(","))
                                    {
                                        rptOrderBy = rptRowGrp.Substring(0, rptRowGrp.IndexOf(','));
                                    }
                                    else if (rptRowGrp != "")
                                    {
                                        rptOrderBy = rptRowGrp;
                                    }
                                }

                                // With exactly one subtotal item, its value goes first, followed
                                // by the remaining row groups. Rows "P,Q,R" with "Q" give "P,,R",
                                // then "Q,P,,R", collapsed to "Q,P,R". Rows "P,Q" give "Q,P,",
                                // whose trailing comma is removed. Replace removes every
                                // occurrence of the text, including inside longer names. Zero or
                                // several items send an empty subtotal.
                                if (lstSubTotalBy.Items.Count == 1)
                                {

                                    subTotal = lstSubTotalBy.Items[0].Value;
                                    string tSubtotal = "";
                                    tSubtotal = rptRowGrp.Replace(subTotal, "");
                                    subTotal = subTotal + ',' + tSubtotal;
                                    if (subTotal.Length == (subTotal.LastIndexOf(',') + 1))
                                    {
                                        subTotal = subTotal.Remove(subTotal.LastIndexOf(','));
                                    }
                                    subTotal = subTotal.Replace(",,", ",");
                                    // Session keeps the display text of the single subtotal item,
                                    // or an empty string when no single subtotal is chosen.
                                    Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
                                }
                                else
                                {
                                    Session["SalesSubTotal"] = "";
                                }

                                Session["strDynHideCol"] = null;
                                // A non-empty SETTINGS value for IncludePromotionTrue overrides
                                // the checkbox. Boolean.Parse accepts only true or false text and
                                // throws otherwise, ending in the outer catch. The summary and
                                // selection strings still report the checkbox state.
                                string value = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludePromotionTrue'");

                                bool ChkPromotion = false;
                                if (value == "")
                                {
                                    ChkPromotion = chkIncludePromotion.Checked;
                                }
                                else
                                {
                                    ChkPromotion = Boolean.Parse(value.ToLower());
                                }

                                // Session["UId"] must hold a string or null; null is sent to
                                // @ExecutiveId as an empty string.
                                string SalesUser = (string)Session["UId"];
                                // ODBC binds ? markers by position, so the nineteen Add calls
                                // below must stay in exactly this order. The names given to each
                                // OdbcParameter do not control binding.
                                string query = "exec prWODAnalysis @RowGroup=?, @ColGroup=?, @WhereId=?, @OrderClause=?, @HavingClause=?, @DataClause=?,@UserId= ?, @InvTP=?, @TopClause=?, @subTotal=?, @orderBy=?, @QtyValueRate=?, @ExecutiveId=?, @Transfer=?, @Active=?, @AdditionalDetails=?, @IncludeDateValidation=?, @IncludePromotion=?, @SalesDataFor=?";
                                OdbcCommand odcmd = new OdbcCommand();
                                odcmd.Connection = con;
                                odcmd.CommandText = query;
                                odcmd.CommandType = CommandType.StoredProcedure;
                                odcmd.Parameters.Add(new OdbcParameter("rowgrp", System.Data.Odbc.OdbcType.VarChar)).Value = rptRowGrp;
                                odcmd.Parameters.Add(new OdbcParameter("colgrp", System.Data.Odbc.OdbcType.VarChar)).Value = rptColGrp;
                                odcmd.Parameters.Add(new OdbcParameter("dtTimeStamp", System.Data.Odbc.OdbcType.VarChar)).Value = frurl;
                                odcmd.Parameters.Add(new OdbcParameter("OrderClause", System.Data.Odbc.OdbcType.VarChar)).Value = srtBy;
                                odcmd.Parameters.Add(new OdbcParameter("HavingClause", System.Data.Odbc.OdbcType.VarChar)).Value = hvgCls;
                                odcmd.Parameters.Add(new OdbcParameter("DataClause", System.Data.Odbc.OdbcType.VarChar)).Value = DataClause;
                                odcmd.Parameters.Add(new OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = Session["UserId"].ToString();
                                // @InvTP is declared Int but receives the selected value as a
                                // string, so that value must be numeric text.
                                odcmd.Parameters.Add(new OdbcParameter("InvTP", System.Data.Odbc.OdbcType.Int)).Value = strInTp;
                                odcmd.Parameters.Add(new OdbcParameter("TopClause", System.Data.Odbc.OdbcType.VarChar)).Value = TextBox7.Text;
                                odcmd.Parameters.Add(new OdbcParameter("subTotal", System.Data.Odbc.OdbcType.VarChar)).Value = subTotal;
                                odcmd.Parameters.Add(new OdbcParameter("orderBy", System.Data.Odbc.OdbcType.VarChar)).Value = rptOrderBy;
                                odcmd.Parameters.Add(new OdbcParameter("QtyValueRate", System.Data.Odbc.OdbcType.VarChar)).Value = ddlValueQty.SelectedValue;
                                odcmd.Parameters.Add(new OdbcParameter("ExecutiveId", System.Data.Odbc.OdbcType.VarChar)).Value = SalesUser ?? string.Empty;
                                odcmd.Parameters.Add(new OdbcParameter("Transfer", System.Data.Odbc.OdbcType.VarChar)).Value = ddlTransfer.SelectedValue;
                                odcmd.Parameters.Add(new OdbcParameter("Active", System.Data.Odbc.OdbcType.VarChar)).Value = ddlActive.SelectedValue;
                                odcmd.Parameters.Add(new OdbcParameter("AdditionalDetails", System.Data.Odbc.OdbcType.Bit)).Value = chkAdditionalDetails.Checked;
                                odcmd.Parameters.Add(new OdbcParameter("IncludeDateValidation", System.Data.Odbc.OdbcType.Bit)).Value = chkIncludeDateValidation.Checked;
                                odcmd.Parameters.Add(new OdbcParameter("IncludePromotion", System.Data.Odbc.OdbcType.Bit)).Value = ChkPromotion;
                                odcmd.Parameters.Add(new OdbcParameter("SalesDataFor", System.Data.Odbc.OdbcType.VarChar)).Value = SalesFor;
                                // Logs only the statement text, not the parameter values.
                                exp.WriteToLog("Procedure Exec ", query);
                                
                                // IsDirectExport decides between writing a file now and storing
                                // the DataSet in Session for a later view.
                                if (IsDirectExport)
                                {
                                    ds = new DataSet();
                                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter(odcmd);
                                    // A timeout of 0 lets the fill wait without limit. The
                                    // adapter's SelectCommand is the same odcmd object.
                                    odbcAdap.SelectCommand.CommandTimeout = 0;
                                    odbcAdap.Fill(ds);
                                    RemoveUnwantedCharacter(ds);
                                    // The file name combines the session user name, the report
                                    // name and a second-resolution timestamp. The relative name is
                                    // kept in path for the browser popup, and Server.MapPath gives
                                    // the disk location.
                                    String fileName = (string)Session["UserName"] + "_WODAnalysis_" + DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".xls";
                                    String filePath = string.Empty;
                                    String path = filePath = fileName;
                                    filePath = Server.MapPath(path);

                                    // Any existing file is deleted first, because AppendText would
                                    // otherwise add to its end.
                                    if (File.Exists(filePath))
                                    {
                                        File.Delete(filePath);
                                    }
                                    // The export text is built from the title, the caption, the
                                    // period and the trimmed measures, then written as a single
                                    // line. When Session["IsExcel"] parses as true, SaveAsExcel is
                                    // then applied to the written file.
                                    excelHtml = exp.Export_Master_Excel("WOD ANALYSIS SUMMARY", "WOD ANALYSIS SUMMARY", OrderByTotal, wClause, rptMeasures.Trim(), ds, true, true);
                                    StreamWriter file = File.AppendText(filePath);
                                    file.WriteLine(excelHtml);
                                    file.Close();
                                    bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());
                                    if (flag)
                                    {
                                        objGen.SaveAsExcel(filePath);
                                    }
                                    // Opens the generated file in a popup window. The startup
                                    // script is registered only once per request under the key
                                    // "clientScript".
                                    string clientScript = "<script language=JavaScript>window.open('" + path + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                    {
                                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientScript);
                                    }
                                    lblMessage.Text = "File Generated Succesfully.";
                                }
                                else
                                {
                                    // Uses the same unlimited timeout. The local DataSet hides the
                                    // page field ds, so only Session receives this result.
                                    odcmd.CommandTimeout = 0;
                                    OdbcDataAdapter odbcAdap = new OdbcDataAdapter(odcmd);
                                    DataSet ds = new DataSet();
                                    odbcAdap.Fill(ds);
                                    // Stores the result and settings for later requests. Fixed
                                    // keys hold the latest report, while keys suffixed with frurl
                                    // keep this run's settings apart from earlier runs.
                                    Session["WODAnalysisDs"] = ds;
                                    Session["PageName"] = "WODAnalysis.aspx";
                                   Session["ReportTitle"] = "WOD ANALYSIS SUMMARY";
                                    Session["wClause"] = wClause;
                                    Session["FavouriteTitlePeriod"] = rptWC;
                                    Session["ControlHead"] = OrderByTotal;
                                    Session["Criteria"] = rptMeasures.Trim();
                                    Session["strSql"] = query;
                                    Session["rptWC"] = criteria;
                                    Session["Top"] = Top;
                                    Session["hClause"] = hClause;
                                    Session["sort"] = chkAnd;
                                    Session["ControlId" + frurl] = "578";
                                    Session["ProcedureName"] = "prWODAnalysis";
                                    Session["PageName"] = "WODAnalysis.aspx";
                                    Session["fvWhere" + frurl] = "";
                                    Session["fvrowGrp" + frurl] = rptRowGrp;
                                    Session["fvcolGrp" + frurl] = rptColGrp;
                                    Session["fvOrderby" + frurl] = srtBy;
                                    Session["fvHClause" + frurl] = hvgCls;
                                    Session["fvData" + frurl] = ddlDataClause.SelectedItem.Text;
                                    Session["fvInvTp" + frurl] = strInTp;
                                    Session["fvTopClause" + frurl] = TextBox7.Text;
                                    Session["fvValueQty" + frurl] = ddlValueQty.SelectedValue;
                                    Session["fvTransfer" + frurl] = ddlTransfer.SelectedValue;
                                    Session["fvActive" + frurl] = ddlActive.SelectedValue;
                                    // selection and selectionFav hold the same summary of every
                                    // input sent to the procedure. They use colGroup and the
                                    // display rptCriteria rather than rptColGrp and bfrHCLS.
                                    Session["selection" + frurl] = "ROW:" + rptRowGrp + " COL:" + colGroup + " WHERE:"+ rptCriteria + "ORDER:" + srtBy + " HAVING:" + hvgCls + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + strInTp + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subTotal + " ORDERBY:" + rptOrderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + SalesUser + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor;
                                    Session["selectionFav"] = "ROW:" + rptRowGrp + " COL:" + colGroup + " WHERE:"+ rptCriteria + "ORDER:" + srtBy + " HAVING:" + hvgCls + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + strInTp + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subTotal + " ORDERBY:" + rptOrderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + SalesUser + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor;
                                    // rowGroupCnt is one more than the number of row groups; for
                                    // example, "P,Q" gives 3. An empty rptRowGrp still splits into
                                    // one entry and gives 2.
                                    string[] rowGroupNames = rptRowGrp.Split(',');
                                    int cnt = (rowGroupNames.Length);
                                    Session["rowGroupCnt"] = cnt + 1;
                                    Session["frurl"] = frurl;
                                    // Changes the multiview to index 1 only after all Session
                                    // entries are written.
                                    mvWOD.ActiveViewIndex = 1;
                                }
                            }
                            else if (isContain == "YES")
                            {
                                // The overlap loops already wrote the prefix, so the matching
                                // entries are appended after it. For date or day errors errorMsg
                                // was cleared, so the message stands alone.
                                lblDateMessage.Text += errorMsg;
                            }
                        }
                        else { lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format"; }
                    }
                    catch (OdbcException odex)
                    {
                        // Only ODBC failures produce a page message, worded for the export or the
                        // view mode; the full exception goes to the log.
                        exp.WriteToLog("WODAnalysis.aspx.cs :btnGenrate_Click()", odex.ToString());
                        if (IsDirectExport)
                        { lblDateMessage.Text = "Error while Generating Excel File."; }
                        else { lblDateMessage.Text = "Error while Processing."; }
                    }
                    finally
                    {
                        // Closes the connection after the inner block. The outer finally checks
                        // the state again, so the connection is not closed twice.
                        if (con.State == ConnectionState.Open)
                        {
                            con.Close();
                        }
                    }
                }
                else { lblDateMessage.Text = "Please add single entry in Rows & Columns Listbox."; }
            }
            catch (Exception th)
            {
                // Any other failure, including parse errors and absent Session entries, is only
                // logged here.
                exp.WriteToLog("WODAnalysis.aspx.cs :btnGenerate ", th.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }
}
