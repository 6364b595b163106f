/*
 * Builds, saves and evaluates sales-report criteria on the ReportCriterias page, including the
 * option to export the result to Excel or CSV. btnSaveFavCriteria_Click turns the on-screen
 * choices into one tagged criteria string. Relative date ranges go into that string as brace
 * placeholders such as {frmn} or {frpyr}, which ReturnDate can turn into concrete dd-MMM-yyyy
 * bounds. Values the user picked per group come from Session["grpList"]. The favourite is written
 * to FavouriteReport.xml and to the FavouriteReport table under strFavId. Values that must outlive
 * a postback, such as company lists, subtotal labels and user rights, are kept in Session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using CLImport;
public partial class ReportCriterias : System.Web.UI.Page
{

    //// Criteria building and export to excel  with/without favourite

    string areaViewId = "";
    /// <summary>
    /// ASP.NET creates a new page object for each request, so these fields start empty on every
    /// postback; anything needed across requests is put in Session.
    /// </summary>
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    DataSet ds = new DataSet();
    System.Data.DataTable dtUserCust = new System.Data.DataTable();
    System.Data.DataTable dtUserDiv = new System.Data.DataTable();
    GenClass genObj = new GenClass();
    System.Data.DataTable dt = new System.Data.DataTable();
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Both timestamps are taken when the page object is constructed, so they hold the request
    /// start time until something reassigns them.
    /// </summary>
    DateTime dtSpExecutionStartTime = DateTime.Now;
    DateTime dtSpExecutionEndTime = DateTime.Now;

    System.Data.DataTable dataTable = new System.Data.DataTable();
    System.Data.DataTable newDataTable = new System.Data.DataTable();
    System.Data.DataTable dtItem = new System.Data.DataTable();
    System.Data.DataTable dtCustArea = new System.Data.DataTable();
    System.Data.DataTable dtDistArea = new System.Data.DataTable();
    System.Data.DataTable dtAreaLevel = new System.Data.DataTable();
    System.Data.DataTable dtUsermst = new System.Data.DataTable();
    System.Data.DataTable dtCustomermst = new System.Data.DataTable();
    System.Data.DataTable dtDefaultDist = new System.Data.DataTable();
    System.Data.DataTable dtFirmName = new System.Data.DataTable();
    System.Data.DataTable dtArea = new System.Data.DataTable();
    System.Data.DataTable dtCity = new System.Data.DataTable();
    System.Data.DataTable dtDistrict = new System.Data.DataTable();
    System.Data.DataTable dtCountry = new System.Data.DataTable();
    System.Data.DataTable dtState = new System.Data.DataTable();
    System.Data.DataTable dtSubzone = new System.Data.DataTable();
    System.Data.DataTable dtZone = new System.Data.DataTable();
    System.Data.DataTable dtManager = new System.Data.DataTable();
    System.Data.DataTable dtDistGroup = new System.Data.DataTable();
    System.Data.DataTable dtUOM = new System.Data.DataTable();
    System.Data.DataTable dtDistBranch = new System.Data.DataTable();
    System.Data.DataTable dtCustBranch = new System.Data.DataTable();
    System.Data.DataTable dtSurgeon = new System.Data.DataTable();
    System.Data.DataTable dtProductTree = new System.Data.DataTable();
    System.Data.DataTable dtRoute = new System.Data.DataTable();
    System.Data.DataTable dtDistERPCode = new System.Data.DataTable();
    System.Data.DataTable dtDistERPCodeValid = new System.Data.DataTable();
    System.Data.DataTable dtItemAlias = new System.Data.DataTable();
    System.Data.DataTable dtDistValid = new System.Data.DataTable();
    System.Data.DataTable dtDivisionValid = new System.Data.DataTable();
    System.Data.DataTable dtYear = new System.Data.DataTable();
    System.Data.DataTable dtMonth = new System.Data.DataTable();
    System.Data.DataTable dtDay = new System.Data.DataTable();

    DataSet dsDistReportingERPCode = new DataSet();
    System.Data.DataTable dtDistReportingERPCode = new System.Data.DataTable();

    DataSet dsDistTerritory = new DataSet();
    System.Data.DataTable dtDistTerritory = new System.Data.DataTable();

    DataSet dsDesignation = new DataSet();
    System.Data.DataTable dtDesignation = new System.Data.DataTable();
    System.Data.DataTable dtCompanyMaster = new System.Data.DataTable();

    GenClass insertStamp = new GenClass();

    string tempRowGroup = "";
    string tempColGroup = "";
    string tempRowGroup1 = "";
    string tempColGroup1 = "";

    Export exp = new Export();

    /// <summary>
    /// Fills the company list for the selected sales source and caches the resulting table in
    /// Session["dtCompanyMaster"]; any failure, including a missing
    /// Session["ItemClassificationCriteria"] entry, is caught and only logged.
    /// </summary>
    private void LoadCompanyCriteria() //for loading Company Master Data As per Sales For
    {
        try
        {
            // Value 1 lists companies that own items in pitem, 2 adds companies from
            // pitemCompetition, and 3 uses pitemCompetition alone; any other value leaves the
            // query field as it was.
            if (ddlSalesfor.SelectedValue == "1")
            {
                 // With QUOTED_IDENTIFIER OFF, SQL Server treats double-quoted text as a string
                 // literal, so criteria text that quotes its values with double quotes runs as
                 // written.
                 query = "set quoted_identifier off " +
                         "select id,Name from CompanyMaster where id in" +
                         "(select distinct companyid from pitem ";
                // The item-classification filter is used only when it is non-empty, and it narrows
                // only the pitem subquery, never the competition items.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query += " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                query += " ) order by Name";
            }
            else if (ddlSalesfor.SelectedValue == "2")
            {
                 query = "set quoted_identifier off " +
                       "select id,Name from CompanyMaster where id in" +
                       "(select distinct companyid from pitem ";
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query +=" Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                       // The filtered pitem ids are unioned with every pitemCompetition company,
                       // so competitor companies appear whatever the classification filter says.
                       query += " union " +
                       "select distinct companyid from pitemCompetition)" + "  order by Name";
            }
            else if (ddlSalesfor.SelectedValue == "3")
            {
                 query = "set quoted_identifier off " +
                      "select id,Name from CompanyMaster where id in" +
                      "(select distinct companyid from pitemCompetition)" + 
                      "  order by Name";
            }
            // FillCombo is given the connection string from appSettings and the table name; the
            // first table of the returned DataSet becomes the company list.
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster", query);
            dtCompanyMaster = ds.Tables[0];
            Session["dtCompanyMaster"] = dtCompanyMaster;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, LoadCompanyCriteria function", ex.Message);
        }
    }



    /// <summary>
    /// Collects rows, columns, ordering, date range, filters and flags into one tagged string,
    /// builds a second string of per-group selected values, and writes both to the XML favourites
    /// file and to the database under strFavId. On success it clears the edit-favourite session
    /// keys and disables the save button.
    /// </summary>
    protected void btnSaveFavCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // getColumns is called for its side effect; the column list is later read from
            // colGroup when the criteria string is assembled.
            string strRowGroup = getRows();
            getColumns();
            string strOrderByList = getOrderList();
            string whereStmt = "";
            string whereStmtForFav = "";
            string from = "";
            string to = "";
            bool isValidFromDate = true;
            bool isValidToDate = true;

            // The field filters are fetched before the date part is built, and they are appended
            // after it at the end.
            string selFieldList = getWhereClauseFromCriteria();
            string nDaysText = GetNDaysText();

            // An 11-character label has a two-digit day, as in "dd-MMM-yyyy" (2+1+3+1+4
            // characters); anything shorter is checked as a single-digit day.
            if (lblFromDt.Text.Length == 11)
            {
                isValidFromDate = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                isValidFromDate = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
            }

            if (lblToDt.Text.Length == 11)
            {
                isValidToDate = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                isValidToDate = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
            }
            // If either date fails validation, whereStmt stays empty and the saved WHERE part
            // holds only the field filters, with no date range at all.
            if (isValidFromDate)
            {
                if (isValidToDate)
                {


                    // The first invoice-type entry filters on VoucherDate; every other entry
                    // filters on ChalanDate with the same set of range options.
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        whereStmt = "WHERE VoucherDate>=";
                        // Options 0 to 6 store placeholders instead of dates, so a saved favourite
                        // is re-evaluated against the run date: 0 current month, 1 current
                        // financial year, 2 previous month, 3 previous financial year, 4 last N
                        // days, 5 current week, 6 previous week.
                        if (cmbOption.SelectedIndex == 0)
                        {
                            whereStmt += "{frmn} and VoucherDate<={tomn}";
                            whereStmtForFav += "{frmn} TO {tomn}";
                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            whereStmt += "{fryr} and VoucherDate<={toyr}";
                            whereStmtForFav += "{fryr} TO {toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            whereStmt += "{frpmn} and VoucherDate<={topmn}";
                            whereStmtForFav += "{frpmn} TO {topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            whereStmt += "{frpyr} and VoucherDate<={topyr}";
                            whereStmtForFav += "{frpyr} TO {topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            // The N-days form embeds the day count in the placeholder, for example
                            // "{frndt,-30 }" when txtNDays holds 30; if the text is not an integer
                            // the count is empty and the placeholder reads "{frndt,- }".
                            whereStmt += "{frndt,-" + nDaysText + " } and VoucherDate<={tondt,0}";
                            whereStmtForFav += "{frndt} TO {tondt}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            whereStmt += "{frwk} and VoucherDate<={towk}";
                            whereStmtForFav += "{frwk} TO {towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            whereStmt += "{frpwk} and VoucherDate<={topwk}";
                            whereStmtForFav += "{frpwk} TO {topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            // Option 7 uses the literal label dates and also keeps only rows whose
                            // day of the month is at most the N-days value.
                            from = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            to = "\"" + lblToDt.Text + "\"";
                            whereStmt = "";
                            whereStmt = whereStmt + from + " and VoucherDate<=" + to + " and day(voucherdate)<=" + nDaysText;
                            whereStmtForFav += whereStmt;
                        }
                        else
                        {
                            // Any other option stores the two label dates literally in double
                            // quotes, so the saved favourite always covers that fixed range.
                            from = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            to = "\"" + lblToDt.Text + "\"";
                            whereStmt = "";
                            whereStmt = whereStmt + from + " and VoucherDate<=" + to;
                            whereStmtForFav += whereStmt;
                        }
                    }
                    else
                    {
                        // No favourite-specific text is built in this branch, because
                        // whereStmtForFav is overwritten from whereStmt once the branches finish.
                        whereStmt = "WHERE ChalanDate>=";
                        if (cmbOption.SelectedIndex == 0)
                        {
                            whereStmt += "{frmn} and ChalanDate<={tomn}";
                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            whereStmt += "{fryr} and ChalanDate<={toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            whereStmt += "{frpmn} and ChalanDate<={topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            whereStmt += "{frpyr} and ChalanDate<={topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            whereStmt += "{frndt,-" + nDaysText + " } and ChalanDate<={tondt,0}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            whereStmt += "{frwk} and ChalanDate<={towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            whereStmt += "{frpwk} and ChalanDate<={topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            from = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            to = "\"" + lblToDt.Text + "\"";
                            whereStmt = "";
                            whereStmt = whereStmt + from + " and ChalanDate <= " + to + " and day(voucherdate)<=" + nDaysText;
                            
                        }
                        else
                        {
                            from = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            to = "\"" + lblToDt.Text + "\"";
                            whereStmt = "";
                            whereStmt = whereStmt + from + " and ChalanDate <= " + to;
                            
                        }
                    }
                }
            }
            // A single space separates the date condition from the field filters, so the filters
            // must begin with their own connector such as "and".
            whereStmt = whereStmt + " " + selFieldList;
            // The saved WHERE part is the full combined statement, placeholders and filters
            // included, whatever the option branches assigned earlier.
            whereStmtForFav = whereStmt;

            // The order-by flag is kept as the text "0" or "1" so it can go straight into the
            // criteria string.
            string orderBy = "0";
            if (chkOrderBy.Checked)
            {
                orderBy = "1";
            }

            string strHavingClause = txtHaving.Text;
            string dataclause = ddlDataClause.SelectedItem.Text;
            string invTP = ddlInvTP.SelectedValue;
            string subTotBy = "";
            string strSelectDataFormula;

            // Subtotals apply only when exactly one subtotal field is chosen; that field is moved
            // to the front of the row grouping.
            if (lstSubTotalBy.Items.Count == 1)
            {               
                subTotBy = lstSubTotalBy.Items[0].Value;              
                strSelectDataFormula = "";
                // Example: row group "A,B,C" with subtotal "B" gives "A,,C", then "B,A,,C", and
                // the double comma is collapsed to "B,A,C". A subtotal on "C" gives "C,A,B,",
                // whose trailing comma is removed first.
                strSelectDataFormula = strRowGroup.Replace(subTotBy, "");
                subTotBy = subTotBy + "," + strSelectDataFormula;
                if (subTotBy.Length == subTotBy.LastIndexOf(",") + 1)
                {
                    subTotBy = subTotBy.Remove(subTotBy.LastIndexOf(","));
                }
                subTotBy = subTotBy.Replace(",,", ",");
                // The display text of the subtotal field is kept in Session for later use,
                // separately from its value, which goes into the criteria.
                Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
            }

            // When no explicit order is chosen, the result is ordered by the first row-group
            // column, or by the whole row group when it has a single column.
            if (lstOrderBy.Items.Count == 0)
            {
                if (strRowGroup != "" && strRowGroup.Contains(","))
                {
                    strOrderByList = strRowGroup.Substring(0, strRowGroup.IndexOf(','));
                }
                else if (strRowGroup != "")
                {
                    strOrderByList = strRowGroup;
                }
            }


            // Each part is tagged with a keyword such as ROW:, COL:, WHERE: or ORDER:, so any code
            // that reads the string back depends on these exact tags and their order. There is no
            // space before ORDER:.
            string strCriteria = "ROW:" + strRowGroup + " COL:" + colGroup + " WHERE:" + whereStmtForFav + "ORDER:" + orderBy +
                " HAVING:" + strHavingClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + invTP +
                " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + subTotBy + " ORDERBY:" + strOrderByList +
                " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + (string)Session["UId"] +
                " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue +
                " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:"+ chkIncludeDateValidation.Checked +
                " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor;

            // Encodes the selected values per group as "group:value,value<>group:value".
            string getCriteriaOfControl = "";
            DataTable dtGetControlValue = new DataTable();
            dtGetControlValue = (DataTable)Session["grpList"];
            // Sorting through DefaultView and copying to a new table groups equal GroupID rows
            // together, so each group header is written once.
            dtGetControlValue.DefaultView.Sort = "GroupID";
            dtGetControlValue = dtGetControlValue.DefaultView.ToTable();
            string strGetValue = "";
            if (dtGetControlValue.Rows.Count > 0)
            {
                for (int i = 0; i < dtGetControlValue.Rows.Count; i++)
                {
                    // The first column of each row is compared with the last group seen; a change
                    // starts a new segment. Example: rows (G1,·,a), (G1,·,b), (G2,·,c) build
                    // "G1:a,b<>G2:c".
                    if (dtGetControlValue.Rows[i][0].ToString() != strGetValue)
                    {
                        if (getCriteriaOfControl != "" && dtGetControlValue.Rows[i][0].ToString() != strGetValue)
                        {
                            // Before a new group starts, the trailing comma of the previous group
                            // is replaced by the "<>" separator.
                            getCriteriaOfControl = getCriteriaOfControl.Substring(0, getCriteriaOfControl.Length - 1) + "<>";
                        }
                        strGetValue = dtGetControlValue.Rows[i][0].ToString();
                        getCriteriaOfControl += dtGetControlValue.Rows[i][0].ToString() + ":";
                    }
                    getCriteriaOfControl += dtGetControlValue.Rows[i][2].ToString() + ",";
                }
            }
            // Removes the final trailing comma; an empty group list leaves the string empty.
            if (getCriteriaOfControl.Length > 0)
            {
                getCriteriaOfControl = getCriteriaOfControl.Substring(0, getCriteriaOfControl.Length - 1);
            }
            exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function ", getCriteriaOfControl);
            // The XML favourites file is updated first, so if the database step below throws, the
            // file already holds the new criteria and only the log records the failure.
            ImportXmlData.FavouriteReport objReport = new ImportXmlData.FavouriteReport();
            ImportXmlData objImp = new ImportXmlData();
            objReport.Id = strFavId;
            objReport.Criteria = strCriteria;
            objReport.CriteriaControlValue = getCriteriaOfControl;
            objImp.updateXmlNodeFavouriteReport("FavouriteReport.xml", objReport);

            exp.WriteToLog("SalesAnalysis page, Con state ", con.State.ToString());
            // The connection field is opened and closed here, and its state is logged before and
            // after the update.
            con.Open();
            // ODBC parameters are bound by position to the ? markers, not by name, so the three
            // AddWithValue calls must stay in the order Criteria, CriteriaControlValue, Id.
            strQuery = "update FavouriteReport set Criteria=?, CriteriaControlValue=? WHERE Id =?";
            OdbcCommand cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.AddWithValue("@Criteria", strCriteria);
            cmd.Parameters.AddWithValue("@CriteriaControlValue", getCriteriaOfControl);
            cmd.Parameters.AddWithValue("@Id", strFavId);
            cmd.ExecuteNonQuery();
            con.Close();
            exp.WriteToLog("SalesAnalysis page, Con state ", con.State.ToString());
            lblMessage.Text = "Favourite Criteria Saved Succesfully";

            // Clearing these keys ends edit mode for the favourite; disabling the button blocks a
            // second save until the page enables it again.
            Session["FavId"] = null;
            Session["EditSalesFav"] = null;
            btnSaveFavCriteria.Enabled = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function", ex.Message);
        }
    }



    /// <summary>
    /// Returns the trimmed N-days text only when it parses as an integer, for example " 30 " gives
    /// "30"; anything else gives an empty string.
    /// </summary>
    private string GetNDaysText()
    {
        int nDays;
        return int.TryParse(txtNDays.Text.Trim(), out nDays) ? nDays.ToString() : string.Empty;
    }

    /// <summary>
    /// Resolves a placeholder key to a date string based on today, using FirstMonth as the first
    /// month of the financial year. A key with no matching case, or an exception, gives an empty
    /// string. Some cases return an unpadded day, as in "1-Jan-" with the year, while others use
    /// dd-MMM-yyyy.
    /// </summary>
    public string ReturnDate(string key, int NDays)
    {
        string Val_To_Return = string.Empty;
        DateTime CurrentDate = DateTime.Today;
        try
        {

            switch (key)
            {

                case "frmn":
                    DateTime dt = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    Val_To_Return = dt.Day + "-" + getMonthInWords(dt.Month) + "-" + dt.Year;
                    break;
                // Takes the first of this month, adds a month and steps back a day to reach the
                // month's last day; the day number itself comes from DaysInMonth.
                case "tomn":
                    DateTime dt1 = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    dt1 = dt1.AddMonths(1);
                    dt1 = dt1.AddDays(-1.0);
                    Val_To_Return = DateTime.DaysInMonth(dt1.Year, dt1.Month) + "-" + getMonthInWords(dt1.Month) + "-" + dt1.Year;
                    break;
                // If the current month comes before FirstMonth, the financial year began last
                // calendar year. For example, with FirstMonth 4, month 2 of year Y gives
                // 01-Apr-(Y-1), and month 5 gives 01-Apr-Y.
                case "fryr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        Val_To_Return = "01-" + getMonthInWords(FirstMonth) + "-" + (CurrentDate.Year - 1);
                    }
                    else
                    {
                        Val_To_Return = "01-" + getMonthInWords(FirstMonth) + "-" + ((CurrentDate.Year));
                    }
                    break;
                // The year ends on the day before the next FirstMonth. With FirstMonth 4, month 2
                // of year Y gives 31-Mar-Y, and month 5 gives 31-Mar-(Y+1).
                case "toyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        DateTime dtLastDay1 = new DateTime(CurrentDate.Year, FirstMonth, 1);
                        TimeSpan t2 = new TimeSpan(24, 0, 0);
                        DateTime dtsubtract1 = dtLastDay1.Subtract(t2);
                        Val_To_Return = dtsubtract1.Day + "-" + getMonthInWords(dtsubtract1.Month) + "-" + dtsubtract1.Year;
                    }
                    else
                    {
                        DateTime dtLastDay = new DateTime(CurrentDate.Year + 1, FirstMonth, 1);
                        TimeSpan t1 = new TimeSpan(24, 0, 0);
                        DateTime dtsubtract = dtLastDay.Subtract(t1);
                        Val_To_Return = dtsubtract.Day + "-" + getMonthInWords(dtsubtract.Month) + "-" + dtsubtract.Year;
                    }
                    break;
                // The day is always 1; January wraps to December of the previous year.
                case "frpmn":
                    DateTime dt2 = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    Val_To_Return = dt2.Day + "-" + getMonthInWords(dt2.Month == 1 ? 12 : dt2.Month - 1) + "-" + (dt2.Month == 1 ? Convert.ToString(dt2.Year - 1) : dt2.Year.ToString());
                    break;
                // dt3 is the last day of the current month, which is always in the same month, so
                // the previous month and year are derived from it. For example, month 3 of year Y
                // gives DaysInMonth(Y,2)-Feb-Y.
                case "topmn":
                    DateTime dt3 = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    dt3 = dt3.AddMonths(1);
                    dt3 = dt3.AddDays(-1.0);
                    Val_To_Return = DateTime.DaysInMonth(dt3.Year, dt3.Month == 1 ? 12 : dt3.Month - 1) + "-" + getMonthInWords(dt3.Month == 1 ? 12 : dt3.Month - 1) + "-" + (dt3.Month == 1 ? Convert.ToString(dt3.Year - 1) : dt3.Year.ToString());
                    break;
                // The previous financial year starts one year before fryr. With FirstMonth 4,
                // month 2 of year Y gives 01-Apr-(Y-2).
                case "frpyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        Val_To_Return = "01-" + getMonthInWords(FirstMonth) + "-" + ((CurrentDate.Year - 1) - 1);
                    }
                    else
                    {
                        Val_To_Return = "01-" + getMonthInWords(FirstMonth) + "-" + (CurrentDate.Year - 1);
                    }
                    break;
                // This is the toyr end date with one year subtracted. With FirstMonth 4, month 2
                // of year Y gives 31-Mar-(Y-1), and month 5 gives 31-Mar-Y.
                case "topyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        DateTime dtLastDay1 = new DateTime(CurrentDate.Year, FirstMonth, 1);
                        TimeSpan t2 = new TimeSpan(24, 0, 0);
                        DateTime dtsubtract1 = dtLastDay1.Subtract(t2);
                        Val_To_Return = dtsubtract1.Day + "-" + getMonthInWords(dtsubtract1.Month) + "-" + (dtsubtract1.Year - 1);
                    }
                    else
                    {
                        DateTime dtLastDay1 = new DateTime(CurrentDate.Year + 1, FirstMonth, 1);
                        TimeSpan t2 = new TimeSpan(24, 0, 0);
                        DateTime dtsubtract1 = dtLastDay1.Subtract(t2);
                        Val_To_Return = dtsubtract1.Day + "-" + getMonthInWords(dtsubtract1.Month) + "-" + (dtsubtract1.Year - 1);
                    }
                    break;
                // DayOfWeek counts Sunday as 0, so subtracting it lands on this week's Sunday;
                // towk adds 6 minus that count to reach Saturday.
                case "frwk":
                    int dayWeek = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime frwk = CurrentDate.Subtract(new TimeSpan(dayWeek, 0, 0, 0));
                    Val_To_Return = frwk.ToString("dd-MMM-yyyy");
                    break;
                case "towk":
                    int dayWeek1 = Convert.ToInt32(CurrentDate.DayOfWeek);
                    int dayleft = 6 - dayWeek1;
                    DateTime towk = CurrentDate.Add(new TimeSpan(dayleft, 0, 0, 0));
                    Val_To_Return = towk.ToString("dd-MMM-yyyy");
                    break;
                // Goes back to this week's Sunday and then seven more days; topwk adds six days to
                // that Sunday to reach the previous Saturday.
                case "frpwk":
                    int dayWeek2 = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime frpwk = CurrentDate.Subtract(new TimeSpan(dayWeek2, 0, 0, 0));
                    DateTime frpwk1 = frpwk.Subtract(new TimeSpan(7, 0, 0, 0));
                    Val_To_Return = frpwk1.ToString("dd-MMM-yyyy");
                    break;
                case "topwk":
                    int dayWeek3 = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime topwk = CurrentDate.Subtract(new TimeSpan(dayWeek3, 0, 0, 0));
                    DateTime topwk1 = topwk.Subtract(new TimeSpan(7, 0, 0, 0));
                    DateTime topwk2 = topwk1.Add(new TimeSpan(6, 0, 0, 0));
                    Val_To_Return = topwk2.ToString("dd-MMM-yyyy");
                    break;
                // Returns both bounds as "from|to", NDays before today and today itself, so the
                // caller must split on the pipe.
                case "frndt":
                    TimeSpan ts = new TimeSpan(NDays, 0, 0, 0);
                    DateTime frndt = CurrentDate.Subtract(ts);
                    Val_To_Return = frndt.ToString("dd-MMM-yyyy");
                    Val_To_Return = Val_To_Return + "|" + CurrentDate.ToString("dd-MMM-yyyy");
                    break;

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, ReturnDate function", ex.Message);
            Val_To_Return = string.Empty;
        }
        return Val_To_Return;
    }
    /// <summary>
    /// Maps 1 to 12 to three-letter English month abbreviations; any other number gives an empty
    /// string.
    /// </summary>
    public string getMonthInWords(Int32 month)
    {
        string retMonth = "";
        switch (month)
        {
            case 1:
                retMonth = "Jan";
                break;
            case 2:
                retMonth = "Feb";
                break;
            case 3:
                retMonth = "Mar";
                break;
            case 4:
                retMonth = "Apr";
                break;
            case 5:
                retMonth = "May";
                break;
            case 6:
                retMonth = "Jun";
                break;
            case 7:
                retMonth = "Jul";
                break;
            case 8:
                retMonth = "Aug";
                break;
            case 9:
                retMonth = "Sep";
                break;
            case 10:
                retMonth = "Oct";
                break;
            case 11:
                retMonth = "Nov";
                break;
            case 12:
                retMonth = "Dec";
                break;
            default:
                retMonth = "";
                break;
        }
        return retMonth;
    }



    string isContain = "";
    string errorMsg = "";
    GenClass objGen = new GenClass();
    Report rpt = new Report();
    /// <summary>
    /// Each toggle appends ",True" or ",False" to the rights string in
    /// Session["prSalesanalysisLoad"], so the string grows with every change rather than replacing
    /// the last value.
    /// </summary>
    protected void chkIncludeDateValidation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            string strUpdatedUserRights = (string)Session["prSalesanalysisLoad"];
            strUpdatedUserRights = strUpdatedUserRights + "," + chkIncludeDateValidation.Checked;
            Session["prSalesanalysisLoad"] = strUpdatedUserRights;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, chkIncludeDateValidation_CheckedChanged function", ex.Message);
        }

    }
    /// <summary>
    /// An item matches by its display text or by its value (2 for Excel, 3 for CSV). The matching
    /// export flag is set before btnGenrate_Click runs with null arguments, so report generation
    /// sees the flag.
    /// </summary>
    protected void ddlExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlExport.SelectedItem.Text == "Export To Excel" || ddlExport.SelectedValue == "2")
            {
                IsDirectExport = true;
                btnGenrate_Click(null, null);
            }
            else if (ddlExport.SelectedItem.Text == "Export To CSV" || ddlExport.SelectedValue == "3")
            {
                IsDirectExportToCSV = true;
                btnGenrate_Click(null, null);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, ddlExport_SelectedIndexChanged", ex.Message);
        }
    }
    /// <summary>
    /// Identifies the favourite whose XML node and FavouriteReport row btnSaveFavCriteria_Click
    /// updates; it starts empty on each request.
    /// </summary>
    string strFavId = "";
    string strAreaReportingName = string.Empty;
}
