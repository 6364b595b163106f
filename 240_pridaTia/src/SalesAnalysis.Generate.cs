/*
 * Handles the generate click of the sales analysis page. It checks that the rows and columns lists
 * are filled and that the label dates are valid, then builds two where strings for the chosen
 * period option and invoice type. It assembles a call to the prSalesAnalysis procedure and writes
 * its argument values inline into the statement text. With IsDirectExport or IsDirectExportToCSV
 * set, it runs that text at once on mainConnection, writes an .xls or .csv file resolved through
 * Server.MapPath and opens it in a pop-up window; otherwise it stores the text and every setting
 * in session entries keyed by a per-run id and shows the second view of mvSales. Shared filter
 * fields are reset before getWhereClauseFromCriteria builds Custfilter, and getRows, getColumns
 * and getOrderList supply the grouping and sort lists; ODBC failures set lblDateMessage, other
 * exceptions are only logged, and both paths close the connection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.IO;


namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Runs once per click of the generate button and returns nothing. Its results reach the
        /// user through labels, session entries, a written file or a startup script. lblDateMessage
        /// carries validation and failure text, while lblMessage is set only after a file has been
        /// written.
        /// </summary>
        protected void btnGenrate_Click(object sender, EventArgs e)
        {
            // When isAccessDenied is set, the click does nothing at all: no label is cleared and
            // no session value changes.
            if (isAccessDenied)
            {
                return;
            }
            lblOutletsOfMsg.Text = string.Empty;
            // The outer try catches whatever the inner ODBC-only handler lets through, such as a
            // FormatException from int.Parse or bool.Parse, and only logs it, so no error text
            // reaches the page for those.
            try
            {
                /*Clear the session value so that a reloaded page does not reuse it*/
                Session["UId"] = null;
                // The two counters only decide whether each list holds at least one item; the
                // texts themselves go into strLstRowColCheck.
                int rowCount = 0;
                int colCount = 0;
                strLstRowColCheck = "";
                listItem = "";
                // Both loops join every item text of the rows list and then of the columns list
                // into strLstRowColCheck with no separator, so items AREA and BRAND give
                // AREABRAND. listItem ends up holding the text of the last item visited.
                foreach (System.Web.UI.WebControls.ListItem li in lstRows.Items)
                {
                    listItem = li.Text;
                    strLstRowColCheck += li.Text;
                    rowCount++;
                }
                foreach (System.Web.UI.WebControls.ListItem li in lstColumns.Items)
                {
                    listItem = li.Text;
                    strLstRowColCheck += li.Text;
                    colCount++;
                }
                // A new connection is created on every click, so the state check further down
                // finds it closed at first; both finally blocks close it again whichever path was
                // taken.
                mainConnection = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

                string strClause, strWhereClauseErp;
                // strTopCnt, strHClause and strSort are never assigned after this declaration, so
                // they reach the session as empty strings.
                string strCriteria = "", strRptWC = "", strTopCnt = "", strHClause = "", strSort = "", Period = "";
                bool Successdt1, Successdt2;
                DateTime FrDate, ToDate;
                int years, yr;
                string sDate;
                int yr1;
                int yr2;
                string[] srtCol, srtRow;
                int rcols, rLength;
                // Period is only a title fragment for the export header or Session["wClause"].
                // Indexes 4, 8 and every index other than 7 produce the same text; index 7 adds
                // the day count typed in txtNDays.
                if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 8)
                {
                    Period = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }
                else if (cmbOption.SelectedIndex == 7)
                {
                    Period = "FOR THE MTD:" + txtNDays.Text + ",PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }
                else
                {
                    Period = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
                }

                // Every filter field below is emptied before getWhereClauseFromCriteria runs, so
                // nothing left in these fields carries into the criteria built for this click.
                Custfilter = "";
                ProductTreeWhereInfo = string.Empty;
                Area = "";
                District = "";
                State = "";
                Country = "";
                Subzone = "";
                Zone = "";
                UId = "";
                brand = "";
                flavour = "";
                itemsize = "";
                itemtype = "";
                itemclass = "";
                itemgroup = "";
                item = "";
                Branch = "";
                Custgrp = "";
                custClass = "";
                Division = "";
                distarea = "";
                arealevel = "";
                custarea = "";
                LicenceType = "";
                Salesman = "";
                Distributor = "";
                FirmName = "";
                DistributorGroup = "";
                Party = "";
                Manager = "";
                UOM = "";
                DistERPCode = "";
                ItemAlias = "";
                Year = "";
                Month = "";
                Day = "";
                CompanyName = string.Empty;
                CompanyID = string.Empty;
                ItemSubGroup = "";
                // getOrderList supplies the default sort list; further down it is replaced by the
                // first row entry when lstOrderBy has no items.
                orderBy = getOrderList();
                Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :btnGenrate_Click()";
                Session["ErrorPosition"] = "Before BRAND";
                // Both lists must hold at least one item; otherwise only the message in the else
                // branch is shown and no connection is opened.
                if (rowCount > 0 && colCount > 0)
                {
                    // The test runs on the joined item texts, so any item whose text contains
                    // SURGEON or SALESREPRESENTATIVE anywhere matches. Such items need
                    // chkAdditionalDetails ticked, and that box is also sent to the procedure as
                    // AdditionalDetails.
                    if ((strLstRowColCheck.Contains("SURGEON") || strLstRowColCheck.Contains("SALESREPRESENTATIVE")) && !chkAdditionalDetails.Checked)
                    {
                        lblDateMessage.Text = "Surgeon/SalesRepresentative Control is allowed only for SalesAdditionalDetails";
                    }
                    else
                    {
                        // This inner try handles only OdbcException, with a user message; anything
                        // else travels to the outer handler.
                        try
                        {

                            if (mainConnection.State == System.Data.ConnectionState.Closed)
                            {
                                mainConnection.Open();
                            }
                            string firmLevelAreaID = string.Empty;
                            // Custfilter is the SQL fragment appended after the date conditions of
                            // both where strings. firmLevelAreaID comes back through the out
                            // parameter and is used only as the AreaFilterIds argument.
                            Custfilter = getWhereClauseFromCriteria(out firmLevelAreaID);
                            // rGrp and colGrp are comma-separated lists. They become the RowGroup
                            // and ColGroup arguments, and rGrp also drives the default order, the
                            // subtotal list and rowGroupCnt.
                            string rGrp = getRows(), colGrp = getColumns(), WhereClause;
                            WhereClause = "";
                            string FavouritePeriod = "";
                            strWhereClauseErp = "";
                            FRDT = ""; TODT = "";
                            // FRDT and TODT start as the label dates wrapped in double quotes, the
                            // quoting the where strings use for date literals; several period
                            // branches overwrite them.
                            FRDT = "\"" + lblFromDt.Text + "\"";
                            TODT = "\"" + lblToDt.Text + "\"";
                            Successdt1 = true;
                            Successdt2 = true;
                            // The format is chosen by length. A two-digit day, a dash, a
                            // three-letter month, a dash and a four-digit year make 2+1+3+1+4 = 11
                            // characters and use dd-MMM-yyyy. A one-digit day gives 10 characters,
                            // and any length other than 11 is checked against d-MMM-yyyy.
                            if (lblFromDt.Text.Length == 11)
                                Successdt1 = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                            else
                                Successdt1 = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");

                            if (lblToDt.Text.Length == 11)
                                Successdt2 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                            else
                                Successdt2 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                            // Both dates must validate; if either fails, nothing further runs and
                            // the format message is shown.
                            if ((Successdt1 && Successdt2) == true)
                            {
                                // Index 0 of ddlInvTP filters on VoucherDate and any other index
                                // on ChalanDate; the selected value is also passed to the
                                // procedure as InvTP.
                                if (ddlInvTP.SelectedIndex == 0)
                                {
                                    // Two where strings are kept. strWhereClauseErp holds the
                                    // literal label dates plus Custfilter and is what
                                    // InsertTimeStamp receives. WhereClause, for options 0 to 6,
                                    // holds brace tokens instead of dates and reaches only the
                                    // session selection text. Session["WhereClause"] is stored
                                    // here, before the classification and user-type conditions are
                                    // appended below, so it lacks those conditions.
                                    strWhereClauseErp = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\" and VoucherDate<= \"" + lblToDt.Text + "\" " + Custfilter;
                                    Session["WhereClause"] = strWhereClauseErp;
                                    WhereClause = "WHERE VoucherDate>=";
                                    // For options 0 to 6, token pairs such as {frmn} and {tomn}
                                    // are left unreplaced by this method, and FavouritePeriod
                                    // records the same pair as text.
                                    if (cmbOption.SelectedIndex == 0)
                                    {
                                        WhereClause = WhereClause + "{frmn} and VoucherDate<={tomn}";
                                        FavouritePeriod = FavouritePeriod + "{frmn} TO {tomn}";
                                    }
                                    else if (cmbOption.SelectedIndex == 1)
                                    {
                                        WhereClause = WhereClause + "{fryr} and VoucherDate<={toyr}";
                                        FavouritePeriod = FavouritePeriod + "{fryr} TO {toyr}";
                                    }
                                    else if (cmbOption.SelectedIndex == 2)
                                    {
                                        WhereClause = WhereClause + "{frpmn} and VoucherDate<={topmn}";
                                        FavouritePeriod = FavouritePeriod + "{frpmn} TO {topmn}";
                                    }
                                    else if (cmbOption.SelectedIndex == 3)
                                    {
                                        WhereClause = WhereClause + "{frpyr} and VoucherDate<={topyr}";
                                        FavouritePeriod = FavouritePeriod + "{frpyr} TO {topyr}";
                                    }
                                    else if (cmbOption.SelectedIndex == 4)
                                    {
                                        // The day count from txtNDays is written with a leading
                                        // minus into the from-token, so 7 gives {frndt,-7 }, while
                                        // the to-token carries 0.
                                        WhereClause = WhereClause + "{frndt," + "-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                                        FavouritePeriod = FavouritePeriod + "{frndt} TO {tondt}";
                                    }
                                    else if (cmbOption.SelectedIndex == 5)
                                    {
                                        WhereClause = WhereClause + "{frwk} and VoucherDate<={towk}";
                                        FavouritePeriod = FavouritePeriod + "{frwk} TO {towk}";
                                    }
                                    else if (cmbOption.SelectedIndex == 6)
                                    {
                                        WhereClause = WhereClause + "{frpwk} and VoucherDate<={topwk}";
                                        FavouritePeriod = FavouritePeriod + "{frpwk} TO {topwk}";
                                    }
                                    else if (cmbOption.SelectedIndex == 7)
                                    {
                                        // Option 7 drops the tokens and uses the literal dates
                                        // plus a day-of-month limit. The same limit is appended to
                                        // strWhereClauseErp after Custfilter, so with 15 in
                                        // txtNDays both strings gain and day(voucherdate)<=15.
                                        WhereClause = "";
                                        FRDT = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                        TODT = "\"" + lblToDt.Text + "\"";
                                        WhereClause = WhereClause + FRDT + " and VoucherDate<=" + TODT + " and day(voucherdate)<=" + txtNDays.Text;
                                        strWhereClauseErp = strWhereClauseErp + " and day(voucherdate)<=" + txtNDays.Text;
                                        // Here FavouritePeriod holds the whole where text, not a
                                        // token pair.
                                        FavouritePeriod = FavouritePeriod + WhereClause;
                                    }
                                    else if (cmbOption.SelectedIndex == 9)
                                    {
                                        // Option 9 builds one date range per year between the two
                                        // label dates, repeating the from and to day and month in
                                        // each year. Convert.ToDateTime parses the label text with
                                        // the current culture. FirstMonth decides whether each
                                        // range stays inside one calendar year or crosses a year
                                        // end.
                                        FRDT = lblFromDt.Text;
                                        TODT = lblToDt.Text;
                                        FrDate = Convert.ToDateTime(FRDT);
                                        ToDate = Convert.ToDateTime(TODT);
                                        years = 0; yr = 0;
                                        // years counts calendar years between the two dates and
                                        // ignores month and day, so two dates in the same year
                                        // give 0.
                                        years = ToDate.Year - FrDate.Year;
                                        sDate = string.Empty;
                                        // When both months fall before FirstMonth, each range lies
                                        // inside one year. With years = 2 the loop runs for i = 0,
                                        // 1 and 2 and gives three ranges, from the from-day and
                                        // month to the to-day and month, in years Y, Y+1 and Y+2,
                                        // where Y is the from-year.
                                        if (FrDate.Month < FirstMonth && ToDate.Month < FirstMonth)
                                        {
                                            for (int i = 0; i <= years; i++)
                                            {
                                                yr = FrDate.Year + i;
                                                // Month names come from
                                                // reportHelper.getMonthInWords, giving each literal
                                                // a day-month-year shape. Every range ends in OR,
                                                // which is trimmed after the loops.
                                                sDate = sDate + "(voucherdate >=\"" + FrDate.Day.ToString() + "-"
                                                + reportHelper.getMonthInWords(FrDate.Month) + "-" + yr + "\"";
                                                sDate = sDate + "and voucherdate <=\"" + ToDate.Day.ToString() + "-"
                                                + reportHelper.getMonthInWords(ToDate.Month) + "-" + yr + "\")";
                                                sDate = sDate + "OR";
                                            }
                                        }
                                        else
                                        {
                                            // This else is reached when at least one month is at
                                            // or past FirstMonth. If the to-month is, the ranges
                                            // again stay within a year, with i running from 0 to
                                            // years inclusive.
                                            if (ToDate.Month >= FirstMonth)
                                            {
                                                for (int i = 0; i <= years; i++)
                                                {
                                                    yr1 = FrDate.Year + i;
                                                    sDate = sDate + "(voucherdate >=\"" + FrDate.Day.ToString() + "-"
                                                    + reportHelper.getMonthInWords(FrDate.Month) + "-" + yr1 + "\"";
                                                    sDate = sDate + " and voucherdate <=\"" + ToDate.Day.ToString() + "-"
                                                    + reportHelper.getMonthInWords(ToDate.Month) + "-" + yr1 + "\")";
                                                    sDate = sDate + "OR";
                                                }
                                            }
                                            else if (ToDate.Month < FirstMonth)
                                            {
                                                for (int i = 1; i <= years; i++)
                                                {
                                                    yr2 = FrDate.Year + (i - 1);
                                                    sDate = sDate + "(voucherdate >=\"" + FrDate.Day.ToString() + "-"
                                                    + reportHelper.getMonthInWords(FrDate.Month) + "-" + yr2 + "\"";
                                                    yr2 = FrDate.Year + i;
                                                    sDate = sDate + " and voucherdate <=\"" + ToDate.Day.ToString() + "-"
                                                    + reportHelper.getMonthInWords(ToDate.Month) + "-" + yr2 + "\")";
                                                    sDate = sDate + "OR";
                                                }
                                            }
                                        }
                                        // The where strings are replaced only when at least one
                                        // range was built; otherwise the values set before the
                                        // option checks stay as they were.
                                        if (sDate.Length > 0)
                                        {
                                            // Removes the final two characters, the trailing OR,
                                            // then wraps all ranges in one pair of parentheses so
                                            // that Custfilter applies to the whole set.
                                            sDate = sDate.Substring(0, sDate.Length - 2);
                                            sDate = "(" + sDate + ")";

                                            // For option 9, strWhereClauseErp,
                                            // Session["WhereClause"], WhereClause and
                                            // FavouritePeriod all receive the same text.
                                            strWhereClauseErp = " Where " + sDate + " " + Custfilter;
                                            Session["WhereClause"] = strWhereClauseErp;
                                            WhereClause = strWhereClauseErp;
                                            FavouritePeriod = WhereClause;
                                        }
                                    }
                                    else
                                    {
                                        // Option 8 and any index above 9 use the literal label
                                        // dates without tokens.
                                        FRDT = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                                        TODT = "\"" + lblToDt.Text + "\"";
                                        WhereClause = "";
                                        WhereClause = WhereClause + FRDT + " and VoucherDate<=" + TODT;
                                        FavouritePeriod = FavouritePeriod + WhereClause;
                                    }
                                }
                                else
                                {
                                    // The ChalanDate branch follows the VoucherDate one for
                                    // options 0 to 7 and the default. It has no multi-year case,
                                    // so option 9 falls to the literal-date default, and it never
                                    // sets FavouritePeriod, which therefore stays empty.
                                    strWhereClauseErp = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\" and ChalanDate<= \"" + lblToDt.Text + "\" " + Custfilter;
                                    Session["WhereClause"] = strWhereClauseErp;
                                    WhereClause = "WHERE ChalanDate>=";
                                    if (cmbOption.SelectedIndex == 0)
                                    {
                                        WhereClause = WhereClause + "{frmn} and ChalanDate<={tomn}";
                                    }
                                    else if (cmbOption.SelectedIndex == 1)
                                    {
                                        WhereClause = WhereClause + "{fryr} and ChalanDate<={toyr}";
                                    }
                                    else if (cmbOption.SelectedIndex == 2)
                                    {
                                        WhereClause = WhereClause + "{frpmn} and ChalanDate<={topmn}";
                                    }
                                    else if (cmbOption.SelectedIndex == 3)
                                    {
                                        WhereClause = WhereClause + "{frpyr} and ChalanDate<={topyr}";
                                    }
                                    else if (cmbOption.SelectedIndex == 4)
                                    {
                                        WhereClause = WhereClause + "{frndt," + "-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                                    }
                                    else if (cmbOption.SelectedIndex == 5)
                                    {
                                        WhereClause = WhereClause + "{frwk} and ChalanDate<={towk}";
                                    }
                                    else if (cmbOption.SelectedIndex == 6)
                                    {
                                        WhereClause = WhereClause + "{frpwk} and ChalanDate<={topwk}";
                                    }
                                    else if (cmbOption.SelectedIndex == 7)
                                    {
                                        WhereClause = "";
                                        FRDT = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                        TODT = "\"" + lblToDt.Text + "\"";
                                        WhereClause = WhereClause + FRDT + " and ChalanDate <= " + TODT + " and day(voucherdate)<=" + txtNDays.Text;
                                        strWhereClauseErp = strWhereClauseErp + " and day(ChalanDate)<=" + txtNDays.Text;
                                    }
                                    else
                                    {
                                        FRDT = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                                        TODT = "\"" + lblToDt.Text + "\"";
                                        WhereClause = "";
                                        WhereClause = WhereClause + FRDT + " and ChalanDate <= " + TODT;
                                    }
                                }


                                // The item classification condition is joined with "and" only onto
                                // strWhereClauseErp, so it reaches InsertTimeStamp but not
                                // WhereClause or Session["WhereClause"].
                                if (Session["ItemClassificationCriteria"].ToString() != "")
                                {
                                    strWhereClauseErp = strWhereClauseErp + " and " + Session["ItemClassificationCriteria"].ToString();
                                }
                                mainConnection.Open();
                                // The user's Type is looked up with a bound parameter and compared
                                // as text. A null or DBNull result becomes an empty string through
                                // Convert.ToString and adds no condition.
                                strQuery = "select Type from UserMaster where Id=?";
                                lookupCommand = new OdbcCommand(strQuery, mainConnection);
                                lookupCommand.Parameters.Add(new OdbcParameter("Id", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["UserId"];
                                strUserType = Convert.ToString(lookupCommand.ExecuteScalar());
                                // Type 3 limits rows to the Pdistributor whose UserId is the
                                // session user, and type 4 to the matching Pcustomer; any other
                                // type adds nothing. The user id is written into the string
                                // between double quotes.
                                if (strUserType == "3")
                                {
                                    strWhereClauseErp = strWhereClauseErp + " and Pdistributor.UserId =\"" + (string)Session["UserId"] + "\"";
                                }
                                else if (strUserType == "4")
                                {
                                    strWhereClauseErp = strWhereClauseErp + " and Pcustomer.UserId =\"" + (string)Session["UserId"] + "\"";
                                }
                                // WhereClause gets Custfilter here, after all period branches,
                                // whereas strWhereClauseErp received it when first built.
                                WhereClause = WhereClause + " " + Custfilter;
                                // orderClause is the text 1 when chkOrderBy is ticked and 0
                                // otherwise. It becomes the OrderClause argument and the fvOrderby
                                // session value.
                                var orderClause = "0";
                                if (chkOrderBy.Checked)
                                {
                                    orderClause = "1";
                                }
                                // These values are read once and then reused for the procedure
                                // arguments, the session copies and the selection text.
                                var retValClause = txtHaving.Text;
                                var retValClauseItem = ddlDataClause.SelectedItem.Text;
                                var retValInvTp = ddlInvTP.SelectedValue;
                                strCriteria = "";
                                                                 
                                // strCriteria turns each list into a caption by ending every entry
                                // in WISE. Rows AREA,BRAND become AREAWISE BRANDWISE, and a column
                                // ITEM then adds ITEMWISE. It is built from Session["GetRows"] and
                                // Session["GetCols"], not from rGrp and colGrp, and serves as the
                                // export caption or ControlHead.
                                if (rGrp != "")
                                {
                                    strCriteria = Session["GetRows"].ToString();
                                    strCriteria = strCriteria.Replace(",", "WISE "); strCriteria += "WISE ";
                                }
                                if (colGrp != "")
                                {
                                    strCriteria += Session["GetCols"].ToString();
                                    strCriteria = strCriteria.Replace(",", "WISE "); strCriteria += "WISE ";
                                }
                                // isContain starts empty. It turns to YES on any clash or
                                // validation failure and to NO when a list is empty; both empty
                                // and NO let the report run.
                                isContain = ""; errorMsg = "";
                                // The clash test splits the colGroup field, not colGrp from this
                                // method, against rGrp and compares every row entry with every
                                // column entry. The three branches differ only in loop order, in
                                // which list's name goes into errorMsg, and in the label prefix,
                                // which is chosen by which list is longer.
                                if (colGroup != "" && rGrp != "")
                                {
                                    srtCol = colGroup.Split(',');
                                    srtRow = rGrp.Split(',');
                                    isPresent = false;
                                    colLenght = srtCol.Length;
                                    rowLenght = srtRow.Length;
                                    // With colGroup X,Y,Z against rGrp Y there are more columns,
                                    // so the match on Y sets the label to "Column Control
                                    // Internally Contains " and errorMsg to Y followed by a space.
                                    // A name repeated in a list is added once for each matching
                                    // pair.
                                    if (colLenght > rowLenght)
                                    {
                                        for (rcols = 0; rcols < srtCol.Length; rcols++)
                                        {
                                            for (rLength = 0; rLength < srtRow.Length; rLength++)
                                            {

                                                if (srtRow[rLength] == srtCol[rcols])
                                                {
                                                    isContain = "YES"; errorMsg = errorMsg + srtCol[rcols] + " ";
                                                    lblDateMessage.Text = "Column Control Internally Contains ";
                                                }


                                            }
                                        }
                                    }
                                    else if (colLenght < rowLenght)
                                    {
                                        for (rLength = 0; rLength < srtRow.Length; rLength++)
                                        {
                                            for (rcols = 0; rcols < srtCol.Length; rcols++)
                                            {
                                                if (srtRow[rLength] == srtCol[rcols])
                                                {
                                                    isContain = "YES"; errorMsg = errorMsg + srtRow[rLength] + " ";
                                                    lblDateMessage.Text = "Rows Control Internally Contains ";
                                                }
                                            }
                                        }
                                    }
                                    else if (colLenght == rowLenght)
                                    {
                                        for (rLength = 0; rLength < srtRow.Length; rLength++)
                                        {
                                            for (rcols = 0; rcols < srtCol.Length; rcols++)
                                            {
                                                if (srtRow[rLength] == srtCol[rcols])
                                                {
                                                    isContain = "YES"; errorMsg = errorMsg + srtRow[rLength] + " ";
                                                    lblDateMessage.Text = "Control Internally Contains ";
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When either list is empty the clash test is skipped and
                                    // isContain becomes NO.
                                    isContain = "NO";
                                }

                                // The date and day checks run after the clash test and override
                                // it. They set isContain to YES and clear errorMsg, so only their
                                // own message appears even when a clash was found.
                                if (lblFromDt.Text == "" || lblToDt.Text == "")
                                {
                                    isContain = "YES"; lblDateMessage.Text = ""; errorMsg = "";
                                    lblDateMessage.Text = "From Date Or To Date Cannot Be Blank";
                                }
                                else if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
                                {
                                    if (txtNDays.Text == "")
                                    {
                                        errorMsg = ""; isContain = "YES"; lblDateMessage.Text = "";
                                        lblDateMessage.Text = "Days Cannot Be Blank";
                                    }
                                    else if (cmbOption.SelectedIndex == 7)
                                    {
                                        if (int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
                                        {
                                            errorMsg = ""; isContain = "YES"; lblDateMessage.Text = "";
                                            lblDateMessage.Text = "Day Cannot be greater less than 0 and greater than 31";

                                        }
                                    }
                                    else if (cmbOption.SelectedIndex == 4 && int.Parse(txtNDays.Text) < 0)
                                    {
                                        errorMsg = ""; isContain = "YES"; lblDateMessage.Text = "";
                                        lblDateMessage.Text = "Day Cannot be less than 0 ";
                                    }
                                }

                                // An empty isContain means both lists were filled, with no clash
                                // and no validation failure.
                                if (isContain == "NO" || isContain == "")
                                {
                                    // strFileID joins the session user id with the current time in
                                    // yyyyMMMddhhmmss form, where hh is the 12-hour hour. It is
                                    // the WhereId argument, the suffix of this run's session keys
                                    // and the frurl value.
                                    DateTime dtSalRunDtDt = DateTime.Now;
                                    var whereid = Convert.ToString(dtSalRunDtDt.ToString("yyyyMMMddhhmmss"));
                                    string strFileID = (string)Session["UserId"] + whereid;
                                    // The ERP where string is handed to InsertTimeStamp under
                                    // strFileID before the procedure call; the procedure itself
                                    // receives only the id, as WhereId.
                                    InsertTimeStamp(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strFileID, strWhereClauseErp);
                                    // strClause comes from Session["Criteria"] and Trim is called
                                    // on it in every output path, so that entry must already be
                                    // set when the click reaches this point.
                                    strClause = (string)Session["Criteria"];

                                    // strRptWC is the settings caption: each chosen option adds a
                                    // "LABEL : value" part ending in a comma. The validation part
                                    // is added in every case, so the text is never empty. Output X
                                    // with every other choice empty gives "OUTPUT IN : X, INCLUDE
                                    // VALIDATION : False,".
                                    strRptWC = "";
                                    if (ddlValueQty.SelectedValue.ToString() != "")
                                    {
                                        strRptWC = strRptWC + "OUTPUT IN : " + ddlValueQty.SelectedItem.Text + ",";
                                    }
                                    if (ddlDataClause.SelectedValue.ToString() != "")
                                    {
                                        strRptWC = strRptWC + "DATA CLAUSE : " + ddlDataClause.SelectedValue.ToString() + ",";
                                    }
                                    if (txtHaving.Text.Trim() != "")
                                    {
                                        strRptWC = strRptWC + "HAVING CLAUSE : " + txtHaving.Text.Trim() + ",";
                                    }
                                    if (TextBox7.Text.Trim() != "")
                                    {
                                        strRptWC = strRptWC + "TOP : " + TextBox7.Text.Trim() + ",";
                                    }
                                    // Transfer and Active values 1 and 2 map to True and False in
                                    // the caption; any other value adds nothing.
                                    if (ddlTransfer.SelectedValue == "1")
                                    {
                                        strRptWC = strRptWC + " TRANSFER : True,";
                                    }
                                    else if (ddlTransfer.SelectedValue == "2")
                                    {
                                        strRptWC = strRptWC + " TRANSFER : False,";
                                    }
                                    if (ddlActive.SelectedValue == "1")
                                    {
                                        strRptWC = strRptWC + " ACTIVE : True,";
                                    }
                                    else if (ddlActive.SelectedValue == "2")
                                    {
                                        strRptWC = strRptWC + " ACTIVE : False,";
                                    }
                                    if (chkIncludeDateValidation.Checked)
                                    {
                                        strRptWC = strRptWC + " INCLUDE VALIDATION : True,";
                                    }
                                    else
                                    {
                                        strRptWC = strRptWC + " INCLUDE VALIDATION : False,";
                                    }
                                    if (chkIncludePromotion.Checked)
                                    {
                                        strRptWC = strRptWC + " INCLUDE PROMOTION : True,";
                                    }
                                    if (strRptWC.Trim().Length > 0)
                                    {
                                        strRptWC = strRptWC.Substring(0, strRptWC.Length);
                                    }
                                    // subTotal stays empty unless exactly one subtotal item is
                                    // chosen.
                                    string subTotal = "";
                                    // With no items in lstOrderBy, the sort falls back to the
                                    // first row entry: rGrp A,B gives A, a single entry is used as
                                    // it is, and an empty rGrp keeps getOrderList's value.
                                    if (lstOrderBy.Items.Count == 0)
                                    {
                                        if (rGrp != "" && rGrp.Contains(","))
                                        {
                                            orderBy = rGrp.Substring(0, rGrp.IndexOf(','));
                                        }
                                        else if (rGrp != "")
                                        {
                                            orderBy = rGrp;
                                        }
                                    }
                                    // A single subtotal entry is moved to the front of the row
                                    // list and removed from its old place. rGrp A,B,C with
                                    // subtotal B gives A,,C, then B,A,,C, and the doubled comma
                                    // collapses to B,A,C. Subtotal C gives A,B, then C,A,B, with a
                                    // trailing comma that is cut to leave C,A,B.
                                    if (lstSubTotalBy.Items.Count == 1)
                                    {
                                        subTotal = lstSubTotalBy.Items[0].Value;
                                        string sortTotalOrderByCtrls = string.Empty;
                                        sortTotalOrderByCtrls = rGrp.Replace(subTotal, "");
                                        subTotal = subTotal + "," + sortTotalOrderByCtrls;
                                        // True only when the last character is a comma.
                                        if (subTotal.Length == subTotal.LastIndexOf(",") + 1)
                                        {
                                            subTotal = subTotal.Remove(subTotal.LastIndexOf(","));
                                        }
                                        subTotal = subTotal.Replace(",,", ",");
                                        // The session keeps the item's display text, while the
                                        // procedure receives the reordered value list.
                                        Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
                                    }
                                    else
                                    {
                                        Session["SalesSubTotal"] = "";
                                    }

                                    // Clears Session["strDynHideCol"] so that no value from an
                                    // earlier run remains.
                                    Session["strDynHideCol"] = null;

                                    // A non-empty IncludePromotionTrue row in SETTINGS overrides
                                    // chkIncludePromotion. Its text must read true or false in any
                                    // letter case, otherwise bool.Parse throws. The caption and
                                    // the selection text still report the checkbox, not this
                                    // value.
                                    string strQueryforBuildingNetssql = string.Format("select Name from SETTINGS where Id= 'IncludePromotionTrue'");
                                    string IncludePromotionTrue = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strQueryforBuildingNetssql);

                                    bool IsFalseForIncludePromotion = false;
                                    if (IncludePromotionTrue == "")
                                    {
                                        IsFalseForIncludePromotion = chkIncludePromotion.Checked;
                                    }
                                    else
                                    {
                                        IsFalseForIncludePromotion = bool.Parse(IncludePromotionTrue.ToLower());
                                    }

                                    // UId is read back from Session["UId"], which was cleared at
                                    // the start of this method. It is sent as ExecutiveId and
                                    // written as SALESMAN in the selection text.
                                    UId = (string)Session["UId"];
                                    // ODBC binds ? placeholders by position, so the order in which
                                    // parameters are added below must match the procedure's
                                    // argument order.
                                    string strSalesSql = @"exec prSalesAnalysis ?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?";

                                    lookupCommand = new OdbcCommand(strSalesSql, mainConnection);
                                    lookupCommand.Parameters.Add(new OdbcParameter("RowGroup", System.Data.Odbc.OdbcType.VarChar)).Value = rGrp;
                                    lookupCommand.Parameters.Add(new OdbcParameter("ColGroup", System.Data.Odbc.OdbcType.VarChar)).Value = colGrp;
                                    lookupCommand.Parameters.Add(new OdbcParameter("WhereId", System.Data.Odbc.OdbcType.VarChar)).Value = strFileID;
                                    lookupCommand.Parameters.Add(new OdbcParameter("OrderClause", System.Data.Odbc.OdbcType.VarChar)).Value = orderClause;
                                    lookupCommand.Parameters.Add(new OdbcParameter("HavingClause", System.Data.Odbc.OdbcType.VarChar)).Value = retValClause;
                                    lookupCommand.Parameters.Add(new OdbcParameter("DataClause", System.Data.Odbc.OdbcType.VarChar)).Value = retValClauseItem;
                                    lookupCommand.Parameters.Add(new OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = Session["UserId"].ToString();
                                    lookupCommand.Parameters.Add(new OdbcParameter("InvTP", System.Data.Odbc.OdbcType.VarChar)).Value = retValInvTp;
                                    lookupCommand.Parameters.Add(new OdbcParameter("TopClause", System.Data.Odbc.OdbcType.VarChar)).Value = TextBox7.Text;
                                    lookupCommand.Parameters.Add(new OdbcParameter("subTotal", System.Data.Odbc.OdbcType.VarChar)).Value = subTotal;
                                    lookupCommand.Parameters.Add(new OdbcParameter("orderBy", System.Data.Odbc.OdbcType.VarChar)).Value = orderBy;
                                    lookupCommand.Parameters.Add(new OdbcParameter("QtyValueRate", System.Data.Odbc.OdbcType.VarChar)).Value = ddlValueQty.SelectedValue;
                                    lookupCommand.Parameters.Add(new OdbcParameter("ExecutiveId", System.Data.Odbc.OdbcType.NVarChar)).Value = UId;
                                    lookupCommand.Parameters.Add(new OdbcParameter("Transfer", System.Data.Odbc.OdbcType.VarChar)).Value = ddlTransfer.SelectedValue;
                                    lookupCommand.Parameters.Add(new OdbcParameter("Active", System.Data.Odbc.OdbcType.VarChar)).Value = ddlActive.SelectedValue;
                                    // The three Bit parameters hold booleans; the inlining loop
                                    // writes them as '1' or '0'.
                                    lookupCommand.Parameters.Add(new OdbcParameter("AdditionalDetails", System.Data.Odbc.OdbcType.Bit)).Value = chkAdditionalDetails.Checked;
                                    lookupCommand.Parameters.Add(new OdbcParameter("IncludeDateValidation", System.Data.Odbc.OdbcType.Bit)).Value = chkIncludeDateValidation.Checked;
                                    lookupCommand.Parameters.Add(new OdbcParameter("IncludePromotion", System.Data.Odbc.OdbcType.Bit)).Value = IsFalseForIncludePromotion;
                                    lookupCommand.Parameters.Add(new OdbcParameter("SalesDataFor", System.Data.Odbc.OdbcType.VarChar)).Value = SalesFor;
                                    // FromRPT is true only when ddlDatabase's selected value is
                                    // exactly 1.
                                    lookupCommand.Parameters.Add(new OdbcParameter("FromRPT", System.Data.Odbc.OdbcType.Bit)).Value = ddlDatabase.SelectedValue.ToString() == "1" ? true : false;
                                    lookupCommand.Parameters.Add(new OdbcParameter("AreaFilterIds", System.Data.Odbc.OdbcType.NVarChar)).Value = firmLevelAreaID;

                                    /*Build the executable statement with the parameter values placed inline*/
                                    string query = strSalesSql;
                                    // The command is never executed; its parameter list is used
                                    // only to write each value into the statement text. Each pass
                                    // replaces the first remaining ? with the next value. Text
                                    // types are wrapped in single quotes with inner quotes
                                    // doubled, so ab'c becomes 'ab''c' and null becomes an empty
                                    // quoted string, and Bit values become '1' or '0'.
                                    foreach (OdbcParameter param in lookupCommand.Parameters)
                                    {
                                        var param1 = param.Value == null ? null : param.Value.ToString();
                                        if (param.OdbcType == OdbcType.VarChar || param.OdbcType == OdbcType.NVarChar)
                                            param1 = "'" + (param1 == null ? "" : param1.Replace("'", "''")) + "'";
                                        else if (param.OdbcType == OdbcType.Bit)
                                            param1 = (bool)param.Value ? "'1'" : "'0'";

                                        int i = query.IndexOf("?");
                                        // When no ? remains, the value is dropped.
                                        if (i != -1)
                                        {
                                            query = query.Remove(i, 1).Insert(i, param1);
                                        }
                                    }
                                    // The log receives the template with its placeholders, not the
                                    // filled-in query.
                                    exp.WriteToLog("Procedure Exec ", strSalesSql);

                                    // There are three outcomes: IsDirectExport writes an .xls
                                    // file, IsDirectExportToCSV writes a .csv file, and otherwise
                                    // the run is handed to the second view through session values.
                                    // The Excel flag is tested first, so it wins if both flags are
                                    // set.
                                    if (IsDirectExport)
                                    {
                                        // The filled query runs here with CommandTimeout 0, which
                                        // lets the command wait without limit;
                                        // RemoveUnwantedCharacter is then applied to the filled
                                        // data set before export.
                                        categoryDataSet = new DataSet();
                                        OdbcDataAdapter da = new OdbcDataAdapter(query, mainConnection);
                                        da.SelectCommand.CommandTimeout = 0;///Extend Timeout
                                        da.Fill(categoryDataSet);
                                        RemoveUnwantedCharacter(categoryDataSet);

                                        string UserName1 = (string)Session["UserName"];
                                        string ReportName1 = "_SalesAnalysis_";
                                        // The file name joins the session user name,
                                        // _SalesAnalysis_ and the current time in the same
                                        // yyyyMMMddhhmmss form; an existing file of that name is
                                        // deleted first.
                                        dtSalRunDtDt = DateTime.Now;
                                        dtSalRunDtDt = DateTime.Parse(dtSalRunDtDt.ToString());
                                        string file = UserName1 + ReportName1 + Convert.ToString(dtSalRunDtDt.ToString("yyyyMMMddhhmmss")) + ".xls";
                                        // Fill leaves an already open connection open, so the
                                        // connection is opened only if it is closed. The company
                                        // name from the COMPANYNAME settings row heads the export.
                                        if (mainConnection.State == System.Data.ConnectionState.Closed) mainConnection.Open();
                                        OdbcCommand cmdUser = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", mainConnection);
                                        string strCompanyName = (string)cmdUser.ExecuteScalar();
                                        mainConnection.Close();
                                        string _path = string.Empty;
                                        string _path1 = file;
                                        // Server.MapPath resolves the bare file name against the
                                        // current request's path, and the pop-up script opens that
                                        // same relative name.
                                        _path = Server.MapPath(_path1);
                                        if (System.IO.File.Exists(_path))
                                        {
                                            System.IO.File.Delete(_path);
                                        }
                                        Session["FileName"] = file;
                                        // Export_Master_Excel returns the workbook content as
                                        // text, which is appended to the file. Because the file
                                        // was deleted just before, AppendText creates it afresh.
                                        reportTag = exp.Export_Master_Excel(strCompanyName, "SALES SUMMARY " + Period, strCriteria, strRptWC, strClause.Trim(), categoryDataSet, true, true);
                                        using (StreamWriter objWriter = System.IO.File.AppendText(_path))
                                        {
                                            objWriter.WriteLine(reportTag);
                                        }
                                        // Save through the Excel object when the setting asks for it
                                        mainConnection.Open();
                                        OdbcCommand cmdExcelObj = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", mainConnection);
                                        Boolean IsExcelObj = Convert.ToBoolean(cmdExcelObj.ExecuteScalar().ToString());
                                        mainConnection.Close();
                                        if (IsExcelObj == true)
                                        {
                                            // When the setting is true, the written file is saved
                                            // again at the same path through objGen.SaveAsExcel.
                                            objGen.SaveAsExcel(_path);
                                        }
                                        // The script opens the file in a pop-up window named
                                        // SupplierMaster, and it is registered under the key
                                        // clientScript at most once per response.
                                        string strScript = "<script language=JavaScript>window.open('" + _path1 + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                        {
                                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                                        }
                                        lblMessage.Text = "File generated successfully.";
                                    }
                                    else if (IsDirectExportToCSV)
                                    {

                                        // The CSV path runs the same query the same way, but only
                                        // the first table of the result is exported.
                                        categoryDataSet = new DataSet();
                                        OdbcDataAdapter da = new OdbcDataAdapter(query, mainConnection);
                                        da.SelectCommand.CommandTimeout = 0;///Extend Timeout
                                        da.Fill(categoryDataSet);
                                        RemoveUnwantedCharacter(categoryDataSet);
                                        string UserName1 = (string)Session["UserName"];
                                        string ReportName1 = "_SalesAnalysis_";
                                        dtSalRunDtDt = DateTime.Now;
                                        dtSalRunDtDt = DateTime.Parse(dtSalRunDtDt.ToString());
                                        string FileName = UserName1 + ReportName1 + Convert.ToString(dtSalRunDtDt.ToString("yyyyMMMddhhmmss"));
                                        if (mainConnection.State == System.Data.ConnectionState.Closed) mainConnection.Open();
                                        OdbcCommand cmdUser = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", mainConnection);
                                        string strCompanyName = (string)cmdUser.ExecuteScalar();
                                        mainConnection.Close();
                                        string _path = string.Empty;
                                        string file = FileName + ".csv";
                                        _path = Server.MapPath(file);
                                        if (System.IO.File.Exists(_path))
                                        {
                                            System.IO.File.Delete(_path);
                                        }
                                        Session["FileName"] = file;
                                        string strtext = "";
                                        DataTable Table = categoryDataSet.Tables[0];

                                        strtext = exp.Export_to_CSV(strCompanyName, "SALES SUMMARY " + Period, strCriteria, strRptWC, strClause.Trim(), Table, true, true);

                                        // With append set to false the writer overwrites, and
                                        // Encoding.UTF8 writes a byte order mark at the start. The
                                        // file was already deleted above, so a new one is created.
                                        using (StreamWriter objWriter = new System.IO.StreamWriter(_path, false, Encoding.UTF8))
                                        {
                                            objWriter.Write(strtext);
                                        }
                                        // Unlike the Excel pop-up, this one opens in a new unnamed
                                        // window through _blank.
                                        string strScript = "<script language='JavaScript'>window.open('" + FileName + ".csv','_blank','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,resizable=yes,status=yes');</script>";
                                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                                        {
                                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                                        }
                                        lblMessage.Text = "File generated successfully.";
                                    }
                                    else
                                    {
                                        // The on-screen path executes nothing here. The filled
                                        // query goes to Session["strSql"] and the settings to
                                        // session entries, and then mvSales switches to its second
                                        // view.
                                        Session["ReportTitle"] = "SALES SUMMARY";
                                        Session["wClause"] = Period;
                                        Session["FavouriteTitlePeriod"] = FavouritePeriod;
                                        Session["PageName"] = "";
                                        Session["ControlHead"] = strCriteria;
                                        Session["strSql"] = query;
                                        Session["Criteria"] = strClause.Trim();
                                        Session["rptWC"] = strRptWC;
                                        Session["Top"] = strTopCnt;
                                        Session["hClause"] = strHClause;
                                        Session["sort"] = strSort;
                                        // Keys ending in strFileID keep this run's values apart
                                        // from other runs in the same session; the fv entries
                                        // repeat the procedure arguments one by one.
                                        Session["ControlId" + strFileID] = "501";
                                        Session["ProcedureName"] = "prSalesAnalysis";
                                        Session["fvWhere" + strFileID] = "";
                                        Session["fvrowGrp" + strFileID] = rGrp;
                                        Session["fvcolGrp" + strFileID] = colGrp;
                                        Session["fvOrderby" + strFileID] = orderClause;
                                        Session["fvHClause" + strFileID] = retValClause;
                                        Session["fvData" + strFileID] = ddlDataClause.SelectedItem.Text;
                                        Session["fvInvTp" + strFileID] = retValInvTp;
                                        Session["fvTopClause" + strFileID] = TextBox7.Text;
                                        Session["fvValueQty" + strFileID] = ddlValueQty.SelectedValue;
                                        Session["fvTransfer" + strFileID] = ddlTransfer.SelectedValue;
                                        Session["fvActive" + strFileID] = ddlActive.SelectedValue;

                                        // Session["selection" + strFileID] and
                                        // Session["selectionFav"] get the same text; the first is
                                        // tied to this run, while the second is overwritten by
                                        // every on-screen run.
                                        Session["selection" + strFileID] = "ROW:" + rGrp + " COL:" + colGroup + " WHERE:"
                                                                            + WhereClause + "  ORDER:" + orderClause + " HAVING:" + retValClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + retValInvTp + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subTotal + " ORDERBY:" + orderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + UId + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor + " DATABASE:" + ddlDatabase.SelectedValue;
                                        Session["selectionFav"] = "ROW:" + rGrp + " COL:" + colGroup + " WHERE:"
                                                                            + WhereClause + "  ORDER:" + orderClause + " HAVING:" + retValClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + retValInvTp + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subTotal + " ORDERBY:" + orderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + UId + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor + " DATABASE:" + ddlDatabase.SelectedValue;
                                        // rowGroupCnt is the number of row entries, and the
                                        // session stores one more than that. rGrp A,B stores 3,
                                        // and an empty rGrp still splits into one empty element
                                        // and stores 2.
                                        string[] str = rGrp.Split(',');
                                        int i = str.Length;
                                        rowGroupCnt = i;
                                        Session["rowGroupCnt"] = rowGroupCnt + 1;
                                        mySession = Session.SessionID;
                                        Session["frurl"] = strFileID;
                                        mvSales.ActiveViewIndex = 1;
                                    }
                                }
                                else if (isContain == "YES")
                                {
                                    // Appends the clashing names to the label prefix set by the
                                    // clash test. After a validation failure errorMsg is empty, so
                                    // only that message shows.
                                    lblDateMessage.Text += errorMsg;
                                }
                            }
                            else
                            {
                                lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                            }
                            
                        }
                        catch (OdbcException oEx)
                        {
                            exp.WriteToLog("SalesAnalysis.aspx.cs :btnGenrate_Click()", oEx.ToString());
                            if (IsDirectExport)
                            {
                                lblDateMessage.Text = "Error while Generating Excel File.";
                            }
                            else
                            {
                                lblDateMessage.Text = "Error while Processing.";
                            }
                        }
                        finally
                        {
                            // Closes the connection after every inner path, including successful
                            // exports and the on-screen path; the outer finally repeats the same
                            // check.
                            if (mainConnection.State == System.Data.ConnectionState.Open)
                            {
                                mainConnection.Close();
                            }
                        }
                    }
                }
                else
                {
                    // Shown when either list is empty; the check at the row and column test needs
                    // at least one item in each.
                    lblDateMessage.Text = "Please add single entry in Rows & Columns Listbox.";
                }
            }
            catch (Exception ex)
            {
                // Exceptions not handled above, such as those from parsing, session casts or file
                // access, are only logged, and no label is set here.
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnGenerate ", ex.ToString());
            }
            finally
            {
                if (mainConnection.State == System.Data.ConnectionState.Open)
                {
                    mainConnection.Close();
                }
            }

        }

    }
}
