/*
 * Loads the sales-analysis criteria data into session and saves a user's favourite report
 * criteria. Changing the sales-for dropdown clears the criteria inputs and runs a stored
 * procedure. Its result tables are cached in session, and the matching company list is then built.
 * Saving a favourite builds a date WHERE clause that uses placeholders such as {frmn}, packs the
 * grouping and option settings into one tagged string, and flattens the session group list into a
 * control-value string. Both strings are written to an XML file and to the FavouriteReport row
 * keyed by strFavId. ReturnDate later turns those placeholder keys into date text, using
 * getMonthInWords for month names.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CLImport;

namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page
    {
        #region Variable Declaration

        private String areaViewId = "";
        /// <summary>
        /// Receives the DataSet returned by FillCombo in LoadCompanyCriteria; only its first table
        /// is read.
        /// </summary>
        private DataSet ds = new DataSet();
        DataTable dtUserDiv = new DataTable();        
        GenClass genObj = new GenClass();
        DataTable dt = new DataTable();
        /// <summary>
        /// Used only for date validation of the from and to labels before a favourite is saved.
        /// </summary>
        Report Move = new Report();
        /// <summary>
        /// Both timestamps start at the moment the page instance is created.
        /// </summary>
        DateTime dtSpExecutionStartTime = DateTime.Now;
        DateTime dtSpExecutionEndTime = DateTime.Now;
        DataTable dataTable = new DataTable();
        DataTable newDataTable = new DataTable();
        DataTable dtItem = new DataTable();
        DataTable dtManager = new DataTable();
        DataTable dtProductTree = new DataTable();
        DataTable dtItemAlias = new DataTable();
        DataTable dtDistValid = new DataTable();
        DataTable dtDivisionValid = new DataTable();
        DataTable dtCompanyMaster = new DataTable();
        GenClass insertStamp = new GenClass();
        string tempRowGroup = "";
        string tempColGroup = "";
        string tempRowGroup1 = "";
        string tempColGroup1 = "";
        Export exp = new Export();
        string isContain = "";
        string errorMsg = "";
        GenClass objGen = new GenClass();
        Report rpt = new Report();
        /// <summary>
        /// Id of the FavouriteReport row and XML node that btnSaveFavCriteria_Click overwrites; it
        /// starts empty for every page instance.
        /// </summary>
        String strFavId = "";
        /// <summary>
        /// Read once per page instance from the IsOktaLogin app setting; Convert.ToBoolean turns a
        /// missing (null) setting into false.
        /// </summary>
        Boolean _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion

        #region Event Routines

        /// <summary>
        /// Reloads every criteria lookup table for the newly chosen sales type and then rebuilds
        /// the company list, so the criteria pickers and the company filter stay consistent with
        /// ddlSalesfor.
        /// </summary>
        protected void ddlSalesfor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Leaves controls and session untouched when the user has no access.
            if (isAccessDenied)
            {
                return;
            }
            // Clears the selected criterion and its value so that an id picked under the previous
            // sales type is not carried over.
            ddlCriteria.SelectedIndex = 0;
            txtValue.Text = "";
            hdfValueid.Value = "";
            try
            {
                query = "";
                // Calling ToString on a missing session entry throws; the catch below only logs
                // it, so the session tables keep their previous contents.
                string userAreaId = Session["UserAreaID"].ToString();
                string selDivision = Session["SelDevision"].ToString();
                // ODBC binds the '?' markers by position, so the four AddWithValue calls must stay
                // in this order: login id, area, division, sales-for; the parameter names
                // themselves are not used for matching.
                this.query = "Exec [prSalesanalysisLoad] ?,?,?,?,0,'',''";
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", userAreaId);
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", selDivision);
                daCriteria.SelectCommand.Parameters.AddWithValue("@SalesFor", ddlSalesfor.SelectedValue ?? "");
                
                // A timeout of zero makes the command wait without limit for the procedure to
                // finish.
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);

                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    // Expects seven result tables in a fixed order: user division, items,
                    // managers, product tree, distributor validity, division validity and item
                    // aliases; with fewer tables the indexer throws and the catch logs it.
                    if (dsCriteria.Tables.Count > 0)
                    {
                        dt = dsCriteria.Tables[0];
                        // Table 0 fills both the general criteria table and the user-division
                        // table.
                        dtUserDiv = dsCriteria.Tables[0];   //for user division
                        dtItem = dsCriteria.Tables[1];
                        dtManager = dsCriteria.Tables[2];
                        dtProductTree = dsCriteria.Tables[3];
                        dtDistValid = dsCriteria.Tables[4];
                        dtDivisionValid = dsCriteria.Tables[5];
                        dtItemAlias = dsCriteria.Tables[6];
                    }
                }
                else
                {
                    if (dsCriteria.Tables.Count > 0)
                    {
                        dt = dsCriteria.Tables[0];
                        dtUserDiv = dsCriteria.Tables[0];   //for user division
                        dtItem = dsCriteria.Tables[1];
                        dtManager = dsCriteria.Tables[2];
                        dtProductTree = dsCriteria.Tables[3];
                        dtDistValid = dsCriteria.Tables[4];
                        dtDivisionValid = dsCriteria.Tables[5];
                        dtItemAlias = dsCriteria.Tables[6];
                    }
                }
                // Cached so that later postbacks can read the lookup tables without running the
                // procedure again; if no tables came back, the empty tables created with the page
                // are stored instead.
                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;
                Session["dtProductTree"] = dtProductTree;
                Session["dtDistValid"] = dtDistValid;
                Session["dtDivisionValid"] = dtDivisionValid;
                Session["dtItemAlias"] = dtItemAlias;

                // Runs last because the company query depends on the sales-for value just chosen.
                LoadCompanyCriteria();

            }
            catch (Exception ex)
            {
                exp.WriteToLog("WODAnalysis page, ddlSalesfor_SelectedIndexChanged function", ex.Message);
            }
        }

        /// <summary>
        /// Builds the company list for the chosen sales type. Value "1" takes companies from pitem,
        /// "2" takes pitem companies together with pitemCompetition companies, and "3" takes only
        /// pitemCompetition companies. The result is cached in Session["dtCompanyMaster"].
        /// </summary>
        private void LoadCompanyCriteria()
        {
            try
            {
                if (ddlSalesfor.SelectedValue == "1")
                {
                    // With quoted_identifier off, SQL Server treats double-quoted text as a string
                    // literal; the same convention applies to the quoted dates in saved
                    // favourites.
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        // The session classification condition narrows only the pitem part of the
                        // subquery.
                        query += " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                    }
                    query += " ) order by Name";
                }
                else if (ddlSalesfor.SelectedValue == "2")
                {
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        query += " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                    }
                    // In the union case the competition companies are added without the
                    // classification filter.
                    query += " union select distinct companyid from pitemCompetition)  order by Name";
                }
                else if (ddlSalesfor.SelectedValue == "3")
                {
                    query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitemCompetition)  order by Name";
                }

                // For any sales-for value other than 1, 2 or 3, query keeps whatever text it held
                // before this call.
                ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "CompanyMaster", query);

                dtCompanyMaster = ds.Tables[0];
                Session["dtCompanyMaster"] = dtCompanyMaster;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("WODAnalysis page, LoadCompanyCriteria function", ex.Message);
            }
        }

        /// <summary>
        /// Saves the current report setup into the favourite identified by strFavId. It builds a
        /// date WHERE clause, combines it with the criteria clause and the report options into one
        /// tagged string, encodes the group selections, and writes both strings to the XML store
        /// and the database.
        /// </summary>
        protected void btnSaveFavCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Row groups, column groups and ordering come from the page's list controls; rowGroup
            // is a comma-separated list.
            String rowGroup = getRows();
            String colGroup = getColumns();
            String orderBy = getOrderList();
            exp.WriteToLog("colgrp", colGroup);

            String whereClause = "";
            String titlePeriod = "";
            String whereClausetitle = "";
            String Fromdate = "";
            String Todate = "";
            String order = "";
            bool dt1 = true;
            bool dt2 = true;

            String CriteriaWhereClause = getWhereClauseFromCriteria();
            // An 11-character label has a two-digit day, such as "05" followed by "-MMM-yyyy", so
            // it is checked against dd-MMM-yyyy; shorter labels have a one-digit day and use
            // d-MMM-yyyy.
            if (lblFromDt.Text.Length == 11)
            {
                dt1 = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                dt1 = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
            }

            if (lblToDt.Text.Length == 11)
            {
                dt2 = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                dt2 = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
            }

            // The date clause is built only when both labels hold valid dates; otherwise
            // whereClause stays empty and only the criteria clause is saved.
            if (dt1)
            {
                if (dt2)
                {

                    // The first invoice type filters on VoucherDate; every other type filters on
                    // ChalanDate, with the same option handling.
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        whereClause = "WHERE VoucherDate>=";
                        // Options 0 to 6 store placeholder keys instead of fixed dates, so a saved
                        // favourite is resolved against the run date each time it is used; the
                        // keys match the cases in ReturnDate.
                        if (cmbOption.SelectedIndex == 0)
                        {
                            whereClause += "{frmn} and VoucherDate<={tomn}";
                            titlePeriod += "{frmn} TO {tomn}";
                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            whereClause += "{fryr} and VoucherDate<={toyr}";
                            titlePeriod += "{fryr} TO {toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            whereClause += "{frpmn} and VoucherDate<={topmn}";
                            titlePeriod += "{frpmn} TO {topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            whereClause += "{frpyr} and VoucherDate<={topyr}";
                            titlePeriod += "{frpyr} TO {topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            // The day count is embedded in the placeholder, so txtNDays of 30
                            // produces "{frndt,-30 } and VoucherDate<={tondt,0}".
                            whereClause += "{frndt,-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                            titlePeriod += "{frndt} TO {tondt}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            whereClause += "{frwk} and VoucherDate<={towk}";
                            titlePeriod += "{frwk} TO {towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            whereClause += "{frpwk} and VoucherDate<={topwk}";
                            titlePeriod += "{frpwk} TO {topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            // Option 7 stores the fixed label dates in double quotes and also
                            // limits rows to days of the month up to txtNDays.
                            whereClausetitle = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            Todate = "\"" + lblToDt.Text + "\"";
                            whereClause = "";
                            whereClause = whereClause + whereClausetitle + " and VoucherDate <= " + Todate + " and day(voucherdate)<=" + txtNDays.Text;
                            titlePeriod += whereClause;
                        }
                        else
                        {
                            // Any remaining index stores the fixed from and to label dates as a
                            // plain range.
                            whereClausetitle = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            Todate = "\"" + lblToDt.Text + "\"";
                            whereClause = "";
                            whereClause = whereClause + whereClausetitle + " and VoucherDate <= " + Todate;
                            titlePeriod += whereClause;
                        }
                        exp.WriteToLog("FavouriteTitlePeriod", titlePeriod.ToString());
                    }
                    else
                    {
                        whereClause = "WHERE ChalanDate>=";
                        if (cmbOption.SelectedIndex == 0)
                        {
                            whereClause += "{frmn} and ChalanDate<={tomn}";
                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            whereClause += "{fryr} and ChalanDate<={toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            whereClause += "{frpmn} and ChalanDate<={topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            whereClause += "{frpyr} and ChalanDate<={topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            // Same N-days placeholder as the VoucherDate branch, applied to
                            // ChalanDate.
                            whereClause += "{frndt,-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            whereClause += "{frwk} and ChalanDate<={towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            whereClause += "{frpwk} and ChalanDate<={topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            whereClausetitle = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            Todate = "\"" + lblToDt.Text + "\"";
                            whereClause = "";
                            whereClause = whereClause + whereClausetitle + " and ChalanDate <= " + Todate + " and day(ChalanDate)<=" + txtNDays.Text;
                        }
                        else
                        {
                            whereClausetitle = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            Todate = "\"" + lblToDt.Text + "\"";
                            whereClause = "";
                            whereClause = whereClause + whereClausetitle + " and ChalanDate <= " + Todate;
                        }
                    }
                }
            }
            // The saved WHERE section is the date clause followed by the criteria clause; this
            // replaces any titlePeriod text built above.
            titlePeriod = whereClause + " " + CriteriaWhereClause;

            // Stored as "1" or "0" in the ORDER section.
            String ChkOrder = "0";
            if (chkOrderBy.Checked)
            {
                ChkOrder = "1";
            }

            String HavingClause = txtHaving.Text;
            String DataClause = ddlDataClause.SelectedItem.Text;
            exp.WriteToLog("DataClause", DataClause);
            String InvoiceType = ddlInvTP.SelectedValue;
            String SubTotal = "";
            // With no explicit ordering chosen, the first row-group column is used: rowGroup "A,B"
            // gives orderBy "A", a single "A" gives "A", and an empty rowGroup leaves the value
            // from getOrderList.
            if (lstOrderBy.Items.Count == 0)
            {
                if (rowGroup != "" && rowGroup.Contains(","))
                {
                    orderBy = rowGroup.Substring(0, rowGroup.IndexOf(','));
                }
                else if (rowGroup != "")
                {
                    orderBy = rowGroup;
                }
            }
            // Each setting is saved behind a tag such as ROW:, COL:, WHERE:, HAVING: or
            // SALEDATAFOR:, mostly separated by spaces; ORDER: directly follows the WHERE text
            // with no space.
            string queryString = "ROW:" + rowGroup + " COL:" + this.colGroup + " WHERE:" + titlePeriod + "ORDER:" + ChkOrder + " HAVING:" + HavingClause + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + InvoiceType + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + SubTotal + " ORDERBY:" + orderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + (string)Session["UId"] + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor;

            string Val = "";
            // Session["grpList"] must hold a DataTable whose column 0 is GroupID and whose column
            // 2 is the selected value; this method has no try block, so a missing table throws to
            // the caller.
            DataTable dtColr = (DataTable)Session["grpList"];
            dtColr.DefaultView.Sort = "GroupID";
            // ToTable copies the rows in sorted order, so all rows of one group are adjacent in
            // the loop below.
            dtColr = dtColr.DefaultView.ToTable();
            string id = "";
            if (dtColr.Rows.Count > 0)
            {
                // Encodes each group as "id:v1,v2" and separates groups with "<>". Rows (1,a),
                // (1,b), (2,c) become "1:a,b," and then "1:a,b<>2:c," as the group changes, and
                // the final trim below gives "1:a,b<>2:c".
                for (int i = 0; i < dtColr.Rows.Count; i++)
                {
                    if (Val == "" || dtColr.Rows[i][0].ToString() != id)
                    {
                        if (Val != "" && dtColr.Rows[i][0].ToString() != id)
                        {
                            // Drops the trailing comma of the finished group before adding the
                            // group separator.
                            Val = Val.Substring(0, Val.Length - 1) + "<>";
                        }
                        id = dtColr.Rows[i][0].ToString();
                        Val += dtColr.Rows[i][0].ToString() + ":";
                    }
                    Val += dtColr.Rows[i][2].ToString() + ",";
                }
            }
            if (Val.Length > 0)
            {
                // Removes the trailing comma left after the last value.
                Val = Val.Substring(0, Val.Length - 1);
            }
            

            CLImport.ImportXmlData.FavouriteReport _favrptData = new CLImport.ImportXmlData.FavouriteReport();
            CLImport.ImportXmlData _xmlIDdata = new CLImport.ImportXmlData();

            _favrptData.Id = strFavId;
            _favrptData.Criteria = queryString.ToString();
            _favrptData.CriteriaControlValue = Val.ToString();
            // The XML node is updated before the database row; both receive the same criteria and
            // control-value strings.
            _xmlIDdata.updateXmlNodeFavouriteReport("FavouriteReport.xml", _favrptData);
            con.Open();
            // Positional ODBC parameters, so they must be added in the order Criteria,
            // CriteriaControlValue, Id.
            strQuery = "update FavouriteReport set Criteria= ?, CriteriaControlValue= ? WHERE Id = ?";

            OdbcCommand cmdExec = new OdbcCommand(strQuery, con);
            cmdExec.Parameters.Add(new OdbcParameter("Criteria", OdbcType.NVarChar)).Value = queryString;
            cmdExec.Parameters.Add(new OdbcParameter("CriteriaControlValue", OdbcType.VarChar)).Value = Val;
            cmdExec.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = strFavId;
            cmdExec.ExecuteNonQuery();
            con.Close();
            lblMessage.Text = "Favourite Criteria Saved Succesfully";
            // Clears the edit state so that the next page load does not treat the favourite as
            // still open for editing.
            Session["FavId"] = null;
            Session["EditSalesFav"] = null;
        }
        #endregion

        #region Non-Event Routines
        /// <summary>
        /// Turns a placeholder key into date text relative to today. Month and year keys produce
        /// d-MMM-yyyy (the fiscal-year keys produce "01-MMM-yyyy"), week and N-day keys produce
        /// dd-MMM-yyyy, and unrecognised keys return an empty string. NDays is read only by
        /// "frndt".
        /// </summary>
        public string ReturnDate(string key, int NDays)
        {
            String d = String.Empty;
            System.DateTime sysDate = System.DateTime.Today;

            try
            {
                switch (key)
                {
                    // First day of the current month; the day is written without a leading zero.
                    case "frmn":
                        System.DateTime dt = new System.DateTime(sysDate.Year, sysDate.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
                        d = dt.Day + "-" + getMonthInWords(dt.Month) + "-" + dt.Year;
                        break;
                    // Last day of the current month, found by going to the first of next month and
                    // stepping back one day.
                    case "tomn":
                        System.DateTime dt1 = new System.DateTime(sysDate.Year, sysDate.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
                        dt1 = dt1.AddMonths(1);
                        dt1 = dt1.AddDays(-1);
                        d = System.DateTime.DaysInMonth(dt1.Year, dt1.Month) + "-" + getMonthInWords(dt1.Month) + "-" + dt1.Year;
                        break;
                    // Start of the fiscal year beginning in FirstMonth. With FirstMonth 4, any
                    // date in February of year Y gives 01-Apr of Y-1, and any date in May of Y
                    // gives 01-Apr of Y.
                    case "fryr":
                        if (sysDate.Month < FirstMonth)
                        {
                            d = "01" + "-" + getMonthInWords(FirstMonth) + "-" + Convert.ToString(sysDate.Year - 1);
                        }
                        else
                        {
                            d = "01" + "-" + getMonthInWords(FirstMonth) + "-" + Convert.ToString(sysDate.Year);
                        }
                        break;
                    // Fiscal year end is the day before the first of FirstMonth. With FirstMonth 4
                    // this gives 31-Mar of Y in February of Y and 31-Mar of Y+1 in May of Y; with
                    // FirstMonth 1 it always gives 31-Dec of the current year.
                    case "toyr":
                        if (sysDate.Month < FirstMonth)
                        {
                            System.DateTime dt3 = new System.DateTime(sysDate.Year, FirstMonth, 1, 0, 0, 0, DateTimeKind.Unspecified);
                            System.TimeSpan normYearDays1 = new System.TimeSpan(24, 0, 0);
                            System.DateTime dt3norm = dt3.Subtract(normYearDays1);
                            d = dt3norm.Day + "-" + getMonthInWords(dt3norm.Month) + "-" + dt3norm.Year;
                        }
                        else
                        {
                            System.DateTime dt2 = new System.DateTime(sysDate.Year + 1, FirstMonth, 1, 0, 0, 0, DateTimeKind.Unspecified);
                            System.TimeSpan normYearDays = new System.TimeSpan(24, 0, 0);
                            System.DateTime dt2norm = dt2.Subtract(normYearDays);
                            d = dt2norm.Day + "-" + getMonthInWords(dt2norm.Month) + "-" + dt2norm.Year;
                        }
                        break;
                    // First day of the previous month; January wraps to December of the previous
                    // year.
                    case "frpmn":
                        {
                            System.DateTime dtpmn = new System.DateTime(sysDate.Year, sysDate.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
                            d = dtpmn.Day + "-" + getMonthInWords(dtpmn.Month == 1 ? 12 : dtpmn.Month - 1) + "-" + Convert.ToString(dtpmn.Month == 1 ? dtpmn.Year - 1 : dtpmn.Year);
                            break;
                        }
                    // Starts from the end of the current month and then reports the previous
                    // month's length and name. In March of Y this gives the last day of February
                    // in Y; in January of Y it gives 31-Dec of Y-1.
                    case "topmn":
                        System.DateTime dt12 = new System.DateTime(sysDate.Year, sysDate.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
                        dt12 = dt12.AddMonths(1);
                        dt12 = dt12.AddDays(-1);
                        d = System.DateTime.DaysInMonth(dt12.Year, dt12.Month == 1 ? 12 : dt12.Month - 1) + "-" + getMonthInWords(dt12.Month == 1 ? 12 : dt12.Month - 1) + "-" + Convert.ToString(dt12.Month == 1 ? dt12.Year - 1 : dt12.Year);
                        break;
                    // One year before the fiscal-year start that fryr would return.
                    case "frpyr":
                        if (sysDate.Month < FirstMonth)
                        {
                            d = "01" + "-" + getMonthInWords(FirstMonth) + "-" + Convert.ToString(sysDate.Year - 1 - 1);
                        }
                        else
                        {
                            d = "01" + "-" + getMonthInWords(FirstMonth) + "-" + Convert.ToString(sysDate.Year - 1);
                        }
                        break;
                    // Same end date as toyr, but with the year reduced by one.
                    case "topyr":
                        if (sysDate.Month < FirstMonth)
                        {
                            System.DateTime dt3 = new System.DateTime(sysDate.Year, FirstMonth, 1, 0, 0, 0, DateTimeKind.Unspecified);
                            System.TimeSpan normYearDays1 = new System.TimeSpan(24, 0, 0);
                            System.DateTime dt3norm = dt3.Subtract(normYearDays1);
                            d = dt3norm.Day + "-" + getMonthInWords(dt3norm.Month) + "-" + Convert.ToString(dt3norm.Year - 1);
                        }
                        else
                        {
                            System.DateTime dt2 = new System.DateTime(sysDate.Year + 1, FirstMonth, 1, 0, 0, 0, DateTimeKind.Unspecified);
                            System.TimeSpan normYearDays = new System.TimeSpan(24, 0, 0);
                            System.DateTime dt2norm = dt2.Subtract(normYearDays);
                            d = dt2norm.Day + "-" + getMonthInWords(dt2norm.Month) + "-" + Convert.ToString(dt2norm.Year - 1);
                        }
                        break;
                    // DayOfWeek counts Sunday as 0, so stepping back that many days lands on the
                    // Sunday of this week; a Wednesday steps back 3 days.
                    case "frwk":
                        int dayOfWeek1 = (int)sysDate.DayOfWeek;
                        System.DateTime forweek1 = sysDate.Subtract(new System.TimeSpan(dayOfWeek1, 0, 0, 0));
                        // ToString("dd-MMM-yyyy") uses the current culture's month names, unlike
                        // the getMonthInWords keys.
                        d = forweek1.ToString("dd-MMM-yyyy");
                        break;
                    case "towk":
                        // Steps forward to the Saturday that ends this week; on a Saturday the
                        // offset is 0.
                        int DayOfWeek2 = 6 - (int)sysDate.DayOfWeek;
                        System.DateTime forWk2 = sysDate.Add(new System.TimeSpan(DayOfWeek2, 0, 0, 0));
                        d = forWk2.ToString("dd-MMM-yyyy");
                        break;
                    case "frpwk":
                        int myDayOfWeek = (int)sysDate.DayOfWeek;
                        System.DateTime frWk = sysDate.Subtract(new System.TimeSpan(myDayOfWeek, 0, 0, 0));
                        // The Sunday of the previous week, seven days before this week's Sunday.
                        System.DateTime frpwk = frWk.Subtract(new System.TimeSpan(7, 0, 0, 0));
                        d = frpwk.ToString("dd-MMM-yyyy");
                        break;
                    case "topwk":
                        int dayOfWeekTo = (int)sysDate.DayOfWeek;
                        int DaysToEndOfWeek = 6 - (int)sysDate.DayOfWeek;
                        // The logged value is not used in the calculation below.
                        exp.WriteToLog("DaysToEndOfWeek", DaysToEndOfWeek.ToString());

                        System.DateTime frTo = sysDate.Subtract(new System.TimeSpan(dayOfWeekTo, 0, 0, 0));
                        System.DateTime frpTo = frTo.Subtract(new System.TimeSpan(7, 0, 0, 0));

                        // Previous week's Saturday, six days after that week's Sunday.
                        System.DateTime topTo = frpTo.Add(new System.TimeSpan(6, 0, 0, 0));
                        d = topTo.ToString("dd-MMM-yyyy");
                        break;
                    case "frndt":
                        // Returns two dates joined by "|": NDays before today and today. NDays of
                        // 7 gives the date a week ago, then "|", then today.
                        System.TimeSpan tsNDays = new System.TimeSpan(NDays, 0, 0, 0);
                        System.DateTime frndt = sysDate.Subtract(tsNDays);
                        d = frndt.ToString("dd-MMM-yyyy");
                        d += "|" + sysDate.ToString("dd-MMM-yyyy");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a FirstMonth outside 1 to 12 making the DateTime
                // constructor throw, is logged and yields an empty string.
                exp.WriteToLog("WODAnalysis page, ReturnDate function", ex.Message);
                d = string.Empty;
            }

            return d;
        }

        /// <summary>
        /// Maps 1 to 12 onto fixed English three-letter month names, independent of the current
        /// culture; any other number gives an empty string, which leaves the month part of
        /// ReturnDate's output blank.
        /// </summary>
        public String getMonthInWords(int month)
        {
            String word = "";
            switch (month)
            {
                case 1:
                    word = "Jan";
                    break;

                case 2:
                    word = "Feb";
                    break;

                case 3:
                    word = "Mar";
                    break;

                case 4:
                    word = "Apr";
                    break;

                case 5:
                    word = "May";
                    break;

                case 6:
                    word = "Jun";
                    break;

                case 7:
                    word = "Jul";
                    break;

                case 8:
                    word = "Aug";
                    break;

                case 9:
                    word = "Sep";
                    break;

                case 10:
                    word = "Oct";
                    break;

                case 11:
                    word = "Nov";
                    break;

                case 12:
                    word = "Dec";
                    break;

                default:
                    word = "";
                    break;
            }
            return word;
        }
        #endregion

    }
}
