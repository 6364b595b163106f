/*
 * Turns the report-criteria page's selections into stored text: a date filter that keeps relative
 * periods as brace tokens, plus the chosen rows, columns and options, and the picked criteria
 * values grouped by group. The sales-for handler loads the lookup tables for the page from one
 * stored procedure into Session, then fills the company list from the same selection. The save
 * handler reads Session["grpList"] and the form controls and writes the two strings to
 * FavouriteReport.xml and to the FavouriteReport table under strFavId. FindNameById turns a stored
 * id back into "id:name" text, and ReturnDate turns a period key, the same keys used in the saved
 * tokens, into concrete dates.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Globalization;
using CLImport;
public partial class ReportCriterias : System.Web.UI.Page
{

    #region "User Defined Functions"

    /// <summary>
    /// Parses the N-days box as a plain integer with the invariant culture and prints it back in
    /// canonical form, so " 007" becomes "7" and "-5" stays "-5". Text that is not an integer
    /// throws FormatException, and a value outside the Int32 range throws OverflowException; in the
    /// save handler either one ends in that handler's catch, so nothing is saved.
    /// </summary>
    private string GetNDaysText()
    {
        return int.Parse(txtNDays.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Looks up the display name for a criteria value and returns it as "normalised id:name", for
    /// example ITEM with "42" gives "000000000000042:" followed by the item name. It returns an
    /// empty string when ControlName matches no branch or when the lookup comes back empty. Errors
    /// are logged and rethrown to the caller.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string varNameFound = string.Empty;
        string ID = string.Empty;
        string strQuery = string.Empty;

        try
        {
            if (ControlValue != null)
            {
                // Doubles single quotes so a value such as O'Neil stays inside the quoted SQL
                // literal as O''Neil. A null value skips this step, but the branches that call
                // PadLeft on it then throw, and the catch below logs that and rethrows it.
                ControlValue = ControlValue.Replace("'", "''");
            }
            // Most ids are stored as 15-character strings padded with leading zeros, so "42" is
            // padded to "000000000000042" before it is compared, and the same padded value becomes
            // the id part of the result. Values already 15 characters or longer are left
            // unchanged.
            if (ControlName == "AREA")
            {
                strQuery = "select name from subgroupmaster where Id ='" + ControlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DISTAREA")
            {
                strQuery = "select distinct Area from pdistributor where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "CUSTAREA")
            {
                strQuery = "select distinct Area from pcustomer where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "CUSTBRANCH")
            {
                strQuery = "select distinct Branch from pcustomer where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "FIRMNAME")
            {
                strQuery = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "PARTY")
            {
                strQuery = "select distinct PARTY from pcustomer where CustomerId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "GSTNUMBER")
            {
                strQuery = "select distinct GSTNUMBER from pcustomer where GSTNUMBER ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DISTBRANCH")
            {
                strQuery = "select distinct Branch from pdistributor where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                strQuery = "select distributor from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DEALERCODE")
            {
                // Code-style and alias lookups such as DEALERCODE, REPORTINGERPCODE, ITEMERPCODE,
                // ITEMALIAS, UOM, SURGEON, ROUTE, YEAR and MONTH use the value exactly as given,
                // with no padding.
                strQuery = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";
                ID = ControlValue;

            }
            else if (ControlName == "REPORTINGERPCODE")
            {
                strQuery = "select ReportingERPCode from pdistributor where ReportingERPCode ='" + ControlValue + "'";
                ID = ControlValue;

            }
            else if (ControlName == "TERRITORY")
            {
                strQuery = "select Territory from Puser where Territoryid ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DESIGNATION")
            {
                strQuery = "select Designation from Puser where DesignationId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                strQuery = "select distinct DistributorGroup from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "DISTRIBUTORTYPE")
            {
                strQuery = "select distinct DistributorType from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "ITEM")
            {
                strQuery = "select item from pitem where ItemId ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "ITEMERPCODE")
            {
                strQuery = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";
                ID = ControlValue;

            }
            else if (ControlName == "ITEMALIAS")
            {
                strQuery = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";
                ID = ControlValue;

            }
            else if (ControlName == "UOM")
            {
                strQuery = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";
                ID = ControlValue;

            }

            else if (ControlName == "MANAGER")
            {
                // The manager id is read from characters 17 to 31 of PARENTIDLIST, a 15-character
                // slot, and is compared with the padded value.
                strQuery = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + ControlValue.PadLeft(15, '0') + "')";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "SALESMAN")
            {
                strQuery = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + ControlValue.PadLeft(15, '0') + "'";
                ID = ControlValue.PadLeft(15, '0');

            }
            else if (ControlName == "SURGEON")
            {
                strQuery = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";
                ID = ControlValue;

            }

            else if (ControlName == "ROUTE")
            {
                strQuery = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";
                ID = ControlValue;

            }

            else if (ControlName == "YEAR")
            {
                strQuery = "select distinct [year] from pdate where year ='" + ControlValue + "'";
                ID = ControlValue;

            }
            else if (ControlName == "MONTH")
            {
                strQuery = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";
                ID = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                // Day numbers are padded to two digits only, so "5" becomes "05".
                strQuery = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";
                ID = ControlValue.PadLeft(2, '0');

            }
            else
            {
                // In this fall-through branch the checks are separate if statements rather than
                // else-if, so when a name matches more than one of them the last match sets
                // strQuery and ID. The order is fixed item columns, then the product level
                // sequence, then the area level sequence.
                if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" || ControlName == "DIVISION")
                {
                    strQuery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    ID = ControlValue.PadLeft(15, '0');

                }

                // These customer classification names are used directly as column names, with "Id"
                // appended for the key column; for example BRANCH reads BRANCH from PCustomer
                // where BRANCHId matches.
                if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE" || ControlName == "BRANCH"
                    || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                {
                    strQuery = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    ID = ControlValue.PadLeft(15, '0');

                }

                // The product level lookup runs only when ProductLevelSequence has rows. Both
                // sequence lookups below run for every ControlName that reaches this branch, so
                // each such call costs extra database round trips.
                if (genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ") != "0")
                {
                    // FOR XML PATH('') joins the level names as "A,B,", leaving out ITEM, and
                    // SUBSTRING caps the result at 4000 characters.
                    string ProductLevelSequence = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");//EXCEPT ITEM
                    if (ProductLevelSequence != "")
                    {
                        // Drops the trailing comma and upper-cases the list, so rows Brand and
                        // Flavour give "BRAND,FLAVOUR". Array.IndexOf compares case-sensitively,
                        // so only an upper-case ControlName can match. @ControlName is the
                        // verbatim-identifier form of ControlName itself.
                        ProductLevelSequence = ProductLevelSequence.Substring(0, ProductLevelSequence.Length - 1).ToUpper();
                        string[] items = ProductLevelSequence.Split(',');
                        // A matching name is treated as a Pitem column with an "Id" key column.
                        // This overrides any query set by the fixed item or customer lists above.
                        if (Array.IndexOf(items, @ControlName) >= 0)
                        {
                            strQuery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                            ID = ControlValue.PadLeft(15, '0');
                        }
                    }
                }


                // Same joining as for product levels, but with no row-count guard. An empty result
                // skips the match, and a match here wins over every earlier branch because it runs
                // last.
                string strarealevelMasterSeq = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (strarealevelMasterSeq != "")
                {
                    strarealevelMasterSeq = strarealevelMasterSeq.Substring(0, strarealevelMasterSeq.Length - 1).ToUpper();
                    string[] items = strarealevelMasterSeq.Split(',');
                    if (Array.IndexOf(items, @ControlName) >= 0)
                    {
                        strQuery = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        ID = ControlValue.PadLeft(15, '0');
                    }
                }
            }

            // An unrecognised ControlName leaves strQuery empty, so no query runs and the method
            // returns an empty string.
            if (strQuery.Trim() != "")
            {
                varNameFound = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery.Trim());

            }

        }
        catch (Exception err)
        {
            exp.WriteToLog("SalesAnalysis page, FindNameById function", err.Message);
            throw;
        }
        // The id prefix is added only when a name was found, so callers can treat an empty result
        // as "not found".
        if (varNameFound != "")
        {
            varNameFound = ID + ":" + varNameFound;
        }
        return varNameFound;
    }
    #endregion

    #region "Control Events"

    /// <summary>
    /// Changing the sales-for option clears the picked criterion and its value, then reloads the
    /// lookup tables and the company list for the new option. Any failure, including a missing
    /// Session key or fewer result tables than expected, is only logged, so the page keeps the
    /// cleared fields and whatever tables it held before.
    /// </summary>
    protected void ddlSalesfor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clearing these first keeps a value picked under the previous option from carrying over,
        // even when the reload below fails.
        ddlCriteria.SelectedIndex = 0;
        txtValue.Text = "";
        hdfValueid.Value = "";
        try
        {
            // ODBC binds the ? markers by position and ignores the parameter names, so the four
            // AddWithValue calls must stay in the procedure's parameter order: login, user area,
            // division, sales-for.
            query = "Exec [prSalesanalysisLoad] ?,?,?,?";

            daCriteria = new OdbcDataAdapter(query, con);
            daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", Session["UserAreaID"].ToString());
            daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
            daCriteria.SelectCommand.Parameters.AddWithValue("@SalesFor", ddlSalesfor.SelectedValue ?? "");
            // A timeout of 0 lets the procedure run with no time limit.
            daCriteria.SelectCommand.CommandTimeout = 0;
            dsCriteria = new DataSet();
            // The procedure must return at least seven result sets. Table 0 feeds both dt and
            // dtUserDiv, and tables 1 to 6 feed the item, manager, product tree, distributor
            // validation, division validation and item alias tables; with fewer tables the
            // indexing below throws.
            daCriteria.Fill(dsCriteria);
            if (Session["ItemClassificationCriteria"].ToString() == "")
            {
                dt = dsCriteria.Tables[0];
                dtUserDiv = dsCriteria.Tables[0];
                dtItem = dsCriteria.Tables[1];
                dtManager = dsCriteria.Tables[2];
                dtProductTree = dsCriteria.Tables[3];
                dtDistValid = dsCriteria.Tables[4];
                dtDivisionValid = dsCriteria.Tables[5];
                dtItemAlias = dsCriteria.Tables[6];
            }
            else
            {
                dt = dsCriteria.Tables[0];
                dtUserDiv = dsCriteria.Tables[0];
                dtItem = dsCriteria.Tables[1];
                dtManager = dsCriteria.Tables[2];
                dtProductTree = dsCriteria.Tables[3];
                dtDistValid = dsCriteria.Tables[4];
                dtDivisionValid = dsCriteria.Tables[5];
                dtItemAlias = dsCriteria.Tables[6];
            }
            // The tables are kept in Session under these keys so later requests can use them
            // without calling the procedure again.
            Session["table"] = dt;
            Session["table2"] = dtUserDiv;
            Session["ItemMst"] = dtItem;
            Session["Manager"] = dtManager;
            Session["dtProductTree"] = dtProductTree;
            Session["dtDistValid"] = dtDistValid;
            Session["dtDivisionValid"] = dtDivisionValid;
            Session["dtItemAlias"] = dtItemAlias;
            // The company list depends on the same sales-for value, so it is rebuilt after the
            // main tables.
            LoadCompanyCriteria();

        }
        catch (Exception err)
        {
            exp.WriteToLog("SalesAnalysis page, ddlSalesfor_SelectedIndexChanged function", err.Message);
        }
    }

    /// <summary>
    /// Builds the company list for the current sales-for value and stores it in
    /// Session["dtCompanyMaster"]. Only the values "1", "2" and "3" build a query here. Errors are
    /// logged and swallowed.
    /// </summary>
    private void LoadCompanyCriteria()
    {
        try
        {
            // Value 1 lists companies that own items. The Session item classification text, when
            // not empty, is added as a raw WHERE on pitem.
            if (ddlSalesfor.SelectedValue == "1")
            {
                // In SQL Server, "set quoted_identifier off" makes double-quoted text a string
                // literal, so the classification filter and other criteria can use double quotes
                // for values.
                query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query += " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                query += " ) order by Name";
            }
            // Value 2 takes the same filtered own-item companies and unions them with every
            // company in pitemCompetition. The filter applies only to the first half of the union.
            if (ddlSalesfor.SelectedValue == "2")
            {
                query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query += " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                query += " union select distinct companyid from pitemCompetition)  order by Name";
            }
            if (ddlSalesfor.SelectedValue == "3")
            {
                // Value 3 lists only competition companies and ignores the item classification
                // filter.
                query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitemCompetition)  order by Name";
            }
            // Value 3 is matched by the last if statement, so these lines run after whichever
            // branch built the query.
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster", query);
            dtCompanyMaster = ds.Tables[0];
            Session["dtCompanyMaster"] = dtCompanyMaster;

        }
        catch (Exception err)
        {
            exp.WriteToLog("SalesAnalysis page, LoadCompanyCriteria function", err.Message);

        }
    }
    /// <summary>
    /// Saves the current screen as the favourite identified by strFavId. It builds a criteria
    /// string of labelled segments and a grouped list of the picked control values, then writes
    /// both to the XML file and then to the database. Any exception is logged and swallowed, so on
    /// failure the success message is not shown and the Session flags stay as they were.
    /// </summary>
    protected void btnSaveFavCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // getRows and getOrderList return comma lists. getColumns is called for its effect,
            // and its result is read later through colGroup.
            string strRows = getRows();
            getColumns();
            string strOrderBy = getOrderList();
            string strWhere = "";
            string strDate = "";
            string d_frm = "";
            string d_to = "";
            bool validFrm = true;
            bool validTo = true;
            string PopupDate = string.Empty;

            // PopupDate comes back as an out value but is not used below; only the returned
            // criteria text goes into the stored WHERE.
            string WhereCriteriaFromPopup = getWhereClauseFromCriteria(out PopupDate);
            // A three-letter month and four-digit year give 11 characters with a two-digit day and
            // 10 with a one-digit day, so the length picks the matching format.
            if (lblFromDt.Text.Length == 11)
                validFrm = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
            else
                validFrm = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
            if (lblToDt.Text.Length == 11)
                validTo = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
            else
                validTo = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");

            // When either date fails validation, strWhere stays empty and the stored WHERE holds
            // only the popup criteria.
            if (validFrm)
            {
                if (validTo)
                {
                    // Index 0 of the invoice type filters on VoucherDate; any other index filters
                    // on ChalanDate with the same period options.
                    if (ddlInvTP.SelectedIndex == 0)
                    {
                        // Options 0 to 6 store brace tokens such as {frmn} instead of dates. The
                        // token keys are the same keys ReturnDate switches on, so the saved text
                        // names a relative period rather than the dates shown today.
                        strWhere = "WHERE VoucherDate>=";
                        if (cmbOption.SelectedIndex == 0)
                        {
                            strWhere = strWhere + "{frmn} and VoucherDate<={tomn}";
                            strDate = strDate + "{frmn} TO {tomn}";

                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            strWhere = strWhere + "{fryr} and VoucherDate<={toyr}";
                            strDate = strDate + "{fryr} TO {toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            strWhere = strWhere + "{frpmn} and VoucherDate<={topmn}";
                            strDate = strDate + "{frpmn} TO {topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            strWhere = strWhere + "{frpyr} and VoucherDate<={topyr}";
                            strDate = strDate + "{frpyr} TO {topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            // The N-days token also carries the offset, so with N = 30 the text
                            // becomes "{frndt,-30 } and VoucherDate<={tondt,0}".
                            strWhere = strWhere + "{frndt,-" + GetNDaysText() + " } and VoucherDate<={tondt,0}";
                            strDate = strDate + "{frndt} TO {tondt}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            strWhere = strWhere + "{frwk} and VoucherDate<={towk}";
                            strDate = strDate + "{frwk} TO {towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            strWhere = strWhere + "{frpwk} and VoucherDate<={topwk}";
                            strDate = strDate + "{frpwk} TO {topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            // Option 7 stores the label dates literally in double quotes and also
                            // limits rows to day-of-month values up to N, for example N = 15 keeps
                            // days 1 to 15 of each month in the range.
                            d_frm = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            d_to = "\"" + lblToDt.Text + "\"";
                            strWhere = "";
                            strWhere = strWhere + d_frm + " and VoucherDate<=" + d_to + " and day(voucherdate)<=" + GetNDaysText() + "";
                            strDate = strDate + strWhere;
                        }
                        else
                        {
                            // Any later option stores the fixed range from the two labels.
                            d_frm = "WHERE VoucherDate>=\"" + lblFromDt.Text + "\"";
                            d_to = "\"" + lblToDt.Text + "\"";
                            strWhere = "";
                            strWhere = strWhere + d_frm + " and VoucherDate<=" + d_to + "";
                            strDate = strDate + strWhere;
                        }
                    }
                    else
                    {

                        // The ChalanDate branch builds strWhere only; strDate is rebuilt from
                        // strWhere just after the date checks.
                        strWhere = "WHERE ChalanDate>=";
                        if (cmbOption.SelectedIndex == 0)
                        {
                            strWhere = strWhere + "{frmn} and ChalanDate<={tomn}";
                        }
                        else if (cmbOption.SelectedIndex == 1)
                        {
                            strWhere = strWhere + "{fryr} and ChalanDate<={toyr}";
                        }
                        else if (cmbOption.SelectedIndex == 2)
                        {
                            strWhere = strWhere + "{frpmn} and ChalanDate<={topmn}";
                        }
                        else if (cmbOption.SelectedIndex == 3)
                        {
                            strWhere = strWhere + "{frpyr} and ChalanDate<={topyr}";
                        }
                        else if (cmbOption.SelectedIndex == 4)
                        {
                            strWhere = strWhere + "{frndt,-" + GetNDaysText() + " } and ChalanDate<={tondt,0}";
                        }
                        else if (cmbOption.SelectedIndex == 5)
                        {
                            strWhere = strWhere + "{frwk} and ChalanDate<={towk}";
                        }
                        else if (cmbOption.SelectedIndex == 6)
                        {
                            strWhere = strWhere + "{frpwk} and ChalanDate<={topwk}";
                        }
                        else if (cmbOption.SelectedIndex == 7)
                        {
                            d_frm = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            d_to = "\"" + lblToDt.Text + "\"";
                            strWhere = "";
                            strWhere = strWhere + d_frm + " and ChalanDate <= " + d_to + " and day(voucherdate)<=" + GetNDaysText() + "";
                        }
                        else
                        {
                            d_frm = "WHERE ChalanDate>=\"" + lblFromDt.Text + "\"";
                            d_to = "\"" + lblToDt.Text + "\"";
                            strWhere = "";
                            strWhere = strWhere + d_frm + " and ChalanDate <= " + d_to + "";
                        }
                    }
                }
            }
            // The WHERE segment is the date filter followed by the popup criteria, joined by a
            // space. Text built into strDate earlier is replaced here.
            strDate = strWhere + " " + WhereCriteriaFromPopup + "";
            // Stored as "1" when the order checkbox is ticked and "0" otherwise.
            string Ordr = "0";
            if (chkOrderBy.Checked == true)
            {
                Ordr = "1";
            }
            string Having = txtHaving.Text;
            string DataClause = ddlDataClause.SelectedItem.Text;
            string InvTp = ddlInvTP.SelectedValue;
            string cleanstrSubTot = "";
            // With exactly one subtotal column, that column is moved to the front of the row list.
            // For example, rows "A,B,C" with subtotal B give "B,A,C", and with subtotal C give
            // "C,A,B,". Its display text is also kept in Session["SalesSubTotal"].
            if (lstSubTotalBy.Items.Count == 1)
            {
                cleanstrSubTot = lstSubTotalBy.Items[0].Value;
                string bNameCol = "";
                // String.Replace removes every occurrence of the subtotal name as a substring,
                // which leaves an empty slot such as "A,,C" that the steps below clean up.
                bNameCol = strRows.Replace(cleanstrSubTot, "");
                cleanstrSubTot = cleanstrSubTot + "," + bNameCol;
                // A trailing comma appears when the subtotal was the last row column; it is
                // removed here.
                if (cleanstrSubTot.Length == cleanstrSubTot.LastIndexOf(",") + 1)
                {
                    cleanstrSubTot = cleanstrSubTot.Remove(cleanstrSubTot.LastIndexOf(","));
                }
                // Collapses the empty slot left by the removal, so "B,A,,C" becomes "B,A,C".
                cleanstrSubTot = cleanstrSubTot.Replace(",,", ",");
                Session["SalesSubTotal"] = lstSubTotalBy.Items[0].Text;
            }
            // With no explicit order list, sorting defaults to the first row column: "A,B" gives
            // "A". With no rows, the value from getOrderList is kept.
            if (lstOrderBy.Items.Count == 0)
            {
                if (strRows != "" && strRows.Contains(","))
                {
                    strOrderBy = strRows.Substring(0, strRows.IndexOf(','));
                }
                else if (strRows != "")
                {
                    strOrderBy = strRows;
                }
            }
            // The criteria string is a fixed sequence of labelled segments (ROW, COL, WHERE,
            // ORDER, HAVING, DATA and so on) joined by spaces, so renaming a label or changing the
            // order changes the stored format.
            string CriteriaSelected = "ROW:" + strRows + " COL:" + colGroup + " WHERE:" + strDate + "ORDER:" + Ordr + " HAVING:" + Having + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + InvTp + " TOPCLAUSE:" + this.TextBox7.Text + " SUBTOTAL:" + cleanstrSubTot + " ORDERBY:" + strOrderBy + " VALUEQTY:" + ddlValueQty.SelectedValue + " SALESMAN:" + (string)Session["UId"] + " TRANSFER:" + ddlTransfer.SelectedValue + " ACTIVE:" + ddlActive.SelectedValue + " ADDDETAILS:" + chkAdditionalDetails.Checked + " INCLUDEVALIDATION:" + chkIncludeDateValidation.Checked + " INCLUDEPROMOTION:" + chkIncludePromotion.Checked + " SALEDATAFOR:" + SalesFor + " DATABASE:" + ddlDatabase.SelectedValue;
            string strCriteriaControls = "";
            // A missing Session["grpList"] makes the next lines throw, and the catch below leaves
            // the favourite unsaved.
            System.Data.DataTable dtGrpList = new System.Data.DataTable();
            dtGrpList = (System.Data.DataTable)Session["grpList"];
            // The loop groups by column 0 and takes values from column 2, so GroupID must be
            // column 0 for rows of one group to sit next to each other after this sort.
            dtGrpList.DefaultView.Sort = "GroupID";
            dtGrpList = dtGrpList.DefaultView.ToTable();
            string strGrpId = "";
            if (dtGrpList.Rows.Count > 0)
            {
                // Builds "group:value,value" runs separated by "<>". Rows (G1,a), (G1,b), (G2,c)
                // go through "G1:a,", then "G1:a,b,", then "G1:a,b<>G2:c," and end as
                // "G1:a,b<>G2:c" after the final trim.
                for (int i = 0; i < dtGrpList.Rows.Count; i++)
                {
                    if (dtGrpList.Rows[i][0].ToString() != strGrpId)
                    {
                        // When a new group starts, the comma after the previous group's last value
                        // is swapped for the "<>" separator. The first group has nothing before
                        // it, so it gets no separator.
                        if (strCriteriaControls != "" && dtGrpList.Rows[i][0].ToString() != strGrpId)
                        {
                            strCriteriaControls = strCriteriaControls.Substring(0, strCriteriaControls.Length - 1) + "<>";
                        }
                        strGrpId = dtGrpList.Rows[i][0].ToString();
                        strCriteriaControls = strCriteriaControls + dtGrpList.Rows[i][0].ToString() + ":";
                    }
                    strCriteriaControls = strCriteriaControls + dtGrpList.Rows[i][2].ToString() + ",";
                }
            }
            // Removes the comma after the last value. An empty group list stores an empty string.
            if (strCriteriaControls.Length > 0)
            {
                strCriteriaControls = strCriteriaControls.Substring(0, strCriteriaControls.Length - 1);
            }
            exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function ", strCriteriaControls);
            

            // The XML file is updated before the database. If the database step then fails, the
            // XML already holds the new criteria and the table does not.
            ImportXmlData.FavouriteReport FavRpt = new ImportXmlData.FavouriteReport();
            ImportXmlData FavRptXml = new ImportXmlData();
            FavRpt.Id = strFavId;
            FavRpt.Criteria = CriteriaSelected;
            FavRpt.CriteriaControlValue = strCriteriaControls;
            FavRptXml.updateXmlNodeFavouriteReport("FavouriteReport.xml", FavRpt);
            OdbcCommand cmd;
            exp.WriteToLog("SalesAnalysis page, Con state ", con.State.ToString());
            con.Open();
            // The ODBC markers bind by position: criteria text, control values, then the favourite
            // id. A null id is sent as an empty string.
            strQuery = "update FavouriteReport set Criteria=?, CriteriaControlValue=? WHERE Id =?";
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.AddWithValue("@Criteria", CriteriaSelected);
            cmd.Parameters.AddWithValue("@CriteriaControlValue", strCriteriaControls);
            cmd.Parameters.AddWithValue("@Id", strFavId ?? "");
            cmd.ExecuteNonQuery();
            con.Close();
            exp.WriteToLog("SalesAnalysis page, Con state ", con.State.ToString());
            // The success message is set only after both writes complete.
            lblMessage.Text = "Favourite Criteria Saved Succesfully";

            // Clearing the favourite Session keys and disabling the button ends this editing
            // session, so the same favourite cannot be saved again from this page state.
            Session["FavId"] = null;
            Session["EditSalesFav"] = null;
            btnSaveFavCriteria.Enabled = false;

        }
        catch (Exception err)
        {
            // Errors are only logged, so a failed save leaves the message, the Session keys and
            // the button unchanged.
            exp.WriteToLog("SalesAnalysis page, btnSaveFavCriteria_Click function", err.Message);
        }
    }
    #endregion

    /// <summary>
    /// Turns a period key into date text relative to today: "frndt" returns "from|to" (today minus
    /// NDays, then today), other known keys return one date, and an unknown key, including "tondt",
    /// returns an empty string. Keys such as fryr and frpyr use FirstMonth as the first month of
    /// the financial year. Any exception, such as FirstMonth outside 1 to 12 reaching the DateTime
    /// constructor, is logged and gives an empty string.
    /// </summary>
    public string ReturnDate(string key, int NDays)
    {
        string strDate = string.Empty;
        // Today has no time part, so the week and N-day arithmetic works on whole days.
        DateTime CurrentDate = System.DateTime.Today;
        try
        {
            // The day part is unpadded for some keys (frmn gives "1-") and zero-padded for others
            // (fryr gives "01-", and the week keys use "dd").
            switch (key)
            {
                // First day of the current month.
                case "frmn":
                    DateTime dtFrm = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    strDate = dtFrm.Day + "-" + getMonthInWords(dtFrm.Month) + "-" + dtFrm.Year;
                    break;
                // Last day of the current month: the first of the month plus one month minus one
                // day. DaysInMonth gives the same day number and takes leap years into account.
                case "tomn":
                    DateTime datenow = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    DateTime dtTo = datenow.AddMonths(1);
                    dtTo = dtTo.AddDays(-1);
                    strDate = DateTime.DaysInMonth(dtTo.Year, dtTo.Month) + "-" + getMonthInWords(dtTo.Month) + "-" + dtTo.Year;
                    break;

                // Start of the financial year: with FirstMonth 4, current months 1 to 3 belong to
                // the year that began in month 4 of last year, and months 4 to 12 to the one that
                // began this year.
                case "fryr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        strDate = "01-" + getMonthInWords(FirstMonth) + "-" + (CurrentDate.Year - 1).ToString();
                    }
                    else
                    {
                        strDate = "01-" + getMonthInWords(FirstMonth) + "-" + CurrentDate.Year;
                    }
                    break;
                // End of the financial year is the day before the next FirstMonth starts. With
                // FirstMonth 4 and current month 7 of year Y, that is the 31st of month 3 of Y+1;
                // with FirstMonth 1 it is the 31st of month 12 of year Y.
                case "toyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        DateTime dt = new DateTime(CurrentDate.Year, FirstMonth, 1);
                        TimeSpan ts = new TimeSpan(24, 0, 0);
                        DateTime dt2 = dt.Subtract(ts);
                        strDate = dt2.Day + "-" + getMonthInWords(dt2.Month) + "-" + dt2.Year;
                    }
                    else
                    {
                        DateTime dt = new DateTime(CurrentDate.Year + 1, FirstMonth, 1);
                        TimeSpan ts = new TimeSpan(24, 0, 0);
                        DateTime dt2 = dt.Subtract(ts);
                        strDate = dt2.Day + "-" + getMonthInWords(dt2.Month) + "-" + dt2.Year;
                    }
                    break;
                // First day of the previous month; current month 1 rolls back to month 12 of the
                // previous year.
                case "frpmn":
                    DateTime dtFrpmn = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    strDate = dtFrpmn.Day + "-" + getMonthInWords((dtFrpmn.Month == 1 ? 12 : dtFrpmn.Month - 1)) + "-" + ((dtFrpmn.Month != 1) ? dtFrpmn.Year.ToString() : Convert.ToString(dtFrpmn.Year - 1));
                    break;
                // Last day of the previous month. For current month 1, DaysInMonth is asked for
                // month 12 of the current year, which always has 31 days, and the year text is
                // moved back by one.
                case "topmn":
                    DateTime datenowtopmn = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
                    DateTime dttopmn = datenowtopmn.AddMonths(1);
                    dttopmn = dttopmn.AddDays(-1);
                    strDate = DateTime.DaysInMonth(dttopmn.Year, (dttopmn.Month == 1 ? 12 : dttopmn.Month - 1)) + "-" + getMonthInWords(dttopmn.Month == 1 ? 12 : dttopmn.Month - 1) + "-" + ((dttopmn.Month != 1) ? dttopmn.Year.ToString() : Convert.ToString(dttopmn.Year - 1));
                    break;
                // The same rule as fryr, moved one more year back.
                case "frpyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        strDate = "01-" + getMonthInWords(FirstMonth) + "-" + (CurrentDate.Year - 1 - 1).ToString();
                    }
                    else
                    {
                        strDate = "01-" + getMonthInWords(FirstMonth) + "-" + (CurrentDate.Year - 1).ToString();
                    }
                    break;
                // The end of the previous financial year is built like toyr, and then only the
                // year text is reduced by one; the day number still comes from the later year's
                // date.
                case "topyr":
                    if (CurrentDate.Month < FirstMonth)
                    {
                        DateTime dtopyr = new DateTime(CurrentDate.Year, FirstMonth, 1);
                        TimeSpan ts = new TimeSpan(24, 0, 0);
                        DateTime dt2opyr = dtopyr.Subtract(ts);
                        strDate = dt2opyr.Day + "-" + getMonthInWords(dt2opyr.Month) + "-" + (dt2opyr.Year - 1);
                    }
                    else
                    {
                        DateTime dt = new DateTime(CurrentDate.Year + 1, FirstMonth, 1);
                        TimeSpan ts = new TimeSpan(24, 0, 0);
                        DateTime dt2 = dt.Subtract(ts);
                        strDate = dt2.Day + "-" + getMonthInWords(dt2.Month) + "-" + (dt2.Year - 1);
                    }
                    break;
                // DayOfWeek counts Sunday as 0, so subtracting it gives the Sunday that starts
                // this week; on a Wednesday (3) that is three days back.
                case "frwk":
                    int intday = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime firstDayOfWeek = CurrentDate.Subtract(new TimeSpan(intday, 0, 0, 0));
                    strDate = firstDayOfWeek.ToString("dd-MMM-yyyy");
                    break;
                // Adding 6 minus the weekday reaches Saturday; on a Wednesday that is three days
                // ahead.
                case "towk":
                    int intdayforward = 6 - Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime lastDayOfWeek = CurrentDate.Add(new TimeSpan(intdayforward, 0, 0, 0));
                    strDate = lastDayOfWeek.ToString("dd-MMM-yyyy");
                    break;
                // The Sunday before this week's Sunday, which is the start of the previous week.
                case "frpwk":
                    int intpwk = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DateTime firstDayOfWeek2 = CurrentDate.Subtract(new TimeSpan(intpwk, 0, 0, 0));
                    DateTime FrFirstpWk = firstDayOfWeek2.Subtract(new TimeSpan(7, 0, 0, 0));
                    strDate = FrFirstpWk.ToString("dd-MMM-yyyy");
                    break;
                // Six days after the previous week's Sunday, which is that week's Saturday.
                case "topwk":
                    int intpwk2 = Convert.ToInt32(CurrentDate.DayOfWeek);
                    DayOfWeek WeekDay = CurrentDate.DayOfWeek;
                    DateTime firstDayOfWeek3 = CurrentDate.Subtract(new TimeSpan(intpwk2, 0, 0, 0));
                    DateTime FrFirstpWk2 = firstDayOfWeek3.Subtract(new TimeSpan(7, 0, 0, 0));
                    DateTime toattheendofpWk = FrFirstpWk2.Add(new TimeSpan(6, 0, 0, 0));
                    strDate = toattheendofpWk.ToString("dd-MMM-yyyy");
                    break;
                // With NDays = 30 this returns the date 30 days ago and today, joined by "|". A
                // negative NDays moves the first date into the future.
                case "frndt":
                    System.TimeSpan diffspan = new System.TimeSpan(NDays, 0, 0, 0);
                    DateTime newDateTime = CurrentDate.Subtract(diffspan);
                    strDate = newDateTime.ToString("dd-MMM-yyyy");
                    strDate = strDate + "|" + CurrentDate.ToString("dd-MMM-yyyy");
                    break;
            }

        }
        catch (Exception err)
        {
            // On failure the partial value is discarded, so callers get an empty string rather
            // than half-built text.
            exp.WriteToLog("SalesAnalysis page, ReturnDate function", err.Message);
            strDate = string.Empty;
        }
        return strDate;
    }
}
